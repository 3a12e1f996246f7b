/*
 * Stand-in for saapi.dll, the maker's own native media library, which cannot be had here. It holds
 * only the functions that VALMELOR.Media calls. Its disks are raw image files named by the
 * environment variable SAAPI_DISKS (paths separated by ':'), each one disk of 512-byte sectors whose
 * partitions are read from its MBR. Strings are UTF-16, owned by the device info that gives them.
 */
#define _FILE_OFFSET_BITS 64
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define SECTOR_SIZE 512
#define MEDIA_TYPE_DISK 5
#define MEDIA_TYPE_PARTITION 18

typedef uint16_t utf16;

typedef struct {
    char *file, *label;
    utf16 *name, *path, *bus, *desc, *serial, *manufacture;
    int mediaType, partitionType;
    uint64_t beginSector, sectorCount;
} DeviceInfo;

typedef struct {
    int count;
    DeviceInfo **items;
} DeviceInfoList;

/* A device's medium is the byte range [base, base + length) of its one file; a medium of image
   files has base 0 and the files' total length, known once opened. */
typedef struct {
    int count;
    char **files;
    int *fds;
    uint64_t *sizes;
    uint64_t base, length;
    int isDevice;
} Media;

static utf16 *to_utf16(const char *s)
{
    utf16 *out = malloc((strlen(s) + 1) * sizeof(utf16)), *o = out;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            *o++ = 0xD800 | (c >> 10);
            *o++ = 0xDC00 | (c & 0x3FF);
        } else {
            *o++ = (utf16)c;
        }
    }
    *o = 0;
    return out;
}

static char *from_utf16(const utf16 *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            *o++ = (char)c;
        } else if (c < 0x800) {
            *o++ = (char)(0xC0 | c >> 6);
            *o++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *o++ = (char)(0xE0 | c >> 12);
            *o++ = (char)(0x80 | (c >> 6 & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        } else {
            *o++ = (char)(0xF0 | c >> 18);
            *o++ = (char)(0x80 | (c >> 12 & 0x3F));
            *o++ = (char)(0x80 | (c >> 6 & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *o = 0;
    return out;
}

static DeviceInfo *di_new(const char *file, const char *label, int mediaType, int partitionType,
                          uint64_t beginSector, uint64_t sectorCount)
{
    DeviceInfo *di = calloc(1, sizeof *di);
    di->file = strdup(file);
    di->label = strdup(label);
    di->name = to_utf16(label);
    di->path = to_utf16(file);
    di->bus = to_utf16("File");
    di->desc = to_utf16(mediaType == MEDIA_TYPE_DISK ? "Raw disk image" : "MBR partition");
    di->serial = to_utf16("");
    di->manufacture = to_utf16("");
    di->mediaType = mediaType;
    di->partitionType = partitionType;
    di->beginSector = beginSector;
    di->sectorCount = sectorCount;
    return di;
}

static void list_add(DeviceInfoList *list, DeviceInfo *di)
{
    list->items = realloc(list->items, (list->count + 1) * sizeof *list->items);
    list->items[list->count++] = di;
}

void *SaDiDestroy(DeviceInfo *di)
{
    if (di) {
        free(di->file);
        free(di->label);
        free(di->name);
        free(di->path);
        free(di->bus);
        free(di->desc);
        free(di->serial);
        free(di->manufacture);
        free(di);
    }
    return NULL;
}

DeviceInfo *SaDiCopy(DeviceInfo *di)
{
    return di_new(di->file, di->label, di->mediaType, di->partitionType, di->beginSector, di->sectorCount);
}

DeviceInfoList *SaDiEnumerateDisk(void)
{
    DeviceInfoList *list = calloc(1, sizeof *list);
    const char *disks = getenv("SAAPI_DISKS");
    char *paths = strdup(disks ? disks : ""), *save = NULL;
    for (char *path = strtok_r(paths, ":", &save); path; path = strtok_r(NULL, ":", &save)) {
        struct stat st;
        uint64_t size = stat(path, &st) == 0 ? (uint64_t)st.st_size : 0;
        const char *slash = strrchr(path, '/');
        list_add(list, di_new(path, slash ? slash + 1 : path, MEDIA_TYPE_DISK, 0, 0, size / SECTOR_SIZE));
    }
    free(paths);
    return list;
}

static uint32_t le32(const unsigned char *p)
{
    return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

DeviceInfoList *SaDiGetPartitionList(DeviceInfo *di)
{
    DeviceInfoList *list = calloc(1, sizeof *list);
    unsigned char mbr[SECTOR_SIZE];
    int fd = di->mediaType == MEDIA_TYPE_DISK ? open(di->file, O_RDONLY) : -1;
    if (fd < 0)
        return list;
    if (pread(fd, mbr, sizeof mbr, 0) == sizeof mbr && mbr[510] == 0x55 && mbr[511] == 0xAA) {
        for (int i = 0; i < 4; i++) {
            const unsigned char *entry = mbr + 446 + 16 * i;
            if (entry[4] == 0)
                continue;
            char label[4096];
            snprintf(label, sizeof label, "%s#%d", di->label, i + 1);
            list_add(list, di_new(di->file, label, MEDIA_TYPE_PARTITION, entry[4], le32(entry + 8), le32(entry + 12)));
        }
    }
    close(fd);
    return list;
}

DeviceInfo *SaDeviceInfoListAt(DeviceInfoList *list, int index)
{
    return index >= 0 && index < list->count ? list->items[index] : NULL;
}

int SaDeviceInfoListCount(DeviceInfoList *list)
{
    return list->count;
}

void *SaDeviceInfoListDestroy(DeviceInfoList *list)
{
    for (int i = 0; i < list->count; i++)
        SaDiDestroy(list->items[i]);
    free(list->items);
    free(list);
    return NULL;
}

utf16 *SaDiGetDeviceName(DeviceInfo *di) { return di->name; }
utf16 *SaDiGetDevicePath(DeviceInfo *di) { return di->path; }
utf16 *SaDiGetBusType(DeviceInfo *di) { return di->bus; }
utf16 *SaDiGetDesc(DeviceInfo *di) { return di->desc; }
utf16 *SaDiGetSerialNumber(DeviceInfo *di) { return di->serial; }
utf16 *SaDiGetManufacture(DeviceInfo *di) { return di->manufacture; }
int SaDiGetBytesPerSector(DeviceInfo *di) { return SECTOR_SIZE; }
uint64_t SaDiGetSectorCount(DeviceInfo *di) { return di->sectorCount; }
uint64_t SaDiGetBeginSector(DeviceInfo *di) { return di->beginSector; }
uint64_t SaDiGetEndSector(DeviceInfo *di) { return di->beginSector + di->sectorCount - 1; }
uint64_t SaDiGetDeviceSize(DeviceInfo *di) { return di->sectorCount * SECTOR_SIZE; }
int SaDiGetMediaType(DeviceInfo *di) { return di->mediaType; }
int SaDiGetPartitionType(DeviceInfo *di) { return di->partitionType; }

static Media *media_new(int count)
{
    Media *m = calloc(1, sizeof *m);
    m->count = count;
    m->files = calloc(count, sizeof *m->files);
    m->sizes = calloc(count, sizeof *m->sizes);
    return m;
}

Media *SaMediaCreateByDeviceInfo(DeviceInfo *di)
{
    Media *m = media_new(1);
    m->files[0] = strdup(di->file);
    m->base = di->beginSector * SECTOR_SIZE;
    m->length = di->sectorCount * SECTOR_SIZE;
    m->isDevice = 1;
    return m;
}

Media *SaMediaCreateByMediaFiles(utf16 **files, int length)
{
    Media *m = media_new(length);
    for (int i = 0; i < length; i++)
        m->files[i] = from_utf16(files[i]);
    return m;
}

void SaMediaClose(Media *m)
{
    if (!m->fds)
        return;
    for (int i = 0; i < m->count; i++)
        if (m->fds[i] >= 0)
            close(m->fds[i]);
    free(m->fds);
    m->fds = NULL;
}

unsigned char SaMediaOpen(Media *m)
{
    SaMediaClose(m);
    m->fds = malloc(m->count * sizeof *m->fds);
    uint64_t total = 0;
    for (int i = 0; i < m->count; i++) {
        struct stat st;
        m->fds[i] = open(m->files[i], O_RDONLY);
        if (m->fds[i] < 0 || fstat(m->fds[i], &st) != 0) {
            for (int j = i + 1; j < m->count; j++)
                m->fds[j] = -1;
            SaMediaClose(m);
            return 0;
        }
        m->sizes[i] = (uint64_t)st.st_size;
        total += m->sizes[i];
    }
    if (!m->isDevice)
        m->length = total;
    return 1;
}

unsigned char SaMediaRead(Media *m, uint64_t offset, unsigned char *buffer, int size, int *dwReadCount)
{
    if (!m->fds || size < 0 || offset >= m->length)
        return 0;
    uint64_t want = m->length - offset < (uint64_t)size ? m->length - offset : (uint64_t)size;
    uint64_t pos = m->base + offset, start = 0, done = 0;
    for (int i = 0; i < m->count && done < want; start += m->sizes[i], i++) {
        if (pos >= start + m->sizes[i])
            continue;
        uint64_t part = start + m->sizes[i] - pos < want - done ? start + m->sizes[i] - pos : want - done;
        ssize_t n = pread(m->fds[i], buffer + done, part, (off_t)(pos - start));
        if (n <= 0)
            break;
        done += (uint64_t)n;
        pos += (uint64_t)n;
        if ((uint64_t)n < part)
            break;
    }
    *dwReadCount = (int)done;
    return done > 0;
}

void SaMediaDestroy(Media *m)
{
    if (!m)
        return;
    SaMediaClose(m);
    for (int i = 0; i < m->count; i++)
        free(m->files[i]);
    free(m->files);
    free(m->sizes);
    free(m);
}
