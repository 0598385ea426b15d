/*
 * Builds the description of one editor control from an XML element and then answers queries about
 * it. The constructor reads the required attributes in a fixed order: name, type and parameter
 * IDs. If one is missing or bad, it logs a debug message and returns with the object left invalid.
 * It then reads the optional condition IDs, description and lock ID, and copies every attribute,
 * translated, into the map that GetAttribute reads. CheckConditions evaluates the shared condition
 * objects the control refers to. TranslateValue reads the enum attributes through GetAttribute to
 * turn a parameter value into display text.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Xml;

// Parser for XML operator control description
class CXMLOperatorEditorControlDescription : IOperatorEditorControlDescription
{
	/// <summary>
	/// Display name after TranslateXMLTag with the given localization.
	/// </summary>
	private string name_;
	private string description_;
	/// <summary>
	/// Stays e_unknown_control_type when the type string matches none of the known names; an
	/// unknown type does not make the control invalid.
	/// </summary>
	private ControlType control_type_;
    /// <summary>
    /// Parameter IDs parsed from the semicolon-separated IDs attribute; when the control is valid
    /// this list holds at least one ID.
    /// </summary>
    private List<int> _parameterIDs;
	/// <summary>
	/// Every attribute of the element keyed by its name, each value passed through TranslateXMLTag;
	/// filled only on the path that ends valid.
	/// </summary>
	private Dictionary<string, string> _attributes;
	/// <summary>
	/// Becomes true only as the last step of the constructor, after every required check has
	/// passed.
	/// </summary>
	private bool _valid;

    /// <summary>
    /// Stays null when there is no condition-ID attribute or it fails to parse. Otherwise it holds
    /// references taken from the shared conditions map, in attribute order.
    /// </summary>
    private List<CXMLOperatorEditorConditionDescription> _conditions;
    /// <summary>
    /// Int32.MinValue means there is no lock attribute or it did not parse.
    /// </summary>
    private Int32 _lockID;

    /// <summary>
    /// The conditions map resolves condition IDs to condition objects that were already parsed;
    /// descriptionPath appears only in the debug messages.
    /// </summary>
    public CXMLOperatorEditorControlDescription(XmlElement group,
                                       Dictionary<int, CXMLOperatorEditorConditionDescription> conditions,
                                       string descriptionPath,
                                       CXMLOperatorLocalization localization)
	{
	 // Set first, so every early return below leaves IsValid false.
	 _valid     = false;

		if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_Name))
		{
			ResDebug.wPrintf(201u, 21u,
				"*** " + "CXMLOperatorEditorControlDescription::CXMLOperatorEditorControlDescription" + " " + descriptionPath + " No control name." + "\n");
			return;
		}

        string rawName = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_Name);
        name_ = rawName;
        name_ = CXMLOperatorTypeDescription.TranslateXMLTag(rawName, localization);

        if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_Type))
        {
			ResDebug.wPrintf(201u, 21u,
				"*** " + "CXMLOperatorEditorControlDescription::CXMLOperatorEditorControlDescription" + " " + descriptionPath + " No control type." + "\n");
			return;
		}

        string typeName = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Type);

        // The enum string lists the accepted type names separated by ';', and a name's position
        // selects the ControlType. The comparisons are exact and case sensitive, so the order of
        // this chain must match the order of the names: a type equal to typeNames[2] gives a
        // slider.
        string[] typeNames = OperatorXMLTags.UIDesc_Editor_Control_TypeEnum.Split(';');
		control_type_ = ControlType.e_unknown_control_type;
			
        if(typeName == typeNames[0])
        {
            control_type_ = ControlType.e_toggle_button_control;
        }
		else if (typeName == typeNames[1])
		{
			control_type_ = ControlType.e_push_button_control;
		}
		else if (typeName == typeNames[2])
		{
			control_type_ = ControlType.e_slider_control;
		}
		else if (typeName == typeNames[3])
		{
			control_type_ = ControlType.e_slider_edit_control;
		}
		else if (typeName == typeNames[4])
		{
			control_type_ = ControlType.e_edit_control;
		}
		else if (typeName == typeNames[5])
		{
			control_type_ = ControlType.e_static_control;
		}
		else if (typeName == typeNames[6])
		{
			control_type_ = ControlType.e_combo_control;
		}
		else if (typeName == typeNames[7])
		{
			control_type_ = ControlType.e_list_control;
		}
		else if (typeName == typeNames[8])
		{
			control_type_ = ControlType.e_name_value_control;
		}
        else if (typeName == typeNames[9])
        {
            control_type_ = ControlType.e_calculated_control;
        }
        else if (typeName == typeNames[10])
        {
            control_type_ = ControlType.e_progress_bar_control;
        }

        if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_IDs))
        {
			ResDebug.wPrintf(201u, 21u,
				"*** " + "CXMLOperatorEditorControlDescription::CXMLOperatorEditorControlDescription" + " " + descriptionPath + " No control parameter IDs." + "\n");
			return;
		}

        char[] separator = new char[] { ';' };
        string[] strParams = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_IDs).Split(separator);

        _parameterIDs = new List<int>();
        // ParseIntList fills _parameterIDs and reports whether parsing succeeded; a failure makes
        // the whole control invalid.
        if (!Module1.ParseIntList(_parameterIDs, group, OperatorXMLTags.UIDesc_Editor_Control_IDs))
        {
			ResDebug.wPrintf(201u, 21u,
				"*** " + "CXMLOperatorEditorControlDescription::CXMLOperatorEditorControlDescription" + " " + descriptionPath + " Invalid control parameter ID." + "\n");
			GC.KeepAlive(this);
			return;
		}

        // An attribute that is present but yields no IDs is rejected as well.
        if (_parameterIDs.Count == 0)
        {
			ResDebug.wPrintf(201u, 21u,
				"*** " + "CXMLOperatorEditorControlDescription::CXMLOperatorEditorControlDescription" + " " + descriptionPath + " Empty parameter IDs." + "\n");
			GC.KeepAlive(this);
			return;
        }

        // Condition IDs are optional. IDs that are not in the map are skipped, and a duplicate ID
        // adds the same condition twice.
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_ConditionIDs))
        {
            List<int> ids = new List<int>();
            if (Module1.ParseIntList(ids, group, OperatorXMLTags.UIDesc_Editor_Control_ConditionIDs))
            {
                _conditions = new List<CXMLOperatorEditorConditionDescription>();
                foreach (int i in ids)
                {
                    if ( conditions.ContainsKey(i) ) 
                    {
                        _conditions.Add( conditions[i] );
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

        // Default for the case with no usable lock.
        _lockID = Int32.MinValue;
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_Lock))
        {
            Int32 lockID = 0;
            if (Module1.ParseInt(ref lockID, group, OperatorXMLTags.UIDesc_Editor_Control_Lock))
            {
                _lockID = lockID;
            }
        }

        // The map also holds the attributes already read above, such as name and type, in
        // translated form.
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

	public virtual ControlType Type { get { return control_type_; } }

	public virtual System.Collections.Generic.IList<int> ParameterIDs
	{
		// The wrapper keeps callers from changing the list.
		get { return _parameterIDs.AsReadOnly(); }
	}

	public virtual int LockID { get { return _lockID; } }

    /// <summary>
    /// Returns an empty string when the control is invalid or the key is absent, so callers cannot
    /// tell a missing attribute from an empty one.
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
	/// Works in two passes. Non-key conditions run first, and the first result other than None is
	/// returned at once. Key conditions then act together: every one must give a result other than
	/// None, and the result of the last one is returned. For example, key conditions giving X and
	/// then Y return Y, while X and then None return None. With no key conditions the result is
	/// None.
	/// </summary>
	public virtual ConditionAction CheckConditions(IOperatorProperty iOP, MTime pos, IConditionEnvironment env)
	{
        ConditionAction condActionToReturn = ConditionAction.None;

        List<CXMLOperatorEditorConditionDescription> list = _conditions;
        if (list != null && list.Count != 0)
        {
          // first call condition that are not key conditions
          foreach (CXMLOperatorEditorConditionDescription condition in _conditions)
          {
            if (!condition.IsKeyCondition)
            {
              condActionToReturn = condition.Check(iOP, pos, env);
              if (condActionToReturn != ConditionAction.None)
              {
                return condActionToReturn;
              }
            }
          }

          // then key conditions
          foreach (CXMLOperatorEditorConditionDescription condition in _conditions)
          {
            if (condition.IsKeyCondition)
            {
              condActionToReturn = condition.Check(iOP, pos, env);
              if (condActionToReturn == ConditionAction.None)
              {
                return ConditionAction.None;
              }
            }
          }
          return condActionToReturn;
        }
        return ConditionAction.None;
	}

	/// <summary>
	/// The text a control shows for a value: an enum control (EnumString) the item the value
	/// selects, through EnumValues when the control maps its items, else by position; any other
	/// control the value itself.
	/// </summary>
	public virtual string TranslateValue(ParameterValue value)
	{
		if (!_valid || value == null)
		{
			return "";
		}
		int number;
		// The value is truncated toward zero for the enum lookup, so 2.9 becomes 2 and -1.5
		// becomes -1. Without EnumString the full double is formatted instead.
		if (value is TypedParameterValue<double>)
		{
			double d = ((TypedParameterValue<double>)value).Value;
			number = (int)d;
			if (GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumString) == "")
			{
				return XmlConvert.ToString(d);
			}
		}
		else if (value is TypedParameterValue<int>)
		{
			number = ((TypedParameterValue<int>)value).Value;
		}
		else if (value is TypedParameterValue<string>)
		{
			return ((TypedParameterValue<string>)value).Value;
		}
		else if (value is TypedParameterValue<bool>)
		{
			return XmlConvert.ToString(((TypedParameterValue<bool>)value).Value);
		}
		else
		{
			return value.ToString();
		}
		string items = GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumString);
		if (items == "")
		{
			return XmlConvert.ToString(number);
		}
		string[] arrayItems = items.Split(';');
		int index = number;
		// EnumValues lists numbers in the same order as the items, and the first entry equal to
		// the value picks the item; entries that do not parse are skipped. For "Low;Mid;High" with
		// "10;20;30", 20 gives "Mid" and 25 gives "25". Without a mapping, 2 gives "High" and 5
		// gives "5".
		string mapping = GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumValues);
		if (mapping != "")
		{
			index = -1;
			string[] values = mapping.Split(';');
			for (int i = 0; i < values.Length; i++)
			{
				int v;
				if (int.TryParse(values[i].Trim(), out v) && v == number)
				{
					index = i;
					break;
				}
			}
		}
		// Covers both a value that no mapping entry matches and a position beyond the item list.
		if (index < 0 || index >= arrayItems.Length)
		{
			return XmlConvert.ToString(number);
		}
		return arrayItems[index];
	}

	public bool IsValid
	{
		get
		{
			return _valid;
		}
	}


};
