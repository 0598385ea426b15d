/*
 * Helpers for building XML property tags. AppendNewTag writes a Prop element with a CDATA value
 * and an optional Unit attribute, and appends it only when the text parses as an XML fragment.
 * GetUnitStringForName maps a few property names to unit strings and translates them when a
 * translator is given.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

using Braveren.AppFramework;
using vfcore;

using Braveren.TaltaNia;

class infoconverter
{
	private static string[] ExcludeMediaTypeTags = {"Video", "Audio"};
	private static string[] IncludeBasicResolutionTags = {"PixelXSize", "PixelYSize"};
	private static string[] ExcludeResolutionTags = { "Stream"};
	private static string[] ExcludeStreamTags = { "Stream", "Interlaced", "Framestart", "Framelen", "Stereoscopic" };
	private static string[] IncludeEXIFTags = { "Manufacturer", "Modell", "Flash", "ExposureBias", "ExposureTime", "GPSLongitude", "GPSLatitude", "GPSHeight" };
	private static string[] IncludeID3Tags = { "Author", "Title", "WM_AlbumTitle", "WM_Track", "WM_Genre" };

	private void AppendNewTag(string name, string val, string unit, StringBuilder tagBuilder)
	{
		string newString = "";
		// A null unit leaves out the Unit attribute. Example: "Bitrate", "128", "kBit/s" gives
		// <Prop Name="Bitrate" Unit="kBit/s"><![CDATA[128]]></Prop>.
		if (unit == null)
			newString = "<Prop Name=\"" + name + "\"><![CDATA[" + val + "]]></Prop>";
		else
			newString = "<Prop Name=\"" + name + "\" Unit=\"" + unit + "\"><![CDATA[" + val + "]]></Prop>";

		// The parse only checks that the string is well-formed. A value containing "]]>", or a
		// name containing a quote, fails to parse, and the tag is dropped without error; the
		// builder is left unchanged.
		try
		{
			StringReader sr = new StringReader(newString);
			XmlReaderSettings xrs = new XmlReaderSettings();
			xrs.ConformanceLevel = ConformanceLevel.Fragment;
			XmlReader xr = XmlReader.Create(sr, xrs);
			XmlDocument xmlDocument = new XmlDocument();							
			xmlDocument.Load(xr);
			tagBuilder.Append(newString);
		}
		catch (System.Exception)
		{ }

	}

	/// <summary>
	/// Unknown names return null, so AppendNewTag writes no Unit attribute for them. Duration gets
	/// an empty unit, which is not null, so it still goes to the translator.
	/// </summary>
	private string GetUnitStringForName(string name, IStringTranslator iST)
	{
		string unit = null;
		if (name == "Dimensions") unit = "px";
		if (name == "Framelen") unit = "FPS";
		if (name == "SampleRate") unit = "kHz";
		if (name == "Bitrate") unit = "kBit/s";
		if (name == "Depth") unit = "Bit";
		if (name == "Duration") unit = "";

		// Translation happens only when both a unit and a translator exist, with "Info_" as the
		// second argument.
		if (unit != null && iST != null)
			unit = iST.Translate(unit, "Info_");

		return unit;
	}
}
