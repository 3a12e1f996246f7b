namespace VALMELOR.Logical.Attributes {
    /// <summary>
    /// Marks the static method that builds a NativeObject type on load; Field0 and Field1 name the
    /// columns whose values it takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FactoryAttribute : Attribute {
        public string Field0 { get; set; }

        public string Field1 { get; set; }
    }
}
