using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Used to get horizontal scroll with item steps. The item step width is retrieved from the BrowserGroupPanel (requiring BrowserGroupPanel to be the content of the scroller).
    /// </summary>
    class BrowserHorizontalSoftScrollInfo : SoftScrollInfo
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size measureSize = base.MeasureOverride(constraint);

            BrowserGroupPanel groupPanel = this.ContentElement as BrowserGroupPanel;
            if (groupPanel != null && groupPanel.ColumnWidth > 0)
            {
                // Rounds the viewport width down to whole columns: a width of 530 with 100-wide
                // columns measures as 500.
                measureSize.Width = System.Math.Floor(measureSize.Width / groupPanel.ColumnWidth) * groupPanel.ColumnWidth;
            }
            return measureSize;
        }

        public override void SetHorizontalOffset(double offset)
        {
            BrowserGroupPanel groupPanel = this.ContentElement as BrowserGroupPanel;
            if (groupPanel != null)
            {
                // Clamps the offset so the view cannot scroll past the right edge of the panel; if
                // the panel has not been hosted as the content, the offset does not change at all.
                double maxScroll = groupPanel.ActualWidth - this.ActualWidth;
                base.SetHorizontalOffset(System.Math.Min(offset, maxScroll));
            }
        }

        public override void LineLeft()
        {
            BrowserGroupPanel groupPanel = this.ContentElement as BrowserGroupPanel;
            if (groupPanel != null && groupPanel.ColumnWidth > 0)
            {
                // Scrolls by about half of the visible columns minus one: with 7 visible columns
                // the step is floor(6/2) = 3 columns. While the panel has no column width yet
                // there is no step, and the offset is left as it is.
                double offset = HorizontalOffset - System.Math.Floor((ActualWidth / groupPanel.ColumnWidth - 1) / 2) * groupPanel.ColumnWidth;
                SetHorizontalOffset(System.Math.Max(offset, 0));
            }
        }

        public override void LineRight()
        {
            BrowserGroupPanel groupPanel = this.ContentElement as BrowserGroupPanel;
            if (groupPanel != null && groupPanel.ColumnWidth > 0)
            {
                double offset = HorizontalOffset + System.Math.Floor((ActualWidth / groupPanel.ColumnWidth - 1) / 2) * groupPanel.ColumnWidth;
                SetHorizontalOffset(offset);
            }
        }
    }
}
