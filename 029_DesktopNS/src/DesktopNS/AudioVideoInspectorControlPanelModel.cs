/*
 * Backs the audio and video page of the control panel with a property bag holding a header, a
 * description and a trigger whose value is the friendly name of the default audio input device.
 * The constructor builds the fixed entries and publishes the model. OnActivate adds the trigger
 * again on every activation, and CancelChanges removes it. Firing the trigger starts the Windows
 * sound control panel through rundll32 in one reused Process, and _bProcessStarted keeps a second
 * copy from starting. When that process exits, the trigger value is reread from the mixer, and
 * OnClose kills a panel that is still running.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Desktop;
using CyriRel;
using AudioMixer;
using DebugLog = CyriRel.DebugLog;

namespace DesktopNS
{

    internal class AudioVideoInspectorControlPanelModel : InspectorControlPanelModel,
                                                         IAudioVideoInspectorControlPanelModel,
                                                         IPublicInterface
    {
        #region public Guid Id
        /// <summary>
        /// Returns the static _guid, so every instance reports the same Id.
        /// </summary>
        public override Guid Id { get { return _guid; } }
        #endregion public Guid Id

        #region inherited from InspectorControlPanelModel

        #region public override void OnActivate()
        /// <summary>
        /// Removes any trigger left from an earlier activation before adding a new one, so the bag
        /// holds at most one entry under _showWindowsAudioControlPanelId and its value is read from
        /// the mixer again. The same translated text is passed for both text arguments, and
        /// OnShowWindowsAudioControlPanel is the callback run when the trigger fires.
        /// </summary>
        public override void OnActivate()
        {
            ValuePropertyBag pbag = PropertyBag;

            ValuePropertyTrigger pt = (ValuePropertyTrigger)pbag.GetProperty(_showWindowsAudioControlPanelId);

            if (pt != null)
            {
                pbag.RemoveProperty(pt);
            }

            string desc = StringTranslator.GetString("Desktop.AudioVideo.ShowWindowsAudioControlPanel");

            pt = new ValuePropertyTrigger(_showWindowsAudioControlPanelId,
                                                        desc,
                                                        desc,
                                                        GetAudioRecordingDeviceName(),
                                                        true,
                                                        true,
                                                        false,
                                                        null,
                                                        OnShowWindowsAudioControlPanel);
            pbag.Add(pt);
        }
        #endregion public override void OnActivate()

        #region public override void OnClose(bool apply)
        /// <summary>
        /// The apply flag is not used, so a panel that is still running is killed in either case.
        /// Exited is unsubscribed before the kill so that OnProcessExited does not run for it. The
        /// flag is cleared so a later trigger can start the panel again.
        /// </summary>
        public override void OnClose(bool apply)
        {
            if (_bProcessStarted && !_process.HasExited)
            {
                _process.Exited -= OnProcessExited;
                _bProcessStarted = false;
                _process.Kill();
            }
        }
        #endregion public override void OnClose(bool apply)

        #region public override bool CancelChanges()
        /// <summary>
        /// Drops the trigger before the base handling runs; the next OnActivate adds it back.
        /// </summary>
        public override bool CancelChanges()
        {
            ValuePropertyBag pbag = PropertyBag;

            ValuePropertyTrigger pt = (ValuePropertyTrigger)pbag.GetProperty(_showWindowsAudioControlPanelId);

            if (pt != null)
            {
                pbag.RemoveProperty(pt);
            }

            return base.CancelChanges();
        }
        #endregion public override bool CancelChanges()

        #endregion inherited from InspectorControlPanelModel

        #region public void ShowWindowsAudioControlPanel()

        /// <summary>
        /// Starts the sound applet mmsys.cpl through rundll32, and only the last number in the
        /// argument string depends on the Windows version. EnableRaisingEvents must be set before
        /// Start or Exited never fires, and that handler is what clears _bProcessStarted. Launch
        /// failures of the four caught kinds are logged and leave the flag false, so the trigger
        /// can try again.
        /// </summary>
        public void ShowWindowsAudioControlPanel()
        {
            try
            {
                _process.StartInfo.FileName = "rundll32.exe";
                // default for XP and 7 : 2
                string sArg = "shell32.dll,Control_RunDLL mmsys.cpl,@0,2";

                if (OSVersionUtil.IsWindowsVistaOrBetter)
                {
                    // Set sound control mode (isVista):1 (single major tab)
                    sArg = "shell32.dll,Control_RunDLL mmsys.cpl,@0,1";
                }
                _process.StartInfo.Arguments = sArg;
                _process.EnableRaisingEvents = true;
                _process.Exited += OnProcessExited;
                _process.Start();
                _bProcessStarted = true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                LogException(ex);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                LogException(ex);
            }
            catch (InvalidOperationException ex)
            {
                LogException(ex);
            }
        }
        #endregion public void ShowWindowsAudioControlPanel()

        #region private void OnShowWindowsAudioControlPanel(ValuePropertyBase sender, string propertyname)

        /// <summary>
        /// Trigger callback; while a panel started here is still running, further trigger clicks
        /// are ignored.
        /// </summary>
        private void OnShowWindowsAudioControlPanel(ValuePropertyBase sender, string propertyname)
        {
            if (!_bProcessStarted)
            {
                ShowWindowsAudioControlPanel();
            }
        }
        #endregion private void OnShowWindowsAudioControlPanel(ValuePropertyBase sender, string propertyname)

        #region private void OnProcessExited(object sender, EventArgs e)

        /// <summary>
        /// Runs when the started panel closes. The default recording device may have been changed
        /// there, so the trigger value is reread, and then the flag is cleared to allow a new
        /// launch.
        /// </summary>
        private void OnProcessExited(object sender, EventArgs e)
        {
            ValuePropertyTrigger t = (ValuePropertyTrigger)PropertyBag.GetProperty(_showWindowsAudioControlPanelId);

            if (t != null)
            {
                t.Value = GetAudioRecordingDeviceName();
            }

            _bProcessStarted = false;
        }
        #endregion private void OnProcessExited(object sender, EventArgs e)

        #region private string GetAudioRecordingDeviceName()

        /// <summary>
        /// Opens the input mixer and turns its device's mixer name into a friendly name.
        /// _deviceName is cleared first and set only on success. After a null device detail or a
        /// MixerException the field therefore stays empty, while the method returns the translated
        /// no-device text.
        /// </summary>
        private string GetAudioRecordingDeviceName()
        {
            _deviceName = string.Empty;

            try
            {
                MixerType mixerType = MixerType.Input;

                Mixer mixer = new Mixer(mixerType);

                MixerDetail mixerDetail = mixer.DeviceDetail;

                if (mixerDetail == null)
                {
                    // This time log is outpu because may be dangerous.
                    // Normally, audio in always have the device defined by windows
                    string logString = string.Format(("Device detail is null for default audio in defined by windows"));
                    DebugLog.Trace(LogCategory,
                                   LogSeverity,
                                   logString);
                }
                else
                {
                    _deviceName = CyriRel.AudioControl.GetAudioSourceFriendlyName(mixerDetail.MixerName);

                    return _deviceName;
                }
            }
            catch (MixerException ex)
            {
                LogException(ex);
            }
            return StringTranslator.GetString("Desktop.InputDevice.NoDevice");
        }
        #endregion private string GetAudioRecordingDeviceName()

        #region private static void LogException(Exception ex)

        /// <summary>
        /// Writes one multi-line trace entry: a separator, then the exception type's full name, its
        /// message and its stack trace, each on its own line, then a closing separator. {0} is
        /// Environment.NewLine.
        /// </summary>
        private static void LogException(Exception ex)
        {
            string logString = string.Format(
                                      ("=====================" + 
                                       "{0}Exception occured" +
                                       "{0}Type: {1}" +
                                       "{0}Message: {2}" +
                                       "{0}StackTrace:" +
                                       "{0}{3}" +
                                       "{0}=====================" +
                                       "{0}"),
                                       Environment.NewLine,
                                       ex.GetType().FullName,
                                       ex.Message,
                                       ex.StackTrace);
            DebugLog.Trace(LogCategory,
                           LogSeverity,
                           logString);
        }
        #endregion private static void LogException(Exception ex)

        #region IAudioVideoInspectorControlPanelModel

        #region public string VoiceOverInput
        /// <summary>
        /// The getter calls GetAudioRecordingDeviceName only for its effect on _deviceName and
        /// returns that field. With no device it returns an empty string, not the no-device text. A
        /// value set here is replaced on the next get.
        /// </summary>
        public string VoiceOverInput
        {
            get
            {
                GetAudioRecordingDeviceName();
                return _deviceName;
            }
            set { _deviceName = value; }
        }
        #endregion public string VoiceOverInput

        #region public string Description
        public string Description { get { return "Audio&Video Settings of ControlPanel"; } }
        #endregion

        #endregion IAudioVideoInspectorControlPanelModel

        #region private Fields

        /// <summary>
        /// Category and severity passed with every DebugLog.Trace call in this class.
        /// </summary>
        private const uint LogCategory = 912;
        private const uint LogSeverity = 0;

        /// <summary>
        /// Fixed identity returned by Id.
        /// </summary>
        private static readonly Guid _guid = new Guid("{8E6AB372-C1D6-49C0-9515-50FC742F7D4E}");
        /// <summary>
        /// Keys of the header label and description entries that the constructor adds.
        /// </summary>
        private static string ValuePropertyHeaderId = "ValuePropertyHeader";
        private static string ValuePropertyTextId = "ValuePropertyText";
        /// <summary>
        /// One process object reused for every launch of the sound panel;
        /// ShowWindowsAudioControlPanel, OnClose and OnProcessExited all act on it.
        /// </summary>
        readonly Process _process = new Process();

        private string _deviceName = string.Empty;
        /// <summary>
        /// True from a successful Start until the process exits or OnClose kills it.
        /// </summary>
        private bool _bProcessStarted = false;
        #endregion

        #region private static readonly string _showWindowsAudioControlPanelId

        /// <summary>
        /// Key used to find, remove and add the trigger in the property bag.
        /// </summary>
        private static readonly string _showWindowsAudioControlPanelId = "ShowWindowsAudioControlPanel";

        #endregion private static readonly string _showWindowsAudioControlPanelId

        #region public AudioVideoInspectorControlPanelModel()

        /// <summary>
        /// Creates the bag named AudioVideo with only the header label and the translated
        /// description; OnActivate adds the trigger later. Each entry carries the
        /// assembly-qualified name of an inspector item type.
        /// </summary>
        public AudioVideoInspectorControlPanelModel()
        {
            ValuePropertyBag pbag = new ValuePropertyBag("AudioVideo");

            ValuePropertyNonSerializableLabel transferHeader = (new ValuePropertyNonSerializableLabel(ValuePropertyHeaderId,
                                                                   "",
                                                                   "",
                                                                   "",
                                                                   true,
                                                                   true,
                                                                   true,
                                                                   typeof(InspectorItemLabel).AssemblyQualifiedName));

            pbag.Add(transferHeader);

            ValuePropertyNonSerializableString voiceOverInputDesc = new ValuePropertyNonSerializableString(
                                                                   ValuePropertyTextId,
                                                                   "",
                                                                   "",
                                                                   StringTranslator.GetString("Desktop.InputDevice.Description"),
                                                                   true,
                                                                   true,
                                                                   true,
                                                                   false,
                                                                   typeof(InspectorItemTextBlock).AssemblyQualifiedName,
                                                                   null);
            pbag.Add(voiceOverInputDesc);

            PropertyBag = pbag;

            // For check box click can result in showing window (audio settings)
            PublicInterface.Publish<IAudioVideoInspectorControlPanelModel>(this);
        }
        #endregion  public AudioVideoInspectorControlPanelModel()
    }
}
