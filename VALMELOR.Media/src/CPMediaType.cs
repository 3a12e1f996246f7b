/*
 * Lists media kinds; NativeDeviceInfo receives these from the native library as plain numbers, so
 * member order fixes each value.
 */
namespace VALMELOR.Media;

public enum CPMediaType
{
    Unknow = 0,
    ImagerRAW,
    ImagerZalvodex,
    ImagerEncase,
    RAID,
    Disk,
    Net,
    File,
    ISO,
    Zip,
    Floopy,
    MO,
    CD_ROM,
    CD_R,
    CD_RW,
    DVD_ROM,
    DVD_R,
    DVD_RW,
    Partition,
    Removable,
    ImagerL01,
    VHD,
    VMDK,
    DMG,
    TrueCrypt,
    BDE,
    FVDE,
    QCOW,
};
