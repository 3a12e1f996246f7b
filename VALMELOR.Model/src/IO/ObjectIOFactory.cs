/*
 * Caches one IO per type: data objects get DataIO, parcels ParcleableIO, other non-string
 * enumerables ListIO, and any other type throws ModelIOException. Concurrent first calls may build
 * an IO twice, but GetOrAdd keeps one.
 */
using System.Collections;
using System.Collections.Concurrent;
using VALMELOR.Logical;

namespace VALMELOR.Model.IO {
    /// <summary>
    /// One IO per type, cached; safe to call from the IO thread and the caller's.
    /// </summary>
    public static class ObjectIOFactory {
        public static IObjectIO GetIO(Type type) {
            return _ios.GetOrAdd(type, _CreateIO);
        }

        private static IObjectIO _CreateIO(Type type) {
            // Order matters: a type both IData and IEnumerable gets DataIO.
            if (typeof(IData).IsAssignableFrom(type)) {
                return new DataIO(type);
            }

            if (typeof(IParcleable).IsAssignableFrom(type)) {
                return new ParcleableIO(type);
            }

            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type)) {
                return new ListIO { ObjectType = type };
            }

            throw new ModelIOException("No IO for type " + type.FullName);
        }

        private static readonly ConcurrentDictionary<Type, IObjectIO> _ios = new ConcurrentDictionary<Type, IObjectIO>();
    }
}
