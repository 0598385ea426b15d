/// <summary>
/// What an editor condition tests: a parameter's value, a parameter being inactive, the
/// environment, or keyframing being on.
/// </summary>
internal enum ConditionType
{
	CT_NONE,
	CT_PARAMDEFAULT,
	CT_PARAMINACTIVE,
	CT_ENVIRONMENT,
	CT_KEYFRAMEENABLED
}
