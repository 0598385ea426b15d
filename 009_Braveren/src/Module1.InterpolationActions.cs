/*
 * Builds interpolation actions that set one operator parameter to a single value. Each method
 * wraps the value in a typed parameter value of the given parameter type and places it as one
 * point at time zero. It then makes that point a keyframe with linear value and time interpolation
 * and no further points. The three builders differ only in the value's type: int, double or byte
 * array.
 */
using Braveren.TaltaNia;

internal partial class Module1
{
  /// <summary>
  /// The parameter type is passed through as given and is not checked against the int value.
  /// </summary>
  internal static OperatorInterpolationAction CreateIntInterpolationAction(
    int value,
    int parameterID,
    ParameterType parameterType,
    OperatorInterpolationActionType actionType)
  {
    OperatorInterpolationAction interpolationAction = new OperatorInterpolationAction();
    TypedParameterValue<int> typedParameterValue = new TypedParameterValue<int>(parameterType, value);
    MTime time = new MTime(0.0);
    ParameterPoint point = new ParameterPoint((ParameterValue) typedParameterValue, time);
    // The null point array passes no extra points, so the keyframe holds only the time-zero point.
    Keyframe keyframe = new Keyframe(point, (ParameterPoint[]) null, InterpolationTypes.linear, TimeInterpolation.linear);
    interpolationAction.key = keyframe;
    interpolationAction.ParameterID = parameterID;
    interpolationAction.type = actionType;
    return interpolationAction;
  }

  /// <summary>
  /// Same steps as the int builder, with a double value.
  /// </summary>
  internal static OperatorInterpolationAction CreateDoubleInterpolationAction(
    double value,
    int parameterID,
    ParameterType parameterType,
    OperatorInterpolationActionType actionType)
  {
    OperatorInterpolationAction interpolationAction = new OperatorInterpolationAction();
    TypedParameterValue<double> typedParameterValue = new TypedParameterValue<double>(parameterType, value);
    MTime time = new MTime(0.0);
    ParameterPoint point = new ParameterPoint((ParameterValue) typedParameterValue, time);
    Keyframe keyframe = new Keyframe(point, (ParameterPoint[]) null, InterpolationTypes.linear, TimeInterpolation.linear);
    interpolationAction.key = keyframe;
    interpolationAction.ParameterID = parameterID;
    interpolationAction.type = actionType;
    return interpolationAction;
  }

  /// <summary>
  /// Same steps again, with a byte array as the value.
  /// </summary>
  internal static OperatorInterpolationAction CreateBytesInterpolationAction(
    byte[] value,
    int parameterID,
    ParameterType parameterType,
    OperatorInterpolationActionType actionType)
  {
    OperatorInterpolationAction interpolationAction = new OperatorInterpolationAction();
    TypedParameterValue<byte[]> typedParameterValue = new TypedParameterValue<byte[]>(parameterType, value);
    MTime time = new MTime(0.0);
    ParameterPoint point = new ParameterPoint((ParameterValue) typedParameterValue, time);
    Keyframe keyframe = new Keyframe(point, (ParameterPoint[]) null, InterpolationTypes.linear, TimeInterpolation.linear);
    interpolationAction.key = keyframe;
    interpolationAction.ParameterID = parameterID;
    interpolationAction.type = actionType;
    return interpolationAction;
  }
}
