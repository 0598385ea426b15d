/*
 * Holds several XML-backed operator description types. The first is an initialization-data wrapper
 * that owns a native handle and converts its object to a document on each read. Input and button
 * descriptions are stored as parallel lists that share one position index, and are filled by their
 * parse methods. A localization table maps original strings to translations for one culture.
 * Presets hand the localization table to their tag translation.
 */
using Braveren.TaltaNia;
using System;
using Braveren.AppFramework;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Initialization data backed by a native handle rather than a stored document, so XML converts the
/// handle's object on each read instead of caching it.
/// </summary>
internal class CvfXMLOperatorInitializationData : IOperatorInitializationData, IDisposable
{
   public bool IsValid
   {
      get
      {
         return _valid;
      }
   }

   public virtual unsafe XmlDocument XML
   {
      get
      {
         return CXMLOperatorRecordParser.GetXmlDocument(_obj.Obj());
      }
   }

   public void NoOperation()
   {
   }

   /// <summary>
   /// The handle is released only on the disposing path; with disposing false nothing is done.
   /// </summary>
   protected virtual void Dispose(bool disposing)
   {
      if (disposing)
      {
         ((IDisposable)_obj).Dispose();
      }
   }

   public void Dispose()
   {
      Dispose(true);
      // Suppresses finalization after explicit disposal.
      GC.SuppressFinalize(this);
   }

   private bool _valid;
   private readonly NativeHandle _obj;
}

internal partial class CXMLOperatorInputs : IOperatorInputs
{
   /// <summary>
   /// Validity is true only when parsing the engine object succeeds.
   /// </summary>
   public unsafe CXMLOperatorInputs(vfcore.CXMLObject* initdata)
   {
      _valid = false;
      if (ParseInputs(initdata))
      {
         _valid = true;
      }
   }

   /// <summary>
   /// The lists are reset and _doc cleared before parsing the root element's outer XML, so the
   /// parse starts from empty state.
   /// </summary>
   public CXMLOperatorInputs(XmlDocument doc)
   {
      _required = new List<bool>();
      _path = new List<string>();
      _id = new List<int>();
      _name = new List<string>();
      _valid = false;
      _doc = null;
      string xml = doc.DocumentElement.OuterXml;
      if (ParseInputs(xml))
      {
         _valid = true;
      }
   }

   public CXMLOperatorInputs(XmlElement inputs)
   {
      _valid = false;
      _doc = null;
      // The element is reparsed from its outer XML text, not used directly.
      string xml = inputs.OuterXml;
      if (ParseInputs(xml))
      {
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

   /// <summary>
   /// Two input sets are equal when validity, count and every input's required flag, default path,
   /// name and id match position by position. The document and random access are not compared. Two
   /// valid sets of two inputs that differ only in the second input's name compare unequal.
   /// </summary>
   public static bool operator ==(CXMLOperatorInputs lhs, CXMLOperatorInputs rhs)
   {
      if (lhs._valid == rhs._valid && lhs.InputCount == rhs.InputCount)
      {
         // Indexing by lhs's count is enough because the counts were just found equal. Each
         // accessor reads the lists, so the count must not exceed their lengths.
         for (uint inputIndex = 0U; inputIndex < lhs.InputCount; inputIndex++)
         {
            if (lhs.IsRequired(inputIndex) != rhs.IsRequired(inputIndex) || lhs.DefaultPath(inputIndex) != rhs.DefaultPath(inputIndex) ||
               lhs.Name(inputIndex) != rhs.Name(inputIndex) || lhs.Id(inputIndex) != rhs.Id(inputIndex))
            {
               return false;
            }
         }
         return true;
      }
      return false;
   }

   public static bool operator !=(CXMLOperatorInputs lhs, CXMLOperatorInputs rhs)
   {
      return !(lhs == rhs);
   }

   public virtual bool HasRandomAccess
   {
      get
      {
         return this._randomAccess;
      }
   }

   public virtual XmlDocument XML
   {
      get
      {
         return this._doc;
      }
   }

   public virtual uint InputCount
   {
      get
      {
         return this._inputCount;
      }
   }

   /// <summary>
   /// The index is cast to int, and a position at or past the list length throws
   /// ArgumentOutOfRangeException. The same holds for the other per-input accessors.
   /// </summary>
   public virtual bool IsRequired(uint index)
   {
      return this._required[(int)index];
   }

   public virtual string DefaultPath(uint index)
   {
      return this._path[(int)index];
   }

   public virtual string Name(uint index)
   {
      return this._name[(int)index];
   }

   public virtual int Id(uint index)
   {
      return this._id[(int)index];
   }

   /// <summary>
   /// Returns an empty array when there is no document or no sections element. Otherwise only the
   /// first sections element found is converted into times between MarkIn and MarkOut.
   /// </summary>
   public virtual MTime[] SectionTimes(MTime MarkIn, MTime MarkOut)
   {
      MTime[] times = new MTime[0];
      if (_doc == null)
      {
         return times;
      }
      XmlNodeList sections = _doc.DocumentElement.GetElementsByTagName(OperatorXMLTags.Inputs_Sections);
      if (sections.Count == 0)
      {
         return times;
      }
      times = InputSectionsSupport.XMLtoSectionsTimes(MarkIn, MarkOut, (XmlElement)sections[0]);
      return times;
   }

   public virtual bool GetSectionAdjustable(int sectionID)
   {
      if (_doc != null && _doc.DocumentElement != null)
      {
         // Without a document, or with a document that has no root, every section is reported as
         // not adjustable.
         return InputSectionsSupport.GetSectionAdjustable(sectionID, _doc.DocumentElement);
      }
      return false;
   }

   /// <summary>
   /// Parallel lists in which the same index describes one input.
   /// </summary>
   private readonly List<bool> _required = new List<bool>();
   private readonly List<string> _path = new List<string>();
   private readonly List<int> _id = new List<int>();
   private readonly List<string> _name = new List<string>();
   private bool _valid;
   private bool _randomAccess;
   private uint _inputCount;
   private XmlDocument _doc;
}

internal partial class CXMLOperatorButtons : IOperatorButtons
{
   /// <summary>
   /// The lists are created before ParseXML runs, so the parse can fill them; validity is the parse
   /// result.
   /// </summary>
   public unsafe CXMLOperatorButtons(vfcore.CXMLObject* initdata)
   {
      this._id = new List<int>();
      this._name = new List<string>();
      this._thumbnail_id = new List<string>();
      this._type = new List<eMenuButtonType>();
      this._default = new List<bool>();
      this._autoplay = new List<bool>();
      this._valid = ParseXML(initdata);
   }

   public bool IsValid
   {
      get
      {
         return _valid;
      }
   }

   public virtual uint ButtonCount
   {
      get
      {
         return this._buttonCount;
      }
   }

   /// <summary>
   /// Like the other per-button accessors, it indexes the parallel lists by button position and
   /// throws for a position past their length.
   /// </summary>
   public virtual string Name(uint index)
   {
      return this._name[(int)index];
   }

   public virtual string ThumbnailId(uint index)
   {
      return this._thumbnail_id[(int)index];
   }

   public virtual int Id(uint index)
   {
      return this._id[(int)index];
   }

   public virtual eMenuButtonType Type(uint index)
   {
      return this._type[(int)index];
   }

   public virtual bool IsDefault(uint index)
   {
      return this._default[(int)index];
   }

   public virtual bool IsAutoPlay(uint index)
   {
      return this._autoplay[(int)index];
   }

   private readonly List<int> _id;
   private readonly List<string> _name;
   private readonly List<string> _thumbnail_id;
   private readonly List<eMenuButtonType> _type;
   private readonly List<bool> _default;
   private readonly List<bool> _autoplay;
   private string _xmlString;
   private XmlDocument _doc;
   private bool _valid;
   private uint _buttonCount;
}

/// <summary>
/// Translation table for one culture, built from string elements that pair an original text with
/// its translation.
/// </summary>
internal class CXMLOperatorLocalization
{
   public CXMLOperatorLocalization(XmlElement xml, string xmlname)
   {
      // Without a culture name the constructor returns with no table, so CultureName is null and
      // GetTranslation returns its input unchanged.
      if (!xml.HasAttribute(OperatorXMLTags.UIDesc_Localization_CultureName))
      {
         ResDebug.wPrintf(201U, 0x15U, ("*** " + "CXMLOperatorLocalization::CXMLOperatorLocalization") + " " + xmlname +
            ": No culture name.\n");
         return;
      }
      _culturename = xml.GetAttribute(OperatorXMLTags.UIDesc_Localization_CultureName);
      _strings = new Dictionary<string, string>();
      // GetElementsByTagName matches string elements at any depth. Entries with an empty original
      // or an empty translation are logged and skipped. A duplicate original keeps the first
      // translation: two entries for Open, with translations A and then B, leave A.
      foreach (object obj in xml.GetElementsByTagName(OperatorXMLTags.UIDesc_Localization_String_NodeName))
      {
         XmlElement element = (XmlElement)obj;
         string original = element.GetAttribute(OperatorXMLTags.UIDesc_Localization_String_Original);
         if (string.IsNullOrEmpty(original))
         {
            ResDebug.wPrintf(201U, 0x15U, string.Concat(new string[]
            {
               "* ",
               "CXMLOperatorLocalization::CXMLOperatorLocalization",
               " ",
               xmlname,
               " ",
               element.Name,
               ": No original string.\n"
            }));
         }
         else
         {
            string translation = element.GetAttribute(OperatorXMLTags.UIDesc_Localization_String_Translation);
            if (string.IsNullOrEmpty(translation))
            {
               ResDebug.wPrintf(201U, 0x15U, string.Concat(new string[]
               {
                  "* ",
                  "CXMLOperatorLocalization::CXMLOperatorLocalization",
                  " ",
                  xmlname,
                  " ",
                  element.Name,
                  ": No translation.\n"
               }));
            }
            else
            {
               if (_strings.ContainsKey(original))
               {
                  ResDebug.wPrintf(201U, 0x15U, string.Concat(new string[]
                  {
                     "* ",
                     "CXMLOperatorLocalization::CXMLOperatorLocalization",
                     " ",
                     xmlname,
                     " ",
                     element.Name,
                     ": duplicate.\n"
                  }));
               }
               else
               {
                  _strings.Add(original, translation);
               }
            }
         }
      }
      // With no usable entries the culture name is cleared, so callers see a null CultureName.
      if (_strings.Count == 0)
      {
         ResDebug.wPrintf(201U, 0x15U, ("*** " + "CXMLOperatorLocalization::CXMLOperatorLocalization") + " " + xmlname +
            ": No translations.\n");
         _culturename = null;
         return;
      }
   }

   /// <summary>
   /// Returns the stored translation, or the original text unchanged when no entry matches or no
   /// table was built.
   /// </summary>
   public string GetTranslation(string original)
   {
      if (_strings != null && _strings.Count > 0 && _strings.ContainsKey(original))
      {
         return _strings[original];
      }
      return original;
   }

   public string CultureName
   {
      get
      {
         return _culturename;
      }
   }

   private Dictionary<string, string> _strings;
   private string _culturename;
}
