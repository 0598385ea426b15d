/*
 * Rotates an image by a multiple of a quarter turn and maps points, sizes and crop rectangles
 * between the unrotated source and the rotated result. The angle lives in _Rotate and is set
 * through the Rotate property, which keeps it to 0, 90, 180 or 270 and raises a change notice.
 * Every geometry method switches on that angle, and a zero angle leaves both the image and the
 * coordinates as they are.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class ImageRotate : Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator, IImageGeometryOperator
	{
		#region ImageOperator

		public override Braveren.TaltaNia.OperatorId ID
		{
			get
			{
				return Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.RotateID;
			}
		}

		public override string OperatorName
		{
			get
			{
				return UserGeoOperationsStrings.Item("UserOperationsRotateName");
			}
		}

		public override bool IsActive
		{
			get
			{
				return this._Rotate != 0;
			}
		}

		public override void Reset()
		{
			this.Rotate = 0;
		}

		public override IImageOperator Clone()
		{
			ImageRotate retimage = new ImageRotate();
			retimage.Rotate = this._Rotate;
            retimage.IsUserDisabled = IsUserDisabled;
			return retimage;
		}

		public override XmlElement ToXML(XmlDocument doc)
		{
			XmlElement e1 = doc.CreateElement("Parameters");
			XmlAttribute attr1 = doc.CreateAttribute("Rotate");
			attr1.Value = this._Rotate.ToString();
			e1.Attributes.Append(attr1);
			return e1;
		}

		/// <summary>
		/// A missing element or attribute leaves the current angle unchanged and still reports
		/// success. The value is written straight to the field, so it skips the Rotate setter's
		/// wrapping and change notice. Non-numeric text makes Convert.ToInt16 throw.
		/// </summary>
		public override bool FromXML(XmlElement xml)
		{
			XmlElement e1 = (XmlElement)xml.FirstChild;
			if(e1 == null) return true;
			if(!e1.HasAttribute("Rotate")) return true;
			this._Rotate = Convert.ToInt16(e1.GetAttribute("Rotate"));
			return true;
		}
		#endregion

		#region IImageGeometryOperator

		/// <summary>
		/// SourceDimensions is the unrotated size in both directions. For 90 on a 200×100 source,
		/// (10,20) maps to (100−20, 10) = (80,10) in the 100×200 result, and InvertTransformPoint
		/// maps (80,10) back to (10, 100−80) = (10,20). Angles outside the three cases pass through
		/// unchanged.
		/// </summary>
		public Point TransformPoint(Size SourceDimensions, Point SourcePoint)
		{
			switch (this._Rotate)
			{
				case 90:
					return new Point(SourceDimensions.Height - SourcePoint.Y, SourcePoint.X);
				case 180:
					return new Point(SourceDimensions.Width - SourcePoint.X, SourceDimensions.Height - SourcePoint.Y);
				case 270:
					return new Point(SourcePoint.Y, SourceDimensions.Width - SourcePoint.X);
				default:
					return SourcePoint;
			}
		}

		public Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint)
		{
			switch (this._Rotate)
			{
				case 90:
					return new Point(TargetPoint.Y, SourceDimensions.Height - TargetPoint.X);
				case 180:
					return new Point(SourceDimensions.Width - TargetPoint.X, SourceDimensions.Height - TargetPoint.Y);
				case 270:
					return new Point(SourceDimensions.Width - TargetPoint.Y, TargetPoint.X);
				default:
					return TargetPoint;
			}
		}

		public Size ResultDimensions(Size SourceDimensions)
		{
			if(this._Rotate == 90 || this._Rotate == 270)
			{
				return new Size(SourceDimensions.Height, SourceDimensions.Width);
			}
			return SourceDimensions;
		}

		public Size SourceDimensions(System.Windows.Size ResultDimensions)
		{
			if(this._Rotate == 90 || this._Rotate == 270)
			{
				return new Size(ResultDimensions.Height, ResultDimensions.Width);
			}
			return ResultDimensions;
		}

		public Rect ResultCropping(Size SourceDimensions, Rect InCropping)
		{
			System.Windows.Point pos1 = TransformPoint(SourceDimensions, InCropping.TopLeft);
			System.Windows.Point pos2 = TransformPoint(SourceDimensions, InCropping.BottomRight);
			return new System.Windows.Rect(pos1, pos2);
		}

		public BitmapSource Apply(BitmapSource SourceImage)
		{
            if (this._Rotate != 0)
			{
				return new TransformedBitmap(SourceImage, new RotateTransform(this._Rotate));
			}
			return SourceImage;
		}
		#endregion

		#region Properties
		public int Rotate
		{
			get
			{
				return this._Rotate;
			}
			set
			{
				// Values that are not multiples of 90 are ignored. Other values wrap into 0–359,
				// so −90 becomes 270 and 450 becomes 90. The notice fires only when the wrapped
				// value differs from the stored one.
				if(value % 90 != 0) return;
				while(value < 0) value += 360;
				while(value >= 360) value -= 360;
				if(value != this._Rotate)
				{
					this._Rotate = value;
					OnPropertyChanged("Rotate");
				}
			}
		}
		#endregion

		private int _Rotate;
	}

}
