/*
 * Stores a collection as a JSON array string and refills a collection from one. Data and
 * parcelable elements are written through the store. On reading, a list whose element type is a
 * data type turns each array entry back into an object by looking up its ID.
 */
using VALMELOR.Logical;
using Newtonsoft.Json;
using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALMELOR.Model.IO {
    internal class ListIO : IObjectIO {
        public Type ObjectType { get; set; }

        /// <summary>
        /// 列表，每个元素需要能够序列化到Json
        /// </summary>
        public object? Write(Store storage, object? record) {
            // Byte arrays pass through unchanged, and Populate leaves them alone on the read side.
            if (record is byte[]) {
                return record;
            }

            if (record == null) {
                return null;
            }

            List<object?> jarr = new List<object?>();
            IEnumerable? enmObj = record as IEnumerable;
            if (enmObj != null) {
                foreach (object? obj in enmObj) {
                    if (!(obj is IData) && !(obj is IParcleable)) {
                        jarr.Add(obj);
                    }
                    else {
                        jarr.Add(storage.Write(obj));
                    }
                }
            }

            // An empty collection, or a value that is not enumerable, is stored as null rather
            // than as an empty array.
            if (jarr.Count == 0) {
                return null;
            }

            return JsonConvert.SerializeObject(jarr);
        }

        public void Flush() { }

        public void Populate(Store storage, object? obj, object? v) {
            if (obj is byte[]) {
                return;
            }

            if (obj == null) {
                return;
            }

            string? strJarr = v as string;
            if (strJarr != null) {
                // The target collection is filled in place through its Add method, found by
                // reflection; without one, nothing is added.
                MethodInfo? add = obj.GetType().GetMethod("Add");
                if (add != null) {
                    bool isDataList = false;
                    var typeArr = obj.GetType().GetGenericArguments();
                    // Only the first generic argument decides. For example, "[3,7]" read into a
                    // list of a data type adds GetById(3) and GetById(7).
                    if(typeArr != null && typeArr.Length > 0 && typeof(IData).IsAssignableFrom( typeArr[0])) {
                        isDataList = true;
                    }

                    IList<object>? jarr = JsonConvert.DeserializeObject<IList<object>>(strJarr);
                    foreach (object jobj in jarr) {
                        if(isDataList) {
                            add.Invoke(obj, new object[]{ storage.GetById(Convert.ToInt32(jobj)) });
                        }
                        else {
                            add.Invoke(obj, new object[] { jobj });
                        }
                    }
                }
            }

        }

        public void GetPropsValuesOfType_IEntry(object? m, Action<string, IEntry?> callback) { }

        public void GetPropsValuesOfType_String(object? m, Action<string, string?> callback) { }

        public object? GetPropValue(object? m, string propName) { return null; }
    }
}
