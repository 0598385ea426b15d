/*
 * Drives the context menu of one timeline clip. For whatever clip model is assigned, it works out
 * which menu items are visible, enabled or checked, and it exposes one ICommand per item that
 * turns a click into edit actions on the clip's sequence model. The state getters read the clip's
 * object type, its track's source category, multi-camera data held in JalreVia, feature flags from
 * the pixie handler and effect queries in SequenceHelper. Assigning ClipModel is the entry point:
 * its setter calls Refresh, which clears cached effect lists, passes the clip to the transition,
 * effect and special-paste sub-menus, re-queries command enablement and raises PropertyChanged for
 * the bound properties. Most commands forward to SequenceModel.DoEditAction. Rotation instead
 * builds an interpolation command by hand, camera switching looks for an overlapping clip on a
 * virtual camera track, and some multi-step edits run inside a protected document version range.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using Cyrofen.TaltaNia.MultiCam;
using IMediaExtern = Cyrofen.TaltaNia.MultiCam.IMediaExtern;
using UEIPCS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Derives from Model, whose OnPropertyChanged is what bindings listen to. Nearly every getter
    /// reads the current ClipModel at the moment it is called, so a view only sees new values after
    /// a PropertyChanged or CanExecuteChanged event, and Refresh raises those in bulk.
    /// </summary>
    public class ClipContextMenuModel : Model, IClipContextMenuModel
    {
        /// <summary>
        /// Current clip. It can become null through the ClipModel setter; most members guard
        /// through IsClipModelValid, while FeatureService tests this field directly.
        /// </summary>
        private ISequenceClipModel _clipModel;

        /// <summary>
        /// Document version captured when the equirectangular-to-spherical effect is added. It
        /// marks the start of the range handed to SetVersionProtection and PurgeBetween, and it is
        /// read again after the edits.
        /// </summary>
        private uint _equirectangularToSphericalPanoramaBeginDocumentVersion;

        /// <summary>
        /// Builds the sub-menu models first, since they take the clip, and then one ModelCommand
        /// per menu item, each pairing an execute callback with an optional can-execute callback.
        /// The constructor does not call Refresh, so the sub-menus get the clip here while the
        /// caches and change notifications wait for the first ClipModel assignment.
        /// </summary>
        public ClipContextMenuModel(ISequenceClipModel clipModel)
        {
            _clipModel = clipModel;
            // Fade-in and fade-out menus share one model type and differ only in the
            // TransitionType passed in.
            FadeInModel = new ClipTransitionMenuModel(ClipModel, TransitionType.FadeIn);
            FadeOutModel = new ClipTransitionMenuModel(ClipModel, TransitionType.FadeOut);
            ClipEffectsModel = new ClipEffectsMenuModel(ClipModel);

            ClipMontageSpecialPasteModel = new ClipMontageSpecialPasteMenuModel(ClipModel);

            //commands
            _editClipCommand = new ModelCommand(ExecuteEditClip, CanExecuteEditClip);
            _openMotionTrackEditorCommand = new ModelCommand(ExecuteOpenMotionTrackEditor, CanExecuteOpenMotionTrackEditor);
            _openMotion3DTrackEditorCommand = new ModelCommand(ExecuteOpenMotion3DTrackEditor, CanExecuteOpenMotion3DTrackEditor);
            // Several commands, starting here, receive null instead of a can-execute callback. No
            // availability rule for them is defined in this class, and menu state for them comes
            // from properties such as IsEditMontageTemplateEnabled.
            _openMontageTemplateEditorCommand = new ModelCommand(ExecuteOpenMontageTemplateEditorCommand, null);
            _openEffectsEditorCommand = new ModelCommand(ExecuteOpenEffectsEditor, CanExecuteOpenEffectsEditor);
            _openPhotoCorrectionCommand = new ModelCommand(ExecuteOpenPhotoCorrectionCommand, null);
            _open360EditorCommand = new ModelCommand(ExecuteOpen360EditorCommand, null);
            _openPanAndZoomEditorCommand = new ModelCommand(ExecuteOpenPanAndZoomEditor, CanExecuteOpenPanAndZoomEditor);
            _editSpeedCommand = new ModelCommand(ExecuteEditSpeed, CanExecuteEditSpeed);
            _AudioDuckingCommand = new ModelCommand(ExecuteAudioDucking, CanExecuteAudioDucking);
            _ResetVolumeCommand = new ModelCommand(ExecuteResetVolume, CanExecuteResetVolume);
            _removeSpeedCommand = new ModelCommand(ExecuteRemoveSpeed, CanExecuteRemoveSpeed);
            _setFitScalingCommand = new ModelCommand(ExecuteSetFitScaling, CanExecuteSetFitScaling);
            _setFillScalingCommand = new ModelCommand(ExecuteSetFillScaling, CanExecuteSetFillScaling);
            _keepAlphaScalingCommand = new ModelCommand(ExecuteKeepAlphaScaling, CanExecuteKeepAlphaScaling);
            _removeAlphaScalingCommand = new ModelCommand(ExecuteRemoveAlphaScaling, CanExecuteRemoveAlphaScaling);
            _generateAlphaScalingCommand = new ModelCommand(ExecuteGenerateAlphaScaling, CanExecuteGenerateAlphaScaling);
            _activateVideoStreamCommand = new ModelCommand(ExecuteActivateVideoStream, CanExecuteActivateVideoStream);
            _activateAudioStreamCommand = new ModelCommand(ExecuteActivateAudioStream, CanExecuteActivateAudioStream);
            _adjustDurationCommand = new ModelCommand(ExecuteAdjustDuration, CanExecuteAdjustDuration);
            _detachAudioCommand = new ModelCommand(ExecuteDetachAudio, CanExecuteDetachAudio);
            _findSourceCommand = new ModelCommand(ExecuteFindSource, CanExecuteFindSourceCommand);
            _showExplorerCommand = new ModelCommand(ExecuteShowExplorer, CanExecuteShowExplorerCommand);
            _displayInformationCommand = new ModelCommand(ExecuteDisplayInformation, CanExecuteDisplayInformation);
            _cutCommand = new ModelCommand(ExecuteCut, CanExecuteCut);
            _copyCommand = new ModelCommand(ExecuteCopy, CanExecuteCopy);
            _pasteCommand = new ModelCommand(ExecutePaste, CanExecutePaste);
            _attributesCopyCommand = new ModelCommand(ExecuteAttributesCopy, CanExecuteAttributesCopy);
            _attributesPasteCommand = new ModelCommand(ExecuteAttributesPaste, CanExecuteAttributesPaste);
            _deleteCommand = new ModelCommand(ExecuteDelete, CanExecuteDelete);
            _removeRippleTransitionCommand = new ModelCommand(ExecuteRemoveRippleTransition, CanExecuteRemoveRippleTransition);
            _rippleFadeInTransitionCommand = new ModelCommand(ExecuteRippleFadeInTransition, CanExecuteRippleFadeInTransition);
            _rippleFadeOutTransitionCommand = new ModelCommand(ExecuteRippleFadeOutTransition, CanExecuteRippleFadeOutTransition);
            _rippleSingleTransitionCommand = new ModelCommand(ExecuteRippleSingleTransition, CanExecuteRippleSingleTransition);
            _groupCommand = new ModelCommand(ExecuteGroup, CanExecuteGroup);
            _groupAsProjectCommand = new ModelCommand(ExecuteGroupAsProject, null);
            _rotateRightCommand = new ModelCommand(ExecuteRotateRight, CanExecuteRotateRight);
            _rotateLeftCommand = new ModelCommand(ExecuteRotateLeft, CanExecuteRotateLeft);
            _customizeCommand = new ModelCommand(ExecuteCustomize, CanExecuteCustomize);
            _ungroupCommand = new ModelCommand(ExecuteUngroup, CanExecuteUngroup);
            _closeGapsCommand = new ModelCommand(ExecuteCloseGaps, CanExecuteCloseGaps);
            _executeCamera1Command = new ModelCommand(ExecuteCamera1, CanExecuteCamera1);
            _executeCamera2Command = new ModelCommand(ExecuteCamera2, CanExecuteCamera2);
            _executeCamera3Command = new ModelCommand(ExecuteCamera3, CanExecuteCamera3);
            _executeCamera4Command = new ModelCommand(ExecuteCamera4, CanExecuteCamera4);
            _executeCamera5Command = new ModelCommand(ExecuteCamera5, CanExecuteCamera5);
            _executeCamera6Command = new ModelCommand(ExecuteCamera6, CanExecuteCamera6);

            _panoramaViewCommand = new ModelCommand(ExecutePanoramaViewCommand, CanExecutePanoramaViewCommand);
            _SingleFisheyeToStandardCommand = new ModelCommand(ExecuteSingleFisheyeToStandardCommand, CanExecuteSingleFisheyeToStandardCommand);
            _DualFisheyeToStandardCommand = new ModelCommand(ExecuteDualFisheyeToStandardCommand, CanExecuteDualFisheyeToStandardCommand);
            _SingleFisheyeToEquirectangularCommand = new ModelCommand(ExecuteSingleFisheyeToEquirectangularCommand, CanExecuteSingleFisheyeToEquirectangularCommand);
            _DualFisheyeToEquirectangularCommand = new ModelCommand(ExecuteDualFisheyeToEquirectangularCommand, CanExecuteDualFisheyeToEquirectangularCommand);
            _EquirectangularToSphericalPanoramaCommand = new ModelCommand(ExecuteEquirectangularToSphericalPanoramaCommand, CanExecuteEquirectangularToSphericalPanoramaCommand);
            _panoramaConvertCommand = new ModelCommand(ExecutePanoramaConvertCommand, CanExecutePanoramaConvertCommand);
            _resetPropertyCommand = new ModelCommand(ExecuteResetPropertyCommand, CanExecuteResetPropertyCommand);
            _timeFreezeCommand = new ModelCommand(ExecuteTimeFreezeCommand, CanExecuteTimeFreezeCommand);
            _timeFreezeDeleteCommand = new ModelCommand(ExecuteTimeFreezeDeleteCommand, null);
        }

        /// <summary>
        /// Assigning a clip retargets the whole menu. A non-null value runs Refresh before
        /// PropertyChanged("ClipModel") is raised, so anything reacting to ClipModel already sees
        /// refreshed sub-menus and command states.
        /// </summary>
        public ISequenceClipModel ClipModel
        {
            get
            {
                return _clipModel;
            }
            set
            {
                _clipModel = value;
                // Assigning null skips Refresh, so the cached effect lists and the sub-menus keep
                // the previous clip while the notification is still raised.
                if (_clipModel != null)
                {
                    Refresh();
                }
                OnPropertyChanged("ClipModel");
            }
        }

        /// <summary>
        /// Re-syncs everything derived from the clip: drops the effect-list caches so the next read
        /// rebuilds them, pushes the clip into the sub-menus, re-queries the listed commands and
        /// raises PropertyChanged for each bound property by name.
        /// </summary>
        private void Refresh()
        {
            // Setting the caches to null is what makes EffectList and NoPropertyEffectList rebuild
            // from the new clip on their next read.
            _effectList = null;
            _noPropertyEffectList = null;

            ((IBaseClipContextMenuModel)FadeInModel).ClipModel = ClipModel;
            ((IBaseClipContextMenuModel)FadeOutModel).ClipModel = ClipModel;
            ((IBaseClipContextMenuModel)ClipEffectsModel).ClipModel = ClipModel;

            // The special-paste menu is a concrete ClipMontageSpecialPasteMenuModel, so it is
            // assigned directly instead of through IBaseClipContextMenuModel.
            ClipMontageSpecialPasteModel.ClipModel = ClipModel;

            // Each OnCanExecuteChanged makes bound menu items call the matching CanExecute
            // callback again against the new clip.
            _editClipCommand.OnCanExecuteChanged();
            _openMotionTrackEditorCommand.OnCanExecuteChanged();
            _openEffectsEditorCommand.OnCanExecuteChanged();
            _editSpeedCommand.OnCanExecuteChanged();
            _AudioDuckingCommand.OnCanExecuteChanged();
            _ResetVolumeCommand.OnCanExecuteChanged();
            _removeSpeedCommand.OnCanExecuteChanged();
            _setFitScalingCommand.OnCanExecuteChanged();
            _setFillScalingCommand.OnCanExecuteChanged();
            _keepAlphaScalingCommand.OnCanExecuteChanged();
            _removeAlphaScalingCommand.OnCanExecuteChanged();
            _generateAlphaScalingCommand.OnCanExecuteChanged();
            _activateVideoStreamCommand.OnCanExecuteChanged();
            _activateAudioStreamCommand.OnCanExecuteChanged();
            _adjustDurationCommand.OnCanExecuteChanged();
            _detachAudioCommand.OnCanExecuteChanged();
            _findSourceCommand.OnCanExecuteChanged();
            _displayInformationCommand.OnCanExecuteChanged();
            _cutCommand.OnCanExecuteChanged();
            _copyCommand.OnCanExecuteChanged();
            _pasteCommand.OnCanExecuteChanged();
            _attributesCopyCommand.OnCanExecuteChanged();
            _attributesPasteCommand.OnCanExecuteChanged();
            _deleteCommand.OnCanExecuteChanged();
            _removeRippleTransitionCommand.OnCanExecuteChanged();
            _rippleFadeInTransitionCommand.OnCanExecuteChanged();
            _rippleFadeOutTransitionCommand.OnCanExecuteChanged();
            _rippleSingleTransitionCommand.OnCanExecuteChanged();
            _groupCommand.OnCanExecuteChanged();
            _rotateRightCommand.OnCanExecuteChanged();
            _rotateLeftCommand.OnCanExecuteChanged();
            _customizeCommand.OnCanExecuteChanged();
            _ungroupCommand.OnCanExecuteChanged();
            _executeCamera1Command.OnCanExecuteChanged();
            _executeCamera2Command.OnCanExecuteChanged();
            _executeCamera3Command.OnCanExecuteChanged();
            _executeCamera4Command.OnCanExecuteChanged();
            _executeCamera5Command.OnCanExecuteChanged();
            _executeCamera6Command.OnCanExecuteChanged();

            // Property names are passed as string literals, so renaming a property means updating
            // its name here too, or its binding stops refreshing.
            OnPropertyChanged("IsEditClipVisible");
            OnPropertyChanged("IsOpenPhotoCorrectionVisible");
            OnPropertyChanged("IsOpen360EditorVisible");
            OnPropertyChanged("IsOpenPanAndZoomEditorVisible");
            OnPropertyChanged("IsOpenMotionTrackEditorVisible");
            OnPropertyChanged("IsOpen3DMotionTrackEditorVisible");
            OnPropertyChanged("IsOpenEffectsEditorVisible");
            OnPropertyChanged("IsSpeedVisible");
            OnPropertyChanged("IsAudioDuckingVisible");
            OnPropertyChanged("IsResetVolumeVisible");
            OnPropertyChanged("IsScalingVisible");
            OnPropertyChanged("IsActiveStreamsVisible");
            OnPropertyChanged("IsDetachAudioVisible");
            OnPropertyChanged("IsFindInLibVisible");
            OnPropertyChanged("IsShowExplorerVisible");
            OnPropertyChanged("IsRippleBothTransitionsVisible");
            OnPropertyChanged("IsRippleSingleTransitionVisible");
            OnPropertyChanged("IsRemoveTransitionsVisible");
            OnPropertyChanged("IsFadeInTransitionAssigned");
            OnPropertyChanged("IsFadeOutTransitionAssigned");
            OnPropertyChanged("IsActivateVideoStreamChecked");
            OnPropertyChanged("IsActivateAudioStreamChecked");
            OnPropertyChanged("IsSetFitScalingChecked");
            OnPropertyChanged("IsSetFillScalingChecked");
            OnPropertyChanged("IsGenerateAlphaScalingChecked");
            OnPropertyChanged("IsKeepAlphaScalingChecked");
            OnPropertyChanged("IsRemoveAlphaScalingChecked");
            OnPropertyChanged("SpeedActionText");
            OnPropertyChanged("EditClipText");
            OnPropertyChanged("IsGroupMenuEnabled");
            OnPropertyChanged("IsGroupAsProjectEnabled");
            OnPropertyChanged("IsGroupEnabled");
            OnPropertyChanged("IsUngroupEnabled");
            OnPropertyChanged("IsRotateRightVisible");
            OnPropertyChanged("IsRotateLeftVisible");
            OnPropertyChanged("IsCustomizeVisible");
            OnPropertyChanged("IsRotationVisible");
            OnPropertyChanged("IsPanAndZoomVisible");
            OnPropertyChanged("IsAdjustDurationVisible");
            OnPropertyChanged("IsChangeCameraVisible");
            OnPropertyChanged("IsCamera1Visible");
            OnPropertyChanged("IsCamera2Visible");
            OnPropertyChanged("IsCamera3Visible");
            OnPropertyChanged("IsCamera4Visible");
            OnPropertyChanged("IsCamera5Visible");
            OnPropertyChanged("IsCamera6Visible");
            OnPropertyChanged("IsCamera1Checked");
            OnPropertyChanged("IsCamera2Checked");
            OnPropertyChanged("IsCamera3Checked");
            OnPropertyChanged("IsCamera4Checked");
            OnPropertyChanged("IsCamera5Checked");
            OnPropertyChanged("IsCamera6Checked");

            OnPropertyChanged("Is360VideoVisible");
            OnPropertyChanged("Is360ToStandardEnabled");
            OnPropertyChanged("IsSingleFisheyeToStandardEnabled");
            OnPropertyChanged("IsDualFisheyeToStandardEnabled");
            OnPropertyChanged("IsSingleFisheyeToEquirectangularEnabled");
            OnPropertyChanged("IsDualFisheyeToEquirectangularEnabled");
            OnPropertyChanged("IsEquirectangularToSphericalPanoramaEnabled");
            OnPropertyChanged("IsPanoramaViewChecked");
            OnPropertyChanged("IsSingleFisheyeToStandardChecked");
            OnPropertyChanged("IsDualFisheyeToStandardChecked");
            OnPropertyChanged("IsSingleFisheyeToEquirectangularChecked");
            OnPropertyChanged("IsDualFisheyeToEquirectangularChecked");
            OnPropertyChanged("IsEquirectangularToSphericalPanoramaChecked");
            OnPropertyChanged("IsPanoramaConvertChecked");

            OnPropertyChanged("IsEditMontageTemplateEnabled");

            OnPropertyChanged("IsDeleteTimeFreezeEnabled");
        }

        /// <summary>
        /// Central guard: a clip, its BaseClip and its Track must all exist. Most getters and
        /// can-execute callbacks test this first and return false, so a half-initialised clip model
        /// leaves those items hidden or disabled.
        /// </summary>
        private bool IsClipModelValid
        {
            get
            {
                return ClipModel != null && ClipModel.BaseClip != null && ClipModel.Track != null;
            }
        }

        /// <summary>
        /// True only for a valid clip whose sequence reports the given track's category as exactly
        /// SourceCategories.Virtual. An invalid clip also yields false, which is why the visibility
        /// getters test IsClipModelValid before treating "not virtual" as permission.
        /// </summary>
        private bool IsTrackSourceCategoriesVirtual(uint trackIndex)
        {
            return IsClipModelValid && ClipModel.Sequence.GetTrackSourceCategories(trackIndex) == SourceCategories.Virtual;
        }

        /// <summary>
        /// Cache behind EffectList; null means not built yet, and Refresh resets it to null.
        /// </summary>
        private IEnumerable<IEffectItemModel> _effectList;
        /// <summary>
        /// Built lazily on the first read and reused until Refresh clears it. For an invalid clip
        /// CreateEffectList returns null, and because null is also the "not built" marker, every
        /// read then retries the build.
        /// </summary>
        public IEnumerable<IEffectItemModel> EffectList
        {
            get
            {
                if (_effectList == null)
                {
                    _effectList = CreateEffectList();
                }
                return _effectList;
            }
        }

        /// <summary>
        /// Builds one EffectItemModel per effect on the clip, keeping each effect's original
        /// collection index in the item while reversing the display order. Effects A, B and C at
        /// indices 0, 1 and 2 come out as C(2), B(1), A(0).
        /// </summary>
        private IEnumerable<IEffectItemModel> CreateEffectList()
        {
            if (!IsClipModelValid)
            {
                return null;
            }

            IList<IEffectItemModel> list = new List<IEffectItemModel>();

            // The effects come from the track, addressed by the clip's index; a null collection
            // produces an empty list, not null.
            IEffectCollection effects = ClipModel.Track.GetClipEffects(ClipModel.ClipIndex);
            if (effects != null)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    //effects are shown in reverse order, hence, list.Insert(0, ...)
                    list.Insert(0, new EffectItemModel(ClipModel, effects[i], i));
                }
            }

            return list;
        }

        /// <summary>
        /// Cache behind NoPropertyEffectList, with the same lifecycle as the EffectList cache.
        /// </summary>
        private IEnumerable<IEffectItemModel> _noPropertyEffectList;
        public IEnumerable<IEffectItemModel> NoPropertyEffectList
        {
            get
            {
                if (_noPropertyEffectList == null)
                {
                    _noPropertyEffectList = CreateNoPropertyEffectList();
                }
                return _noPropertyEffectList;
            }
        }

        /// <summary>
        /// Filters EffectList down to items whose ID is not JalreVia.PropertyEffectID. EffectList
        /// is already reversed and this loop inserts at index 0 again, so the result is back in
        /// collection order: for a clip with effects A, P, C, where P is the property effect,
        /// EffectList is C, P, A and this list is A, C.
        /// </summary>
        private IEnumerable<IEffectItemModel> CreateNoPropertyEffectList()
        {
            IList<IEffectItemModel> list = new List<IEffectItemModel>();

            foreach (IEffectItemModel item in EffectList)
            {
                // Items are compared by their ID, so every item carrying the property effect's id
                // is dropped.
                if (item.ID != JalreVia.PropertyEffectID)
                {
                    //effects are shown in reverse order, hence, list.Insert(0, ...)
                    list.Insert(0, item);
                }
            }

            return list;
        }

        /// <summary>
        /// Sub-menu models created in the constructor and re-pointed at the current clip by
        /// Refresh. The setters are private, so these instances stay fixed for the lifetime of this
        /// menu.
        /// </summary>
        public IClipTransitionMenuModel FadeInModel { get; private set; }

        public IClipTransitionMenuModel FadeOutModel { get; private set; }

        public IClipEffectsMenuModel ClipEffectsModel { get; private set; }

        public ClipMontageSpecialPasteMenuModel ClipMontageSpecialPasteModel { get; private set; }

        /// <summary>
        /// The group sub-menu is enabled when any of its three entries is; each entry is evaluated
        /// on its own against the sequence model.
        /// </summary>
        public bool IsGroupMenuEnabled
        {
            get
            {
                return IsGroupEnabled || IsUngroupEnabled || IsGroupAsProjectEnabled;
            }
        }

        /// <summary>
        /// Two gates in order: the eGroupAsProject feature flag from the pixie handler, then the
        /// sequence model's CanDoEditAction for GroupAsProject, called without a clip-specific
        /// parameter.
        /// </summary>
        public bool IsGroupAsProjectEnabled
        {
            get
            {
                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.eGroupAsProject))
                    return false;

                // Only the CanDo flag of the returned result is used.
                return ClipModel.SequenceModel.CanDoEditAction(EditActions.GroupAsProject).CanDo;
            }
        }

        /// <summary>
        /// Asks through DoEditAction with EditActions.Group and a copy-transition parameter
        /// carrying this clip's index, its track index and TransitionType.None, and uses only the
        /// CanDo flag of the result.
        /// </summary>
        public bool IsGroupEnabled
        {
            get
            {
                // Like the other getters here, this reads ClipModel.SequenceModel without an
                // IsClipModelValid test, so a clip must be assigned when it is evaluated.
                return ClipModel.SequenceModel.DoEditAction(EditActions.Group, new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType.None)).CanDo;
            }
        }

        /// <summary>
        /// Same shape as IsGroupEnabled, with EditActions.Ungroup in place of Group.
        /// </summary>
        public bool IsUngroupEnabled
        {
            get
            {
                return ClipModel.SequenceModel.DoEditAction(EditActions.Ungroup, new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType.None)).CanDo;
            }
        }

        /// <summary>
        /// Hidden for an invalid clip and for clips on virtual tracks; every other clip shows it.
        /// IsDeleteVisible, IsTransitionInVisible, IsTransitionOutVisible, IsTimeFreezeVisible and
        /// IsAdjustDurationVisible repeat this two-step rule.
        /// </summary>
        public bool IsGroupVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Outside multi-camera view, any valid clip shows the item. In multi-camera view only
        /// OT_EXTERN_CLIP clips on non-virtual tracks show it, so an AV_Clip there is hidden.
        /// IsCutVisible, IsCopyVisible and IsPasteVisible apply the identical rule.
        /// </summary>
        public bool IsCloseGapsVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType clipType = ClipModel.BaseClip.ObjectType;

                // The multi-camera flag is global state on JalreVia, not part of the clip, so the
                // same clip can show or hide this item depending on the current view.
                if (!JalreVia.IsMultiCameraView)
                    return true;

                return clipType == ObjectType.OT_EXTERN_CLIP && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex);
            }
        }

        public bool IsCutVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType clipType = ClipModel.BaseClip.ObjectType;

                if (!JalreVia.IsMultiCameraView)
                    return true;

                return clipType == ObjectType.OT_EXTERN_CLIP && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex);
            }
        }

        public bool IsCopyVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType clipType = ClipModel.BaseClip.ObjectType;

                if (!JalreVia.IsMultiCameraView)
                    return true;

                return clipType == ObjectType.OT_EXTERN_CLIP && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex);
            }
        }

        public bool IsPasteVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType clipType = ClipModel.BaseClip.ObjectType;

                if (!JalreVia.IsMultiCameraView)
                    return true;

                return clipType == ObjectType.OT_EXTERN_CLIP && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex);
            }
        }

        public bool IsDeleteVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Inverted type test: visible for every object type other than AV_Clip, OT_EXTERN_CLIP and
        /// Still. A Title or Sequence clip shows the Edit item, while an AV_Clip or Still clip does
        /// not.
        /// </summary>
        public bool IsEditClipVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType clipType = ClipModel.BaseClip.ObjectType;

                return (clipType != ObjectType.AV_Clip 
                    && clipType != ObjectType.AV_Clip 
                    && clipType != ObjectType.OT_EXTERN_CLIP 
                    && clipType != ObjectType.Still);
              
            }
        }

        /// <summary>
        /// Separators follow their groups: this one shows when the group item or the close-gaps
        /// item is visible, so a divider appears only next to a visible entry of its group.
        /// </summary>
        public bool IsGroupSeparatorVisible
        {
            get
            {                
                return IsGroupVisible || IsCloseGapsVisible;
            }
        }

        /// <summary>
        /// Shown when any of cut, copy or paste is visible, which in turn follows the multi-camera
        /// rule of IsCloseGapsVisible.
        /// </summary>
        public bool IsCutSeparatorVisible
        {
            get
            {                
                return IsCutVisible || IsCopyVisible || IsPasteVisible;
            }
        }

        /// <summary>
        /// Shown when either fade-transition entry is visible; both entries share the same
        /// virtual-track rule.
        /// </summary>
        public bool IsTransitionSeparatorVisible
        {
            get
            {
                return IsTransitionInVisible || IsTransitionOutVisible;
            }
        }

        /// <summary>
        /// Same validity and virtual-track rule as IsGroupVisible; whether a transition is already
        /// assigned plays no part here.
        /// </summary>
        public bool IsTransitionInVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsTransitionOutVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// After the validity and virtual-track checks, a non-null pixie handler decides alone: the
        /// result is the eHideCutAllProperty flag itself.
        /// </summary>
        public bool IsEffectCutAllVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler != null)
                {
                    return pixieHandler.IsFeatureEnabled(PixieFeatureenum.eHideCutAllProperty);
                }

                // Reached only when no pixie handler is registered: requires an assigned edit
                // effect and at least one effect left in NoPropertyEffectList once property
                // effects are removed.
                return IsClipModelValid && ClipModel.IsEditEffectAssigned && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// Same shape as IsEffectCutAllVisible and reads the same eHideCutAllProperty flag, but
        /// without a pixie handler it returns true instead of inspecting the effects.
        /// </summary>
        public bool IsEffectCopyAllVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler != null)
                {
                    return pixieHandler.IsFeatureEnabled(PixieFeatureenum.eHideCutAllProperty);
                }

                return true;
            }
        }

        /// <summary>
        /// Driven by eEffectsEffectSaveMenuItem when a pixie handler exists; otherwise shown for
        /// any valid clip on a non-virtual track.
        /// </summary>
        public bool IsEffectSaveEffectCollectionVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler != null)
                {
                    return pixieHandler.IsFeatureEnabled(PixieFeatureenum.eEffectsEffectSaveMenuItem);
                }

                return true;
            }
        }
        /// <summary>
        /// Requires the eMotionTrackRibbonButton feature and an AV_Clip or Title clip. The feature
        /// is tested before the type, so a disabled feature hides the item for every clip type.
        /// </summary>
        public bool IsOpenMotionTrackEditorVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.eMotionTrackRibbonButton))
                    return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return (type == ObjectType.AV_Clip
                    || type == ObjectType.AV_Clip
                    || type == ObjectType.Title);
            }
        }

        /// <summary>
        /// Mirrors the motion-track rule but is gated by eMotion3DTrackRibbonButton. Both editor
        /// commands share the SetScalerEffectAction check for their enablement.
        /// </summary>
        public bool IsOpen3DMotionTrackEditorVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.eMotion3DTrackRibbonButton))
                    return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return (type == ObjectType.AV_Clip
                    || type == ObjectType.AV_Clip
                    || type == ObjectType.Title);
            }
        }

        /// <summary>
        /// Shown only for Still clips; no feature flag is consulted.
        /// </summary>
        public bool IsOpenPhotoCorrectionVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return type == ObjectType.Still;
            }
        }

        /// <summary>
        /// Hidden for clips whose database record has the asset type registered under the name
        /// Picture. Otherwise it is visible as soon as the clip carries any one of the seven 360
        /// conversions that SequenceHelper can detect.
        /// </summary>
        public bool IsOpen360EditorVisible
        {
            get
            {
                if (!IsClipModelValid) { return false; }

                IDbObject dbO = SequenceHelper.GetClipDbObject(ClipModel.BaseClip);
                var typeReg = PublicInterface.Get<IAssetTypeRegistry>();

                // A clip without a database object skips the picture test and goes straight to the
                // effect checks.
                if ((dbO != null) && (dbO.Record.AssetType == typeReg.GetTypeIdByName("Picture"))) { return false; }

                return
                    SequenceHelper.IsDualFisheyeToStandardEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsDualFisheyeToEquirectangularEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsSingleFisheyeToEquirectangularEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsSingleFisheyeToStandardEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsPanoramaViewEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsPanoramaConvertEffect(ClipModel.Track, ClipModel.ClipIndex)
                    || SequenceHelper.IsEquirectangularToSphericalPanoramaEffect(ClipModel.Track, ClipModel.ClipIndex);
            }
        }

        /// <summary>
        /// Constant true; the effects editor's enablement comes only from
        /// CanExecuteOpenEffectsEditor.
        /// </summary>
        public bool IsOpenEffectsEditorVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Allow-list of types that can take pan and zoom: AV_Clip, Title, Still, Sequence and
        /// OT_PHOTO360. For example, an OT_EXTERN_CLIP or OT_COLORMATTE_CLIP clip is excluded.
        /// </summary>
        public bool IsOpenPanAndZoomEditorVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;                
                
                return (type == ObjectType.AV_Clip 
                || type == ObjectType.AV_Clip 
                || type == ObjectType.Title
                || type == ObjectType.Still
                || type == ObjectType.Sequence
                || type == ObjectType.OT_PHOTO360);
            }
        }

        /// <summary>
        /// Speed has two type rules, chosen by the view.
        /// </summary>
        public bool IsSpeedVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                // In multi-camera view only OT_EXTERN_CLIP clips offer speed. Otherwise AV_Clip
                // and OT_EXTERN_CLIP do, so Title and Still clips never do.
                if (JalreVia.IsMultiCameraView)
                    return type == ObjectType.OT_EXTERN_CLIP;
                    
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.OT_EXTERN_CLIP);                
            }
        }

        /// <summary>
        /// Requires a non-virtual track, the eAudioDuckingShowContextMenuItem feature and one of
        /// AV_Clip, OT_EXTERN_CLIP or Title.
        /// </summary>
        public bool IsAudioDuckingVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                var pixieHandler = PublicInterface.Get<IPixieHandler>();

                return pixieHandler.IsFeatureEnabled(PixieFeatureenum.eAudioDuckingShowContextMenuItem) &&
                    (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.OT_EXTERN_CLIP || type == ObjectType.Title);
            }
        }

        /// <summary>
        /// Shares the audio-ducking feature flag, then calls CanDoEditAction with exactly the
        /// SetClipVolume action, Default type and exclusive-selection parameter that
        /// ExecuteResetVolume later passes to DoEditAction, so visibility matches what execution
        /// would attempt.
        /// </summary>
        public bool IsResetVolumeVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.eAudioDuckingShowContextMenuItem))
                    return false;

                var result =  ClipModel.SequenceModel.CanDoEditAction(EditActions.SetClipVolume,
                                                                       EditActionType.Default,
                                                                       new EditActionParameterSelectIndex(ClipModel.TrackIndex,
                                                                                                          ClipModel.ClipIndex,
                                                                                                          SelectionType.Exclusive));

                return result.CanDo;
            }
        }

        /// <summary>
        /// Always hidden in multi-camera view; otherwise shown only for AV_Clip clips.
        /// </summary>
        public bool IsDetachAudioVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView)
                    return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Any valid clip shows the item; enablement is decided separately by
        /// CanExecuteFindSourceCommand.
        /// </summary>
        public bool IsFindInLibVisible
        {
            get
            {
                return IsClipModelValid;
            }
        }

        /// <summary>
        /// Reads BaseClip.ObjectType before the validity test in the expression, so ClipModel and
        /// its BaseClip must be non-null when this is read. For such a clip it returns true for
        /// OT_EXTERN_CLIP, AV_Clip and Still, and also whenever the Track is missing, because
        /// !IsClipModelValid is then true.
        /// </summary>
        public bool IsShowExplorerVisible
        {
            get
            {
                ObjectType clipType = ClipModel.BaseClip.ObjectType;
                return (!IsClipModelValid || clipType == ObjectType.OT_EXTERN_CLIP || clipType == ObjectType.AV_Clip ||
                        clipType == ObjectType.Still || clipType == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Rotation items are offered for AV_Clip and Still clips only; IsRotateLeftVisible and
        /// IsRotationVisible use the same type list, matching the types that SelectTrackAndClip
        /// actually rotates.
        /// </summary>
        public bool IsRotateRightVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.Still);
            }
        }

        public bool IsRotateLeftVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.Still);
            }
        }

        /// <summary>
        /// Visible only for AV_Clip or Still clips for which DoEditAction with BackgroundTwirler
        /// and this clip reports CanDo. That result is held in isFadeInOut and is computed before
        /// the type test.
        /// </summary>
        public bool IsCustomizeVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                bool isFadeInOut = ClipModel.SequenceModel.DoEditAction(EditActions.BackgroundTwirler, new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType.None)).CanDo;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.Still) && isFadeInOut;
            }
        }

        public bool IsRotationVisible
        {
            get 
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.Still);
            }
        }

        /// <summary>
        /// Deny-list: scaling is offered for every type except Sequence, OT_COLORMATTE_CLIP and
        /// OT_PHOTO360.
        /// </summary>
        public bool IsScalingVisible
        {
            get 
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (type != ObjectType.Sequence && type != ObjectType.OT_COLORMATTE_CLIP && type != ObjectType.OT_PHOTO360);
            }
        }

        /// <summary>
        /// Same validity and virtual-track rule as IsGroupVisible.
        /// </summary>
        public bool IsTimeFreezeVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Stream activation is hidden on virtual tracks and for Sequence, Still,
        /// OT_COLORMATTE_CLIP and OT_PHOTO360 clips; the virtual-track test runs after the type has
        /// been read.
        /// </summary>
        public bool IsActiveStreamsVisible
        {
            get 
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return (type != ObjectType.Sequence && type != ObjectType.Still && type != ObjectType.OT_COLORMATTE_CLIP && type != ObjectType.OT_PHOTO360);
            }
        }

        /// <summary>
        /// Same validity and virtual-track rule as IsGroupVisible.
        /// </summary>
        public bool IsAdjustDurationVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// All of these are required: multi-camera view, a sub-virtual track, media that resolves
        /// in JalreVia.VirtualTrackList through IsClipMultiCameraMedia, a track not categorised as
        /// virtual, and an AV_Clip type.
        /// </summary>
        public bool IsChangeCameraVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                // The multi-camera guards only reject inside that view; outside it the final
                // expression is false anyway, so the item is hidden.
                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && (type == ObjectType.AV_Clip
                    || type == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Each camera item repeats the change-camera preconditions and then asks
        /// ClipCanRepalceMultiCameraTrack whether camera 1 has a clip overlapping this one.
        /// IsCamera2Visible to IsCamera6Visible differ only in the camera number.
        /// </summary>
        public bool IsCamera1Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                // The out indices are discarded here; ExecuteCamera1 repeats the lookup to get
                // them when the command runs.
                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(1, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        public bool IsCamera2Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(2, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        public bool IsCamera3Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(3, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        public bool IsCamera4Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(4, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        public bool IsCamera5Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(5, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        public bool IsCamera6Visible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                uint srcTrackIndex, srcClipIndex;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipCanRepalceMultiCameraTrack(6, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex);
            }
        }

        /// <summary>
        /// Checked marks the camera the clip already comes from, tested through
        /// ClipSourceMultiCameraTrack; ExecuteCamera1 reads it to skip a replace that would change
        /// nothing. IsCamera2Checked to IsCamera6Checked differ only in the number.
        /// </summary>
        public bool IsCamera1Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                // Like the visibility getters, it returns false outside multi-camera view because
                // of the leading IsMultiCameraView term.
                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(1, ClipModel.BaseClip);
            }
        }

        public bool IsCamera2Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(2, ClipModel.BaseClip);
            }
        }

        public bool IsCamera3Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(3, ClipModel.BaseClip);
            }
        }

        public bool IsCamera4Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(4, ClipModel.BaseClip);
            }
        }

        public bool IsCamera5Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(5, ClipModel.BaseClip);
            }
        }

        public bool IsCamera6Checked
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !ClipModel.Sequence.IsSubVirtualTrack(ClipModel.TrackIndex))
                {
                    return false;
                }

                if (JalreVia.IsMultiCameraView && !IsClipMultiCameraMedia(ClipModel.BaseClip))
                {
                    return false;
                }

                ObjectType type = ClipModel.BaseClip.ObjectType;

                return JalreVia.IsMultiCameraView && !IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex) && ClipSourceMultiCameraTrack(6, ClipModel.BaseClip);
            }
        }

        /// <summary>
        /// 360 conversions are enabled for AV_Clip clips when the e360Effects feature is on, and a
        /// missing pixie handler disables them. IsSingleFisheyeToStandardEnabled,
        /// IsSingleFisheyeToEquirectangularEnabled, IsDualFisheyeToEquirectangularEnabled and
        /// IsDualFisheyeToStandardEnabled apply the same test.
        /// </summary>
        public bool Is360ToStandardEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Enabled only when the clip's database record has the asset type id registered for
        /// ProjectFileTypes.ProjectMontageTemplateAssetName, and then only if SequenceHelper
        /// accepts the clip, viewed as an ISequence, as an editable split-screen project.
        /// </summary>
        public bool IsEditMontageTemplateEnabled
        {
            get
            {
                if (!IsClipModelValid || ClipModel == null || ClipModel.BaseClip == null)
                {
                    return false;
                }

                var typeReg = PublicInterface.Get<IAssetTypeRegistry>();

                var dbO = SequenceHelper.GetClipDbObject(ClipModel.BaseClip);
                // A clip without a database object or record cannot be a montage template, so it
                // stops here before the type registry lookup is compared.
                if (dbO == null || dbO.Record == null)
                    return false;

                var typeId = typeReg.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName);
                if (dbO.Record.AssetType != typeId)
                    return false;

                var clip = ClipModel.BaseClip.As<ISequence>();

                return SequenceHelper.IsEditEableSplitScreenProject(clip);
            }
        }

        public bool IsSingleFisheyeToStandardEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        public bool IsSingleFisheyeToEquirectangularEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        public bool IsDualFisheyeToEquirectangularEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Broader than the fisheye conversions: besides AV_Clip it accepts Still and OT_PHOTO360
        /// clips, still behind the e360Effects feature.
        /// </summary>
        public bool IsEquirectangularToSphericalPanoramaEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects))
                    && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip
                    || type == ObjectType.Still || type == ObjectType.OT_PHOTO360);
            }
        }
        
        public bool IsDualFisheyeToStandardEnabled
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip);
            }
        }

        /// <summary>
        /// Shows the 360 sub-menu for AV_Clip, OT_PHOTO360 and Still clips when e360Effects is on;
        /// each entry then applies its own Enabled rule.
        /// </summary>
        public bool Is360VideoVisible
        {
            get
            {
                if (!IsClipModelValid)
                {
                    return false;
                }

                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler == null) return false;

                ObjectType type = ClipModel.BaseClip.ObjectType;
                return (pixieHandler.IsFeatureEnabled(PixieFeatureenum.e360Effects)) && (type == ObjectType.AV_Clip || type == ObjectType.AV_Clip || type == ObjectType.OT_PHOTO360 || type == ObjectType.Still);
            }
        }

        /// <summary>
        /// Decides whether a clip is multi-camera material. Every step can reject: the clip must
        /// expose IMediaExtern, have a database object whose Record is a DbFileRecord, and the pair
        /// of record Guid and media track index must appear in JalreVia.VirtualTrackList.
        /// </summary>
        private bool IsClipMultiCameraMedia(IBaseClip clip)
        {
            if (!IsClipModelValid || clip == null)
            {
                return false;
            }

            IMediaExtern media = clip.As<IMediaExtern>();
         
            // UInt32.MaxValue serves as the "no index" marker throughout these helpers, so media
            // without a track index is rejected at once.
            if (media == null || media.TrackIndex == System.UInt32.MaxValue)
            {
                return false;
            }
         
            IDbObject dbO = SequenceHelper.GetClipDbObject(clip);
         
            if (dbO == null)
            {
                return false;
            }

            if (dbO.Record == null)
            {
                return false;
            }

            // Any record other than a DbFileRecord, including a DbSubRecord, is rejected.
            if (!(dbO.Record is DbFileRecord))
            {
                return false;
            }

            // The Guid and the media track index must match in the same VirtualTrackList entry; a
            // match on only one of them is not enough.
            if (GetMediaVirtualTrackIndex(dbO.Record.Guid, media.TrackIndex) == System.UInt32.MaxValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same validation chain as IsClipMultiCameraMedia, but the last step compares the value
        /// returned by GetMediaVirtualTrackIndex with the requested camera number.
        /// </summary>
        private bool ClipSourceMultiCameraTrack(uint cameraTrackIndex, IBaseClip clip)
        {
            if (!IsClipModelValid || clip == null)
            {
                return false;
            }
         
            IMediaExtern media = clip.As<IMediaExtern>();

            if (media == null || media.TrackIndex == System.UInt32.MaxValue)
            {
                return false;
            }

            IDbObject dbO = SequenceHelper.GetClipDbObject(clip);

            if (dbO == null)
            {
                return false;
            }

            if (dbO.Record == null)
            {
                return false;
            }

            if (!(dbO.Record is DbFileRecord))
            {
                return false;
            }

            // GetMediaVirtualTrackIndex returns the matched entry's trackIndex, which equals the
            // media's TrackIndex, so the clip counts as coming from camera N when its media
            // TrackIndex is N and that pair is listed.
            if (GetMediaVirtualTrackIndex(dbO.Record.Guid, media.TrackIndex) != cameraTrackIndex)
            {
                return false;
            }

            return true;
           
        }

        /// <summary>
        /// Linear search of JalreVia.VirtualTrackList for an entry matching both the file Guid and
        /// the track index. On a match the result is the entry's trackIndex, equal to the argument;
        /// with no match it is UInt32.MaxValue.
        /// </summary>
        private uint GetMediaVirtualTrackIndex(System.Guid fGuid, uint trackIndex)
        {
            foreach (JalreVia.VirtualTrackInfo vTI in JalreVia.VirtualTrackList)
                if (vTI.fileGuid == fGuid && vTI.trackIndex == trackIndex)
                    return vTI.trackIndex;

            return System.UInt32.MaxValue;
        }

        /// <summary>
        /// Maps a camera number to its position in JalreVia.VirtualTrackNum. For VirtualTrackNum =
        /// [1, 2, 3], camera 2 gives 1 and camera 7 gives UInt32.MaxValue; if a number repeats, the
        /// first position wins.
        /// </summary>
        private uint GetRealTrackIndex(uint trackIndex)
        {
            for (int i = 0; i < JalreVia.VirtualTrackNum.Count; i++)
            {
                if (trackIndex == JalreVia.VirtualTrackNum[i])
                    return (uint)i;
            }
            return System.UInt32.MaxValue;
        }

        /// <summary>
        /// Looks on the camera's virtual track for a clip that overlaps this clip's time range and
        /// reports its track and clip index through the out parameters. Both outs start at 0, so
        /// every early false still leaves them assigned; callers use them only after a true result.
        /// </summary>
        private bool ClipCanRepalceMultiCameraTrack(uint cameraTrackIndex, uint trackIndex, uint clipIndex, out uint srcTrackIndex, out uint srcClipIndex)
        {
            srcTrackIndex = 0;
            srcClipIndex = 0;
         
            if (!IsClipModelValid)
            {
                return false;
            }

            // The camera number is replaced by its position in VirtualTrackNum, and that position
            // becomes an absolute track index below.
            cameraTrackIndex = GetRealTrackIndex(cameraTrackIndex);

            if (cameraTrackIndex == System.UInt32.MaxValue)
                return false;

            // Camera tracks are found relative to the clip's own track: position 1 with the clip
            // on track 4 targets track 4 + 1 + 1 = 6.
            cameraTrackIndex = cameraTrackIndex + trackIndex + 1;
         
            uint trackCount = ClipModel.Sequence.GetTrackCount();
            // Both indices must lie inside the sequence. With 6 tracks, the target 6 from the
            // example above is already out of range and the method returns false.
            if (trackIndex >= trackCount || cameraTrackIndex >= trackCount)
            {
                return false;
            }

            // The target must itself be a virtual track, so a regular track that happens to sit at
            // that offset is never used as a camera source.
            if (!IsTrackSourceCategoriesVirtual(cameraTrackIndex))
            {
                return false;
            }

            ITrack track = ClipModel.Sequence.GetTrack(trackIndex);
            if (track == null)
            {
                return false;
            }

            // In and out times of the clip being replaced; they form the interval a camera clip
            // has to overlap.
            double inTime = track.GetClipTime(clipIndex, (uint)TimePropertyType.In);
            double outTime = track.GetClipTime(clipIndex, (uint)TimePropertyType.Out);

            // The track variable is reused for the camera track from here on; clip indices below
            // refer to that track.
            track = ClipModel.Sequence.GetTrack(cameraTrackIndex);
            if (track == null)
            {
                return false;
            }
         
            // Clips are scanned in index order and the first one that passes the overlap test is
            // returned.
            uint clipCount = track.GetClipCount();
            for (uint i = 0; i < clipCount; i++)
            {
                double inTime2 = track.GetClipTime(i, (uint)TimePropertyType.In);
                double outTime2 = track.GetClipTime(i, (uint)TimePropertyType.Out);

                // Minimum overlap required: 3 when no sequence model or project settings are
                // available, otherwise the project's default transition duration.
                double overlap = 3;

                if ((ClipModel.SequenceModel != null) && (ClipModel.SequenceModel.ProjectSettings != null))
                {
                    overlap = ClipModel.SequenceModel.ProjectSettings.DefaultTransitionsDuration;
                }

                // Overlap test with a margin: both inTime - outTime2 and inTime2 - outTime must be
                // below -overlap. With the clip at 10..20 and an overlap of 3, a camera clip at
                // 15..30 passes (-20 and -5), while one at 18..30 fails because 18 - 20 = -2 is
                // not below -3.
                if ((inTime - outTime2 < -overlap) && (inTime2 - outTime < -overlap))
                {
                    srcTrackIndex = cameraTrackIndex;
                    srcClipIndex = i;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The fade-in and fade-out flags map to the clip's left and right transitions
        /// respectively.
        /// </summary>
        public bool IsFadeInTransitionAssigned
        {
            get { return IsClipModelValid && ClipModel.IsLeftTransitionAssigned; }
        }

        public bool IsFadeOutTransitionAssigned
        {
            get { return IsClipModelValid && ClipModel.IsRightTransitionAssigned; }
        }

        /// <summary>
        /// True only when both sides carry a transition.
        /// </summary>
        public bool IsRippleBothTransitionsVisible
        {
            get { return IsClipModelValid && (ClipModel.IsLeftTransitionAssigned && ClipModel.IsRightTransitionAssigned); }
        }

        /// <summary>
        /// Exclusive or: true when exactly one side has a transition, such as only the left. With
        /// both sides assigned, IsRippleBothTransitionsVisible applies instead; with neither side
        /// assigned, both are false.
        /// </summary>
        public bool IsRippleSingleTransitionVisible
        {
            get { return IsClipModelValid && (ClipModel.IsLeftTransitionAssigned ^ ClipModel.IsRightTransitionAssigned); }
        }

        /// <summary>
        /// True when either side carries a transition, which covers both ripple cases above.
        /// </summary>
        public bool IsRemoveTransitionsVisible
        {
            get { return IsClipModelValid && (ClipModel.IsLeftTransitionAssigned || ClipModel.IsRightTransitionAssigned); }
        }

        /// <summary>
        /// Check marks read the clip's current routing and formatter flags from SequenceHelper on
        /// each read; Refresh raises their change notifications after a clip change.
        /// </summary>
        public bool IsActivateVideoStreamChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipActiveTrackVideoOn(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        public bool IsActivateAudioStreamChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsSetFitScalingChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipFitAspectChecked(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        public bool IsSetFillScalingChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipFitAspectCropChecked(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        public bool IsGenerateAlphaScalingChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipAlphaGenerateChecked(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        public bool IsKeepAlphaScalingChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipAlphaKeepChecked(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        public bool IsRemoveAlphaScalingChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsClipAlphaRemoveChecked(ClipModel.Track, ClipModel.ClipIndex); }            
        }

        /// <summary>
        /// Each 360 check mark says whether that particular conversion effect is on the clip. The
        /// matching Execute method reads the same property to choose between removing and adding.
        /// </summary>
        public bool IsPanoramaViewChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsPanoramaViewEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsSingleFisheyeToStandardChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsSingleFisheyeToStandardEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsDualFisheyeToStandardChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsDualFisheyeToStandardEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsSingleFisheyeToEquirectangularChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsSingleFisheyeToEquirectangularEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsDualFisheyeToEquirectangularChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsDualFisheyeToEquirectangularEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsEquirectangularToSphericalPanoramaChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsEquirectangularToSphericalPanoramaEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        public bool IsPanoramaConvertChecked
        {
            get { return IsClipModelValid && SequenceHelper.IsPanoramaConvertEffect(ClipModel.Track, ClipModel.ClipIndex); }
        }

        /// <summary>
        /// The label switches between the add and edit wording according to
        /// ClipModel.IsSpeedAssigned; an invalid clip gets the add wording.
        /// </summary>
        public string SpeedActionText
        {
            get
            {
                if (!IsClipModelValid || !ClipModel.IsSpeedAssigned)
                {
                    return StringTranslator.GetString("MECNS.ClipContextMenu.SpeedAdd");
                }
                else
                {
                    return StringTranslator.GetString("MECNS.ClipContextMenu.SpeedEdit");
                }
            }
        }

        /// <summary>
        /// Builds the Edit item's label from the first editor factory that matches the clip, its
        /// sequence and its track. With a factory whose DataName is Title, the label is the Edit
        /// string, a space, then Title. With no factory, the label ends in a trailing space.
        /// </summary>
        public string EditClipText
        {
            get
            {
                string editString = StringTranslator.GetString("MNS.Timeline.Edit");
                string itemTypeToEditorToOpen = "";
                if (!IsClipModelValid)
                {
                    return editString;
                }

                // Use key values
                ID[] editIds = {
                    ClipModel.BaseClip.ObjectId,
                    ClipModel.Sequence.ObjectId,
                    ClipModel.Track.ObjectId
                };
                // The three object ids form the selection the editor manager matches against.
                // CanOpenEditorCore builds the same selection, so the label and the enablement
                // agree on which factory is first.
                ObjectsInDocument editObjects = new ObjectsInDocument(ClipModel.SequenceModel.Document, editIds);
                IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
                IList<IEditorModelFactory> editorFacList = manager.GetMatchingEditors(editObjects, null);
                if (editorFacList != null && editorFacList.Count > 0)
                {
                    // There can be more than one factory found for the same
                    // selection, e.g. when renaming clips.  Just pick the first one.
                    itemTypeToEditorToOpen = editorFacList[0].DataName;
                    // When the first factory's DataName equals the translated MovieEditor.Movie
                    // text, the nested-editor string replaces the label entirely instead of being
                    // appended.
                    if (itemTypeToEditorToOpen == StringTranslator.GetString("MovieEditor.Movie"))
                    {
                        return StringTranslator.GetString("OpeninNestedEditorString");
                    }
                }
                return editString + " " + itemTypeToEditorToOpen;
            }
        }
        
        /// <summary>
        /// Opens an editor for the clip. OpenEditor receives the clip's track and clip index with
        /// the id and hint chosen by the caller: null and null for the generic editor, or
        /// ID.InvalidId with a hint such as MotionTrack or Video360 for a specific one.
        /// </summary>
        private void OpenEditorCore(ID id, string hint)
        {
            // close the trimmer if open
            if (ClipModel.SequenceModel.IsTrimMode)
            {
                // Trim mode is switched off through ToggleTrimTool before the editor opens; the
                // action toggles, which is why it runs only when IsTrimMode is true.
                ClipModel.SequenceModel.DoEditAction(EditActions.ToggleTrimTool);
            }

            ClipModel.SequenceModel.OpenEditor(ClipModel.TrackIndex, ClipModel.ClipIndex, id, hint);
        }

        /// <summary>
        /// Enablement for the Edit item: the clip must be valid, the sequence model must allow
        /// editing it, and the first matching editor factory must agree to open from the context
        /// menu for this BaseClip.
        /// </summary>
        private bool CanOpenEditorCore()
        {
            if (!IsClipModelValid)
            {
                return false;
            }

            if (!ClipModel.SequenceModel.CanEditClip(ClipModel.TrackIndex, ClipModel.ClipIndex))
            {
                return false;
            }

            // Use key values
            ID[] editIds = {
                    ClipModel.BaseClip.ObjectId,
                    ClipModel.Sequence.ObjectId,
                    ClipModel.Track.ObjectId
                };
            ObjectsInDocument editObjects = new ObjectsInDocument(ClipModel.SequenceModel.Document, editIds);
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            IList<IEditorModelFactory> editorFacList = manager.GetMatchingEditors(editObjects, null);
            // Only the first factory is consulted, as in EditClipText; further matches have no
            // effect on enablement.
            return editorFacList != null && editorFacList.Count > 0 && editorFacList[0].CanOpenFromContextMenu(ClipModel.BaseClip, null);
        }

        #region EditClipCommand
        /// <summary>
        /// Each region below pairs a private ModelCommand field, created in the constructor, with a
        /// read-only ICommand property for binding and the execute and can-execute callbacks.
        /// </summary>
        private ModelCommand _editClipCommand;
        public ICommand EditClipCommand
        {
            get { return _editClipCommand; }
        }

        private void ExecuteEditClip(object parameter)
        {
            OpenEditorCore(null, null);
        }

        /// <summary>
        /// The validity test short-circuits, so CanOpenEditorCore queries the editor manager only
        /// for a valid clip.
        /// </summary>
        private bool CanExecuteEditClip(object parameter)
        {
            return IsClipModelValid && CanOpenEditorCore();
        }
        #endregion

        #region OpenMotionTrackEditorCommand
        private ModelCommand _openMotionTrackEditorCommand;
        public ICommand OpenMotionTrackEditorCommand
        {
            get { return _openMotionTrackEditorCommand; }
        }

        /// <summary>
        /// Opens the editor with the MotionTrack hint and no specific object id.
        /// </summary>
        private void ExecuteOpenMotionTrackEditor(object parameter)
        {
            OpenEditorCore(ID.InvalidId, "MotionTrack");
        }

        /// <summary>
        /// Enabled when DoEditAction with SetScalerEffectAction for this clip, selected
        /// exclusively, reports CanDo. ClipModel and its SequenceModel are used without a validity
        /// test, so this must only run while a clip is assigned.
        /// </summary>
        private bool CanExecuteOpenMotionTrackEditor(object parameter)
        {
            return ClipModel.SequenceModel.DoEditAction(EditActions.SetScalerEffectAction, new EditActionParameterSelectIndex
                (ClipModel.TrackIndex, ClipModel.ClipIndex, SelectionType.Exclusive)).CanDo;
        }
        #endregion

        #region OpenMotion3DTrackEditorCommand
        private ModelCommand _openMotion3DTrackEditorCommand;
        public ICommand OpenMotion3DTrackEditorCommand
        {
            get { return _openMotion3DTrackEditorCommand; }
        }

        private void ExecuteOpenMotion3DTrackEditor(object parameter)
        {
            // Same path as the motion-track editor but with the Motion3DTrack hint.
            OpenEditorCore(ID.InvalidId, "Motion3DTrack");
        }

        private bool CanExecuteOpenMotion3DTrackEditor(object parameter)
        {
            return ClipModel.SequenceModel.DoEditAction(EditActions.SetScalerEffectAction, new EditActionParameterSelectIndex
                (ClipModel.TrackIndex, ClipModel.ClipIndex, SelectionType.Exclusive)).CanDo;
        }
        #endregion
      

        #region OpenMontageTemplateEditorCommand
        private ModelCommand _openMontageTemplateEditorCommand;
        public ICommand OpenMontageTemplateEditorCommand
        {
            get { return _openMontageTemplateEditorCommand; }
        }

        /// <summary>
        /// Uses the MontageTemplate hint. The command has no can-execute callback, so the menu
        /// relies on IsEditMontageTemplateEnabled to gate it.
        /// </summary>
        private void ExecuteOpenMontageTemplateEditorCommand(object parameter)
        {
            OpenEditorCore(ID.InvalidId, "MontageTemplate");
        }
        #endregion

        #region OpenPhotoCorrectionCommand
        private ModelCommand _openPhotoCorrectionCommand;
        public ICommand OpenPhotoCorrectionCommand
        {
            get { return _openPhotoCorrectionCommand; }
        }

        /// <summary>
        /// Does not call OpenEditor. After leaving trim mode it raises SwitchToEditor on the
        /// timeline model, and only when the sequence model is a TimelineModel; otherwise nothing
        /// further happens.
        /// </summary>
        private void ExecuteOpenPhotoCorrectionCommand(object parameter)
        {
            if (ClipModel.SequenceModel.IsTrimMode)
            {
                ClipModel.SequenceModel.DoEditAction(EditActions.ToggleTrimTool);
            }

            var timelineModel = _clipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
            {
                timelineModel.NotifyChanged("SwitchToEditor");
            }
        }
        #endregion

        #region Open360EditorCommand
        private ModelCommand _open360EditorCommand;
        public ICommand Open360EditorCommand
        {
            get { return _open360EditorCommand; }
        }

        /// <summary>
        /// Opens the editor with the Video360 hint.
        /// </summary>
        private void ExecuteOpen360EditorCommand(object parameter)
        {
            OpenEditorCore(ID.InvalidId, "Video360");
        }
        #endregion

        #region OpenEffectsEditorCommand
        private ModelCommand _openEffectsEditorCommand;
        public ICommand OpenEffectsEditorCommand
        {
            get { return _openEffectsEditorCommand; }
        }

        /// <summary>
        /// Passes ID.InvalidId with no hint, whereas the Edit command passes null for both;
        /// OpenEditor receives that difference.
        /// </summary>
        private void ExecuteOpenEffectsEditor(object parameter)
        {
            OpenEditorCore(ID.InvalidId, null);
        }

        private bool CanExecuteOpenEffectsEditor(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region OpenPanAndZoomEditorCommand
        private ModelCommand _openPanAndZoomEditorCommand;
        public ICommand OpenPanAndZoomEditorCommand
        {
            get { return _openPanAndZoomEditorCommand; }
        }

        /// <summary>
        /// Signals PanAndZoom on a TimelineModel sequence model. Unlike the editor commands, trim
        /// mode is not toggled first.
        /// </summary>
        private void ExecuteOpenPanAndZoomEditor(object parameter)
        {
            var timelineModel = ClipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
            {
                timelineModel.NotifyChanged("PanAndZoom");
            }
        }

        private bool CanExecuteOpenPanAndZoomEditor(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region ResetVolumeCommand
        private ModelCommand _ResetVolumeCommand;
        public ICommand ResetVolumeCommand
        {
            get { return _ResetVolumeCommand; }
        }

        /// <summary>
        /// Sends SetClipVolume with Default type and an exclusive selection of this clip, the same
        /// arguments IsResetVolumeVisible checks.
        /// </summary>
        private void ExecuteResetVolume(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.SetClipVolume,
                                                 EditActionType.Default,
                                                 new EditActionParameterSelectIndex(ClipModel.TrackIndex,
                                                                                    ClipModel.ClipIndex,
                                                                                    SelectionType.Exclusive));
        }

        private bool CanExecuteResetVolume(object parameter)
        {
            return IsClipModelValid;
        }

        #endregion

        #region AudioDuckingCommand
        private ModelCommand _AudioDuckingCommand;
        public ICommand AudioDuckingCommand
        {
            get { return _AudioDuckingCommand; }
        }

        /// <summary>
        /// Runs the audio-ducking dialog with the sequence and this clip's track and clip indices.
        /// </summary>
        private void ExecuteAudioDucking(object parameter)
        {
            AudioDuckingDialog.RunDialog(ClipModel.Sequence, ClipModel.TrackIndex, ClipModel.ClipIndex);
        }

        private bool CanExecuteAudioDucking(object parameter)
        {
            return IsClipModelValid;
        }

        #endregion

        #region EditSpeedCommand
        private ModelCommand _editSpeedCommand;
        public ICommand EditSpeedCommand
        {
            get { return _editSpeedCommand; }
        }

        /// <summary>
        /// Signals EditSpeed on a TimelineModel sequence model; any other model type gets no
        /// notification.
        /// </summary>
        private void ExecuteEditSpeed(object parameter)
        {
            var timelineModel = ClipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
            {
                timelineModel.NotifyChanged("EditSpeed");
            }
        }

        private bool CanExecuteEditSpeed(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region RemoveSpeedCommand
        private ModelCommand _removeSpeedCommand;
        public ICommand RemoveSpeedCommand
        {
            get { return _removeSpeedCommand; }
        }

        /// <summary>
        /// Removes speed by sending SpeedClip with the clip and track indices and
        /// EffectCopyType.CopyAll; it is enabled only while IsSpeedAssigned is true.
        /// </summary>
        private void ExecuteRemoveSpeed(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.SpeedClip, EditActionType.Default, new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyAll));
        }

        private bool CanExecuteRemoveSpeed(object parameter)
        {
            return IsClipModelValid && ClipModel.IsSpeedAssigned;
        }
        #endregion

        /// <summary>
        /// Shared core of the five scaling commands. It gathers target clips from the virtual-track
        /// clip lists for a clip on a virtual track, or from the current selection otherwise, then
        /// sends one SetClipFormatter action with the given alpha and aspect modes. It returns
        /// false without editing when list building fails.
        /// </summary>
        private bool SetScalingCore(FormatterAlphaModes alphaMode, FormatterScalerModes aspectMode)
        {
            IList<uint> trackList, clipList;

            if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
            {
                // On a virtual track the targets are the clips linked to this clip rather than the
                // user's selection.
                if (!SequenceHelper.CreateVirtualTrackClipLists(ClipModel.Sequence, ClipModel.TrackIndex, ClipModel.ClipIndex, out trackList, out clipList))
                {
                    return false;
                }
            }
            else if (!SequenceHelper.CreateSelectedLists(ClipModel.Sequence, out trackList, out clipList))
            {
                return false;
            }

            // The clicked clip is appended after the lists are built, so it is part of the edit
            // whether or not it was selected.
            trackList.Add(ClipModel.TrackIndex);
            clipList.Add(ClipModel.ClipIndex);

            // A single edit action covers every listed clip, so all of them get the same alpha and
            // aspect pair.
            ClipModel.SequenceModel.DoEditAction(EditActions.SetClipFormatter, EditActionType.Default, new EditActionParameterClipSetFormatter(alphaMode, aspectMode, trackList, clipList));

            return true;
        }
       
        #region SetFitScalingCommand
        private ModelCommand _setFitScalingCommand;
        public ICommand SetFitScalingCommand
        {
            get { return _setFitScalingCommand; }
        }

        /// <summary>
        /// Keeps the clip's current alpha mode and changes only the aspect mode to FitAspect. The
        /// fill variant does the same with FitAspectCrop, and the three alpha commands keep the
        /// current aspect mode while changing the alpha mode.
        /// </summary>
        private void ExecuteSetFitScaling(object parameter)
        {
            SetScalingCore(SequenceHelper.GetClipCurrentFormatterAlphaMode(ClipModel.Track, ClipModel.ClipIndex), FormatterScalerModes.FitAspect);
        }

        private bool CanExecuteSetFitScaling(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region SetFillScalingCommand
        private ModelCommand _setFillScalingCommand;
        public ICommand SetFillScalingCommand
        {
            get { return _setFillScalingCommand; }
        }

        private void ExecuteSetFillScaling(object parameter)
        {
            SetScalingCore(SequenceHelper.GetClipCurrentFormatterAlphaMode(ClipModel.Track, ClipModel.ClipIndex), FormatterScalerModes.FitAspectCrop);
        }

        private bool CanExecuteSetFillScaling(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region KeepAlphaScalingCommand
        private ModelCommand _keepAlphaScalingCommand;
        public ICommand KeepAlphaScalingCommand
        {
            get { return _keepAlphaScalingCommand; }
        }

        private void ExecuteKeepAlphaScaling(object parameter)
        {
            SetScalingCore(FormatterAlphaModes.Keep, SequenceHelper.GetClipCurrentFormatterScalerModes(ClipModel.Track, ClipModel.ClipIndex));
        }

        private bool CanExecuteKeepAlphaScaling(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region RemoveAlphaScalingCommand
        private ModelCommand _removeAlphaScalingCommand;
        public ICommand RemoveAlphaScalingCommand
        {
            get { return _removeAlphaScalingCommand; }
        }

        private void ExecuteRemoveAlphaScaling(object parameter)
        {
            SetScalingCore(FormatterAlphaModes.Remove, SequenceHelper.GetClipCurrentFormatterScalerModes(ClipModel.Track, ClipModel.ClipIndex));
        }

        private bool CanExecuteRemoveAlphaScaling(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region GenerateAlphaScalingCommand
        private ModelCommand _generateAlphaScalingCommand;
        public ICommand GenerateAlphaScalingCommand
        {
            get { return _generateAlphaScalingCommand; }
        }

        private void ExecuteGenerateAlphaScaling(object parameter)
        {
            SetScalingCore(FormatterAlphaModes.Generate, SequenceHelper.GetClipCurrentFormatterScalerModes(ClipModel.Track, ClipModel.ClipIndex));
        }

        private bool CanExecuteGenerateAlphaScaling(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region ActivateVideoStreamCommand
        private ModelCommand _activateVideoStreamCommand;
        public ICommand ActivateVideoStreamCommand
        {
            get { return _activateVideoStreamCommand; }
        }

        /// <summary>
        /// Sends ActivateSource with a routing parameter naming the stream category and this clip;
        /// the video and audio commands differ only in the category.
        /// </summary>
        private void ActivateStreamCore(SourceCategories streamCategory)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ActivateSource, EditActionType.Default,
                                                 new EditActionParameterClipRouting
                                                     (streamCategory, ClipModel.ClipIndex,
                                                      ClipModel.TrackIndex));
        }

        private void ExecuteActivateVideoStream(object parameter)
        {
            ActivateStreamCore(SourceCategories.Video);
        }

        /// <summary>
        /// Video activation is enabled only while the clip's audio is on, and the audio command is
        /// enabled only while video is on, so each stream's item depends on the other stream's
        /// state.
        /// </summary>
        private bool CanExecuteActivateVideoStream(object parameter)
        {
            return IsClipModelValid && SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex);
        }
        #endregion

        #region ActivateAudioStreamCommand
        private ModelCommand _activateAudioStreamCommand;
        public ICommand ActivateAudioStreamCommand
        {
            get { return _activateAudioStreamCommand; }
        }

        private void ExecuteActivateAudioStream(object parameter)
        {
            ActivateStreamCore(SourceCategories.Audio);
        }

        private bool CanExecuteActivateAudioStream(object parameter)
        {
            return IsClipModelValid && SequenceHelper.IsClipActiveTrackVideoOn(ClipModel.Track, ClipModel.ClipIndex);
        }
        #endregion

        #region AdjustDurationCommand
        private ModelCommand _adjustDurationCommand;
        public ICommand AdjustDurationCommand
        {
            get { return _adjustDurationCommand; }
        }

        /// <summary>
        /// Asks TimeControlDialog for a new duration, starting from the clip's current duration and
        /// the sequence frame rate.
        /// </summary>
        private void ExecuteAdjustDuration(object parameter)
        {
            MTime duration = TimeControlDialog.GetDuration(ClipModel.Track.GetDuration(ClipModel.ClipIndex),
                ClipModel.SequenceModel.FrameRate);
            // Only an assigned result triggers AdjustDuration; an unassigned one leaves the clip
            // unchanged.
            if (duration.IsAssigned)
            {
                ClipModel.SequenceModel.DoEditAction(EditActions.AdjustDuration, EditActionType.Default, new EditActionParameterTime((double)duration));
            }
        }

        private bool CanExecuteAdjustDuration(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region DetachAudioCommand
        private ModelCommand _detachAudioCommand;
        public ICommand DetachAudioCommand
        {
            get { return _detachAudioCommand; }
        }

        private void ExecuteDetachAudio(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.DetachAudioFromVideoInSequence);
        }

        /// <summary>
        /// Requires the sequence model to allow DetachAudioFromVideoInSequence and both the video
        /// and the audio stream of the clip to be on.
        /// </summary>
        private bool CanExecuteDetachAudio(object parameter)
        {
            return IsClipModelValid && ClipModel.SequenceModel.CanDoEditAction(EditActions.DetachAudioFromVideoInSequence).CanDo
                && SequenceHelper.IsClipActiveTrackVideoOn(ClipModel.Track, ClipModel.ClipIndex)
                && SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex);
        }
        #endregion

        #region FindSource
        private ModelCommand _findSourceCommand;
        public ICommand FindSourceCommand
        {
            get { return _findSourceCommand; }
        }

        /// <summary>
        /// Navigates to the clip's media Guid and passes the clip's scene offset along with it.
        /// </summary>
        private void ExecuteFindSource(object parameter)
        {
            ClipModel.SequenceModel.OnNavigateToDbGuid(SequenceHelper.GetClipMediaGuid(ClipModel.Track, ClipModel.ClipIndex), 
                SequenceHelper.GetSceneOffset(ClipModel.Track, ClipModel.ClipIndex));
        }
        #endregion

        #region ShowExplorer

        private ModelCommand _showExplorerCommand;
        public ICommand ShowExplorerCommand
        {
            get { return _showExplorerCommand; }
        }

        /// <summary>
        /// Opens Windows Explorer with the clip's file selected. A DbFileRecord is used as is; for
        /// a DbSubRecord its SuperRecord is used instead.
        /// </summary>
        private void ExecuteShowExplorer(object parameter)
        {
            IDbObject dbO = SequenceHelper.GetClipDbObject(ClipModel.BaseClip);

            DbFileRecord record = dbO.Record as DbFileRecord;
            if (record == null)
            {
                DbSubRecord subRecord = dbO.Record as DbSubRecord;
                if (subRecord != null)
                {
                    record = subRecord.SuperRecord as DbFileRecord;
                }
            }
            string exePath = "explorer.exe";
            // Forward slashes become backslashes and the path is quoted after /select, so
            // C:/media/a.mp4 becomes /select,"C:\media\a.mp4".
            string argPath = "/select,\"" + record.FullPath.Replace('/', '\\') + "\"";
            // Process.Start launches explorer.exe with that argument string.
            Process.Start(exePath, argPath);
        }

        /// <summary>
        /// Constant true; the item's visibility comes from IsShowExplorerVisible.
        /// </summary>
        private bool CanExecuteShowExplorerCommand(object parameter)
        {
            return true;
        }
        #endregion

        #region FindSourceCommand

        /// <summary>
        /// Enabled for a valid clip that is not a color matte, or for any clip whose media Guid is
        /// non-empty; the second part is evaluated only when the first fails.
        /// </summary>
        private bool CanExecuteFindSourceCommand(object parameter)
        {
            return (IsClipModelValid && ClipModel.BaseClip.ObjectType != ObjectType.OT_COLORMATTE_CLIP)
                || SequenceHelper.GetClipMediaGuid(ClipModel.Track, ClipModel.ClipIndex) != System.Guid.Empty;
        }
        #endregion

        #region DisplayInformation

        private ModelCommand _displayInformationCommand;
        public ICommand DisplayInformationCommand
        {
            get { return _displayInformationCommand; }
        }

        /// <summary>
        /// Shows information for the clip's media Guid, passing the clip's scene offset, in the
        /// same way ExecuteFindSource navigates.
        /// </summary>
        private void ExecuteDisplayInformation(object parameter)
        {
            ClipModel.SequenceModel.OnNavigateShowDbGuidInfo(SequenceHelper.GetClipMediaGuid(ClipModel.Track, ClipModel.ClipIndex), 
                SequenceHelper.GetSceneOffset(ClipModel.Track, ClipModel.ClipIndex));
        }

        /// <summary>
        /// Requires a valid clip with a non-empty media Guid, the same Guid
        /// ExecuteDisplayInformation passes on.
        /// </summary>
        private bool CanExecuteDisplayInformation(object parameter)
        {
            return IsClipModelValid && SequenceHelper.GetClipMediaGuid(ClipModel.Track, ClipModel.ClipIndex) != System.Guid.Empty;
        }
        #endregion

        #region CutCommand
        private ModelCommand _cutCommand;
        public ICommand CutCommand
        {
            get { return _cutCommand; }
        }

        /// <summary>
        /// Cut, Copy and Delete send their edit action without a clip parameter.
        /// </summary>
        private void ExecuteCut(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.Cut);
        }

        private bool CanExecuteCut(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region CopyCommand
        private ModelCommand _copyCommand;
        public ICommand CopyCommand
        {
            get { return _copyCommand; }
        }

        private void ExecuteCopy(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.Copy);
        }

        private bool CanExecuteCopy(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region AttributesCopyCommand
        private ModelCommand _attributesCopyCommand;
        public ICommand AttributesCopyCommand
        {
            get { return _attributesCopyCommand; }
        }

        /// <summary>
        /// Sends copyAllClipAttributes without a clip parameter; enablement limits it to a single
        /// selected video-type clip.
        /// </summary>
        private void ExecuteAttributesCopy(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.copyAllClipAttributes);
        }

        /// <summary>
        /// Types treated as carrying video for attribute copy and paste: AV_Clip, Title, Still,
        /// Sequence and OT_PHOTO360.
        /// </summary>
        private bool ClipHasVideo(ObjectType clipType)
        {
            bool ret = (clipType == ObjectType.AV_Clip ||
                            clipType == ObjectType.AV_Clip ||
                            clipType == ObjectType.Title ||
                            clipType == ObjectType.Still ||
                            clipType == ObjectType.Sequence ||
                            clipType == ObjectType.OT_PHOTO360
                       );
            return ret;
        }

        private bool CanExecuteAttributesCopy(object parameter)
        {
            // More than one entry in SelectedClipList disables the command, so attributes are
            // copied from exactly one clip.
            if (!IsClipModelValid || ClipModel.SequenceModel.SelectedClipList.Count > 1)
            {
                return false;
            }

            if (!ClipHasVideo(ClipModel.BaseClip.ObjectType))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region PasteCommand        
        private ModelCommand _pasteCommand;
        public ICommand PasteCommand
        {
            get { return _pasteCommand; }
        }

        /// <summary>
        /// Pastes, asking first when the clipboard holds copied effects and more than one clip on
        /// this track is selected. Cancelling the prompt stops the paste. A null data object ends
        /// the method silently.
        /// </summary>
        private void ExecutePaste(object parameter)
        {
            IDataObject dataObject = ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return;
            }

            bool hasAttributes = false;

            // Only a clipboard entry in the IClipboardObject format can count as attributes; other
            // formats leave hasAttributes false and skip the prompt.
            if (dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                IClipboardObject clipboardObject = DataObjectHelper.GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as IClipboardObject;

                if (clipboardObject != null)
                {
                    // The sequence decides whether the clipboard object holds copied effects.
                    hasAttributes = ClipModel.Sequence.IsCopyedEffects(clipboardObject);
                }
            }

            // The selection count is read from this clip's track only, so clips selected on other
            // tracks do not trigger the prompt.
            if (ClipModel.Track.GetSelectClipCount() > 1 && hasAttributes)
            {
                // ExecuteAttributesPaste passes the same key string, so both paste commands share
                // one entry with BraverenMessageBox.
                string dontShowAgainGuid = "multipleClipsPasteDontAskAgain";
                MessageBoxResult result = BraverenMessageBox.Show(dontShowAgainGuid,
                                                                MessageBoxResult.OK,
                                                                Application.Current.MainWindow,
                                                                StringTranslator.GetString("ClipContextMenuModel.MultipleClipsPaste.Message"),
                                                                StringTranslator.GetString("ClipContextMenuModel.MultipleClipsPaste.Caption"),
                                                                MessageBoxButton.OKCancel,
                                                                MessageBoxResult.OK);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            ClipModel.SequenceModel.DoEditAction(EditActions.PasteSelectedTrack); //permit having no selected clip
        }

        /// <summary>
        /// Enabled when PasteSelectedTrack can be done for this clip's track index.
        /// </summary>
        private bool CanExecutePaste(object parameter)
        {
            return ClipModel.SequenceModel.CanDoEditAction(EditActions.PasteSelectedTrack, EditActionType.Default, new EditActionParameterTrackIndex(ClipModel.TrackIndex)).CanDo;
        }
        #endregion

        #region AttributesPasteCommand        
        private ModelCommand _attributesPasteCommand;
        public ICommand AttributesPasteCommand
        {
            get { return _attributesPasteCommand; }
        }

        /// <summary>
        /// Same clipboard inspection and confirmation as ExecutePaste, but it ends with
        /// PasteAttributesTrackIndex.
        /// </summary>
        private void ExecuteAttributesPaste(object parameter)
        {
            IDataObject dataObject = ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return;
            }

            bool hasAttributes = false;

            if (dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                IClipboardObject clipboardObject = DataObjectHelper.GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as IClipboardObject;

                if (clipboardObject != null)
                {
                    hasAttributes = ClipModel.Sequence.IsCopyedEffects(clipboardObject);
                }
            }

            if (ClipModel.Track.GetSelectClipCount() > 1 && hasAttributes)
            {
                string dontShowAgainGuid = "multipleClipsPasteDontAskAgain";
                MessageBoxResult result = BraverenMessageBox.Show(dontShowAgainGuid,
                                                                MessageBoxResult.OK,
                                                                Application.Current.MainWindow,
                                                                StringTranslator.GetString("ClipContextMenuModel.MultipleClipsPaste.Message"),
                                                                StringTranslator.GetString("ClipContextMenuModel.MultipleClipsPaste.Caption"),
                                                                MessageBoxButton.OKCancel,
                                                                MessageBoxResult.OK);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            ClipModel.SequenceModel.DoEditAction(EditActions.PasteAttributesTrackIndex);
        }

        /// <summary>
        /// Requires a video-type clip per ClipHasVideo before asking whether
        /// PasteAttributesTrackIndex can be done for this track.
        /// </summary>
        private bool CanExecuteAttributesPaste(object parameter)
        {
            if (!ClipHasVideo(ClipModel.BaseClip.ObjectType))
            {
                return false;
            }

            return ClipModel.SequenceModel.CanDoEditAction(EditActions.PasteAttributesTrackIndex, EditActionType.Default, new EditActionParameterTrackIndex(ClipModel.TrackIndex)).CanDo;
        }
        #endregion

        #region DeleteCommand
        private ModelCommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
        }

        /// <summary>
        /// Delete is carried out as the Ripple edit action. ExecuteTimeFreezeDeleteCommand also
        /// calls this when freezes would use up the whole clip.
        /// </summary>
        private void ExecuteDelete(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.Ripple);
        }

        private bool CanExecuteDelete(object parameter)
        {
            return IsClipModelValid;
        }
        #endregion

        #region RemoveTransitionCommand
        private ModelCommand _removeRippleTransitionCommand;
        public ICommand RemoveRippleTransitionCommand
        {
            get { return _removeRippleTransitionCommand; }
        }

        /// <summary>
        /// Sends ClearTransition without a clip parameter; enablement requires the sequence model
        /// to allow it.
        /// </summary>
        private void ExecuteRemoveRippleTransition(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ClearTransition);
        }

        private bool CanExecuteRemoveRippleTransition(object parameter)
        {
            return IsClipModelValid && ClipModel.SequenceModel.CanDoEditAction(EditActions.ClearTransition).CanDo;
        }
        #endregion

        #region RippleTransitionCommand
        /// <summary>
        /// Shared enablement for the three ripple-transition commands. When a feature service
        /// exists, the eAdjustTransitionRollAndRippleRibbonButton flag must be on; a missing
        /// service skips that gate.
        /// </summary>
        private bool CanRippleTransitionCore()
        {
            if (FeatureService != null)
            {
                // The property change for that key is raised just before the indexer is read.
                FeatureService.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.eAdjustTransitionRollAndRippleRibbonButton.ToString());
                if (!FeatureService.IsFeatureEnabled[PixieFeatureenum.eAdjustTransitionRollAndRippleRibbonButton.ToString()])
                {
                    return false;
                }
            }
            // The sequence model must then allow RippleTransition for this clip, checked with
            // TransitionType.None.
            return IsClipModelValid && ClipModel.SequenceModel.CanDoEditAction(EditActions.RippleTransition, EditActionType.Default, 
                new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType.None)).CanDo;
        }

        /// <summary>
        /// Executes RippleTransition for the requested side: the can-check uses None, while
        /// execution passes FadeIn or FadeOut.
        /// </summary>
        private void RippleTransitionCore(TransitionType transitionType)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.RippleTransition, EditActionType.Default, 
                new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, transitionType));
        }

        #region RippleFadeInTransition
        private ModelCommand _rippleFadeInTransitionCommand;
        public ICommand RippleFadeInTransitionCommand
        {
            get { return _rippleFadeInTransitionCommand; }
        }

        private void ExecuteRippleFadeInTransition(object parameter)
        {
            RippleTransitionCore(TransitionType.FadeIn);
        }

        private bool CanExecuteRippleFadeInTransition(object parameter)
        {
            return CanRippleTransitionCore();
        }
        #endregion

        #region RippleFadeOutTransition
        private ModelCommand _rippleFadeOutTransitionCommand;
        public ICommand RippleFadeOutTransitionCommand
        {
            get { return _rippleFadeOutTransitionCommand; }
        }

        private void ExecuteRippleFadeOutTransition(object parameter)
        {
            RippleTransitionCore(TransitionType.FadeOut);
        }

        private bool CanExecuteRippleFadeOutTransition(object parameter)
        {
            return CanRippleTransitionCore();
        }
        #endregion

        #region RippleSingleTransition
        private ModelCommand _rippleSingleTransitionCommand;
        public ICommand RippleSingleTransitionCommand
        {
            get { return _rippleSingleTransitionCommand; }
        }

        /// <summary>
        /// Picks FadeIn when the left transition is assigned and FadeOut otherwise. The item shows
        /// only when exactly one side is assigned, so that is the side chosen.
        /// </summary>
        private void ExecuteRippleSingleTransition(object parameter)            
        {
            RippleTransitionCore(ClipModel.IsLeftTransitionAssigned ? TransitionType.FadeIn : TransitionType.FadeOut);
        }

        private bool CanExecuteRippleSingleTransition(object parameter)
        {
            return CanRippleTransitionCore();
        }
        #endregion
        #endregion

        #region GroupCommand
        private ModelCommand _groupCommand;
        public ICommand GroupCommand
        {
            get { return _groupCommand; }
        }

        /// <summary>
        /// Sends Group without a parameter; availability is shown through IsGroupEnabled.
        /// </summary>
        private void ExecuteGroup(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.Group);
        }

        #endregion

        #region Group As Project Command

        private ModelCommand _groupAsProjectCommand;
        public ICommand GroupAsProjectCommand
        {
            get { return _groupAsProjectCommand; }
        }

        /// <summary>
        /// Sends GroupAsProject without a parameter; the command has no can-execute callback and is
        /// gated by IsGroupAsProjectEnabled.
        /// </summary>
        private void ExecuteGroupAsProject(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.GroupAsProject);
        }
        #endregion // Group As Project Command

        /// <summary>
        /// Constant true, shared by no other command.
        /// </summary>
        private bool CanExecuteGroup(object parameter)
        {
            return true;
        }

        #region RotateRight
        private ModelCommand _rotateRightCommand;
        public ICommand RotateRightCommand
        {
            get { return _rotateRightCommand; }
        }

        /// <summary>
        /// True selects rotation to the right.
        /// </summary>
        private void ExecuteRotateRight(object parameter)
        {
            SelectTrackAndClip(true);
        }

        /// <summary>
        /// Rotates clips by 90 in the chosen direction, true meaning right and false left.
        /// </summary>
        private void SelectTrackAndClip(bool rightAndLeft)
        {
            IList<uint> trackList, clipList;
            bool result = false;

            // A clip on a virtual track is handed to ExtrenEffectRotate and the selection is
            // ignored.
            if (IsTrackSourceCategoriesVirtual(ClipModel.TrackIndex))
            {
                ExtrenEffectRotate(rightAndLeft);
                return;
            }

            // Otherwise every selected clip is a candidate; a failed selection lookup leaves
            // everything unchanged.
            result = SequenceHelper.CreateSelectedLists(ClipModel.Sequence, out trackList, out clipList);

            if (result)
            {
                int numClips = trackList.Count;
                for (int i = 0; i < numClips; i++)
                {
                    uint trackIndex = trackList[i];
                    uint ClipIndex = clipList[i];
                    ITrack track = ClipModel.Sequence.GetTrack(trackIndex);
                    if (track != null)
                    {
                        IBaseClip clip = track.GetClip(ClipIndex);
                        // Other types, such as Title, are skipped without notice.
                        if (clip.ObjectType == ObjectType.AV_Clip || clip.ObjectType == ObjectType.AV_Clip || clip.ObjectType == ObjectType.Still)
                        {
                            // Right maps to +1 and left to -1; EffectRotate multiplies that sign
                            // by 90.
                            EffectRotate(rightAndLeft ? 1 : -1, track, ClipIndex, trackIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotation for a clip on a virtual track. Afterwards, each listed clip is asked to refresh
        /// its extern effects.
        /// </summary>
        private void ExtrenEffectRotate(bool rightOrLeft)
        {
            bool subCommand = false;

            IList<uint> tracks, clips;

            // A null tracks list leads to zero iterations below, and EffectRefresh returns early
            // for null lists.
            SequenceHelper.CreateVirtualTrackClipLists(ClipModel.Sequence, ClipModel.TrackIndex, ClipModel.ClipIndex, out tracks, out clips);
            // The extern-effect copy is issued before any rotation, so the rotations below act on
            // the copied effects.
            ClipModel.SequenceModel.DoEditAction(EditActions.ExternEffectCopyTransition, new EditActionParameterExternEffectClipList(ClipModel.TrackIndex, ClipModel.ClipIndex, tracks, clips));

            int numClips = 0;
            if (tracks != null)
            {
                numClips = tracks.Count;
            }

            for (int i = 0; i < numClips; i++)
            {
                uint trackIndex = tracks[i];
                uint ClipIndex = clips[i];
                ITrack track = ClipModel.Sequence.GetTrack(trackIndex);

                if (track != null)
                {
                    IBaseClip clip = track.GetClip(ClipIndex);
                    if (clip.ObjectType == ObjectType.AV_Clip || clip.ObjectType == ObjectType.AV_Clip || clip.ObjectType == ObjectType.Still)
                    {
                        // Listed clips are rotated through their extern effect collection
                        // (isExternEffect true); subCommand stays false for every call here.
                        EffectRotate(rightOrLeft ? 1 : -1, track, ClipIndex, trackIndex, true, subCommand);
                    }
                }
            }

            // The clicked clip is rotated last and through its regular effect collection, unlike
            // the listed clips.
            ITrack trackM = ClipModel.Sequence.GetTrack(ClipModel.TrackIndex);
            if (trackM == null)
            {
                return;
            }

            IBaseClip clipM = trackM.GetClip(ClipModel.ClipIndex);
            if (clipM.ObjectType == ObjectType.AV_Clip || clipM.ObjectType == ObjectType.AV_Clip || clipM.ObjectType == ObjectType.Still)
            {
                EffectRotate(rightOrLeft ? 1 : -1, trackM, ClipModel.ClipIndex, ClipModel.TrackIndex, false, subCommand);
            }

            // Refresh runs after all rotations, once per listed clip.
            EffectRefresh(tracks, clips);
        }

        /// <summary>
        /// Sends ExternEffectRefresh for each listed track and clip pair in list order. Both lists
        /// are read by the same index, so they must have equal length.
        /// </summary>
        private void EffectRefresh(IList<uint> tracks, IList<uint> clips)
        {
            if (clips == null || tracks == null)
            {
                return;
            }

            for (int i = 0; i < tracks.Count; i++)
            {
                uint trackIndex = tracks[i];
                uint clipIndex = clips[i];
                ClipModel.SequenceModel.DoEditAction(EditActions.ExternEffectRefresh, new EditActionParameterCopyTransition(clipIndex, trackIndex, TransitionType.None, true));
            }
        }

        /// <summary>
        /// Chooses between the clip's extern effects and its regular effects. A null track gives
        /// null, which EffectRotate treats as nothing to rotate.
        /// </summary>
        private IEffectCollection GetClipEffectCollection(ITrack track, uint clipIndex, bool isExternEffect)
        {
            if (track != null)
            {
                if (isExternEffect)
                {
                    return track.GetClipExternEffects(clipIndex);
                }
                else
                {
                    return track.GetClipEffects(clipIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the rotation of one clip by 90 in the sign of rightOrLeft. It finds the first
        /// effect whose operator id equals the fixed Guid also used by IsPropertyEffectAdded and
        /// ExecuteResetPropertyCommand, reads that effect's current Rotation from its XML, wraps
        /// the value, and executes a constant-value interpolation command. Clips without such an
        /// effect are left unchanged.
        /// </summary>
        private void EffectRotate(int rightOrLeft, ITrack track, uint clipIndex, uint trackIndex, bool isExternEffect = false, bool SubCommand = false)
        {
            if (track == null)
            {
                return;
            }

            int index = 0;
            IEffectCollection effectcollection = GetClipEffectCollection(track, clipIndex, isExternEffect);
            effectcollection = GetClipEffectCollection(track, clipIndex, isExternEffect);
            if (effectcollection == null)
            {
                return;
            }

            bool iscull = false;
            // The loop stops at the first match, leaving index on the matching effect.
            for (; index < effectcollection.Count; index++)
            {
                if (effectcollection[index].GetProperty(effectcollection[index].Categories).ID.Operator.Equals(new Guid("{1AA2AED0-17F4-460C-B1B8-E71DC489EC7D}")))
                {
                    iscull = true;
                    break;
                }
            }
            if (!iscull)
            {
                return;
            }

            object Rotationaction;
            // The current value comes from the effect property's XML document, not from a typed
            // accessor.
            System.Xml.XmlDocument xmlDoc = effectcollection[index].GetProperty(effectcollection[index].Categories).XML;
            double doubleValue = GetRotationValue(xmlDoc);
            // Wrapping keeps the value within ±720. Rotating right from 675: 675 > 630, so it
            // becomes -45, and adding 90 gives 45. From 630 to the right there is no wrap and the
            // result is 720; the next right step wraps 720 to 0 and yields 90.
            if (doubleValue > 630 && rightOrLeft == 1)
            {
                doubleValue -= 720;
            }
            else if (doubleValue < -630 && rightOrLeft == -1)
            {
                doubleValue += 720;
            }

            // Returns an OperatorInterpolationAction array boxed as object; the cast in SetActions
            // below recovers it.
            GetActionsForModifiedValueProperty(doubleValue, out Rotationaction, rightOrLeft);
            ICommandRegistry commandReg = PublicInterface.Get<ICommandRegistry>();
            // The command is created through the ICommandRegistry service and aimed at the
            // matching effect by its ObjectId.
            IEffectInterpolationCommand RotationCommand = commandReg.CreateCommand<IEffectInterpolationCommand>();
            RotationCommand.EffectId = effectcollection[index].ObjectId;
            RotationCommand.SetActions(Rotationaction as OperatorInterpolationAction[]);
            // Key snapping tolerance is one frame of the sequence, and the effect duration is the
            // clip's duration on its track.
            RotationCommand.KeySnapTolerance = (MTime)ClipModel.SequenceModel.FrameLength;
            RotationCommand.Simulate = false;
            RotationCommand.EffectDuration = track.GetDuration(clipIndex);
            RotationCommand.SubCommand = SubCommand;
            // Runs through the sequence model's CommandSequence rather than an edit action; each
            // EffectRotate call executes its own command.
            ClipModel.SequenceModel.CommandSequence.Execute(RotationCommand);
        }

        /// <summary>
        /// Scans the Parameter elements for the one whose name attribute is Rotation and parses its
        /// value with the en-US culture, so a decimal point is expected whatever the user's locale.
        /// </summary>
        private double GetRotationValue(System.Xml.XmlDocument xmlDoc)
        {
            System.Xml.XmlNodeList paraNodeList = xmlDoc.GetElementsByTagName("Parameter");
            double protation = 0;

            foreach (System.Xml.XmlNode node in paraNodeList)
            {
                if (node.Attributes["name"].Value == "Rotation")
                {
                    // A missing parameter or an unparsable value gives 0, since TryParse writes 0
                    // to its out argument on failure.
                    double.TryParse(
                        node.Attributes["value"].Value,
                        System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.GetCultureInfo("en-US"),
                        out protation);

                    break;
                }
            }

            return protation;
        }
        
        /// <summary>
        /// Creates the rotation action: the new value is the old one plus index × 90, with index +1
        /// or -1, so 45 with index -1 becomes -45.
        /// </summary>
        private void GetActionsForModifiedValueProperty(double Value, out object actions, int index)
        {
            Value = Value + index * 90;
            IList<ParameterValue> _values = new List<ParameterValue>();
            ParameterValue value = null;
            double clrValue = Value; // parameter is double
            value = new TypedParameterValue<double>(ParameterType.Double, clrValue);

            _values.Add(value);
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>();
            MTime time = MTime.Zero;
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            // One keyframe at time zero with hold interpolation and parameter id 5 holds the new
            // value.
            action.key = new Keyframe(new ParameterPoint(_values[0], time), null, InterpolationTypes.hold, TimeInterpolation.TM_NONE);
            action.ParameterID = 5;

            // The type set to ModifyKeyframe above is overwritten here, so the action carries
            // SetConstantValue.
            action.type = OperatorInterpolationActionType.SetConstantValue;
            _actions.Add(action);
            actions = _actions.ToArray();
        }

        /// <summary>
        /// Constant true; visibility comes from IsRotateRightVisible.
        /// </summary>
        private bool CanExecuteRotateRight(object parameter)
        {
            return true;
        }
        #endregion

        #region RotateLeft
        private ModelCommand _rotateLeftCommand;
        public ICommand RotateLeftCommand
        {
            get { return _rotateLeftCommand; }
        }

        private void ExecuteRotateLeft(object parameter)
        {
            // False selects rotation to the left through the same path as the right rotation.
            SelectTrackAndClip(false);
        }

        private bool CanExecuteRotateLeft(object parameter)
        {
            return true;
        }
        #endregion

        #region Customize
        private ModelCommand _customizeCommand;
        public ICommand CustomizeCommand
        {
            get { return _customizeCommand; }
        }

        /// <summary>
        /// Finds the parent IMovieEditorModel and switches its tab to the editor default; nothing
        /// happens when no such parent exists.
        /// </summary>
        private void ExecuteCustomize(object parameter)
        {
            IMovieEditorModel mvModel = ClipModel.SequenceModel.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
            if (mvModel != null)
            {
                mvModel.SetCurrentTabTypeToEditorDefault();
            }
        }

        private bool CanExecuteCustomize(object parameter)
        {
            return true;
        }
        #endregion

        #region UngroupCommand
        private ModelCommand _ungroupCommand;
        public ICommand UngroupCommand
        {
            get { return _ungroupCommand; }
        }

        /// <summary>
        /// Sends UnGroup without a clip parameter; enablement is constant true and visibility comes
        /// from IsUngroupEnabled.
        /// </summary>
        private void ExecuteUngroup(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.UnGroup);
        }

        private bool CanExecuteUngroup(object parameter)
        {
            return true;
        }
        #endregion

        #region CloseGaps

        private ModelCommand _closeGapsCommand;
        public ICommand CloseGapsCommand
        {
            get { return _closeGapsCommand; }
        }

        /// <summary>
        /// Sends CloseGapOnDeleteTool with this clip's index, its track index and
        /// TransitionType.None.
        /// </summary>
        private void ExecuteCloseGaps(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.CloseGapOnDeleteTool, new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType.None));
        }

        private bool CanExecuteCloseGaps(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera1

        private ModelCommand _executeCamera1Command;
        public ICommand ExecuteCamera1Command
        {
            get { return _executeCamera1Command; }
        }

        /// <summary>
        /// Switches the clip to camera 1.
        /// </summary>
        private void ExecuteCamera1(object parameter)
        {
            // Returns at once when the clip already comes from camera 1, so no replace is made
            // that would change nothing.
            if (IsCamera1Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            // The clip's audio state selects the stream argument: with audio off,
            // SourceCategories.Audio is passed; otherwise None.
            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            // The overlapping camera clip is searched again here; if none overlaps, nothing
            // happens.
            if (ClipCanRepalceMultiCameraTrack(1, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {

                // ClipReplace receives the clip's position, the source clip's position, the stream
                // argument and the camera number.
                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 1));
            }
        }

        /// <summary>
        /// Constant true; visibility comes from IsCamera1Visible.
        /// </summary>
        private bool CanExecuteCamera1(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera2

        private ModelCommand _executeCamera2Command;
        public ICommand ExecuteCamera2Command
        {
            get { return _executeCamera2Command; }
        }

        /// <summary>
        /// Camera 2 to camera 6 repeat ExecuteCamera1 with their own number in the checked test,
        /// the lookup and the ClipReplace parameter.
        /// </summary>
        private void ExecuteCamera2(object parameter)
        {
            if (IsCamera2Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            if (ClipCanRepalceMultiCameraTrack(2, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {
                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 2));
            }
        }

        private bool CanExecuteCamera2(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera3

        private ModelCommand _executeCamera3Command;
        public ICommand ExecuteCamera3Command
        {
            get { return _executeCamera3Command; }
        }

        private void ExecuteCamera3(object parameter)
        {
            if (IsCamera3Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            if (ClipCanRepalceMultiCameraTrack(3, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {

                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 3));
            }
        }

        private bool CanExecuteCamera3(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera4

        private ModelCommand _executeCamera4Command;
        public ICommand ExecuteCamera4Command
        {
            get { return _executeCamera4Command; }
        }

        private void ExecuteCamera4(object parameter)
        {
            if (IsCamera4Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            if (ClipCanRepalceMultiCameraTrack(4, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {

                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 4));
            }
        }

        private bool CanExecuteCamera4(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera5

        private ModelCommand _executeCamera5Command;
        public ICommand ExecuteCamera5Command
        {
            get { return _executeCamera5Command; }
        }

        private void ExecuteCamera5(object parameter)
        {
            if (IsCamera5Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            if (ClipCanRepalceMultiCameraTrack(5, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {

                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 5));
            }
        }

        private bool CanExecuteCamera5(object parameter)
        {
            return true;
        }

        #endregion

        #region ExecuteCamera6

        private ModelCommand _executeCamera6Command;
        public ICommand ExecuteCamera6Command
        {
            get { return _executeCamera6Command; }
        }

        private void ExecuteCamera6(object parameter)
        {
            if (IsCamera6Checked)
                return;

            uint srcTrackIndex, srcClipIndex;

            SourceCategories videoIsAudio = SourceCategories.None;

            if (IsClipModelValid && !SequenceHelper.IsClipActiveTrackAudioOn(ClipModel.Track, ClipModel.ClipIndex))
            {
                videoIsAudio = SourceCategories.Audio;
            }

            if (ClipCanRepalceMultiCameraTrack(6, ClipModel.TrackIndex, ClipModel.ClipIndex, out srcTrackIndex, out srcClipIndex) == true)
            {

                ClipModel.SequenceModel.DoEditAction(EditActions.ClipReplace,
                                                 new EditActionParameterClipReplace
                                                     (ClipModel.TrackIndex, ClipModel.ClipIndex, srcTrackIndex, srcClipIndex, videoIsAudio, 6));
            }
        }

        private bool CanExecuteCamera6(object parameter)
        {
            return true;
        }

        #endregion

        #region PanoramaViewCommand
        /// <summary>
        /// The 360 commands toggle: each Execute method removes its effect when the matching
        /// checked property is true and adds it otherwise, logging the choice through
        /// UEIPAdapter.Trace.
        /// </summary>
        private ModelCommand _panoramaViewCommand;
        public ICommand PanoramaViewCommand
        {
            get { return _panoramaViewCommand; }
        }
        #endregion

        #region SingleFisheyeToStandardCommand
        private ModelCommand _SingleFisheyeToStandardCommand;
        public ICommand SingleFisheyeToStandardCommand
        {
            get { return _SingleFisheyeToStandardCommand; }
        }
        #endregion

        #region DualFisheyeToStandardCommand
        private ModelCommand _DualFisheyeToStandardCommand;
        public ICommand DualFisheyeToStandardCommand
        {
            get { return _DualFisheyeToStandardCommand; }
        }
        #endregion

        #region SingleFisheyeToEquirectangularCommand
        private ModelCommand _SingleFisheyeToEquirectangularCommand;
        public ICommand SingleFisheyeToEquirectangularCommand
        {
            get { return _SingleFisheyeToEquirectangularCommand; }
        }
        #endregion

        #region DualFisheyeToEquirectangularCommand
        private ModelCommand _DualFisheyeToEquirectangularCommand;
        public ICommand DualFisheyeToEquirectangularCommand
        {
            get { return _DualFisheyeToEquirectangularCommand; }
        }
        #endregion

        #region EquirectangularToSphericalPanoramaCommand
        private ModelCommand _EquirectangularToSphericalPanoramaCommand;
        public ICommand EquirectangularToSphericalPanoramaCommand
        {
            get { return _EquirectangularToSphericalPanoramaCommand; }
        }
        #endregion

        #region PanoramaConvertCommand
        private ModelCommand _panoramaConvertCommand;
        public ICommand PanoramaConvertCommand
        {
            get { return _panoramaConvertCommand; }
        }
        #endregion

        /// <summary>
        /// Removal goes through DeletePanoramaEffect, which deletes only when the clip's panorama
        /// effect carries this pattern's operator id.
        /// </summary>
        private void ExecuteSingleFisheyeToStandardCommand(object parameter)
        {
            if (IsSingleFisheyeToStandardChecked)
            {
                UEIPAdapter.Trace("360Effects", "Single Fisheye to Standard, Remove");
                DeletePanoramaEffect(SingleFisheyeToStandardPattern);
                return;
            }

            UEIPAdapter.Trace("360Effects", "Single Fisheye to Standard, Add");

            AddPanoramaEffect(SingleFisheyeToStandardPattern);
        }

        private bool CanExecuteSingleFisheyeToStandardCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same toggle as the single-fisheye command, using the dual-fisheye-to-standard pattern.
        /// </summary>
        private void ExecuteDualFisheyeToStandardCommand(object parameter)
        {
            if (IsDualFisheyeToStandardChecked)
            {
                UEIPAdapter.Trace("360Effects", "Double Fisheye to Standard, Remove");
                DeletePanoramaEffect(DualFisheyeToStandardPattern);
                return;
            }

            UEIPAdapter.Trace("360Effects", "Double Fisheye to Standard, Add");

            AddPanoramaEffect(DualFisheyeToStandardPattern);
        }

        private bool CanExecuteDualFisheyeToStandardCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same toggle, using the single-fisheye-to-equirectangular pattern.
        /// </summary>
        private void ExecuteSingleFisheyeToEquirectangularCommand(object parameter)
        {
            if (IsSingleFisheyeToEquirectangularChecked)
            {
                UEIPAdapter.Trace("360Effects", "Single Fisheye to Equirectangular, Remove");
                DeletePanoramaEffect(SingleFisheyeToEquirectangularPattern);
                return;
            }

            UEIPAdapter.Trace("360Effects", "Single Fisheye to Equirectangular, Add");

            AddPanoramaEffect(SingleFisheyeToEquirectangularPattern);
        }

        private bool CanExecuteSingleFisheyeToEquirectangularCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same toggle, using the dual-fisheye-to-equirectangular pattern.
        /// </summary>
        private void ExecuteDualFisheyeToEquirectangularCommand(object parameter)
        {
            if (IsDualFisheyeToEquirectangularChecked)
            {
                UEIPAdapter.Trace("360Effects", "Double Fisheye to Equirectangular, Remove");
                DeletePanoramaEffect(DualFisheyeToEquirectangularPattern);
                return;
            }
            UEIPAdapter.Trace("360Effects", "Double Fisheye to Equirectangular, Add");

            AddPanoramaEffect(DualFisheyeToEquirectangularPattern);
        }

        /// <summary>
        /// Adding this effect runs inside a protected version range; removal is a plain delete
        /// without the version handling.
        /// </summary>
        private void ExecuteEquirectangularToSphericalPanoramaCommand(object parameter)
        {
            if (IsEquirectangularToSphericalPanoramaChecked)
            {
                UEIPAdapter.Trace("360Effects", "Equirectangular To Spherical Panorama, Remove");
                DeletePanoramaEffect(EquirectangularToSphericalPanoramaPattern);
                return;
            }
            // The current version is recorded and protected before any edit, so every edit made
            // below has a higher version.
            _equirectangularToSphericalPanoramaBeginDocumentVersion = _clipModel.SequenceModel.Document.DocumentVersion;
            //do not start until version and between
            _clipModel.SequenceModel.Document.SetVersionProtection(_equirectangularToSphericalPanoramaBeginDocumentVersion, true);

            // Sums GetClipCount over all tracks. GetTrack(i) is used without a null test, so every
            // index below GetTrackCount must return a track.
            uint numTracks = _clipModel.SequenceModel.Sequence.GetTrackCount();
            uint numClips = 0;
            for (uint i = 0; i < numTracks; ++i)
            {
                numClips += _clipModel.SequenceModel.Sequence.GetTrack(i).GetClipCount();
            }
            // Exactly one clip on the whole timeline triggers the square format; two clips, even
            // on different tracks, leave the format as it is.
            if (numClips == 1)
            {
                SetVideoFormat(VideoFormatType.SQUARE_ASPECT_RATIO);
            }

            UEIPAdapter.Trace("360Effects", "Equirectangular To Spherical Panorama, Add");
            // The effect is added after the format change, so both edits fall inside the protected
            // range.
            AddPanoramaEffect(EquirectangularToSphericalPanoramaPattern);

            // Versions between the recorded one and the current one go to PurgeBetween, and
            // protection of the recorded version is then lifted.
            _clipModel.SequenceModel.Document.PurgeBetween(_equirectangularToSphericalPanoramaBeginDocumentVersion, _clipModel.SequenceModel.Document.DocumentVersion);
            //between and after allowed
            _clipModel.SequenceModel.Document.SetVersionProtection(_equirectangularToSphericalPanoramaBeginDocumentVersion, false);
        }

        /// <summary>
        /// Picks a preset of the requested shape that is no taller than the clip's current source,
        /// then applies it with ChangeVideoFormat.
        /// </summary>
        private void SetVideoFormat(VideoFormatType type)
        {
            VideoSourceInfo videoSourceInfo;
            IResolution resolution = _clipModel.BaseClip.As<IResolution>();
            resolution.GetVideoSourceInfo(_clipModel.BaseClip.ClipIn, out videoSourceInfo);
            VideoFormat curentVideoFormat = videoSourceInfo.VideoFormat;
            VideoFormat targetVideoFormat = new VideoFormat();
            bool isFirstMatchItem = true;
            // Only presets that IsSuqare or IsWideScreen21 accepts for the matching type count.
            // With no match, targetVideoFormat stays the default-constructed VideoFormat, and that
            // is what ChangeVideoFormat receives.
            for (int i = 0; i < VideoFormatPresets.Presets.Count; i++)
            {
                VideoFormat vf = VideoFormatPresets.Presets[i].VideoSourceInfo.VideoFormat;
                if ((VideoFormatPresets.IsSuqare(vf) && type == VideoFormatType.SQUARE_ASPECT_RATIO) || (VideoFormatPresets.IsWideScreen21(vf) && type == VideoFormatType.WIDESCREEN21_ASPECT_RATIO))
                {
                    // The first match seeds the target, so the comparison below has a height to
                    // beat and a fallback exists when every match is taller.
                    if (isFirstMatchItem)
                    {
                        targetVideoFormat = vf;
                    }
                    isFirstMatchItem = false;
                    // Keeps the largest PixelY not above the current one. With a current height of
                    // 1080 and square presets of 720, 1080 and 2160 in that order, the result is
                    // 1080; with a current height of 480, 720 stays as the first match.
                    if (vf.PixelY <= curentVideoFormat.PixelY && vf.PixelY > targetVideoFormat.PixelY)
                    {
                        targetVideoFormat = vf;
                    }
                }
            }

            // The format is sent as an edit action with a false flag in the parameter.
            ClipModel.SequenceModel.DoEditAction(EditActions.ChangeVideoFormat, EditActionType.Default, new EditActionParameterVideoFormat(targetVideoFormat, false));
        }

        private bool CanExecuteEquirectangularToSphericalPanoramaCommand(object parameter)
        {
            return true;
        }

        private bool CanExecuteDualFisheyeToEquirectangularCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same toggle with the panorama-view pattern.
        /// </summary>
        private void ExecutePanoramaViewCommand(object parameter)
        {
            if (IsPanoramaViewChecked)
            {
                UEIPAdapter.Trace("360Effects", "Equirectangular to Standard, Remove");
                DeletePanoramaEffect(PanoramaViewPattern);
                return;
            }
            UEIPAdapter.Trace("360Effects", "Equirectangular to Standard, Add");

            AddPanoramaEffect(PanoramaViewPattern);
        }

        private bool CanExecutePanoramaViewCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Adding this conversion also switches the video format to a WIDESCREEN21_ASPECT_RATIO
        /// preset chosen by SetVideoFormat; removal leaves the format as it is.
        /// </summary>
        private void ExecutePanoramaConvertCommand(object parameter)
        {
            if (IsPanoramaConvertChecked)
            {
                UEIPAdapter.Trace("360Effects", "Insert as 360, Remove");
                DeletePanoramaEffect(PanoramaConvertPattern);
                return;
            }
            UEIPAdapter.Trace("360Effects", "Insert as 360, Add");

            AddPanoramaEffect(PanoramaConvertPattern);

            SetVideoFormat(VideoFormatType.WIDESCREEN21_ASPECT_RATIO);
        }

        /// <summary>
        /// Reads the clip's single panorama effect from the track. A different 360 effect, no
        /// effect or no property leaves the clip untouched.
        /// </summary>
        private void DeletePanoramaEffect(DbFxRecordKeyPattern pattern)
        {
            IEffect effect = ClipModel.Track.GetClipPanoramaEffect(ClipModel.ClipIndex);
            if (effect == null)
            {
                return;
            }
            IOperatorProperty property = effect.GetProperty(effect.Categories);
            if (property != null)
            {
                // Only the operator part of the pattern is compared; the engine and UI ids play no
                // part in removal.
                if (property.ID.Operator.Equals(pattern.OperatorId))
                {
                    ClipModel.SequenceModel.DoEditAction(EditActions.DeletePanoramaEffect, EditActionType.Default,
                       new EditActionParameterPanoramaEffectDelete(ClipModel.TrackIndex, ClipModel.ClipIndex));
                }
            }
        }

        /// <summary>
        /// Adds the effect for this clip's track at a time just inside the clip.
        /// </summary>
        private void AddPanoramaEffect(DbFxRecordKeyPattern pattern)
        {
            // The effect starts one frame after the clip's in time: with In at 10 and a frame
            // length of 0.04, it starts at 10.04.
            double effectInPt = ClipModel.Track.GetClipTime(ClipModel.ClipIndex, (uint)TimePropertyType.In) + ClipModel.SequenceModel.FrameLength;
            ClipModel.SequenceModel.DoEditAction(EditActions.AddPanoramaEffect, EditActionType.Default,
                new EditActionParameterPanoramaEffectAdd(ClipModel.TrackIndex, effectInPt, new OperatorId(pattern.EngineId, pattern.OperatorId, pattern.UIId)));

            var timelineModel = ClipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
            {
                // A TimelineModel is then told Add360 and switched to PipEditMode.EffectEdit;
                // other sequence models get neither.
                timelineModel.NotifyChanged("Add360");
                timelineModel.PipEditMode= PipEditMode.EffectEdit;
            }
            
        }

        private bool CanExecutePanoramaConvertCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Each pattern is built from three Guids, which AddPanoramaEffect reads back as EngineId,
        /// OperatorId and UIId. All seven patterns share the first Guid and differ in the other
        /// two.
        /// </summary>
        private static readonly DbFxRecordKeyPattern PanoramaConvertPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("050D0C35-B9DB-40CD-97CA-7E14693A5109"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));

        private static readonly DbFxRecordKeyPattern PanoramaViewPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("DE117428-A3E9-4BC8-A446-1DD8DB62B986"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));

        private static readonly DbFxRecordKeyPattern SingleFisheyeToStandardPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("17B05C3A-82E5-4BC3-977C-250CF63B00AB"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));
        
        private static readonly DbFxRecordKeyPattern DualFisheyeToStandardPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("9C932A64-D31A-4995-809A-A479964B2B6B"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));
        
        private static readonly DbFxRecordKeyPattern SingleFisheyeToEquirectangularPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("A5C63242-8721-4C11-9C87-FF951E3420FE"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));
        
        private static readonly DbFxRecordKeyPattern DualFisheyeToEquirectangularPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("9AFAFF53-C297-4314-8D7C-750F8CDF09F2"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));

        private static readonly DbFxRecordKeyPattern EquirectangularToSphericalPanoramaPattern = new DbFxRecordKeyPattern(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("7C61A739-44F5-4B7A-847D-AD1C28B8818E"), new Guid("79562A76-688B-4E71-8068-02BFC0E3543E"));

        /// <summary>
        /// Only WIDESCREEN21_ASPECT_RATIO and SQUARE_ASPECT_RATIO are tested in SetVideoFormat; the
        /// other values select no preset there.
        /// </summary>
        private enum VideoFormatType
        {
            STANDARD_ASPECT_RATIO = 0,
            WIDESCREEN_ASPECT_RATIO,
            WIDESCREEN21_ASPECT_RATIO,
            SQUARE_ASPECT_RATIO,
        }

        /// <summary>
        /// True when the clip's regular effect collection holds an effect whose operator id equals
        /// the fixed Guid that EffectRotate looks for and ExecuteResetPropertyCommand resets. The
        /// track is fetched from the sequence by index rather than taken from ClipModel.Track.
        /// </summary>
        public bool IsPropertyEffectAdded
        {
            get
            {
                if (!IsClipModelValid) return false;

                ITrack track = ClipModel.Sequence.GetTrack(ClipModel.TrackIndex);
                if (track == null) return false;
                IEffectCollection effects = track.GetClipEffects(ClipModel.ClipIndex);
                if (effects == null) return false;
                foreach (IEffect effect in effects)
                {
                    if (effect.GetProperty(effect.Categories).ID.Operator.Equals(new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D")))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #region ResetPropertyCommand
        private ModelCommand _resetPropertyCommand;
        public ICommand ResetPropertyCommand
        {
            get { return _resetPropertyCommand; }
        }

        #endregion

        #region TimeFreezeCommand
        private ModelCommand _timeFreezeCommand;
        public ICommand TimeFreezeCommand
        {
            get { return _timeFreezeCommand; }
        }

        private bool CanExecuteTimeFreezeCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Adds a time freeze at the scrubber position on the clip under the scrubber in this
        /// track, which need not be the clicked clip.
        /// </summary>
        private void ExecuteTimeFreezeCommand(object parameter)
        {
            // get the clip that the time marker is located on.
            uint curClipIndex = ClipModel.ClipIndex;

            // If no clip contains the scrubber, curClipIndex stays the clicked clip's index.
            uint cilpCount = ClipModel.Track.GetClipCount();
            for (uint i = 0; i < cilpCount; ++i)
            {
                double timeIn = ClipModel.Track.GetClipTime(i, (uint)TimePropertyType.In);
                double timeOut = ClipModel.Track.GetClipTime(i, (uint)TimePropertyType.Out);

                // Both ends are inclusive, so a scrubber exactly on a cut matches the earlier clip
                // first.
                if (ClipModel.SequenceModel.ScrubberTime >= timeIn && ClipModel.SequenceModel.ScrubberTime <= timeOut)
                {
                    curClipIndex = i;

                    //judge the scrubber time if at the in/out time of current clip and the out time of current clip and 
                    //the in time of next clip are the same, avoid the situation that if scrubber time in the middle
                    //of two clips edit time control panel will get in time and do time freeze;
                    if (i+1 >= cilpCount)
                    {
                        break;
                    }
                    double startTime = ClipModel.Track.GetClipTime(i + 1, (uint)TimePropertyType.In);
                    // Boundary case: if clip 0 spans 0..5 and clip 1 starts at 5, a scrubber at 5
                    // first matches clip 0, but it sits on clip 0's out time and clip 1 starts
                    // within 0.0001 of it, so clip 1 is chosen. A scrubber at 4 stays on clip 0.
                    if (Math.Abs(ClipModel.SequenceModel.ScrubberTime - timeOut) <= 0.0001 && startTime - timeOut <= 0.0001)
                    {
                        ++curClipIndex;
                        break;
                    }
                    break;
                }
            }


            // Source offset of the chosen clip: its mark-in minus its in-overlap.
            MTime overlap = ClipModel.Track.GetOverlapIn(curClipIndex);
            MTime dur = ClipModel.Track.GetMarkIn(curClipIndex) - overlap;

            // Scrubber position relative to the clip's in time, plus that source offset. With in
            // time 10, mark-in 2, in-overlap 0.5 and scrubber 13, the result is (13 - 10) + (2 -
            // 0.5) = 4.5.
            double scrubberTime = (double)((MTime)(ClipModel.SequenceModel.ScrubberTime - ClipModel.Track.GetClipTime(curClipIndex, (uint)TimePropertyType.In)) + dur);

            TimeFreezeItem[] freezes = SequenceHelper.GetTimeFreeze(ClipModel.Track, curClipIndex);

            // Existing freezes shift later content, so the value is corrected before a new freeze
            // is placed.
            if (freezes != null && freezes.Length > 0)
            {
                bool found = false;
                double basicOffset = 0;

                // Each freeze's position is its Start plus the durations of the earlier freezes.
                // If the value lies inside one freeze, that freeze's Start is used. With freezes
                // {Start 2, Duration 1} and {Start 5, Duration 2}, 7.5 lies in 6..8 of the second
                // freeze and becomes 5.
                foreach (var item in freezes)
                {
                    double offset = item.Start + basicOffset;

                    if (scrubberTime >= offset && scrubberTime <= offset + item.Duration)
                    {
                        found = true;
                        scrubberTime = item.Start;
                        break;
                    }

                    basicOffset += item.Duration;
                }

                //if not in freeze current line. calculate the freeze current line time
                if (!found)
                {
                    // Outside every freeze, the durations of freezes positioned before the value
                    // are subtracted. With the same freezes, 4 comes after the first freeze (at 2)
                    // but before the second (at 6), so 1 is subtracted and the result is 3.
                    double gap = 0;

                    basicOffset = 0;

                    foreach (var item in freezes)
                    {
                        double pos = item.Start + basicOffset;

                        if (pos < scrubberTime)
                        {
                            gap += item.Duration;
                        }
                        basicOffset += item.Duration;
                    }

                    scrubberTime -= gap;
                }
            }

            // Passes 3 as the duration argument, in the position where ExecuteAdjustDuration
            // passes the clip's current duration.
            MTime duration = TimeFreezeControlDialog.GetDuration((MTime)3d, ClipModel.SequenceModel.FrameRate);

            if (duration.IsAssigned)
            {
                // The freeze is added to curClipIndex at the corrected time, and only when the
                // dialog returns an assigned duration.
                ClipModel.SequenceModel.DoEditAction(EditActions.TimeFreezeAdd, EditActionType.Default, new EditActionParameterTimeFreezeTime(scrubberTime, (double)duration, ClipModel.TrackIndex, curClipIndex));
            }
        }
        #endregion

        #region TimeFreezeCommand
        private ModelCommand _timeFreezeDeleteCommand;
        public ICommand TimeFreezeDeleteCommand
        {
            get { return _timeFreezeDeleteCommand; }
        }

        /// <summary>
        /// Mirrors the delete command's enablement as a bindable property; Refresh raises its
        /// change notification.
        /// </summary>
        public bool IsDeleteTimeFreezeEnabled => CanExecuteTimeFreezeDeleteCommand(null);

        /// <summary>
        /// Enabled when TimeFreezeDelete can be done for this clip with EffectCopyType.CopyAll.
        /// </summary>
        private bool CanExecuteTimeFreezeDeleteCommand(object parameter)
        {
            var result = ClipModel.SequenceModel.CanDoEditAction(EditActions.TimeFreezeDelete,
                                                           EditActionType.Default,
                                                           new EditActionParameterTrackClipIndex(ClipModel.ClipIndex,
                                                                                                 ClipModel.TrackIndex,
                                                                                                 EffectCopyType.CopyAll));

            return result.CanDo;
        }

        /// <summary>
        /// Removes the clip's time freezes. The clip's duration minus the sum of the freeze
        /// durations is what remains.
        /// </summary>
        private void ExecuteTimeFreezeDeleteCommand(object parameter)
        {
            MTime dur = ClipModel.Track.GetDuration(ClipModel.ClipIndex);
            TimeFreezeItem[] freezeItems = SequenceHelper.GetTimeFreeze(ClipModel.Track, ClipModel.ClipIndex);
            // The freeze array is iterated directly, so GetTimeFreeze must return an array,
            // possibly empty, for this clip.
            foreach (TimeFreezeItem item in freezeItems)
            {
                dur -= (MTime)item.Duration;
            }

            // if duration is less zero, it means remove.
            if (dur <= (MTime)0d)
            {
                // If the freezes add up to the whole duration or more, for example 10 or more for
                // a clip of 10, the clip is deleted through ExecuteDelete and no freeze edit is
                // made.
                ExecuteDelete(null);
                return;
            }

            // The same protect, edit and purge sequence the spherical-panorama command uses wraps
            // the two edits below.
            uint version = ClipModel.SequenceModel.Document.DocumentVersion;
            ClipModel.SequenceModel.Document.SetVersionProtection(version, true);

            // With a duration of 10 and freezes of 2 and 3, the clip is first shortened to 5, then
            // its freezes are deleted.
            ClipModel.SequenceModel.DoEditAction(EditActions.AdjustDuration, EditActionType.Default, new EditActionParameterTime((double)dur));

            ClipModel.SequenceModel.DoEditAction(EditActions.TimeFreezeDelete,
                                                           EditActionType.Default,
                                                           new EditActionParameterTrackClipIndex(ClipModel.ClipIndex,
                                                                                                 ClipModel.TrackIndex,
                                                                                                 EffectCopyType.CopyAll));

            // Versions produced by the two edits are purged and protection of the starting version
            // is lifted.
            ClipModel.SequenceModel.Document.PurgeBetween(version, ClipModel.SequenceModel.Document.DocumentVersion);
            ClipModel.SequenceModel.Document.SetVersionProtection(version, false);
        }
        #endregion
        /// <summary>
        /// Applies the preset named by the translated Effect_Default string to the effect operator
        /// identified by the fixed Guid shared with EffectRotate, for this clip.
        /// </summary>
        private void ExecuteResetPropertyCommand(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ApplyEffectPreset, EditActionType.Default,
                 new EditActionParameterEffectApplyPreset(StringTranslator.GetString("Effect_Default"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"),
                    ClipModel.TrackIndex, ClipModel.ClipIndex));
        }

        private bool CanExecuteResetPropertyCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The sequence model itself serves as the feature service. It is null when no clip is
        /// assigned, and CanRippleTransitionCore then skips its feature gate.
        /// </summary>
        public IFeatureService FeatureService
        {
            get
            {
                IFeatureService fs = null;
                if(_clipModel != null)
                {
                    fs = ClipModel.SequenceModel;
                }
                return fs;
            }
        }

        public SequenceEditMode EditMode { get; set; }
    }

}
