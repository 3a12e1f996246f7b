/*
 * A byte-addressed source: open it, read at 64-bit offsets, then close.
 */
using System;

namespace VALMELOR.Media;

public interface IMedia : IDisposable
{
    bool Open();
    bool Read(UInt64 offset, byte[] buffer, int len, ref int numOfBytesRead);
    void Close();
}
