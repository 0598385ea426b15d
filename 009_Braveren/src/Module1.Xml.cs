using System.Collections.Generic;
using System.Xml;

internal partial class Module1
{
	/// <summary>
	/// Reads an attribute of the element as an int; false, and value unchanged, when the attribute
	/// is missing or is no number.
	/// </summary>
	internal static bool ParseInt(ref int value, XmlElement element, string attribute)
	{
		int parsed;
		if (!element.HasAttribute(attribute) || !int.TryParse(element.GetAttribute(attribute).Trim(), out parsed))
		{
			return false;
		}
		value = parsed;
		return true;
	}

	/// <summary>
	/// Adds the ';'-separated ints of an attribute of the element to the list; false when the
	/// attribute is missing or an entry is no number.
	/// </summary>
	internal static bool ParseIntList(List<int> list, XmlElement element, string attribute)
	{
		if (!element.HasAttribute(attribute))
		{
			return false;
		}
		foreach (string entry in element.GetAttribute(attribute).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			int parsed;
			if (!int.TryParse(entry.Trim(), out parsed))
			{
				return false;
			}
			list.Add(parsed);
		}
		return true;
	}
}
