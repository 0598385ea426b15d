// Stand-in for the native side of ngoFilterList: the engine's filter list of the object.
using vfcore;

unsafe partial class ngoFilterList
{
	private CNGFilterList* GetCNGFilterList()
	{
		return (CNGFilterList*)_pObj.GetRtObject();
	}

	// Without the engine the list holds no filter: none is active or found, and there is nothing to copy.
	public bool GetFilterActive(uint index)
	{
		return false;
	}

	public uint GetFilterIndex(NGID id)
	{
		return uint.MaxValue;
	}

	public NGID GetFilterId(uint index)
	{
		return NGID.InvalidId;
	}

	public Braveren.TaltaNia.IClipboardObject Clipboard()
	{
		return null;
	}
}
