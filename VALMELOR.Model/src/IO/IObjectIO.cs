using System;
using Newtonsoft.Json;
using VALMELOR.Logical;
using VALMELOR.Logical.Attributes;
using VALMELOR.Logical.Extensions;
using VALMELOR.Model.SQLite;

namespace VALMELOR.Model.IO
{
    /// <summary>
    /// Per-type serializer used by Store to write objects and populate them from stored values.
    /// </summary>
    public interface IObjectIO
    {
        Type ObjectType { get; }

        object Write(Store storage, object record);
        void Populate(Store storage, object obj, object value);

        /// <summary>
        /// object public properties
        /// </summary>
        /// <param name="m">IObject instance</param>
        /// <param name="callback">void(name, value)</param>
        void GetPropsValuesOfType_IEntry(object m, Action<string, IEntry> callback);
        /// <summary>
        /// object public properties
        /// </summary>
        /// <param name="m">IObject instance</param>
        /// <param name="callback">void(name, value)</param>
        void GetPropsValuesOfType_String(object m, Action<string, string> callback);
        /// <summary>
        /// Returns the value of the named property of m.
        /// </summary>
        object GetPropValue(object m, string propName);
        void Flush();
    }
}
