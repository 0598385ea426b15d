/*
 * Two toggle buttons that pick the picture-in-picture edit mode and keep CurEditMode in step with
 * them. A click sets the mode from the clicked button's new checked state. The property-changed
 * callback then rechecks both buttons, so at most one stays checked. EnableToSwicth enables or
 * disables both buttons together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Switches the picture-in-picture edit mode of the preview: one toggle for scaling and one
    /// for cropping the picture. Pressing the active toggle again leaves that mode (None). The
    /// toggles only work while EnableToSwicth is set.
    /// </summary>
    public class PipModeSwitch : UserControl
    {
        public static readonly DependencyProperty CurEditModeProperty = DependencyProperty.Register(
            "CurEditMode", typeof(PipEditMode), typeof(PipModeSwitch),
            new FrameworkPropertyMetadata(PipEditMode.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurEditModeChanged));

        public static readonly DependencyProperty EnableToSwicthProperty = DependencyProperty.Register(
            "EnableToSwicth", typeof(bool), typeof(PipModeSwitch), new PropertyMetadata(true, OnEnableToSwicthChanged));

        private readonly ToggleButton _scaleButton = new ToggleButton();
        private readonly ToggleButton _cropButton = new ToggleButton();

        public PipModeSwitch()
        {
            // A ToggleButton flips IsChecked before Click fires, so unchecking the active button
            // sets None.
            _scaleButton.Click += delegate { CurEditMode = _scaleButton.IsChecked == true ? PipEditMode.Scale : PipEditMode.None; };
            _cropButton.Click += delegate { CurEditMode = _cropButton.IsChecked == true ? PipEditMode.Corp : PipEditMode.None; };
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(_scaleButton);
            panel.Children.Add(_cropButton);
            Content = panel;
        }

        public PipEditMode CurEditMode
        {
            get { return (PipEditMode)GetValue(CurEditModeProperty); }
            set { SetValue(CurEditModeProperty, value); }
        }

        public bool EnableToSwicth
        {
            get { return (bool)GetValue(EnableToSwicthProperty); }
            set { SetValue(EnableToSwicthProperty, value); }
        }

        /// <summary>
        /// Runs only when the value changes. The default None starts both buttons unchecked, which
        /// already matches.
        /// </summary>
        private static void OnCurEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PipModeSwitch modeSwitch = (PipModeSwitch)d;
            PipEditMode mode = (PipEditMode)e.NewValue;
            // Choosing Scale unchecks Crop and the other way round, keeping the buttons mutually
            // exclusive.
            modeSwitch._scaleButton.IsChecked = mode == PipEditMode.Scale;
            modeSwitch._cropButton.IsChecked = mode == PipEditMode.Corp;
        }

        private static void OnEnableToSwicthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PipModeSwitch modeSwitch = (PipModeSwitch)d;
            // The default true leaves the buttons enabled; only a change to false disables them.
            modeSwitch._scaleButton.IsEnabled = (bool)e.NewValue;
            modeSwitch._cropButton.IsEnabled = (bool)e.NewValue;
        }
    }
}
