/*
 * Wraps one player instance, identified by the id that PAZCDC2Player.Create returns, and forwards
 * playback, view, zoom, volume and live-change calls to it by that id. InitTime must run for a
 * clip first: it fills the mark and rec bounds that RangeStart and RangeEnd read, and Open needs
 * FrameLength already set. Position values share the scale of those mark bounds, while keyframe
 * times are offsets from RangeStart. Keyframe edits go through PAZWrapper.Instance(), and each is
 * followed by UpdateKeyFrames, which rebuilds the KeyframedParametersList from Property. The zoom
 * field is shared by Fov, SetView, UpdateZoom and the zoom timer, and the zooming flag decides
 * which of them may act.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class PAZPlayer : INotifyPropertyChanged
	{
		/// <summary>
		/// Starts Closed, so Play, Stop and Seek skip the player until Open succeeds.
		/// </summary>
		private PAZStates state = PAZStates.Closed;
		private ulong id;
		private PAZInlay leftInlay;
		private PAZInlay rightInlay;
		private bool _isClickPlay = false;
		public bool IsClickPlay
		{
			get
			{
				return this._isClickPlay;
			}
			set
			{
				this._isClickPlay = value;
			}
		}
		public ulong ID
		{
			get
			{
				return id;
			}
		}

		private bool _isChanging = false;
		public bool IsChanging
		{
			get
			{
				return _isChanging;
			}
			set
			{
				if (_isChanging != value)
				{
					_isChanging = value;
					OnPropertyChanged("IsChanging");
				}
			}
		}

		/// <summary>
		/// On a change away from Playing, raises "StopPlaying" before "State", so listeners see the
		/// stop before the new state.
		/// </summary>
		public PAZStates State
		{
			get
			{
				return state;
			}
			set
			{
				if (state != value)
				{
					bool wasPlaying = (state == PAZStates.Playing);
					state = value;

					if (wasPlaying)
					{
						OnPropertyChanged("StopPlaying");
					}
					
					OnPropertyChanged("State");
				}
			}
		}

		private double _visibleTimespanValue;
		public double VisibleTimespanValue
		{
			get
			{
				return _visibleTimespanValue;
			}
			set
			{
				if (_visibleTimespanValue != value)
				{
					_visibleTimespanValue = value;
					OnPropertyChanged("VisibleTimespanValue");
				}
			}
		}

		/// <summary>
		/// Also sets the keyframe list's PlayerPos to the offset from VisibleStartTimeValue; with
		/// start 12 and position 12.5 it gets 0.5. Raises "PosTime" too.
		/// </summary>
		private double _visiblePosition;
		public double VisiblePosition
		{
			get
			{
				return _visiblePosition;
			}
			set
			{
				if (_visiblePosition != value)
				{
					_visiblePosition = value;
					_keyframes.PlayerPos = (MTime)(value - _visibleStartTimeValue);
					OnPropertyChanged("VisiblePosition");
					OnPropertyChanged("PosTime");
				}
			}
		}

		private double _keyframeVisibleStartTime = 0;
		public double KeyframeVisibleStartTime
		{
			get
			{
				return _keyframeVisibleStartTime;
			}
			set
			{
				if (_keyframeVisibleStartTime != value)
				{
					_keyframeVisibleStartTime = value;
					OnPropertyChanged("KeyframeVisibleStartTime");
				}
			}
		}

		/// <summary>
		/// Keeps KeyframeVisibleStartTime as this start less RangeStart; with RangeStart 9 and
		/// start 12 it becomes 3. RangeStart must already hold the clip's mark in.
		/// </summary>
		private double _visibleStartTimeValue = 0;
		public double VisibleStartTimeValue
		{
			get
			{
				return _visibleStartTimeValue;
			}
			set
			{
				if (_visibleStartTimeValue != value)
				{
					_visibleStartTimeValue = value;
					KeyframeVisibleStartTime = value - RangeStart;
					OnPropertyChanged("VisibleStartTimeValue");
				}
			}
		}

		/// <summary>
		/// When a clip is selected, maps the value onto the record timeline as value + recIn -
		/// markIn of the first selected clip, aligned to FrameLength, and writes it to
		/// ScrubberTime. With value 12, recIn 100 and markIn 10 the scrubber goes to 102.
		/// TimelineModel must hold a TimelineModel instance before this setter runs.
		/// </summary>
		private double _position = 0;
		public double Position
		{
			get { return _position; }
			set
			{
				if (_position != value)
				{
					_position = value;
					TimelineModel _timeMod = TimelineModel as TimelineModel;
					if (_timeMod.SelectedClipList.Count > 0)
					{
						ITrack selectedTrack = _timeMod.Sequence.GetTrack(_timeMod.SelectedClipList[0].TrackIndex);
						double recStart = (double)((MTime)value + selectedTrack.GetRecIn(_timeMod.SelectedClipList[0].ClipIndex) - selectedTrack.GetMarkIn(_timeMod.SelectedClipList[0].ClipIndex));
						this.TimelineModel.ScrubberTime = (double)(new MTime(recStart)).Align(this.FrameLength);
					}

					OnPropertyChanged("Position");
				}
			}
		}

		/// <summary>
		/// Also pushed to the keyframe list, which needs it to align frames.
		/// </summary>
		private double _frameLength = 0;
		public double FrameLength
		{
			get { return _frameLength; }
			set
			{
				if (_frameLength != value)
				{
					_frameLength = value;
					_keyframes.FrameLength = (MTime)value;
					OnPropertyChanged("FrameLength");
				}
			}
		}

		private PAZSettings settings = new PAZSettings();

		/// <summary>
		/// Current zoom value, shared by Fov, SetView, UpdateZoom and the zoom timer; starts at 30.
		/// </summary>
		private double zoom = 30;

		private double frameRate = 0;
		public double FrameRate
		{
			get { return frameRate; }
			set
			{
				if (frameRate != value)
				{
					frameRate = value;
					OnPropertyChanged("FrameRate");
				}
			}
		}

		/// <summary>
		/// Filled by InitTime with the clip's bounds widened by its overlaps; RangeStart and
		/// RangeEnd are derived from them.
		/// </summary>
		private double _recIn = 0;
		private double _recOut = 0;
		private double _markIn = 0;
		private double _markOut = 0;
		private double _fadeIn = 0;
		private double _fadeOut = 0;
		private double _overlapin = 0;
		private double _overlapout = 0;

		private IOperatorProperty _property = null;
		/// <summary>
		/// On a new value, seeks to the current VisiblePosition, rebuilds keyframes unless playing,
		/// then shows the interpolated values at that position in the left inlay.
		/// </summary>
		public IOperatorProperty Property
		{
			get { return _property; }
			set
			{
				if (_property != value)
				{
					_property = value;
					OnPropertyChanged("Property");

					Seek(this.VisiblePosition);
					if(State != PAZStates.Playing)
					{
						UpdateKeyFrames();
					}
					var param = this.GetParameter(this.VisiblePosition);

					leftInlay.UpdateView(param);

				}
			}
		}

		private ITimelineModel _timelineModel;
		public ITimelineModel TimelineModel
		{
			get
			{
				return _timelineModel;
			}
			set
			{
				_timelineModel = value;
			}
		}

		/// <summary>
		/// Reads the four interpolated values at a time given on the mark scale; it is turned into
		/// a keyframe offset by subtracting RangeStart. Index 0 to 3 feed zoom, x, y and rotation
		/// in that order. Without a Property, a default PAZParameter is returned.
		/// </summary>
		public PAZParameter GetParameter(double time)
		{
			if (_property == null)
				return new PAZParameter();

			time -= RangeStart;

			double zoom = ((_property.GetParameter(0).InterpolatedValue((MTime)time) as TypedParameterValue<double>).Value);
			double x = ((_property.GetParameter(1).InterpolatedValue((MTime)time) as TypedParameterValue<double>).Value);
			double y = ((_property.GetParameter(2).InterpolatedValue((MTime)time) as TypedParameterValue<double>).Value);
			double rot = ((_property.GetParameter(3).InterpolatedValue((MTime)time) as TypedParameterValue<double>).Value);

			return new PAZParameter(zoom, x, y, rot);
		}

		/// <summary>
		/// True picks the right inlay, which is created in view mode and receives Zoom calls.
		/// </summary>
		public PAZInlay GetInlay(bool bViewMode)
		{
			if (bViewMode)
				return rightInlay;
			else
				return leftInlay;
		}

		/// <summary>
		/// The left inlay is set as the parent of the right one. Seek, add, delete, copy and paste
		/// commands are handed to the keyframe list, whose change requests come back through
		/// OnKeyframeChangeRequest.
		/// </summary>
		public PAZPlayer()
		{
			id = PAZCDC2Player.Create();
	
			leftInlay = new PAZInlay(this, false);
			rightInlay = new PAZInlay(this, true);

			leftInlay.Child = rightInlay;
			rightInlay.Parent = leftInlay;

			_SeekCmd = new ModelCommand(SeekCommandExecute, null);
			_AddKeyframeCommand = new ModelCommand(AddKeyframeCommandExecute, null);
			_DelKeyframeCommand = new ModelCommand(DelKeyframeCommandExecute, null);
			_CopyKeyframeCommand = new ModelCommand(CopyKeyframeCommandExecute, CanCopyKeyframeCommandExecute);
			_PasteKeyframeCommand = new ModelCommand(PasteKeyframeCommandExecute, CanPasteKeyframeCommandExecute);
			_NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute, null);
			_PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute, null);
			_ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);

			_keyframes = new KeyframedParametersList();
			_keyframes.SeekCommand = SeekCommand;
			_keyframes.CreateKeyCommand = AddKeyframeCommand;
			_keyframes.DeleteKeyCommand = DelKeyframeCommand;
			_keyframes.CopyKeyCommand = _CopyKeyframeCommand;
			_keyframes.PasteKeyCommand = _PasteKeyframeCommand;

			_keyframes.ChangeRequest += OnKeyframeChangeRequest;
		}

		/// <summary>
		/// While a zoom tick runs, only stores and notifies, since the timer pushes the value;
		/// otherwise it applies the zoom to the right inlay at once.
		/// </summary>
		public double Fov
		{
			get{ return zoom;}
			set
			{
				if( zoom != value ) 
				{
					zoom = value;
					OnPropertyChanged( "Fov" );
					if(zooming)
						return;
					Zoom( zoom );
				}
			}
		}

		private float volume = 1;
		public float Volume
		{
			get { return volume; }
			set
			{
				if (volume != value)
				{
					volume = value;
					// Zero maps to -10000; other values map to -1000 * 10^(0.5 - value), so 1
					// gives -316 and 0.5 gives -1000.
					int useVol = (value == 0 ? -10000 : (int)(-1000.0 * Math.Pow(10.0, 0.5 - value)));
					PAZCDC2Player.SetVolume(this.ID, useVol);
					OnPropertyChanged("Volume");
				}
			}
		}

		private int isMuted = 0;
		/// <summary>
		/// Any nonzero value mutes the player and zero unmutes it.
		/// </summary>
		public int IsMuted
		{
			get { return isMuted; }
			set
			{
				if (isMuted != value)
				{
					isMuted = value;
					PAZCDC2Player.Mute(this.ID, (value != 0));
					OnPropertyChanged("IsMuted");
				}
			}
		}

		/// <summary>
		/// Stops first; Stop does nothing when already Closed.
		/// </summary>
		public void Destroy()
		{
			Stop();
			PAZCDC2Player.Destroy(id);
		}

		/// <summary>
		/// Range bounds are scaled by 10,000,000 and truncated to ulong, so 1.5 becomes 15,000,000.
		/// A negative result leaves the state Closed and is returned; success returns 0.
		/// </summary>
		public int Open( string fileName )
		{
			int open = PAZCDC2Player.Open(id, fileName, (ulong)(RangeStart * 10000000.0), (ulong)(RangeEnd * 10000000.0));
			if (open < 0)
			{
				State = PAZStates.Closed;
				return open;
			}
			State = PAZStates.Stopped;

			// FrameLength must be set before Open: 1/30 gives a rate of 30, while 0 gives
			// infinity.
			FrameRate = (1.0 / FrameLength);
			PAZWrapper.Instance().SetFrameLenth(FrameLength);

			return 0;
		}

		/// <summary>
		/// Widens mark and rec bounds by the clip's overlaps. With mark in 10, rec in 100, duration
		/// 5, overlap in 1 and overlap out 2, mark in becomes 9, rec in 99 and rec out 107.
		/// </summary>
		public void InitTime( ISequence sequence, uint uTrackIndex, uint uClipIndex )
		{
			ITrack track = sequence.GetTrack(uTrackIndex);
			_overlapin = (double)track.GetOverlapIn(uClipIndex);
			_overlapout = (double)track.GetOverlapOut(uClipIndex);

			MTime markin = track.GetMarkIn(uClipIndex) - (MTime)_overlapin;
			MTime markout = track.GetMarkOut(uClipIndex) + (MTime)_overlapout;
			MTime recin = track.GetRecIn(uClipIndex);
			MTime recout = track.GetRecIn(uClipIndex) + track.GetDuration(uClipIndex);

			MTime recin1 = recin - (MTime)_overlapin;
			MTime recout1 = recout + (MTime)_overlapout;

			MTime fadein = track.GetRecFadeIn(uClipIndex) - (MTime)_overlapin;
			MTime fadeout = track.GetRecFadeOut(uClipIndex) + (MTime)_overlapout;

            bool bleftoverlap = ((MTime)_overlapin != MTime.Zero);
            bool brightoverlap = ((MTime)_overlapout != MTime.Zero);

			// With an overlap on a side, the fade edge is the unwidened rec bound on that side
			// (100 in the example); without one, it is the recorded fade value, since the overlap
			// subtracted from or added to it is zero.
			_fadeIn = (double)(bleftoverlap ? recin : fadein);
			_fadeOut = (double)(brightoverlap ? recout : fadeout);

			_recIn = (double)recin1;
			_recOut = (double)recout1;
			_markIn = (double)markin;
			_markOut = (double)markout;

			// The visible start is set before VisiblePosition, so the keyframe PlayerPos comes out
			// as 0. RangeStart and RangeEnd have no notifying setters, so they are announced here.
			Position = this.RangeStart;
			VisibleStartTimeValue = this.RangeStart;
			VisibleTimespanValue = (this.RangeEnd - this.RangeStart);
			VisiblePosition = this.RangeStart;
			_keyframes.SeekOffset = (MTime)RangeStart;
			OnPropertyChanged("RangeStart");
			OnPropertyChanged("RangeEnd");
		}

		public void SetViewDim(int vwidth, int vheight)
		{
			PAZCDC2Player.SetViewDim(id, (int)vwidth, (int)vheight);
		}

		/// <summary>
		/// Ignored when playing or closed; starts from VisiblePosition, scaled as in Open.
		/// </summary>
		public void Play()
		{
			if (state == PAZStates.Playing || state == PAZStates.Closed)
				return;

			State = PAZStates.Playing;
			PAZCDC2Player.Play(id, (ulong)(VisiblePosition * 10000000.0));
		}

		/// <summary>
		/// Outside Playing no pause is sent, but in both cases a pending change is synchronized.
		/// The flag is cleared before the handler is called, so each batch of changes is
		/// synchronized once.
		/// </summary>
		public void Pause()
		{
			if (state == PAZStates.Playing)
			{
				State = PAZStates.Paused;
				PAZCDC2Player.Pause(id);
				if(SynchronizeLastkeyframe != null && isChanged)
				{
					isChanged = false;
					SynchronizeLastkeyframe();
				}
			}
			else
			{
				if(SynchronizeLastkeyframe != null && isChanged)
				{
					isChanged = false;
					SynchronizeLastkeyframe();
				}
			}
		}

		public void Stop()
		{
			if (state == PAZStates.Closed)
				return;

			State = PAZStates.Stopped;
			PAZCDC2Player.Stop(id);
		}

		/// <summary>
		/// VisiblePosition is updated even when closed; only an open player is told to seek and
		/// enters Seeking.
		/// </summary>
		public void Seek(double pos)
		{
			VisiblePosition = pos;

			if (state == PAZStates.Closed)
				return;

			State = PAZStates.Seeking;
			PAZCDC2Player.Seek(id, (ulong)(pos * 10000000.0));
		}

		public void Rewind()
		{
			Seek(RangeStart);
		}

		public void Forward()
		{
			Seek(RangeEnd);
		}
		
		/// <summary>
		/// Steps from Position, not VisiblePosition, and clamps at 0: with Position 0.02 and a
		/// frame of 0.04 it seeks to 0.
		/// </summary>
		public void FrameBack()
		{
			double pos = this._position;
			if (pos < this._frameLength)
				pos = 0;
			else
				pos = pos - this._frameLength;

			Seek(pos);
		}
		
		/// <summary>
		/// Clamps at RangeEnd, so stepping past the clip end stays on it.
		/// </summary>
		public void FrameForward()
		{
			double pos = this._position;
			pos = pos + this._frameLength;
			if (pos > this.RangeEnd)
				pos = this.RangeEnd;

			Seek(pos);
		}

		/// <summary>
		/// Both inlays are closed even when the player is already Closed.
		/// </summary>
		public void Close()
		{
			leftInlay.Close();
			rightInlay.Close();
			
			if (state == PAZStates.Closed)
				return;

			State = PAZStates.Closed;

			PAZCDC2Player.Close(id);
		}

		/// <summary>
		/// Stores the new zoom and raises "Zoom", not "Fov", then sends all four values to the
		/// player.
		/// </summary>
		public void SetView(PAZParameter param)
		{
			if (zoom != param.Zoom)
			{
				zoom = param.Zoom;
				OnPropertyChanged("Zoom");
			}
	
			PAZCDC2Player.SetView(id, param.Zoom, param.PositionX, param.PositionY, param.Rotation);
		}

		public void StartPan()
		{
			PAZCDC2Player.StartPan(id);
		}

		public void EndPan()
		{
			PAZCDC2Player.EndPan(id);
		}

		public void AddPan(double pan, double tilt)
		{
			PAZCDC2Player.AddPan(id, pan, tilt);
		}

		public void StartZoom()
		{
			PAZCDC2Player.StartZoom(id);
		}

		public void AddZoom(double fov)
		{
			PAZCDC2Player.AddZoom(id, fov);
		}

		public void EndZoom()
		{
			PAZCDC2Player.EndZoom(id);
		}


		/// <summary>
		/// Ignored during a zoom tick, so an incoming value cannot overwrite the one the timer is
		/// pushing.
		/// </summary>
		public void UpdateZoom(double zoom)
		{
			if (this.zooming)
				return;

			this.zoom = zoom;
			OnPropertyChanged("Zoom");
		}

		public void Zoom(double zoom)
		{
			rightInlay.Zoom(zoom);
		}

		private bool zooming = false;
		private DispatcherTimer ZoomTimer = null;
		/// <summary>
		/// Set by AddChange, or by ToggleKeyframeCommand during playback; Pause consumes it.
		/// </summary>
		private bool isChanged = false;
		/// <summary>
		/// Sets zooming so that Fov and UpdateZoom stop applying values. The interval is 51 ms when
		/// not playing; when playing it is the frame period plus 1 ms, so 30 fps gives 33 + 1 = 34
		/// ms, and a player-side zoom begins.
		/// </summary>
		public void StartZoomTick()
		{
			zooming = true;

			ZoomTimer = new DispatcherTimer();
			int tick = 0;
			if (state != PAZStates.Playing)
			{
				tick = 51;
			}
			else
			{
				tick = ((int)(1.0 / FrameRate * 1000)) + 1;
				PAZCDC2Player.StartZoom(id);
			}
			ZoomTimer = new DispatcherTimer();
			ZoomTimer.Interval = new System.TimeSpan(0, 0, 0, 0, tick);
			ZoomTimer.Tick += new EventHandler(ZoomTimer_Tick);
			ZoomTimer.Start();
		}

		/// <summary>
		/// Applies the current zoom: to the player while playing, to the right inlay when stopped
		/// or paused, and not at all while seeking or closed.
		/// </summary>
		private void ZoomTimer_Tick(object sender, EventArgs e)
		{
			if (state == PAZStates.Playing)
			{
				PAZCDC2Player.AddZoom(id, zoom);
			}
			else if (state == PAZStates.Stopped || state == PAZStates.Paused)
			{
				Zoom(zoom);
			}

		}
		/// <summary>
		/// Must follow StartZoomTick, which creates the timer. The final value is applied before
		/// zooming is cleared.
		/// </summary>
		public void EndZoomTick()
		{
			ZoomTimer.Stop();
			if (state == PAZStates.Playing)
			{
				PAZCDC2Player.EndZoom(id);
			}
			else if (state == PAZStates.Stopped || state == PAZStates.Paused)
			{
				Zoom(zoom);
			}
			zooming = false;

		}

		public void StartChange()
		{
			PAZCDC2Player.StartChange(id);
		}

		public void EndChange()
		{
			PAZCDC2Player.EndChange(id);
		}

		/// <summary>
		/// Marks a pending change so the next Pause calls SynchronizeLastkeyframe.
		/// </summary>
		public void AddChange(double z, double x, double y, double r)
		{
			PAZCDC2Player.AddChangeParameter(id, z, x, y, r);
			isChanged = true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region - ProtocolHelper에서 옮겨옴 -

		public double RangeStart
		{
			get { return _markIn; }
			set { _markIn = value; }
		}
		public double RangeEnd
		{
			// Both rec bounds include the overlaps, so the span covers the widened clip. For
			// example, with mark in 10, overlap in 1, overlap out 2 and duration 5, _markIn is 9,
			// _recOut - _recIn is 8, and RangeEnd is 9 + 8 = 17.
			get { return _markIn + _recOut - _recIn; }
		}

		// keyframe
		public KeyframedParametersList _keyframes;
		private int _keyframesEnabled = 0;
		public KeyframedParametersList Keyframes
		{
			get { return _keyframes; }
		}
		public int KeyframesEnabled
		{
			get
			{
				return _keyframesEnabled;
			}
			set
			{
				if (_keyframesEnabled != value)
				{
					_keyframesEnabled = value;
					OnPropertyChanged("KeyframesEnabled");
				}
			}
		}
		/// <summary>
		/// KeyframesEnabled is written through the field with one notification, and only when the
		/// answer flips. The parameter list must hold at least four entries.
		/// </summary>
		public void UpdateKeyFrames()
		{
			if (this.Property == null)
				return;

			bool hasKeyframes = false;

			foreach (IParameter p in this.Property.Parameters)
			{
				if (p.KeyframesEnabled == false)
					continue;

				// 그룹 (1CTF, 1RGI, 1TXVR3D, 2DPM) 이펙트의 키프레임 설정이 없음에도 불구하고
				// 키프레임이 설정되어있다고 표시됨
				var keyframe = p.Keyframes;
				if (null == keyframe || 0 == keyframe.Count)
					continue;

				hasKeyframes = true;
				break;
			}

			bool hadKeyframes = this.KeyframesEnabled > 0;

			if (hadKeyframes != hasKeyframes)
			{
				this._keyframesEnabled = hasKeyframes ? 1 : 0;
				this.OnPropertyChanged("KeyframesEnabled");
			}

			// Keyframes and anchor points of all four parameters go into one white list, so the
			// editor shows a single combined row.
			var allIndices = new int[] { 0, 1, 2, 3 };

			var all = new KeyframedParametersList();
			var list = new KeyframeList();
			
			foreach (int paramIndex in allIndices)
			{
				var param = this.Property.Parameters[paramIndex];
				if (param == null)
					continue;

				all.FrameLength = (MTime)this.FrameLength;
				list.Properties.ParameterColor = System.Windows.Media.Colors.White;
				foreach (Keyframe keyframe in param.Keyframes)
				{
					var frameItem = new KeyframeListItem(keyframe);
					list.Add(frameItem);

					ParameterPoint[] points = keyframe.AnchorPoints;
					if (points != null)
					{
						foreach (ParameterPoint anchor in points)
						{
							var anchorItem = new KeyframeListItem(keyframe, anchor);
							list.Add(anchorItem);
						}
					}
				}
			}

			// The old content is cleared before the new list is loaded, so rebuilt keyframes
			// replace the old ones rather than adding to them.
			this._keyframes.Clear();

			all.Add(list);
			this._keyframes.LoadNewList(all);

			this.OnPropertyChanged("Keyframes");
		}

		public ICommand SeekCommand { get { return _SeekCmd; } }
		private readonly ModelCommand _SeekCmd;
		private void SeekCommandExecute(object parameter)
		{
			double dValue = 0;

			if (parameter is string)
				dValue = Convert.ToDouble(parameter as string);
			else if (parameter is Int32 || parameter is Double)
				dValue = Convert.ToDouble(parameter);
			else
				return;

			Seek(dValue);
		}

		public ICommand AddKeyframeCommand { get { return _AddKeyframeCommand; } }
		private ModelCommand _AddKeyframeCommand;
		/// <summary>
		/// Adds at VisiblePosition, rebuilds, then restores PlayerPos as the frame-aligned offset
		/// from the visible start, such as 0.5 for position 12.5 and start 12.
		/// </summary>
		private void AddKeyframeCommandExecute(object Parameter)
		{
			PAZWrapper.Instance().AddKeyframe(this._visiblePosition);
			this.UpdateKeyFrames();
			this._keyframes.PlayerPos = (new MTime(_visiblePosition - _visibleStartTimeValue)).Align(this.FrameLength);
		}

		public ICommand DelKeyframeCommand { get { return _DelKeyframeCommand; } }
		private ModelCommand _DelKeyframeCommand;
		/// <summary>
		/// Uses the selected keyframe's time; there is no can-execute check, so a selection must
		/// exist.
		/// </summary>
		private void DelKeyframeCommandExecute(object Parameter)
		{
			double time = (double)this.Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time;
			PAZWrapper.Instance().RemoveKeyframe(time);
			this.UpdateKeyFrames();
		}

		public ICommand CopyKeyframeCommand { get { return _CopyKeyframeCommand; } }
		private ModelCommand _CopyKeyframeCommand;
		private void CopyKeyframeCommandExecute(object Parameter)
		{
			var time = (double)this.Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time;
			PAZWrapper.Instance().CopyKeyframe(time);
		}
		private bool CanCopyKeyframeCommandExecute(object Parameter)
		{
			return (null != this.Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe);
		}

		public ICommand PasteKeyframeCommand { get { return _PasteKeyframeCommand; } }
		private ModelCommand _PasteKeyframeCommand;
		private void PasteKeyframeCommandExecute(object Parameter)
		{
			PAZWrapper.Instance().PasteKeyframe(this._visiblePosition);
			this.UpdateKeyFrames();
			this._keyframes.PlayerPos = (new MTime(_visiblePosition - _visibleStartTimeValue)).Align(this.FrameLength);
		}
		/// <summary>
		/// Paste is offered only when no keyframe is selected and the wrapper reports that it can
		/// paste.
		/// </summary>
		private bool CanPasteKeyframeCommandExecute(object Parameter)
		{
			return (null == this.Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe && PAZWrapper.Instance().CanPasteKeyframe());
		}

		public ICommand NextKeyframeCommand { get { return _NextKeyframeCommand; } }
		private ModelCommand _NextKeyframeCommand;
		private void NextKeyframeCommandExecute(object Parameter)
		{
			this._keyframes.NextKeyframe();
		}

		public ICommand PrevKeyframeCommand { get { return _PrevKeyframeCommand; } }
		private ModelCommand _PrevKeyframeCommand;
		private void PrevKeyframeCommandExecute(object Parameter)
		{
			this._keyframes.PrevKeyframe();
		}

		public ICommand ToggleKeyframeCommand { get { return _ToggleKeyframeCommand; } }
		private ModelCommand _ToggleKeyframeCommand;
		/// <summary>
		/// Deletes the selected keyframe or adds one at VisiblePosition. The handler is called at
		/// once unless playing; during playback it is deferred to Pause through isChanged.
		/// </summary>
		private void ToggleKeyframeCommandExecute(object parameter)
		{
			if (null == this.Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe)
				this.AddKeyframeCommandExecute(parameter);
			else
				this.DelKeyframeCommandExecute(parameter);

			if (this.SynchronizeLastkeyframe != null)
			{
				if(this.State == PAZStates.Playing)
				{
					this.isChanged = true;
				} else
				{
					this.SynchronizeLastkeyframe();
				}
			}
		}

		/// <summary>
		/// Called after keyframe changes: by Pause when isChanged is set, and by
		/// ToggleKeyframeCommand when not playing.
		/// </summary>
		public PAZSynchronizeLastkeyframeEventHandler SynchronizeLastkeyframe;
		
		/// <summary>
		/// Only the first item is moved, by MoveOffset. Commit is passed negated, and a handled
		/// request is marked so the list does not act on it again.
		/// </summary>
		private void OnKeyframeChangeRequest(object sender, KeyframedParametersListChangeRequestArgs a)
		{
			if (a.Items == null)
				return;

			if (a.Items.Count <= 0)
				return;

			// PAZ(position, zoom, roration) 키프레임 조정후 재생바를 움직이면 튕김
			// 키프레임이 하나인데 MoveOffset에 따라 MoveKeyframe을 호출하면 같은 프레임에 여러개의 키프레임이 존재할 수 있다.
			if (a.Items[0].Time == this._keyframeVisibleStartTime || a.Items[0].Time == this._keyframeVisibleStartTime + this._visibleTimespanValue)
				return;

			PAZWrapper.Instance().MoveKeyframe((double)a.Items[0].Time, (double)a.MoveOffset, !a.Commit);
			this.UpdateKeyFrames();
			a.Handled = true;
		}

		#endregion
	}
}
