using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Native path of sub-object ids: the word points at a block holding the id count followed by the ids.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal unsafe struct CObjPath
{
	private int* _block;

	/// <summary>
	/// A view of the path's ids.
	/// </summary>
	internal struct IdArray
	{
		public int* Pointer;
	}

	internal uint GetLength()
	{
		return _block == null ? 0u : (uint)_block[0];
	}

	internal IdArray GetIDs()
	{
		IdArray ids;
		ids.Pointer = _block == null ? null : _block + 1;
		return ids;
	}
}
