/*
 * Puts a single ItemsControl in as the control's content and fills it from the Interpolation
 * dependency property, so whatever collection is assigned there becomes the rows shown. Both
 * properties are typed object, so any value is accepted without checking.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The panorama editor's settings: the interpolation of each anchor point (Interpolation) and its
    /// bezier curves (InterpolationBezierCurves), listed one row each.
    /// </summary>
    public class TimelinePanoramaEditParameters : UserControl
    {
        public static readonly DependencyProperty InterpolationProperty = DependencyProperty.Register("Interpolation", typeof(object), typeof(TimelinePanoramaEditParameters));

        public static readonly DependencyProperty InterpolationBezierCurvesProperty = DependencyProperty.Register("InterpolationBezierCurves", typeof(object), typeof(TimelinePanoramaEditParameters));

        public TimelinePanoramaEditParameters()
        {
            ItemsControl list = new ItemsControl();
            // The binding's source is this control itself rather than its DataContext, so the list
            // follows Interpolation even when an outer DataContext is set.
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Interpolation") { Source = this });
            Content = list;
        }

        public object Interpolation
        {
            get { return GetValue(InterpolationProperty); }
            set { SetValue(InterpolationProperty, value); }
        }

        public object InterpolationBezierCurves
        {
            get { return GetValue(InterpolationBezierCurvesProperty); }
            set { SetValue(InterpolationBezierCurvesProperty, value); }
        }
    }
}
