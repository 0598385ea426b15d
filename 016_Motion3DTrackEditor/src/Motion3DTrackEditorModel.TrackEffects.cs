/*
 * Merges, serializes and measures motion-path data for the motion-track effects on one clip, and
 * finds, adds, synchronizes and deletes those effects. Path data moves as byte arrays: the
 * BuildMotion*Info overloads that take a byte array parse the stored path, merge new timed point
 * lists into it by normalized time, can rescale the times so the path starts at zero, and then
 * pass the list to the matching serializer overload. Lookups read the motion-effect collection of
 * _parentTrack for the clip at _clipIndex. When an effect refers to another clip by a GUID string,
 * the lookup scans every track and clip of _parentSequence instead. Changes are made through
 * commands created from the command registry and run by CommandSequence.
 */
namespace Motion3DTrackEditor
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.Commands.Sequence;
    using MediaEditor;
    using SourceCategories = Braveren.TaltaNia.SourceCategories;

    partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel
    {
        #region Methods
        /// <summary>
        /// Merges new 3D point lists into the path stored in motionPathSequence and returns the
        /// re-serialized bytes. New entries carry absolute times, and each is divided by duration
        /// so it can be compared with the stored entries' normalized times. Both lists are walked
        /// as if sorted by time.
        /// </summary>
        private byte[] BuildMotionTrack3DInfo(
     byte[] motionPathSequence,
     List<Tuple<List<Motion3DTrackPoint>, MTime>> motionPathList,
     MTime duration, bool bMoveToTp)
        {
            // Entries parsed from the stored bytes already hold normalized times, so only the new
            // entries need dividing by duration.
            var mergerMotionPathList = ParseMotionTrack3DInfo(motionPathSequence);
            int i = 0;
            int j = 0;

            // Two-pointer merge. Example with duration 10 s, stored times [0.1, 0.5] and new times
            // 3 s and 5 s (0.3 and 0.5): 0.1 < 0.3 moves i on; 0.5 > 0.3 inserts 0.3 before it;
            // 0.3 < 0.5 moves i on; 0.5 matches 0.5 and replaces it. The result is [0.1, 0.3,
            // 0.5].
            while (i < mergerMotionPathList.Count && j < motionPathList.Count)
            {
                MTime interval = motionPathList[j].Item2 / duration;
                // Times within 1e-5 of each other count as the same key, which absorbs rounding
                // from the division and from the float storage.
                if (Math.Abs((double)(mergerMotionPathList[i].Item2 - interval)) < 1e-5)
                {
                    // Replace
                    if (motionPathList[j].Item1.Count > 0)
                    {
                        mergerMotionPathList[i] = new Tuple<List<Motion3DTrackPoint>, MTime>(
                            motionPathList[j].Item1,
                            interval);
                    }
                    // A new entry with no points at a matching time leaves the stored entry as it
                    // was, but it is still consumed.
                    j++;
                }
                else if (mergerMotionPathList[i].Item2 > interval)
                {
                    // Insert
                    if (motionPathList[j].Item1.Count > 0)
                    {
                        // The new entry goes in before the stored one and i is not advanced, so
                        // the next comparison is made against the entry just inserted.
                        mergerMotionPathList.Insert(
                            i,
                            new Tuple<List<Motion3DTrackPoint>, MTime>(
                                motionPathList[j].Item1,
                                interval));
                    }
                    j++;
                }
                else
                {
                    i++;
                }
            }

            // New entries later than every stored one are appended. Unlike in the loop above, they
            // are added even when their point list is empty.
            while (j < motionPathList.Count)
            {
                // Append
                MTime interval = motionPathList[j].Item2 / duration;
                mergerMotionPathList.Add(
                    new Tuple<List<Motion3DTrackPoint>, MTime>(
                        motionPathList[j].Item1,
                        interval));
                j++;
            }

            // Shifts and rescales all times so the first entry lands at 0. Example: duration 10 s,
            // times 0.2 and 0.6, a 0.04 s frame: base 2 s, end 6 s, length 4.04 s, so 0.2 becomes
            // 0 and 0.6 becomes about 0.990.
            if (bMoveToTp && mergerMotionPathList.Count > 0)
            {
                var basePos = mergerMotionPathList[0].Item2 * duration;
                var endPos = (mergerMotionPathList[mergerMotionPathList.Count - 1]).Item2 * duration;
                // Adding one frame keeps the last entry just below 1 and keeps length nonzero when
                // all entries share one time.
                var length = endPos - basePos + VideoFormat.FrameLength;

                for (int index = 0; index < mergerMotionPathList.Count; index++)
                {
                    mergerMotionPathList[index] = new Tuple<List<Motion3DTrackPoint>, MTime>(
                        mergerMotionPathList[index].Item1,
                        (mergerMotionPathList[index].Item2 * duration - basePos) / length);
                }
            }

            // The list overload writes the merged entries back to the byte layout.
            return BuildMotionTrack3DInfo(mergerMotionPathList);
        }
        /// <summary>
        /// Same merge, replace, insert, append and rescale steps as the 3D variant above, applied
        /// to 2D Point lists.
        /// </summary>
        private byte[] BuildMotionTrackInfo(
            byte[] motionPathSequence,
            List<Tuple<List<Point>, MTime>> motionPathList,
            MTime duration, bool bMoveToTp)
        {
            var mergerMotionPathList = ParseMotionTrackInfo(motionPathSequence);
            int i = 0;
            int j = 0;

            while (i < mergerMotionPathList.Count && j < motionPathList.Count)
            {
                MTime interval = motionPathList[j].Item2 / duration;
                if (Math.Abs((double)(mergerMotionPathList[i].Item2 - interval)) < 1e-5)
                {
                    // Replace
                    if (motionPathList[j].Item1.Count > 0)
                    {
                        mergerMotionPathList[i] = new Tuple<List<Point>, MTime>(
                            motionPathList[j].Item1,
                            interval);
                    }
                    j++;
                }
                else if (mergerMotionPathList[i].Item2 > interval)
                {
                    // Insert
                    if (motionPathList[j].Item1.Count > 0)
                    {
                        mergerMotionPathList.Insert(
                            i,
                            new Tuple<List<Point>, MTime>(
                                motionPathList[j].Item1,
                                interval));
                    }
                    j++;
                }
                else
                {
                    i++;
                }
            }

            while (j < motionPathList.Count)
            {
                // Append
                MTime interval = motionPathList[j].Item2 / duration;
                mergerMotionPathList.Add(new Tuple<List<Point>, MTime>(motionPathList[j].Item1, interval));
                j++;
            }

            // Same rescale as in the 3D variant: the first entry goes to 0 and the last to (end -
            // base) / (end - base + one frame).
            if(bMoveToTp && mergerMotionPathList.Count > 0)
            {
                var basePos= mergerMotionPathList[0].Item2 * duration;
                var endPos =(mergerMotionPathList[mergerMotionPathList.Count - 1]).Item2*duration;
                var length = endPos - basePos+ VideoFormat.FrameLength;

                for (int index=0;index< mergerMotionPathList.Count;index++)
                {
                    mergerMotionPathList[index] = new Tuple<List<Point>, MTime>(
                        mergerMotionPathList[index].Item1,
                        (mergerMotionPathList[index].Item2 * duration - basePos) / length);
                }
            }

            return BuildMotionTrackInfo(mergerMotionPathList);
        }

        /// <summary>
        /// Writes each entry as a 4-byte float time, then 8 bytes per point (X and Y as floats),
        /// then a 4-byte separator float. An entry with n points therefore takes 8 + 8n bytes.
        /// BitConverter uses the machine's byte order.
        /// </summary>
        private byte[] BuildMotionTrackInfo(List<Tuple<List<Point>, MTime>> motionInfoList)
        {
            // uint.MaxValue converted to float is the separator written after every entry's
            // coordinates.
            float interval = uint.MaxValue;
            List<byte> seqCache = new List<byte>();
            for (int i = 0; i < motionInfoList.Count; i++)
            {
                // MTime goes through double to float, so the stored time keeps only single
                // precision.
                seqCache.AddRange(BitConverter.GetBytes((float)(double)motionInfoList[i].Item2));
                for (int j = 0; j < motionInfoList[i].Item1.Count; j++)
                {
                    seqCache.AddRange(BitConverter.GetBytes((float)motionInfoList[i].Item1[j].X));
                    seqCache.AddRange(BitConverter.GetBytes((float)motionInfoList[i].Item1[j].Y));
                }
                seqCache.AddRange(BitConverter.GetBytes(interval));
            }
            return seqCache.ToArray();
        }
        /// <summary>
        /// 3D counterpart of the serializer above: per point, X, Y and Z floats (12 bytes), so an
        /// entry with n points takes 8 + 12n bytes, including its time and separator.
        /// </summary>
        private byte[] BuildMotionTrack3DInfo(List<Tuple<List<Motion3DTrackPoint>, MTime>> motion3DInfoList)
        {
            float interval = uint.MaxValue;
            List<byte> seqCache = new List<byte>();
            for (int i = 0; i < motion3DInfoList.Count; i++)
            {
                seqCache.AddRange(BitConverter.GetBytes((float)(double)motion3DInfoList[i].Item2));
                for (int j = 0; j < motion3DInfoList[i].Item1.Count; j++)
                {
                    seqCache.AddRange(BitConverter.GetBytes((float)motion3DInfoList[i].Item1[j].X));
                    seqCache.AddRange(BitConverter.GetBytes((float)motion3DInfoList[i].Item1[j].Y));
                    seqCache.AddRange(BitConverter.GetBytes((float)motion3DInfoList[i].Item1[j].Z));
                }
                seqCache.AddRange(BitConverter.GetBytes(interval));
            }
            return seqCache.ToArray();
        }
        /// <summary>
        /// Computes the frame-aligned start, end and length of an effect's stored path. It returns
        /// false, leaving the ref values untouched, when the property, the parameter or the
        /// byte-array value is missing, or when the effect is neither a layer nor a slave effect.
        /// </summary>
        private bool GetMotionTrackPathRange(
            IEffect effect,
            MTime effectDuration,
            ref MTime start,
            ref MTime end,
            ref MTime duration)
        {
            var prop = effect.GetProperty(effect.Categories);
            if (prop == null)
            {
                return false;
            }

            int parameterID = 0;
            // Only layer and slave effects carry a path; both read parameter 5.
            if (prop.ID == Motion3DLayerID)
            {
                parameterID = 5;
            }
            else if (prop.ID == Motion3DObjectSlaveID)
            {
                // Motion3D 3DObjectT, 5 is MotionPath-2D.
                parameterID = 5;
            }
            else
            {
                return false;
            }

            IParameter pm = prop.GetParameter(parameterID);
            if (pm == null)
            {
                return false;
            }

            // The path is read at time 0 as one byte array that holds the whole path.
            var path = pm.InterpolatedValue((MTime)0) as TypedParameterValue<byte[]>;
            if (path == null)
            {
                return false;
            }

            return GetRangeByPath(path, effectDuration, ref start, ref end, ref duration);
        }

        /// <summary>
        /// Turns the first and last normalized times of a serialized path into clip times aligned
        /// to whole frames. It returns false when the path parses to nothing.
        /// </summary>
        private bool GetRangeByPath(
            TypedParameterValue<byte[]> path,
            MTime effectDuration,
            ref MTime start,
            ref MTime end,
            ref MTime duration)
        {
            var value = path.Value;
            // The bytes are parsed as 2D entries; only the entry times are used here.
            List<Tuple<List<Point>, MTime>> motionList = ParseMotionTrackInfo(value);
            if (motionList == null || motionList.Count == 0)
            {
                return false;
            }

            start = motionList[0].Item2;
            end = motionList[motionList.Count - 1].Item2;

            start = (start * effectDuration).Align((double)VideoFormat.FrameLength);
            // One frame is added to end so the frame of the last key is included. Example:
            // effectDuration 10 s, times 0.1 and 0.5, a 0.04 s frame: start 1 s, end 5.04 s,
            // duration 4.04 s.
            end = (end * effectDuration).Align((double)VideoFormat.FrameLength) + VideoFormat.FrameLength;
            duration = end - start;
            return true;
        }

        /// <summary>
        /// Finds the track and clip that a slave effect depends on, using the identity string
        /// stored in its parameter 4. Any other effect kind, or a missing value, gives false.
        /// </summary>
        private bool FindDependTrackClip(IEffect effect, ref uint trackIndex, ref uint clipIndex)
        {
            if (effect == null)
            {
                return false;
            }

            var prop = effect.GetProperty(effect.Categories);
            if (prop == null)
            {
                return false;
            }

            var identity = string.Empty;
            var parameterID = 0;
            if (prop.ID == Motion3DObjectSlaveID)
            {
                parameterID = 4;
            }
            else
            {
                return false;
            }

            var pm = prop.GetParameter(parameterID);
            if (pm == null)
            {
                return false;
            }

            // The identity is read at time 0, like the path value.
            var name = pm.InterpolatedValue((MTime)0) as TypedParameterValue<string>;
            if (name == null)
            {
                return false;
            }

            identity = name.Value;
            return FindDependTrackClip(identity, ref trackIndex, ref clipIndex);
        }

        /// <summary>
        /// Scans tracks in order and, within each track, clips in order. It stops at the first
        /// motion track whose GUID equals the one in identify. Null or empty input returns false
        /// without scanning.
        /// </summary>
        private bool FindDependTrackClip(string identify, ref uint trackIndex, ref uint clipIndex)
        {
            if (identify == null || identify == string.Empty)
            {
                return false;
            }

            var count = _parentSequence.GetTrackCount();
            for (uint ti = 0; ti < count; ++ti)
            {
                ITrack cur = _parentSequence.GetTrack(ti);
                if (cur == null)
                {
                    continue;
                }

                var ccount = cur.GetClipCount();
                for (uint ci = 0; ci < ccount; ci++)
                {
                    IMotionTrack cm = cur.GetMotionTrack(ci);
                    if (cm == null)
                    {
                        continue;
                    }

                    // new Guid throws FormatException when identify is not in GUID format, so
                    // callers must pass a GUID string.
                    if (cm.GUID == new Guid(identify))
                    {
                        trackIndex = ti;
                        clipIndex = ci;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first motion effect on the current clip whose property operator ID equals
        /// guid, or null.
        /// </summary>
        private IEffect FindDependMotionTrackEffect(string identify, Guid guid)
        {
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);
            if (collection == null)
            {
                return null;
            }

            foreach (var eff in collection)
            {
                var prop = eff.GetProperty(eff.Categories);
                if (prop.ID.Operator.Equals(guid))
                {
                    return eff;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first effect in the collection whose property operator ID equals guid. A
        /// null collection gives null.
        /// </summary>
        private IEffect FindEffectInCollection(IEffectCollection collection, Guid guid)
        {
            if (collection != null)
            {
                foreach (IEffect eff in collection)
                {
                    var prop = eff.GetProperty(eff.Categories);
                    if (prop.ID.Operator.Equals(guid))
                    {
                        return eff;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Locates the clip named by identify, then searches that clip's regular effects before its
        /// motion effects. A match among the regular effects therefore wins.
        /// </summary>
        private IEffect FindDependClipEffect(string identify, Guid guid)
        {
            uint trackIndex = 0, clipIndex = 0;
            if (FindDependTrackClip(identify, ref trackIndex, ref clipIndex))
            {
                var track = _parentSequence.GetTrack(trackIndex);
                if (track != null)
                {
                    var collection = track.GetClipEffects(clipIndex);
                    var eff = FindEffectInCollection(collection, guid);
                    if (eff != null)
                    {
                        return eff;
                    }

                    collection = track.GetClipMotionEffects(clipIndex);
                    return FindEffectInCollection(collection, guid);
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the first motion effect on the current clip whose identify string, as read by
        /// GetEffectIdentify, equals identify.
        /// </summary>
        private IEffect FindMotionTrackEffectByIdentify(string identify)
        {
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (collection == null)
            {
                return null;
            }

            foreach (IEffect eff in collection)
            {
                var name = string.Empty;
                if (GetEffectIdentify(eff, ref name) && name == identify)
                {
                    return eff;
                }
            }
            return null;
        }
        /// <summary>
        /// Collects every slave effect on the current clip that is bound to the given layer
        /// identify. It returns an empty array, never null, when nothing matches or the collection
        /// is missing.
        /// </summary>
        private IEffect[] FindSlaveEffects(string layerIdentify)
        {
            List<IEffect> ret = new List<IEffect>();
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (collection == null)
            {
                return ret.ToArray();
            }

            foreach (IEffect eff in collection)
            {
                var id = (eff.GetProperty(eff.Categories)).ID;
                if (id != Motion3DObjectSlaveID)
                {
                    continue;
                }

                var name = string.Empty;
                // The extra true argument changes which identify GetEffectIdentify reads for slave
                // effects; here it is compared with the layer's identify.
                if (GetEffectIdentify(eff, ref name, true) && name == layerIdentify)
                {
                    ret.Add(eff);
                }
            }
            return ret.ToArray();
        }
        /// <summary>
        /// The returned index counts only slave effects. With motion effects [layer A, slave B,
        /// slave C], C's ID gives 1. GetMotionSlaveEffectByIndex(1) maps it back to C.
        /// </summary>
        private int GetMotionSlaveEffectIndexByID(ID id)
        {
            Func<IEffect, bool> compare = delegate (IEffect effect)
            {
                var prop = effect?.GetProperty(SourceCategories.Effect);
                return prop != null && prop.ID == Motion3DObjectSlaveID;
            };
            return GetMotionEffectIndex(id, compare);
        }
        private IEffect GetMotionSlaveEffectByIndex(int nIndex)
        {
            Func<IEffect, bool> compare = delegate (IEffect effect)
            {
                var prop = effect?.GetProperty(SourceCategories.Effect);
                return prop != null && prop.ID == Motion3DObjectSlaveID;
            };
            return GetMotionEffect(nIndex, compare);
        }
        private int GetMotionLayerEffectIndexByID(ID id)
        {
            Func<IEffect, bool> compare = delegate (IEffect effect)
            {
                var prop = effect?.GetProperty(SourceCategories.Effect);
                return prop != null && prop.ID == Motion3DLayerID;
            };
            return GetMotionEffectIndex(id, compare);
        }
        private IEffect GetMotionLayerEffectByIndex(int nIndex)
        {
            Func<IEffect, bool> compare = delegate (IEffect effect)
            {
                var prop = effect?.GetProperty(SourceCategories.Effect);
                return prop != null && prop.ID == Motion3DLayerID;
            };
            return GetMotionEffect(nIndex, compare);
        }
        /// <summary>
        /// Returns the position of the effect with the given ObjectId among the effects accepted by
        /// compare, or -1 if none matches or the collection is missing. With a null compare every
        /// effect is counted.
        /// </summary>
        private int GetMotionEffectIndex(ID id, Func<IEffect, bool> compare)
        {
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (collection == null)
            {
                return -1;
            }

            int index = -1;
            foreach (IEffect eff in collection)
            {
                // Effects rejected by compare are skipped before index is incremented, so they do
                // not use up an index.
                if (compare != null && !compare(eff))
                {
                    continue;
                }

                ++index;
                if (eff.ObjectId == id)
                {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// The first track-point effect on the clip, found with index 0 among effects of that ID.
        /// </summary>
        private IEffect GetMotion3DTrackPointEffect()
        {
            Func<IEffect, bool> compare = delegate (IEffect effect)
            {
                var prop = effect?.GetProperty(SourceCategories.Effect);
                return prop != null && prop.ID == Motion3DTrackPointID;
            };
            return GetMotionEffect(0, compare);
        }
        /// <summary>
        /// Inverse of GetMotionEffectIndex: returns the effect whose position among the
        /// compare-accepted effects equals nIndex, or null when nIndex is out of range.
        /// </summary>
        private IEffect GetMotionEffect(int nIndex, Func<IEffect, bool> compare)
        {
            int index = -1;
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (collection == null)
            {
                return null;
            }

            foreach (IEffect eff in collection)
            {
                if (compare != null && !compare(eff))
                {
                    continue;
                }

                ++index;
                if (index == nIndex)
                {
                    return eff;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds a new 3D layer effect to the current clip by executing an add command in source
        /// edit mode, with preset 0 and no simulation.
        /// </summary>
        public void AddMotion3DLayerEffect()
        {
            ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
            IMotionTrackEffectAddCommand cmd = reg.CreateCommand<IMotionTrackEffectAddCommand>();
            cmd.SetSequence(_parentSequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Source);
            cmd.TrackIndex = _parentSequence.GetTrackIndex(_parentTrack);
            cmd.ClipIndex = _clipIndex;
            cmd.EffectID = Motion3DLayerID;
            cmd.PresetID = 0;
            cmd.Simulate = false;
            // The true argument asks GetNewTrackName for a layer name; the slave variant below
            // passes false.
            cmd.EffectName = GetNewTrackName(true);
            cmd.SubCommand = true;
            CommandSequence.Execute(cmd);
        }
        /// <summary>
        /// Same add command as AddMotion3DLayerEffect, but for a slave effect that uses a name from
        /// GetNewTrackName(false).
        /// </summary>
        public void Add2DLayerSlaveEffect()
        {
            ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
            IMotionTrackEffectAddCommand cmd = reg.CreateCommand<IMotionTrackEffectAddCommand>();
            cmd.SetSequence(_parentSequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Source);
            cmd.TrackIndex = _parentSequence.GetTrackIndex(_parentTrack);
            cmd.ClipIndex = _clipIndex;
            cmd.EffectID = Motion3DObjectSlaveID;
            cmd.PresetID = 0;
            cmd.Simulate = false;
            cmd.EffectName = GetNewTrackName(false);
            cmd.SubCommand = true;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Writes identify as a single string key at time 0 on the given parameter of effectID,
        /// through an interpolation command.
        /// </summary>
        private void AddMotionTrackEffectIdentify(Braveren.TaltaNia.ID effectID, int parameterID, bool subcommand, string identify)
        {
            ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
            IEffectInterpolationCommand cmd = reg.CreateCommand<IEffectInterpolationCommand>();
            cmd.EffectId = effectID;
            List<OperatorInterpolationAction> opActions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.Key;
            action.ParameterID = parameterID;

            action.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, identify), 0),
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.Smooth);

            opActions.Add(action);
            cmd.SubCommand = subcommand;
            cmd.SetActions(opActions.ToArray());
            cmd.Simulate = false;
            // The effect duration spans TlRecIn to TlRecOut, and keys snap within one frame.
            cmd.EffectDuration = TlRecOut - TlRecIn;
            cmd.KeySnapTolerance = VideoFormat.FrameLength;
            CommandSequence.Execute(cmd);
        }
        /// <summary>
        /// Builds one interpolation command for effectID that takes its 2D path, its 3D path and
        /// its layer identify from CurEffect and CurProperty, and gives it a new object identify.
        /// All four actions run together in a single command.
        /// </summary>
        private void SynchronizePath(Braveren.TaltaNia.ID effectID, bool subcommand)
        {
            ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
            IEffectInterpolationCommand cmd = reg.CreateCommand<IEffectInterpolationCommand>();
            cmd.EffectId = effectID;
            List<OperatorInterpolationAction> opActions = new List<OperatorInterpolationAction>();

            var effpath = ((CurEffect.GetProperty(SourceCategories.Effect)).GetParameter(Motion3DObjectPathID).InterpolatedValue((MTime)0) as TypedParameterValue<byte[]>).Value;
            // An empty list of new entries is passed, so the action is built from the existing 2D
            // path and the current preview position inside the clip.
            var action = BuildMotionTrackPathAction(effpath, new List<Tuple<List<Point>, MTime>>(), GetPosInClipRel(PreviewModel.Position), TlRecOut - TlRecIn, false);
            action.ParameterID = Motion3DObjectPathID;
            opActions.Add(action);

            var effpath3D = ((CurEffect.GetProperty(SourceCategories.Effect)).GetParameter(Motion3DObject3DPathID).InterpolatedValue((MTime)0) as TypedParameterValue<byte[]>).Value;
            var action3D = BuildMotionTrack3DPathAction(effpath3D, new List<Tuple<List<Motion3DTrackPoint>, MTime>>(), GetPosInClipRel(PreviewModel.Position), TlRecOut - TlRecIn, false);
            action3D.ParameterID = Motion3DObject3DPathID;
            opActions.Add(action3D);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.Key;
            action.ParameterID = Motion3DLayerIdentifyID;
            action.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, (CurProperty.GetParameter(Motion3DLayerIdentifyID).InterpolatedValue((MTime)0) as TypedParameterValue<string>).Value), 0),
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.Smooth);
            opActions.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.Key;
            action.ParameterID = Motion3DObjectIdentifyID;
            // A new GUID string is used so the target does not share its object identify with
            // CurEffect.
            action.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, Guid.NewGuid().ToString()), 0),
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.Smooth);
            opActions.Add(action);
            cmd.SubCommand = subcommand;
            cmd.SetActions(opActions.ToArray());
            cmd.Simulate = false;
            cmd.EffectDuration = TlRecOut - TlRecIn;
            cmd.KeySnapTolerance = VideoFormat.FrameLength;
            CommandSequence.Execute(cmd);
        }
        /// <summary>
        /// Deletes the effect selected in the 2D list. An out-of-range Select2DIndex does nothing.
        /// </summary>
        public void DeleteCurEffect()
        {
            if (Select2DIndex < 0 || Select2DIndex >= _inputPropList.Count)
            {
                return;
            }
            var item = _inputPropList[Select2DIndex];
            // The preview is removed first, using the same identify that is then used to find and
            // delete the effect.
            PreviewDeleteEffect(item.ID);

            DeleteEffectByIdentify(item.ID);
        }

        /// <summary>
        /// Removes the first motion effect on the current clip whose identify matches. If there is
        /// no match, or no collection, nothing is changed.
        /// </summary>
        public void DeleteEffectByIdentify(string identify)
        {
            var collection = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (collection == null)
            {
                return;
            }

            var name = string.Empty;
            var nIndex = -1;
            foreach (IEffect eff in collection)
            {
                if (GetEffectIdentify(eff, ref name) && name == identify)
                {
                    // The index is taken from the whole motion-effect collection, not from a
                    // filtered subset as in GetMotionEffectIndex.
                    nIndex = collection.IndexOf(eff);
                    break;
                }
            }

            if (nIndex == -1)
            {
                return;
            }


            EffectCollectionHandler.RemoveMotionTrack(_parentSequence, _parentTrack, _parentTrack.GetClip(_clipIndex), nIndex, CommandSequence);
        }
        #endregion
        /// <summary>
        /// Runs object analysis on the clip along MotionPath, adjusts the resulting path list,
        /// converts it to point lists and writes it to the object path. An empty MotionPath stops
        /// before any analysis.
        /// </summary>
        public void MotionTrackObjectAnalysis(MotionParseMode motionParseMode)
        {
            if (MotionPath == null || MotionPath.Count <= 0)
            { return; }

            List<Point> motionPath = new List<Point>();
            motionPath = MotionPath;
            // The count is taken before analysis and passed to ModifyPathList along with the same
            // value 30 that is given to ObjectObjectAnalysis.
            int addedPntsCnt = motionPath.Count;

            var pathList = ObjectObjectAnalysis(_parentTrack, _parentTrack.GetClip(_clipIndex).As<IBaseClip>(), motionParseMode, motionPath, 30);

            ModifyPathList(ref pathList, addedPntsCnt, 30);

            var mergerMotionPathList = ConvertPathListToPointList(pathList);

            // Analysis has already run at this point, but without a current property nothing is
            // stored.
            if (ReferenceEquals(CurProperty, null))
            {
                return;
            }

            UpdateMotion3DObjectPath(mergerMotionPathList);
            // _pathItems is cleared only after the update, when the converted list came back null
            // or empty.
            if (mergerMotionPathList == null || mergerMotionPathList.Count == 0)
            {
                _pathItems.Clear();
                return;
            }
        }

        /// <summary>
        /// Handles a slave delete request from the effect stack: it reports the effect's position
        /// through nPos and removes its preview. A sender of another type, or an unresolved effect,
        /// leaves nPos unchanged.
        /// </summary>
        private void OnDeleteSlaveEffectPreview(object sender, ref int nPos)
        {
            var item = sender as FxStackEffectItem;
            if (item == null)
            {
                return;
            }

            var effect = _document.GetObject(item.ObjectID).As<IEffect>();
            if (effect == null)
            {
                return;
            }

            // A null compare makes nPos the position among all motion effects, or -1 when not
            // found. It is set before the identify check, so the caller still gets a position when
            // that check fails.
            nPos = GetMotionEffectIndex(item.ObjectID, null);

            var identify = string.Empty;
            if (!GetEffectIdentify(effect, ref identify))
            {
                return;
            }

            PreviewDeleteEffect(identify);
        }
    }
}
