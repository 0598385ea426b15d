/*
 * Extends a WPF button with three boolean dependency properties (selected, blank and default
 * value) that bindings, styles and triggers can read or set. Each plain property only forwards to
 * GetValue and SetValue on its registered field.
 */
using System.Windows.Controls;
using System.Windows;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelineKeyframeButton : Button
    {
        /// <summary>
        /// Registered with no metadata, so each of the three values starts as false and a change
        /// runs no callback.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
           DependencyProperty.Register("IsSelected", typeof(bool), typeof(TimelineKeyframeButton));

        public static readonly DependencyProperty IsBlankProperty =
            DependencyProperty.Register("IsBlank", typeof(bool), typeof(TimelineKeyframeButton));

        public static readonly DependencyProperty IsDefaultValueProperty =
            DependencyProperty.Register("IsDefaultValue", typeof(bool), typeof(TimelineKeyframeButton));

        /// <summary>
        /// Keep these wrappers to GetValue and SetValue alone, because bindings and XAML set the
        /// dependency property directly and skip any extra code here.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }        

        public bool IsBlank
        {
            get
            {
                return (bool)GetValue(IsBlankProperty);
            }
            set
            {
                this.SetValue(IsBlankProperty, value);
            }
        }
        public bool IsDefaultValue
        {
            get
            {
                return (bool)GetValue(IsDefaultValueProperty);
            }
            set
            {
                this.SetValue(IsDefaultValueProperty, value);
            }
        }
    }
}
