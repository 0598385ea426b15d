using Braveren.TaltaNia;

internal partial class Module1
{
	/// <summary>
	/// The operator parameter value that holds a titler value: numbers, flags and text. Colors, brushes
	/// and sources have no operator parameter type, so they give null, as a null value does.
	/// </summary>
	internal static ParameterValue TitlerValueToParameterValue(TitlerValue value)
	{
		if (value == null)
			return null;
		switch (value.ValueType)
		{
			case TitlerValueType.Double:
				return new TypedParameterValue<double>(ParameterType.Double, (double)value.Value);
			case TitlerValueType.Int64:
				return new TypedParameterValue<long>(ParameterType.Int64, (long)value.Value);
			case TitlerValueType.Bool:
				return new TypedParameterValue<bool>(ParameterType.Boolean, (bool)value.Value);
			case TitlerValueType.String:
				return new TypedParameterValue<string>(ParameterType.String, (string)value.Value);
			default:
				return null;
		}
	}
}
