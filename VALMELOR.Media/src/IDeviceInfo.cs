/*
 * Describes a disk, volume or partition by names, sector geometry, size and type, with partitions
 * nested as further IDeviceInfo entries. IsChecked is a settable flag that the shown
 * implementation keeps in managed memory.
 */
using System;
using System.Collections.Generic;

namespace VALMELOR.Media;

public interface IDeviceInfo : IDisposable
{
    string DeviceName { get; set; }
    List<IDeviceInfo> PartitionList { get; set; }
    string BusType { get; set; }
    string Description { get; set; }
    string SerialNumber { get; set; }
    public string DevicePath { get; set; }
    public string Manufacture { get; set; }
    public int BytesPerSector { get; set; }

    UInt64 SectorCount { get; set; }
    UInt64 BeginSector { get; set; }
    UInt64 EndSector { get; set; }

    UInt64 DeviceSize { get; set; }

    bool IsChecked { get; set; }
    CPMediaType MediaType { get; set; }
    CPPartitionType PartitionType { get; set; }
}
