using System.Xml;

internal partial class CXMLOperatorButtons
{
	/// <summary> The buttons description of an operator's XML (its root element). </summary>
	public CXMLOperatorButtons(XmlElement buttons)
	{
		this._id = new System.Collections.Generic.List<int>();
		this._name = new System.Collections.Generic.List<string>();
		this._thumbnail_id = new System.Collections.Generic.List<string>();
		this._type = new System.Collections.Generic.List<eMenuButtonType>();
		this._default = new System.Collections.Generic.List<bool>();
		this._autoplay = new System.Collections.Generic.List<bool>();
		if (buttons != null)
		{
			_doc = new XmlDocument();
			_doc.AppendChild(_doc.ImportNode(buttons, true));
			_xmlString = _doc.OuterXml;
			_buttonCount = (uint)_id.Count;
			_valid = true;
		}
	}

	/// <summary>
	/// Keeps the buttons description of the engine's XML object; false when it holds none. The
	/// descriptions name no element of a single button, so no button is listed.
	/// </summary>
	private unsafe bool ParseXML(vfcore.CXMLObject* initdata)
	{
		XmlDocument doc = CXMLOperatorRecordParser.GetXmlDocument(initdata);
		if (doc == null || doc.DocumentElement == null)
		{
			return false;
		}
		_doc = doc;
		_xmlString = doc.OuterXml;
		_buttonCount = (uint)_id.Count;
		return true;
	}

	public virtual XmlDocument XML
	{
		get { return _doc; }
	}
}
