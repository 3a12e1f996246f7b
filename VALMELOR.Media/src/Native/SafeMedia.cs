/*
 * Declares the saapi.dll entry points used by the native wrappers. Media objects are created,
 * opened, read and closed. Device-info lists are enumerated, indexed, copied and destroyed, and
 * single entries are queried field by field. Strings and string or pointer lists cross the
 * boundary through custom marshalers from VALMELOR.Foundation, and bools cross as one byte.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VALMELOR.Media.Native;

internal static class SafeMedia
{
    [DllImport("saapi.dll")]
    public static extern IntPtr UTF16Destroy(IntPtr utf16str);
    // 创建媒体对象
    [DllImport("saapi.dll")]
    // 由device_info地址转换为指针
    public static extern IntPtr SaMediaCreateByDeviceInfo(IntPtr deviceInfo);
    [DllImport("saapi.dll")]
    // 由device_info地址转换为指针
    public static extern IntPtr SaMediaCreateByDeviceInfo2(IntPtr deviceInfo2);
    /// <summary>
    /// The named marshaler converts the list, while the count travels as a separate argument, so
    /// the two must agree.
    /// </summary>
    [DllImport("saapi.dll")]
    // 由字符串构建
    public static extern IntPtr SaMediaCreateByMediaFiles([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.StringListToNativeUTF16Array, VALMELOR.Foundation")]IList<string> utf16, int length);
    [DllImport("saapi.dll")]
    // 由多个镜像文件对象构建
    public static extern IntPtr SaMediaCreateByMediaFileObjects([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.IntPtrListToNativeArray, VALMELOR.Foundation")] List<IntPtr> images, int length);

    [DllImport("saapi.dll")]
    // 销毁
    public static extern void SaMediaDestroy(IntPtr media);
    /// <summary>
    /// I1 marshals the return as a single byte instead of the default four-byte Windows BOOL.
    /// </summary>
    [DllImport("saapi.dll")]
    // 打开媒体
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool SaMediaOpen(IntPtr media);
    [DllImport("saapi.dll")]
    // 关闭媒体
    public static extern void SaMediaClose(IntPtr media);
    /// <summary>
    /// Takes a raw pointer, so the caller pins the buffer for the call, as NativeMedia.Read does;
    /// the number of bytes actually read comes back through dwReadCount.
    /// </summary>
    [DllImport("saapi.dll")]
    // 读取指定范围范围
    [return: MarshalAs(UnmanagedType.I1)]
    public static unsafe extern bool SaMediaRead(IntPtr media, UInt64 offset, byte* buffer, int size, ref int dwReadCount);

    /// <summary>
    /// Returns a list handle, or zero, which the caller releases with SaDeviceInfoListDestroy once
    /// the entries have been copied out.
    /// </summary>
    [DllImport("saapi.dll")]
    // 枚举硬盘设备
    public static extern IntPtr SaDiEnumerateDisk();
    [DllImport("saapi.dll")]
    // 枚举逻辑卷
    public static extern IntPtr SaDiEnumerateVolume();
    /// <summary>
    /// The returned entry lives inside the list, so the wrappers copy it with SaDiCopy before the
    /// list is destroyed.
    /// </summary>
    [DllImport("saapi.dll")]
    // 索引设备信息列表
    public static extern IntPtr SaDeviceInfoListAt(IntPtr deviceInfoList, int index);
    [DllImport("saapi.dll")]
    // 设备信息列表数量
    public static extern int SaDeviceInfoListCount(IntPtr deviceInfoList);
    [DllImport("saapi.dll")]
    // 释放设备信息列表
    public static extern IntPtr SaDeviceInfoListDestroy(IntPtr deviceInfoList);
    [DllImport("saapi.dll")]
    // 得到分区列表
    public static extern IntPtr SaDiGetPartitionList(IntPtr di);
    /// <summary>
    /// Produces the standalone entry that NativeDeviceInfo holds as its Handle.
    /// </summary>
    [DllImport("saapi.dll")]
    public static extern IntPtr SaDiCopy(IntPtr di);

    [DllImport("saapi.dll")]
    public static extern IntPtr SaDiDestroy(IntPtr di);
    [DllImport("saapi.dll")]
    public static extern int SaDiGetDiskNumber(IntPtr di);

    /// <summary>
    /// Each string getter below uses this same return marshaler to build a managed string from the
    /// native result.
    /// </summary>
    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetBusType(IntPtr di);

    /// <summary>
    /// Enums come back as their underlying int, so the numbering of CPMediaType and CPPartitionType
    /// must match the native values.
    /// </summary>
    [DllImport("saapi.dll")]
    public static extern CPMediaType SaDiGetMediaType(IntPtr di);
    [DllImport("saapi.dll")]
    public static extern CPPartitionType SaDiGetPartitionType(IntPtr di);

    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetDesc(IntPtr di);

    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetSerialNumber(IntPtr di);

    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetDevicePath(IntPtr di);

    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetDeviceName(IntPtr di);
    [DllImport("saapi.dll")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "VALMELOR.Foundation.Marshalers.NativeUTF16ToString, VALMELOR.Foundation")]
    public static extern string SaDiGetManufacture(IntPtr di);

    /// <summary>
    /// The numeric getters return plain values with no marshaling, and the sector and size fields
    /// are 64-bit unsigned.
    /// </summary>
    [DllImport("saapi.dll")]
    public static extern int SaDiGetBytesPerSector(IntPtr di);

    [DllImport("saapi.dll")]
    public static extern UInt64 SaDiGetSectorCount(IntPtr di);

    [DllImport("saapi.dll")]
    public static extern UInt64 SaDiGetBeginSector(IntPtr di);
    [DllImport("saapi.dll")]
    public static extern UInt64 SaDiGetEndSector(IntPtr di);
    [DllImport("saapi.dll")]
    public static extern UInt64 SaDiGetDeviceSize(IntPtr di);
}
