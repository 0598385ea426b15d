using System;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using CyriRel;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    /// <summary>
    /// A capture device whose tape deck can be driven: play, stop, wind, and capture between a
    /// start and an end timecode. The deck is controlled while the device is active.
    /// </summary>
    public class ControllableDevice : PinnacleDevice
    {
        #region Fields

        private DeviceControl _deviceControl;

        private DeviceMode _mode = DeviceMode.Stop;

        private TimeCode _startCaptureTime = new TimeCode();

        private TimeCode _endCaptureTime = new TimeCode();

        #endregion

        #region Constructors

        internal ControllableDevice(GalrozaDeviceInfo device)
            : base(device)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// The deck was stopped.
        /// </summary>
        public event EventHandler DeviceStopped;

        #endregion

        #region Properties

        public override DeviceType Type
        {
            get { return DeviceType.Controllable; }
        }

        /// <summary>
        /// The mode the deck was last put in.
        /// </summary>
        public DeviceMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// The deck's current timecode; an empty one while the deck is not controlled.
        /// </summary>
        public TimeCode DeviceTime
        {
            get
            {
                lock (this._lockObj)
                {
                    return _deviceControl != null ? _deviceControl.Timecode : new TimeCode();
                }
            }
        }

        /// <summary>
        /// Where a controlled capture starts; empty for the current position.
        /// </summary>
        public TimeCode StartCaptureTime
        {
            get { return _startCaptureTime; }
            set { _startCaptureTime = value ?? new TimeCode(); }
        }

        /// <summary>
        /// Where a controlled capture ends; empty for no end.
        /// </summary>
        public TimeCode EndCaptureTime
        {
            get { return _endCaptureTime; }
            set { _endCaptureTime = value ?? new TimeCode(); }
        }

        /// <summary>
        /// Which of the capture times are set: Manual with none, Unknown while the deck cannot be
        /// controlled.
        /// </summary>
        public DurationCaptureType DurationType
        {
            get
            {
                if (_deviceControl == null)
                {
                    return DurationCaptureType.Unknown;
                }
                DurationCaptureType type = DurationCaptureType.Manual;
                if (!_startCaptureTime.IsEmpty)
                {
                    type |= DurationCaptureType.Started;
                }
                if (!_endCaptureTime.IsEmpty)
                {
                    type |= DurationCaptureType.Ended;
                }
                return type;
            }
        }

        /// <summary>
        /// True when the device runs as a camera rather than as a tape player.
        /// </summary>
        public bool IsCameraMode
        {
            get
            {
                lock (this._lockObj)
                {
                    return this.PinnacleCaptureControl != null && this.PinnacleCaptureControl.IsCameraMode;
                }
            }
        }

        #endregion

        #region Public methods

        public override void Activate()
        {
            base.Activate();
            lock (this._lockObj)
            {
                if (this._isActivated && _deviceControl == null)
                {
                    _deviceControl = this.PinnacleCaptureControl.GetDeviceControl();
                    if (_deviceControl == null)
                    {
                        TraceError("Can't create Device Control.\n");
                    }
                }
            }
        }

        public override void Deactivate()
        {
            lock (this._lockObj)
            {
                if (_deviceControl != null)
                {
                    _deviceControl.Dispose();
                    _deviceControl = null;
                }
            }
            base.Deactivate();
        }

        public void DevicePlay()
        {
            SetMode(DeviceMode.Play);
        }

        public void DeviceFastForward()
        {
            SetMode(DeviceMode.FastForward);
        }

        public void DeviceFastRewind()
        {
            SetMode(DeviceMode.FastRewind);
        }

        /// <summary>
        /// Stops the deck and raises DeviceStopped.
        /// </summary>
        public void DeviceStop()
        {
            SetMode(DeviceMode.Stop);
            if (DeviceStopped != null)
            {
                DeviceStopped(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the capture at the deck's position; with an end time set, the capture lasts until
        /// that time.
        /// </summary>
        public bool StartCaptureDuration()
        {
            if (!_endCaptureTime.IsEmpty)
            {
                TimeCode from = _startCaptureTime.IsEmpty ? DeviceTime : _startCaptureTime;
                this.Duration = _endCaptureTime - from;
            }
            else
            {
                this.Duration = null;
            }
            return StartCapture();
        }

        #endregion

        #region Protected methods

        protected override CaptureDeviceType GetCaptureType()
        {
            return CaptureDeviceType.DVHDV;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Play and stop use the deck's own commands; other modes are set directly.
        /// </summary>
        private void SetMode(DeviceMode mode)
        {
            lock (this._lockObj)
            {
                if (_deviceControl == null)
                {
                    TraceError("Device is not controlled.\n");
                    return;
                }
                bool success = true;
                if (mode == DeviceMode.Play)
                {
                    success = _deviceControl.Play();
                }
                else if (mode == DeviceMode.Stop)
                {
                    success = _deviceControl.Stop();
                }
                else
                {
                    _deviceControl.Mode = (int)mode;
                }
                if (success)
                {
                    _mode = mode;
                }
            }
        }

        #endregion
    }
}
