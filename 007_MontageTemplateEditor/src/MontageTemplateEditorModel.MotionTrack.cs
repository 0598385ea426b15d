/*
 * Keeps a per-track motion-track path in step between the selected track's geometry-mask operator
 * parameters and the editor's bindable properties. The path is a list of point sets keyed by time,
 * stored as a fraction of the duration. RefreshMotionTrackPath reads the stored mode and path
 * list, picks the path for the current preview frame and groups the keyed frames into timeline
 * ranges. Edits go through ExecuteMotionPathChanged: it merges new keyed paths into the stored
 * list by parse mode and serializes them to bytes. It sets them with the mode on a copy document
 * through ISetMotionTrackPathCommand, optionally on a worker thread behind a cancellable progress
 * window, then applies that copy to the sequence with a second command. ParseSample takes a fresh
 * decoded frame after a seek and hands its RGBA pixels to a native tracker for new point
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using static Braveren.RenroTia.ElromexTools.JalreVia;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using System.Runtime.InteropServices;

using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace MontageTemplateEditor
{
    public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
    {
        /// <summary>
        /// Copies the motion-track mode stored on the selected track's geometry-mask operator into
        /// MotionTrackModeValue, which raises the dependent change notifications; when the track or
        /// effect property is missing, the current mode stays as it is.
        /// </summary>
        private void UpdateMotionTrack()
        {
            // Casting to uint makes a negative selection wrap to a large value, so the single >=
            // check below also rejects the no-selection case.
            var SequenceTrackIndex = (uint)GetSelectedTrackIndex();
            uint TrackCount = Sequence.GetTrackCount();
            if (SequenceTrackIndex >= TrackCount)
            {
                return;
            }

            var mtProperty = SequenceHelper.GetEffectProperty(_sequence, SequenceTrackIndex, GeometryMaskOperatorID.Operator);
            if (mtProperty == null)
            {
                return;
            }
            // PathDataForUI carries the mode as an Int32 set as a relative point at time 0 by
            // ExecuteMotionPathChanged, so sampling at 0 returns it; the cast to
            // TypedParameterValue<int> relies on that type.
            var mt = mtProperty.GetParameter((ushort)GeometryMaskOperatorParameterIDs.PathDataForUI).InterpolatedValue(0);
            MotionTrackModeValue = (MotionTrackMode)((mt as TypedParameterValue<int>).Value);
        }

        /// <summary>
        /// Timeline ranges built by UpdateMotionTrackResult; the same list instance is cleared and
        /// refilled, and the change is signaled by property name rather than by a new reference.
        /// </summary>
        public List<TimelinePanelItem> MotionTrackResult
        {
            get
            {
                return _pathItems;
            }
        }

        /// <summary>
        /// Groups keyed frames into contiguous timeline ranges, scaling each fractional Item2 by
        /// PreviewModel.Duration. A key joins the open run when it lies one frame after the
        /// previous key, within FrameLength / MinDuration; otherwise the run is closed. Each range
        /// spans from its first key to its last key plus one frame. Example with FrameLength 40:
        /// keys at 0, 40, 80 and 200 yield (0, 120) and (200, 40). The input should be sorted by
        /// time.
        /// </summary>
        private void UpdateMotionTrackResult(List<Tuple<List<Point>, MTime>> list)
        {
            _pathItems.Clear();
           
            // Null and empty input both leave an empty item list, but listeners are still notified
            // so the timeline clears.
            if (list==null || list.Count == 0)
            {
                OnPropertyChanged("MotionTrackResult");
                return;
            }

            int count = list.Count;
            // A negative start means no run is open yet; only the first key opens one, since
            // afterwards start is reassigned whenever a run closes.
            double start = -1;
            double lastPosition = 0;

            for(int i = 0; i < count; ++i)
            {
                var item = list[i];
                // The last key is handled on its own so the open run is emitted here and nothing
                // is left pending after the loop.
                if(i == count - 1)
                {
                    // Start is still negative here only when the list has a single key, which then
                    // becomes one one-frame range.
                    if(start >= 0)
                    {
                        if (Math.Abs(item.Item2 * PreviewModel.Duration - lastPosition - PreviewModel.M_Player.FrameLength) < PreviewModel.M_Player.FrameLength / MinDuration)
                        {
                            _pathItems.Add(new TimelinePanelItem(start, item.Item2 * PreviewModel.Duration - start + PreviewModel.M_Player.FrameLength));
                        }
                        else
                        {
                            // The last key is not adjacent, so the open run is closed and the key
                            // gets its own one-frame range.
                            _pathItems.Add(new TimelinePanelItem(start, lastPosition - start + PreviewModel.M_Player.FrameLength));
                            _pathItems.Add(new TimelinePanelItem((item.Item2 * PreviewModel.Duration), PreviewModel.M_Player.FrameLength));
                        }
                    }
                    else
                    {
                        _pathItems.Add(new TimelinePanelItem((item.Item2 * PreviewModel.Duration), PreviewModel.M_Player.FrameLength));
                    }
                    
                    break;
                }

                if(start < 0)
                {
                    start = (item.Item2 * PreviewModel.Duration);
                    lastPosition = (item.Item2 * PreviewModel.Duration);
                }
                else
                {
                    // Same adjacency test as for the last key: this key must lie about one frame
                    // after lastPosition.
                    if (Math.Abs(item.Item2 * PreviewModel.Duration - lastPosition - PreviewModel.M_Player.FrameLength) < PreviewModel.M_Player.FrameLength / MinDuration)
                    {
                        lastPosition = (item.Item2 * PreviewModel.Duration);
                    }
                    else
                    {
                        // A gap ends the run; it is emitted and a new run starts at this key.
                        _pathItems.Add(new TimelinePanelItem(start, lastPosition - start + PreviewModel.M_Player.FrameLength));
                        start = (item.Item2 * PreviewModel.Duration);
                        lastPosition = start;
                    }
                }
            }

            OnPropertyChanged("MotionTrackResult");
        }
        /// <summary>
        /// The setter notifies only on an actual change, so assigning the current value is silent.
        /// </summary>
        public bool IsMotionTrackToolEnable
        {
            get
            {
                return _isMotionTrackToolEnable;
            }
            set
            {
                if (value != _isMotionTrackToolEnable)
                {
                    _isMotionTrackToolEnable = value;

                    OnPropertyChanged("IsMotionTrackToolEnable");
                }
            }
        }
        /// <summary>
        /// Mode of the selected track as last read by UpdateMotionTrack. Setting it only updates
        /// the field and notifies the properties derived from it plus MotionTrackToolValue; the
        /// operator parameter itself is written by ExecuteMotionPathChanged.
        /// </summary>
        public MotionTrackMode MotionTrackModeValue
        {
            get
            {
                return _motionTrackMode;
            }
            set
            {
                if (value != _motionTrackMode)
                {
                    _motionTrackMode = value;
                    OnPropertyChanged("MotionTrackToolValue");
                    OnPropertyChanged("IsHaveMotionTrackObject");
                    OnPropertyChanged("MotionTrackModeComboBox_SelectedIndex");
                }
            }
        }
        /// <summary>
        /// True only when the selected track exists, has a clip at index 0, and that clip's
        /// database record is a DbFileRecord whose asset type equals the id registered under the
        /// name "Video". It is recomputed on every read; RefreshMotionTrackPath raises its change
        /// notification.
        /// </summary>
        public bool IsMotionTrackEnable
        {
            get
            {
                // Cast to int here, unlike the uint casts elsewhere, so a negative selection fails
                // the < 0 test.
                var SequenceTrackIndex = (int)GetSelectedTrackIndex();
                if (SequenceTrackIndex < 0 || SequenceTrackIndex >= Sequence.GetTrackCount())
                {
                    return false;
                }

                var tempTrack = Sequence.GetTrack((uint)SequenceTrackIndex);
                // Only the first clip of the track decides the result.
                var tempClip = tempTrack?.GetClip(0);
                if (tempClip == null)
                {
                    return false;
                }
                var tempObj = SequenceHelper.GetClipDbObject(tempClip);
                if ((tempObj.Record as DbFileRecord) == null)
                {
                    return false;
                }
                var id = PublicInterface.Get<IAssetTypeRegistry>();

                return (tempObj.Record as DbFileRecord).AssetType == id.GetTypeIdByName("Video");
            }
        }
        /// <summary>
        /// Requires a video clip as well as a stored mode other than NotContainMotionTrackObject.
        /// </summary>
        public bool IsHaveMotionTrackObject
        {
            get
            {
                return IsMotionTrackEnable && _motionTrackMode != MotionTrackMode.NotContainMotionTrackObject;
            }
        }
        /// <summary>
        /// The combo box lists modes from enum value 1 upward, so index = mode - 1; index 0 maps to
        /// mode 1, and an enum value of 0 gives index -1.
        /// </summary>
        public int MotionTrackModeComboBox_SelectedIndex
        {
            get
            {
                return (int)_motionTrackMode - 1;
            }
            set
            {
                // The setter does not store the mode. It writes it to the operator through
                // ExecuteMotionPathChanged with no path entries, and the field changes when
                // UpdateMotionTrack reads it back. Keyframes are deleted unless the current mode
                // is StopUIUpdateTracker, and the default isNeedSyncKeyFrames runs the command
                // behind the progress window.
                MotionTrackMode uiMode = (MotionTrackMode)(value + 1);
                var SequenceTrackIndex = (uint)GetSelectedTrackIndex();
                if (uiMode != _motionTrackMode && SequenceTrackIndex < Sequence.GetTrackCount())
                {
                    ExecuteMotionPathChanged(SequenceTrackIndex, null, uiMode, _motionTrackMode != MotionTrackMode.StopUIUpdateTracker);
                }
            }
        }
        /// <summary>
        /// Path for the current frame, or null; the setter compares references, so an equal but
        /// different list still notifies.
        /// </summary>
        public List<Point> MotionTrackPath
        {
            get
            {
                return _motionTrackPath;
            }
            set
            {
                if (_motionTrackPath != value)
                {
                    _motionTrackPath = value;
                    OnPropertyChanged("MotionTrackPath");
                }
            }
        }
        /// <summary>
        /// Rebuilds all display state for the selected track. It reads the mode and notifies the
        /// derived flags, then loads the stored path list. It picks the entry for the current
        /// preview position as MotionTrackPath and rebuilds the timeline ranges. The list is
        /// expected sorted by time, since its first and last entries bound the search.
        /// </summary>
        private void RefreshMotionTrackPath()
        {
            UpdateMotionTrack();
            OnPropertyChanged("IsMotionTrackEnable");
            OnPropertyChanged("IsHaveMotionTrackObject");

            var SequenceTrackIndex = (uint)GetSelectedTrackIndex();
            uint TrackCount = Sequence.GetTrackCount();
            // Unlike the empty-list exit below, this exit leaves MotionTrackResult as it was.
            if (SequenceTrackIndex >= TrackCount)
            {
                MotionTrackPath = null;
                return;
            }
            List<Tuple<List<Point>, MTime>> motionTrackPathList = GetMotionTrackPathList(SequenceTrackIndex);
            if (motionTrackPathList == null || motionTrackPathList.Count == 0)
            {
                MotionTrackPath = null;
                UpdateMotionTrackResult(motionTrackPathList);
                return;
            }

            // Position is divided by Duration to compare on the same fractional scale as Item2;
            // positions outside the first-to-last key range get no path.
            MTime uiPos = PreviewModel.Position / PreviewModel.Duration;
            if (uiPos < motionTrackPathList[0].Item2 || uiPos > motionTrackPathList[motionTrackPathList.Count - 1].Item2)
            {
                MotionTrackPath = null;
            }
            else
            {
                List<Point> framePath = null;
                foreach (var pTuple in motionTrackPathList)
                {
                    // An entry counts as the current frame when its absolute time lies within
                    // FrameLength / MinDuration of the playhead; with no such entry
                    // MotionTrackPath becomes null.
                    if (Math.Abs(pTuple.Item2 * PreviewModel.Duration - PreviewModel.Position) < PreviewModel.M_Player.FrameLength / MinDuration)
                    {
                        framePath = pTuple.Item1;
                        break;
                    }
                }
                MotionTrackPath = framePath;
            }
           
            UpdateMotionTrackResult(motionTrackPathList);
        }
        /// <summary>
        /// Reads the stored list through a command object that is only queried here, not run
        /// through CommandSequence. Times in the returned list are fractions of the duration, and
        /// the result may be null; both callers check for that.
        /// </summary>
        private List<Tuple<List<Point>, MTime>> GetMotionTrackPathList(uint uTrackIndex)
        {
            var command = CreateCommand<ISetMotionTrackPathCommand>();
            command.CurrentTime = PreviewModel.Position;
            // Duration is aligned to the video frame length, as in every command built in this
            // file.
            command.Duration = _duration.Align(VideoFormat.FrameLength);

            List<Tuple<List<Point>, MTime>> motionTrackPathList = null;
            command.GetMotionTrackPath(Document, Sequence.ObjectId, uTrackIndex, ref motionTrackPathList);
            return motionTrackPathList;
        }
        /// <summary>
        /// Merges new keyed paths into the existing list. New entries carry absolute times, first
        /// divided by _duration to match the stored fractions. Both returns the new entries alone.
        /// Backward keeps the new entries followed by existing ones later than the last new time.
        /// Forward keeps existing ones earlier than the first new time, followed by the new
        /// entries. Any other mode merges entry by entry. Times closer than 1e-5 count as equal,
        /// and both lists are expected sorted.
        /// </summary>
        private List<Tuple<List<Point>, MTime>> BuildMotionTrackInfo(List<Tuple<List<Point>, MTime>> motionInfoList, List<Tuple<List<Point>, MTime>> newAddedMotionPathList, MotionTrackParaseMode motionParseMode)
        {
            List<Tuple<List<Point>, MTime>> newMotionInfoList = new List<Tuple<List<Point>, MTime>>();
            for (int i = 0; i < newAddedMotionPathList.Count; i++)
            {
                newMotionInfoList.Add(new Tuple<List<Point>, MTime>(newAddedMotionPathList[i].Item1, newAddedMotionPathList[i].Item2 / _duration));
            }

            if (motionParseMode == MotionTrackParaseMode.Both)
            {
                return newMotionInfoList;
            }
            else if (motionParseMode == MotionTrackParaseMode.Backward)
            {
                //修改ui后面的path数据    
                MTime curTime = newMotionInfoList[newMotionInfoList.Count - 1].Item2;
                // curTime indexes the last new entry, so this mode needs a non-empty new list. The
                // scan finds the first existing entry later than it by at least 1e-5; if none
                // exists, the new entries become the whole result.
                int idx = 0;
                for (; idx < motionInfoList.Count; idx++)
                {
                    if (curTime < motionInfoList[idx].Item2 && Math.Abs(curTime - motionInfoList[idx].Item2) >= 1e-5)
                        break;
                }
                if (idx == motionInfoList.Count)
                {
                    return newMotionInfoList;
                }

                List<Tuple<List<Point>, MTime>> resToReturn = new List<Tuple<List<Point>, MTime>>();
                resToReturn.AddRange(newMotionInfoList.Concat(motionInfoList.GetRange(idx, motionInfoList.Count - idx)));
                return resToReturn;
            }
            else if (motionParseMode == MotionTrackParaseMode.Forward)
            {
                //修改ui前面的path数据
                MTime curTime = newMotionInfoList[0].Item2;
                // Scans back for the last existing entry earlier than the first new time by at
                // least 1e-5; existing entries after it are dropped, and if none is earlier, only
                // the new entries remain.
                int idx = motionInfoList.Count - 1;
                for (; idx >= 0; idx--)
                {
                    if (curTime > motionInfoList[idx].Item2 && Math.Abs(curTime - motionInfoList[idx].Item2) >= 1e-5)
                        break;
                }
                if (idx < 0)
                {
                    return newMotionInfoList;
                }

                List<Tuple<List<Point>, MTime>> resToReturn = new List<Tuple<List<Point>, MTime>>();
                resToReturn.AddRange(motionInfoList.GetRange(0, idx + 1).Concat(newMotionInfoList));
                return resToReturn;
            }

            //修改the-whole-UI的path数据
            int i1 = 0, j = 0;
            // Two-pointer merge that edits motionInfoList in place. A matching time replaces the
            // entry, or removes it when the new point list is empty. An earlier new time is
            // inserted before the current entry unless its list is empty; otherwise the existing
            // pointer advances. Example: existing 0.1, 0.2, 0.3 and new 0.2 (empty) and 0.25 give
            // 0.1, 0.25, 0.3.
            for (; i1 < motionInfoList.Count && j < newAddedMotionPathList.Count;)
            {
                MTime pos = newAddedMotionPathList[j].Item2 / _duration;
                if (Math.Abs(motionInfoList[i1].Item2 - pos) < 1e-5)
                {
                    if (newAddedMotionPathList[j].Item1.Count > 0) //不是空是覆盖f，否则是删
                        motionInfoList[i1] = new Tuple<List<Point>, MTime>(newAddedMotionPathList[j].Item1, pos);
                    else
                        motionInfoList.RemoveAt(i1);
                    // i1 stays put after a match, so the next new entry is compared against
                    // whatever entry now sits at that index.
                    j++;
                }
                else if (motionInfoList[i1].Item2 > pos)
                {
                    if (newAddedMotionPathList[j].Item1.Count > 0)
                        motionInfoList.Insert(i1, new Tuple<List<Point>, MTime>(newAddedMotionPathList[j].Item1, pos));
                    j++;
                }
                else i1++;
            }

            // New entries later than every existing one are appended as they are, including ones
            // with an empty point list.
            for (; j < newAddedMotionPathList.Count; j++)
            {
                MTime pos = newAddedMotionPathList[j].Item2 / _duration;
                motionInfoList.Add(new Tuple<List<Point>, MTime>(newAddedMotionPathList[j].Item1, pos));
            }

            return motionInfoList;
        }
        /// <summary>
        /// Serializes the list as floats through BitConverter in machine byte order. Each entry
        /// writes its time, then X and Y of each point, then the float 4294967295f as an end
        /// marker. An entry with two points takes 4 + 2*8 + 4 = 24 bytes; an empty list yields an
        /// empty array, the same value the clear action writes.
        /// </summary>
        private List<byte> GetMotionTrackPathBinaryData(List<Tuple<List<Point>, MTime>> motionInfoList)
        {
            List<byte> binaryData = new List<byte>();
            for (int i = 0; i < motionInfoList.Count; i++)
            {
                // The fractional time is narrowed from double to float, so precision below float
                // resolution is lost.
                float time = (float)(double)(motionInfoList[i].Item2);
                binaryData.AddRange(BitConverter.GetBytes(time));
                for (int j = 0; j < motionInfoList[i].Item1.Count; j++)
                {
                    binaryData.AddRange(BitConverter.GetBytes((float)motionInfoList[i].Item1[j].X));
                    binaryData.AddRange(BitConverter.GetBytes((float)motionInfoList[i].Item1[j].Y));
                }
                binaryData.AddRange(BitConverter.GetBytes(4294967295f));
            }
            return binaryData;
        }
        /// <summary>
        /// Stores one edited path at the current preview position, an absolute time that
        /// BuildMotionTrackInfo scales to a fraction. A track marked NotContainMotionTrackObject is
        /// given StopUIUpdateTracker, because that mode would make the main overload write an empty
        /// path instead. It runs on the calling thread, deletes no keyframes and merges entry by
        /// entry.
        /// </summary>
        public void ExecuteMotionPathChanged(uint uTrackIndex, List<Point> motionPath)
        {
            if (motionPath == null)
            {
                return;
            }
            List<Tuple<List<Point>, MTime>> list = new List<Tuple<List<Point>, MTime>>();
            list.Add(new Tuple<List<Point>, MTime>(motionPath, PreviewModel.Position));

            MotionTrackMode motionTrackMode = MotionTrackModeValue;
            if (motionTrackMode == MotionTrackMode.NotContainMotionTrackObject)
            {
                motionTrackMode = MotionTrackMode.StopUIUpdateTracker;
            }
            ExecuteMotionPathChanged(uTrackIndex, list, motionTrackMode, false, false);
        }
        /// <summary>
        /// Writes the path data and mode to the track in two command steps: SetMotionTrackPath
        /// edits a copy document, then a second command applies that copy to the sequence. Mode
        /// NotContainMotionTrackObject clears the stored path, while a null list adds no path
        /// action and only sets the mode. With isNeedSyncKeyFrames true, the first step runs on a
        /// worker thread behind a modal progress window.
        /// </summary>
        public void ExecuteMotionPathChanged(uint uTrackIndex, List<Tuple<List<Point>, MTime>> newAddedMotionPathList,
                                             MotionTrackMode mode, bool isNeedDeleteKeyFrames = false, bool isNeedSyncKeyFrames = true, MotionTrackParaseMode motionParseMode = MotionTrackParaseMode.None)
        {
            //构建命令需要的数据
            OperatorInterpolationAction[] actions;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            // These stay Unassigned unless a new list is given. Then newAdded* hold the new
            // entries' absolute time range and modify* the range the parse mode touches; the
            // default mode leaves modify* Unassigned.
            MTime newAddedStartTime = MTime.Unassigned;
            MTime newAddedEndTime = MTime.Unassigned;
            MTime modifyStartTime = MTime.Unassigned;
            MTime modifyEndTime = MTime.Unassigned;

            if (mode == MotionTrackMode.NotContainMotionTrackObject)
            {
                // An empty byte array written as PathData removes every stored path.
                OperatorInterpolationAction actionForPath = new OperatorInterpolationAction();
                actionForPath.type = OperatorInterpolationActionType.Set;
                actionForPath.key = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<byte[]>(ParameterType.ByteArray, (new List<byte>()).ToArray()), (MTime)0)
                    { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
                    null, InterpolationTypes.Unassigned);
                actionForPath.ParameterID = (int)GeometryMaskOperatorParameterIDs.PathData;
                actionList.Add(actionForPath);
            }
            else if (newAddedMotionPathList != null)
            {
                List<Tuple<List<Point>, MTime>> motionInfoList = GetMotionTrackPathList(uTrackIndex);

                if (motionInfoList == null)
                {
                    motionInfoList = new List<Tuple<List<Point>, MTime>>();
                }

                MTime startTime = MTime.Unassigned;
                MTime endTime = MTime.Unassigned;

                // Existing bounds are converted back to absolute time so they can be compared with
                // the new entries' absolute times.
                if (motionInfoList.Count != 0)
                {
                    startTime = motionInfoList[0].Item2 * _duration;
                    endTime = motionInfoList[motionInfoList.Count - 1].Item2 * _duration;
                }

                // For the default parse mode the returned list is motionInfoList itself, edited in
                // place.
                motionInfoList = BuildMotionTrackInfo(motionInfoList, newAddedMotionPathList, motionParseMode);

                OperatorInterpolationAction actionForPath = new OperatorInterpolationAction();
                actionForPath.type = OperatorInterpolationActionType.Set;
                actionForPath.key = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<byte[]>(ParameterType.ByteArray, GetMotionTrackPathBinaryData(motionInfoList).ToArray()), (MTime)0)
                    { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
                    null, InterpolationTypes.Unassigned);
                actionForPath.ParameterID = (int)GeometryMaskOperatorParameterIDs.PathData;
                actionList.Add(actionForPath);

                // Finds the earliest and latest new times; these stay absolute, since
                // BuildMotionTrackInfo divides by _duration only for storage.
                if (newAddedMotionPathList.Count > 0)
                {
                    foreach (var item in newAddedMotionPathList)
                    {
                        if (!newAddedStartTime.IsAssigned || newAddedStartTime > item.Item2)
                        {
                            newAddedStartTime = item.Item2;
                        }
                        if (!newAddedEndTime.IsAssigned || newAddedEndTime < item.Item2)
                        {
                            newAddedEndTime = item.Item2;
                        }
                    }
                }

                // With no existing path, the new range stands in for the existing one.
                startTime = startTime.IsAssigned ? startTime : newAddedStartTime;
                endTime = endTime.IsAssigned ? endTime : newAddedEndTime;
                // Example: existing 2s to 8s and new 5s to 6s give a modified range of 2s to 8s
                // for Both, 2s to 6s for Backward and 5s to 8s for Forward.
                if (motionParseMode == MotionTrackParaseMode.Both)
                {
                    modifyStartTime = startTime < newAddedStartTime ? startTime : newAddedStartTime;
                    modifyEndTime = endTime > newAddedEndTime ? endTime : newAddedEndTime;
                }
                else if (motionParseMode == MotionTrackParaseMode.Backward)
                {
                    modifyStartTime = startTime < newAddedStartTime ? startTime : newAddedStartTime;
                    modifyEndTime = newAddedEndTime;
                }
                else if (motionParseMode == MotionTrackParaseMode.Forward)
                {
                    modifyStartTime = newAddedStartTime;
                    modifyEndTime = endTime > newAddedEndTime ? endTime : newAddedEndTime;
                }
            }

            // The mode is written in every branch, as an Int32 in PathDataForUI, which
            // UpdateMotionTrack reads back.
            OperatorInterpolationAction actionForUITempTrackIndex = new OperatorInterpolationAction();
            actionForUITempTrackIndex.type = OperatorInterpolationActionType.Set;
            actionForUITempTrackIndex.key = new Keyframe(
                new ParameterPoint(
                    new TypedParameterValue<int>(ParameterType.Int32, (int)mode), (MTime)0)
                { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
                null, InterpolationTypes.Unassigned);
            actionForUITempTrackIndex.ParameterID = (int)GeometryMaskOperatorParameterIDs.PathDataForUI;
            actionList.Add(actionForUITempTrackIndex);

            actions = actionList.ToArray();

            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            uint copydocId;
            // The copy is a full copy of the document when opened from the library, otherwise a
            // new document for the sequence's object id; either way the command below edits
            // copyDoc.RootObjectId.
            if (_openInLibrary == true)
            {
                copydocId = documentManager.CopyDocument(Document.DocumentId);
            }
            else
            {
                copydocId = documentManager.NewObjectIDDocument(_sequence.ObjectId);
            }
            IDocument copyDoc = documentManager.GetDocument(copydocId);
            // A playing preview is sent a seek to its own position before the command reads
            // PreviewModel.Position.
            if (PreviewModel.IsPlaying)
            {
                PreviewModel.Seek(PreviewModel.Position);
            }
            var executeCommand = CreateCommand<ISetMotionTrackPathCommand>();
            executeCommand.CurrentTime = PreviewModel.Position;
            executeCommand.Duration = _duration.Align(VideoFormat.FrameLength);
            executeCommand.IsCanceled = false;
            {
                // Without keyframe sync the command runs on the calling thread and no progress
                // window is shown.
                if (!isNeedSyncKeyFrames)
                {
                    executeCommand.SetMotionTrackPath(copyDoc, copyDoc.RootObjectId, unchecked((int)uTrackIndex), actions, isNeedDeleteKeyFrames, isNeedSyncKeyFrames, newAddedStartTime, newAddedEndTime, modifyStartTime, modifyEndTime);
                }
                else
                {
                    // The window's close button is hidden when the mode clears the path.
                    ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrackTaskDescription"));
                    //only one track is calculating for motion track
                    pw.IsCloseWndVisible = mode != MotionTrackMode.NotContainMotionTrackObject;
                    // The worker runs off the UI thread, so it closes the window through the
                    // window's own dispatcher, and only when not cancelled.
                    Dispatcher pwContext = pw.Dispatcher;
                    Thread setMotionTrackPathThread = new Thread(() =>
                    {
                        executeCommand.SetMotionTrackPath(copyDoc, copyDoc.RootObjectId, unchecked((int)uTrackIndex), actions, isNeedDeleteKeyFrames, isNeedSyncKeyFrames, newAddedStartTime, newAddedEndTime, modifyStartTime, modifyEndTime);

                        if (executeCommand.IsCanceled == false)
                        {
                            pwContext.Invoke(() =>
                            {
                                pw.Close();
                            });
                        }
                    });

                    // Cancel only sets a flag on the command; the worker then skips closing the
                    // window.
                    pw.Cancel += (object s, EventArgs args) => 
                    {
                        executeCommand.IsCanceled = true;
                    };
                    // Starting the thread on Load ensures the window is up before the worker can
                    // try to close it.
                    pw.Load += (object s, EventArgs args) =>
                    {
                        setMotionTrackPathThread.Start();
                    };

                    Window owner = Application.Current.MainWindow;
                    pw.Owner = owner;
                    // ShowDialog blocks until the window closes and Join then waits for the
                    // worker, so the worker is done with copyDoc before it is applied below.
                    pw.ShowDialog();
                    setMotionTrackPathThread.Join();
                }               
            }

            // A fresh command in Insert edit mode takes copyDoc as its source and runs through
            // CommandSequence to apply the result to _sequence; this runs after either branch
            // above, and the copy is closed afterwards.
            executeCommand = CreateCommand<ISetMotionTrackPathCommand>();
            executeCommand.SetEditMode(SequenceEditMode.Insert);
            executeCommand.SetSequence(_sequence.ObjectId);
            executeCommand.CurrentTime = PreviewModel.Position;
            executeCommand.Duration = _duration.Align(VideoFormat.FrameLength);
            executeCommand.SrcDocument = copyDoc;
            executeCommand.SrcID = copyDoc.RootObjectId;
            CommandSequence.Execute(executeCommand);
            documentManager.CloseDocument(copydocId);
        }
        /// <summary>
        /// Clears the selected track's path and sets NotContainMotionTrackObject, deleting
        /// keyframes and running on the calling thread without the progress window.
        /// </summary>
        public void ExecuteDeleteMotionTrackObject()
        {
            var SequenceTrackIndex = (uint)GetSelectedTrackIndex();
            uint TrackCount = Sequence.GetTrackCount();
            if (SequenceTrackIndex >= TrackCount)
            {
                return;
            }

            ExecuteMotionPathChanged(SequenceTrackIndex, null, MotionTrackMode.NotContainMotionTrackObject, true, false);
        }

        /// <summary>
        /// Reads a frame into a bitmap and returns Width*Height*4 bytes copied from its raw buffer.
        /// The sample is released here, so callers must read anything else from it first.
        /// </summary>
        private byte[] ConvertSampleToRGBA(InlaySample sample)
        {
            uint sampleWidth = sample.GetWidth();
            uint sampleHeight = sample.GetHeight();

            IopBitmap result = new IopBitmap((int)sampleWidth, (int)sampleHeight, false);
            sample.ReadBuffer(result.RawData, result.Width, result.Height, result.Stride);

            sample.Release();

            // Four bytes per pixel: a 2x2 frame gives a 16-byte array.
            byte[] destBytes = new byte[result.Height * result.Width * 4];
            Marshal.Copy(result.RawData, destBytes, 0, result.Height * result.Width * 4);

            result.Dispose();
            return destBytes;
        }
        /// <summary>
        /// Seeks the player, waits for a newly displayed frame and runs the native tracker on it.
        /// displayTickCount is in/out: a frame whose tick count matches is skipped, and the new
        /// value is kept for the next call. pointCount must be at least 1, because pts[0] and
        /// pointIdx[0] are passed.
        /// </summary>
        private List<Point> ParseSample(IBasePlayerModel _M_Player, MTime position, IntPtr ptr, ref uint displayTickCount, ref int[] pointIdx, ref int pointCount)
        {
            _M_Player.Player.Seek(position, false, 0, false);

            var sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            // Spins until a non-null sample with a new tick count arrives, releasing each stale
            // one; there is no delay or timeout.
            while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
            {
                if (sample != null)
                {
                    sample.Release();
                }
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            }
            // The tick count is read before ConvertSampleToRGBA releases the sample.
            displayTickCount = sample.GetDisplayTickCount();
            byte[] destBytes = ConvertSampleToRGBA(sample);
            TrackPoint[] pts = new TrackPoint[pointCount];

            // Indices are reset to 0 through pointCount-1 on every call, so pointIdx must hold at
            // least pointCount entries.
            for (int i = 0; i < pointCount; ++i)
            {
                pointIdx[i] = i;
            }
            // Passing the first array elements by ref hands the arrays to the native call;
            // pointCount is read back afterwards, and that many points are returned.
            GraphCalculate_MotionTrack_GoTracker(ptr, destBytes, position, ref pts[0], ref pointIdx[0], ref pointCount);
            List<Point> point = new List<Point>();
            for (int i = 0; i < pointCount; ++i)
            {
                point.Add(new Point(pts[i].x, pts[i].y));
            }
            return point;
        }
    }
}
