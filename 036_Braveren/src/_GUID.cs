using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The native 16-byte GUID, with the same layout as System.Guid.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _GUID
{
	private Guid _value;

	public _GUID(Guid value)
	{
		_value = value;
	}

	public static implicit operator Guid(_GUID guid)
	{
		return guid._value;
	}
}
