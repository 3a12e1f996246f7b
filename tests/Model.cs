/*
 * Defines the caller-side types the store tests save and load, and helpers that give a fresh store
 * path, a four-node tree and a store with a committed save. Node carries one property of each kind
 * DataIO converts, plus an IOIgnore counter that AfterLoaded raises. Device has a private
 * constructor and a Factory method taking the Path column. Note has IOIgnore properties for the
 * DataIO checks.
 */
using VALMELOR.Foundation;
using VALMELOR.Logical;
using VALMELOR.Logical.Attributes;
using VALMELOR.Model.IO;

namespace BackendTests;

// A caller's own types, as a program using the Store would write them.
public enum Kind { None, File, Folder }

public class Blob : IParcleable
{
    public string Text { get; set; } = "";
    public byte[] ToBytes() => System.Text.Encoding.UTF8.GetBytes(Text);
    public void FromBytes(byte[] data) => Text = System.Text.Encoding.UTF8.GetString(data);
}

public class Node : IData, IStoreAware
{
    public int ID { get; set; }
    public string Name { get; set; }
    public Node Parent { get; set; }
    public List<Node> Children { get; set; } = new();
    public long Size { get; set; }
    public double Ratio { get; set; }
    public bool Flag { get; set; }
    public Kind Kind { get; set; }
    public DateTime Created { get; set; }
    public TimeSpan Elapsed { get; set; }
    public byte[] Raw { get; set; }
    public List<string> Tags { get; set; } = new();
    public Blob Blob { get; set; }
    /// <summary>
    /// IOIgnore keeps the 7 set in Tree from being saved, so a loaded node counts only its
    /// AfterLoaded calls.
    /// </summary>
    [IOIgnore] public int LoadedCount { get; set; }

    public void AddChild(Node child)
    {
        Children.Add(child);
        child.Parent = this;
    }

    public void AfterLoaded() => LoadedCount++;
}

public class Device : IData, NativeObject
{
    private Device() { }
    public int ID { get; set; }
    public Device Parent { get; set; }
    public string Path { get; set; }
    public string Label { get; set; }

    [Factory(Field0 = "Path")]
    public static Device Open(string path) => new Device { Path = path };
}

public class Mark : IEntry { }

public class Note : IData
{
    public int ID { get; set; }
    public string Title { get; set; }
    public long Size { get; set; }
    [IOIgnore] public string Body { get; set; }
    [IOIgnore] public Mark Mark { get; set; }
}

public class Cancel : IProgressWithCancel
{
    public bool IsCancelled { get; set; }
}

public static class Files
{
    /// <summary>
    /// A GUID name gives each test its own new file.
    /// </summary>
    public static string NewStorePath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

    public static Node Tree()
    {
        // 1L << 40 is beyond int range, so Size tests a full 64-bit round trip.
        var root = new Node { ID = 1, Name = "root", Size = 1L << 40, Ratio = 0.25, Flag = true, Kind = Kind.Folder,
            Created = new DateTime(2020, 5, 6, 7, 8, 9), Elapsed = TimeSpan.FromMinutes(3), Raw = new byte[] { 1, 2, 3 },
            Tags = new() { "a", "b" }, Blob = new Blob { Text = "blob" }, LoadedCount = 7 };
        var a = new Node { ID = 2, Name = "a" };
        var b = new Node { ID = 3, Name = "b" };
        root.AddChild(a);
        root.AddChild(b);
        a.AddChild(new Node { ID = 4, Name = "g" });
        return root;
    }

    /// <summary>
    /// Close is not called; the caller gets the store back to keep using.
    /// </summary>
    public static Store Save(string path, IData root)
    {
        var store = new Store(path);
        store.BeginWriteTransaction();
        store.Write(root);
        store.Flush();
        store.CommitOrRollback();
        return store;
    }
}
