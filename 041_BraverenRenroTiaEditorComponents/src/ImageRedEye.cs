/*
 * Holds up to ten red-eye rectangles in pixel coordinates of the image as it stands before this
 * operator, and converts them to and from the percentage parameters of the RedEye module: four
 * values per rectangle, starting at parameter index 2. UpdateGeometry recomputes that reference
 * size from the operations ahead of this one. SetRect fills a free slot, or overwrites one in
 * rotation, and pushes every rectangle into _MD. The EffectProperty setter goes the other way,
 * rebuilding the rectangles from new parameters. ToXML adds the reference size so that FromXML can
 * restore it.
 */
using System.Windows;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ImageRedEye : RTFxImageOperator, IImageOperatorOverlay, IImageGeometryConsumer
    {
        /// <summary>
        /// A slot with zero width and height counts as free.
        /// </summary>
        private Rect[] _rects;
        /// <summary>
        /// Starting point for SetRect's slot search and the slot to overwrite when all are full.
        /// </summary>
        private int _CurrentIndex = 0;
        internal readonly int MaxRect = 10;
        /// <summary>
        /// Zero-sized until UpdateGeometry or FromXML sets it. While it is zero, SetRTParameters
        /// writes zeros and the EffectProperty setter leaves the slots unchanged.
        /// </summary>
        internal FinalGeoDimensions indims = new FinalGeoDimensions(new Rect(0,0,0,0));

        public ImageRedEye() : base()
        {
            _RTFxID = ImageOperator.RedEyeID;

            _rects = new Rect[MaxRect];
            for(int i = 0; i < MaxRect; i++)
            {
                _rects[i] = new Rect(0, 0, 0, 0);
            }

            // We're local effect, for parametrisation we use local ValuePropertyBag
            _parameters = new ValuePropertyBag();
            // This bag holds only an informational label, so the effect has no editable values of
            // its own in the UI.
            if ( _parameters != null )
            {
                ValuePropertyLabel pLabel = new ValuePropertyLabel( "", UserGeoOperationsStrings.Item("UserOperationsRedEyeInfo") );
                _parameters.AddProperty( pLabel );
            }
			// Built after the slots are cleared and while indims is still zero-sized, so every
			// rectangle parameter starts at 0.
			_MD = GetRTFxEffect();
        }

		/// <summary>
		/// Returns the array itself; writing into it changes this operator's slots directly.
		/// </summary>
		public Rect[] Rects { get { return _rects; } }

        #region ✫ IImageOperator Implementation (added to base) ✫

        // must override to provide destination for strings.txt text
        public override string OperatorName { get { return UserGeoOperationsStrings.Item("UserOperationsRedEyeName"); } }

        public override bool IsActive
        {
          get
          {
            if (IsUserDisabled) return false;
            for (int i = 0; i < MaxRect; i++)
            {
                // A slot counts only when both its width and its height are non-zero.
                if (_rects[i].Width != 0 && _rects[i].Height != 0)
                    return true;
            }
            return false;
          }
        }

        /// <summary>
        /// Clears every slot, but leaves _CurrentIndex and the parameters already written to _MD
        /// unchanged.
        /// </summary>
        public override void Reset()
        {
            for (int i = 0; i < MaxRect; i++)
            {
                _rects[i] = new Rect(0, 0, 0, 0);
            }
            OnPropertyChanged("RedEye");
        }

        /// <summary>
        /// Rect is a struct, so each slot's value is copied into the clone. The rotation index is
        /// not copied, so the clone starts at slot 0.
        /// </summary>
        public override IImageOperator Clone()
        {
            ImageRedEye ir = new ImageRedEye();
            for (int i = 0; i < MaxRect; i++)
            {
                ir._rects[i] = _rects[i];
            }
            ir.indims = this.indims;
            ir.IsUserDisabled = this.IsUserDisabled;

            return ir;
        }

        public override XmlElement ToXML(XmlDocument doc)
        {
            // Adds the reference size to whatever element the base writes, so that FromXML can
            // turn the stored percentages back into pixels.
            XmlElement xml = base.ToXML(doc);

            XmlAttribute attrWidth = doc.CreateAttribute("InWidth");
            attrWidth.Value = indims.Size.Width.ToString();
            xml.Attributes.Append(attrWidth);

            XmlAttribute attrHeight = doc.CreateAttribute("InHeight");
            attrHeight.Value = indims.Size.Height.ToString();
            xml.Attributes.Append(attrHeight);

            return xml;
        }

        public override bool FromXML(XmlElement xml)
        {
            // The first child must carry both size attributes, otherwise the method returns false.
            // It returns false on every path.
            XmlElement effect = (XmlElement)xml.FirstChild;
            if (effect == null ||
                !(effect.HasAttribute("InWidth")) ||
                !(effect.HasAttribute("InHeight")))
            {
                return false;
            }
            int w = XmlConvert.ToInt32(effect.GetAttribute("InWidth"));
            int h = XmlConvert.ToInt32(effect.GetAttribute("InHeight"));
            indims = new FinalGeoDimensions(new Rect(0, 0, w, h));

            // override our params to what is in image
            Braveren.TaltaNia.ModuleDef md = Braveren.TaltaNia.ModuleDef.RedEye;
            md.paramstring = xml.OuterXml;

            return false;
        }

        public override Braveren.TaltaNia.IOperatorProperty EffectProperty
        {
            get
            {
                return base.EffectProperty;
            }
            set
            {
                // Nothing is rebuilt while _MD is missing or the same parameter object is set
                // again.
                if (_MD == null) return;
                if (_MD.param == value)
                    return;

                _MD.param = value;
                // Without a reference size, the new parameters are kept but the slots are not
                // rebuilt.
                if (indims.Size.Height == 0 || indims.Size.Width == 0)
                    return;


				for (int i = 0; i < MaxRect; i++)
				{
					_rects[i] = new Rect(0, 0, 0, 0);
				}
				_CurrentIndex = 0;

				// Reads ten groups of four values from indices 2 to 41 and packs the non-empty
				// ones into slots from 0, leaving _CurrentIndex at their count. For example,
				// indims 1000x500 with values 10, 20, 5 and 4 gives Rect(100,100,50,20).
				int idx = 2;
                for (int i = 0; i < MaxRect; i++)
                {
                    double left = _MD.GetValue(idx)* indims.Size.Width / 100.0;
                    idx++;
                    double top = _MD.GetValue(idx)* indims.Size.Height / 100.0;
                    idx++;
                    double width = _MD.GetValue(idx)* indims.Size.Width / 100.0;
                    idx++;
                    double height = _MD.GetValue(idx)* indims.Size.Height / 100.0;
                    idx++;

                    if (width > 0 && height > 0)
                    {
                        _rects[_CurrentIndex] = new Rect(left, top, width, height);
                        _CurrentIndex++;
                    }
                }

                OnPropertyChanged("EffectProperty");
            }
        }
        #endregion

        #region ✫ IImageOperatorUI Implementation (from base) ✫

        /// <summary>
        /// Tells the editor not to run this operator on a separate thread.
        /// </summary>
        public override ImageOperatorEditFlags EditFlags { get { return ImageOperatorEditFlags.NoThreading; } }

        #endregion

        #region ✫ IImageOperatorFrame Implementation ✫

        public FrameworkElement CreateOverlay()
        {
            return new RedEyeFrame();
        }

        public ImageOperatorOverlayFlags OverlayFlags { get { return ImageOperatorOverlayFlags.None; } }

        #endregion

        /// <summary>
        /// Collects the operations that precede the first occurrence of this operator, or all of
        /// them if it is absent. Their final clipping becomes the reference size. The rectangles
        /// are not rescaled, and the result is always true.
        /// </summary>
        public bool UpdateGeometry(Size orgsize, ImageOperations ops)
        {
            ImageOperations pops = new ImageOperations();
            foreach (ImageOperator imo in ops)
            {
                if (imo == this) break;
                pops.Add(imo);
            }

            GeometricProcessingHelper GeoOp = new GeometricProcessingHelper(pops, orgsize, true);
            indims = new FinalGeoDimensions(GeoOp.FinalClipping);

            // Do nothing inside pipeline, wait for expert UI to trigger ve ui update
            // to be able to make selection 
            return true;
        }

        #region ✸ RTFXX Functions

        /// <summary>
        /// Keyframes are turned off, and the rectangle parameters are filled from the current slots
        /// before the module is returned.
        /// </summary>
        public override Braveren.TaltaNia.ModuleDef GetRTFxEffect()
        {
            // RTFXX expects eff to be trim image instance, by now 
            // we took absolute values of rect and recalated them 
            // to image, now we need to recalculate it to percentage
            Braveren.TaltaNia.ModuleDef eff = Braveren.TaltaNia.ModuleDef.RedEye;

			// Disable keyframes
			eff.AllowKeyFrames(false);

			// Set rect parameters
			SetRTParameters(eff);

            return eff;
        }

        private void SetRTParameters(Braveren.TaltaNia.ModuleDef e)
        {
			if (e == null) return;

			// Slot i uses indices 2+4i to 5+4i, so the last slot ends at 41. For example, indims
			// 1000x500 and slot 0 at (100,100,50,20) write 10, 20, 5 and 4 to indices 2 to 5. With
			// no reference size, every value written is 0.
			int idx = 2;
            for (int i = 0; i < MaxRect; i++)
            {
                double left = 0.0;
                double top = 0.0;
                double width = 0.0;
                double height = 0.0;
                if (indims.Size.Width > 0 && indims.Size.Height > 0)
                {
                    left = _rects[i].X / indims.Size.Width * 100.0;
                    top = _rects[i].Y / indims.Size.Height * 100.0;
                    width = _rects[i].Width / indims.Size.Width * 100.0;
                    height = _rects[i].Height / indims.Size.Height * 100.0;
                }

                e.SetValue(idx, left);  idx++;
                e.SetValue(idx, top);   idx++;
                e.SetValue(idx, width); idx++;
                e.SetValue(idx, height);idx++;
            }
        }

        // auto behavior method, actions
        internal void SetRect(Rect NewRect)
        {
            // find first free slot, or oldest dusty slot.
            int index = -1;
            // The search starts at _CurrentIndex and wraps around. For example, with _CurrentIndex
            // 3, slots 3 and 4 full and slot 5 free, slot 5 is used and _CurrentIndex becomes 4.
            // With no free slot, slot _CurrentIndex is overwritten.
            for ( int i = 0; i < MaxRect && index == -1; i++ )
            {
                int current = ( i + _CurrentIndex ) % MaxRect;
                if ( _rects[ current ].Width == 0 && _rects[ current ].Height == 0 )
                    index = current;
            }
            if ( index == -1 )
            {
                // all slots are full - replace the next one in line
                index = _CurrentIndex;
            }

            _rects[ index ] = NewRect;
            // The rotation index advances by one whichever slot was filled.
            _CurrentIndex = ( 1 + _CurrentIndex ) % MaxRect;

            // Every slot is rewritten into _MD, not just the new one, before "RedEye" is raised.
            SetRTParameters( _MD );
            OnPropertyChanged( "RedEye" );
        }

        #endregion
    }
}
