using System;
using System.Runtime.InteropServices;
using vfcore;


namespace Braveren.TaltaNia
{
    /// <summary>
    /// This class provides Helper functions 
    /// </summary>
    public class PublishOperatorPropertyHelper
    {
        /// <summary>
        /// Reads a CP XML image opeator atrribute, used by image, graphics and titler operators
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public static unsafe bool PublicCreateCPXMLProperty(string imgXML, [MarshalAs(UnmanagedType.I1)] bool keepFullUIDescription, CPXMLProperty* cpProp)
        { 
            // Forwards directly to the native module, which writes its result through cpProp.
            return CBarneyModule.CreateCPXMLProperty(imgXML, keepFullUIDescription, cpProp);
        }
    }

    /// <summary>
    /// This class provides Helper functions to convert motion parameter value from IMG type
    /// </summary>
    public partial class COperatorPropertyHelper : IOperatorPropertyHelper 
    {
        /// <summary>
        /// Construct and instance of COperatorPropertyHelper
        /// </summary>
        public COperatorPropertyHelper()
        { 
            
        }

        public virtual string Description
        {
            get
            {
                return "COperatorPropertyHelper";
            }

        }   
        /// <summary>
        /// Modify some changed item from IMG
        /// </summary>
        /// <param name="target"> target Property</param>
        /// <param name="actions">values and times to change </param>
        public virtual IOperatorProperty ModifyOperator(
            IOperatorProperty target, 
            OperatorInterpolationAction[] actions, 
            MTime KeySnapTolerance)
        {
            // Delegates to the four-argument overload with false as the final argument.
            return ModifyOperator(target, actions, KeySnapTolerance, false);
        }

        public virtual IOperatorProperty AsynShapeToProperty(IOperatorProperty shapeOp, IOperatorProperty propertyOp, int shapeIndex) 
        {
            // check and get the shape property
            IParameter shapeParameter = shapeOp.GetParameter(OperatorIDs.MaskParameterID_Shapes);
            if (shapeParameter == null)
                return propertyOp;

            IOperatorProperty shapeProp;
            // The shape list and all the link flags are read at time zero only; any later
            // keyframes do not affect the result.
            MTime time = (MTime)0.0;
            TypedParameterValue<IOperatorProperty[]> shapeValues = shapeParameter.InterpolatedValue(time) as TypedParameterValue<IOperatorProperty[]>;
            // If the index is out of range or no shape value is present, propertyOp is returned
            // unchanged.
            if (shapeValues != null && shapeValues.Value != null && shapeValues.Value.Length > shapeIndex)
            {
                shapeProp = shapeValues.Value[shapeIndex];
            }
            else
                return propertyOp;

            // get the link parameter
            IParameter rotateLink, positionLink, sizeLink, tdLink;
            sizeLink = propertyOp.GetParameter(OperatorIDs.PropertyID_SizeLink);
            positionLink = propertyOp.GetParameter(OperatorIDs.PropertyID_PositionLink);
            rotateLink = propertyOp.GetParameter(OperatorIDs.PropertyID_RotateLink);
            tdLink = propertyOp.GetParameter(OperatorIDs.PropertyID_TDLink);
            MTime dur = propertyOp.Duration;
            // The shape property takes on the property operator's duration before any parameters
            // are synced.
            shapeProp.Duration = dur;

            // Nothing is synced unless all four link parameters exist, even though the TD link is
            // never read afterward.
            if (sizeLink != null && positionLink != null && rotateLink != null && tdLink != null)
            {
                time = (MTime) 0.0;

                TypedParameterValue<int> link;
                link = sizeLink.InterpolatedValue(time) as TypedParameterValue<int>;
                // A link value of 1 turns on syncing for that group. Each AsynParameter call
                // returns the operator that the next call must use.
                if (link != null && link.Value == 1)
                {
                    propertyOp = CBarneyModule.AsynParameter(propertyOp, OperatorIDs.PropertyID_SizeX,  shapeProp, OperatorIDs.MaskGraphCommonID_SizeX);
                    propertyOp = CBarneyModule.AsynParameter(propertyOp, OperatorIDs.PropertyID_SizeY,  shapeProp, OperatorIDs.MaskGraphCommonID_SizeY);
                }
                time = (MTime) 0.0;
                link = positionLink.InterpolatedValue(time) as TypedParameterValue<int>;
                if (link != null && link.Value == 1)
                {
                    propertyOp = CBarneyModule.AsynParameter(propertyOp, OperatorIDs.PropertyID_PositionX,  shapeProp, OperatorIDs.MaskGraphCommonID_PositionX);
                    propertyOp = CBarneyModule.AsynParameter(propertyOp, OperatorIDs.PropertyID_PositionY,  shapeProp, OperatorIDs.MaskGraphCommonID_PositionY);
                }

                time = (MTime) 0.0;
                link = rotateLink.InterpolatedValue(time) as TypedParameterValue<int>;
                if (link != null && link.Value == 1)
                {
                    propertyOp = CBarneyModule.AsynParameter(propertyOp, OperatorIDs.PropertyID_Rotate,   shapeProp, OperatorIDs.MaskGraphCommonID_Rotate);
                }
                return propertyOp;
            }
            return propertyOp;
            
        }

        /// <summary>
        /// Converts an IMG color component (0..1) to a byte value.
        /// </summary>
        public static byte ConvertFromIMGColor(double ColorComponent)
        {
            // The value is scaled by 255 and truncated, so 0.5 gives 127 and 1.0 gives 255. An
            // input of 1.004 gives 256, and masking with 0xFF wraps it to 0.
            uint color = (uint)(ColorComponent * 255.0);
            return (byte)(color & 0xFF);
        }

        /// <summary>
        /// Converts a fill spread type name to its enumeration value.
        /// </summary>
        public static FillSpreadTypes GetFillSpreadTypeFromString(string FillSpreadTypeName)
        {
            // Only these exact, case-sensitive names are accepted; any other name, null included,
            // throws.
            if (FillSpreadTypeName == "fmLayer") return FillSpreadTypes.fmLayer;
            else if (FillSpreadTypeName == "fmLine") return FillSpreadTypes.fmLine;
            else if (FillSpreadTypeName == "fmWord") return FillSpreadTypes.fmWord;
            else if (FillSpreadTypeName == "fmLetter") return FillSpreadTypes.fmLetter;
            else if (FillSpreadTypeName == "fmDetail") return FillSpreadTypes.fmDetail;
            else throw new System.Exception("Unknown Fill Spread type name received: " + FillSpreadTypeName);
        }

        /// <summary>
        /// Converts a detail type name to its enumeration value.
        /// </summary>
        public static DetailTypes GetDetailTypeFromString(string DetailTypeName)
        {
            if (DetailTypeName == "dtFace") return DetailTypes.dtFace;
            else if (DetailTypeName == "dtShadow") return DetailTypes.dtShadow;
            else if (DetailTypeName == "dtEdge") return DetailTypes.dtEdge;
            else throw new System.Exception("Unknown Detail type name received: " + DetailTypeName);
        }

        /// <summary>
        /// Maps an IMG motion value type to the titler value type.
        /// </summary>
        public static TitlerValueType IMGMotionValueTypeToTitlerValueType(IMGAdapter.eValueType type)
        {

            switch(type)
            {
                case IMGAdapter.eValueType.IMGValueType_Percent: return TitlerValueType.cpvtPercent;
                case IMGAdapter.eValueType.IMGValueType_Degree: return TitlerValueType.cpvtDegree;
                case IMGAdapter.eValueType.IMGValueType_Pixel: return TitlerValueType.cpvtPixel;
                // Any unmapped value type falls back to cpvtNone rather than throwing.
                default: return TitlerValueType.cpvtNone;
            }
        }

        public static int CurFontId = -1;
    }
}
