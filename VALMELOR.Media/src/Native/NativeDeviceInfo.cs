/*
 * Wraps a native device-info handle so that each IDeviceInfo property reads from saapi.dll through
 * SafeMedia on every access. A zero Handle makes each getter return a default value without
 * calling native code. Partitions are fetched on the first request that finds entries. Each entry
 * is copied out of the native list before that list is destroyed, and later calls return the
 * cached managed list.
 */
using System;
using System.Collections.Generic;
using VALMELOR.Foundation;

namespace VALMELOR.Media.Native;

public partial class NativeDeviceInfo : IDeviceInfo, NativeObject
{
    /// <summary>
    /// Native device-info pointer; EnumerateDisks and PartitionList set it from SaDiCopy, so it
    /// refers to an entry that does not depend on any list.
    /// </summary>
    public IntPtr Handle { get; set; }

    public List<IDeviceInfo> PartitionList
    {
        get
        {
            // The cache itself is returned, not a copy, so a caller that adds or removes items
            // changes what later calls see.
            if(_partitions.Count > 0)
            {
                return _partitions;
            }
            // A zero handle gets a fresh empty list that is not cached, so if Handle is set later
            // a real lookup can still happen.
            if(Handle == IntPtr.Zero)
            {
                return new List<IDeviceInfo>();
            }
            var natPt = SafeMedia.SaDiGetPartitionList(Handle);
            // If the native side gives no list, an uncached empty list is returned, and a list
            // with no usable entries leaves the cache empty, so the next call queries native code
            // again.
            if (natPt == IntPtr.Zero)
                return new List<IDeviceInfo>();

            for (int i = SafeMedia.SaDeviceInfoListCount(natPt), j = 0; j< i; j++)
            {
                // Copy 一份，不需要直接操作内部的内存
                var p = SafeMedia.SaDeviceInfoListAt(natPt, j);
                // Null entries are skipped, so the managed count can be lower than the native
                // count; for example, 4 native entries with one null give 3 partitions.
                if (p == IntPtr.Zero) continue;
                var cp = SafeMedia.SaDiCopy(p);
                _partitions.Add(new NativeDeviceInfo { Handle = cp });
            }

            // 释放NDPL对象
            SafeMedia.SaDeviceInfoListDestroy(natPt);
            // Entries were copied first because SaDeviceInfoListAt points into the native list
            // destroyed just above.
            return _partitions;
        }

        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string DeviceName
    {
        get
        {
            if(Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            // The string is marshaled again on every read and is not stored, so repeated access
            // repeats the native call.
            return SafeMedia.SaDiGetDeviceName(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string DevicePath
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            return SafeMedia.SaDiGetDevicePath(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string BusType
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            return SafeMedia.SaDiGetBusType(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public int BytesPerSector
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return 0;
            }
            return SafeMedia.SaDiGetBytesPerSector(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string SerialNumber
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            return SafeMedia.SaDiGetSerialNumber(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string Manufacture
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            return SafeMedia.SaDiGetManufacture(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public string Description
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return string.Empty;
            }
            return SafeMedia.SaDiGetDesc(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public UInt64 SectorCount
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return 0;
            }
            return SafeMedia.SaDiGetSectorCount(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public UInt64 BeginSector
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return 0;
            }
            return SafeMedia.SaDiGetBeginSector(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public UInt64 EndSector
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return 0;
            }
            return SafeMedia.SaDiGetEndSector(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }
    public UInt64 DeviceSize
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                return 0;
            }
            return SafeMedia.SaDiGetDeviceSize(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public CPPartitionType PartitionType
    {
        get
        {
            if (Handle == IntPtr.Zero)
            {
                // PT_Empty here and Unknow below are the defaults for a zero handle, so they look
                // the same as a native result with the same value.
                return CPPartitionType.PT_Empty;
            }
            return SafeMedia.SaDiGetPartitionType(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    public CPMediaType MediaType
    {
        get
        {
            if(Handle == IntPtr.Zero)
            {
                return CPMediaType.Unknow;
            }
            return SafeMedia.SaDiGetMediaType(Handle);
        }
        set
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Kept only in this wrapper object, so two wrappers around copies of the same device hold
    /// separate flags.
    /// </summary>
    public bool IsChecked { get; set; }

    /// <summary>
    /// Cache for PartitionList; it starts empty and fills on the first native lookup that returns
    /// entries.
    /// </summary>
    private List<IDeviceInfo> _partitions = new();

    public bool Own { get; set; }= true;
}
