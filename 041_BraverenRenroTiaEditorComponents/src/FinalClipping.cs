/*
 * Crops an image to a fixed rectangle inside the source, using the same rectangle on three paths.
 * GetRTFxEffect turns it into four edge percentages on the module definition. The
 * IImageGeometryOperator methods map points and sizes between the source and the cropped result by
 * shifting by the rectangle's origin. Apply crops a bitmap directly with CroppedBitmap. Both
 * values are set only in the constructor and copied by Clone, Reset does nothing, and nothing is
 * persisted.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    // the geometry operator to apply crop, clipping and edge extension
    public class FinalClipping : RTFxGeometricImageOperator, IImageGeometryOperator {
        private Size _SourceDimensions;
        private Rect _TargetRect;		// in target size coordinates

        #region ✫ IImageOperator Implementation ✫

        // note - this is never used anywhere ... invalid id
        public override Braveren.TaltaNia.OperatorId ID { get { return new Braveren.TaltaNia.OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("1BDF402E-6BB7-47d5-BD54-4E4C5D4D75C0"), ImageOperatorManager._RTFX1UIGuid); } }
        public override string OperatorName { get { return "FinalClipping"; /* not user frindly */ } }

        public override bool IsActive {
            get {
                // Inactive only when the rectangle sits at the origin and exactly matches the
                // source size. For example, source 640x480 with rectangle (0,0,640,480) is
                // inactive, while (0,0,639,480) is active.
                return !(_TargetRect.X == 0 && _TargetRect.Y == 0 && _TargetRect.Width == _SourceDimensions.Width && _TargetRect.Height == _SourceDimensions.Height);
            }
        }

        // they can never clear these
        public override void Reset() {
        }

        public override IImageOperator Clone() {
            return new FinalClipping(_SourceDimensions, _TargetRect);
        }

        public override XmlElement ToXML(XmlDocument doc) {
            return null;			// we never persist this one - it is re-made as needed
        }

        public override bool FromXML(XmlElement xml) {
            // ignore
            return true;
        }

        public override Braveren.TaltaNia.ModuleDef GetRTFxEffect()
        {
            base.GetRTFxEffect();
            if (_MD != null)
            {
                double t = 0;
                double b = 0;
                double l = 0;
                double r = 0;
                // Only a positive source size is required. Worked example: source 200x100 and
                // rectangle (20,10,160,80) give t = 10, b = (100-10-80)/100*100 = 10, l =
                // 20/200*100 = 10 and r = (200-20-160)/200*100 = 10.
                if (_SourceDimensions.Width > 0 && _SourceDimensions.Height > 0)
                {
                    t = _TargetRect.Y / _SourceDimensions.Height * 100.0;
                    b = (_SourceDimensions.Height - _TargetRect.Y - _TargetRect.Height) / _SourceDimensions.Height * 100.0;
                    l = _TargetRect.X / _SourceDimensions.Width * 100.0;
                    r = (_SourceDimensions.Width - _TargetRect.X - _TargetRect.Width) / _SourceDimensions.Width * 100.0;
                }
                _MD.SetValue(0, t);
                _MD.SetValue(1, b);
                _MD.SetValue(2, l);
                _MD.SetValue(3, r);
            }
            return _MD;
        }
        #endregion

        #region ✫ IImageGeometryOperator Implementation ✫

        /// <summary>
        /// Point is a struct, so Offset changes only the local copy that is returned. With
        /// rectangle origin (20,10), source point (50,30) maps to (30,20), and InvertTransformPoint
        /// maps it back.
        /// </summary>
        public Point TransformPoint(Size SourceDimensions, Point SourcePoint) { SourcePoint.Offset(-_TargetRect.X, -_TargetRect.Y); return SourcePoint; }
        public Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint) { TargetPoint.Offset(_TargetRect.X, _TargetRect.Y); return TargetPoint; }
        /// <summary>
        /// Both size methods ignore their argument and return the stored values.
        /// </summary>
        public Size ResultDimensions(Size SourceDimensions) { return new Size(_TargetRect.Width, _TargetRect.Height); }
        public Size SourceDimensions(Size ResultDimensions) { return _SourceDimensions; }
        /// <summary>
        /// The incoming cropping is ignored; the stored rectangle is always reported.
        /// </summary>
        public Rect ResultCropping(Size ResultDimensions, Rect InCropping) { return _TargetRect; }

        #endregion

        public BitmapSource Apply(BitmapSource SourceImage)
        {
            // Returns the input untouched when the rectangle covers the whole bitmap. Widths are
            // compared after truncation, so a width of 640.9 matches a 640-pixel image.
            if (_TargetRect.X == 0 && _TargetRect.Y == 0 && (int)_TargetRect.Width == SourceImage.PixelWidth && (int)_TargetRect.Height == SourceImage.PixelHeight)
                return SourceImage;
            // The casts truncate toward zero, so (10.7, 5.2, 99.9, 50.5) becomes (10, 5, 99, 50).
            Int32Rect r = new Int32Rect((int)_TargetRect.X, (int)_TargetRect.Y, (int)_TargetRect.Width, (int)_TargetRect.Height);
            // Keeps the crop at least one pixel wide and high, even when the target rectangle is
            // thinner than a pixel.
            r.Width = Math.Max(r.Width, 1);
            r.Height = Math.Max(r.Height, 1);
#pragma warning disable 1591
            return new CroppedBitmap(SourceImage, r);
        }

        public FinalClipping(Size SourceDimensions, Rect TargetRect) {
            this._SourceDimensions = SourceDimensions;
            this._TargetRect = TargetRect;
        }
    }
}
