/*
 * Snaps vertical scrolling of a BrowserGroupPanel to whole rows: the viewport height is trimmed to
 * a row multiple, offsets are rounded to the nearest row, and each line step moves one row. When
 * the content is not a BrowserGroupPanel, measuring keeps the base size and offset changes are
 * ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {
	internal class BrowserVerticalSoftScrollInfo : SoftScrollInfo {
		protected override Size MeasureOverride(Size constraint) {
			Size desiredSize = base.MeasureOverride(constraint);
			BrowserGroupPanel bgp = ContentElement as BrowserGroupPanel;
			// Rounds down, so with row height 100 a desired height of 350 becomes 300; a row
			// height of zero or less leaves the base size unchanged.
			if (bgp != null && bgp.RowHeight > 0) {
				// Adjust desired height to multiple of row heights
				desiredSize.Height = Math.Floor(desiredSize.Height / bgp.RowHeight) * bgp.RowHeight;
			}
			return desiredSize;
		}

		public override void SetVerticalOffset(double offset) {
			BrowserGroupPanel bgp = ContentElement as BrowserGroupPanel;
			// With row height 100, offset 260 rounds to 300, which is then capped at the panel
			// height minus the viewport height.
			if (bgp != null) {
				// Offset to multiples of row height (limited to extent height)
				double rowOffset = Math.Round(offset / bgp.RowHeight) * bgp.RowHeight;
				double maxHeight = bgp.ActualHeight - this.ActualHeight;
				base.SetVerticalOffset(Math.Min(rowOffset, maxHeight));
			}
		}

		public override void LineUp() {
			BrowserGroupPanel bgp = ContentElement as BrowserGroupPanel;
			if (bgp != null) {
				double newOffset = VerticalOffset - bgp.RowHeight;
				SetVerticalOffset(Math.Max(newOffset, 0));
			}
		}

		public override void LineDown() {
			BrowserGroupPanel bgp = ContentElement as BrowserGroupPanel;
			// Steps only while one more row still starts inside the extent; the new offset then
			// goes through the same row snapping and cap.
			if (bgp != null && VerticalOffset + bgp.RowHeight < ExtentHeight) {
				double newOffset = VerticalOffset + bgp.RowHeight;
				SetVerticalOffset(newOffset);
			}
		}
	}
}
