/*
 * Timeline strip that draws an in marker and an out marker inside the visible time window and lets
 * the user drag either one with the mouse. Times map linearly to pixels across the width left
 * between the two icon margins, using VisibleStartTime and VisibleTimespan. A left press near a
 * marker captures the mouse. Each move then reports the new time through SetAnalyzeInOut, or
 * writes the property directly when no handler is attached. Release sends the final pair.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Motion3DTrackEditor
{
    public partial class AnalyzeInOut : UserControl
    {
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register( "VisibleStartTime",
                typeof( double ),
                typeof( AnalyzeInOut ),
                new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsRender ) );

        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register( "VisibleTimespan",
                typeof( double ),
                typeof( AnalyzeInOut ),
                new FrameworkPropertyMetadata( 10.0, FrameworkPropertyMetadataOptions.AffectsRender ) );

        public static readonly DependencyProperty AnalyzeInProperty =
            DependencyProperty.Register( "AnalyzeIn",
                typeof( double ),
                typeof( AnalyzeInOut ),
                new FrameworkPropertyMetadata( 10.0, FrameworkPropertyMetadataOptions.AffectsRender ) );

        public static readonly DependencyProperty AnalyzeOutProperty =
            DependencyProperty.Register( "AnalyzeOut",
                typeof( double ),
                typeof( AnalyzeInOut ),
                new FrameworkPropertyMetadata( 10.0, FrameworkPropertyMetadataOptions.AffectsRender ) );


        int _IsMoving; // 0 if not moving, 1 if moving inPoint, 2 if moving outPoint
        double dLeftMargin { get { return AnalyzeInIconPath.Width; } }
        double dRightMargin { get { return AnalyzeOutIconPath.Width; } }

        public AnalyzeInOut()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
        {
            // Pixel offsets measured from the left margin; for example, AnalyzeIn 3 with start 0,
            // span 10 and range width 200 gives 60.
            double analyzeInPos = ( AnalyzeIn - VisibleStartTime ) / VisibleTimespan * ActualRangeWidth;
            double analyzeOutPos = ( AnalyzeOut - VisibleStartTime ) / VisibleTimespan * ActualRangeWidth;
            double curPos = e.GetPosition( this ).X - dLeftMargin;

            // The in marker's hit zone is the 7 pixels left of its time and the out marker's is
            // the 7 pixels right of its time, which matches how OnRender places the two paths. The
            // in test runs first, so it wins when the zones overlap because the out time is at or
            // before the in time.
            if ( curPos <= analyzeInPos && curPos >= analyzeInPos - 7 )
                _IsMoving = 1;
            else if ( curPos <= analyzeOutPos + 7 && curPos >= analyzeOutPos )
                _IsMoving = 2;
            else
                _IsMoving = 0;


            if ( _IsMoving != 0 )
            {
                // Capture keeps move and up events arriving while the cursor is outside the
                // control during a drag.
                this.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Pixel width that spans the visible timespan, which excludes the two icon widths.
        /// </summary>
        double ActualRangeWidth { get { return ActualWidth - ( dLeftMargin + dRightMargin ); } }

        /// <summary>
        /// While dragging, a handler receives the new value with NaN for the side that is not
        /// changing. On release it receives both current values. When a handler is attached, the
        /// control does not set the properties itself.
        /// </summary>
        public event Action<double, double> SetAnalyzeInOut;
        void SetAnalyzeIn( double dValue )
        {
            if ( SetAnalyzeInOut != null )
                SetAnalyzeInOut.Invoke( dValue, double.NaN );
            else
                AnalyzeIn = dValue;
        }
        void SetAnalyzeOut( double dValue )
        {
            if ( SetAnalyzeInOut != null )
                SetAnalyzeInOut.Invoke( double.NaN, dValue );
            else
                AnalyzeOut = dValue;
        }


        protected override void OnMouseMove( MouseEventArgs e )
        {
            if ( _IsMoving == 0 )
                return;

            double mousePos = System.Windows.Input.Mouse.GetPosition( this ).X - dLeftMargin;
            // Inverse of the time-to-pixel mapping; with start 0, span 10, width 200 and the mouse
            // 60 px past the margin, Position is 3.
            double Position = VisibleStartTime + mousePos * VisibleTimespan / ActualRangeWidth;

            if ( _IsMoving == 1 )
            {
                // Clamped to the visible window, so dragging past either edge stops at
                // VisibleStartTime or VisibleStartTime + VisibleTimespan; in and out are not
                // clamped against each other.
                SetAnalyzeIn( Math.Min( Math.Max( Position, VisibleStartTime ), VisibleStartTime + VisibleTimespan ) );
            }
            else
            {
                SetAnalyzeOut( Math.Max( Math.Min( Position, VisibleStartTime + VisibleTimespan ), VisibleStartTime ) );
            }

            e.Handled = true;
        }

        protected override void OnMouseUp( MouseButtonEventArgs e )
        {
            if ( _IsMoving == 0 )
                return;

            this.ReleaseMouseCapture();
            _IsMoving = 0;

            // AnalyzeIn and AnalyzeOut hold whatever the drag or the handler last set, so the
            // handler gets both values together once the drag ends.
            if ( SetAnalyzeInOut != null )
                SetAnalyzeInOut.Invoke( AnalyzeIn, AnalyzeOut );

            e.Handled = true;
        }

        protected override void OnRender( DrawingContext dc )
        {
            // Prevents division by zero in the mapping below.
            if ( VisibleTimespan == 0 )
                return;

            double analyzeInPos = ( AnalyzeIn - VisibleStartTime ) / VisibleTimespan * ActualRangeWidth + dLeftMargin;
            // A NaN or infinite in position leaves both markers at their previous margins; only
            // the in position is checked.
            if ( double.IsNaN( analyzeInPos ) || double.IsInfinity( analyzeInPos ) )
                return;

            double analyzeOutPos = ( AnalyzeOut - VisibleStartTime ) / VisibleTimespan * ActualRangeWidth + dLeftMargin;

            // The in path is shifted left by its own width so its right edge sits at the in time,
            // while the out path starts at the out time.
            AnalyzeInPath.Margin = new Thickness( analyzeInPos - AnalyzeInPath.ActualWidth, 0, 0, 0 );
            AnalyzeOutPath.Margin = new Thickness( analyzeOutPos, 0, 0, 0 );

        }

        public double VisibleStartTime
        {
            get { return ( double ) GetValue( VisibleStartTimeProperty ); }
            set { SetValue( VisibleStartTimeProperty, value ); }
        }
        public double VisibleTimespan
        {
            get { return ( double ) GetValue( VisibleTimespanProperty ); }
            set { SetValue( VisibleTimespanProperty, value ); }
        }
        public double AnalyzeIn
        {
            get { return ( double ) GetValue( AnalyzeInProperty ); }
            set { SetValue( AnalyzeInProperty, value ); }
        }
        public double AnalyzeOut
        {
            get { return ( double ) GetValue( AnalyzeOutProperty ); }
            set { SetValue( AnalyzeOutProperty, value ); }
        }
    }
}
