using System.Collections.Generic;
using VALMELOR.Media.Native;

namespace VALMELOR.Media;

public static class DeviceInfoEnumerator
{
    public static IEnumerable<IDeviceInfo> EnumerateDisks()
    {
        // Each disk is a copy of the native entry, so it stays valid after the list is destroyed.
        var disks = new List<IDeviceInfo>();
        var natDisks = SafeMedia.SaDiEnumerateDisk();
        if (natDisks == IntPtr.Zero)
            return disks;

        for (int i = SafeMedia.SaDeviceInfoListCount(natDisks), j = 0; j < i; j++)
        {
            var p = SafeMedia.SaDeviceInfoListAt(natDisks, j);
            if (p == IntPtr.Zero) continue;
            disks.Add(new NativeDeviceInfo { Handle = SafeMedia.SaDiCopy(p) });
        }

        SafeMedia.SaDeviceInfoListDestroy(natDisks);
        return disks;
    }
}
