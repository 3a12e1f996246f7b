/*
 * Runs Store end to end against SQLite files. A saved tree loads back with every value and parent
 * link, and a modified child is updated alone. A non-database file is rejected, and a hand-made
 * table lacking a column loads through the Factory method and gains that column. DataIO gives its
 * SQL and property values. A cancelled save writes nothing, a duplicate ID rolls a whole save
 * back, and the inspection helpers report tables and rows.
 */
using System.Data.SQLite;
using VALMELOR.Logical.Extensions;
using VALMELOR.Model.IO;

namespace BackendTests;

public class StoreTests
{
    [Fact]
    public void SavedTreeLoadsBackWithEveryValueAndAModifiedChildIsUpdatedAlone()
    {
        string path = Files.NewStorePath();
        Files.Save(path, Files.Tree());

        var store = new Store(path);
        int loadedEvents = 0;
        store.ItemLoaded += _ => loadedEvents++;
        var root = Assert.IsType<Node>(Assert.Single(store.Load()));
        // ItemLoaded fires once per loaded object: root, a, b and g.
        Assert.Equal(4, loadedEvents);
        Assert.Equal(("root", 1L << 40, 0.25, true, Kind.Folder), (root.Name, root.Size, root.Ratio, root.Flag, root.Kind));
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), root.Created);
        Assert.Equal(TimeSpan.FromMinutes(3), root.Elapsed);
        Assert.Equal(new byte[] { 1, 2, 3 }, root.Raw);
        Assert.Equal(new[] { "a", "b" }, root.Tags);
        Assert.Equal("blob", root.Blob.Text);
        // LoadedCount is IOIgnore, so the saved 7 is gone and the one AfterLoaded call makes it 1.
        Assert.Equal(1, root.LoadedCount);
        Assert.Equal(new[] { "a", "b" }, root.Children.Select(c => c.Name));
        var grandchild = Assert.Single(root.Children[0].Children);
        Assert.Equal("g", grandchild.Name);
        Assert.Same(root.Children[0], grandchild.Parent);
        Assert.Equal(1, grandchild.LoadedCount);
        Assert.True(grandchild.IsSaved());

        var b = root.Children[1];
        b.Name = "b2";
        // Only b is marked modified; root and its other nodes are saved and unchanged, so the test
        // expects ItemsStored to total 1.
        b.SetModified();
        int stored = 0;
        store.ItemsStored += n => stored += n;
        store.BeginWriteTransaction();
        store.Write(root);
        store.Write(b);
        store.Flush();
        store.CommitOrRollback();
        Assert.Equal(1, stored);

        var again = (Node)Assert.Single(new Store(path).Load());
        Assert.Equal(new[] { "a", "b2" }, again.Children.Select(c => c.Name));

        string notAStore = Files.NewStorePath();
        // 1024 'x' characters are no SQLite database, so Load throws SQLiteException.
        File.WriteAllText(notAStore, new string('x', 1024));
        Assert.Throws<SQLiteException>(() => new Store(notAStore).Load());
    }

    [Fact]
    public void NativeObjectIsBuiltByItsFactoryAndAMissingColumnIsAdded()
    {
        string path = Files.NewStorePath();
        using (var con = new SQLiteConnection("Data Source=" + path))
        {
            con.Open();
            // The table is named by the full type name and lacks the Label column Device has.
            using var create = new SQLiteCommand("CREATE TABLE [BackendTests.Device](ID INT PRIMARY KEY, Parent INT, Path TEXT)", con);
            create.ExecuteNonQuery();
            using var insert = new SQLiteCommand("INSERT INTO [BackendTests.Device](ID, Parent, Path) VALUES(@id, NULL, @path)", con);
            insert.Parameters.AddWithValue("@id", 9);
            insert.Parameters.AddWithValue("@path", "/dev/sda");
            insert.ExecuteNonQuery();
        }

        var store = new Store(path);
        // Device has a private constructor, so the store builds it through Open with the Path
        // value /dev/sda, and the ID still comes out as 9 from the row.
        var device = Assert.IsType<Device>(Assert.Single(store.Load()));
        Assert.Equal((9, "/dev/sda"), (device.ID, device.Path));
        // Selecting Label succeeds, showing Load added the column the table lacked.
        Assert.NotNull(store.GetDataTable("SELECT Label FROM [BackendTests.Device]", null, null));
    }

    [Fact]
    public void DataIOGivesSqlAndPropertyValues()
    {
        var io = Assert.IsAssignableFrom<IDataIO>(ObjectIOFactory.GetIO(typeof(Note)));
        // Body and Mark are IOIgnore and get no column; the update sets every column, ID included,
        // and its last placeholder fills WHERE ID.
        Assert.Equal("INSERT INTO [BackendTests.Note]([ID],[Title],[Size]) VALUES(?,?,?)", io.GetInsertSQL());
        Assert.Equal("UPDATE [BackendTests.Note] SET [ID] = ?,[Title] = ?,[Size] = ? WHERE ID = ?", io.GetUpdateSQL());

        var mark = new Mark();
        var note = new Note { ID = 1, Title = "t", Body = "b", Size = 5, Mark = mark };
        Assert.Equal(5L, io.GetPropValue(note, "Size"));
        var strings = new List<(string, string)>();
        io.GetPropsValuesOfType_String(note, (n, v) => strings.Add((n, v)));
        // Body appears though it is IOIgnore, because the string scan covers every public
        // property.
        Assert.Equal(new[] { ("Title", "t"), ("Body", "b") }, strings);
        var entries = new List<(string, object)>();
        io.GetPropsValuesOfType_IEntry(note, (n, v) => entries.Add((n, v)));
        Assert.Equal(new[] { ("Mark", (object)mark) }, entries);
    }

    [Fact]
    public void CancelledSaveWritesNothingAndTheSameObjectsSaveAfterwards()
    {
        string path = Files.NewStorePath();
        var cancel = new Cancel { IsCancelled = true };
        var root = Files.Tree();
        var store = new Store(path) { SaveCtx = cancel };
        store.BeginWriteTransaction();
        store.Write(root);
        store.Flush();
        store.CommitOrRollback();
        // Cancellation creates no table, and the objects are left neither saving nor saved, so the
        // same tree can be written again.
        Assert.Empty(store.GetTables());
        Assert.False(root.IsSaving() || root.IsSaved());

        cancel.IsCancelled = false;
        store.BeginWriteTransaction();
        store.Write(root);
        store.Flush();
        store.CommitOrRollback();
        Assert.True(root.Children[0].Children[0].IsSaved());
        var loaded = (Node)Assert.Single(new Store(path).Load());
        Assert.Equal("g", Assert.Single(loaded.Children[0].Children).Name);
    }

    [Fact]
    public void SaveWithADuplicateIdRollsBackWhole()
    {
        string path = Files.NewStorePath();
        Files.Save(path, Files.Tree());

        var root = new Node { ID = 10, Name = "second" };
        root.AddChild(new Node { ID = 11, Name = "fine" });
        // ID 2 already exists from the first save, so this save fails.
        root.AddChild(new Node { ID = 2, Name = "duplicate" });
        Files.Save(path, root);

        // The failed save clears the saving and saved state of all three nodes.
        Assert.All(new[] { root, root.Children[0], root.Children[1] }, n => Assert.False(n.IsSaved() || n.IsSaving()));
        var ids = new Store(path).GetDataTable("SELECT ID FROM [BackendTests.Node] ORDER BY ID", null, null);
        // Only the first save's IDs remain: 10 and 11 were rolled back with the duplicate.
        Assert.Equal(new[] { 1, 2, 3, 4 }, ids.Rows.Cast<System.Data.DataRow>().Select(r => (int)r["ID"]));
    }

    [Fact]
    public void StoreFileCanBeLookedInto()
    {
        string path = Files.NewStorePath();
        Files.Save(path, Files.Tree());

        var store = new Store(path);
        Assert.Equal(new[] { "BackendTests.Node" }, store.GetTables().Cast<string>());
        Assert.Equal(4, store.GetDataTable("SELECT * FROM [BackendTests.Node]", null, null).Rows.Count);
        Assert.True(store.tableIsExsit("BackendTests.Node"));
        Assert.False(store.tableIsExsit("BackendTests.Other"));
        Assert.Throws<SQLiteException>(() => store.GetDataTable("SELECT * FROM [BackendTests.Other]", null, null));
    }
}
