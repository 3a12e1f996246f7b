/*
 * Base for per-type readers and writers. It records the handled type at construction and requires
 * Write and GetPropValue. Population, flushing and property enumeration do nothing unless a
 * subclass overrides them.
 */
using System;
using VALMELOR.Model.SQLite;

namespace VALMELOR.Model.IO {
    public abstract class ObjectIOBase :IObjectIO{
        public Type ObjectType { get; protected set; }

        protected ObjectIOBase(Type type) {
            ObjectType = type;
        }

        public abstract object? Write(Store storage, object record);

        public virtual void Populate(Store storage, object? obj, object? value) {}

        public virtual void Flush() {}

        public virtual void GetPropsValuesOfType_IEntry(object? m, Action<string, VALMELOR.Logical.IEntry?> callback) { }

        public virtual void GetPropsValuesOfType_String(object? m, Action<string, string?> callback) { }

        public abstract object? GetPropValue(object? m, string propName);
    }
}
