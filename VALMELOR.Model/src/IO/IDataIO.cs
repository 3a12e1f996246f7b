/*
 * Builds and caches the INSERT and UPDATE statements for one data type, and writes a reference to
 * an identifiable object as its ID. Subclasses supply the column order through GetObjectPropOrder
 * and bind values through PopulateDbParameters. The placeholders are anonymous ?, so the
 * parameters added there must follow the column order used here.
 */
using System.Text;
using System.Data.Common;
using VALMELOR.Logical;
using VALMELOR.Model.SQLite;

namespace VALMELOR.Model.IO {
    public abstract class IDataIO : ObjectIOBase {
        protected IDataIO(Type type) : base(type){}
        
        /// <summary>
        /// The statement is built once. An empty cache means it is not yet built, and a built
        /// statement is never empty. Example: order {ID:0, Name:1} on type Ns.T gives INSERT INTO
        /// [Ns.T]([ID],[Name]) VALUES(?,?).
        /// </summary>
        public string GetInsertSQL() {
            if (!string.IsNullOrEmpty(_insertSQL)) {
                return _insertSQL;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO ");
            sb.Append(SQLiteTools.QuoteName(ObjectType.FullName));
            sb.Append("(");
            IDictionary<string, int> nameOrderDic = GetObjectPropOrder();
            // Order values must be distinct and run from 0 to Count-1. A value outside that range
            // throws when used as an index, and a gap leaves a null name in the array.
            string[] names = new string[nameOrderDic.Count];
            foreach (var kvp in nameOrderDic) {
                names[kvp.Value] = kvp.Key;
            }

            for (int i = 0; i < names.Length; i++) {
                if (i > 0) {
                    sb.Append(",");
                }

                sb.Append(SQLiteTools.QuoteName(names[i]));
            }

            sb.Append(") VALUES(");
            for (int i = 0; i < names.Length; i++) {
                if (i > 0) {
                    sb.Append(",");
                }

                sb.Append("?");
            }

            sb.Append(")");
            _insertSQL = sb.ToString();
            return _insertSQL;
        }

        public string GetUpdateSQL() {
            if (!string.IsNullOrEmpty(_updateSQL)) {
                return _updateSQL;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ");
            sb.Append(SQLiteTools.QuoteName(ObjectType.FullName));
            sb.Append(" SET ");
            IDictionary<string, int> nameOrderDic = GetObjectPropOrder();
            string[] names = new string[nameOrderDic.Count];
            foreach (var kvp in nameOrderDic) {
                names[kvp.Value] = kvp.Key;
            }

            for (int i = 0; i < names.Length; i++) {
                if (i > 0) {
                    sb.Append(",");
                }

                sb.Append(SQLiteTools.QuoteName(names[i]));
                sb.Append(" = ?");
            }

            // The ID placeholder comes last, so an update binds one value per column and then the
            // row's ID as the final parameter.
            sb.Append(" WHERE ID = ?");
            _updateSQL = sb.ToString();
            return _updateSQL;
        }

        public override object? Write(Store storage, object? o) {
            if (o == null) {
                return null;
            }

            // A reference to a data object is stored as its ID, not its contents; null stays null
            // and any other type throws.
            if (o is IData od) {
                return od.ID;
            }

            throw new ModelIOException("Unexpected object type for IdentifiableIO, the object is not identifiable");
        }

        public abstract IDictionary<string, int> GetObjectPropOrder();

        public abstract void PopulateDbParameters(Store store, object? m, DbParameterCollection parameters);

        public override void Flush() { }

        private string _insertSQL = string.Empty;
        private string _updateSQL = string.Empty;
    }
}
