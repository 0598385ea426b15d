/*
 * Turns mouse drags on the transTimeline element into transition edits. The three press handlers
 * store which part was pressed (body, left edge, right edge), capture the mouse, remember the
 * press point and pause the model's time refresh. Each move sends a simulated change. Release
 * sends a final change, frees the mouse and resumes refresh. Every edit goes to the
 * TimelineMediaEditorModel found in DataContext, and the handlers skip model calls when
 * DataContext holds another type. Panel callbacks update the fades, and a radio button sets the
 * overlap option in the project settings.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.TaltaNia;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Interaction logic for TimelineTransitionEditControl.xaml
    /// </summary>
    public partial class TimelineTransitionEditControl : UserControl
    {
        /// <summary>
        /// The drag kind decides the model call: thumb goes to DealDragCurTransition, and left and
        /// right go to DealAdjustTransition.
        /// </summary>
        private enum DragType
        {
            thumb,
            left,
            right,
        }

        /// <summary>
        /// Set by the press handlers and cleared on release. The move and release handlers do
        /// nothing while it is false.
        /// </summary>
        private bool _isDrag;

        /// <summary>
        /// Set only when a button is pressed and not during moves, so each delta in DealDrag is
        /// measured from the press point, not from the previous move.
        /// </summary>
        private Point _lastPt;

        private DragType _dragType;

        public TimelineTransitionEditControl()
        {
            InitializeComponent();
        }

        #region event handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The panel's new duration is cast to MTime and given to UpdateFadeOut; TimeChange and
        /// Element are not used.
        /// </summary>
        private void TimelinePanelDurationChanged(TimelineItem Element, double TimeChange, double NewDuration, bool SimulateOn)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }

            model.UpdateFadeOut((MTime)NewDuration, SimulateOn);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Element"></param>
        /// <param name="TimeChange"></param>
        /// <param name="NewStart"></param>
        /// <param name="NewDuration"></param>
        private void TimelinePanelOnStartAndDurationChanged(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }

            // Only the new start is used here, as the fade-in value; NewDuration is ignored.
            model.UpdateFadeIn((MTime)NewStart, SimulateOn);
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._dragType = DragType.thumb;
            this.transTimeline.Cursor = System.Windows.Input.Cursors.Hand;

            // Capturing on transTimeline keeps its mouse events coming while the pointer leaves
            // it. The release handler frees the capture.
            this.transTimeline.CaptureMouse();
            this._isDrag = true;
            _lastPt = e.GetPosition(this.transTimeline);

            // The drag state and capture are set before the model check, so a drag still starts
            // without a model. Only pausing the refresh needs a model.
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            model.PauseRefreshTime = true;
        }

        private void Left_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._dragType = DragType.left;
            // FindResource throws if the key is missing. A resource of another type leaves the
            // cursor unchanged.
            CursorHelper helper = this.FindResource("Skin02_TimelineCursorTrimAdjustFade") as CursorHelper;

            if (helper != null)
            {
                this.transTimeline.Cursor = helper.Cursor;
            }

            this.transTimeline.CaptureMouse();
            this._isDrag = true;
            _lastPt = e.GetPosition(this.transTimeline);

            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            model.PauseRefreshTime = true;
        }

        private void Right_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same as the left-edge handler except for the stored drag kind, which DealDrag uses
            // to decide which end is edited.
            this._dragType = DragType.right;
            CursorHelper helper = this.FindResource("Skin02_TimelineCursorTrimAdjustFade") as CursorHelper;

            if (helper != null)
            {
                this.transTimeline.Cursor = helper.Cursor;
            }

            this.transTimeline.CaptureMouse();
            this._isDrag = true;
            _lastPt = e.GetPosition(this.transTimeline);

            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            model.PauseRefreshTime = true;
        }

        private void rightGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isDrag == false)
            {
                return;
            }

            // The position is taken relative to transTimeline, the same frame as _lastPt, so the
            // two times computed in DealDrag can be compared.
            Point pt = e.GetPosition(this.transTimeline);
            DealDrag(pt, true);
        }

        private void rightGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_isDrag == false)
            {
                return;
            }

            // The flag is cleared before the final DealDrag call, which passes isSimulate false so
            // the model gets a non-simulated change.
            _isDrag = false;

            Point pt = e.GetPosition(this.transTimeline);
            DealDrag(pt, false);

            this.transTimeline.ReleaseMouseCapture();

            this.transTimeline.Cursor = System.Windows.Input.Cursors.Arrow;

            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            // The refresh resumes only when a model is present, mirroring the press handlers.
            model.PauseRefreshTime = false;
        }

        private void DealDrag(Point pt, bool isSimulate)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }

            // Both X values are mapped through GetTimeFromX with the current ActualWidth, and
            // delta is their difference in time.
            double lastTime = this.transTimeline.GetTimeFromX(_lastPt.X, this.transTimeline.ActualWidth);
            double nowTime = this.transTimeline.GetTimeFromX(pt.X, this.transTimeline.ActualWidth);
            double delta = nowTime - lastTime;

            // && binds tighter than ||, so this is true when editing the trans-in with the left
            // edge or the trans-out with the right edge. For example, trans-in with the right edge
            // gives false.
            bool isThisEnd = model.IsEditTransIn && (_dragType == DragType.left) || (!model.IsEditTransIn && (_dragType == DragType.right));

            switch (_dragType)
            {
                // A body drag passes only the delta; the edge flags are not used for it.
                case DragType.thumb:
                    model.DealDragCurTransition(delta, isSimulate);
                    return;
                case DragType.left:
                case DragType.right:
                    model.DealAdjustTransition(isThisEnd, model.IsEditTransIn, delta, isSimulate);
                    break;
            }
        }

        #endregion

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
            {
                return;
            }

            // The option is set only when the settings model is found. Clicking the radio named
            // "OverlapRadioButton" sets it true, and any other radio sets it false. The editor
            // model is then notified.
            IProjectSettingsInspectorControlPanelModel ClipIfConrolModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            if (ClipIfConrolModel != null)
            {
                ClipIfConrolModel.IsOverLapOrMaintainTimeline = radioButton.Name == "OverlapRadioButton";
                model.NotifyIsOverlapChanged();
            }
        }
    }
}
