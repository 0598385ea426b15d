/*
 * Builds an editor group from an XML element that holds nested editor elements. The constructor
 * reads the group's name, initial state, usage, condition IDs, description and path-group IDs from
 * attributes. It then passes the child nodes, with the same condition and path-group maps, to
 * Module1.ParseElements to build the members. The group ends invalid when the element has no child
 * nodes, has no name, or yields no elements. CheckConditions returns the first action other than
 * None among the group's conditions, and GetAttribute serves translated attribute values once the
 * group is valid.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Xml;

// Parser for XML operator group description
class CXMLOperatorEditorGroupDescription : IOperatorEditorGroupDescription
{
	private string                                      _name;
	private string                                      _description;
	/// <summary>
	/// Defaults to "Parameter" when the attribute is absent or empty.
	/// </summary>
	private string                                      _usage;
	/// <summary>
	/// Expanded unless the attribute equals the second name in InitStateEnum; the first name and
	/// any unknown value both keep Expanded.
	/// </summary>
	private GroupInitialState                           _initialState;
	private List<IOperatorEditorElement>                _elements;
	private Dictionary<string, string>                  _attributes;
	private bool                                        _valid;

	private List<CXMLOperatorEditorConditionDescription> _conditions;
	/// <summary>
	/// Path-group objects looked up in the shared map; always a list, empty when there is no
	/// attribute.
	/// </summary>
	private List<IOperatorEditorPathGroupDescription>    _pathGroups;


    public CXMLOperatorEditorGroupDescription(XmlElement group, Dictionary<int, CXMLOperatorEditorConditionDescription> conditions, Dictionary<int, CXMLOperatorEditorPathGroupDescription> pathGroups, string descriptionPath, CXMLOperatorLocalization localization)
    {
      _valid     = false;

        // ChildNodes counts every node, including text and comments, so this rejects only an
        // element with nothing inside. A later check covers groups whose children produce no
        // elements.
        if (group.ChildNodes.Count == 0)
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorGroupDescription::CXMLOperatorEditorGroupDescription" + " " + descriptionPath + " Empty group." + "\n");
            return;
        }

        if (!group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_Name))
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorGroupDescription::CXMLOperatorEditorGroupDescription" + " " + descriptionPath + " No group name." + "\n");
            return;
        }

        string rawName = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_Name);
        _name = rawName;
        _name = CXMLOperatorTypeDescription.TranslateXMLTag(rawName, localization);

        _initialState = GroupInitialState.Expanded;
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_InitState))
        {
            string initStateName = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_InitState);
            string[] initStateNames = OperatorXMLTags.UIDesc_Editor_Group_InitStateEnum.Split(';');
            if (initStateName == initStateNames[1])
            {
                _initialState = GroupInitialState.Collapsed;
            }
        }

        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_Usage))
        {
            _usage = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_Usage);
        }
        if (string.IsNullOrEmpty(_usage))
        {
            _usage = "Parameter";
        }

        // As with controls, IDs missing from the map are skipped, and a failed parse leaves
        // _conditions null, so CheckConditions returns None.
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_ConditionIDs))
        {
            List<int> ids = new List<int>();
            if (Module1.ParseIntList(ids, group, OperatorXMLTags.UIDesc_Editor_Group_ConditionIDs))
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
            string desc = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_Description);
            _description = desc;
            _description = CXMLOperatorTypeDescription.TranslateXMLTag(desc, localization);
        }

        _pathGroups = new List<IOperatorEditorPathGroupDescription>();
        if (group.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_PathGroups))
        {
            string pathGroupIDs = group.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_PathGroups);
            string[] array = pathGroupIDs.Split(';');
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    // Unlike the condition IDs, each piece goes through Convert.ToInt32, so a
                    // piece that is not a number throws instead of being skipped; "3;7" gives IDs
                    // 3 and 7.
                    int pathGroupID = Convert.ToInt32(array[i]);
                    if (pathGroups.ContainsKey(pathGroupID))
                    {
                       _pathGroups.Add(pathGroups[pathGroupID]);
                    }
                }
            }
        }

		var elements = new List<IOperatorEditorElement>();

		// The field and the local name the same list object, which ParseElements fills, so the
		// count check below sees the parsed elements.
		_elements = elements;

        Module1.ParseElements(group.ChildNodes, descriptionPath, elements, conditions, pathGroups, localization);

        if (_elements.Count == 0)
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorGroupDescription::CXMLOperatorEditorGroupDescription" + " " + descriptionPath + " Empty group." + "\n");
            GC.KeepAlive(this);
            return;
        }

        // Reached only when the group has a name and at least one element.
        _attributes = new Dictionary<string, string>();
        foreach (XmlNode node in group.Attributes)
        {
            _attributes[node.Name] = CXMLOperatorTypeDescription.TranslateXMLTag(node.Value, localization);
        }

        _valid     = true;
        GC.KeepAlive(this);
    }

	public virtual string name { get { return _name; } }

	public virtual string description { get { return _description; } }

	public virtual GroupInitialState InitialState { get { return _initialState; } }

	public virtual System.Collections.Generic.IList<IOperatorEditorElement> Elements
	{
		get { return _elements.AsReadOnly(); }
	}

	public virtual System.Collections.Generic.IList<IOperatorEditorPathGroupDescription> PathGroups
	{
		get { return _pathGroups.AsReadOnly(); }
	}

	public virtual string usage { get { return _usage; } }

	/// <summary>
	/// Returns the first result other than None in list order. There is no split into key and
	/// non-key conditions here, unlike the control version.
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

	/// <summary>
	/// Returns string.Empty when the group is invalid or the key is absent.
	/// </summary>
	public virtual string GetAttribute(string key)
	{
		if (!_valid) 
        {
            return string.Empty;
        }

        if (!_attributes.ContainsKey(key))
        {
            return string.Empty;
        }

        return _attributes[key];
	}

	public bool IsValid
	{
		get
		{
			return _valid;
		}
	}

};
