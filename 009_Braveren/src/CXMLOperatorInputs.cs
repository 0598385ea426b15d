using System.Xml;
using Braveren.TaltaNia;

internal partial class CXMLOperatorInputs
{
	private unsafe bool ParseInputs(vfcore.CXMLObject* initdata)
	{
		XmlDocument doc = CXMLOperatorRecordParser.GetXmlDocument(initdata);
		return doc != null && doc.DocumentElement != null && ParseInputs(doc.DocumentElement.OuterXml);
	}

	/// <summary>
	/// Keeps the Inputs element of the XML (the XML itself, or the first Inputs element in it) as
	/// the description, for its Sections; false when the XML does not parse or holds none. The
	/// descriptions name no element of a single input, so no input is listed.
	/// </summary>
	private bool ParseInputs(string xml)
	{
		XmlDocument source = new XmlDocument();
		try
		{
			source.LoadXml(xml);
		}
		catch (XmlException)
		{
			return false;
		}
		XmlElement inputs = source.DocumentElement;
		if (inputs != null && inputs.Name != OperatorXMLTags.Inputs_NodeName)
		{
			XmlNodeList list = inputs.GetElementsByTagName(OperatorXMLTags.Inputs_NodeName);
			inputs = list.Count == 0 ? null : (XmlElement)list[0];
		}
		if (inputs == null)
		{
			return false;
		}
		_doc = new XmlDocument();
		_doc.AppendChild(_doc.ImportNode(inputs, true));
		_inputCount = (uint)_id.Count;
		return true;
	}

	/// <summary> No listed input tells which media it takes, so no input id is found. </summary>
	public virtual bool GetChannels(int InputID, ref bool bVideo, ref bool bAudio)
	{
		return false;
	}
}
