/*
 * Stores a crop as four edge percentages of the image, plus an aspect choice and an invert flag,
 * and exposes them through a parameter bag, a CropFrame overlay and XML. The point and size
 * mappings leave coordinates untouched and Apply returns the bitmap unchanged; the crop is
 * reported only through ResultCropping and GetTargetRect. UpdateGeometry refits the crop to the
 * outline produced by the operation chain and remembers its corners in source coordinates between
 * calls. SetTargetRect turns a pixel rectangle back into percentages and clears that memory. The
 * CropAspectEnum and InvertAspect setters keep _CropAspect consistent with each other.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents {
    public class ImageCrop : ImageOperator, IImageGeometryOperator, IImageOperatorParameters, IImageOperatorOverlay, IImageGeometryConsumer {

        /// <summary>
        /// Sentinel meaning no corners are remembered. UpdateGeometry compares lastitl with it to
        /// decide whether to build the corners from the percentages.
        /// </summary>
        private static Point pUnset = new Point(-1,-1);
        private Point lastitl = pUnset;
        /// <summary>
        /// These three corners are meaningful only while lastitl differs from pUnset, and all four
        /// are written together.
        /// </summary>
        internal Point lastitr, lastibl, lastibr;

        private ValuePropertyBag _parameters;
        private string _CropAspectEnumParname = null;
        /// <summary>
        /// Filled from a semicolon-separated string in the constructor. The array index is the
        /// value held in _CropAspectEnum, and ToXML writes the name at that index.
        /// </summary>
        private string[] _CropAspectNames;

        // shadows, rather than stores these
        private double _CropLeft;
        private double _CropTop;
        private double _CropRight;
        private double _CropBottom;
        private int _CropAspectEnum;	// 0 == original, 1 == 4:3, 2 == 16:9

        // cached, these characterise the crop
        private double _CropAspect;		// or zero if not constrained

        private bool _InvertAspect;  // can allow inverting for anamorphic

        #region ✫ IImageOperator Implementation ✫

        public override Braveren.TaltaNia.OperatorId ID { get { return ImageOperator.CropID; } }
        public override string OperatorName { get { return UserGeoOperationsStrings.Item("UserOperationsCropName"); } }

        public override bool IsActive
        {
            get
            {
                // Only the four edges count; an aspect choice with no cropping leaves the operator
                // inactive.
                return (_CropLeft != 0.0) || (_CropTop != 0.0) || (_CropRight != 0.0) || (_CropBottom != 0.0);
            }
        }

        public override void Reset()
        {
            // The edges are cleared straight in the fields. InvertAspect is reset before
            // CropAspectEnum, so any constrained ratio is flipped back first and then cleared to 0
            // by the enum setter.
            _CropLeft = _CropTop = _CropRight = _CropBottom = 0.0;
            InvertAspect = false;
            CropAspectEnum = 0;				// attempts to call into the override
            OnPropertyChanged("Crop");
        }

        /// <summary>
        /// The invert flag is copied before the aspect index. On a fresh instance _CropAspect is 0,
        /// so the InvertAspect setter flips nothing, and the enum setter then computes the ratio
        /// and applies the inversion exactly once. The remembered corners are not copied, so the
        /// clone's first UpdateGeometry starts from the percentages.
        /// </summary>
        public override IImageOperator Clone() {
            ImageCrop ic = new ImageCrop();
            ic._CropLeft = _CropLeft;
            ic._CropTop = _CropTop;
            ic._CropRight = _CropRight;
            ic._CropBottom = _CropBottom;
            ic.InvertAspect = _InvertAspect;
            ic.CropAspectEnum = _CropAspectEnum;				// attempts to call into the override
            ic.IsUserDisabled = IsUserDisabled;
            return ic;
        }

        public override XmlElement ToXML(XmlDocument doc) {
            // Numbers are written with the invariant culture, so a left edge of 12.5 is stored as
            // "12.5" on every machine. The invert flag is written as "True" or "False".
            XmlElement parameters = doc.CreateElement("Parameters");

            XmlAttribute attrLeft = doc.CreateAttribute("Left");
            attrLeft.Value = _CropLeft.ToString(CultureInfo.InvariantCulture);
            parameters.Attributes.Append(attrLeft);

            XmlAttribute attrTop = doc.CreateAttribute("Top");
            attrTop.Value = _CropTop.ToString(CultureInfo.InvariantCulture);
            parameters.Attributes.Append(attrTop);

            XmlAttribute attrRight = doc.CreateAttribute("Right");
            attrRight.Value = _CropRight.ToString(CultureInfo.InvariantCulture);
            parameters.Attributes.Append(attrRight);

            XmlAttribute attrBottom = doc.CreateAttribute("Bottom");
            attrBottom.Value = _CropBottom.ToString(CultureInfo.InvariantCulture);
            parameters.Attributes.Append(attrBottom);

            XmlAttribute attrAspect = doc.CreateAttribute("ForcedAspectRatio");
            attrAspect.Value = _CropAspectNames[_CropAspectEnum];
            parameters.Attributes.Append(attrAspect);

            XmlAttribute attrInvert = doc.CreateAttribute("InvertAspect");
            attrInvert.Value = _InvertAspect.ToString();
            parameters.Attributes.Append(attrInvert);

            return parameters;
        }

        /// <summary>
        /// Reads the first child element. An attribute that is missing leaves the current value in
        /// place.
        /// </summary>
        public override bool FromXML(XmlElement xml) {
            XmlElement parameters = (XmlElement)xml.FirstChild;
            if (parameters == null) {
                // edit us to the future latest defaults
                return true;
            }

                        // The edge values go straight into the fields, with no range check and no
                        // change notification.
                        if (parameters.HasAttribute("Left")) _CropLeft = ParseDouble(parameters.GetAttribute("Left"));
            if (parameters.HasAttribute("Top")) _CropTop = ParseDouble(parameters.GetAttribute("Top"));
            if (parameters.HasAttribute("Right")) _CropRight = ParseDouble(parameters.GetAttribute("Right"));
            if (parameters.HasAttribute("Bottom")) _CropBottom = ParseDouble(parameters.GetAttribute("Bottom"));
            if (parameters.HasAttribute("ForcedAspectRatio")) {
                // select enum that matches gievn string
                string AspectName = parameters.GetAttribute("ForcedAspectRatio");
                // The first name that matches wins. A name that is not in the list leaves the
                // current aspect index unchanged.
                int Selected = -1;      // this will stumble if the string is NOT found, for some reason
                for (int i=0; i < _CropAspectNames.Length && Selected == -1; i++) {
                    if (AspectName == _CropAspectNames[i]) {
                        Selected = i;
                    }
                }
                if (Selected != -1) {
                    // The property setter also updates _CropAspect and the parameter bag to the
                    // loaded aspect.
                    CropAspectEnum = Selected;
                }
            }
            // This runs after the aspect index is loaded, so the InvertAspect setter flips the
            // ratio just loaded. For example, index 1 with InvertAspect "True" ends at 0.75.
            if (parameters.HasAttribute("InvertAspect")) {
                // Convert.ToBoolean accepts "True" and "False" in any letter case and throws
                // FormatException for any other text.
                InvertAspect = Convert.ToBoolean(parameters.GetAttribute("InvertAspect"));
            }
            return true;
        }

        // Written with the invariant culture; a value that an older file wrote in the machine's
        // culture is read in that culture. ImageStraighten reads its angle the same way.
        internal static double ParseDouble(string text) {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) value = Convert.ToDouble(text);
            return value;
        }

        #endregion

        #region ✫ IImageOperatorParameters Implementation ✫

        public Braveren.AppFramework.ValuePropertyBag Parameters { get { return _parameters; } }

        #endregion

        #region ✫ IImageOperatorUI Implementation ✫

        public ImageOperatorEditFlags EditFlags { get { return ImageOperatorEditFlags.None; } }

        #endregion


        private void OnParameterChanged(ValuePropertyBase sender, string propertyName)
        {
            // Only the aspect list is handled. A change that repeats the current index does
            // nothing, because the CropAspectEnum setter returns early on an equal value.
            if (sender.Name == _CropAspectEnumParname && sender is ValuePropertyItemList)
            {
                CropAspectEnum = ((ValuePropertyItemList)sender).SelectedItem;
            }
        }

        #region ✫ IImageOperatorFrame Implementation ✫

        public FrameworkElement CreateOverlay()
        {
            return new CropFrame();
        }

        /// <summary>
        /// The overlay is kept out of the preview image, and the preview image is requested without
        /// the crop applied.
        /// </summary>
        public ImageOperatorOverlayFlags OverlayFlags { get { return ImageOperatorOverlayFlags.DoNotApplyForPreview | ImageOperatorOverlayFlags.WantUncroppedPreviewImage; } }

        #endregion

        #region ✫ IImageGeometryOperator Implementation ✫

        public Point TransformPoint(Size SourceDimensions, Point SourcePoint) { return SourcePoint; }
        public Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint) { return TargetPoint; }
        public Size ResultDimensions(Size SourceDimensions) { return SourceDimensions; }
        public Size SourceDimensions(Size ResultDimensions) { return ResultDimensions; }

        /// <summary>
        /// The incoming cropping is ignored. Example: result 1000x500 with left 10, top 20, right
        /// 10 and bottom 20 gives origin (100,100) and end (900,400), an 800x300 rectangle.
        /// </summary>
        public Rect ResultCropping(Size ResultDimensions, Rect InCropping) {
            Point origin = new Point(ResultDimensions.Width * _CropLeft / 100.0, ResultDimensions.Height * _CropTop / 100.0);
            Point end = new Point(ResultDimensions.Width - ResultDimensions.Width * _CropRight / 100.0, ResultDimensions.Height - ResultDimensions.Height * _CropBottom / 100.0);

            return new Rect(origin, end);
        }

        #endregion

        public bool UpdateGeometry(System.Windows.Size orgsize, ImageOperations ops) {
            // The four corners of the original image are mapped through GeoOp, sorted, and
            // enclosed in the axis-aligned bounding rectangle ic. All percentages are measured
            // against ic.
            GeometricProcessingHelper GeoOp = new GeometricProcessingHelper(ops, orgsize, true);
            Rect CroppedSrcRect = new Rect(orgsize);
            Point itl = GeoOp.GetResultPoint(CroppedSrcRect.TopLeft, this);
            Point itr = GeoOp.GetResultPoint(CroppedSrcRect.TopRight, this);
            Point ibl = GeoOp.GetResultPoint(CroppedSrcRect.BottomLeft, this);
            Point ibr = GeoOp.GetResultPoint(CroppedSrcRect.BottomRight, this);

            // make sure we have the top left corner
            GeometricProcessingHelper.SortCorners(ref itl, ref itr, ref ibl, ref ibr);
            Rect ic = GeometricProcessingHelper.BoundingRect(itl, itr, ibl, ibr);

            Point itlNew, itrNew, iblNew, ibrNew;

            // With no remembered corners, the crop is built from the percentages inside ic. For
            // example, ic (0,0,1000,500) with left 10, top 20, right 10 and bottom 20 gives
            // corners (100,100), (900,100), (100,400) and (900,400).
            if (lastitl.Equals(pUnset)) {
                itlNew = new Point(ic.X + ic.Width / 100.0 * _CropLeft, ic.Y + ic.Height / 100.0 * _CropTop);
                itrNew = new Point(ic.X + ic.Width - ic.Width / 100.0 * _CropRight, itlNew.Y);
                iblNew = new Point(itlNew.X, ic.Y + ic.Height - ic.Height / 100.0 * _CropBottom);
                ibrNew = new Point(itrNew.X, iblNew.Y);
            }
            else {
                // The remembered source-space corners are mapped forward again. They are then
                // replaced by an upright rectangle centred on the midpoint of the top-left and
                // bottom-right corners, keeping the lengths of the top and left edges.
                itlNew = lastitl; itrNew = lastitr; iblNew = lastibl; ibrNew = lastibr;
                itlNew = GeoOp.GetResultPoint(itlNew, this);
                itrNew = GeoOp.GetResultPoint(itrNew, this);
                iblNew = GeoOp.GetResultPoint(iblNew, this);
                ibrNew = GeoOp.GetResultPoint(ibrNew, this);
                GeometricProcessingHelper.SortCorners(ref itlNew, ref itrNew, ref iblNew, ref ibrNew);

                Point icenter = GeometricProcessingHelper.GetCenter(itlNew,ibrNew);
                double dX = GeometricProcessingHelper.Distance(itlNew, itrNew);
                double dY = GeometricProcessingHelper.Distance(itlNew, iblNew);

                itlNew = new Point(icenter.X - dX / 2.0, icenter.Y - dY / 2.0);
                itrNew = new Point(icenter.X + dX / 2.0, icenter.Y - dY / 2.0);
                iblNew = new Point(icenter.X - dX / 2.0, icenter.Y + dY / 2.0);
                ibrNew = new Point(icenter.X + dX / 2.0, icenter.Y + dY / 2.0);
            }

            Point RoICenter = GeometricProcessingHelper.GetCenter(itlNew, ibrNew);
            // Its length is half the diagonal of the crop before fitting, and it caps the size of
            // the fitted result below.
            Vector IntCenterVector = new Vector(RoICenter.X - ibrNew.X, RoICenter.Y - ibrNew.Y);

            // reset them to fit the constraints
            itlNew = GeometricProcessingHelper.FindCloserIntersection(RoICenter, itlNew, ibl, itl, itr);
            itrNew = GeometricProcessingHelper.FindCloserIntersection(RoICenter, itrNew, itl, itr, ibr);
            iblNew = GeometricProcessingHelper.FindCloserIntersection(RoICenter, iblNew, itl, ibl, ibr);
            ibrNew = GeometricProcessingHelper.FindCloserIntersection(RoICenter, ibrNew, ibl, ibr, itr);
            
            Vector itlVector = new Vector(RoICenter.X - itlNew.X, RoICenter.Y - itlNew.Y);
            Vector itrVector = new Vector(RoICenter.X - itrNew.X, RoICenter.Y - itrNew.Y);
            Vector iblVector = new Vector(RoICenter.X - iblNew.X, RoICenter.Y - iblNew.Y);
            Vector ibrVector = new Vector(RoICenter.X - ibrNew.X, RoICenter.Y - ibrNew.Y);

            // The smallest centre-to-corner distance, including the unfitted half-diagonal, keeps
            // the fitted crop from growing.
            double minLength = Math.Min(itlVector.Length, itrVector.Length);
            minLength = Math.Min(minLength, iblVector.Length);
            minLength = Math.Min(minLength, ibrVector.Length);
            minLength = Math.Min(minLength, IntCenterVector.Length);

            // Only the top-left and bottom-right corners are needed, because the new Rect is built
            // from those two. Each is pulled along its own direction to distance minLength from
            // RoICenter; for example, a length of 250 with minLength 200 is scaled by 0.8.
            itlVector *= minLength / itlVector.Length;
            ibrVector *= minLength / ibrVector.Length;
            
            itlNew = RoICenter - itlVector; ibrNew = RoICenter - ibrVector;

            Rect newCrop = new Rect(itlNew, ibrNew);
            // The fitted rectangle is converted back to percentages of ic. With ic (0,0,1000,500)
            // and crop (100,100)-(900,400), this gives left 10, top 20, right 10 and bottom 20.
            _CropLeft = ((newCrop.Left - ic.Left) / ic.Width) * 100;
            _CropTop = ((newCrop.Top - ic.Top) / ic.Height) * 100;
            _CropRight = ((ic.Right - newCrop.Right) / ic.Width) * 100;
            _CropBottom = ((ic.Bottom - newCrop.Bottom) / ic.Height) * 100;
            // The corners are stored in source coordinates so that the next call can map them
            // through the operation chain as it stands then.
            lastitl = GeoOp.GetSourcePoint(newCrop.TopLeft, this);
            lastitr = GeoOp.GetSourcePoint(newCrop.TopRight, this);
            lastibl = GeoOp.GetSourcePoint(newCrop.BottomLeft, this);
            lastibr = GeoOp.GetSourcePoint(newCrop.BottomRight, this);
            return true;
        }

        public BitmapSource Apply(BitmapSource SourceImage) {
#pragma warning disable 1591
            return SourceImage;
        }

        /// <summary>
        /// Builds the parameter bag holding a single aspect list. The order of the names in the
        /// semicolon-separated string defines the enum values, and the range is 0 to count-1. The
        /// change handler is attached only after the list is filled and its selection set.
        /// </summary>
        public ImageCrop()
        {
            _parameters = new ValuePropertyBag(UserGeoOperationsStrings.Item("UserOperationsCropName"));
            if (_parameters != null)
            {
                _parameters.IsExpanded = true;
            
                _CropAspectEnumParname = UserGeoOperationsStrings.Item("UserOperationsCropAspect");
                string sHelp = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageCrop.ToolTip");
                ValuePropertyItemList AspectCombo = new ValuePropertyItemList(_CropAspectEnumParname, sHelp, true, true, false, null, null);
                string CropAspectEnumList = UserGeoOperationsStrings.Item("UserOperationsCropAspectEnum");
                _CropAspectNames = CropAspectEnumList.Split(';');
                foreach (string s in _CropAspectNames)
                {
                    AspectCombo.AddItem(s);
                }
                AspectCombo.SelectedItem = 0;
                AspectCombo.MinRange = 0;
                AspectCombo.MaxRange = _CropAspectNames.Length - 1;
                _parameters.AddProperty(AspectCombo);
                _parameters.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(this.OnParameterChanged);
            }
        }
        /// <summary>
        /// Converts the percentages into a pixel rectangle. Example: source 1000x500 with left 10,
        /// top 20, right 10 and bottom 20 gives (100,100,800,300). If opposite edges add up to more
        /// than 100, the size clamps to 0, or to 1 when LimitToOnePixel is set.
        /// </summary>
        public Rect GetTargetRect(Size SourceDimensions, bool LimitToOnePixel)
        {
            double w = Math.Max(0, SourceDimensions.Width - (_CropLeft + _CropRight) * SourceDimensions.Width / 100.0);
            double h = Math.Max(0, SourceDimensions.Height - (_CropTop + _CropBottom) * SourceDimensions.Height / 100.0);
            
            Rect r = new Rect(_CropLeft * SourceDimensions.Width/100.0, _CropTop * SourceDimensions.Height/100.0, w, h);
            if (LimitToOnePixel)
            {
                r.Width = Math.Max(1, r.Width);
                r.Height = Math.Max(1, r.Height);
            }
            return r;
        }

        /// <summary>
        /// Empty rectangles are ignored, and each side is raised to at least 1. Without bAllowClip,
        /// the rectangle is shifted back inside the source; for example, (950,0,100,50) in a
        /// 1000-wide source moves to (900,0,100,50). One larger than the source still fails to fit
        /// and is dropped.
        /// </summary>
        private void _SetTargetRect(Size SourceDimensions, Rect NewRect, bool bAllowClip) {
            if (NewRect.IsEmpty) return;
            Rect r = new Rect(SourceDimensions);
            NewRect.Width = Math.Max(1, NewRect.Width);     // move the one pixel minimum nearer the source of truth
            NewRect.Height = Math.Max(1, NewRect.Height);

            // some clipping behaves, some rejects - I only test hard bottom-right clips - and there's not enough info to treat them differently
            // we could handle other bound hits in a more interesting way, clipping while preserving aspect ratio?

            if (!bAllowClip) {
                // if detection of constraint clipping, move so it fits anyway
                if (NewRect.X < 0) {
                    // move so it will fit
                    NewRect.Offset(-NewRect.X, 0);
                }
                if (NewRect.Y < 0) {
                    // move so it will fit
                    NewRect.Offset(0, -NewRect.Y);
                }
                if (NewRect.BottomRight.X > SourceDimensions.Width) {
                    // move so it will fit
                    NewRect.Offset(-NewRect.BottomRight.X + SourceDimensions.Width, 0);
                }
                if (NewRect.BottomRight.Y > SourceDimensions.Height) {
                    // move so it will fit
                    NewRect.Offset(0, -NewRect.BottomRight.Y + SourceDimensions.Height);
                }
                if (!r.Contains(NewRect)) return;        // it didn't fit in the first place - reject this
            }

            if (!r.Contains(NewRect)) {
                // A zero-sized source cannot contain a rectangle of at least 1x1, so this return
                // also prevents the divisions by width and height below.
                return;							// messages never arrive if the source is zero size
            }

            // The percentages change only when the rectangle differs from the current one. For
            // example, (100,100,800,300) in a 1000x500 source gives left 10, top 20, right 10 and
            // bottom 20. Resetting lastitl makes the next UpdateGeometry rebuild its corners from
            // these values.
            if (!NewRect.IsEmpty && NewRect != this.GetTargetRect(SourceDimensions, true)) {
                _CropLeft = NewRect.X / (SourceDimensions.Width / 100.0);
                _CropLeft = Math.Max(0, _CropLeft);
                _CropTop = NewRect.Y / (SourceDimensions.Height / 100.0);
                _CropTop = Math.Max(0, _CropTop);
                _CropRight = (SourceDimensions.Width - (NewRect.X + NewRect.Width)) / (SourceDimensions.Width / 100.0);
                _CropRight = Math.Max(0, _CropRight);
                _CropBottom = (SourceDimensions.Height - (NewRect.Y + NewRect.Height)) / (SourceDimensions.Height / 100.0);
                _CropBottom = Math.Max(0, _CropBottom);
                lastitl = pUnset;
            }
        }

    /// <summary>
    /// "Crop" is raised only when the pixel rectangle actually changed, so a rejected or identical
    /// rectangle sends no notification.
    /// </summary>
    public void SetTargetRect(Size SourceDimensions, Rect NewRect, bool bAllowClip) {
            Rect old = GetTargetRect(SourceDimensions, true);
            _SetTargetRect(SourceDimensions, NewRect, bAllowClip);
            if (!old.Equals(GetTargetRect(SourceDimensions, true))) OnPropertyChanged("Crop");
        }

        public int CropAspectEnum {
            get {
                return _CropAspectEnum;
            }
            // Any index other than 1 or 2 leaves the ratio unconstrained at 0. The new index is
            // pushed into the parameter bag before the two notifications are raised.
            set {
                if (value != _CropAspectEnum) {
                    _CropAspectEnum = value;
                    switch (value) {
                    case 0:
                        _CropAspect = 0.0;					 // unconstrained
                        break;
                    case 1:
                        _CropAspect = 4.0 / 3.0;				 // 4:3 / 1280:960	/ 640:480
                        break;
                    case 2:
                        _CropAspect = 16.0 / 9.0;               // 16:9 / 1920:1080
                        break;
                    default:
                        _CropAspect = 0.0;
                        break;
                    }
                    // The inversion is applied here, not only in InvertAspect. For example, index
                    // 2 with invert set gives 9/16 = 0.5625.
                    if (_CropAspect != 0.0 && _InvertAspect)
                        _CropAspect = 1.0 / _CropAspect;
                    SetItemListParameter(ref _parameters, _CropAspectEnumParname, value);
                    OnPropertyChanged("CropAspectEnum");
                    OnPropertyChanged("CropAspect");
                }
            }
        }

        public double CropAspect { get { return _CropAspect; } }

        public bool InvertAspect {
            get { return _InvertAspect; }
            set {
                if (value != _InvertAspect) {
                    _InvertAspect = value;
                    OnPropertyChanged("InvertAspect");
                    // if an aspect is set, and we invert, redo
                    if (_CropAspect != 0.0) {
                        _CropAspect = 1.0 / _CropAspect;
                        OnPropertyChanged("CropAspect");
                    }
                }
            }
        }

        /// <summary>
        /// Clamps NewSide to the range min to 100, then shrinks OppositeSide so the two add up to
        /// at most 100. For example, NewSide 70 with OppositeSide 40 leaves OppositeSide at 30.
        /// </summary>
        private void CheckCropSide(ref double NewSide, double min, ref double OppositeSide) {
            if (NewSide < min) NewSide = min;
            if (NewSide > 100.0) NewSide = 100.0;

            if (NewSide + OppositeSide > 100.0) OppositeSide = 100.0 - NewSide;
        }

    }
}
