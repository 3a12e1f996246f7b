/*
 * Persists objects to one SQLite file and rebuilds them from it, using the IObjectIO that
 * ObjectIOFactory gives for each type to do the per-object work. Saving runs as
 * BeginWriteTransaction, then Write calls that queue data objects per type in _pendings, then
 * Flush, which turns each queue into insert and update jobs posted to the IODisp dispatcher, then
 * CommitOrRollback, which commits or rolls back depending on cancellation and on errors collected
 * from jobs. Loading reads every table into rows keyed by ID, then builds root objects (those with
 * a null Parent) through GetById, which recursively resolves the children listed in a JSON
 * Children column. Each table is named after a type's full name, which is how loaded rows find
 * their type again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using VALMELOR.Foundation;
using VALMELOR.Logical;
using VALMELOR.Logical.Attributes;
using VALMELOR.Logical.Extensions;
using VALMELOR.Model.SQLite;

namespace VALMELOR.Model.IO
{
    public delegate void ItemLoaded(object item);
    public delegate void ItemPopulated(object item);
    public delegate void ItemsStored(int total);
    /// <summary>
    /// Receives the list of all table names being loaded, the current table name and that table's
    /// freshly loaded rows.
    /// </summary>
    public delegate void TableRowsLoaded(ArrayList tables, string table, DataTable dt);

    public sealed class Store : IQuery
    {
        /// <summary>
        /// Opened lazily by _OpenDbIfNeed and set back to null by Close, so the next use opens a
        /// new connection.
        /// </summary>
        private SQLiteConnection _dbcon;
        /// <summary>
        /// A type's queue is flushed inside Write once it holds more than this many objects, so the
        /// 50,001st queued object of one type triggers a flush.
        /// </summary>
        private const int FLUSH_THRESHOLD_PER_TYPE = 50000;
        private readonly string _dbPath;
        /// <summary>
        /// Only one write transaction at a time; BeginWriteTransaction sets it and CommitOrRollback
        /// clears it.
        /// </summary>
        private SQLiteTransaction _tx;

        public event ItemsStored ItemsStored;
        public event ItemPopulated ItemPopulated;
        public event TableRowsLoaded TableRowsLoaded;
        public event ItemLoaded ItemLoaded;

        public IProgressWithCancel LoadCtx { get; set; }
        public IProgressWithCancel SaveCtx { get; set; }
        public bool SetIOStateToSavedAfterLoad { get; set; } = true;

        /// <summary>
        /// Objects waiting to be written, grouped by their runtime type; access is guarded by
        /// locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<Type, List<object>> _pendings = new Dictionary<Type, List<object>>();
        /// <summary>
        /// Objects already built during the current Load, keyed by ID, so each row becomes one
        /// instance even when several objects refer to it.
        /// </summary>
        private readonly Dictionary<int, IData> _objects = new Dictionary<int, IData>();
        /// <summary>
        /// Types whose CREATE TABLE job has already been posted; cleared on rollback.
        /// </summary>
        private readonly Dictionary<Type, bool> _tableCreated = new Dictionary<Type, bool>();
        private readonly object _dblck = new object();
        /// <summary>
        /// Errors reported by finished write jobs; a single entry is enough to make
        /// CommitOrRollback roll back.
        /// </summary>
        private readonly List<Exception> _excs = new List<Exception>();
        /// <summary>
        /// Data objects marked saving since the last commit or rollback; they are marked saved on
        /// commit, or have the saving mark cleared on rollback.
        /// </summary>
        private readonly List<IData> _savings = new List<IData>();
        /// <summary>
        /// Every loaded row, keyed by its ID across all tables; filled by _LoadDb and emptied at
        /// the end of Load.
        /// </summary>
        private readonly Dictionary<int, DataRow> _rowsByid = new Dictionary<int,DataRow>();

        public Store(string path)
        {
            this._dbPath = path;
        }

        public void Close()
        {
            _dbcon?.Close();
            _dbcon = null;
        }

        private void _OpenDbIfNeed()
        {
            if (_dbcon == null)
            {
                lock (_dblck)
                {
                    if (_dbcon == null)
                    {
                        // The field is assigned only after Open succeeds, so another thread never
                        // sees a connection that is not open yet, and a failed Open leaves the
                        // field null for a later retry.
                        SQLiteConnection dbcon = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                        dbcon.Open();
                        _dbcon = dbcon;
                    }
                }
            }
        }

        /// <summary>
        /// Calling it twice without a CommitOrRollback in between throws; the transaction is handed
        /// to every insert and update job that _Flush posts.
        /// </summary>
        public void BeginWriteTransaction()
        {
            _OpenDbIfNeed();
            if (_tx != null)
            {
                throw new Exception("Tx already opend.");
            }
            _tx = _dbcon.BeginTransaction();
        }

        /// <summary>
        /// Does not flush the pending queues itself, so Flush has to run first for queued objects
        /// to be written inside the transaction.
        /// </summary>
        public void CommitOrRollback()
        {
            if (_tx == null)
            {
                return;
            }
            // A cancelled save or any job error rolls back everything; otherwise each object in
            // _savings is marked saved before the commit.
            if ((SaveCtx != null && SaveCtx.IsCancelled) || _excs.Count > 0)
            {
                _tx.Rollback();
                _tx.Dispose();
                // Undoes the SetSaving that Write did for every object in this attempt.
                _CancelSave(_savings);
                _savings.Clear();
                _excs.Clear();
                // The CREATE TABLE statements were rolled back too.
                lock (_tableCreated)
                {
                    _tableCreated.Clear();
                }
                _tx = null;
                return;
            }
            foreach (IData obj in _savings)
            {
                obj.SetSaved();
            }
            _tx.Commit();
            _tx.Dispose();
            _savings.Clear();
            _tx = null;
        }

        /// <summary>
        /// Always lets the type's IObjectIO write the object and returns that result; only when the
        /// IO is an IDataIO is the object also queued for the database.
        /// </summary>
        public object Write(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            _OpenDbIfNeed();
            Type objType = obj.GetType();
            IObjectIO io = ObjectIOFactory.GetIO(objType);
            object retObj = io.Write(this, obj);
            if (io is IDataIO)
            {
                IData data = obj as IData;
                if (data != null)
                {
                    if (data.IsSaving() || (data.IsSaved() && !data.IsModified()))
                    {
                        // Saving or saved and not modified. Don't save it.
                        return retObj;
                    }
                    // Marking the object before it is queued means a repeated Write of the same
                    // object, for example through a second reference, does not queue it again.
                    data.SetSaving();
                    _savings.Add(data);
                }
                lock (_pendings)
                {
                    List<object> objs;
                    if (!_pendings.TryGetValue(objType, out objs))
                    {
                        objs = new List<object>();
                        _pendings.Add(objType, objs);
                    }
                    objs.Add(obj);
                    if (objs.Count > FLUSH_THRESHOLD_PER_TYPE)
                    {
                        // Flushing here keeps one type's queue from growing without bound during a
                        // long save; _Flush empties the list after posting its job.
                        _Flush(objType, objs);
                    }
                }
            }
            return retObj;
        }

        /// <summary>
        /// Builds one column per public property without IOIgnoreAttribute, typed through
        /// Type2SQLiteType, with the property named ID as primary key; a type with ID and Name
        /// properties gets two columns. IF NOT EXISTS makes running it again after a rollback
        /// harmless.
        /// </summary>
        private void _CreateTable(Type objType)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("CREATE TABLE IF NOT EXISTS ");
            sql.Append(SQLiteTools.QuoteName(objType.FullName));
            sql.Append("(");
            int i = 0;
            foreach (PropertyInfo prop in objType.GetProperties())
            {
                if (prop.GetCustomAttribute(typeof(IOIgnoreAttribute)) != null)
                {
                    continue;
                }
                if (i > 0)
                {
                    sql.Append(",\n");
                }
                sql.Append(SQLiteTools.QuoteName(prop.Name));
                sql.Append(" ");
                sql.Append(SQLiteTools.Type2SQLiteType(prop.PropertyType));
                if (prop.Name.Equals("ID"))
                {
                    sql.Append(" PRIMARY KEY");
                }
                i += 1;
            }
            sql.Append(")");
            _dbcon.ExecuteCommand(sql.ToString());
        }

        private void _CancelSave(List<IData> objects)
        {
            foreach (IData o in objects)
            {
                if (o != null)
                {
                    o.ClearSaving();
                }
            }
        }

        /// <summary>
        /// Copies the queued objects, posts the table creation if it is still needed, then posts
        /// one job that writes the copy, and clears the list without waiting for the job. For types
        /// whose IO is not an IDataIO the list is only cleared.
        /// </summary>
        private void _Flush(Type objectType, List<object> objects)
        {
            if (objects.Count == 0)
            {
                return;
            }
            IObjectIO io = ObjectIOFactory.GetIO(objectType);
            IDataIO identifiable = io as IDataIO;
            if (identifiable != null)
            {
                lock (_tableCreated)
                {
                    // The table is created the first time a type is flushed in this Store, and
                    // again after a rollback.
                    // Posting it before the write job makes the table exist before the inserts
                    // run.
                    if (!_tableCreated.ContainsKey(objectType))
                    {
                        IODisp.Get().Post(() =>
                        {
                            _CreateTable(objectType);
                        });
                        _tableCreated[objectType] = true;
                    }
                }

                object[] objs = objects.ToArray();
                // Inserts: every non-null object that either is not an IData or is an IData
                // reporting IsNew.
                var inserts = objs.Where(x =>
                {
                    if (x == null)
                    {
                        return false;
                    }
                    IData dbObj = x as IData;
                    return dbObj == null || dbObj.IsNew();
                }).ToArray();
                // Updates: IData objects that are both saved and modified; an object that matches
                // neither filter is left out of this batch.
                var updates = objs.Where(x =>
                {
                    IData data = x as IData;
                    return data != null && data.IsSaved() && data.IsModified();
                }).ToArray();
                IODisp.Get().Post(() =>
                {
                    // A cancelled save skips the whole batch, and CommitOrRollback then rolls
                    // back.
                    if (SaveCtx != null && SaveCtx.IsCancelled)
                    {
                        return;
                    }

                    // The property order from GetObjectPropOrder fixes how many parameters each
                    // statement takes.
                    IDictionary<String, int> props = identifiable.GetObjectPropOrder();
                    if (inserts.Length > 0)
                    {
                        _dbcon.Execute(identifiable.GetInsertSQL(), (SQLiteCommand command) =>
                        {
                            // One reusable parameter per property; PopulateDbParameters refills
                            // them for each object before each execution.
                            for (int i = 0; i < props.Count; i++)
                            {
                                command.Parameters.Add(new SQLiteParameter());
                            }
                            foreach (object obj in inserts)
                            {
                                identifiable.PopulateDbParameters(this, obj, command.Parameters);
                                command.ExecuteNonQuery();
                            }
                        }, _tx);
                        // Reports how many rows this batch wrote, once for inserts and once for
                        // updates.
                        ItemsStored?.Invoke(inserts.Length);
                    }
                    if (updates.Length > 0)
                    {
                        _dbcon.Execute(identifiable.GetUpdateSQL(), (SQLiteCommand command) =>
                        {
                            // Updates take one extra parameter at the end for the ID: with 5
                            // properties, indexes 0 to 4 hold values and index 5 holds the Int32
                            // ID.
                            for (int i = 0; i < props.Count + 1; i++)
                            {
                                command.Parameters.Add(new SQLiteParameter());
                            }
                            command.Parameters[props.Count].DbType = DbType.Int32;
                            foreach (IData obj in updates)
                            {
                                identifiable.PopulateDbParameters(this, obj, command.Parameters);
                                command.Parameters[props.Count].Value = obj.ID;
                                command.ExecuteNonQuery();
                            }
                        }, _tx);
                        ItemsStored?.Invoke(updates.Length);
                    }
                }, (Job job) =>
                {
                    // Job errors are collected instead of thrown, so they show up only as a
                    // rollback in CommitOrRollback.
                    if (job.Exc != null)
                    {
                        _excs.Add(job.Exc);
                    }
                });
            }
            // The posted jobs work on the arrays copied above, so clearing the queue does not
            // change what they write.
            objects.Clear();
        }

        private int _GetPendingCount()
        {
            lock (_pendings)
            {
                int count = 0;
                foreach (KeyValuePair<Type, List<object>> kv in _pendings)
                {
                    count += kv.Value.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Repeats until nothing is pending: each pass posts jobs for every queued type and then
        /// flushes the dispatcher, and checks the queues again afterwards.
        /// </summary>
        public void Flush()
        {
            while (_GetPendingCount() > 0)
            {
                lock (_pendings)
                {
                    // Flush
                    foreach (KeyValuePair<Type, List<object>> kv in _pendings)
                    {
                        IObjectIO io = ObjectIOFactory.GetIO(kv.Key);
                        if (io is IDataIO)
                        {
                            _Flush(kv.Key, kv.Value);
                        }
                    }
                }
                IODisp.Get().Flush();
            }
        }

        /// <summary>
        /// Reads every table into memory before any object is built, so GetById can find a child
        /// row whatever table it is in. Rows holding NULL in a Parent column are roots; tables
        /// without a Parent column contribute no roots.
        /// </summary>
        private List<int> _LoadDb()
        {
            _OpenDbIfNeed();
            List<int> idsOfRoots = new List<int>();
            ArrayList tables = GetTables();
            foreach (string tableName in tables)
            {
                // The table is upgraded before the cancellation check, so a cancelled load still
                // upgrades the table it had reached.
                _UpgradeTableIfNeed(tableName);
                if (LoadCtx != null && LoadCtx.IsCancelled)
                    break;
                
                string sql = "SELECT * FROM " + SQLiteTools.QuoteName(tableName);
                DataTable dt = GetDataTable(sql, tables, tableName);
                foreach (DataRow row in dt.Rows)
                {
                    // The ID column must read back as an int for this cast to succeed.
                    int id = (int)row["ID"];
                    if (row.Table.Columns.Contains("Parent") && row["Parent"] is DBNull)
                    {
                        idsOfRoots.Add(id);
                    }
                    // IDs are treated as unique across all tables: a later table's row with the
                    // same ID replaces the earlier one.
                    _rowsByid[id] = row;
                }
            }
            return idsOfRoots;
        }

        /// <summary>
        /// Adds a column for each property in GetObjectPropOrder that the table lacks, so a table
        /// created before a property existed gains that column; existing columns are never dropped
        /// or changed. Tables whose name matches no loaded type, or whose type has no IDataIO, are
        /// left alone.
        /// </summary>
        private void _UpgradeTableIfNeed(string tableName)
        {
            Type objType = _GetTableType(tableName);
            if (objType == null)
            {
                return;
            }
            IDataIO identifiable = ObjectIOFactory.GetIO(objType) as IDataIO;
            if (identifiable != null)
            {
                DataTable columns = GetDataTable("PRAGMA table_info('" + tableName.Replace("'", "''") + "')", null, null);
                IDictionary<String, int> orders = identifiable.GetObjectPropOrder();
                List<String> toAdd = new List<String>();
                foreach (var item in orders)
                {
                    bool found = false;
                    foreach (DataRow row in columns.Rows)
                    {
                        string columnName = row["name"] as string;
                        if (columnName == item.Key)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        toAdd.Add(item.Key);
                    }
                }
                foreach (string name in toAdd)
                {
                    // The column type comes from the property with the same name, so each key in
                    // the property order must name a public property of the type.
                    PropertyInfo prop = objType.GetProperty(name);
                    _dbcon.ExecuteQuery("ALTER TABLE " + SQLiteTools.QuoteName(tableName) + " ADD COLUMN " +
                        SQLiteTools.QuoteName(name) + " " + SQLiteTools.Type2SQLiteType(prop.PropertyType));
                }
            }
        }

        /// <summary>
        /// Returns only root objects; other objects are reached through their parents' children.
        /// The caches are cleared afterwards, so a second Load builds new instances.
        /// </summary>
        public List<object> Load()
        {
            List<object> objects = new List<object>();
            List<int> ids = _LoadDb();
            foreach (int id in ids)
            {
                if (LoadCtx != null && LoadCtx.IsCancelled)
                    break;
                IData obj = GetById(id);
                if (obj != null)
                {
                    objects.Add(obj);
                }
            }
            _rowsByid.Clear();
            _objects.Clear();
            return objects;
        }

        /// <summary>
        /// Lists table names from sqlite_master in ascending order, which is the order in which
        /// _LoadDb reads them.
        /// </summary>
        public ArrayList GetTables()
        {
            ArrayList tables = new ArrayList();
            string sql = "SELECT name FROM sqlite_master WHERE type = 'table'ORDER BY 1";
            DataTable dt = GetDataTable(sql, null, null);
            foreach (DataRow row in dt.Rows)
            {
                tables.Add(row.ItemArray[0].ToString());
            }
            return tables;
        }

        /// <summary>
        /// Any error reaches the caller. The TableRowsLoaded event fires only when tables is given.
        /// </summary>
        public DataTable GetDataTable(string sql, ArrayList tables, string table)
        {
            _OpenDbIfNeed();
            DataTable dt = new DataTable();
            // The query runs on a second connection object built from _dbcon and disposed after
            // the read; it is not tied to _tx.
            using (SQLiteConnection cnn = new SQLiteConnection(_dbcon))
            {
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                        if (tables != null)
                        {
                            TableRowsLoaded?.Invoke(tables, table, dt);
                        }
                        return dt;
                    }
                }
            }
        }

        public object Root { get; set; }

        /// <summary>
        /// Returns the same instance for an ID that is already built, and null for an ID with no
        /// row. The object goes into _objects before Populate and before its children are resolved,
        /// so a reference that leads back to it reuses this instance instead of recursing without
        /// end.
        /// </summary>
        public IData GetById(int id)
        {
            IData ret;
            if (_objects.TryGetValue(id, out ret))
            {
                return ret;
            }

            DataRow row;
            if (!_rowsByid.TryGetValue(id, out row))
            {
                return null;
            }
            object obj = _NewObjectFrom(row);
            IData identifiable = obj as IData;
            if (identifiable == null)
            {
                // Thrown when the type found for the table does not implement IData.
                throw new Exception("A non identifiable object found.");
            }
            identifiable.ID = id;
            IObjectIO io = ObjectIOFactory.GetIO(obj.GetType());
            lock (_objects)
            {
                _objects.Add(id, identifiable);
            }
            io.Populate(this, obj, row);
            ItemPopulated?.Invoke(obj);
            // Children holds a JSON array of child IDs, for example [4,7]; each ID is loaded
            // through GetById and passed to a public AddChild method found by reflection, and a
            // child with no row is passed as null.
            if (row.Table.Columns.Contains("Children"))
            {
                string json = row["Children"] as string;
                if (json != null)
                {
                    MethodInfo addChild = identifiable.GetType().GetMethod("AddChild");
                    if (addChild != null)
                    {
                        foreach (int childId in JsonConvert.DeserializeObject<List<int>>(json))
                        {
                            if (LoadCtx != null && LoadCtx.IsCancelled)
                                break;
                            addChild.Invoke(identifiable, new object[] { GetById(childId) });
                        }
                    }
                }
            }
            // AfterLoaded runs only after the children are attached, and ItemLoaded fires after
            // it.
            if (obj is IStoreAware storeAware)
            {
                storeAware.AfterLoaded();
            }
            ItemLoaded?.Invoke(identifiable);
            if (identifiable != null)
            {
                // When SetIOStateToSavedAfterLoad is true the loaded object counts as saved, so
                // Write skips it until it is modified.
                if (SetIOStateToSavedAfterLoad)
                    identifiable.SetSaved();
            }
            return identifiable;
        }

        /// <summary>
        /// Fills an existing object through its type's IObjectIO; a null object is ignored.
        /// </summary>
        public void Populate(object obj, object value)
        {
            if (obj == null)
            {
                return;
            }
            IObjectIO io = ObjectIOFactory.GetIO(obj.GetType());
            io.Populate(this, obj, value);
        }

        /// <summary>
        /// Resolves a table name to a type by asking each loaded assembly for that full type name
        /// and caching the first match. A name with no match is not cached, so each later call
        /// scans the assemblies again and returns null.
        /// </summary>
        private Type _GetTableType(string tableName)
        {
            Type type;
            if (!_tableTypes.TryGetValue(tableName, out type))
            {
                lock (_tableTypes)
                {
                    if (!_tableTypes.ContainsKey(tableName))
                    {
                        foreach (Assembly ai in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            Type at = ai.GetType(tableName);
                            if (at != null)
                            {
                                _tableTypes.Add(tableName, at);
                                return at;
                            }
                        }
                    }
                }
            }
            _tableTypes.TryGetValue(tableName, out type);
            return type;
        }

        private struct FactoryInfo
        {
            public MethodInfo Method { get; set; }
            public string Field0 { get; set; }
            public string Field1 { get; set; }
        }

        private readonly Dictionary<Type, FactoryInfo> _typeFactories = new Dictionary<Type, FactoryInfo>();
        private readonly Dictionary<string, Type> _tableTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Finds the first public static method, inherited ones included, that carries
        /// FactoryAttribute, and caches it together with the attribute's two field names. A type
        /// without such a method is not cached and gets a default FactoryInfo whose Method is null,
        /// not an empty nullable.
        /// </summary>
        private FactoryInfo? _GetFactoryInfo(Type type)
        {
            FactoryInfo cached;
            if (_typeFactories.TryGetValue(type, out cached))
            {
                return cached;
            }
            lock (_typeFactories)
            {
                if (!_typeFactories.ContainsKey(type))
                {
                    foreach (MethodInfo mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy))
                    {
                        FactoryAttribute attribute = mi.GetCustomAttribute(typeof(FactoryAttribute)) as FactoryAttribute;
                        if (attribute != null)
                        {
                            var info = new FactoryInfo()
                            {
                                Method = mi,
                                Field0 = attribute.Field0,
                                Field1 = attribute.Field1
                            };
                            _typeFactories.Add(type, info);
                            return info;
                        }
                    }
                }
            }
            _typeFactories.TryGetValue(type, out cached);
            return cached;
        }

        /// <summary>
        /// NativeObject types that have a factory are built by it: an empty Field0 means no
        /// arguments, Field0 and Field1 pass those two columns of the row, and Field0 alone passes
        /// one column. Every other case uses the parameterless constructor.
        /// </summary>
        private object _NewObjectFrom(DataRow row)
        {
            Type type = _GetTableType(row.Table.TableName);
            if (typeof(NativeObject).IsAssignableFrom(type))
            {
                var info = _GetFactoryInfo(type);
                if (info.HasValue)
                {
                    if (info.Value.Method != null)
                    {
                        if (String.IsNullOrEmpty(info.Value.Field0))
                        {
                            return info.Value.Method.Invoke(null, new object[] { });
                        }
                        else if (!String.IsNullOrEmpty(info.Value.Field0) && !String.IsNullOrEmpty(info.Value.Field1))
                        {
                            return info.Value.Method.Invoke(null, new object[] { row[info.Value.Field0], row[info.Value.Field1] });
                        }
                        else if (!String.IsNullOrEmpty(info.Value.Field0))
                        {
                            return info.Value.Method.Invoke(null, new object[] { row[info.Value.Field0] });
                        }
                    }
                }
            }
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// The name is passed as a bound parameter; any error, including a failure to open the
        /// database, yields false.
        /// </summary>
        public bool tableIsExsit(string tableName)
        {
            string sql = "SELECT name FROM sqlite_master WHERE type = 'table' AND name=@name ORDER BY 1";
            try
            {
                _OpenDbIfNeed();
                using var dao = _dbcon.CreateCommand();
                dao.CommandText = sql;
                dao.Parameters.AddWithValue("@name", tableName);
                var ds = new DataSet();
                using var da = new SQLiteDataAdapter(dao);
                da.Fill(ds);
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
