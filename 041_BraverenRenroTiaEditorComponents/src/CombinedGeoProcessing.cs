/*
 * Turns a fixed source size, target rectangle and rotation angle into parameters on the module
 * definition that GetRTFxEffect returns: four edge percentages and the angle. The three values are
 * set only by the constructor. Reset does nothing, Clone returns null, ToXML writes nothing and
 * FromXML ignores its input, so an instance lives only as long as the code that built it. IsActive
 * reports whether any of the three values differs from its default.
 */
using System;
using System.Windows;
using System.Xml;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class CombinedGeoProcessing : RTFxGeometricImageOperator
    {
        private Size _SourceDimensions;
        private Rect _TargetRect;
        private double _angle;

        #region ✫ IImageOperator Implementation ✫

        // note - this is never used anywhere ... invalid id
        public override Braveren.TaltaNia.OperatorId ID { get { return ImageOperator.Image2dID; } }
        public override string OperatorName { get { return "CombinedGeoPeoProcessing"; /* not user frindly */ } }

        public override bool IsActive
        {
            get
            {
                // In WPF, Size.IsEmpty and Rect.IsEmpty are true only for the special Empty
                // values, so a zero-sized size or rectangle still counts as set here.
                return (_angle != 0 || !_SourceDimensions.IsEmpty || !_TargetRect.IsEmpty);
            }
        }

        // they can never clear these
        public override void Reset()
        {
        }

        public override IImageOperator Clone()
        {
            return null;
        }

        public override XmlElement ToXML(XmlDocument doc)
        {
            return null;			// we never persist this one - it is re-made as needed
        }

        public override bool FromXML(XmlElement xml)
        {
            // ignore
            return true;
        }

        public override Braveren.TaltaNia.ModuleDef GetRTFxEffect()
        {
            // The base call's return value is discarded; the rest of the method works on _MD,
            // which may still be null afterwards.
            base.GetRTFxEffect();
            if (_MD != null)
            {
                double t = 0;
                double b = 0;
                double l = 0;
                double r = 0;
                // Worked example: source 1000x500 and target (100,50,800,400) give t = 50/500*100
                // = 10, b = (500-50-400)/500*100 = 10, l = 100/1000*100 = 10 and r =
                // (1000-100-800)/1000*100 = 10. If the guard fails, all four edges stay 0.
                if (!_SourceDimensions.IsEmpty && !_TargetRect.IsEmpty && _SourceDimensions.Width > 0 && _SourceDimensions.Height > 0)
                {
                    t = _TargetRect.Y / _SourceDimensions.Height * 100.0;
                    b = (_SourceDimensions.Height - _TargetRect.Y - _TargetRect.Height) / _SourceDimensions.Height * 100.0;
                    l = _TargetRect.X / _SourceDimensions.Width * 100.0;
                    r = (_SourceDimensions.Width - _TargetRect.X - _TargetRect.Width) / _SourceDimensions.Width * 100.0;
                }
                // Parameter slots 0 to 3 take the top, bottom, left and right percentages, and
                // slot 6 takes the angle. Slots 4 and 5 are not written.
                _MD.SetValue(0, t);
                _MD.SetValue(1, b);
                _MD.SetValue(2, l);
                _MD.SetValue(3, r);
                _MD.SetValue(6, _angle);
            }
            return _MD;
        }
        #endregion


        public CombinedGeoProcessing(Size SourceDimensions, Rect TargetRect, double Angle)
        {
            this._SourceDimensions = SourceDimensions;
            this._TargetRect = TargetRect;
            this._angle = Angle;
        }
    }
}
