/*
 * Finds the clip under the scrubber on the lowest-numbered track that has one, looks up an effect
 * with a fixed operator ID on it, and reads pan, tilt and field-of-view ranges and values from
 * that effect's XML into the preview control model. It then offsets those values by the model's
 * Horizontal, Vertical and Angle inputs and sends them as three keyframes at time zero in a
 * simulated interpolation command. Command helpers turn interpolation actions into effect or
 * property-change commands, and small timeline actions sit alongside: nudging the selection by a
 * frame, setting the video format at a track position, and checking the registry for a 3D title
 * application. GetPanoramaViewEffect stores the found clip's duration in _curClipDuration, and
 * UpdatePanoramaViewEffectParameters passes that on as the effect duration, so the lookup must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel
    {
        /// <summary>
        /// Static, so the mark mode flag and the current mark points are shared by every
        /// TimelineModel instance rather than held per timeline.
        /// </summary>
        public static bool isMarkMode = false;
        public static double curMarkIn = 0;
        public static double curMarkOut = 0;

        // Assign this event handler to cancel refreshing MarkIn and/or MarkOut
        public delegate bool CanRefreshMarkHandler();

        // Converts timeline time to display coordinate
        public delegate System.Windows.Point TranslateValueHandler(MTime value);

        private static List<ClipInfo> _selectAllClip = new List<ClipInfo>();
        private struct AudioDuckingTimeItem
        {
            public MTime tmbg;
            public MTime tmed;
            public AudioDuckingTimeItem(MTime Tmbg, MTime Tmed)
            {
                tmbg = Tmbg;
                tmed = Tmed;
            }
        }

        private static Queue<uint> _queue = new Queue<uint>();
        private static ArrayList _arrayGroup = new ArrayList();
        private static uint _curAdjustClipIndex = uint.MaxValue;

        private struct ClipInfo
        {
            public uint trackIndex;
            public uint clipIndex;
        };

        /// <summary>
        /// Walks the tracks in index order and asks each one for the clips covering a one-frame
        /// window that starts at ScrubberTime. The first track with a match wins, so where clips
        /// overlap the lowest track index is chosen. On failure it outputs null and uint.MaxValue.
        /// </summary>
        private bool GetTimeLineCurClip(out ITrack clipTrack, out uint clipIndex)
        {
            if (Sequence != null)
            {
                uint uNumberOfTracks = Sequence.GetTrackCount();
                for (uint uTrackIndex = 0; uTrackIndex < uNumberOfTracks; uTrackIndex++)
                {
                    ITrack track = Sequence.GetTrack(uTrackIndex);
                    if (track != null)
                    {
                        uint trackCount = track.GetClipCount();
                        uint index;
                        uint pCLndex;
                        // The window runs from ScrubberTime to ScrubberTime + FrameLength, so a
                        // clip that only touches the scrubber at its edge can still be found.
                        track.GetRange(ScrubberTime, ScrubberTime + this.FrameLength, out index, out pCLndex);
                        // An equal start and end index means no clip overlaps the window. The
                        // second test rejects a start index past the last clip.
                        if (index < pCLndex && index < trackCount)
                        {
                            clipTrack = track;
                            clipIndex = index;
                            return true;
                        }
                    }
                }
            }
            clipTrack = null;
            clipIndex = uint.MaxValue;
            return false;
        }

        /// <summary>
        /// Returns null for a null track or an out-of-range index, including the uint.MaxValue that
        /// GetTimeLineCurClip reports when it finds nothing, so callers need only a null check.
        /// </summary>
        private IEffectCollection GetClipEffectCollection(ITrack track, uint clipIndex)
        {
            if (track != null && clipIndex < track.GetClipCount())
            {
                return track.GetClipEffects(clipIndex);
            }
            return null;
        }


        /// <summary>
        /// Returns the first effect on the current clip whose operator ID matches the fixed GUID.
        /// It returns null when there is no current clip, no effect collection or no match. Effects
        /// whose property for their categories is null are skipped.
        /// </summary>
        private IEffect GetPanoramaViewEffect()
        {
            ITrack clipTrack;
            uint clipIndex;
            if (GetTimeLineCurClip(out clipTrack, out clipIndex))
            {
                IEffectCollection collection = GetClipEffectCollection(clipTrack, clipIndex);
                // The duration is recorded before the collection check, so it is refreshed even
                // when this method goes on to return null.
                _curClipDuration = clipTrack.GetDuration(clipIndex);
                if (collection == null)
                {
                    return null;
                }
                int i;
                for (i = 0; i < collection.Count; i++)
                {
                    IOperatorProperty operatorProperty = (collection[i] as IEffect).GetProperty((collection[i] as IEffect).Categories);
                    if (operatorProperty == null)
                        continue;
                    if (operatorProperty.ID.Operator.Equals(new Guid("{DE117428-A3E9-4BC8-A446-1DD8DB62B986}")))
                    {
                        break;
                    }
                }
                // The loop leaves i equal to Count when nothing matched, so this test tells a
                // break from a full run.
                if (i < collection.Count)
                {
                    return collection[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds 0.2 per unit of horizontal input and wraps by the range width when the result
        /// passes either end. For example, value 170, x 100, min −180, max 180 gives 190, which
        /// folds to 190 − 180 − 180 = −170. Value −175 with x −50 gives −185, which becomes 180 +
        /// (−185 + 180) = 175.
        /// </summary>
        private double GetPan(double value, double x, double min, double max)
        {
            double result = value + x * 0.2;
            if (result > max)
                result = result - max + min;
            else if (result < min)
                result = max + (result - min);
            return result;
        }

        /// <summary>
        /// Adds 0.1 per unit of vertical input and clamps instead of wrapping. For example, value
        /// 80 with y 200 and max 90 gives 100, which is clamped to 90.
        /// </summary>
        private double GetTilt(double value, double y, double min, double max)
        {
            double result = value + y * 0.1;
            result = Math.Min(result, max);
            result = Math.Max(result, min);
            return result;
        }

        /// <summary>
        /// Adds the angle unscaled and clamps it to the range. For example, fov 60 with angle 30
        /// and max 80 gives 80.
        /// </summary>
        private double GetFov(double value, double angle, double min, double max)
        {
            double result = value + angle;
            result = Math.Min(result, max);
            result = Math.Max(result, min);
            return result;
        }

        /// <summary>
        /// Hands each child of the root Property element to GetPanoramaViewEffectParameter. A null
        /// document leaves the preview model unchanged.
        /// </summary>
        private void AnalyticalEffectXML(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return;
            }

            XmlNode root = xmlDoc.SelectSingleNode("Property");
            XmlNodeList nodeList = root.ChildNodes;
            foreach (XmlNode node in nodeList)
            {
                GetPanoramaViewEffectParameter(node);
            }
        }

        /// <summary>
        /// Parsing with the en-US culture makes '.' the decimal separator whatever the user's
        /// locale is. NumberStyles.Any also accepts signs, thousands separators, currency symbols
        /// and exponents. Any failure yields 0, so a bad min, max or value attribute reads as zero.
        /// </summary>
        private double ConvertStringToDouble(string str)
        {
            double result = 0;
            if (Double.TryParse(str, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Chooses the target by the id attribute: "0" sets pan, "1" sets tilt and "2" sets field
        /// of view, each with its min, max and current value. Nodes with any other id are ignored.
        /// </summary>
        private void GetPanoramaViewEffectParameter(XmlNode xml)
        {
            if (xml == null)
            {
                return;
            }

            if (xml.Attributes["id"].Value == "0")
            {
                PreviewContentControlModel.MinPan = ConvertStringToDouble(xml.Attributes["min"].Value);
                PreviewContentControlModel.MaxPan = ConvertStringToDouble(xml.Attributes["max"].Value);
                PreviewContentControlModel.Pan = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
            else if (xml.Attributes["id"].Value == "1")
            {
                PreviewContentControlModel.MinTilt = ConvertStringToDouble(xml.Attributes["min"].Value);
                PreviewContentControlModel.MaxTilt = ConvertStringToDouble(xml.Attributes["max"].Value);
                PreviewContentControlModel.Tilt = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
            else if (xml.Attributes["id"].Value == "2")
            {
                PreviewContentControlModel.MinFov = ConvertStringToDouble(xml.Attributes["min"].Value);
                PreviewContentControlModel.MaxFov = ConvertStringToDouble(xml.Attributes["max"].Value);
                PreviewContentControlModel.Fov = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
        }

        /// <summary>
        /// Builds three SetKey actions whose parameter IDs 0, 1 and 2 match the ids read from the
        /// effect XML for pan, tilt and field of view. Each value is a Float-typed keyframe.
        /// </summary>
        private OperatorInterpolationAction[] CreatePanoramaViewEffectActions(double pan, double tilt, double fov)
        {
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[3];

            for (int i = 0; i < 3; i++)
            {
                actions[i].type = OperatorInterpolationActionType.SetKey;
            }

            // Every key is set at time zero, so each update replaces the value at the start of the
            // effect.
            MTime time = MTime.Zero;

            actions[0].ParameterID = 0;
            actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, pan), time));

            actions[1].ParameterID = 1;
            actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, tilt), time));

            actions[2].ParameterID = 2;
            actions[2].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, fov), time));

            return actions;
        }

        /// <summary>
        /// Runs the full lookup, so it also refreshes _curClipDuration as a side effect.
        /// </summary>
        public bool ContainPanoramaViewEffect()
        {
            IEffect curEffect = GetPanoramaViewEffect();
            return curEffect != null;
        }

        /// <summary>
        /// Reloads the current values from the effect's XML first, so the deltas are applied to
        /// what the effect holds now. For example, stored pan 0 with Horizontal 50 is sent as pan
        /// 10. Nothing happens when no matching effect is on the clip under the scrubber.
        /// </summary>
        public void UpdatePanoramaViewEffectParameters()
        {
            IEffect curEffect = GetPanoramaViewEffect();
            if (curEffect != null)
            {
                IOperatorProperty oProp = curEffect.GetProperty(curEffect.Categories);
                AnalyticalEffectXML(oProp.XML);
                double panNew = GetPan(PreviewContentControlModel.Pan, PreviewContentControlModel.Horizontal, PreviewContentControlModel.MinPan, PreviewContentControlModel.MaxPan);
                double tiltNew = GetTilt(PreviewContentControlModel.Tilt, PreviewContentControlModel.Vertical, PreviewContentControlModel.MinTilt, PreviewContentControlModel.MaxTilt);
                double fovNew = GetFov(PreviewContentControlModel.Fov, PreviewContentControlModel.Angle, PreviewContentControlModel.MinFov, PreviewContentControlModel.MaxFov);
                OperatorInterpolationAction[] actions = CreatePanoramaViewEffectActions(panNew, tiltNew, fovNew);
                EffectParametersCommand(curEffect, actions, _curClipDuration);
            }
        }

        /// <summary>
        /// Sends the actions as a simulated interpolation command with a one-frame snap tolerance.
        /// It returns quietly when the sequence, the registry or the command is missing.
        /// </summary>
        private void EffectParametersCommand(IEffect effect, OperatorInterpolationAction[] actions, MTime duration)
        {
            if (Sequence == null)
                return;

            ICommandRegistry cmdReg = PublicInterface.Get<ICommandRegistry>();
            if (cmdReg == null)
                return;

            IEffectInterpolationCommand cmd = cmdReg
                .CreateCommand<IEffectInterpolationCommand>();

            if (cmd == null)
                return;
            cmd.EffectId = effect.ObjectId;
            cmd.SetActions(actions);
            cmd.KeySnapTolerance = FrameLength;
            cmd.Simulate = true;
            cmd.EffectDuration = duration;

            // The command runs asynchronously only if the context lock is taken at once; otherwise
            // this update is dropped, not queued.
            if (CommandSequence.TryLockContext(cmd, 0))
            {
                CommandSequence.ExecuteAsync(cmd, null, null);
            }
        }

        public IEditorCanvasContentControlModel PreviewContentControlModel
        {
            get
            {
                return _previewContentControlModel;
            }
            set
            {
                _previewContentControlModel = value;
            }
        }

        /// <summary>
        /// Searches the effects of a single clip by operator ID. It returns null when the track,
        /// the clip or its effect collection is missing.
        /// </summary>
        IEffect GetEffect(uint uTrackIndex, uint uClipIndex, Guid effectid)
        {
            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null)
                return null;
            IBaseClip clip = track.GetClip(uClipIndex);
            IEffectCollection TrackEffects = track.GetClipEffects(uClipIndex);
            if (TrackEffects == null || clip == null)
                return null;
            foreach (IEffect effect in TrackEffects)
            {
                // Effects with no property for their categories are skipped, as in
                // GetPanoramaViewEffect.
                IOperatorProperty operatorProperty = effect.GetProperty(effect.Categories);
                if (operatorProperty != null && operatorProperty.ID.Operator.Equals(effectid))
                {
                    return effect;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the effects attached to the track itself rather than to one of its clips.
        /// </summary>
        private IEffect GetEffect(uint uTrackIndex, Guid effectid)
        {
            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null)
                return null;

            IEffectCollection TrackEffects = track.Effects;
            if (TrackEffects == null)
                return null; ;
            foreach (IEffect effect in TrackEffects)
            {
                if (effect.GetProperty(effect.Categories).ID.Operator.Equals(effectid))
                {
                    return effect;
                }
            }
            return null; ;
        }

        /// <summary>
        /// When commit is false the command only simulates the change. The same flag is passed to
        /// ExecuteCommand.
        /// </summary>
        private void ExecutePropertyChange(OperatorInterpolationAction[] actions, IEffect property, MTime duration, bool commit)
        {
            ICommandRegistry cmdReg = PublicInterface.Get<ICommandRegistry>();
            if (cmdReg == null)
                return;

            IEffectInterpolationCommand cmd = cmdReg
                .CreateCommand<IEffectInterpolationCommand>();

            if (cmd == null)
                return;
            cmd.Simulate = !commit;
            cmd.EffectId = property.ObjectId;
            cmd.SetActions(actions);
            cmd.KeySnapTolerance = FrameLength;
            cmd.EffectDuration = duration;

            ExecuteCommand(cmd, commit);

        }

        /// <summary>
        /// Parameter 6 holds the keyframes. A Keyframe change targets only that parameter; a
        /// Parameters change targets every other one. The Gang action is chosen for a Keyframe
        /// change when keyframing is off on parameter 6, and for a Parameters change when it is on.
        /// Any other type leaves the IDs null and the action None.
        /// </summary>
        private void ExecutePropertyEffectChange(OperatorInterpolationAction[] actions, IEffect property, MTime duration, PropertyType type, bool commit)
        {
            IOperatorProperty operatorProperty = property.GetProperty(property.Categories);
            if (operatorProperty == null)
                return;

            ICommandRegistry cmdReg = PublicInterface.Get<ICommandRegistry>();
            if (cmdReg == null)
                return;

            int keyFrameID = 6; // Keyframes ID
            MTime keyFramePosition = 0;

            // Only the first action is looked at. When it sets a key, that key's time becomes the
            // command position, aligned to the frame length; otherwise the position is zero.
            OperatorInterpolationActionType changeType = actions[0].type;
            if (changeType == OperatorInterpolationActionType.SetKey)
            {
                keyFramePosition = actions[0].key.key.Time;
            }
            int[] parmameterIDs = null;
            OperatorParameterAction targetAction = OperatorParameterAction.None;

            if (type == PropertyType.Keyframe)
            {
                parmameterIDs = new int[1] { keyFrameID };

                if (!operatorProperty.Parameters[keyFrameID].KeyframesEnabled)
                {
                    targetAction = OperatorParameterAction.Gang;
                }
            }
            else if (type == PropertyType.Parameters)
            {
                // Sized for every parameter except the keyframe one, so exactly one parameter with
                // ID 6 is expected.
                parmameterIDs = new int[operatorProperty.Parameters.Count() - 1];
                int i = 0;
                foreach (IParameter parm in operatorProperty.Parameters)
                {
                    if (parm.ID != keyFrameID)
                    {
                        parmameterIDs[i++] = parm.ID;
                    }
                }
                if (operatorProperty.GetParameter(keyFrameID).KeyframesEnabled)
                {
                    targetAction = OperatorParameterAction.Gang;
                }
            }

            IPropertyChangedCommand cmd = cmdReg.CreateCommand<IPropertyChangedCommand>();

            cmd.Simulate = !commit;
            cmd.EffectId = property.ObjectId;
            cmd.SetAction(targetAction);
            cmd.SetParameterIDs(parmameterIDs);
            cmd.EffectDuration = duration;
            cmd.SetPosition(keyFramePosition.Align(this.FrameLength));
            cmd.ChangeType = type;
            cmd.SetActions(actions);
            cmd.KeySnapTolerance = FrameLength;
            ExecuteCommand(cmd, commit);

            // The runtime is recompiled after every call, whether the change was simulated or
            // committed.
            IRuntime runtime = PublicInterface.Get<IRuntime>();
            runtime.Recompile();
        }

        /// <summary>
        /// Ignores any obj that is not an OperatorInterpolationAction array. It finds the effect
        /// with the fixed ID on the given clip and applies the actions as a Parameters change over
        /// that clip's duration.
        /// </summary>
        public void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, Object obj, bool commit)
        {
            OperatorInterpolationAction[] action = obj as OperatorInterpolationAction[];
            if (action == null)
                return;

            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null)
                return;

            IEffect effect = GetEffect(uTrackIndex, uClipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));
            if (effect == null)
                return;

            ExecutePropertyEffectChange(action, effect, track.GetDuration(uClipIndex), PropertyType.Parameters, commit);
        }

        public void NotifyChanged(string name)
        {
            OnPropertyChanged(name);
        }


        /// <summary>
        /// The button is shown only when InstallDir and ApplicationName are both string values
        /// under New3DTitleKey and the file they name exists.
        /// </summary>
        private void Check3DTitleInstall()
        {
            object v = null;
            v = Microsoft.Win32.Registry.GetValue(New3DTitleKey, @"InstallDir", null);
            if (v == null || !(v is string))
            { IsShow3DTitleButton = false; return; }
            string InstallDir = v.ToString();

            v = null;
            v = Microsoft.Win32.Registry.GetValue(New3DTitleKey, @"ApplicationName", null);
            if (v == null || !(v is string))
            {  IsShow3DTitleButton = false; return; }
            string ApplicationName = v.ToString();

            // The two values are joined with no separator, so one of them must carry the path
            // separator for the file to be found.
            string _path = InstallDir + ApplicationName;

            IsShow3DTitleButton = System.IO.File.Exists(_path);
        }

        /// <summary>
        /// Moves the current selection by one frame of the video format, left when bLeft is true,
        /// staying on the same track and with snapping off. It uses the timeline's current edit
        /// mode and tool.
        /// </summary>
        private void NudgeClipOneFrame(bool bLeft)
        {
            ISequenceMoveSelectedCommand command = this.CreateCommand<ISequenceMoveSelectedCommand>();

            command.TimeShift = bLeft ? -VideoFormat.FrameLength : VideoFormat.FrameLength;
            command.TrackShift = 0;
            command.SnapFrames = 0;

            command.SetEditMode(this.EditMode);
            command.SetSequence(this.GetSequence());
            command.EditTool = this.TimelineEditTool;

            this.ExecuteCommand(command);
        }

        /// <summary>
        /// An unset state maps to a Soft mark and a set state maps to a Hard mark.
        /// </summary>
        private MarkType GetMarkType(bool isMarkIn)
        {
            if (isMarkIn)
            {
                return (MarkInState == false) ? MarkType.Soft : MarkType.Hard;
            }
            else
            {
                return (MarkOutState == false) ? MarkType.Soft : MarkType.Hard;
            }
        }

        public void EditCurrentSelectedClipEffect(int effectIndex)
        {
            if (CurrentSelectedClipEffectEdit != null)
                CurrentSelectedClipEffectEdit(effectIndex);
        }

        /// <summary>
        /// The enum is passed to handlers as its uint value.
        /// </summary>
        public void SetCurrentTabType(CurTabType type)
        {
            if (SetCurrentTab != null)
                SetCurrentTab((uint)type);
        }

        /// <summary>
        /// True when the clip can be viewed as an IEffectSource. It returns false for a missing
        /// track or clip.
        /// </summary>
        private bool IsMaskClip(uint trackIndex, uint clipIndex)
        {
            ITrack track = Sequence.GetTrack(trackIndex);
            if (track != null)
            {
                IBaseClip clip = track.GetClip(clipIndex);
                IEffectSource esSource = clip != null ? clip.As<IEffectSource>() : null;
                return esSource != null;
            }
            return false;
        }

        /// <summary>
        /// With isStuffInsert, each clip on the given track that either spans time or starts within
        /// 10 units after it moves the target track down by one, stopping at zero. For example, on
        /// track 3 with two such clips the target becomes track 1. The video format command is then
        /// run synchronously on the first clip at time on the target track, and its result is
        /// returned.
        /// </summary>
        public bool AsyncSplitScreenVideoFormat(uint trackIndex, double time, bool isStuffInsert = false)
        {
            bool result = false;
            double maxSnapTime = 10;
            if (isStuffInsert)
            {
                ITrack curTrack = Sequence.GetTrack(trackIndex);
                uint clipCounter = curTrack.GetClipCount();
                for (uint i = 0; i < clipCounter; i++)
                {
                    MTime startTime = curTrack.GetRecIn(i);
                    MTime endTime = curTrack.GetRecIn(i) + curTrack.GetDuration(i);
                    if ((time >= startTime && time < endTime) || (time < startTime && time + maxSnapTime >= startTime))
                    {
                        if (trackIndex > 0)
                        {
                            trackIndex -= 1;
                        }
                    }
                }
            }
            uint endClipIndex;
            uint startClipIndex;
            // The zero-width range at time picks out the clip at that point on the target track.
            Sequence.GetRange(trackIndex, time, time, out startClipIndex, out endClipIndex);
            ISetVideoFormatCommand cmd = CreateCommand<ISetVideoFormatCommand>();

            cmd.VideoFormat = VideoFormat;
            cmd.SetObject(Sequence.ObjectId);

            cmd.ClipIndex = startClipIndex;
            cmd.TrackIndex = trackIndex;

            result = ExecuteCommand(cmd);

            return result;
        }
        /// <summary>
        /// Opening a sub-model is left to the OpenSubProject handler, and it fails when no handler
        /// is set.
        /// </summary>
        protected override bool OpenSubModel(IObjectsInDocument ids, ICommandSequence commandSeqeuce)
        {
            return OpenSubProject != null ? OpenSubProject(ids) : false;
        }

        public bool IsTimelineEnabled
        {
            get
            {
                return _isTimelineEnabled;
            }
            set
            {
                // Change notification is raised only when the value actually changes.
                if (_isTimelineEnabled != value)
                {
                    _isTimelineEnabled = value;
                    OnPropertyChanged("IsTimelineEnabled");
                }
            }
        }

        public void SetTimelineEnabled(bool isEnable)
        {
            this.IsTimelineEnabled = isEnable;
        }

        /// <summary>
        /// Posting through the UI dispatcher lets this be called from any thread. The call returns
        /// before the notification is raised.
        /// </summary>
        public void RefreshEditorHintText()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnPropertyChanged("EditorHintText");
            }));
        }
    }
}
