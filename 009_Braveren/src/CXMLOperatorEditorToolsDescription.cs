/*
 * Builds the Tools section of an operator editor from an XML element. The section gets a fixed
 * name, optional condition IDs and an optional description. Each child element with the tool tag
 * name becomes a CXMLOperatorEditorToolDescription, and only valid tools are kept as elements. The
 * section is invalid when the element has no child nodes or yields no valid tool. CheckConditions
 * returns the first action other than None among the section's own conditions. The section has no
 * attribute map.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Xml;

// Parser for XML operator tool section description
class CXMLOperatorEditorToolsDescription : IOperatorEditorToolsDescription
{
	private string                                      _name;
	private string                                      _description;
	/// <summary>
	/// Holds only tools that passed their own validity check.
	/// </summary>
	private List<IOperatorEditorElement>                _elements;
	private bool                                        _valid;

	private List<CXMLOperatorEditorConditionDescription> _conditions;

    public CXMLOperatorEditorToolsDescription(XmlElement tools, Dictionary<int, CXMLOperatorEditorConditionDescription> conditions, string descriptionPath, CXMLOperatorLocalization localization)
    {
      // Set first, so both early returns leave the section invalid.
      _valid    = false;

        if (tools.ChildNodes.Count == 0)
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolsDescription::CXMLOperatorEditorToolsDescription" + " " + descriptionPath + " Empty Tools section." + "\n");
            return;
        }

        // The name is fixed, not read from the XML and not translated.
        _name = "Tools";

        // The section uses the group condition-ID attribute key; IDs missing from the map are
        // skipped.
        if (tools.HasAttribute(OperatorXMLTags.UIDesc_Editor_Group_ConditionIDs))
        {
            List<int> ids = new List<int>();
            if (Module1.ParseIntList(ids, tools, OperatorXMLTags.UIDesc_Editor_Group_ConditionIDs))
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

        if (tools.HasAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description))
        {
            string desc = tools.GetAttribute(OperatorXMLTags.UIDesc_Editor_Group_Description);
            _description = desc;
            _description = CXMLOperatorTypeDescription.TranslateXMLTag(desc, localization);
        }

		_elements = new List<IOperatorEditorElement>();

        // Child nodes that are not elements, such as comments or text, are skipped. Elements with
        // other names are ignored, and invalid tools are dropped.
        foreach (XmlNode node in tools.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if(element != null && element.Name == OperatorXMLTags.UIDesc_Editor_ToolName)
            {
                // Each tool receives the same conditions map, so tools and section can refer to
                // the same condition objects.
                var tool = new CXMLOperatorEditorToolDescription(element, conditions, descriptionPath, localization);
                if (tool.IsValid)
                {
                    _elements.Add(tool);
                }
            }
        }

        // A section whose children are all non-tool nodes or invalid tools ends here, invalid.
        if (_elements.Count == 0)
        {
            ResDebug.wPrintf(201u, 21u, "*** " + "CXMLOperatorEditorToolsDescription::CXMLOperatorEditorToolsDescription" + " " + descriptionPath + " Empty group." + "\n");
            GC.KeepAlive(this);
            return;
        }

        _valid     = true;
        GC.KeepAlive(this);
    }

	public virtual string name { get { return _name; } }

	public virtual string description { get { return _description; } }

	/// <summary>
	/// Returns the first result other than None in list order, or None when the section has no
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

	/// <summary>
	/// A read-only wrapper over the valid tools, in document order.
	/// </summary>
	public virtual System.Collections.Generic.IList<IOperatorEditorElement> Elements
	{
		get { return _elements.AsReadOnly(); }
	}

	public bool IsValid
	{
		get
		{
			return _valid;
		}
	}

};
