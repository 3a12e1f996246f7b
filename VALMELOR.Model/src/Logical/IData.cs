namespace VALMELOR.Logical {
    /// <summary>
    /// An object that Store keeps in its type's table, identified by ID.
    /// </summary>
    public interface IData {
        int ID { get; set; }
    }
}
