/*
 * Wraps one native capture device behind the editor's capture-device interface. It creates the
 * underlying capture control on first access from the device identifier and routes nearly every
 * property, event and command to it under one shared lock, returning a default when no control
 * exists. Activate must run first: it builds the per-standard profile set, obtains the video,
 * audio, preview and scene-detection sub-controls and picks a video source that has a signal.
 * StartPreview and StartCapture move the state to Previewing, Capturing or Failed, and Stop
 * returns it to Inactive. Deactivate and Dispose stop any running graph, then dispose the
 * sub-controls and release the capturer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using System.Linq;

using CyriRel;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.CyriRel;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;

using Size = System.Windows.Size;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    /// <summary>
    /// This type implements ICaptureDevice interface and Observable pattern for it.
    /// </summary>
    public class PinnacleDevice : CaptureDevice, IDisposable
    {
        #region Nested types

        /// <summary>
        /// Lifecycle of the capture graph. StartPreview accepts only Inactive or Failed, Stop
        /// resets Previewing or Capturing to Inactive, and a failed start leaves Failed.
        /// </summary>
        public enum DeviceState
        {
            Inactive,
            Previewing,
            Capturing,
            Failed
        };

        /// <summary>
        /// Capture profiles keyed first by video standard and then by capture format. Custom copies
        /// live under a second key made by adding 10 to the standard's integer value, so built-in
        /// and edited profiles sit side by side.
        /// </summary>
        public class ProfileSet : Dictionary2<ElromexTools.VideoStandard, CaptureFormat, CaptureProfile>
        {
            /// <summary>
            /// Scans the formats stored for a standard and returns the first profile whose format
            /// maps to the requested index (0 for the four formats listed in ProfileHelper, 1 for
            /// any other). It returns null when the standard is absent or nothing matches.
            /// </summary>
            public CaptureProfile GetProfile(ElromexTools.VideoStandard key, int index)
            {
                // SECAM shares PAL profiles.
                if (key == ElromexTools.VideoStandard.SECAM && !this.ContainsKey(key))
                {
                    // SECAM has no profiles of its own, so the PAL inner collection is stored
                    // under the SECAM key on first use. Later lookups reuse it; this needs a PAL
                    // entry to be present already.
                    this.Add(key, this[ElromexTools.VideoStandard.PAL]);
                }

                CaptureProfile profile = null;
                if (this.ContainsKey(key))
                {
                    foreach (var p in this[key])
                    {
                        if (index == ProfileHelper.GetProfileIndex(p.Key))
                        {
                            profile = p.Value;
                            if (profile != null)
                            {
                                // The index is recorded only when a non-null profile is found.
                                // GetCustomProfile falls back to it when it has to build a new
                                // custom profile.
                                this._lastAccessed = index;
                            }
                            break;
                        }
                    }
                }

                return profile;
            }

            /// <summary>
            /// Returns the custom profile for the format last used with this standard when one is
            /// stored. Otherwise it copies the profile at the last accessed index into a new custom
            /// entry.
            /// </summary>
            public CaptureProfile GetCustomProfile(ElromexTools.VideoStandard key)
            {
                // A custom key is the standard plus 10, matching SetCustomProfile and
                // ResetCustoms.
                ElromexTools.VideoStandard customKey = (ElromexTools.VideoStandard)((int)key + 10);

                if (this.ContainsKey(customKey) 
                    && this._lastUsedFormats.ContainsKey(customKey))
                {
                    CyriRel.CaptureFormat customFormat = this._lastUsedFormats[customKey];

                    // If there is custom profile with last used format, return it.
                    if (this[customKey].ContainsKey(customFormat))
                    {
                        return this[customKey][customFormat];
                    }
                }

                // Otherwise create new one from the current one profile.
                return this.SetCustomProfile(key, this.GetProfile(key, this._lastAccessed));
            }

            /// <summary>
            /// Builds a copy of the given profile (cloned base profile plus applied settings) and
            /// stores it under the custom key for the profile's format. The format is also recorded
            /// as last used for that key.
            /// </summary>
            public CaptureProfile SetCustomProfile(ElromexTools.VideoStandard key, CaptureProfile profile)
            {
                // A null input is logged at error level and nothing is stored.
                if (profile == null)
                {
                    DebugLog.Trace(DebugLog.GalrozaDeviceUser, DebugLog.ErrorLevel, "Profile set: input profile is null.");
                    return null;
                }

                ElromexTools.VideoStandard customKey = (ElromexTools.VideoStandard)((int)key + 10);
                CaptureProfile customProfile = new CaptureProfile();

                // The last-used format is recorded before anything is stored, so GetCustomProfile
                // finds this format next time.
                this._lastUsedFormats[customKey] = profile.CaptureFormat;
                customProfile.BaseProfile = profile.BaseProfile.Clone();
                customProfile.ApplyFromProfile(profile);

                // When the slot already exists, the copy replaces it only if the stored entry is a
                // different object from the input. In both cases the input itself is returned;
                // only a newly added slot returns the copy.
                if (this.Contains(customKey, profile.CaptureFormat))
                {
                    if (profile != this[customKey][profile.CaptureFormat])
                    {
                        this[customKey][profile.CaptureFormat] = customProfile;
                    }
                }
                else
                {
                    this.Add(customKey, customProfile.CaptureFormat, customProfile);
                    profile = customProfile;
                }

                return profile;
            }

            /// <summary>
            /// Lists the capture formats stored under one standard, built-in or custom.
            /// </summary>
            public IEnumerable<CaptureFormat> Keys2(ElromexTools.VideoStandard key1)
            {
                return this[key1].Keys;
            }

            /// <summary>
            /// Drops every custom entry for NTSC, PAL and SECAM and forgets the last used formats.
            /// Built-in entries and the last accessed index stay as they are.
            /// </summary>
            public void ResetCustoms()
            {
                this.Remove((ElromexTools.VideoStandard)((int)ElromexTools.VideoStandard.NTSC + 10));
                this.Remove((ElromexTools.VideoStandard)((int)ElromexTools.VideoStandard.PAL + 10));
                this.Remove((ElromexTools.VideoStandard)((int)ElromexTools.VideoStandard.SECAM + 10));

                this._lastUsedFormats.Clear();
            }

            /// <summary>
            /// The capture format last used per custom key; read by GetCustomProfile.
            /// </summary>
            internal Dictionary<ElromexTools.VideoStandard, CyriRel.CaptureFormat> _lastUsedFormats
                = new Dictionary<ElromexTools.VideoStandard, CyriRel.CaptureFormat>();

            /// <summary>
            /// Profile index of the most recent successful GetProfile, also set while
            /// SetupProfileSet fills the set.
            /// </summary>
            internal int _lastAccessed;                
        }

        /// <summary>
        /// Maps raw profiles and formats to the two groupings used by ProfileSet. DV, DIVX, MJPEG
        /// and MPEG4 formats count as index 0; every other format counts as index 1.
        /// </summary>
        static class ProfileHelper
        {
            const int NTSC_VIDEO_STANDARD = 0;
            const int PAL_VIDEO_STANDARD = 1;

            const int CUSTOM_SETTINGS_PROFILE_INDEX = 0;
            const int IMPORT_SETTINGS_PROFILE_INDEX = 1;

            /// <summary>
            /// Used as a FindAll predicate in UpdateProfileSet. A profile whose raw standard is
            /// neither 0 nor 1 falls in neither group and is left out of the set.
            /// </summary>
            public static bool IsNtscProfile(CyriRel.Profile profile)
            {
                return profile.VideoStandard == NTSC_VIDEO_STANDARD;
            }

            public static bool IsPalProfile(CyriRel.Profile profile)
            {
                return profile.VideoStandard == PAL_VIDEO_STANDARD;
            }

            /// <summary>
            /// For example, MJPEG is in the list and gives 0, while any format outside the
            /// four-entry list gives 1.
            /// </summary>
            public static int GetProfileIndex(CyriRel.CaptureFormat format)
            {
                if (!customFormats.Contains(format))
                {
                    return IMPORT_SETTINGS_PROFILE_INDEX;
                }
                else
                {
                    return CUSTOM_SETTINGS_PROFILE_INDEX;
                }
            }

            static CaptureFormat[] customFormats = new CaptureFormat[] { CaptureFormat.DV, CaptureFormat.DIVX, CaptureFormat.MJPEG, CaptureFormat.MPEG4 };
        }
        #endregion

        #region Fields

        /// <summary>
        /// Created lazily by PinnacleCaptureControl and reset to null by Deactivate and Dispose;
        /// always read it through that property.
        /// </summary>
        protected CyriRel.CaptureControl _captureControl;

        protected CyriRel.Resolution _resolution;

        protected CyriRel.PreviewControl _previewControl;

        protected CyriRel.VideoControl _videoControl;

        protected CyriRel.SceneDetector _sceneDetector;

        protected CyriRel.AudioControl _audioControl;

        /// <summary>
        /// Scene detection interval as supplied by SceneDetectionSettings, before conversion to a
        /// frame count.
        /// </summary>
        protected int _sceneDetectionInterval;

        protected DeviceState _deviceState;

        /// <summary>
        /// Refreshed by UpdateSceneDetect. CanDetectScenes is true only while this list is
        /// non-empty.
        /// </summary>
        protected List<SceneDetectMethod> _sceneDetectionMethods = new List<SceneDetectMethod>();

        protected ProfileSet _profileSet = new ProfileSet();

        /// <summary>
        /// Guards every access to the capture control and its sub-controls. Nested lock blocks on
        /// the same thread (for example VideoSettings setting AspectRatio) re-enter it.
        /// </summary>
        protected object _lockObj = new object();

        /// <summary>
        /// Aspect ratio set through the AspectRatio property. Activate and SetProfile reapply it
        /// because later configuration steps can reset it on the control.
        /// </summary>
        private int? _customAspectRatio;

        /// <summary>
        /// Capture size set through the CaptureSize property. SetProfile reapplies it when it
        /// differs from the control's current size.
        /// </summary>
        private System.Windows.Size _customCaptureSize;

        protected Size _previewSize;

        protected bool _isSignalDetected;

        /// <summary>
        /// Frame counter returned by CapturedTime. It is recreated with the rounded frame rate when
        /// capture starts or the frame rate changes.
        /// </summary>
        protected CyriRel.TimeCodeVisual _capturedTime;

        /// <summary>
        /// Time of the last real signal check. IsSignalDetected uses it to reuse a positive result
        /// for up to one second.
        /// </summary>
        protected DateTime _signalDetectedCheckTime = DateTime.Now;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PinnacleDevice"/> class.
        /// </summary>
        protected PinnacleDevice(GalrozaDeviceInfo device) : base(device.Name, device.Id.ToString())
        {
            // The device handles its own selection events, so a selection change stops a running
            // preview first and then switches the video control.
            this.SelectedItemChanging += this.OnVideoSourceChanging;
            this.SelectedItemChanged += this.OnVideoSourceChanged;

            // setup video sources.
            foreach (VideoSourceInfo input in device.VideoSources)
            {
                // Each video source reported by the device info becomes a selectable item.
                // AutoDetectVideoSignal and the settings properties index into this list.
                this._items.Add(input);
            }

            this.MakeDeviceNameShort();

            this.TraceEvent(string.Format("created - {0}\n", device.Name));
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Chooses the subclass by device id. DV and DVTS ids give a ControllableDevice, the webcam
        /// id gives a WebcamDevice, and any other id gives a plain PinnacleDevice.
        /// </summary>
        public static PinnacleDevice Create(GalrozaDeviceInfo deviceInfo)
        {
            PinnacleDevice device = null;

            if (deviceInfo.DeviceId == DeviceGuids.DV || deviceInfo.DeviceId == DeviceGuids.DVTS)
            {
                device = new ControllableDevice(deviceInfo);
            }
            else if (deviceInfo.DeviceId == DeviceGuids.WEBCAM)
            {
                device = new WebcamDevice(deviceInfo);
            }
            else
            {
                device = new PinnacleDevice(deviceInfo);
            }
            return device;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Defaults to Normal when no capture control can be obtained.
        /// </summary>
        public CyriRel.AspectRatio AspectRatio
        {
            get
            {
                CyriRel.AspectRatio ar = CyriRel.AspectRatio.Normal;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        ar = (CyriRel.AspectRatio)this.PinnacleCaptureControl.AspectRatio;
                    }
                }

                return ar;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        // store custom value in this cae it will 
                        // be lost during further configuration steps ( Webcam )...

                        this._customAspectRatio = this.PinnacleCaptureControl.AspectRatio = (int)value;
                    }
                }
            }
        }

        /// <summary>
        /// Live left-channel level from the audio control; null before Activate obtains one.
        /// </summary>
        public virtual DeviceParameter AudioLevelLeft
        {
            get
            {
                DeviceParameter param = null;

                lock (this._lockObj)
                {
                    if (this._audioControl != null)
                    {
                        param = this._audioControl.LevelLeftParam;
                    }
                }

                return param;
            }
        }

        public virtual DeviceParameter AudioLevelRight
        {
            get
            {
                DeviceParameter param = null;

                lock (this._lockObj)
                {
                    if (this._audioControl != null)
                    {
                        param = this._audioControl.LevelRightParam;
                    }
                }

                return param;
            }
        }

        /// <summary>
        /// Null when no audio control exists. AudioSourceIndex is the position of the selected
        /// video source in the item list, so audio and video sources share one index.
        /// </summary>
        public AudioSettings AudioSettings
        {
            get
            {
                AudioSettings settings = null;

                lock (this._lockObj)
                {
                    if (this._audioControl != null)
                    {
                        settings = new AudioSettings
                        {
                            DeviceName = this.Name,
                            AudioSourceIndex = this._items.IndexOf(this.SelectedVideoSource),
                            IsMono = this._audioControl.IsMono,
                            Balance = this._audioControl.Balance,
                            Volume = this._audioControl.Volume
                        };
                    }
                }

                return settings;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this._audioControl != null)
                    {
                        // Only balance and volume are written back. The mono flag and source index
                        // in the incoming settings are ignored.
                        this._audioControl.Balance.Value = value.Balance.Value;
                        this._audioControl.Volume.Value = value.Volume.Value;
                    }
                }
            }
        }

        public bool CanDetectScenes
        {
            get
            {
                return this._sceneDetectionMethods.Count > 0;
            }
        }

        /// <summary>
        /// True only when the control offers scene picons and at least one scene detection method
        /// is supported.
        /// </summary>
        public bool IsScenePiconAvailable
        {
            get
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        return this.PinnacleCaptureControl.IsScenePiconAvailable && this.CanDetectScenes;
                    }
                }

                return false;
            }
        }


        public bool IsSecamSupported
        {
            get
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        return this.PinnacleCaptureControl.IsSecamSupported;
                    }
                }

                return false;
            }
        }

        public string CaptureFileName
        {
            get
            {
                string name = string.Empty;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        name = this.PinnacleCaptureControl.CaptureFileName;
                    }
                }

                return name;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.CaptureFileName = value;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the control's CanUseCaptureMode flag; false without a control.
        /// </summary>
        public bool CanUseCaptureFormat
        {
            get
            {
                bool capturerMode = false;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        capturerMode = this.PinnacleCaptureControl.CanUseCaptureMode;
                    }
                }

                return capturerMode;
            }
        }

        /// <summary>
        /// Defaults to DV when no control exists.
        /// </summary>
        public CyriRel.CaptureFormat CaptureFormat
        {
            get
            {
                CyriRel.CaptureFormat format = CyriRel.CaptureFormat.DV;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        format = (CyriRel.CaptureFormat)this.PinnacleCaptureControl.CaptureFormat;
                    }
                }

                return format;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.CaptureFormat = (int)value;
                    }
                }
            }
        }

        public Size CaptureSize
        {
            get
            {
                Size size = Size.Empty;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        size = this.PinnacleCaptureControl.CaptureSize;
                    }
                }

                return size;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        // The size is stored as the custom capture size as well, so SetProfile can
                        // reapply it after selecting a profile.
                        this._customCaptureSize = this.PinnacleCaptureControl.CaptureSize = value;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the shared timecode object with the control's captured frame count and returns
        /// that same object, not a copy.
        /// </summary>
        public virtual CyriRel.TimeCodeVisual CapturedTime
        {
            get
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this._capturedTime.Timecode = this.PinnacleCaptureControl.CapturedFrames;
                    }
                }

                return this._capturedTime;
            }
        }

        public int DroppedFramesCount
        {
            get
            {
                int count = 0;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        count = this.PinnacleCaptureControl.DroppedFrames;
                    }
                }

                return count;
            }
        }

        public virtual CyriRel.TimeCode Duration { get; set; }

        /// <summary>
        /// Uses the control's frame rate converted to a double. Without a control it uses the
        /// default rate of the current standard, and the initial 1.0 is always overwritten.
        /// </summary>
        public double Framerate
        {
            get
            {
                double framerate = 1.0;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        framerate = CyriRel.Util.ConvertFrameRateToDouble(this.PinnacleCaptureControl.Framerate);
                    }
                    else
                    {
                        framerate = CyriRel.CaptureFramerate.GetDefaultFramerate(this.VideoStandard);
                    }
                }

                return framerate;
            }
        }

        /// <summary>
        /// Every device of this class reports the same group.
        /// </summary>
        public override DeviceGroup Group
        {
            get
            {
                return DeviceGroup.DeviceGroup;
            }
        }

        public bool IsCapturing
        {
            get
            {
                return this._deviceState == DeviceState.Capturing;
            }
        }

        /// <summary>
        /// A positive result is reused for up to one second; a negative one is re-checked on every
        /// read. For example, a signal found at time t is returned from cache at t+0.5 s and
        /// checked again at t+1.2 s.
        /// </summary>
        public virtual bool IsSignalDetected
        {
            get
            {
                TimeSpan elapsed = DateTime.Now.Subtract(this._signalDetectedCheckTime);

                if (!this._isSignalDetected || elapsed.TotalSeconds > 1)
                {
                    lock (this._lockObj)
                    {
                        // While a graph runs, the signal is checked directly on the running
                        // source.
                        if (this._deviceState == DeviceState.Capturing
                            || this._deviceState == DeviceState.Previewing)
                        {
                            this._isSignalDetected = this.PinnacleCaptureControl.CheckSignal();
                            this._signalDetectedCheckTime = DateTime.Now;
                        }
                        else
                        {
                            // When idle, the video control is first switched to the selected
                            // source so the check applies to it. Without audio and video controls
                            // nothing is checked and the cached value is returned.
                            if (this._audioControl != null && this._videoControl != null)
                            {
                                // set video control video source
                                if (!Object.Equals(this._videoControl.CurrentVideoSource, this.SelectedVideoSource))
                                {
                                    this._videoControl.CurrentVideoSource = this.SelectedVideoSource;
                                }

                                this._isSignalDetected = this.PinnacleCaptureControl.CheckSignal();
                                this._signalDetectedCheckTime = DateTime.Now;
                            }
                        }
                    }
                }

                return this._isSignalDetected;
            }
        }

        public bool IsGrabFrameEnabled
        {
            get
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        return this.PinnacleCaptureControl.IsFrameGrabberEnabled;
                    }
                }

                return false;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.IsFrameGrabberEnabled = value;
                    }
                }
            }
        }

        public bool UseAudioPreview
        {
            get
            {
                bool useAP = true;

                lock (this._lockObj)
                {
                    if (this._previewControl != null)
                    {
                        useAP = this._previewControl.UseAudioPreview;
                    }
                }

                return useAP;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this._previewControl != null)
                    {
                        this._previewControl.UseAudioPreview = value;
                    }
                }
            }
        }

        /// <summary>
        /// The setter is ignored until Activate has run. Otherwise the requested size is shrunk to
        /// the device's aspect ratio.
        /// </summary>
        public virtual Size PreviewSize
        {
            get
            {
                return this._previewSize;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this._isActivated)
                    {
                        this._previewSize = this.FitPeview(value);
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks one side so the result matches 16:9 for a wide device or 4:3 otherwise. For
        /// example, 1000x500 with 16:9 has a ratio of 2, so the width becomes 888.9; 400x400 with
        /// 4:3 has a ratio of 1, so the height becomes 300. Without a control the size is returned
        /// unchanged.
        /// </summary>
        public Size FitPeview(Size someSize)
        {
            if (this.PinnacleCaptureControl != null)
            {
                double aspectRatio = (this.PinnacleCaptureControl.AspectRatio == (int)CyriRel.AspectRatio.Wide) ? 16 / 9.0 : 4 / 3.0;

                if (someSize.Width / someSize.Height > aspectRatio)
                {
                    someSize.Width = someSize.Height * aspectRatio;
                }
                else
                {
                    someSize.Height = someSize.Width / aspectRatio;
                }
            }

            return someSize;
        }

        public ProfileSet Profiles
        {
            get
            {
                return this._profileSet;
            }
        }

        /// <summary>
        /// Refreshes the supported methods before reading. Returns null when no capture control
        /// exists.
        /// </summary>
        public SceneDetectionSettings SceneDetectionSettings
        {
            get
            {
                this.UpdateSceneDetect();

                SceneDetectionSettings settings = null;
                if (this.PinnacleCaptureControl == null)
                {
                    return settings;
                }

                lock (this._lockObj)
                {
                    settings = new SceneDetectionSettings
                    {
                        SupportedMethods = this._sceneDetectionMethods,
                        Method = (SceneDetectMethod)this.PinnacleCaptureControl.SceneDetectionMethod,
                        Interval = this._sceneDetectionInterval
                    };
                }

                return settings;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.SceneDetectionMethod = (int)value.Method;

                        // The interval is always stored, but it reaches the control only while
                        // previewing, capturing or failed. It is sent as interval times frame
                        // rate, rounded; for example, 2 at 25 fps gives 50.5 and then 50.
                        this._sceneDetectionInterval = value.Interval;
                        if (this._deviceState != DeviceState.Inactive)
                        {
                            this.PinnacleCaptureControl.SceneDetectionInterval = (int)((double)this._sceneDetectionInterval * this.Framerate + 0.5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The selected item cast to a video source. Setting it fires the selection events that
        /// stop preview and switch the video control.
        /// </summary>
        public VideoSourceInfo SelectedVideoSource
        {
            get
            {
                return (VideoSourceInfo)this.SelectedItem;
            }

            set
            {
                this.SelectedItem = value;
            }
        }

        public DeviceState State
        {
            get
            {
                return this._deviceState;
            }
        }

        /// <summary>
        /// Snapshot of the video control's parameters together with the standard, the selected
        /// source index and the aspect ratio; null before a video control exists.
        /// </summary>
        public VideoSettings VideoSettings
        {
            get
            {
                VideoSettings settings = null;
                if (this._videoControl == null)
                {
                    return null;
                }

                lock (this._lockObj)
                {
                    settings = new VideoSettings
                    {
                        DeviceName = this.Name,
                        Brightness = this._videoControl.Brightness,
                        ColorSaturation = this._videoControl.ColorSaturation,
                        Contrast = this._videoControl.Contrast,
                        Hue = this._videoControl.Hue,
                        Sharpness = this._videoControl.Sharpness,
                        CropTop = this._videoControl.CropTop,
                        CropBottom = this._videoControl.CropBottom,
                        CropLeft = this._videoControl.CropLeft,
                        CropRight = this._videoControl.CropRight,
                        VideoStandard = this.VideoStandard,
                        VideoSourceIndex = this._items.IndexOf(this.SelectedVideoSource),
                        AspectRatio = this.AspectRatio
                    };
                }

                return settings;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this._videoControl == null)
                    {
                        return;
                    }

                    this._videoControl.Brightness.Value = value.Brightness.Value;
                    this._videoControl.Contrast.Value = value.Contrast.Value;
                    this._videoControl.Hue.Value = value.Hue.Value;
                    this._videoControl.ColorSaturation.Value = value.ColorSaturation.Value;
                    this._videoControl.Sharpness.Value = value.Sharpness.Value;
                    this._videoControl.CropTop.Value = value.CropTop.Value;
                    this._videoControl.CropBottom.Value = value.CropBottom.Value;
                    this._videoControl.CropLeft.Value = value.CropLeft.Value;
                    this._videoControl.CropRight.Value = value.CropRight.Value;

                    // Out-of-range source indexes are ignored. A valid one changes the selection
                    // and so triggers the selection-changing and selection-changed handlers.
                    if ( value.VideoSourceIndex >= 0 && this._items.Count > value.VideoSourceIndex )
                    {
                        this.SelectedItem = this._items[ value.VideoSourceIndex ];
                    }

                    // VideoStandard would get overwritten with an incorrect value even though it should be read-only, skip it.
                    if (this is ControllableDevice == false)
                    {
                        this.VideoStandard = value.VideoStandard;
                    }

                    // Goes through the property, so the value also becomes the stored custom
                    // aspect ratio.
                    this.AspectRatio = value.AspectRatio;
                }
            }
        }

        public ElromexTools.VideoStandard VideoStandard
        {
            get
            {
                // Defaults to the Default standard when no control exists.
                ElromexTools.VideoStandard standard = null;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        standard = (ElromexTools.VideoStandard)this.PinnacleCaptureControl.VideoStandard;
                    }
                    else
                    {
                        standard = ElromexTools.VideoStandard.Default;
                    }
                }

                return standard;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.VideoStandard = (int)value;
                    }
                }
            }
        }

        /// <summary>
        /// Native surface pointer from the VMR9 allocator, or zero without a control.
        /// </summary>
        public IntPtr Vmr9Allocator
        {
            get
            {
                IntPtr surface = IntPtr.Zero;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        surface = this.PinnacleCaptureControl.GetVmr9AllocatorSurface();
                    }
                }

                return surface;
            }
        }

        public uint Vmr9AllocatorFrameNumber
        {
            get
            {
                uint number = 0;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        number = this.PinnacleCaptureControl.GetVmr9AllocatorFrameNumber();
                    }
                }

                return number;
            }
        }

        /// <summary>
        /// The control stores the allocator switch as an integer, 1 for on and 0 for off.
        /// </summary>
        public bool UseVmr9Allocator
        {
            get
            {
                bool use = false;

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        use = this.PinnacleCaptureControl.Vmr9Allocator == 1;
                    }
                }

                return use;
            }

            set
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.Vmr9Allocator = value ? 1 : 0;
                    }
                }
            }
        }

        #endregion

        #region Public events

        /// <summary>
        /// Handlers attach to the capture control current at subscription time. A control created
        /// after Deactivate has released this one does not carry them over.
        /// </summary>
        public event EventHandler AspectRatioChanged
        {
            add
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.AspectRatioChanged += value;
                    }
                }
            }

            remove
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.AspectRatioChanged -= value;
                    }
                }
            }
        }

        public event EventHandler CapturingStopped
        {
            add
            {
                if (this.PinnacleCaptureControl != null)
                {
                    this.PinnacleCaptureControl.CapturingStopped += value;
                }
            }

            remove
            {
                if (this.PinnacleCaptureControl != null)
                {
                    this.PinnacleCaptureControl.CapturingStopped -= value;
                }
            }
        }

        /// <summary>
        /// Raised only through RaiseDisconnectingEvent.
        /// </summary>
        public event EventHandler Disconnecting;

        public event EventHandler FramerateChanged
        {
            add
            {
                if (this.PinnacleCaptureControl != null)
                {
                    this.PinnacleCaptureControl.FramerateChanged += value;
                }
            }

            remove
            {
                if (this.PinnacleCaptureControl != null)
                {
                    this.PinnacleCaptureControl.FramerateChanged -= value;
                }
            }
        }

        /// <summary>
        /// Raised before the preview or capture graph changes (start preview, start capture, stop),
        /// so consumers can drop the old allocator surface.
        /// </summary>
        public event EventHandler VmrAllocatorSurfaceBeginChanged;

        /// <summary>
        /// Raised only after preview or capture has started successfully, so a failed start or a
        /// Stop is not followed by this event.
        /// </summary>
        public event EventHandler VmrAllocatorSurfaceChanged;

        /// <summary>
        /// Alias for the base selection-changing event.
        /// </summary>
        public event EventHandler SelectedVideoSourceChanging
        {
            add
            {
                this.SelectedItemChanging += value;
            }

            remove
            {
                this.SelectedItemChanging -= value;
            }
        }

        public event EventHandler SelectedVideoSourceChanged
        {
            add
            {
                this.SelectedItemChanged += value;
            }

            remove
            {
                this.SelectedItemChanged -= value;
            }
        }

        public event EventHandler VideoStandardChanged
        {
            add
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.VideoStandardChanged += value;
                    }
                }
            }

            remove
            {
                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        this.PinnacleCaptureControl.VideoStandardChanged -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Raised by StartCapture when no signal is found and the last check was negative.
        /// </summary>
        public event EventHandler SignalGone;
        #endregion

        #region Public implementations of ICaptureDevice

        public override Braveren.RenroTia.Api.Import.DeviceManagement.DeviceType Type
        {
            get
            {
                return DeviceType.CaptureDevice;
            }
        }

        /// <summary>
        /// Calls the virtual GetCaptureType on every read.
        /// </summary>
        public override CaptureDeviceType CaptureType
        {
            get
            {
                return GetCaptureType();
            }
        }

        public override bool OnlyItemsWorkable
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Creates the capturer on first access from the device identifier parsed as a Guid. Each
        /// null check on this property can therefore create a new capturer when none is held.
        /// </summary>
        public CaptureControl PinnacleCaptureControl
        {
            get
            {
                if (this._captureControl == null)
                {
                    this._captureControl = CyriRel.CaptureManager2.CreateCapturer(new Guid(this.Identifier));
                }

                return this._captureControl;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Does nothing when already activated. The capture control must exist for activation to
        /// succeed; missing sub-controls are only logged, and the device still counts as activated.
        /// </summary>
        public override void Activate()
        {
            if (!this._isActivated)
            {
                TraceEvent("-> Activate.\n");

                lock (this._lockObj)
                {
                    if (this.PinnacleCaptureControl != null)
                    {
                        // Frame grabbing is switched off and the frame-rate handler attached
                        // before any further configuration.
                        this.PinnacleCaptureControl.IsFrameGrabberEnabled = false;
                        this.PinnacleCaptureControl.FramerateChanged += this.OnFramerateChanged;

                        // The profile set is rebuilt from the control on every activation, which
                        // also discards earlier custom profiles.
                        this.UpdateProfileSet();

                        if (this._customAspectRatio != null)
                        {
                            int aspectRatio = this._customAspectRatio.Value;

                            // Webcams derive the ratio from the current capture size rather than
                            // the stored value.
                            if ( this.Type == DeviceType.WebCamera )
                            {
                                aspectRatio = this.GetWebCamAspectRatioValue();
                            }

                            this.PinnacleCaptureControl.AspectRatio = aspectRatio;
                        }

                        // setup video control.
                        if (this._videoControl == null)
                        {
                            // Sub-controls are reused when still held and requested only when
                            // missing.
                            this._videoControl = this.PinnacleCaptureControl.GetVideoControl();
                        }

                        if (this._videoControl == null)
                        {
                            TraceError("Can't create Video Control.\n");
                        }

                        // setup audio control.
                        if (this._audioControl == null)
                        {
                            this._audioControl = this.PinnacleCaptureControl.GetAudioControl();
                        }

                        if (this._audioControl != null)
                        {
                            this._audioControl.SetDefaultAudioSource();
                        }
                        else
                        {
                            TraceError("Can't create Audio Control.\n");
                        }

                        // setup preview control.
                        // If this is webcam device and previous webcam device has been disconnected, Preview Control should be null
                        // in that case try to get it once again
                        if ((object)CyriRel.CaptureManager2.CurrentCaptureControl != null)
                        {
                            // The preview control is requested only while the capture manager
                            // reports a current capture control. Otherwise any earlier preview
                            // control is kept.
                            this._previewControl = this.PinnacleCaptureControl.GetPreviewControl();
                        }

                        if (this._previewControl != null)
                        {
                            this._previewControl.UseAudioPreview = true;
                        }
                        else
                        {
                            TraceError("Can't create Preview Control.\n");
                        }

                        // Needs the video control obtained above. It may change the selected
                        // source before scene detection is set up.
                        this.AutoDetectVideoSignal();
                        this.UpdateSceneDetect();

                        // setup scene detector.
                        if (this.CanDetectScenes)
                        {
                            // A scene detector is requested only when at least one detection
                            // method is supported.
                            if (this._sceneDetector == null)
                            {
                                this._sceneDetector = this.PinnacleCaptureControl.GetSceneDetector();
                            }

                            if (this._sceneDetector == null)
                            {
                                TraceError("Can't create Scene Detector.\n");
                            }
                        }

                        this._isActivated = true;
                    }
                    else
                    {
                        TraceError("Can't create Capture Control.\n");
                    }
                }
            }
        }

        /// <summary>
        /// Any running preview or capture is stopped first. Then the sub-controls are disposed and
        /// the capturer is released, so the next access to PinnacleCaptureControl creates a fresh
        /// one.
        /// </summary>
        public override void Deactivate()
        {
            if (this._isActivated)
            {
                if (this._deviceState == DeviceState.Previewing ||
                    this._deviceState == DeviceState.Capturing)
                {
                    this.Stop();
                }

                // The flag is cleared before teardown, so handlers that check it (such as
                // OnVideoSourceChanged) stop touching controls that are about to be disposed.
                this._isActivated = false;

                lock (this._lockObj)
                {
                    if (this._previewControl != null)
                    {
                        this._previewControl.Dispose();
                        this._previewControl = null;
                    }

                    if (this._sceneDetector != null)
                    {
                        this._sceneDetector.Dispose();
                        this._sceneDetector = null;
                    }

                    if (this._videoControl != null)
                    {
                        this._videoControl.Dispose();
                        this._videoControl = null;
                    }

                    if (this._audioControl != null)
                    {
                        this._audioControl.Dispose();
                        this._audioControl = null;
                    }

                    if (this.PinnacleCaptureControl != null)
                    {
                        // The frame-rate handler is detached and the capturer released to the
                        // manager before it is disposed.
                        this.PinnacleCaptureControl.FramerateChanged -= this.OnFramerateChanged;

                        CyriRel.CaptureManager2.ReleaseCapturer(this.PinnacleCaptureControl);
                        this.PinnacleCaptureControl.Dispose();
                        this._captureControl = null;
                    }
                }

                TraceEvent("-> Deactivate.\n");
            }
        }
        #endregion

        #region Public object overrides

        /// <summary>
        /// Falls back to the base implementation when the name field is empty.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this._name))
            {
                return this._name;
            }

            return base.ToString();
        }
        #endregion

        #region Private and protected methods

        /// <summary>
        /// Keeps the selected source if it already has a signal. Otherwise it tries each source in
        /// turn and selects the first usable one, holding the lock and sleeping 200 ms per source;
        /// three sources can therefore block for 600 ms.
        /// </summary>
        private bool AutoDetectVideoSignal()
        {
            bool signalDetected = false;

            if (this.PinnacleCaptureControl == null)
            {
                return signalDetected;
            }

            // if there is signal now, just return.
            if (this.SelectedVideoSource != null && this.IsSignalDetected)
            {
                signalDetected = true;
            }
            else
            {
                lock (this._lockObj)
                {
                    // The loop indexes the item list by the video control's source count, so the
                    // list must hold at least that many items.
                    for (int i = 0; this._videoControl != null && i < this._videoControl.VideoSourceCount; ++i)
                    {
                        VideoSourceInfo vsInfo = this._items[i] as VideoSourceInfo;
                        if (vsInfo == null)
                        {
                            continue;
                        }

                        this._videoControl.CurrentVideoSource = vsInfo;
                        System.Threading.Thread.Sleep(200);

                        // Check signal in case of a device and activation.
                        if (this.Type == DeviceType.CaptureDevice && this.PinnacleCaptureControl.CheckSignal() == false)
                        {
                            continue;
                        }

                        signalDetected = true;
                        break;
                    }

                    if (signalDetected)
                    {
                        // Assigning the selection fires the selection events, which apply the
                        // source to the video control.
                        this.SelectedVideoSource = this._videoControl.CurrentVideoSource;
                    }
                    else if (this._videoControl != null && this._videoControl.VideoSourceCount > 0)
                    {
                        // With no signal anywhere, the video control falls back to the first
                        // source, while the selected item stays unchanged.
                        this._videoControl.CurrentVideoSource = (VideoSourceInfo)this._items[0];
                    }
                }
            }

            return signalDetected;
        }

        /// <summary>
        /// Camera when the control's device id is the webcam id; Unknown otherwise or without a
        /// control.
        /// </summary>
        protected virtual CaptureDeviceType GetCaptureType()
        {
            // setup CaptureDeviceType. Usually PinnacleDevice is a kind of CaptureDeviceType.Unknown.
            CaptureDeviceType deviceType = CaptureDeviceType.Unknown;

            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl != null)
                {
                    if (this.PinnacleCaptureControl.DeviceId == DeviceGuids.WEBCAM)
                    {
                        deviceType = CaptureDeviceType.Camera;
                    }
                }
            }

            return deviceType;
        }

        protected void StartSceneDetection()
        {
            lock (this._lockObj)
            {
                if (this._sceneDetector != null)
                {
                    // start detecting scenes if enabled.
                    string name = this.PinnacleCaptureControl.CaptureFileName;
                    // The scene list is written next to the capture file, so "clip.avi" gives
                    // "clip.avi.scn.xml".
                    this._sceneDetector.EnableSceneListFile(name + ".scn.xml");
                    this._sceneDetector.IsEnabled = true;
                    this.TraceEvent("--> Scene detector " + (this._sceneDetector.IsEnabled ? "enabled.\n" : "disabled.\n"));
                    this.TraceEvent("--> Scenes file name " + name + ".scn.xml" + "\n");
                }
            }
        }

        /// <summary>
        /// Disables the detector only if it is still enabled; otherwise it does nothing.
        /// </summary>
        protected void StopSceneDetection()
        {
            lock (this._lockObj)
            {
                if (this._sceneDetector != null && this._sceneDetector.IsEnabled)
                {
                    // stop scene detection if still enabled.
                    this._sceneDetector.IsEnabled = false;
                    this.TraceEvent("--> Scene detector " + (this._sceneDetector.IsEnabled ? "enabled.\n" : "disabled.\n"));
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole profile set from the control's profile list. Only NTSC and PAL
        /// profiles are kept, and SECAM is served later from the PAL entries.
        /// </summary>
        protected void UpdateProfileSet()
        {
            lock (this._lockObj)
            {
                // Selecting profiles in SetupProfileSet can change the control's standard, so it
                // is saved here and restored at the end.
                int videoStandard = this.PinnacleCaptureControl.VideoStandard;

                // setup profile set.
                List<Profile> allProfiles = new List<Profile>();
                ProfileEnumerator profEnum = this.PinnacleCaptureControl.GetProfileEnumerator();
                allProfiles.AddRange(profEnum.GetProfiles());
                // The first enumerator is released before SetupProfileSet opens its own.
                profEnum.Dispose();

                // Clearing also drops custom entries.
                this._profileSet.Clear();

                this.SetupProfileSet(ElromexTools.VideoStandard.NTSC,
                                     allProfiles.FindAll(ProfileHelper.IsNtscProfile));

                this.SetupProfileSet(ElromexTools.VideoStandard.PAL,
                                     allProfiles.FindAll(ProfileHelper.IsPalProfile));

                this.PinnacleCaptureControl.VideoStandard = videoStandard;
            }
        }

        /// <summary>
        /// Selects each profile on the control and then visits every capture format the control
        /// supports. The profile's native format gets an entry whose base is the profile itself;
        /// every other format gets a clone with the format overridden.
        /// </summary>
        private void SetupProfileSet(ElromexTools.VideoStandard videoStandard, List<Profile> profileList)
        {
            lock (this._lockObj)
            {
                ProfileEnumerator profEnum = this.PinnacleCaptureControl.GetProfileEnumerator();

                foreach (Profile profile in profileList)
                {
                    // Selecting the profile makes the control's capture format reflect that
                    // profile, which is read on the next line.
                    profEnum.SetProfile(profile.Id);

                    profile.CaptureFormat = this.PinnacleCaptureControl.CaptureFormat;

                    foreach (int captureFormat in this.PinnacleCaptureControl.CaptureFormats)
                    {
                        var propFormat = (CyriRel.CaptureFormat)captureFormat;

                        if (profile.CaptureFormat == captureFormat)
                        {
                            this._profileSet[videoStandard, propFormat]
                                = new CaptureProfile { BaseProfile = profile };

                            // The native format's index becomes the last accessed index, so
                            // GetCustomProfile has a starting point.
                            this._profileSet._lastAccessed =
                                ProfileHelper.GetProfileIndex(propFormat);
                        }
                        else
                        {
                            CaptureProfile customProfile = new CaptureProfile();
                            customProfile.CaptureFormat = propFormat;
                            customProfile.BaseProfile = profile.Clone();

                            this._profileSet.Add(videoStandard, propFormat, customProfile);
                        }

                        // The control is switched to each format in turn to read the audio
                        // encoding formats valid for it, so it finishes on the last format
                        // visited.
                        this.PinnacleCaptureControl.CaptureFormat = captureFormat;
                        this._profileSet[videoStandard, propFormat].SetAudioEncodingFormats(
                            PinnacleCaptureControl.AudioEncodingFormats);
                        this._profileSet[videoStandard, propFormat].AudioEncodingFormat =
                            (AudioEncodingFormat)PinnacleCaptureControl.AudioEncodingFormat;
                    }
                }

                profEnum.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the list of supported methods from the control, leaving out None. The list is
        /// cleared even when the control reports that it cannot detect scenes, so the list then
        /// stays empty.
        /// </summary>
        public void UpdateSceneDetect( )
        {
            if ( this.PinnacleCaptureControl == null )
            {
                return;
            }

            // setup scene detection.
            this._sceneDetectionMethods.Clear();

            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl.CanDetectScenes)
                {
                    foreach (int method in this.PinnacleCaptureControl.SceneDetectionMethods)
                    {
                        SceneDetectMethod sceneMethod = (SceneDetectMethod)method;
                        if (sceneMethod != SceneDetectMethod.None)
                        {
                            this._sceneDetectionMethods.Add(sceneMethod);
                        }
                    }
                }
            }
        }

        /// <remarks>
        /// This is bit hack, but "this is it". If we do not 
        /// stop preview beore setting ID DV source, we will
        /// get invalid graph and we will not be able to fix it later.
        /// </remarks>
        private void OnVideoSourceChanging(object sender, EventArgs e)
        {
            // Only preview is stopped; a running capture continues through the source change.
            if (this._deviceState == DeviceState.Previewing)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// Applies the new selection to the video control once activated. Before activation the
        /// selection is only stored and is applied when preview starts.
        /// </summary>
        private void OnVideoSourceChanged(object sender, EventArgs e)
        {
            if (this._isActivated)
            {
                lock (this._lockObj)
                {
                    this._videoControl.CurrentVideoSource = this.SelectedVideoSource;
                    TraceEvent("Video Source changed.\n");
                }
            }
        }

        private void MakeDeviceNameShort()
        {
            // Only this exact name is shortened; any other name is kept.
            if (Name == "AVC Compliant DV Device")
            {
                Name = "DV Device";
            }
        }

        /// <summary>
        /// The counter is rebuilt with the frame rate rounded to an integer, for example 29.97
        /// becomes 30.
        /// </summary>
        protected virtual void OnFramerateChanged(object sender, EventArgs e)
        {
            this._capturedTime = new TimeCodeVisual((int)(this.Framerate + 0.5));
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Starts preview without setting an owner window on the preview control.
        /// </summary>
        public void StartPreview()
        {
            this.StartPreview(IntPtr.Zero);
        }

        /// <summary>
        /// Runs only after Activate and only from Inactive or Failed. Returns false only when the
        /// state ends as Failed, so it also returns true when not activated or already running.
        /// </summary>
        public virtual bool StartPreview(IntPtr hwnd)
        {
            if (this._isActivated)
            {
                if (this._deviceState == DeviceState.Inactive || 
                    this._deviceState == DeviceState.Failed)
                {
                    lock (this._lockObj)
                    {
                        if (this._previewControl != null && hwnd != IntPtr.Zero)
                        {
                            this._previewControl.OwnerWnd = hwnd;
                        }

                        this.TraceEvent(
                            string.Format("Selected video standard {0}.\n", 
                                          VideoStandard.ToString()));

                        // Surface consumers are told before the graph changes. The matching
                        // changed event follows only if preview starts.
                        this.RaiseVmrAllocatorSurfaceBeginChanged();

                        // detect video signal by default.
                        this.AutoDetectVideoSignal();

                        // setup video source.
                        if (this._videoControl != null )
                        {
                            this._videoControl.CurrentVideoSource = this.SelectedVideoSource;
                            this.TraceEvent("Selected Video source is " + 
                                            (this.SelectedVideoSource == null ? "null" : this.SelectedVideoSource.ToString()) + ".\n");
                        }

                        if (this.PinnacleCaptureControl.StartPreview())
                        {
                            this._deviceState = DeviceState.Previewing;
                            this.TraceEvent("-> Preview started.\n");

                            this.RaiseVmrAllocatorSurfaceChanged();
                        }
                        else
                        {
                            TraceError("Can't start preview.\n");
                            this._deviceState = DeviceState.Failed;
                        }
                    }
                }
            }
            return this._deviceState != DeviceState.Failed;
        }

        /// <summary>
        /// Does nothing unless previewing or capturing. Scene detection stops before the graph
        /// does, and the state is reset outside the lock.
        /// </summary>
        public virtual void Stop()
        {
            if (this._deviceState == DeviceState.Capturing ||
                this._deviceState == DeviceState.Previewing)
            {
                lock (this._lockObj)
                {
                    this.StopSceneDetection();

                    this.RaiseVmrAllocatorSurfaceBeginChanged();

                    this.PinnacleCaptureControl.Stop();

                    this.TraceEvent("-> " + this._deviceState.ToString() + " stoped.\n");
                }

                this._deviceState = DeviceState.Inactive;
            }
        }

        /// <summary>
        /// Needs a detected signal on the selected source. It does not check activation itself, and
        /// it returns true only when the state ends as Capturing.
        /// </summary>
        public virtual bool StartCapture()
        {
            bool isCaptured = false;

            if (this.IsSignalDetected)
            {
                this.RaiseVmrAllocatorSurfaceBeginChanged();

                lock (this._lockObj)
                {
                    // A positive duration starts a fixed-length capture. The duration is given the
                    // control's integer frame rate before its frame count is passed on.
                    if (Duration != null && Duration.Timecode > 0)
                    {
                        TimeCode capture = this.Duration;
                        capture.Framerate = 
                            Util.ConvertFrameRateToInt(PinnacleCaptureControl.Framerate);

                        isCaptured = this.PinnacleCaptureControl.StartCaptureDuration(capture.Timecode);
                    }
                    else
                    {
                        isCaptured = this.PinnacleCaptureControl.StartCapture();
                    }

                    if (isCaptured)
                    {
                        this.TraceEvent("-> Capture started.\n");

                        this.RaiseVmrAllocatorSurfaceChanged();

                        // start detecting scenes if enabled.
                        Braveren.RenroTia.Api.IImporterControlPanelModel controlPanelModel = Braveren.AppFramework.PublicInterface.Get<IImporterControlPanelModel>();
                        // Scene detection starts only when the importer control panel asks for a
                        // method other than None.
                        if ( controlPanelModel != null && controlPanelModel.SceneDetectMethod != SceneDetectMethod.None )
                        {
                            this.StartSceneDetection();
                        }

                        // init captured frames counter.
                        this._capturedTime = new TimeCodeVisual((int)(this.Framerate + 0.5));

                        this._deviceState = DeviceState.Capturing;
                    }
                    else
                    {
                        this.TraceError("Can't start capture.\n");
                        this._deviceState = DeviceState.Failed;
                    }
                }
            }
            else
            {
                TraceError("Can't start capture - no signal.\n");

                // SignalGone is raised only when the last check really was negative.
                if ((!this._isSignalDetected) && (this.SignalGone != null))
                {
                    this.SignalGone(this, EventArgs.Empty);
                }

                // Stop is called so a running preview also ends when capture cannot start.
                Stop();
            }
            return this._deviceState == DeviceState.Capturing;
        }

        /// <summary>
        /// Applies the profile first, then the stop-on-signal-end flag, then the scene settings.
        /// That last step goes through the property setter, so the interval is converted to frames
        /// only when the device is not Inactive.
        /// </summary>
        public virtual void UpdateSettings(CaptureSettings settings)
        {
            this.SetProfile(settings.Profile);

            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl != null)
                {
                    this.PinnacleCaptureControl.IsStopOnSignalEnds = settings.StopCapturingOnSiganlEnds;
                }
            }

            this.SceneDetectionSettings = settings.SceneDetectionSettings;
        }

        /// <summary>
        /// An empty list stands for no control.
        /// </summary>
        public List<Size> GetCaptureSizeList()
        {
            if (this.PinnacleCaptureControl != null)
            {
                return this.PinnacleCaptureControl.GetCaptureResolutions();
            }

            return new List<Size>();
        }

        public List<int> GetCaptureFramerate()
        {
            return this.PinnacleCaptureControl.GetCaptureFramerates();
        }

        /// <summary>
        /// A scene break is forced only while capturing with timestamp detection.
        /// </summary>
        public void ForceNextScene()
        {
            lock (this._lockObj)
            {
                if (this._deviceState == DeviceState.Capturing)
                {
                    if (this.PinnacleCaptureControl.SceneDetectionMethod == (int)SceneDetectMethod.Timestamp)
                    {
                        this._sceneDetector.ForceNextScene();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the detector is missing, disabled or has no new scene. For a wide
        /// device the picture is rescaled to 16:9; for example, a width of 720 gives a height of
        /// 405.5 before truncation, so 405.
        /// </summary>
        public DetectedScene GetNextScene()
        {
            DetectedScene scene = null;

            lock (this._lockObj)
            {
                if (this._sceneDetector != null && this._sceneDetector.IsEnabled)
                {
                    scene = this._sceneDetector.GetNextScene();

                    if (scene != null)
                    {
                        this.TraceEvent("Scene detected.\n");

                        // resize scene image to fit aspect ratio.
                        if (this.AspectRatio == CyriRel.AspectRatio.Wide)
                        {
                            Size capSize = new Size();
                            capSize.Width = scene.Bitmap.Width;
                            capSize.Height = (scene.Bitmap.Width * 9.0) / 16 + 0.5;
                            scene = new DetectedScene(new Bitmap(scene.Bitmap, new System.Drawing.Size((int)capSize.Width, (int)capSize.Height)), scene.TimeStamp);
                        }
                    }
                }
            }

            return scene;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Lets the owner notify subscribers that the device is going away.
        /// </summary>
        public void RaiseDisconnectingEvent()
        {
            if (this.Disconnecting != null)
            {
                this.Disconnecting(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Treats any size within 0.01 of 4:3 as Normal and any other ratio as Wide. For example,
        /// 640x480 gives 1.333 and so Normal, while 1280x720 gives 1.778 and so Wide.
        /// </summary>
        private int GetWebCamAspectRatioValue()
        {
            Size aspectRatioSize = this.PinnacleCaptureControl.CaptureSize;

            if ( Math.Abs( (aspectRatioSize.Width / aspectRatioSize.Height) - (4.0 / 3.0) ) < 0.01 )
            {
                return (int)CyriRel.AspectRatio.Normal;
            }
            else
            {
                return (int)CyriRel.AspectRatio.Wide;
            }
        }

        /// <summary>
        /// Selects the profile's base on the control, applies custom settings and capture mode,
        /// then reapplies the stored aspect ratio and capture size. A null profile or a missing
        /// control is only logged.
        /// </summary>
        public virtual void SetProfile(CaptureProfile profile)
        {
            if(profile != null && this.PinnacleCaptureControl != null)
            {
                lock (this._lockObj)
                {
                    ProfileEnumerator enumerator = this.PinnacleCaptureControl.GetProfileEnumerator();
                    if (profile.BaseProfile != null)
                    {
                        int videoStandard = this.PinnacleCaptureControl.VideoStandard;

                        // Selecting the base profile may change the standard, so the saved
                        // standard is restored without raising VideoStandardChanged.
                        enumerator.SetProfile(profile.BaseProfile.Id);
                        this.TraceEvent("Selected profile " + profile.BaseProfile.Name + ".\n");

                        this.PinnacleCaptureControl.SetVideoStandardWithoutEvent(videoStandard);
                    }
                    enumerator.Dispose();

                    // Only custom profiles write their own settings onto the control; built-in
                    // ones rely on the selected base profile.
                    if (profile.IsCustom)
                    {
                        profile.ApplyProfile(this.PinnacleCaptureControl);
                    }

                    this.PinnacleCaptureControl.CaptureMode = (int)profile.CaptureMode;

                    if (this._customAspectRatio != null)
                    {
                        int aspectRatio = this._customAspectRatio.Value;

                        if (this.Type == DeviceType.WebCamera)
                        {
                            aspectRatio = this.GetWebCamAspectRatioValue();
                        }

                        this.PinnacleCaptureControl.SetAspectRatio(aspectRatio);
                    }

                    // The stored capture size is reapplied whenever it differs from the control's
                    // current size.
                    if (this._customCaptureSize != this.CaptureSize)
                    {
                        System.Windows.Size customCaptureSize = this._customCaptureSize;
                        this.PinnacleCaptureControl.SetCaptureSize(customCaptureSize);
                    }
                }
            }
            else
            {
                TraceError("Selected profile is null.\n");
            }
        }
        #endregion

        #region Internal methods

        internal void RaiseVmrAllocatorSurfaceBeginChanged()
        {
            if (this.VmrAllocatorSurfaceBeginChanged != null)
            {
                this.VmrAllocatorSurfaceBeginChanged(this, EventArgs.Empty);
            }
        }

        internal void RaiseVmrAllocatorSurfaceChanged()
        {
            if (this.VmrAllocatorSurfaceChanged != null)
            {
                this.VmrAllocatorSurfaceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the native allocator surface directly, without taking the lock.
        /// </summary>
        public void ResetVmrAllocatorSurface()
        {
            // Allocator release for MPEG bug fix
            this.PinnacleCaptureControl.ResetVmr9AllocatorSurface();
        }
        #endregion

        #region PC3 toolbar extentions
        /// <summary>
        /// I this is a Pinnacle device should grab one frome and return bitmap image
        /// </summary>
        public virtual Bitmap GrabFrame()
        {
            // Returns null when no control exists or grabbing fails. A wide frame is rescaled to
            // 16:9; for example, a width of 1920 gives a height of 1080.5, rounded down to 1080.
            Bitmap image = null;

            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl != null)
                {
                    image = this.PinnacleCaptureControl.GrabFrame();
                }

                if (image != null)
                {
                    this.TraceEvent("Frame grabbed.\n");

                    // re size image.
                    if (this.AspectRatio == CyriRel.AspectRatio.Wide)
                    {
                        System.Drawing.Size imageSize = image.Size;
                        imageSize.Height = (int)((imageSize.Width * 9.0 / 16) + 0.5);
                        image = new Bitmap(image, imageSize);
                    }
                }
                else
                {
                    this.TraceError("Can't grab frame.\n");
                }
            }

            return image;
        }
        #endregion

        #region IExperiment14 wrappers implementation

        /// <summary>
        /// Returns null without a control, and curSelect and canEdit then keep the caller's values.
        /// </summary>
        public virtual string[] GetCameraSetting(int ulCapID, ref int curSelect, ref int canEdit)
        {
            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl != null)
                {
                    return this.PinnacleCaptureControl.GetCameraSetting(ulCapID, out curSelect, out canEdit);
                }
            }

            return null;
        }

        public virtual bool SetCameraSetting(int ulCapID, string setting)
        {
            lock (this._lockObj)
            {
                if (this.PinnacleCaptureControl != null)
                {
                    return this.PinnacleCaptureControl.SetCameraSetting(ulCapID, setting);
                }
            }

            return false;
        }

        #endregion

        #region Implemetaion of IDisposable

        /// <summary>
        /// Deactivates first when still activated, then disposes any sub-controls still held and
        /// releases the capturer through the property.
        /// </summary>
        public virtual void Dispose()
        {
            if (this._isActivated)
            {
                // Perform deactivation.
                this.Deactivate();
            }

            lock (this._lockObj)
            {
                if (this._sceneDetector != null)
                {
                    this._sceneDetector.Dispose();
                    this._sceneDetector = null;
                }

                if (this._videoControl != null)
                {
                    this._videoControl.Dispose();
                    this._videoControl = null;
                }

                if (this._audioControl != null)
                {
                    this._audioControl.Dispose();
                    this._audioControl = null;
                }

                if (this.PinnacleCaptureControl != null)
                {
                    CyriRel.CaptureManager2.ReleaseCapturer(this.PinnacleCaptureControl);
                    this.PinnacleCaptureControl.Dispose();
                    this._captureControl = null;
                }
            }

            this.TraceEvent(string.Format(" disposed - {0}\n", this.Name));
        }
        #endregion

        #region CyriRel.DebugLog wrappers

        /// <summary>
        /// Every trace goes to the device log channel with the class name as prefix.
        /// </summary>
        protected virtual void Trace(uint level, string message)
        {
            DebugLog.Trace(DebugLog.GalrozaDeviceUser, level, "PinnacleDevice: " + message);
        }

        protected virtual void TraceEvent(string message)
        {
            this.Trace(DebugLog.EventLevel, message);
        }

        /// <summary>
        /// Error traces are marked with " (!) " after the prefix.
        /// </summary>
        protected virtual void TraceError(string message)
        {
            this.Trace(DebugLog.ErrorLevel, " (!) " + message);
        }
        #endregion
    }
}
