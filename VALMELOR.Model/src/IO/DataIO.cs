/*
 * Converts an IData object's mapped properties to and from one table row. The constructor fixes
 * the property list once, and a property's index there is also its parameter position.
 * PopulateDbParameters hands nested data, parcels and lists to Store.Write and turns dates, spans
 * and enums into 64-bit integers. Populate reverses each conversion from a loaded DataRow. The
 * name-based readers at the end scan all public properties, IOIgnore ones included.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using VALMELOR.Logical;
using VALMELOR.Logical.Attributes;

namespace VALMELOR.Model.IO {
    /// <summary>
    /// Maps the type's public properties without IOIgnore to columns, in the order GetProperties
    /// gives them, the same order Store._CreateTable uses.
    /// </summary>
    internal class DataIO : IDataIO {
        /// <summary>
        /// For Note, IOIgnore drops Body and Mark, so _props is ID, Title, Size and _order maps
        /// them to 0, 1 and 2, the placeholder order of its insert SQL.
        /// </summary>
        public DataIO(Type type) : base(type) {
            _props = type.GetProperties().Where(p => p.GetCustomAttribute(typeof(IOIgnoreAttribute)) == null).ToArray();
            _order = new Dictionary<string, int>();
            for (int i = 0; i < _props.Length; i++) {
                _order[_props[i].Name] = i;
            }
        }

        public override IDictionary<string, int> GetObjectPropOrder() {
            return _order;
        }

        /// <summary>
        /// parameters must already hold one entry per mapped property, in _props order, since
        /// values are set by index only.
        /// </summary>
        public override void PopulateDbParameters(Store store, object? m, DbParameterCollection parameters) {
            for (int i = 0; i < _props.Length; i++) {
                object? value = _props[i].GetValue(m);
                if (value is IData || value is IParcleable || (value is IEnumerable && value is not string)) {
                    value = store.Write(value);
                }
                else if (value is DateTime time) {
                    value = time.Ticks;
                }
                else if (value is TimeSpan span) {
                    value = span.Ticks;
                }
                else if (value is Enum) {
                    // Enums are stored as their integer value, so Kind.Folder becomes 2; DateTime
                    // and TimeSpan keep their ticks.
                    value = Convert.ToInt64(value);
                }

                // Null becomes DBNull, which Populate later skips, leaving the property at its
                // constructed default.
                parameters[i].Value = value ?? DBNull.Value;
            }
        }

        /// <summary>
        /// value is the row that Store.GetById passes. Children are left to GetById, which attaches
        /// them through AddChild.
        /// </summary>
        public override void Populate(Store storage, object? obj, object? value) {
            if (obj == null || value is not DataRow row) {
                return;
            }

            foreach (PropertyInfo prop in _props) {
                if (!prop.CanWrite || prop.Name == "Children" || !row.Table.Columns.Contains(prop.Name) || row[prop.Name] is DBNull) {
                    continue;
                }

                object v = row[prop.Name];
                Type type = prop.PropertyType;
                if (typeof(IData).IsAssignableFrom(type)) {
                    // The column holds the referenced object's ID; GetById loads that object, so
                    // references are followed on load.
                    prop.SetValue(obj, storage.GetById(Convert.ToInt32(v)));
                }
                else if (typeof(IParcleable).IsAssignableFrom(type)) {
                    object parcleable = Activator.CreateInstance(type)!;
                    storage.Populate(parcleable, v);
                    prop.SetValue(obj, parcleable);
                }
                else if (type != typeof(string) && type != typeof(byte[]) && typeof(IEnumerable).IsAssignableFrom(type)) {
                    // An existing list, such as one from a property initializer, is filled in
                    // place; a new one is made only when null.
                    object? list = prop.GetValue(obj);
                    if (list == null) {
                        list = Activator.CreateInstance(type);
                        prop.SetValue(obj, list);
                    }

                    storage.Populate(list, v);
                }
                else if (type == typeof(DateTime)) {
                    // new DateTime(ticks) has Unspecified kind, so the saved DateTime's kind is
                    // not kept.
                    prop.SetValue(obj, new DateTime(Convert.ToInt64(v)));
                }
                else if (type == typeof(TimeSpan)) {
                    prop.SetValue(obj, new TimeSpan(Convert.ToInt64(v)));
                }
                else if (type.IsEnum) {
                    prop.SetValue(obj, Enum.ToObject(type, v));
                }
                else {
                    // Plain values are converted from the type SQLite returned, for example a
                    // 64-bit integer into an int property.
                    prop.SetValue(obj, Convert.ChangeType(v, type));
                }
            }
        }

        /// <summary>
        /// Reads by name from all public properties, so IOIgnore ones work too; an unknown name
        /// gives null.
        /// </summary>
        public override object? GetPropValue(object? m, string propName) {
            return ObjectType.GetProperty(propName)?.GetValue(m);
        }

        public override void GetPropsValuesOfType_String(object? m, Action<string, string?> callback) {
            foreach (PropertyInfo prop in ObjectType.GetProperties()) {
                if (prop.PropertyType == typeof(string)) {
                    callback(prop.Name, prop.GetValue(m) as string);
                }
            }
        }

        public override void GetPropsValuesOfType_IEntry(object? m, Action<string, IEntry?> callback) {
            foreach (PropertyInfo prop in ObjectType.GetProperties()) {
                if (typeof(IEntry).IsAssignableFrom(prop.PropertyType)) {
                    callback(prop.Name, prop.GetValue(m) as IEntry);
                }
            }
        }

        private readonly PropertyInfo[] _props;
        private readonly Dictionary<string, int> _order;
    }
}
