// Stand-in for the native side of ngoClipMaskList: the engine's list of a clip's masks.
unsafe partial class ngoClipMaskList
{
	// Without the engine the list holds no mask: none is found or selected.
	public uint GetFilterCount()
	{
		return 0;
	}

	public uint GetFilterIndex(NGID id)
	{
		return uint.MaxValue;
	}

	public NGID GetFilterId(uint index)
	{
		return NGID.InvalidId;
	}

	public uint GetClipMaskNameIndex(uint index)
	{
		return uint.MaxValue;
	}

	public uint GetSelectedIndex()
	{
		return uint.MaxValue;
	}
}
