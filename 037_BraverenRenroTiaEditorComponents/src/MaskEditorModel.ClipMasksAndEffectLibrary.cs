/*
 * Keeps the mask editor's view state in step with the timeline sequence. It switches 3D preview,
 * decides whether a clip mask can be created, and rebuilds the clip-mask list for the one selected
 * clip. It also maps the mask and background ("Mat") function lists onto the effects held by the
 * current panel source, and turns a list choice into commands run on
 * TimelineModel.CommandSequence. The effect-library part builds filter categories and shows the
 * name and description of the hovered item or chosen category. It also routes executed library
 * items to effect, panel-source or shape-source adding, based on the current tab and which library
 * is visible. Most selection checks scan every track and clip of _seq, and results reach bindings
 * through OnPropertyChanged with property names.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region EnableQuad
        public bool IsEnable3DPreview
        {
            get { return _isEnable3DPreview; }
            set
            {
                // Nothing runs when the value is unchanged. The field is stored before the refresh
                // calls so that they already see the new state.
                if (_isEnable3DPreview != value)
                {
                    _isEnable3DPreview = value;

                    // Any change of preview mode drops the current panel-source library choice and
                    // reapplies the filter for None before the mask and editor refreshes.
                    CurPanelSourceType = PanelSourceLibraryState.None;
                    SetPanelSourceLibraryFilter(CurPanelSourceType);
                    RefreshMaskEnable();
                    RefreshEditor(false);
                    // Turning preview off switches the orientation and position 3D tool buttons
                    // off. Turning it on ends import-object editing, which is why
                    // IsEditImportObject is among the names raised below.
                    if (!_isEnable3DPreview)
                    {
                        Set3DToolState(OperatorIDs.Mask3DParameterID_OrientationButton, false);
                        Set3DToolState(OperatorIDs.Mask3DParameterID_PositionButton, false);
                        OnPropertyChanged("StateFalse");
                    }
                    else
                    {
                        if (_isEditImportObject)
                        {
                            _isEditImportObject = false;
                        }
                    }
                    RefreshEditorPosition();
                    OnPropertyChanged("CurMaskTab");
                    OnPropertyChanged("IsShowPage");
                    OnPropertyChanged("IsNoParameterVis");
                    OnPropertyChanged("IsEnable3DPreview");
                    OnPropertyChanged("IsEditImportObject");
                    OnPropertyChanged("IsMaskToolsVis");
                }
            }
        }
        #endregion

        #region CreateClipMask
        public bool CreateClipMaskButtonEnable
        {
            get { return _createClipMaskButtonEnable; }
            set
            {
                if (_createClipMaskButtonEnable != value)
                {
                    _createClipMaskButtonEnable = value;
                    OnPropertyChanged("CreateClipMaskButtonEnable");
                }
            }
        }

        /// <summary>
        /// Maps the NullReferenceException that IsCreateClipMaskEnable throws when there is no
        /// Sequence to false. Any other null dereference inside the check also ends up as false.
        /// </summary>
        public bool CanCreateClipMask()
        {
            try
            {
                return IsCreateClipMaskEnable();
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts selected clips across every track. The video and picture flags are overwritten
        /// for each selected clip, so they describe the last one found, which is the only one
        /// whenever the count is 1. Example: one selected picture clip gives true; a video clip
        /// plus any other selected clip gives a count of 2 and false.
        /// </summary>
        bool IsCreateClipMaskEnable()
        {
            if (Sequence == null)
            {
                throw new NullReferenceException();
            }

            int selectedClipCount = 0;
            bool isVideoClip = false;
            bool isPictureClip = false;
            for (uint trackIndex = 0; trackIndex < Sequence.GetTrackCount(); trackIndex++)
            {
                var track = Sequence.GetTrack(trackIndex);
                for (uint clipIndex = 0; clipIndex < track.GetClipCount(); clipIndex++)
                {
                    if (track.IsSelected(clipIndex))
                    {
                        selectedClipCount++;
                        isVideoClip = SequenceHelper.IsVideoClip(track.GetClip(clipIndex));
                        isPictureClip = SequenceHelper.IsPictureClip(track.GetClip(clipIndex));
                    }
                }
            }
            return (selectedClipCount == 1) && (isVideoClip || isPictureClip);
        }

        bool IsSelectedClipVideo()
        {
            return true;
        }
        #endregion
        #region ClipMaskList
        /// <summary>
        /// Returns the current field instance. RefreshClipMaskList replaces that instance, so
        /// bindings learn of a new list through the ClipMaskList notification rather than through
        /// collection-change events.
        /// </summary>
        public ObservableCollection<IClipMaskItemModel> ClipMaskList
        {
            get
            {
                return _clipMaskList;
            }
        }

        public bool DisplayClipMaskEdit
        {
            get
            {
                return _clipMaskList.Count > 0;
            }
        }

        /// <summary>
        /// Builds item models for the masks of the single selected clip. With several clips
        /// selected it returns an empty collection. With none selected it is also empty, because
        /// GetSelectedClipMaskCollection then returns null.
        /// </summary>
        ObservableCollection<IClipMaskItemModel> GetCureSelectClipMaskCollection()
        {
            ObservableCollection<IClipMaskItemModel> ocmItemModels = new ObservableCollection<IClipMaskItemModel>();
            uint trackIndex, clipIndex;
            GetSelectedTrackIndexAndClipIndex(out trackIndex, out clipIndex);
            if (!IsSingleClipSelected())
            {
                return ocmItemModels;
            }
            IClipMaskCollection clipMaskCollection = GetSelectedClipMaskCollection();
            if (clipMaskCollection != null)
            {
                for (int i = 0; i < clipMaskCollection.Count; i++)
                {
                    var clipMaskItem = clipMaskCollection[i];
                    // Inserting at 0 reverses the order: masks 0, 1, 2 become list entries 2, 1,
                    // 0. Each model keeps its collection index i, so list position and mask index
                    // differ, and GetSelectedClipMaskListIndex must search by Index.
                    ocmItemModels.Insert(0, new ClipMaskItemModel(TimelineModel, clipIndex, trackIndex, clipMaskItem, (uint)i, (uint)clipMaskCollection.GetClipMaskNameIndex(i), this));
                }
            }          
            return ocmItemModels;
        }

        /// <summary>
        /// Scans tracks and then clips, overwriting on each hit, so the outputs name the last
        /// selected clip. With no selection or an invalid document or sequence, both stay 0, the
        /// same values as clip 0 on track 0.
        /// </summary>
        public void GetSelectedTrackIndexAndClipIndex(out uint TrackIndex, out uint ClipIndex)
        {
            TrackIndex = 0;
            ClipIndex = 0;
            if ((_doc == null) || !_doc.IsValid || !_seq.Valid)
            {
                return;
            }
            for (uint trackNumber = 0; trackNumber < _seq.GetTrackCount(); trackNumber++)
            {
                var track = _seq.GetTrack(trackNumber);
                for (uint clipNumber = 0; clipNumber < track.GetClipCount(); clipNumber++)
                {
                    if (track.IsSelected(clipNumber))
                    {
                        TrackIndex = trackNumber;
                        ClipIndex = clipNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mask collection of the first selected clip found. It returns null for an
        /// invalid document or sequence, or when nothing is selected. Callers check
        /// IsSingleClipSelected, so the first selected clip is also the only one.
        /// </summary>
        IClipMaskCollection GetSelectedClipMaskCollection()
        {
            if ((_doc == null) || !_doc.IsValid || !_seq.Valid)
            {
                return null;
            }
            for (uint trackNumber = 0; trackNumber < _seq.GetTrackCount(); trackNumber++)
            {
                var track = _seq.GetTrack(trackNumber);
                for (uint clipNumber = 0; clipNumber < track.GetClipCount(); clipNumber++)
                {
                    if (track.IsSelected(clipNumber))
                    {
                        return track.GetClipMaskEffects(clipNumber);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops as soon as a second selected clip is counted. No selection still returns true;
        /// callers then get null from GetSelectedClipMaskCollection and build an empty list.
        /// </summary>
        bool IsSingleClipSelected()
        {
            if ((_doc == null) || !_doc.IsValid || !_seq.Valid)
            {
                return false;
            }
            int selectedClipCount = 0;
            for (uint trackNumber = 0; trackNumber < _seq.GetTrackCount(); trackNumber++)
            {
                var track = _seq.GetTrack(trackNumber);
                for (uint clipNumber = 0; clipNumber < track.GetClipCount(); clipNumber++)
                {
                    if (track.IsSelected(clipNumber))
                    {
                        selectedClipCount++;
                    }
                    if (selectedClipCount > 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        void RefreshClipMaskList()
        {
            // The list is rebuilt only on the Create tab, which shows it; on other tabs it keeps
            // its former contents.
            if (CurMaskTab != CurMaskTabType.Create)
            {
                return;
            }
            // With no valid document or sequence, the existing list is cleared in place. Both
            // notifications are still raised so DisplayClipMaskEdit reads false.
            if ((_doc == null) || !_doc.IsValid || !_seq.Valid)
            {
                _clipMaskList.Clear();
                OnPropertyChanged("DisplayClipMaskEdit");
                OnPropertyChanged("ClipMaskList");
                return;
            }
            else
            {
                _clipMaskList = GetCureSelectClipMaskCollection();
                OnPropertyChanged("DisplayClipMaskEdit");
                OnPropertyChanged("ClipMaskList");
            }
        }

        /// <summary>
        /// True only when a track exists at TrackIndex and its type is Normal; a missing track
        /// gives false.
        /// </summary>
        public bool IsClipMask
        {
            get
            {
                ITrack track = _seq.GetTrack(TrackIndex);
                if (track == null)
                {
                    return false;
                }
                return track.GetTrackType() == TrackType.Normal;
            }
        }

        /// <summary>
        /// Converts the selected mask's collection index into its position in ClipMaskList.
        /// UInt32.MaxValue from the collection means no mask is selected and gives -1, as does an
        /// index with no matching list entry. Example: with three masks and mask 0 selected, the
        /// reversed list holds 2, 1, 0, so the result is 2.
        /// </summary>
        public int GetSelectedClipMaskListIndex()
        {
            if (IsClipMask)
            {
                ITrack track = _seq.GetTrack(TrackIndex);
                IClipMaskCollection clipMaskItemCollection = track.GetClipMaskEffects(ClipIndex);
                if (clipMaskItemCollection != null)
                {
                    uint clipMaskItemIndex = clipMaskItemCollection.GetSelectedClipMaskIndex();
                    if (clipMaskItemIndex == UInt32.MaxValue)
                    {
                        return -1;
                    }
                    for (int i = 0; i < ClipMaskList.Count; i++)
                    {
                        if (ClipMaskList[i].Index == clipMaskItemIndex)
                        {
                            return i;
                        }
                    }
                }
            }            
            return -1;
        }

        #endregion   
        #region  EffectMask
        public EffectModel ToMaskFilterEditor
        {
            get
            {
                return _toMaskFilterEditor;
            }
        }

        public EffectModel BgMaskFilterEditor
        {
            get
            {
                return _bgMaskFilterEditor;
            }
        }

        /// <summary>
        /// Entries are matched by Index against the int value of parameter 0 of the mask function
        /// or filter effect. MatFunDetails plays the same role for the background side.
        /// </summary>
        public ObservableCollection<MaskEffectStruct> MaskFunDetails
        {
            get { return _MaskFunDetails; }
        }

        public ObservableCollection<MaskEffectStruct> MatFunDetails
        {
            get { return _matFunDetails; }
        }
        //from mask to;
        public int MaskFunIndex
        {
            // Gives the list position of the current mask choice. For function type 0 using the
            // operator at position 0 of _MaskNewFunctionIDArray, and for filter type 1, parameter
            // 0 at time 0 is looked up in MaskFunDetails by Index. Any other function operator
            // returns its array position plus OldMaskFunCnt; position 3 gives 3 + 9 = 12. No
            // source, or a type other than 0 or 1, gives 0.
            get
            {
                IEffectSource Edit = _source == null ? null : _source.As<IEffectSource>();
                if (Edit == null)
                    return 0;

                IEffect Effect = null;
                switch (MaskFunTypeIndex)
                {
                    case 0:
                        Effect = Edit.GetMaskFunction();
                        break;
                    case 1:
                        Effect = Edit.GetMaskFilter();
                        break;
                    default:
                        return 0;
                }

                var prop = Effect.GetProperty(Effect.Categories);
                int index = _MaskNewFunctionIDArray.IndexOf(prop.ID);
                if (0 == index || MaskFunTypeIndex == 1)
                {
                    TypedParameterValue<int> iValue = prop.GetParameter(0).InterpolatedValue(0) as TypedParameterValue<int>;
                    var item = MaskFunDetails.First((i) => { return i.Index == iValue.Value; });
                    return MaskFunDetails.IndexOf(item);
                }
                else
                    return index + OldMaskFunCnt;
            }

            // -1 is ignored, so clearing the list selection changes no effect. The value is
            // compared with a freshly computed index, so choosing the current entry sends no
            // command; false selects the mask side.
            set
            {
                if (value == -1)
                    return;
                if (MaskFunIndex != value)
                    SetFunIndex(value, false);
            }
        }

        public int MaskFunTypeIndex
        {
            get
            {
                // The source's FunctionType as an int, or -1 without a source. MaskFunIndex
                // handles 0 as function and 1 as filter.
                IEffectSource Edit = _source == null ? null : _source.As<IEffectSource>();
                return Edit != null
                    ? (int)Edit.FunctionType
                    : -1;
            }

            // Goes through the SetFunType command; the getter then reads the type back from the
            // source.
            set
            {
                if (MaskFunTypeIndex != value)
                    SetFunType(value, false);
            }
        }

        // from bg to
        public int MatFunIndex
        {
            // Same mapping as MaskFunIndex for the background side, using the mat function or
            // background mask filter together with MatFunTypeIndex and MatFunDetails.
            get
            {
                IEffectSource Edit = _source == null ? null : _source.As<IEffectSource>();
                if (Edit == null)
                    return 0;

                IEffect Effect = null;
                switch (MatFunTypeIndex)
                {
                    case 0:
                        Effect = Edit.GetMaskMatFunction();
                        break;
                    case 1:
                        Effect = Edit.GetBgMaskFilter();
                        break;
                    default:
                        return 0;
                }
                var prop = Effect.GetProperty(Effect.Categories);

                int index = _MaskNewFunctionIDArray.IndexOf(prop.ID);
                if (0 == index || MatFunTypeIndex == 1)
                {
                    TypedParameterValue<int> iValue = prop.GetParameter(0).InterpolatedValue(0) as TypedParameterValue<int>;
                    var item = MatFunDetails.First((i) => { return i.Index == iValue.Value; });
                    return MatFunDetails.IndexOf(item);
                }
                else
                    return index + OldMaskFunCnt;
            }

            set
            {
                if (value == -1)
                    return;
                if (MatFunIndex != value)
                    SetFunIndex(value, true);
            }
        }

        public int MatFunTypeIndex
        {
            get
            {
                IEffectSource Edit = _source == null ? null : _source.As<IEffectSource>();
                return Edit != null
                    ? (int)Edit.MatFunctionType
                    : -1;
            }

            set
            {
                if (MatFunTypeIndex != value)
                    SetFunType(value, true);
            }
        }

        /// <summary>
        /// Offset between list positions served by the details lists and positions mapped onto
        /// _MaskNewFunctionIDArray. SetFunIndex treats positions above it as new-function entries.
        /// </summary>
        int OldMaskFunCnt
        {
            get { return 9; }
        }

        int NewMaskFunCnt
        {
            get { return _MaskNewFunctionIDArray.Count; }
        }
        /// <summary>
        /// Turns a list position into one index range in which Mat positions follow all mask
        /// positions. Example with four new functions: position 12 gives 3 for the mask side and 3
        /// + 4 = 7 for Mat. Positions up to OldMaskFunCnt give 0, or 4 for Mat.
        /// </summary>
        int CalcNewFunIndex(bool isMat, int index)
        {
            int funIndex = index > OldMaskFunCnt ? index - OldMaskFunCnt : 0;
            if (isMat)
                funIndex += NewMaskFunCnt;
            return funIndex;
        }

        /// <summary>
        /// Has two paths. A position above OldMaskFunCnt with function type 0 swaps the function
        /// operator for a new-function entry through one IMaskFunctionCommand. Any other choice
        /// writes the details entry's Index into parameter 0 of the function or filter effect. It
        /// first switches a function back to new-function entry 0 if it currently uses a later one.
        /// </summary>
        private void SetFunIndex(int index, bool isMat)
        {
            IEffectSource Edit = _source == null ? null : _source.As<IEffectSource>();
            if (Edit == null)
                return;

            int type = isMat ? MatFunTypeIndex : MaskFunTypeIndex;
            int type2 = 3080;
            var helper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> interpolationList = new List<OperatorInterpolationAction>();

            {
                // This keyframe is used only by ModifyOperator on the first path. It sets
                // parameter type2 to 1 at _position, as relative time, with hold interpolation.
                OperatorInterpolationAction interpolation = new OperatorInterpolationAction();
                interpolation = new OperatorInterpolationAction();
                interpolation.type = OperatorInterpolationActionType.AddKeyframe;
                interpolation.ParameterID = type2;
                interpolation.key = new Keyframe(
                    new ParameterPoint((ParameterValue)new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(1)), new MTime(_position))
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                    },
                    null,
                    InterpolationTypes.hold,
                    TimeInterpolation.kTimeInterpolationOff);
                interpolationList.Add(interpolation);
            }

            // Example: setting MaskFunIndex to 12 with function type 0 while the current operator
            // sits at array position 0 gives FromIndex 0, target _MaskNewFunctionIDArray[3], and
            // ToIndex 3.
            if (index > OldMaskFunCnt && type == 0)
            {
                IEffect Effect = isMat ? Edit.GetMaskMatFunction() : Edit.GetMaskFunction();
                var prop = Effect.GetProperty(Effect.Categories);
                int index2 = _MaskNewFunctionIDArray.IndexOf(prop.ID);

                OperatorId id = _MaskNewFunctionIDArray[index - OldMaskFunCnt];
                prop = helper.GetOperatorByID(id);
                var prop2 = helper.ModifyOperator(prop, interpolationList.ToArray(), MTime.Zero);

                var cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                var maskFunctionCommand = cmdRegistry.CreateCommand<IMaskFunctionCommand>();
                maskFunctionCommand.SetSequence(Sequence.ObjectId);
                // Mat indexes are shifted by NewMaskFunCnt, matching the shared range built by
                // CalcNewFunIndex.
                maskFunctionCommand.FromIndex = isMat ? index2 + NewMaskFunCnt : index2;
                maskFunctionCommand.ToIndex = CalcNewFunIndex(isMat, index);
                maskFunctionCommand.MaskFunType = isMat ? 1 : 0;
                maskFunctionCommand.TrackIndex = TrackIndex;
                maskFunctionCommand.ClipIndex = ClipIndex;
                // A list position from GetSelectedClipMaskListIndex, not a collection index; it is
                // -1 when no mask is selected.
                maskFunctionCommand.ClipMaskIndex = GetSelectedClipMaskListIndex();
                maskFunctionCommand.OperatorProperty = prop2;
                maskFunctionCommand.Simulate = false;
                maskFunctionCommand.SetEditMode(SequenceEditMode.kEditAttachMode);
                TimelineModel.CommandSequence.Execute(maskFunctionCommand);
            }
            else
            {
                var cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                {
                    IEffect Effect = null;
                    int index2 = 0;
                    // index2 stays 0 for the filter type, so the switch-back command below can
                    // only run for the function type.
                    if (type == 0)
                    {
                        Effect = isMat ? Edit.GetMaskMatFunction() : Edit.GetMaskFunction();
                        var prop = Effect.GetProperty(Effect.Categories);
                        index2 = _MaskNewFunctionIDArray.IndexOf(prop.ID);
                    }

                    // index has to be a valid position in the chosen details list, or the indexer
                    // throws.
                    int intItm = isMat ? MatFunDetails[index].Index : MaskFunDetails[index].Index;

                    // When the function uses a new-function entry other than the first, it is
                    // first switched to entry 0 as a subcommand, with an unmodified operator
                    // property. Entry 0 is the one whose parameter 0 MaskFunIndex reads through
                    // the details list.
                    if (index2 > 0 && type == 0)
                    {
                        OperatorId id2 = _MaskNewFunctionIDArray[0];
                        var prop = helper.GetOperatorByID(id2);

                        var maskFunctionCommand = cmdRegistry.CreateCommand<IMaskFunctionCommand>();
                        maskFunctionCommand.SetSequence(Sequence.ObjectId);
                        maskFunctionCommand.FromIndex = isMat ? index2 + NewMaskFunCnt : index2;
                        maskFunctionCommand.ToIndex = CalcNewFunIndex(isMat, index);
                        maskFunctionCommand.MaskFunType = isMat ? 1 : 0;
                        maskFunctionCommand.TrackIndex = TrackIndex;
                        maskFunctionCommand.ClipIndex = ClipIndex;
                        maskFunctionCommand.ClipMaskIndex = GetSelectedClipMaskListIndex();
                        maskFunctionCommand.OperatorProperty = prop;
                        maskFunctionCommand.Simulate = false;
                        maskFunctionCommand.Subcommand = true;
                        maskFunctionCommand.SetEditMode(SequenceEditMode.kEditAttachMode);
                        TimelineModel.CommandSequence.Execute(maskFunctionCommand);
                    }

                    // The effect is fetched again after the possible switch command, so the
                    // keyframe goes to the effect the source holds at this point. A type other
                    // than 0 or 1 returns without writing a keyframe.
                    switch (type)
                    {
                        case 0:
                            Effect = isMat ? Edit.GetMaskMatFunction() : Edit.GetMaskFunction();                            
                            break;
                        case 1:
                            Effect = isMat ? Edit.GetBgMaskFilter() : Edit.GetMaskFilter();
                            break;
                        default:
                            return;
                    }
                    var interpolation = new OperatorInterpolationAction();
                    interpolation = new OperatorInterpolationAction();
                    interpolation.type = OperatorInterpolationActionType.AddKeyframe;
                    interpolation.ParameterID = 0;
                    // A single linear keyframe at time 0 sets parameter 0 to the chosen details
                    // Index, which is the exact point MaskFunIndex reads. Example: picking
                    // position 2 whose entry has Index 5 writes 5, and the getter finds that entry
                    // and returns 2.
                    interpolation.key = new Keyframe(
                        new ParameterPoint((ParameterValue)new TypedParameterValue<int>(ParameterType.Int32, intItm), new MTime(0.0)),
                        null,
                        InterpolationTypes.kLinear,
                        TimeInterpolation.kTimeInterpolationOff);
                    var iActions = new OperatorInterpolationAction[] { interpolation };
                    var Command = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
                    Command.EffectId = Effect.ObjectId;
                    Command.SetActions(iActions);
                    // Keys within one frame length snap together. Keyframes are not synced, and
                    // the current EffectDuration is passed along.
                    Command.KeySnapTolerance = (MTime)FrameLength;
                    Command.Simulate = false;
                    Command.SyncKeyframes = false;
                    Command.EffectDuration = EffectDuration;
                    TimelineModel.CommandSequence.Execute(Command);
                }
            }
        }

        /// <summary>
        /// Changes the function type of the mask side, or of the background side when isMat is
        /// true, through a panel-source command on Source.ObjectId. MaskFunIndex and MatFunIndex
        /// then read the other effect.
        /// </summary>
        void SetFunType(int type, bool isMat)
        {
            var cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            var panelSourceCommand = cmdRegistry.CreateCommand<ISequencePanelSourceCommand_SetFunctionType>();
            panelSourceCommand.SetFilterSourceID(Source.ObjectId);
            panelSourceCommand.FunctionType = type;
            panelSourceCommand.IsToMat = isMat;
            TimelineModel.CommandSequence.Execute(panelSourceCommand);
        }
        #endregion

        public FxCategoriesCollection Categories
        {
            get { return _Categories; }
            // Compares by reference. RebuildFxCategories assigns a new collection each time, so a
            // rebuild always raises the notification.
            set
            {
                if (_Categories != value)
                {
                    _Categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

        public String CurretEffectName
        {
            get { return this._CurretEffectName; }
            // Raises the notification even when the value is unchanged, so clearing and then
            // setting in ResetEffectDescription updates bindings each time.
            set
            {
                this._CurretEffectName = value;

                OnPropertyChanged("CurretEffectName");
            }
        }
        public String CurretEffectDescription
        {
            get { return this._CurretEffectDescription; }
            set
            {
                this._CurretEffectDescription = value;

                OnPropertyChanged("CurretEffectDescription");
            }
        }

        public System.Windows.Input.ICommand SelectCategoryCommand
        {
            get { return this._SelectCategoryCommand; }
        }

        public System.Windows.Input.ICommand DeleteEffectCommand
        {
            get
            {
                return _DeleteEffectCommand;
            }
        }
        protected void DeleteEffectCommandExecute(object Parameter)
        {
        }
        public bool ShowEffectLibrary
        {
            get
            {
                // Visible only on the Effect tab with IsEffectAssetEnable set, at least one record
                // in the view, and a non-null search pattern. AddShapePanelSourceImpl uses this to
                // decide whether Filter items are accepted.
                if (CurMaskTab == CurMaskTabType.Effect && IsEffectAssetEnable)
                {
                    var isVisable = M_EffectLib.AssetRecordView.Count > 0 && M_EffectLib.CurrentViewFilter.SearchPattern != null;
                    return isVisable;
                }
                return false;
            }
        }

        public virtual void SelectCategoryCommandExecute(object Parameter)
        {
            // Without categories nothing happens. Otherwise the subcategory is toggled and the
            // library is filtered to the resulting selection. The parameter is stored as the
            // current category before ResetEffectDescription, which reads it; a non-string
            // parameter stores null and leaves the text empty.
            if (Categories == null)
            {
                return;
            }
            Categories.ToggleSubCategory(Parameter as string);

            SetFXLibraryFilter(Categories.SelectedSubCategory);
            _CurrentCategory = Parameter as string;
            ResetEffectDescription();
        }

        /// <summary>
        /// 重置效果器说明
        /// </summary>
        private void ResetEffectDescription()
        {
            // Clears both texts first, so an unknown or empty category leaves them empty.
            // FxCategoriesList entries hold the name at 0 and an optional description at 1. The
            // my-compositions entry holds the name at 0 and a description at 3 when it has more
            // than three items. The first match wins.
            CurretEffectName = string.Empty;
            CurretEffectDescription = string.Empty;

            ArrayList annoCategories = this.FxCategoriesList;

            if (!string.IsNullOrEmpty(_CurrentCategory))
            {
                if (annoCategories != null)
                {
                    foreach (ArrayList list in annoCategories)
                    {
                        if (list[0] as string == _CurrentCategory)
                        {
                            // name                           
                            CurretEffectName = list[0] as string;

                            if (list.Count > 1)
                            {
                                // description
                                CurretEffectDescription = list[1] as string;
                            }
                            return;
                        }
                    }
                }

                if (FxCategoriesMyEffectCompositions != null && FxCategoriesMyEffectCompositions[0] as string == _CurrentCategory)
                {
                    CurretEffectName = FxCategoriesMyEffectCompositions[0] as string;
                    if (FxCategoriesMyEffectCompositions.Count > 3)
                    {
                        CurretEffectDescription = FxCategoriesMyEffectCompositions[3] as string;
                    }
                    return;
                }
            }
        }

        public void RebuildFxCategories()
        {
            // Builds filter categories from FxCategoriesList and FxCategoriesAddon, with
            // SelectCategoryCommand as each category's command. The my-compositions category is
            // added before assignment so bindings receive the complete collection.
            uint fxType = AssetDbHelper.GetTypeId("Filter");
            FxCategoriesCollection Cats = FxCategoriesCollection.GetCategories(DbEffectTypeFlags.UseAsFilter, fxType, SelectCategoryCommand, FxCategoriesList, FxCategoriesAddon);

            Cats.AddMyEffectCompositionsCategory(FxCategoriesMyEffectCompositions);
            Categories = Cats;
        }

        public void OnEffectLibMouseLeave()
        {
            // When the pointer leaves the library, the text goes back from the hovered item to the
            // chosen category.
            ResetEffectDescription();
        }

        private void EffectsLibrary_BrowserItemTapped(object sender, BrowserItemTappedEventArgs e)
        {
        }

        private void EffectsLibrary_RefreshEffectDescript(IDbObject dbo)
        {
            // A sub-record is resolved to its parent fx record. The name and description come from
            // the effect manager, keyed by the engine, effect and UI guids. If any step yields
            // nothing, the category text is restored.
            DbFxRecord fxRecord = dbo.Record as DbFxRecord;
            if (fxRecord == null)
            {
                DbSubRecord subRecord = dbo.Record as DbSubRecord;
                if (subRecord != null)
                {
                    fxRecord = subRecord.SuperRecord as DbFxRecord;
                }
            }

            bool descriptUpdated = false;
            if (fxRecord != null)
            {
                var id = new OperatorId(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid);
                IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
                if (effectManager != null)
                {
                    IOperatorTypeDescription operatorTypeDescription = effectManager.GetOperatorTypeDescription(id);
                    if (operatorTypeDescription != null)
                    {
                        CurretEffectName = operatorTypeDescription.name;
                        CurretEffectDescription = operatorTypeDescription.description;
                        descriptUpdated = true;
                    }
                }
            }

            if (!descriptUpdated)
            {
                ResetEffectDescription();
            }
        }

        private void EffectsLibrary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to hover changes; UInt32.MaxValue means nothing is hovered and leaves
            // the text as it is. Filter items update only on the Effect tab and video or picture
            // items only on the Content tab; other combinations are ignored.
            if (e.PropertyName == "HoverRecord")
            {
                IMediaLibraryModel tempLib = sender as IMediaLibraryModel;
                uint itemIndex = tempLib.HoverRecord;
                if (itemIndex != UInt32.MaxValue)
                {
                    IDbObject currDbo = tempLib.GetDbObject(itemIndex);
                    if (currDbo.Record.AssetType == AssetDbHelper.GetTypeId("Filter") && CurMaskTab == CurMaskTabType.Effect)
                    {
                        EffectsLibrary_RefreshEffectDescript(currDbo);
                    }
                    else if (currDbo.Record.AssetType == AssetDbHelper.GetTypeId("Video") && CurMaskTab == CurMaskTabType.Content)
                    {
                        EffectsLibrary_RefreshVideoDescript(currDbo);
                    }
                    else if (currDbo.Record.AssetType == AssetDbHelper.GetTypeId("Picture") && CurMaskTab == CurMaskTabType.Content)
                    {
                        EffectsLibrary_RefreshVideoDescript(currDbo);
                    }
                }
            }
        }

        private void EffectsLibrary_BrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            // A null or empty list is ignored; only the first executed object is added.
            if (e.ExecutedDbObjects == null || e.ExecutedDbObjects.Count < 1)
            {
                return;
            }

            IDbObject item = e.ExecutedDbObjects[0];
            AddShapePanelSourceImpl(item);
        }

        private void AddShapePanelSourceImpl(IDbObject dbo)
        {
            if (dbo == null)
            {
                return;
            }

            // While either library is visible, Filter items need ShowEffectLibrary, and Video,
            // Picture and MovieProject items need ShowPanelAssetLibrary. Example: a Video item
            // while only the effect library shows matches nothing and is dropped, since the Shape
            // branch is skipped. With neither library visible, only video or picture items on the
            // Shape tab are added, as shape sources.
            var type = dbo.Record.AssetType;
            if (ShowEffectLibrary || ShowPanelAssetLibrary)
            {
                if (type == AssetDbHelper.GetTypeId("Filter") && ShowEffectLibrary)
                {
                    //fx
                    AddEffectImpl(dbo, true);
                    return;
                }
                else if (type == AssetDbHelper.GetTypeId("Video") && ShowPanelAssetLibrary)
                {
                    //V
                    AddPanelSourceImpl(dbo, true);
                    return;
                }
                else if (type == AssetDbHelper.GetTypeId("Picture") && ShowPanelAssetLibrary)
                {
                    //P
                    AddPanelSourceImpl(dbo, true);
                    return;
                }
                else if (type == AssetDbHelper.GetTypeId("MovieProject") && ShowPanelAssetLibrary)
                {
                    AddPanelSourceImpl(dbo, true);
                    return;
                }
            }
            else if (CurMaskTab == CurMaskTabType.Shape)
            {
                if (type == AssetDbHelper.GetTypeId("Video") || type == AssetDbHelper.GetTypeId("Picture"))
                {
                    AddShapeSourceImpl(dbo, true);
                    return;
                }
            }
        }

        private void EffectLibrary_SelectionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
