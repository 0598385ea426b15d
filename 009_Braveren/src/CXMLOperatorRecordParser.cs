using System;
using System.Xml;

internal partial class CXMLOperatorRecordParser
{
    /// <summary>
    /// The GUID an attribute of the element holds; Guid.Empty, with a message, when the element
    /// has no such attribute or it holds no GUID.
    /// </summary>
    public static Guid ParseGuid(XmlElement element, string attribute)
    {
        Guid result;
        if (element == null || !element.HasAttribute(attribute) || !Guid.TryParse(element.GetAttribute(attribute).Trim(), out result))
        {
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::ParseGuid" + " No GUID in " + attribute + "." + "\n");
            return Guid.Empty;
        }
        return result;
    }
}
