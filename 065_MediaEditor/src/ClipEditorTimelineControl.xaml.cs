/*
 * Code-behind for the clip editor timeline control, turning button clicks, mouse presses and a
 * mark in/out callback into calls or flag changes on the ClipEditorAVModel reached through
 * View._FCModel. The owning ClipEditorTimelineView creates this control, sets View to itself in
 * Initialize and sets it back to null in Shutdown. No handler checks View or its model for null,
 * so they depend on that wiring being in place. Toggle handlers read a model flag and write back
 * its negation, so each click alternates the state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for ClipEditorTimeline.xaml
    /// </summary>
    public partial class ClipEditorTimelineControl : UserControl
    {
        /// <summary>
        /// Back-reference to the owning view. Every handler reaches the model through that view's
        /// public _FCModel field.
        /// </summary>
        public ClipEditorTimelineView View
        {
            get { return (ClipEditorTimelineView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ClipEditorTimelineView), typeof(ClipEditorTimelineControl), new FrameworkPropertyMetadata(null));

        public ClipEditorTimelineControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Switches between video and audio mode by passing the negation of the current bVideoMode.
        /// </summary>
        private void SwitchMode(object sender, RoutedEventArgs e)
        {
            View._FCModel.SwitchMode(!View._FCModel.bVideoMode);
        }

        public bool ShowTransitionsRuler()
        {
            return View._FCModel.IsTransitionInOrOutMode;
        }

        private void SetMarkIn(object sender, RoutedEventArgs e)
        {
            // The current playhead Position becomes the in point and MTime.Unassigned is passed
            // for the out point, so only the in point is supplied.
            View._FCModel.SetClipInOutImpl(View._FCModel.Position, MTime.Unassigned, false);
        }
        private void SetMarkOut(object sender, RoutedEventArgs e)
        {
            View._FCModel.SetClipInOutImpl(MTime.Unassigned, View._FCModel.Position, false);
        }

        private void ClearMarkInOut(object sender, RoutedEventArgs e)
        {
            // Passes the clip's own StartPos and EndPos as in and out, so the marks span the whole
            // clip range again.
            View._FCModel.SetClipInOutImpl(View._FCModel.StartPos, View._FCModel.EndPos, false);
        }

        private void SetMarker(object sender, RoutedEventArgs e)
        {
            View._FCModel.AddMarker();
        }

        private void ToggleMarkerPanel(object sender, RoutedEventArgs e)
        {
            View._FCModel.Markers.Properties.IsListPanelActivated = !View._FCModel.Markers.Properties.IsListPanelActivated;
        }
        private void DeleteMarker(object sender, RoutedEventArgs e)
        {
            View._FCModel.DeleteMarker();
        }

        private void OnScenesSplitClick(object sender, RoutedEventArgs e)
        {
            View._FCModel.SplitScene();
        }

        private void OnToggleHidingScenesClick(object sender, RoutedEventArgs e)
        {
            View._FCModel.ToggleHidingScenes();
        }

        private void OnRehideClick(object sender, RoutedEventArgs e)
        {
            View._FCModel.RehideScenes();
        }

        private void ToggleScenes(object sender, RoutedEventArgs e)
        {
            View._FCModel.ToggleScenes();
        }

        private void OnScenesClipsClick(object sender, RoutedEventArgs e)
        {
        }
      
        private void ToVideo(object sender, RoutedEventArgs e)
        {
            // Unlike SwitchMode, this calls the model only when the mode would actually change, so
            // clicking the video button while already in video mode does nothing.
            if (!View._FCModel.bVideoMode)
            {
                View._FCModel.SwitchMode(true);
            }
        }

        private void ToAudio(object sender, RoutedEventArgs e)
        {
            if (View._FCModel.bVideoMode)
            {
                View._FCModel.SwitchMode(false);
            }
        }

        private void RT_DR_Switch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            View._FCModel.ShowDuration = !View._FCModel.ShowDuration;
        }

        private void AudioMeter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            View._FCModel.ShowChannelMixer = !View._FCModel.ShowChannelMixer;
        }

        private void MarkInOut_SetMarkInOut(double arg1, double arg2, bool arg3)
        {
            // A NaN argument stands for an unset mark and becomes MTime.Unassigned. Any other
            // value is wrapped in a new MTime, and both kinds of result are cast back to double
            // for SetMarkInOut. For example, (NaN, 12.5, true) sends Unassigned as the in point
            // and MTime(12.5) as the out point.
            View._FCModel.SetMarkInOut((double)(double.IsNaN(arg1) ? MTime.Unassigned : new MTime(arg1)), (double)(double.IsNaN(arg2) ? MTime.Unassigned : new MTime(arg2)), arg3);
        }
    }
}
