/*
 * Unique name from a property's operator ID; empty string for a null property.
 */
using Braveren.TaltaNia;

internal partial class Module1
{
	internal static string GetNameFromProperty(IOperatorProperty iProp)
	{
		string result = string.Empty;
		if (iProp == null)
		{
			return result;
		}
		return GetUniqueNameFromOperatorID(iProp.ID);
	}
}
