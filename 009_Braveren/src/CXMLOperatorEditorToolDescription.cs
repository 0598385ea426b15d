/*
 * Builds the description of one keyframe tool from an XML element. The constructor maps the type
 * attribute to a ToolType by the name's position in the tool type enum string. It then requires a
 * non-empty parameter-ID list, read from the same attribute key that controls use. It logs a debug
 * message and returns invalid when either requirement fails. Condition IDs and a description are
 * optional, and every attribute is copied, translated, into the map behind GetAttribute.
 * CheckConditions returns the first action other than None among the tool's conditions.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Xml;

// Parser for XML operator tool description
class CXMLOperatorEditorToolDescription : IOperatorEditorToolDescription
{
	private string name_;
	private string description_;
	/// <summary>
	/// Stays e_unknonwn_tool when the type string matches no known name; that alone does not make
	/// the tool invalid.
	/// </summary>
	private ToolType tool_type_;
    private List<int> _parameterIDs;
	private Dictionary<string, string> _attributes;
	private bool _valid;

    /// <summary>
    /// Null when there is no condition-ID attribute or it fails to parse; shares condition objects
    /// with the map passed in.
    /// </summary>
    private List<CXMLOperatorEditorConditionDescription> _conditions;

    public CXMLOperatorEditorToolDescription(XmlElement group,                                          
                                       Dictionary<int, CXMLOperatorEditorConditionDescription> conditions,
                                       string descriptionPath,
                                       CXMLOperatorLocalization localization)
    {
        _valid     = false;

        if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Tool_Type))
        {
          ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolDescription::CXMLOperatorEditorToolDescription" + " " + descriptionPath + " No control type." + "\n");
          return;
        }

        string typeName = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Tool_Type);

        string[] typeNames = OperatorXMLTags.UIDesc_Editor_Tool_TypeEnum.Split(';');
        // The name is the raw type string, not translated, and it is set even for an unknown type.
        this.name_ = typeName;
        this.tool_type_ = ToolType.e_unknonwn_tool;
        // Exact, case-sensitive comparisons by position; the order of the chain must follow the
        // order of the names in UIDesc_Editor_Tool_TypeEnum.
        if (typeName == typeNames[0])
        {
            this.tool_type_ = ToolType.e_place_keyframe_tool;
        }
        else if (typeName == typeNames[1])
        {
            this.tool_type_ = ToolType.e_move_keyframe_tool;
        }
        else if (typeName == typeNames[2])
        {
            this.tool_type_ = ToolType.e_remove_keyframe_tool;
        }
        else if (typeName == typeNames[3])
        {
            this.tool_type_ = ToolType.e_make_smooth_tool;
        }
        else if (typeName == typeNames[4])
        {
            this.tool_type_ = ToolType.e_make_linear_tool;
        }
        else if (typeName == typeNames[5])
        {
            this.tool_type_ = ToolType.e_interpolate_left_tool;
        }
        else if (typeName == typeNames[6])
        {
            this.tool_type_ = ToolType.e_interpolate_right_tool;
        }
        else if (typeName == typeNames[7])
        {
            this.tool_type_ = ToolType.e_reset_keyframe_tool;
        }
        else if (typeName == typeNames[8])
        {
            this.tool_type_ = ToolType.e_edit_keyframe_tool;
        }

        if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_IDs))
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolDescription::CXMLOperatorEditorToolDescription" + " " + descriptionPath + " No tool parameter IDs." + "\n");
          return;
        }

        char[] separator = new char[] { ';' };
        string[] strParams = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_IDs).Split(separator);

        _parameterIDs = new List<int>();
        // ParseIntList fills the list and reports success; a failure leaves the tool invalid.
        if (!Module1.ParseIntList(_parameterIDs, group, OperatorXMLTags.UIDesc_Editor_Control_IDs))
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolDescription::CXMLOperatorEditorToolDescription" + " " + descriptionPath + " Invalid tool parameter ID." + "\n");
            GC.KeepAlive(this);
            return;
        }

        // An attribute that yields no IDs is rejected.
        if (_parameterIDs.Count == 0)
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolDescription::CXMLOperatorEditorToolDescription" + " " + descriptionPath + " Empty parameter IDs." + "\n");
            GC.KeepAlive(this);
            return;
        }

        // Condition IDs not found in the map are skipped, and a duplicate ID adds the same
        // condition twice.
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_ConditionIDs))
        {
            List<int> ids = new List<int>();
            if (Module1.ParseIntList(ids, group, OperatorXMLTags.UIDesc_Editor_Control_ConditionIDs))
            {
                _conditions = new List<CXMLOperatorEditorConditionDescription>();
                foreach (int i in ids)
                {
                    if (conditions.ContainsKey(i)) 
                    {
                        _conditions.Add(conditions[i]);
                    }
                }
            }
        }

        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description))
        {
            string desc = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description);
            description_ = desc;
            description_ = CXMLOperatorTypeDescription.TranslateXMLTag(desc, localization);
        }

        // Filled only once every required check has passed; it includes the type and ID
        // attributes.
        _attributes = new Dictionary<string, string>();
        foreach (XmlNode node in group.Attributes)
        {
            _attributes[node.Name] = CXMLOperatorTypeDescription.TranslateXMLTag(node.Value, localization);
        }

        _valid     = true;
        GC.KeepAlive(this);
    }

	public virtual string name { get { return name_; } }

	public virtual string description { get { return description_; } }

	public virtual ToolType Type { get { return tool_type_; } }

	public virtual System.Collections.Generic.IList<int> ParameterIDs
	{
		get { return _parameterIDs.AsReadOnly(); }
	}

    /// <summary>
    /// Returns an empty string for an invalid tool or an absent key.
    /// </summary>
    public virtual string GetAttribute(string key)
	{
		if (!_valid) 
        {
            return "";
        }

        if (!_attributes.ContainsKey(key))
        {
            return "";
        }

        return _attributes[key];
	}

	/// <summary>
	/// Returns the first result other than None in list order, or None when the tool has no
	/// conditions.
	/// </summary>
	public virtual ConditionAction CheckConditions(IOperatorProperty iOP, MTime pos, IConditionEnvironment env)
	{
        List<CXMLOperatorEditorConditionDescription> list = _conditions;
        if (list != null && list.Count != 0)
        {
          foreach (CXMLOperatorEditorConditionDescription condition in _conditions)
          {
            ConditionAction result;
            if ((result = condition.Check(iOP, pos, env)) != ConditionAction.None)
            {
              return result;
            }
          }
          return ConditionAction.None;
        }
        return ConditionAction.None;
	}

	public bool IsValid
	{
		get
		{
			return _valid;
		}
	}

};
