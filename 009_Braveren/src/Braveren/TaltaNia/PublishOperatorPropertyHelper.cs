using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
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
            if (FillSpreadTypeName == "fmLayer") return FillSpreadTypes.Layer;
            else if (FillSpreadTypeName == "fmLine") return FillSpreadTypes.Line;
            else if (FillSpreadTypeName == "fmWord") return FillSpreadTypes.Word;
            else if (FillSpreadTypeName == "fmLetter") return FillSpreadTypes.Letter;
            else if (FillSpreadTypeName == "fmDetail") return FillSpreadTypes.Detail;
            else throw new System.Exception("Unknown Fill Spread type name received: " + FillSpreadTypeName);
        }

        /// <summary>
        /// Converts a detail type name to its enumeration value.
        /// </summary>
        public static DetailTypes GetDetailTypeFromString(string DetailTypeName)
        {
            if (DetailTypeName == "dtFace") return DetailTypes.Face;
            else if (DetailTypeName == "dtShadow") return DetailTypes.Shadow;
            else if (DetailTypeName == "dtEdge") return DetailTypes.Edge;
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

        // The engine's operator properties are changed through its wrapper.
        private static readonly RTFx2Wrapper _rt = new RTFx2Wrapper();

        /// <summary>
        /// The operator's property as the operator manager describes it; null without one.
        /// </summary>
        public virtual IOperatorProperty GetOperatorByID(OperatorId id)
        {
            IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
            return manager == null ? null : manager.GetOperatorProperties(id);
        }

        /// <summary>
        /// Applies the actions to a writable copy of target and hands the copy back; target stays
        /// as it was. A keyframe that is added takes the place of the keys within KeySnapTolerance
        /// of its time.
        /// </summary>
        public virtual IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorInterpolationAction[] actions, MTime KeySnapTolerance, bool forceNoUpdate)
        {
            IOperatorProperty result = CreateWritableCopy(target);
            if (result == null || actions == null)
                return result;
            foreach (OperatorInterpolationAction action in actions)
            {
                IParameter parameter = result.GetParameter(action.ParameterID);
                if (parameter == null)
                    continue;
                MTime time = action.key.key.Time;
                switch (action.type)
                {
                    case OperatorInterpolationActionType.AddKeyframe:
                    case OperatorInterpolationActionType.InsertKeyFrame:
                        RemoveKeysWithin(parameter, time, KeySnapTolerance);
                        _rt.Parameter_AddKeyframe(parameter, action.key);
                        break;
                    case OperatorInterpolationActionType.SetValue:
                    case OperatorInterpolationActionType.SetValueAndInterpolation:
                        _rt.Parameter_SetValue(parameter, action.key);
                        break;
                    case OperatorInterpolationActionType.RemoveKeyframe:
                        _rt.Parameter_RemoveKeyframe(parameter, time);
                        break;
                    case OperatorInterpolationActionType.MofifyKeyframe:
                        _rt.Parameter_ModifyKeyframe(parameter, action.key, action.ModifiedKey);
                        break;
                    case OperatorInterpolationActionType.SetConstantValue:
                        _rt.Parameter_SetStaticValue(parameter, action.key.key.Value);
                        break;
                    case OperatorInterpolationActionType.RemoveAllKeyframe:
                        foreach (Keyframe key in new List<Keyframe>(parameter.Keyframes))
                            _rt.Parameter_RemoveKeyframe(parameter, key.key.Time);
                        break;
                    case OperatorInterpolationActionType.EnableKeyframe:
                        _rt.Parameter_EnableKeyframes(parameter, true);
                        break;
                    case OperatorInterpolationActionType.DisableKeyframe:
                        _rt.Parameter_EnableKeyframes(parameter, false);
                        break;
                    case OperatorInterpolationActionType.Toggle:
                        if (!_rt.Parameter_RemoveKeyframe(parameter, time))
                            _rt.Parameter_AddKeyframe(parameter, action.key);
                        break;
                }
            }
            return result;
        }

        public virtual IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, MTime? pos)
        {
            return ModifyOperator(target, action, ids, pos, false);
        }

        public virtual IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, MTime? pos, bool justAddCurPosWhenEnableKeyframe)
        {
            return ModifyParameters(target, action, ids, pos, justAddCurPosWhenEnableKeyframe, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
        }

        public virtual IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, MTime? pos, ParameterPointTimeTypes parameterPointTimeType)
        {
            return ModifyParameters(target, action, ids, pos, false, parameterPointTimeType);
        }

        /// <summary>
        /// Every parameter of the 3D property goes back to its default value, without keyframes.
        /// </summary>
        public virtual IOperatorProperty Reset3DProperty(IOperatorProperty target)
        {
            return ModifyParameters(target, OperatorParameterAction.ResetToDefault, null, null, false, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
        }

        /// <summary>
        /// Applies the action to the parameters with the ids (all of them for null) of a writable
        /// copy of target. Turning keyframes on makes the value at the position a keyframe there,
        /// and unless only that position is asked for, also one at the start; turning them off
        /// keeps the value at the position (or the start) as the constant value.
        /// </summary>
        private static IOperatorProperty ModifyParameters(IOperatorProperty target, OperatorParameterAction action, int[] ids, MTime? pos, bool justAddCurPosWhenEnableKeyframe, ParameterPointTimeTypes timeType)
        {
            IOperatorProperty result = CreateWritableCopy(target);
            if (result == null)
                return null;
            List<IParameter> parameters = new List<IParameter>();
            if (ids == null)
                parameters.AddRange(result.Parameters);
            else
                foreach (int id in ids)
                    parameters.Add(result.GetParameter(id));
            MTime start = new MTime(0.0);
            MTime at = pos.HasValue ? pos.Value : start;
            foreach (IParameter parameter in parameters)
            {
                if (parameter == null)
                    continue;
                switch (action)
                {
                    case OperatorParameterAction.ResetToDefault:
                        _rt.Parameter_SetStaticValue(parameter, parameter.GetDefaultParameterValue());
                        break;
                    case OperatorParameterAction.EnableKeyframes:
                        _rt.Parameter_EnableKeyframes(parameter, true);
                        if (!justAddCurPosWhenEnableKeyframe && at != start)
                            AddKeyAt(parameter, start, timeType);
                        AddKeyAt(parameter, at, timeType);
                        break;
                    case OperatorParameterAction.DisableKeyframes:
                        _rt.Parameter_SetStaticValue(parameter, parameter.InterpolatedValue(at));
                        break;
                }
            }
            return result;
        }

        // The parameter's value at the time becomes a keyframe there.
        private static void AddKeyAt(IParameter parameter, MTime time, ParameterPointTimeTypes timeType)
        {
            ParameterPoint point = new ParameterPoint(parameter.InterpolatedValue(time), time);
            point.ParameterPointTimeType = timeType;
            _rt.Parameter_AddKeyframe(parameter, new Keyframe(point));
        }

        // Removes the keys within the tolerance of the time, so that a new one takes their place.
        private static void RemoveKeysWithin(IParameter parameter, MTime time, MTime tolerance)
        {
            if (!tolerance.IsAssigned || (double)tolerance <= 0.0)
                return;
            foreach (Keyframe key in new List<Keyframe>(parameter.Keyframes))
            {
                if (Math.Abs((double)(key.key.Time - time)) < (double)tolerance)
                    _rt.Parameter_RemoveKeyframe(parameter, key.key.Time);
            }
        }

        // A copy of the property that its changes can be written into.
        private static IOperatorProperty CreateWritableCopy(IOperatorProperty target)
        {
            if (target == null || target.XML == null)
                return null;
            IOperatorProperty copy = _rt.Properties_Create(target.XML.DocumentElement, target.ID);
            copy.Duration = target.Duration;
            _rt.Properties_SetWritable(copy, true);
            return copy;
        }
    }
}
