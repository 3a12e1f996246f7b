namespace VALMELOR.Logical.Attributes {
    /// <summary>
    /// The property gets no column and is neither written nor loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IOIgnoreAttribute : Attribute {
    }
}
