using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	/// <summary>
	/// The zoom navigator of an editor canvas: a small picture of the whole content with a frame
	/// round the part the canvas shows at the current zoom and pan (PnZ). Dragging the frame pans
	/// the canvas. The picture is an image (SetNavigatorImage) or any brush, such as a
	/// VisualBrush of the player (SetNavigatorBrush).
	/// </summary>
	public class ImageNavigator : UserControl
	{
		private PanAndZoomCalculator _pnz;
		private Brush _content;
		private bool _dragging;
		private Point _lastPoint;

		public ImageNavigator()
		{
			Width = 160;
			Height = 120;
			Background = new SolidColorBrush(Color.FromArgb(0xA0, 0, 0, 0));
		}

		/// <summary>
		/// The canvas' zoom and pan; null lets go of it.
		/// </summary>
		public PanAndZoomCalculator PnZ
		{
			get { return _pnz; }
			set
			{
				if (_pnz == value)
					return;
				if (_pnz != null)
					_pnz.PropertyChanged -= OnPnZChanged;
				_pnz = value;
				if (_pnz != null)
					_pnz.PropertyChanged += OnPnZChanged;
				InvalidateVisual();
			}
		}

		public void SetNavigatorImage(BitmapSource image)
		{
			SetNavigatorBrush(image != null ? new ImageBrush(image) : null);
		}

		public void SetNavigatorBrush(Brush brush)
		{
			_content = brush;
			InvalidateVisual();
		}

		private void OnPnZChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}

		/// <summary>
		/// Where the whole content lies in this control: as large as fits, in the middle.
		/// </summary>
		private Rect PictureRect
		{
			get
			{
				if (_pnz == null || !_pnz.IsInitialized || _pnz.OriginalContentSize.Width <= 0 || _pnz.OriginalContentSize.Height <= 0)
					return Rect.Empty;
				Size content = _pnz.OriginalContentSize;
				double scale = Math.Min(ActualWidth / content.Width, ActualHeight / content.Height);
				double w = content.Width * scale;
				double h = content.Height * scale;
				return new Rect((ActualWidth - w) / 2.0, (ActualHeight - h) / 2.0, w, h);
			}
		}

		/// <summary>
		/// The shown part of the content, as a frame on the picture.
		/// </summary>
		private Rect ViewRect(Rect picture)
		{
			Rect content = _pnz.ContentRect;
			Rect shown = _pnz.DisplayedContentRect;
			if (content.IsEmpty || shown.IsEmpty || content.Width <= 0 || content.Height <= 0)
				return Rect.Empty;
			double sx = picture.Width / content.Width;
			double sy = picture.Height / content.Height;
			return new Rect(picture.X + (shown.X - content.X) * sx, picture.Y + (shown.Y - content.Y) * sy, shown.Width * sx, shown.Height * sy);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			Rect picture = PictureRect;
			if (picture.IsEmpty)
				return;
			if (_content != null)
				drawingContext.DrawRectangle(_content, null, picture);
			Rect view = ViewRect(picture);
			if (!view.IsEmpty)
			{
				Brush highlight = Application.Current != null ? Application.Current.Resources["Skin02_GeneralAppHighlight_Brush"] as Brush : null;
				drawingContext.DrawRectangle(null, new Pen(highlight ?? Brushes.White, 1), view);
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (PictureRect.IsEmpty)
				return;
			_dragging = CaptureMouse();
			_lastPoint = e.GetPosition(this);
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!_dragging)
				return;
			Point p = e.GetPosition(this);
			Rect picture = PictureRect;
			Rect content = _pnz.ContentRect;
			if (!picture.IsEmpty && !content.IsEmpty && picture.Width > 0 && picture.Height > 0)
			{
				// Moving the frame right shows content further right: the content moves left.
				double dx = (p.X - _lastPoint.X) * content.Width / picture.Width;
				double dy = (p.Y - _lastPoint.Y) * content.Height / picture.Height;
				_pnz.Pan = new Vector(_pnz.Pan.X - dx, _pnz.Pan.Y - dy);
			}
			_lastPoint = p;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (_dragging)
			{
				_dragging = false;
				ReleaseMouseCapture();
			}
		}
	}
}
