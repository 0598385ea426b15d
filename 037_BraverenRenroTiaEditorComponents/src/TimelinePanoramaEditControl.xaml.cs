/*
 * Code-behind for the panorama editing control, giving it a bindable ZoomToTargetRectVisible
 * property that defaults to true, and a button click handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelinePanoramaEditControl : UserControl
    {
        /// <summary>
        /// Whether the zoom-to-target rectangle shows with the panorama (the pan-and-zoom page hides it).
        /// </summary>
        public static readonly DependencyProperty ZoomToTargetRectVisibleProperty = DependencyProperty.Register("ZoomToTargetRectVisible", typeof(bool), typeof(TimelinePanoramaEditControl), new PropertyMetadata(true));

        public bool ZoomToTargetRectVisible
        {
            get { return (bool)GetValue(ZoomToTargetRectVisibleProperty); }
            set { SetValue(ZoomToTargetRectVisibleProperty, value); }
        }

        public TimelinePanoramaEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the routed Click as handled stops it bubbling further, so ancestors of this
        /// control do not react to the button.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
