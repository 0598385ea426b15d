/*
 * Wraps operator initialization data as an XML document built either from an engine XML object or
 * from a copy of an element, and records whether a document was obtained.
 */
using Braveren.TaltaNia;
using System.Xml;

/// <summary>
/// CXMLOperatorInitializationData
/// </summary>
internal class CXMLOperatorInitializationData : IOperatorInitializationData
{
   public unsafe CXMLOperatorInitializationData(vfcore.CXMLObject* initdata)
   {
      XmlDocument doc = CXMLOperatorRecordParser.GetXmlDocument(initdata);
      _doc = doc;
      // Validity tracks only whether the engine object yielded a document.
      _valid = (doc != null) ? true : false;
   }

   public CXMLOperatorInitializationData(XmlElement elem)
   {
      _valid = false;
      _doc = new XmlDocument();
      if (elem.OuterXml != null)
      {
         _doc = new XmlDocument();
         // Parsing the element's outer XML gives this object its own document, separate from the
         // element's owner document.
         _doc.LoadXml(elem.OuterXml);
         _valid = true;
      }
   }

   public bool IsValid
   {
      get
      {
         return _valid;
      }
   }

   public virtual XmlDocument XML
   {
      get
      {
         return _doc;
      }
   }

   private bool _valid;
   private XmlDocument _doc;
}
