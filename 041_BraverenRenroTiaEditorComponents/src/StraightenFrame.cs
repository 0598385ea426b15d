/*
 * Provides the interactive overlay for straightening an image: dragging rotates a preview, and two
 * rulers or a dotted grid act as alignment guides. The host model must be set with SetModel before
 * Init. Init records the committed angle and the source-space corners of the current clip. It then
 * replaces the image Rectangle's fill with an ImageBrush of a preview that has no geometric
 * operations applied. ApplyStraighten rebuilds that brush's transform whenever the angle or the
 * layout changes, and Close restores the original fill and removes the parent's clip. The ruler
 * position, hit size and grid mode are static, so every instance shares them and they persist
 * between uses.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class StraightenFrame : UserControl, IImageOperatorOvelayControl
	{
		public StraightenFrame()
		{
			SizeChanged += OnSizeChanged;
			Cursor = Cursors.ScrollWE;
			_MainGrid = new Grid();
			_MainGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
			_MainGrid.VerticalAlignment = VerticalAlignment.Stretch;
			// hit test white area
			_MainGrid.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			// create rulers
			_cRulers = new Canvas();
			_rRulerHor = new Rectangle();
			_rRulerHor.Fill = (SolidColorBrush)Application.Current.Resources["Skin02_GeneralAppHighlight_Brush"];
			_rRulerHor.Height = 2;
			_rRulerHor.Cursor = Cursors.SizeNS;
			// _GridMode is static, so the initial visibility follows whatever mode the last
			// instance left.
			_rRulerHor.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
			_cRulers.Children.Add(_rRulerHor);
			_rRulerVer = new Rectangle();
			_rRulerVer.Fill = (SolidColorBrush)Application.Current.Resources["Skin02_GeneralAppHighlight_Brush"];
			_rRulerVer.Width = 2;
			_rRulerVer.Cursor = Cursors.SizeWE;
			_rRulerVer.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
			_cRulers.Children.Add(_rRulerVer);
			_rRulerCenter = new Rectangle();
			// An alpha-1 fill makes this square hit-testable; it is the handle for moving both
			// rulers at once.
			_rRulerCenter.Fill = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			_rRulerCenter.Width = _iRulerHitSize;
			_rRulerCenter.Height = _iRulerHitSize;
			_rRulerCenter.Cursor = Cursors.SizeAll;
			_rRulerCenter.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
			_cRulers.Children.Add(_rRulerCenter);
			// put it in our grid
			_MainGrid.Children.Add(_cRulers);

			//create protractor
			_protractor = new System.Windows.Shapes.Path();
			_protractor.Data = (GeometryGroup)Application.Current.Resources["SkinProtractorGeometry"];
			_protractor.HorizontalAlignment = HorizontalAlignment.Center;
			_protractor.VerticalAlignment = VerticalAlignment.Center;
			_protractor.Width = 120;
			_protractor.Height = 120;
			_protractor.Stretch = Stretch.Fill;
			_protractor.Fill = Brushes.LightGray;
			_protractor.Opacity = 0.8;

			//create Text angle
			_angleText = new Label();
			_angleText.Style = (Style)Application.Current.Resources["Skin02_StraightenTool_Style"];
			_angleText.HorizontalAlignment = HorizontalAlignment.Center;
			_angleText.VerticalAlignment = VerticalAlignment.Center;
			_angleText.Foreground = Brushes.White;
			_angleText.Opacity = 0.9;

			_MainGrid.Children.Add(_protractor);
			_MainGrid.Children.Add(_angleText);
			Content = _MainGrid;
		}

		public void SetModel(IImageOperatorOvelayControlHost pm)
		{
			this.MyModel = pm;
		}

		public bool Init(IImageOperator op, UIElement TheParent, UIElement TheImage)
		{
			straighten = op as ImageStraighten;
			if (straighten == null || TheParent == null || TheImage == null)
			{
				return false;
			}
			// find the original straighten operation, to get the original straighten angle
			int i = MyModel.UserOperations.GetLatestInstanceIndex(straighten.ID);
			if (i != -1)
			{
				_OrgStraightenAngle = (MyModel.UserOperations[i] as ImageStraighten).Angle;
				straighten.ApplyAngle(_OrgStraightenAngle);
			}
			straighten.PropertyChanged += OnStraightenChanged;
			parent = TheParent;
			image = TheImage;
			// we want the angle between the original image corners
			GeometricProcessingHelper tmpHlp = new GeometricProcessingHelper(MyModel.UserOperations, new System.Windows.Size(MyModel.OriginalImage.PixelWidth, MyModel.OriginalImage.PixelHeight), true);
			Rect finalClip = tmpHlp.FinalClipping;
			_initLT = tmpHlp.GetSourcePoint(new Point(0, 0), null);
			_initRT = tmpHlp.GetSourcePoint(new Point(finalClip.Width, 0), null);
			_initLB = tmpHlp.GetSourcePoint(new Point(0, finalClip.Height), null);
			_initRB = tmpHlp.GetSourcePoint(new Point(finalClip.Width, finalClip.Height), null);
			Vector origVector = new Vector(1, 0);
			Vector newVector = new Vector(_initRT.X - _initLT.X, _initRT.Y - _initLT.Y);
			// Angle in degrees of the clip's top edge as seen in source space. Example: LT mapped
			// to (0,0) and RT to (100,10) gives about 5.71.
			_OrgAngle = Vector.AngleBetween(origVector, newVector);
			// prepare a preview image on which we will do all calculation
			// extract non geometric operation and rendrer preview image ;
			ImageOperations nonGeoOps = MyModel.UserOperations.CreateExtractedNonGeoProcessing() as ImageOperations;
			ImageViewer nonGeoViewer = new ImageViewer();
			nonGeoViewer.UserOperations = nonGeoOps;
			nonGeoViewer.Source = MyModel.OriginalImage;
			nonGeoViewer.StartPoint = ImageViewerStartPoint.StartAtUserOperations;
			nonGeoViewer.WantFinalClipping = false;
			nonGeoViewer.TransformPreview();
			PreviewImage = nonGeoViewer.ResultImage;
			nonGeoViewer.Clean();
			// save the current brush
			orgBrush = (image as Rectangle).Fill;
			ImageBrush tmpBrush = new ImageBrush();
			tmpBrush.Stretch = Stretch.None;
			tmpBrush.AlignmentX = AlignmentX.Left;
			tmpBrush.AlignmentY = AlignmentY.Top;
			// With Stretch None and absolute viewbox and viewport equal to the preview's pixel
			// size, one brush unit corresponds to one preview pixel. The transforms in
			// ApplyStraighten therefore work in preview coordinates.
			tmpBrush.Viewbox = new Rect(0, 0, PreviewImage.PixelWidth, PreviewImage.PixelHeight);
			tmpBrush.ViewboxUnits = BrushMappingMode.Absolute;
			tmpBrush.Viewport = new Rect(0, 0, PreviewImage.PixelWidth, PreviewImage.PixelHeight);
			tmpBrush.ViewportUnits = BrushMappingMode.Absolute;
			tmpBrush.ImageSource = PreviewImage;
			(image as Rectangle).Fill = tmpBrush;

			//set protractor initial angle
			RotateTransform rt = new RotateTransform(straighten.Angle, _protractor.Width / 2, _protractor.Height / 2);
			_protractor.RenderTransform = rt;
			//set text angle
			_angleText.Content = straighten.Angle.ToString("F2") + "°";

			return true;
		}
		public void Close()
		{
			straighten.PropertyChanged -= OnStraightenChanged;
			RemoveStraighten();
		}
		public StraightenFrameGridMode GridMode
		{
			get { return _GridMode; }
			set
			{
				// Visibility changes only on an actual change; because the field is static, the
				// new mode carries over to later instances.
				if (value != _GridMode)
				{
					_GridMode = value;
					_rRulerHor.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
					_rRulerVer.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
					_rRulerCenter.Visibility = _GridMode == StraightenFrameGridMode.StraightenFrameRuler ? Visibility.Visible : Visibility.Hidden;
					this.InvalidateVisual();
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			_MainGrid.Arrange(new Rect(finalSize));
			if (MyModel == null || image == null)
			{
				return finalSize;
			}
			// Every arrange pass recomputes the brush transform and the grid bitmap, so zoom and
			// pan layout changes are reflected. Before Init, only the grid is arranged.
			ApplyStraighten();
			NewGridImage();
			return finalSize;
		}

		void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// update rulers
			_rRulerHor.Width = e.NewSize.Width;
			// Rulers sit at fractions of the size. Example: 800x600 with center (.5,.5) puts the
			// horizontal ruler at top 300 and the center square at 300 - 20/2 = 290 (integer
			// halving).
			Canvas.SetTop(_rRulerHor, e.NewSize.Height * _ptRulersCenter.Y);
			Canvas.SetTop(_rRulerCenter, e.NewSize.Height * _ptRulersCenter.Y - _iRulerHitSize / 2);
			_rRulerVer.Height = e.NewSize.Height;
			Canvas.SetLeft(_rRulerVer, e.NewSize.Width * _ptRulersCenter.X);
			Canvas.SetLeft(_rRulerCenter, e.NewSize.Width * _ptRulersCenter.X - _iRulerHitSize / 2);
		}

		void OnStraightenChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == straighten && e.PropertyName == "Angle")
			{
				ApplyStraighten();
			}
		}

		void NewGridImage()
		{
			if (MyModel == null || image == null || parent == null)
			{
				return;
			}
			if (_GridMode == StraightenFrameGridMode.StraightenFrameRuler)
			{
				// Ruler mode draws no grid, so the bitmap is dropped and OnRender skips it.
				ri = null;
				rControl = new Rect(0, 0, 0, 0);
				return;
			}
			// The control's own canvas position and explicit size give the zoomed frame; a zero
			// size means layout has not produced it yet.
			Rect rZoom = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
			if (rZoom.Width == 0 || rZoom.Height == 0)
			{
				return;
			}
			Rect rc = new Rect(MyModel.PnZ.CanvasSize);
			// Keeps only the on-screen part. Example: control at (-100,-50) sized 2000x1500 on an
			// 800x600 canvas gives rc = (100,50,800,600).
			rc.X = Math.Max(0, -rZoom.X);
			rc.Y = Math.Max(0, -rZoom.Y);
			rc.Width = Math.Min(rZoom.Width, rc.Width);
			rc.Height = Math.Min(rZoom.Height, rc.Height);
			// When only the position changed, the existing bitmap is reused and just placed at the
			// new offset.
			if (!rControl.IsEmpty && rc.Width == rControl.Width && rc.Height == rControl.Height)
			{
				rControl = rc;
				return;
			}

			rControl = rc;
			GeometryGroup geoGrp = new GeometryGroup();
			RectangleGeometry rr = new RectangleGeometry(new Rect(rControl.Size));
			rr.Freeze();
			geoGrp.Children.Add(rr);
			// Lines start at 50 and stop before the edge. Example: height 600 yields horizontal
			// lines at 50 through 550, eleven in all, plus the border rectangle.
			int nLineInterval = 50;
			for (double y = nLineInterval; y < rControl.Height; y += nLineInterval)
			{
				Point p0 = new Point(1, y);
				Point p1 = new Point(rControl.Width, y);
				LineGeometry line = new LineGeometry(p0, p1);
				line.Freeze();
				geoGrp.Children.Add(line);
			}

			for (double x = nLineInterval; x < rControl.Width; x += nLineInterval)
			{
				Point p0 = new Point(x, 0);
				Point p1 = new Point(x, rControl.Height);
				LineGeometry line = new LineGeometry(p0, p1);
				line.Freeze();
				geoGrp.Children.Add(line);
			}
			geoGrp.Freeze();
			Pen lnBlackPen = new Pen((Brush)Application.Current.Resources["Skin02_GeneralAppHighlight_Brush"], 1);
			lnBlackPen.DashStyle = DashStyles.Dot;
			GeometryDrawing gd = new GeometryDrawing(null, lnBlackPen, geoGrp);
			DrawingVisual dv = new DrawingVisual();
			DrawingContext dc = dv.RenderOpen();
			dc.DrawGeometry(null, lnBlackPen, geoGrp);
			dc.Close();
			// The grid is rendered once to a 96-dpi bitmap so OnRender only draws an image instead
			// of many geometries.
			ri = new RenderTargetBitmap((int)rControl.Width, (int)rControl.Height, 96, 96, PixelFormats.Pbgra32);
			ri.Render(dv);
			this.InvalidateVisual();
		}

		void ApplyStraighten()
		{
			if (MyModel == null || image == null || parent == null)
			{
				return;
			}
			Rect rZoom = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
			if (rZoom.Width == 0 || rZoom.Height == 0)
			{
				return;
			}
			// Clips the parent to the frame so the enlarged, rotated brush does not spill outside
			// it.
			parent.Clip = new RectangleGeometry(rZoom);
			Point ptZoomCenter = new Point(rZoom.Width / 2, rZoom.Height / 2);
			TransformGroup tg = new TransformGroup();
			Point ptOrgCenter = GeometricProcessingHelper.GetCenter(_initLT, _initRB);
			// The net rotation is the change from the committed angle, minus the clip's own source
			// tilt, applied about the clip center. Example: _OrgAngle 5, committed 5, current 8
			// gives -2 degrees.
			RotateTransform rt = new RotateTransform(-_OrgAngle - _OrgStraightenAngle + straighten.Angle, ptOrgCenter.X, ptOrgCenter.Y);
			tg.Children.Add(rt);
			// translate to now center
			tg.Children.Add(new TranslateTransform(ptZoomCenter.X - ptOrgCenter.X, ptZoomCenter.Y - ptOrgCenter.Y));
			// scale it to user zoom value first ! need this value for the scale condition
			if (MyModel.PnZ.ZoomFactor != 1)
			{
				// Zoom is applied about the control center, after the centering translation.
				ScaleTransform st0 = new ScaleTransform(MyModel.PnZ.ZoomFactor, MyModel.PnZ.ZoomFactor, ptZoomCenter.X, ptZoomCenter.Y);
				tg.Children.Add(st0);
			}
			// know scale until we fall in the image
			double nOrgLength = GeometricProcessingHelper.Distance(ptOrgCenter, _initLT);
			// Rotates the clip corners the opposite way, which places the frame over the preview
			// image as the new angle would see it.
			RotateTransform rt2 = new RotateTransform(_OrgStraightenAngle - straighten.Angle, ptOrgCenter.X, ptOrgCenter.Y);
			Point firstPoint = rt2.Transform(_initLT);
			Point secondPoint = rt2.Transform(_initRT);
			Point thirdPoint = rt2.Transform(_initLB);
			Point fourthPoint = rt2.Transform(_initRB);
			GeometricProcessingHelper.SortCorners(ref firstPoint, ref secondPoint, ref thirdPoint, ref fourthPoint);
			Rect rImage = new Rect(0, 0, PreviewImage.PixelWidth, PreviewImage.PixelHeight);
			// if corners are outside image, calculate the point where the line from the center to corner crosses the edges
			firstPoint = GeometricProcessingHelper.FindCloserIntersection(ptOrgCenter, firstPoint, rImage.BottomLeft, rImage.TopLeft, rImage.TopRight);
			secondPoint = GeometricProcessingHelper.FindCloserIntersection(ptOrgCenter, secondPoint, rImage.TopLeft, rImage.TopRight, rImage.BottomRight);
			thirdPoint = GeometricProcessingHelper.FindCloserIntersection(ptOrgCenter, thirdPoint, rImage.TopLeft, rImage.BottomLeft, rImage.BottomRight);
			fourthPoint = GeometricProcessingHelper.FindCloserIntersection(ptOrgCenter, fourthPoint, rImage.BottomLeft, rImage.BottomRight, rImage.TopRight);

			// check wether we're out of the image
			Vector firstlSide = new Vector(ptOrgCenter.X - firstPoint.X, ptOrgCenter.Y - firstPoint.Y);
			Vector secondSide = new Vector(ptOrgCenter.X - secondPoint.X, ptOrgCenter.Y - secondPoint.Y);
			Vector thirdSide = new Vector(ptOrgCenter.X - thirdPoint.X, ptOrgCenter.Y - thirdPoint.Y);
			Vector fourthSide = new Vector(ptOrgCenter.X - fourthPoint.X, ptOrgCenter.Y - fourthPoint.Y);
			// which edge is the closest to center
			double minSide = Math.Min(firstlSide.Length, secondSide.Length);
			minSide = Math.Min(minSide, thirdSide.Length);
			minSide = Math.Min(minSide, fourthSide.Length);
			minSide = Math.Min(minSide, nOrgLength);

			// Enlarges just enough that the frame stays inside image content. Example: nOrgLength
			// 500 and shortest ray 400 add a 1.25 scale about the control center.
			if (minSide < nOrgLength)
			{
				// need to scale up
				ScaleTransform st = new ScaleTransform(nOrgLength / minSide, nOrgLength / minSide, ptZoomCenter.X, ptZoomCenter.Y);
				tg.Children.Add(st);
			}

			ImageBrush ib = (image as Rectangle).Fill as ImageBrush;
			ib.Transform = tg;

			// transform protractor and Text
			RotateTransform rtAngle = new RotateTransform(straighten.Angle, _protractor.Width / 2, _protractor.Height / 2);
			_protractor.RenderTransform = rtAngle;

			//set text angle
			_angleText.Content = straighten.Angle.ToString("F2") + "°";
		}
		void RemoveStraighten()
		{
			// Puts the saved brush back and clears its transform, so the image shows its normal
			// rendering again.
			if (image != null)
			{
				(image as Rectangle).Fill = orgBrush;
				(image as Rectangle).Fill.Transform = null;
			}
			if (parent != null)
			{
				parent.Clip = null;
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			if (ri != null && !rControl.IsEmpty)
			{
				// overkill, an image with an opacity should do
				drawingContext.DrawImage(ri, rControl);
			}
		}

		/// <summary>
		/// Sets DragRuler to 0 for an angle drag, 1 for the vertical ruler, 2 for the horizontal
		/// ruler or 3 for both, and sets the matching cursor. The center square wins first, then
		/// the horizontal ruler, then the vertical ruler. A ruler counts as hit within half the hit
		/// size of the pointer. Example: ruler at y 300 and pointer at y 305 give 295 &lt; 300 &lt;
		/// 315.
		/// </summary>
		void SetRulerModeAndCursor(MouseEventArgs e)
		{
			double x = e.GetPosition(this).X;
			double y = e.GetPosition(this).Y;
			double yHor = Canvas.GetTop(_rRulerHor);
			double xVer = Canvas.GetLeft(_rRulerVer);
			// freehand mode
			if ((int)GridMode == 0)
			{
				DragRuler = 0;
				this.Cursor = ((CursorHelper)Application.Current.Resources["Skin02_StraightenHand_Cursor"]).Cursor;
				return;
			}
			// or we are inside the hit test square, or y or x positions are close
			if (e.OriginalSource == _rRulerCenter)
			{
				DragRuler = 3;
				this.Cursor = _rRulerCenter.Cursor;
			}
			else if (e.OriginalSource == _rRulerHor || (yHor > (y - _iRulerHitSize / 2) && yHor < (y + _iRulerHitSize / 2)))
			{
				DragRuler = 2;
				this.Cursor = _rRulerHor.Cursor;
			}
			else if (e.OriginalSource == _rRulerVer || (xVer > (x - _iRulerHitSize / 2) && xVer < (x + _iRulerHitSize / 2)))
			{
				DragRuler = 1;
				this.Cursor = _rRulerVer.Cursor;
			}
			else
			{
				DragRuler = 0;
				this.Cursor = ((CursorHelper)Application.Current.Resources["Skin02_StraightenHand_Cursor"]).Cursor;
			}
		}
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			// tricky little logic here
			SetRulerModeAndCursor(e);
			// The start position is recorded even when a ruler drag is chosen; only the default
			// branch uses it afterwards.
			straighten.SetStartPosition(e.GetPosition(this));
			Mouse.Capture(this);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Mouse.Captured == this)
			{
				double newXY;
				switch (DragRuler)
				{
					case 1:
						// ruler vertical only
						newXY = Math.Min(Math.Max(0, e.GetPosition(this).X), this.ActualWidth - 2);
						Canvas.SetLeft(_rRulerVer, newXY);
						Canvas.SetLeft(_rRulerCenter, newXY - _iRulerHitSize / 2);
						_ptRulersCenter.X = newXY / this.ActualWidth;
						break;
					case 2:
						// ruler horizontal only
						newXY = Math.Min(Math.Max(0, e.GetPosition(this).Y), this.ActualHeight - 2);
						Canvas.SetTop(_rRulerHor, newXY);
						Canvas.SetTop(_rRulerCenter, newXY - _iRulerHitSize / 2);
						_ptRulersCenter.Y = newXY / this.ActualHeight;
						break;
					case 3:
						// both
						newXY = Math.Min(Math.Max(0, e.GetPosition(this).X), this.ActualWidth - 2);
						Canvas.SetLeft(_rRulerVer, newXY);
						Canvas.SetLeft(_rRulerCenter, newXY - _iRulerHitSize / 2);
						_ptRulersCenter.X = newXY / this.ActualWidth;
						newXY = Math.Min(Math.Max(0, e.GetPosition(this).Y), this.ActualHeight - 2);
						Canvas.SetTop(_rRulerHor, newXY);
						Canvas.SetTop(_rRulerCenter, newXY - _iRulerHitSize / 2);
						_ptRulersCenter.Y = newXY / this.ActualHeight;
						break;
					default:
						// do straightenin
						_straightenAngleChange = true;
						straighten.CalculateAngle(e.GetPosition(this), new System.Windows.Size(this.ActualWidth, this.ActualHeight));
						break;
				}
			}
			else
			{
				// When the pointer is not captured, the mode and cursor are updated while it
				// hovers.
				SetRulerModeAndCursor(e);
			}
		}
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			Mouse.Capture(null);

			if (_straightenAngleChange)
			{
				// The committed angle is applied only after an angle drag; ruler drags and plain
				// clicks skip it.
				straighten.ApplyAngleAfterButtonUp();
				_straightenAngleChange = false;
			}
		}
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			// A double click resets the operator; its change notification then reaches
			// ApplyStraighten through OnStraightenChanged.
			straighten.Reset();
		}

		IImageOperatorOvelayControlHost MyModel;
		ImageStraighten straighten;
		UIElement parent;
		UIElement image;
		Point _initLT;
		Point _initRT;
		Point _initLB;
		Point _initRB;
		BitmapSource PreviewImage;
		Brush orgBrush;
		/// <summary>
		/// Angle of the latest committed straighten operation, used as the baseline for relative
		/// rotation.
		/// </summary>
		double _OrgStraightenAngle;
		/// <summary>
		/// Source-space tilt of the current clip's top edge, computed in Init.
		/// </summary>
		double _OrgAngle;
		RenderTargetBitmap ri;
		/// <summary>
		/// Starts empty so the first grid build always renders a bitmap.
		/// </summary>
		Rect rControl = Rect.Empty;
		Grid _MainGrid;
		System.Windows.Shapes.Path _protractor;
		System.Windows.Controls.Label _angleText;
		Canvas _cRulers;
		Rectangle _rRulerHor;
		Rectangle _rRulerVer;
		Rectangle _rRulerCenter;
		int DragRuler;
		/// <summary>
		/// Fractions of the control size for the ruler crossing; shared by all instances.
		/// </summary>
		static Point _ptRulersCenter = new Point(.5, .5);
		static int _iRulerHitSize = 20;
		static StraightenFrameGridMode _GridMode = StraightenFrameGridMode.StraightenFrameGrid;
		bool _straightenAngleChange = false;
	}
}
