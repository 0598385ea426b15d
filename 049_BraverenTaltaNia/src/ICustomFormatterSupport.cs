/*
 * Declares a formatter contract that receives sequence size, aspect, image size and scaler mode
 * through Init, which the other members do not take again. It converts between zoom, size, width
 * and shift values, and writes start and end framing into operator properties or operator XML.
 */
using System.Windows;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface ICustomFormatterSupport : IPublicInterface
    {
        void Init(double SequenceWidth, 
                  double SequenceHeight, 
                  double SequenceAspect, 
                  double ImageWidth,
                  double ImageHeight,
                  FormatterScalerModes mode);
        Size Size0 { get; }

        /// <summary>
        /// ZoomToSize maps a zoom to a size, and WidthToZoom maps a width back to a zoom.
        /// </summary>
        Size ZoomToSize(double zoom);

        /// <summary>
        /// XYToShift turns a position into a Vector, and ShiftToXY returns that position through
        /// out parameters.
        /// </summary>
        Vector XYToShift(double x, double y);

        double WidthToZoom(double Width);
        void ShiftToXY(Vector v, out double x, out double y);

        IOperatorProperty SetStartEndFrameOnTheFly(
            IOperatorProperty   iOP, 
            Rect                start, 
            Rect                end, 
            double              angleS, 
            double              angleE, 
            TimeInterpolation   eTI);
        
        IOperatorProperty SetStartEndFrame(
            IOperatorProperty   iOP, 
            Rect                start, 
            Rect                end, 
            double              angleS, 
            double              angleE, 
            TimeInterpolation   eTI);
        
        /// <summary>
        /// This overload takes no start or end angles.
        /// </summary>
        IOperatorProperty SetStartEndFrame(
            IOperatorProperty   iOP, 
            Rect                start, 
            Rect                end,
            TimeInterpolation   eTI);
        
        /// <summary>
        /// This overload takes the operator ID and duration explicitly and returns an XmlDocument,
        /// not an IOperatorProperty.
        /// </summary>
        XmlDocument SetStartEndFrame(
            XmlElement          xml, 
            OperatorId          OpID, 
            MTime               duration, 
            Rect                start, 
            Rect                end, 
            TimeInterpolation   eTI);
        
        IOperatorProperty SetZoomParams(IOperatorProperty iOP, Rect fitRect);

        IOperatorProperty UpdateAnimatedFormatterProperty(IOperatorProperty animatedIOP,IOperatorProperty staticIOP);

        void Update360EffectVideoFormat(IOperatorProperty source, IOperatorProperty target);
    }
}
