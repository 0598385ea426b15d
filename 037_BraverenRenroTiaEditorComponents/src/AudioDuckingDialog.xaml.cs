using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Asks for the audio ducking settings of a timeline: how far the other tracks are lowered
    /// under the master track, how sensitive the detection of sound on the master is, the attack
    /// and decay in seconds and the shift of the start and end. The settings are kept for the
    /// program's run (the timeline stores and restores them with its project); OK hands them to
    /// the timeline that owns the sequence.
    /// </summary>
    public partial class AudioDuckingDialog : BraverenWindow
    {
        public delegate void AudioDuckingEventHandler(int DuckingLevel,
                                int Sensitivity,
                                double Attack,
                                double Decay,
                                double StartShift,
                                double EndShift,
                                uint MainTrackIndex,
                                ISequence ADSequence,
                                bool IsApplyToSelectedClips);

        public static event AudioDuckingEventHandler _OnAudioDuckingEvent;

        public static int _duckingLevel = 50;
        public static int _sensitivity = 50;
        public static double _Attack = 1;
        public static double _Decay = 1;
        public static double _StartShift = 0;
        public static double _EndShift = 0;
        public static bool _IsApplyToSelectedClips = true;

        public AudioDuckingDialog()
        {
            InitializeComponent();
            duckingLevelSlider.Value = _duckingLevel;
            sensitivitySlider.Value = _sensitivity;
            attackSlider.Value = _Attack;
            decaySlider.Value = _Decay;
            startShiftSlider.Value = _StartShift;
            endShiftSlider.Value = _EndShift;
            applyToSelectedClipsCheckBox.IsChecked = _IsApplyToSelectedClips;
        }

        /// <summary>
        /// Shows the dialog for the sequence with mainTrackIndex as the master track (counted
        /// over the tracks that are no effect tracks). The clip index is that of the clip the
        /// dialog was asked for, 0 from the timeline's own command.
        /// </summary>
        public static void RunDialog(ISequence sequence, uint mainTrackIndex, uint clipIndex)
        {
            AudioDuckingDialog dlg = new AudioDuckingDialog();
            dlg.Owner = Application.Current.MainWindow;
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            if (_OnAudioDuckingEvent != null)
            {
                _OnAudioDuckingEvent(_duckingLevel, _sensitivity, _Attack, _Decay, _StartShift, _EndShift,
                    mainTrackIndex, sequence, _IsApplyToSelectedClips);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _duckingLevel = (int)duckingLevelSlider.Value;
            _sensitivity = (int)sensitivitySlider.Value;
            _Attack = attackSlider.Value;
            _Decay = decaySlider.Value;
            _StartShift = startShiftSlider.Value;
            _EndShift = endShiftSlider.Value;
            _IsApplyToSelectedClips = applyToSelectedClipsCheckBox.IsChecked == true;
            DialogResult = true;
        }
    }
}
