/*
 * Wraps a VoiceOverControl as a framework View and ties its record button, text fields, checkbox
 * and level slider to an IVoiceOverModel. Assigning Model moves the RecordingStopped subscription
 * to the new model, loads the stored directory and mute setting into the controls and binds the
 * slider. When the model reports a take stopped, the view asks it to accept the audio file.
 * Shutdown removes the subscription and the bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The voice-over panel: the record button starts a take (after saving the chosen folder, file
    /// name and mute option as the new defaults) or stops it; a stopped take goes onto the narrator
    /// track.
    /// </summary>
    public class VoiceOverView : View
    {
        /// <summary>
        /// Created once in the constructor and set to null by Shutdown, which is why OpenModal
        /// checks it for null.
        /// </summary>
        private VoiceOverControl _userControl;

        public VoiceOverView(IModel model)
        {
            _userControl = new VoiceOverControl();
            _userControl.DataContext = this;
            _userControl.recordButton.Click += OnRecordButtonClick;
            Model = model;
        }

        public override string ViewName
        {
            get { return "VoiceOverView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                // The outgoing model is read through base.Model before it is replaced and
                // unsubscribed, so a replaced model no longer triggers AcceptAudioFile here.
                if (VoiceOverModel != null)
                    VoiceOverModel.RecordingStopped -= OnRecordingStopped;
                base.Model = value;
                IVoiceOverModel model = VoiceOverModel;
                // A null model, or one that is not an IVoiceOverModel, leaves the controls as they
                // were.
                if (model == null)
                    return;
                model.RecordingStopped += OnRecordingStopped;
                _userControl.NewDirectoryTextBlock.Text = model.LoadSettingVoiceOverDirectory();
                _userControl.MuteAllAudioCheckBox.IsChecked = model.LoadSettingMuteAllAudioDuringRecording();
                _userControl.AudioInLevelSlider.Minimum = 0;
                _userControl.AudioInLevelSlider.Maximum = 1;
                // Two-way with a range of 0 to 1, so moving the slider writes AudioInCurrentLevel
                // back to the model as well as showing it.
                _userControl.AudioInLevelSlider.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty,
                    new Binding("AudioInCurrentLevel") { Source = model, Mode = BindingMode.TwoWay });
                SetDefaultFileName();
            }
        }

        private IVoiceOverModel VoiceOverModel
        {
            get { return base.Model as IVoiceOverModel; }
        }

        public override void CreateChildViews()
        {
        }

        /// <summary>
        /// Puts the stored default file name into the name field.
        /// </summary>
        public void SetDefaultFileName()
        {
            if (VoiceOverModel != null)
                _userControl.NewFileNameTextBlock.Text = VoiceOverModel.DefaultVoiceOverFilename;
        }

        /// <summary>
        /// Shows the panel in a dialog owned by the main window until the dialog is closed (the
        /// toolbar's voice-over button). A panel that is already placed elsewhere is left there.
        /// </summary>
        public void OpenModal()
        {
            // The control is null after Shutdown, and a non-null Parent means it is already
            // hosted; a WPF element can have only one parent.
            if (_userControl == null || _userControl.Parent != null)
                return;
            BraverenWindow window = new BraverenWindow();
            window.Owner = Application.Current != null ? Application.Current.MainWindow : null;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.Content = _userControl;
            // ShowDialog blocks until the dialog closes; clearing Content afterwards detaches the
            // control so a later call can host it again.
            window.ShowDialog();
            window.Content = null;
        }

        private void OnRecordButtonClick(object sender, RoutedEventArgs e)
        {
            IVoiceOverModel model = VoiceOverModel;
            if (model == null)
                return;
            // Preroll is checked before IsRecording, so a click during preroll resets rather than
            // stops.
            if (model.IsPrerollState)
            {
                model.Reset();
                return;
            }
            if (model.IsRecording)
            {
                model.StopRecord();
                return;
            }

            string directory = _userControl.NewDirectoryTextBlock.Text;
            string filename = _userControl.NewFileNameTextBlock.Text;
            bool mute = _userControl.MuteAllAudioCheckBox.IsChecked == true;
            try
            {
                // Settings are saved before StartRecord, so they are kept as defaults even if
                // starting then throws VoiceOverException.
                model.SaveSettings(directory, filename, mute);
                model.StartRecord(directory, filename, mute);
            }
            catch (VoiceOverException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void OnRecordingStopped(object sender, EventArgs e)
        {
            try
            {
                // A VoiceOverException from accepting the file is shown to the user instead of
                // reaching whoever raised RecordingStopped.
                VoiceOverModel.AcceptAudioFile();
            }
            catch (VoiceOverException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void Shutdown()
        {
            if (VoiceOverModel != null)
                VoiceOverModel.RecordingStopped -= OnRecordingStopped;
            if (_userControl != null)
            {
                BindingOperations.ClearAllBindings(_userControl.AudioInLevelSlider);
                _userControl.DataContext = null;
                _userControl = null;
            }
            base.Shutdown();
        }
    }
}
