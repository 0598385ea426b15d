/*
 * Mirrors an image top to bottom and maps points, sizes and crop rectangles through the same flip,
 * so geometry tracked on the source stays aligned with the flipped result. It has no settings: it
 * is always active, Reset does nothing, the XML holds no parameters and Clone returns a fresh
 * instance.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	class ImageFlipY : Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator, IImageGeometryOperator
	{
		#region ImageOperator

		public override Braveren.TaltaNia.OperatorId ID
		{
			get
			{
                return new Braveren.TaltaNia.OperatorId(ImageOperatorManager._WPFEngineGuid, new Guid("B0080D73-8C83-48cb-9868-B032D221B347"), Guid.Empty);
			}
		}

		public override string OperatorName
		{
			get
			{
				return UserGeoOperationsStrings.Item("UserOperationsFlipYName");
			}
		}

		public override bool IsActive
		{
			get
			{
				return true;
			}
		}

		public override void Reset()
		{
		}

		public override IImageOperator Clone()
		{
			return new ImageFlipY();
		}

		public override XmlElement ToXML(XmlDocument doc)
		{
			return null;
		}

		public override bool FromXML(XmlElement xml)
		{
			return true;
		}
		#endregion

		#region IImageGeometryOperator

		/// <summary>
		/// A point at height y lands at Height − y, so with Height 100, y 30 becomes 70. The flip
		/// is its own inverse, which is why InvertTransformPoint uses the same formula.
		/// </summary>
		public Point TransformPoint(Size SourceDimensions, Point SourcePoint)
		{
			return new Point(SourcePoint.X, SourceDimensions.Height - SourcePoint.Y);
		}

		public Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint)
		{
			return new Point(TargetPoint.X, SourceDimensions.Height - TargetPoint.Y);
		}

		public Size ResultDimensions(Size SourceDimensions)
		{
			return new Size(SourceDimensions.Width, SourceDimensions.Height);
		}

		public Size SourceDimensions(Size ResultDimensions)
		{
			return new Size(ResultDimensions.Width, ResultDimensions.Height);
		}

		/// <summary>
		/// Flipping swaps which corner is on top. The Rect constructor orders the two points, so
		/// the result still has a non-negative size.
		/// </summary>
		public Rect ResultCropping(Size SourceDimensions, Rect InCropping)
		{
			System.Windows.Point pos1 = TransformPoint(SourceDimensions, InCropping.TopLeft);
			System.Windows.Point pos2 = TransformPoint(SourceDimensions, InCropping.BottomRight);
			return new System.Windows.Rect(pos1, pos2);
		}

		public BitmapSource Apply(BitmapSource SourceImage)
		{
			return new TransformedBitmap(SourceImage, new ScaleTransform(1, -1));
		}
		#endregion
	}
}
