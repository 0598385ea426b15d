/*
 * Turns an operator's XML description into a CXMLOperatorRecord and caches finished records. The
 * static parser reads the engine, effect and UI GUIDs into an OperatorId. The record parses the
 * document once, in ParseUI, and is marked valid only after a non-empty ID has been read. Its
 * getters then build or return descriptions, and every one of them yields null while the record is
 * invalid. Editor descriptions are collected lazily on the first GetEffectEditorDescription call.
 * CXMLOperatorRecordCache keeps valid records in one static dictionary keyed by their ID, guarded
 * by a lock on that dictionary.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Xml;

using Braveren.AppFramework;

using System.Runtime.InteropServices;
using vfcore;

internal partial class CXMLOperatorRecordParser
{

    //
    // Class is only use as namespace for encapsulating functions.
    // Therefore the whole class must be internal (for use into this assembly only).
    //
    // Only static functions must be defined.
    //
    unsafe public static Braveren.TaltaNia.OperatorId GetOperatorID(System.Xml.XmlElement operatorIDTag)
    {
        
        // If a GUID is missing, this default-constructed OperatorId is returned unchanged. ParseUI
        // treats an IsEmpty result as failure.
        Braveren.TaltaNia.OperatorId out_opid = new Braveren.TaltaNia.OperatorId();

        // Parse all xmls.        
        Guid outEngineGuid = ParseGuid(operatorIDTag, Braveren.TaltaNia.OperatorXMLTags.Root_EngineGuid);

        // The GUIDs are checked in a fixed order: engine, effect, UI. The first missing one ends
        // the method, so the GUIDs after it are never parsed.
        if (outEngineGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No engine GUID." + "\n");
            return out_opid;
        }

        Guid outEffectGuid = ParseGuid(operatorIDTag, Braveren.TaltaNia.OperatorXMLTags.Root_EffectGuid);

        if (outEffectGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No effect GUID." + "\n");
            return out_opid;
        }

        Guid outUIGuid = ParseGuid(operatorIDTag, Braveren.TaltaNia.OperatorXMLTags.UIDesc_UIGuid);

        if (outUIGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No UI GUID." + "\n");
            return out_opid;
        }

        // All Ok. Prepare returned value.

        out_opid = new Braveren.TaltaNia.OperatorId(outEngineGuid, outEffectGuid, outUIGuid);

        return out_opid;

    }

    /// <summary>
    /// Same checks as the single-tag overload, but the UI GUID is read from a separate element.
    /// ParseUI passes the document root and the UI description element it located. When both
    /// arguments are the same element, this behaves like the other overload.
    /// </summary>
    unsafe public static Braveren.TaltaNia.OperatorId GetOperatorID(System.Xml.XmlElement rootTag, System.Xml.XmlElement uiTag)
    {
        Braveren.TaltaNia.OperatorId out_opid = new Braveren.TaltaNia.OperatorId();

        // Parse all xmls.
        Guid outEngineGuid = ParseGuid(rootTag, Braveren.TaltaNia.OperatorXMLTags.Root_EngineGuid);

        if (outEngineGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No engine GUID." + "\n");
            return out_opid;
        }

        Guid outEffectGuid = ParseGuid(rootTag, Braveren.TaltaNia.OperatorXMLTags.Root_EffectGuid);

        if (outEffectGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No effect GUID." + "\n");
            return out_opid;
        }

        // Only this GUID comes from uiTag; the engine and effect GUIDs come from rootTag.
        Guid outUIGuid = ParseGuid(uiTag, Braveren.TaltaNia.OperatorXMLTags.UIDesc_UIGuid);

        if (outUIGuid == Guid.Empty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 22, "* " + "CXMLOperatorRecordParser::GetOperatorID" + " No UI GUID." + "\n");
            return out_opid;
        }

        // All Ok. Prepare returned value.
        out_opid = new Braveren.TaltaNia.OperatorId(outEngineGuid, outEffectGuid, outUIGuid);

        return out_opid;
    }
}

public partial class CXMLOperatorRecord
{
    /// <summary>
    /// Set to true only as the final step of ParseUI, so any early return there leaves the record
    /// invalid.
    /// </summary>
    private bool _valid;

    private DateTime _timeStamp;

    private XmlElement _root;
    private XmlElement _rtRoot;
    private XmlElement _UIDescription;

    private Braveren.TaltaNia.OperatorId _id;

    private Braveren.TaltaNia.IOperatorTypeDescription _typeDesc;
    /// <summary>
    /// Stays empty until the first valid GetEffectEditorDescription call fills it;
    /// _editorDescsParsed stops the XML from being scanned a second time.
    /// </summary>
    private List<Braveren.TaltaNia.IOperatorEditorDescription> _editorDescs;
    private bool _editorDescsParsed;

    private Braveren.TaltaNia.IOperatorInputs _inputsDesc;
    private Braveren.TaltaNia.IOperatorInitializationData _initializationDataDesc;

    /// <summary>
    /// Used in debug messages and passed to the descriptions. ParseUI builds it from the name
    /// attributes and the file path attribute, with a fallback text.
    /// </summary>
    private String _xmlname;

    // Prevent default constructor.
    private CXMLOperatorRecord() { }

    /// <summary>
    /// All work is done by ParseUI. A record that fails its checks is still constructed, with
    /// IsValid false.
    /// </summary>
    unsafe public CXMLOperatorRecord(
        System.Xml.XmlDocument pXmlDoc,
        DateTime timeStamp)
    {
        ParseUI(pXmlDoc, timeStamp);
    }

    public bool IsValid
    {
        get { return _valid; }
    }

    public Braveren.TaltaNia.OperatorId ID
    {
        get { return _id; }
    }

    /// <summary>
    /// Built lazily from _root and then cached. If the new description is not valid, nothing is
    /// cached, so the next call builds it again.
    /// </summary>
    public Braveren.TaltaNia.IOperatorTypeDescription TypeDescription
    {
        get
        {
            if (!_valid)
            {
                _typeDesc = null;
                return _typeDesc;
            }

            if (_typeDesc == null)
            {
                CXMLOperatorTypeDescription typeDesc = new CXMLOperatorTypeDescription(_root, _id, _timeStamp, _xmlname);
                if (typeDesc.IsValid)
                    _typeDesc = typeDesc;
            }

            return _typeDesc;
        }
    }

    /// <summary>
    /// Unlike TypeDescription, a new property object is created on every call. Only direct children
    /// of _root are searched, and the first Property element found is used.
    /// </summary>
    public Braveren.TaltaNia.IOperatorProperty Parameters
    {
        get
        {
            if (!_valid)
                return null;

            // Note: If ODB16, there is no UIDesc_Property tag. Look directly for
            // the first Property_NodeName tag.
            XmlNodeList childrenRoot = _root.ChildNodes;

            if (childrenRoot.Count == 0)
            {
                ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::Parameters::get" + " " + _xmlname + " No Property." + "\n");
                return null;
            }

            XmlElement propertyTag = null;

            foreach (XmlNode node in childrenRoot)
            {
                if (node.Name.Equals(Braveren.TaltaNia.OperatorXMLTags.Property_NodeName))
                {
                    propertyTag = (XmlElement)node;
                    break;
                }
            }

            // A throwaway empty Property element is made so that Properties_Create still gets an
            // element for an operator with no parameters. Its result, even null, is returned as
            // is.
            if (propertyTag == null)
            {
                // Empty Parameter list
                // Create a dummy <Property></Property> tag.
                ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::Parameters::get" + " " + _xmlname + " No Property." + "\n");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml("<Property/>");
                propertyTag = xmlDoc.DocumentElement;
            }

            RTFx2Wrapper rTFx2Wrapper = new RTFx2Wrapper();
            Braveren.TaltaNia.OperatorId opid = _id;
            Braveren.TaltaNia.IOperatorProperty pOperatorProperty = rTFx2Wrapper.Properties_Create(propertyTag, opid);

            if (pOperatorProperty==null)
            {
                ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::Parameters::get" + " " + _xmlname + " Creation of Property failed." + "\n");
            }

            return pOperatorProperty;
        }
    }

    /// <summary>
    /// Just returns what ParseUI stored; nothing is parsed here.
    /// </summary>
    public Braveren.TaltaNia.IOperatorInputs Inputs
    {
        get
        {
            if (!_valid)
            {
                _inputsDesc = null;
                return _inputsDesc;
            }

            return _inputsDesc;
        }
    }

    /// <summary>
    /// Like Inputs, this only exposes the value ParseUI assigned, which may be null.
    /// </summary>
    public Braveren.TaltaNia.IOperatorInitializationData InitializationData
    {
        get
        {
            if (!_valid)
            {
                _initializationDataDesc = null;
                return _initializationDataDesc;
            }

            return _initializationDataDesc;
        }
    }
    
    /// <summary>
    /// On the first valid call, every editor element under the UI description is collected, at any
    /// depth, and invalid ones are dropped. A linear search then matches EditorID against index.
    /// Null is returned when nothing matches.
    /// </summary>
    public Braveren.TaltaNia.IOperatorEditorDescription GetEffectEditorDescription(int index)
    {
        // Preamble tests.
        if (!_valid)
        {
            _editorDescs.Clear();
            return null;
        }

        if (!_editorDescsParsed)
        {
            XmlNodeList nodeList = _UIDescription.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Editor_NodeName);

            // If there are no editor elements, one default description is built from the ID alone.
            // The loop below then runs zero times.
            if (nodeList.Count == 0)
            {
                _editorDescs.Add(new CXMLOperatorEditorDescription(_id));
            }

            foreach (XmlElement editorElem in nodeList)
            {
                CXMLOperatorEditorDescription editor = new CXMLOperatorEditorDescription(_UIDescription, editorElem, _id, _xmlname);
                {
                    if (editor.IsValid)
                        _editorDescs.Add(editor);
                }
            }

            // Set even if the list ended up empty. For example, two editor elements with one
            // invalid leave one entry, and the file is never scanned again.
            _editorDescsParsed = true;
        }

        // Return requested Editor.
        foreach (CXMLOperatorEditorDescription editor in _editorDescs)
        {
            if (editor.EditorID == index)
                return editor;
        }

        return null;
    }
    
    /// <summary>
    /// Prefers the editor with ID 0, then the first one parsed. Null is returned only when the list
    /// is empty, such as when every editor element was invalid.
    /// </summary>
    public Braveren.TaltaNia.IOperatorEditorDescription GetEffectEditorDescription()
    {
        Braveren.TaltaNia.IOperatorEditorDescription pEditorDesc = GetEffectEditorDescription(0);

        if (pEditorDesc != null)
            return pEditorDesc;

        if (_editorDescs.Count != 0)
            return _editorDescs[0];

        return null;
    }

    /// <summary>
    /// Gets an XmlDocument from the native object and then runs the same ParseUI path as the
    /// constructor.
    /// </summary>
    private unsafe void InitUI(CXMLObject* uiDescription, DateTime timeStamp)
    {
        XmlDocument pXmlDoc = CXMLOperatorRecordParser.GetXmlDocument(uiDescription);

        ParseUI(pXmlDoc, timeStamp);
    }

    /// <summary>
    /// All state is reset first, so an early return leaves an invalid record whose editor list is
    /// empty but not null. GetEffectEditorDescription relies on that list when it calls Clear.
    /// </summary>
    private void ParseUI(XmlDocument xmlDoc, DateTime timeStamp)
    {
        _valid = false;

        _editorDescs = new List<Braveren.TaltaNia.IOperatorEditorDescription>();
        _initializationDataDesc = null;
        _inputsDesc = null;
        _editorDescsParsed = false;
        _xmlname = "";
        XmlNodeList optXmlNodeList;

        XmlElement container = xmlDoc.DocumentElement;
        _root = container;

        // Two forms are accepted: a full operator root that contains a UI description, or a bare
        // UI description as the root.
        if (container == null ||
            (_root.Name != Braveren.TaltaNia.OperatorXMLTags.Root_NodeName &&
            _root.Name != Braveren.TaltaNia.OperatorXMLTags.UIDesc_NodeName))
        {
            ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::ParseUI" + " " + _xmlname + " Invalid XML record." + "\n");
            return;
        }

        if (_root.Name == Braveren.TaltaNia.OperatorXMLTags.Root_NodeName)
        {
            if (_root.HasAttribute(Braveren.TaltaNia.OperatorXMLTags.Root_Name))
                _xmlname = _root.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.Root_Name);

            // Operator Extension.
            XmlElement operatorExtension = _root;
            // GetElementsByTagName searches all descendants. If an OperatorExtension exists, the
            // first one becomes the scope for finding the UI description; otherwise the root
            // itself is searched.
            optXmlNodeList = _root.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.OperatorExtension_NodeName);

            if (optXmlNodeList.Count != 0)
            {
                operatorExtension = (XmlElement)optXmlNodeList[0];

                if (operatorExtension == null)
                {
                    ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::ParseUI" + " " + _xmlname + " Invalid OperatorExtension." + "\n");
                    return;
                }
            }

            // UI Description
            XmlNodeList childNodeList = operatorExtension.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.UIDesc_NodeName);

            if (childNodeList.Count == 0)
            {
                ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::ParseUI" + " " + _xmlname + " No UI Description." + "\n");
                return;
            }

            _UIDescription = (XmlElement)childNodeList[0];

        }
        else
        {
            // Root is UI Description only.
            _UIDescription = _root;
        }

        // The UI name is used only when the root had no name. The file path is appended in either
        // case. For example, "Blur" with a path "a.xml" gives "Blur (a.xml)". A path alone gives "
        // (a.xml)", which is not empty, so the fallback below does not apply.
        if (_xmlname == "" && _UIDescription.HasAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Name))
            _xmlname = _UIDescription.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Name);

        if (_UIDescription.HasAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_FilePath))
            _xmlname = _xmlname + " (" + _UIDescription.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_FilePath) + ")";

        if (_xmlname == "")
            _xmlname = "unknown XML source";

        // Get InitializationData entry:
        optXmlNodeList = _UIDescription.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.InitializationData_NodeName);

        // The UI description is searched first, then the whole root. If an element is found here
        // but is invalid, the field stays null and the root fallback is not tried.
        if (optXmlNodeList.Count != 0)
        {
            CXMLOperatorInitializationData initData = new CXMLOperatorInitializationData((XmlElement)optXmlNodeList[0]);
            if (initData.IsValid)
                _initializationDataDesc = initData;
        }
        else
        {
            optXmlNodeList = _root.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.InitializationData_NodeName);

            if (optXmlNodeList.Count != 0)
            {
                CXMLOperatorInitializationData initData = new CXMLOperatorInitializationData((XmlElement)optXmlNodeList[0]);
                if (initData.IsValid)
                    _initializationDataDesc = initData;
            }
        }

        // Get Inputs entry:
        optXmlNodeList = _UIDescription.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.Inputs_NodeName);

        if (optXmlNodeList.Count != 0)
        {
            CXMLOperatorInputs inputDesc = new CXMLOperatorInputs((XmlElement)optXmlNodeList[0]);
            if (inputDesc.IsValid)
                _inputsDesc = inputDesc;
        }
        else
        {
            optXmlNodeList = _root.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.Inputs_NodeName);

            if (optXmlNodeList.Count != 0)
            {
                CXMLOperatorInputs inputDesc = new CXMLOperatorInputs((XmlElement)optXmlNodeList[0]);
                if (inputDesc.IsValid)
                    _inputsDesc = inputDesc;
            }
        }

        // Get IMG Translate Strings entry:
        optXmlNodeList = _UIDescription.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.TranslateStrings_NodeName);

        // Same fallback as above, but the element is not validated and may stay null.
        if (optXmlNodeList.Count == 0)
            optXmlNodeList = _root.GetElementsByTagName(Braveren.TaltaNia.OperatorXMLTags.TranslateStrings_NodeName);

        // Not mandatory...
        XmlElement translateTag = null;
        if (optXmlNodeList.Count != 0)
        {
            translateTag = (XmlElement)optXmlNodeList[0];
        }

        // Parse _Root - Mandatory
        _id = CXMLOperatorRecordParser.GetOperatorID(_root, _UIDescription);

        // The ID is parsed after the optional parts, so a record with missing GUIDs may still hold
        // inputs and initialization data but stays invalid. For a bare UI description root, _root
        // and _UIDescription are the same element, so all three GUIDs come from it.
        if (_id.IsEmpty)
        {
            // Error message alread reported by ParseGuid.
            ResDebug.wPrintf(201, 21, "*** " + "CXMLOperatorRecord::ParseUI" + " " + _xmlname + " Invalid Operator ID." + "\n");
            return;
        }

        // Runs only after the ID is known to be valid. The data is passed by ref, so this call can
        // replace the stored initialization data; translateTag may be null.
        TranslateIMGInitializationData(ref _initializationDataDesc, translateTag);

        // The time stamp and the valid flag are set last, so they are set only when every
        // mandatory check has passed.
        _timeStamp = timeStamp;
        _valid = true;
    }
}

/// <summary>
/// One process-wide store shared by all callers. Every access locks the dictionary object itself.
/// </summary>
public class CXMLOperatorRecordCache
{
    private static Dictionary<Braveren.TaltaNia.OperatorId, CXMLOperatorRecord> _dic = new Dictionary<Braveren.TaltaNia.OperatorId, CXMLOperatorRecord>();

    /// <summary>
    /// Returns null when the ID is absent. The lock keeps lookups consistent with a concurrent Set.
    /// </summary>
    public static CXMLOperatorRecord Get(Braveren.TaltaNia.OperatorId id)
    {
        CXMLOperatorRecord rec;

        lock (_dic)
        {
            if (_dic.TryGetValue(id, out rec))
                return rec;
        }

        return null;
    }

    /// <summary>
    /// Invalid records are ignored. If more than 10 entries are held, the whole dictionary is
    /// dropped before inserting: with 11 entries it is cleared and then holds 1, while with 10 it
    /// grows to 11, so it never holds more than 11.
    /// </summary>
    public static void Set(CXMLOperatorRecord entry)
    {
        if (!entry.IsValid)
            return;

        lock (_dic)
        {
            if (_dic.Count > 10)
                _dic.Clear();
            // Removing first lets a record replace one with the same ID, because Dictionary.Add
            // throws on a duplicate key. The nested lock inside Delete is allowed because Monitor
            // locks are re-entrant on the same thread.
            Delete(entry.ID);
            _dic.Add(entry.ID, entry);
        }
    }

    public static void Delete(Braveren.TaltaNia.OperatorId id)
    {
        lock (_dic)
        {
            _dic.Remove(id);
        }
    }

    public static void Clear()
    {
        lock (_dic)
        {
            _dic.Clear();
        }
    }
    
    /// <summary>
    /// Clear in handler form, taking only a sender argument.
    /// </summary>
    private static void OnFlushCache(object sender)
    {
        Clear();
    }
}
