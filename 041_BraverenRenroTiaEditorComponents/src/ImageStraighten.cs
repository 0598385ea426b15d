/*
 * Rotates an image by a small free angle on a canvas whose size StraightenHelper computes, and
 * maps points and crop rectangles between the source and the result. The angle is held by a
 * StraightenHelper and can come from the parameter bag, from XML, from Clone, or from the position
 * methods that forward to the helper. When the helper reports an Angle change, the value is
 * written back into the bag's angle parameter and an Angle notice is raised, so the bag and any
 * listeners follow the helper. A StraightenFrame overlay is supplied, and its flag asks that the
 * overlay not be applied for preview.
 */
using System;

using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

using Braveren.AppFramework;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents.Helper;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class ImageStraighten :
		Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator,
		IImageGeometryOperator,
		IImageOperatorParameters,
		IImageOperatorOverlay
	{
		#region ImageOperator

		public override Braveren.TaltaNia.OperatorId ID
		{
			get
			{
				return Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.StraightenID;
			}
		}

		public override string OperatorName
		{
			get
			{
				return UserGeoOperationsStrings.Item("UserOperationsStraightenName");
			}
		}

		/// <summary>
		/// The comparison is exact, so any non-zero angle, however small, counts as active.
		/// </summary>
		public override bool IsActive
		{
			get
			{
				return (this._straightenHelper.Angle != 0.0);
			}
		}

		public override void Reset()
		{
			_straightenHelper.ResetAngle();
		}

		public override IImageOperator Clone()
		{
			ImageStraighten retimage = new ImageStraighten();
			retimage.ApplyAngle(_straightenHelper.Angle);
			retimage.IsUserDisabled = IsUserDisabled;
			return retimage;
		}

		public override System.Xml.XmlElement ToXML(System.Xml.XmlDocument doc)
		{
			System.Xml.XmlElement e1 = doc.CreateElement("Parameters");
			System.Xml.XmlAttribute attr1 = doc.CreateAttribute("Angle");
			attr1.Value = this._straightenHelper.Angle.ToString(CultureInfo.InvariantCulture);
			e1.Attributes.Append(attr1);
			return e1;
		}

		/// <summary>
		/// A missing element or attribute leaves the angle unchanged and still returns true. The
		/// parsed value goes through the helper, so the bag is updated by the helper's change
		/// notice. ToXML writes with the invariant culture, so a decimal point is used whatever the
		/// locale.
		/// </summary>
		public override bool FromXML(System.Xml.XmlElement xml)
		{
			System.Xml.XmlElement e1 = (System.Xml.XmlElement)xml.FirstChild;
			if(e1 == null) return true;
			if(!e1.HasAttribute("Angle")) return true;
			this._straightenHelper.ApplyAngle(ImageCrop.ParseDouble(e1.GetAttribute("Angle")));
			return true;
		}
		#endregion

		#region IImageOperatorParameters
		public ValuePropertyBag Parameters
		{
			get { return _parameters; }
		}
		#endregion

		#region IImageOperatorEdit
		public ImageOperatorEditFlags EditFlags
		{
			get { return ImageOperatorEditFlags.None; }
		}

		/// <summary>
		/// Reacts only to the angle property holding a double. After the angle is applied, the
		/// first bag entry, which the constructor adds as the extended angle wrapper, shows its
		/// reset control only while the value differs from the default of 0.
		/// </summary>
		private void OnParameterChanged(ValuePropertyBase sender, string propertyName)
		{
			if(sender.Name == _angleParname)
			{
                if (sender is ValuePropertyDouble)
				{
                    ApplyAngle(((ValueProperty<double>)(sender as ValuePropertyDouble)).Value);
					if(sender.Parent is Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty)
					{
						Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty extendedParameter = this.Parameters.Bag.ValuePropertyList[0] as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
						if(extendedParameter != null)
						{
							extendedParameter.ActivateParameterProperty.Visible = !((ValueProperty<double>)(sender as ValuePropertyDouble)).Value.Equals(((ValueProperty<double>)(sender as ValuePropertyDouble)).Default);
						}
					}
				}
			}
		}
		#endregion

		#region IImageOperatorOverlay
		public System.Windows.FrameworkElement CreateOverlay()
		{
			return new Braveren.RenroTia.EditorComponents.ClipEditorComponents.StraightenFrame();
		}

		public ImageOperatorOverlayFlags OverlayFlags
		{
			get
			{
				return ImageOperatorOverlayFlags.DoNotApplyForPreview;
			}
		}
		#endregion

		#region IImageGeometryOperator

		/// <summary>
		/// The helper's rotation is applied in source coordinates, and the point is then shifted by
		/// half the canvas growth. With a 100×50 source and a 120×70 result, the shift is (10,10).
		/// </summary>
		public Point TransformPoint(Size SourceDimensions, Point SourcePoint)
		{
			RotateTransform rt = GeometricProcessingHelper.GetRotateTransform(new Rect(SourceDimensions), this.Angle);
			System.Windows.Point p = rt.Transform(SourcePoint);
			Size resultSize = this.ResultDimensions(SourceDimensions);
			p.Offset((resultSize.Width - SourceDimensions.Width) / 2, (resultSize.Height - SourceDimensions.Height) / 2);
			return p;
		}

		/// <summary>
		/// Undoes the forward mapping by rotating by the negated angle about the result's centre,
		/// then shifting by half the shrink back to the source size, which is (−10,−10) in the
		/// example above.
		/// </summary>
		public Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint)
		{
			System.Windows.Size resultSize = this.ResultDimensions(SourceDimensions);
			RotateTransform rt = new RotateTransform(-this._straightenHelper.Angle, resultSize.Width / 2, resultSize.Height / 2);
			System.Windows.Point p = rt.Transform(TargetPoint);
			p.Offset((SourceDimensions.Width - resultSize.Width) / 2, (SourceDimensions.Height - resultSize.Height) / 2);
			return p;
		}

		public Size ResultDimensions(Size SourceDimensions)
		{
			return StraightenHelper.ResultDimensions(SourceDimensions, this.Angle);
		}

		/// <summary>
		/// Passes the size through unchanged.
		/// </summary>
		public Size SourceDimensions(Size ResultDimensions)
		{
			return ResultDimensions;
		}

		public Rect ResultCropping(Size SourceDimensions, Rect InCropping)
		{
			return StraightenHelper.ResultCropping(SourceDimensions, InCropping, this.Angle);
		}

		/// <summary>
		/// Draws the source at its pixel size, centred on a result-sized canvas under the rotation,
		/// and renders at 96 DPI so one unit equals one pixel. The result size is truncated to
		/// whole pixels. Canvas areas the rotated image does not reach stay transparent in the
		/// Pbgra32 render and come out black once the conversion to Bgr32 drops alpha.
		/// </summary>
		public BitmapSource Apply(BitmapSource SourceImage)
		{
			Size origSize = new Size(SourceImage.PixelWidth, SourceImage.PixelHeight);
			Size resultSize = this.ResultDimensions(origSize);
			DrawingVisual ImageVisual = new DrawingVisual();
			DrawingContext dc = ImageVisual.RenderOpen();
			dc.PushTransform(GeometricProcessingHelper.GetRotateTransform(new Rect(resultSize), this.Angle));
			Rect r = new Rect((resultSize.Width - origSize.Width) / 2, (resultSize.Height - origSize.Height) / 2, origSize.Width, origSize.Height);
			dc.DrawImage(SourceImage, r);
			dc.Close();
			RenderTargetBitmap bmp = new RenderTargetBitmap((int)resultSize.Width, (int)resultSize.Height, 96, 96, PixelFormats.Pbgra32);
			bmp.Render(ImageVisual);
			return new FormatConvertedBitmap(bmp, System.Windows.Media.PixelFormats.Bgr32, null, 0);
		}
		#endregion

		#region Creator
		/// <summary>
		/// Builds the bag from two entries. The first is an extended wrapper around a double angle
		/// ranging from −20 to 20, with default 0 and step 0.01, whose reset control starts hidden.
		/// The second is a double named AngleAfterButtonUp. The wrapper must stay first, because
		/// OnParameterChanged reads entry 0. The helper is subscribed only after the bag exists, so
		/// its notices find the bag.
		/// </summary>
		public ImageStraighten()
		{
			this._parameters = new ValuePropertyBag(UserGeoOperationsStrings.Item("UserOperationsStraightenName"));
			if(this._parameters != null)
			{
				this._parameters.IsExpanded = true;
				this._angleParname = UserGeoOperationsStrings.Item("UserOperationsStraightenAngle");
				ValuePropertyDouble angle = new ValuePropertyDouble(this._angleParname, "", -20.0, 20.0, 0.0, 0.01);
				angle.HasUpDownButton = true;
				Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty extAngle = new Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty(angle, Braveren.TaltaNia.ModuleDef.ImageCorrection.param.Parameters[0], false);
				extAngle.ActivateParameterProperty.ResetButtonVis = true;
				extAngle.ActivateParameterProperty.Visible = false;
				extAngle.IsKeyframesEnabled = false;
				this._parameters.AddProperty(extAngle);
				ValuePropertyDouble angleAfterButtonUp = new ValuePropertyDouble("AngleAfterButtonUp", "", -20.0, 20.0, 0.0, 0.01, false);
				this._parameters.AddProperty(angleAfterButtonUp);
                this._parameters.ChangeEvent += OnParameterChanged;
			}
			this._straightenHelper = new StraightenHelper();
			_straightenHelper.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnStraightenHelperPropertyChanged);
		}

		void OnStraightenHelperPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Angle")
			{
				this.SetDoubleParameter(ref this._parameters, this._angleParname, _straightenHelper.Angle);
				OnPropertyChanged("Angle");
			}
		}

		#endregion

		#region Angle
		public double Angle
		{
			get { return _straightenHelper.Angle; }
		}

		public void CalculateAngle(Point currentPosition, Size size)
		{
			_straightenHelper.CalculateAngle(currentPosition, size);
		}

		public void SetStartPosition(Point position)
		{
			_straightenHelper.SetStartPosition(position);
		}

		public void ApplyAngle(double angle)
		{
			_straightenHelper.ApplyAngle(angle);
		}

		/// <summary>
		/// Copies the helper's current angle into the AngleAfterButtonUp parameter. The main angle
		/// parameter is left to the helper's change notices.
		/// </summary>
		public void ApplyAngleAfterButtonUp()
		{
			this.SetDoubleParameter(ref this._parameters, "AngleAfterButtonUp", _straightenHelper.Angle);
		}
		#endregion

		#region Members
		private Braveren.AppFramework.ValuePropertyBag _parameters;
		private string _angleParname;
		private StraightenHelper _straightenHelper;
		#endregion

	}
}
