/*
 * Sizes a frame to outline either one browser item or, when that item is selected, every selected
 * item visible in the list box. Measuring rebuilds the outline rectangles in geometryGroup and
 * moves the enclosing DropFeedbackControl so the frame lines up with the items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {
	internal partial class SelectedItemsFrame : UserControl {
		public static readonly DependencyProperty ItemsContainerProperty =
			DependencyProperty.Register("ItemsContainer", typeof(object), typeof(SelectedItemsFrame), new UIPropertyMetadata(0));
		public object ItemsContainer {
			get { return this.GetValue(ItemsContainerProperty); }
			set { this.SetValue(ItemsContainerProperty, value); }
		}

		double _borderThickness;
		public SelectedItemsFrame() {
			InitializeComponent();
			_borderThickness = (double)Resources["borderThickness"];
		}

		protected override Size MeasureOverride(Size constraint) {
			IBrowserItemModel ibim = DataContext as IBrowserItemModel;
			BrowserListBox browserListBox = (BrowserListBox)ItemsContainer;
			double halfBorderThickness = _borderThickness/2;
			Size desiredSize = new Size(0,0);

			geometryGroup.Children.Clear();

			Rect ItemRect = browserListBox.GetItemRect(ibim.RecordId);
			if (ItemRect.IsEmpty)
				return desiredSize;

			// Inflating by half the border centres the stroke just outside the item; the second
			// half-inflation makes the measured size include the whole border. With border 2, an
			// 80×60 item gives an 84×64 size.
			ItemRect.Inflate(halfBorderThickness, halfBorderThickness);
			RectangleGeometry rectGeom = new RectangleGeometry(ItemRect);
			geometryGroup.Children.Add(rectGeom);

			ItemRect.Inflate(halfBorderThickness, halfBorderThickness);

			DropFeedbackControl dropFeedbackControl = VisualTree.FindAssignableParent<DropFeedbackControl>(this);

			// An unselected item is outlined alone, and the frame is moved up and left by one
			// border width.
			if (!ibim.LibraryModel.SelectedRecords.Contains(ibim.RecordId)) {
				desiredSize.Width = ItemRect.Width;
				desiredSize.Height = ItemRect.Height;

				if (dropFeedbackControl != null)
					dropFeedbackControl.TopLeft = new Point(-_borderThickness,-_borderThickness);

				return desiredSize;
			}

			Rect multipleRect = Rect.Empty;
			// Only rectangles that overlap the list box's visible height are outlined and joined
			// into the union.
			foreach (Rect rect in browserListBox.SelectedItemsRectangles) {
				// Skip if outside
				if (!rect.IsEmpty && rect.Bottom >= 0 && rect.Top <= browserListBox.ActualHeight) {

					Rect itemrect = rect;
					itemrect.Inflate(halfBorderThickness, halfBorderThickness);
					rectGeom = new RectangleGeometry(itemrect);
					geometryGroup.Children.Add(rectGeom);

					itemrect.Inflate(halfBorderThickness, halfBorderThickness);
					multipleRect.Union(itemrect);
				}
			}
			if (!multipleRect.IsEmpty) {
				desiredSize.Width = multipleRect.Width;
				desiredSize.Height = multipleRect.Height;
			}

			// Offsets the frame from this item to the union's top-left corner, so the outline
			// covers all visible selected items.
			if (dropFeedbackControl != null)
				dropFeedbackControl.TopLeft = new Point(multipleRect.Left-ItemRect.Left-_borderThickness, multipleRect.Top-ItemRect.Top-_borderThickness);

			return desiredSize;
		}
	}
}
