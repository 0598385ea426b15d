// Stand-in for the native rtiBase glue of RtiDVDProjectBase: binding the wrapper to an engine object's interface.
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;
using vfcore;

unsafe partial class RtiDVDProjectBase
{
	public RtiDVDProjectBase()
	{
		_pInterface = new DVDProjectHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiDVDProjectBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a project has no buckets, menus, links, program chains or anchors: every
	// count is 0, no UID is of a kind, an index or UID asked for is none (uint.MaxValue, 0), and
	// lists come back empty.
	private const uint NoIndex = uint.MaxValue;

	public uint GetNBuckets() { return 0; }
	public NGID GetBucketId(ID projectId, uint index) { return NGID.InvalidId; }
	public uint GetBucketIndex(NGID bucketId) { return NoIndex; }
	public uint GetNMenus() { return 0; }
	public NGID GetMenuId(ID projectId, uint index) { return NGID.InvalidId; }
	public uint GetMenuIndex(NGID menuId) { return NoIndex; }
	public uint Menu_GetMenuSequenceIndex(uint menuIndex) { return NoIndex; }
	public bool Menu_IsUnreachable(uint menuIndex) { return false; }
	public uint GetNMenuSequences() { return 0; }
	public uint MenuSequence_GetFirst(uint sequenceIndex) { return NoIndex; }
	public uint MenuSequence_GetLast(uint sequenceIndex) { return NoIndex; }
	public uint MenuSequence_GetActive() { return NoIndex; }
	public bool UID_IsPGC(uint uid) { return false; }
	public bool UID_IsAnchor(uint uid) { return false; }
	public bool UID_IsMenuLink(uint uid) { return false; }
	public bool UID_IsMenu(uint uid) { return false; }

	public bool AnchorUID_GetBucketAndAnchorIndex(uint anchorUID, out uint bucketIndex, out uint anchorIndex)
	{
		bucketIndex = NoIndex;
		anchorIndex = NoIndex;
		return false;
	}

	public bool MenuLinkUID_GetMenuAndLinkIndex(uint linkUID, out uint menuIndex, out uint linkIndex)
	{
		menuIndex = NoIndex;
		linkIndex = NoIndex;
		return false;
	}

	public bool MenuRenderID_GetLink(uint menuIndex, uint renderID, out uint linkUID, out uint linkIndex)
	{
		linkUID = 0;
		linkIndex = NoIndex;
		return false;
	}

	public bool Link_IsSelected(uint linkUID) { return false; }
	public uint Link_GetRenderID(uint linkUID) { return 0; }
	public uint Link_GetTargetUID(uint linkUID) { return 0; }
	public string Link_GetName(uint linkUID) { return string.Empty; }
	public eMenuButtonType Link_GetType(uint linkUID) { return default(eMenuButtonType); }
	public uint PGC_GetNItems() { return 0; }
	public uint PGC_GetIndex(uint pgcUID) { return NoIndex; }
	public uint PGC_GetTargetUID(uint pgcIndex) { return 0; }

	public uint PGC_GetOriginUID(uint pgcIndex, out uint menuIndex, out uint linkIndex)
	{
		menuIndex = NoIndex;
		linkIndex = NoIndex;
		return 0;
	}

	public bool PGC_IsStartSelected(uint pgcIndex) { return false; }
	public bool PGC_IsEndSelected(uint pgcIndex) { return false; }
	public uint PGC_GetNPrograms(uint pgcIndex) { return 0; }
	public uint PGC_Program_GetStartUID(uint pgcIndex, uint pgIndex) { return 0; }
	public uint PGC_Program_GetEndUID(uint pgcIndex, uint pgIndex) { return 0; }
	public uint PGC_GetMenuSequenceIndex(uint pgcUID) { return NoIndex; }

	public bool Anchor_GetLinks(uint anchorUID, out List<uint> startLinkUIDs, out List<uint> endLinkUIDs)
	{
		startLinkUIDs = new List<uint>();
		endLinkUIDs = new List<uint>();
		return false;
	}

	public bool Anchor_GetProgramChains(uint anchorUID, out List<uint> startProgramChainUIDs, out List<uint> endProgramChainUIDs)
	{
		startProgramChainUIDs = new List<uint>();
		endProgramChainUIDs = new List<uint>();
		return false;
	}

	public bool Anchor_GetTopmostProgramChains(uint anchorUID, out List<uint> startProgramChainUIDs, out List<uint> endProgramChainUIDs)
	{
		startProgramChainUIDs = new List<uint>();
		endProgramChainUIDs = new List<uint>();
		return false;
	}

	public bool AnchorList_GetInfo(out List<IAnchorInfo> infos)
	{
		infos = new List<IAnchorInfo>();
		return false;
	}

	public List<uint> Anchor_FindPGStart(uint anchorUID) { return new List<uint>(); }
	public List<uint> Anchor_FindPGEnd(uint anchorUID) { return new List<uint>(); }
	public string Anchor_GetLabel(uint anchorUID, bool start) { return string.Empty; }
	public uint Anchor_GetTopmostMenuSequenceIndex(uint anchorUID, bool start) { return NoIndex; }
	public uint Anchor_GetCount(uint bucketIndex) { return 0; }
	public MTime Anchor_GetPosition(uint bucketIndex, uint index) { return MTime.Unassigned; }
	public bool Anchor_IsSelected(uint bucketIndex, uint index) { return false; }
	public uint Anchor_GetUID(uint bucketIndex, uint index) { return 0; }
	public uint Anchor_GetIndex(uint bucketIndex, uint anchorUID) { return NoIndex; }
}
