/*
 * Passes IMedia calls to saapi.dll through SafeMedia using a native media handle. With a zero
 * Handle, Open and Read return false and Close does nothing.
 */
using System;
using VALMELOR.Foundation;

namespace VALMELOR.Media.Native;

public partial class NativeMedia : IMedia, NativeObject
{
    public IntPtr Handle { get; set; }

    public bool Open()
    {
        if(Handle == IntPtr.Zero)
        {
            return false;
        }
        return SafeMedia.SaMediaOpen(Handle);
    }

    public void Close()
    {
        if (Handle == IntPtr.Zero)
        {
            return;
        }
        SafeMedia.SaMediaClose(Handle);
    }

    public unsafe bool Read(UInt64 offset, byte[] buffer, int len, ref int numOfBytesRead)
    {
        if (Handle == IntPtr.Zero)
        {
            return false;
        }

        // A length of 0 or -1 returns true at once and leaves both the buffer and numOfBytesRead
        // untouched.
        if(len == 0 || len == -1)
        {
            return true;
        }
        // The array is pinned so it cannot move while native code writes through the pointer.
        fixed (byte* ptr = buffer)
        {
            return SafeMedia.SaMediaRead(Handle, offset, ptr, len, ref numOfBytesRead);
        }
    }

    public bool Own { get; set; } = true;
}
