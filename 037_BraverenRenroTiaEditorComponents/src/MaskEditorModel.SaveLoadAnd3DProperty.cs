/*
 * Handles saving and loading mask files, and keeps the mask's 3D operator property in step with
 * the editor's property bag. Save and load first ask for a file path through a Windows Forms
 * dialog in the configured mask folder. They then fill a sequence command and run it through the
 * timeline's command sequence, so the command does the file work. On the 3D side,
 * Refresh3DProperty reads the operator property stored in the effect parameter into a shared
 * OperatorPropertyBag. Edits to that bag come back through On3DPropertyChanged, are turned into
 * interpolation or parameter actions, applied to the original property, and written back through
 * Set3DProperty.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia.Commands.Sequence;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.TaltaNia.AssetDb;
    using System.Linq;
    using System.Windows.Media.Effects;
    using System.Collections.Concurrent;
    using System.Windows.Input;
    using Braveren.AppFramework.WPF;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.IO;
    using DragRange = Braveren.RenroTia.EditorComponents.Util.DragRange;

    /// <summary>
    /// The Model that specifies for mask editor contents.
    /// </summary>
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl,
                                    IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Shows a save dialog in the configured mask folder and writes the chosen path into
        /// newFile. It returns false, leaving newFile untouched, when the user cancels. The folder
        /// is created first if missing, so the dialog always opens in an existing directory.
        /// </summary>
        private bool AskSaveMaskLocation(ref string newFile)
        {
            IFolderSettingsInspectorControlPanelModel ctrl = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string filter = StringTranslator.GetString("MECNS.FilterMaskFile");
            filter = string.Format("{0}|*{1}", filter, ".psmask");

            string folder = ctrl.MaskFilesFolder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            string defaultFile = ctrl.MaskFileDefaultName;
            int strNumber = 1;
            string strTime = string.Empty;
            // Picks a suggested file name that is not taken yet. If the default name's .psmask
            // file exists, the loop tries "name (2)", then "name (3)", and so on, stopping at the
            // first free one. Only the suggestion is affected; the dialog can still overwrite
            // after its own prompt.
            string full_path = Path.Combine(folder, defaultFile + ".psmask");
            while (File.Exists(full_path))
            {
                strNumber += 1;
                strTime = " (" + strNumber.ToString() + ")";
                full_path = Path.Combine(folder, defaultFile + strTime + ".psmask");
            }

            SaveFileDialog saveDialog = new SaveFileDialog
            {
                Filter = filter,
                OverwritePrompt = true, // Provide "Overwrite" confirmation ("save confirm" thru Saveas command)
                InitialDirectory = folder,
                AddExtension = true,
                FileName = defaultFile + strTime
            };

            // The modal dialog takes keyboard focus, so the previously focused WPF element is
            // saved here and refocused after the dialog closes, whatever the result.
            IInputElement saveOldFocusedElement = Keyboard.FocusedElement;
            DialogResult isOK = saveDialog.ShowDialog();
            Keyboard.Focus(saveOldFocusedElement);
            if (isOK != DialogResult.OK)
            {
                return false;
            }

            newFile = saveDialog.FileName;

            return true;
        }

        /// <summary>
        /// Save Mask function
        /// </summary>
        public void SaveMask()
        {
            // In clip mask mode the selected list entry is saved. An index outside the list, such
            // as a negative one when nothing is selected, saves nothing and shows no dialog.
            if (IsClipMask)
            {
                int clipMaskIndex = GetSelectedClipMaskListIndex();
                
                if (clipMaskIndex >= 0 && clipMaskIndex < ClipMaskList.Count)
                {
                    IClipMaskItemModel clipMaskItem = ClipMaskList[clipMaskIndex];
                    SaveClipMask(clipMaskItem, Duration);
                }
            }
            else
            {
                // In track mode the editor's current track index is used; callers needing another
                // track call SaveTrackMask directly.
                uint saveTrackIndex = TrackIndex;
                SaveTrackMask(saveTrackIndex, Duration);
            }
        }

        /// <summary>
        /// Save the track mask to a file
        /// </summary>
        /// <param name="saveTrackIndex">Save track index, when create new mask from history, it is not the same with the track
        /// index of the EffectEditor</param>
        /// <param name="duration">The mask duration, when create new mask from history, the effect duration maybe not same with
        /// the mask duration</param>
        public void SaveTrackMask(uint saveTrackIndex, double duration)
        {
            string newFile = string.Empty;
            // The command is only created and run when the user confirmed a path, so a cancelled
            // dialog leaves the sequence unchanged.
            bool isBrowse = AskSaveMaskLocation(ref newFile);
            if (isBrowse)
            {
                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                ISequenceSaveTrackMaskCommand saveTrackMaskCommand = commandRegistry.CreateCommand<ISequenceSaveTrackMaskCommand>();
                saveTrackMaskCommand.SetSequence(Sequence.ObjectId);
                saveTrackMaskCommand.SetEditMode(TimelineModel.EditMode);
                saveTrackMaskCommand.TrackIndex = saveTrackIndex;
                // A track mask is addressed by track alone, so the clip index is fixed at 0.
                saveTrackMaskCommand.ClipIndex = 0;
                saveTrackMaskCommand.SaveFilePath = newFile;
                saveTrackMaskCommand.MaskDuration = duration;
                TimelineModel.CommandSequence.Execute(saveTrackMaskCommand);
            }
        }

        /// <summary>
        /// Save the clip mask to a file
        /// </summary>
        /// <param name="clipMaskItem">Clip Mask Item view model</param>
        /// <param name="duration">The mask duration, when create new mask from history, the effect duration maybe not same with
        /// the mask duration</param>
        public void SaveClipMask(IClipMaskItemModel clipMaskItem, double duration)
        {
            string newFile = string.Empty;
            // As with the track mask, nothing is executed when the dialog is cancelled.
            bool saveOK = AskSaveMaskLocation(ref newFile);
            if (saveOK)
            {
                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                ISequenceSaveClipMaskCommand saveClipMaskCommand = commandRegistry.CreateCommand<ISequenceSaveClipMaskCommand>();
                saveClipMaskCommand.SetSequence(Sequence.ObjectId);
                saveClipMaskCommand.SetEditMode(TimelineModel.EditMode);
                // Track, clip and mask-in-clip indices all come from the list item, not from the
                // editor, so any listed clip mask can be saved.
                saveClipMaskCommand.TrackIndex = clipMaskItem.TrackIndex;
                saveClipMaskCommand.ClipIndex = clipMaskItem.ClipIndex;
                saveClipMaskCommand.ClipMaskIndex = clipMaskItem.Index;
                saveClipMaskCommand.SaveFilePath = newFile;
                saveClipMaskCommand.MaskDuration = duration;
                TimelineModel.CommandSequence.Execute(saveClipMaskCommand);
            }
        }

        /// <summary>
        /// Mirror of AskSaveMaskLocation for opening a file. It uses the same filter and folder
        /// (created if missing) and the same focus restore, and returns false on cancel with
        /// newFile unchanged.
        /// </summary>
        private bool AskLoadMaskLocation(ref string newFile)
        {
            IFolderSettingsInspectorControlPanelModel ctrl = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string filter = StringTranslator.GetString("MECNS.FilterMaskFile");
            filter = string.Format("{0}|*{1}", filter, ".psmask");

            string folder = ctrl.MaskFilesFolder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            OpenFileDialog openDialog = new OpenFileDialog
            {
                Filter = filter,
                InitialDirectory = folder
            };

            IInputElement saveOldFocusedElement = Keyboard.FocusedElement;
            DialogResult isOK = openDialog.ShowDialog();
            Keyboard.Focus(saveOldFocusedElement);
            if (isOK != DialogResult.OK)
            {
                return false;
            }

            newFile = openDialog.FileName;

            return true;
        }

        /// <summary>
        /// Asks whether a loaded track mask should replace the current mask or create a new track.
        /// On true, isOverride carries the choice. On cancel, or when the dialog reports neither
        /// mode, it returns false and isOverride keeps its incoming value.
        /// </summary>
        private bool AskOverrideWhenLoadTrackMask(ref bool isOverride)
        {
            // Load Track Mask
            MaskEditor_LoadTrackMaskDlg loadTrackMaskDlg = new MaskEditor_LoadTrackMaskDlg();
            IInputElement saveOldFocusedElement = Keyboard.FocusedElement;
            bool? ok = loadTrackMaskDlg.ShowDialog();
            // Focus is restored on both paths, since either return leaves the dialog closed.
            if (ok != true)
            {
                Keyboard.Focus(saveOldFocusedElement);
                return false;
            }

            Keyboard.Focus(saveOldFocusedElement);
            if (loadTrackMaskDlg.LoadMode == LoadTrackMaskMode.Override)
            {
                isOverride = true;
                return true;
            }
            else if (loadTrackMaskDlg.LoadMode == LoadTrackMaskMode.CreateNew)
            {
                isOverride = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Track Mask Load function
        /// </summary>
        /// <param name="needAskOverride">True, when it is step1, need ask override mask or create new. Otherwise it is step2
        /// that not need ask</param>
        public void LoadTrackMask(bool needAskOverride)
        {
            string loadFile = string.Empty;
            // The file is chosen before the override question. Cancelling either prompt returns
            // without running a command.
            bool isBrowse = AskLoadMaskLocation(ref loadFile);
            if (isBrowse)
            {
                // Without the question (step two), loading always creates a new track rather than
                // overriding.
                bool isOverride = false;
                if (needAskOverride)
                {
                    if (!AskOverrideWhenLoadTrackMask(ref isOverride))
                    {
                        return;
                    }
                }

                MTime scrubTime = TimelineModel.ScrubberTime;
                // Override starts the loaded mask where the current mask track's first clip
                // starts. A new track starts at the scrubber. The time is then snapped to the
                // frame grid, so a scrubber time between two frames lands on a frame boundary.
                MTime recIn = isOverride ? TimelineModel.Sequence.GetTrack(TrackIndex).GetClipTime(0, 0) : scrubTime;
                recIn = recIn.Align(FrameLength);

                // The insert position is searched upward from the main track's index; see
                // GetInsertTrackIndex.
                uint insertTrackIndex = GetInsertTrackIndex(Sequence.GetMainTrackIndex());
                // The existing mask track count at that position feeds the new track's name. With
                // 2 mask tracks, the name for mask number 3 is requested.
                uint maskCount = TimelineModel.GetMaskTrackCnt(insertTrackIndex);

                RecordInsertInfo overrideTrackInfo = new RecordInsertInfo(MaskRecord.Guid, new MTime(0));

                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                ISequenceLoadTrackMaskCommand loadTrackMaskCommand = commandRegistry.CreateCommand<ISequenceLoadTrackMaskCommand>();
                loadTrackMaskCommand.SetSequence(Sequence.ObjectId);
                loadTrackMaskCommand.SetEditMode(TimelineModel.EditMode);
                loadTrackMaskCommand.AddInsertInfo(overrideTrackInfo);
                loadTrackMaskCommand.NewTrackName = TimelineModel.GetNewMaskTrackName(maskCount + 1);
                // Override writes into the editor's own track. Create-new uses the computed insert
                // index, and the command also receives the new track name.
                loadTrackMaskCommand.TrackIndex = isOverride ? TrackIndex : insertTrackIndex;
                loadTrackMaskCommand.RecIn = recIn;
                loadTrackMaskCommand.LoadFilePath = loadFile;
                loadTrackMaskCommand.IsOverride = isOverride;
                loadTrackMaskCommand.FrameLength = FrameLength;
                TimelineModel.CommandSequence.Execute(loadTrackMaskCommand);
            }
        }

        /// <summary>
        /// Clip Mask Load function
        /// </summary>
        /// <param name="isOverride">True, if Override Mode</param>
        public void LoadClipMask(bool isOverride)
        {
            string loadFile = string.Empty;
            bool isBrowse = AskLoadMaskLocation(ref loadFile);
            if (isBrowse)
            {
                // The target track and clip come from the current selection, not from the editor's
                // TrackIndex.
                uint selTrackIndex;
                uint selClipIndex;
                GetSelectedTrackIndexAndClipIndex(out selTrackIndex, out selClipIndex);

                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                ISequenceLoadClipMaskCommand loadClipMaskCommand =
                    commandRegistry.CreateCommand<ISequenceLoadClipMaskCommand>();
                loadClipMaskCommand.SetSequence(Sequence.ObjectId);
                loadClipMaskCommand.SetEditMode(TimelineModel.EditMode);
                loadClipMaskCommand.ClipIndex = selClipIndex;
                loadClipMaskCommand.TrackIndex = selTrackIndex;
                loadClipMaskCommand.LoadFilePath = loadFile;
                loadClipMaskCommand.IsOverride = isOverride;
                TimelineModel.CommandSequence.Execute(loadClipMaskCommand);
            }
        }

        /// <summary>
        /// Walks from the track just before the main track down to track 0 and returns the index
        /// right after the first non-normal track found. Example: main index 3, tracks 2 and 1
        /// normal, track 0 not, gives 1. When every track below is normal, or the main index is 0,
        /// the loop ends with i at -1 and the result is 0.
        /// </summary>
        private uint GetInsertTrackIndex(uint mainTrackIndex)
        {
            int i = 0;
            uint targetTrackIndex = 0;

            for (i = (int)mainTrackIndex - 1; i >= 0; i--)
            {
                ITrack track = Sequence.GetTrack((uint)i);

                if (track.GetTrackType() != TrackType.Normal)
                {
                    targetTrackIndex = (uint)(i + 1);
                    break;
                }
            }

            if (i == -1)
            {
                targetTrackIndex = 0;
            }

            return targetTrackIndex;
        }

        /// <summary>
        /// Stores the flag before raising ShowMask, so handlers that read the field see the new
        /// state; with no subscribers only the flag changes.
        /// </summary>
        private void ExcuteShowMask(bool isShow)
        {
            _isShowMask = isShow;
            // notify that mask has been turned on or off.
            ShowMask?.Invoke(isShow);
        }

        /// <summary>
        /// Get the dragging range
        /// </summary>
        /// <param name="item">The dragged item</param>
        /// <param name="frameLength">The frame length</param>
        /// <param name="min">minimum position in history to allow drag</param>
        /// <param name="max">maximum position in histroy to allow drag</param>
        public void GetDragRange(object item, double frameLength, out double min, out double max)
        {
            // Both bounds stay NaN unless a full range is found. That happens when the item is not
            // an ExtendedParameterValueProperty, when the editor has no KeyframeMunipulatorBase,
            // or when either bound is NaN.
            min = Double.NaN;
            max = Double.NaN;
            if (item is ExtendedParameterValueProperty)
            {
                KeyframeMunipulatorBase munipulator = EffectEditor.GetKeyframeMunipulator() as KeyframeMunipulatorBase;
                if (munipulator == null)
                {
                    return;
                }
                DragRange range = munipulator.GetDragRange((ExtendedParameterValueProperty)item, frameLength);
                if (Double.IsNaN(range.MaxShiftTime) || Double.IsNaN(range.MinShiftTime))
                {
                    return;
                }
                // The bounds are copied only as a pair, so a caller never gets one real bound and
                // one NaN.
                min = range.MinShiftTime;
                max = range.MaxShiftTime;
            }
        }

        /// <summary>
        /// Gets Shape and Mask Angle Property
        /// </summary>
        public ValuePropertyBag Property3DBag => _operatorProperty?.TheBag;

        /// <summary>
        /// Builds the bag shown for the 3D property and subscribes On3DPropertyChanged to its
        /// changes. Positions inside are relative to the clip start. Example: RecIn 100 and
        /// Position 130 give CurrentPos 30; the "Position" case reverses this by adding RecIn back.
        /// </summary>
        private void New3DOperatorProperty()
        {
            _operatorProperty = new OperatorPropertyBag();
            _operatorProperty.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            _operatorProperty.BagChanged += On3DPropertyChanged;
            _operatorProperty.CurrentPos = Position - RecIn;
        }

        /// <summary>
        /// Unsubscribes before dropping the reference so the discarded bag can no longer call back
        /// into this model. Calling it when no bag exists only clears the field.
        /// </summary>
        private void Delete3DOperatorProperty()
        {
            if (_operatorProperty != null)
            {
                _operatorProperty.BagChanged -= On3DPropertyChanged;
            }
            _operatorProperty = null;
        }

        /// <summary>
        /// Get a operator property
        /// </summary>
        /// <returns>An operator property</returns>
        public IOperatorProperty Get3DProeprty()
        {
            // Loaded lazily on first use. Later calls return the cached value until
            // Reacquire3DProeprty replaces it.
            if (_property3d == null)
            {
                Reacquire3DProeprty();
            }
            return _property3d;
        }

        /// <summary>
        /// The 3D property is stored as a one-element array value of the mask's 3D parameter, read
        /// at time 0, which is the shape Set3DProperty writes. Any other shape, a missing parameter
        /// or a missing mask property falls back to a default operator from the helper.
        /// </summary>
        private void Reacquire3DProeprty()
        {
            IEffect curSourceEffect = CurSourceEffect;
            IOperatorProperty ShapePropOp = GetMaskProperty();
            IParameter shapeProp3D = ShapePropOp?.GetParameter(OperatorIDs.MaskParameterID_3DProperty);
            TypedParameterValue<IOperatorProperty[]> operatorPropertyArray = shapeProp3D?.InterpolatedValue(new MTime(0)) as TypedParameterValue<IOperatorProperty[]>;

            if (operatorPropertyArray != null && operatorPropertyArray.Value != null && operatorPropertyArray.Value.Count() == 1)
            {
                // Fetch 3D operator property from effect parameter.
                _property3d = operatorPropertyArray.Value[0];
            }
            else
            {
                // Create a default 3D operator property.
                IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                _property3d = operatorPropertyHelper.GetOperatorByID(OperatorIDs.Mask3DPropertyOperatorID);
            }
            
            // Either source gets the current effect duration and the standard 3D operator ID, so
            // later actions target a property with consistent timing and identity.
            _property3d.Duration = EffectDuration;
            _property3d.ID = OperatorIDs.Mask3DPropertyOperatorID;
        }

        private void Refresh3DProperty(bool IsModifedSimulate = false)
        {
            // Without a sequence or source there is nothing to read, so the cached property and
            // bag are left as they are.
            if (_seq == null || _source == null)
            {
                return;
            }

            // The cached property is refreshed even for simulated changes, so later edits start
            // from the latest stored value. Only the bag update is skipped then.
            Reacquire3DProeprty();
            if (IsModifedSimulate)
            {
                // Don't touch 3D property when the value has been changed by simulation.
                return;
            }

            // The bag belongs to the Shape tab; on other tabs only the cached property is updated.
            if (_curMaskTab != CurMaskTabType.Shape)
            {
                return;
            }

            // The first refresh creates the bag, fills it from the property and raises a change
            // notice for Property3DBag so bindings pick up the new bag. It then applies the
            // current keyframe expand state. Later refreshes update the existing bag in place.
            if (_operatorProperty == null)
            {
                New3DOperatorProperty();
                _operatorProperty.InitBySubProp(_property3d, 0, true, true);
                // The bag and the property it mirrors are stored together, so change handlers
                // apply edits to the same property the bag shows.
                _operator3DBagProperty = _property3d;
                OnPropertyChanged("Property3DBag");
                if (Property3DBag != null)
                {
                    SetValuePropertyKeyframeExpand(Property3DBag, IsKeyframeExpand);
                }
            }
            else
            {
                _operator3DBagProperty = _property3d;
                _operatorProperty.UpdateValues(_property3d, true);
            }
            if (RefreshPanelSourceShapeEvent != null)
            {
                RefreshPanelSourceShapeEvent();
            }
        }

        /// <summary>
        /// Each of these handlers pairs one bag with the property it was filled from and routes
        /// into the shared handler below.
        /// </summary>
        private void OnShape3DPropertyChanged(ValuePropertyBase sender, string propertyName)
        {
            On3DPropertyChanged(_shapeObjectOperatorProperty, _shapeObjectOperatorBagProperty, sender, propertyName);
        }

        private void OnPanelContent3DPropertyChanged(ValuePropertyBase sender, string propertyName)
        {
            On3DPropertyChanged(_panelContentOperatorProperty, _panelContentOperatorBagProperty, sender, propertyName);
        }

        private void On3DPropertyChanged(ValuePropertyBase sender, string propertyName)
        {
            On3DPropertyChanged(_operatorProperty, _operator3DBagProperty, sender, propertyName);
        }

        /// <summary>
        /// Turns a change raised by a bag into an edit of original3DProperty. Keyframe commands
        /// from an ExtendedParameterValueProperty go through the bag's manipulator. The 3D
        /// orientation, position and StateFalse notices are only forwarded. Other value changes
        /// become actions through GetActionsForModifiedProperty. Results reach the effect through
        /// the two On3DPropertyEffectParametersChanged methods.
        /// </summary>
        private void On3DPropertyChanged(OperatorPropertyBag operatorProperty, IOperatorProperty original3DProperty, ValuePropertyBase sender, string propertyName)
        {
            if (operatorProperty == null || operatorProperty.TheBag == null)
            {
                return;
            }
            object param1;
            object param2;
            if (sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty v = (ExtendedParameterValueProperty)sender;
                switch (propertyName)
                {
                    case "KeyframesEnabled":
                        {
                            ValuePropertyBase vpb = v.ValueProperty;
                            // Toggling keyframes on a parameter applies the enable or disable
                            // action at the bag's current position to the parameter IDs locked
                            // with it.
                            OperatorParameterAction action = v.KeyframesEnabled
                                ? OperatorParameterAction.EnableKeyframes
                                : OperatorParameterAction.DisableKeyframes;
                            int[] locks = operatorProperty.GetLocksIDS(v).ToArray();
                            On3DPropertyEffectParametersChanged2(original3DProperty, action, operatorProperty.CurrentPos, locks.ToArray());
                            break;
                        }
                    case "Position":
                        // The bag keeps the relative position while the model's Position is
                        // absolute, so RecIn is added back.
                        operatorProperty.CurrentPos = v.Position;
                        Position = v.Position + RecIn;
                        break;
                    case "ToggleKeyframe":
                        {
                            operatorProperty.GetToggleKeyframeAction(v, out param1, out param2, true);
                            UnSelectAllKeyframeControl();
                            if (param1 is OperatorInterpolationAction[])
                            {
                                // Commit is the inverse of Changing, so an edit still in progress
                                // updates the effect without committing a record.
                                On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                            }
                            break;
                        }
                    case "StartDragKeyframe":
                        if (!v.IsCurpositionKeyframeSelected())
                        {
                            UnSelectAllKeyframeControl();
                        }
                        break;
                    case "DragKeyframeDelta":
                        // While a keyframe is dragged, value writes into the bag are ignored. The
                        // end-of-drag case turns this off again before performing the single move.
                        operatorProperty.IgnoreSetValue = true;
                        break;
                    case "EndDragKeyframe":
                        {
                            operatorProperty.IgnoreSetValue = false;
                            operatorProperty.CreateMunipulator(PageType.Mask).Move(v, out param1);
                            if (param1 is OperatorInterpolationAction[])
                            {
                                On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                            }
                            break;
                        }
                    case "CopyKeyframe":
                        operatorProperty.CreateMunipulator(PageType.Mask).Copy(v);
                        break;
                    case "PasteKeyframe":
                    case "PasteBlankKeyframe":
                        operatorProperty.CreateMunipulator(PageType.Mask).Paste(v, out param1, propertyName == "PasteBlankKeyframe");
                        UnSelectAllKeyframeControl();
                        if (param1 is OperatorInterpolationAction[])
                        {
                            On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                        }
                        break;
                    case "CanPasteKeyframe":
                        // These two cases only answer a query by setting a flag on the sender;
                        // they change nothing in the effect.
                        v.CanPasteKeyframe = operatorProperty.CreateMunipulator(PageType.Mask).CanPaste(v);
                        break;
                    case "CanDeleteKeyframe":
                        v.CanDeleteKeyframe = operatorProperty.CreateMunipulator(PageType.Mask).CanDelete(v);
                        break;
                    case "DeleteKeyframe":
                        operatorProperty.CreateMunipulator(PageType.Mask).Delete(v, out param1);
                        if (param1 is OperatorInterpolationAction[])
                        {
                            On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                        }
                        break;
                    case "GroupSelectedKeyframes":
                        operatorProperty.CreateMunipulator(PageType.Mask).Group(v, out param1);
                        if (param1 is OperatorInterpolationAction[])
                        {
                            On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                        }
                        break;
                    case "UnGroupSelectedKeyframes":
                        operatorProperty.CreateMunipulator(PageType.Mask).UnGroup(v, out param1);
                        if (param1 is OperatorInterpolationAction[])
                        {
                            On3DPropertyEffectParametersChanged(original3DProperty, (OperatorInterpolationAction[])param1, !v.Changing);
                        }
                        break;
                }
            }
            else if (propertyName == "3DOrientation" || propertyName == "3DPosition" || propertyName == "StateFalse")
            {
                OnPropertyChanged(propertyName);
            }
            else if (propertyName != "Hint" && propertyName != "HintCaption" && !_bSuppressNotify)
            {
                operatorProperty.GetActionsForModifiedProperty(sender, out param1, out param2);
                if (param1 is OperatorInterpolationAction[])
                {
                    OperatorInterpolationAction[] res = ProcessDefaultUpdateActions((OperatorInterpolationAction[])param1);
                    On3DPropertyEffectParametersChanged(original3DProperty, res, !sender.Changing);
                }
                else if (param1 is OperatorParameterAction)
                {
                    // Some changes come back as one parameter action plus parameter IDs rather
                    // than interpolation actions; those go through the operator-level modify path
                    // at the bag's current position.
                    On3DPropertyEffectParametersChanged2(original3DProperty, (OperatorParameterAction)param1, operatorProperty.CurrentPos, param2 as int[]);
                }
            }
        }

        /// <summary>
        /// When the shape and asset panels share one source, no listed 3D parameter is keyframed,
        /// and the mask type is Mask, each action gets a mirrored counterpart. The result holds one
        /// processed action per input followed by the inputs themselves; otherwise the array is
        /// returned unchanged.
        /// </summary>
        private OperatorInterpolationAction[] ProcessDefaultUpdateActions(OperatorInterpolationAction[] actions)
        {
            OperatorInterpolationAction[] copiedActions = actions;
            List<OperatorInterpolationAction> modifiedActionList = new List<OperatorInterpolationAction>();

            if(IsMaskObjectAndAssetSame && copiedActions!=null && CurMaskType == MaskType.Mask)
            {
                for(int i = 0;i< copiedActions.Length;i++)
                {
                    OperatorInterpolationAction processedAction = ProcessDefaultUpdateAction(copiedActions[i]);
                    modifiedActionList.Add(processedAction);
                }

                modifiedActionList.AddRange(copiedActions); //Add the copiedActions back to modified list

                actions = modifiedActionList.ToArray();
            }

            return actions;
        }

        /// <summary>
        /// Only set-keyframe and constant-value actions are mirrored; other action types come back
        /// as given.
        /// </summary>
        private OperatorInterpolationAction ProcessDefaultUpdateAction(OperatorInterpolationAction action)
        {
            if (action.type != OperatorInterpolationActionType.SetKeyframe &&
                action.type != OperatorInterpolationActionType.SetConstantValue)
            {
                return action;
            }
            // The offset maps each plain 3D parameter onto its Shape counterpart. SizeX through
            // Rotate move up by it, so SizeX becomes ShapeSizeX, while ShapeSizeX through
            // ShapeRotate move down by it. IDs outside both ranges are left as they are.
            int interval = OperatorIDs.Mask3DParameterID_ShapeSizeX - OperatorIDs.Mask3DParameterID_SizeX;

            if (action.ParameterID >= OperatorIDs.Mask3DParameterID_SizeX 
                && action.ParameterID <= OperatorIDs.Mask3DParameterID_Rotate)
            {
                action.ParameterID = action.ParameterID + interval;
            }
            else if (action.ParameterID >= OperatorIDs.Mask3DParameterID_ShapeSizeX 
                 && action.ParameterID <= OperatorIDs.Mask3DParameterID_ShapeRotate)
            {
                action.ParameterID = action.ParameterID - interval;
            }

            return action;
        }

        /// <summary>
        /// True only when both panels point at the same database object, a 3D property exists, and
        /// none of the five listed size, position and rotate parameters has keyframes enabled. A
        /// keyframed parameter makes it false, so mirroring only happens for unkeyframed values.
        /// </summary>
        private bool IsMaskObjectAndAssetSame
        {
            get
            {
                Guid panelShapeSourceGuid = GetPanelSourceDbObjectGuid(PanelShapeSelectType);
                Guid panelAssetSourceGuid = GetPanelSourceDbObjectGuid(PanelAssetType);

                if (panelShapeSourceGuid != panelAssetSourceGuid)
                {
                    return false;
                }

                IOperatorProperty ioperatorPro = Get3DProeprty();
                if (ioperatorPro == null)
                {
                    return false;
                }
                int[] params3DKeyframes =
                {
                    OperatorIDs.Mask3DParameterID_SizeX,
                    OperatorIDs.Mask3DParameterID_sizeY,
                    OperatorIDs.Mask3DParameterID_PositionX,
                    OperatorIDs.Mask3DParameterID_PositionY,
                    OperatorIDs.Mask3DParameterID_Rotate,
                 };

                foreach (var paramId in params3DKeyframes)
                {
                    IParameter param3D = ioperatorPro.GetParameter(paramId);
                    if (param3D != null && param3D.KeyframesEnabled == true)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Applies a whole-parameter action to a copy produced by the helper and commits it. A null
        /// result from the helper means no change, and nothing is written.
        /// </summary>
        private void On3DPropertyEffectParametersChanged2(IOperatorProperty original3DProperty, OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            IOperatorProperty modifiedProperty = opHelper.ModifyOperator(original3DProperty, action, parameter_ids, cur_pos, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
            if (modifiedProperty == null)
            {
                return;
            }
            Set3DProperty(modifiedProperty, true);
        }

        private void On3DPropertyEffectParametersChanged(IOperatorProperty original3DProperty, OperatorInterpolationAction[] actions, bool commit)
        {
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            bool pivot_type_exist = false;
            // The loop stops at the first action that already targets the pivot type.
            foreach (OperatorInterpolationAction action in actions)
            {
                if (action.ParameterID == OperatorIDs.Mask3DParameterID_PivotType)
                {
                    pivot_type_exist = true;
                    break;
                }
            }
            // When no action sets the pivot type, the current value is read from the original
            // property and appended as a constant-value action, so the modified operator keeps it.
            if (!pivot_type_exist)
            {
                // Ensure pivot type parameter always exist in the operator.
                List<OperatorInterpolationAction> list = new List<OperatorInterpolationAction>(actions);
                int v = original3DProperty.InterpolatePositions<int>(OperatorIDs.Mask3DParameterID_PivotType, 0, 1, 0);
                OperatorInterpolationAction p = new OperatorInterpolationAction();
                p.ParameterID = OperatorIDs.Mask3DParameterID_PivotType;
                p.type = OperatorInterpolationActionType.SetConstantValue;
                p.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, v), 0), null, InterpolationTypes.None, TimeInterpolation.linear);
                list.Add(p);
                actions = list.ToArray();
            }
            // The modified operator is written with the caller's commit flag, so interim edits
            // during a change are not committed.
            IOperatorProperty modifiedProperty = opHelper.ModifyOperator(original3DProperty, actions, 0);
            Set3DProperty(modifiedProperty, commit);
        }

        /// <summary>
        /// Set a operator property
        /// </summary>
        /// <param name="iop">Operator property to set</param>
        /// <param name="commit">Commit record or not</param>
        public void Set3DProperty(IOperatorProperty iop, bool commit)
        {
            // The property is wrapped as a one-element SubProp array set as a constant value at
            // time 0 on the mask's 3D parameter. Reacquire3DProeprty reads it back only in this
            // exact shape.
            IOperatorProperty[] p = new IOperatorProperty[1];
            p[0] = iop;
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetConstantValue;
            action.ParameterID = OperatorIDs.MaskParameterID_3DProperty;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, p), 0), null, InterpolationTypes.None, TimeInterpolation.linear);
            OnEffectParametersChanged(new OperatorInterpolationAction[] { action }, commit);
        }

        /// <summary>
        /// Set 3D Tool State
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="v">state</param>
        public void Set3DToolState(int parameterId, bool v)
        {
            // Does nothing until the Shape tab has created the bag.
            _operatorProperty?.SetBoolPropertyValue(parameterId, v);
        }
    }
}
