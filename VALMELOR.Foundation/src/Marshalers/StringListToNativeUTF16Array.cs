using System.Runtime.InteropServices;

namespace VALMELOR.Foundation.Marshalers;

/// <summary>
/// Turns a list of strings into a native array of UTF-16 string pointers, ended by a null pointer,
/// and frees both again after the call.
/// </summary>
public class StringListToNativeUTF16Array : ICustomMarshaler
{
    private static readonly StringListToNativeUTF16Array _instance = new();

    public static ICustomMarshaler GetInstance(string cookie) => _instance;

    public IntPtr MarshalManagedToNative(object managedObj)
    {
        var list = (IList<string>)managedObj;
        IntPtr array = Marshal.AllocHGlobal(IntPtr.Size * (list.Count + 1));
        for (int i = 0; i < list.Count; i++)
        {
            Marshal.WriteIntPtr(array, i * IntPtr.Size, Marshal.StringToHGlobalUni(list[i]));
        }
        Marshal.WriteIntPtr(array, list.Count * IntPtr.Size, IntPtr.Zero);
        return array;
    }

    public void CleanUpNativeData(IntPtr pNativeData)
    {
        for (int i = 0; Marshal.ReadIntPtr(pNativeData, i * IntPtr.Size) != IntPtr.Zero; i++)
        {
            Marshal.FreeHGlobal(Marshal.ReadIntPtr(pNativeData, i * IntPtr.Size));
        }
        Marshal.FreeHGlobal(pNativeData);
    }

    public object MarshalNativeToManaged(IntPtr pNativeData) => throw new NotSupportedException();

    public void CleanUpManagedData(object managedObj)
    {
    }

    public int GetNativeDataSize() => -1;
}
