using System;

namespace VALMELOR.Media.Native;

public partial class NativeDeviceInfo
{
    /// <summary>
    /// Disposes the cached partitions, then destroys the native handle when this object owns it.
    /// </summary>
    public void Dispose()
    {
        foreach (var partition in _partitions)
        {
            partition.Dispose();
        }
        _partitions.Clear();
        if (Own && Handle != IntPtr.Zero)
        {
            SafeMedia.SaDiDestroy(Handle);
        }
        Handle = IntPtr.Zero;
    }
}
