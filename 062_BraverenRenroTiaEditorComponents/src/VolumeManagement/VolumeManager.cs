/*
 * Keeps a mixer's volume and mute state in step with registered volume controls, and lets
 * initialization wait until a mixer helper is supplied. Before Initialize, registered controls are
 * queued and any volume or mute access throws. Initialize attaches the helper, lets the settings
 * manager apply its startup state, and then attaches the queued controls so they start from those
 * values. Changes made through Volume or Mute are pushed to every attached control, while a change
 * raised by a control goes only to the mixer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.TaltaNia.AudioMixerServices;

namespace Braveren.RenroTia.EditorComponents.Import.VolumeManagement
{
    public class VolumeManager
    {
        #region Private data members

        private IMixerHelper _mixerHelper;
        private IVolumeSettingsManager _volumeSettingsManager;

        #endregion
        #region Public events

        public event EventHandler MuteChanged;

        #endregion
        #region Constructors

        public VolumeManager(IMixerHelper mixerHelper, IVolumeSettingsManager volumeSettingsManager)
            : this(volumeSettingsManager)
        {
            Initialize(mixerHelper);
        }

        #endregion

        #region Private data members

        /// <summary>
        /// Controls attached to the mixer and subscribed to VolumeChanged. The second list holds
        /// controls registered before Initialize and is empty once Initialize has run.
        /// </summary>
        private List<IVolumeControl> _volumeControls = new List<IVolumeControl>();
        private List<IVolumeControl> _notInitializedVolumeControls = new List<IVolumeControl>();
        #endregion

        #region Constructors

        public VolumeManager(IVolumeSettingsManager volumeSettingsManager)
        {
            _volumeSettingsManager = volumeSettingsManager;
        }

        #endregion

        #region Public properties

        private IMixerHelper MixerHelper
        {
            get
            {
                return _mixerHelper;
            }
        }

        public Boolean Initialized
        {
            get
            {
                return MixerHelper != null;
            }
        }

        public Double Volume
        {
            get
            {
                CheckInitialized();
                return MixerHelper.Volume;
            }
            set
            {
                CheckInitialized();

                // Only this setter checks the [0..1] range; SetVolumeAndMute passes its value to
                // the mixer unchecked.
                if (value < 0D || value > 1D)
                {
                    throw new ArgumentOutOfRangeException("value", value,
                        "Should have value in range [0..1]");
                }

                SetVolume(value);
                UpdateVolumeControls();
            }
        }

        public Boolean Mute
        {
            get
            {
                CheckInitialized();
                return MixerHelper.Mute;
            }
            set
            {
                CheckInitialized();
                SetMute(value);
                UpdateVolumeControls();
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Applies one control's change to the mixer without refreshing the other attached
        /// controls. Events that arrive after Shutdown are ignored instead of throwing.
        /// </summary>
        private void volumeControl_VolumeChanged(object sender, VolumeChangedEventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            SetVolumeAndMute(e.Volume, e.Mute);
        }

        #endregion

        #region Public methods for managing volume controls

        public void RegisterVolumeControl(IVolumeControl volumeControl)
        {
            if (Initialized)
            {
                IntializeVolumeControl(volumeControl);
            }
            else
            {
                _notInitializedVolumeControls.Add(volumeControl);
            }
        }

        private void IntializeVolumeControl(IVolumeControl volumeControl)
        {
            // Reads the current mixer state, so the manager must be initialized. If Initialize was
            // given a null helper, the Volume getter throws InvalidOperationException here.
            volumeControl.Volume = Volume;
            volumeControl.IsMuted = Mute;
            volumeControl.VolumeChanged += volumeControl_VolumeChanged;
            _volumeControls.Add(volumeControl);
        }

        public Boolean UnregisterVolumeControl(IVolumeControl volumeControl)
        {
            // The Contains check lets a control still attached after Shutdown, when Initialized is
            // false, be detached and unsubscribed instead of being looked up in the empty queue.
            if (Initialized || _volumeControls.Contains(volumeControl))
            {
                return DeintializeVolumeControl(volumeControl);
            }
            return _notInitializedVolumeControls.Remove(volumeControl);
        }

        private Boolean DeintializeVolumeControl(IVolumeControl volumeControl)
        {
            Boolean result = _volumeControls.Remove(volumeControl);
            if (result)
            {
                volumeControl.VolumeChanged -= volumeControl_VolumeChanged;
            }
            return result;
        }

        public void UnregisterAllVolumeControls()
        {
            _notInitializedVolumeControls.Clear();

            // ToArray takes a copy because UnregisterVolumeControl removes items from
            // _volumeControls, and changing a List<T> while enumerating it throws
            // InvalidOperationException.
            foreach (IVolumeControl volumeControl in _volumeControls.ToArray())
            {
                UnregisterVolumeControl(volumeControl);
            }
        }

        #endregion

        #region Volume changing

        public void SetVolumeAndMute(Double volume, Boolean mute)
        {
            CheckInitialized();
            SetVolume(volume);
            SetMute(mute);
        }

        private void SetVolume(Double volume)
        {
            MixerHelper.Volume = volume;
        }

        /// <summary>
        /// MuteChanged fires on every call with null event data, even when the value has not
        /// changed.
        /// </summary>
        private void SetMute(Boolean mute)
        {
            MixerHelper.Mute = mute;
            if (MuteChanged != null)
            {
                MuteChanged(this, null);
            }
        }

        private void UpdateVolumeControls()
        {
            foreach (IVolumeControl volumeControl in _volumeControls)
            {
                volumeControl.Volume = Volume;
                volumeControl.IsMuted = Mute;
            }
        }

        #endregion

        #region private helpers

        private void CheckInitialized()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("This manager is in deferred intialization state. " +
                    "You should call Initialize before operating with this manager or change process of " + 
                    "its creation");
            }
        }

        public void Initialize(IMixerHelper mixerHelper)
        {
            // Releasing first means Initialize can be called again to swap helpers, with the old
            // helper shut down and disposed.
            ReleaseMixerHelper();
            _mixerHelper = mixerHelper;

            // Runs before the queued controls are attached, so they pick up whatever volume and
            // mute the settings manager sets.
            _volumeSettingsManager.OnStartup(this);
            foreach (IVolumeControl volumeControl in _notInitializedVolumeControls)
            {
                IntializeVolumeControl(volumeControl);
            }
            _notInitializedVolumeControls.Clear();
        }

        private void ReleaseMixerHelper()
        {
            if (Initialized)
            {
                // Called while the helper is still set, so Volume and Mute can still be read
                // during the call.
                _volumeSettingsManager.OnShutdown(this);

                MixerHelper.Dispose();
                _mixerHelper = null;
            }
        }

        public void Shutdown()
        {
            ReleaseMixerHelper();
        }

        #endregion
    }
}
