using System;

namespace VALMELOR.Media.Native;

public partial class NativeMedia
{
    public void Dispose()
    {
        if (Own && Handle != IntPtr.Zero)
        {
            SafeMedia.SaMediaDestroy(Handle);
        }
        Handle = IntPtr.Zero;
    }
}
