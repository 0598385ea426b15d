// Stand-in for the native rtiBase glue of SequenceWrapper: binding the wrapper to an engine object's interface.
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;
using vfcore;

unsafe partial class SequenceWrapper
{
	public SequenceWrapper()
	{
		_pInterface = new NgSequenceHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SequenceWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// The clip in and out points set for a sequence's tracks (SetClipInfo), kept per sequence and track.
	private static readonly Dictionary<string, List<KeyValuePair<double, double>>> _clipInfos = new Dictionary<string, List<KeyValuePair<double, double>>>();

	private List<KeyValuePair<double, double>> ClipInfos(int trackIndex)
	{
		string key = (long)_pInterface.GetNativePointer() + "/" + trackIndex;
		List<KeyValuePair<double, double>> infos;
		if (!_clipInfos.TryGetValue(key, out infos))
		{
			infos = new List<KeyValuePair<double, double>>();
			_clipInfos[key] = infos;
		}
		return infos;
	}

	public void SetClipInfo(int trackIndex, double clipIn, double clipOut)
	{
		lock (_clipInfos)
		{
			ClipInfos(trackIndex).Add(new KeyValuePair<double, double>(clipIn, clipOut));
		}
	}

	public void ClearClipInfo(int trackIndex)
	{
		lock (_clipInfos)
		{
			ClipInfos(trackIndex).Clear();
		}
	}

	public uint GetClipCount(int trackIndex)
	{
		lock (_clipInfos)
		{
			return (uint)ClipInfos(trackIndex).Count;
		}
	}

	public double GetClipIn(int trackIndex, int index)
	{
		lock (_clipInfos)
		{
			return ClipInfos(trackIndex)[index].Key;
		}
	}

	public double GetClipOut(int trackIndex, int index)
	{
		lock (_clipInfos)
		{
			return ClipInfos(trackIndex)[index].Value;
		}
	}

	// The split shapes the sequence holds (Module1 keeps them per sequence and track).
	public uint GetSplitGraphCount()
	{
		return (uint)Module1.GetSplitGraphs(_pInterface.GetNativePointer(), MTime.Unassigned).Count;
	}

	// Without the engine a sequence has no tracks, focus, selection, trim or ranges: counts are 0,
	// an index asked for is none (uint.MaxValue), times are unassigned, snapping leaves a position
	// where it is, and lists and clipboards are empty.
	public uint Track_GetNTracks() { return 0; }
	public uint Track_GetMainTrackIndex() { return uint.MaxValue; }
	public uint Track_GetStoryTrackIndex() { return uint.MaxValue; }
	public uint Track_GetNItems(uint trackIndex) { return 0; }
	public uint Track_GetIndex(uint trackId) { return uint.MaxValue; }
	public uint Track_GetEntryId(uint trackIndex) { return 0; }
	public NGID Track_GetId(ID sequenceId, uint trackIndex) { return NGID.InvalidId; }
	public IClipboardObject Track_GetEffectsClipboard(uint trackIndex) { return null; }
	public void* Track_GetHeader(uint trackIndex) { return null; }
	public double Track_GetVolume(uint trackIndex) { return 0.0; }

	public bool GetRange(uint trackIndex, MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex)
	{
		startClipIndex = uint.MaxValue;
		endClipIndex = uint.MaxValue;
		return false;
	}

	public bool GetTrackAndIndex(ID id, out uint trackIndex, out uint clipIndex)
	{
		trackIndex = uint.MaxValue;
		clipIndex = uint.MaxValue;
		return false;
	}

	public IKeyFrameList GetMagneticPoints(MagneticPointType type) { return null; }
	public uint GetAddFilterPos(uint trackIndex, uint index) { return index; }

	public void GetMinMax(out MTime min, out MTime max)
	{
		min = MTime.Unassigned;
		max = MTime.Unassigned;
	}

	public bool Edit_GetFocus(out uint trackIndex, out uint clipIndex)
	{
		trackIndex = uint.MaxValue;
		clipIndex = uint.MaxValue;
		return false;
	}

	public bool GetActiveRange(out MTime start, out MTime end)
	{
		start = MTime.Unassigned;
		end = MTime.Unassigned;
		return false;
	}

	public bool GetSelectedRange(out MTime start, out MTime end)
	{
		start = MTime.Unassigned;
		end = MTime.Unassigned;
		return false;
	}

	public bool Trim_GetFocus(out uint trackIndex, out uint clipIndex, out uint focus)
	{
		trackIndex = uint.MaxValue;
		clipIndex = uint.MaxValue;
		focus = 0;
		return false;
	}

	public bool Trim_GetFocusInfo(out uint trackIndex, out uint clipIndexPrime, out uint clipIndexSecond, out uint focusPos, out uint focusStyle)
	{
		trackIndex = uint.MaxValue;
		clipIndexPrime = uint.MaxValue;
		clipIndexSecond = uint.MaxValue;
		focusPos = 0;
		focusStyle = 0;
		return false;
	}

	public MTime Trim_GetFocusPosition() { return MTime.Unassigned; }

	public bool GetTrimMonitorPositions(out MTime timePrime, out ID idPrime, out MTime timeSecond, out ID idSecond)
	{
		timePrime = MTime.Unassigned;
		idPrime = NGID.InvalidId;
		timeSecond = MTime.Unassigned;
		idSecond = NGID.InvalidId;
		return false;
	}

	public bool GetTrimmedAmounts(uint referenceDocVersion, ID objectIdCompare, out MTime trimIn, out MTime trimFadeIn, out MTime trimOut, out MTime trimFadeOut, out MTime trimRecIn, out MTime trimRecOut)
	{
		trimIn = trimFadeIn = trimOut = trimFadeOut = trimRecIn = trimRecOut = MTime.Unassigned;
		return false;
	}

	public MTime Edit_SnapToMagnetic(MTime position, int snapFrames) { return position; }
	public MTime Edit_SnapToGap(MTime position, TrackSelector track, bool forwards) { return position; }
	public MTime Edit_SnapToNonGap(MTime position, TrackSelector track, bool forwards) { return position; }

	public void GetTimelineMarkInOut(out MTime markIn, out MTime markOut)
	{
		markIn = MTime.Unassigned;
		markOut = MTime.Unassigned;
	}

	public bool IsTrimMode() { return false; }
	public bool Selection_IsActive() { return false; }
	public uint GetTrimCode(uint trackIndex) { return 0; }
	public uint GetNodeIdentifier(ID obj, IdentifierType type) { return 0; }
	public uint GetVolumeNUID(uint trackIndex) { return 0; }
	public bool Range_GetLastRolling(ref uint trackIndex, ref uint clipIndex, ref int rollingType) { return false; }
	public IList<IStoryItem> GetStorylineItems(bool ignoreSelection) { return new List<IStoryItem>(); }
	public IClipboardObject GetClipboard(bool attributes) { return null; }
	public IClipboardObject Clipboard() { return null; }
	public IClipboardObject StorylineClipboard() { return null; }
	public System.Guid GetEditGuid() { return System.Guid.Empty; }
	public DragRect_34Point DragRect34Point() { return null; }
	public bool IsTimelineSettingApply() { return false; }
	public bool IsLibraryEditorSeq() { return false; }

	public bool GetChapterList(out List<IChapterInfo> infos)
	{
		infos = new List<IChapterInfo>();
		return false;
	}

	public bool GetProjectNoteList(out List<IProjectNoteInfo> infos)
	{
		infos = new List<IProjectNoteInfo>();
		return false;
	}

	public void DirectRefreshTrackAll() { }
	public bool IsCopyedEffects(IClipboardObject clipboard) { return false; }
}
