/*
 * Places a panel inside its parent Canvas, shows one parameter element in it, and lets the user
 * drag it around. InitPosition sets the panel 150 pixels in from each side and at the given bottom
 * offset, then subscribes to the canvas SizeChanged. OnParentSizeChanged keeps that width and left
 * inset while bAutoPos is true. A mouse-down attaches move and button-up handlers to the parent
 * and captures the mouse there. A drag clears bAutoPos, so later resizes leave the panel where it
 * was dropped. Setting MoveToDefaultPosition to true runs InitPosition again with a bottom offset
 * of 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for MediaEditorHeadsUp.xaml
    /// </summary>
    public partial class MediaEditorHeadsUp : UserControl
    {
        public static readonly DependencyProperty MoveToDefaultPositionProperty =
         DependencyProperty.Register(
             "MoveToDefaultPosition",
             typeof(bool),
             typeof(MediaEditorHeadsUp),
             new PropertyMetadata(false,
                 new PropertyChangedCallback(MoveToDefaultPositionChanged)
                 )
         );

        public bool MoveToDefaultPosition
        {
            get { return (bool)GetValue(MoveToDefaultPositionProperty); }
            set { SetValue(MoveToDefaultPositionProperty, value); }
        }

        /// <summary>
        /// Only a change to true does anything, placing the panel at the bottom edge; a change to
        /// false leaves it where it is.
        /// </summary>
        static void MoveToDefaultPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if((bool)e.NewValue)
            {
                MediaEditorHeadsUp me = d as MediaEditorHeadsUp;
                me.InitPosition(0);
            }
        }

        /// <summary>
        /// Whether parent resizes re-stretch the panel. InitPosition sets it, and a failed
        /// InitPosition or the start of a drag clears it.
        /// </summary>
        bool bAutoPos = true;

        /// <summary>
        /// Example: a canvas 1000 wide gives Width 700 and Left 150, leaving 150 free on the right.
        /// If the parent is not a Canvas or is narrower than 300, nothing moves and auto
        /// positioning is turned off.
        /// </summary>
        public void InitPosition(double ypos)
        {
            Canvas canvas = this.Parent as Canvas;
            if (canvas == null)
            {
                this.bAutoPos = false;
                return;
            }
            if( canvas.ActualWidth < 300 )
            {
                this.bAutoPos = false;
                return;
            }

            this.Width = canvas.ActualWidth - 300;
            Canvas.SetLeft(this, 150);

            Canvas.SetBottom(this, ypos);

            this.bAutoPos = true;
            canvas.SizeChanged += OnParentSizeChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Canvas canvas = this.Parent as Canvas;
            if (canvas != null)
            { 
                canvas.SizeChanged -= OnParentSizeChanged;
            }
        }

        /// <summary>
        /// Repeats only the width and left steps of InitPosition, so the bottom offset stays as it
        /// was.
        /// </summary>
        private void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (bAutoPos == false)
                return;

            Canvas canvas = this.Parent as Canvas;
            if(canvas == null )
            {
                return;
            }

            if(canvas.ActualWidth < 300 )
            {
                return;
            }
            
            this.Width = canvas.ActualWidth - 300;
            Canvas.SetLeft(this, 150);
        }

        private FrameworkElement _ParameterUI;
        /// <summary>
        /// A new element that already has a parent is ignored without notice, because a WPF element
        /// can have only one parent. Setting null removes the old element, hides the panel and dims
        /// the border to 0.5.
        /// </summary>
        public FrameworkElement ParameterUI
        {
            get { return _ParameterUI; }
            set
            {
                if (_ParameterUI != value)
                {
                    if (value != null && value.Parent != null)
                        return;

                    if (_ParameterUI != null)
                        HeadsUpGrid.Children.Remove(_ParameterUI);

                    _ParameterUI = value;

                    if (_ParameterUI != null)
                    {
                        Grid.SetColumn(_ParameterUI, 0);
                        Grid.SetRow(_ParameterUI, 0);
                        HeadsUpGrid.Children.Add(_ParameterUI);
                    }
                    
                    Visibility = (_ParameterUI == null ? Visibility.Hidden : Visibility.Visible);
                    HeadsUpBorder.Opacity = _ParameterUI == null ? 0.5 : 1.0;
                }
            }
        }

        /// <summary>
        /// Last pointer position in parent coordinates, used as the anchor for each drag step.
        /// </summary>
        Point ptdrag = new Point();
        bool bDragging;

        public MediaEditorHeadsUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Capturing the mouse to the parent keeps move and up events arriving when the pointer
        /// leaves the panel. While MoveToDefaultPosition is true, bDragging stays false, so the
        /// panel does not move, but auto positioning is still turned off.
        /// </summary>
        private void MouseDowned(object sender, MouseButtonEventArgs e)
        {
            UIElement parent = this.Parent as UIElement;
            if( parent == null )
            {
                return;
            }

            parent.MouseMove += MouseMoved;
            parent.MouseLeftButtonUp += MouseUpped;
            Mouse.Capture(parent);

            this.ptdrag = e.GetPosition(parent);

            bDragging = !this.MoveToDefaultPosition;
            bAutoPos = false;
        }

        private void MouseMoved(object sender, MouseEventArgs e)
        {
            if( bDragging )
            {
                FrameworkElement parent = this.Parent as FrameworkElement;
                if (parent == null)
                {
                    return;
                }

                Point ptnew = e.GetPosition(parent);

                double newx = Canvas.GetLeft(this) + (ptnew.X - ptdrag.X );
                // The Y delta is subtracted because the panel is placed by Canvas.Bottom, which
                // grows upward while mouse Y grows downward.
                double newy = Canvas.GetBottom(this) - ( ptnew.Y - ptdrag.Y );

                bool bMoveInX = false;
                bool bMoveInY = false;

                if( newx < 0 )
                {
                    newx = 0;
                    bMoveInX = true;
                }

                // Example: parent 800 wide, panel 700 wide, newx 120 is clamped to 100.
                if (newx + ActualWidth > parent.ActualWidth)
                {
                    newx = parent.ActualWidth - ActualWidth;
                    bMoveInX = true;
                }

                if (newy < 0)
                {
                    newy = 0;
                    bMoveInY = true;
                }

                if (newy + ActualHeight > parent.ActualHeight)
                {
                    newy = parent.ActualHeight - ActualHeight;
                    bMoveInY = true;
                }

                Canvas.SetLeft( this, newx );
                Canvas.SetBottom( this,newy );

                // The anchor moves only on axes that were not clamped. With the panel pinned at
                // Left 0 and the anchor at X 50, a pointer at 30 still gives 0, so the panel stays
                // at the edge until the pointer passes 50 again.
                if(!bMoveInX)
                {
                    ptdrag.X = ptnew.X;
                }
                if (!bMoveInY)
                {
                    ptdrag.Y = ptnew.Y;
                }

            }
        }

        /// <summary>
        /// bAutoPos stays false here, so the dropped position survives later parent resizes.
        /// </summary>
        private void MouseUpped(object sender, MouseButtonEventArgs e)
        {
            UIElement parent = this.Parent as UIElement;
            if (parent == null)
            {
                return;
            }

            parent.MouseMove -= MouseMoved;
            parent.MouseLeftButtonUp -= MouseUpped;
            Mouse.Capture(null);

            bDragging = false;
        }
    }
}
