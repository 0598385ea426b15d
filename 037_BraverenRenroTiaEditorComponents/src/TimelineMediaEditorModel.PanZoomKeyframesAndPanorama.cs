/*
 * Edits the pan-and-zoom keyframes of the current clip's formatter effect, and exposes the
 * panorama-conversion state that the editor binds to. A keyframe edit is built as an array of
 * OperatorInterpolationAction. In Animated mode that array can be extended by
 * SynchronizeLastkeyframe, which rewrites the final keyframe of each parameter listed in _syncIDs.
 * The array is then wrapped in an IFormatterInterpolationCommand and run through CommandSequence,
 * asynchronously while dragging or simulating. GetCurTimeInterpolation turns _motionSelectIndex
 * into the easing that every generated keyframe receives. The panorama members are bindable
 * properties that raise change notifications, plus ExecutePanorama, which maps a string command
 * parameter to a TogglePanorama call.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using static System.Collections.Specialized.BitVector32;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using ICommand = System.Windows.Input.ICommand;
using SourceCategories = Braveren.TaltaNia.SourceCategories;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Runs in two stages. First it executes the given parameter action through an
        /// effect-property command at cur_pos. Then it re-reads the formatter property and rewrites
        /// every keyframe of the listed parameters to linear interpolation with the current time
        /// easing.
        /// </summary>
        private void EnablePanAndZoomKeyframe(OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();

            //reset current modification of a parameter and all associated parameters
            IEffectPropertyParameterCommand effectCmd = cmdRegistry.CreateCommand<IEffectPropertyParameterCommand>();
            // The command targets the formatter effect of this clip, and its duration is the
            // clip's record length, RecOut minus RecIn.
            effectCmd.EffectId = _track.GetFormatterEffectID(_clipIndex);
            effectCmd.SetAction(action);
            effectCmd.SetParameterIDs(parameter_ids);
            effectCmd.EffectDuration = (MTime)(RecOut - RecIn);
            effectCmd.SyncKeyframes = false;
            effectCmd.SubCommand = true;
            effectCmd.SetPosition(cur_pos);
            CommandSequence.Execute(effectCmd);

            //refresh for video engines to get new horizontal state
            Document.Refresh();

            //set linear interpolation on the keyframes of all parameters
            IOperatorProperty prop = _track.GetFormatterCustomProperty(_clipIndex);
            // The property is read only after Document.Refresh, so the keyframes copied below are
            // the ones the effect command just produced rather than the earlier state.
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (int iparameterId in parameter_ids)
            {
                IParameter p = prop.GetParameter(iparameterId);
                // Parameter IDs that resolve to null, or that have keyframes disabled, add no
                // actions. If none qualify, the array stays empty and the modify call below
                // returns false at its guard.
                if (p != null && p.KeyframesEnabled)
                {
                    // copy all the existing keyframes
                    foreach (Keyframe parameterKeyframe in p.Keyframes)
                    {
                        OperatorInterpolationAction action2 = new OperatorInterpolationAction();
                        action2.ParameterID = iparameterId;
                        action2.type = OperatorInterpolationActionType.ModifyKeyframe;
                        action2.key = parameterKeyframe;
                        // The replacement keeps the original key point and anchor points. Only the
                        // interpolation type, forced to linear, and the time easing change.
                        action2.ModifiedKey = new Keyframe(parameterKeyframe.key, parameterKeyframe.AnchorPoints, InterpolationTypes.linear, GetCurTimeInterpolation());
                        actions.Add(action2);
                    }
                }
            }
            // This goes through the preset-resetting path with synchronization left on, so in
            // Animated mode the last keyframes of synced parameters are also realigned.
            ModifyFormatterInterpolationGALROZAAndResetPreset(actions.ToArray());
        }

        /// <summary>
        /// Returns the caller's actions unchanged, followed by one extra ModifyKeyframe action per
        /// action whose parameter is in _syncIDs and has at least one keyframe. The extra action
        /// sets the value of that parameter's final keyframe. The result is null when there is no
        /// formatter property.
        /// </summary>
        private OperatorInterpolationAction[] SynchronizeLastkeyframe(OperatorInterpolationAction[] actions)
        {
            if (_FormatterProperty == null)
                return null;

            var newActions = new List<OperatorInterpolationAction>();
            newActions = actions.ToList();
            foreach (OperatorInterpolationAction action in actions)
            {
                // Actions on parameters outside _syncIDs are passed through without adding
                // anything.
                if (_syncIDs.Contains(action.ParameterID))
                {
                    IParameter p = _FormatterProperty.GetParameter(action.ParameterID);
                    if (p.Keyframes.Count() != 0)
                    {
                        Keyframe endkeyframe = p.Keyframes[p.Keyframes.Count() - 1];
                        ParameterValue pvalue;
                        // For an insert, the inserted key's value is used. Otherwise the value is
                        // the last anchor point of the modified key, or the first keyframe's value
                        // when the modified key has no anchor points.
                        if (action.type == OperatorInterpolationActionType.InsertKeyFrame)
                            pvalue = action.key.key.Value;
                        else
                            pvalue = action.ModifiedKey.AnchorPoints == null || action.ModifiedKey.AnchorPoints.Length == 0 ? p.Keyframes[0].key.Value : action.ModifiedKey.AnchorPoints[action.ModifiedKey.AnchorPoints.Length - 1].Value;
                        // The final keyframe keeps its own time and anchor points and takes only
                        // the new value. For example, an end keyframe at t=100 with value 35
                        // becomes value 12 at t=100 if 12 is the chosen value.
                        ParameterPoint pointkeyframe = new ParameterPoint(pvalue, endkeyframe.key.Time);
                        OperatorInterpolationAction action2 = new OperatorInterpolationAction();
                        action2.ParameterID = action.ParameterID;
                        action2.type = OperatorInterpolationActionType.ModifyKeyframe;
                        action2.key = endkeyframe;
                        action2.ModifiedKey = new Keyframe(pointkeyframe, endkeyframe.AnchorPoints, InterpolationTypes.linear, GetCurTimeInterpolation());
                        // Added actions follow the originals, so the original edits come first in
                        // the array sent to the command.
                        newActions.Add(action2);
                    }
                }
            }
            return newActions.ToArray();
        }

        /// <summary>
        /// Synchronizes the last keyframe of each synchronized parameter with its first keyframe
        /// </summary>
        public void SynchronizeLastkeyframe()
        {
            if (_FormatterProperty == null)
                return;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            // Each synced parameter that has keyframes gets one ModifyKeyframe action, so the end
            // value matches the head value. For example, a head value of 20 at t=0 and an end
            // value of 35 at t=100 become 20 at t=100.
            for (int i = 0; i < _syncIDs.Count; i++)
            {
                IParameter p = _FormatterProperty.GetParameter(_syncIDs[i]);

                if (p.Keyframes.Count() != 0)
                {
                    Keyframe headkeyframe = p.Keyframes[0];
                    Keyframe endkeyframe = p.Keyframes[p.Keyframes.Count() - 1];
                    ParameterValue pvalue;

                    // If the head keyframe has anchor points, its last anchor point's value is
                    // used instead of the head key value.
                    if (headkeyframe.AnchorPoints != null && headkeyframe.AnchorPoints.Length != 0)
                        pvalue = headkeyframe.AnchorPoints[headkeyframe.AnchorPoints.Length - 1].Value;
                    else
                        pvalue = headkeyframe.key.Value;

                    ParameterPoint pointkeyframe = new ParameterPoint(pvalue, endkeyframe.key.Time);
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.ParameterID = _syncIDs[i];
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.key = endkeyframe;
                    action.ModifiedKey = new Keyframe(pointkeyframe, endkeyframe.AnchorPoints, InterpolationTypes.linear, GetCurTimeInterpolation());
                    actions.Add(action);

                }
            }

            // Passes false so the private overload does not add a second sync action for the same
            // end keyframes.
            ModifyFormatterInterpolationGALROZAAndResetPreset(actions.ToArray(), false);
        }

        /// <summary>
        /// Clears the preset for the current edit mode only, because the keyframes no longer match
        /// it. It then passes the actions through AddSavePresetIndexActionToActions and sends them
        /// to ModifyFormatterInterpolationGALROZA.
        /// </summary>
        private bool ModifyFormatterInterpolationGALROZAAndResetPreset(OperatorInterpolationAction[] actions, bool isSynchronizeLastkeyframe = true)
        {
            // Modes other than Static and Animated leave both presets untouched.
            switch (_editMode)
            {
                case PanAndZoomEditMode.Static:
                    _currentStaticPreset = null;
                    break;
                case PanAndZoomEditMode.Animated:
                    _currentAnimationPreset = null;
                    break;
                default:
                    break;
            }
            actions = AddSavePresetIndexActionToActions(actions);
            return ModifyFormatterInterpolationGALROZA(actions, isSynchronizeLastkeyframe);
        }

        /// <summary>
        /// Returns false, without executing anything, when a dependency is missing, when the action
        /// array is null or empty, or when the clip cannot be found in the sequence.
        /// </summary>
        private bool ModifyFormatterInterpolationGALROZA(OperatorInterpolationAction[] actions, bool isSynchronizeLastkeyframe = true)
        {
            if (_cmdRegistry == null || _seq == null || _track == null || actions == null || actions.Length == 0 || CommandSequence == null)
                return false;

            uint track, index;
            // Track and clip index are looked up from the source object in the sequence, not taken
            // from _trackIndex and _clipIndex.
            if (!_seq.GetTrackAndIndex(_source.ObjectId, out track, out index))
                return false;

            // End-keyframe synchronization runs only when the caller allows it and the edit mode
            // is Animated.
            if(isSynchronizeLastkeyframe && EditMode == PanAndZoomEditMode.Animated)
                actions = SynchronizeLastkeyframe(actions);

            IFormatterInterpolationCommand command = _cmdRegistry.CreateCommand<IFormatterInterpolationCommand>();
            if (command == null)
                return false;

            command.SetEditMode(SequenceEditMode.ModifiedShared);
            command.SetSequence(_seq.ObjectId);
            command.TrackIndex = track;
            command.ClipIndex = index;
            command.SetActions(actions);
            // While dragging, the command is marked as a simulation.
            command.Simulate = Dragging;
            command.EffectDuration = (MTime)(RecOut - RecIn);

            // The command's context must be locked before execution; if the lock fails, nothing
            // runs and false is returned.
            if (!CommandSequence.TryLockContext(command))
                return false;

            // While dragging, the command runs asynchronously and true is returned at once,
            // without waiting for its outcome.
            if (Dragging)
            {
                CommandSequence.ExecuteAsync(command, null, null);
                return true;
            }
            return CommandSequence.Execute(command);
        }

        /// <summary>
        /// Maps the motion selector index to the time easing given to generated keyframes. Any
        /// index outside 0 to 3 falls back to LINEAR.
        /// </summary>
        private TimeInterpolation GetCurTimeInterpolation()
        {
            switch (_motionSelectIndex)
            {
                // slow in and out
                case 0:
                    return TimeInterpolation.EaseInOutAtKey;
                // slow in
                case 1:
                    return TimeInterpolation.EaseIn;
                //slow out
                case 2:
                    // Index 2 gives EaseOut in every mode except Static, where it gives
                    // FAST_IN_AND_OUT.
                    return _editMode != PanAndZoomEditMode.Static ? TimeInterpolation.EaseOut : TimeInterpolation.FAST_IN_AND_OUT;
                //linear
                case 3:
                    return TimeInterpolation.LINEAR;
                //default
                default:
                    return TimeInterpolation.LINEAR;
            }

        }

        /// <summary>
        /// Moves Position to the nearest keyframe or anchor-point time before the current position
        /// when isPrevious is true, or after it when false. All keyframe-enabled parameters are
        /// searched. For example, at position 50 with keys at 10, 40 and 70, previous goes to 40
        /// and next goes to 70.
        /// </summary>
        private void KeyFrame_Previous_Next_PanAndZoom(bool isPrevious)
        {
            if (FormatterProperty == null)
                return;
            // An unassigned minDuration means no candidate has been found yet.
            MTime minDuration = MTime.Unassigned, curPosition = (MTime)Position;

            foreach (var param in FormatterProperty.Parameters)
            {
                if (param.KeyframesEnabled)
                {
                    for (int i = 0; i < param.Keyframes.Count; i++)
                    {
                        if (param.Keyframes[i].AnchorPoints != null)
                        {
                            for (int j = 0; j < param.Keyframes[i].AnchorPoints.Length; j++)
                            {
                                MTime curDuration = param.Keyframes[i].AnchorPoints[j].Time, tempDuration = curPosition - curDuration;
                                // The comparison is strict, so a time equal to the current
                                // position is never chosen.
                                if ((isPrevious ? tempDuration > (MTime)0 : tempDuration < (MTime)0))
                                {
                                    if (minDuration.IsUnassigned || (isPrevious ? minDuration < curDuration : minDuration > curDuration))
                                        minDuration = curDuration;
                                }
                            }
                        }
                        MTime curDuration2 = param.Keyframes[i].key.Time, tempDuration2 = curPosition - curDuration2;
                        if ((isPrevious ? tempDuration2 > (MTime)0 : tempDuration2 < (MTime)0))
                        {
                            if (!minDuration.IsUnassigned)
                            {
                                // A keyframe time replaces the current candidate only if it is
                                // closer to the position in the search direction; otherwise the
                                // loop skips to the next keyframe.
                                if (!(isPrevious ? minDuration < curDuration2 : minDuration > curDuration2))
                                    continue;
                            }
                            minDuration = curDuration2;
                        }
                    }
                }
            }

            // If nothing lies in the search direction, Position is left unchanged.
            if (minDuration.IsAssigned)
                Position = (double)minDuration;
        }

        /// <summary>
        /// Only raises a change notification named SelectFirstFrame; the work is left to whatever
        /// listens for that name.
        /// </summary>
        public void SelectFirstFrame()
        {
            OnPropertyChanged("SelectFirstFrame");
        }

        /// <summary>
        /// Only raises a change notification named SelectLastFrame; the work is left to whatever
        /// listens for that name.
        /// </summary>
        public void SelectLastFrame()
        {
            OnPropertyChanged("SelectLastFrame");
        }


        /// <summary>
        /// Rebuilds the preset size list from the current video format. For 1920x1080, the list is
        /// Default, 480P, 720P and 1080P. For 3840x2160, it is Default, 480P, 720P, 2K and 4K, with
        /// no 1080P because the width is 2048 or more.
        /// </summary>
        public void SetPresetSizeCombobox()
        {
            _presetSizeList.Clear();
            _presetSizeList.Add("Default");
            VideoFormat videoFormat = this.VideoFormat;
            Size size = new Size(Convert.ToDouble(videoFormat.PixelX), Convert.ToDouble(videoFormat.PixelY));
            if (size.Height >= 480)
                _presetSizeList.Add("480P");
            if (size.Height >= 720)
                _presetSizeList.Add("720P");
            // 1080P is offered only when the width is below 2048, so it never appears together
            // with 2K.
            if (size.Height >= 1080 && size.Width < 2048)
                _presetSizeList.Add("1080P");
            if (size.Width >= 2048)
                _presetSizeList.Add("2K");
            if (size.Width >= 3840)
                _presetSizeList.Add("4K");
            OnPropertyChanged("PresetSizeList");
        }

        /// <summary>
        /// Builds four InsertKeyFrame actions for parameter IDs 0 to 3. The first action carries
        /// the zoom delta, and the other three carry 0.
        /// </summary>
        private OperatorInterpolationAction[] GetAction(PresetSize presetSize)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            VideoFormat videoFormat = this.VideoFormat;
            Size size = new Size(Convert.ToDouble(videoFormat.PixelX), Convert.ToDouble(videoFormat.PixelY));
            double zoomDelta = 0;
            switch (presetSize)
            {
                case PresetSize._480P:
                    // size.Height is a double, so the division is floating point. For a 1080-high
                    // format, 480P gives (1 - 480/1080) * 100, about 55.56, and 720P gives about
                    // 33.33. 2K and 4K divide by the width instead of the height.
                    zoomDelta = (1 - 480 / size.Height) * 100; break;
                case PresetSize._720P:
                    zoomDelta = (1 - 720 / size.Height) * 100; break;
                case PresetSize._1080P:
                    zoomDelta = (1 - 1080 / size.Height) * 100; break;
                case PresetSize._2K:
                    zoomDelta = (1 - 2048 / size.Width) * 100; break;
                case PresetSize._4K:
                    zoomDelta = (1 - 3840 / size.Width) * 100; break;
                default: break;
            }

            for (int i = 0; i < 4; i++)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.None;
                ParameterValue parameterValue;
                if (i == 0)
                    parameterValue = new TypedParameterValue<double>(ParameterType.PIXELS, zoomDelta);
                else
                    parameterValue = new TypedParameterValue<double>(ParameterType.PIXELS, 0);
                // Keyframe time is clip-relative: the current Position minus RecIn.
                ParameterPoint point = new ParameterPoint(parameterValue, (MTime)(Position - RecIn));
                action.key = new Keyframe(point, null, default(InterpolationTypes), TimeInterpolation.LINEAR);
                action.ParameterID = i;
                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                actions.Add(action);
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Applies keyframe actions after IPAZHelper adjusts them for smoothing and for the edit
        /// mode. Both presets are cleared. When bSimulate is true, the command runs asynchronously
        /// and true is returned at once.
        /// </summary>
        private bool SetPropertyGALROZAByAction(OperatorInterpolationAction[] actions, bool bSimulate = false)
        {
            if (!IsActive)
                return false;

            #region

            // CheckPanAndZoomEffect runs before the null and empty guards, so it is called even
            // when the method then returns false.
            CheckPanAndZoomEffect();
            #endregion
            if (_cmdRegistry == null || _seq == null || _track == null || actions.Length == 0)
                return false;

            IPAZHelper helper = PublicInterface.Get<IPAZHelper>();
            // The helper receives the actions by reference for the keyframe-mode change, so the
            // array sent below may be a different one.
            helper.CheckOperatorInterpolationActionsForSmooth(actions, GetCurTimeInterpolation());
            helper.ChangeOperatorInterpolationActionsForKeyframsMode(EditMode, (MTime)(Position - RecIn),
                _FormatterParameter, _FormatterProperty, GetCurTimeInterpolation(), (MTime)FrameLength, ref actions);
            // In Animated mode, end keyframes of synced parameters are realigned unconditionally,
            // with no caller flag.
            if (EditMode == PanAndZoomEditMode.Animated)
                actions = SynchronizeLastkeyframe(actions);
            // Unlike the mode-specific reset, this clears the static and the animated preset
            // together.
            _currentStaticPreset = null;
            _currentAnimationPreset = null;
            actions = AddSavePresetIndexActionToActions(actions);
            IFormatterInterpolationCommand command = _cmdRegistry.CreateCommand<IFormatterInterpolationCommand>();
            ((ISequenceEditCommand)command).SetEditMode(SequenceEditMode.ModifiedShared);
            ((ISequenceEditCommand)command).SetSequence(_seq.ObjectId);
            // This path uses the stored track and clip indices, and Duration as the effect
            // duration, instead of resolving them from the sequence.
            command.TrackIndex = _trackIndex;
            command.ClipIndex = _clipIndex;
            command.Simulate = bSimulate;
            command.EffectDuration = (MTime)Duration;
            command.SetActions(actions);

            if (!CommandSequence.TryLockContext(command))
                return false;

            // The simulation runs asynchronously after the lock succeeds. A non-simulated command
            // returns the result of the synchronous Execute.
            if (bSimulate)
            {
                CommandSequence.ExecuteAsync(command, null, null);
                return true;
            }
            return CommandSequence.Execute(command);

        }

        /// <summary>
        /// Raises IsOnTheFly or IsNotOnTheFly depending on the flag; only one of the two names is
        /// raised per call.
        /// </summary>
        private void IsOnTheFlyEditMode(bool isOnTheFly)
        {
            if (isOnTheFly)
                OnPropertyChanged("IsOnTheFly");
            else
                OnPropertyChanged("IsNotOnTheFly");
        }

        /// <summary>
        /// Clearing CurrentPresetSize marks that no preset size applies any more.
        /// </summary>
        private void OnPAZSetCustom()
        {
            CurrentPresetSize = null;
        }

        public bool IsShowFishEyeCaptrueButton
        {
            get
            {
                // True only for the four fisheye panorama types.
                return (CurPanorama == PanoramaType.SingleFisheyeToStandard) ||
                    (CurPanorama == PanoramaType.SingleFisheyeToEquirectangular) ||
                    (CurPanorama == PanoramaType.DoubleFisheyeToStandard) ||
                    (CurPanorama == PanoramaType.DoubleFisheyeToEquirectangular);
            }
        }

        public bool IsShowCountDownRadioButton
        {
            get
            {
                // True for the three conversions that end in a standard view: 360 to standard, and
                // single or double fisheye to standard.
                return (CurPanorama == PanoramaType.Convert360ToStandard) ||
                    (CurPanorama == PanoramaType.SingleFisheyeToStandard) ||
                    (CurPanorama == PanoramaType.DoubleFisheyeToStandard);
            }
        }
        
        public bool IsPanoramaCountDownOn
        {
            get { return _isPanoramaCountDownOn; }
            set
            {
                // Setters in this region raise notifications only on an actual change, so
                // assigning the current value does nothing.
                if (_isPanoramaCountDownOn != value)
                {
                    _isPanoramaCountDownOn = value;
                    OnPropertyChanged("IsPanoramaCountDownOn");
                }
            }
        }

        public bool IsShowCapture
        {
            get { return _IsShowCapture; }
            set
            {
                if (_IsShowCapture != value)
                {
                    _IsShowCapture = value;
                    OnPropertyChanged("IsShowCapture");
                    // IsEditFishEye is notified as well, so bindings re-read it whenever the
                    // capture flag changes.
                    OnPropertyChanged("IsEditFishEye");
                }
            }
        }

        public int SelectedPanoramaIdx
        {
            get { return _selectedPanoramaIdx; }
            set
            {
                // A value of -1 is ignored, so the stored index and editor stay as they were. A
                // real change triggers RebuildEffectEditor after the notification.
                if (_selectedPanoramaIdx != value && value != -1)
                {
                    _selectedPanoramaIdx = value;
                    OnPropertyChanged("SelectedPanoramaIdx");
                    RebuildEffectEditor();
                }
            }
        }

        public PanoramaType CurPanorama
        {
            get { return _curPanorama; }
            set
            {
                if (_curPanorama != value)
                {
                    _curPanorama = value;
                    OnPropertyChanged("CurPanorama");
                    // The two visibility properties are computed from CurPanorama, so their
                    // notifications are raised here with it.
                    OnPropertyChanged("IsShowFishEyeCaptrueButton");
                    OnPropertyChanged("IsShowCountDownRadioButton");
                }
            }
        }

        public bool IsPresetVisible
        {
            get { return _isPresetVisible; }
            set
            {
                if (_isPresetVisible != value)
                {
                    _isPresetVisible = value;
                    OnPropertyChanged("IsPresetVisible");
                }
            }
        }

        /// <summary>
        /// Raises notifications for all seven panorama enable properties, so bindings query their
        /// getters again. Five of those getters re-evaluate from the current source.
        /// </summary>
        public void Refresh360ButtonIsEnable()
        {
            //360
            OnPropertyChanged("IsInsertAs360ButtonEnable");
            OnPropertyChanged("Is360ToStandardButtonEnable");
            OnPropertyChanged("IsSingleFisheyeToStandardButtonEnable");
            OnPropertyChanged("IsDoubleFisheyeToStandardButtonEnable");
            OnPropertyChanged("IsSingleFisheyeToEquirectangularButtonEnable");
            OnPropertyChanged("IsDoubleFisheyeToEquirectangularButtonEnable");
            OnPropertyChanged("IsEquirectangularToSphericalPanoramaButtonEnable");
        }

        public bool IsInsertAs360ButtonEnable
        {
            get { return _isInsertAs360ButtonEnable; }
            set
            {
                if (_isInsertAs360ButtonEnable != value)
                {
                    _isInsertAs360ButtonEnable = value;
                    OnPropertyChanged("IsInsertAs360ButtonEnable");
                }
            }
        }

         /// <summary>
         /// The getter returns false when there is no source or the source clip is a Video_Clip,
         /// and true for any other object type. The same rule is used by the three fisheye enable
         /// getters that follow.
         /// </summary>
         public bool Is360ToStandardButtonEnable
        {
            get
            {
                if (_source != null)
                {
                    ObjectType type = (_source.As<IBaseClip>()).ObjectType;
                    switch (type)
                    {
                        case ObjectType.Video_Clip:
                            return false;
                        default:
                            return true;
                    }
                }
                return false;
            }
            set
            {
                if (_is360ToStandardButtonEnable != value)
                {
                    _is360ToStandardButtonEnable = value;
                    OnPropertyChanged("Is360ToStandardButtonEnable");
                }
            }
        }

        public bool IsSingleFisheyeToStandardButtonEnable
        {
            get
            {
                if (_source != null)
                {
                    ObjectType type = (_source.As<IBaseClip>()).ObjectType;
                    switch (type)
                    {
                        case ObjectType.Video_Clip:
                            return false;
                        default:
                            return true;
                    }
                }
                return false;
            }
            set
            {
                if (_isSingleFisheyeToStandardButtonEnable != value)
                {
                    _isSingleFisheyeToStandardButtonEnable = value;
                    OnPropertyChanged("IsSingleFisheyeToStandardButtonEnable");
                }
            }
        }

        public bool IsDoubleFisheyeToStandardButtonEnable
        {
            get
            {
                if (_source != null)
                {
                    ObjectType type = (_source.As<IBaseClip>()).ObjectType;
                    switch (type)
                    {
                        case ObjectType.Video_Clip:
                            return false;
                        default:
                            return true;
                    }
                }
                return false;
            }
            set
            {
                if (_isDoubleFisheyeToStandardButtonEnable != value)
                {
                    _isDoubleFisheyeToStandardButtonEnable = value;
                    OnPropertyChanged("IsDoubleFisheyeToStandardButtonEnable");
                }
            }
        }

        public bool IsSingleFisheyeToEquirectangularButtonEnable
        {
            get
            {
                if (_source != null)
                {
                    ObjectType type = (_source.As<IBaseClip>()).ObjectType;
                    switch (type)
                    {
                        case ObjectType.Video_Clip:
                            return false;
                        default:
                            return true;
                    }
                }
                return false;
            }
            set
            {
                if (_isSingleFisheyeToEquirectangularButtonEnable != value)
                {
                    _isSingleFisheyeToEquirectangularButtonEnable = value;
                    OnPropertyChanged("IsSingleFisheyeToEquirectangularButtonEnable");
                }
            }
        }

        public bool IsDoubleFisheyeToEquirectangularButtonEnable
        {
            get
            {
                if (_source != null)
                {
                    ObjectType type = (_source.As<IBaseClip>()).ObjectType;
                    switch (type)
                    {
                        case ObjectType.Video_Clip:
                            return false;
                        default:
                            return true;
                    }
                }
                return false;
            }
            set
            {
                if (_isDoubleFisheyeToEquirectangularButtonEnable != value)
                {
                    _isDoubleFisheyeToEquirectangularButtonEnable = value;
                    OnPropertyChanged("IsDoubleFisheyeToEquirectangularButtonEnable");
                }
            }
        }

        public bool IsEquirectangularToSphericalPanoramaButtonEnable
        {
            get { return _isEquirectangularToSphericalPanoramaButtonEnable; }
            set
            {
                if (_isEquirectangularToSphericalPanoramaButtonEnable != value)
                {
                    _isEquirectangularToSphericalPanoramaButtonEnable = value;
                    OnPropertyChanged("IsEquirectangularToSphericalPanoramaButtonEnable");
                }
            }
        }

        public System.Windows.Input.ICommand PanoramaCommand
        {
            get { return _panoramaCommand; }
        }

        /// <summary>
        /// Ignores non-string parameters and calls made while the current edit effect is not
        /// Panorama. A string that matches no case does nothing.
        /// </summary>
        private void ExecutePanorama(object parameter)
        {
            if (!(parameter is string))
                return;
            if (CurEditEffect != CurEditEffectType.Panorama)
                return;
            switch (parameter as string)
            {
                // Each case toggles one panorama effect by its effect ID and records the matching
                // PanoramaType.
                case "InsertAs360":
                    TogglePanorama(InsertAs360ID, SourceCategories.Effect, PanoramaType.InsertAs360);
                    break;
                case "Convert360ToStandard":
                    TogglePanorama(Convert360ToStandardID, SourceCategories.Effect, PanoramaType.Convert360ToStandard);
                    break;
                case "SingleFisheyeToStandard":
                    TogglePanorama(SingleFisheyeToStandardID, SourceCategories.Effect, PanoramaType.SingleFisheyeToStandard);
                    break;
                case "DoubleFisheyeToStandard":
                    TogglePanorama(DoubleFisheyeToStandardID, SourceCategories.Effect, PanoramaType.DoubleFisheyeToStandard);
                    break;
                case "SingleFisheyeToEquirectangular":
                    TogglePanorama(SingleFisheyeToEquirectangularID, SourceCategories.Effect, PanoramaType.SingleFisheyeToEquirectangular);
                    break;
                case "DoubleFisheyeToEquirectangular":
                    TogglePanorama(DoubleFisheyeToEquirectangularID, SourceCategories.Effect, PanoramaType.DoubleFisheyeToEquirectangular);
                    break;
                case "EquirectangularToSphericalPanorama":
                    {
                        // The starting document version is recorded and protected before any edit
                        // in this case.
                        _equirectangularToSphericalPanoramaBeginDocumentVersion = _timelineModel.Document.DocumentVersion;
                        _timelineModel.Document.SetVersionProtection(_equirectangularToSphericalPanoramaBeginDocumentVersion, true);
                        uint nbTracks = _timelineModel.Sequence.GetTrackCount();
                        uint nbClips = 0;
                        for (uint iTrack = 0; iTrack < nbTracks; iTrack++)
                        {
                            nbClips += _timelineModel.Sequence.GetTrack(iTrack).GetClipCount();
                        }
                        // The sequence is switched to a square format only when there is exactly
                        // one clip across all tracks.
                        if (nbClips == 1)
                            SetVideoFormat(VideoFormatType.SQUARE_ASPECT_RATIO);
                    }

                    TogglePanorama(EquirectangularToSphericalPanoramaID, SourceCategories.Effect, PanoramaType.EquirectangularToSphericalPanorama);
                    // After the toggle, the versions between the recorded start and the current
                    // version are purged. Only then is protection on the start version released.
                    _timelineModel.Document.PurgeBetween(_equirectangularToSphericalPanoramaBeginDocumentVersion, _timelineModel.Document.DocumentVersion);
                    _timelineModel.Document.SetVersionProtection(_equirectangularToSphericalPanoramaBeginDocumentVersion, false);
                    break;
            }
        }

        /// <summary>
        /// Picks a preset of the requested aspect type, based on the current clip's source height,
        /// and applies it as a sequence resolution change.
        /// </summary>
        private void SetVideoFormat(VideoFormatType type)
        {
            IBaseClip clip = _track.GetClip(_clipIndex);
            VideoSourceInfo videoSourceInfo;
            var resolution = clip.As<IResolution>();
            // Source information is read at the clip's ClipIn.
            resolution.GetVideoSourceInfo(clip.ClipIn , out videoSourceInfo);
            VideoFormat fromVideoFormat = videoSourceInfo.VideoFormat;

            var resolutionVideoFormat = new VideoFormat();
            bool isFirstMatch = true;
            for (int i = 0; i < VideoFormatPresets.Presets.Count; i++)
            {
                VideoFormat videoFormat = VideoFormatPresets.Presets[i].VideoSourceInfo.VideoFormat;
                if ((VideoFormatPresets.IsSuqare(videoFormat) && type == VideoFormatType.SQUARE_ASPECT_RATIO) ||
                    (VideoFormatPresets.IsWideScreen21(videoFormat) && type == VideoFormatType.WIDESCREEN21_ASPECT_RATIO))
                {
                    // The first matching preset is kept as the fallback. A later preset replaces
                    // the current pick only if its height is no more than the source's and greater
                    // than the pick's. For example, with heights 720, 1080 and 2160 in that order
                    // and a 1080-high source, the result is 1080.
                    if (isFirstMatch)
                        resolutionVideoFormat = videoFormat;
                    isFirstMatch = false;
                    // take the largest preset that does not exceed the source height
                    if (videoFormat.PixelY <= fromVideoFormat.PixelY && videoFormat.PixelY > resolutionVideoFormat.PixelY)
                        resolutionVideoFormat = videoFormat;
                }
            }

            // If no preset matches the requested type, the default-constructed VideoFormat is what
            // gets passed on.
            _timelineModel.DoEditAction(EditActions.ChangeResolution, EditActionType.Sequence, new EditActionParameterVideoFormat(resolutionVideoFormat, false));
        }
    }
}
