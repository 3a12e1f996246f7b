using System;
using System.Collections.Generic;

namespace VALMELOR.Media.Native;

public partial class NativeMedia
{
    /// <summary>
    /// A medium over the disk or partition that di describes.
    /// </summary>
    public static NativeMedia CreateByDeviceInfo(NativeDeviceInfo di)
    {
        return new NativeMedia { Handle = SafeMedia.SaMediaCreateByDeviceInfo(di.Handle) };
    }

    /// <summary>
    /// A medium over image files read as one stream, one after another.
    /// </summary>
    public static NativeMedia CreateByMediaFiles(IList<string> files)
    {
        return new NativeMedia { Handle = SafeMedia.SaMediaCreateByMediaFiles(files, files.Count) };
    }

    public void Dispose()
    {
        if (Own && Handle != IntPtr.Zero)
        {
            SafeMedia.SaMediaDestroy(Handle);
        }
        Handle = IntPtr.Zero;
    }
}
