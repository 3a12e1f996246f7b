using System.Runtime.InteropServices;

namespace VALMELOR.Foundation.Marshalers;

/// <summary>
/// Turns a native UTF-16 string into a managed string. The native string belongs to its owner, so
/// nothing is freed.
/// </summary>
public class NativeUTF16ToString : ICustomMarshaler
{
    private static readonly NativeUTF16ToString _instance = new();

    public static ICustomMarshaler GetInstance(string cookie) => _instance;

    public object MarshalNativeToManaged(IntPtr pNativeData) => Marshal.PtrToStringUni(pNativeData);

    public IntPtr MarshalManagedToNative(object managedObj) => throw new NotSupportedException();

    public void CleanUpNativeData(IntPtr pNativeData)
    {
    }

    public void CleanUpManagedData(object managedObj)
    {
    }

    public int GetNativeDataSize() => -1;
}
