/*
 * Drives the effects context menu for a single timeline clip. It exposes visibility flags and
 * commands for copying, cutting, deleting and editing the clip's effects, clip masks, color, pan
 * and zoom, panorama and corrections. All state is read from the current ClipModel through its
 * Track, Sequence and SequenceModel. Most commands hand an edit action carrying the clip and track
 * index to SequenceModel.DoEditAction, while the edit commands leave trim mode and raise a named
 * notification on a TimelineModel. Setting ClipModel runs Refresh, which drops the cached effect
 * lists and re-raises command and property notifications so bound menu items are re-evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Menu model bound to one ISequenceClipModel at a time. Feature gating comes from two sources:
    /// the global IPixieHandler from PublicInterface for the visibility properties, and the clip's
    /// SequenceModel as IFeatureService (PixieHelper) for the CanExecute checks.
    /// </summary>
    public class ClipEffectsMenuModel : Model,  IClipEffectsMenuModel
    {
        #region Member variables

        /// <summary>
        /// The commands are readonly and created once in the constructor, so the same instances
        /// stay bound while ClipModel changes and Refresh can raise CanExecuteChanged on them.
        /// </summary>
        private readonly ModelCommand _panAndZoomCopyCommand;
        private readonly ModelCommand _panAndZoomDeleteCommand;
        private readonly ModelCommand _effectCutAllCommand;
        private readonly ModelCommand _effectCopyAllCommand;
        private readonly ModelCommand _effectDeleteAllCommand;
        private readonly ModelCommand _effectSaveEffectCollectionCommand;

        private readonly ModelCommand _clipMaskDeleteAllCommand;
        private readonly ModelCommand _clipMaskCopyAllCommand;
        private readonly ModelCommand _clipMaskCutAllCommand;

        private readonly ModelCommand _correctionCopyAllCommand;

        private readonly ModelCommand _colorCopyCommand;
        private readonly ModelCommand _colorEditCommand;
        private readonly ModelCommand _colorDeleteCommand;

        private readonly ModelCommand _panoramaCopyCommand;
            
        private readonly ModelCommand _correctionsEditCommand;
        private readonly ModelCommand _propertyEditCommand;

        /// <summary>
        /// Lazily built cache of the clip's effects in reverse collection order, where null means
        /// not yet built. Refresh resets it; CreateEffectList returns null for an invalid clip, so
        /// in that case the cache stays null and each read tries again.
        /// </summary>
        private IEnumerable<IEffectItemModel> _effectList;
        /// <summary>
        /// Cache derived from EffectList with the property effect filtered out. It is reset
        /// together with _effectList in Refresh so the two never describe different clips.
        /// </summary>
        private IEnumerable<IEffectItemModel> _noPropertyEffectList;

        private ISequenceClipModel _clipModel;


        /// <summary>
        /// Holds the timeline's command sequence taken in ExecuteColorDelete, which passes it to
        /// EffectCollectionHandler.RemoveAllEffect.
        /// </summary>
        public ICommandSequence _seq;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Stores the clip without calling Refresh, so no notifications fire here and the effect
        /// lists are built on first read. A null clipModel is accepted; IsClipModelValid is then
        /// false and most flags and CanExecute checks report false.
        /// </summary>
        public ClipEffectsMenuModel(ISequenceClipModel clipModel)
        {
            _clipModel = clipModel;
            _panAndZoomCopyCommand = new ModelCommand(ExecutePanAndZoomCopy, CanExecutePanAndZoomCopy);
            _panAndZoomDeleteCommand = new ModelCommand(ExecutePanAndZoomDelete, CanExecutePanAndZoomDelete);
            _effectCutAllCommand = new ModelCommand(ExecuteEffectCutAll, CanExecuteEffectCutAll);
            _effectCopyAllCommand = new ModelCommand(ExecuteEffectCopyAll, CanExecuteEffectCopyAll);
            _effectDeleteAllCommand = new ModelCommand(ExecuteEffectDeleteAll, CanExecuteEffectDeleteAll);
            _effectSaveEffectCollectionCommand = new ModelCommand(ExecuteEffectSaveEffectCollection,
                                                                  CanExecuteEffectSaveEffectCollection);
			_correctionCopyAllCommand = new ModelCommand(ExecuteCorrectionCopyAll, CanExecuteCorrectionCopyAll);
            _colorCopyCommand = new ModelCommand(ExecuteColorCopy, CanExecuteColorCopy);
            _colorEditCommand = new ModelCommand(ExecuteColorEdit, CanExecuteColorEdit);
            _colorDeleteCommand = new ModelCommand(ExecuteColorDelete, CanExecuteColorDelete);
            _panoramaCopyCommand = new ModelCommand(ExecutePanoramaCopy, CanExecutePanoramaCopy);

            _clipMaskCopyAllCommand = new ModelCommand(ExecuteClipMaskCopyAllCommand, CanExecuteClipMaskCopyAllCommand);
            _clipMaskCutAllCommand = new ModelCommand(ExecuteClipMaskCutAllCommand, CanExecuteClipMaskCutAllCommand);
            _clipMaskDeleteAllCommand = new ModelCommand(ExecuteClipMaskDeleteAllCommand, CanExecuteClipMaskDeleteAllCommand);
            _correctionsEditCommand = new ModelCommand(ExecuteCorrectionsEdit, CanExecuteCorrectionsEdit);
            _propertyEditCommand = new ModelCommand(ExecutePropertyEdit, CanExecutePropertyEdit);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Counts as enabled when no IPixieHandler is registered. This is the opposite default to
        /// IsEffectsCutVisible and IsEffectsSaveAsVisible, which hide their items when the handler
        /// is missing.
        /// </summary>
        public virtual bool FeatureMatrixSaveComposition
        {
            get
            {
                IPixieHandler pix = PublicInterface.Get<IPixieHandler>();
                return pix == null || pix.IsFeatureEnabled(PixieFeatureenum.EffectComposition);
            }
        }

        public virtual bool FeatureMatrixFXCopyPaste
        {
            get
            {
                IPixieHandler pix = PublicInterface.Get<IPixieHandler>();
                return pix == null || pix.IsFeatureEnabled(PixieFeatureenum.FxCopyPaste);
            }
        }

        /// <summary>
        /// Refresh runs only for a non-null value, so assigning null raises just "ClipModel" and
        /// leaves the cached lists from the previous clip in place.
        /// </summary>
        public ISequenceClipModel ClipModel
        {
            get { return _clipModel; }
            set
            {
                _clipModel = value;
                if (_clipModel != null)
                    Refresh();

                OnPropertyChanged("ClipModel");
            }
        }

        /// <summary>
        /// Built once per clip and then reused until Refresh clears the cache.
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
        /// Not cached: every read queries the track again and allocates a new list, so
        /// IsClipMasksVisible, which reads it twice, builds it twice.
        /// </summary>
        public IEnumerable<IClipMaskItemModel> ClipMaskList
        {
            get
            {
                return CreateClipMaskList();
            }
        }

        IEnumerable<IClipMaskItemModel> CreateClipMaskList()
        {
            // Null also when no clip is set.
            if (!IsClipModelValid)
                return null;

            // A valid clip whose track returns no mask collection yields an empty list rather than
            // null. Only an invalid clip yields null, and both visibility checks accept either
            // case.
            IClipMaskCollection c = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            IList<IClipMaskItemModel> maskList = new List<IClipMaskItemModel>();
            if (c != null)
            {
                for (int i = 0; i < c.Count; ++i)
                {
                    // Insert(0) reverses the order, while each item keeps its original collection
                    // index. Masks A, B, C at indices 0, 1, 2 become the list C, B, A carrying
                    // indices 2, 1, 0.
                    maskList.Insert(0, new ClipMaskItemModel(ClipModel.SequenceModel,
                                                             ClipModel.ClipIndex,
                                                             ClipModel.TrackIndex,
                                                             c[i], (uint)i, (uint)c.GetClipMaskNameIndex(i), null));
                }
            }
            return maskList;
        }

        /// <summary>
        /// Count() walks the freshly built sequence. This expression is repeated unchanged in
        /// IsClipMasksEditVisible.
        /// </summary>
        public bool IsClipMasksVisible
        {
            get
            {
                return ClipMaskList != null && ClipMaskList.Count() > 0;
            }
        }

        public bool IsClipMasksEditVisible
        {
            get
            {
                return ClipMaskList != null && ClipMaskList.Count() > 0;
            }
        }

        /// <summary>
        /// True only for clip models that are BasicClipControl instances and report a property
        /// assigned; any other ISequenceClipModel yields false. The as-cast also returns null for a
        /// null ClipModel, so the first test only short-circuits earlier.
        /// </summary>
        public bool IsPropertyAssigned
        {
            get {
                return (ClipModel != null) &&
                    (ClipModel as BasicClipControl != null) &&
                       (IsClipModelValid && ((ClipModel as BasicClipControl).IsPropertyAssigned));
            }
        }

        /// <summary>
        /// IsEffectsVisible is true only when IsClipModelValid holds, so the &amp;&amp; order keeps
        /// NoPropertyEffectList from being built for an invalid clip.
        /// </summary>
        public bool IsEffectsEditVisible
        {
            get
            {
                return IsEffectsVisible && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// Guard used by nearly every flag and CanExecute check, because Track is needed to fetch
        /// effects and masks, and Sequence to look up the track's source categories.
        /// </summary>
        private bool IsClipModelValid
        {
            get { return ClipModel != null && ClipModel.Sequence != null && ClipModel.Track != null; }
        }

        /// <summary>
        /// Two branches. If any category item (corrections, pan and zoom, 360, color, masks) is
        /// shown, the result is IsEffectsMenuVisible, which also needs at least one non-property
        /// effect. Example: a clip with color assigned and only the property effect gives false.
        /// The same clip without color but with an edit effect assigned gives true through the
        /// second branch.
        /// </summary>
        public bool IsEffectsVisible
        {
            get
            {
                if (IsCorrectionsVisible || IsPanAndZoomVisible || Is360VideoVisible || IsColorVisible || IsClipMasksVisible)
                    return IsEffectsMenuVisible;

                return IsClipModelValid && ClipModel.IsEditEffectAssigned;
            }
        }

        /// <summary>
        /// Equality test, so only tracks whose categories are exactly Virtual count. The four
        /// category flags below use it to hide corrections, pan and zoom, panorama and color on
        /// such tracks.
        /// </summary>
        bool IsTrackSourceCategoriesVirtual()
        {
            return IsClipModelValid && ClipModel.Sequence.GetTrackSourceCategories(ClipModel.TrackIndex) == SourceCategories.Virtual;
        }

        /// <summary>
        /// Corrections, pan and zoom, 360 video and color all follow the same rule: a valid clip,
        /// the matching assigned flag on the clip model, and a track that is not virtual.
        /// </summary>
        public bool IsCorrectionsVisible
        {
            get { return IsClipModelValid && ClipModel.IsCorrectionsAssigned && !IsTrackSourceCategoriesVirtual(); }
        }

        public bool IsPanAndZoomVisible
        {
            get { return IsClipModelValid && ClipModel.IsPanAndZoomAssigned && !IsTrackSourceCategoriesVirtual(); }
        }

        public bool Is360VideoVisible
        {
            get { return IsClipModelValid && ClipModel.IsPanoramaAssigend && !IsTrackSourceCategoriesVirtual(); }
        }

        public bool IsColorVisible
        {
            get { return IsClipModelValid && ClipModel.IsColorAssigned && !IsTrackSourceCategoriesVirtual(); }
        }

        /// <summary>
        /// The clip checks run first so that NoPropertyEffectList is only built for a valid clip.
        /// </summary>
        public bool IsEffectsMenuVisible
        {
            get
            {
                return IsClipModelValid && ClipModel.IsEditEffectAssigned && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// Unlike the FeatureMatrix properties, a missing IPixieHandler hides this item, and so
        /// does a disabled FxCut feature, before the effect checks run.
        /// </summary>
        public bool IsEffectsCutVisible
        {
            get
            {
                IPixieHandler pix = PublicInterface.Get<IPixieHandler>();
                if (pix == null || !pix.IsFeatureEnabled(PixieFeatureenum.FxCut))
                    return false;

                return IsEffectsVisible && NoPropertyEffectList.Count() > 0;
            }
        }

        public bool IsEffectsDeleteVisible
        {
            get
            {
                return IsEffectsVisible && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// Same gating as IsEffectsCutVisible but on the FxSaveAs feature.
        /// </summary>
        public bool IsEffectsSaveAsVisible
        {
            get
            {
                IPixieHandler pix = PublicInterface.Get<IPixieHandler>();
                if (pix == null || !pix.IsFeatureEnabled(PixieFeatureenum.FxSaveAs))
                    return false;
                return IsEffectsVisible && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// Same expression as IsEffectsDeleteVisible and IsEffectsEditVisible; each has its own
        /// name for a separate binding.
        /// </summary>
        public bool IsEditEffectAssignedNoProperty
        {
            get
            {
                return IsEffectsVisible && NoPropertyEffectList.Count() > 0;
            }
        }

        /// <summary>
        /// The clip's SequenceModel serves as the feature service. It is null while no clip is set,
        /// and the CanExecute checks then skip the feature test and fall through to
        /// IsClipModelValid, which is also false.
        /// </summary>
        public IFeatureService PixieHelper
        {
            get
            {
                IFeatureService pixieHelper = null;
                if (_clipModel != null)
                    pixieHelper = _clipModel.SequenceModel;

                return pixieHelper;
            }
        }

        #endregion

        #region Commands

        public ICommand PanAndZoomCopyCommand { get { return _panAndZoomCopyCommand; } }
        /// <summary>
        /// EditActionParameterTrackClipIndex takes the clip index first and the track index second.
        /// The clip-mask parameter used below takes them the other way round.
        /// </summary>
        void ExecutePanAndZoomCopy(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.CopyPanAndZoom, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }
        bool CanExecutePanAndZoomCopy(object parameter)
        {
            return true;
        }


        public ICommand PanAndZoomDeleteCommand { get { return _panAndZoomDeleteCommand; } }
        /// <summary>
        /// Pan and zoom is removed by applying formatter attributes to this one clip: alpha mode
        /// Keep and scaler mode FitAspectCrop, with single-element track and clip index lists.
        /// </summary>
        void ExecutePanAndZoomDelete(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.SetFormatterAttributes, EditActionType.Standalone,
                new EditActionParameterClipSetFormatter
                (FormatterAlphaModes.Keep,
                 FormatterScalerModes.FitAspectCrop, new List<uint>() { ClipModel.TrackIndex },
                 new List<uint>() { ClipModel.ClipIndex }, true));
        }
        bool CanExecutePanAndZoomDelete(object parameter)
        {
            return true;
        }


        public ICommand EffectCutAllCommand { get { return _effectCutAllCommand; } }
        void ExecuteEffectCutAll(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.CutAllEffects, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }
        /// <summary>
        /// Each evaluation first raises a change notification for the FxCut entry and then reads
        /// it. With the feature disabled the command is off, otherwise it follows IsClipModelValid.
        /// </summary>
        bool CanExecuteEffectCutAll(object parameter)
        {
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxCut.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxCut.ToString()])
                    return false;
            }

            return IsClipModelValid;
        }

        public ICommand EffectCopyAllCommand { get { return _effectCopyAllCommand; } }
        /// <summary>
        /// Maps the command parameter to a copy type. "CopyProperty" selects CopyProperty,
        /// "CopyEffect" selects CopyEffect, and anything else, including null (Convert.ToString
        /// gives an empty string), selects CopyAll.
        /// </summary>
        void ExecuteEffectCopyAll(object parameter)
        {
            EffectCopyType copyType = EffectCopyType.CopyAll;

            if (Convert.ToString(parameter) == "CopyProperty")
                copyType = EffectCopyType.CopyProperty;
            else if (Convert.ToString(parameter) == "CopyEffect")
                copyType = EffectCopyType.CopyEffect;


            ClipModel.SequenceModel.DoEditAction(EditActions.CopyAllEffects, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, copyType));
        }
        /// <summary>
        /// Gated on the FxCut feature entry, the same entry as the cut command.
        /// </summary>
        bool CanExecuteEffectCopyAll(object parameter)
        {
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxCut.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxCut.ToString()])
                    return false;
            }

            return IsClipModelValid;
        }

        public ICommand EffectDeleteAllCommand { get { return _effectDeleteAllCommand; } }
        void ExecuteEffectDeleteAll(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.RemoveAllEffects, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }
        /// <summary>
        /// No feature check here; only the clip has to be valid.
        /// </summary>
        bool CanExecuteEffectDeleteAll(object parameter)
        {
            return IsClipModelValid;
        }

        public ICommand EffectSaveEffectCollectionCommand { get { return _effectSaveEffectCollectionCommand; } }
        /// <summary>
        /// Wraps the clip's effect collection in an EffectCompositionModel, fills its bag for the
        /// AV source category, and then opens the save dialog with it. The bag must be filled
        /// before RunDialog receives the model.
        /// </summary>
        void ExecuteEffectSaveEffectCollection(object parameter)
        {
            IEffectCollection collection = ClipModel.Track.GetClipEffects(ClipModel.ClipIndex);
            EffectCompositionModel model = new EffectCompositionModel("", collection);
            model.BagFromEffects(SourceCategories.AV);
            EffectCompositionSaveDialog.RunDialog(model);
        }
        /// <summary>
        /// Gated on FxSaveAs, matching IsEffectsSaveAsVisible.
        /// </summary>
        bool CanExecuteEffectSaveEffectCollection(object parameter)
        {
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxSaveAs.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxSaveAs.ToString()])
                    return false;
            }

            return IsClipModelValid;
        }

		public ICommand CorrectionCopyAllCommand {  get { return _correctionCopyAllCommand; } }
		/// <summary>
		/// Sends ColorCorrectionCopy; its CanExecute is gated on the FxCut entry.
		/// </summary>
		void ExecuteCorrectionCopyAll(object parameter)
        {        
			ClipModel.SequenceModel.DoEditAction(EditActions.ColorCorrectionCopy, EditActionType.Standalone,
																new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
		}
		bool CanExecuteCorrectionCopyAll(object parameter)
		{
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxCut.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxCut.ToString()])
                    return false;
            }

            return IsClipModelValid;
		}

        public ICommand ClipMaskDeleteAllCommand { get { return _clipMaskDeleteAllCommand; } }

        /// <summary>
        /// The clip-mask parameter takes the track index before the clip index and is followed by
        /// two zero values; the cut and copy commands below pass the same values.
        /// </summary>
        void ExecuteClipMaskDeleteAllCommand(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ClipMaskDelete, EditActionType.Standalone,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }
        /// <summary>
        /// Always executable; the cut and copy variants below require a valid clip.
        /// </summary>
        bool CanExecuteClipMaskDeleteAllCommand(object parameter)
        {
            return true;
        }

        public ICommand ClipMaskCutAllCommand { get { return _clipMaskCutAllCommand; } }


        void ExecuteClipMaskCutAllCommand(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ClipMaskCutEffect, EditActionType.Standalone,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }
        bool CanExecuteClipMaskCutAllCommand(object parameter)
        {
            return IsClipModelValid;
        }

        public ICommand ClipMaskCopyAllCommand { get { return _clipMaskCopyAllCommand; } }

        void ExecuteClipMaskCopyAllCommand(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ClipMaskCopyEffect, EditActionType.Standalone,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }
        bool CanExecuteClipMaskCopyAllCommand(object parameter)
        {
            return IsClipModelValid;
        }


        public ICommand ColorEditCommand { get { return _colorEditCommand; } }
        /// <summary>
        /// Trim mode is left first through ExitToolModes, then "EditColor" is raised on the
        /// timeline. For a sequence model that is not a TimelineModel only the trim-mode exit
        /// happens.
        /// </summary>
        void ExecuteColorEdit(object parameter)
        {
            if (_clipModel.SequenceModel.IsTrimMode)
                _clipModel.SequenceModel.DoEditAction(EditActions.ExitToolModes);

            var timelineModel = _clipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
                timelineModel.NotifyChanged("EditColor");
        }
        bool CanExecuteColorEdit(object parameter)
        {
            return true;
        }


        public ICommand ColorCopyCommand { get { return _colorCopyCommand; } }
        /// <summary>
        /// Sends ColorCopy for this clip; its CanExecute is gated on the FxCut entry.
        /// </summary>
        void ExecuteColorCopy(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.ColorCopy, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }
        bool CanExecuteColorCopy(object parameter)
        {
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxCut.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxCut.ToString()])
                    return false;
            }

            return IsClipModelValid;
        }

        public ICommand ColorDeleteCommand { get { return _colorDeleteCommand; } }
        void ExecuteColorDelete(object parameter)
        {
            // Removes every effect with usage Colors from the clip's underlying ISource, routed
            // through the timeline's command sequence.
            ISource source = _clipModel.BaseClip.As<ISource>();

            var timelineModel = _clipModel.SequenceModel as TimelineModel;
            // The sequence model is cast without a null check here, unlike the edit commands:
            // CanExecuteColorDelete lets the command run only on a TimelineModel.
            _seq = timelineModel.CommandSequence;
            EffectCollectionHandler.RemoveAllEffect(source, EffectUsage.Colors, _seq);
        }
        /// <summary>
        /// The TimelineModel type test here is what allows ExecuteColorDelete to cast without
        /// checking for null.
        /// </summary>
        bool CanExecuteColorDelete(object parameter)
        {
            return IsClipModelValid && ClipModel.SequenceModel is TimelineModel;
        }

        public ICommand PanoramaCopyCommand { get { return _panoramaCopyCommand; } }
        /// <summary>
        /// Sends PanoramaCopy for this clip, using the same parameter shape as the other copy
        /// actions.
        /// </summary>
        void ExecutePanoramaCopy(object parameter)
        {
            ClipModel.SequenceModel.DoEditAction(EditActions.PanoramaCopy, EditActionType.Standalone,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }
        bool CanExecutePanoramaCopy(object parameter)
        {
            if (PixieHelper != null)
            {
                PixieHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.FxCut.ToString());
                if (!PixieHelper.IsFeatureEnabled[PixieFeatureenum.FxCut.ToString()])
                    return false;
            }

            return IsClipModelValid;
        }

        public ICommand CorrectionsEditCommand { get { return _correctionsEditCommand; } }
        /// <summary>
        /// Same pattern as ExecuteColorEdit, raising "EditCorrections" instead.
        /// </summary>
        void ExecuteCorrectionsEdit(object parameter)
        {
            if (_clipModel.SequenceModel.IsTrimMode)
                _clipModel.SequenceModel.DoEditAction(EditActions.ExitToolModes);

            var timelineModel = _clipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
                timelineModel.NotifyChanged("EditCorrections");
        }
        bool CanExecuteCorrectionsEdit(object parameter)
        {
            return true;
        }


        public ICommand PropertyEditCommand { get { return _propertyEditCommand; } }
        /// <summary>
        /// Same pattern again, raising "EditProperty".
        /// </summary>
        void ExecutePropertyEdit(object parameter)
        {
            if (_clipModel.SequenceModel.IsTrimMode)
                _clipModel.SequenceModel.DoEditAction(EditActions.ExitToolModes);

            var timelineModel = _clipModel.SequenceModel as TimelineModel;
            if (timelineModel != null)
                timelineModel.NotifyChanged("EditProperty");
        }
        bool CanExecutePropertyEdit(object parameter)
        {
            return true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Drops the item whose ID equals JalreVia.PropertyEffectID. Insert(0) reverses
        /// EffectList's already reversed order back to collection order. Example: a collection E0,
        /// E1, P gives EffectList P, E1, E0 and this list E0, E1.
        /// </summary>
        private IEnumerable<IEffectItemModel> CreateNoPropertyEffectList()
        {
            IList<IEffectItemModel> effectList = new List<IEffectItemModel>();
            foreach(var item in EffectList)
            {
                if (item.ID != JalreVia.PropertyEffectID)
                    effectList.Insert(0, item);
            }
            return effectList;
        }

        /// <summary>
        /// Each item keeps its index i in the clip's collection, while its position in the list is
        /// reversed by Insert(0).
        /// </summary>
        private IEnumerable<IEffectItemModel> CreateEffectList()
        {
            if (!IsClipModelValid) return null;
            IList<IEffectItemModel> effectList = new List<IEffectItemModel>();
            IEffectCollection c = ClipModel.Track.GetClipEffects(ClipModel.ClipIndex);
            if (c != null)
            {
                for (int i = 0; i < c.Count; ++i)
                {
                    effectList.Insert(0, new EffectItemModel(ClipModel, c[i], i));
                }
            }
            return effectList;
        }

        /// <summary>
        /// The caches are cleared before any notification is raised, so handlers that read
        /// EffectList or NoPropertyEffectList rebuild them from the new clip rather than getting
        /// the old one.
        /// </summary>
        void Refresh()
        {
            _effectList = null;
            _noPropertyEffectList = null;
            
            // Only these commands get CanExecuteChanged here; the remaining commands are not
            // re-queried by Refresh.
            _panAndZoomDeleteCommand.OnCanExecuteChanged();
            _effectCutAllCommand.OnCanExecuteChanged();
			_effectCopyAllCommand.OnCanExecuteChanged();
			_effectDeleteAllCommand.OnCanExecuteChanged();
			_effectSaveEffectCollectionCommand.OnCanExecuteChanged();
            _colorDeleteCommand.OnCanExecuteChanged();
            _colorEditCommand.OnCanExecuteChanged();

            _clipMaskCopyAllCommand.OnCanExecuteChanged();
            _clipMaskCutAllCommand.OnCanExecuteChanged();
            _clipMaskDeleteAllCommand.OnCanExecuteChanged();            

            // Names the visibility and list properties whose values depend on the clip, so
            // bindings read them again.
            OnPropertyChanged("IsEffectsVisible");
            OnPropertyChanged("IsEffectsMenuVisible");
            OnPropertyChanged("EffectList");
            OnPropertyChanged("NoPropertyEffectList");
            OnPropertyChanged("ClipMaskList");
            OnPropertyChanged("IsClipMasksEditVisible");
            OnPropertyChanged("IsEffectsCutVisible");            
            OnPropertyChanged("IsEffectsDeleteVisible");
            OnPropertyChanged("IsEffectsSaveAsVisible");
            OnPropertyChanged("IsEffectsEditVisible");
            OnPropertyChanged("IsEditEffectAssignedNoProperty"); 
            OnPropertyChanged("IsPropertyAssigned");
            OnPropertyChanged("IsColorEditVisible");
            OnPropertyChanged("IsColorDeleteVisible");
        }

        #endregion
    }
}
