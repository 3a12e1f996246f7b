using System.Collections.Generic;

namespace VALMELOR.Media;

public static class DeviceInfoEnumerator
{
    public static IEnumerable<IDeviceInfo> EnumerateDisks()
    {
        // Always returns an empty list; the native disk enumeration is not called here.
        return new List<IDeviceInfo>();
    }
}
