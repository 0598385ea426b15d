using System.Collections.Generic;
using System.Xml;
using Braveren.TaltaNia;

internal partial class Module1
{
  /// <summary>
  /// Appends groups, controls and tools in document order. Elements with any other tag and nodes
  /// that are not elements, such as comments, are skipped, and descriptions that report themselves
  /// as invalid are dropped without any error.
  /// </summary>
  internal static void ParseElements(
    XmlNodeList nodes,
    string xmlname,
    IList<IOperatorEditorElement> elements,
    Dictionary<int, CXMLOperatorEditorConditionDescription> conditions,
    Dictionary<int, CXMLOperatorEditorPathGroupDescription> pathGroups,
    CXMLOperatorLocalization localizer)
  {
    foreach (XmlNode child in nodes)
    {
      XmlElement node = child as XmlElement;
      if (node == null)
        continue;
      if (node.Name == OperatorXMLTags.UIDesc_Editor_GroupName)
      {
        // Only groups receive the path groups. Controls and tools get the conditions alone.
        CXMLOperatorEditorGroupDescription editorGroupDescription = new CXMLOperatorEditorGroupDescription(node, conditions, pathGroups, xmlname, localizer);
        if (editorGroupDescription.IsValid)
          elements.Add((IOperatorEditorElement) editorGroupDescription);
      }
      else if (node.Name == OperatorXMLTags.UIDesc_Editor_ControlName)
      {
        CXMLOperatorEditorControlDescription editorControlDescription = new CXMLOperatorEditorControlDescription(node, conditions, xmlname, localizer);
        if (editorControlDescription.IsValid)
          elements.Add((IOperatorEditorElement) editorControlDescription);
      }
      else if (node.Name == OperatorXMLTags.UIDesc_Editor_ToolsName)
      {
        CXMLOperatorEditorToolsDescription editorToolsDescription = new CXMLOperatorEditorToolsDescription(node, conditions, xmlname, localizer);
        if (editorToolsDescription.IsValid)
          elements.Add((IOperatorEditorElement) editorToolsDescription);
      }
    }
  }
}
