/*
 * Records a voice-over against the movie timeline and imports the result as a narration clip.
 * StartRecord validates the file name, applies the mute choice and opens a recorder on a temporary
 * file. It then arms one-shot dispatcher timers: playback starts up to three seconds before the
 * record point, recording begins when the three-second start timer fires, and a stop timer is
 * added when the timeline has an active range. StopRecord ends a take and returns the player to
 * the record point, while Reset also cancels pending timers and undoes a preroll. The caller then
 * either moves, imports and inserts the file with AcceptAudioFile or deletes it with
 * RefuseAudioFile. The player, timeline and transport models are looked up in the model tree on
 * each access.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using System.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    #region Model

    public class VoiceOverModel : Model, IVoiceOverModel
    {
        #region Constants

        /// <summary>
        /// Seconds of playback before the record point and also the delay of the start timer, so
        /// recording begins this long after StartRecord unless Reset cancels it.
        /// </summary>
        private const int PrerollTimeSeconds = 3;
        /// <summary>
        /// Tag added to the imported asset in AcceptAudioFile.
        /// </summary>
        private const string AudioFileTag = "Voiceover";
        private const string AudioFileExtenstion = ".wav";

        /// <summary>
        /// Settings section under which SaveSettings writes, and the LoadSetting methods read, the
        /// three values named below.
        /// </summary>
        private const string VoiceOverSettingsTagPath = "VoiceOverModel";
        private const string VoiceOverSettingsTagNameDefaultDirectory = "DefaultDirectory";
        private const string VoiceOverSettingsTagNameDefaultFilename = "DefaultFilename";
        private const string VoiceOverSettingsTagNameMuteAllAudioDuringRecording = "MuteAllAudioDuringRecording";

        #endregion

        #region Private fields

        /// <summary>
        /// Last input volume passed to the recorder through AudioInCurrentLevel; it is 1 until a
        /// value is set.
        /// </summary>
        private double _audioInCurrentLevel = 1;
        private bool _isRecording;
        private bool _isPrerollState;

        /// <summary>
        /// Record point, set when preroll playback begins; StopRecord seeks back to it and
        /// AcceptAudioFile inserts the clip there.
        /// </summary>
        private double _startRecordingTime;
        /// <summary>
        /// Length of the active timeline range, held from StartRecord until the start-timer tick
        /// turns it into a stop timer; null means recording runs until StopRecord is called.
        /// </summary>
        private double? _recordingDuration;

        /// <summary>
        /// One-shot timers from DispatchInvocation: _startTimer begins recording, _prerollTimer
        /// delays playback when the record point lies under the preroll length, and _stopTimer ends
        /// recording at the range end.
        /// </summary>
        private DispatcherTimer _stopTimer;
        private DispatcherTimer _startTimer;
        private DispatcherTimer _prerollTimer;

        /// <summary>
        /// The recorder writes to _audioFileTempPath; AcceptAudioFile moves that file to
        /// _audioFileDestinationPath.
        /// </summary>
        private string _audioFileDestinationPath;
        private string _audioFileTempPath;

        private bool _muteAllAudio;
        /// <summary>
        /// Player mute state from before StartRecord changed it, restored by StopRecord and by
        /// Reset during preroll.
        /// </summary>
        private bool _wasMuted;

        private IVoiceRecorder _recorder;

        /// <summary>
        /// Enabled states saved when IsRecording turns true and put back when it turns false.
        /// </summary>
        private bool _wasTransportEnabled;
        private bool _wasTimelineRulerEnabled;

        /// <summary>
        /// Polls the recorder's input level every 300 ms while the audio meter runs.
        /// </summary>
        System.Timers.Timer timerAudioLevels;

        /// <summary>
        /// Starts as a one-value level array holding 0.
        /// </summary>
        private AudioMeterLevels _audioLevel = new AudioMeterLevels(new double[1]);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raised last in StopRecord, after the recorder is released and player state restored.
        /// </summary>
        protected virtual void OnRecordingStopped()
        {
            if (RecordingStopped != null)
                RecordingStopped(this, EventArgs.Empty);
        }

        #endregion Protected Methods

        #region IPublicInterface implementation

        /// <summary>
        /// Releases the recorder from the last take or audio meter before the base class shuts
        /// down.
        /// </summary>
        public override bool Shutdown()
        {
            if (_recorder != null)
                _recorder.Release();

            return base.Shutdown();
        }
        #endregion IPublicInterface implementation

        #region Public methods

        /// <summary>
        /// Throws VoiceOverException for an empty name or for characters invalid in file names. The
        /// listed failures inside the try block are rethrown as VoiceOverException with a
        /// translated message.
        /// </summary>
        public void StartRecord(string directory, string filename, bool muteAllAudio)
        {
            if (String.IsNullOrEmpty(filename))
                throw new VoiceOverException(StringTranslator.GetString("MECNS.VoiceOverModel.Exception.FileCannotBeEmpty"));
            // Intersect yields each invalid character once, so "a<b<c" reports "\"<\"" only one
            // time.
            var invalidChars = filename.Intersect(Path.GetInvalidFileNameChars())
                .ToList();
            if (invalidChars.Any())
            {
                throw new VoiceOverException(string.Format(StringTranslator.GetString("MECNS.VoiceOverModel.Exception.FileCannotContainChars"),
                    string.Join(", ", invalidChars.Select(c => "\"" + c + "\"").ToArray())));
            }

            _muteAllAudio = muteAllAudio;

            if (BasePlayerModel != null)
            {
                // Saved before being overwritten so StopRecord and Reset can put the earlier mute
                // setting back.
                _wasMuted = BasePlayerModel.Mute;
                BasePlayerModel.Mute = _muteAllAudio;
            }

            // A recorder left from an earlier take or from the audio meter is released before a
            // new one is opened.
            if (_recorder != null)
                _recorder.Release();

            // Path.GetTempFileName creates an empty, uniquely named file; the recording stays
            // there until it is accepted or refused.
            _audioFileTempPath = Path.GetTempFileName();

            _recorder = GetRecorder(_audioFileTempPath);

            try
            {
                // The name gets ".wav" appended, so "Take" becomes "Take.wav" in the given
                // directory; the result of FileUtil.AutonameFile is kept as the destination.
                string newFileName = Path.Combine(directory, filename + AudioFileExtenstion);
                newFileName = FileUtil.AutonameFile(newFileName);

                _audioFileDestinationPath = newFileName;

                // With an active range, recording starts at the range start and stops after its
                // length, so a range of 12 to 20 gives start 12 and duration 8. Without one,
                // recording starts at the scrubber and runs until stopped.
                var timelineRange = GetTimelineRange();
                double recordStartTime;
                if (timelineRange.HasValue)
                {
                    recordStartTime = timelineRange.Value.X;
                    _recordingDuration = timelineRange.Value.Y - timelineRange.Value.X;
                }
                else
                {
                    recordStartTime = TimelineModel.ScrubberTime;
                    _recordingDuration = null;
                }

                // Recording starts when this fires, three seconds from now, wherever playback
                // begins.
                _startTimer = DispatchInvocation(OnStartRecordingTimerTick,
                    PrerollTimeSeconds);

                IsPrerollState = true;

                // With at least three seconds before the record point, playback starts now from
                // three seconds earlier: a start of 10 plays from 7 and reaches 10 as the start
                // timer fires.
                if (recordStartTime >= PrerollTimeSeconds)
                {
                    StartPrerollPlaying(PrerollTimeSeconds, recordStartTime);
                }
                else
                {
                    // Otherwise playback waits out the missing time and runs from 0: a start of 1
                    // waits 2 s, plays from 0 and reaches 1 at the three-second mark.
                    _prerollTimer = DispatchInvocation(
                        () => StartPrerollPlaying(recordStartTime, recordStartTime),
                        PrerollTimeSeconds - recordStartTime);
                }
            }
            catch (ArgumentNullException ex)
            {
                // The message comes from a translated text keyed by the exception's type name,
                // followed by the exception's own message; see CreateLocalizedException.
                throw CreateLocalizedException(ex);
            }
            catch (ArgumentException ex)
            {
                throw CreateLocalizedException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw CreateLocalizedException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw CreateLocalizedException(ex);
            }
            catch (NotSupportedException)
            {
                // NotSupportedException gets two fixed translated lines in place of its own
                // message, and it is not kept as the inner exception.
                throw new VoiceOverException(StringTranslator.GetString("MECNS.VoiceOverModel.StartRecord.NotSupportedException") +
                    Environment.NewLine +
                    StringTranslator.GetString("MECNS.VoiceOverModel.StartRecord.NotSupportedException.MessageSubstitution"));
            }
            catch (PathTooLongException ex)
            {
                throw CreateLocalizedException(ex);
            }
        }

        /// <summary>
        /// Runs when _startTimer fires: it leaves preroll state, turns a pending range length into
        /// a stop timer, then starts the recorder.
        /// </summary>
        private void OnStartRecordingTimerTick()
        {
            if (_startTimer != null) _startTimer.Stop();
            _startTimer = null;

            IsPrerollState = false;

            if (_recordingDuration.HasValue)
            {
                _stopTimer = DispatchInvocation(StopRecord, _recordingDuration.Value);
                _recordingDuration = null;
            }

            StartRecordingCore();
        }

        /// <summary>
        /// Seeks the player to startRecordingTime minus prerollTime and starts playback;
        /// prerollTime may not exceed startRecordingTime, which keeps the position at zero or
        /// above.
        /// </summary>
        private void StartPrerollPlaying(
            double prerollTime,
            double startRecordingTime)
        {
            // Also reached from _prerollTimer's tick; nulling the field keeps Reset from stopping
            // a timer that has already fired.
            if (_prerollTimer != null) _prerollTimer.Stop();
            _prerollTimer = null;

            if (prerollTime > startRecordingTime)
                throw new ArgumentException("prerollTime cannot be bigger than startRecordingTime",
                    "prerollTime");

            BasePlayerModel.Player.Position = (MTime)(startRecordingTime - prerollTime);
            // Set here, not in StartRecord, so the record point is stored only once preroll
            // playback begins.
            _startRecordingTime = startRecordingTime;

            BasePlayerModel.Play();
        }

        private void StartRecordingCore()
        {
            // IsRecording is set even without a recorder, which still disables the transport and
            // ruler.
            if (_recorder != null)
                _recorder.StartRecord();

            IsRecording = true;
        }



        /// <summary>
        /// Handles each tick of timerAudioLevels, which System.Timers.Timer raises on a thread-pool
        /// thread because no synchronizing object is set. Each tick publishes a new one-value
        /// AudioMeterLevels, so bindings see a new instance.
        /// </summary>
        private void OnAudioLevelsTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            double audioLevel = _recorder.GetAudioInputLevel();

            var newVersion = new double[] { audioLevel };
            AudioLevel = new AudioMeterLevels(newVersion);
        }

        /// <summary>
        /// The setter forwards every value to the recorder, even an unchanged one, and needs a
        /// recorder to exist. It raises PropertyChanged only when the value changes.
        /// </summary>
        public double AudioInCurrentLevel
        {
            get { return _audioInCurrentLevel; }
            set
            {
                _recorder.SetVolumeLevel(value);
                if (_audioInCurrentLevel != value)
                {
                    _audioInCurrentLevel = value;
                    OnPropertyChanged("AudioInCurrentLevel");
                }
            }
        }

        /// <summary>
        /// Notifies on every set, even when the same instance is assigned.
        /// </summary>
        public AudioMeterLevels AudioLevel
        {
            get { return _audioLevel; }
            set
            {
                _audioLevel = value;
                OnPropertyChanged("AudioLevel");
            }
        }



        /// <summary>
        /// Ends a take, whether called directly or by _stopTimer. It stops and releases the
        /// recorder, pauses playback, seeks back to the record point and restores mute. It then
        /// clears IsRecording, which re-enables transport and ruler, and raises RecordingStopped.
        /// </summary>
        public void StopRecord()
        {
            if (_stopTimer != null)
                _stopTimer.Stop();

            _stopTimer = null;

            if (_recorder != null)
            {
                _recorder.StopRecord();
                _recorder.Release();
            }

            StopPlaying();

            if (BasePlayerModel != null)
            {
                BasePlayerModel.Position = (MTime)_startRecordingTime;
                BasePlayerModel.Mute = _wasMuted;
            }

            IsRecording = false;
            OnRecordingStopped();
        }

        /// <summary>
        /// Cancels a take at any stage. Only timers still enabled are stopped, because a timer that
        /// fired has already stopped itself in DispatchInvocation.
        /// </summary>
        public void Reset()
        {
            if (_prerollTimer != null && _prerollTimer.IsEnabled)
            {
                _prerollTimer.Stop();
                _prerollTimer = null;
            }

            if (_startTimer != null && _startTimer.IsEnabled)
            {
                _startTimer.Stop();
                _startTimer = null;
            }

            if (_stopTimer != null && _stopTimer.IsEnabled)
            {
                _stopTimer.Stop();
                _stopTimer = null;
            }

            // During preroll no recording has begun, so playback is paused, mute restored and the
            // recorder released without going through StopRecord.
            if (IsPrerollState)
            {
                if (BasePlayerModel != null)
                {
                    StopPlaying();
                    BasePlayerModel.Mute = _wasMuted;
                }

                if (_recorder != null)
                    _recorder.Release();
            }

            IsPrerollState = false;

            // Once recording has begun, StopRecord performs the full teardown, including
            // RecordingStopped.
            if (IsRecording)
            {
                StopRecord();
                IsRecording = false;
            }
        }

        /// <summary>
        /// Moves the recording to the destination chosen in StartRecord, imports it as a tagged
        /// asset in one import job, and inserts the new asset at the record point. Each listed
        /// failure is logged and rethrown as VoiceOverException.
        /// </summary>
        public void AcceptAudioFile()
        {
            bool fileMoved = false;
            try
            {
                // File.Move throws IOException when the destination already exists, so that case
                // is rethrown by the IOException handler.
                File.Move(_audioFileTempPath, _audioFileDestinationPath);
                fileMoved = true;
            }
            catch (ArgumentNullException ex)
            {
                throw CreateException(ex);
            }
            catch (ArgumentException ex)
            {
                throw CreateException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw CreateException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw CreateException(ex);
            }
            catch (PathTooLongException ex)
            {
                throw CreateException(ex);
            }
            catch (FileNotFoundException ex)
            {
                throw CreateException(ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw CreateException(ex);
            }
            catch (IOException ex)
            {
                throw CreateException(ex);
            }

            if (fileMoved)
            {
                string assetPath = _audioFileDestinationPath;

                // The import runs in order: begin the job, prepare the file with its size, report
                // the whole size as progress, import with the tag, then end the job.
                IMediaImportAccess mediaImportAccess = PublicInterface.Get<IMediaImportAccess>();
                mediaImportAccess.BeginJob(new MediaImportJobSummary());
                long? fileLength = null;
                try
                {
                    fileLength = new FileInfo(assetPath).Length;
                }
                catch (FileNotFoundException ex)
                {
                    throw CreateException(ex);
                }
                catch (IOException ex)
                {
                    throw CreateException(ex);
                }

                if (fileLength != null)
                {
                    DbFileRecord createdAsset = null;
                    try
                    {
                        var fileMetaData = new MediaImportFileMetaData
                        {
                            FileSize = (long)fileLength
                        };
                        mediaImportAccess.PrepareFileImport(assetPath, fileMetaData);
                        mediaImportAccess.ReportProgress((long)fileLength);
                        var filePostMetaData = new MediaImportFilePostMetaData();
                        filePostMetaData.Tags.Add(AudioFileTag);
                        createdAsset = mediaImportAccess.ImportFile(filePostMetaData);
                        mediaImportAccess.EndJob(false /* aborted */, null /* msg */, false /* suppressMsgDialog */);
                    }
                    catch (MediaImportException ex)
                    {
                        throw CreateException(ex);
                    }

                    // The clip is inserted only when the timeline holds a valid sequence; the
                    // asset stays imported either way.
                    if (createdAsset != null)
                    {
                        var sequence = TimelineModel.Sequence;
                        if (sequence != null && sequence.Valid && !sequence.ObjectId.IsInvalid())
                        {
                            var insertAudioCommand = TimelineModel.CreateCommand<ISequenceInsertNarrationCommand>();
                            insertAudioCommand.Position = (MTime)_startRecordingTime;
                            insertAudioCommand.AddInsertInfo(new RecordInsertInfo(createdAsset.Guid));
                            insertAudioCommand.SetSequence(sequence.ObjectId);
                            insertAudioCommand.SetEditMode(SequenceEditMode.Overwrite);
                            TimelineModel.CommandSequence.Execute(insertAudioCommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each value only when it differs from what the matching Load method returns,
        /// defaults included. A directory equal to the default Music folder is therefore not
        /// written while no directory is stored.
        /// </summary>
        public void SaveSettings(string directoryPath, string filename, bool muteAllAudioDuringRecording)
        {
            var settings = PublicInterface.Get<ISettings>();

            if (directoryPath != LoadSettingVoiceOverDirectory())
                settings.WriteSettingString(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameDefaultDirectory, directoryPath);

            if (filename != LoadSettingVoiceOverFilename())
                settings.WriteSettingString(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameDefaultFilename, filename);

            if (muteAllAudioDuringRecording != LoadSettingMuteAllAudioDuringRecording())
                settings.WriteSettingBool(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameMuteAllAudioDuringRecording, muteAllAudioDuringRecording);
        }

        /// <summary>
        /// True when the first narrator track found is protected, false when there is none; needs
        /// TimelineModel.Sequence to be non-null.
        /// </summary>
        public bool IsExistProtectedNarratorTrack
        {
            get
            {
                var narratorTrackIndex = NarratorTrackIndex;
                return narratorTrackIndex != null && TimelineModel.Sequence.IsTrackProtected(narratorTrackIndex.Value);
            }
        }

        /// <summary>
        /// Scans from track 0 and returns the index of the first narrator track, or null when there
        /// is none.
        /// </summary>
        private uint? NarratorTrackIndex
        {
            get
            {
                for (uint trackIdx = 0; trackIdx < TimelineModel.Sequence.GetTrackCount(); trackIdx++)
                {
                    if (TimelineModel.Sequence.IsTrackNarrator(trackIdx))
                    {
                        return trackIdx;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes the temporary recording if it exists. The listed failures are logged and
        /// rethrown as VoiceOverException, and any other exception type reaches the final catch and
        /// is discarded.
        /// </summary>
        public void RefuseAudioFile()
        {
            try
            {
                if (File.Exists(_audioFileTempPath))
                {
                    File.Delete(_audioFileTempPath);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw CreateException(ex);
            }
            catch (ArgumentException ex)
            {
                throw CreateException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw CreateException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw CreateException(ex);
            }
            catch (PathTooLongException ex)
            {
                throw CreateException(ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw CreateException(ex);
            }
            catch (IOException ex)
            {
                throw CreateException(ex);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pauses only while playing; BasePlayerModel must be non-null here.
        /// </summary>
        public void StopPlaying()
        {
            if (BasePlayerModel.IsPlaying)
                BasePlayerModel.Player.Pause();
        }

        /// <summary>
        /// Adds a narrator track, named from a translated string, when the sequence has none or
        /// when its first narrator track is protected.
        /// </summary>
        public void AddNarrationTrack()
        {
            if (!NarratorTrackIndex.HasValue || IsExistProtectedNarratorTrack)
            {
                var sequence = TimelineModel.Sequence;
                if (sequence != null && sequence.Valid && !sequence.ObjectId.IsInvalid())
                {
                    var addNarratorTrackCommand = TimelineModel.CreateCommand<ISequenceAddNarratorTrackCommand>();
                    addNarratorTrackCommand.TrackName = StringTranslator.GetString("MECNS.VoiceOverModel.VoiceOverTrack");
                    addNarratorTrackCommand.SetSequence(sequence.ObjectId);
                    addNarratorTrackCommand.SetEditMode(SequenceEditMode.Overwrite);
                    TimelineModel.CommandSequence.Execute(addNarratorTrackCommand);
                }
            }
        }

        public void MakeBeep()
        {
            SystemSounds.Beep.Play();
        }

        #endregion Public methods

        #region Helpers

        /// <summary>
        /// Runs action once after delaySeconds on the current thread's dispatcher. The tick handler
        /// stops the timer before invoking, so the action never repeats, and the returned timer
        /// lets callers cancel it before it fires.
        /// </summary>
        private DispatcherTimer DispatchInvocation(
            Action action,
            double delaySeconds)
        {
            // Send is the highest dispatcher priority, so the tick is handled ahead of queued
            // work.
            var timer = new DispatcherTimer(DispatcherPriority.Send);
            timer.Interval = TimeSpan.FromSeconds(delaySeconds);

            timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    action.Invoke();
                };

            timer.Start();

            return timer;
        }

        /// <summary>
        /// Returns the sequence's active range as a Point, with X the start and Y the end converted
        /// to double, or null when there is no sequence or no active range.
        /// </summary>
        private Point? GetTimelineRange()
        {
            Point? rangeSeconds = null;

            MTime rangeStart;
            MTime rangeEnd;
            if (TimelineModel.Sequence != null &&
                TimelineModel.Sequence.GetActiveRange(out rangeStart, out rangeEnd))
            {
                rangeSeconds = new Point((double)rangeStart, (double)rangeEnd);
            }

            return rangeSeconds;
        }

        /// <summary>
        /// A PathTooLongException, for example, looks up the key ending
        /// ".StartRecord.PathTooLongException", and the original message follows on a new line.
        /// </summary>
        private static VoiceOverException CreateLocalizedException(Exception ex)
        {
            string message = StringTranslator.GetString("MECNS.VoiceOverModel.StartRecord." + ex.GetType().Name) +
                Environment.NewLine + ex.Message;
            return CreateException(ex, message);
        }

        private static VoiceOverException CreateException(Exception ex)
        {
            return CreateException(ex, ex.Message);
        }

        /// <summary>
        /// Logs the full type name, message and stack trace, then returns a VoiceOverException with
        /// the given message and the original as inner exception; the callers throw it.
        /// </summary>
        private static VoiceOverException CreateException(Exception ex, string message)
        {
            string fullExceptionString = ex.GetType().FullName +
                Environment.NewLine + ex.Message +
                Environment.NewLine + ex.StackTrace;

            DebugLog.Trace((uint)DebugLog.LogFlag.GeneralInfo,
                           (uint)DebugLog.DebugLocation,
                           String.Format("Voice Over: {0}{1}", fullExceptionString, Environment.NewLine));

            return new VoiceOverException(message, ex);
        }

        /// <summary>
        /// Rejects an empty path, then takes the recorder service and initialises it to write to
        /// that file with fixed arguments.
        /// </summary>
        private static IVoiceRecorder GetRecorder(string audioFilePath)
        {
            if (String.IsNullOrEmpty(audioFilePath))
                throw new ArgumentException("audio file path is null or empty",
                                            "audioFilePath");

            IVoiceRecorder recorder = PublicInterface.Get<IVoiceRecorder>();
            recorder.Init(audioFilePath, 2, 16, 48000);
            return recorder;
        }


        #endregion

        #region Public properties

        /// <summary>
        /// The setter acts only on a change, so the enabled states are saved once when recording
        /// starts and are not overwritten by a repeated true.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }

            private set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;

                    if (_isRecording == true)
                    {
                        _wasTransportEnabled = TransportModel.IsEnabled;
                        TransportModel.IsEnabled = false;

                        _wasTimelineRulerEnabled = TimelineModel.IsRulerEnabled;
                        TimelineModel.IsRulerEnabled = false;
                    }
                    else
                    {
                        TransportModel.IsEnabled = _wasTransportEnabled;
                        TimelineModel.IsRulerEnabled = _wasTimelineRulerEnabled;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Reuses the current recorder or, when there is none, takes one from the service without
        /// Init. It then copies the input level into AudioLevel every 300 ms.
        /// </summary>
        public void StartAudioMeter()
        {
            if (_recorder == null)
            {
                _recorder = PublicInterface.Get<IVoiceRecorder>();
            }
            _recorder.StartAudioMeter();
            timerAudioLevels = new System.Timers.Timer();
            timerAudioLevels.Elapsed += OnAudioLevelsTimedEvent;
            timerAudioLevels.Interval = 300;
            timerAudioLevels.Enabled = true;
            timerAudioLevels.Start();
        }

        /// <summary>
        /// Stops polling and the recorder's meter; a recorder must exist by now.
        /// </summary>
        public void StopAudioMeter()
        {
            if (timerAudioLevels != null)
            {
                timerAudioLevels.Stop();
                timerAudioLevels = null;
            }
            _recorder.StopAudioMeter();
        }

        public double GetVolumeLevel()
        {
            return _recorder.GetVolumeLevel();
        }

        public string Description
        {
            get { return "Voice Over Model"; }
        }

        private object _viewModel;

        public object ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                if (_viewModel != value)
                {
                    _viewModel = value;
                    OnPropertyChanged("ViewModel");
                }
            }
        }

        /// <summary>
        /// Falls back to the user's Music folder when no directory is stored.
        /// </summary>
        public string LoadSettingVoiceOverDirectory()
        {
            var settings = PublicInterface.Get<ISettings>();

            string directoryPath = settings.ReadSettingString(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameDefaultDirectory, System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic));
            return directoryPath;
        }
        public string DefaultVoiceOverFilename { get { return LoadSettingVoiceOverFilename(); } }

        public string LoadSettingVoiceOverFilename()
        {
            var settings = PublicInterface.Get<ISettings>();

            string filename = settings.ReadSettingString(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameDefaultFilename, StringTranslator.GetString("MECNS.VoiceOverModel.DefaultFilename"));

            return filename;
        }

        /// <summary>
        /// Falls back to true when no value is stored.
        /// </summary>
        public bool LoadSettingMuteAllAudioDuringRecording()
        {
            var settings = PublicInterface.Get<ISettings>();

            bool muteAllAudioDuringRecording = settings.ReadSettingBool(VoiceOverSettingsTagPath, VoiceOverSettingsTagNameMuteAllAudioDuringRecording, true);

            return muteAllAudioDuringRecording;
        }

        private IVolumeOperator VolumeOperator
        {
            get
            {
                var volumeOperator = FindParentModel(typeof(IVolumeOperator), true) as IVolumeOperator;
                return volumeOperator;
            }
        }

        /// <summary>
        /// Searched among parent models on each access; the as cast gives null when none is found.
        /// </summary>
        private TimelineModel TimelineModel
        {
            get
            {
                var timelineModel = FindParentModel(typeof(TimelineModel), true) as TimelineModel;
                return timelineModel;
            }
        }

        /// <summary>
        /// Unlike the others, this model is searched from the root model down, not among the
        /// parents.
        /// </summary>
        private IBasePlayerModel BasePlayerModel
        {
            get
            {
                var basePlayerModel = FindRootModel().FindModel(typeof(IBasePlayerModel), true) as IBasePlayerModel;
                return basePlayerModel;
            }
        }

        private TransportModel TransportModel
        {
            get
            {
                var transportModel = FindParentModel(typeof(TransportModel), true) as TransportModel;
                return transportModel;
            }
        }

        public event EventHandler RecordingStopped;

        private System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Settable from outside; raises PropertyChanged only on a change.
        /// </summary>
        public bool IsPrerollState
        {
            get
            {
                return _isPrerollState;
            }
            set
            {
                if (_isPrerollState != value)
                {
                    _isPrerollState = value;
                    OnPropertyChanged("IsPrerollState");
                }
            }
        }

        #endregion Public properties
    }
    #endregion
}
