/*
 * Lets the user drag out a horizontal range with the left mouse button on a canvas. The range
 * shows as a translucent rectangle the full height of the control, and it is stored as fractions
 * from 0 to 1 of the control's width. The press handler fixes the anchor point, and the move and
 * release handlers stretch the rectangle from it. Losing focus hides the rectangle. GetDeleteArea
 * turns the stored fractions into a time span using the FaceTrackTimelinePanelItem held in
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{   
    /// <summary>
    /// 顶点编辑时key frame刻度区域
    /// </summary>
    public class FaceTrackingKeyframePathControl : Canvas
    {
        /// <summary>
        /// Anchor of the current drag, set on press; every ResetRec call measures from it.
        /// </summary>
        private Point _lastPt;
        /// <summary>
        /// Selection edges as fractions of the width, clamped to 0..1.
        /// </summary>
        private double _left;
        private double _right;
        /// <summary>
        /// True only between press and release, so plain hovering does not change the selection.
        /// </summary>
        private Boolean _isSelect;
        private System.Windows.Shapes.Rectangle _rec;

        public FaceTrackingKeyframePathControl()
        {
            // Needed so Focus() on press succeeds, which lets LostFocus hide the selection later.
            Focusable = true;
            Cursor = Cursors.IBeam;
            _rec = new System.Windows.Shapes.Rectangle();
            Canvas.SetTop(_rec, 0);
            _rec.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 0, 0, 0));
            _rec.StrokeThickness = 0;
            _rec.Visibility = Visibility.Hidden;
            Children.Add(_rec);

            LostFocus += OnLostFocus;
            MouseLeftButtonDown += OnLeftMouseButtonDown;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnLeftMouseButtonUp;
        }

        private void OnLostFocus(Object sender, RoutedEventArgs e)
        {
            _rec.Visibility = Visibility.Hidden;
        }

        private void OnLeftMouseButtonDown(Object sender, MouseButtonEventArgs e)
        {
            _isSelect = true;

            Focus();
            // Capture keeps move and release events arriving after the pointer leaves the canvas.
            CaptureMouse();

            _lastPt = e.GetPosition(this);

            _rec.Visibility = Visibility.Visible;
            // Passing the anchor itself gives a zero-width rectangle until the mouse moves.
            ResetRec(_lastPt);
        }

        private void OnMouseMove(Object sender, MouseEventArgs e)
        {
            if (!_isSelect)
            {
                return;
            }

            Point pt = e.GetPosition(this);
            ResetRec(pt);
        }

        private void OnLeftMouseButtonUp(Object sender, MouseButtonEventArgs e)
        {
            _isSelect = false;
            ReleaseMouseCapture();

            Point pt = e.GetPosition(this);
            ResetRec(pt);
        }

        private void ResetRec(Point pt)
        {
            // Example: width 200, anchor 150, pointer -20 gives _left 0 and _right 0.75, so the
            // rectangle runs from 0 with width 150.
            Double x1 = Math.Min(pt.X, _lastPt.X);
            Double x2 = Math.Max(pt.X, _lastPt.X);

            _left = Math.Max(0, x1 / ActualWidth);
            _right = Math.Min(1, x2 / ActualWidth);

            Canvas.SetLeft(_rec, _left * ActualWidth);
            _rec.Width = _right * ActualWidth - _left * ActualWidth;
            _rec.Height = ActualHeight;
        }

        public Boolean GetDeleteArea(ref Double start, ref Double duration)
        {
            // With no visible selection, from never dragging or from lost focus, the method
            // returns false and leaves start and duration untouched.
            if (_rec.Visibility != Visibility.Visible)
            {
                return false;
            }

            FaceTrackTimelinePanelItem item = DataContext as FaceTrackTimelinePanelItem;
            if (item == null)
            {
                return false;
            }

            // Example: StartTime 10, Duration 4, _left 0.25, _right 0.75 gives start 11 and
            // duration 2.
            start = item.StartTime + item.Duration * _left;
            duration = item.Duration * (_right - _left);
            return true;
        }
    }

    /// <summary>
    /// 用于顶点编辑timeline Panel与每个keyframe item之间的转换
    /// </summary>
    class FaceTrackTimelinePanelItem
    {
        /// <summary>
        /// Holds the time window that the canvas width maps onto.
        /// </summary>
        public FaceTrackTimelinePanelItem(Double startTime, Double duration)
        {
            _startTime = startTime;
            _duration = duration;
        }

        public Double StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        public Double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }


        private Double _startTime;
        private Double _duration;
    }

    /// <summary>
    /// MaskFunctionControl.xaml 的交互逻辑
    /// </summary>
    public partial class MaskFunctionControl : UserControl
    {
        public MaskFunctionControl()
        {
            InitializeComponent();
        }
    }
}
