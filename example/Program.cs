/*
 * Saves a small tree into a fresh store file and reads it back through a new Store. It then prints
 * each disk the media layer enumerates, with its partitions and their first bytes. The first
 * argument names the store file, which is deleted first; each further argument becomes a child of
 * the root.
 */
using VALMELOR.Logical;
using VALMELOR.Media;
using VALMELOR.Media.Native;
using VALMELOR.Model.IO;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: SAAPI_DISKS=IMAGE[:IMAGE...] dotnet run --project example -- STORE_FILE [NAME...]");
    return 1;
}

// Save a root with one child per NAME into a fresh store file, then load it through a new Store.
File.Delete(args[0]);
var root = new Item { ID = 1, Name = "root" };
for (int i = 1; i < args.Length; i++)
{
    // IDs start at 2 so no child repeats the root's ID 1.
    root.AddChild(new Item { ID = i + 1, Name = args[i] });
}
var store = new Store(args[0]);
store.BeginWriteTransaction();
store.Write(root);
store.Flush();
store.CommitOrRollback();
store.Close();

Console.WriteLine("Loaded from " + args[0] + ":");
foreach (Item loaded in new Store(args[0]).Load())
{
    Console.WriteLine("  " + loaded.Name);
    foreach (Item child in loaded.Children)
    {
        Console.WriteLine("    " + child.Name);
    }
}

foreach (IDeviceInfo disk in DeviceInfoEnumerator.EnumerateDisks())
{
    Console.WriteLine($"Disk {disk.DeviceName}: {disk.DeviceSize} bytes");
    foreach (IDeviceInfo partition in disk.PartitionList)
    {
        Console.WriteLine($"  {partition.DeviceName} {partition.PartitionType} sectors {partition.BeginSector}-{partition.EndSector}, {partition.DeviceSize} bytes");
        using NativeMedia media = NativeMedia.CreateByDeviceInfo((NativeDeviceInfo)partition);
        var head = new byte[16];
        int read = 0;
        // read holds the bytes actually read, so only those are printed, and nothing is printed
        // when Open or Read fails.
        if (media.Open() && media.Read(0, head, head.Length, ref read))
        {
            Console.WriteLine("    first bytes: " + Convert.ToHexString(head, 0, read));
        }
        media.Close();
    }
    // Disposing the disk also disposes the partitions it cached, so it comes after the partition
    // loop.
    disk.Dispose();
}
return 0;

class Item : IData
{
    public int ID { get; set; }
    public string Name { get; set; }
    public Item Parent { get; set; }
    public List<Item> Children { get; set; } = new();

    public void AddChild(Item child)
    {
        Children.Add(child);
        child.Parent = this;
    }
}
