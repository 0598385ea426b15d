/*
 * Webcam variant of PinnacleDevice that manages capture quality and resolution on the base's
 * capture control. Quality and Resolution get a default on first read, and every change goes
 * through SetQuality or SetResolution. Both take the base's _lockObj and store the value, but push
 * sizes and framerates to _captureControl only when one exists. Deactivate forgets the quality,
 * and SetProfile reapplies the stored resolution after the base has applied the profile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using CyriRel;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class WebcamDevice : PinnacleDevice
    {
        // ---------------------------
        #region Data Members
        //----------------------------

        private Quality _quality;

        #endregion // End of Data members



        // ---------------------------
        #region INamed
        // ---------------------------

        internal WebcamDevice(GalrozaDeviceInfo device)
            : base(device)
        {}

        public override DeviceType Type
        {
            get { return DeviceType.WebCamDevice; }
        }

        public override bool IsSignalDetected
        {
            // A webcam is always treated as delivering a signal.
            get { return true; }
        }

        /// <summary>
        /// Getter setter for Quality
        /// </summary>
        public Quality Quality
        {
            get
            {
                // The first read picks a default: 640x480 at the first listed framerate when grab
                // frame is enabled, otherwise 320x240 at the highest framerate, pushed to the
                // control only if one exists.
                if (_quality == null)
                    SetQuality(GetInitialQuality());
                return _quality;
            }
            set { SetQuality(value); }
        }

        /// <summary>
        /// Getter setter for resolution
        /// </summary>
        public Resolution Resolution
        {
            get
            {
                if (_resolution == null)
                {
                    // Defaults to 320x240 when nothing has been set.
                    SetResolution(new Resolution(320, 240));
                }
                return _resolution;
            }
            set { SetResolution(value); }
        }

        public bool UseQualitySwitch
        {
            get { return true; }
        }

        #endregion // End of INamed Members



        // -----------------------
        #region IDevice
        // -----------------------

        public override void Deactivate()
        {
            base.Deactivate();
            // Clearing the field makes the next Quality read pick the initial quality again.
            _quality = null;
        }

        public override void SetProfile(CaptureProfile profile)
        {
            base.SetProfile(profile);
            // Pushes the stored resolution onto the capture control after the base has changed the
            // profile; does nothing while no resolution is stored.
            SetResolution(_resolution);
        }

        #endregion //End of IDevice



        // ------------------------------
        #region Private Methodes
        // ------------------------------

        private void SetQuality(Quality quality)
        {
            lock (_lockObj)
            {
                // UseQualitySwitch is always true, so these branches depend only on the capture
                // control existing; other Quality values change nothing on the control but are
                // still stored.
                if (quality == Quality.FillSize
                    && UseQualitySwitch
                    && _captureControl != null)
                {
                    _captureControl.CaptureSize = GetFullSize();
                    _captureControl.Framerate = GetAverageFramerate();
                }

                if (quality == Quality.QuarterSize
                    && UseQualitySwitch
                    && _captureControl != null)
                {
                    _captureControl.CaptureSize = GetQuarterSize();
                    _captureControl.Framerate = GetMaxFramerate();
                }
                _quality = quality;
            }
        }

        private void SetResolution(Resolution resolution)
        {
            lock (_lockObj)
            {
                // A null resolution is ignored and leaves the previous value in place.
                if (resolution != null)
                {
                    // The resolution is stored even when no capture control exists yet.
                    if (_captureControl != null)
                        _captureControl.CaptureSize = resolution.Size();
                    _resolution = resolution;
                }
            }
        }

        private Quality GetInitialQuality()
        {
            if (IsGrabFrameEnabled)
                return Quality.FillSize;

            return Quality.QuarterSize;
        }

        private System.Windows.Size GetFullSize()
        {
            return new System.Windows.Size(640, 480);
        }

        private System.Windows.Size GetQuarterSize()
        {
            return new System.Windows.Size(320, 240);
        }

        private int GetMaxFramerate()
        {
            // Returns 0 for an empty list; for rates [15, 30, 25] it returns 30.
            List<int> fr = _captureControl.GetCaptureFramerates();
            int max = 0;
            foreach (int f in fr)
            {
                if (f > max)
                    max = f;
            }
            return max;
        }

        private int GetAverageFramerate()
        {
            // Takes the first rate the control lists; an empty list throws.
            return _captureControl.GetCaptureFramerates()[0];
        }

        #endregion // End of Private Methodes
    }
}
