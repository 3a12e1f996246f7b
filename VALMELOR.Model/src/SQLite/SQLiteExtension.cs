/*
 * Extension helpers that run SQL on a SQLite connection, plus tools that map .NET types to SQLite
 * column types and quote names. Execute retries a command callback while SQLite reports a schema
 * change. The query helpers fill a DataSet through a data adapter. The overloads that take a
 * command dispose it after use, so the caller must not reuse it.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace VALMELOR.Model.SQLite {
    using _ctype = SQLiteTools.ColumnType;

    internal static class SQLiteExtension {
        /// <summary>
        /// A new command is created and disposed on every attempt, so the callback must not keep
        /// it. Any SQLite error other than a schema change is rethrown, and so is the schema error
        /// once the retry limit is reached. Other exception types are not caught.
        /// </summary>
        public static void Execute(this SQLiteConnection connection, string sql, Action<SQLiteCommand> doing, SQLiteTransaction tx) {
            int tryCount = 0;
            while (true) {
                bool succ = false;
                bool needRetry = false;
                using SQLiteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.Transaction = tx;
                try {
                    doing?.Invoke(command);
                    succ = true;
                    break;

                }
                catch (SQLiteException e) {
                    if (e.ResultCode == SQLiteErrorCode.Schema && tryCount < _maxTryCount) {
                        needRetry = true;
                    }
                    else {
                        throw;
                    }
                }

                if (!succ && needRetry) {
                    // At most 600 retries of 50 ms each, about 30 seconds; after that the schema
                    // error is thrown.
                    if (tryCount < _maxTryCount) {
                        Thread.Sleep(50);
                        tryCount++;
                    }
                    else {
                        break;
                    }
                }
                else {
                    break;
                }
            }
        }

        public static int ExecuteCommand(this SQLiteConnection connection, string sql) {
            using SQLiteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteNonQuery();
        }

        public static int ExecuteCommand(this SQLiteConnection connection, SQLiteCommand command) {
            int ret = command.ExecuteNonQuery();
            command.Dispose();
            return ret;
        }

        public static DataSet ExecuteQuery(this SQLiteConnection connection, string sql) {
            using SQLiteCommand command = connection.CreateCommand();

            command.CommandText = sql;

            DataSet ret = new DataSet();
            using SQLiteDataAdapter adapter = new(command);
            adapter.Fill(ret);
            return ret;
        }

        public static DataSet ExecuteQuery(this SQLiteConnection connection, SQLiteCommand command) {
            DataSet ret = new DataSet();
            using SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
            adapter.Fill(ret);
            command.Dispose();
            return ret;
        }

        private const int _maxTryCount = 600;
    }

    internal static class SQLiteTools {
        /// <summary>
        /// bool is stored as an integer along with the small integer types; long and ulong need the
        /// 64-bit column.
        /// </summary>
        readonly static HashSet<Type> _intTypes = new() {typeof(int), typeof(uint), typeof(short), typeof(ushort), typeof(bool)};
        readonly static HashSet<Type> _longTypes = new() {typeof(long), typeof(ulong)};
        readonly static HashSet<Type> _realTypes = new() {typeof(float), typeof(double), typeof(decimal)};

        //SQLite支持的类型文档
        //https://sqlite.org/datatype3.html
        internal enum ColumnType {
            NULL,
            INT,
            BIGINT,
            REAL,
            TEXT,
            BLOB,
        };

        /// <summary>
        /// Brackets keep dotted names whole: a type FullName such as Ns.Item becomes the single
        /// identifier [Ns.Item].
        /// </summary>
        public static string QuoteName(string name)
            => "[" + name + "]";

        public static string ParameterName(string name)
            => "@" + name;

        public static string Type2SQLiteType(Type type) {
            return ToColumnType(type).ToString();
        }

        /// <summary>
        /// Checks run in order and the first match wins. Anything unmatched falls back to TEXT; for
        /// example, a List&lt;int&gt; maps to TEXT.
        /// </summary>
        public static ColumnType ToColumnType(Type type) {
            if (type == typeof(string)) {
                return _ctype.TEXT;
            }

            if (_intTypes.Contains(type)) {
                return _ctype.INT;
            }

            if (_longTypes.Contains(type)) {
                return _ctype.BIGINT;
            }

            if (_realTypes.Contains(type)) {
                return _ctype.REAL;
            }

            // Dates and time spans map to the 64-bit integer column.
            if (type == typeof(DateTime)) {
                return _ctype.BIGINT;
            }

            if (type == typeof(TimeSpan)) {
                return _ctype.BIGINT;
            }

            if (type == typeof(byte[]) ||
                typeof(VALMELOR.Logical.IParcleable).IsAssignableFrom(type)) {
                return _ctype.BLOB;
            }

            // Any enum maps to INT here, whatever its underlying type, because the enum's own type
            // is not in the integer sets.
            if (type.IsEnum) {
                return _ctype.INT;
            }

            // Data objects map to an integer column, which matches IDataIO.Write storing them as
            // their ID.
            if (typeof(VALMELOR.Logical.IData).IsAssignableFrom(type)) {
                return _ctype.INT;
            }

            return _ctype.TEXT;
        }
    }
}
