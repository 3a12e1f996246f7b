/*
 * Checks IsMediaFileType: true for the raw image type, false for a disk and the unknown type.
 */
using VALMELOR.Media;
using VALMELOR.Media.Extensions;

namespace BackendTests;

public class MediaTypeTests
{
    [Fact]
    public void OnlyFileBackedTypesAreMediaFiles()
    {
        Assert.True(CPMediaType.ImagerRAW.IsMediaFileType());
        Assert.False(CPMediaType.Disk.IsMediaFileType());
        Assert.False(CPMediaType.Unknow.IsMediaFileType());
    }
}
