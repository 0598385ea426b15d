/*
 * Turns keyframe and property edits on the selected track into sequence commands. There are two
 * routes: when the inspector selection indexes into _trackIndexList (PipEditEnable), edits become
 * OperatorInterpolationAction arrays applied to clip 0's property effect through
 * ExecutePropertyEffectChange; otherwise they go to the split graph through
 * SplitGraphKeyFrameCommandExecute. New clip property keys are set at PreviewModel.Position. A
 * keyframe drag arrives as non-committing requests followed by a committing one, and
 * _clipPropertyIOP holds the property snapshot between them. RefreshPipItems rebuilds ClipPipInfo
 * from the selected track, clip 0 and the current edit mode.
 */
using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

using Braveren.RenroTia.EditorComponents;
using static Braveren.RenroTia.ElromexTools.JalreVia;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace MontageTemplateEditor
{
    // Description:  This class defines the data content and behavior of the application, not the visualization (interface / views) of that
    // Key Notion:   EditModel class is a subclass of Braveren.RenroTia.ElromexTools.EditorModel
    public partial class MontageTemplateEditorModel : Braveren.RenroTia.ElromexTools.EditorModel, Braveren.AppFramework.IPublicInterface, IMontageTemplateEditorModel
    {
        #region Camera Commands

        #region Paste KeyFrame

        /// <summary>
        /// Copies the keyframe state sampled at _keyFrameCopyTime to the current preview position,
        /// either on every property parameter of clip 0 or through the split graph paste.
        /// </summary>
        private void PasteKeyframeCommandExecute(object Parameter)
        {
            // PipEditEnable guarantees Inspector_SelectedIndex is a valid index into
            // _trackIndexList, so the lookup below cannot go out of range.
            if (PipEditEnable)
            {
                uint trackIndex = _trackIndexList[Inspector_SelectedIndex];
                uint clipIndex = 0;
                // Only clip 0 of the selected track is edited; its property effect is looked up by
                // PropertyEffectID.Operator.
                IEffect effect = SequenceHelper.GetEffect(Sequence, trackIndex, clipIndex, PropertyEffectID.Operator);

                if (effect == null) return;

                ITrack track = Sequence.GetTrack(trackIndex);
                if (track == null) return;

                IOperatorProperty clipIOP = effect.GetProperty(effect.Categories);
                // The property's duration is set to the clip's duration before any parameter is
                // sampled, so InterpolatedValue works over the clip's own time span.
                clipIOP.Duration = track.GetDuration(clipIndex);

                List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
                for (int i = 0; i < _propertyParameterIDs.Length; i++)
                {
                    IParameter parameter = clipIOP.GetParameter(_propertyParameterIDs[i]);

                    // The value is sampled at the copy time, but the key built below is placed at
                    // PreviewModel.Position. For example, a copy made at 2.0 s and a paste at 5.0
                    // s writes the 2.0 s values as new keys at 5.0 s.
                    var parameterValue = parameter.InterpolatedValue(_keyFrameCopyTime);
                    var action = new OperatorInterpolationAction()
                    {
                        type = OperatorInterpolationActionType.SetKey,
                        ParameterID = _propertyParameterIDs[i],
                        key = new Keyframe(
                            new ParameterPoint(parameterValue, PreviewModel.Position)
                            {
                                ParameterPointTimeType = ParameterPointTimeTypes.Time
                            })
                    };
                    actions.Add(action);
                }

                // Commit is true, so the paste is applied as a real change rather than a preview.
                ExecutePropertyEffectChange(trackIndex, clipIndex, actions.ToArray(), true);
            }
            else
            {
                // The two -1.0 arguments are drag time and move offset, which
                // SplitGraphKeyFrameCommandExecute reads only for MoveKeyFrame, so they have no
                // effect on a paste.
                SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.PasteKeyFrame, true, -1.0, -1.0, (double)_keyFrameCopyTime);
            }
        }

        /// <summary>
        /// Paste is offered only after a copy time has been assigned and that time is not negative.
        /// </summary>
        private bool PasteKeyframeCommandCanExecute(object Parameter)
        {
            return (_keyFrameCopyTime.IsAssigned && _keyFrameCopyTime >= (MTime)0.0);
        }

        #endregion Paste KeyFrame

        /// <summary>
        /// Accepts a string, int or double as the target time in seconds. Any other type, including
        /// null, leaves the preview position unchanged.
        /// </summary>
        private void SeekCommandExecute(object parameter)
        {
            double dSeekTime = 0.0;
            if (parameter is string)
                dSeekTime = Convert.ToDouble(parameter as string);
            else if ((parameter is int) || (parameter is double))
                dSeekTime = Convert.ToDouble(parameter);
            else
                return;

            _previewModel.Seek((MTime)dSeekTime);
        }

        #endregion Camera Commands

        #region SplitGraphCommand

        /// <summary>
        /// Builds and runs one split-graph keyframe command on the sequence at the current preview
        /// time. When bCommit is false, the command is marked as a simulation, which gives a
        /// preview of the change during a drag.
        /// </summary>
        public bool SplitGraphKeyFrameCommandExecute(Braveren.TaltaNia.SplitGraphKeyFrameOperator keyFrameOperator, bool bCommit = true, double dragKeyFrameTime = 0.0, double keyFrameTimeOffset = 0.0, double copyKeyFrameTime = 0.0)
        {
            // create the command
            ISplitGraphKeyFrameCommand command = CreateCommand<ISplitGraphKeyFrameCommand>();

            command.SetSequence(_sequence.ObjectId);
            command.SetEditMode(Braveren.TaltaNia.SequenceEditMode.TrackEdit);
            command.CurrentTime = PreviewModel.Position;
            // The total duration is passed through Align with the frame length, the same way
            // keyframe times are handled elsewhere in this class.
            command.Duration = _duration.Align(VideoFormat.FrameLength);
            // SelectIndex picks which split graph the operator acts on.
            command.SelectedGraphIndex = SelectIndex;
            command.KeyFrameOperator = keyFrameOperator;
            command.Simulate = !bCommit;

            // Only a move uses the drag time and offset, and only a paste uses the copy time. The
            // arguments for other operators are ignored.
            if (SplitGraphKeyFrameOperator.MoveKeyFrame == keyFrameOperator)
            {
                command.DragKeyFrameTime = (MTime)dragKeyFrameTime;
                command.KeyFrameMoveOffsetTime = (MTime)keyFrameTimeOffset;
            }
            if (keyFrameOperator == SplitGraphKeyFrameOperator.PasteKeyFrame)
            {
                command.CopyKeyFrameTime = (MTime)copyKeyFrameTime;
            }

            // The second argument is the negation of the commit flag, as it is for the other
            // ExecuteCommand calls here.
            return ExecuteCommand(command, !bCommit);
        }

        /// <summary>
        /// A keyframe cannot be toggled when the preview is at time zero.
        /// </summary>
        public bool CanToggleKeyframe => PreviewModel.Position != new MTime(0.0);

        #endregion SplitGraphCommand

        /// <summary>
        /// Moves the keyframe at e.Items[0].Time by e.MoveOffset on every property parameter of
        /// clip 0, or forwards the move to the split graph. Returns false when nothing is moved
        /// because the list is empty or the key is at the visible start.
        /// </summary>
        private bool ExecuteKeyFrameChangeRequest(KeyframedParametersListChangeRequestArgs e)
        {
            // Don't move if there's no KF
            if (e.Items == null || e.Items.Count == 0)
            {
                return false;
            }

            // Get the time of the KF we want to move
            MTime keyFrameTime = e.Items[0].Time;

            // Don't move the KF at the visible start time
            if (keyFrameTime == VisibleStartTime)
            {
                return false;
            }

            // In the PIP route, each parameter is handled on its own, and only parameters that
            // have a key exactly at keyFrameTime produce an action.
            if (PipEditEnable)
            {
                uint trackIndex = _trackIndexList[Inspector_SelectedIndex];
                uint clipIndex = 0;
                IEffect effect = SequenceHelper.GetEffect(Sequence, trackIndex, clipIndex, PropertyEffectID.Operator);

                if (effect == null) return false;

                ITrack track = Sequence.GetTrack(trackIndex);
                if (track == null) return false;

                // The property is fetched once at the start of a drag and reused until a
                // committing request clears it. Every intermediate move is then measured against
                // the same keyframe times, so e.Items[0].Time still matches even though earlier
                // simulated moves have already run.
                if (_clipPropertyIOP == null)
                {
                    _clipPropertyIOP = effect.GetProperty(effect.Categories);
                    _clipPropertyIOP.Duration = track.GetDuration(clipIndex);
                }

                List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
                for (int i = 0; i < _propertyParameterIDs.Length; i++)
                {
                    IParameter parameter = _clipPropertyIOP.GetParameter(_propertyParameterIDs[i]);
                    IList<Keyframe> keyFrames = parameter.Keyframes;

                    int index;

                    // A linear search for the key whose time equals keyFrameTime. If there is no
                    // match, index ends equal to keyFrames.Count.
                    for(index = 0; index < keyFrames.Count; index++)
                    {
                        if(keyFrames[index].key.Time == keyFrameTime)
                        {
                            break;
                        }
                    }

                    // Don't move the start KF, and only move if a KF exists on that time
                    if (index != 0 && index < keyFrames.Count)
                    {
                        // Get the newKFTime
                        MTime newKFTime = (keyFrameTime + e.MoveOffset).Align(VideoFormat.FrameLength);

                        // Check and make sure the new kf is within range
                        if (newKFTime > _clipPropertyIOP.Duration)
                        {
                            newKFTime = _clipPropertyIOP.Duration;
                        }

                        // The moved key is kept at least one frame after the previous key and,
                        // when a next key exists, at least one frame before it. The checks run in
                        // the order duration, previous key, next key, so a later clamp overrides
                        // an earlier one.
                        if (newKFTime <= keyFrames[index - 1].key.Time)
                        {
                            newKFTime = (keyFrames[index - 1].key.Time + VideoFormat.FrameLength).Align(VideoFormat.FrameLength);
                        }

                        if (index + 1 < keyFrames.Count)
                        {
                            if (newKFTime >= keyFrames[index + 1].key.Time)
                            {
                                // Example: keys at 1 s, 2 s and 3 s, a move of the 2 s key by +1.5
                                // s, and a duration of 4 s. The new time 3.5 s passes the duration
                                // and previous-key checks but is at or past 3 s, so it becomes 3 s
                                // minus one frame length, aligned.
                                newKFTime = (keyFrames[index + 1].key.Time - VideoFormat.FrameLength).Align(VideoFormat.FrameLength);
                            }
                        }

                        // here we move the KF keyFrameTime+e.MoveOffset

                        OperatorInterpolationAction action =new OperatorInterpolationAction()
                        {
                            type = OperatorInterpolationActionType.ModifyKeyframe,
                            key = keyFrames[index],
                            ModifiedKey = new Keyframe(
new ParameterPoint(keyFrames[index].key.Value, newKFTime)
                                {
                                    ParameterPointTimeType = keyFrames[index].key.ParameterPointTimeType
                                },
                                keyFrames[index].AnchorPoints,
                                keyFrames[index].Interpolation,
                                keyFrames[index].TimeInterpolation),
                            ParameterID = _propertyParameterIDs[i]
                        };
                        actions.Add(action);
                    }
                }

                // A non-committing request is sent as a preview. A committing request writes the
                // change and drops the cached property, so the next drag fetches fresh keyframes.
                ExecutePropertyEffectChange(trackIndex, clipIndex, actions.ToArray(), e.Commit);
                if (e.Commit)
                {
                    _clipPropertyIOP = null;
                }
            }
            else
            {
                // Perform the change
                SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.MoveKeyFrame, e.Commit, (double)keyFrameTime, (double)e.MoveOffset);
            }

            return true;
        }

        /// <summary>
        /// The event is marked handled even when no keyframe was moved.
        /// </summary>
        private void OnKeyframeChangeRequest(object sender, KeyframedParametersListChangeRequestArgs e)
        {
            // Perform the change
            this.ExecuteKeyFrameChangeRequest(e);

            e.Handled = true;
        }

        public Braveren.RenroTia.EditorComponents.MovieEditorComponents.PipInfo ClipPipInfo
        {
            get
            {
                return _clipPipInfo;
            }

            // The change notification is raised only when the new value differs from the stored
            // one under the != operator.
            set
            {
                if (_clipPipInfo != value)
                {
                    _clipPipInfo = value;
                    OnPropertyChanged("ClipPipInfo");
                }
            }
        }

        /// <summary>
        /// Rebuilds ClipPipInfo for clip 0 of the selected track at the current preview position.
        /// It is null when there is no document or sequence, the track index is out of range, the
        /// track has no clips, or the preview is at or past the end of clip 0.
        /// </summary>
        private void RefreshPipItems()
        {
            if (Document == null || Sequence == null)
                return;

            Braveren.RenroTia.EditorComponents.MovieEditorComponents.PipInfo clipPipInfo = null;

            // A negative index from GetSelectedTrackIndex becomes a very large value when cast to
            // uint, so the range check below rejects it.
            uint trackIndex = (uint)GetSelectedTrackIndex();

            uint trackCount = this.Sequence.GetTrackCount();

            if (trackIndex < trackCount)
            {
                ITrack track = this.Sequence.GetTrack(trackIndex);
                // Check Track exist
                if ((track != null) && (track.GetClipCount() != 0))
                {
                    // in the scrub, it would be out of range
                    if ((this.PreviewModel.Position < track.GetRecIn(0) + track.GetDuration(0)))
                    {
                        // The timeline position is converted to a time inside clip 0, and the
                        // current edit mode is stored with it.
                        clipPipInfo = new Braveren.RenroTia.EditorComponents.MovieEditorComponents.PipInfo(trackIndex, 0, SequenceHelper.TimelineTimeToClipTime(this.PreviewModel.Position, track, 0), _curEditMode);
                    }
                }
            }

            // Assigning the property here, including null, raises the change notification whenever
            // the value changes.
            this.ClipPipInfo = clipPipInfo;

            // update
            RefreshMotionTrackPath();
        }

        /// <summary>
        /// True when the inspector selection indexes into _trackIndexList. This selects the
        /// per-parameter PIP route over the split-graph route in the keyframe commands.
        /// </summary>
        public bool PipEditEnable
        {
            get { return _inspector_SelectedIndex >= 0 && _inspector_SelectedIndex < _trackIndexList.Count; }
        }

        public Braveren.RenroTia.Api.PipEditMode CurEditMode
        {
            get
            {
                return _curEditMode;
            }
            set
            {
                if (_curEditMode != value)
                {
                    _curEditMode = value;

                    // ClipPipInfo is rebuilt before the notification is raised, because PipInfo
                    // carries the edit mode and would otherwise hold the old one.
                    RefreshPipItems();

                    OnPropertyChanged("CurEditMode");
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Maps the inspector selection to a sequence track index. It falls back to
        /// _selectedShapeTrackIndex when the selection is outside _trackIndexList or names a track
        /// beyond the sequence's track count.
        /// </summary>
        private int GetSelectedTrackIndex()
        {
            // get the source track
            int trackIndex = -1;
            if (Inspector_SelectedIndex >= 0
                && Inspector_SelectedIndex < _trackIndexList.Count)
            {
                trackIndex = (int)_trackIndexList[Inspector_SelectedIndex];
            }

            if (trackIndex < 0 || trackIndex >= _sequence.GetTrackCount())
            {
                trackIndex = _selectedShapeTrackIndex;
            }

            return trackIndex;
        }

        // Applies the value of the given ValuePropertyBase to the matching parameters
        // of the selected track's property effect.
        public bool ExecutePropertyEffectChange(ValuePropertyBase vpb)
        {
            // A negative result wraps to a large uint and fails the track-count check that
            // follows.
            uint trackIndex = (uint)GetSelectedTrackIndex();
            if (trackIndex >= _sequence.GetTrackCount())
            {
                return false;
            }
            
            IEffect effect = SequenceHelper.GetEffect(Sequence, trackIndex, 0, PropertyEffectID.Operator);
            if (effect == null)
            {
                return false;
            }
            ITrack track = Sequence.GetTrack(trackIndex);
            if (track == null)
            {
                return false;
            }

            // The actions that will be executed
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            // Fix bug - When user change the Opacity Linkage with Split Shape, Extra keyframe created.
            // The reason: In the ExcutePropertyEffectChange() function, the function will find all the effect
            // property and find the interploted value to add key, that will mess up the exist keyframe.
            // Solution: Try to avoid add keyframe on those keyframes value.
            List<int> actionedIds = new List<int>();

            double dNewValue = 0.0;
            if (vpb is ValuePropertyDouble)
            {
                // Only double properties are parsed, through their text form under the invariant
                // culture. For other property types dNewValue stays 0.0.
                dNewValue = double.Parse(vpb.ValueToText(), System.Globalization.CultureInfo.InvariantCulture);
            }

            // The switch below adds a SetKey action at the current position for the edited
            // parameter and records its ID in actionedIds, so the later loop does not key it a
            // second time.
            IOperatorProperty clipIOP = null;
            bool bSplitGraphKeyFrameChanged;


            switch (vpb.ID)
            {
                case "PositionH":
                    actions.Add(CreatePropertyValueAction(ParameterID_Property_PositionX, dNewValue));
                    actionedIds.Add(ParameterID_Property_PositionX);
                    break;

                case "PositionV":
                    actions.Add(CreatePropertyValueAction(ParameterID_Property_PositionY, dNewValue));
                    actionedIds.Add(ParameterID_Property_PositionY);
                    break;

                case "PositionZ":
                    actions.Add(CreatePropertyValueAction(ParameterID_Property_PositionZ, dNewValue));
                    actionedIds.Add(ParameterID_Property_PositionZ);
                    break;

                case "SizeH":
                case "SizeV":
                    {
                        // With the size lock on, editing one axis also sets the other through the
                        // lock ratio. With the lock off, only the edited axis is keyed.
                        bool bIsH = vpb.ID.Equals("SizeH");
                        if (vpb.PropertyLocking != null && vpb.PropertyLocking.IsLocked)
                        {
                            ValuePropertyDouble OriHPercent = TheClipPropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH)) as ValuePropertyDouble;
                            ValuePropertyDouble SizeH = TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH)) as ValuePropertyDouble;
                            ValuePropertyDouble SizeV = TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeV)) as ValuePropertyDouble;
                            // If linking is on, the ratio is the current split-graph SizeH /
                            // SizeV. Otherwise it is the lock ratio stored on the clip bag's SizeH
                            // property.
                            double dSizeRatio = (SizeH.Value / SizeV.Value);
                            double dLockRatio = isLinkSize ? dSizeRatio : OriHPercent.PropertyLocking.lockRatio;
                            double dMinRange = ((vpb as ValuePropertyDouble).MinRange);
                            double dMaxRange = (vpb as ValuePropertyDouble).MaxRange;
                            // The locked branch uses the property's Value directly, not the parsed
                            // dNewValue.
                            double dTextBoxValue = (vpb as ValuePropertyDouble).Value;
                            // The other axis is scaled about MinRange. Example: MinRange 0, ratio
                            // 2. Typing H = 150 gives V = 150 / 2 = 75. Typing V = 150 gives H =
                            // 150 * 2 = 300.
                            double dHVValue = bIsH ? (dTextBoxValue - dMinRange) / dLockRatio + dMinRange : (dTextBoxValue - dMinRange) * dLockRatio + dMinRange;
                            // When the derived axis would pass MaxRange it is clamped to MaxRange,
                            // and the typed value is recomputed from the clamped one through the
                            // lock ratio. Only the upper bound is checked here.
                            if (dHVValue > dMaxRange)
                            {
                                dHVValue = dMaxRange;
                                // Continuing the example with MaxRange 200: H = 300 is clamped to
                                // 200, and the typed V is recomputed as 200 / 2 = 100, which keeps
                                // the 2:1 ratio.
                                dTextBoxValue = bIsH ? (dHVValue - dMinRange) * dLockRatio + dMinRange : (dHVValue - dMinRange) / dLockRatio + dMinRange;
                            }
                            // The first action keys the typed axis and the second keys the derived
                            // axis. Both IDs are marked as handled.
                            actions.Add(CreatePropertyValueAction(bIsH ? ParameterID_Property_SizeX : ParameterID_Property_SizeY, dTextBoxValue));
                            actions.Add(CreatePropertyValueAction(bIsH ? ParameterID_Property_SizeY : ParameterID_Property_SizeX, dHVValue));
                            actionedIds.Add(ParameterID_Property_SizeX);
                            actionedIds.Add(ParameterID_Property_SizeY);
                        }
                        else
                        {
                            actions.Add(CreatePropertyValueAction(bIsH ? ParameterID_Property_SizeX : ParameterID_Property_SizeY, dNewValue));
                            actionedIds.Add(bIsH ? ParameterID_Property_SizeX : ParameterID_Property_SizeY);
                        }
                    }
                    break;

                case "RotateAngle":
                    actions.Add(CreatePropertyValueAction(ParameterID_Property_Rotation, dNewValue));
                    actionedIds.Add(ParameterID_Property_Rotation);
                    break;

                case "OpacityValue":
                    actions.Add(CreatePropertyValueAction(ParameterID_Property_Opacity, dNewValue));
                    actionedIds.Add(ParameterID_Property_Opacity);
                    break;

                // GraphicSplit link to geomask

                case "LinkOpacity":
                case "LinkWithSplitShape_Position":
                case "LinkWithSplitShape_Size":
                case "LinkWithSplitShape_Rotation":
                    {
                        // Look for the GeometryMask parameterID for the id of the vpb
                        int parameterID = 9; // which is GeometryMask.iop ParameterID_IsLinkOpacity
                        if (vpb.ID.Equals("LinkWithSplitShape_Position"))
                        {
                            parameterID = 13; // GeometryMask.iop ParameterID_IsLinkPosition
                        }
                        else if (vpb.ID.Equals("LinkWithSplitShape_Size"))
                        {
                            parameterID = 14; // GeometryMask.iop ParameterID_IsLinkSize
                        }
                        else if (vpb.ID.Equals("LinkWithSplitShape_Rotation"))
                        {
                            parameterID = 15; // GeometryMask.iop ParameterID_IsLinkRotation
                        }

                        // The link flag is stored in the geometry mask effect as an int, 1 when
                        // linked and 0 otherwise, in a single Change action at time 0.
                        bool bLinkWithSplitShape = ((vpb as ValuePropertyBool).Value);
                        bool bisLinkOpacity = (parameterID == 9) && bLinkWithSplitShape;

                        // Unlike the property effect above, the geometry mask effect is looked up
                        // by track only, with no clip index.
                        IEffect ogEffect = SequenceHelper.GetEffect(Sequence, trackIndex, GeometryMaskOperatorID.Operator);
                        IOperatorProperty ogIOP = SequenceHelper.GetEffectProperty(Sequence, trackIndex, GeometryMaskOperatorID.Operator);

                        // Set the GeometryMask link parameter
                        IEffectInterpolationCommand interpCommand = CreateCommand<IEffectInterpolationCommand>();
                        interpCommand.EffectId = ogEffect.ObjectId;
                        // This is the duration of the GeometryMask effect
                        interpCommand.EffectDuration = ogIOP.Duration;

                        OperatorInterpolationAction[] ogActions = new OperatorInterpolationAction[1];

                        ogActions[0].type = OperatorInterpolationActionType.Change;

                        ogActions[0].ParameterID = parameterID;

                        ogActions[0].key = new Keyframe(
                            new ParameterPoint(
                                new TypedParameterValue<int>(ParameterType.Int, bLinkWithSplitShape ? 1 : 0),
                                0.0)
                            {
                                ParameterPointTimeType = ParameterPointTimeTypes.Time
                            });

                        interpCommand.SetActions(ogActions);

                        // The flag write is marked as a sub-command only when opacity linking is
                        // being turned on, since the link command below then runs as part of the
                        // same operation.
                        interpCommand.SubCommand = bisLinkOpacity;
                        interpCommand.SyncKeyframes = false;
                        ExecuteCommand(interpCommand, false, false);

                        // Link the content opacity with the split shape
                        if (bisLinkOpacity)
                        {
                            // When opacity is linked, a second command on the sequence ties the
                            // content opacity to the split shape at the current time for this
                            // track.
                            ILinkContentOpacityWithSplitShapeCommand linkSyncCommand = CreateCommand<ILinkContentOpacityWithSplitShapeCommand>();
                            linkSyncCommand.SetSequence(_sequence.ObjectId);
                            linkSyncCommand.SetEditMode(SequenceEditMode.TrackEdit);
                            linkSyncCommand.CurrentTime = PreviewModel.Position;
                            linkSyncCommand.Duration = _duration.Align(VideoFormat.FrameLength);
                            linkSyncCommand.TrackIndex = (int)trackIndex;
                            ExecuteCommand(linkSyncCommand, false, false);
                        }
                        // Link changes return at this point. They do not key the other property
                        // parameters and do not touch the split graph.
                        return true;
                    }

                default:
                    // Property IDs not listed in the switch make no change and return false.
                    return false;
            }

            clipIOP = SequenceHelper.GetEffectProperty(_sequence, trackIndex, 0, PropertyEffectID.Operator);

            if (clipIOP == null)
            {
                return false;
            }

            // add the other keyframes' interpolation
            for (int i = 0; i < _propertyParameterIDs.Length; ++i)
            {
                if (!actionedIds.Contains(_propertyParameterIDs[i]))
                {
                    IParameter param = clipIOP.GetParameter(_propertyParameterIDs[i]);

                    if (param != null)
                    {
                        ParameterValue pv = param.InterpolatedValue(_previewModel.Position);

                        if (pv is TypedParameterValue<double>)
                        {
                            actions.Add(CreatePropertyValueAction(_propertyParameterIDs[i], (pv as TypedParameterValue<double>).Value));
                        }
                        // Int values are widened to double, because CreatePropertyValueAction only
                        // accepts doubles. Values of any other type are skipped.
                        if (pv is TypedParameterValue<int>)
                        {
                            actions.Add(CreatePropertyValueAction(_propertyParameterIDs[i], (pv as TypedParameterValue<int>).Value));
                        }
                    }
                }
            }

            // The split graph is updated only for a finished edit (not while Changing) and only
            // when a graph is selected. In that case the property change runs as a sub-command of
            // that update.
            bSplitGraphKeyFrameChanged = !vpb.Changing && SelectedGraph != null;

            if (
                !ExecutePropertyEffectChange(
                    trackIndex,
                    0,
                    actions.ToArray(),
                    !vpb.Changing,
                    bSplitGraphKeyFrameChanged)
                )
            {
                return false;
            }

            // The short-circuit means ModifyKeyFrame runs only when bSplitGraphKeyFrameChanged is
            // true. Its commit result then becomes the return value.
            return !bSplitGraphKeyFrameChanged || SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.ModifyKeyFrame, true);
        }

        // create a OperatorInterpolationAction from a parameter and its corresponding property value
        private OperatorInterpolationAction CreatePropertyValueAction(int parameterID, double value)
        {
            MTime time = PreviewModel.Position;

            return new OperatorInterpolationAction()
            {
                ParameterID = parameterID,
                key = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Double, value),
                        time)
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Time
                    }),
                type = OperatorInterpolationActionType.SetKey
            };
        }

        // uTrackIndex: index of track that the sequence has
        // uClipIndex: index of clip of the above track
        // actions: actions to be performed on the effect
        // commit: shall we commit the change?
        // isSubCommand: is this execution as part of a larger operation?
        // isSimulate: simulation state of the command
        public bool ExecutePropertyEffectChange(uint uTrackIndex, uint uClipIndex, OperatorInterpolationAction[] actions, bool commit, bool isSubCommand = false, bool isSimulate = false)
        {
            // get the effect
            IEffect clipEffect = SequenceHelper.GetEffect(Sequence, uTrackIndex, uClipIndex, PropertyEffectID.Operator);
            if (clipEffect == null)
                return false;

            // get the track
            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null)
                return false;

            // create the command
            IPropertyChangedCommand command = CreateCommand<IPropertyChangedCommand>();

            command.Simulate = !commit;

            command.EffectId = clipEffect.ObjectId; // this contains all desired properties

            // This is the duration for the source clip, not the preview clip.
            command.EffectDuration = track.GetDuration(uClipIndex);

            // set the CTI
            command.SetPosition(PreviewModel.Position);

            command.ChangeType = PropertyType.Normal;

            command.SetActions(actions);

            // Keys within one frame of each other are treated by the command as the same time.
            // This matches the one-frame spacing kept in the drag code.
            command.KeySnapTolerance = VideoFormat.FrameLength;

            command.SyncKeyframes = false;

            command.SubCommand = isSubCommand;

            command.Simulate = isSimulate;

            return ExecuteCommand(command, !commit, false);
        }


        #endregion Helpers

        /// <summary>
        /// Applies a keyframe operation to every property parameter of the clip at once. Enable and
        /// Disable switch keyframing for all parameters in one parameter command. Add and Delete
        /// build one interpolation action per parameter. Any other type returns false.
        /// </summary>
        private bool ExecutePropertyKeyFrameCommand(uint uTrackIndex, uint uClipIndex, ClipPropertyKeyFrameCommandType keyFrameCommandType)
        {
            // get the effect
            IEffect clipEffect = SequenceHelper.GetEffect(Sequence, uTrackIndex, uClipIndex, PropertyEffectID.Operator);
            if (clipEffect == null)
                return false;

            // get the track
            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null)
                return false;

            if (keyFrameCommandType == ClipPropertyKeyFrameCommandType.EnableKeyFrame ||
                keyFrameCommandType == ClipPropertyKeyFrameCommandType.DisableKeyFrame)
            {
                // create a parameter action
                OperatorParameterAction action = keyFrameCommandType == ClipPropertyKeyFrameCommandType.EnableKeyFrame ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;

                // create the command
                IEffectPropertyParameterCommand command = CreateCommand<IEffectPropertyParameterCommand>();

                command.EffectId = clipEffect.ObjectId; // this contains all desired properties

                command.SetAction(action);
                // _propertyParameterIDs is the same parameter list used by the paste, move and
                // value-change paths.
                command.SetParameterIDs(_propertyParameterIDs);

                // This is the duration for the source clip, not the preview clip.
                command.EffectDuration = track.GetDuration(uClipIndex);

                // set the CTI
                command.SetPosition(PreviewModel.Position);

                command.SyncKeyframes = false;

                return ExecuteCommand(command, false, false);
            }
            else if (keyFrameCommandType == ClipPropertyKeyFrameCommandType.AddKeyFrame ||
                keyFrameCommandType == ClipPropertyKeyFrameCommandType.DeleteKeyFrame)
            {
                // set the actions
                List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

                IOperatorProperty effectProperty = clipEffect.GetProperty(clipEffect.Categories);
                // The duration is set before sampling so that InterpolatedValue at the current
                // time uses the clip's span.
                effectProperty.Duration = track.GetDuration(uClipIndex);

                for (int i = 0; i < _propertyParameterIDs.Length; i++)
                {
                    IParameter parameter = effectProperty.GetParameter(_propertyParameterIDs[i]);

                    OperatorInterpolationAction action = new OperatorInterpolationAction();

                    MTime currentTime = this.PreviewModel.Position;

                    if (keyFrameCommandType == ClipPropertyKeyFrameCommandType.AddKeyFrame)
                    {
                        // An added key records the parameter's current interpolated value, so
                        // adding a key does not change the curve's value at that time.
                        action.key = new Keyframe(
                            new ParameterPoint(
                                parameter.InterpolatedValue(currentTime),
                                currentTime)
                            {
                                ParameterPointTimeType = ParameterPointTimeTypes.Time
                            });
                        action.type = OperatorInterpolationActionType.AddKeyframe;
                    }
                    else
                    {
                        // find the keyframe at the current time
                        int j = 0;
                        // Deleting needs an exact time match with the preview position.
                        for (; j < parameter.Keyframes.Count; j++)
                        {
                            if (parameter.Keyframes[j].key.Time == currentTime)
                            {
                                action.key = parameter.Keyframes[j];
                                break;
                            }
                        }

                        if (j == parameter.Keyframes.Count)
                        {
                            // Parameters with no key at the current time are skipped, so a delete
                            // where no parameter has a key here sends an empty action array.
                            continue;
                        }

                        action.type = OperatorInterpolationActionType.RemoveKeyframe;
                    }
                    action.ParameterID = _propertyParameterIDs[i];
                    actions.Add(action);
                }

                // Both add and delete are committed at once through the shared helper.
                return ExecutePropertyEffectChange(uTrackIndex, uClipIndex, actions.ToArray(), true);
            }
            return false;
        }

        /// <summary>
        /// Appends seven property values of clip 0 at the current preview position and reads the
        /// geometry mask link settings into the ref parameters. The list is not cleared, so callers
        /// pass an empty list to get values at fixed positions.
        /// </summary>
        public bool GetSelectedClipBagProperty(ref List<double> propertyValueList,
            ref bool isLinkOpacity,
            ref int graphID,
            ref bool isLinkSplitShapePosition, ref bool isLinkSplitShapeSize, ref bool isLinkSplitShapeRotate)
        {
            // get the source track
            uint trackIndex = (uint)GetSelectedTrackIndex();
            if (trackIndex >= _sequence.GetTrackCount())
            {
                return false;
            }
            // get the property
            if (propertyValueList == null)
            {
                return false;
            }

            IOperatorProperty clipIOP = SequenceHelper.GetEffectProperty(Sequence, trackIndex, 0, PropertyEffectID.Operator);
            // Position X and Y, size X and Y, rotation and opacity are cast straight to double
            // values. Only position Z is checked for presence and type.
            if (clipIOP == null) return false;


            var PanValue = clipIOP.GetParameter(ParameterID_Property_PositionX).InterpolatedValue(
                              PreviewModel.Position);
            propertyValueList.Add((PanValue as TypedParameterValue<double>).Value);

            var TiltValue = clipIOP.GetParameter(ParameterID_Property_PositionY).InterpolatedValue(
                            PreviewModel.Position);
            propertyValueList.Add((TiltValue as TypedParameterValue<double>).Value);

            // Position Z falls back to 0.0 when the parameter is missing or not a double, so the
            // list always gets a third entry.
            if (clipIOP.GetParameter(ParameterID_Property_PositionZ) != null)
            {
                var DepthValue = clipIOP.GetParameter(ParameterID_Property_PositionZ).InterpolatedValue(
                                    PreviewModel.Position);
                if (DepthValue is TypedParameterValue<double>)
                    propertyValueList.Add((DepthValue as TypedParameterValue<double>).Value);
                else
                    propertyValueList.Add(0.0);
            }
            else
            {
                propertyValueList.Add(0.0);
            }

            var HeightValue = clipIOP.GetParameter(ParameterID_Property_SizeX).InterpolatedValue(
                PreviewModel.Position);
            propertyValueList.Add((HeightValue as TypedParameterValue<double>).Value);

            var ZoomValue = clipIOP.GetParameter(ParameterID_Property_SizeY).InterpolatedValue(
                               PreviewModel.Position);
            propertyValueList.Add((ZoomValue as TypedParameterValue<double>).Value);

            var RollValue = clipIOP.GetParameter(ParameterID_Property_Rotation).InterpolatedValue(
                               PreviewModel.Position);
            // Rotation is stored negated in the list.
            propertyValueList.Add(-(RollValue as TypedParameterValue<double>).Value);

            var OpacityValue = clipIOP.GetParameter(ParameterID_Property_Opacity).InterpolatedValue(
                               PreviewModel.Position);
            propertyValueList.Add((OpacityValue as TypedParameterValue<double>).Value);

            IOperatorProperty ogIOP = SequenceHelper.GetEffectProperty(_sequence, trackIndex, GeometryMaskOperatorID.Operator);

            // If the geometry mask effect is missing, this returns false, but the seven property
            // values have already been appended.
            if (ogIOP == null) return false;

            // The link and graph settings are read at time zero, the same time at which the link
            // cases of ExecutePropertyEffectChange write them.
            var isLinkOpacityValue = ogIOP.GetParameter(9).InterpolatedValue(new MTime(0.0));
            isLinkOpacity = (isLinkOpacityValue as TypedParameterValue<int>).Value == 1;

            // The value of geometry mask parameter 5 is returned as graphID.
            var graphIDValue = ogIOP.GetParameter(5).InterpolatedValue(new MTime(0.0));
            graphID = (graphIDValue as TypedParameterValue<int>).Value;

            // Also send over GeometryMask LinkSplitShape_Position / Size / Rotation Parameter
            IParameter linkSplitShapePositionParameter = ogIOP.GetParameter(13);
            ParameterValue linkSplitShapePositionValue = null;
            // Each of the three split-shape link flags defaults to true when its parameter is
            // absent. When present, a flag is true only if the stored int is exactly 1.
            if (linkSplitShapePositionParameter == null)
            {
                // This should alway been enabled if .og is created by graphics split
                isLinkSplitShapePosition = true;
            }
            else
            {
                linkSplitShapePositionValue = linkSplitShapePositionParameter.InterpolatedValue(new MTime(0.0));
                isLinkSplitShapePosition = (linkSplitShapePositionValue as TypedParameterValue<int>).Value == 1;
            }

            ParameterValue linkSplitShapeSizeValue = null;
            // The same parameter variable is reused here for parameter 14 and below for parameter
            // 15.
            linkSplitShapePositionParameter = ogIOP.GetParameter(14);
            if (linkSplitShapePositionParameter == null)
            {
                // This should alway been enabled if .og is created by graphics split
                isLinkSplitShapeSize = true;
            }
            else
            {
                linkSplitShapeSizeValue = linkSplitShapePositionParameter.InterpolatedValue(new MTime(0.0));
                isLinkSplitShapeSize = (linkSplitShapeSizeValue as TypedParameterValue<int>).Value == 1;
            }

            ParameterValue linkSplitShapeRotationValue = null;
            linkSplitShapePositionParameter = ogIOP.GetParameter(15);
            if (linkSplitShapePositionParameter == null)
            {
                // This should alway been enabled if .og is created by graphics split
                isLinkSplitShapeRotate = true;
            }
            else
            {   
                linkSplitShapeRotationValue = linkSplitShapePositionParameter.InterpolatedValue(new MTime(0.0));
                isLinkSplitShapeRotate = (linkSplitShapeRotationValue as TypedParameterValue<int>).Value == 1;
            }

            // True means the seven values were appended and all link flags and graphID were set.
            return true;
        }
    }
}
