/*
 * Lets the user drag a rectangle over the zoomed preview and passes it to a red-eye operator in
 * source-image coordinates. The host model must be set with SetModel before Init, because Init and
 * the mouse handlers read its zoom, preview crop and image sizes. While the left button is held,
 * OnRender draws the drag rectangle clipped to the image. On release, the rectangle is converted
 * and given to the operator with SetRect. The operator's PropertyChanged events trigger a redraw
 * until Close unsubscribes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Interop;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	internal class RedEyeFrame : UserControl, IImageOperatorOvelayControl
	{
		public RedEyeFrame()
		{
			//  to get OnSizeChanged
			SizeChanged += OnSizeChanged;
		}

		public void SetModel(IImageOperatorOvelayControlHost pm)
		{
			MyModel = pm;
		}

		public bool Init(IImageOperator op, UIElement TheParent, UIElement TheImage)
		{
			// If the operator is not an ImageRedEye, nothing is subscribed, and Init returns
			// false.
			redeye = op as ImageRedEye;
			if (redeye != null)
			{
				redeye.PropertyChanged += OnRedEyeChanged;
				// The operator's input dimensions span the whole original image, starting at the
				// origin.
				redeye.indims = new FinalGeoDimensions(new Rect(0d, 0d, MyModel.OriginalImageSize.Width, MyModel.OriginalImageSize.Height));
			}
			parent = TheParent;
			image = TheImage;
			// An alpha-1 background is almost invisible but makes the whole control area receive
			// mouse input; a null background would not.
			this.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			this.Cursor = Cursors.Cross;
			// True only when the operator cast and both elements are present.
			return (redeye != null && parent != null && image != null);
		}
		public void Close()
		{
			if (redeye != null)
			{
				redeye.PropertyChanged -= OnRedEyeChanged;
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			_dragging = true;
			_startpt = e.GetPosition(this);
			// Capturing keeps move and up events coming even if the pointer leaves the control
			// during the drag.
			Mouse.Capture(this);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_dragging == true)
			{
				_endpt = e.GetPosition(this);
				this.InvalidateVisual();
			}
		}
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (_dragging == true)
			{
				_dragging = false;
				_endpt = e.GetPosition(this);
				// Rect from two points normalizes any drag direction, so dragging up-left works
				// the same as down-right.
				Rect r = new Rect(_startpt, _endpt);
				// Rect.Scale also scales the position. Example: zoom 2 and a drag from (10,20) to
				// (110,60) gives (5,10,50,20); offset by a crop origin (100,50), it becomes
				// (105,60,50,20) in user-image pixels.
				r.Scale(1 / MyModel.PnZ.ZoomFactor, 1 / MyModel.PnZ.ZoomFactor);
				r.Offset(MyModel.PreviewCropRect.X, MyModel.PreviewCropRect.Y);
				Rect rImage = new Rect(0, 0, MyModel.UserImage.PixelWidth, MyModel.UserImage.PixelHeight);
				// Clamps to the user image bounds; a rectangle wholly outside becomes Rect.Empty.
				r.Intersect(rImage);
				GeometricProcessingHelper tmpHlp = new GeometricProcessingHelper(MyModel.UserOperations, MyModel.OriginalImageSize, true);
				object[] rectOut = { r };
				// Maps the rectangle back through the user's geometric operations into
				// original-image coordinates; the result is written back into the array slot.
				tmpHlp.ObjectListToSource(rectOut, null);
				r = (Rect)rectOut[0];
				redeye.SetRect(r);
				Mouse.Capture(null);
			}
		}

		void OnSizeChanged(object sender, EventArgs e)
		{
		}

		void OnRedEyeChanged(object sender, PropertyChangedEventArgs a)
		{
			this.InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (MyModel == null) return;
			if (redeye == null) return;
			Pen lnBlackPen = new Pen((Brush)Application.Current.Resources["Skin02_GeneralAppHighlight_Brush"], 1);
			Rect rImage = new Rect(0, 0, MyModel.UserImage.PixelWidth, MyModel.UserImage.PixelHeight);
			if (rImage.IsEmpty)
			{
				return;
			}
			// just render the rect
			if (_dragging == true)
			{
				// Runs the same forward mapping as the mouse-up path, clips to the image, then
				// undoes the offset and zoom, so the outline shows only the part that will be
				// applied.
				Rect rZoom = new Rect(_startpt, _endpt);
				if (rZoom.IsEmpty)
				{
					return;
				}
				rZoom.Scale(1 / MyModel.PnZ.ZoomFactor, 1 / MyModel.PnZ.ZoomFactor);
				rZoom.Offset(MyModel.PreviewCropRect.X, MyModel.PreviewCropRect.Y);
				rZoom.Intersect(rImage);
				if (rZoom.IsEmpty)
				{
					return;
				}
				rZoom.Offset(-MyModel.PreviewCropRect.X, -MyModel.PreviewCropRect.Y);
				rZoom.Scale(MyModel.PnZ.ZoomFactor, MyModel.PnZ.ZoomFactor);
				drawingContext.DrawRectangle(null, lnBlackPen, rZoom);
			}
		}

		IImageOperatorOvelayControlHost MyModel;
		ImageRedEye redeye;
		UIElement parent;
		UIElement image;
		bool _dragging;
		Point _startpt;
		Point _endpt;

	}
	public static class RD
	{
		public static uint User = 201;
		public static uint Error = 0;
		public static uint Warning = 1;
		public static uint Info = 2;
		public static uint PIMMessage = 11;
		public static uint IPMMessage = 12;
		public static uint UIMessage = 13;
		public static uint ImgModelMessage = 14;
	}
}
