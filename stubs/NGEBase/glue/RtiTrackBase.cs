// Stand-in for the native rtiBase glue of RtiTrackBase: binding the wrapper to an engine object's interface.
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;
using vfcore;

unsafe partial class RtiTrackBase
{
	public RtiTrackBase()
	{
		_pInterface = new TrackListHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiTrackBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a track holds no clips: no entry, id, list, clipboard, key or section is
	// found, counts are 0, an index asked for is none (uint.MaxValue), times are unassigned and
	// every query of a range or selection fails.
	public BaseSourceTrackEntry GetEntry(uint clipIndex) { return null; }
	public NGID GetEntryId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public uint GetClipEntryIndex(uint clipEntryId) { return uint.MaxValue; }
	public NGID GetClipId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public uint GetClipIndex(NGID clipId) { return uint.MaxValue; }
	public NGID GetFadeInId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetFadeOutId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetTimeFreezeId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetVideoFormatterId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetAudioPannerId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetVolumeID(ID trackId) { return NGID.InvalidId; }
	public NGID GetClipEffectListId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetClipExternEffectListId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetClipAllEffectListId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetMotionTrackEffectId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetClipBgMaskEffectId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetMotionTrackId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetPanoramaEffectId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetClipMaskListId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetMaskClipId(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetFormatter(ID trackId, uint clipIndex) { return NGID.InvalidId; }
	public NGID GetFormatFilterId(ID trackId, uint clipIndex) { return NGID.InvalidId; }

	public void GetPhysInOut(uint clipIndex, ref MTime physIn, ref MTime physOut)
	{
		physIn = MTime.Unassigned;
		physOut = MTime.Unassigned;
	}

	public IClipboardObject GetFadeInClipboard(uint clipIndex) { return null; }
	public IClipboardObject GetFadeOutClipboard(uint clipIndex) { return null; }
	public IClipboardObject GetEffectsClipboard(uint clipIndex, EffectCopyType copyType) { return null; }
	public IClipboardObject GetEffectsClipboard(uint clipIndex) { return null; }
	public IClipboardObject GetClipMasksClipboard(uint clipIndex, uint clipMaskIndex) { return null; }
	public IClipboardObject GetClipMasksClipboard(uint clipIndex) { return null; }
	public IClipboardObject GetPanoramaClipBoard(uint clipIndex) { return null; }
	public IClipboardObject GetPanAndZoomClipBoard(uint clipIndex) { return null; }
	public uint GetNSelectItems() { return 0; }
	public uint GetNItems() { return 0; }

	public bool Trim_GetSelection(out uint clipIn, out uint trimTypeIn, out uint clipOut, out uint trimTypeOut)
	{
		clipIn = uint.MaxValue;
		trimTypeIn = 0;
		clipOut = uint.MaxValue;
		trimTypeOut = 0;
		return false;
	}

	public bool GetRange(MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex)
	{
		startClipIndex = uint.MaxValue;
		endClipIndex = uint.MaxValue;
		return false;
	}

	public bool GetMinMax(out MTime startTime, out MTime endTime)
	{
		startTime = MTime.Unassigned;
		endTime = MTime.Unassigned;
		return false;
	}

	public IFaderKeyFrameList GetFaderKeys(uint clipIndex) { return null; }
	public IPannerKeyFrameList GetPannerKeys(uint clipIndex) { return null; }
	public IList<ITrackSection> GetClipRangeInfo(uint clipIndex) { return new List<ITrackSection>(); }
	public IList<ITrackSection> GetFreezeSections(uint clipIndex) { return new List<ITrackSection>(); }
	public IList<ITrackSection> GetGaps() { return new List<ITrackSection>(); }
	public FormatterScalerModes GetFormatterScalerMode(uint clipIndex) { return default(FormatterScalerModes); }
	public FormatterAlphaModes GetFormatterAlphaMode(uint clipIndex) { return default(FormatterAlphaModes); }
	public IOperatorProperty GetFormatterCustomProperty(uint clipIndex) { return null; }
	public uint GetTrimMode(double position) { return 0; }
	public bool IsGroupSelected(uint index) { return false; }
	public bool ModifyGroup(uint index, int type, uint group) { return false; }
	public uint GetGroup(uint index) { return 0; }
	public uint GetTrackLength() { return 0; }
	public double GetClipTime(uint index, int type) { return 0.0; }
	public MTime GetMinSelect() { return MTime.Unassigned; }
	public MTime GetMaxSelect() { return MTime.Unassigned; }

	public bool GetReplaceHolder(out MTime shadowIn, out MTime shadowOut)
	{
		shadowIn = MTime.Unassigned;
		shadowOut = MTime.Unassigned;
		return false;
	}

	public bool GetClipTransitionIn(uint index, ref double ct, ref double transitionIn, ref double duration, ref bool isCurClip) { return false; }
	public bool GetClipTransitionOut(uint index, ref double ct, ref double transitionIn, ref double duration, ref bool isCurClip) { return false; }
	public TrackType GetTrackType() { return default(TrackType); }
	public bool GetMaskCreateSign(ref double mouseDownPos, ref double pos) { return false; }
	public byte[] GetVectorColorBrushMask(uint clipIndex) { return null; }

	// Without the engine there is no track state to check.
	protected bool CheckState()
	{
		return true;
	}
}
