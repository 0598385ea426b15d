using System.Windows;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A scrolling timeline control in which the user selects clips and ranges (tracks, the
    /// navigator, the whole timeline). The navigator controls also show the whole navigator range
    /// NavigatorStartTime .. NavigatorStartTime + NavigatorTimespan.
    /// </summary>
    public class BasicSelectionControl : BasicScrollControl
    {
        public static readonly DependencyProperty NavigatorStartTimeProperty =
            DependencyProperty.Register("NavigatorStartTime", typeof(double), typeof(BasicSelectionControl),
                new PropertyMetadata(0d, (d, e) => ((BasicSelectionControl)d).OnNavigatorStartTimeChanged()));

        public static readonly DependencyProperty NavigatorTimespanProperty =
            DependencyProperty.Register("NavigatorTimespan", typeof(double), typeof(BasicSelectionControl),
                new PropertyMetadata(120d, (d, e) => ((BasicSelectionControl)d).OnNavigatorTimespanChanged()));

        public double NavigatorStartTime
        {
            get { return (double)GetValue(NavigatorStartTimeProperty); }
            set { SetValue(NavigatorStartTimeProperty, value); }
        }

        public double NavigatorTimespan
        {
            get { return (double)GetValue(NavigatorTimespanProperty); }
            set { SetValue(NavigatorTimespanProperty, value); }
        }

        /// <summary>
        /// How a click selects, from the keys the sequence model holds down: Ctrl toggles the
        /// clicked item, Shift extends the selection to it, else it alone is selected.
        /// </summary>
        protected SelectionType KeyboardSelectionType
        {
            get
            {
                SequenceModel model = SequenceModel;
                if (model != null && model.KeyboardModeControl)
                    return SelectionType.Toggle;
                if (model != null && model.KeyboardModeShift)
                    return SelectionType.Extend;
                return SelectionType.Exclusive;
            }
        }

        protected virtual void OnNavigatorStartTimeChanged()
        {
        }

        protected virtual void OnNavigatorTimespanChanged()
        {
        }
    }
}
