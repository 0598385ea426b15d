/*
 * Tracks which timeline item the media editor is editing and rebuilds the effect stacks it shows
 * for that item. The sequence's tracks and clips are scanned for a selected clip first and then a
 * selected fade-in or fade-out transition. The item's track and clip indexes, source, database
 * object and speed are cached in fields that the rebuild methods read afterwards.
 * RefreshCurSelectClip is the path that raises property notifications and re-initialises panels,
 * while UpdateCurSelectClip only refreshes the cached fields; both clear those fields when nothing
 * is selected. RefreshEditor then chooses a rebuild by CurEditEffect, and RebuildFxStackImpl
 * updates the existing TimelineFxCollection items in place to match the clip's effect collection
 * instead of recreating them. The event handlers at the end pass changes from effect editors, the
 * noise model and preset application back into this model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel, ISubEditorModel, IEditorModel, IModel, INotifyPropertyChanged, ICommandSequenceHolder
    {

        /// <summary>
        /// Finds the selected clip and makes it the edit target, returning true on success.
        /// isModify is set to true only when the target's ObjectId differs from _curEditID;
        /// otherwise the caller's value is left as it was.
        /// </summary>
        private bool EditSelectClip(ref bool isModify)
        {
            uint trackCount = this._seq.GetTrackCount();
            for (uint trackIdx = 0U; trackIdx < trackCount; trackIdx += 1U)
            {
                ITrack track = this._seq.GetTrack(trackIdx);
                uint clipCount = track.GetClipCount();
                for (uint clipIdx = 0U; clipIdx < clipCount; clipIdx += 1U)
                {
                    // Scanning goes track by track, then clip by clip, and the first selected clip
                    // found ends the method either way, so later selections are never looked at.
                    if (track.IsSelected(clipIdx))
                    {
                        IBaseClip clip = track.GetClip(clipIdx);
                        IEffectSource effectSource = clip.As<IEffectSource>();
                        // A selected clip that exposes IEffectSource stops the whole search with
                        // false, even if another clip further on is selected, which makes
                        // RefreshCurSelectClip go on to the transition search.
                        if (effectSource != null)
                        {
                            return false;
                        }
                        // These cached fields are set before any comparison because
                        // DeleteCurSelectClipEditState, the Init calls and later RefreshEditor
                        // calls all work on them.
                        IsEditClip = true;
                        this._trackIndex = trackIdx;
                        this._clipIndex = clipIdx;
                        this._track = track;
                        this._source = clip.As<ISource>();
                        // _effects is pointed at the same sequence, track, source and clip so that
                        // its Effects and Corrections collections refer to the clip being edited.
                        this._effects._ParentSequence = this._seq;
                        this._effects._ParentTrack = this._track;
                        this._effects._Source = this._source;
                        this._effects._iClip = clip;
                        // The database object is looked up through the source's IBaseClip view;
                        // RebuildDefaultCorrections and RebuildDefaultChannelMixer later need its
                        // Record.AssetType.
                        this._dbObj = SequenceHelper.GetClipDbObject(this._source.As<IBaseClip>());
                        this._speed = this._track.GetClipSpeed(this._clipIndex);
                        // The vector colour canvas is shown only when the Color panel is the
                        // active one and hidden otherwise.
                        this.ExcuteShowVectorColorCanvas(this.CurEditEffect == CurEditEffectType.Color);
                        // By this branching, Clip, AV_Clip and MultiSourceClip count as
                        // audio-capable, and Clip, Still, AV_Clip and Generator count as
                        // video-capable. For example, a Still clip is video but not audio.
                        ObjectType objectType = clip.ObjectType;
                        bool isAudioType;
                        if (objectType != ObjectType.Clip)
                        {
                            if (objectType != ObjectType.AV_Clip)
                            {
                                if (objectType != ObjectType.AV_Clip)
                                {
                                    isAudioType = (objectType == ObjectType.MultiSourceClip);
                                }
                                else
                                {
                                    isAudioType = true;
                                }
                            }
                            else
                            {
                                isAudioType = true;
                            }
                        }
                        else
                        {
                            isAudioType = true;
                        }
                        bool isVideoType = (objectType == ObjectType.Clip || objectType == ObjectType.Still || objectType == ObjectType.AV_Clip || objectType == ObjectType.Generator || objectType == ObjectType.AV_Clip || objectType == ObjectType.Still);
                        // If the clip lacks the category currently being edited, for example a
                        // Still clip while EffectCategories is Audio, the current edit state is
                        // removed before any re-initialisation.
                        if ((this.EffectCategories == SourceCategories.Audio && !isAudioType) || (this.EffectCategories == SourceCategories.Video && !isVideoType))
                        {
                            this.DeleteCurSelectClipEditState();
                        }
                        // Panels are re-initialised only when a different object becomes the
                        // target. Re-selecting the same clip skips this block, so pan and zoom,
                        // corrections, colour and panorama state stay as they are and WavData is
                        // kept.
                        if (clip.ObjectId != this._curEditID)
                        {
                            this.WavData = null;
                            isModify = true;
                            this._curEditID = clip.ObjectId;
                            this.InitPanAndZoom();
                            this.RefreshVisible();
                            this.RefreshTransitionScrubberTime();
                            this.InitCorrections();
                            this.InitColor();
                            this.InitPanorama();
                            this.OnPropertyChanged("ShowEffectLibrary");
                            this.OnPropertyChanged("IsCategoriesVisible");
                            this.OnPropertyChanged("IsSelectClip");
                            this.OnPropertyChanged("IsVideo");
                            this.OnPropertyChanged("HasAudio");
                            this.OnPropertyChanged("AudioSourceInfo");
                            this.OnPropertyChanged("CurEditID");
                            this.RefreshCorrectionsCanvasVis();
                        }
                        // FileName is raised on every successful call, even when the target did
                        // not change.
                        this.OnPropertyChanged("FileName");
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds a selected fade-in or fade-out transition and makes its clip the edit target,
        /// using the same isModify rule as EditSelectClip. It runs only after EditSelectClip has
        /// found nothing usable.
        /// </summary>
        private bool EditSelectTransition(ref bool isModify)
        {
            uint trackCount = this._seq.GetTrackCount();
            for (uint trackIdx = 0U; trackIdx < trackCount; trackIdx += 1U)
            {
                ITrack track = this._seq.GetTrack(trackIdx);
                uint clipCount = track.GetClipCount();
                for (uint clipIdx = 0U; clipIdx < clipCount; clipIdx += 1U)
                {
                    ITransition transition = null;
                    ITransition fadeIn = track.GetFadeIn(clipIdx);
                    ITransition fadeOut = track.GetFadeOut(clipIdx);
                    // The fade-in is checked before the fade-out, so if both transitions of one
                    // clip are selected, the fade-in is edited and IsEditTransIn is true.
                    if (fadeIn != null && fadeIn.IsSelect)
                    {
                        this.IsEditTransIn = true;
                        transition = fadeIn;
                    }
                    else if (fadeOut != null && fadeOut.IsSelect)
                    {
                        this.IsEditTransIn = false;
                        transition = fadeOut;
                    }
                    if (transition != null)
                    {
                        // The cached indexes and source still describe the owning clip, not the
                        // transition; only _curEditID holds the transition's own ObjectId.
                        this.IsEditClip = false;
                        this._trackIndex = trackIdx;
                        this._clipIndex = clipIdx;
                        this._track = track;
                        IBaseClip clip = track.GetClip(clipIdx);
                        this._source = clip.As<ISource>();
                        this._dbObj = SequenceHelper.GetClipDbObject(clip);
                        this._speed = null;
                        // Unlike the clip path, _speed and WavData are cleared on every hit,
                        // whether or not the target changed.
                        this.WavData = null;
                        // A new transition raises the same notifications as a new clip but runs
                        // none of the Init calls for clip panels.
                        if (transition.ObjectId != this._curEditID)
                        {
                            isModify = true;
                            this._curEditID = transition.ObjectId;
                            this.RefreshVisible();
                            this.RefreshTransitionScrubberTime();
                            this.OnPropertyChanged("ShowEffectLibrary");
                            this.OnPropertyChanged("IsCategoriesVisible");
                            this.OnPropertyChanged("IsSelectClip");
                            this.OnPropertyChanged("IsVideo");
                            this.OnPropertyChanged("HasAudio");
                            this.OnPropertyChanged("AudioSourceInfo");
                            this.OnPropertyChanged("CurEditID");
                            this.RefreshCorrectionsCanvasVis();
                        }
                        this.OnPropertyChanged("FileName");
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Re-reads the selection into the cached fields without raising notifications or touching
        /// IsEditClip, IsEditTransIn, WavData or _curEditID, except that _curEditID is cleared when
        /// nothing is found. It uses the same clip-then-transition order as RefreshCurSelectClip.
        /// </summary>
        private void UpdateCurSelectClip()
        {
            // A missing or invalid document or sequence leaves every cached field unchanged.
            if (this._doc == null || !this._doc.IsValid || this._seq == null || !this._seq.Valid)
            {
                return;
            }
            bool found = false;
            uint trackCount = this._seq.GetTrackCount();
            for (uint trackIdx = 0U; trackIdx < trackCount; trackIdx += 1U)
            {
                ITrack track = this._seq.GetTrack(trackIdx);
                uint clipCount = track.GetClipCount();
                for (uint clipIdx = 0U; clipIdx < clipCount; clipIdx += 1U)
                {
                    if (track.IsSelected(clipIdx))
                    {
                        IBaseClip clip = track.GetClip(clipIdx);
                        IEffectSource effectSource = clip.As<IEffectSource>();
                        // goto leaves both loops at once. A selected effect-source clip ends the
                        // clip search with found false, so the transition search below still runs.
                        if (effectSource != null)
                        {
                            found = false;
                            goto ClipSearchDone;
                        }
                        this._trackIndex = trackIdx;
                        this._clipIndex = clipIdx;
                        this._track = track;
                        this._source = clip.As<ISource>();
                        this._dbObj = SequenceHelper.GetClipDbObject(this._source.As<IBaseClip>());
                        this._speed = this._track.GetClipSpeed(this._clipIndex);
                        found = true;
                        goto ClipSearchDone;
                    }
                }
            }
            ClipSearchDone:
            if (!found)
            {
                // This fallback is reached only when no usable selected clip was found. It caches
                // the owning clip of a selected transition, fade-in first, in the same way
                // EditSelectTransition does.
                for (uint transTrackIdx = 0U; transTrackIdx < trackCount; transTrackIdx += 1U)
                {
                    ITrack track2 = this._seq.GetTrack(transTrackIdx);
                    uint clipCount2 = track2.GetClipCount();
                    for (uint transClipIdx = 0U; transClipIdx < clipCount2; transClipIdx += 1U)
                    {
                        ITransition transition = null;
                        ITransition fadeIn = track2.GetFadeIn(transClipIdx);
                        ITransition fadeOut = track2.GetFadeOut(transClipIdx);
                        if (fadeIn != null && fadeIn.IsSelect)
                        {
                            transition = fadeIn;
                        }
                        else if (fadeOut != null && fadeOut.IsSelect)
                        {
                            transition = fadeOut;
                        }
                        if (transition != null)
                        {
                            this._trackIndex = transTrackIdx;
                            this._clipIndex = transClipIdx;
                            this._track = track2;
                            IBaseClip clip2 = track2.GetClip(transClipIdx);
                            this._source = clip2.As<ISource>();
                            this._dbObj = SequenceHelper.GetClipDbObject(clip2);
                            this._speed = null;
                            found = true;
                            break;
                        }
                    }
                }
            }
            // uint.MaxValue serves as the "no index" value for both indexes. _speed is not reset
            // here.
            if (!found)
            {
                this._curEditID = null;
                this._source = null;
                this._track = null;
                this._trackIndex = uint.MaxValue;
                this._clipIndex = uint.MaxValue;
                this._dbObj = null;
            }
        }

        /// <summary>
        /// Makes the current selection the edit target and tells the UI about it. isModify reports
        /// whether the target object changed, and it stays false when the document or sequence is
        /// unusable or when the same item is selected again.
        /// </summary>
        private void RefreshCurSelectClip(out bool isModify)
        {
            // The out parameter is assigned first so that every early return reports false.
            isModify = false;
            if (this._doc == null || !this._doc.IsValid || this._seq == null || !this._seq.Valid)
            {
                return;
            }
            // A selected clip takes priority; a transition is considered only if no clip could be
            // used.
            if (this.EditSelectClip(ref isModify))
            {
                return;
            }
            if (this.EditSelectTransition(ref isModify))
            {
                return;
            }
            // Nothing usable is selected: the target is cleared, seamless-transition, fish-eye and
            // vector-colour editing are switched off, and the UI is told that no clip is selected.
            this._curEditID = null;
            this._source = null;
            this._track = null;
            this._trackIndex = uint.MaxValue;
            this._clipIndex = uint.MaxValue;
            this._dbObj = null;
            this.IsEditSeamlessTransition = false;
            this.IsEditFishEye = false;
            this.ExcuteShowVectorColorCanvas(false);
            this.OnPropertyChanged("IsSelectClip");
            this.OnPropertyChanged("FileName");
            this.RefreshCorrectionsCanvasVis();
        }

        /// <summary>
        /// Rebuilds the panel for the active CurEditEffect from the cached target. It does nothing
        /// while no target is set, so RefreshCurSelectClip or UpdateCurSelectClip must run first.
        /// </summary>
        private void RefreshEditor(bool isRefreshVisibleTime = false)
        {
            if (this._doc == null || !this._doc.IsValid || this._seq == null || !this._seq.Valid || this._curEditID == null)
            {
                return;
            }
            this.RefreshTime(isRefreshVisibleTime);
            this.RefreshWaveform();
            // _effects is bound again because the cached track or source may have been replaced by
            // UpdateCurSelectClip since EditSelectClip last bound it.
            this._effects._ParentSequence = this._seq;
            this._effects._ParentTrack = this._track;
            this._effects._Source = this._source;
            this._effects._iClip = this._source.As<IBaseClip>();
            switch (this.CurEditEffect)
            {
                case CurEditEffectType.Property:
                    // The Property stack holds only the property effect and its items cannot be
                    // deleted; the Effect stack below holds every other effect and its items can
                    // be deleted.
                    this.RebuildFxStackImpl(this._effects.Effects, EffectUsage.TaskDefinition, this._fxProperty, true, false, false);
                    break;
                case CurEditEffectType.Effect:
                    this.RebuildFxStackImpl(this._effects.Effects, EffectUsage.TaskDefinition, this._fxEffect, false, false, true);
                    break;
                case CurEditEffectType.Corrections:
                    this.RebuildCorrections();
                    break;
                case CurEditEffectType.Color:
                    this.RebuildColor();
                    if (this.RefreshVectorColorEvent != null)
                    {
                        this.RefreshVectorColorEvent(true);
                    }
                    break;
                case CurEditEffectType.Panorama:
                    this.RebuildPanorama();
                    break;
                case CurEditEffectType.PanAndZoom:
                    this.RebuildPanAndZoom();
                    break;
                // For both transition directions only the transition time is refreshed, and the
                // transition editor's current transition is cleared.
                case CurEditEffectType.TransitionIn:
                case CurEditEffectType.TransitionOut:
                    this.RefreshTransitionTime(false);
                    this.M_TransitionEditor.TheTransition = null;
                    break;
                case CurEditEffectType.TimeRemapping:
                    this.RebuildTimeRemapping(isRefreshVisibleTime);
                    break;
                case CurEditEffectType.ChannelMixer:
                    // When the clip has no corrections collection, a virtual channel mixer from
                    // the asset's default corrections is shown instead.
                    if (this._effects.Corrections != null)
                    {
                        this.RebuildChannelMixerStackImpl(this._effects.Corrections, this._fxChannelMixer);
                    }
                    else
                    {
                        this.RebuildDefaultChannelMixer(this._fxChannelMixer);
                    }
                    break;
            }
            // These two calls run for every CurEditEffect value, including ones the switch does
            // not handle.
            this.RebuildEffectEditor();
            this.UpdateSectionProperties();
        }
        
        /// <summary>
        /// Refills ChannelMixerStackCollection with one item for each channel mixer found in
        /// EffectsCollection. It falls back to a single virtual default item when none is found; a
        /// null collection leaves the stack empty.
        /// </summary>
        protected void RebuildChannelMixerStackImpl(IEffectCollection EffectsCollection, TimelineFxCollection ChannelMixerStackCollection)
        {
            ChannelMixerStackCollection.Clear();
            if (EffectsCollection == null)
            {
                return;
            }
            for (int i = 0; i < EffectsCollection.Count; i++)
            {
                // Bit 1 of Categories set means the effect's property is read as video, otherwise
                // as audio.
                SourceCategories sc = (((int)EffectsCollection[i].Categories & 1) != 0) ? SourceCategories.Video : SourceCategories.Audio;
                IOperatorProperty iep = EffectsCollection[i].GetProperty(sc);
                if (iep != null)
                {
                    // Only entries whose property ID equals channelMixerID are kept. Insert(0)
                    // reverses their order, so mixers A then B in the collection appear as B, A.
                    if (iep.ID.Equals(TimelineMediaEditorModel.channelMixerID))
                    {
                        string correctionEffectName = this.GetCorrectionEffectName(iep);
                        // Items are always created with audio usage and the Audio category,
                        // whatever sc was, and with the clip's activation state for that entry.
                        TimelineFxItem timelineFxItem = new TimelineFxItem(ChannelMixerStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), EffectsCollection[i].ObjectId, this.CommandSequence, iep.ID, EffectUsage.Audio, SourceCategories.Audio, correctionEffectName, EffectsCollection.IsActive(i), true, false, false, null, false);
                        timelineFxItem.IsKeyframeExpand = this.IsKeyframeExpand;
                        timelineFxItem.IsExpandEnable = this.IsExpandEnable;
                        ChannelMixerStackCollection.Insert(0, timelineFxItem);
                    }
                }
            }
            if (ChannelMixerStackCollection.Count == 0)
            {
                this.RebuildDefaultChannelMixer(ChannelMixerStackCollection);
            }
        }

        /// <summary>
        /// Replaces the stack's contents with one virtual channel mixer taken from the default
        /// corrections for the clip's asset type. If the service, database record, defaults or a
        /// channel-mixer entry is missing, it returns early and leaves the collection as it was.
        /// </summary>
        private void RebuildDefaultChannelMixer(TimelineFxCollection FxStackCollection)
        {
            IEffectPropertyHelper service = PublicInterface.Get<IEffectPropertyHelper>();
            if (service == null)
            {
                return;
            }
            if (this._dbObj == null || this._dbObj.Record == null)
            {
                return;
            }
            List<IOperatorProperty> defaultCorrections = service.GetDefaultCorrections(this._dbObj.Record.AssetType);
            if (defaultCorrections == null || defaultCorrections.Count == 0)
            {
                return;
            }
            EffectUsage effectUsage = EffectUsage.Audio;
            IOperatorProperty iop = null;
            for (int i = 0; i < defaultCorrections.Count; i++)
            {
                // The first default whose ID equals channelMixerID is used.
                if (defaultCorrections[i].ID.Equals(TimelineMediaEditorModel.channelMixerID))
                {
                    iop = defaultCorrections[i];
                    break;
                }
            }
            if (iop == null)
            {
                return;
            }
            // The item has no effect ObjectId and is marked virtual, so it is a default
            // placeholder rather than an effect stored on the clip.
            TimelineFxItem timelineFxItem = new TimelineFxItem(FxStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), null, this.CommandSequence, iop.ID, effectUsage, this._effectCategories, this.GetCorrectionEffectName(iop), true, true, false, false, null, false);
            timelineFxItem.IsVirtual = true;
            timelineFxItem.IsKeyframeExpand = this.IsKeyframeExpand;
            timelineFxItem.IsExpandEnable = this.IsExpandEnable;
            // The collection is cleared only after a default was found, so any failed lookup above
            // leaves existing items in place.
            FxStackCollection.Clear();
            FxStackCollection.Insert(0, timelineFxItem);
        }

        /// <summary>
        /// Fills the stack with virtual items for the asset type's default corrections that match
        /// the current category. Existing items are reused by position and any extra items are
        /// trimmed. It returns without changes when the service, record or defaults are missing.
        /// </summary>
        private void RebuildDefaultCorrections(TimelineFxCollection FxStackCollection)
        {
            IEffectPropertyHelper service = PublicInterface.Get<IEffectPropertyHelper>();
            if (service == null)
            {
                return;
            }
            if (this._dbObj == null || this._dbObj.Record == null)
            {
                return;
            }
            List<IOperatorProperty> defaultCorrections = service.GetDefaultCorrections(this._dbObj.Record.AssetType);
            if (defaultCorrections == null || defaultCorrections.Count == 0)
            {
                return;
            }
            int index = 0;
            EffectUsage usage = EffectUsage.Audio;
            // Reverse works in place on the list the service returned, and the stack is filled in
            // that reversed order.
            defaultCorrections.Reverse();
            foreach (IOperatorProperty iep in defaultCorrections)
            {
                // Video editing keeps IDs from the video or picture correction lists; audio
                // editing keeps IDs from the audio list; every other default is skipped and does
                // not take up a slot.
                if ((this._effectCategories == SourceCategories.Video && (this._videoCorrectionsOperatorIdList.Contains(iep.ID) || this._pictureCorrectionsOperatorIdList.Contains(iep.ID))) || (this._effectCategories == SourceCategories.Audio && this._audioCorrectionsOperatorIdList.Contains(iep.ID)))
                {
                    // Slot index gets a new item when it does not exist yet. Otherwise the
                    // existing item is marked virtual and updated in place, keeping its
                    // EffectEditor.
                    if (index >= FxStackCollection.Count<TimelineFxItem>())
                    {
                        TimelineFxItem timelineFxItem = new TimelineFxItem(FxStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), null, this.CommandSequence, iep.ID, usage, this._effectCategories, this.GetCorrectionEffectName(iep), true, true, false, false, null, false);
                        timelineFxItem.IsVirtual = true;
                        timelineFxItem.IsKeyframeExpand = this.IsKeyframeExpand;
                        timelineFxItem.IsExpandEnable = this.IsExpandEnable;
                        FxStackCollection.Insert(index, timelineFxItem);
                    }
                    else
                    {
                        FxStackCollection[index].IsVirtual = true;
                        FxStackCollection[index].Update(FxStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), null, this.CommandSequence, iep.ID, usage, this._effectCategories, this.GetCorrectionEffectName(iep), true, true, false, false, FxStackCollection[index].EffectEditor, false);
                    }
                    index++;
                }
            }
            // Items beyond the filled slots are removed by repeatedly taking out the one at index.
            // For example, with 5 items and index 3, RemoveAt(3) runs twice and 3 items remain.
            int count = FxStackCollection.Count<TimelineFxItem>();
            for (int i = index; i < count; i++)
            {
                FxStackCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns the localised name for the known correction IDs. Any other ID falls back to the
        /// name from its editor description, or to an empty string when it has none.
        /// </summary>
        private string GetCorrectionEffectName(IOperatorProperty iop)
        {
            if (iop.ID == TimelineMediaEditorModel.redEyeID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_RedEye");
            }
            if (iop.ID == TimelineMediaEditorModel.image2DID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Image2D");
            }
            if (iop.ID == TimelineMediaEditorModel.enhanceID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Enhance");
            }
            if (iop.ID == TimelineMediaEditorModel.channelMixerID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_ChannelMixer");
            }
            if (iop.ID == TimelineMediaEditorModel.equalizerID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Equalizer");
            }
            if (iop.ID == TimelineMediaEditorModel.compressorID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Compressor");
            }
            if (iop.ID == TimelineMediaEditorModel.expanderID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Expander");
            }
            if (iop.ID == TimelineMediaEditorModel.deEsserID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_DeEsser");
            }
            if (iop.ID == TimelineMediaEditorModel.denoiseID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Denoise");
            }
            if (iop.ID == TimelineMediaEditorModel.pitchScalingID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_PitchScaling");
            }
            if (iop.ID == TimelineMediaEditorModel.stabilizeID)
            {
                return StringTranslator.GetString("TimelineMediaEditorModel_CorrectionEffectName_Stabilize");
            }
            // IEffectManager is used here without a null check, so it must be registered for IDs
            // outside the known list.
            IEffectManager service = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription editorDescription = service.GetEditorDescription(iop.ID);
            if (editorDescription != null)
            {
                return editorDescription.name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies the model's IsKeyframeExpand and IsExpandEnable onto every item in the property,
        /// correction and effect stacks, the same values new items get when they are created.
        /// </summary>
        private void RefreshExpandState()
        {
            foreach (TimelineFxItem propertyItem in this.FxProperty)
            {
                propertyItem.IsKeyframeExpand = this.IsKeyframeExpand;
                propertyItem.IsExpandEnable = this.IsExpandEnable;
            }
            foreach (TimelineFxItem correctionItem in this.FxCorrections)
            {
                correctionItem.IsKeyframeExpand = this.IsKeyframeExpand;
                correctionItem.IsExpandEnable = this.IsExpandEnable;
            }
            foreach (TimelineFxItem effectItem in this.FxEffect)
            {
                effectItem.IsKeyframeExpand = this.IsKeyframeExpand;
                effectItem.IsExpandEnable = this.IsExpandEnable;
            }
        }
        
        /// <summary>
        /// Brings FxStackCollection into line with the effects in EffectsCollection for the current
        /// EffectCategories. It reuses, updates and reorders existing items instead of clearing the
        /// list, so their EffectEditor instances are kept. A null collection empties the stack.
        /// </summary>
        protected void RebuildFxStackImpl(IEffectCollection EffectsCollection, EffectUsage usage, TimelineFxCollection FxStackCollection, bool IsProperty = false, bool IsCorrection = false, bool bCanDelete = false)
        {
            if (EffectsCollection == null)
            {
                FxStackCollection.Clear();
                return;
            }
            IEffectManager service = PublicInterface.Get<IEffectManager>();
            List<Tuple<IEffect, SourceCategories, IOperatorProperty, bool>> expectedCollection = new List<Tuple<IEffect, SourceCategories, IOperatorProperty, bool>>();
            for (int i = 0; i < EffectsCollection.Count; i++)
            {
                // Only effects whose category, taken from bit 1 of Categories, equals
                // EffectCategories are considered.
                SourceCategories sc = (((int)EffectsCollection[i].Categories & 1) != 0) ? SourceCategories.Video : SourceCategories.Audio;
                if (this.EffectCategories == sc)
                {
                    IOperatorProperty iep = EffectsCollection[i].GetProperty(sc);
                    if (iep != null)
                    {
                        // IsProperty selects only the property effect; otherwise only non-property
                        // effects are taken, so the Property and Effect stacks never share an
                        // entry.
                        if (iep.ID == JalreVia.PropertyEffectID && IsProperty)
                        {
                            // Insert(0) reverses the order, so effects A, B, C in the collection
                            // become the expected order C, B, A, with the last-added effect at the
                            // top.
                            expectedCollection.Insert(0, Tuple.Create<IEffect, SourceCategories, IOperatorProperty, bool>(EffectsCollection[i], sc, iep, EffectsCollection.IsActive(i)));
                        }
                        else if (iep.ID != JalreVia.PropertyEffectID && !IsProperty)
                        {
                            expectedCollection.Insert(0, Tuple.Create<IEffect, SourceCategories, IOperatorProperty, bool>(EffectsCollection[i], sc, iep, EffectsCollection.IsActive(i)));
                        }
                    }
                }
            }
            // Only the Effect stack drops items whose ObjectID no longer matches any expected
            // effect; the Property and Correction modes do not remove items here.
            if (!IsCorrection && !IsProperty)
            {
                List<TimelineFxItem> list = FxStackCollection.Where((TimelineFxItem stack) => expectedCollection.Where((Tuple<IEffect, SourceCategories, IOperatorProperty, bool> effect) => effect.Item1.ObjectId == stack.ObjectID).FirstOrDefault<Tuple<IEffect, SourceCategories, IOperatorProperty, bool>>() == null).ToList<TimelineFxItem>();
                foreach (TimelineFxItem item in list)
                {
                    FxStackCollection.Remove(item);
                }
            }
            for (int j = 0; j < expectedCollection.Count; j++)
            {
                IEffect expectedEffect = expectedCollection[j].Item1;
                SourceCategories cetegories = expectedCollection[j].Item2;
                IOperatorProperty iEP = expectedCollection[j].Item3;
                bool isActive = expectedCollection[j].Item4;
                IEffectModel effectEditor = null;
                // hasEditor is true when the effect manager has an editor description for the ID.
                bool hasEditor = service.GetEditorDescription(iEP.ID) != null;
                bool bIsUserControlEffect = false;
                string name = expectedEffect.Name;
                TimelineFxItem existingItem = null;
                // Existing items are matched by effect ID for corrections, by taking the first
                // item for the property stack, and by effect ObjectId for ordinary effects.
                if (IsCorrection)
                {
                    name = this.GetCorrectionEffectName(iEP);
                    existingItem = FxStackCollection.Where((TimelineFxItem stack) => stack.EffectId == iEP.ID).FirstOrDefault<TimelineFxItem>();
                }
                else if (IsProperty)
                {
                    existingItem = ((FxStackCollection.Count == 0) ? null : FxStackCollection[0]);
                }
                else
                {
                    existingItem = FxStackCollection.Where((TimelineFxItem stack) => stack.ObjectID == expectedEffect.ObjectId).FirstOrDefault<TimelineFxItem>();
                }
                if (existingItem == null)
                {
                    TimelineFxItem newItem = new TimelineFxItem(FxStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), expectedEffect.ObjectId, this.CommandSequence, iEP.ID, usage, cetegories, name, isActive, hasEditor, bCanDelete, bIsUserControlEffect, effectEditor, false);
                    newItem.IsKeyframeExpand = this.IsKeyframeExpand;
                    newItem.IsExpandEnable = this.IsExpandEnable;
                    // The item is keyframe-time-locked whenever the property's LockTime is
                    // assigned.
                    newItem.IsKeyframeTimeLocked = (iEP.LockTime != MTime.Unassigned);
                    // Inserting at j keeps the stack's order equal to the expected order as the
                    // loop goes forward.
                    FxStackCollection.Insert(j, newItem);
                }
                else
                {
                    // An existing item keeps its EffectEditor and stops being virtual, which turns
                    // a default placeholder into a real entry once the effect exists on the clip.
                    existingItem.Update(FxStackCollection, this._source, this._seq, this._track, this._source.As<IBaseClip>(), expectedEffect.ObjectId, this.CommandSequence, iEP.ID, usage, cetegories, name, isActive, hasEditor, bCanDelete, bIsUserControlEffect, existingItem.EffectEditor, false);
                    existingItem.IsVirtual = false;
                    existingItem.IsKeyframeTimeLocked = (iEP.LockTime != MTime.Unassigned);
                    // An item found at another position is moved to j. For example, with expected
                    // C, B, A and a stack of A, C, B, item C at index 1 moves to 0, giving C, A,
                    // B; then B moves from 2 to 1.
                    int index = FxStackCollection.IndexOf(existingItem);
                    if (index != j)
                    {
                        FxStackCollection.Move(index, j);
                    }
                }
            }
        }

        /// <summary>
        /// Before an effect editor changes properties, its current effect is activated in _effects
        /// for the current category; nothing happens when the editor has no effect.
        /// </summary>
        protected void EffectEditor_ChangingProperties(object sender, EventArgs e)
        {
            if (this.CurrentEffectModel.TheEffect != null)
            {
                this._effects.Activate_AnyEffect(this.EffectCategories, this.CurrentEffectModel.TheEffect, true, true);
            }
        }

        /// <summary>
        /// Only PropertyChangedEventArgs are handled. Each noise-model property name is raised
        /// again on this model, and a change to IsProfileGenerateControlVisible first resets the
        /// noise start and end time.
        /// </summary>
        protected void AudioNoiseModel_PropertyChangedEventHandle(object sender, EventArgs e)
        {
            if (e is PropertyChangedEventArgs)
            {
                PropertyChangedEventArgs propertyChangedEventArgs = (PropertyChangedEventArgs)e;
                if (propertyChangedEventArgs.PropertyName == "IsProfileGenerateControlVisible")
                {
                    this.SetNoiseStartEndTimeByProperty();
                }
                this.OnPropertyChanged(propertyChangedEventArgs.PropertyName);
            }
        }

        /// <summary>
        /// The effect editor's position is relative to the clip; adding RecIn turns it into a
        /// timeline position, so CurrentPos 2 with RecIn 10 sets Position to 12. sender must be an
        /// EffectPropertyModel, or the cast throws.
        /// </summary>
        protected void OnEffectEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                this.Position = (double)(((EffectPropertyModel)(sender as EffectModel)).CurrentPos + (MTime)this.RecIn);
            }
        }

        /// <summary>
        /// When a property override is selected, the preset is applied through an adjustments
        /// preset command bound to the current source. Otherwise, or when no command registry is
        /// available, e.Command is left unchanged.
        /// </summary>
        protected void M_EffectEditor_EffectPresetApplying(object sender, EffectPresetApplyingEventArgs e)
        {
            if (this.SelectedPropertyOverridesIdx != -1)
            {
                ICommandRegistry service = PublicInterface.Get<ICommandRegistry>();
                if (service == null)
                {
                    return;
                }
                IAdjustmentsEffectPropertyPresetCommand adjustmentsEffectPropertyPresetCommand = service.CreateCommand<IAdjustmentsEffectPropertyPresetCommand>();
                // Without a cached source the command is still assigned, but its SourceId is left
                // unset.
                if (this._source != null)
                {
                    adjustmentsEffectPropertyPresetCommand.SourceId = this._source.ObjectId;
                }
                e.Command = adjustmentsEffectPropertyPresetCommand;
            }
        }
    }
}
