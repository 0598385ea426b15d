/*
 * Holds the timing values of a transition clip as dependency properties so that markup can bind to
 * them. The converter in the same file uses a timeline range and an editor range to compute either
 * a width in pixels or a visibility.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Braveren.RenroTia.EditorComponents.Util;
    
    /// <summary>
    /// Interaction logic for MediaEditorTransitionClipControl.xaml
    /// </summary>
    public partial class MediaEditorTransitionClipControl : UserControl
    {
        #region DependencyProperty Defenitions
        /// <summary>
        /// These are registered without metadata, so the doubles default to 0.0 and no change
        /// callback runs when they are set.
        /// </summary>
        public static DependencyProperty StartTimeProperty =
            DependencyProperty.Register( "StartTime", typeof( double ), typeof( MediaEditorTransitionClipControl ));
        public static DependencyProperty DurationProperty =
            DependencyProperty.Register( "Duration", typeof( double ), typeof( MediaEditorTransitionClipControl ));
        public static DependencyProperty EndTimeProperty =
            DependencyProperty.Register( "EndTime", typeof( double ), typeof( MediaEditorTransitionClipControl ));

        public double StartTime
        {
            get { return (double)GetValue( StartTimeProperty ); }
            set { SetValue( StartTimeProperty, value ); }
        }
        public double Duration
        {
            get { return (double)GetValue( DurationProperty ); }
            set { SetValue( DurationProperty, value ); }
        }
        public double EndTime
        {
            get { return (double)GetValue( EndTimeProperty ); }
            set { SetValue( EndTimeProperty, value ); }
        }

        /// <summary>
        /// Like the time properties above, these two moments and IsTransIn are plain storage with
        /// no validation or coercion, so any double is accepted.
        /// </summary>
        public static DependencyProperty TransitionStartOrEndMomentProperty =
            DependencyProperty.Register( "TransitionStartOrEndMoment", typeof( double ), typeof( MediaEditorTransitionClipControl ));
        public static DependencyProperty StillStartOrEndMomentProperty =
            DependencyProperty.Register( "StillStartOrEndMoment", typeof( double ), typeof( MediaEditorTransitionClipControl ));
        /// <summary>
        /// True is IsTransIn. Flase is IsTransOut
        /// </summary>
        public static DependencyProperty IsTransInProperty =
            DependencyProperty.Register("IsTransIn", typeof(bool), typeof(MediaEditorTransitionClipControl));

        public double TransitionStartOrEndMoment
        {
            get { return (double)GetValue( TransitionStartOrEndMomentProperty ); }
            set { SetValue( TransitionStartOrEndMomentProperty, value ); }
        }
        public double StillStartOrEndMoment
        {
            get { return (double)GetValue( StillStartOrEndMomentProperty ); }
            set { SetValue( StillStartOrEndMomentProperty, value ); }
        }
        public bool IsTransIn
        {
            get { return (bool)GetValue( IsTransInProperty ); }
            set { SetValue( IsTransInProperty, value ); }
        }

        #endregion

        public MediaEditorTransitionClipControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Expects its values in this order: [0] rectangle width, [1] timeline start, [2] timeline end,
    /// [3] editor start, [4] editor end, and an optional [5] bool that switches the output from a
    /// width to a Visibility.
    /// </summary>
    public class TransitionEditorWidthConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than five values, or any of the first five not a boxed double,
            // Binding.DoNothing is returned and the target keeps its current value.
            if (values.Length < 5)
            {
                return Binding.DoNothing;
            }
            if (false == (values[0] is double) || false == (values[1] is double) || false == (values[2] is double) || false == (values[3] is double) || false == (values[4] is double))
            {
                return Binding.DoNothing;
            }

            // calculate visible
            bool isVisibleCalculationNeeded = false;
            // Only a sixth value that is a boxed true selects visibility mode. A missing value, a
            // non-bool or false gives width mode.
            if (values.Length > 5 && values[5] is bool && (bool)values[5])
            {
                isVisibleCalculationNeeded = true;
            }

            // do witdh calulation etc
            double rectWidth = (double)values[0];

            double timelineStart = (double)values[1];
            double timelineEnd = (double)values[2];

            double mediaEditorStart = (double)values[3];
            double mediaEditorEnd = (double)values[4];

            // hide when too small value
            if (timelineEnd - timelineStart < 1e-5 || mediaEditorEnd - mediaEditorStart < 1e-5)
            {
                // A span under 1e-5 on either range collapses the element or yields a width of
                // 0.0, which also keeps the division below from using a near-zero divisor.
                if (isVisibleCalculationNeeded)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    // This is a boxed double.
                    return 0.0;
                }
            }

            // In visibility mode, any pair of spans that passed the size check gives Visible,
            // whatever their ratio.
            if (isVisibleCalculationNeeded)
            {
                return Visibility.Visible;
            }
            else
            {
                // The width is the editor span's share of the timeline span scaled to the
                // rectangle. Example: width 400, timeline 0 to 20 and editor 5 to 10 give 5 / 20 *
                // 400 = 100.
                return ((mediaEditorEnd - mediaEditorStart) / (timelineEnd - timelineStart) * rectWidth);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because converting back always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
