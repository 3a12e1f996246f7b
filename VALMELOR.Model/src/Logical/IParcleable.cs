namespace VALMELOR.Logical {
    /// <summary>
    /// An object stored as a BLOB of the bytes it gives.
    /// </summary>
    public interface IParcleable {
        byte[] ToBytes();

        void FromBytes(byte[] data);
    }
}
