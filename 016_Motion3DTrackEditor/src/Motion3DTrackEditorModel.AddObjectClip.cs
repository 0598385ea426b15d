/*
 * Adds motion-tracked 3D object clips to a sequence, keeps their paths in step with the timeline,
 * and packs and unpacks the binary float streams those paths are stored in. AddMotion3DObjectClip
 * reads a slave effect's current parameters, turns them into AddKeyframe actions and issues one
 * add-clip command. UpdateMotion3DObjectPath re-times dependent timeline clips from a new path. It
 * then pushes the path action to the current effect, its slave effects and their dependent clip
 * effects through IMotionTrackEffectUpdateCommand. The Build and Parse methods convert between
 * point lists and byte arrays of 4-byte floats, with a marker float closing each list, and the
 * Build*Action helpers wrap those bytes in an AddKeyframe action at a given time. All of them
 * share the partial class's state: the clip's timeline range TlRecIn/TlRecOut, the preview
 * position, the parent track and sequence, and the video frame length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Sequence;
using System.Windows;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Motion3DTrackEditor
{
    internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel
    {
        public void AddMotion3DObjectClip(ID effectId, DbRecord dbRecord)
        {
            // Looks up the slave effect by turning its ID into an index; if no effect is found,
            // the method ends before any command is built.
            IEffect Motion3DObjEffect = GetMotionSlaveEffectByIndex(GetMotionSlaveEffectIndexByID(effectId));
            if (Motion3DObjEffect == null)
            {
                return;
            }

            // These defaults are overwritten by GetMotionTrackPathRange, which derives them from
            // the effect and the parent clip's duration. recIn is later offset by TlRecIn, and
            // sourceDuration becomes both the record insert length and the effect duration.
            MTime recOut = 0;
            MTime recIn = 0;
            MTime sourceDuration = 1;
            GetMotionTrackPathRange(Motion3DObjEffect, _parentTrack.GetDuration(_clipIndex), ref recIn, ref recOut, ref sourceDuration);

            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            var sequencAddMotion3DObj = commandRegistry.CreateCommand<ISequenceAddMotionTrackClipCommand>();

            // The track index is looked up from the parent sequence on each call, so it reflects
            // the track's current position.
            sequencAddMotion3DObj.TrackIndex = _parentSequence.GetTrackIndex(_parentTrack);
            sequencAddMotion3DObj.ClipIndex = _clipIndex;
            sequencAddMotion3DObj.TrackName = Motion3DObjEffect.Name;
            sequencAddMotion3DObj.Simulate = false;
            
            // The motion GUID comes from the effect's identify string parameter sampled at time 0.
            // new Guid throws FormatException if that string is not in GUID form, and a non-string
            // value makes the as-cast yield null, so the .Value access throws.
            sequencAddMotion3DObj.SetMotionGuid(new Guid((Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectIdentifyID).InterpolatedValue(0) as TypedParameterValue<string>).Value));
            // Inserts the database record from source offset 0 for sourceDuration.
            sequencAddMotion3DObj.SetInsertInfo(new RecordInsertInfo(dbRecord.Guid, 0, sourceDuration));
            sequencAddMotion3DObj.SetSequence(this._parentSequence.ObjectId);
            sequencAddMotion3DObj.SetEditMode(SequenceEditMode.TROUGH);

            // The actions are collected in a fixed order: 2D path, 3D path, parameters 6 to 8,
            // pitch, roll, yaw, then parameter 9.
            List <OperatorInterpolationAction> insertParam = new List<OperatorInterpolationAction>();
            {
                // The path bytes stored on the slave effect are rebuilt with no new point lists
                // and with bMoveToTop set. The key sits at the preview position relative to the
                // clip, and the path spans the clip length TlRecOut - TlRecIn.
                OperatorInterpolationAction motionPath = BuildMotionTrackPathAction(
                        (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectPathID).InterpolatedValue(0) as TypedParameterValue<byte[]>).Value,
                        new List<Tuple<List<Point>, MTime>>(),
                        GetPosInClipRel(PreviewModel.Position),
                        TlRecOut - TlRecIn,
                    true);
                // The path builders leave ParameterID unset, so it is assigned after each call.
                motionPath.ParameterID = Motion3DObjectPathID;

                OperatorInterpolationAction motion3DPath = BuildMotionTrack3DPathAction(
                        (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObject3DPathID).InterpolatedValue(0) as TypedParameterValue<byte[]>).Value,
                        new List<Tuple<List<Motion3DTrackPoint>, MTime>>(),
                        GetPosInClipRel(PreviewModel.Position),
                        TlRecOut - TlRecIn,
                    true);
                motion3DPath.ParameterID = Motion3DObject3DPathID;

                // Each scalar parameter is copied as one AddKeyframe. Its value is the slave
                // effect's value at time 0 and its time is the absolute preview position, whereas
                // the two path keys use the clip-relative position.
                OperatorInterpolationAction sizeParamX = new OperatorInterpolationAction();
                sizeParamX.type = OperatorInterpolationActionType.AddKeyframe;
                sizeParamX.ParameterID = 6;
                sizeParamX.key = new Keyframe(
                                                new ParameterPoint(
                                                    new TypedParameterValue<double>(ParameterType.Double,
                                                                                    (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(6).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                    PreviewModel.Position),
                                                null, InterpolationTypes.none, TimeInterpolation.UNK);

                OperatorInterpolationAction sizeParamY = new OperatorInterpolationAction();
                sizeParamY.type = OperatorInterpolationActionType.AddKeyframe;
                sizeParamY.ParameterID = 7;
                sizeParamY.key = new Keyframe(
                                                new ParameterPoint(
                                                    new TypedParameterValue<double>(ParameterType.Double,
                                                                                    (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(7).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                    PreviewModel.Position),
                                                null, InterpolationTypes.none, TimeInterpolation.UNK);


                OperatorInterpolationAction sizeParamZ = new OperatorInterpolationAction();
                sizeParamZ.type = OperatorInterpolationActionType.AddKeyframe;
                sizeParamZ.ParameterID = 8;
                sizeParamZ.key = new Keyframe(
                                               new ParameterPoint(
                                                   new TypedParameterValue<double>(ParameterType.Double,
                                                                                   (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(8).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                   PreviewModel.Position),
                                               null, InterpolationTypes.none, TimeInterpolation.UNK);

                OperatorInterpolationAction rotateParamX = new OperatorInterpolationAction();
                rotateParamX.type = OperatorInterpolationActionType.AddKeyframe;
                // The rotation keyframes take the named pitch, roll and yaw parameter IDs,
                // assigned to X, Y and Z in that order.
                rotateParamX.ParameterID = Motion3DObjectPitchID;
                rotateParamX.key = new Keyframe(
                                               new ParameterPoint(
                                                   new TypedParameterValue<double>(ParameterType.Double,
                                                                                   (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectPitchID).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                   PreviewModel.Position),
                                               null, InterpolationTypes.none, TimeInterpolation.UNK);

                OperatorInterpolationAction rotateParamY = new OperatorInterpolationAction();
                rotateParamY.type = OperatorInterpolationActionType.AddKeyframe;
                rotateParamY.ParameterID = Motion3DObjectRollID;
                rotateParamY.key = new Keyframe(
                                               new ParameterPoint(
                                                   new TypedParameterValue<double>(ParameterType.Double,
                                                                                   (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectRollID).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                   PreviewModel.Position),
                                               null, InterpolationTypes.none, TimeInterpolation.UNK);

                OperatorInterpolationAction rotateParamZ = new OperatorInterpolationAction();
                rotateParamZ.type = OperatorInterpolationActionType.AddKeyframe;
                rotateParamZ.ParameterID = Motion3DObjectYawID;
                rotateParamZ.key = new Keyframe(
                                               new ParameterPoint(
                                                   new TypedParameterValue<double>(ParameterType.Double,
                                                                                   (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectYawID).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                   PreviewModel.Position),
                                               null, InterpolationTypes.none, TimeInterpolation.UNK);

                OperatorInterpolationAction opacityParam = new OperatorInterpolationAction();
                opacityParam.type = OperatorInterpolationActionType.AddKeyframe;
                opacityParam.ParameterID = 9;
                opacityParam.key = new Keyframe(
                                               new ParameterPoint(
                                                   new TypedParameterValue<double>(ParameterType.Double,
                                                                                   (Motion3DObjEffect.GetProperty(SourceCategories.Effect).GetParameter(9).InterpolatedValue(0) as TypedParameterValue<double>).Value),
                                                   PreviewModel.Position),
                                               null, InterpolationTypes.none, TimeInterpolation.UNK);

                insertParam.Add(motionPath);
                insertParam.Add(motion3DPath);
                insertParam.Add(sizeParamX);
                insertParam.Add(sizeParamY);
                insertParam.Add(sizeParamZ);
                insertParam.Add(rotateParamX);
                insertParam.Add(rotateParamY);
                insertParam.Add(rotateParamZ);
                insertParam.Add(opacityParam);
            }

            // recIn from the path range is clip-relative, so adding TlRecIn places the new clip on
            // the timeline; for example, TlRecIn 100 and recIn 20 give RecIn 120.
            sequencAddMotion3DObj.RecIn = TlRecIn + recIn;
            // The collected actions are applied to the inserted Motion3DObjectID effect.
            sequencAddMotion3DObj.InsertEffect(
                Motion3DObjectID,
                insertParam.ToArray());
            sequencAddMotion3DObj.EffectDuration = sourceDuration;
            // The key snap tolerance is one video frame.
            sequencAddMotion3DObj.KeySnapTolerance = VideoFormat.FrameLength;

            // Runs through CommandSequence, while the clip moves below go through ExecuteCommand.
            CommandSequence.Execute(sequencAddMotion3DObj);
        }

        /// <summary>
        /// Takes the first action as the new 2D path; any other entries in the list pass unchanged
        /// into the effect update. It returns without changes for a null or empty list, a missing
        /// command registry or no current effect.
        /// </summary>
        void UpdateMotion3DObjectPath(List<OperatorInterpolationAction> actions)
        {
            if (actions == null || actions.Count < 1)
            {
                return;
            }
            OperatorInterpolationAction motion3DPathAction = actions[0];
            var curEffect = CurEffect;
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null || curEffect == null)
            {
                return;
            }

            // The path bytes are read from the action's keyframe value; a non-binary value gives
            // null here.
            TypedParameterValue<byte[]> pathValue = motion3DPathAction.key.key.Value as TypedParameterValue<byte[]>;

            MTime recIn = 0;
            MTime recOut = 0;
            MTime duration = 0;

            // GetRangeByPath derives the clip-relative in point, out point and duration from the
            // path over the clip length; if it reports failure, nothing is moved or updated.
            if (!GetRangeByPath(pathValue, TlRecOut - TlRecIn, ref recIn, ref recOut, ref duration))
            {
                return;
            }

            //update Timeline clip
            string identify = (curEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DLayerIdentifyID).InterpolatedValue(0) as TypedParameterValue<string>).Value;
            var slaveEffects = FindSlaveEffects(identify);

            foreach (var effect in slaveEffects)
            {
                uint trackIndex = 0;
                uint clipIndex = 0;
                // Only slaves whose dependent track clip is found get a set-clip command. Each
                // command moves that clip to TlRecIn + recIn through TlRecIn + recOut; for
                // example, TlRecIn 100, recIn 10 and recOut 70 give 110 to 170.
                if (FindDependTrackClip(effect, ref trackIndex, ref clipIndex))
                {
                    var setCommand = commandRegistry.CreateCommand<ISequenceSetClipCommand>();
                    setCommand.TrackIndex = trackIndex;
                    setCommand.ClipIndex = clipIndex;
                    setCommand.RecIn = TlRecIn + recIn;
                    setCommand.RecOut = TlRecIn + recOut;
                    // In this method the clip moves, and the first effect update when dependent
                    // effects exist, are flagged as subcommands. The last command executed is
                    // always an effect update with Subcommand false.
                    setCommand.Subcommand = true;

                    setCommand.SetSequence(_parentSequence.ObjectId);
                    setCommand.SetEditMode(SequenceEditMode.TROUGH);
                    setCommand.Simulate = false;
                    ExecuteCommand(setCommand, false, false);
                }
            }

            {
                // OperatorInterpolationAction is a value type (the overload below uses it as a
                // nullable), so the list element is copied out, changed and written back.
                // Assigning ParameterID through actions[0] directly would not compile.
                OperatorInterpolationAction action = motion3DPathAction;
                action.ParameterID = Motion3DObjectPathID;
                actions[0] = action;
            }

            // The first update targets the current effect plus every slave effect.
            List<ID> editIds = new List<ID>();
            editIds.Add(curEffect.ObjectId);

            List<ID> editSubIds = new List<ID>();

            if (slaveEffects.Length > 0)
            {
                foreach (var slaveEffect in slaveEffects)
                {
                    editIds.Add(slaveEffect.ObjectId);
                    // curEffect is reused to hold each slave's dependent clip effect, found by the
                    // slave's object identify string and the Motion3DObjectID operator; slaves
                    // without one add nothing to editSubIds.
                    curEffect = FindDependClipEffect(
                        (slaveEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectIdentifyID).InterpolatedValue(0) as TypedParameterValue<string>).Value,
                        Motion3DObjectID.Operator);
                    if (curEffect != null)
                    {
                        editSubIds.Add(curEffect.ObjectId);
                    }

                }
            }

            // When dependent clip effects exist, this update is flagged as a subcommand, so the
            // update on those effects that follows is the one with Subcommand false.
            UpdateMotionTrackEffect(editIds, actions, editSubIds.Count != 0 ? true : false);

            if (editSubIds.Count != 0)
            {
                // Dependent clip effects do not get the incoming action. They get a path rebuilt
                // from the same bytes with no new point lists and bMoveToTop set, keyed at the
                // clip-relative preview position.
                motion3DPathAction = BuildMotionTrackPathAction(pathValue.Value,
                    new List<Tuple<List<Point>, MTime>>(),
                    GetPosInClipRel(PreviewModel.Position),
                    TlRecOut - TlRecIn,
                    true);
                {
                    OperatorInterpolationAction action = motion3DPathAction;
                    action.ParameterID = Motion3DObjectPathID;
                    actions[0] = action;
                }

                // Uses the default Subcommand false.
                UpdateMotionTrackEffect(editSubIds, actions);
            }
        }

        /// <summary>
        /// If no action is given, the current effect's stored path bytes are combined with
        /// motinPathList at the clip-relative preview position over the clip length. The single
        /// resulting action then goes through the list overload, and nothing happens when there is
        /// no current effect.
        /// </summary>
        void UpdateMotion3DObjectPath(List<Tuple<List<Point>, MTime>> motinPathList, OperatorInterpolationAction? pathAction = null)
        {
            var curEffect = CurEffect;
            if (curEffect != null)
            {
                if (pathAction == null)
                {
                    var pathValue = (curEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectPathID).InterpolatedValue(0) as TypedParameterValue<byte[]>).Value;
                    pathAction = BuildMotionTrackPathAction(pathValue,
                        motinPathList,
                        GetPosInClipRel(PreviewModel.Position),
                        TlRecOut - TlRecIn);
                }

                List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

                // pathAction is set at this point, either by the caller or by the branch above.
                actions.Add(pathAction.Value);

                UpdateMotion3DObjectPath(actions);

            }
        }


        /// <summary>
        /// Sends one update command that applies the same actions to every listed effect, with the
        /// effect duration set to the clip length. The update targets the root sequence, while the
        /// clip commands above target the parent sequence. It returns silently if no command
        /// registry is available.
        /// </summary>
        private void UpdateMotionTrackEffect(List<ID> ids, List<OperatorInterpolationAction> actions, bool SubCommand = false)
        {
     
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null)
            {
                return;
            }

            var updateCommand = commandRegistry.CreateCommand<IMotionTrackEffectUpdateCommand>();
            updateCommand.SetSequence(_rootSequence.ObjectId);
            updateCommand.SetEditMode(SequenceEditMode.TROUGH);
            updateCommand.SetEffectIds(ids.ToArray());
            updateCommand.SetActions(actions.ToArray());
            updateCommand.KeySnapTolerance = VideoFormat.FrameLength;
            updateCommand.Simulate = false;
            updateCommand.EffectDuration = TlRecOut - TlRecIn;
            updateCommand.Subcommand = SubCommand;

            CommandSequence.Execute(updateCommand);
        }


        /// <summary>
        /// The key is an AddKeyframe at the given position holding the packed bytes; duration is not
        /// used in the packing.
        /// </summary>
        private OperatorInterpolationAction BuildMotion3DTrackPointAction(List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> motionPath, MTime position, MTime duration)
        {
            // Packs the point list into bytes before wrapping it in the keyframe.
            byte[] path = BuildMotion3DTrackPointInfo(motionPath);

            // ParameterID is not set here, so the caller assigns it before the action is sent.
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;

            action.key = new Keyframe(
                new ParameterPoint(
                    new TypedParameterValue<byte[]>(
                        ParameterType.Binary,
                        path)
                    , position)
                , null
                , InterpolationTypes.none
                , TimeInterpolation.UNK
            );

            return action;
        }

        /// <summary>
        /// Each entry is written as: its time as a float, X, Y and Z floats for each 3D point, a
        /// marker, X and Y for each 2D point, a marker, the extra floats, and a marker. For
        /// example, one entry at time 5 with one 3D point, no 2D points and two extras gives
        /// 1+3+1+0+1+2+1 = 9 floats, or 36 bytes, in BitConverter's native byte order.
        /// </summary>
        private byte[] BuildMotion3DTrackPointInfo(List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> pointList)
        {
            // Both markers are the same uint constant converted to float, and
            // ParseMotion3DTrackPointInfo compares against that same value.
            float FLOAT_INFINITY = 0xffffffff;
            float FLOAT_INFINITY_TAG = 0xffffffff;

            List<byte> pathVal = new List<byte>();

            for (int i = 0; i < pointList.Count; i++)
            {
                //time
                byte[] timeVal = BitConverter.GetBytes((float)(double)pointList[i].Item1);
                pathVal.AddRange(timeVal);

                //W, H, D
                for (int j = 0; j < pointList[i].Item2.Count; j++)
                {
                    byte[] xVal = BitConverter.GetBytes((float)pointList[i].Item2[j].X);
                    byte[] yVal = BitConverter.GetBytes((float)pointList[i].Item2[j].Y);
                    byte[] zVal = BitConverter.GetBytes((float)pointList[i].Item2[j].Z);

                    pathVal.AddRange(xVal);
                    pathVal.AddRange(yVal);
                    pathVal.AddRange(zVal);
                }
                pathVal.AddRange(BitConverter.GetBytes(FLOAT_INFINITY));

                //2Dpoint
                for (int j = 0; j < pointList[i].Item3.Count; j++)
                {
                    byte[] xVal = BitConverter.GetBytes((float)pointList[i].Item3[j].X);
                    byte[] yVal = BitConverter.GetBytes((float)pointList[i].Item3[j].Y);

                    pathVal.AddRange(xVal);
                    pathVal.AddRange(yVal);
                }
                pathVal.AddRange(BitConverter.GetBytes(FLOAT_INFINITY_TAG));

                for (int j = 0; j < pointList[i].Item4.Length; j++)
                {
                    byte[] extraVal = BitConverter.GetBytes((float)pointList[i].Item4[j]);

                    pathVal.AddRange(extraVal);
                }

                pathVal.AddRange(BitConverter.GetBytes(FLOAT_INFINITY_TAG));

            }
            return pathVal.ToArray();
        }

        /// <summary>
        /// Reverses BuildMotion3DTrackPointInfo. It reads entries until the data ends; each has a
        /// time, a marker-ended run of XYZ triples, a run of XY pairs and a run of extra floats.
        /// Empty input gives an empty list. A run whose marker is missing makes
        /// BitConverter.ToSingle read past the end and throw.
        /// </summary>
        List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> ParseMotion3DTrackPointInfo(byte[] data)
        {
            float FLOAT_INFINITY = 0xffffffff; 
            List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> pointList = new List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>>();
            if (data.Length == 0)
            {
                return pointList;
            }

            int index = 0;
            MTime recIndex;
            List<Motion3DTrackPoint> motionPoint3D;
            List<Motion2DTrackPoint> motionPoint;
            float[] extra;
            int extraIndex = 0;
            float x1, y1, z1;
            while (index < data.Length)
            {

                extraIndex = 0;
                motionPoint3D = new List<Motion3DTrackPoint>();
                motionPoint = new List<Motion2DTrackPoint>();
                // Extras go into a fixed 16-slot array, and slots that are not filled stay 0.
                extra = new float[16];
                recIndex = (MTime)(double)(BitConverter.ToSingle(data, index));
                index += 4;
                // The time is aligned to the video frame length after the float round trip.
                recIndex.Align(VideoFormat.FrameLength);

                while (true)
                {
                    x1 = (BitConverter.ToSingle(data, index));
                    index += 4;
                    // Exact equality matches here because the marker was written as the same float
                    // value.
                    if (x1 == FLOAT_INFINITY)
                    {
                        break;
                    }
                    y1 = (BitConverter.ToSingle(data, index));
                    index += 4;
                    z1 = (BitConverter.ToSingle(data, index));
                    index += 4;

                    motionPoint3D.Add(new Motion3DTrackPoint()
                    {
                        X = x1,
                        Y = y1,
                        Z = z1
                    });
                }

                while (true)
                {
                    x1 = (BitConverter.ToSingle(data, index));
                    index += 4;
                    if (x1 == FLOAT_INFINITY)
                    {
                        break;
                    }
                    y1 = (BitConverter.ToSingle(data, index));
                    index += 4;

                    motionPoint.Add(new Motion2DTrackPoint()
                    {
                        X = x1,
                        Y = y1
                    });
                }

                while (true)
                {
                    x1 = (BitConverter.ToSingle(data, index));
                    index += 4;

                    if (x1 == FLOAT_INFINITY)
                    {
                        break;
                    }
                    extra[extraIndex++] = x1;
                }
                
                pointList.Add(new Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>(recIndex, motionPoint3D, motionPoint, extra));


            }

            return pointList;
        }

        /// <summary>
        /// Wraps one point list into the list form, with its time taken relative to the clip start:
        /// position 150 with TlRecIn 100 gives 50. The action's key itself stays at the absolute
        /// position, and bMoveToTop keeps its default false.
        /// </summary>
        OperatorInterpolationAction BuildMotionTrackPathAction(byte[] motionPathSequence, List<Point> motionPath, MTime position, MTime duration)
        {

            var val = new List<Tuple<List<Point>, MTime>>();
            val.Add(new Tuple<List<Point>, MTime>( motionPath, position - TlRecIn));
            
            return BuildMotionTrackPathAction(motionPathSequence, val, position, duration);
        }

        /// <summary>
        /// The key value is the byte array BuildMotionTrackInfo returns from the existing bytes,
        /// the new lists, the duration and bMoveToTop. The key sits at position with no
        /// interpolation, and ParameterID is left for the caller.
        /// </summary>
        OperatorInterpolationAction BuildMotionTrackPathAction(byte[] motionPathSequence, List<Tuple<List<Point>, MTime>> motionPathList, MTime position, MTime duration, bool bMoveToTop = false)
        {

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.key = new Keyframe(
                new ParameterPoint(
                    new TypedParameterValue<byte[]>(
                        ParameterType.Binary,
                        BuildMotionTrackInfo(motionPathSequence, motionPathList, duration, bMoveToTop))
                    , position)
                , null
                , InterpolationTypes.none
                , TimeInterpolation.UNK
            );

            return action;
        }
        /// <summary>
        /// Same as the 2D builder, but for 3D point lists through BuildMotionTrack3DInfo.
        /// </summary>
        OperatorInterpolationAction BuildMotionTrack3DPathAction(byte[] motionPathSequence, List<Tuple<List<Motion3DTrackPoint>, MTime>> motionPathList, MTime position, MTime duration, bool bMoveToTop = false)
        {

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.key = new Keyframe(
                new ParameterPoint(
                    new TypedParameterValue<byte[]>(
                        ParameterType.Binary,
                        BuildMotionTrack3DInfo(motionPathSequence, motionPathList, duration, bMoveToTop))
                    , position)
                , null
                , InterpolationTypes.none
                , TimeInterpolation.UNK
            );

            return action;
        }



        /// <summary>
        /// Decodes a 2D path: a time float, then X,Y pairs until the marker, then the next group's
        /// time. For example, the floats [10, 1, 2, 3, 4, marker] give one list of (1,2) and (3,4)
        /// at time 10. Empty input, or a length that is not a multiple of 4, returns an empty list.
        /// A final group with no closing marker is not added, and an X with no following Y stops
        /// decoding.
        /// </summary>
        List<Tuple<List<Point>, MTime>> ParseMotionTrackInfo(byte[] motionPathSequence)
        {
            List<Tuple<List<Point>, MTime>> tupleList = new List<Tuple<List<Point>, MTime>>();
            int floatSize = 4;//float 4 byte
            if (motionPathSequence.Length == 0 || (motionPathSequence.Length % floatSize) != 0)
            {
                return tupleList;
            }

            float FLOAT_INFINITY_TAG = 0xffffffff;
            int floatCount = motionPathSequence.Length / floatSize;
            double timeOrdinal = 0;
            List<Point> pointList = new List<Point>();
            bool newPointList = true;
            for (int i = 0; i < floatCount; i++)
            {
                if(newPointList)
                {
                    // The first float of each group is its time, passed to MTime through the
                    // double constructor.
                    timeOrdinal = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                    pointList = new List<Point>();
                    newPointList = false;
                    continue;
                }

                double x1 = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                // The marker is matched within a small tolerance, not by exact equality.
                if (Math.Abs(x1 - FLOAT_INFINITY_TAG) < 0.00001)
                {
                    newPointList = true;
                    tupleList.Add(new Tuple<List<Point>, MTime>(pointList, new MTime(timeOrdinal)));
                    continue;
                }
                else
                {
                    i++;
                    if (i >= floatCount)
                    {
                        break;
                    }

                    double y1 = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                    pointList.Add(new Point(x1, y1));
                }
            }

            return tupleList;

        }
        /// <summary>
        /// The 3D variant reads a time, then X,Y,Z triples until the marker. A triple cut short by
        /// the end of the data stops decoding, and a final group without a marker is not added.
        /// </summary>
        List<Tuple<List<Motion3DTrackPoint>, MTime>> ParseMotionTrack3DInfo(byte[] motionPathSequence)
        {
            List<Tuple<List<Motion3DTrackPoint>, MTime>> tupleList = new List<Tuple<List<Motion3DTrackPoint>, MTime>>();
            int floatSize = 4;//float 4 byte
            if (motionPathSequence.Length == 0 || (motionPathSequence.Length % floatSize) != 0)
            {
                return tupleList;
            }

            float FLOAT_INFINITY_TAG = 0xffffffff;
            int floatCount = motionPathSequence.Length / floatSize;
            double timeOrdinal = 0;
            List<Motion3DTrackPoint> pointList = new List<Motion3DTrackPoint>();
            bool newPointList = true;
            for (int i = 0; i < floatCount; i++)
            {
                if (newPointList)
                {
                    timeOrdinal = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                    pointList = new List<Motion3DTrackPoint>();
                    newPointList = false;
                    continue;
                }

                float x1 = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                // The tolerance check is done in float arithmetic here.
                if (Math.Abs(x1 - FLOAT_INFINITY_TAG) < 0.00001f)
                {
                    newPointList = true;
                    tupleList.Add(new Tuple<List<Motion3DTrackPoint>, MTime>(pointList, new MTime(timeOrdinal)));
                    continue;
                }
                else
                {
                    i++;
                    if (i >= floatCount)
                    {
                        break;
                    }

                    float y1 = BitConverter.ToSingle(motionPathSequence, i * floatSize);
                    i++;
                    if (i >= floatCount)
                    {
                        break;
                    }

                    float z1 = BitConverter.ToSingle(motionPathSequence, i * floatSize);

                    Motion3DTrackPoint data = new Motion3DTrackPoint();
                    data.X = x1;
                    data.Y = y1;
                    data.Z = z1;

                    pointList.Add(data);
                }
            }

            return tupleList;

        }


    }
}
