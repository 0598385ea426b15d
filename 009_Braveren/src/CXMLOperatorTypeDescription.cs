/*
 * Reads an operator description from an XML element into a description object and translates its
 * display strings through a localization table or a global translator. All state is set in the
 * constructor. It checks two version attributes and picks a localization table for the current UI
 * culture. It then reads the name, usage, category, presets, input limits, external files, export
 * signature, presenter and thumbnail times, filling in defaults for optional parts. It also edits
 * the element it is given, removing some attributes and adding a default presenter block. A
 * missing required value or a badly formatted number or date throws from the constructor.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Windows.Forms;


/// <summary>
/// Only parsed values are stored; no field keeps the XML element, which is read and altered only
/// while the constructor runs.
/// </summary>
internal class CXMLOperatorTypeDescription : IOperatorTypeDescription
{
    /// <summary>
    /// Resolved once when the type is initialized and shared by all instances; it may be null,
    /// which the one-argument TranslateXMLTag handles by returning untranslated text.
    /// </summary>
    private static readonly IStringTranslator _Translator = PublicInterface.Get<IStringTranslator>();

    bool _valid;
    
    /// <summary>
    /// Constructor, no error checking
    /// </summary>
    /// <param name="xml">Root element of the operator description object</param>
    /// <param name="id">The operator's ID, as its record read it</param>
    public CXMLOperatorTypeDescription(XmlElement xml, OperatorId id, DateTime timeStamp, string filename)
    {
        // isCurrent stays true only when both version attributes exist and equal their expected
        // values; it later decides whether the category name is read from the XML or taken from
        // the fixed table below.
        bool isCurrent = true;
        if (!xml.HasAttribute(OperatorXMLTags.XMLGenericXMLVersion) ||
            xml.GetAttribute(OperatorXMLTags.XMLGenericXMLVersion) != OperatorXMLTags.XMLGenericXMLVersionValue)
            isCurrent = false;

        if (!xml.HasAttribute(OperatorXMLTags.UIDesc_Root_XMLVersion) ||
            xml.GetAttribute(OperatorXMLTags.UIDesc_Root_XMLVersion) !=OperatorXMLTags.CurrentXMLDescriptionVersion)
            isCurrent = false;

        _valid = false;

        // The name property still returns its unset field at this point, so null is passed and
        // GetTranslationTable uses "internal" as the name for each table it builds; the table
        // chosen here is then used for every translated attribute that follows.
        CXMLOperatorLocalization loc = GetTranslationTable(xml, name);
        // The category group order is parsed without a check, so a missing or non-numeric
        // attribute throws further down and the object is never built.
        _ID = id;
        _name = TranslateXMLTag(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Name), loc);

        // These defaults stay only when the root element lacks the matching attribute.
        _exportGroup = "SFX";
        _outTypes = "MM";
        
        if(xml.HasAttribute(OperatorXMLTags.XML_Root_ExportGroup))
            _exportGroup = xml.GetAttribute(OperatorXMLTags.XML_Root_ExportGroup);
        if (xml.HasAttribute(OperatorXMLTags.XML_Root_OutTypes))
            _outTypes = xml.GetAttribute(OperatorXMLTags.XML_Root_OutTypes);
        // Removing the attribute changes the caller's element and so the document that owns it.
        if (xml.HasAttribute(OperatorXMLTags.XML_Root_Share))
            xml.RemoveAttribute(OperatorXMLTags.XML_Root_Share);


        _description = TranslateXMLTag(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Description), loc);


        string attrib = xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Usage);
        // Codes match exactly and are case-sensitive, for example "OS" gives Operator plus Shared.
        // A missing attribute reads as an empty string, and that or any unlisted code such as "GT"
        // falls to Operator alone.
        if (attrib == "O")
            _usage = OperatorUsage.SOT_Operator;
        else if (attrib == "G")
            _usage = OperatorUsage.SOT_Generator;
        else if (attrib == "T")
            _usage = OperatorUsage.SOT_Transition;
        else if (attrib == "OT")
            _usage = OperatorUsage.SOT_Operator | OperatorUsage.SOT_Transition;
        else if (attrib == "OTG")
            _usage = OperatorUsage.All;
        else if (attrib == "A")
            _usage = OperatorUsage.AllAnimate;
        else if (attrib == "AS")
            _usage = OperatorUsage.AllAnimate | OperatorUsage.SOT_Shared;
        else if (attrib == "OS")
            _usage = OperatorUsage.SOT_Operator | OperatorUsage.SOT_Shared;
        else if (attrib == "TS")
            _usage = OperatorUsage.SOT_Transition | OperatorUsage.SOT_Shared;
        else if (attrib == "GS")
            _usage = OperatorUsage.SOT_Generator | OperatorUsage.SOT_Shared;
        else if (attrib == "OTS")
            _usage = OperatorUsage.SOT_Operator | OperatorUsage.SOT_Transition | OperatorUsage.SOT_Shared;
        else if (attrib == "ALS")
            _usage = OperatorUsage.All | OperatorUsage.SOT_Shared;
        else
            _usage = OperatorUsage.SOT_Operator;

        // Without the attribute the tag list stays null. Tags are split on commas and semicolons
        // and trimmed, and empty entries are kept, so "a, b;" yields "a", "b" and "".
        if (xml.HasAttribute(OperatorXMLTags.XMLSystemTags))
        {
            _SystemTags = new List<string>();
            string tp = xml.GetAttribute(OperatorXMLTags.XMLSystemTags);
            char[] divider = new char[2] { ',', ';' };
            string[] tl = tp.Split(divider);
            foreach (string t in tl)
                _SystemTags.Add(t.Trim());
        }


        attrib = xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Category);
        _category = OperatorCategoryConverter.Convert(attrib);
        // An unknown category is logged and shown in a modal message box, which blocks this thread
        // until it is dismissed, but construction carries on with the category left as NONE.
        if (Category == OperatorCategory.NONE)
        {
            string msg = "Error: Invalid Operator Category -" + attrib + " (" + xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Name) + ")";
            ResDebug.wPrintf(201u, 21u, "*** " + msg + "\n");
            MessageBox.Show(msg);
        }

        _group = TranslateXMLTag(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_CategoryGroup), loc);
        _order = int.Parse(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_CategoryGrouporder));

        // The same attribute is read twice: once converted to a category value and once translated
        // as the display name. When it is absent, the subcategory name stays null.
        if (xml.HasAttribute(OperatorXMLTags.UIDesc_Root_SubCategory))
        {
            _subcategory = OperatorCategoryConverter.Convert(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_SubCategory));
            _subcategoryName = TranslateXMLTag(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_SubCategory), loc);
        }
        else
        {
            _subcategory = OperatorCategory.NONE;
        }

        #region CategoryName
        // For older descriptions the display name comes from the category value. A category not
        // listed here, such as NONE, leaves the category name null.
        if (isCurrent)
            _categoryName = TranslateXMLTag(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_CategoryName), loc);
        else
        {
            if (Category == OperatorCategory.BUILTIN_IMAGE)
                _categoryName = OperatorCategoryName.BUILTIN_IMAGE_Cat;
            else if (Category == OperatorCategory.BUILTIN_COLOR)
                _categoryName = OperatorCategoryName.BUILTIN_COLOR_Cat;
            else if (Category == OperatorCategory.BUILTIN_GEOMETRIC)
                _categoryName = OperatorCategoryName.BUILTIN_GEOMETRIC_Cat;
            else if (Category == OperatorCategory.BUILTIN_TRANSITION)
                _categoryName = OperatorCategoryName.BUILTIN_TRANSITION_Cat;
            else if (Category == OperatorCategory.BUILTIN_TEXTANIMATION)
                _categoryName = OperatorCategoryName.BUILTIN_TEXTANIMATION_Cat;
            else if (Category == OperatorCategory.BUILTIN_GENERATOR)
                _categoryName = OperatorCategoryName.BUILTIN_GENERATOR_Cat;
            else if (Category == OperatorCategory.BUILTIN_STILLSTORE)
                _categoryName = OperatorCategoryName.BUILTIN_STILLSTORE_Cat;
            else if (Category == OperatorCategory.CUSTOM_IMAGE)
                _categoryName = OperatorCategoryName.CUSTOM_IMAGE_Cat;
            else if (Category == OperatorCategory.CUSTOM_COLOR)
                _categoryName = OperatorCategoryName.CUSTOM_COLOR_Cat;
            else if (Category == OperatorCategory.CUSTOM_GEOMETRIC)
                _categoryName = OperatorCategoryName.CUSTOM_GEOMETRIC_Cat;
            else if (Category == OperatorCategory.CUSTOM_TRANSITION)
                _categoryName = OperatorCategoryName.CUSTOM_TRANSITION_Cat;
            else if (Category == OperatorCategory.CUSTOM_TEXTANIMATION)
                _categoryName = OperatorCategoryName.CUSTOM_TEXTANIMATION_Cat;
            else if (Category == OperatorCategory.CUSTOM_GENERATOR)
                _categoryName = OperatorCategoryName.CUSTOM_GENERATOR_Cat;
            else if (Category == OperatorCategory.CUSTOM_STILLSTORE)
                _categoryName = OperatorCategoryName.CUSTOM_STILLSTORE_Cat;
            else if (Category == OperatorCategory.COLOR_CORRECTION)
                _categoryName = OperatorCategoryName.COLOR_CORRECTION_Cat;
            else if (Category == OperatorCategory.EXTERNAL)
                _categoryName = OperatorCategoryName.EXTERNAL_Cat;
        }
        #endregion
        // Removing the picon width attribute alters the caller's element.
        _piconname = xml.GetAttribute(OperatorXMLTags.UIDesc_Root_PiconName);
        xml.RemoveAttribute(OperatorXMLTags.UIDesc_Root_PiconWidth);

        // Both times are required: a missing attribute reads as an empty string and double.Parse
        // throws. Values are parsed with the current culture's number format.
        _start = new MTime(double.Parse(xml.GetAttribute(OperatorXMLTags.Frm_Root_Start)));
        _end = new MTime(double.Parse(xml.GetAttribute(OperatorXMLTags.Frm_Root_End)));

        _presets = new List<string>();
        _PresetPicons = new Dictionary<int, string>();

        // Only the first presets node is read. Child nodes that are not elements, such as
        // comments, are skipped; every element needs a numeric ID, or int.Parse throws. Preset
        // names keep document order, while picons are keyed by preset ID, and a later duplicate
        // ID overwrites an earlier one.
        XmlNodeList nl = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_Presets_NodeName);
        if (nl.Count > 0)
        {
            XmlNode node = nl[0];
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement preset = child as XmlElement;
                if (preset == null)
                    continue;
                int presetid = int.Parse(preset.GetAttribute(OperatorXMLTags.UIDesc_Presets_ID));
                _presets.Add(TranslateXMLTag(preset.GetAttribute(OperatorXMLTags.UIDesc_Presets_Name), loc));

                if (preset.HasAttribute(OperatorXMLTags.UIDesc_Presets_Picon))
                {
                    string piconname = preset.GetAttribute(OperatorXMLTags.UIDesc_Presets_Picon);
                    // Picons are keyed by preset ID rather than list position, so presets with IDs
                    // 5 and 2 sit at positions 0 and 1 of Presets but are looked up with 5 and 2.
                    _PresetPicons[presetid] = piconname;
                }
            }
        }

            // Only the first input-limit element is read. With no such element the input count
            // becomes -1, while an element lacking the total-inputs attribute leaves it at 0.
            nl = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_IOLimit_NodeName);
            if (nl.Count > 0)
            {
                XmlElement io = (XmlElement)nl[0];
                if (io.HasAttribute(OperatorXMLTags.UIDesc_IOLimit_TotalInputs))
                    _NInputs = int.Parse(io.GetAttribute(OperatorXMLTags.UIDesc_IOLimit_TotalInputs));
                if (io.HasAttribute(OperatorXMLTags.UIDesc_IOLimit_TotalInputs))
                    _SourceCategories = (Braveren.TaltaNia.SourceCategories)int.Parse(io.GetAttribute(OperatorXMLTags.UIDesc_IOLimit_TotalInputs));
            }
            else
                _NInputs = -1;

            nl = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_ExternalFiles_NodeName);
            _ExternalSourceFiles = new List<string>();
            // A file-name attribute on the container itself gives a single entry; otherwise each
            // child element gives one, and a child without the attribute adds an empty string.
            if (nl.Count > 0)
            {
                XmlElement files = (XmlElement)nl[0];
                if (files.HasAttribute(OperatorXMLTags.UIDesc_ExternalFiles_FileName))
                    _ExternalSourceFiles.Add(files.GetAttribute(OperatorXMLTags.UIDesc_ExternalFiles_FileName));
                else
                {
                    // Child nodes that are not elements, such as comments, are skipped.
                    foreach (XmlNode node in files.ChildNodes)
                    {
                        XmlElement file = node as XmlElement;
                        if (file != null)
                            _ExternalSourceFiles.Add(file.GetAttribute(OperatorXMLTags.UIDesc_ExternalFiles_FileName));
                    }
                }
            }
            else
            {
                string external;
                // With no external-files element, both package attributes are needed to build the
                // name. Otherwise the name comes from the XML path, so "C:\ops\Blur.xml" yields
                // "Blur.vfx".
                if (xml.HasAttribute(OperatorXMLTags.XML_Root_PackageName) && xml.HasAttribute(OperatorXMLTags.XML_Root_PackageExt))
                    external = xml.GetAttribute(OperatorXMLTags.XML_Root_PackageName) + "." + xml.GetAttribute(OperatorXMLTags.XML_Root_PackageExt);
                else
                    external = Path.GetFileNameWithoutExtension(filename) + ".vfx";
                _ExternalSourceFiles.Add(external);
            }

            nl = xml.GetElementsByTagName(OperatorXMLTags.Sig_Export_NodeName);
            // When an export signature is present, its timestamp is required and parsed with the
            // current culture. A missing creation time falls back to the same timestamp.
            if (nl.Count > 0)
            {
                XmlElement node = (XmlElement)nl[0];

                _Host = node.GetAttribute(OperatorXMLTags.Sig_Export_Host);
                _TimeStamp = DateTime.Parse(node.GetAttribute(OperatorXMLTags.Sig_Export_Timestamp));
                if (node.HasAttribute(OperatorXMLTags.Sig_Export_Creationtime))
                    _CreationTime = DateTime.Parse(node.GetAttribute(OperatorXMLTags.Sig_Export_Creationtime));
                else
                    _CreationTime = DateTime.Parse(node.GetAttribute(OperatorXMLTags.Sig_Export_Timestamp));
            }
            else
            {
                // Without a signature the host is empty and both times are DateTime.MinValue.
                _Host = string.Empty;
                _TimeStamp = DateTime.MinValue;
                _CreationTime = DateTime.MinValue;
            }

            _ExclusivePresenterName = string.Empty;
            nl = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_UIPresenter_NodeName);
            // GetElementsByTagName searches descendants at any depth, so the exclusive presenter
            // name is read only when exactly one presenter element and exactly one
            // exclusive-presenter element inside it exist. Any other count leaves the name empty.
            if (nl.Count == 1)
            {
                nl = ((XmlElement)nl[0]).GetElementsByTagName(OperatorXMLTags.UIDesc_UIPresenter_ExclusivePresenter);
                if (nl.Count == 1)
                {
                    XmlElement tmp = (XmlElement)nl[0];
                    _ExclusivePresenterName = tmp.GetAttribute(OperatorXMLTags.UIPresenter_ExclusivePresenter_Name);
                }
            }

            // These removals change the caller's element.
            xml.RemoveAttribute(OperatorXMLTags.UIDesc_Root_PreviewType);
            xml.RemoveAttribute(OperatorXMLTags.UIDesc_Root_UIFile);
            xml.RemoveAttribute(OperatorXMLTags.UIDesc_Root_UIType);

            // The path is relative to the root, so only a presenter directly under a UIDesc child
            // counts. When it is absent, a UIDesc child must exist or the append throws. Setting
            // InnerXml reparses and replaces all children of UIDesc. Because the presenter name
            // was read above, the inserted default block does not change it during this call.
            XmlNode presenter = xml.SelectSingleNode("UIDesc/UIPresenter");
            if (presenter == null)
            {
                XmlNode uidesc = xml.SelectSingleNode("UIDesc");
                uidesc.InnerXml += "<UIPresenter SceneSynching=\"1\">"
                                 + "<ExclusivePresenter/>"
                                 + "<RequiredPresenter/>"
                                 + "</UIPresenter>";
            }

            // The same filename was used above for the fallback external file name. It can later
            // be changed through the XMLPath setter.
            _XMLPath = filename;

            // Default thumbnail times are 0, 0.1 and 0.9. Each one is replaced only when its
            // attribute exists, and is then parsed with the current culture.
            _libraryIconTime = new MTime(0);
            _inIconTime = new MTime(0.1);
            _outIconTime = new MTime(0.9);
            if (xml.HasAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailPosition))
            {
                _libraryIconTime = new MTime(double.Parse(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailPosition)));
            }
            if (xml.HasAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailInPosition))
            {
                _inIconTime = new MTime(double.Parse(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailInPosition)));
            }
            if (xml.HasAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailOutPosition))
            {
                _outIconTime = new MTime(double.Parse(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_ThumbnailOutPosition)));
            }

            _ExternalHelp = string.Empty;
            XmlNodeList hn = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_Help_NodeName);
            // Help is read only when exactly one help element exists, and that element must carry
            // the link attribute.
            if (hn.Count == 1)
            {
                XmlElement x = (XmlElement)hn[0];
                _ExternalHelp = x.Attributes[OperatorXMLTags.XML_Generic_Link].Value;
            }

            // Priority stays 0 when the attribute is absent.
            _priority = 0;
            if (xml.HasAttribute(OperatorXMLTags.UIDesc_Root_Priority))
            {
                _priority = int.Parse(xml.GetAttribute(OperatorXMLTags.UIDesc_Root_Priority));
            }

        // Reached only when no step above has thrown. This is the only place _valid is set to
        // true, so a constructed object reports IsValid as true.
        _valid = true;
    }
    public bool IsValid
    {
        get
        {
            return _valid;
        }
    }

    /// <summary>
    /// Defined as the negation of ==, so the two operators always agree.
    /// </summary>
    public static bool operator != (CXMLOperatorTypeDescription lhs, CXMLOperatorTypeDescription other)
    {
        return !(lhs == other);
    }

    /// <summary>
    /// Dereferences both operands directly. Validity is compared first, then a fixed list of scalar
    /// properties. Export group, out types, subcategory, times stamps, help, tags and priority are
    /// not part of the comparison.
    /// </summary>
    public static bool operator == (CXMLOperatorTypeDescription lhs, CXMLOperatorTypeDescription other)
    {
        if (lhs._valid != other._valid)
            return false;
        
        if (
            (lhs.ID != other.ID) ||
            (lhs.name != other.name) ||
            (lhs.description != other.description) ||
            (lhs.Usage != other.Usage) ||
            (lhs.Category != other.Category) ||
            (lhs.CategoryName != other.CategoryName) ||
            (lhs.group != other.group) ||
            (lhs.order != other.order) ||
            (lhs.piconname != other.piconname) ||
            (lhs.piconindex != other.piconindex) ||
            (lhs.piconwitdh != other.piconwitdh) ||
            (lhs.SupportedSourceCategories != other.SupportedSourceCategories) ||
            (lhs.Host != other.Host) ||
            (lhs.ExclusivePresenterName != other.ExclusivePresenterName) ||
            (lhs.XMLPath != other.XMLPath) ||
            (lhs.Start != other.Start) ||
            (lhs.End != other.End) ||
            (lhs.ThumbnailPosition != other.ThumbnailPosition) ||
            (lhs.ThumbnailInPosition != other.ThumbnailInPosition) ||
            (lhs.ThumbnailOutPosition != other.ThumbnailOutPosition) )
            return false;


        // SequenceEqual is order-sensitive, so presets ["a","b"] and ["b","a"] compare as
        // different.
        if (!lhs.Presets.SequenceEqual(other.Presets))
            return false;
        else if (!lhs.ExternalSourceFiles.SequenceEqual(other.ExternalSourceFiles))
            return false;

        return true;
    }

	#region IOperatorTypeDescription Members

    public OperatorId ID
    {
        get { return _ID; }
    }

    public string name
    {
        get { return _name; }
    }

    public string description
    {
        get { return _description; }
    }

    public OperatorUsage Usage
    {
        get { return _usage; }
    }

    public OperatorCategory Category
    {
        get { return _category; }
    }

    public string CategoryName
    {
        get { return _categoryName; }
    }

    public OperatorCategory SubCategory
    {
        get { return _subcategory; }
    }

    public string SubCategoryName
    {
        get { return _subcategoryName; }
    }

    public string group
    {
        get { return _group; }
    }

    public int order
    {
        get { return _order; }
    }

    public string ExportGroup
    {
        get { return _exportGroup; }
    }

    public string OutTypes
    {
        get { return _outTypes; }
    }
    
    public string piconname
    {
        get { return _piconname; }
    }

    public int piconindex
    {
        get { return _piconindex; }
    }

    public int piconwitdh
    {
        get { return _piconwidth; }
    }

    public Braveren.TaltaNia.SourceCategories SupportedSourceCategories
    {
        get { return _SourceCategories; }
    }

    /// <summary>
    /// The list is built in the constructor, holds at least one entry when no external-files
    /// element exists, and is returned without copying.
    /// </summary>
    public IList<string> ExternalSourceFiles
    {
        get { return _ExternalSourceFiles; }
    }

    public string Host
    {
        get { return _Host; }
    }

    public DateTime TimeStamp
    {
        get { return _TimeStamp; }
    }

    public DateTime CreationTime
    {
        get { return _CreationTime; }
    }

    /// <summary>
    /// Holds translated preset names in document order; it is returned without copying.
    /// </summary>
    public IList<string> Presets
    {
        get { return _presets; }
    }

    /// <summary>
    /// The key is a preset ID, not an index into Presets, and an unknown ID returns an empty
    /// string.
    /// </summary>
    public string GetPresetPiconFilename(int PresetID)
    {
        if (_PresetPicons.ContainsKey(PresetID))
            return _PresetPicons[PresetID];
        else
            return "";
    }

    public string ExclusivePresenterName
    {
        get { return _ExclusivePresenterName; }
    }

    public string XMLPath
    {
        get { return _XMLPath; }
        // The only setter in the class; every other value is fixed by the constructor.
        set { _XMLPath = value; }
    }

    public MTime Start
    {
        get { return _start; }
    }

    public MTime End
    {
        get { return _end; }
    }

    public MTime ThumbnailPosition
    {
        get { return _libraryIconTime; }
    }

    public MTime ThumbnailInPosition
    {
        get { return _inIconTime; }
    }

    public MTime ThumbnailOutPosition
    {
        get { return _outIconTime; }
    }

    public string ExternalHelp
    {
        get { return _ExternalHelp; }
    }

    /// <summary>
    /// Null when the root had no system-tags attribute.
    /// </summary>
    public IList<string> SystemTags
    {
        get { return _SystemTags; }
    }

    public int Priority
    {
        get { return _priority; }
    }

	#endregion

    #region conversion

    private OperatorId _ID;
    private string _exportGroup;
    private string _outTypes;
    private string _name;
    private string _description;
    private OperatorUsage _usage;
    private OperatorCategory _category;
    private string _categoryName;
    private OperatorCategory _subcategory;
    private string _subcategoryName;
    private string _group;
    private int _order;
    private string _piconname;
    private int _piconindex;
    private int _piconwidth;
    private int _NInputs;
    private Braveren.TaltaNia.SourceCategories _SourceCategories;
    private IList<string> _ExternalSourceFiles;
    private string _Host;
    private DateTime _TimeStamp;
    private DateTime _CreationTime;
    private IList<string> _presets;
    private Dictionary<int, string> _PresetPicons;
    private string _ExclusivePresenterName;

    private string _XMLPath;
    private MTime _start;
    private MTime _end;
    private MTime _libraryIconTime;
    private MTime _inIconTime;
    private MTime _outIconTime;
    private string _ExternalHelp;
    #endregion

#region Translation

    /// <summary>
    /// Marker that flags a string for translation; every occurrence is stripped before the
    /// remaining text is used as a lookup key.
    /// </summary>
    private static string TranslateFlag = "##translate##";
    private static string KeyPrefix = "__AUTO__";
    /// <summary>
    /// Uses the given table when there is one and otherwise the global translator. Strings without
    /// the marker are returned unchanged. For "##translate##Blur" the key is "Blur". A string that
    /// holds only the marker becomes empty and is returned without lookup.
    /// </summary>
    public static string TranslateXMLTag(string s, CXMLOperatorLocalization loc)
    {
        if (loc == null)
            return TranslateXMLTag(s);

        if (string.IsNullOrEmpty(s))
            return s;
        else if (s.IndexOf(TranslateFlag) == -1)
            return s;
        string tmp = RemoveTranslateTag(s);
        if (!string.IsNullOrEmpty(tmp))
            return loc.GetTranslation(tmp);
        else
            return tmp;
    }
    /// <summary>
    /// When the global translator is missing, the stripped text is returned untranslated; otherwise
    /// it is translated with KeyPrefix passed as the prefix argument.
    /// </summary>
    public static string TranslateXMLTag(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;
        else if (s.IndexOf(TranslateFlag) == -1)
            return s;

        string tmp = RemoveTranslateTag(s);
        if (_Translator != null && !string.IsNullOrEmpty(tmp))
            return _Translator.Translate(tmp, KeyPrefix);
            return tmp;
    }

    /// <summary>
    /// Each pass searches the whole string again, so markers formed by joining text are also
    /// removed. "##transl##translate##ate##" first becomes "##translate##" and then "".
    /// </summary>
    public static string RemoveTranslateTag(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;
        
        int localizationFlagLocation = s.IndexOf(TranslateFlag);
        if (localizationFlagLocation == -1)
            return s;

        string toReturn = s;

        do
        {
            toReturn = toReturn.Remove(localizationFlagLocation, TranslateFlag.Length);
            localizationFlagLocation = toReturn.IndexOf(TranslateFlag);

        } while (localizationFlagLocation != -1);
        
        return toReturn;
    }

    
    /// <summary>
    /// A table is built for each localization element, and those without a culture name are
    /// skipped. An exact match to the current UI culture returns at once, in document order.
    /// Otherwise the parent chain is walked, so "fr-CA" falls back to a "fr" table. The walk stops
    /// at a neutral or unnamed culture and then returns null. It is skipped when the current
    /// culture is already neutral.
    /// </summary>
    public static CXMLOperatorLocalization GetTranslationTable(XmlElement xml, string xmlname)
    {
        XmlNodeList nl = xml.GetElementsByTagName(OperatorXMLTags.UIDesc_Localization_NodeName);
        if (nl.Count == 0)
            return null;


        if (xmlname == null)
            xmlname = "internal";

        var lt = new List<CXMLOperatorLocalization>();
        CultureInfo info = CultureInfo.CurrentUICulture;
        var sInfo = info.Name;
        foreach (XmlElement loc in nl)
        {
            CXMLOperatorLocalization newloc = new CXMLOperatorLocalization(loc, xmlname);
            if (string.IsNullOrEmpty(newloc.CultureName))
                continue;
            else if (sInfo == newloc.CultureName)
                return newloc;
            else
                lt.Add(newloc);
        }
        if (lt.Count == 0)
            return null;

        if (!info.IsNeutralCulture)
        {
            while (true)
            {
                info = info.Parent;
                sInfo = info.Name;
                foreach (CXMLOperatorLocalization loc in lt)
                {
                    if (sInfo == loc.CultureName)
                        return loc;
                }
                if (info.IsNeutralCulture || string.IsNullOrEmpty(info.Name))
                    break;
            }
        }
        return null;
    }

#endregion Translation

    private IList<string> _SystemTags;
    private int _priority;
}
