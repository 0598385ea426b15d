using System;
using System.Runtime.InteropServices;

/// <summary>
/// Identity of the null playee: it plays nothing, so every null playee id equals every other.
/// </summary>
[Serializable]
internal class CNullPlayeeId : CPlayeeId
{
    /// <summary> GetHashCode </summary>
    public override int GetHashCode()
    {
        return typeof(CNullPlayeeId).GetHashCode();
    }

    /// <summary> Equals </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object other)
    {
        return other != null && other.GetType() == GetType();
    }
}
