/*
 * Sorts a media type into file-backed kinds and the rest. Image, archive, virtual disk and
 * encrypted container kinds return true, and everything else returns false.
 */
namespace VALMELOR.Media.Extensions;

public static class MediaTypeExtension
{
    public static bool IsMediaFileType(this CPMediaType mt)
    {
        switch (mt)
        {
            case CPMediaType.ImagerRAW:
            case CPMediaType.ImagerZalvodex:
            case CPMediaType.ImagerEncase:
            case CPMediaType.File:
            case CPMediaType.ISO:
            case CPMediaType.Zip:
            case CPMediaType.ImagerL01:
            case CPMediaType.VHD:
            case CPMediaType.VMDK:
            case CPMediaType.DMG:
            case CPMediaType.TrueCrypt:
            case CPMediaType.BDE:
            case CPMediaType.FVDE:
            case CPMediaType.QCOW:
                return true;

            // Unknow, Disk, RAID, Net, Partition, Removable, MO and the optical and floppy kinds
            // land here, as does any number outside the enum.
            default:
                return false;
        }
    }

}
