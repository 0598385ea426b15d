/*
 * Keeps two kinds of clip editing state on the timeline media editor model: the panorama (360 and
 * fisheye) correction effect of the selected clip, and its time-remapping (speed) settings. For
 * panoramas, TogglePanorama adds an effect through a registry command, RebuildPanorama reads the
 * clip's effect back into CurPanorama and the single-item _fxPanorama list, and
 * RebuildEffectEditor_Panorama sets the fisheye flags and binds the effect editor. For speed, the
 * bound properties update their fields, raise change notifications and push SpeedSetCommand
 * objects through ExcuteSpeedCommand. SpeedPosition (source time) and the timeline position are
 * converted both ways by TimelinePositionToSpeedPosition and SpeedPositionToTimelinePosition. The
 * speed commands are created in InitRemapping, so it must run before those command properties are
 * bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel
    {

        /// <summary>
        /// Adds a panorama effect only when the clip's current panorama effect does not already use
        /// operator EffId; otherwise no command is issued. CurPanorama is assigned before the lock
        /// attempt, so it keeps the new type even when TryLockContext refuses and the method
        /// returns without executing or raising "Add360".
        /// </summary>
        protected void TogglePanorama(OperatorId EffId, SourceCategories category, PanoramaType type)
        {
            bool canAdd = true;
            // A null result means the clip has no panorama effect, so an add is always attempted.
            IEffect panoramaEffect = _track.GetClipPanoramaEffect(_clipIndex);
            if (panoramaEffect != null)
            {
                // The category returned for the effect's Categories property carries the operator
                // ID used to identify which panorama conversion is applied.
                var cat = panoramaEffect.GetProperty(panoramaEffect.Categories);
                if (cat.ID == EffId)
                {
                    canAdd = false;
                }
            }
            if (canAdd)
            {
                CurPanorama = type;
                var panCmd = _cmdRegistry.CreateCommand<IPanoramaAddEffect>();
                panCmd.SetEditMode(SequenceEditMode.Editor);
                panCmd.SetSequence(_seq.ObjectId);
                panCmd.TrackIndex = TrackIndex;
                panCmd.ClipIndex = ClipIndex;
                panCmd.Simulate = false;
                panCmd.EffectOperatorId = EffId;
                if (!CommandSequence.TryLockContext(panCmd, 0))
                return;
                CommandSequence.Execute(panCmd);
                this.OnPropertyChanged("Add360");
            }
            else
            {
                // The same effect is already on the clip, so only the displayed type changes and
                // the color and effect editor views are rebuilt; choosing the current type again
                // does nothing.
                if (type != CurPanorama)
                {
                    CurPanorama = type;
                    RebuildColor();
                    RebuildEffectEditor();
                }
            }
        }

        /// <summary>
        /// Starts with no panorama type and recomputes whether the 360 button is enabled.
        /// </summary>
        private void InitPanorama()
        {
            CurPanorama = PanoramaType.None;
            Refresh360ButtonIsEnable();
        }
        /// <summary>
        /// Maps the clip's panorama operator ID to a PanoramaType by checking the IDs in order. An
        /// unrecognized ID clears _fxPanorama and returns early, so none of the notifications below
        /// are raised. _fxPanorama holds at most one item here, because it is either cleared and
        /// given one new item or its single item is updated in place.
        /// </summary>
        private void RebuildPanorama() // rebuild effects
        {
            IEffect panoramaEffect = _track.GetClipPanoramaEffect(_clipIndex);

            if (panoramaEffect == null)
            {
                CurPanorama = PanoramaType.None;
                _fxPanorama.Clear();
            }
            else
            {
                var cat = panoramaEffect.GetProperty(panoramaEffect.Categories);
                if (cat.ID == InsertAs360ID)
                {
                    CurPanorama = PanoramaType.InsertAs360;
                }
                else if (cat.ID == Convert360ToStandardID)
                {
                    CurPanorama = PanoramaType.Convert360ToStandard;
                }
                else if (cat.ID == SingleFisheyeToStandardID)
                {
                    CurPanorama = PanoramaType.SingleFisheyeToStandard;
                }
                else if (cat.ID == SingleFisheyeToEquirectangularID)
                {
                    CurPanorama = PanoramaType.SingleFisheyeToEquirectangular;
                }
                else if (cat.ID == DoubleFisheyeToStandardID)
                {
                    CurPanorama = PanoramaType.DoubleFisheyeToStandard;
                }
                else if (cat.ID == DoubleFisheyeToEquirectangularID)
                {
                    CurPanorama = PanoramaType.DoubleFisheyeToEquirectangular;
                }
                else if (cat.ID == EquirectangularToSphericalPanoramaID)
                {
                    CurPanorama = PanoramaType.EquirectangularToSphericalPanorama;
                }
                else
                {
                    this._fxPanorama.Clear();
                    CurPanorama = PanoramaType.None;
                    return;
                }
                var usage = Braveren.TaltaNia.EffectUsage.Effects;
                var displayName = GetCorrectionEffectName(cat);
                // When the single item already shows this effect ID, it is updated in place and
                // keeps its existing EffectEditor, and PanoramaUpdate is set to true. A different
                // ID, for example a switch from single to double fisheye, clears the list, builds
                // a new TimelineFxItem with no editor, and sets PanoramaUpdate to false.
                if (this._fxPanorama.Count == 1 && this._fxPanorama[0].EffectId == cat.ID)
                {
                    this._fxPanorama[0].Update(this._fxPanorama, _source, _seq, _track, _source.As<Braveren.TaltaNia.IBaseClip>(), panoramaEffect.ObjectId,
                        CommandSequence, cat.ID, usage, Braveren.TaltaNia.SourceCategories.Effect, displayName, true, true, false, false, this._fxPanorama[0].EffectEditor);
                    this._fxPanorama[0].NotifyPropertyChanged("IsActive");
                    if (CurrentEffectModel != null)
                    {
                        CurrentEffectModel.PanoramaUpdate = true;
                    }
                }
                else
                {
                    this._fxPanorama.Clear();
                    var item = new TimelineFxItem(this._fxPanorama, _source, _seq, _track, _source.As<Braveren.TaltaNia.IBaseClip>(), panoramaEffect.ObjectId,
                        CommandSequence, cat.ID, usage, Braveren.TaltaNia.SourceCategories.Effect, displayName, true, true, false, false, null);
                    // The new item takes on the model's current keyframe expand state so that it
                    // matches the rest of the effect list.
                    item.IsKeyframeExpand = IsKeyframeExpand;
                    item.IsExpandEnable = IsExpandEnable;
                    this._fxPanorama.Add(item);

                    if (CurrentEffectModel != null)
                    {
                        CurrentEffectModel.PanoramaUpdate = false;
                    }
                }
                // Only the three "to standard" conversions raise UpdatePanorama. The
                // equirectangular and spherical outputs and InsertAs360 do not.
                if (cat.ID == Convert360ToStandardID || cat.ID == SingleFisheyeToStandardID || cat.ID == DoubleFisheyeToStandardID)
                {
                    this.OnPropertyChanged("UpdatePanorama");
                }

                // Runs on both the update and the rebuild path once a recognized effect has been
                // found.
                if (CurrentEffectModel != null)
                {
                    CurrentEffectModel.NotifyUpdatePreset();
                }
            }
        }

        /// <summary>
        /// IsEditFishEye and IsPresetVisible are set true only for the four fisheye operators. With
        /// no panorama type, only IsEditFishEye is cleared and IsPresetVisible keeps its previous
        /// value. Without a current effect model, the method returns before touching the editor.
        /// </summary>
        protected void RebuildEffectEditor_Panorama()
        {
            if (CurPanorama == PanoramaType.None)
            {
                IsEditFishEye = false;
            }
            else
            {
                if (this.CurrentEffectModel == null)
                {
                    IsEditFishEye = false;
                    return;
                }

                bool animated = false;
                IEffect panoramaEffect = _track.GetClipPanoramaEffect(_clipIndex);
                var temp = panoramaEffect == null ? null : panoramaEffect.GetProperty(panoramaEffect.Categories);
                if (temp != null)
                {
                    if (temp.ID == SingleFisheyeToStandardID || 
                        temp.ID == SingleFisheyeToEquirectangularID || 
                        temp.ID == DoubleFisheyeToStandardID ||
                        temp.ID == DoubleFisheyeToEquirectangularID)
                    {
                        IsEditFishEye = true;
                        IsPresetVisible = true;
                    }
                    else
                    {
                        IsEditFishEye = false;
                        IsPresetVisible = false;
                    }
                }
                else
                {
                    IsEditFishEye = false;
                    IsPresetVisible = false;
                }

                // _panoramaID uses Guid.Empty for "no effect". Both empty counts as the same,
                // exactly one empty counts as different, and otherwise the operator Guids are
                // compared.
                bool isSame = false;
                if (this._panoramaID == Guid.Empty && temp == null)
                {
                    isSame = true;
                }
                else if (this._panoramaID == Guid.Empty || temp == null)
                {
                    isSame = false;
                }
                else
                {
                    isSame = this._panoramaID == temp.ID.Operator;
                }
                // The operator is stored before the editor calls so that the next rebuild compares
                // against it.
                this._panoramaID = temp == null ? Guid.Empty : temp.ID.Operator;
                // When the operator changed, EditEffect is first called with a null effect and
                // then with the current one. When the operator is unchanged, only the second call
                // is made.
                if (!isSame)
                {
                    this.EditEffect(null, this.CurrentEffectModel, animated, true);
                }
                this.EditEffect(panoramaEffect, this.CurrentEffectModel, animated, true);

                RefreshFxStack(this.FxPanorama, this.CurrentEffectModel);
            }
        }

        /// <summary>
        /// False while the speed playhead sits at the start of the speed range, for example with
        /// position 0 and range start 0. The SpeedPosition setter raises its change notification.
        /// </summary>
        public bool CanToggleKeyframe
        {
            get
            {
                return _speedPosition != _speedRangeStart;
            }
        }

        /// <summary>
        /// This is the inverse of IsStretch. The setter acts only when _isStretch equals the new
        /// value, meaning the inverse would actually change, and IsStretch's setter then raises the
        /// BasedOnOriginalFrame notification itself.
        /// </summary>
        public bool BasedOnOriginalFrame
        {
            get
            {
                return !_isStretch;
            }
            set
            {
                if (_isStretch == value)
                    IsStretch = !value;
            }
        }

        /// <summary>
        /// The field is assigned before DealSpeedKeyframeEnableChanged runs, because that method
        /// reads _speedKeyframesEnabled to choose which commands to send.
        /// </summary>
        public bool SpeedKeyframesEnabled
        {
            get
            {
                return _speedKeyframesEnabled;
            }
            set
            {
                if (_speedKeyframesEnabled != value)
                {
                    _speedKeyframesEnabled = value;
                    DealSpeedKeyframeEnableChanged();
                    this.OnPropertyChanged("SpeedKeyframesEnabled");
                }
            }
        }

        /// <summary>
        /// Updates the field first, then sends a Reverse bool-set speed command carrying the new
        /// value.
        /// </summary>
        public bool IsReverse
        {
            get
            {
                return _isReverse;
            }
            set
            {
                if (_isReverse != value)
                {
                    _isReverse = value;

                    SpeedSetCommandBoolSet command = new SpeedSetCommandBoolSet();
                    command.Type = SpeedBoolSetType.Reverse;
                    command.value = value;
                    ExcuteSpeedCommand(command, true);

                    this.OnPropertyChanged("IsReverse");
                }
            }
        }

        /// <summary>
        /// DealSpeedOptionsChanged rebuilds the options from both IsSmooth and IsHoldPitch, so the
        /// field must be set before it is called.
        /// </summary>
        public bool IsSmooth
        {
            get
            {
                return _isSmooth;
            }
            set
            {
                if (_isSmooth != value)
                {
                    _isSmooth = value;
                    DealSpeedOptionsChanged();

                    this.OnPropertyChanged("IsSmooth");
                }
            }
        }

        /// <summary>
        /// Shares the combined options command with IsSmooth, so toggling either flag resends both.
        /// </summary>
        public bool IsHoldPitch
        {
            get
            {
                return _isHoldPitch;
            }
            set
            {
                if (_isHoldPitch != value)
                {
                    _isHoldPitch = value;
                    DealSpeedOptionsChanged();

                    this.OnPropertyChanged("IsHoldPitch");
                }
            }
        }

        /// <summary>
        /// Chooses the speed type to send. Stretching sends FitToFill. Turning stretch off sends
        /// Keyframe when the speed data has any keyframes, for example two, and Constant otherwise.
        /// BasedOnOriginalFrame is notified after the command.
        /// </summary>
        public bool IsStretch
        {
            get
            {
                return _isStretch;
            }
            set
            {
                if (_isStretch != value)
                {
                    _isStretch = value;
                    this.OnPropertyChanged("IsStretch");
                    SpeedSetCommandSpeedTypesSet command = new SpeedSetCommandSpeedTypesSet();
                    if (value)
                    {
                        command.value = SpeedTypes.FitToFill;
                    }
                    else if (_speed != null && _speed.Keyframes != null && _speed.Keyframes.Count > 0)
                    {
                        command.value = SpeedTypes.Keyframe;
                    }
                    else
                    {
                        command.value = SpeedTypes.Constant;
                    }
                    ExcuteSpeedCommand(command, true);
                    this.OnPropertyChanged("BasedOnOriginalFrame");
                }
            }
        }

        public ViewKeyFrame SelectedSpeedKeyframe
        {
            get
            {
                return _selectedSpeedKeyframe;
            }
            set
            {
                if (_selectedSpeedKeyframe != value)
                {
                    _selectedSpeedKeyframe = value;
                    this.OnPropertyChanged("SelectedSpeedKeyframe");
                }
            }
        }

        public ICommand ToggleSpeedKeyframeCommand
        {
            get { return _toggleSpeedKeyframeCommand; }
        }

        /// <summary>
        /// SetSpeedPosition selects the keyframe found at the current speed position, so a non-null
        /// selection means the playhead is on a keyframe and the toggle removes it; otherwise a
        /// keyframe is added there.
        /// </summary>
        void ExcuteToggleSpeedKeyframe(object parameter)
        {
            if (_selectedSpeedKeyframe == null)
            {
                AddCurPositionSpeedKeyframe();
            }
            else
            {
                RemoveCurPositionSpeedKeyframe();
            }
        }


        public ICommand NextSpeedKeyframeCommand
        {
            get
            {
                return _nextSpeedKeyframeCommand;
            }
        }

        /// <summary>
        /// Jumps to the first keyframe in list order whose Time is strictly greater than
        /// SpeedPosition. With keyframes at 1, 3 and 5 and the position at 3, it moves to 5. When
        /// no keyframe qualifies, nothing changes.
        /// </summary>
        void ExcuteNextSpeedKeyframe(object parameter)
        {
            for (int i = 0; i < _speedKeyframeList.Count; i++)
            {
                if (_speedKeyframeList[i].Time > SpeedPosition)
                {
                    SpeedPosition = _speedKeyframeList[i].Time;
                    break;
                }
            }
        }

        public ICommand PreSpeedKeyframeCommand
        {
            get
            {
                return _preSpeedKeyframeCommand;
            }
        }

        /// <summary>
        /// Scans from the end for the first keyframe whose Time is strictly less than
        /// SpeedPosition. With keyframes at 1, 3 and 5 and the position at 3, it moves to 1.
        /// </summary>
        void ExcutePreSpeedKeyframe(object parameter)
        {
            for (int i = _speedKeyframeList.Count - 1; i >= 0; i--)
            {
                if (_speedKeyframeList[i].Time < SpeedPosition)
                {
                    SpeedPosition = _speedKeyframeList[i].Time;
                    break;
                }
            }
        }

        public ValuePropertyDouble CurSpeedProperty
        {
            get { return _curSpeedProperty; }
        }

        public ViewKeyFrameList SpeedKeyframeList
        {
            get
            {
                return _speedKeyframeList;
            }
            set
            {
                if (_speedKeyframeList != value)
                {
                    _speedKeyframeList = value;
                    this.OnPropertyChanged("SpeedKeyframeList");
                }
            }
        }

        public double SpeedFrameLength
        {
            get
            {
                return _speedFrameLength;
            }
            set
            {
                if (_speedFrameLength != value)
                {
                    _speedFrameLength = value;
                    this.OnPropertyChanged("SpeedFrameLength");
                }
            }
        }

        /// <summary>
        /// SpeedVisibleStartMTime is derived from this field, so it is notified too.
        /// </summary>
        public double SpeedVisibleStartTime
        {
            get
            {
                return _speedVisibleStartTime;
            }
            set
            {
                if (_speedVisibleStartTime != value)
                {
                    _speedVisibleStartTime = value;
                    this.OnPropertyChanged("SpeedVisibleStartTime");
                    this.OnPropertyChanged("SpeedVisibleStartMTime");
                }
            }
        }

        public MTime SpeedVisibleStartMTime
        {
            get
            {
                return (MTime)_speedVisibleStartTime;
            }
        }

        public double SpeedVisibleTimespan
        {
            get
            {
                return _speedVisibleTimespan;
            }
            set
            {
                if (_speedVisibleTimespan != value)
                {
                    _speedVisibleTimespan = value;
                    this.OnPropertyChanged("SpeedVisibleTimespan");
                }
            }
        }

        public double SpeedRangeStart
        {
            get
            {
                return _speedRangeStart;
            }
            set
            {
                if (_speedRangeStart != value)
                {
                    _speedRangeStart = value;
                    this.OnPropertyChanged("SpeedRangeStart");
                }
            }
        }

        public double SpeedRangeEnd
        {
            get
            {
                return _speedRangeEnd;
            }
            set
            {
                if (_speedRangeEnd != value)
                {
                    _speedRangeEnd = value;
                    this.OnPropertyChanged("SpeedRangeEnd");
                }
            }
        }

        /// <summary>
        /// Compares against the unclamped value. SetSpeedPosition clamps it, refreshes the current
        /// speed and the selected keyframe, and then the timeline position is moved to match.
        /// </summary>
        public double SpeedPosition
        {
            get
            {
                return _speedPosition;
            }
            set
            {
                if (_speedPosition != value)
                {
                    SetSpeedPosition(value);

                    SpeedPositionToTimelinePosition();

                    this.OnPropertyChanged("SpeedPosition");
                    this.OnPropertyChanged("CanToggleKeyframe");
                }
            }
        }

        /// <summary>
        /// ExcuteSpeedCommand receives !_isAnchorDragging as its second argument. It is false for
        /// each AnchorPosition step during a drag and true for the command sent here when the drag
        /// ends, which carries the final anchor.
        /// </summary>
        public bool IsAnchorDragging
        {
            get
            {
                return _isAnchorDragging;
            }
            set
            {
                if (_isAnchorDragging != value)
                {
                    _isAnchorDragging = value;
                    if (!_isAnchorDragging)
                    {
                        SpeedSetCommandDoubleSet command = new SpeedSetCommandDoubleSet();
                        command.Type = SpeedDoubleSetType.Anchor;
                        command.value = _anchorPosition;
                        ExcuteSpeedCommand(command, !_isAnchorDragging);
                    }
                    this.OnPropertyChanged("IsAnchorDragging");
                }
            }
        }

        /// <summary>
        /// Clamps into the visible window before comparing. With a visible start of 2 and a span of
        /// 10, a value of 15 becomes 12 and a value of -1 becomes 2.
        /// </summary>
        public double AnchorPosition
        {
            get
            {
                return _anchorPosition;
            }
            set
            {
                value = Math.Max(SpeedVisibleStartTime, value);
                value = Math.Min(SpeedVisibleStartTime + SpeedVisibleTimespan, value);

                if (_anchorPosition != value)
                {
                    _anchorPosition = value;
                    SpeedSetCommandDoubleSet command = new SpeedSetCommandDoubleSet();
                    command.Type = SpeedDoubleSetType.Anchor;
                    command.value = value;
                    ExcuteSpeedCommand(command, !_isAnchorDragging);
                    this.OnPropertyChanged("AnchorPosition");
                }
            }
        }

        public SpeedDataCollection SpeedData
        {
            get
            {
                return _speedData;
            }
            set
            {
                if (_speedData != value)
                {
                    _speedData = value;
                    this.OnPropertyChanged("SpeedData");
                }
            }
        }

        public TimeFreezeCollection TimeFreezeData
        {
            get
            {
                return _timeFreezeData;
            }
            set
            {
                if (_timeFreezeData != value)
                {
                    _timeFreezeData = value;
                    this.OnPropertyChanged("TimeFreezeData");
                }
            }
        }

        public ICommand ResetSpeedCommand
        {
            get { return _resetSpeedCommand; }
        }

        /// <summary>
        /// Sends a single speed reset command; the model's flags are left for the rebuild that
        /// follows the command to refresh.
        /// </summary>
        void ExcuteResetSpeed(object parameter)
        {
            SpeedSetCommandSpeedReset command = new SpeedSetCommandSpeedReset();
            ExcuteSpeedCommand(command, true);
        }

        public ICommand FirstFrameCommand
        {
            get { return _firstFrameCommand; }
        }

        /// <summary>
        /// Anchors to the clip's mark-in, in the same frame that ExcuteCurFrame converts into when
        /// there is no speed data.
        /// </summary>
        void ExcuteFirstFrame(object parameter)
        {
            SpeedSetCommandDoubleSet command = new SpeedSetCommandDoubleSet();
            command.Type = SpeedDoubleSetType.Anchor;
            command.value = _markIn;
            ExcuteSpeedCommand(command, true);
        }

        public ICommand CurFrameCommand
        {
            get { return _curFrameCommand; }
        }

        void ExcuteCurFrame(object parameter)
        {
            SpeedSetCommandDoubleSet command = new SpeedSetCommandDoubleSet();
            command.Type = SpeedDoubleSetType.Anchor;
            // Example without speed data: a SpeedPosition of 7, RecIn of 10 and MarkIn of 4 give
            // an anchor of 7 - (10 - 4) = 1.
            command.value = _speedPosition;
            if (_speed == null)
            {
                // Without speed data the anchor is moved back by RecIn minus MarkIn so it is
                // given in the same frame as the first- and last-frame commands, which use
                // mark-in and mark-out. The speed position itself stays where it is.
                var diff = RecIn - MarkIn;
                command.value -= diff;
            }
            ExcuteSpeedCommand(command, true);
        }

        public ICommand LastFrameCommand
        {
            get { return _lastFrameCommand; }
        }

        /// <summary>
        /// Anchors to the clip's mark-out.
        /// </summary>
        void ExcuteLastFrame(object parameter)
        {
            SpeedSetCommandDoubleSet command = new SpeedSetCommandDoubleSet();
            command.Type = SpeedDoubleSetType.Anchor;
            command.value = _markOut;
            ExcuteSpeedCommand(command, true);
        }

        /// <summary>
        /// Converts the timeline position into a speed (source) position, but only while time
        /// remapping is being edited and a source exists. Without speed data, the speed position is
        /// simply the offset from rec-in.
        /// </summary>
        void TimelinePositionToSpeedPosition()
        {
            if (_curEditEffect != CurEditEffectType.TimeRemapping || _source == null)
            {
                return;
            }

            if (_speed == null)
            {
                SetSpeedPosition(_position - _recIn);
                this.OnPropertyChanged("SpeedPosition");
                return;
            }
            double clipStart = 0;
            double clipDuration = _dbObj.Record.Duration;
            double offset = 0, duration = 0;
            var totalDuration = RecOut - RecIn;
            double pos;
            // Stretch mode maps linearly from rec-in, and reverse mirrors the value within the
            // clip's timeline length. With RecIn 10, RecOut 30 and position 15, pos is 5, or 15
            // when reversed.
            if (IsStretch)
            {
                pos = _position - _recIn;
                if (IsReverse)
                {
                    pos = totalDuration - pos;
                }
            }
            else
            {
                // RecIn - MarkIn is where the source's first frame would sit on the timeline. The
                // offset reported by the speed data is then removed from the position.
                var firstFrameTLPos = RecIn - MarkIn;
                pos = _position - firstFrameTLPos;
                // If the speed data cannot report an offset and duration, the speed position is
                // left unchanged and nothing is notified.
                if (!_speed.GetOffsetAndDuration(clipStart, clipDuration, ref offset, ref duration))
                {
                    return;
                }
                pos -= offset;
                if (IsReverse)
                {
                    // Reverse mirrors within the speed range. With a range of 0 to 100, 30 becomes
                    // 70.
                    pos = _speedRangeStart + _speedRangeEnd - pos;
                }
            }
            SetSpeedPosition(tlposTosourcepos(pos));
            this.OnPropertyChanged("SpeedPosition");
            this.OnPropertyChanged("CanToggleKeyframe");
        }

        /// <summary>
        /// Inverse of TimelinePositionToSpeedPosition, using the clip's rec-in, rec-out and mark-in
        /// aligned to the video frame length. Without speed data, it sets rec-in plus the speed
        /// position regardless of the edit mode. With speed data, it requires valid data and the
        /// TimeRemapping edit mode.
        /// </summary>
        void SpeedPositionToTimelinePosition()
        {
            var track = this.Sequence.GetTrack(_trackIndex);
            if (track == null) return;

            var recIn = track.GetRecIn(_clipIndex).Align(VideoFormat.FrameLength);
            var recOut = recIn + track.GetDuration(_clipIndex).Align(VideoFormat.FrameLength);
            var markIn = track.GetMarkIn(_clipIndex).Align(VideoFormat.FrameLength);
            if (this._speed == null)
            {
                SetPosition(_speedPosition + recIn);
                return;
            }

            if (!_speed.Valid || _curEditEffect != CurEditEffectType.TimeRemapping) { return; }

            double clipStart = _speedRangeStart;
            double clipDuration = _speedRangeEnd;
            double offset = 0;
            // Starts as the clip's timeline length. In the non-stretch branch,
            // GetOffsetAndDuration overwrites it through its ref parameter.
            double duration = recOut - recIn;

            double timelinepos = _speedPosition;
            if (this.IsStretch)
            {
                // Scales by the timeline length over _speedRangeEnd. With a speed position of 25,
                // _speedRangeEnd of 50 and a duration of 100, the result is 50 before reversing
                // and adding rec-in.
                timelinepos = timelinepos * duration / clipDuration;
                if (this.IsReverse)
                {
                    timelinepos = duration - timelinepos;
                }
                timelinepos += recIn;
            }
            else
            {
                // front is the timeline time of source time clipStart: rec-in minus mark-in, plus
                // the range start.
                double front = recIn - markIn + clipStart;

                if (!_speed.GetOffsetAndDuration(clipStart, clipDuration, ref offset, ref duration))
                {
                    return;
                }
                // The speed data maps the source time to a timeline time relative to the clip.
                // Reverse mirrors it within the reported duration before the offset and front are
                // added.
                timelinepos = _speed.SourceTimeToTimelineTime(_speedPosition, clipStart);
                if (this.IsReverse)
                {
                    timelinepos = duration - timelinepos;
                }
                timelinepos += offset;
                timelinepos = front + timelinepos;
            }
            SetPosition(timelinepos);
        }

        /// <summary>
        /// Clamps to the visible window, so with a start of 2 and a span of 10 the result always
        /// lies in [2, 12]. The displayed speed and the selected keyframe are refreshed only when
        /// speed data exists.
        /// </summary>
        void SetSpeedPosition(double value)
        {
            value = Math.Max(value, SpeedVisibleStartTime);
            value = Math.Min(value, SpeedVisibleStartTime + SpeedVisibleTimespan);
            _speedPosition = value;

            if (_speed != null)
            {
                // _curSpeedProperty.Value is assigned with _updateSpeedCount raised by one and
                // then restored. That property's ChangeEvent is wired to ChangeEventHandler in
                // InitRemapping.
                ++_updateSpeedCount;

                _curSpeedProperty.Value = GetCurSpeed();

                --_updateSpeedCount;

                // Without speed data, SelectedSpeedKeyframe keeps whatever value it had before.
                SelectedSpeedKeyframe = GetSpeedKeyframeByTime(_speedPosition);
            }
        }

        /// <summary>
        /// Creates the seven speed commands and subscribes to the keyframe list and speed property
        /// events. Each call adds another subscription to those three events.
        /// </summary>
        void InitRemapping()
        {
            _toggleSpeedKeyframeCommand = new ModelCommand(ExcuteToggleSpeedKeyframe);
            _nextSpeedKeyframeCommand = new ModelCommand(ExcuteNextSpeedKeyframe);
            _preSpeedKeyframeCommand = new ModelCommand(ExcutePreSpeedKeyframe);
            _resetSpeedCommand = new ModelCommand(ExcuteResetSpeed);
            _firstFrameCommand = new ModelCommand(ExcuteFirstFrame);
            _curFrameCommand = new ModelCommand(ExcuteCurFrame);
            _lastFrameCommand = new ModelCommand(ExcuteLastFrame);

            _speedKeyframeList.KeyFrameActionEvent += OnVolumeKeyFrameListAction;
            _speedKeyframeList.AskForFaderKeyTypeCallback += this.OnAskForFaderKeyCallback;
            _curSpeedProperty.ChangeEvent += ChangeEventHandler;
        }

        /// <summary>
        /// Holds _updateSpeedCount raised for the whole reset. Each property setter acts only when
        /// its value differs, so flags that are already at their defaults send no speed commands,
        /// while the others go through their normal setters.
        /// </summary>
        void ReSetRemapping()
        {
            ++_updateSpeedCount;

            SpeedKeyframesEnabled = false;
            IsReverse = false;
            IsSmooth = false;
            IsHoldPitch = false;
            IsStretch = false;
            _curSpeedProperty.Value = 1;
            _speedKeyframeList.ResetValue = 0.5;

            if (_speed == null)
            {
                SpeedPosition = 0;
            }
            else
            {
                // The timeline Position is assigned directly as the speed position and is then
                // clamped into the visible window by SetSpeedPosition.
                SpeedPosition = Position; 
            }
            _speedKeyframeList.Clear();
            // AnchorPosition clamps 0 to the visible start time.
            AnchorPosition = 0;

            --_updateSpeedCount;
        }

        /// <summary>
        /// Enabling sends one batch: reset the keyframes, switch the type to Keyframe, change the
        /// key at 0 from speed 1 to the current speed, and add a key at the playhead when it lies
        /// past the visible start. With speed 2, a position of 3 and a start of 0, this gives keys
        /// at 0 and 3, both with speed 2. Disabling sends only Constant.
        /// </summary>
        void DealSpeedKeyframeEnableChanged()
        {
            if (_speedKeyframesEnabled)
            {
                List<SpeedSetCommandBase> cmds = new List<SpeedSetCommandBase>();

                SpeedSetCommandSpeedResetKeyframe cmd = new SpeedSetCommandSpeedResetKeyframe();
                cmds.Add(cmd);

                SpeedSetCommandSpeedTypesSet cmd1 = new SpeedSetCommandSpeedTypesSet();
                cmd1.value = SpeedTypes.Keyframe;
                cmds.Add(cmd1);

                ISpeedKeyframe key = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                key.TLPos = 0;
                key.Speed = 1;

                SpeedSetCommandKeyframeSet cmd2 = new SpeedSetCommandKeyframeSet();
                cmd2.action = KeyframeSetAction.Modify;
                cmd2.Key = key;

                key = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                key.TLPos = 0;
                key.Speed = _curSpeedProperty.Value;

                cmd2.ModifyKey = key;
                cmds.Add(cmd2);

                if (SpeedPosition - SpeedVisibleStartTime > 0)
                {
                    cmd2 = new SpeedSetCommandKeyframeSet();
                    key = ClassTypeImplementingInterface.CreateInstance<ISpeedKeyframe>();
                    key.TLPos = SpeedPosition;
                    key.Speed = _curSpeedProperty.Value;
                    cmd2.action = KeyframeSetAction.Add;
                    cmd2.Key = key;
                    cmds.Add(cmd2);
                }
                ExcuteSpeedCommand(cmds, true);
            }
            else
            {
                SpeedSetCommandSpeedTypesSet cmd = new SpeedSetCommandSpeedTypesSet();
                cmd.value = SpeedTypes.Constant;
                ExcuteSpeedCommand(cmd, true);
            }
        }

        /// <summary>
        /// Combines the flags. Both on gives Smooth | HoldPitch, and both off gives None.
        /// </summary>
        void DealSpeedOptionsChanged()
        {
            SpeedSetCommandSpeedOptionsSet command = new SpeedSetCommandSpeedOptionsSet();
            SpeedOptions options = SpeedOptions.None;
            if (IsSmooth)
            {
                options |= SpeedOptions.Smooth;
            }
            if (IsHoldPitch)
            {
                options |= SpeedOptions.HoldPitch;
            }
            command.value = options;
            ExcuteSpeedCommand(command, true);
        }

        /// <summary>
        /// Without speed data, the range and the visible window come from the clip's times 0 and 1
        /// relative to rec-in, with the end one frame short.
        /// </summary>
        void RebuildTimeRemapping(bool isRefreshVisibleTime = false)
        {
            var clip = _source.As<IBaseClip>();
            if (_speed == null)
            {
                SpeedRangeStart = _track.GetClipTime(_clipIndex, 0) - _recIn;
                SpeedVisibleStartTime = _track.GetClipTime(_clipIndex, 0) - _recIn;
                SpeedRangeEnd = _track.GetClipTime(_clipIndex, 1) - _recIn - FrameLength;
                SpeedVisibleTimespan = SpeedRangeEnd - SpeedRangeStart;
            }
            else
            {
                // With speed data, the window is reset only when asked to, when it starts before
                // ClipIn, ends past the current SpeedRangeEnd, or has zero span. For example,
                // ClipIn 0, ClipOut 10 and a frame length of 0.04 give a range of 0 to 9.96.
                if (isRefreshVisibleTime || (MTime)SpeedVisibleStartTime < clip.ClipIn || SpeedVisibleStartTime + SpeedVisibleTimespan > SpeedRangeEnd || SpeedVisibleTimespan == 0)
                {
                    SpeedRangeStart = clip.ClipIn;
                    SpeedVisibleStartTime = clip.ClipIn;

                    SpeedRangeEnd = (clip.ClipOut - FrameLength);
                    SpeedVisibleTimespan = SpeedRangeEnd - SpeedRangeStart;
                }
            }
            // The frame length is refreshed on every call, whichever branch ran.
            SpeedFrameLength = FrameLength;
        }
    }
}
