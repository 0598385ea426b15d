/*
 * Code-behind for a speed editing panel whose DataContext is a SequenceModel and whose slider is
 * bound to the panel itself. Update reads the clip's stored speed into the slider and check boxes,
 * CheckEnabled sets which anchor choices are usable, and UpdateIsNotReset flags whether the
 * controls differ from their defaults. The public Apply/Set methods turn the current control state
 * into edit actions on the SequenceModel for the clip at TrackIndex and ClipIndex. They remember
 * which actions were sent as live simulations so CancelSimulations can revert them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class SpeedControlPanel : UserControl, INotifyPropertyChanged
    {
        public SpeedControlPanel()
        {
            InitializeComponent();

            // The panel's own DataContext is the SequenceModel, so the slider is pointed at the
            // panel to bind SliderSpeedMin, SliderSpeedMax and SliderSpeedValue.
            sliderSpeed.DataContext = this;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs only on becoming visible. Update goes first so the controls hold the
            // model's values, since UpdateIsNotReset and CheckEnabled both read those control
            // states.
            if (IsVisible)
            {
                Update();
                UpdateIsNotReset();
                CheckEnabled();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public Members
        public int TrackIndex
        {
            get { return (int)this.GetValue(TrackIndexProperty); }
            set { this.SetValue(TrackIndexProperty, value); }
        }
        public int ClipIndex
        {
            get { return (int)this.GetValue(ClipIndexProperty); }
            set { this.SetValue(ClipIndexProperty, value); }
        }

        /// <summary>
        /// False only when the controls match the defaults that Reset sets; it is recomputed by
        /// UpdateIsNotReset.
        /// </summary>
        public bool IsNotReset
        {
            get { return (bool)this.GetValue(IsNotResetProperty); }
            set { this.SetValue(IsNotResetProperty, value); }
        }

        public static readonly DependencyProperty TrackIndexProperty =
            DependencyProperty.Register("TrackIndex", typeof(int), typeof(SpeedControlPanel), new UIPropertyMetadata(0));
        public static readonly DependencyProperty ClipIndexProperty =
            DependencyProperty.Register("ClipIndex", typeof(int), typeof(SpeedControlPanel), new UIPropertyMetadata(0));
        public static readonly DependencyProperty IsNotResetProperty =
            DependencyProperty.Register("IsNotReset", typeof(bool), typeof(SpeedControlPanel), new UIPropertyMetadata(false));
        #endregion

        #region Slider Properties

        /// <summary>
        /// Slider percent range: 10..500 maps to speed factors 0.1 to 5.0 after the divide by 100
        /// in SetSpeed and ApplySpeedEffect.
        /// </summary>
        public double SliderSpeedMin
        {
            get { return 10; }
        }

        public double SliderSpeedMax
        {
            get { return 500; }
        }

        public double SliderSpeedValue
        {
            get { return (double)this.GetValue(SliderSpeedValueProperty); }
            set { this.SetValue(SliderSpeedValueProperty, value); }
        }

        /// <summary>
        /// The default of 100 means normal speed; each change of the value calls
        /// OnSliderSpeedValueChanged to recompute IsNotReset.
        /// </summary>
        public static readonly DependencyProperty SliderSpeedValueProperty =
           DependencyProperty.Register("SliderSpeedValue", typeof(double), typeof(SpeedControlPanel), new UIPropertyMetadata(100.0, OnSliderSpeedValueChanged));

        #endregion

        #region Private Members
        /// <summary>
        /// Null when DataContext is not a SequenceModel; the public methods check this before
        /// issuing edit actions.
        /// </summary>
        private SequenceModel SequenceModel
        {
            get
            {
                return this.DataContext as SequenceModel;
            }
        }
        private ISequence Sequence
        {
            get
            {
                return (this.SequenceModel != null) ? this.SequenceModel.Sequence : null;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Restores constant mode at 100 percent and picks keep-current-anchor when it is shown,
        /// else first frame. Unlike Reset, it leaves the reverse, smooth and hold-pitch boxes as
        /// they are.
        /// </summary>
        void resetTo100Button_Click(object sender, RoutedEventArgs e)
        {

            rbConstant.IsChecked = true;
            SliderSpeedValue = 100;

            if (rbKeepCurrentAnchor.IsVisible)
            {
                rbKeepCurrentAnchor.IsChecked = true;
            }
            else
            {
                rbFirstFrame.IsChecked = true;
            }
        }

        /// <summary>
        /// The reset button and the anchor choices (first, last and current frame, keep current
        /// anchor) are usable only in constant mode.
        /// </summary>
        private void CheckEnabled()
        {
            bresetto100.IsEnabled = rbConstant.IsChecked == true;
            rbFirstFrame.IsEnabled = rbConstant.IsChecked == true;            
            // Current frame is offered only when the scrubber is over this clip; otherwise the
            // anchor choice is forced to first frame.
            if (this.SequenceModel != null && SequenceModel.IsClipUnderScrubber((uint)TrackIndex, (uint)ClipIndex))
            {
                rbCurrentFrame.IsEnabled = rbConstant.IsChecked == true;
            }
            else
            {
                rbCurrentFrame.IsEnabled = false;
                rbFirstFrame.IsChecked = true;
            }

            // Keep-current-anchor is shown only when the clip's stored speed mode is already
            // Constant, and it is then checked after the first-frame step above.
            if (this.SequenceModel != null && Sequence.GetTrack((uint)TrackIndex).GetSpeedMode((uint)ClipIndex) == SpeedMode.Constant)
            {
                rbKeepCurrentAnchor.Visibility = Visibility.Visible;
                rbKeepCurrentAnchor.IsChecked = true;
            }
            else
                rbKeepCurrentAnchor.Visibility = Visibility.Collapsed;

            rbLastFrame.IsEnabled = rbConstant.IsChecked == true;
            rbKeepCurrentAnchor.IsEnabled = rbConstant.IsChecked == true;
        }
        private void rbConstant_Click(object sender, RoutedEventArgs e)
        {
            UpdateIsNotReset();
            CheckEnabled();
        }
        private void rbStretch_Click(object sender, RoutedEventArgs e)
        {
            UpdateIsNotReset();
            CheckEnabled();
        }
        /// <summary>
        /// Anchor and option changes affect only the reset flag, not which controls are enabled.
        /// </summary>
        private void rbFrame_Click(object sender, RoutedEventArgs e)
        {
            UpdateIsNotReset();
        }
        private void cbOptions_Click(object sender, RoutedEventArgs e)
        {
            UpdateIsNotReset();
        }
        /// <summary>
        /// Returns the time the speed change is anchored on: the scrubber time, the clip's
        /// record-in, or record-in plus duration (record-in 100 with duration 40 gives 140). With
        /// keep-current-anchor or nothing checked it returns MTime.Unassigned.
        /// </summary>
        MTime GetAnchorPosition()
        {
            if (rbCurrentFrame.IsChecked == true)
            {
                return this.SequenceModel.ScrubberTime;
            }
            else if (rbFirstFrame.IsChecked == true)
            {
                return Sequence.GetTrack((uint)TrackIndex).GetRecIn((uint)ClipIndex);
            }
            else if (rbLastFrame.IsChecked == true)
            {
                return Sequence.GetTrack((uint)TrackIndex).GetRecIn((uint)ClipIndex) + Sequence.GetTrack((uint)TrackIndex).GetDuration((uint)ClipIndex);
            }
            else
            {
                return MTime.Unassigned;
            }
        }

        #endregion

        #region Public Methods
        public void ApplySpeedEffect(EditActionType editaction)
        {
            // Any state other than constant, including stretch, is sent as keyframe mode.
            var mode = rbConstant.IsChecked == true ? SpeedMode.Constant : SpeedMode.Keyframe;

            if (this.SequenceModel != null && Sequence != null)
            {
                // Remembered so CancelSimulations knows this action was sent as a live simulation;
                // any other action type clears the flag.
                _setSpeedInSimulation = editaction == EditActionType.LiveSimulation;

                // Converts slider percent to a factor, so 250 becomes 2.5.
                double speed = SliderSpeedValue / 100.0;

                this.SequenceModel.DoEditAction(EditActions.ApplySpeedEffect, editaction,
                    new EditActionParameterApplySpeedEffect((uint)ClipIndex, (uint)TrackIndex, GetAnchorPosition(), speed, mode, cbReverse.IsChecked == true,
                    cbSmoothMotion.IsChecked == true, cbHoldPitch.IsChecked == true));
            }
        }
        public void SetSpeed(EditActionType editaction)
        {
            if (this.SequenceModel != null && Sequence != null)
            {
                // Speed is sent only in constant mode; in any other mode this call does nothing.
                if (rbConstant.IsChecked == true)
                {
                    _setSpeedInSimulation = editaction == EditActionType.LiveSimulation;

                    double speed = SliderSpeedValue / 100.0;

                    this.SequenceModel.DoEditAction(EditActions.SetSpeed, editaction,
                        new EditActionParameterSetSpeed((uint)ClipIndex, (uint)TrackIndex, speed, GetAnchorPosition()));
                }
            }
        }
        public void SetMode(EditActionType editaction)
        {
            var mode = rbConstant.IsChecked == true ? SpeedMode.Constant : SpeedMode.Keyframe;
            if (this.SequenceModel != null && Sequence != null)
            {
                _setModeInSiumation = editaction == EditActionType.LiveSimulation;

                this.SequenceModel.DoEditAction(EditActions.SetSpeedMode, editaction, new EditActionParameterSetSpeedMode((uint)ClipIndex, (uint)TrackIndex, mode));
            }
        }
        public void SetOptions(EditActionType editaction)
        {
            if (this.SequenceModel != null && Sequence != null)
            {
                _setOptionsInSimulation = editaction == EditActionType.LiveSimulation;

                this.SequenceModel.DoEditAction(EditActions.SetSpeedOptions, editaction, new EditActionParameterSetSpeedOptions(
                    (uint)ClipIndex, (uint)TrackIndex, cbReverse.IsChecked == true,
                                                cbSmoothMotion.IsChecked == true, cbHoldPitch.IsChecked == true));
            }
        }

        /// <summary>
        /// Sends CancelSimulation for each action last sent as a live simulation. Because
        /// CancelSimulation is not LiveSimulation, each of those calls that passes its guards also
        /// clears its own flag.
        /// </summary>
        public void CancelSimulations()
        {
            if (_setSpeedInSimulation)
            {
                SetSpeed(EditActionType.CancelSimulation);
            }

            if (_setModeInSiumation)
            {
                SetMode(EditActionType.CancelSimulation);
            }

            if (_setOptionsInSimulation)
            {
                SetOptions(EditActionType.CancelSimulation);
            }
        }

        /// <summary>
        /// Removes the clip's speed attribute as a normal, non-simulated edit action, using
        /// EffectCopyType.CopyAll.
        /// </summary>
        public void DeleteSpeed()
        {
            if (this.SequenceModel != null && Sequence != null)
            {
                this.SequenceModel.DoEditAction(EditActions.DeleteSpeedAttriute, EditActionType.Normal,
                    new EditActionParameterTrackClipIndex((uint)ClipIndex, (uint)TrackIndex, EffectCopyType.CopyAll));
            }
        }
        /// <summary>
        /// Puts every control back to the defaults that UpdateIsNotReset tests for: constant, 100
        /// percent, not reversed, not smooth, hold pitch on.
        /// </summary>
        public void Reset()
        {
            rbConstant.IsChecked = true;
            SliderSpeedValue = 100;
            if (rbKeepCurrentAnchor.IsVisible)
            {
                rbKeepCurrentAnchor.IsChecked = true;
            }
            else
            {
                rbFirstFrame.IsChecked = true;
            }
            cbReverse.IsChecked = false;
            cbSmoothMotion.IsChecked = false;
            cbHoldPitch.IsChecked = true;
        }

        public void UpdateIsNotReset()
        {
            // For example, constant at 100 with hold pitch unchecked still gives true.
            IsNotReset = !(rbConstant.IsChecked == true && SliderSpeedValue == 100 && cbReverse.IsChecked == false &&
                cbSmoothMotion.IsChecked == false && cbHoldPitch.IsChecked == true);
        }

        /// <summary>
        /// This dependency property callback runs when the effective value changes, so
        /// UpdateIsNotReset already reads the new SliderSpeedValue.
        /// </summary>
        private static void OnSliderSpeedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SpeedControlPanel)
                (d as SpeedControlPanel).UpdateIsNotReset();
        }

        public void Update()
        {
            // There is nothing to load without a sequence or when TrackIndex is past the last
            // track.
            if (Sequence == null)
                return;
            if (this.TrackIndex >= Sequence.GetTrackCount())
                return;

            ITrack track = (ITrack)Sequence.GetTrack((uint)TrackIndex);
            ISpeed speed = track.GetClipSpeed((uint)ClipIndex);

            // A clip without speed data shows 100. Math.Abs drops the sign, so ConstSpeed -0.5
            // shows 50; reverse is read separately from speed.Reverse.
            this.SliderSpeedValue = speed != null ? Math.Abs(speed.ConstSpeed * 100) : 100;

            this.rbStretch.IsChecked = speed != null && speed.Stretch;
            // Options are bit flags in SpeedOption, and each check box tests its own bit.
            this.cbHoldPitch.IsChecked = speed != null && (((speed.SpeedOption & SpeedOptions.HoldPitch) != 0));
            this.cbReverse.IsChecked = speed != null && speed.Reverse;
            this.cbSmoothMotion.IsChecked = speed != null && ((speed.SpeedOption & SpeedOptions.Smooth) != 0);
        }
        #endregion

        /// <summary>
        /// These flags are set by the Set/Apply methods according to whether they sent a
        /// LiveSimulation, and read by CancelSimulations; ApplySpeedEffect and SetSpeed share the
        /// speed flag.
        /// </summary>
        bool _setSpeedInSimulation;
        bool _setModeInSiumation;
        bool _setOptionsInSimulation;
    }
}
