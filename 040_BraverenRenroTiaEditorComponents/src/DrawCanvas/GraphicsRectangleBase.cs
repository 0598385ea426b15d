/*
 * Models an editable, possibly rotated rectangle on a drawing canvas. It stores four corners
 * (TLPt, TRPt, BRPt, BLPt) in canvas coordinates and a rotation ParR in degrees. From these,
 * RefreshPoint derives the center, the top-center base point and a rotate handle 30 px beyond it.
 * Editing goes through MakeHitTest, which picks one of nine handles, and MoveHandleTo, which
 * rotates the corners into an axis-aligned frame, clamps and reshapes them there, then rotates
 * them back. When both sides are under 24 px, the rectangle enters an extreme state: an outline 8
 * px larger is drawn, hit-tested and dragged instead of the real corners. Most methods that change
 * corners end with RefreshPoint, so center, handles and outline stay in step with them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
	public abstract class GraphicsRectangleBase : GraphicsBase
	{
		/// <summary>
		/// Angle offset in degrees, subtracted from the pointer angle when the rotate handle is
		/// dragged; this class reads it but never writes it.
		/// </summary>
		public double deviationAngle = 0.0;
		/// <summary>
		/// Top-center point of the real rectangle, recomputed by RefreshPoint; the stem to the
		/// rotate handle is drawn from here.
		/// </summary>
		public Point RotateBasePt;

		/// <summary>
		/// Corners of the real rectangle in canvas coordinates, already turned by the current
		/// angle; TL and BR are opposite, so their midpoint is the center.
		/// </summary>
		public Point TLPt; //左上
		public Point TRPt;
		public Point BLPt; //左下
		public Point BRPt;

		/// <summary>
		/// In this class it is set only by the four-point SetPoint, from IsInExtremeSize; while
		/// true, corner handles, hit tests, drags and drawing use the m_extreme points instead of
		/// the real corners.
		/// </summary>
		protected bool m_isInExtremeState;                      //是否处于极小的状态
		/// <summary>
		/// Corners of the enlarged outline, 8 px wider and taller than the real rectangle, rebuilt
		/// by RefreshPoint only while in the extreme state.
		/// </summary>
		private Point m_extremeTopLeftPoint;                    //放大8个字点的左上
		private Point m_extremeTopRightPoint;                   //放大8个字点的右上
		private Point m_extremeBottomLeftPoint;                 //放大8个字点的左下
		private Point m_extremeBottomRightPoint;                //放大8个字点的右下
		/// <summary>
		/// Width divided by height, used to keep proportions on locked resizes and when sizing a
		/// new drag; it is 0 until a constructor, the setter or RefreshAspectRatio assigns it.
		/// </summary>
		protected double m_AspectRatio = 0;
		/// <summary>
		/// The minimum width is the larger of this and 1% of canvasW, e.g. 19.2 px for canvasW 1920
		/// and 2 px for canvasW 100; height works the same with canvasH.
		/// </summary>
		private const double MinRectangleSize = 2;				//最小可缩小尺寸 2px
		private const double MinRectangleSizeRatio = 0.01;			//最小可缩小比例0.01
		/// <summary>
		/// In the extreme state this is added to both dimensions, so each side of the outline sits
		/// 4 px outside the real edge.
		/// </summary>
		private const double ExtremeAddedSize = 8;				//极小状态下放大的尺寸
		/// <summary>
		/// Side of the square corner handles drawn and hit-tested in the extreme state, centred on
		/// each outline corner.
		/// </summary>
		private const double HandleSizeInExtreameState = 4;		//极小状态下手柄大小

		public double AspectRatio { set => m_AspectRatio = value; }
		/// <summary>
		/// Builds an axis-aligned rectangle from edge values; the chained constructor runs first
		/// and sets the aspect ratio from the canvas width and height, not from these edges.
		/// </summary>
		public GraphicsRectangleBase(double left, double top, double right, double bottom,
			double width, double height, 
			double lineWidth, Color objectColor, double actualScale)
			: this(width, height, lineWidth, objectColor, actualScale)
		{
			TLPt = new Point(left, top);
			TRPt = new Point(right, top);
			BRPt = new Point(right, bottom);
			BLPt = new Point(left, bottom);
			// Needed so center and the rotate handle exist before the first draw or hit test; the
			// extreme state is still false here, so no outline is built.
			RefreshPoint();
		}
		public GraphicsRectangleBase(double width, double height, 
			double lineWidth, Color objectColor, double actualScale)
		{
			graphicsLineWidth = lineWidth;
			graphicsObjectColor = objectColor;
			graphicsActualScale = actualScale;
			effectLineWidth = lineWidth;
			canvasWidth = width;
			canvasHeight = height;
			canvasW = width;
			canvasH = height;
			// Canvas width over height, e.g. 1920 by 1080 gives about 1.78.
			m_AspectRatio = width / height;
		}
		public GraphicsRectangleBase() 
		{
		}

		/// <summary>
		/// Converts ParR from degrees to radians, e.g. 90 gives π/2; every corner rotation in this
		/// class uses this value or its negation.
		/// </summary>
		public double ParRo => ParR / 180 * Math.PI;
		/// <summary>
		/// Handle numbers run clockwise from the top-left corner; 0 stands for the body and 9 for
		/// the rotate handle.
		/// </summary>
		protected enum GraphicsRectangleBaseHandleNumber
		{
			None = 0,
			GraphicsRectangleBase_TopLeft = 1,
			GraphicsRectangleBase_TopCenter = 2,
			GraphicsRectangleBase_TopRight = 3,
			GraphicsRectangleBase_RightCenter = 4,
			GraphicsRectangleBase_BottomRight = 5,
			GraphicsRectangleBase_BottomCenter = 6,
			GraphicsRectangleBase_BottomLeft = 7,
			GraphicsRectangleBase_LeftCenter = 8,
			GraphicsRectangleBase_Rotate = 9
		}

		/// <summary>
		/// Equals the value of the rotate handle, 9, so loops from 1 to HandleCount visit every
		/// handle.
		/// </summary>
		public override int HandleCount => (int)GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate;

		/// <summary>
		/// Corner handles switch to the enlarged outline in the extreme state, but edge-centre
		/// handles are always midpoints of the real corners; any other number, including 0, returns
		/// (-5, -5).
		/// </summary>
		public override Point GetHandle(int handleNumber)
		{
			switch ((GraphicsRectangleBaseHandleNumber)handleNumber)
			{
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopLeft:
					return !m_isInExtremeState ? TLPt : m_extremeTopLeftPoint;
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopCenter:
					return GetCenterPoint(TLPt, TRPt);
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopRight:
					return !m_isInExtremeState ? TRPt : m_extremeTopRightPoint;
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_RightCenter:
					return GetCenterPoint(TRPt, BRPt);
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomRight:
					return !m_isInExtremeState ? BRPt : m_extremeBottomRightPoint;
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomCenter:
					return GetCenterPoint(BLPt, BRPt);
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomLeft:
					return !m_isInExtremeState ? BLPt : m_extremeBottomLeftPoint;
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_LeftCenter:
					return GetCenterPoint(TLPt, BLPt);
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate:
					return this.handlePoint;
				default:
					return new Point(-5, -5);
			}
		}

		/// <summary>
		/// Plain midpoint, e.g. (0,0) and (10,4) give (5,2).
		/// </summary>
		private Point GetCenterPoint(Point point1, Point point2)
		{
			return new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);
		}

		/// <summary>
		/// Returns a handle number when the point hits a handle of a selected shape, 0 when it lies
		/// inside the shape, and -1 otherwise.
		/// </summary>
		public override int MakeHitTest(Point point)
		{
			if (IsSelected)
			{
				if (!m_isInExtremeState)
				{
					// Handles are tested in number order, so where handle rectangles overlap the
					// lower number wins.
					for (int i = 1; i <= HandleCount; i++)
					{
						if (GetHandleRectangle(i).Contains(point))
							return i;
					}
				}
				else
				{
					// In the extreme state only the four outline corners can be hit, so
					// edge-centre and rotate handles cannot start a drag.
					if (IsHitInExtreameState(GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopLeft, point))
						return 1;
					if (IsHitInExtreameState(GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopRight, point))
						return 3;
					if (IsHitInExtreameState(GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomRight, point))
						return 5;
					if (IsHitInExtreameState(GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomLeft, point))
						return 7;
				}

			}
			// GetHashCode on this int-based enum value yields its integer value, 0, the body hit.
			if (Contains(point))
				return GraphicsRectangleBaseHandleNumber.None.GetHashCode();
			return -1;
		}

		/// <summary>
		/// Hit test for a corner in the extreme state, using the 4 px square around the outline
		/// corner rather than the base handle rectangle.
		/// </summary>
		private bool IsHitInExtreameState(GraphicsRectangleBaseHandleNumber handleNumber, Point point)
		{
			Point handlePoint = GetHandle((int)handleNumber);
			return this.GetHandleRectangleInExtreameState(handlePoint).Contains(point);
		}

		public override Cursor GetHandleCursor(int handleNumber)
		{
			return this.GetCursor(handleNumber);
		}

		/// <summary>
		/// Passes the negated current angle in radians to GraphicsHelper.TransPoint; TransPoint2
		/// passes the same angle unnegated.
		/// </summary>
		public Point TransPoint(Point point)
		{
			return GraphicsHelper.TransPoint(point, -ParRo);
		}

		protected Point TransPoint2(Point point)
		{
			return GraphicsHelper.TransPoint(point, ParRo);
		}

		/// <summary>
		/// Drag entry point without the X/Y lock; in the extreme state it drags the outline corners
		/// and then derives the real corners from them.
		/// </summary>
		public override void MoveHandleTo(Point point, int handleNumber)
		{
			Point topLeft = this.TLPt;
			Point topRight = this.TRPt;
			Point bottomLeft = this.BLPt;
			Point bottomRight = this.BRPt;
			if (m_isInExtremeState)
			{
				topLeft = this.m_extremeTopLeftPoint;
				topRight = this.m_extremeTopRightPoint;
				bottomLeft = this.m_extremeBottomLeftPoint;
				bottomRight = this.m_extremeBottomRightPoint;
			}
			// With false, proportions are kept only while IsShiftKeyDown reports Shift.
			this.MoveHandleTo(point, handleNumber, ref topLeft, ref topRight, ref bottomLeft, ref bottomRight, false);
			if (!m_isInExtremeState)
			{
				this.TLPt = topLeft;
				this.TRPt = topRight;
				this.BLPt = bottomLeft;
				this.BRPt = bottomRight;
			}
			else
			{
				// The dragged outline is 8 px larger than the real rectangle, so in the aligned
				// frame it is inset by 4 px on every side before being turned back, e.g. an
				// outline 30 px wide gives a real width of 22 px.
				topLeft = GraphicsHelper.RotatePoint(topLeft, this.ParRo, this.center);
				bottomRight = GraphicsHelper.RotatePoint(bottomRight, this.ParRo, this.center);
				double left = topLeft.X + ExtremeAddedSize / 2;
				double top = topLeft.Y + ExtremeAddedSize / 2;
				double right = bottomRight.X - ExtremeAddedSize / 2;
				double bottom = bottomRight.Y - ExtremeAddedSize / 2;
				this.TLPt = GraphicsHelper.RotatePoint(new Point(left, top), -this.ParRo, this.center);
				this.TRPt = GraphicsHelper.RotatePoint(new Point(right, top), -this.ParRo, this.center);
				this.BLPt = GraphicsHelper.RotatePoint(new Point(left, bottom), -this.ParRo, this.center);
				this.BRPt = GraphicsHelper.RotatePoint(new Point(right, bottom), -this.ParRo, this.center);
			}
			// RefreshPoint rebuilds the outline from the new real corners, so the next drag starts
			// from consistent points.
			this.RefreshPoint();
			this.RefreshDrawing();
		}

		//MoveHandleTo锁定XY时调用
		public void MoveHandleTo(Point point, int handleNumber, bool isLocked)
		{
			Point topLeft = this.TLPt;
			Point topRight = this.TRPt;
			Point bottomLeft = this.BLPt;
			Point bottomRight = this.BRPt;
			if (m_isInExtremeState)
			{
				topLeft = this.m_extremeTopLeftPoint;
				topRight = this.m_extremeTopRightPoint;
				bottomLeft = this.m_extremeBottomLeftPoint;
				bottomRight = this.m_extremeBottomRightPoint;
			}
			this.MoveHandleTo(point, handleNumber, ref topLeft, ref topRight, ref bottomLeft, ref bottomRight, isLocked);
			if (!m_isInExtremeState)
			{
				this.TLPt = topLeft;
				this.TRPt = topRight;
				this.BLPt = bottomLeft;
				this.BRPt = bottomRight;
			}
			else
			{
				topLeft = GraphicsHelper.RotatePoint(topLeft, this.ParRo, this.center);
				bottomRight = GraphicsHelper.RotatePoint(bottomRight, this.ParRo, this.center);
				double left = topLeft.X + ExtremeAddedSize / 2;
				double top = topLeft.Y + ExtremeAddedSize / 2;
				double right = bottomRight.X - ExtremeAddedSize / 2;
				double bottom = bottomRight.Y - ExtremeAddedSize / 2;
				this.TLPt = GraphicsHelper.RotatePoint(new Point(left, top), -this.ParRo, this.center);
				this.TRPt = GraphicsHelper.RotatePoint(new Point(right, top), -this.ParRo, this.center);
				this.BLPt = GraphicsHelper.RotatePoint(new Point(left, bottom), -this.ParRo, this.center);
				this.BRPt = GraphicsHelper.RotatePoint(new Point(right, bottom), -this.ParRo, this.center);
			}
			this.RefreshPoint();
			this.RefreshDrawing();
		}

		/// <summary>
		/// Core reshape: the ref corners come in turned and leave turned; in between, the resize
		/// cases work in a frame where the sides are parallel to the axes, so a drag only sets X
		/// and Y values.
		/// </summary>
		private void MoveHandleTo(Point point, int handleNumber, 
			ref Point topLeft, ref Point topRight, ref Point bottomLeft, ref Point bottomRight, bool isLocked)
		{
			// The pointer is mapped into the same aligned frame as the corners; the rotate case
			// ignores pt and uses the raw point.
			Point pt = GraphicsHelper.RotatePoint(point, ParRo, center);
			GraphicsRectangleBaseHandleNumber GRBHandleNumber = (GraphicsRectangleBaseHandleNumber)handleNumber;
			// The rotate case keeps the corners in canvas coordinates because it turns them
			// directly by the angle change.
			if (GRBHandleNumber != GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate)
			{
				topLeft = GraphicsHelper.RotatePoint(topLeft, ParRo, center);
				topRight = GraphicsHelper.RotatePoint(topRight, ParRo, center);
				bottomLeft = GraphicsHelper.RotatePoint(bottomLeft, ParRo, center);
				bottomRight = GraphicsHelper.RotatePoint(bottomRight, ParRo, center);
			}
			// Shift+Ctrl forces a ratio of 1, giving squares on locked resizes.
			double aspectRatio = IsShiftCtrlKeyDown() ? 1 : m_AspectRatio;
			double minimumWidth = (MinRectangleSizeRatio * canvasW) < MinRectangleSize ? MinRectangleSize : (MinRectangleSizeRatio * canvasW);
			double minimumHeight = (MinRectangleSizeRatio * canvasH) < MinRectangleSize ? MinRectangleSize : (MinRectangleSizeRatio * canvasH);
			// In the extreme state the corners being moved are outline corners, so the minimum
			// grows by 8 px to leave the real rectangle at least the base minimum.
			minimumWidth = m_isInExtremeState? (ExtremeAddedSize + minimumWidth) : minimumWidth;
			minimumHeight = m_isInExtremeState ? (ExtremeAddedSize + minimumHeight) : minimumHeight;
			switch (GRBHandleNumber)
			{
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopLeft:
					// The pointer is clamped so the dragged corner stays at least the minimum away
					// from the opposite sides; the opposite corner never moves.
					if (pt.X > topRight.X - minimumWidth)
						pt.X = topRight.X - minimumWidth;
					if (pt.Y > bottomLeft.Y - minimumHeight)
						pt.Y = bottomLeft.Y - minimumHeight;
					topLeft.X = bottomLeft.X = pt.X;
					// With Shift or the lock, the width follows the pointer and the height is
					// derived from it while the bottom edge stays fixed, e.g. width 120 with ratio
					// 2 gives height 60.
					if (IsShiftKeyDown() | isLocked)
					{
						double h = (System.Math.Abs(topLeft.X - topRight.X)) / aspectRatio;
						topLeft.Y = topRight.Y = bottomLeft.Y - h;
					}
					else
					{
						topLeft.Y = pt.Y;
						topRight.Y = pt.Y;
					}
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopCenter:
					{
						// Locked edge drags move both opposite edges symmetrically, so the clamp
						// is half the minimum from the center instead of the full minimum from the
						// opposite edge.
						if ((IsShiftKeyDown() | isLocked) && pt.Y > center.Y - minimumHeight / 2)
							pt.Y = center.Y - minimumHeight / 2;
						else if (pt.Y > bottomRight.Y - minimumHeight)
							pt.Y = bottomRight.Y - minimumHeight;
						// h is how far the top edge moves; when locked, the bottom moves the same
						// distance the other way and the width is recomputed around the same
						// center, e.g. 200 by 100 with ratio 2 dragged down 10 gives 80 high and
						// 160 wide, each side moving in by 20.
						double h = pt.Y - topLeft.Y;
						topLeft.Y = topRight.Y = pt.Y;
						if (IsShiftKeyDown() | isLocked)
						{
							bottomLeft.Y -= h;
							bottomRight.Y -= h;
							double w = (System.Math.Abs(bottomLeft.Y - topLeft.Y)) * aspectRatio;
							double wOld = System.Math.Abs(bottomLeft.X - bottomRight.X);
							double dW = (wOld - w) / 2.0;
							bottomLeft.X = topLeft.X = topLeft.X + dW;
							bottomRight.X = topRight.X = topRight.X - dW;
						}
						break;
					}

				// Mirror of the top-left case, with the left and bottom edges fixed.
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopRight:
					if (pt.X < topLeft.X + minimumWidth)
						pt.X = topLeft.X + minimumWidth;
					if (pt.Y > bottomRight.Y - minimumHeight)
						pt.Y = bottomRight.Y - minimumHeight;
					topRight.X = bottomRight.X = pt.X;
					if (IsShiftKeyDown() | isLocked)
					{
						double h = (System.Math.Abs(topRight.X - topLeft.X)) / aspectRatio;
						topLeft.Y = topRight.Y = bottomRight.Y - h;
					}
					else
					{
						topLeft.Y = pt.Y;
						topRight.Y = pt.Y;
					}
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_RightCenter:
					{
						if ((IsShiftKeyDown() | isLocked) && pt.X < center.X + minimumWidth / 2)
							pt.X = center.X + minimumWidth / 2;
						else if (pt.X < topLeft.X + minimumWidth)
							pt.X = topLeft.X + minimumWidth;
						// w is how far the right edge moves; when locked, the left edge moves the
						// opposite way and the height becomes the new width divided by the ratio,
						// split evenly above and below; newW holds that new height and oldW the
						// old height.
						double w = pt.X - topRight.X;
						bottomRight.X = topRight.X = pt.X;
						if (IsShiftKeyDown() | isLocked)
						{
							bottomLeft.X = topLeft.X = topLeft.X - w;
							double newW = (System.Math.Abs(topLeft.X - topRight.X)) / aspectRatio;
							double oldW = System.Math.Abs(topLeft.Y - bottomLeft.Y);
							double dH = (oldW - newW) / 2;
							topLeft.Y = topRight.Y = topRight.Y + dH;
							bottomLeft.Y = bottomRight.Y = bottomRight.Y - dH;
						}
						break;
					}

				// Mirror of the top-left case, with the top and left edges fixed.
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomRight:
					if (pt.X < bottomLeft.X + minimumWidth)
						pt.X = bottomLeft.X + minimumWidth;
					if (pt.Y < topRight.Y + minimumHeight)
						pt.Y = topRight.Y + minimumHeight;
					topRight.X = bottomRight.X = pt.X;
					if (IsShiftKeyDown() | isLocked)
					{
						double h = (System.Math.Abs(bottomLeft.X - bottomRight.X)) / aspectRatio;
						bottomLeft.Y = bottomRight.Y = topRight.Y + h;
					}
					else
					{
						bottomRight.Y = pt.Y;
						bottomLeft.Y = pt.Y;
					}
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomCenter:
					{
						if ((IsShiftKeyDown() | isLocked) && pt.Y < center.Y + minimumHeight / 2)
							pt.Y = center.Y + minimumHeight / 2;
						else if (pt.Y < topLeft.Y + minimumHeight)
							pt.Y = topLeft.Y + minimumHeight;
						// Mirror of the top-centre case: the bottom edge follows the pointer and,
						// when locked, the top moves the opposite way.
						double h = pt.Y - bottomLeft.Y;
						bottomLeft.Y = bottomRight.Y = pt.Y;
						if (IsShiftKeyDown() | isLocked)
						{
							topLeft.Y = topRight.Y = topRight.Y - h;
							double w = (System.Math.Abs(topLeft.Y - bottomLeft.Y)) * aspectRatio;
							double wOld = System.Math.Abs(topLeft.X - topRight.X);
							double dW = (wOld - w) / 2;

							bottomLeft.X = topLeft.X = topLeft.X + dW;
							bottomRight.X = topRight.X = topRight.X - dW;
						}
						break;
					}

				// Mirror of the top-left case, with the top and right edges fixed.
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomLeft:
					if (pt.X > bottomRight.X - minimumWidth)
						pt.X = bottomRight.X - minimumWidth;
					if (pt.Y < topLeft.Y + minimumHeight)
						pt.Y = topLeft.Y + minimumHeight;
					topLeft.X = bottomLeft.X = pt.X;
					if (IsShiftKeyDown() | isLocked)
					{
						double h = (System.Math.Abs(bottomLeft.X - bottomRight.X)) / aspectRatio;
						bottomLeft.Y = bottomRight.Y = topLeft.Y + h;
					}
					else
					{
						bottomLeft.Y = pt.Y;
						bottomRight.Y = pt.Y;
					}
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_LeftCenter:
					{
						if ((IsShiftKeyDown() | isLocked) && pt.X > center.X - minimumWidth / 2)
							pt.X = center.X - minimumWidth / 2;
						else if (pt.X > bottomRight.X - minimumWidth)
							pt.X = bottomRight.X - minimumWidth;
						// Mirror of the right-centre case: the left edge follows the pointer and,
						// when locked, the right moves the opposite way.
						double w = pt.X - topLeft.X;
						topLeft.X = bottomLeft.X = pt.X;
						if (IsShiftKeyDown() | isLocked)
						{
							bottomRight.X = topRight.X = topRight.X - w;
							double newW = (System.Math.Abs(topLeft.X - topRight.X)) / aspectRatio;
							double oldW = System.Math.Abs(topLeft.Y - bottomLeft.Y);
							double dH = (oldW - newW) / 2;
							topLeft.Y = topRight.Y = topRight.Y + dH;
							bottomLeft.Y = bottomRight.Y = bottomRight.Y - dH;
						}
						break;
					}

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate:
					{
						// The components are swapped so that acos of X over the length gives the
						// pointer's angle from straight up, signed by its side of the center:
						// directly above gives 0, directly right -90 and directly left 90.
						Point center2TurnPoint = new Point(center.Y - point.Y, center.X - point.X);
						double radio = (center2TurnPoint.Y > 0 ? 1 : -1) * System.Math.Acos(center2TurnPoint.X / System.Math.Sqrt(center2TurnPoint.X * center2TurnPoint.X + center2TurnPoint.Y * center2TurnPoint.Y)) / System.Math.PI * 180;

						//开始角度为:V字手柄与中心点的夹角-图形与中心点夹角
						//当前角度为:Point与中心点夹角-图形与中心点夹角
						//所以获取渲染角度变化值为:当前角度-开始角度

						double nowAngle = radio - deviationAngle - ParR;//获取当前图形需要渲染的角度

						//按键锁定旋转角度
						if (IsShiftKeyDown())
							nowAngle = ((int)nowAngle / ROTATE_DEGREE_STEP) * ROTATE_DEGREE_STEP;

						// The change is wrapped into -180 to 180, so a drag across the seam turns
						// the short way, e.g. 190 becomes -170; with Shift it has already been cut
						// to whole degrees, divided by ROTATE_DEGREE_STEP and multiplied back.
						while (nowAngle > 180)//将变化范围下限设置为-180-180之间
							nowAngle -= 360;
						while (nowAngle < -180)
							nowAngle += 360;

						// The stored rotation accumulates the change and is wrapped by steps of
						// 1440 into -720 to 720, so it cannot grow without bound.
						radio = ParR + nowAngle;
						while (radio < -720)//数据误差修正，防止出现-720-720之间出现误差情况
							radio += 1440;
						while (radio > 720)
							radio -= 1440;

						ParR = radio;

						// Corners turn by the change alone, negated like -ParRo elsewhere, so the
						// shape's size is untouched.
						double arc = -nowAngle / 180 * System.Math.PI;

						topLeft = GraphicsHelper.RotatePoint(topLeft, arc, center);
						topRight = GraphicsHelper.RotatePoint(topRight, arc, center);
						bottomRight = GraphicsHelper.RotatePoint(bottomRight, arc, center);
						bottomLeft = GraphicsHelper.RotatePoint(bottomLeft, arc, center);

						break;
					}
			}

			// Undoes the alignment from the start of the method, using ParRo, which only the
			// rotate case changes.
			if (GRBHandleNumber != GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate)
			{
				topLeft = GraphicsHelper.RotatePoint(topLeft, -ParRo, center);
				topRight = GraphicsHelper.RotatePoint(topRight, -ParRo, center);
				bottomLeft = GraphicsHelper.RotatePoint(bottomLeft, -ParRo, center);
				bottomRight = GraphicsHelper.RotatePoint(bottomRight, -ParRo, center);
			}
		}

		//九宫格缩放的时候需要调用下面方法
		public void CalcRectPoint(double dro, Point ctpt)
		{
			double ara = -dro / 180 * System.Math.PI;
			TLPt = GraphicsHelper.RotatePoint(TLPt, ara, ctpt);
			TRPt = GraphicsHelper.RotatePoint(TRPt, ara, ctpt);
			BRPt = GraphicsHelper.RotatePoint(BRPt, ara, ctpt);
			BLPt = GraphicsHelper.RotatePoint(BLPt, ara, ctpt);
		}
		

		/// <summary>
		/// Turns about the current center and refreshes the handles, but does not refresh the
		/// drawing and leaves ParR as it was.
		/// </summary>
		public void Rotate(double dro)
		{
			CalcRectPoint(dro, center);
			RefreshPoint();
		}

		/// <summary>
		/// Translates all four corners; RefreshPoint then moves center, handles and outline with
		/// them.
		/// </summary>
		public override void Move(double deltaX, double deltaY)
		{
			TLPt.X += deltaX;
			TLPt.Y += deltaY;
			TRPt.X += deltaX;
			TRPt.Y += deltaY;
			BRPt.X += deltaX;
			BRPt.Y += deltaY;
			BLPt.X += deltaX;
			BLPt.Y += deltaY;
			this.RefreshPoint();
			this.RefreshDrawing();
		}

		/// <summary>
		/// Rescales the corners when the canvas size in canvasW and canvasH differs from the size
		/// they were last laid out for in canvasWidth and canvasHeight.
		/// </summary>
		protected void CalcResize()
		{
			if (canvasH == 0 && canvasW == 0) return;
			double ratioW = canvasW / canvasWidth;
			double ratioH = canvasH / canvasHeight;
			// Storing the new size first makes a second call with the same canvas do nothing; X
			// and Y scale separately, e.g. a width change from 960 to 1920 moves a corner at X 100
			// to X 200.
			if (ratioW == 1 && ratioH == 1) return;
			canvasWidth = canvasW;
			canvasHeight = canvasH;
			this.TLPt = new Point(TLPt.X * ratioW, TLPt.Y * ratioH);
			this.TRPt = new Point(TRPt.X * ratioW, TRPt.Y * ratioH);
			this.BRPt = new Point(BRPt.X * ratioW, BRPt.Y * ratioH);
			this.BLPt = new Point(BLPt.X * ratioW, BLPt.Y * ratioH);
			this.RefreshPoint();
		}

		/// <summary>
		/// In the extreme state it draws the enlarged outline with a 1 px pen and a 4 px square at
		/// each corner; otherwise it draws the stem from the top-center point to the rotate handle
		/// and leaves the rest to the base Draw.
		/// </summary>
		protected void DrawRectangleBase(DrawingContext drawingContext)
		{
			if(m_isInExtremeState)
			{
				Pen pen = new Pen(m_HandleBrush4, 1);
				drawingContext.DrawLine(pen, m_extremeTopLeftPoint, m_extremeTopRightPoint);
				drawingContext.DrawLine(pen, m_extremeTopRightPoint, m_extremeBottomRightPoint);
				drawingContext.DrawLine(pen, m_extremeBottomRightPoint, m_extremeBottomLeftPoint);
				drawingContext.DrawLine(pen, m_extremeBottomLeftPoint, m_extremeTopLeftPoint);
				DrawRectangleInExtreameState(drawingContext, m_extremeTopLeftPoint);
				DrawRectangleInExtreameState(drawingContext, m_extremeTopRightPoint);
				DrawRectangleInExtreameState(drawingContext, m_extremeBottomRightPoint);
				DrawRectangleInExtreameState(drawingContext, m_extremeBottomLeftPoint);
			}
			else
			{
				drawingContext.DrawLine(new Pen(m_HandleBrush4, ActualLineWidth), RotateBasePt, GetHandle(9));
				base.Draw(drawingContext);
			}
		}

		public override void Draw(DrawingContext drawingContext)
		{
			DrawRectangleBase(drawingContext);
		}

		private void DrawRectangleInExtreameState(DrawingContext drawingContext, Point point)
		{
			drawingContext.DrawRectangle(m_HandleBrush4, null, GetHandleRectangleInExtreameState(point));
		}

		private Rect GetHandleRectangleInExtreameState(Point point)
		{
			return new Rect(point.X - HandleSizeInExtreameState / 2, point.Y - HandleSizeInExtreameState / 2, HandleSizeInExtreameState, HandleSizeInExtreameState);
		}
		/// <summary>
		/// The resize cursor angle is the handle's own direction minus ParR, so cursors turn with
		/// the shape; opposite handles share an angle, and 0 or unknown numbers fall through with
		/// angle 0.
		/// </summary>
		public Cursor GetCursor(int HandleNumber)
		{
			GraphicsRectangleBaseHandleNumber handleNumber = (GraphicsRectangleBaseHandleNumber)HandleNumber;
			double angleOfTmpHandleCursor = 0.0;
			switch (handleNumber)
			{
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopLeft:
					angleOfTmpHandleCursor = 45.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopCenter:
					angleOfTmpHandleCursor = 90.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopRight:
					angleOfTmpHandleCursor = 135.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_RightCenter:
					angleOfTmpHandleCursor = 0.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomRight:
					angleOfTmpHandleCursor = 45.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomCenter:
					angleOfTmpHandleCursor = 90.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_BottomLeft:
					angleOfTmpHandleCursor = 135.0;
					break;

				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_LeftCenter:
					angleOfTmpHandleCursor = 0.0;
					break;
				case GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_Rotate:
					// The rotate handle uses an application resource instead of a computed resize
					// cursor.
					CursorHelper curHelper = Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper;
					return curHelper.Cursor;
			}
			return SequenceHelper.GetResizeCursor(-ParR + angleOfTmpHandleCursor);
		}

		/// <summary>
		/// 设置外框数据。控制台赋值时用。
		/// </summary>
		/// <param name="tlpt">左上角坐标</param>
		/// <param name="trpt">右上角坐标</param>
		/// <param name="brpt">右下角坐标</param>
		/// <param name="blpt">左下角坐标</param>
		public void SetPoint(Point tlpt, Point trpt, Point brpt, Point blpt)
		{
			TLPt = tlpt;
			TRPt = trpt;
			BRPt = brpt;
			BLPt = blpt;
			// The extreme state is decided here from the new side lengths, before RefreshPoint,
			// which only builds the outline while the state is on.
			m_isInExtremeState = IsInExtremeSize();
			RefreshPoint();
			// In the extreme state the ratio is read from the outline, so it reflects the
			// outline's proportions rather than the real rectangle's.
			RefreshAspectRatio();
		}

		private bool IsInExtremeSize()
		{
			// Side lengths are measured as vector lengths, so the test also holds for turned
			// corners.
			return (TLPt - TRPt).Length < 3 * ExtremeAddedSize ? (TLPt - BLPt).Length < 3 * ExtremeAddedSize : false;//长宽都是小于24的时候才认为是比较小的
		}


		/// <summary>
		/// 设置外框数据。（通过拖动产生的点形成长方形）
		/// </summary>
		/// <param name="startPoint">拖动开始坐标</param>
		/// <param name="endPoint">拖动结束坐标</param>
		public virtual void SetPoint(Point startPoint, Point endPoint)
		{
			// Only the drag's width is kept; the height is derived from it through the aspect
			// ratio, or equals it under Shift+Ctrl, and the end Y is moved to match in the drag
			// direction.
			double w = Math.Abs(startPoint.X - endPoint.X);
			double h = IsShiftCtrlKeyDown() ? w : w / m_AspectRatio;
			// Reset because the corners below are built axis-aligned.
			RotateAngle = 0;
			endPoint.Y = startPoint.Y + (endPoint.Y > startPoint.Y ? h : -h);
			double minX = startPoint.X;	//确保第一个点是最左上的点。
			double minY = startPoint.Y;
			double maxX = endPoint.X;
			double maxY = endPoint.Y;
			// Sorting keeps TLPt at the minimum corner whichever way the drag went, e.g. start
			// (100,100) and end (40,300) with ratio 2 give width 60, height 30 and corners from
			// (40,100) to (100,130).
			if (minX > maxX)
			{
				double tmp = minX;
				minX = maxX;
				maxX = tmp;
			}
			if (minY > maxY)
			{
				double tmp = minY;
				minY = maxY;
				maxY = tmp;
			}
			TLPt = new Point(minX, minY);
			TRPt = new Point(maxX, minY);
			BRPt = new Point(maxX, maxY);
			BLPt = new Point(minX, maxY);
			RefreshPoint();
			RefreshDrawing();
		}

		/// <summary>
		/// 根据长方形的新的长和宽刷新宽高比
		/// </summary>
		public void RefreshAspectRatio()
		{
			// Top side length over right side length, so the ratio is right for turned corners
			// too.
			if (m_isInExtremeState)
			{
				m_AspectRatio = (m_extremeTopLeftPoint - m_extremeTopRightPoint).Length / (m_extremeTopRightPoint - m_extremeBottomRightPoint).Length;
			}
			else
			{
				m_AspectRatio = (TLPt - TRPt).Length / (TRPt - BRPt).Length;
			}
		}

		/// <summary>
		/// 刷新外框中心，控制点坐标（外框旋转时调用）
		/// </summary>
		public void RefreshPoint()
		{
			// The midpoint of the TL–BR diagonal is the center for any rotation.
			center = new Point((TLPt.X + BRPt.X) / 2.0, (TLPt.Y + BRPt.Y) / 2.0);//获取中心点
			// GetHashCode gives 2, the top-center handle; this always reads the real corners, even
			// in the extreme state.
			RotateBasePt = GetHandle(GraphicsRectangleBaseHandleNumber.GraphicsRectangleBase_TopCenter.GetHashCode());
			Vector v = RotateBasePt - center;
			v.Normalize();
			// The rotate handle sits 30 px past the top-center point, along the line from the
			// center, so it turns with the shape.
			v.X *= 30;
			v.Y *= 30;
			this.handlePoint = RotateBasePt + v;
			if (m_isInExtremeState)
			{
				// The outline is built axis-aligned around the center from the real side lengths
				// plus 8 px, then turned by -ParRo like the real corners.
				double width = (TLPt - TRPt).Length + ExtremeAddedSize;
				double height = (TLPt - BLPt).Length + ExtremeAddedSize;
				m_extremeTopLeftPoint = new Point(center.X - width / 2, center.Y - height / 2);
				m_extremeTopRightPoint = new Point(center.X + width / 2, center.Y - height / 2);
				m_extremeBottomLeftPoint = new Point(center.X - width / 2, center.Y + height / 2);
				m_extremeBottomRightPoint = new Point(center.X + width / 2, center.Y + height / 2);
				m_extremeTopLeftPoint = GraphicsHelper.RotatePoint(m_extremeTopLeftPoint, -ParRo, center);
				m_extremeTopRightPoint = GraphicsHelper.RotatePoint(m_extremeTopRightPoint, -ParRo, center);
				m_extremeBottomLeftPoint = GraphicsHelper.RotatePoint(m_extremeBottomLeftPoint, -ParRo, center);
				m_extremeBottomRightPoint = GraphicsHelper.RotatePoint(m_extremeBottomRightPoint, -ParRo, center);
			}
		}

		/// <summary>
		/// Records each side as a fraction of the given content size; Resize takes such fractions
		/// back, so the pair keeps the rectangle's share of the content when the content size
		/// changes.
		/// </summary>
		public void GetRectangleWidthRatioAndHeightRatio(ref double widthRatio, ref double heightRatio, double contentW, double contentH)
		{
			//取长方形的w，h
			widthRatio = (TLPt - TRPt).Length / contentW;
			heightRatio = (TLPt - BLPt).Length / contentH;
		}

		/// <summary>
		/// Rebuilds the rectangle around the current center at the current angle, e.g. a width
		/// ratio of 0.5 with content 800 gives width 400; the center does not move.
		/// </summary>
		public void Resize(double widthRatio, double heightRatio, double contentW, double contentH)
		{
			//取长方形的半宽高
			double halfWidth = contentW * widthRatio / 2.0;
			double halfHeight = contentH * heightRatio / 2.0;

			TLPt = new Point(center.X - halfWidth, center.Y - halfHeight);
			TRPt = new Point(center.X + halfWidth, center.Y - halfHeight);
			BLPt = new Point(center.X - halfWidth, center.Y + halfHeight);
			BRPt = new Point(center.X + halfWidth, center.Y + halfHeight);

			TLPt = GraphicsHelper.RotatePoint(TLPt, -ParRo, center);
			TRPt = GraphicsHelper.RotatePoint(TRPt, -ParRo, center);
			BLPt = GraphicsHelper.RotatePoint(BLPt, -ParRo, center);
			BRPt = GraphicsHelper.RotatePoint(BRPt, -ParRo, center);

			RefreshPoint();
			RefreshDrawing();
		}

		protected bool ContainsInExtremeState(Point point)
		{
			// The outline corners are listed in order around the shape, forming the polygon that
			// GraphicsHelper.Containsfunc tests.
			List<Point> points = new List<Point>();
			points.Add(m_extremeTopLeftPoint);
			points.Add(m_extremeTopRightPoint);
			points.Add(m_extremeBottomRightPoint);
			points.Add(m_extremeBottomLeftPoint);
			return GraphicsHelper.Containsfunc(points, point);
		}
	}
}
