/*
 * Code-behind for a pan-and-zoom panel whose start and end buttons move the timeline model to its
 * first or last frame. Each click does nothing when the DataContext is not a
 * TimelineMediaEditorModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TimelineMediaEditorPanAndZoom.xaml
    /// </summary>
    public partial class TimelineMediaEditorPanAndZoom : UserControl
    {
        public TimelineMediaEditorPanAndZoom()
        {
            InitializeComponent();
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel mm = this.DataContext as TimelineMediaEditorModel;
            if (mm != null)
                mm.SelectFirstFrame();
        }

        private void EndBtn_Click(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel mm = this.DataContext as TimelineMediaEditorModel;
            if (mm != null)
                mm.SelectLastFrame();
        }
    }
}
