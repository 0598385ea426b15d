/*
 * Turns volume-keyframe, pan-keyframe and clip-speed edit requests into engine commands for the
 * timeline. The private volume helpers resolve an effect's operator property and then take one of
 * three routes: they build an IPropertyChangedCommand from the command registry, send Set actions
 * through property-change helpers, or route drag edits through the shared tmp_dragkvpList. Slip,
 * Move and Level build that list lazily and clear it after a Test call. The DoEditAction handlers
 * fill sequence commands from an edit-parameter object, return success at once for Help, and
 * report the outcome as CanDo on the result. Only an Execute action type asks for real execution,
 * while the helpers treat a Test action as a simulation.
 */
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.Helper;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;



#pragma warning disable CA1416

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Business layer class. Handles the communication to the pinnacle engine.
    /// Derived from SequenceModel.
    /// </summary>    
    public partial class TimelineModel : SequenceModel, ITimelineModel, IVolumeOperator, IResolutionSettings
    {
        /// <summary>
        /// Parameter ID that every volume-keyframe helper here reads, deletes or sets;
        /// DeletePropertyKeyframes also uses it to exclude that parameter when deleting across all
        /// parameters.
        /// </summary>
        private const int VolumeKeyframeParameterId = 6;

        #region Volume Keyframe
        /// <summary>
        /// Delete dynamic properties keyframes located in the same time position in a property.
        /// </summary>
        /// <param name="property">A property of a clip or transition.</param>
        /// <param name="duration">The duration of a property.</param>
        /// <param name="position">The position of a keyframe.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="type">The type of all parameters.</param>
        private void DeletePropertyKeyframes(IEffect property, MTime duration, MTime position,
            EditActionType actionType, Braveren.TaltaNia.Commands.Sequence.PropertyType type)
        {
            // Resolves the operator property for the effect's own categories; without it there are
            // no parameters to search, so the method returns before touching the command registry.
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }
            // The caller's duration is written onto the property before any keyframe is inspected;
            // the same value is later sent as the command's EffectDuration.
            iop.Duration = duration;

            // A Test action is the only one treated as simulate-only; the flag both drives
            // command.Simulate and is passed as the commit flag to ExecuteCommand.
            bool bSimulateOnly = actionType == EditActionType.Test;
            ICommandRegistry cmdReg = PublicInterface.Get<ICommandRegistry>();
            if (cmdReg == null)
            {
                return;
            }
            // Holds the volume parameter ID: the AllParameters branch skips it, and the Level
            // branch deals only with it.
            int paramsNum = VolumeKeyframeParameterId;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            switch (type)
            {
                #region Delete all parameters
                // For every other parameter, only the first keyframe whose time equals position
                // exactly is queued for deletion, so there is at most one delete action per
                // parameter; e.g. three such parameters, each with a key at position, yield three
                // actions.
                case Braveren.TaltaNia.Commands.Sequence.PropertyType.AllParameters:
                    {
                        foreach (IParameter parameter in iop.Parameters)
                        {
                            if (parameter.ID != paramsNum)
                            {
                                foreach (Keyframe pkey in parameter.Keyframes)
                                {
                                    if (pkey.key.Time == position)
                                    {
                                        OperatorInterpolationAction oia = new OperatorInterpolationAction();
                                        oia.type = OperatorInterpolationActionType.Delete;
                                        oia.ParameterID = parameter.ID;
                                        oia.key = pkey;
                                        actions.Add(oia);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                #endregion
                #region Delete volume parameter
                case Braveren.TaltaNia.Commands.Sequence.PropertyType.Level:
                    {
                        // Level deletion needs the volume parameter to exist and have keyframes
                        // enabled; otherwise nothing is sent.
                        IParameter pParameter = iop.GetParameter(paramsNum);
                        if (pParameter == null || !pParameter.KeyframesEnabled)
                            return;
                        // As in the AllParameters branch, only the first keyframe at exactly this
                        // time is deleted.
                        foreach (Keyframe pkey in pParameter.Keyframes)
                        {
                            if (pkey.key.Time == position)
                            {
                                OperatorInterpolationAction oia = new OperatorInterpolationAction();
                                oia.type = OperatorInterpolationActionType.Delete;
                                oia.ParameterID = pParameter.ID;
                                oia.key = pkey;
                                actions.Add(oia);
                                break;
                            }
                        }
                    }
                    break;
                #endregion
                // Any other PropertyType collects no actions and so ends at the empty check below.
                default:
                    break;
            }
            // No matching keyframe means no command is created or executed.
            if (actions.Count == 0)
            {
                return;
            }
            // The command carries the collected delete actions, the effect identity and duration,
            // and a frame-aligned position, while the keyframe match above compared against the
            // unaligned position.
            IPropertyChangedCommand command = cmdReg.CreateCommand<IPropertyChangedCommand>();
            // assign input parameters
            command.Simulate = !bSimulateOnly;
            command.EffectId = property.ObjectId;
            command.SetAction(OperatorParameterAction.None);
            command.SetParameterIDs(null);
            command.EffectDuration = duration;
            command.SetPosition(position.Align(FrameLength));
            command.ChangeType = type;
            command.SetActions(actions.ToArray());

            // Key snapping tolerance is one frame length, the same value used to align the
            // position.
            command.KeySnapTolerance = FrameLength;
            // bSimulateOnly is passed as the commit flag, so a Test deletion runs synchronously
            // and any other action type is queued asynchronously.
            ExecuteCommand(command, bSimulateOnly);
        }

        /// <summary>
        /// Execute a command.
        /// </summary>
        /// <param name="cmd">Command to be executed.</param>
        /// <param name="commit">Whether to execute the command synchronously.</param>
        private void ExecuteCommand(ICommand cmd, bool commit)
        {
            // The context lock is tried with a zero argument; if it cannot be taken, the command
            // is neither executed nor queued and the caller gets no indication. The DoEditAction
            // handlers use a separate three-argument ExecuteCommand that returns a bool, while
            // this form serves only DeletePropertyKeyframes and EffectKeyframeAction_DeleteAllKey.
            if (CommandSequence.TryLockContext(cmd, 0))
            {
                // When commit is true the command runs synchronously through
                // CommandSequence.Execute; when false it goes to ExecuteAsync with null for both
                // extra arguments.
                if (commit)
                {
                    CommandSequence.Execute(cmd);
                }
                else
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                }
            }
        }

        /// <summary>
        /// Delete all keyframes of a specific clip.
        /// </summary>
        /// <param name="property">Effect used as operator of a clip.</param>
        /// <param name="ClipDuration">Duration of a clip.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="param">Parameters passed to call DoEditAction of EditActionParameterKeyFrame.</param>
        /// <param name="testOnly">Whether the action is a test or real one.</param>
        private void EffectKeyframeAction_DeleteAllKey(IEffect property, MTime ClipDuration, EditActionType actionType,
            EditActionParameterVolumeKeyFrame param, bool testOnly)
        {
            // Only the property's existence is checked here; unlike the other helpers, its
            // duration is not updated, and ClipDuration is sent only as the command's
            // EffectDuration.
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }

            bool bSimulateOnly = actionType == EditActionType.Test;
            ICommandRegistry cmdReg = PublicInterface.Get<ICommandRegistry>();
            if (cmdReg == null)
            {
                return;
            }
            // The command is restricted to the single volume parameter ID.
            List<int> paramsID = new List<int>();
            paramsID.Add(VolumeKeyframeParameterId);
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[1];
            // A single Set action with value 100 at param.Position accompanies InitAllKeyframes;
            // the command's own position is 0 rather than the edit position.
            actions[0] = GetSetAction(VolumeKeyframeParameterId, 100, param.Position);
            IPropertyChangedCommand command = cmdReg.CreateCommand<IPropertyChangedCommand>();
            // assign input parameters           
            command.Simulate = !bSimulateOnly;
            command.EffectId = property.ObjectId;
            command.SetAction(OperatorParameterAction.InitAllKeyframes);
            command.SetParameterIDs(paramsID.ToArray());
            command.EffectDuration = ClipDuration;
            command.SetPosition(0);
            // Change type is Level, matching the volume-only parameter list.
            command.ChangeType = Braveren.TaltaNia.Commands.Sequence.PropertyType.Level;
            command.SetActions(actions);

            command.KeySnapTolerance = FrameLength;
            // As in DeletePropertyKeyframes, a Test action runs synchronously and others
            // asynchronously.
            ExecuteCommand(command, bSimulateOnly);
        }

        /// <summary>
        /// Add a keyframe to a specific clip.
        /// </summary>
        /// <param name="property">Effect used as operator of a clip.</param>
        /// <param name="ClipDuration">Duration of a clip.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="param">Parameters passed to call DoEditAction of EditActionParameterKeyFrame.</param>
        /// <param name="testOnly">Whether the action is a test or real one.</param>
        private void EffectKeyframeAction_Add(IEffect property, MTime ClipDuration, EditActionType actionType,
            EditActionParameterVolumeKeyFrame param, bool testOnly)
        {
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }
            iop.Duration = ClipDuration;

            // Samples the volume parameter's interpolated value at the edit position aligned to
            // FrameLength; Parameters is indexed with the same constant that serves as ParameterID
            // elsewhere.
            TypedParameterValue<double> pvOld = iop.Parameters[VolumeKeyframeParameterId].InterpolatedValue(param.Position.Align(FrameLength)) as TypedParameterValue<double>;

            // If the sampled value is not a TypedParameterValue<double>, no keyframe is added.
            if (pvOld == null)
                return;
            double dOldvalue = pvOld.Value;
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[1];
            // The new key gets the sampled value at the same aligned position, so a keyframe
            // appears there holding the level the curve already had at that point.
            actions[0] = GetSetAction(VolumeKeyframeParameterId, dOldvalue, param.Position.Align(FrameLength));
            // The boolean is true only for Test actions; the Level change type is passed along
            // with the single Set action.
            ExecutePropertyEffectChange(actions, property, ClipDuration,
                Braveren.TaltaNia.Commands.Sequence.PropertyType.Level, actionType == EditActionType.Test);
        }

        /// <summary>
        /// Slip the keyframes of a specific clip.
        /// </summary>
        /// <param name="property">Effect used as operator of a clip.</param>
        /// <param name="ClipDuration">Duration of a clip.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="param">Parameters passed to call DoEditAction of EditActionParameterKeyFrame.</param>
        /// <param name="testOnly">Whether the action is a test or real one.</param>
        private void EffectKeyframeAction_Slip(IEffect property, MTime ClipDuration, EditActionType actionType,
            EditActionParameterVolumeKeyFrame param, bool testOnly)
        {
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }
            iop.Duration = ClipDuration;

            // tmp_dragkvpList is shared by Slip, Move and Level. It is built from the volume
            // keyframes on the first call and reused until a Test call clears it, so consecutive
            // non-Test calls work from the same snapshot and SeekOffset.
            if (tmp_dragkvpList == null)
            {
                tmp_dragkvpList = new KeyframedParametersList();
                tmp_dragkvpList.EffectID = property.ObjectId;
                tmp_dragkvpList.EffectDuration = ClipDuration;
                tmp_dragkvpList.CommandSequence = CommandSequence;
                tmp_dragkvpList.SeekCommand = null;
                // SeekOffset records the position of the call that built the list, not of later
                // calls.
                tmp_dragkvpList.SeekOffset = param.Position;
                tmp_dragkvpList.FrameLength = FrameLength;


                KeyframeList pParameter = new KeyframeList();
                pParameter.ParameterID = VolumeKeyframeParameterId;
                // Keyframes are copied into a new list before iterating, so the loop enumerates a
                // fixed copy rather than the parameter's own collection.
                var lstKeys = new List<Keyframe>(iop.Parameters[VolumeKeyframeParameterId].Keyframes);
                foreach (Keyframe pkey in lstKeys)
                    pParameter.Add(new KeyframeListItem(pkey, "Transparency"));

                tmp_dragkvpList.Add(pParameter);
            }
            // Shift is applied from param.Position; the last argument tells the list whether this
            // is a Test call.
            tmp_dragkvpList.Slip(param.Position, param.Shift, actionType == EditActionType.Test);
            // After a Test call the cached list is discarded, so the next call rebuilds it from
            // the keyframes then stored on the parameter.
            if (actionType == EditActionType.Test)
            {
                tmp_dragkvpList = null;
            }
        }

        /// <summary>
        /// Move a keyframe to a specific clip.
        /// </summary>
        /// <param name="property">Effect used as operator of a clip.</param>
        /// <param name="ClipDuration">Duration of a clip.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="param">Parameters passed to call DoEditAction of EditActionParameterKeyFrame.</param>
        /// <param name="testOnly">Whether the action is a test or real one.</param>
        private void EffectKeyframeAction_Move(IEffect property, MTime ClipDuration, EditActionType actionType,
            EditActionParameterVolumeKeyFrame param, bool testOnly)
        {
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }
            iop.Duration = ClipDuration;
            // param.Value is scaled by 100 and clamped to 0..100; e.g. 0.75 becomes 75, 1.3
            // becomes 100 and -0.2 becomes 0.
            double value = param.Value * 100;
            value = Math.Min(100, Math.Max(0, value));

            // Same lazy construction as in Slip; here ParameterID is assigned after the copy is
            // made, which does not change the resulting list.
            if (tmp_dragkvpList == null)
            {
                tmp_dragkvpList = new KeyframedParametersList();
                tmp_dragkvpList.EffectID = property.ObjectId;
                tmp_dragkvpList.EffectDuration = ClipDuration;
                tmp_dragkvpList.CommandSequence = CommandSequence;
                tmp_dragkvpList.SeekCommand = null;
                tmp_dragkvpList.SeekOffset = param.Position;
                tmp_dragkvpList.FrameLength = FrameLength;

                KeyframeList pParameter = new KeyframeList();
                var lstKeys = new List<Keyframe>(iop.Parameters[VolumeKeyframeParameterId].Keyframes);
                pParameter.ParameterID = VolumeKeyframeParameterId;
                foreach (Keyframe pkey in lstKeys)
                    pParameter.Add(new KeyframeListItem(pkey, "Transparency"));

                tmp_dragkvpList.Add(pParameter);
            }
            // Passes the clamped level together with the shift from param.Position, so the move
            // can change both the time and the value of the key.
            tmp_dragkvpList.TransparencyKeyframeMove(param.Position, param.Shift, value, actionType == EditActionType.Test);
            if (actionType == EditActionType.Test)
            {
                tmp_dragkvpList = null;
            }
        }

        /// <summary>
        /// Adjust a keyframe to a specific clip.
        /// </summary>
        /// <param name="property">Effect used as operator of a clip.</param>
        /// <param name="ClipDuration">Duration of a clip.</param>
        /// <param name="actionType">The type of the action.</param>
        /// <param name="param">Parameters passed to call DoEditAction of EditActionParameterKeyFrame.</param>
        /// <param name="testOnly">Whether the action is a test or real one.</param>
        private void EffectKeyframeAction_Level(IEffect property, MTime ClipDuration, EditActionType actionType,
            EditActionParameterVolumeKeyFrame param, bool testOnly)
        {
            IOperatorProperty iop = property.GetProperty(property.Categories);
            if (iop == null)
            {
                return;
            }
            iop.Duration = ClipDuration;
            // Same 0..100 scaling and clamping as in Move.
            double value = param.Value * 100;
            value = Math.Min(100, Math.Max(0, value));

            OperatorInterpolationAction[] actions = null;
            // With keyframes enabled, the level change goes through the shared drag list;
            // otherwise a single Set action is sent directly.
            if (iop.GetParameter(VolumeKeyframeParameterId).KeyframesEnabled)
            {
                if (tmp_dragkvpList == null)
                {
                    tmp_dragkvpList = new KeyframedParametersList();
                    tmp_dragkvpList.EffectID = property.ObjectId;
                    tmp_dragkvpList.EffectDuration = ClipDuration;
                    tmp_dragkvpList.CommandSequence = CommandSequence;
                    tmp_dragkvpList.SeekCommand = null;
                    tmp_dragkvpList.SeekOffset = param.Position;
                    tmp_dragkvpList.FrameLength = FrameLength;

                    KeyframeList pParameter = new KeyframeList();
                    pParameter.ParameterID = VolumeKeyframeParameterId;
                    var lstKeys = new List<Keyframe>(iop.Parameters[VolumeKeyframeParameterId].Keyframes);
                    foreach (Keyframe pkey in lstKeys)
                        pParameter.Add(new KeyframeListItem(pkey, "Transparency"));

                    tmp_dragkvpList.Add(pParameter);
                }
                // Applies the clamped value at param.Position through the cached list.
                tmp_dragkvpList.Level(param.Position, value, actionType == EditActionType.Test);
                if (actionType == EditActionType.Test)
                {
                    tmp_dragkvpList = null;
                    return;
                }
            }
            else
            {
                // Without keyframes, one Set action at the unaligned param.Position carries the
                // new level through ExecutePropertyChange, which, unlike the Add path, is given no
                // change type.
                actions = new OperatorInterpolationAction[1];
                actions[0] = GetSetAction(VolumeKeyframeParameterId, value, param.Position);
                ExecutePropertyChange(actions, property, ClipDuration, actionType == EditActionType.Test);
            }
        }

        /// <summary>
        /// Builds a Set action for one parameter whose key holds a double value at pos, with
        /// constant value interpolation and linear time interpolation; DeleteAllKey, Add and Level
        /// all use it.
        /// </summary>
        private OperatorInterpolationAction GetSetAction(int ParameterID, double value, MTime pos)
        {
            return new OperatorInterpolationAction()
            {
                type = OperatorInterpolationActionType.Set,
                ParameterID = ParameterID,
                key = new Keyframe(new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), pos), null,
                        InterpolationTypes.Constant, TimeInterpolation.Linear)
            };
        }
        #endregion

        #region IVolumeOperator
        /// <summary>
        /// Translates a volume keyframe edit into an ISequenceVolumeKeyframeCommand on the current
        /// sequence.
        /// </summary>
        private IEditActionResult DoEditAction_volumeKeyFrame(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // Help requests succeed immediately without creating any command; every DoEditAction
            // handler below does the same.
            if (actionType == EditActionType.Help)
            {
                return EditActionResultBase.SuccessResult;
            }

            // Starts from the error result, which is returned with no CanDo set when the action
            // has no mapping below.
            IEditActionResult result = EditActionResultBase.ErrorResult;
            // Callers must pass an EditActionParameterVolumeKeyFrame, since the cast result is
            // dereferenced without a null check.
            EditActionParameterVolumeKeyFrame param = parameter as EditActionParameterVolumeKeyFrame;
            ISequenceVolumeKeyframeCommand cmdBase = CreateCommand<ISequenceVolumeKeyframeCommand>();
            cmdBase.SetSequence(GetSequence());
            cmdBase.SetEditMode(EditMode);

            // All edit fields are copied before the action is known, including Shift and UseSnap,
            // which is passed as SnapVolume.
            cmdBase.Position = param.Position;
            cmdBase.TrackIndex = param.TrackIndex;
            cmdBase.ObjectIndex = param.ClipIndex;
            cmdBase.Volume = param.Value;
            cmdBase.Shift = param.Shift;
            cmdBase.SnapVolume = param.UseSnap;

            // Each listed view action maps to the sequence action of the same name; any other
            // value, such as AdjustKey, returns the error result and the prepared command is never
            // executed.
            switch (param.Action)
            {
                case ViewKeyFrameListAction.DeleteAllKeys:
                    cmdBase.Action = SequenceVolumeKeyframeAction.DeleteAllKeys;
                    break;
                case ViewKeyFrameListAction.AddKey:
                    cmdBase.Action = SequenceVolumeKeyframeAction.AddKey;
                    break;
                case ViewKeyFrameListAction.DeleteKey:
                    cmdBase.Action = SequenceVolumeKeyframeAction.DeleteKey;
                    break;
                case ViewKeyFrameListAction.Move:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Move;
                    break;
                case ViewKeyFrameListAction.GoTo:
                    cmdBase.Action = SequenceVolumeKeyframeAction.GoTo;
                    break;
                case ViewKeyFrameListAction.Back:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Back;
                    break;
                case ViewKeyFrameListAction.Reset:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Reset;
                    break;
                case ViewKeyFrameListAction.Next:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Next;
                    break;
                case ViewKeyFrameListAction.Level:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Level;
                    break;
                case ViewKeyFrameListAction.Previous:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Previous;
                    break;
                case ViewKeyFrameListAction.Slip:
                    cmdBase.Action = SequenceVolumeKeyframeAction.Slip;
                    break;
                default:
                    return result;
            }
            // The command runs for real only when actionType is Execute; CanDo records what the
            // three-argument ExecuteCommand returns, with testOnly passed through.
            result.CanDo = ExecuteCommand(cmdBase, actionType == EditActionType.Execute, testOnly);

            return result;
        }

        /// <summary>
        /// Volume knob adjustment uses ISequenceTrackKnobCommand instead of the keyframe command
        /// and never reads param.Action.
        /// </summary>
        private IEditActionResult DoEditAction_volumeKeyFrameAdjust(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Help)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterVolumeKeyFrame param = parameter as EditActionParameterVolumeKeyFrame;

            ISequenceTrackKnobCommand cmdSeq = CreateCommand<ISequenceTrackKnobCommand>();
            cmdSeq.SetSequence(GetSequence());
            cmdSeq.SetEditMode(EditMode);
            cmdSeq.Position = param.Position;
            cmdSeq.TrackIndex = param.TrackIndex;
            cmdSeq.ObjectIndex = param.ClipIndex;
            cmdSeq.Volume = param.Value;
            // Unlike the keyframe handler, this passes SnapRange rather than UseSnap and sends no
            // Shift.
            cmdSeq.SnapRange = param.SnapRange;
            // bAddKeyframe is always true on this path.
            cmdSeq.bAddKeyframe = true;

            result.CanDo = ExecuteCommand(cmdSeq, actionType == EditActionType.Execute, testOnly);

            return result;
        }

        /// <summary>
        /// Builds one of three pan command types depending on param.Action, then executes it
        /// through the same CanDo path as the volume handlers.
        /// </summary>
        private IEditActionResult DoEditAction_panKeyFrame(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Help)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;
            // Requires an EditActionParameterPanKeyFrame, which every branch dereferences.
            EditActionParameterPanKeyFrame param = parameter as EditActionParameterPanKeyFrame;
            ICommand cmdBase = null;




            switch (param.Action)
            {
                // Deleting all pan keys only identifies the track and clip; no position is sent.
                case ViewKeyFrameListAction.DeleteAllKeys:
                    {
                        ISequenceTrackPanningDeleteAllCommand cmdSeqTpda = CreateCommand<ISequenceTrackPanningDeleteAllCommand>();
                        cmdSeqTpda.SetSequence(GetSequence());
                        cmdSeqTpda.SetEditMode(EditMode);
                        cmdSeqTpda.TrackIndex = param.TrackIndex;
                        cmdSeqTpda.ObjectIndex = param.ClipIndex;
                        cmdBase = cmdSeqTpda;
                        break;
                    }
                // Deleting one pan key also sends the position.
                case ViewKeyFrameListAction.DeleteKey:
                    {
                        ISequenceTrackPanningDeleteCommand cmdSeqTrackPanDel = CreateCommand<ISequenceTrackPanningDeleteCommand>();
                        cmdSeqTrackPanDel.SetSequence(GetSequence());
                        cmdSeqTrackPanDel.SetEditMode(EditMode);
                        cmdSeqTrackPanDel.Position = param.Position;
                        cmdSeqTrackPanDel.TrackIndex = param.TrackIndex;
                        cmdSeqTrackPanDel.ObjectIndex = param.ClipIndex;
                        cmdBase = cmdSeqTrackPanDel;
                        break;
                    }
                // AdjustKey uses the pan knob command but sets only position, indices and Focus,
                // leaving the pan values and SnapRange unset.
                case ViewKeyFrameListAction.AdjustKey:
                    {
                        ISequenceTrackPanKnobCommand cmdSeq = CreateCommand<ISequenceTrackPanKnobCommand>();
                        cmdSeq.SetSequence(GetSequence());
                        cmdSeq.SetEditMode(EditMode);
                        cmdSeq.Position = param.Position;
                        cmdSeq.TrackIndex = param.TrackIndex;
                        cmdSeq.ObjectIndex = param.ClipIndex;
                        cmdSeq.Focus = param.Focus;

                        cmdBase = cmdSeq;
                        break;
                    }
                // Every other action, including AddKey or Move, sends the full pan state: snap
                // range, angle, X/Y position, spread, center, LFE, LFE-only, focus and the
                // force-keyframe flag.
                default:
                    {
                        ISequenceTrackPanKnobCommand cmdSeq = CreateCommand<ISequenceTrackPanKnobCommand>();
                        cmdSeq.SetSequence(GetSequence());
                        cmdSeq.SetEditMode(EditMode);
                        cmdSeq.Position = param.Position;
                        cmdSeq.SnapRange = param.SnapRange;
                        cmdSeq.TrackIndex = param.TrackIndex;
                        cmdSeq.ObjectIndex = param.ClipIndex;

                        cmdSeq.Angle = param.Angle;
                        cmdSeq.XPos = param.XPos;
                        cmdSeq.YPos = param.YPos;
                        cmdSeq.Spread = param.Spread;
                        cmdSeq.Center = param.Center;
                        cmdSeq.LFE = param.LFE;
                        cmdSeq.LFEonly = param.LFEonly;
                        cmdSeq.Focus = param.Focus;
                        cmdSeq.bForceKeyframe = param.bForceKeyframe;

                        cmdBase = cmdSeq;
                        break;
                    }
            }
            if (cmdBase == null)
            {
                return result;
            }



            // As for volume, real execution requires actionType Execute.
            result.CanDo = ExecuteCommand(cmdBase, actionType == EditActionType.Execute, testOnly);

            return result;
        }
        #endregion

        #region IClipApplySpeedEffect
        // support multiple selection speed change
        private IEditActionResult DoEditAction_clipApplySpeedEffect(EditActionType actionType,
            EditActionParameterBase parameter, bool testOnly)
        {
            // Applies the same speed settings to every selected clip, filler or title across all
            // tracks, sending one command per clip.
            if (actionType == EditActionType.Help)
                return EditActionResultBase.SuccessResult;

            // If no selected clip of an accepted type exists, the error result comes back with
            // CanDo never assigned.
            IEditActionResult result = EditActionResultBase.ErrorResult;
            // Track and clip indices are uint and are passed to the command as they are; a null
            // track is skipped.
            for (uint i = 0; i < Sequence.GetTrackCount(); ++i)  // loop tracks.
            {
                ITrack track = Sequence.GetTrack(i);
                if (track != null)
                {
                    for (uint j = 0; j < track.GetTrackLength(); ++j)  // loop clips.
                    {
                        IBaseClip clip = track.GetClip(j);
                        if (track.IsSelected(j))
                        {
                            // Only Clip, Filler and Title object types receive the speed effect;
                            // other selected objects are passed over.
                            if (clip.ObjectType == ObjectType.Clip ||
                                clip.ObjectType == ObjectType.Filler ||
                                clip.ObjectType == ObjectType.Title)
                            {
                                IClipSpeedApplyEffectCommand cmdApply = CreateCommand<IClipSpeedApplyEffectCommand>();
                                // The parameter is cast inside the loop, once per matching clip,
                                // and must be an EditActionParameterApplySpeedEffect.
                                EditActionParameterApplySpeedEffect param = parameter as EditActionParameterApplySpeedEffect;
                                cmdApply.SetSequence(GetSequence());
                                cmdApply.SetEditMode(EditMode);
                                cmdApply.ClipIndex = j;
                                cmdApply.TrackIndex = i;
                                cmdApply.AnchorPosition = param.AnchorPosition;
                                cmdApply.Speed = param.Speed;
                                cmdApply.Mode = param.SpeedMode;
                                cmdApply.HoldPitch = param.HoldPitch;
                                cmdApply.Reverse = param.Reverse;
                                cmdApply.Smooth = param.Smooth;
                                // CanDo is overwritten on each execution, so with selections on
                                // tracks 0 and 2 the returned value reflects only the command for
                                // track 2.
                                result.CanDo = ExecuteCommand(cmdApply, actionType == EditActionType.Execute, testOnly);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Sets the speed of one clip, addressed by track and clip index, with param.AnchorPosition
        /// as the anchor.
        /// </summary>
        private IEditActionResult DoEditAction_clipSetSpeed(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {

            if (actionType == EditActionType.Help)
                return EditActionResultBase.SuccessResult;
            IEditActionResult result = EditActionResultBase.ErrorResult;
            IClipSpeedSetSpeedCommand cmdSpeed = CreateCommand<IClipSpeedSetSpeedCommand>();
            EditActionParameterSetSpeed param = parameter as EditActionParameterSetSpeed;
            cmdSpeed.SetSequence(GetSequence());
            cmdSpeed.SetEditMode(EditMode);
            cmdSpeed.ClipIndex = param.ClipIndex;
            cmdSpeed.TrackIndex = param.TrackIndex;
            cmdSpeed.AnchorPosition = param.AnchorPosition;
            cmdSpeed.Speed = param.Speed;
            result.CanDo = ExecuteCommand(cmdSpeed, actionType == EditActionType.Execute, testOnly);
            return result;
        }

        /// <summary>
        /// Sends only the speed mode for one clip addressed by track and clip index.
        /// </summary>
        private IEditActionResult DoEditAction_clipSetSpeedMode(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {

            if (actionType == EditActionType.Help)
                return EditActionResultBase.SuccessResult;
            IEditActionResult result = EditActionResultBase.ErrorResult;
            IClipSpeedSetModeCommand cmdMode = CreateCommand<IClipSpeedSetModeCommand>();
            EditActionParameterSetSpeedMode param = parameter as EditActionParameterSetSpeedMode;
            cmdMode.SetSequence(GetSequence());
            cmdMode.SetEditMode(EditMode);
            cmdMode.ClipIndex = param.ClipIndex;
            cmdMode.TrackIndex = param.TrackIndex;
            cmdMode.Mode = param.SpeedMode;
            result.CanDo = ExecuteCommand(cmdMode, actionType == EditActionType.Execute, testOnly);
            return result;
        }
        /// <summary>
        /// Sends the hold-pitch, reverse and smooth flags for one clip, the same three options that
        /// the apply-speed command also carries.
        /// </summary>
        private IEditActionResult DoEditAction_clipSetSpeedOptions(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {

            if (actionType == EditActionType.Help)
                return EditActionResultBase.SuccessResult;
            IEditActionResult result = EditActionResultBase.ErrorResult;
            IClipSpeedSetOptionsCommand cmdOptions = CreateCommand<IClipSpeedSetOptionsCommand>();
            EditActionParameterSetSpeedOptions param = parameter as EditActionParameterSetSpeedOptions;
            cmdOptions.SetSequence(GetSequence());
            cmdOptions.SetEditMode(EditMode);
            cmdOptions.ClipIndex = param.ClipIndex;
            cmdOptions.TrackIndex = param.TrackIndex;
            cmdOptions.HoldPitch = param.HoldPitch;
            cmdOptions.Reverse = param.Reverse;
            cmdOptions.Smooth = param.Smooth;
            result.CanDo = ExecuteCommand(cmdOptions, actionType == EditActionType.Execute, testOnly);
            return result;
        }
        #endregion

    }
}

#pragma warning restore CA1416
