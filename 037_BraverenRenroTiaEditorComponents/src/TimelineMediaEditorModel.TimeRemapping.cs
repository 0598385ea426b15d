/*
 * Edits the time-remapping (speed) settings of one clip in the timeline media editor, keeping a
 * panel keyframe list and a current-speed property in step with the `_speed` model.
 * `RebuildEffectEditor_TimeRemapping` copies model state into view state. User edits come from the
 * current-speed property, the keyframe panel callbacks, keyframe dragging and clipboard
 * copy/paste, and each becomes a speed command sent through `ExcuteSpeedCommand`. That method
 * commits synchronously, or runs asynchronously as a simulated preview while a change is still in
 * progress. `_updateSpeedCount` is raised during a rebuild so that property changes made there are
 * neither handled as events nor turned into commands. Speeds map to and from a 0..1 panel scale
 * that is piecewise linear around a centre value.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.Commands.Sequence;
using System.Xml;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{

    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region Net Edit
        /// <summary>
        /// Rebuilds view state from `_speed`. With no speed object, the remapping is reset and the
        /// playhead is made clip-relative by subtracting `_recIn`. An invalid speed object leaves
        /// the view as it was. The counter is raised before any property is assigned, because
        /// assigning `_curSpeedProperty.Value` would otherwise fire `ChangeEventHandler` and send
        /// the same value back as a command.
        /// </summary>
        private void RebuildEffectEditor_TimeRemapping()
        {
            if (_speed == null)
            {
                ReSetRemapping();
                SpeedPosition = Position - _recIn;
                OnPropertyChanged("SpeedKeyframeList");
                return;
            }
            if (!_speed.Valid)
            {
                return;
            }
            _updateSpeedCount++;
            IsStretch = _speed.SpeedType == SpeedTypes.FitToFill;
            SpeedKeyframesEnabled = _speed.SpeedType == SpeedTypes.Keyframe;
            AnchorPosition = _speed.Anchor;
            IsReverse = _speed.Reverse;
            IsSmooth = (_speed.SpeedOption & SpeedOptions.Smooth) != 0;
            IsHoldPitch = (_speed.SpeedOption & SpeedOptions.HoldPitch) != 0;

            // Only keyframe mode fills the panel list, converting each speed to panel scale.
            // Constant and fit-to-fill modes leave it empty but set `ResetValue`, which
            // `GetYValueByWidth` returns as a flat line.
            if (_speed.SpeedType == SpeedTypes.Keyframe)
            {
                _speedKeyframeList.Clear();
                foreach (ISpeedKeyframe item in _speed.Keyframes)
                {
                    ViewKeyFrame vitem = new ViewKeyFrame((MTime)item.TLPos, keyvalueToPanelValue(item.Speed), "Speed");
                    _speedKeyframeList.Add(vitem);
                }
            }
            else if (_speed.SpeedType == SpeedTypes.Constant)
            {
                _curSpeedProperty.Value = _speed.ConstSpeed;
                _speedKeyframeList.ResetValue = keyvalueToPanelValue(_speed.ConstSpeed);
                _speedKeyframeList.Clear();
            }
            else if (_speed.SpeedType == SpeedTypes.FitToFill)
            {
                _speedKeyframeList.ResetValue = keyvalueToPanelValue(_speed.ConstSpeed);
                _speedKeyframeList.Clear();
            }
            // Selection is found by exact time equality, so a playhead between keyframes selects
            // nothing.
            SelectedSpeedKeyframe = GetSpeedKeyframeByTime(_speedPosition);
            _curSpeedProperty.Value = GetCurSpeed();
            _updateSpeedCount--;
            OnPropertyChanged("SpeedKeyframeList");                     
        }

        /// <summary>
        /// Returns the first view keyframe whose time equals `time` exactly, or null when none
        /// matches or the list is empty.
        /// </summary>
        private ViewKeyFrame GetSpeedKeyframeByTime(double time)
        {
            if (_speedKeyframeList.Count == 0)
            {
                return null;
            }
            foreach (ViewKeyFrame item in _speedKeyframeList)
            {
                if (item.Time == time)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a keyframe at the playhead with the current speed. It previews rather than commits
        /// while the speed property is still mid-change.
        /// </summary>
        private void AddCurPositionSpeedKeyframe()
        {

            ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
            newKeyframe.TLPos = SpeedPosition;
            newKeyframe.Speed = _curSpeedProperty.Value;
            SpeedSetCommandKeyframeSet cmd = new SpeedSetCommandKeyframeSet();
            cmd.action = KeyframeSetAction.Add;
            cmd.Key = newKeyframe;
            ExcuteSpeedCommand(cmd, !_curSpeedProperty.Changing);
        }

        /// <summary>
        /// The keyframe at the start of the speed range is never removed. If it is the only
        /// keyframe, the clip is switched to constant speed instead. Elsewhere, the removal key is
        /// a new keyframe object carrying the playhead position and current speed, not the model's
        /// own instance.
        /// </summary>
        private void RemoveCurPositionSpeedKeyframe()
        {

            if (SpeedPosition == SpeedRangeStart)
            {
                if (_speed.Keyframes.Count == 1)
                {
                    SpeedSetCommandSpeedTypesSet cmd = new SpeedSetCommandSpeedTypesSet();
                    cmd.value = SpeedTypes.Constant;
                    ExcuteSpeedCommand(cmd, true);
                }
                return;
            }

            ISpeedKeyframe removeFrame = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
            removeFrame.TLPos = SpeedPosition;
            removeFrame.Speed = _curSpeedProperty.Value;
            SpeedSetCommandKeyframeSet cmd2 = new SpeedSetCommandKeyframeSet();
            cmd2.action = KeyframeSetAction.Remove;
            cmd2.Key = removeFrame;

            ExcuteSpeedCommand(cmd2, !_curSpeedProperty.Changing);

        }
        private double GetCurSpeed()
        {
            // Samples the speed curve at the playhead.
            return GetSpeedByTime(SpeedPosition);
        }

        /// <summary>
        /// Linearly interpolates the model keyframes, clamping to the first speed before the first
        /// keyframe and to the last speed after the last. For example, with keyframes (0, 1.0) and
        /// (10, 3.0), pos 5 gives 1.0 + 2.0/10*5 = 2.0. Without keyframe mode or keyframes it
        /// returns `ConstSpeed`. With no valid model it returns the property's own value.
        /// </summary>
        private double GetSpeedByTime(double pos)
        {
            if (_speed == null || !_speed.Valid)
            {
                return _curSpeedProperty.Value;
            }
            if (SpeedKeyframesEnabled && _speed.Keyframes.Count > 0)
            {
                if (pos <= _speed.Keyframes[0].TLPos)
                {
                    return _speed.Keyframes[0].Speed;
                }
                for (int i = 1; i < _speed.Keyframes.Count; i++)
                {
                    if (pos <= _speed.Keyframes[i].TLPos)
                    {
                        return _speed.Keyframes[i - 1].Speed + (_speed.Keyframes[i].Speed - _speed.Keyframes[i - 1].Speed) / (_speed.Keyframes[i].TLPos - _speed.Keyframes[i - 1].TLPos) * (pos - _speed.Keyframes[i - 1].TLPos);
                    }
                }
                return _speed.Keyframes[_speed.Keyframes.Count - 1].Speed;
            }
            return _speed.ConstSpeed;
        }

        /// <summary>
        /// Maps min..centre onto 0..0.5 and centre..max onto 0.5..1, without clamping. With min 0,
        /// centre 1 and max 4, a speed of 2 gives 0.5 + 0.5/3*1 ≈ 0.667.
        /// </summary>
        private double keyvalueToPanelValue(double v)
        {
            if (v <= _cenetrKeyValue)
            {
                return 0.5 / (_cenetrKeyValue - _minKeyValue) * (v - _minKeyValue);
            }
            return 0.5 + 0.5 / (_maxKeyValue - _cenetrKeyValue) * (v - _cenetrKeyValue);
        }

        /// <summary>
        /// Inverse of `keyvalueToPanelValue`, clamped to [min, max]. With the same example range,
        /// 0.667 gives 1 + 3/0.5*0.167 ≈ 2.0.
        /// </summary>
        private double panelValueToKeyValue(double v)
        {
            if (v <= 0.5)
            {
                return Math.Max(_minKeyValue, Math.Min(_maxKeyValue, (_cenetrKeyValue - _minKeyValue) / 0.5 * v + _minKeyValue));
            }
            return Math.Max(_minKeyValue, Math.Min(_maxKeyValue, _cenetrKeyValue + (_maxKeyValue - _cenetrKeyValue) / (0.5) * (v - 0.5)));
        }

        /// <summary>
        /// Converts a timeline position into a source position by integrating speed over time.
        /// Positions pass through unchanged without a valid speed, in stretch mode, or when the
        /// source is not an `IBaseClip`.
        /// </summary>
        private double tlposTosourcepos(double tlpos)
        {
            IBaseClip bclip = (_source == null) ? null : _source.As<IBaseClip>();
            if (_speed == null || !_speed.Valid || IsStretch || bclip == null)
            {
                return tlpos;
            }
            // With no keyframes, speed is constant, so source time is a plain multiple of timeline
            // time.
            if (_speed.Keyframes.Count == 0)
            {
                return tlpos * _speed.ConstSpeed;
            }

            // Keyframe positions are first converted into timeline time relative to `ClipIn`.
            // Inside a segment, speed ramps linearly with slope `a`, so the source advance is the
            // area v0*t + a*t²/2. With neighbours at timeline 0 (speed 1) and 10 (speed 3), `a` is
            // 0.2, and t = 5 adds 5 + 2.5 = 7.5 to the earlier keyframe's `TLPos`.
            for (int i = 1; i < (_speed.Keyframes.Count); i++)
            {

                double keypos = _speed.SourceTimeToTimelineTime(_speed.Keyframes[i].TLPos, bclip.ClipIn);
                if (keypos >= tlpos)
                {
                    double preposition = _speed.SourceTimeToTimelineTime(_speed.Keyframes[i - 1].TLPos, bclip.ClipIn);
                    double a = (_speed.Keyframes[i].Speed - _speed.Keyframes[i - 1].Speed) / (keypos - preposition);
                    double v0 = _speed.Keyframes[i - 1].Speed;
                    double t = tlpos - preposition;
                    return _speed.Keyframes[i - 1].TLPos + (v0 * t + a * t * t / 2);
                }
            }
            // Past the last keyframe, and whenever there is only one keyframe, speed holds at the
            // last keyframe's value.
            double lastPos = _speed.SourceTimeToTimelineTime(_speed.Keyframes[_speed.Keyframes.Count - 1].TLPos,
                                               bclip.ClipIn);
            return _speed.Keyframes[_speed.Keyframes.Count - 1].TLPos + (_speed.Keyframes[_speed.Keyframes.Count - 1].Speed * (tlpos - lastPos));
        }



        /// <summary>
        /// Same interpolation as `GetSpeedByTime`, but over the panel list in panel units, with
        /// `width` read as a time. An empty list returns `ResetValue`, the flat value set in
        /// constant and fit-to-fill modes.
        /// </summary>
        private double GetYValueByWidth(double width)
        {
            if (_speedKeyframeList.Count == 0)
            {
                return _speedKeyframeList.ResetValue;
            }
            if ((MTime)width <= _speedKeyframeList[0].Time)
            {
                return _speedKeyframeList[0].Value;
            }
            for (int i = 1; i < _speedKeyframeList.Count; i++)
            {

                if ((MTime)width <= _speedKeyframeList[i].Time)
                {
                    return _speedKeyframeList[i - 1].Value + ((MTime)width - _speedKeyframeList[i - 1].Time) * (_speedKeyframeList[i].Value - _speedKeyframeList[i - 1].Value) / (_speedKeyframeList[i].Time - _speedKeyframeList[i - 1].Time);
                }
            }
            return _speedKeyframeList[_speedKeyframeList.Count - 1].Value;
        }
        #endregion

        #region event
        /// <summary>
        /// Turns edits of the current-speed property into speed commands. Nothing is sent during a
        /// rebuild, or when `Changing` flips to true, so a drag yields previews for each value
        /// change and a commit when `Changing` returns to false. Other property names are ignored.
        /// </summary>
        private void ChangeEventHandler(ValuePropertyBase sender, string propertyName)
        {

            if (sender.Name == "CurSpeedProperty")
            {

                if (_updateSpeedCount != 0)
                    return;

                if (propertyName == "Changing" && _curSpeedProperty.Changing)
                    return;

                if (propertyName != "Changing" && propertyName != "Value")
                    return;
                if (propertyName == "Value")
                {
                    SetNeedSelectChangedKeyframe(sender);
                }

                // In keyframe mode, a keyframe at exactly the playhead is modified and otherwise
                // one is added there. Outside keyframe mode, the constant speed is set.
                if (_speedKeyframesEnabled)
                {
                    ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();

                    newKeyframe.TLPos = SpeedPosition;
                    newKeyframe.Speed = _curSpeedProperty.Value;

                    SpeedSetCommandKeyframeSet cmd = new SpeedSetCommandKeyframeSet();

                    if (_speed != null)
                    {
                        foreach (ISpeedKeyframe existingKeyframe in _speed.Keyframes)
                        {

                            if (existingKeyframe.TLPos == SpeedPosition)
                            {
                                cmd.action = KeyframeSetAction.Modify;
                                cmd.Key = existingKeyframe;
                                cmd.ModifyKey = newKeyframe;
                                ExcuteSpeedCommand(cmd, !_curSpeedProperty.Changing);
                                return;
                            }
                        }
                    }

                    cmd.action = KeyframeSetAction.Add;
                    cmd.Key = newKeyframe;
                    ExcuteSpeedCommand(cmd, !_curSpeedProperty.Changing);
                }
                else
                {
                    SpeedSetCommandDoubleSet cmd = new SpeedSetCommandDoubleSet();
                    cmd.Type = SpeedDoubleSetType.Speed;
                    cmd.value = _curSpeedProperty.Value;
                    ExcuteSpeedCommand(cmd, !_curSpeedProperty.Changing);
                }
            }

        }

        /// <summary>
        /// Wraps a single command in a one-element list.
        /// </summary>
        private void ExcuteSpeedCommand(SpeedSetCommandBase cmd, bool commit)
        {

            List<SpeedSetCommandBase> cmdlist = new List<SpeedSetCommandBase> { cmd };
            ExcuteSpeedCommand(cmdlist, commit);
        }


        /// <summary>
        /// Does nothing during a rebuild, or if the registry cannot create the command. The command
        /// addresses the clip by track and clip index and uses a clip-relative position. A
        /// committed command runs synchronously; an uncommitted one runs asynchronously with
        /// `Simulate` set.
        /// </summary>
        private void ExcuteSpeedCommand(IList<SpeedSetCommandBase> commandList, bool commit)
        {
            if (_updateSpeedCount != 0)
                return;

            ISequenceSpeedCommand speadCMD = _cmdRegistry.CreateCommand<ISequenceSpeedCommand>();

            if (speadCMD == null)
                return;
            speadCMD.SetEditMode(SequenceEditMode.SEM_ORIGINAL);
            speadCMD.SetSequence(_seq.ObjectId);
            speadCMD.TrackIndex = _trackIndex;
            speadCMD.ClipIndex = _clipIndex;
            speadCMD.Position = (MTime)(_position - _recIn);
            speadCMD.Duration = (MTime)(Duration);
            speadCMD.CommandList = commandList;
            speadCMD.Simulate = !commit;
            if (commit)
            {
                this.CommandSequence.Execute(speadCMD);
            }
            else
            {
                this.CommandSequence.ExecuteAsync(speadCMD, null, null);
            }
        }

        /// <summary>
        /// Callback from the keyframe panel. The panel value is converted to a speed before
        /// dispatch, while the view keyframe is looked up by exact time. `Set` and `Slip` go to
        /// their handlers. `Reset` sets the constant speed only outside keyframe mode; in keyframe
        /// mode it does nothing.
        /// </summary>
        private void OnVolumeKeyFrameListAction(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {

            ViewKeyFrame key = GetSpeedKeyframeByTime(position);

            value = panelValueToKeyValue(value);
            if (action == ViewKeyFrameListAction.Set)
            {
                OnVolumeKeyFrameListAction_Set(position, key, value);
            }
            else if (action == ViewKeyFrameListAction.Slip)
            {
                OnVolumeKeyFrameListAction_Move(position, shift, value, actionType);
            }
            else if (action == ViewKeyFrameListAction.Reset && SpeedKeyframesEnabled == false)
            {
                SpeedSetCommandDoubleSet cmd = new SpeedSetCommandDoubleSet();
                cmd.Type = SpeedDoubleSetType.Speed;
                cmd.value = value;
                ExcuteSpeedCommand(cmd, (actionType == EditActionType.Commit) ? true : false);
            }

        }

        /// <summary>
        /// With keyframes off, the first set only moves the playhead and enables keyframe mode, and
        /// no command is sent. Otherwise it adds a keyframe where none exists at that exact time.
        /// Where one exists, it modifies it, rebuilding the old key's speed from the view
        /// keyframe's panel value and committing immediately.
        /// </summary>
        private void OnVolumeKeyFrameListAction_Set(MTime position, ViewKeyFrame key, double value)
        {

            if (SpeedKeyframesEnabled == false)
            {
                SpeedPosition = position;
                SpeedKeyframesEnabled = true;
                return;
            }
            if (key == null)
            {

                SpeedSetCommandKeyframeSet cmd = new SpeedSetCommandKeyframeSet();
                cmd.action = KeyframeSetAction.Add;
                ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                newKeyframe.TLPos = position;
                newKeyframe.Speed = value;
                cmd.Key = newKeyframe;
                ExcuteSpeedCommand(cmd, true);
            }
            else
            {

                SpeedSetCommandKeyframeSet cmd = new SpeedSetCommandKeyframeSet();
                cmd.action = KeyframeSetAction.Modify;
                ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                newKeyframe.TLPos = position;
                newKeyframe.Speed = panelValueToKeyValue(key.Value);
                cmd.Key = newKeyframe;

                newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                newKeyframe.TLPos = position;
                newKeyframe.Speed = value;

                cmd.ModifyKey = newKeyframe;
                ExcuteSpeedCommand(cmd, true);
            }
        }


        /// <summary>
        /// The first slip event of a drag picks the model keyframe near the press position. If none
        /// lies within one frame, the index stays -1 and the whole drag is ignored. The target time
        /// is the press position plus the shift.
        /// </summary>
        private void OnVolumeKeyFrameListAction_Move(MTime position, MTime shift, double value, EditActionType actionType)
        {

            if (_moveKeyframe == null)
                BeginDragKeyframe(position);
            if (_moveKeyframeIndex == -1)
                return;
            DealDrag(position + shift, (actionType == EditActionType.Commit) ? true : false, value);
        }

        /// <summary>
        /// Tells the panel it may add a key only in keyframe mode, and only when the position lies
        /// strictly between two view keyframes at least 0.01 apart. `leftId` ends as the last
        /// keyframe before the position and `rightId` as the first after it. Positions outside the
        /// keyframe span, or exactly on a keyframe, get `Reset`.
        /// </summary>
        private ViewKeyFrameListAction OnAskForFaderKeyCallback(ref MTime position, MTime snap)
        {

            if (_speed == null || _speed.SpeedType != SpeedTypes.Keyframe)
            {
                return ViewKeyFrameListAction.Reset;
            }
            int leftId = -1;
            int rightId = -1;
            for (int i = 0; i < SpeedKeyframeList.Count; i++)
            {
                if (SpeedKeyframeList[i].Time < position)
                {
                    leftId = i;
                }
                if (SpeedKeyframeList[i].Time > position && rightId == -1)
                {
                    rightId = i;
                }
            }
            if (leftId != -1 && rightId != -1
                &&
                Math.Abs(SpeedKeyframeList[leftId].Time - SpeedKeyframeList[rightId].Time) >= 0.01
                )
            {
                return ViewKeyFrameListAction.AddKey;
            }
            return ViewKeyFrameListAction.Reset;
        }

        #endregion
        #region
        /// <summary>
        /// Clears the drag state first, so a failed lookup leaves it at null and -1. It then takes
        /// the first model keyframe within one frame of `time`.
        /// </summary>
        public void BeginDragKeyframe(double time)
        {
            _moveKeyframe = null;
            _moveKeyframeIndex = -1;
            for (int i = 0; i < _speed.Keyframes.Count; i++)
            {
                if (Math.Abs(_speed.Keyframes[i].TLPos - time) < FrameLength)
                {
                    _moveKeyframeIndex = i;
                    _moveKeyframe = _speed.Keyframes[i];
                    return;
                }
            }

        }
        /// <summary>
        /// IMediaEditorKeyframeMunipulatorContorl
        /// </summary>
        public double DealDrag(double time, bool commit, double? value = null)
        {
            // Without an active drag, the requested time is returned unchanged and nothing is
            // sent.
            if (_moveKeyframe == null)
            {
                return time;
            }

            // The new time is clamped one frame inside both neighbours, to at least 0 for the
            // first keyframe, and to at most `SpeedRangeEnd`. With neighbours at 10 and 20 and a
            // frame length of 1, a request for 25 lands on 19.
            double begintime = 0;
            double endTime = Double.MaxValue;
            if (_moveKeyframeIndex > 0)
            {
                begintime = _speed.Keyframes[_moveKeyframeIndex - 1].TLPos + FrameLength;
            }
            if (_moveKeyframeIndex < _speed.Keyframes.Count - 1)
            {
                endTime = _speed.Keyframes[_moveKeyframeIndex + 1].TLPos - FrameLength;
            }

            endTime = Math.Min(endTime, SpeedRangeEnd);
            double newTime = Math.Min(endTime, Math.Max(begintime, time));
            // The modify command is keyed by the model's own keyframe. Its speed is kept unless a
            // panel value was passed in.
            SpeedSetCommandKeyframeSet cmd = new SpeedSetCommandKeyframeSet();
            cmd.action = KeyframeSetAction.Modify;
            ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
            newKeyframe.TLPos = newTime;
            newKeyframe.Speed = value == null ? _moveKeyframe.Speed : value.Value;
            cmd.Key = _moveKeyframe;
            cmd.ModifyKey = newKeyframe;
            ExcuteSpeedCommand(cmd, commit);

            // Only a committing call ends the drag; until then each call previews. The playhead
            // follows the keyframe, and the clamped time is returned to the caller.
            if (commit)
            {
                _moveKeyframe = null;
            }

            SpeedPosition = newTime;
            return newTime;

        }

        #endregion
        #region
        /// <summary>
        /// Copies only the keyframe position and the cut flag as a small XML element in clipboard
        /// text, not the speed. Paste looks up whichever keyframe is near that position at paste
        /// time.
        /// </summary>
        public void CopySpeedKeyframe(bool isCut = false)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement elem;
            elem = doc.CreateElement("SpeedCopyKey");
            // The copy time is stored as the playhead position, matching keyframe positions.
            MTime copytime = (MTime)(SpeedPosition);
            elem.SetAttribute("CopyTime", copytime.ToString());
            elem.SetAttribute("IsCut", isCut.ToString());

            doc.AppendChild(elem);
            ClipboardWrapper.SetText(doc.OuterXml);
        }


        /// <summary>
        /// Returns false for empty clipboard text. Malformed XML is swallowed, leaving an empty
        /// document that then fails the element check. Exactly one `SpeedCopyKey` element with
        /// `CopyTime` is required. `IsCut` is optional and leaves the caller's value when absent.
        /// Unparsable attribute text throws from `bool.Parse` or `double.Parse`.
        /// </summary>
        public bool CanPasteSpeedKeyframe(ref double copyTime, ref bool isCut)
        {
            string clipboardText = ClipboardWrapper.GetText();
            if (string.IsNullOrEmpty(clipboardText))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(clipboardText);
            }
            catch (XmlException)
            {
            }
            XmlNodeList nodes = doc.GetElementsByTagName("SpeedCopyKey");
            if (nodes == null || nodes.Count != 1)
            {
                return false;
            }
            var elem = nodes[0] as XmlElement;
            if (elem == null || elem.HasAttribute("CopyTime") == false)
            {
                return false;
            }
            if (elem.HasAttribute("IsCut"))
            {
                isCut = bool.Parse(elem.GetAttribute("IsCut"));
            }
            copyTime = double.Parse(elem.GetAttribute("CopyTime"));
            return true;
        }

        /// <summary>
        /// Pastes by finding the model keyframe within one frame of the copied time and adding a
        /// copy of its speed at the playhead. If no keyframe is found there, nothing happens.
        /// </summary>
        public void PasteSpeedKeyframe()
        {
            double copytime = 0;
            bool isCut = false;
            if (CanPasteSpeedKeyframe(ref copytime, ref isCut) == false)
            {
                return;
            }
            ISpeedKeyframe keyframe = null;
            for (int i = 0; i < _speed.Keyframes.Count; i++)
            {
                if (Math.Abs(_speed.Keyframes[i].TLPos - copytime) < FrameLength)
                {
                    keyframe = _speed.Keyframes[i];
                    break;
                }
            }
            if (keyframe == null)
            {
                return;
            }


            ISpeedKeyframe newKeyframe = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
            newKeyframe.TLPos = SpeedPosition;
            newKeyframe.Speed = keyframe.Speed;

            SpeedSetCommandKeyframeSet cmd1 = new SpeedSetCommandKeyframeSet();
            cmd1.action = KeyframeSetAction.Add;
            cmd1.Key = newKeyframe;

            List<SpeedSetCommandBase> cmdlist = new List<SpeedSetCommandBase>();
            cmdlist.Add(cmd1);
            // For a cut, removal of the source keyframe joins the add in one command list, so both
            // execute as a single speed command. The clipboard is emptied so that a cut pastes
            // only once.
            if (isCut == true)
            {
                SpeedSetCommandKeyframeSet cmd2 = new SpeedSetCommandKeyframeSet();
                cmd2.action = KeyframeSetAction.Remove;
                cmd2.Key = keyframe;
                cmdlist.Add(cmd2);

                ClipboardWrapper.SetText(string.Empty);
            }
            SetNeedSelectChangedKeyframe(CurSpeedProperty);
            ExcuteSpeedCommand(cmdlist, true);
        }

        #endregion
    }
}
