using VALMELOR.Logical;

namespace VALMELOR.Model.IO {
    /// <summary>
    /// Stores an IParcleable as the bytes it gives, and fills it from them again.
    /// </summary>
    internal class ParcleableIO : ObjectIOBase {
        public ParcleableIO(Type type) : base(type) { }

        public override object? Write(Store storage, object record) {
            return (record as IParcleable)?.ToBytes();
        }

        public override void Populate(Store storage, object? obj, object? value) {
            if (obj is IParcleable parcleable && value is byte[] data) {
                parcleable.FromBytes(data);
            }
        }

        public override object? GetPropValue(object? m, string propName) { return null; }
    }
}
