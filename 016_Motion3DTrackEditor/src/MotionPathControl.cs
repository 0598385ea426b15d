/*
 * A canvas on which the user drags out a horizontal range over a track and asks to delete the
 * motion path inside it. Mouse press, move and release resize a shaded rectangle and keep its
 * edges as fractions of the control width in _left and _right. Losing focus hides the rectangle.
 * The delete command, wired from a command resource, raises MotionPathDeleteEvent only when
 * GetDeleteArea succeeds. GetDeleteArea turns the fractions into a start and duration using the
 * TimelinePanelItem in DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using IViewModel = Braveren.AppFramework.WPF.IModel;

namespace Motion3DTrackEditor
{
    public class MotionPathControl : Canvas
    {
        /// <summary>
        /// Bubbles, so ancestors can handle it. It carries no range, so handlers need GetDeleteArea
        /// for that.
        /// </summary>
        public static readonly RoutedEvent MotionPathDeleteEvent =
                EventManager.RegisterRoutedEvent("MotionPathDelete", RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler), typeof(MotionPathControl));

        /// <summary>
        /// The point where the drag started, which serves as the fixed end of the range.
        /// </summary>
        private Point _lastPt;
        private double _left;
        private double _right;
        /// <summary>
        /// True between press and release, so mouse moves only resize the range during a drag.
        /// </summary>
        private bool _isSelect;
        /// <summary>
        /// Whether this rectangle is visible is what GetDeleteArea treats as a range being present.
        /// </summary>
        private Rectangle _rec;

        public MotionPathControl()
        {
            // Being focusable lets Focus succeed on press and lets LostFocus fire to hide the
            // range.
            this.Focusable = true;
            this.Cursor = Cursors.IBeam;

            _rec = new Rectangle();
            Canvas.SetTop(_rec, 0);
            _rec.Fill = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
            _rec.StrokeThickness = 0;
            _rec.Visibility = Visibility.Collapsed;
            this.Children.Add(_rec);

            this.LostFocus += new RoutedEventHandler(OnLostFocus);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(OnLeftMouseButtonDown);
            this.MouseMove += new MouseEventHandler(OnMouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnLeftMouseButtonUp);

            InitCommands();
        }

        private void InitCommands()
        {
            this.SetValue(Braveren.AppFramework.WPF.CommandRegistry.ContextProperty,
                "Motion Tracking Editor");


            ResourceDictionary cmds = new ResourceDictionary();
            cmds.Source = new Uri("pack://application:,,,/X_Motion3DTrackEditor;component/Motion3DTrackEditorCommands.xaml");
            ViewCommandList CommandList = cmds["Motion3DTrackEditorCommands"] as ViewCommandList;

            DeletePathCommand = new ModelCommand(new ModelCommandExecute(DeletePathCommandExec), null);

            // If the resource lacks the command list, the delete command is never registered.
            if (CommandList != null)
            {
                CommandList.SetModelCommand("Motion3DTrackEditorCommands.DeleteMotion3DTrackPath", DeletePathCommand);
                CommandRegistry.SetViewCommands(this, CommandList);
            }
        }

        public ModelCommand DeletePathCommand { get; private set; }

        private void DeletePathCommandExec(Object param)
        {
            double start = 0;
            double duration = 0;
            // The computed start and duration are thrown away here. The call only checks that a
            // range and a track exist.
            if (GetDeleteArea(ref start, ref duration))
            {
                this.RaiseEvent(new RoutedEventArgs(MotionPathDeleteEvent, this));
            }
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            _rec.Visibility = Visibility.Collapsed;
        }

        void OnLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isSelect = true;

            this.Focus();
            // Capturing the mouse keeps move and release events arriving when the pointer leaves
            // the control.
            this.CaptureMouse();
            _lastPt = e.GetPosition(this);
            _rec.Visibility = Visibility.Visible;
            
            ResetRec(_lastPt);
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if(!_isSelect)
            {
                return;
            }

            Point pt = e.GetPosition(this);
            ResetRec(pt);
        }

        void OnLeftMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isSelect = false;
            this.ReleaseMouseCapture();
            
            Point pt = e.GetPosition(this);
            ResetRec(pt);
        }

        /// <summary>
        /// Width 200, press at 50, drag to 250: _left is 0.25 and _right is clamped to 1, so the
        /// rectangle starts at 50 and is 150 wide. Dragging past the left edge clamps _left to 0.
        /// </summary>
        private void ResetRec(Point pt)
        {
            double ptLeft = Math.Min(pt.X, _lastPt.X);
            double ptRight = Math.Max(pt.X, _lastPt.X);
            _left = Math.Max(0,ptLeft / ActualWidth);
            _right = Math.Min(1,ptRight / ActualWidth);
            Canvas.SetLeft(_rec, _left * ActualWidth);
            _rec.Width = (_right * ActualWidth) - (_left * ActualWidth);
            _rec.Height = this.ActualHeight;          
        }

        public bool GetDeleteArea(ref double start, ref double duration)
        {
            // A hidden rectangle, after focus loss or before any click, means there is no range.
            if (_rec.Visibility == Visibility.Collapsed)
            {
                return false;
            }

            TimelinePanelItem track = DataContext as TimelinePanelItem;
            if(track == null)
            {
                return false;
            }

            // StartTime 10, Duration 40, _left 0.25, _right 1: start becomes 20 and duration
            // becomes 30.
            start = track.StartTime + track.Duration * _left;
            duration = track.Duration * (_right - _left);

            return true;
        }
    }
}
