/*
 * Horizontal strip of media tiles built on BaseSelectionControl. The constructor loads the markup
 * and gives the panel an empty item set, and the overrides expose the named template parts as
 * Panel and ScrollViwer. MediaBoxSoftScrollInfo, the scroll logic for such a strip, trims its
 * measured width to whole tile columns. It scrolls left and right by about half a visible page of
 * columns, and the offset never goes past the panel's right edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using System.Windows.Media.Animation;
using avx = System.Windows.Input;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
	public partial class MediaEditorBottomControl : BaseSelectionControl
	{
		public MediaEditorBottomControl()
		{
			InitializeComponent();
			Init();
		}

		/// <summary>
		/// The item is converted to an index into the panel items. The offset left + (width -
		/// viewerWidth) / 2 centres the tile: left 400, width 100 and a viewer 600 wide give 150,
		/// so the visible range is 150 to 750 with its centre at 450.
		/// </summary>
		public void CenterItemHorizontally(object item)
		{
			if (Panel != null)
			{
				Rect itemRect = Panel.GetItemRect(Panel.Items[Convert.ToInt32(item)]);
				if (!itemRect.IsEmpty)
				{
					PART_browserScrollViewer.ScrollToHorizontalOffset(itemRect.Left + (itemRect.Width - PART_browserScrollViewer.ActualWidth) / 2);
				}
			}
			else if (IsVisible)
			{ // try later
				// When there is no panel yet and the control is visible, the same call is queued
				// at Background priority to try again.
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<Object>(CenterItemHorizontally), item);
			}
		}

		protected override VirtualizingTilePanel Panel
		{
			get { return PART_virtualizingTilePanel; }
		}

		protected override SoftScrollViewer ScrollViwer
		{
			get { return PART_browserScrollViewer; }
		}
	}

	class MediaBoxSoftScrollInfo : SoftScrollInfo
	{
        protected override Size MeasureOverride(Size constraint)
        {
            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> MeasureOverride processing", "Started");

            Size desiredSize = base.MeasureOverride(constraint);

            var border = this.ContentElement as Border;
            VirtualizingTilePanel virtualizingTilePanel = border.Child as VirtualizingTilePanel;
            // Measured width is cut down to whole columns: 530 with 100-wide columns gives 500.
            if (virtualizingTilePanel != null && virtualizingTilePanel.ColumnWidth > 0)
            {
                desiredSize.Width = Math.Floor(desiredSize.Width / virtualizingTilePanel.ColumnWidth) *
                                    virtualizingTilePanel.ColumnWidth;
            }

            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> MeasureOverride processing", "Finished");
            return desiredSize;
        }

		public override void SetHorizontalOffset(double offset)
		{
			var border = this.ContentElement as Border;
			VirtualizingTilePanel virtualizingTilePanel = border.Child as VirtualizingTilePanel;
			if (virtualizingTilePanel != null)
			{
				// The largest offset is the panel width minus this viewer's width. No lower clamp
				// is applied here, and LineLeft clamps at zero itself.
				double maxHorizontalOffset = virtualizingTilePanel.ActualWidth - ActualWidth;

				base.SetHorizontalOffset(Math.Min(offset, maxHorizontalOffset));
			}
		}

		public override void LineLeft()
		{
            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> Left arrow clicked", "Started");
			var border = this.ContentElement as Border;
			VirtualizingTilePanel virtualizingTilePanel = border.Child as VirtualizingTilePanel;
			if (virtualizingTilePanel != null)
			{
				// The step is floor((viewport / column - 1) / 2) columns. A viewport 650 wide with
				// 100-wide columns gives floor(2.75) = 2 columns, or 200. With fewer than three
				// columns visible the step is zero.
				double newHorizontalOffset = HorizontalOffset - (Math.Floor((ActualWidth / virtualizingTilePanel.ColumnWidth - 1) / 2) * virtualizingTilePanel.ColumnWidth);
				SetHorizontalOffset(Math.Max(newHorizontalOffset, 0));
			}
            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> Left arrow clicked", "Finished");
		}

		public override void LineRight()
		{
            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> Right arrow clicked", "Started");
			var border = this.ContentElement as Border;
			VirtualizingTilePanel virtualizingTilePanel = border.Child as VirtualizingTilePanel;
			if (virtualizingTilePanel != null)
			{
				double newHorizontalOffset = HorizontalOffset + (Math.Floor((ActualWidth / virtualizingTilePanel.ColumnWidth - 1) / 2) * virtualizingTilePanel.ColumnWidth);
				// No clamp is needed here because SetHorizontalOffset caps the offset at the
				// panel's right edge.
				SetHorizontalOffset(newHorizontalOffset);
			}
            Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl.MediaBoxSoftScrollInfo -> Right arrow clicked", "Finished");
		}

	}
}
