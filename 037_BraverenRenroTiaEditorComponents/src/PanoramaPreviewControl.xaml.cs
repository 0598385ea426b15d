/*
 * Code-behind for the panorama preview control. Slider drag start and end go to the
 * PanoramaPreviewModel held in DataContext. The zoom buttons step the zoom slider by 10 within 30
 * to 165. RefreshTimeFreezes rebuilds the time-freeze strip from the model's player as fixed,
 * non-movable timeline items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class PanoramaPreviewControl : UserControl
	{
		public PanoramaPreviewControl()
		{
			this.InitializeComponent();
		}

        private void OnSliderDragStarted(object sender, DragStartedEventArgs e)
        {
            // Does nothing when DataContext is not a PanoramaPreviewModel, for example before a
            // model has been assigned.
            PanoramaPreviewModel model = this.DataContext as PanoramaPreviewModel;
            if (model != null)
            {
                model.OnSliderDragStarted();
            }
        }
        
        private void OnSliderDragCompleted(object sender, DragCompletedEventArgs e)
        {
            PanoramaPreviewModel model = this.DataContext as PanoramaPreviewModel;
            if (model != null)
            {
                model.OnSliderDragCompleted();
            }
        }
        /// <summary>
        /// Steps the zoom down by 10 but never below 30, so 35 becomes 30 rather than 25; zoom-in
        /// clamps the same way at 165, the same limits as the ViewFinder's field-of-view fields.
        /// </summary>
        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            double value = ZoomSilder.Value;
            value -= 10;
            if (value < 30)
            {
                value = 30;
            }
            ZoomSilder.Value = value;
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            double value = ZoomSilder.Value;
            value += 10;
            if (value > 165)
            {
                value = 165;
            }
            ZoomSilder.Value = value;
        }

        public void RefreshTimeFreezes()
        {
            // Clears the strip first so that repeated calls do not stack markers; an empty or null
            // freeze list leaves the strip empty.
            this.timeFreezePanel.Children.Clear();

            PanoramaPreviewModel model = this.DataContext as PanoramaPreviewModel;
            // Expects DataContext to be a PanoramaPreviewModel with a Player.
            List<Braveren.TaltaNia.TimeFreezeItem> freezes = model.Player.TimeFreezes;
            if (null == freezes || freezes.Count == 0)
            {
                return;
            }

            
            // start accumulates the durations already placed, so each freeze is shifted by all
            // earlier ones: freezes at 2 (length 1) and 5 (length 2) are drawn at 2 and 5+1 = 6.
            double start = 0;
            foreach (Braveren.TaltaNia.TimeFreezeItem item in freezes)
            {
                TimelineItem clipItem = new TimelineItem();
                clipItem.SetValue(TimelinePanel.StartTimeProperty, start + item.Start);
                clipItem.SetValue(TimelinePanel.DurationProperty, item.Duration);
                clipItem.IsLeftThumbVisible = false;
                clipItem.IsRightThumbVisible = false;
                clipItem.AllowMove = false;
                clipItem.IsHighlighted = false;


                Grid freeze = new Grid();
                freeze.Background = this.FindResource("Skin02_GeneralTLClipLackofMeat_Brush") as SolidColorBrush;
                clipItem.Content = freeze;

                this.timeFreezePanel.Children.Add(clipItem);

                start += item.Duration;
            }
        
        }
	}
}
