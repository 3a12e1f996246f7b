/*
 * Writes a 64-sector disk image with a hand-built MBR to the path in SAAPI_DISKS and checks the
 * media layer against it. Enumeration finds that disk and its two partitions, and disposal zeroes
 * every handle. A partition medium reads from its own first sector, split image files read as one
 * stream, and a missing file fails to open.
 */
using VALMELOR.Media;
using VALMELOR.Media.Native;

namespace BackendTests;

public class MediaTests
{
    // 64 sectors of 512 bytes; MBR entries: 0x07 at sector 8 for 16 sectors, 0x83 at 24 for 40.
    private static byte[] WriteDiskImage()
    {
        var image = new byte[64 * 512];
        new Random(1).NextBytes(image);
        // The 64-byte table holds four 16-byte entries; clearing it leaves entries 2 and 3 empty.
        Array.Clear(image, 446, 64);
        // 0x55 0xAA at bytes 510 and 511 is the MBR boot signature.
        image[510] = 0x55;
        image[511] = 0xAA;
        WriteEntry(image, 0, 0x07, 8, 16);
        WriteEntry(image, 1, 0x83, 24, 40);
        File.WriteAllBytes(Environment.GetEnvironmentVariable("SAAPI_DISKS"), image);
        return image;
    }

    private static void WriteEntry(byte[] image, int index, byte type, int firstLba, int count)
    {
        // Entry layout: type at offset 4, first sector at 8 and sector count at 12.
        int at = 446 + 16 * index;
        image[at + 4] = type;
        BitConverter.GetBytes(firstLba).CopyTo(image, at + 8);
        BitConverter.GetBytes(count).CopyTo(image, at + 12);
    }

    [Fact]
    public void EnumeratesTheImageDiskAndItsPartitions()
    {
        WriteDiskImage();
        var disk = Assert.Single(DeviceInfoEnumerator.EnumerateDisks());
        Assert.Equal(("saapi-disk.img", CPMediaType.Disk, 64UL, 64UL * 512, 512), (disk.DeviceName, disk.MediaType, disk.SectorCount, disk.DeviceSize, disk.BytesPerSector));
        var partitions = disk.PartitionList;
        // End sector is first plus count minus one: 8 + 16 - 1 = 23 and 24 + 40 - 1 = 63.
        Assert.Equal(new[] { (CPPartitionType.PT_HPFS_NTFS, 8UL, 23UL), (CPPartitionType.PT_Linux, 24UL, 63UL) },
            partitions.Select(p => (p.PartitionType, p.BeginSector, p.EndSector)));
        Assert.All(partitions, p => Assert.Equal(CPMediaType.Partition, p.MediaType));

        disk.Dispose();
        Assert.All(partitions.Append(disk), d => Assert.Equal(IntPtr.Zero, ((NativeDeviceInfo)d).Handle));
    }

    [Fact]
    public void ReadsPartitionsAndJoinedImageFiles()
    {
        byte[] image = WriteDiskImage();
        var disk = Assert.Single(DeviceInfoEnumerator.EnumerateDisks());
        using (var media = NativeMedia.CreateByDeviceInfo((NativeDeviceInfo)disk.PartitionList[1]))
        {
            Assert.True(media.Open());
            var sector = new byte[512];
            int read = 0;
            Assert.True(media.Read(0, sector, 512, ref read));
            Assert.Equal(512, read);
            // Partition 1 starts at sector 24, so its offset 0 is image byte 24 * 512 = 12288.
            Assert.Equal(image.Skip(24 * 512).Take(512), sector);
            media.Close();
        }
        disk.Dispose();

        string first = Path.GetTempFileName(), second = Path.GetTempFileName();
        File.WriteAllBytes(first, image.Take(100).ToArray());
        File.WriteAllBytes(second, image.Skip(100).Take(100).ToArray());
        using (var media = NativeMedia.CreateByMediaFiles(new[] { first, second }))
        {
            Assert.True(media.Open());
            var joint = new byte[20];
            int read = 0;
            // With two 100-byte files, offset 90 takes 10 bytes from the first file and 10 from
            // the second.
            Assert.True(media.Read(90, joint, 20, ref read));
            Assert.Equal(20, read);
            Assert.Equal(image.Skip(90).Take(20), joint);
        }

        using var missing = NativeMedia.CreateByMediaFiles(new[] { first + ".missing" });
        Assert.False(missing.Open());
    }
}
