/*
 * Declares read access to one timeline track, whose clips are addressed by a uint index from 0 to
 * GetClipCount() minus 1. The per-clip members return times, speeds, fades, effects, masks,
 * formatter settings and clipboard copies for that index. GetClipIndex, GetClipEntryIndex and
 * GetRange turn ids or a time span into indexes. ITrackSection is the start and end pair used for
 * range, freeze and gap lists.
 */
namespace Braveren.TaltaNia
{
    using System.Collections.Generic;

    public interface ITrack : IObjectSnapshot, IQueryInterface
    {
        /// <summary>
        /// Counts only selected clips; IsSelected(i) tells which of the GetClipCount indexes they
        /// are.
        /// </summary>
        uint GetSelectClipCount();

        uint GetClipCount();

        ID GetVolumeID();

        ID GetClipEntryId(uint clipIndex);

        /// <summary>
        /// Takes the entry id as a uint while GetClipEntryId hands back an ID, so the caller
        /// converts between the two.
        /// </summary>
        uint GetClipEntryIndex(uint clipEntryId);

        ID GetClipId(uint clipIndex);

        IBaseClip GetClip(uint clipIndex);

        MTime GetRecIn(uint clipIndex);

        ISuggestions GetSuggestions(uint clipIndex);

        MTime GetDuration(uint clipIndex);

        MTime GetMarkIn(uint clipIndex);

        MTime GetMarkOut(uint clipIndex);




        bool IsSelected(uint clipIndex);

        bool HasFadeIn(uint clipIndex);

        bool HasFadeOut(uint clipIndex);




        MTime GetRecFadeIn(uint clipIndex);

        MTime GetRecFadeOut(uint clipIndex);

        MTime GetOverlapIn(uint clipIndex);

        MTime GetOverlapOut(uint clipIndex);

        MTime GetClipIn(uint clipIndex);

        MTime GetClipOut(uint clipIndex);

        MTime GetPhysIn(uint clipIndex);

        MTime GetPhysOut(uint clipIndex);

        int GetZOrder(uint clipIndex);

        ISpeed GetClipSpeed(uint clipIndex);

        ISpeed GetClipTimeFreeze(uint clipIndex);

        ID GetAudioPannerId(uint clipIndex);

        ID GetVideoFormatterId(uint clipIndex);

        ID GetFadeInId(uint clipIndex);

        ID GetFadeOutId(uint clipIndex);

        /// <summary>
        /// Check HasFadeIn or HasFadeOut first; nothing here says what comes back for a clip
        /// without a fade.
        /// </summary>
        ITransition GetFadeIn(uint clipIndex);

        ITransition GetFadeOut(uint clipIndex);

        TrimType GetTrimType(uint clipIndex, TrimPosition position);

        IEffectCollection Effects { get; }

        IEffectCollection GetClipEffects(uint clipIndex);

        IEffectCollection GetClipExternEffects(uint clipIndex);

        IEffectCollection GetClipAllEffects(uint clipIndex);

        IEffectCollection GetClipMotionEffects(uint clipIndex);

        IEffectCollection GetClipBgMaskEffects(uint clipIndex);

        IClipMaskCollection GetClipMaskEffects(uint clipIndex);

        IEffectSource GetMaskClip(uint clipIndex);

        IMotionTrack GetMotionTrack(uint clipIndex);

        /// <summary>
        /// Goes the other way from GetClipId: from an ID back to a clip index.
        /// </summary>
        uint GetClipIndex(ID id);

        /// <summary>
        /// The out indexes are assigned on every return, as C# requires, so read the bool before
        /// using them; the same holds for Trim_GetSelection, GetMinMax and GetReplaceHolder.
        /// </summary>
        bool GetRange(MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex);

        bool IsRippleTrim(uint clipIndex);

        bool IsOverwriteTrim(uint clipIndex);

        bool Trim_GetSelection(out uint uIn, out TrimType TypeIn, out uint uOut, out TrimType TypeOut);

        SpeedMode GetSpeedMode(uint clipIndex);
        double GetSpeedValue(uint clipIndex);
        SpeedOptions GetSpeedOptions(uint clipIndex);

        IFaderKeyFrameList GetFaderKeys(uint clipIndex);

        IPannerKeyFrameList GetPannerKeys(uint clipIndex);

        IList<ITrackSection> GetClipRangeInfo(uint clipIndex);

        IList<ITrackSection> GetFreezeSections(uint clipIndex);

        byte[] GetVectorColorBrushMask(uint clipIndex);

        IList<ITrackSection> GetGaps();

        ID GetFormatter(uint clipIndex);
        ID GetFormatterEffectID(uint clipIndex);
        IOperatorProperty GetFormatterCustomProperty(uint clipIndex);
        FormatterScalerModes GetFormatterScalerMode(uint clipIndex);
        FormatterAlphaModes GetFormatterAlphaMode(uint clipIndex);

        IClipboardObject GetFadeInClipboard(uint clipIndex);
        IClipboardObject GetFadeOutClipboard(uint clipIndex);
        IClipboardObject GetEffectsClipboard(uint clipIndex);
        /// <summary>
        /// The copyType overload narrows which effects are copied; GetClipMasksClipboard likewise
        /// has a form for a single mask index.
        /// </summary>
        IClipboardObject GetEffectsClipboard(uint clipIndex, EffectCopyType copyType);
        IClipboardObject GetClipMasksClipboard(uint clipIndex);
        IClipboardObject GetClipMasksClipboard(uint clipIndex, uint clipMaskIndex);
        IClipboardObject GetPanoramaClipBoard(uint clipIndex);
        IClipboardObject GetPanAndZoomClipBoard(uint clipIndex);

        uint GetTrimMode(double position);

        bool IsGroupSelected(uint index);
        bool ModifyGroup(uint index, int type, uint faGoup);
        uint GetGroup(uint index);

        uint GetTrackLength();
        double GetClipTime(uint index, int type);

        MTime GetMinSelect();
        MTime GetMaxSelect();
        bool IsIgnoreTrimIn(uint clipIndex);
        bool IsIgnoreTrimOut(uint clipIndex);
        bool GetMinMax(out MTime tStart, out MTime tEnd);
        IEffect GetClipPanoramaEffect(uint clipIndex);
        bool GetReplaceHolder(out MTime shadowIn, out MTime shadowOut);

        /// <summary>
        /// CT, In, duration and isCurClip are passed by ref, so they must be initialised before the
        /// call and may come back overwritten; GetMaskCreateSign works the same way.
        /// </summary>
        bool GetClipTransitionIn(uint uIndex, ref double CT, ref double In, ref double duration,ref bool isCurClip);
        bool GetClipTransitionOut(uint uIndex, ref double CT, ref double In, ref double duration, ref bool isCurClip);

        TrackType GetTrackType();
        bool GetMaskCreateSign(ref double mouseDownPos, ref double pos);

    }
     /// <summary>
     /// A read-only span from Start to End, as returned in lists by GetClipRangeInfo,
     /// GetFreezeSections and GetGaps.
     /// </summary>
     public interface ITrackSection
    {
        MTime Start { get; }
        MTime End { get; }
    }
}
