/*
 * Builds an operator's editor description from an XML document: the editor element supplies the
 * name, ID, media, flags, host and child elements, while conditions, path groups, path presets,
 * presets, library module and themes are gathered from the whole document under root. The main
 * constructor parses in a fixed order, because conditions must be collected and cross-linked
 * before presets and child elements, which take the finished condition map and the path group map.
 * Any early return leaves the description invalid. A second constructor makes an empty but valid
 * description carrying only an operator ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Braveren.AppFramework;
using Braveren.ElrenoServices;
using System.Globalization;
using System.Security.Permissions;


/// <summary>
/// Built once in a constructor and only read afterwards through properties and GetPresets; if the
/// main constructor returns early, the properties for lists not yet built return null.
/// </summary>
class CXMLOperatorEditorDescription : IOperatorEditorDescription
{
	/// <summary>
	/// False until the main constructor reaches its end, or set true at once by the empty
	/// constructor.
	/// </summary>
	private bool _valid;
	/// <summary>
	/// True only for descriptions made by the ID-only constructor.
	/// </summary>
	private bool _empty;

	private OperatorId _ID;

	private int _editorID;
	private string _name;
	private List<IOperatorEditorElement> _elements;

	private List<IOperatorPreset> _presets;
	private List<GroupPathDependentParameter> _pathPresets;

	/// <summary>
	/// Defaults to Video plus Still; a media attribute replaces the default.
	/// </summary>
	private Braveren.TaltaNia.SourceCategories _media;
	private CustomEditorType _custom;
	
	private bool _automatic;
	private bool _stabilize;
	
	private string _customModuleName;
    private string _demoMoviePath;

	private string _theme;

	private string _host;

	private List<IOperatorEditorPathGroupDescription> _pathGroups;
	
	public CXMLOperatorEditorDescription(XmlElement root, XmlElement element, OperatorId id, string xmlname)
	{
		// Starting as invalid means each early return below leaves a description that reports
		// IsValid false.
		_valid = false;
		_empty = false;

		_ID = id;
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Name) == false)
		{
			ResDebug.wPrintf(201u, 21u, "*** CXMLOperatorEditorDescription::CXMLOperatorEditorDescription " + xmlname + " No editor name.\n");
			return;
		}
		_name = element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Name);
		CXMLOperatorLocalization localization = CXMLOperatorTypeDescription.GetTranslationTable(root, xmlname);

		// The raw attribute value goes through the document's translation table, so the stored
		// name is the localized one.
		_name = CXMLOperatorTypeDescription.TranslateXMLTag(_name, localization);

    
		_editorID = 0;
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_ID) == true)
		{
			Module1.ParseInt(ref _editorID, element, OperatorXMLTags.UIDesc_Editor_ID);
		}

		
		// With no media attribute, both categories are supported.
		_media = Braveren.TaltaNia.SourceCategories.Video | Braveren.TaltaNia.SourceCategories.Still;
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Media) == true)
		{
			string[] rawmedia = element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Media).Split(';');
			// Attribute tokens are matched against entries 1 and 2 of this semicolon-separated
			// list; entry 0 and unknown tokens add nothing. If the attribute lists only entry 2,
			// _media becomes Still alone.
			string[] mediaNames = OperatorXMLTags.UIDesc_Editor_MediaEnum.Split(';');

			_media = 0;
			for (int i = 0; i < rawmedia.Length; ++i)
			{
				string m = rawmedia[i];

				if (m == mediaNames[1])
				{
					_media |= Braveren.TaltaNia.SourceCategories.Video;
				}
				if (m == mediaNames[2])
				{
					_media |= Braveren.TaltaNia.SourceCategories.Still;
				}
			}

			// An attribute with no recognized token leaves _media at 0, which is rejected here and
			// leaves the description invalid.
			if ((_media & (Braveren.TaltaNia.SourceCategories.Video | Braveren.TaltaNia.SourceCategories.Still)) == 0)
			{
                ResDebug.wPrintf(201u, 21u, "*** CXMLOperatorEditorDescription::CXMLOperatorEditorDescription " + xmlname + " Empty editor media description.\n");
                return;
			}
		}


		_custom = CustomEditorType.None;
		// The text comparison ignores case through ToUpper. A custom editor is modal unless
		// CustomModal is explicitly false, and custom settings are only read when Custom is true.
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Custom) == true && element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Custom).ToUpper() == "TRUE")
		{
			_custom = CustomEditorType.Modal;
			if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_CustomModal) == true && element.GetAttribute(OperatorXMLTags.UIDesc_Editor_CustomModal).ToUpper() == "FALSE")
			{
				_custom = CustomEditorType.Modeless;
			}
		}

		_automatic = false;
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Automatic) == true && element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Automatic).ToUpper() == "TRUE")
		{
			_automatic = true;
		}
		
		_stabilize = false;
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Stabilize) == true && element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Stabilize).ToUpper() == "TRUE")
		{
			_stabilize = true;
		}
		
		
        
		// An explicit module on the editor element wins; otherwise the first library node anywhere
		// in the document that has a module path is used.
		_customModuleName = "";
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_CustomModule) == true)
		{
			_customModuleName = element.GetAttribute(OperatorXMLTags.UIDesc_Editor_CustomModule);
		}
		else
		{
			XmlNodeList nodelist = root.GetElementsByTagName(OperatorXMLTags.UIDesc_Library_NodeName);
			foreach (XmlElement eee in nodelist)
			{
				if (eee.HasAttribute(OperatorXMLTags.UIDesc_Library_ModulePath) == true)
				{
					_customModuleName = eee.GetAttribute(OperatorXMLTags.UIDesc_Library_ModulePath);
					break;
				}
			}  
		}      

		_theme = "";
        _demoMoviePath = "";
		XmlNodeList themelist = root.GetElementsByTagName(OperatorXMLTags.UIDesc_Theme_NodeName);

        foreach (XmlElement theme in themelist)
        {
            if (theme.HasAttribute(OperatorXMLTags.UIDesc_Theme_Name) == true)
            {
                _theme = theme.GetAttribute(OperatorXMLTags.UIDesc_Theme_Name);
				
				// For other engines the loop goes on, so each later named theme overwrites _theme
				// and the demo movie path stays empty. Only the two smart-generator engines stop
				// at the first named theme.
				if (_ID.Engine != SmartGeneratorDefines.ManagedEngineGuid && _ID.Engine != SmartGeneratorDefines.UnmanagedEngineGuid)
				{
					continue;
				}
                IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
                if (manager == null)
                {
                    break;
                }
                // The demo movie attribute is appended to the manager's SmartPath with no
                // separator added.
                _demoMoviePath = manager.SmartPath + theme.GetAttribute(OperatorXMLTags.UIDesc_Theme_DemoMoviePath);
                break;
            }
        }

		_host = "";
		if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Host) == true)
		{
			_host = element.GetAttribute(OperatorXMLTags.UIDesc_Editor_Host);
		}

		Dictionary<int, CXMLOperatorEditorConditionDescription> edconditions = new Dictionary<int, CXMLOperatorEditorConditionDescription>();

		// The first valid condition for each ID is kept; invalid ones and later duplicates are
		// skipped.
		foreach (XmlElement conditionElement in root.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_Condition_NodeName))
		{
			CXMLOperatorEditorConditionDescription condition = new CXMLOperatorEditorConditionDescription(conditionElement, xmlname);

			if (condition.IsValid == false)
			{
				continue;
			}

			if (edconditions.ContainsKey(condition.ID) == true)
			{
				continue;
			}
			edconditions[condition.ID] = condition;

		}

        // Dependencies are resolved only after every condition is in the map, so a condition can
        // refer to one declared later in the document.
        Dictionary<int, CXMLOperatorEditorConditionDescription>.Enumerator e = edconditions.GetEnumerator();
        if (e.MoveNext())
        {
            do
            {
                KeyValuePair<int, CXMLOperatorEditorConditionDescription> pair = e.Current;
                pair.Value.UpdateDependcies(edconditions);
            }while (e.MoveNext());
            
        }

		_pathGroups = new List<IOperatorEditorPathGroupDescription>();
		// A later path group with the same ID replaces the earlier one in this map, but both stay
		// in _pathGroups.
		Dictionary<int, CXMLOperatorEditorPathGroupDescription> groupidmap = new Dictionary<int, CXMLOperatorEditorPathGroupDescription>();

		foreach (XmlElement editorpathgroup in root.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_PathGroup_NodeName))
		{
			CXMLOperatorEditorPathGroupDescription group = new CXMLOperatorEditorPathGroupDescription(editorpathgroup);

			groupidmap[group.ID] = group;
			_pathGroups.Add(group);
		}
		
		// A fixed "." decimal separator makes "0.5" parse as 0.5 whatever the current culture is.
		NumberFormatInfo doubleformat = new NumberFormatInfo();
		doubleformat.NumberDecimalSeparator = ".";
	
		_pathPresets = new List<GroupPathDependentParameter>();
		foreach (XmlElement editorpathpreset in root.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_PathPreset_NodeName))
		{
			// GetElementsByTagName matches descendants at any depth, not just direct children.
			foreach (XmlElement paramdependent in editorpathpreset.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_PathGroup_Dependents))
			{
				GroupPathDependentParameter d = new GroupPathDependentParameter();
				d.PresetKeyframes = new List<GroupPathPresetKeyframe>();

				string attrid = paramdependent.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_ID);
				string attrtype = paramdependent.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Type);
				// Enum.Parse is case-sensitive here and throws on an unknown name. Convert.ToInt32
				// throws on text that is not a number. Either exception leaves the constructor.
				d.Type = (GroupPathType)Enum.Parse(d.Type.GetType(), attrtype);
				d.ID = Convert.ToInt32(attrid);
				
				foreach (XmlElement presetkeyframe in paramdependent.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_PathGroup_Keyframe))
				{
					string attrtime = presetkeyframe.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Time);
					string attrvalue = presetkeyframe.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Value);
					string attrtypek = presetkeyframe.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Type);
					string attrdirection = presetkeyframe.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Direction);
					// A missing or empty direction is read as "positive".
					if (string.IsNullOrEmpty(attrdirection) == true)
					{
						attrdirection = "positive";
					}

					ResDebug.wPrintf(833u, 0u, string.Format("{0} {1} {2} {3}\r\n", attrtime, attrvalue, attrtypek, attrdirection));
					GroupPathPresetKeyframe p = new GroupPathPresetKeyframe();
					p.Time = Double.Parse(attrtime, doubleformat);
					p.Value = Double.Parse(attrvalue, doubleformat);
					
					p.Type = (GroupPathType)Enum.Parse(p.Type.GetType(), attrtypek);
					p.Direction = (KeyframeDirection)Enum.Parse(p.Direction.GetType(), attrdirection);
					
					p.Anchors = new List<GroupPathPresetAnchor>();
					
					foreach (XmlElement bezieranchor in presetkeyframe.GetElementsByTagName(OperatorXMLTags.UIDesc_Editor_PathGroup_Anchor))
					{
						GroupPathPresetAnchor a = new GroupPathPresetAnchor();
						attrtime = bezieranchor.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Time);
						attrvalue = bezieranchor.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Value);
						a.Time = Double.Parse(attrtime, doubleformat);
						a.Value = Double.Parse(attrvalue, doubleformat);
	
						p.Anchors.Add(a);
					}
					
					ResDebug.wPrintf(833u, 0u, string.Format("{0} {1} {2} {3}\r\n", attrtime, attrvalue, p.Direction, p.Type));
					
					d.PresetKeyframes.Add(p);
				}
                 
				_pathPresets.Add(d);
			}
		}
		

		_presets = new List<IOperatorPreset>();
        List<int> onlyids = new List<int>();
        // If the presets attribute is present but cannot be parsed as an ID list, the description
        // stays invalid. If it is absent, onlyids stays empty and no preset is filtered out.
        if (element.HasAttribute(OperatorXMLTags.UIDesc_Editor_Presets) == true && Module1.ParseIntList(onlyids, element, OperatorXMLTags.UIDesc_Editor_Presets) == false)
        {
            // Invalid onlypresets.
            ResDebug.wPrintf(201u, 21u, "*** CXMLOperatorEditorDescription::CXMLOperatorEditorDescription " + xmlname + " Invalid editor presets.\n");
            return;
        }
        
        // The running ID is passed to each new preset. After each kept preset it rises to one past
        // that preset's ID: keeping a preset with ID 4 makes it 5. Skipped presets do not move it.
        int presetid = 1;
		foreach( XmlElement pe in root.GetElementsByTagName(OperatorXMLTags.UIDesc_Preset_NodeName))
		{
			if (pe.Name != OperatorXMLTags.UIDesc_Preset_NodeName)
			{
				continue;
			}
			CXMLOperatorPreset preset = new CXMLOperatorPreset(pe, presetid, xmlname, localization, edconditions);
			if (preset.IsValid == false)
			{
				continue;
			}
			// An empty filter list keeps every valid preset.
			if ((onlyids.Count != 0) && (onlyids.Contains(preset.PresetID) == false))
			{
				continue;
			}

			if (preset.PresetID >= presetid)
			{
				presetid = preset.PresetID + 1;
			}

			_presets.Add(preset);
		}

		_elements = new List<IOperatorEditorElement>();
		// Only the editor element's own child nodes become elements; they can refer to conditions,
		// path groups and translations built above.
		Module1.ParseElements(element.ChildNodes, xmlname, _elements, edconditions, groupidmap, localization);

		// A custom editor with no elements is only logged and still counts as valid.
		if (_elements.Count == 0 && _custom != CustomEditorType.None)
		{
			ResDebug.wPrintf(201u, 21u, "* CXMLOperatorEditorDescription::CXMLOperatorEditorDescription " + xmlname + " Empty editor.\n");
		}

		_valid = true;
	}


    /// <summary>
    /// Marks the description valid and empty. Name, elements, presets and the other lists stay
    /// unset, so their properties return null.
    /// </summary>
    public CXMLOperatorEditorDescription(OperatorId id)
	{
		_valid = true;
		_empty = true;
		_ID = id;
	}

	/// <summary>
	/// Returns the first path preset matching both ID and type by linear search, or null when there
	/// are none or none match.
	/// </summary>
	public GroupPathDependentParameter GetPresets(int id, GroupPathType type)
	{
		if (_pathPresets == null || _pathPresets.Count == 0)
			return null;

		for (int i = 0; i < _pathPresets.Count; ++i)
			if (_pathPresets[i].ID == id && _pathPresets[i].Type == type)
				return _pathPresets[i];

		return null;
	}
	
	#region Public Members

	public bool IsValid { get{return _valid;} }
	public bool IsEmpty { get{return _empty;} }


	public OperatorId ID { get{return _ID;} }

	public int EditorID { get{return _editorID;} }
	public string name { get{return _name;} }
	/// <summary>
	/// Callers get a read-only wrapper over the internal list, or null when the list was never
	/// built.
	/// </summary>
	public IList<IOperatorEditorElement> Elements { get{return ((_elements == null) ? null : _elements.AsReadOnly());} }

	public IList<IOperatorPreset> Presets { get{return ((_presets == null) ? null : _presets.AsReadOnly());} }
	public Braveren.TaltaNia.SourceCategories SupportedSourceCategories { get{return _media;} }
	public CustomEditorType CustomEditor { get{return _custom;} }
	
	public bool IsAutomaticActive { get{return _automatic;} }
	public bool IsStabilizeActive { get{return _stabilize;} }
	
	public string CustomModule { get {return _customModuleName;} }
	public string Theme { get {return _theme;} }
	public string DemoMovie { get {return _demoMoviePath;} }
	public string host { get {return _host;} }

	public IList<IOperatorEditorPathGroupDescription> PathGroups { get{return ((_pathGroups == null) ? null : _pathGroups.AsReadOnly());} }
	public IList<GroupPathDependentParameter> PathPresets { get{return ((_pathPresets == null) ? null : _pathPresets.AsReadOnly());} }

	#endregion
}

/// <summary>
/// Describes one path group read from a single XML node: its ID, the parameter it drives and the
/// IDs of its dependent parameters.
/// </summary>
class CXMLOperatorEditorPathGroupDescription : IOperatorEditorPathGroupDescription
{
	private int _ID;
	private int _ParameterID;
	private List<int> _DependencyParameters;

	public CXMLOperatorEditorPathGroupDescription(XmlElement el)
	{
		// Without an ID attribute nothing is read: ID and ParameterID stay 0 and
		// DependencyParameters stays null.
		if (el.HasAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_ID))
		{
			string attrid = el.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_ID);
			_ID = Convert.ToInt32(attrid);

			string attrpid = el.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_ParameterID);
			_ParameterID = Convert.ToInt32(attrpid);

			_DependencyParameters = new List<int>();
			// The dependents attribute must be a comma-separated list of integers, such as "3,7"
			// giving [3, 7]. A missing attribute reads as an empty string, and Convert.ToInt32
			// throws a FormatException on it.
			string dp = el.GetAttribute(OperatorXMLTags.UIDesc_Editor_PathGroup_Dependents);
			string[] ids = dp.Split(',');
			foreach (string s in ids)
				_DependencyParameters.Add(Convert.ToInt32(s));				
		}
	}

	public int ID { get { return _ID; } }
	public int ParameterID { get { return _ParameterID; } }
	/// <summary>
	/// Returns the internal list itself, so changes made by callers are seen by this object.
	/// </summary>
	public List<int> DependencyParameters { get { return _DependencyParameters; } }
}
