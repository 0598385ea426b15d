/*
 * Keeps the user's export choices in one XML document, loaded from and saved to the application
 * settings store under a fixed path and key. The tree nests ExportType elements under the root,
 * Transformer elements under each export type and Preset elements under each transformer, each
 * tagged with an ID attribute. Each parent records its chosen child in a Selected attribute.
 * Selecting a level creates its element on first use, clears the deeper current nodes and then
 * re-selects the child stored last, so one SelectExportType call can restore a whole chain. The
 * constructor loads the stored XML through ReInitialize, and Dispose writes it back.
 */
using System;
using System.Xml;
using System.IO;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportSettingsStorage
{
  public class ExportSettingsManager : IExportSettingsManager
  {

    #region Public Properties
    public string Description { get { return "Export settings manager"; } }
    #endregion

    #region IExportSettings Methodes
    /// <summary>
    /// The Select methods fill these current-node fields in nesting order: a transformer is only
    /// selected under a current export type, and a preset under a current transformer.
    /// </summary>
    public bool IsExportTypeSelected { get { return _currExportType != null; } }
    public bool IsTransformerSelected { get { return _currTransformer != null; } }
    public bool IsPresetSelected { get { return _currPreset != null; } }
    #endregion IExportSettings Methodes

    #region Common Methodes
    public ExportSettingsManager()
    {
      // Throws InvalidOperationException when no ISettings service is registered, because every
      // load and save goes through it.
      _settings = PublicInterface.Get<ISettings>();
      if (_settings == null) throw new InvalidOperationException();
      _document = new XmlDocument();
      // When nothing is stored, the empty root template is returned and then loaded and
      // version-checked like any other stored text.
      string metadata = _settings.ReadSettingString(SettingsTagPath, SettingsTagKey, EmptyTemplate);
      ReInitialize(metadata);
    }

    public bool SelectExportType(Guid id)
    {
      // The choice is written on the root before the lookup, so it is kept even for a type that
      // has no element yet.
      AddAttributeValue(_document.DocumentElement, SelectedExportTypeAttribute, id.ToString());

      // Builds a path such as ExportSettings/ExportType[@ID='guid text']; the match is by string,
      // so it relies on the same Guid.ToString() form that was used when the element was created.
      string xPath = String.Format("{0}/{1}[@{2}='{3}']", RootElementName, ExportTypeElementName, AttributeID, id);
      XmlNode node = _document.SelectSingleNode(xPath);
      if(node == null)
      {
        // The first selection of a type creates an ExportType element that carries only its ID.
        node = CreateXmlNode(ExportTypeElementName, id.ToString());
        _document.DocumentElement.AppendChild(node);
      }
      _currExportType = node;
      // Deeper selections are cleared so they cannot keep pointing into another export type's
      // subtree.
      _currTransformer = null;
      _currPreset = null;
      XmlAttribute attribute = ((XmlElement)_currExportType).GetAttributeNode(SelectedTransformerAttribute);
      // Restores the transformer last chosen for this type, which in turn restores its preset; a
      // stored value that is not a GUID makes the Guid constructor throw FormatException.
      if (attribute != null && !String.IsNullOrEmpty(attribute.Value)) SelectTransformer(new Guid(attribute.Value));
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, String.Format("Select Export Type - {0}", id));
      return true;
    }

    public Guid? GetExportType()
    {
      if (IsExportTypeSelected) return new Guid(_currExportType.Attributes[AttributeID].Value);
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, "Get export type call");
      return null;
    }

    public bool SelectTransformer(Guid id)
    {
      // Returns false and changes nothing when no export type is current, because transformers
      // live under it.
      if (!IsExportTypeSelected) return false;
      _currPreset = null;
      // Written on the export type element, so that reselecting this type later brings this
      // transformer back.
      AddAttributeValue((XmlElement)_currExportType, SelectedTransformerAttribute, id.ToString());
      // The path is relative to the current export type, so the same transformer ID under another
      // type is a separate element with its own presets.
      string xPath = String.Format("{0}[@{1}='{2}']", TransformerElementName, AttributeID, id);
      XmlNode node = _currExportType.SelectSingleNode(xPath);
      if(node == null)
      {
        node = CreateXmlNode(TransformerElementName, id.ToString());
        _currExportType.AppendChild(node);
      }
      _currTransformer = node;
      XmlAttribute attribute = ((XmlElement)_currTransformer).GetAttributeNode(SelectedPresetAttribute);
      // Convert.ToInt32 throws when the stored preset ID is not numeric text.
      if (attribute != null && !String.IsNullOrEmpty(attribute.Value)) SelectPreset(Convert.ToInt32(attribute.Value));
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, String.Format("Select Transformer - {0}", id)); ;
      return true; 
    }

    public Guid? GetTransformer()
    {
      if (IsTransformerSelected) return new Guid(_currTransformer.Attributes[AttributeID].Value);
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, "Get transformer call");
      return null;
    }

    public bool SelectPreset(Int32 id)
    {
      // Returns false when no transformer is current, because presets live under it.
      if (!IsTransformerSelected) return false;
      AddAttributeValue((XmlElement)_currTransformer, SelectedPresetAttribute, id.ToString());
      string xPath = String.Format("{0}[@{1}='{2}']", PresetElementName, AttributeID, id);
      XmlNode node = _currTransformer.SelectSingleNode(xPath);


      // A preset that is new under this transformer starts with no operator XML.
      if (node == null)
      {
          node = CreateXmlNode(PresetElementName, id.ToString());
          _currTransformer.AppendChild(node);
      }
      //HRD update, to make sure it is a preset with key ingest
      else
      {
          // Only existing presets under the transformer whose ID attribute equals this fixed GUID,
          // compared in lower case, are adjusted.
          XmlAttribute attributeTest = _currTransformer.Attributes["ID"];
          if (attributeTest != null
              && attributeTest.Value.ToLower() == "2f4083b0-8560-48dd-ad41-bfd00cb1bd11"
              && node != null
              && node.FirstChild != null
              && node.FirstChild.ChildNodes != null)
          {
              // Scans the elements under the preset's first child, skipping text and other
              // non-element nodes; the first element whose id is "5" gets value "0", and the scan
              // stops there.
              foreach (var xmlItem in node.FirstChild.ChildNodes)
              {
                  XmlElement itemNode = xmlItem as XmlElement;
                  if (itemNode == null)
                      continue;

                  string itemId = itemNode.GetAttribute("id");
                  if (itemId == "5") //Post Process
                  {
                      itemNode.SetAttribute("value", "0");
                      break;
                  }
              }
          }
      }
      _currPreset = node;
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, String.Format("Select Preset - {0}", id));
      return true;
    }

    public Int32? GetPreset()
    {
      // Preset IDs are stored as decimal text, so "3" is returned as 3.
      if (IsPresetSelected) return Convert.ToInt32(_currPreset.Attributes[AttributeID].Value);
      return null;
    }

    public bool SelectOperatorPropertyXml(string xml)
    {
      if (!IsPresetSelected) return false;
      // Replaces the preset's whole content; the string is parsed as an XML fragment, so malformed
      // text throws XmlException.
      _currPreset.InnerXml  = xml;
      return true;
    }

    public string GetOperatorPropertyXml()
    {
      // Returns the content as stored, including any value SelectPreset changed.
      if(IsPresetSelected) return _currPreset.InnerXml;
      return null;
    }

    /// <summary>
    /// Returns null when the attribute is absent, which callers tell apart from an empty value
    /// through IsNullOrEmpty.
    /// </summary>
    private string GetAttributeValue(XmlElement node, string name)
    {
      XmlAttribute attribute = node.GetAttributeNode(name);
      if(attribute != null)
      {
        return attribute.Value;
      }
      return null;
    }

    /// <summary>
    /// Creates the attribute on first use and overwrites it afterwards, so repeated selections
    /// never add duplicate attributes.
    /// </summary>
    private void AddAttributeValue(XmlElement node, string name, string value)
    {
      XmlAttribute attribute = node.GetAttributeNode(name);
      if(attribute == null)
      {
        // The attribute is created from _document, because a node can only be appended within the
        // document that created it.
        attribute = _document.CreateAttribute(name);
        node.Attributes.Append(attribute);
      }
      attribute.Value = value;
    }

    public string GetMetadata()
    {
      // This is the same serialized text that ReInitialize accepts and Dispose saves.
      return _document.InnerXml;
    }

    /// <summary>
    /// Replaces the document with the given XML and drops it if its version stamp differs from the
    /// installed version marker. It then replays the stored selections from the root down, and any
    /// exception leaves the empty template.
    /// </summary>
    public void ReInitialize(string metadata)
    {
      if (!String.IsNullOrEmpty(metadata))
      {
        try
        {
          //reset
          _currPreset = null;
          _currTransformer = null;
          _currExportType = null;


          _document.LoadXml(metadata);
          string exVer = "None";
          // A missing or empty Version attribute is compared as "None".
          string xmlVerAttrValue = GetAttributeValue(_document.DocumentElement, RootElementVersionAttribute);
          if (!String.IsNullOrEmpty(xmlVerAttrValue)) exVer = xmlVerAttrValue;

          string sVer = "None";
          // The installed version is the name of the first file in the expanded folder matching
          // *-*.ver, or *-*.xml when there is no .ver file, without its extension; with no folder
          // or no match it stays "None".
          string path = _settings.ExpandSymbolicPath("?{UserCompanyVersData}Export/");
          if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
          {
            string[] filePaths = Directory.GetFiles(path, @"*-*.ver"); //2014-12-17-12-23-18.ver
            if (filePaths == null || filePaths.Length == 0) filePaths = Directory.GetFiles(path, @"*-*.xml"); //2014-12-17-12-23-18.xml
            // For example, a file named a-b.ver gives "a-b"; which file comes first follows the
            // order Directory.GetFiles returns.
            if (filePaths != null && filePaths.Length > 0) sVer = Path.GetFileNameWithoutExtension(filePaths[0]);
          }

          // The comparison ignores case. A stored "None" against an installed "a-b" differs, so
          // all stored choices are dropped and the root is stamped "a-b"; when both are "None",
          // the data is kept.
          if (!string.Equals(exVer, sVer, StringComparison.OrdinalIgnoreCase)) //update if version mismatches
          {
            _document.LoadXml(EmptyTemplate);//NGS export settings should be reinitialized when version mismatch
            AddAttributeValue(_document.DocumentElement, RootElementVersionAttribute, sVer);
          }


          // Each Select call already restores deeper levels from the same attributes, so these
          // nested calls re-select the nodes found there.
          string exportTypeString = GetAttributeValue(_document.DocumentElement, SelectedExportTypeAttribute);
          if (!String.IsNullOrEmpty(exportTypeString) && SelectExportType(new Guid(exportTypeString)))
          {
            string transformerString = GetAttributeValue((XmlElement)_currExportType, SelectedTransformerAttribute);
            if (!String.IsNullOrEmpty(transformerString) && SelectTransformer(new Guid(transformerString)))
            {
              string presetString = GetAttributeValue((XmlElement)_currTransformer, SelectedPresetAttribute);
              if (!String.IsNullOrEmpty(presetString) && SelectPreset(Convert.ToInt32(presetString)))
              {
              }
            }
          }
        }
        catch (Exception ex)
        {
          // Malformed XML, a bad GUID or number, or a file system error ends here: it is logged
          // and the empty template is loaded, which has no Version attribute.
          ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Error, String.Format("Cannot initialize document \n {0}", ex.Message));
          _document.LoadXml(EmptyTemplate);
        }
      }
      else
      {
        ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Error, "Metadata is empty \n");
        // Null or empty input also leaves just the empty root element.
        _document.LoadXml(EmptyTemplate);
      }
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, "Reinitialize metadata");
    }

    /// <summary>
    /// Builds an element for a new level with its ID attribute; the caller appends it.
    /// </summary>
    private XmlNode CreateXmlNode(string elementName, string attributeIdValue)
    {
      XmlElement xmlNode = _document.CreateElement(elementName);
      XmlAttribute attribute = _document.CreateAttribute(AttributeID);
      attribute.Value = attributeIdValue;
      xmlNode.Attributes.Append(attribute);
      return xmlNode;
    }

    public void Dispose()
    {
      // Saving happens only here, so choices made during the session reach the settings store only
      // when Dispose is called.
      _settings.WriteSettingString(SettingsTagPath, SettingsTagKey, _document.InnerXml);
      ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Trace, "Write global settings");
    }
    #endregion Common Methodes


    #region Private Properties
    private object syncObj = new Object();
    /// <summary>
    /// These public strings name the settings location and the element and attribute names used by
    /// every lookup; changing one after loading affects later lookups but not the document already
    /// built.
    /// </summary>
    public String SettingsTagPath = "Export";
    public String SettingsTagKey = "Settings";
    public String RootElementName = "ExportSettings";
    public String RootElementVersionAttribute = "Version";
    public String ExportTypeElementName = "ExportType";
    public String TransformerElementName = "Transformer";
    public String PresetElementName = "Preset";
    public String SelectedExportTypeAttribute = "SelectedExportType";
    public String SelectedTransformerAttribute = "SelectedTransformer";
    public String SelectedPresetAttribute = "SelectedPreset";
    public String AttributeID = "ID";

    public String EmptyTemplate = "<ExportSettings></ExportSettings>";
    
    private XmlDocument _document;
    private XmlNode _currPreset;

    private ISettings _settings;
    private XmlNode _currExportType;
    private XmlNode _currTransformer;
    #endregion
  }
}
