using System.Xml;
using Braveren.TaltaNia;

/// <summary>
/// The sections of an operator's inputs, from the Sections element of its Inputs description.
/// The descriptions name no element or attribute of a single section, so none is read: no section
/// boundary lies between the marks, and no section is adjustable.
/// </summary>
internal static class InputSectionsSupport
{
	internal static MTime[] XMLtoSectionsTimes(MTime markIn, MTime markOut, XmlElement sections)
	{
		return new MTime[0];
	}

	internal static bool GetSectionAdjustable(int sectionID, XmlElement inputs)
	{
		return false;
	}
}
