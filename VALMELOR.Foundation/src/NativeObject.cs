namespace VALMELOR.Foundation;

/// <summary>
/// Marks a type that wraps a native handle; Store builds such types through their [Factory] method.
/// </summary>
public interface NativeObject
{
}
