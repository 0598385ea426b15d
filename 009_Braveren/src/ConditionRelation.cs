/// <summary>
/// How an editor condition compares a parameter's value with its own.
/// </summary>
internal enum ConditionRelation
{
	CR_EQUAL,
	CR_NOTEQUAL,
	CR_LESS,
	CR_LESSEQUAL,
	CR_GREATER,
	CR_GREATEREQUAL
}
