/*
 * Draws an editable pan-and-zoom frame over a video preview and turns mouse drags on it into
 * changes on a PanAndZoomFrameModel. Ten invisible Thumbs are kept as visual children: an interior
 * one for moving, eight on edges and corners for zooming, and one for rotating. ArrangeOverride
 * places them on the handle points of the model's FrameDescribe, and OnRender draws the visible
 * outline and dots at the same points. Drag handlers write back through SetRect, SetParam or
 * SetAngle, and the model's FrameDescribe change notification triggers a new layout and render.
 * InnerGrabCalculator sizes the interior move areas of three frames from the distances between
 * their centres.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace MediaEditor
{

	public class PanAndZoomFrameControl : UserControl
	{
		/// <summary>
		/// The change callback moves the PropertyChanged subscription from the old model to the new
		/// one.
		/// </summary>
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MediaEditor.PanAndZoomFrameModel), typeof(PanAndZoomFrameControl), new UIPropertyMetadata(new PropertyChangedCallback(PanAndZoomFrameControl.OnModelChanged)));

		/// <summary>
		/// Mirror of Model, kept so the callback can still unsubscribe from the previous model
		/// after the property value has changed.
		/// </summary>
		private PanAndZoomFrameModel _model;

		/// <summary>
		/// Only the CLR setter below copies the value onto Ithumb; values applied through SetValue,
		/// a binding or a style reach the property store without touching the thumb.
		/// </summary>
		public static readonly DependencyProperty DragMoveCursorProperty = DependencyProperty.Register("DragMoveCursor", typeof(System.Windows.Input.Cursor), typeof(PanAndZoomFrameControl), new PropertyMetadata(System.Windows.Input.Cursors.SizeAll));

		private static void OnModelChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			PanAndZoomFrameControl _d = d as PanAndZoomFrameControl;
			if (_d == null)
				return;
			// Unsubscribing first means a replaced model no longer causes redraws of this control.
			if (_d._model != null)
				_d._model.PropertyChanged -= _d.OnModelPropertyChanged;
			_d._model = e.NewValue as PanAndZoomFrameModel;
			if (_d._model != null)
				_d._model.PropertyChanged += _d.OnModelPropertyChanged;
		}

		public PanAndZoomFrameModel Model
		{
			get { return (PanAndZoomFrameModel)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// InvalidateVisual forces a new layout pass before OnRender, so the thumbs are
			// re-placed as well as the outline redrawn.
			if (e.PropertyName == "FrameDescribe")
			{
				InvalidateVisual();
			}
		}


		/// <summary>
		/// Holds all ten thumbs; VisualChildrenCount and GetVisualChild expose it to WPF, so thumbs
		/// must be added here to be laid out and hit-tested.
		/// </summary>
		private VisualCollection vc;
		private Thumb Ithumb, Lthumb, Tthumb, Rthumb, Bthumb, LTthumb, RTthumb, LBthumb, RBthumb, RotateThumb;
		/// <summary>
		/// Half the side of each handle's hit square, copied from br when the control is built:
		/// with br at 6 each thumb is 12 by 12, centred on its handle point.
		/// </summary>
		private double r = InnerGrabCalculator.br;
		/// <summary>
		/// Radius of the dots OnRender draws on the handles and the centre.
		/// </summary>
		private readonly double er = 4;
		/// <summary>
		/// Mouse position at the last processed drag step; the move and zoom handlers reset it
		/// after each step, so each step works on the increment only.
		/// </summary>
		private System.Windows.Point PStart;
		private System.Windows.Point PLast;
		private System.DateTime _lastGetCursorTime = DateTime.Now;
		/// <summary>
		/// Foreground binding saved on mouse enter so that mouse leave can restore it after
		/// ActiveBrush replaces it.
		/// </summary>
		private BindingBase savForegroundBinding;


		public PanAndZoomFrameControl()
		{
			vc = new VisualCollection(this);

			// Move thumb; ArrangeOverride stretches it over the content area and clips it to the
			// rotated inner grab rectangle, so only that region starts a move.
			Ithumb = new Thumb();
			Ithumb.Cursor = System.Windows.Input.Cursors.SizeAll;
			Ithumb.Opacity = 0;
			Ithumb.DragStarted += DragStarted;
			Ithumb.DragDelta += IThumbDrag;
			Ithumb.DragCompleted += DragCompleted;
			vc.Add(Ithumb);

			// Edge and corner thumbs all share PThumbDrag, which tells them apart by sender; their
			// cursor angles here assume no rotation and ArrangeOverride replaces them by angles
			// offset by ParR.
			Lthumb = new Thumb();
			Lthumb.Cursor = SequenceHelper.GetResizeCursor(0);
			Lthumb.Opacity = 0;
			Lthumb.DragStarted += DragStarted;
			Lthumb.DragDelta += PThumbDrag;
			Lthumb.DragCompleted += DragCompleted;
			vc.Add(Lthumb);

			Tthumb = new Thumb();
			Tthumb.Cursor = SequenceHelper.GetResizeCursor(90);
			Tthumb.Opacity = 0;
			Tthumb.DragStarted += DragStarted;
			Tthumb.DragDelta += PThumbDrag;
			Tthumb.DragCompleted += DragCompleted;
			vc.Add(Tthumb);

			Rthumb = new Thumb();
			Rthumb.Cursor = SequenceHelper.GetResizeCursor(0);
			Rthumb.Opacity = 0;
			Rthumb.DragStarted += DragStarted;
			Rthumb.DragDelta += PThumbDrag;
			Rthumb.DragCompleted += DragCompleted;
			vc.Add(Rthumb);

			Bthumb = new Thumb();
			Bthumb.Cursor = SequenceHelper.GetResizeCursor(90);
			Bthumb.Opacity = 0;
			Bthumb.DragStarted += DragStarted;
			Bthumb.DragDelta += PThumbDrag;
			Bthumb.DragCompleted += DragCompleted;
			vc.Add(Bthumb);

			LTthumb = new Thumb();
			LTthumb.Cursor = SequenceHelper.GetResizeCursor(45);
			LTthumb.Opacity = 0;
			LTthumb.DragStarted += DragStarted;
			LTthumb.DragDelta += PThumbDrag;
			LTthumb.DragCompleted += DragCompleted;
			vc.Add(LTthumb);

			RTthumb = new Thumb();
			RTthumb.Cursor = SequenceHelper.GetResizeCursor(135);
			RTthumb.Opacity = 0;
			RTthumb.DragStarted += DragStarted;
			RTthumb.DragDelta += PThumbDrag;
			RTthumb.DragCompleted += DragCompleted;
			vc.Add(RTthumb);

			LBthumb = new Thumb();
			LBthumb.Cursor = SequenceHelper.GetResizeCursor(135);
			LBthumb.Opacity = 0;
			LBthumb.DragStarted += DragStarted;
			LBthumb.DragDelta += PThumbDrag;
			LBthumb.DragCompleted += DragCompleted;
			vc.Add(LBthumb);

			RBthumb = new Thumb();
			RBthumb.Cursor = SequenceHelper.GetResizeCursor(45);
			RBthumb.Opacity = 0;
			RBthumb.DragStarted += DragStarted;
			RBthumb.DragDelta += PThumbDrag;
			RBthumb.DragCompleted += DragCompleted;
			vc.Add(RBthumb);

			RotateThumb = new Thumb();
			// FindResource throws when the key is absent, and a resource of another type makes the
			// cast null and the Cursor access throw.
			RotateThumb.Cursor = (System.Windows.Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
			RotateThumb.Opacity = 0;
			RotateThumb.DragStarted += DragStarted;
			RotateThumb.DragDelta += PThumbDrag;
			RotateThumb.DragCompleted += DragCompleted;
			vc.Add(RotateThumb);
			this.Unloaded += OnUnloaded;
		}

		public void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Only the eight resize cursors are passed to DeleteCursor; the move and rotate
			// cursors are left alone.
			CursorHelper.DeleteCursor(Lthumb.Cursor);
			CursorHelper.DeleteCursor(Tthumb.Cursor);
			CursorHelper.DeleteCursor(Rthumb.Cursor);
			CursorHelper.DeleteCursor(Bthumb.Cursor);
			CursorHelper.DeleteCursor(LTthumb.Cursor);
			CursorHelper.DeleteCursor(LBthumb.Cursor);
			CursorHelper.DeleteCursor(RTthumb.Cursor);
			CursorHelper.DeleteCursor(RBthumb.Cursor);
		}



		protected override int VisualChildrenCount
		{
			get { return vc.Count; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return vc[index];
		}

		public System.Windows.Input.Cursor DragMoveCursor
		{
			get { return this.GetValue(DragMoveCursorProperty) as Cursor; }
			set
			{
				this.SetValue(DragMoveCursorProperty, value);
				Ithumb.Cursor = value;
			}
		}



		/// <summary>
		/// Shared by all thumbs: records the start point and holds Dragging true on the model until
		/// DragCompleted clears it.
		/// </summary>
		private void DragStarted(object sender, DragStartedEventArgs e)
		{
			PStart = Mouse.GetPosition(this);
			PLast = PStart;
			if (_model != null)
				_model.Dragging = true;
		}
		private void DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (_model != null)
				_model.Dragging = false;
		}

		private void IThumbDrag(object sender, DragDeltaEventArgs e)
		{
			if (_model != null)
			{
				// Offset since the previous step, e.g. mouse from (100,50) to (104,47) shifts
				// ScreenRect by (4,-3).
				Vector v = System.Windows.Input.Mouse.GetPosition(this) - PStart;
				Rect r = _model.ScreenRect;
				r = System.Windows.Rect.Offset(r, v);
				_model.SetRect(r);
			}
			// Reset even without a model, so a model set mid-drag does not receive the accumulated
			// offset.
			PStart = Mouse.GetPosition(this);
		}

		private void PThumbDrag(object sender, DragDeltaEventArgs e)
		{
			if (_model != null)
			{
				// dx and dy are the content width and height; the frame's on-screen size along an
				// axis is content size divided by the zoom size, so dx / ozv is the current frame
				// width.
				PanAndZoomCalculator pzCal = _model.PanZoomModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
				double ozv = _model.GetZoomSize(_model.ParZoom);
				double zv = 0;
				double dx = pzCal.ContentRect.Right - pzCal.ContentRect.Left;
				double dy = pzCal.ContentRect.Bottom - pzCal.ContentRect.Top;
				double xo = 0, yo = 0;
				System.Windows.Point iPt = new System.Windows.Point(Mouse.GetPosition(this).X - PStart.X, Mouse.GetPosition(this).Y - PStart.Y);
				// Mouse increment turned by ParR into the frame's own axes, so edges move along
				// the rotated sides.
				System.Windows.Point pt = SequenceHelper.RotationPoint(iPt, _model.ParR / 180 * Math.PI);
				try
				{
					if (sender == Lthumb)
					{
						// New width is old width minus the leftward movement: with dx 800 and ozv
						// 2 the width is 400, dragging left by 40 gives pt.X -40, width 440 and zv
						// 800/440, about 1.82. The GetZoomValue and GetZoomSize round trip makes
						// zv the size that the stored zoom value yields.
						zv = dx / (-pt.X + dx / ozv);
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						// The centre moves half as far as the dragged edge, which keeps the
						// opposite edge in place; the half shift is turned back into screen axes.
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, 0), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == Rthumb)
					{
						zv = dx / (pt.X + dx / ozv);
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, 0), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == Tthumb)
					{
						zv = dy / (-pt.Y + dy / ozv);
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(0, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == Bthumb)
					{
						zv = dy / (pt.Y + dy / ozv);
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(0, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == LTthumb)
					{
						double nywd = dy / (-pt.Y + dy / ozv);
						double nxwd = dx / (-pt.X + dx / ozv);
						// Corners keep the aspect ratio: the axis whose candidate zoom differs
						// more from the current one wins, and the other axis displacement is
						// recomputed as the old minus new frame extent, so both edges follow one
						// uniform zoom.
						if (Math.Abs(nywd - ozv) > Math.Abs(nxwd - ozv))
						{
							zv = nywd;
							pt.X = dx / ozv - dx / zv;
						}
						else
						{
							zv = nxwd;
							pt.Y = dy / ozv - dy / zv;
						}
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == RTthumb)
					{
						double nywd = dy / (-pt.Y + dy / ozv);
						double nxwd = dx / (pt.X + dx / ozv);
						if (Math.Abs(nywd - ozv) > Math.Abs(nxwd - ozv))
						{
							zv = nywd;
							pt.X = -dx / ozv + dx / zv;
						}
						else
						{
							zv = nxwd;
							pt.Y = dy / ozv - dy / zv;
						}
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == LBthumb)
					{
						double nywd = dy / (pt.Y + dy / ozv);
						double nxwd = dx / (-pt.X + dx / ozv);
						if (Math.Abs(nywd - ozv) > Math.Abs(nxwd - ozv))
						{
							zv = nywd;
							pt.X = dx / ozv - dx / zv;
						}
						else
						{
							zv = nxwd;
							pt.Y = -dy / ozv + dy / zv;
						}
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == RBthumb)
					{
						double nywd = dy / (pt.Y + dy / ozv);
						double nxwd = dx / (pt.X + dx / ozv);
						if (Math.Abs(nywd - ozv) > Math.Abs(nxwd - ozv))
						{
							zv = nywd;
							pt.X = -dx / ozv + dx / zv;
						}
						else
						{
							zv = nxwd;
							pt.Y = -dy / ozv + dy / zv;
						}
						double nvalue = _model.GetZoomValue(zv);
						zv = _model.GetZoomSize(nvalue);
						pt = SequenceHelper.RotationPoint(new System.Windows.Point(pt.X / 2, pt.Y / 2), -_model.ParR / 180 * Math.PI);
					}
					else if (sender == RotateThumb)
					{
						// 记录旋转中心
						System.Windows.Point p2 = new System.Windows.Point((_model.ScreenRect.Left + _model.ScreenRect.Right) / 2, (_model.ScreenRect.Top + _model.ScreenRect.Bottom) / 2);
						iPt = System.Windows.Input.Mouse.GetPosition(this);
						iPt = new System.Windows.Point(iPt.X - p2.X, iPt.Y - p2.Y);
						// Angle of the mouse around the frame centre in degrees, 0 when straight
						// above it; after negation a point directly to the right gives -90.
						double angle = (iPt.Y > 0 ? 1 : -1) * Math.Acos(iPt.X / Math.Sqrt(iPt.X * iPt.X + iPt.Y * iPt.Y)) / Math.PI * 180 + 90;
						angle = -angle;
						// The difference to the current rotation is folded into -180..180 so the
						// result is the equivalent nearest to ParR: with ParR 350 and raw -90 the
						// difference is -440, folded to -80, giving 270 rather than a jump.
						double d_angle = angle - _model.ParR;
						while (d_angle > 180)
							d_angle -= 360;
						while (d_angle < -180)
							d_angle += 360;
						angle = _model.ParR + d_angle;
						// The stored angle is then kept within -360..360 by steps of 720.
						while (angle < -360)
							angle += 720;
						while (angle > 360)
							angle -= 720;
						_model.SetAngle(angle);
						// Rotation returns before PStart is reset because it uses the absolute
						// mouse position, not increments.
						return;
					}
					// Centre shift in pixels becomes a percentage of the content size, X negated
					// and Y not: pt.X -20 with dx 800 gives xo 2.5. Rotation is passed on
					// unchanged.
					xo = -pt.X / dx * 100;
					yo = pt.Y / dy * 100;
					_model.SetParam(_model.GetZoomValue(zv), _model.ParX + xo, _model.ParY + yo, _model.ParR);
				}
				catch (Exception)
				{
				}

				PStart = Mouse.GetPosition(this);
			}
		}
		
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
		{
			if (_model == null)
				return finalSize;
			FrameControlDescribe fr = _model.FrameDescribe;

			// Each handle thumb gets a 2r square centred on its point from FrameDescribe.
			Lthumb.Arrange(new Rect(fr.LPt.X - r, fr.LPt.Y - r, 2 * r, 2 * r));
			Tthumb.Arrange(new Rect(fr.TPt.X - r, fr.TPt.Y - r, 2 * r, 2 * r));
			Rthumb.Arrange(new Rect(fr.RPt.X - r, fr.RPt.Y - r, 2 * r, 2 * r));
			Bthumb.Arrange(new Rect(fr.BPt.X - r, fr.BPt.Y - r, 2 * r, 2 * r));
			LTthumb.Arrange(new Rect(fr.TLPt.X - r, fr.TLPt.Y - r, r * 2, r * 2));
			RTthumb.Arrange(new Rect(fr.TRPt.X - r, fr.TRPt.Y - r, r * 2, r * 2));
			LBthumb.Arrange(new Rect(fr.BLPt.X - r, fr.BLPt.Y - r, r * 2, r * 2));
			RBthumb.Arrange(new Rect(fr.BRPt.X - r, fr.BRPt.Y - r, r * 2, r * 2));
			RotateThumb.Arrange(new Rect(fr.RotatePt.X - r, fr.RotatePt.Y - r, r * 2, r * 2));
			// Cursors are rebuilt only when the left button is up and playback is stopped;
			// subtracting ParR makes each arrow follow its rotated edge, and ReGetCursor deletes
			// the previous cursor before replacing it.
			if (Mouse.LeftButton == MouseButtonState.Released && _model.PanZoomModel != null && !_model.PanZoomModel.M_BaseCE.IsPlaying)
			{
				_lastGetCursorTime = DateTime.Now;
				ReGetCursor(Lthumb, 0 - _model.ParR);
				ReGetCursor(Tthumb, 90 - _model.ParR);
				ReGetCursor(Rthumb, 0 - _model.ParR);
				ReGetCursor(Bthumb, 90 - _model.ParR);
				ReGetCursor(LTthumb, 45 - _model.ParR);
				ReGetCursor(RTthumb, 135 - _model.ParR);
				ReGetCursor(LBthumb, 135 - _model.ParR);
				ReGetCursor(RBthumb, 45 - _model.ParR);
			}
			if (_model.PanZoomModel == null)
				return finalSize;
			PanAndZoomCalculator pzCal = _model.PanZoomModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;

			StreamGeometry geometry = new StreamGeometry();
			// Outline of InnerGrabRect turned by -ParR around its own centre, matching the rotated
			// frame; it becomes the move thumb's clip.
			using (StreamGeometryContext ctx = geometry.Open())
			{
				Rect r = _model.InnerGrabRect;
				System.Windows.Point ctPT = new System.Windows.Point((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
				System.Windows.Point pt;
				pt = ConvIThumbPoint(_model.InnerGrabRect.TopLeft, ctPT);
				ctx.BeginFigure(pt, true, true);
				pt = ConvIThumbPoint(_model.InnerGrabRect.TopRight, ctPT);
				ctx.LineTo(pt, false, false);
				pt = ConvIThumbPoint(_model.InnerGrabRect.BottomRight, ctPT);
				ctx.LineTo(pt, false, false);
				pt = ConvIThumbPoint(_model.InnerGrabRect.BottomLeft, ctPT);
				ctx.LineTo(pt, false, false);
			}
			geometry.Freeze();

			// The move thumb spans from the control origin to ContentRect.Left + Right wide and
			// Top + Bottom high, e.g. Left 50 and Right 850 give 900; the clip limits where it
			// takes hits.
			Ithumb.Arrange(new Rect(0, 0, pzCal.ContentRect.Left + pzCal.ContentRect.Right, pzCal.ContentRect.Top + pzCal.ContentRect.Bottom));
			Ithumb.Clip = geometry;
			return finalSize;
		}

		private System.Windows.Point ConvIThumbPoint(System.Windows.Point point, System.Windows.Point ctPt)
		{
			System.Windows.Point pt = point;
			pt = new System.Windows.Point(pt.X - ctPt.X, pt.Y - ctPt.Y);
			pt = SequenceHelper.RotationPoint(pt, -_model.ParR / 180 * Math.PI);
			pt = new System.Windows.Point(pt.X + ctPt.X, pt.Y + ctPt.Y);
			return pt;
		}

		private void ReGetCursor(Thumb t, double angle)
		{
			CursorHelper.DeleteCursor(t.Cursor);
			t.Cursor = SequenceHelper.GetResizeCursor(angle);
		}


		/// <summary>
		/// Outline and dots use the current Foreground, which mouse enter swaps for ActiveBrush;
		/// the centre dot comes from ScreenRect while the rest comes from FrameDescribe.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			if (_model == null)
				return;
			System.Windows.Media.Brush foreBrush = this.Foreground;
			Pen p = new Pen(foreBrush, 1);
			p.DashStyle = DashStyles.Solid;
			Rect r = _model.ScreenRect;
			FrameControlDescribe fr = _model.FrameDescribe;
			drawingContext.DrawLine(p, fr.TLPt, fr.TRPt);
			drawingContext.DrawLine(p, fr.TRPt, fr.BRPt);
			drawingContext.DrawLine(p, fr.BRPt, fr.BLPt);
			drawingContext.DrawLine(p, fr.BLPt, fr.TLPt);
			// Stem joining the rotate handle to the top edge handle.
			drawingContext.DrawLine(p, fr.RotatePt, fr.TPt);
			drawingContext.DrawEllipse(foreBrush, p, fr.TLPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.TRPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.BLPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.BRPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.TPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.RPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.BPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.LPt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, fr.RotatePt, er, er);
			drawingContext.DrawEllipse(foreBrush, p, new System.Windows.Point(r.Left + r.Width / 2, r.Top + r.Height / 2), er, er);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (_model != null)
			{
				// If Foreground is not bound, GetBinding returns null and ActiveBrush remains
				// after the mouse leaves.
				savForegroundBinding = BindingOperations.GetBinding(this, Control.ForegroundProperty);
				this.Foreground = _model.ActiveBrush;
			}
			System.Windows.Controls.ToolTip tt = this.ToolTip as System.Windows.Controls.ToolTip;
			if (tt != null)
			{
				// The tooltip is opened and closed by hand on enter and leave.
				tt.IsOpen = true;
			}
		}
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (savForegroundBinding != null)
				BindingOperations.SetBinding(this, Control.ForegroundProperty, savForegroundBinding);
			savForegroundBinding = null;
			System.Windows.Controls.ToolTip tt = this.ToolTip as System.Windows.Controls.ToolTip;
			if (tt != null)
			{
				tt.IsOpen = false;
			}
		}
	}

	internal static class InnerGrabCalculator
	{
		/// <summary>
		/// Shared size constant: half the handle hit square in the control and the distance below
		/// which two frame centres count as the same place.
		/// </summary>
		internal static double br = 6;

		/// <summary>
		/// Gives each of three frames a square move area centred on its own centre with side equal
		/// to the smallest non-zero centre distance to the others, clipped to its ScreenRect.
		/// Example: c0d 40, c1d 0, c2d 30 give f3 side 0, f2 side 30 and f1 side 40.
		/// </summary>
		internal static void CalculateInnerGrabRects(PanAndZoomFrameModel f1, PanAndZoomFrameModel f2, PanAndZoomFrameModel f3)
		{

			Rect screenRect0 = f1.ScreenRect;
			System.Windows.Point c0 = GeometricProcessingHelper.GetCenter(screenRect0.TopLeft, screenRect0.BottomRight);
			Rect screenRect1 = f2.ScreenRect;
			System.Windows.Point c1 = GeometricProcessingHelper.GetCenter(screenRect1.TopLeft, screenRect1.BottomRight);
			Rect screenRect2 = f3.ScreenRect;
			System.Windows.Point c2 = GeometricProcessingHelper.GetCenter(screenRect2.TopLeft, screenRect2.BottomRight);
			double c0d = GeometricProcessingHelper.GetGreaterD1Distance(c0, c1);
			if (c0d < InnerGrabCalculator.br)
				c0d = 0;
			double c1d = GeometricProcessingHelper.GetGreaterD1Distance(c0, c2);
			if (c1d < InnerGrabCalculator.br)
				c1d = 0;
			double c2d = GeometricProcessingHelper.GetGreaterD1Distance(c1, c2);
			if (c2d < InnerGrabCalculator.br)
				c2d = 0;
			// When f1 sits on both others, only f1 gets an area, the full rectangle inset by
			// SetMaxInnerRect; f2 and f3 keep their previous InnerGrabRect.
			if (c0d == 0 && c1d == 0)
			{
				f1.InnerGrabRect = SetMaxInnerRect(f1);
				return;
			}
			double edgeD = Math.Min(c1d, c2d);
			// Rect.Intersect yields Rect.Empty when the square and the frame do not overlap.
			f3.InnerGrabRect = Rect.Intersect(f3.ScreenRect, new Rect(c2.X - edgeD / 2, c2.Y - edgeD / 2, edgeD, edgeD));
			edgeD = c2d > 0 ? Math.Min(c0d, c2d) : (c0d);
			f2.InnerGrabRect = Rect.Intersect(f2.ScreenRect, new Rect(c1.X - edgeD / 2, c1.Y - edgeD / 2, edgeD, edgeD));
			edgeD = c1d > 0 ? (c0d > 0 ? Math.Min(c0d, c1d) : (c1d)) : (c0d);
			f1.InnerGrabRect = Rect.Intersect(f1.ScreenRect, new Rect(c0.X - edgeD / 2, c0.Y - edgeD / 2, edgeD, edgeD));
		}

		/// <summary>
		/// Insets the frame by br/2 on each side when a dimension exceeds br + 1, e.g. width 100
		/// becomes 94 starting 3 further right; otherwise that dimension collapses to 1 at its
		/// middle, e.g. width 5 becomes 1 starting 2.5 further right.
		/// </summary>
		internal static Rect SetMaxInnerRect(PanAndZoomFrameModel f)
		{
			Rect r = f.ScreenRect;
			if (r.Width > (InnerGrabCalculator.br + 1))
			{
				r.X += InnerGrabCalculator.br / 2;
				r.Width -= InnerGrabCalculator.br;
			}
			else
			{
				r.X += r.Width / 2;
				r.Width = 1;
			}
			if (r.Height > (InnerGrabCalculator.br + 1))
			{
				r.Y += InnerGrabCalculator.br / 2;
				r.Height -= InnerGrabCalculator.br;
			}
			else
			{
				r.Y += r.Height / 2;
				r.Height = 1;
			}
			return r;
		}
	}
}
