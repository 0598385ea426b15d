using System;
using Braveren.TaltaNia;

/// <summary>
/// The category an operator description's category text names: the OperatorCategory of that name
/// (case ignored), NONE for a text that names none.
/// </summary>
internal static class OperatorCategoryConverter
{
	public static OperatorCategory Convert(string category)
	{
		OperatorCategory result;
		if (string.IsNullOrEmpty(category) || !Enum.TryParse(category.Trim(), true, out result) || !Enum.IsDefined(typeof(OperatorCategory), result))
		{
			return OperatorCategory.NONE;
		}
		return result;
	}
}
