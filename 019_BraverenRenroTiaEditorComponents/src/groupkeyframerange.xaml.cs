/*
 * Lets the user drag either edge of a selected keyframe group to move its start or change its
 * length. DragStarted records which edge is moving, the starting mouse point, the model's group
 * start and duration, and the model-supplied drag limits. Each DragDelta previews through DealDrag
 * with simulate true, and DragCompleted commits with simulate false.
 * MotionAttributesKeyframeGroupView creates the control and sets itself as its DataContext, so the
 * control reaches the model through view.Model. Two converters turn widths and times into the
 * bar's width and left margin.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class GroupKeyframeRange : UserControl,IMotionAttributesKeyframeGroupRange
    {
        /// <summary>
        /// Limits on the time offset, filled by the model for the edge being dragged and applied as
        /// a clamp in DealDrag.
        /// </summary>
        private double _minDrag;
        private double _maxDrag;
        private bool _isDragLeft;
        private Point _lastPoint;
        /// <summary>
        /// Group start and duration at drag start. Every DealDrag works from these and from the
        /// total offset since _lastPoint, not from the previous step, so repeated deltas do not
        /// pile up.
        /// </summary>
        double _startStart;
        double _startDuration;

        public GroupKeyframeRange()
        {
            InitializeComponent();
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            var t = sender as Thumb;
            var keyframeKroupView = DataContext as MotionAttributesKeyframeGroupView;
            if(keyframeKroupView == null || t == null)
                return;
            // Only a Tag of "left" means the left edge; any other Tag is treated as the right
            // edge.
            _isDragLeft = t.Tag as string == "left";
            _lastPoint = Mouse.GetPosition(rootGrid);
            _startStart = (keyframeKroupView.Model as MotionAttributesModel).SelectGroupFromTime;
            _startDuration = (keyframeKroupView.Model as MotionAttributesModel).SelectGroupDuration;
            (keyframeKroupView.Model as MotionAttributesModel).GetKeyframesGroupTimeDragMaxValue(ref _minDrag,ref _maxDrag,_isDragLeft);
            t.CaptureMouse();
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point p = Mouse.GetPosition(rootGrid);
            DealDrag(p, true);
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Point p = Mouse.GetPosition(rootGrid);
            DealDrag(p, false);
            var thumb = sender as Thumb;
            thumb?.ReleaseMouseCapture();
        }
        

        private void DealDrag(Point pt, bool simulate)
        {
            var keyframeKroupView = DataContext as MotionAttributesKeyframeGroupView;
            var model = keyframeKroupView == null ? null : keyframeKroupView.Model as MotionAttributesModel;
            if (model == null)
                return;
            double pixelOffset = pt.X - _lastPoint.X;
            // The VisibleStartTime terms cancel, so x is the pixel offset times VisibleTimespan
            // over the grid width. With a width of 500, a timespan of 10 and an offset of 50, x is
            // 1.0.
            double x = model.VisibleStartTime + pixelOffset * model.VisibleTimespan / rootGrid.ActualWidth - model.VisibleStartTime;
            double frameLength = model.FrameLength;
            double newStart = _startStart;
            double newDuration = _startDuration;
            // The offset is clamped to the model's limits first, then snapped to whole frames.
            x = Math.Max(_minDrag, Math.Min(_maxDrag, x));
            x = (double)new Braveren.TaltaNia.MTime(x).Align(frameLength);
            // The left edge shifts the start and shortens the duration by the same amount, so the
            // end stays fixed. For example, start 2 and duration 3 with x 0.5 give start 2.5 and
            // duration 2.5, and the end is still 5. The right edge changes only the duration.
            if (_isDragLeft)
            {
                newStart += x;
                newDuration -= x;
            }
            else
            {
                newDuration += x;
            }
            // Both the new and the original start and duration go to the model, each start made
            // relative to RecIn.
            model.ModifyKeyframesGroupTime(newStart - model.RecIn, newDuration,_startStart - model.RecIn,_startDuration, simulate);
        }
    }

    /// <summary>
    /// A view wrapper whose UIElement is a single GroupKeyframeRange bound back to this view.
    /// </summary>
    public class MotionAttributesKeyframeGroupView : Braveren.AppFramework.WPF.View, Braveren.AppFramework.IPublicInterface
    {
        private GroupKeyframeRange _keyframeGroupControl;
        public MotionAttributesKeyframeGroupView()
        {
            _keyframeGroupControl = new GroupKeyframeRange();
            _keyframeGroupControl.DataContext = this;
        }

        public string Description => "Motion Keyframes Group";

        public override string ViewName => "MotionAttributesKeyframeGroupView";

        public override FrameworkElement UIElement => _keyframeGroupControl;
    }

    public class GroupKeyframeWidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// The inputs are the control width, the full time and a time span. The result is the span
        /// scaled to pixels, plus 10. With 400, 20 and 5 the result is 110. A full time of 0 gives
        /// 0.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(values == null || values.Length != 3 || !(values[0] is double && values[1] is double && values[2] is double))
            {
                return null;
            }
            
            double fullControlWidth  = (double)values[0];
            double fullTime  = (double)values[1];
            double offsetTime = (double)values[2];
            if(fullTime == 0)
            {
                return 0;
            }

            return (fullControlWidth * offsetTime / fullTime) + 10;
        }

        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { "", (value is GridLength ? ((GridLength)value).Value : 0) };
        }
    }

    public class GroupKeyframeMarginConverter : IMultiValueConverter
    {
        /// <summary>
        /// The left margin is the pixel distance between leftTime and rightTime, minus 5. With 400,
        /// 20, 4 and 6 the margin is 35. A wrong input or a full time of 0 gives a zero Thickness.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(values == null || values.Length != 4 || !(values[0] is double && values[1] is double && values[2] is double && values[3] is double))
            {
                return new Thickness();
            }
            
            double fullControlWidth  = (double)values[0];
            double fullTime  = (double)values[1];
            double leftTime = (double)values[2];
            double rightTime = (double)values[3];
            if(fullTime == 0)
            {
                return new Thickness();
            }

            return new Thickness(fullControlWidth * (rightTime - leftTime)/fullTime - 5,0,0,0);
        }
        
        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { "", (value is GridLength ? ((GridLength)value).Value : 0) };
        }
    }
}
