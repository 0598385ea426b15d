/*
 * A service for looking up operators by ID and for deriving changed operator properties from
 * interpolation actions, parameter actions, shapes or a 3D reset. Each ModifyOperator overload
 * takes a target and returns an IOperatorProperty result.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IOperatorPropertyHelper : IPublicInterface
    {
        IOperatorProperty GetOperatorByID(OperatorId id);
        IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorInterpolationAction[] actions, MTime KeySnapTolerance);
        /// <summary>
        /// Same arguments as the overload above, plus a forceNoUpdate flag.
        /// </summary>
        IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorInterpolationAction[] actions, MTime KeySnapTolerance, bool forceNoUpdate);
        /// <summary>
        /// Takes two operator properties and an integer shape index, and returns a single
        /// IOperatorProperty.
        /// </summary>
        IOperatorProperty AsynShapeToProperty(IOperatorProperty shapeOp, IOperatorProperty propertyOp, int shapeIndex);

        // Set parameter constant values or switch them into keyframes, and vice versa
        IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, MTime? pos); 

        /// <summary>
        /// Extends the parameter-action overload with a bool; the overload below takes a
        /// ParameterPointTimeTypes value instead.
        /// </summary>
        IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, System.Nullable<MTime> pos, bool justAddCurPosWhenEnableKeyframe);

        IOperatorProperty ModifyOperator(IOperatorProperty target, OperatorParameterAction action, int[] ids, System.Nullable<MTime> pos, ParameterPointTimeTypes parameterPointTimeType);

        IOperatorProperty Reset3DProperty(IOperatorProperty target);
    }

}
