/*
 * Extends the timeline model with editing-mode flags, trim-point queries, follow-up after clip
 * insertion, sequence volume control and audio ducking. Volume, UpdateVolume, IsMuted,
 * IsSimulateVolumeMode and the sequence level knob handler all share _volume,
 * _forceUpdateSourceVolume and _sequenceLevelProperty, and they keep the stored level and the knob
 * in step without feedback loops. Audio ducking runs as a pipeline driven by OnAudioDuckingEvent.
 * For each master clip, MergeModifyWithSample applies fader gain to the raw bytes, RemoveNoise
 * zeroes frames, and GetAudioDuckingTimeItemFromSamples adds timeline spans to a shared list.
 * Those spans then become volume keyframes on the other tracks, which one sequence command
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Timeline model
	/// </summary>
	public partial class TimelineModel : SequenceModel,
		ITimelineModel,
		IVolumeOperator,
        IResolutionSettings
	{
        #region Smart Button properties
        public SmartButtonModes SmartEditingMode
        {
            get
            {
                return _smartEditingMode;
            }

            set
            {
                // A Disabled value is ignored, so the mode can never be switched off through this
                // setter.
                if (value != SmartButtonModes.Disabled)
                {
                    if (_smartEditingMode != value)
                    {
                        _smartEditingMode = value;
                        // Entering ThreeOrFourPoints also turns on dual mode in the parent movie
                        // editor model, if one is found; leaving the mode does not turn dual mode
                        // back off.
                        if (_smartEditingMode == SmartButtonModes.ThreeOrFourPoints)
                        {
                            IMovieEditorModel movieEditorModel =
                                FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                            if (movieEditorModel != null)
                            {
                                movieEditorModel.IsDualMode = true;
                            }
                        }
                        // The mark icons and soft-mark visibility depend on the mode, so bindings
                        // to each of them are told to re-read.
                        OnPropertyChanged("SmartEditingMode");
                        OnPropertyChanged("IsThreeOrFourPointsMode");
                        OnPropertyChanged("SoftMarkInVis");
                        OnPropertyChanged("SoftMarkOutVis");
                        OnPropertyChanged("MarkInIcon");
                        OnPropertyChanged("MarkOutIcon");
                        OnPropertyChanged("ResetMarkInIcon");
                        OnPropertyChanged("ResetMarkOutIcon");
                        OnPropertyChanged("RemoveMarkIcon");
                    }
                }
            }
        }

        public bool IsThreeOrFourPointsMode
        {
            get
            {
                if (_smartEditingMode == SmartButtonModes.ThreeOrFourPoints)
                    return true;
                return false;
            }
        }

		#endregion

        #region IStorylineModel
        public bool IsStorylineActive
        {
            get
            {
                return _isStorylineActive;
            }
            set
            {
                if (_isStorylineActive != value)
                {
                    _isStorylineActive = value;
                    OnPropertyChanged("IsStorylineActive");
                }
            }
        }
        #endregion        

        #region most recently selected by clicking navigator
        public bool IsNavigatorModelChange
        {
            get
            {
                return _isNavigatorModelChange;
            }
            set
            {
                // There is no equality check, and the notification goes out under the name
                // IsNavigatorActive, not this property's name, on every assignment.
                _isNavigatorModelChange = value;
                OnPropertyChanged("IsNavigatorActive");
            }
        }
        #endregion                              

        #region IAudioMeterControl
        public AudioMeterLevels MasterAudioLevels
        {
            get
            {
                return _masterAudioLevels;
            }

            set
            {
                // Raises the notification on every set, even when the same levels object is
                // assigned again.
                _masterAudioLevels = value;
                OnPropertyChanged("MasterAudioLevels");
            }
        }
        #endregion

        /// <summary>
		/// Gets or sets allowed actions
		/// </summary>
		public TimelineFeatures Features
		{
			get
			{
				return _features;
			}
			set
			{
				if (_features != value)
				{
					_features = value;
					OnPropertyChanged("Features");
				}

				
			}
		}

		/// <summary>
		/// called when scrubbing state changes
		/// </summary>
		/// <param name="isScrubbing">true if scrubbing is in progress, false otherwise</param>
		protected override void OnIsScrubbingChanged(bool isScrubbing)
		{
			// Only the start of scrubbing clears the edit modes; when scrubbing ends, the modes
			// stay as they are until something sets them again.
			if (isScrubbing)
			{
				// disable direct manipulation
				TimelineEditModes = TimelineEditModes.none;
			}
		}

		/// <summary>
		/// Gets or sets timeline's EM_Trim, EM_Motion modes
		/// </summary>
		public TimelineEditModes TimelineEditModes
		{
			get
			{
				return _timelineEditModes;
			}
			set
			{
				if (_timelineEditModes != value)
				{
					_timelineEditModes = value;
					OnPropertyChanged("TimelineEditModes");
				}
                // RefreshViewerMode is raised on every assignment, even when the mode is
                // unchanged, so the viewer refreshes each time a mode is written.
                OnPropertyChanged("RefreshViewerMode");
			}
		}

		/// <summary>
		/// Flag indicating that timeline is autoscrolling.
		/// </summary>
		public bool IsAutoScrolling
		{
			get
			{
				return _isAutoScrolling;
			}
			set
			{
				if (_isAutoScrolling != value)
				{
					_isAutoScrolling = value;
					OnPropertyChanged("IsAutoScrolling");
				}
			}
		}

		/// <summary>
		/// Gets trim current trim point.
		/// Chooses nearest to the scrubber time trim point and returns it. 
		/// If there are no trim points returns the scrubber time.       
		/// </summary>
		public double CurrentTrimPointPosition
		{
			get
			{
				// Collects the selected trim positions from every track; the side flags are
				// dropped here.
				List<double> trimPoints = GetTrimPoints();
				// With no trim selection anywhere, the scrubber position itself is returned.
				if (trimPoints.Count == 0)
					return ScrubberTime;
				// The comparer orders the points by their distance from the scrubber time, so the
				// nearest point comes first.
				if (trimPoints.Count > 1)
					trimPoints.Sort(
						(a, b) => Math.Abs(ScrubberTime - a).CompareTo(Math.Abs(ScrubberTime - b)));
				// Example: scrubber at 10 with points 4, 12 and 9 gives distances 6, 2 and 1, so 9
				// is returned.
				return trimPoints[0];

			}
		}

		/// <summary>
		///   Gets the list of selected trim points
		/// </summary>
		/// <param name="track">track to select from</param>
		/// <remarks>
		///   the first item in pair contains position of the trim point,
		///   the second contains flag indicating trimming left or right side
		/// </remarks>
		public List<KeyValuePair<double, bool>> GetTrimPoints(ITrack track)
		{
			uint start;
			uint end;
			TrimType startTrimType;
			TrimType endTrimType;
			var trimPoints = new List<KeyValuePair<double, bool>>();
			// When the track has no trim selection, the empty list is returned.
			if (track.Trim_GetSelection(out start, out startTrimType, out end, out endTrimType))
			{
				// Start side: a TT_MarkOut trim sits at the end of the start clip (rec-in plus
				// duration), a Fade trim sits at its fade-in point, and any other non-None type
				// sits at its rec-in; the flag is true for this side.
				if (startTrimType == TrimType.TT_MarkOut)
					trimPoints.Add(new KeyValuePair<double, bool>(
						track.GetRecIn(start) + track.GetDuration(start), true));
				else if (startTrimType == TrimType.Fade)
					trimPoints.Add(
						new KeyValuePair<double, bool>(track.GetRecFadeIn(start), true));
				else if (startTrimType != TrimType.None)
					trimPoints.Add(
						new KeyValuePair<double, bool>(track.GetRecIn(start), true));

				// End side mirrors the start side: Fade uses the fade-out point, TT_MarkOut uses
				// the end clip's rec-in, and other non-None types use its end; the flag is false
				// for this side.
				if (endTrimType == TrimType.Fade)
					trimPoints.Add(
						new KeyValuePair<double, bool>(track.GetRecFadeOut(end), false));
				else if (endTrimType == TrimType.TT_MarkOut)
					trimPoints.Add(new KeyValuePair<double, bool>(track.GetRecIn(end), false));
				else if (endTrimType != TrimType.None)
					trimPoints.Add(new KeyValuePair<double, bool>(
						track.GetRecIn(end) + track.GetDuration(end), false));
			}
			return trimPoints;
		}

		/// <summary>
		///   Get list of selected trim points on all tracks
		/// </summary>
		/// <returns>list of trim points</returns>
		private List<double> GetTrimPoints()
		{
			var trimPoints = new List<double>();
			// Scans every track index in order, so the result lists points track by track, and
			// within a track start side before end side.
			uint trackCount = Sequence.GetTrackCount();
			for (uint trackIndex = 0; trackIndex < trackCount; ++trackIndex)
			{
				ITrack track = Sequence.GetTrack(trackIndex);
				trimPoints.AddRange(
					GetTrimPoints(track).Select(trimPoint => trimPoint.Key));
			}
			return trimPoints;
		}


		/// <summary>
		///   get number of "non-tracking" trims
		/// </summary>
		/// <returns> number of selected trim points</returns>
		public int GetTrimPointsCount()
		{
			// The count includes both sides of each track's selection, so one track can contribute
			// 0, 1 or 2.
			return GetTrimPoints().Count;
		}

		/// <summary>
		///   Gets the list of selected gap trim points
		/// </summary>
		/// <param name = "track">track to select from</param>
		/// <remarks>
		///   the first item in pair contains position of the trim point,
		///   the second contains flag indicating trimming left or right side
		/// </remarks>
		public List<KeyValuePair<double, bool>> GetGapTrimPoints(ITrack track)
		{
			uint start;
			uint end;
			TrimType startTrimType;
			TrimType endTrimType;
			var trimPoints = new List<KeyValuePair<double, bool>>();
			// Unlike GetTrimPoints, only TT_MarkOut trims count here; Fade and all other trim
			// types give no point.
			if (track.Trim_GetSelection(out start, out startTrimType, out end, out endTrimType))
			{
				if (startTrimType == TrimType.TT_MarkOut)
					trimPoints.Add(new KeyValuePair<double, bool>(
						track.GetRecIn(start) + track.GetDuration(start), true));
				if (endTrimType == TrimType.TT_MarkOut)
					trimPoints.Add(new KeyValuePair<double, bool>(track.GetRecIn(end), false));
			}
			return trimPoints;
		}

		/// <summary>
		/// Insert menu event.
		/// </summary>
        public event TimelineInsertMenuItemHandler InsertMenu;

		/// <summary>
		/// Wraps call to insert menu event.
		/// </summary>
		/// <param name="obj">db object</param>
		public void OnInsertMenu(IDbObject obj)
		{
			if (InsertMenu != null)
			{
				InsertMenu(obj);
			}
		}

		/// <summary>
		/// This method displays the error message that can not edit clip because the track is monitored now.
		/// </summary>
		public void ShowEditClipErrorMessage()
		{
			// Throws when no error handler is registered, rather than failing silently.
			Braveren.AppFramework.IErrorHandler handler = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.IErrorHandler>();
			if (handler == null)
			{
				throw new InvalidOperationException("IErrorHandler implementation is not found");
			}
			string sErrorCaption = StringTranslator.GetString("MECNS.BasicTimelineControl.ErrorCaption");
			string errorString = StringTranslator.GetString("MECNS.BasicTimelineControl.TrackMonitoringVideo");
			// The error is shown modally over the application's main window.
			handler.ReportModalError(System.Windows.Application.Current.MainWindow, "MovieEditor", errorString, sErrorCaption);
		}
		
		/// <summary>
		/// Raises ClipInserted event on all inserted clips 
		/// </summary>
		private void ProcessInsertedClips()
		{
			// Nothing has been recorded since the last call.
			if (_insertedClips == null)
				return;
			ProcessInsertedClipsCore(_insertedClips);
			// Clearing the list after processing makes sure each batch of inserted clips is
			// reported only once.
			_insertedClips = null;
		}

		/// <summary>
		/// Raises ClipInserted event on all inserted clips 
		/// </summary>
		/// <param name="objs">List of inserted clips</param>
		private void ProcessInsertedClipsCore(IList<ID> objs)
		{
			// With no document or no subscriber, nothing is raised and the list is left for the
			// caller to clear.
			if (Document == null)
				return;
			if (ClipInserted == null)
				return;

			bool isFirst = true;
			foreach (ID position in _insertedClips)
			{
                IObjectSnapshot obj = Document.GetObject(position);
                if(obj == null)
                {
                    // A position that resolves to no object ends the whole scan.
                    return;
                }
				if (obj.Is<IBaseClip>())
				{

                    uint trackIndex = 0, clipIndex = 0;
					
                    // The event is raised only when the position can be mapped to a track and clip
                    // index.
                    if (Sequence.GetTrackAndIndex(position, out trackIndex, out clipIndex))
					{						
                        bool isTitle = (obj.ObjectType == ObjectType.Title);
						// isFirst is true for the event raised here; the receiver treats that as
						// the start of an insertion.
						var args = new ClipInsertedEventArgs(IsDocumentSimulating, isFirst, isTitle, position, trackIndex, clipIndex);
						ClipInserted(this, args);
						if (args.Handled)
							break;
					}
					isFirst = false;
					// The loop stops after the first base clip it meets, whether or not the event
					// was raised or handled.
					break;
				}
			}
		}
		
		private void OnClipInserted(object sender, ClipInsertedEventArgs e)
		{            
			// Only the start of an insertion moves the view and the scrubber; later clips in the
			// same insertion are ignored.
			if (e.IsInsertionStart)
			{                
                ITrack track = Sequence.GetTrack(e.TrackIndex);

                MTime pos = track.GetRecIn(e.ClipIndex);
                // For a mark-based insert that is not aligned to the out point, the target becomes
                // the clip's end time (GetClipTime with 1) instead of its rec-in.
                if (_isNewMarkClipInsert && !_isNewMarkClipInsertAlignOut)
                {                    
                    pos = (MTime)track.GetClipTime(e.ClipIndex, 1);                    
                }
                // Both mark flags are reset here so they affect only this one insertion.
                _isNewMarkClipInsert = false;
                _isNewMarkClipInsertAlignOut = false;

                IMovieEditorModel mvmodel = FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                
                //set require adjust start point, after refresh the binding value will be false
                if(e.IsTitle && mvmodel!=null && mvmodel.TimelinePreviewModel!=null
                   && mvmodel.TimelinePreviewModel.TitlePlayerModel!=null && 
                   mvmodel.NeedAdjustTitleScrubberTime)
                {
                    // A title insert flagged for adjustment also moves the target to the clip's
                    // end time.
                    pos = (MTime)track.GetClipTime(e.ClipIndex, 1);
                }

                //need to set NeedAdjustTitleScrubberTime seperately because above if wont run for regular title obj
                if (mvmodel != null)
                    mvmodel.NeedAdjustTitleScrubberTime = false;

				// While autoscrolling, the view is left alone so the two scroll movements do not
				// conflict.
				if (!IsAutoScrolling)
				{
					// The view is moved only when the target lies outside the window from
					// VisibleStartTime to VisibleStartTime plus VisibleTimespan.
					if ((MTime)VisibleStartTime > pos || (MTime)(VisibleStartTime + VisibleTimespan) < pos)
						MoveView(pos);					
				}

				// The scrubber is not moved during a simulated insertion.
				if (!e.IsSimulating) //AS duration changes occur in simulation now; target/dest may have changed (title, etc.)
				{
					// The scrubber jump is bracketed as a scrub so that code reacting to scrubbing
					// sees it as one.
					IsScrubbing = true;
					ScrubberTime = pos;
					IsScrubbing = false;
				}
			}
		}

        /// <summary>
        /// Update volume
        /// </summary>
        private void UpdateVolume()
        {
            // Skipped while muted, so the source's muted level of 0 is not copied into the stored
            // real volume.
            if (!IsMuted && Sequence != null)
            {
                //stop pushing volume value to source when query from source
                _forceUpdateSourceVolume = false;
                Volume = Sequence.As<ISource>().Volume;
                _forceUpdateSourceVolume = true;
            }
        }

		public bool IsSimulateVolumeMode
		{
			get
			{
				return _isSimulateVolumeMode;
			}
			set
			{
				if (_isSimulateVolumeMode != value)
				{
					_isSimulateVolumeMode = value;
					OnPropertyChanged("IsSimulateVolumeMode");

					// Entering simulation saves the current volume as a baseline; while the mode
					// is on, the Volume setter sends Simulate actions instead of Execute.
					if (_isSimulateVolumeMode)
					{
						// Save current volume at the moment of switching to simulation mode
						_preSimulateVolume = Volume;
					}
					else
					{
						// Commit changes for volume applied during simulation
						if (Volume != _preSimulateVolume)
						{
							// Leaving simulation commits the final level once, as a single Execute
							// action, and only if it differs from the baseline.
							DoEditAction(EditActions.SetVolume,
										 EditActionType.EditActionType_Execute,
										 new EditActionParameterDouble(Volume));
						}
					}
				}
			}
		}

        /// <summary>
        /// Gets or sets volume.
        /// </summary>
        /// <remarks>
        /// If <see cref="IsMuted"/> is set - the actual volume is 0.
        /// <see cref="Volume"/> stores real volume level.
        /// </remarks>
        public double Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                if (_volume != value)
                {
                    _volume = value;
                    // The edit action is skipped when there is no sequence, or when UpdateVolume
                    // is reading the value back from the source.
                    if (Sequence != null && _forceUpdateSourceVolume)
                    {
                        DoEditAction(EditActions.SetVolume,
					                     IsSimulateVolumeMode
					                     	? EditActionType.EditActionType_Simulate
					                     	: EditActionType.EditActionType_Execute,
					                     new EditActionParameterDouble(_volume));
                    }
                        
                    OnPropertyChanged("Volume");
                    OnPropertyChanged("IsSequenceLevelKnobReset");
                }

                
                //update sequence level knob
                if (_sequenceLevelProperty.Value != value)
                {
                    // The handler is detached while the knob is written, so the knob's change
                    // event does not call back into this setter; the knob is synced even when
                    // _volume was already equal to value.
                    _sequenceLevelProperty.ChangeEvent -= SequenceLevelProperty_ChangeEvent;
                    _sequenceLevelProperty.Value = value;
                    _sequenceLevelProperty.ChangeEvent += SequenceLevelProperty_ChangeEvent;
                }
            }
        }

        public Braveren.AppFramework.ValuePropertyDouble SequenceLevelProperty
        {
            get { return _sequenceLevelProperty; }
        }

        private void SequenceLevelProperty_ChangeEvent(Braveren.AppFramework.ValuePropertyBase sender, string propertyName)
        {
            // Knob changes reach the sequence through the Volume setter, which applies the usual
            // equality check and edit action.
            Volume = _sequenceLevelProperty.Value;
        }

        /// <summary>
        /// Gets or sets value indicating whether volume is muted.
        /// </summary>
        public bool IsMuted
        {
            get
            {
                return _isMuted;
            }
            set
            {
                if (_isMuted != value)
                {
                    _isMuted = value;
                    // Muting sends 0 to the sequence and unmuting sends the stored Volume back;
                    // _volume itself is never changed by muting.
                    DoEditAction(EditActions.SetVolume,
					             EditActionType.EditActionType_Execute,
					             new EditActionParameterDouble(_isMuted ? 0.0 : Volume));
                    OnPropertyChanged("IsMuted");
                }
            }
        }

		#region ResetVolumeCommand

        public ICommand ResetVolumeCommand
        {
            get { return _resetVolumeCommand; }
        }

        private void ExecuteResetVolume(object parameter)
        {
            // Resetting goes through the Volume setter, so the edit action, notifications and knob
            // sync all happen as for any other change.
            Volume = _sequenceLevelProperty.Default;
        }

		public bool IsSequenceLevelKnobReset
		{
			// Reports whether the knob is at its default; the Volume setter raises this property's
			// notification whenever the level changes.
			get { return SequenceLevelProperty.IsDefault; }
		}
		#endregion

        public ICommand SetAllTracksSizeCommand
        {
            get { return _setAllTracksSizeCommand; }
        }

        private void ExecuteSetAllTracksSize(object parameter)
        {
            // The same parameter is forwarded to each track header's own size command, in
            // collection order.
            foreach (TrackHeaderModel trackHeaderModel in TrackHeaderModels)
            {
                trackHeaderModel.SetTrackSizeCommand.Execute(parameter);
            }
        }

		#region InsertFirstTrackCommand

        public ICommand InsertFirstTrackCommand
        {
            get { return _insertFirstTrackCommand; }
        }

        private void ExecuteInsertFirstTrack(object parameter)
        {
            // Inserts a new track at index 0, the top of the track list.
            DoEditAction(EditActions.InsertTrack, EditActionType.EditActionType_Execute, new EditActionParameterTrackIndex(0));
        }

        private bool CanExecuteInsertFirstTrack(object parameter)
        {
            if (Sequence == null)
                return false;

			// The command is disabled without a sequence, or once the track count reaches
			// MaxAllowedTracks.
			return Sequence.GetTrackCount() < MaxAllowedTracks;
        }

		#endregion

        public ObservableCollection<TrackHeaderModel> TrackHeaderModels
        {
            get
            {
                return _trackHeaderModels;
            }
            set
            {
                _trackHeaderModels = value;
                OnPropertyChanged("TrackHeaderModels");
            }
        }

        public ObservableCollection<MaskTrackHeader> MaskTrackHeaderModels
        {
            get
            {
                return _maskTrackHeaderModels;
            }
            set
            {
                _maskTrackHeaderModels = value;
                OnPropertyChanged("MaskTrackHeaderModels");
            }
        }

        #region Audio Ducking
        private void GetAudioDuckingTimeItemFromSamples(byte[][] pSamples,
                                                       MTime bgtm,
                                                       List<AudioDuckingTimeItem> AudioDuckingTimeList,
                                                       WaveFormat waveformat,
                                                       double markin,
                                                       double markout,
                                                       double clipIn,
                                                       double clipout,
                                                       double Attack,
                                                       double Decay,
                                                       double StartShift,
                                                       double EndShift)
        {

            // The marks are clamped into the range from clipIn to clipout before they are
            // converted to byte offsets; markout is only clamped from above.
            if (markout > clipout)
                markout = clipout;
            if (markin > clipout)
                markin = clipout;
            if (markin < clipIn)
                markin = clipIn;
            // The rate is samples per second, so minSilenceLen is two seconds' worth of units and
            // minSoundLen is one second's worth.
            double avgByteRte = waveformat.nSamplesPerSec;
            double minSilenceLen = avgByteRte * 2;
            double minSoundLen = avgByteRte;

            int numchannels = waveformat.nChannels;

            int samplesLen = 0;
            for (int k = 0; k < numchannels; k++)
            {
                // Takes the longest channel buffer as the byte length of the clip.
                samplesLen = samplesLen > pSamples[k].Count() ? samplesLen : pSamples[k].Count();
            }

            // Byte offsets of the marks are taken in proportion to clipout. Example: 48000 bytes
            // with markin 1 and clipout 4 gives 12000; with 16-bit samples that is unit 6000.
            int markin_bytes = (int)(samplesLen * markin / clipout);
            int markout_bytes = (int)(samplesLen * markout / clipout);
            int lenmarked = markout_bytes - markin_bytes;

            int Bit = waveformat.wBitsPerSample;
            int numbytesperchannl_unit = Bit / 8;
            int lenpers = markout_bytes / numbytesperchannl_unit - markin_bytes / numbytesperchannl_unit;
            int pMarkin_persunit = markin_bytes / numbytesperchannl_unit;
            int pMarkout_persunit = markout_bytes / numbytesperchannl_unit;


            // One flag per sample unit between the marks; true means every byte of that unit is 0
            // on every channel.
            bool[] pIsItSilence = new bool[lenpers];


            double minSilence = minSilenceLen;
            double minSoundLevel = minSoundLen;
            double silenceBeginning = -1;
            double silenceEnd = -1;

            int SilenceBeginning_Unit = -1;
            int SilenceEnd_Unit = -1;
            
            for (int pk = 0; pk < lenpers; pk++)
            {
                pIsItSilence[pk] = true;
                for (int unit = 0; unit < numbytesperchannl_unit; unit++)
                {
                    for (int channelindex = 0; channelindex < numchannels; channelindex++)
                    {
                        // Any nonzero byte on any channel marks the unit as non-silent, and the
                        // remaining bytes are not checked.
                        if (pSamples[channelindex][(pk + pMarkin_persunit) * numbytesperchannl_unit + unit] != 0)
                        {
                            pIsItSilence[pk] = false;
                            break;
                        }
                    }
                    if (!(pIsItSilence[pk]))
                        break;
                }
            }

            //Remove very short changes of silence/sound like 1/30 of sec silence in the sample when curv is almost nothing.
            for (int k = 0; k < lenpers; k++)
            {
                // Any run of silent units that is followed by sound and is shorter than
                // minSoundLevel (one second's worth of units) is flipped to sound; a silent run at
                // the very end is never closed and stays as it is.
                if (pIsItSilence[k] && SilenceBeginning_Unit == -1)
                {
                    SilenceBeginning_Unit = k;
                }
                else if (!(pIsItSilence[k]))
                {
                    if ((SilenceBeginning_Unit != -1) && (SilenceEnd_Unit == -1))
                    {
                        SilenceEnd_Unit = k;
                        if ((SilenceEnd_Unit - SilenceBeginning_Unit) < minSoundLevel)
                        {
                            for (int k1 = SilenceBeginning_Unit; k1 < SilenceEnd_Unit; k1++)
                            {
                                pIsItSilence[k1] = false;
                            }

                        }
                        SilenceBeginning_Unit = -1;
                        SilenceEnd_Unit = -1;
                    }
                }
            }

            //find out the silence position in mp3
            for (int k = 0; k < lenpers; k++)
            {
                // This pass collects runs of non-silent units. silenceBeginning holds the start of
                // the current run, and the run closes at the next silent unit or at the last unit.
                if (!pIsItSilence[k] && silenceBeginning == -1)
                {
                    silenceBeginning = k;
                }
                else
                {
                    if (pIsItSilence[k] || k + 1 == lenpers)
                    {
                        //silence Ended, and sound started and Sound length compare with the needed value
                        if (silenceBeginning != -1 && silenceEnd == -1)
                        {
                            silenceEnd = k;

                            if (!pIsItSilence[k])
                            {
                                // When the last unit is itself non-silent, the run ends after it,
                                // so that unit counts toward the run's length.
                                silenceEnd = k + 1;
                            }

                            //check Continuous Sound length compare with the needed value
                            if ((silenceEnd - silenceBeginning) < minSilence)
                            {
                                // need to treat it as an continuous mix
                                silenceBeginning = silenceEnd = -1;
                            }
                            else
                            {
                                // Unit indices are divided by the rate and offset by the clip's
                                // timeline start, then widened by Attack and Decay and moved by
                                // the shifts. Example: units 44100 to 176400 at rate 44100 with
                                // bgtm 10, Attack 0.5, Decay 1 and no shifts give 10.5 to 15.
                                AudioDuckingTimeItem item = new AudioDuckingTimeItem((MTime)(silenceBeginning / avgByteRte) + bgtm -
                                                               (MTime)Attack + (MTime)StartShift,
                                                               (MTime)(silenceEnd / avgByteRte) + bgtm + (MTime)Decay + (MTime)EndShift);

                                if (AudioDuckingTimeList.Count == 0)
                                    AudioDuckingTimeList.Add(item);
                                else
                                {
                                    //Merge 2 items if they are continous
                                    if ((item.tmbg - AudioDuckingTimeList[AudioDuckingTimeList.Count - 1].tmed) < (MTime)0)
                                    {
                                        AudioDuckingTimeList[AudioDuckingTimeList.Count - 1] = new AudioDuckingTimeItem(AudioDuckingTimeList[AudioDuckingTimeList.Count - 1].tmbg, item.tmed);
                                    }
                                    else
                                        AudioDuckingTimeList.Add(item);
                                }

                                silenceBeginning = silenceEnd = -1;
                            }
                        }
                    }
                }
            }


        }

        // Merge the keyframe list from sequence with the audio samples to get a 'real volume' samples
        private bool MergeModifyWithSample(ref byte[][] pSamples,
                                          ref IFaderKeyFrameList list,
                                          ref IBaseClip baseClip,
                                          int nChannel)
        {
            double clipdur = baseClip.ClipDuration;
            if (clipdur <= 0)
                return false; //It should not happen.

            int sampleslength = pSamples[0].Count();

            // Time covered by one byte index; the fader curve is sampled at currpos, which
            // advances by this step for each index.
            double avgByteRate = (double)clipdur / sampleslength;

            //Map the modified factors onto the modified part from list base upon the average length of samples
            //Why not use Line Class? because maybe lots of points are there in the Fader
            for (int k = 1; k < pSamples.Count(); k++)
            {
                // All channels must have the same byte length; otherwise the method returns false
                // with the buffers unchanged.
                if (sampleslength != pSamples[k].Count())
                    return false; // It should not happen
            }

            if (list.Count() == 0 || list.Count() == 1)
            {   
                // A flat fader at unity gain (zero or one key, value within 0.001 of 1) leaves the
                // samples untouched.
                if (Math.Abs(list.GetValue((MTime)0) - 1) < 0.001)
                    return true;
            }

            double currpos = 0;

            for (int i = 0; i < sampleslength; i++)
            {
                for (int channelindex = 0; channelindex < nChannel; channelindex++)
                {
                    // Each byte is multiplied by the fader value at its time and truncated back to
                    // a byte.
                    pSamples[channelindex][i] = (byte)(pSamples[channelindex][i] * (list.GetValue((MTime)currpos)));
                }
                currpos += avgByteRate;
            }

            return true; //No errors
        }

        private bool RemoveNoise(ref byte[][] pSamples,
                                 int nChannels,
                                 int nBytesperSample,
                                 int Sensitivity)
        {
            int sampleValueLimit;
            if (nBytesperSample == 1)
            {
                // The limit is the maximum positive value for 1-, 2- or 3-byte samples; any other
                // size returns false without changes.
                sampleValueLimit = 127;
            }
            else if (nBytesperSample == 2)
            {
                sampleValueLimit = 32767;
            }
            else if (nBytesperSample == 3)
            {
                //Int24 is not exist
                sampleValueLimit = 8388607;
            }
            else
            {
                return false;
            }
            int minvalueinrage;
            int maxvalueinrage;

            int nlimit = Sensitivity;
            // The window is centred on limit+1, with a half-width of Sensitivity percent of the
            // limit. Example: 2 bytes and Sensitivity 10 give a half-width of 3276 and a window
            // from 29492 to 36044.
            nlimit = (int)((long)nlimit * (long)sampleValueLimit / 100);
            minvalueinrage = nlimit * (-1) + sampleValueLimit + 1;
            nlimit = nlimit + sampleValueLimit + 1;


            int samplelength = pSamples[0].Count();

            for (int k = 0; k < pSamples.Count(); k++)
            {
                if (samplelength != pSamples[k].Count())
                    return false; // It should not happen
            }

            // From here on, samplelength counts sample frames rather than bytes.
            samplelength = samplelength / nBytesperSample;

            int nValueOfSample = 0;
            for (int i = 0; i < samplelength; i++)
            {
                bool bEmpty = false;
                for (int channelindex = 0; channelindex < nChannels; channelindex++)
                {
                    nValueOfSample = 0;
                    for (int unit = 0; unit < nBytesperSample; unit++)
                    {
                        // The sample value is built from its bytes with the first byte as the most
                        // significant.
                        nValueOfSample *= 256;
                        nValueOfSample += pSamples[channelindex][i * nBytesperSample + unit];
                    }

                    // A frame is kept as soon as any one channel's value falls inside the window.
                    if (nValueOfSample >= (minvalueinrage) && nValueOfSample <= (nlimit))
                    {
                        bEmpty = true;
                        break;
                    }
                }
                if (!bEmpty)
                {
                    // A frame with no channel inside the window has all of its bytes zeroed on
                    // every channel, so the detection step treats it as silence.
                    for (int channelindex = 0; channelindex < nChannels; channelindex++)
                    {
                        for (int unit = 0; unit < nBytesperSample; unit++)
                        {
                            pSamples[channelindex][i * nBytesperSample + unit] = 0;
                        }
                    }
                }
            }
            return true; //No errors
        }

        private void OnAudioDuckingEvent(int DuckingLevel,
                                int Sensitivity,
                                double Attack,
                                double Decay,
                                double StartShift,
                                double EndShift,
                                uint MainTrackIndex,
                                ISequence ADSequence,
                                bool IsApplyToSelectedClips)
        {
            // Ducking requests for other sequences are ignored.
            if (Sequence == null || ADSequence != Sequence)
                return;//not creator.

            _AudioDuckingLastMasterTrack = (int)MainTrackIndex;


            // The incoming sensitivity is inverted before it reaches RemoveNoise, so a user value
            // of 70 becomes a window half-width of 30 percent.
            Sensitivity = 100 - Sensitivity;
            uint TrackCount = Sequence.GetTrackCount();


            #region  Analysising the master for audioducking

            ITrack master = null;

            uint ii = 0;
            // MainTrackIndex counts only non-effect tracks and is turned into an absolute index
            // here. Example: with an audio effect track at 0, a requested index of 1 maps to track
            // 2.
            for (uint i = 0; i < TrackCount; i++)
            {
                //For audio ducking, fx track will not considered.
                if ((Sequence.GetTrackSourceCategories(i) & SourceCategories.SC_AudioEffectTrack) != 0)
                    continue;

                if (ii == MainTrackIndex)
                {
                    master = Sequence.GetTrack(i);
                    MainTrackIndex = i;
                    break;
                }
                ii++;
            }

            // If no track matches the index, the method ends with no changes.
            if (master == null)
                return; //master is Null, not a right operation

            uint numclips = master.GetClipCount();

            // Spans from every master clip go into this one list, in clip order.
            List<AudioDuckingTimeItem> ADTimeList = new List<AudioDuckingTimeItem>();
            for (uint curclip = 0; curclip < numclips; curclip++)
            {
                IBaseClip tavidMasterClip = master.GetClip(curclip);

                Wavform2Wavedata avidwaveform = new Wavform2Wavedata((IWavform)tavidMasterClip.As<ISource>());

                WaveFormat waveformat = default(WaveFormat);
                if (avidwaveform.GetAudioDuckingSamples(out waveformat, 0, 0))
                {
                    int samplesLen = 0;

                    // The samples are copied into fresh arrays, so the gain and noise steps modify
                    // the copy rather than the buffers held by avidwaveform.
                    byte[][] pSamples = new byte[avidwaveform.m_pSamples.m_pSamples.Count()][];
                    for (int k = 0; k < avidwaveform.m_pSamples.m_pSamples.Count(); k++)
                    {
                        pSamples[k] = new byte[avidwaveform.m_pSamples.m_pSamples[k].Count()];
                        Array.Copy(avidwaveform.m_pSamples.m_pSamples[k], 0, pSamples[k], 0, avidwaveform.m_pSamples.m_pSamples[k].Count());
                    }

                    IFaderKeyFrameList pKeyleft = master.GetFaderKeys(curclip);

                    MergeModifyWithSample(ref pSamples, ref pKeyleft,
                    ref tavidMasterClip, waveformat.nChannels);

                    // Bytes per sample are derived from the bit depth; an unsupported size makes
                    // RemoveNoise return false, and that clip adds no spans.
                    if (RemoveNoise(ref pSamples, waveformat.nChannels, waveformat.wBitsPerSample / 8, Sensitivity))
                    {
                        GetAudioDuckingTimeItemFromSamples(pSamples,
                                                           (MTime)master.GetClipTime(curclip, 0),
                                                           ADTimeList,
                                                           waveformat,
                                                           master.GetMarkIn(curclip),
                                                           master.GetMarkOut(curclip),
                                                           tavidMasterClip.ClipIn,
                                                           tavidMasterClip.ClipOut,
                                                           Attack,
                                                           Decay,
                                                           StartShift,
                                                           EndShift);
                    }

                }
                else
                {
                    // If sample retrieval fails for any master clip, the whole operation stops and
                    // nothing is applied.
                    return;
                }

            }

            #endregion


            IEditActionResult ret = EditActionResultBase.ErrorResult;

            ISequenceAudioDuckingCommand cmdToDuckSequence = CreateCommand<ISequenceAudioDuckingCommand>();
            List<DuckingItem> DuckingItemList = new List<DuckingItem>();
            double startLevel = -56.0;
            double endLevel = 12;
            // 56 / 68 ≈ 0.8235, the position of 0 dB on a scale from −56 to 12, used as the
            // unducked volume.
            double MasterLevelFactor = -startLevel / (endLevel - startLevel);
            for (uint i = 0; i < TrackCount; i++)
            {
                // The master track, protected tracks and audio effect tracks are never ducked.
                if (i == MainTrackIndex)
                    continue;

                if (Sequence.IsTrackProtected(i))
                    continue;

                if ((Sequence.GetTrackSourceCategories(i) & SourceCategories.SC_AudioEffectTrack) != 0)
                    continue;

                ITrack slave = Sequence.GetTrack(i);
                numclips = slave.GetClipCount();
                for (uint curclip = 0; curclip < numclips; curclip++)
                {
                    // When the request applies to selected clips only, unselected clips are
                    // skipped; otherwise every clip on the other tracks is processed.
                    if ((!slave.IsSelected(curclip)) && (IsApplyToSelectedClips))
                        continue;

                    //If the sequence level audio ducking, all tracks will be selected

                    DuckingItem item = new DuckingItem();
                    item.uTrackIndex = i;
                    item.uClipIndex = curclip;
                    item.TimeValueList = new List<DuckingTimeAndValue>();

                    IBaseClip tavidSlaveClip = slave.GetClip(curclip);
                    MTime slaveClipIn = slave.GetMarkIn(curclip);

                    // Span times are converted to clip-source time by subtracting the clip's
                    // timeline start (GetClipTime with 0) and adding its mark-in.
                    foreach (AudioDuckingTimeItem tItem in ADTimeList)
                    {
                        DuckingTimeAndValue timeAndValue = new DuckingTimeAndValue();

                        // This break relies on ADTimeList being sorted by start time, so no later
                        // span can overlap this clip.
                        if (tItem.tmbg >= slave.GetClipTime(curclip, 1))
                            break;
                        if (tItem.tmed <= slave.GetClipTime(curclip, 0))
                            continue;

                        // A span that starts inside the clip gets a full-level key at its start
                        // and a ducked key after max(MinKeyFrameSpan, Attack). Example:
                        // DuckingLevel 50 gives a ducked value of 0.8235 × 0.5 ≈ 0.4118.
                        if (tItem.tmbg >= slave.GetClipTime(curclip, 0))
                        {
                            timeAndValue.position = tItem.tmbg - slave.GetClipTime(curclip, 0) + slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor;
                            item.TimeValueList.Add(timeAndValue);
                            double newlen = Math.Max(MinKeyFrameSpan, Attack);
                            timeAndValue.position = tItem.tmbg + (MTime)newlen - slave.GetClipTime(curclip, 0) + slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor - MasterLevelFactor * DuckingLevel / 100;
                            item.TimeValueList.Add(timeAndValue);
                        }

                        // A span that ends inside the clip gets a full-level key at its end,
                        // preceded by a ducked key max(MinKeyFrameSpan, Decay) earlier.
                        if (tItem.tmed <= slave.GetClipTime(curclip, 1))
                        {
                            timeAndValue.position = tItem.tmed - slave.GetClipTime(curclip, 0) + slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor;
                            item.TimeValueList.Add(timeAndValue);
                            double newlen = Math.Max(MinKeyFrameSpan, Decay);
                            timeAndValue.position = tItem.tmed - slave.GetClipTime(curclip, 0) - (MTime)newlen + slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor - MasterLevelFactor * DuckingLevel / 100;
                            item.TimeValueList.Add(timeAndValue);
                        }

                        // A span that covers the whole clip holds the ducked level from the clip's
                        // mark-in to its full length.
                        if ((tItem.tmbg <= slave.GetClipTime(curclip, 0)) && (tItem.tmed >= slave.GetClipTime(curclip, 1)))
                        {
                            timeAndValue.position = slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor - MasterLevelFactor * DuckingLevel / 100;
                            item.TimeValueList.Add(timeAndValue);
                            timeAndValue.position = (MTime)(slave.GetClipTime(curclip, 1) - slave.GetClipTime(curclip, 0)) + slaveClipIn;
                            timeAndValue.volume = MasterLevelFactor - MasterLevelFactor * DuckingLevel / 100;
                            item.TimeValueList.Add(timeAndValue);
                        }

                    }

                    // Every processed clip gets an entry, even one whose keyframe list is empty.
                    DuckingItemList.Add(item);
                }
            }

            cmdToDuckSequence.SetSequence(GetSequence());
            cmdToDuckSequence.SetEditMode(EditMode);
            cmdToDuckSequence.DuckingItemList = DuckingItemList;
            // All collected keyframes are applied through one command run against the model's
            // sequence in its current edit mode.
            ret.CanDo = ExecuteCommand(cmdToDuckSequence, false, false);
        }
        #endregion

        public bool IsMultiCamEditWindow
        { 
            get {return _isMultiCamEditWindow;}

            // A plain flag with no change notification, so bindings do not see updates made after
            // they first read it.
            set { _isMultiCamEditWindow = value; }
        }
    }
}
