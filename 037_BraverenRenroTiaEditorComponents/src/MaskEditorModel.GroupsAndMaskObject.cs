/*
 * Manages mask groups and the mask object, which is an imported clip used as mask content. Flags
 * derived from whether any shape is complete and from the mask type gate the 3D preview and adding
 * groups. New groups are added by sending one time-zero keyframe for the whole Shapes array
 * through OnEffectParametersChanged. Group and shape property bags are enabled or disabled as a
 * set, panel sources are added, replaced or deleted through commands, and the Active parameter is
 * wrapped once and then refreshed from the effect. RefreshMaskObject rebuilds the content bag,
 * sets IsMaskObjectSetContent, fills MaskObjectParameter from clip-to-sequence size ratios and
 * syncs the preview model with the panel's clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Microsoft.Win32;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

using SWF = System.Windows.Forms;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel,
        IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Only Stereoscopic is set on the result. The source is read first and the sequence
        /// second, both at time zero, so the sequence's stereoscopic type overrides the source's
        /// when both report one.
        /// </summary>
        private ConditionEnvironment GetEnviroment()
        {
            ConditionEnvironment ce = new ConditionEnvironment();
            MTime frameLength = default(MTime);

            IResolution res = null;
            // With no source, or no IResolution on it, the source step is skipped and the
            // environment keeps its defaults.
            if (_source != null)
                res = _source.As<IResolution>();
            VideoSourceInfo vsi;
            if (res != null && res.GetVideoSourceInfo(MTime.Zero, out vsi))
            {
                frameLength = vsi.VideoFormat.FrameLength;
                // A null stereoscopic type leaves the environment's current value in place.
                if (vsi.VideoFormat.StereoscopicType != null)
                    ce.Stereoscopic = vsi.VideoFormat.StereoscopicType.Value;
            }

            // The sequence is read after the source on purpose, so its stereoscopic type is the
            // one kept.
            if (_seq != null)
            {
                res = _seq.As<IResolution>();
                VideoSourceInfo vsi2;
                if (res != null && res.GetVideoSourceInfo(MTime.Zero, out vsi2))
                {
                    frameLength = vsi2.VideoFormat.FrameLength;
                    if (vsi2.VideoFormat.StereoscopicType != null)
                        ce.Stereoscopic = vsi2.VideoFormat.StereoscopicType.Value;
                }
            }

            return ce;
        }

        #region Enable3DPreview
        /// <summary>
        /// True only when at least one shape is complete and the mask type is Stereoscopic.
        /// </summary>
        public bool IsEnable3DPreviewVisible
        {
            get
            {
                if (!IsShapeEmpty())
                {
                    if (CurMaskType == MaskType.Stereoscopic)
                        return true;
                }
                // Reading this getter has a side effect: whenever the toggle would be hidden,
                // IsEnable3DPreview is forced off so it cannot stay on unseen.
                if (IsEnable3DPreview)
                    IsEnable3DPreview = false;
                return false;
            }
        }
        #endregion

        #region AddNewGroupEnable
        /// <summary>
        /// Needs at least one complete shape, a non-stereoscopic mask, and neither the replace nor
        /// the modify property active.
        /// </summary>
        public bool AddNewGroupEnable
        {
            get
            {
                if (!IsShapeEmpty())
                {
                    if (CurMaskType != MaskType.Stereoscopic && !GetIsReplaceProperty() && !GetIsModifyProperty())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Walks every group's shapes and returns false at the first shape whose CompleteID
        /// parameter reads non-zero (GetValue defaults to 0). Null group or shape arrays count as
        /// empty. Example: the first group has no complete shape and the second has one shape
        /// reading 1, so the result is false.
        /// </summary>
        public bool IsShapeEmpty()
        {
            IOperatorProperty[] Groups = GetGroupPropertys();
            if (Groups != null)
            {
                foreach (IOperatorProperty group in Groups)
                {
                    IOperatorProperty[] shapes = GetShapePropertys(group);
                    if (shapes != null)
                    {
                        foreach (IOperatorProperty shape in shapes)
                        {
                            if (Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID,
                                    shape, 0)))
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #region KeyframeExpand & ValuePropertyBool
        /// <summary>
        /// Recursive: the flag is set on this bag, on every nested bag and on every leaf. A null
        /// bag is ignored.
        /// </summary>
        private void SetValuePropertyKeyframeExpand(ValuePropertyBag bag, bool isKeyframeExpand)
        {
            if (bag == null) return;
            bag.IsKeyframeExpand = isKeyframeExpand;

            foreach (ValuePropertyBase vpb in bag.ValuePropertyList)
            {
                if (vpb is ValuePropertyBag)
                    SetValuePropertyKeyframeExpand(vpb as ValuePropertyBag, isKeyframeExpand);
                else
                    vpb.IsKeyframeExpand = isKeyframeExpand;
            }
        }

        /// <summary>
        /// Only visible ExtendedParameterValueProperty leaves are changed, and invisible ones keep
        /// their setting. Nested bags are recursed into, but no bag gets the flag itself.
        /// </summary>
        private void SetValuePropertyKeyframeEnabled(ValuePropertyBag bag, bool isKeyframesEnabled)
        {
            if (bag == null) return;

            foreach (ValuePropertyBase vpb in bag.ValuePropertyList)
            {
                if (vpb is ExtendedParameterValueProperty && vpb.Visible)
                {
                    (vpb as ExtendedParameterValueProperty).IsKeyframesEnabled = isKeyframesEnabled;
                }
                else if (vpb is ValuePropertyBag)
                    SetValuePropertyKeyframeEnabled(vpb as ValuePropertyBag, isKeyframesEnabled);
            }
        }
        #endregion

        #region BagChanged
        /// <summary>
        /// The effect property bag builds the actions that rename the sub-property. They are
        /// applied only when they come back as an OperatorInterpolationAction array, and any other
        /// result leaves the effect untouched.
        /// </summary>
        public void OnEffectNameChanged(ValuePropertyBag item, string newName)
        {
            IEffectPropertyModel m = EffectEditor;
            (m as EffectPropertyModel).EffectPropertyBag.GetActionsForModifySubPropName(item, newName,
                out object actions);
            if (actions is OperatorInterpolationAction[])
                OnEffectParametersChanged((OperatorInterpolationAction[])actions, true);
        }

        /// <summary>
        /// Appends a new entry to the mask's Shapes parameter as read at time zero, then writes the
        /// whole enlarged array back as a single keyframe.
        /// </summary>
        public void AddArea()
        {
            IOperatorProperty operatorProperty = GetMaskProperty();
            if (operatorProperty == null) return;
            IParameter param = operatorProperty.GetParameter(OperatorIDs.MaskParameterID_Shapes);
            if (param == null) return;
            TypedParameterValue<IOperatorProperty[]> value =
                param.InterpolatedValue(new MTime(0)) as TypedParameterValue<IOperatorProperty[]>;
            // With no value yet, the list starts empty, so the first added entry is numbered 1.
            List<IOperatorProperty> shape = new List<IOperatorProperty>();
            if (value != null && value.Value != null)
                shape = value.Value.ToList();

            IOperatorPropertyHelper pHelper = Braveren.AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            IOperatorProperty newShape = pHelper.GetOperatorByID(OperatorIDs.MaskShapeGroupID);

            // The new entry's Name parameter holds a default string, which gets the next number
            // appended.
            ParameterValue newParamValue = newShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime(0));
            string defaultName = (newParamValue as TypedParameterValue<string>).Value;
            // Example: with two existing entries, the new name is the default name followed by "
            // 3".
            defaultName += (" " + (shape.Count + 1).ToString());

            OperatorInterpolationAction action;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID;
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<string>(ParameterType.STRING, defaultName), new MTime(0)), null,
                InterpolationTypes.Bezier, TimeInterpolation.Linear);
            actionList.Add(action);
            // ModifyOperator returns the operator with the name keyframe applied, and that
            // returned instance is the one appended.
            newShape = pHelper.ModifyOperator(newShape, actionList.ToArray(), MTime.Zero);
            shape.Add(newShape);

            OperatorInterpolationAction actionEnd;
            actionEnd = new OperatorInterpolationAction();
            actionEnd.type = OperatorInterpolationActionType.InsertKeyFrame;
            actionEnd.ParameterID = OperatorIDs.MaskParameterID_Shapes;
            // The full array is written as one GENERICINTERPOLATED keyframe at time zero, so every
            // existing entry is written back along with the new one.
            actionEnd.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(
                ParameterType.GENERICINTERPOLATED, shape.ToArray()),
                new MTime(0)), null, InterpolationTypes.Bezier, TimeInterpolation.Linear);
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[] {actionEnd};
            OnEffectParametersChanged(actions, true);
        }
        #endregion


        #region AddShapeSource
        /// <summary>
        /// Acts only when the database object's record is a DbFileRecord. With bCommit, the source
        /// library filter is reset to None first.
        /// </summary>
        private void AddShapeSourceImpl(IDbObject dbo, bool bCommit)
        {
            DbFileRecord source = dbo.Record as DbFileRecord;
            if (source != null)
            {
                if (bCommit)
                {
                    CurPanelSourceType = PanelSourceLibraryState.None;
                    SetPanelSourceLibraryFilter(CurPanelSourceType);
                }

                IMaskPanelSource curPanelShapeSource = GetMaskPanelSource(PanelShapeSelectType);
                IMaskPanelSource curPanelAssetSource = GetMaskPanelSource(PanelAssetType);
                // A Shape import always adds with the import select type and the asset type.
                // Otherwise a panel shape source is added when none exists and replaced when one
                // does.
                if (CurImportType == MaskImportType.Shape)
                {
                    AddPanelSourceImpl(source.Guid, bCommit, ImportShapeSelectType, source.AssetType, true);
                }
                else
                {
                    if (curPanelShapeSource == null)
                    {
                        AddPanelSourceImpl(source.Guid, bCommit, PanelShapeSelectType);
                    }
                    else
                    {
                        ReplacePanelSouceImpl(source.Guid, bCommit, PanelShapeSelectType);
                    }
                }
            }
            // The import media control is hidden in every case, even when the record was not a
            // file record.
            IsMaskImportMediaControlVisible = false;
        }

        /// <summary>
        /// Does nothing without a source. Otherwise it deletes the source's panel sources of the
        /// panel shape type through the timeline command sequence, as a top-level command.
        /// </summary>
        public void RemoveShapeSourceImpl()
        {
            if (_source == null) return;
            ISequencePanelSourceCommand_Delete deleteComand = CreateCommand<ISequencePanelSourceCommand_Delete>();
            deleteComand.SetFilterSourceID(_source.ObjectId);
            deleteComand.IsSubcommand = false;
            deleteComand.SourceType = PanelShapeSelectType;

            TimelineModel.CommandSequence.Execute(deleteComand);
        }
        #endregion

        #region LockRatios
        /// <summary>
        /// Has no effect when there is no current shape bag.
        /// </summary>
        private void UpdateLockRatios()
        {
            OperatorPropertyBag curShapePropertyBag = GetCurShapePropertyBag();
            curShapePropertyBag?.UpdateRatios();
        }

        public void EnableGroup(bool isEnable = true)
        {
            OperatorPropertyBag curGroupPropertyBag = GetCurGroupPropertyBag();
            if (curGroupPropertyBag != null)
                curGroupPropertyBag.TheBag.Enabled = isEnable;
        }

        /// <summary>
        /// The group at the selected sub-property index of the Shapes parameter is handled apart
        /// whenever isEnable or isEnableCurShape is true. That group stays enabled, its shapes
        /// other than the current shape get isEnable, and the current shape is left unchanged.
        /// Every other group gets isEnable.
        /// </summary>
        public void EnableAllGroup(bool isEnable = true, bool isEnableCurShape = false)
        {
            List<OperatorPropertyBag> allGroupBags = GetAllCurGroupPropertyBag();
            int curShapeIndex = (this.EffectEditor as EffectPropertyModel)
                .GetSubPropSelectIndex(OperatorIDs.MaskParameterID_Shapes);
            int curGroupIndex = -1;
            if (allGroupBags != null)
                foreach (var groupBag in allGroupBags)
                {
                    // The index advances before the null check, so null entries still take up a
                    // position and stay aligned with the selected index.
                    curGroupIndex++;
                    if (groupBag != null)
                    {
                        // Example: with isEnable false, isEnableCurShape true, selected group 1
                        // and current shape 0, group 1 stays enabled with shape 0 untouched and
                        // its later shapes disabled, and all other groups are disabled.
                        if (curShapeIndex == curGroupIndex && (isEnable | isEnableCurShape))
                        {
                            List<OperatorPropertyBag> allShapeBags = GetAllSubProp(groupBag, OperatorIDs.MaskShapeGroupID_Shapes);
                            int curShapeIndex2 = -1;
                            foreach (var shapeBags in allShapeBags)
                            {
                                curShapeIndex2++;
                                if (shapeBags != null && shapeBags.TheBag != null)
                                {
                                    if (GetCurShapeIndex() != curShapeIndex2)
                                        shapeBags.TheBag.Enabled = isEnable;
                                }
                            }
                            groupBag.TheBag.Enabled = true;
                        }
                        else
                        {
                            groupBag.TheBag.Enabled = isEnable;
                        }
                    }
                }
        }

        #endregion

        #region CurGroupPositionIsExpended
        /// <summary>
        /// A plain flag with no change notification, unlike the bound properties below.
        /// </summary>
        private bool _updateCurGroupPositionIsExpended = false;
        public bool UpdateCurGroupPositionIsExpended
        {
            get => _updateCurGroupPositionIsExpended;
            set
            {
                if (_updateCurGroupPositionIsExpended != value)
                {
                    _updateCurGroupPositionIsExpended = value;
                }
            }
        }

        /// <summary>
        /// Write-only. It looks up the Position sub-bag by its translated name in the current group
        /// bag and changes its expansion only when IsExpandedDefault is set.
        /// </summary>
        public bool CurGroupPositionIsExpended
        {
            set
            {
                OperatorPropertyBag curGroupPropertyBag = GetCurGroupPropertyBag();
                if (curGroupPropertyBag != null)
                {
                    ValuePropertyBag position = curGroupPropertyBag.TheBag.GetProperty(StringTranslator.GetString("__AUTO__Position")) as ValuePropertyBag;
                    if (position != null)
                    {
                        if (position.IsExpandedDefault)
                        {
                            position.IsExpanded = value;
                        }
                    }

                }
            }
        }
        #endregion CurGroupPositionIsExpended

        #region PanelGroupPositonIsVisible
        /// <summary>
        /// Write-only. Default-condition visibility is switched off on the Position sub-bag before
        /// the explicit Visible value is assigned.
        /// </summary>
        public bool PanelGroupPositonIsVisible
        {
            set
            {
                if (PanelGroupBag != null)
                {
                    ValuePropertyBag position = PanelGroupBag.GetProperty(StringTranslator.GetString("__AUTO__Position")) as ValuePropertyBag;
                    if (position != null)
                    {
                        position.IsSetVisibleByDefaultCondition = false;
                        position.Visible = value;
                    }

                }
            }
        }
        #endregion PanelGroupPositonIsVisible

        #region MaskImportMediaControlVisible
        private bool _isMaskImportMediaControlVisible = false;
        /// <summary>
        /// PropertyChanged is raised only when the value actually changes. The flag setters that
        /// follow work the same way, except IsShowCancelButton.
        /// </summary>
        public bool IsMaskImportMediaControlVisible
        {
            get => _isMaskImportMediaControlVisible;
            set
            {
                if (_isMaskImportMediaControlVisible != value)
                {
                    _isMaskImportMediaControlVisible = value;
                    OnPropertyChanged("IsMaskImportMediaControlVisible");
                }
            }
        }
        #endregion

        #region Invert checkbox
        private bool _isInvertMask = false;
        public bool IsInvertMask
        {
            get => _isInvertMask;
            set
            {
                if (_isInvertMask != value)
                {
                    _isInvertMask = value;
                    OnPropertyChanged("IsInvertMask");
                }
            }
        }
        #endregion

        #region auto advance checkbox
        private bool _isInAutoAdvanceMode = false;
        public bool IsInAutoAdvanceMode
        {
            get => _isInAutoAdvanceMode;
            set
            {
                if (_isInAutoAdvanceMode != value)
                {
                    _isInAutoAdvanceMode = value;
                    OnPropertyChanged("IsInAutoAdvanceMode");
                }
            }
        }

        #endregion


        #region CancelButton
        private bool _isShowCancelButton = false;
        /// <summary>
        /// Unlike the other flags, this one raises PropertyChanged on every set, even when the
        /// value does not change.
        /// </summary>
        public bool IsShowCancelButton
        {
            get => _isShowCancelButton;
            set
            {
                if (_isShowCancelButton != value)
                {
                    _isShowCancelButton = value;
                }
                OnPropertyChanged("IsShowCancelButton");
            }
        }
        #endregion

        /// <summary>
        /// The order matters: InitActiveProperty builds the wrappers, and SetActivePropertyValue
        /// returns early while they are still null.
        /// </summary>
        private void RefreshActive()
        {
            InitActiveProperty();
            SetActivePropertyValue();
        }

        /// <summary>
        /// Without an auto-advance property, the cancel button is hidden when keyframe change is
        /// enabled, and IsInAutoAdvanceMode is not touched. A ValuePropertyBool property reads its
        /// mode through GetIsAutoAdvanceProperty, and any other kind through
        /// GetMaskIsAutoAdvanceProperty.
        /// </summary>
        private void RefreshAutoAdvance()
        {
            ValuePropertyBase autoAdvanceProperty = GetAutoAdvanceProperty();
            if (autoAdvanceProperty == null)
            {
                if (EnableKeyframeChange)
                {
                    IsShowCancelButton = false;
                }
                return;
            }
            ValuePropertyBool autoAvancePropertyValueBool = autoAdvanceProperty as ValuePropertyBool;
            if (autoAvancePropertyValueBool == null)
            {
                IsInAutoAdvanceMode = GetMaskIsAutoAdvanceProperty();
            }
            else
            {
                IsInAutoAdvanceMode = GetIsAutoAdvanceProperty();
            }

            
        }

        /// <summary>
        /// Runs at most once per wrapper: it returns when the extended property already exists or
        /// no edit ID is set.
        /// </summary>
        private void InitActiveProperty()
        {
            if (_maskActiveExtendProperty != null || _curEditID == null) return;

            IEffect curSourceEffect = CurSourceEffect;
            IOperatorProperty maskOperatorProperty = GetMaskProperty();
            // The mask operator's duration is set to EffectDuration even when a later check makes
            // the method return without building anything.
            if (maskOperatorProperty != null)
                maskOperatorProperty.Duration = EffectDuration;
            IParameter activeParam = maskOperatorProperty?.GetParameter(OperatorIDs.MaskParameterID_Active);
            if (curSourceEffect == null || maskOperatorProperty == null || activeParam == null) return;

            // The bool property defaults to true and is wrapped with the live Active parameter.
            // Changes come back through OnExtendPropertyChanged, and both bindings are notified.
            _maskActiveProperty = new ValuePropertyBool(
                "MaskParameterID_Active",
                StringTranslator.GetString("MaskEditor.MaskShape.Active"),
                "",
                true,
                true,
                true,
                false,
                null,
                null,
                StringTranslator.GetString("MaskEditor.MaskShape.Active")) {Default = true};

            _maskActiveExtendProperty = new ExtendedParameterValueProperty(_maskActiveProperty, activeParam);
            _maskActiveExtendProperty.ChangeEvent += OnExtendPropertyChanged;

            OnPropertyChanged("MaskActiveExtendProperty");
            OnPropertyChanged("MaskActiveProperty");
        }

        /// <summary>
        /// Returns without changes unless both wrappers exist, the sequence is valid and an edit ID
        /// is set. With isPosChanged true, keyframe syncing is skipped and only the value, position
        /// and duration are updated.
        /// </summary>
        private void SetActivePropertyValue(bool isPosChanged = false)
        {
            if (_maskActiveProperty == null || _maskActiveExtendProperty == null || _seq == null || !_seq.Valid ||
                _curEditID == null)
                return;

            IEffect curSourceEffect = CurSourceEffect;
            IOperatorProperty maskOperatorProperty = GetMaskProperty();
            if (maskOperatorProperty != null)
                maskOperatorProperty.Duration = EffectDuration;
            IParameter activeParam = maskOperatorProperty?.GetParameter(EffectGuidParameterIDs.MaskParameterID_Active);
            if (curSourceEffect == null || maskOperatorProperty == null || activeParam == null) return;

            _maskActiveExtendProperty.KeyframesEnabled = activeParam.KeyframesEnabled;
            if (!isPosChanged)
            {
                // Keyframes are copied when the comparison reports a difference, and otherwise
                // they are only refreshed.
                if (!_maskActiveExtendProperty.CompareKeyframes(_maskActiveExtendProperty.Keyframes, activeParam.Keyframes))
                {//keyframe changed
                    _maskActiveExtendProperty.Keyframes = activeParam.Keyframes;
                }
                else
                {
                    _maskActiveExtendProperty.RefreshKeyframes();
                }
            }

            // _bSuppressNotify is true only while the value is being copied from the parameter.
            _bSuppressNotify = true;
            // The interpolated int at the effect position maps to true only when it is exactly 1.
            _maskActiveProperty.Value = (activeParam.InterpolatedValue(EffectPosition) as TypedParameterValue<int>).Value == 1;
            _bSuppressNotify = false;
            _maskActiveExtendProperty.Position = (double)EffectPosition;
            _maskActiveExtendProperty.Duration = (double)EffectDuration;
        }

        #region ShapeObjectParameter
        public IGenericPreviewModel MaskObjectSourcePreviewModel => _maskObjectSourcePreviewModel;
        #endregion

        #region IsMaskObjectSetContent
        private bool _isMaskObjectSetContent = false;
        public bool IsMaskObjectSetContent
        {
            get => _isMaskObjectSetContent;
            set
            {
                if (_isMaskObjectSetContent != value)
                {
                    _isMaskObjectSetContent = value;
                    OnPropertyChanged("IsMaskObjectSetContent");
                }
            }
        }
        #endregion

        #region IsObjectPreviewEnable
        private bool _isObjectPreviewEnable = false;
        public bool IsObjectPreviewEnable
        {
            get => _isObjectPreviewEnable;
            set
            {
                if (_isObjectPreviewEnable != value)
                {
                    _isObjectPreviewEnable = value;
                    OnPropertyChanged("IsObjectPreviewEnable");
                }
            }
        }
        #endregion

        #region SetObjectPreviewEnableCommand
        /// <summary>
        /// Made in the constructor; it toggles the object preview of this model.
        /// </summary>
        public ICommand SetObjectPreviewEnableCommand => _setObjectPreviewEnableCommand;

        public void SetObjectPreviewEnableCommandExecute(object Parameter)
        {
            IsObjectPreviewEnable = !IsObjectPreviewEnable;
        }
        #endregion

        #region Shape3DProperty
        /// <summary>
        /// Returns 0 for both ratios when there is no sequence or a clip side is zero. Otherwise
        /// the clip is fit inside the sequence with the smaller of the two scales, its scaled size
        /// is rounded to an even count, and that size is returned as a fraction of the sequence
        /// size.
        /// </summary>
        private void CalculationClipToSeq
        (
            double clipWidth,
            double clipHeight,
            ref double widthRatio,
            ref double heightRatio
        )
        {
            widthRatio = heightRatio = 0;

            if (_seq == null || clipWidth == 0 || clipHeight == 0)
                return;

            double sequenceWidth = 0;
            double sequenceHeight = 0;
            SequenceHelper.GetResolutionWidthAndHeight(_seq.As<IResolution>(), ref sequenceWidth, ref sequenceHeight);
            // A sequence height of 480 is treated as 486 in every ratio computed here.
            if (sequenceHeight == 480)
                sequenceHeight = 486;

            double widthScale = sequenceWidth / clipWidth;
            double heightScale = sequenceHeight / clipHeight;
            if (widthScale > heightScale)
                widthScale = heightScale;
            else
                heightScale = widthScale;
            // floor((x + 1) / 2) * 2 rounds to the nearest even count, with odd integers going up.
            // Example: sequence 1920x1080 and clip 720x480 give scales 2.667 and 2.25, so 2.25 is
            // used. The scaled width 1620 stays 1620, giving widthRatio 0.84375 and heightRatio 1.
            widthScale = Math.Floor((widthScale * clipWidth + 1) / 2) * 2 / clipWidth;
            heightScale = Math.Floor((heightScale * clipHeight + 1) / 2) * 2 / clipHeight;

            widthRatio = widthScale * clipWidth / sequenceWidth;
            heightRatio = heightScale * clipHeight / sequenceHeight;
        }
        /// <summary>
        /// Uses _position unless a non-NaN position is passed. Rows 0 and 1 of column 2 hold the
        /// width and height ratios of the sequence clip under that position. Rows 2 to 6 are filled
        /// only when mask object content is set and the panel source has a clip.
        /// </summary>
        public void RefreshMaskObjectParameter(double position = double.NaN)
        {
            if (_seq == null)
                return;
            double tmp = _position;
            if (!double.IsNaN(position))
                tmp = position;

            // Object Width/Height
            IBaseClip clip = null;
            double objectWidth = 0;
            double objectHeight = 0;
            double widthRatio = 0;
            double heightRatio = 0;
            // Reset
            MaskObjectParameter[0, 2] = 0;
            MaskObjectParameter[1, 2] = 0;

            // Get current position's video clip within the sequence
            for (uint i = _trackIndex; i < _seq.GetTrackCount(); ++i)
            {
                ITrack track = _seq.GetTrack(i);
                // Scanning starts at _trackIndex and stops after the first Normal track, whether
                // or not it had a clip at the position.
                if (track.GetTrackType() == TrackType.Normal)
                {
                    // Find clip within current position
                    uint clipCount = track.GetClipCount();
                    for (int j = 0; j < clipCount; ++j)
                    {
                        MTime clipRecIn = track.GetRecIn((uint)j);
                        MTime clipRecOut = clipRecIn + track.GetDuration((uint)j);

                        // The clip range is half-open: a clip whose out point equals the position
                        // does not match.
                        if (clipRecIn <= tmp && tmp < clipRecOut)
                        {
                            clip = track.GetClip((uint)j);
                            SequenceHelper.GetResolutionWidthAndHeight(clip.As<IResolution>(),
                                ref objectWidth, ref objectHeight);
                            CalculationClipToSeq(objectWidth, objectHeight, ref widthRatio,
                                ref heightRatio);
                            MaskObjectParameter[0, 2] = widthRatio;
                            MaskObjectParameter[1, 2] = heightRatio;
                            break;
                        }
                    }
                    break;
                }
            }

            // Without mask object content, only the two size ratios are refreshed.
            if (!IsMaskObjectSetContent)
                return; // Reset OK.

            IMaskPanelSource panelRect =
                GetMaskPanelSource(PanelShapeSelectType);
            clip = panelRect?.GetClip();
            if (clip == null)
                return;            // not find.

            SequenceHelper.GetResolutionWidthAndHeight(clip.As<IResolution>(),
                ref objectWidth, ref objectHeight);
            // These ratios belong to the panel's clip and replace the sequence clip's ratios in
            // the local variables. The scaling of rows 2 and 3 below uses them.
            CalculationClipToSeq(objectWidth, objectHeight, ref widthRatio, ref heightRatio);

            IOperatorProperty clipProp = Get3DProeprty();

            // Rows 2 to 6 (five rows) are interpolated from the 3D property at the chosen time,
            // with column 0 cast to the parameter id and column 1 passed as the third argument.
            for (int i = 2; i < 7; ++i)
            {
                MaskObjectParameter[i, 2] = clipProp.InterpolatePositions<double>(
                    (int)MaskObjectParameter[i, 0], tmp, MaskObjectParameter[i, 1]);
            }
            // Rows 2 and 3 are scaled by the panel clip's width and height ratios. Example: an
            // interpolated 100 with widthRatio 0.84375 becomes 84.375.
            MaskObjectParameter[2, 2] *= widthRatio;
            MaskObjectParameter[3, 2] *= heightRatio;
        }
        /// <summary>
        /// The content bag is rebuilt first. Then IsMaskObjectSetContent is decided before
        /// RefreshMaskObjectParameter runs, because that method reads the flag.
        /// </summary>
        private void RefreshMaskObject()
        {
            RefreshMaskObjectContentBag();

            IMaskPanelSource curPanelRectSource = GetMaskPanelSource(PanelShapeSelectType);
            IBaseClip clip = curPanelRectSource?.GetClip();
            IDbObject maskObjectDB = SequenceHelper.GetClipDbObject(clip);
            IDbObject previewModelDB = SequenceHelper.GetClipDbObject(MaskObjectSourcePreviewModel.Clip);

            // The flag is true when the preview already holds a database object, or when the panel
            // clip has one and the import type is Object.
            IsMaskObjectSetContent = previewModelDB != null ? true : 
                maskObjectDB != null && CurImportType == MaskImportType.Object ? true : false;

            RefreshMaskObjectParameter();

            if (previewModelDB == null && maskObjectDB == null || !IsMaskObjectSetContent)
                return;

            bool changed = true;
            // When both objects exist, the preview switches only if their record Guids differ, and
            // equal Guids count as unchanged.
            if (previewModelDB != null && maskObjectDB != null)
            {
                if (previewModelDB.Record.Guid != maskObjectDB.Record.Guid)
                    _maskObjectSourcePreviewModel.SetClip(maskObjectDB);
                else
                    changed = false;
            }
            else
            {
                // Otherwise the preview is given the panel's object, and the flag is recomputed
                // from what the preview holds afterwards.
                _maskObjectSourcePreviewModel.SetClip(maskObjectDB);
                previewModelDB = SequenceHelper.GetClipDbObject(MaskObjectSourcePreviewModel.Clip);
                IsMaskObjectSetContent = previewModelDB != null;
            }

            // Only a real change with a panel object positions the preview, enables it and expands
            // the content accordion.
            if (changed && maskObjectDB != null)
            {
                DbFileRecord clipFile = maskObjectDB.Record as DbFileRecord;
                if (maskObjectDB.Record != null
                    && maskObjectDB.Record.AssetType != AssetDbHelper.GetTypeId("Picture"))
                {
                    // Non-Picture assets start the preview 10 frame lengths in, clamped to one
                    // frame before the preview's duration. Example: if the duration is 5 frames,
                    // the position becomes 4 frames.
                    double previewPosition = FrameLength * 10;
                    if ((MTime)previewPosition >= _maskObjectSourcePreviewModel.Duration)
                        previewPosition = (double)(_maskObjectSourcePreviewModel.Duration - (MTime)FrameLength);
                    _maskObjectSourcePreviewModel.Position = (MTime)previewPosition;
                }

                IsObjectPreviewEnable = true;
                IsMaskObjectContentBagAccordionItemExpand = true;
            }
        }

        /// <summary>
        /// Null until RefreshMaskObjectContentBag has built the operator property bag.
        /// </summary>
        public ValuePropertyBag MaskObjectContentBag
        {
            get
            {
                OperatorPropertyBag bag = _shapeObjectOperatorProperty;
                if (bag != null)
                {
                    return bag.TheBag;
                }
                return null;
            }
        }

        public OperatorPropertyBag MaskObjectContentOperatorPropertyBag
            => _shapeObjectOperatorProperty;


        /// <summary>
        /// Does nothing, and sends no notification, when there is no 3D property. The first call
        /// builds the bag with absolute time points, subscribes OnShape3DPropertyChanged, expands
        /// keyframe rows and turns keyframing off on visible parameters. Later calls update the
        /// values in place and keep the subscription.
        /// </summary>
        private void RefreshMaskObjectContentBag()
        {
            IOperatorProperty maskObjectBagProperty = Get3DProeprty();
            if (maskObjectBagProperty == null)
                return;

            if (_shapeObjectOperatorProperty == null)
            {
                _shapeObjectOperatorProperty = new OperatorPropertyBag();
                _shapeObjectOperatorProperty.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE;
                _shapeObjectOperatorProperty.BagChanged += OnShape3DPropertyChanged;
                _shapeObjectOperatorBagProperty = maskObjectBagProperty;
                _shapeObjectOperatorProperty.InitBySubProp(
                    maskObjectBagProperty, 2, true, true);
                ValuePropertyBag maskObjectBag = _shapeObjectOperatorProperty.TheBag;
                if (maskObjectBag != null)
                {
                    SetValuePropertyKeyframeExpand(maskObjectBag, true);
                    SetValuePropertyKeyframeEnabled(maskObjectBag, false);
                }
            }
            else
            {
                _shapeObjectOperatorBagProperty = maskObjectBagProperty;
                _shapeObjectOperatorProperty.UpdateValues(maskObjectBagProperty, true);
            }

            OnPropertyChanged("MaskObjectContentBag");
        }
        #endregion

        #region MaskObjectContentBagAccordionItemExpand
        private bool _isMaskObjectContentBagAccordionItemExpand = false;
        public bool IsMaskObjectContentBagAccordionItemExpand
        {
            get => _isMaskObjectContentBagAccordionItemExpand;
            set
            {
                if (_isMaskObjectContentBagAccordionItemExpand != value)
                {
                    _isMaskObjectContentBagAccordionItemExpand = value;
                    OnPropertyChanged("IsMaskObjectContentBagAccordionItemExpand");
                }
            }
        }
        #endregion

        #region PanelMaskBagAccordionItemExpand
        private bool _isPanelMaskBagAccordionItemExpand = false;
        public bool IsPanelMaskBagAccordionItemExpand
        {
            get => _isPanelMaskBagAccordionItemExpand;
            set
            {
                if (_isPanelMaskBagAccordionItemExpand != value)
                {
                    _isPanelMaskBagAccordionItemExpand = value;
                    OnPropertyChanged("IsPanelMaskBagAccordionItemExpand");
                }
            }
        }

        /// <summary>
        /// The brush is picked by the expand state from application resources. FindResource throws
        /// when a key is missing.
        /// </summary>
        public SolidColorBrush PanelMaskGroupAccordionTextColor
        {
            get
            {
                if (IsPanelMaskBagAccordionItemExpand)
                    return Application.Current.FindResource("Skin02_PanelMaskGroupAccordion_Expanded_TextBlockBrush") as SolidColorBrush;
                else
                    return Application.Current.FindResource("Skin02_PanelMaskGroupAccordion_NotExpanded_TextBlockBrush") as SolidColorBrush;
            }
        }
        #endregion

        #region CurImportType
        /// <summary>
        /// Null counts as neither Shape nor Object, so adding a source takes the add or replace
        /// path and the mask object is not marked as set.
        /// </summary>
        public MaskImportType? CurImportType
        {
            get;
            set;
        }
        /// <summary>
        /// Only the first selected database object is used. Nothing happens when the selection is
        /// null or empty.
        /// </summary>
        public void ApplySelectedDbObjectIntoMaskObject()
        {
            if (M_EffectLib.SelectedDbObjects == null || M_EffectLib.SelectedDbObjects.Count < 1)
                return;

            IDbObject dbo = M_EffectLib.SelectedDbObjects[0];
            AddShapePanelSourceImpl(dbo);
        }
        #endregion

        #region Mask Object InOut
        /// <summary>
        /// Both ref arguments keep their incoming values when there is no asset panel source.
        /// </summary>
        public void GetMaskObjectMarkInOut(ref MTime markIn, ref MTime markOut)
        {
            IMaskPanelSource panelAssetSource = GetMaskPanelSource(PanelAssetType);
            if (panelAssetSource == null) return;
            markIn = panelAssetSource.MarkIn;
            markOut = panelAssetSource.MarkOut;
        }
        #endregion
    }
}
