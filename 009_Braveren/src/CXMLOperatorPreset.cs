/*
 * Builds an operator preset from an XML element, or from an engine XML object converted to a
 * document, by reading its attributes into fields. Display strings are translated through an
 * optional localization table. Environment conditions are attached from a dictionary the caller
 * supplies. A private copy of the element is kept as the preset's own document. Every constructor
 * funnels into the element-based ParsePreset, and the pointer path leaves the preset invalid when
 * no document element comes back. After parsing, GetParameterValue queries the stored copy and
 * CheckConditions runs the collected conditions in order. IsValid becomes true only when parsing
 * reaches its end with a name attribute present.
 */
using Braveren.TaltaNia;
using System.Xml;
using System.Collections.Generic;
using System;
using Braveren.AppFramework;

internal partial class CXMLOperatorPreset : IOperatorPreset
{
   private bool _valid = false;
   private int _ID;
   private string _name;
   private string _aspectMask;
   private string _hostMask;
   private string _timecodeMask;
   private int _editable;
   private string _description;
   private XmlDocument _doc;

   /// <summary>
   /// False for a failed or incomplete parse; the parse then stops early and leaves later fields at
   /// their defaults.
   /// </summary>
   public bool IsValid => _valid;

   public unsafe CXMLOperatorPreset(vfcore.CXMLObject* pObj, int DefaultPresetID, string xmlFilename,
      CXMLOperatorLocalization localization)
   {
      ParsePreset(pObj, DefaultPresetID, xmlFilename, localization);
   }

   /// <summary>
   /// Only this overload can attach conditions. The others pass a null dictionary, so their
   /// condition list ends up empty for named presets.
   /// </summary>
   public CXMLOperatorPreset(XmlElement presetNode, int DefaultPresetID, string xmlFilename,
      CXMLOperatorLocalization localization,
      Dictionary<int, CXMLOperatorEditorConditionDescription> envCond)
   {
      ParsePreset(presetNode, DefaultPresetID, xmlFilename, localization, envCond);
   }

   public CXMLOperatorPreset(XmlElement presetNode, int DefaultPresetID, string xmlFilename,
      CXMLOperatorLocalization localization)
   {
      ParsePreset(presetNode, DefaultPresetID, xmlFilename, localization, null);
   }

   /// <summary>
   /// Without localization, names, groups and descriptions are passed to translation with a null
   /// table.
   /// </summary>
   public CXMLOperatorPreset(XmlElement presetNode, int DefaultPresetID, string xmlFilename)
   {
      ParsePreset(presetNode, DefaultPresetID, xmlFilename, null, null);
   }

   /// <summary>
   /// The preset the engine's XML object describes; invalid when the object holds no document.
   /// </summary>
   private unsafe void ParsePreset(vfcore.CXMLObject* pObj, int DefaultPresetID, string xmlFilename,
      CXMLOperatorLocalization localization)
   {
      XmlDocument doc = CXMLOperatorRecordParser.GetXmlDocument(pObj);
      if (doc == null || doc.DocumentElement == null)
      {
         _valid = false;
         return;
      }
      // Localization is passed on but the condition dictionary is not, so presets built from
      // engine objects carry no conditions.
      ParsePreset(doc.DocumentElement, DefaultPresetID, xmlFilename, localization, null);
   }

   /// <summary>
   /// Returns the value attribute of the root's child whose id attribute equals parameterId.
   /// Children with the parameter node name are tried first, then children with the value node
   /// name. The result is null when no document was stored, for example after a failed parse, or
   /// when neither lookup matches. With parameterId 7, the first query selects a parameter child
   /// whose id attribute is 7.
   /// </summary>
   public virtual string GetParameterValue(int parameterId)
   {
      XmlNode node = null;
      string value = null;
      if (_doc != null)
      {
         // The path is absolute, so it is resolved from the root of the copied preset document
         // rather than from the context node.
         string xpath = string.Format("/{0}/{1}[@id={2}]", OperatorXMLTags.UIDesc_Preset_NodeName,
            OperatorXMLTags.UIDesc_Preset_Parameter_NodeName, parameterId);
         node = _doc.DocumentElement.SelectSingleNode(xpath);
         if (node == null)
         {
            // Fallback lookup under the alternative child name, with the same id filter.
            xpath = string.Format("/{0}/{1}[@id={2}]", OperatorXMLTags.UIDesc_Preset_NodeName,
               OperatorXMLTags.UIDesc_Preset_Value_NodeName, parameterId);
            node = _doc.DocumentElement.SelectSingleNode(xpath);
         }
         if (node != null)
         {
            value = node.Attributes[OperatorXMLTags.UIDesc_Preset_Parameter_Value].Value;
         }
      }
      return value;
   }

   public virtual string PresetName
   {
      get
      {
         return _name;
      }
   }

   public virtual int PresetID
   {
      get
      {
         return _ID;
      }
   }

   public virtual string PresetAspectMask
   {
      get
      {
         return _aspectMask;
      }
   }

   public virtual string PresetHostMask
   {
      get
      {
         return _hostMask;
      }
   }

   public virtual string PresetTimecodeMask
   {
      get
      {
         return _timecodeMask;
      }
   }
   public virtual int PresetEditable
   {
      get
      {
         return _editable;
      }
   }

   public virtual string PresetDescription
   {
      get
      {
         return _description;
      }
   }

   public virtual XmlDocument XML
   {
      get
      {
         return _doc;
      }
   }

   /// <summary>
   /// Empty string, not null, once a named preset has been parsed.
   /// </summary>
   public virtual string PiconName
   {
      get
      {
         return _PiconName;
      }
   }
   public virtual string Group
   {
      get
      {
         return _Group;
      }
   }

   /// <summary>
   /// Defaults to true; only an attribute equal to FALSE, in any letter case, turns it off.
   /// </summary>
   public virtual bool ResetToDefault
   {
      get
      {
         return _resetToDefault;
      }
   }

   public virtual int Priority
   {
      get
      {
         return _priority;
      }
   }
   public virtual string OutType
   {
      get
      {
         return _outType;
      }
   }
   public virtual bool ForceName
   {
      get
      {
         return _forceName;
      }
   }
   public virtual bool MainShow
   {
      get
      {
         return _MainShow;
      }
   }

   /// <summary>
   /// Also set for a preset whose untagged name is "default", with or without the presenter
   /// attribute.
   /// </summary>
   public bool ExclusivePresenter
   {
      get
      {
         return _ExclusivePresenter;
      }
   }
   /// <summary>
   /// Returns the first action that is not None, in the order the conditions appear in the
   /// preset's ID list. None is returned when there are no conditions or when all of them pass.
   /// </summary>
   public virtual ConditionAction CheckConditions(IOperatorProperty iOP, MTime pos, IConditionEnvironment env)
   {
      if (_conditions != null && _conditions.Count > 0)
      {
         foreach (CXMLOperatorEditorConditionDescription cond in _conditions)
         {
            // Every condition is given the same property, position and environment. Conditions
            // after the first one that reports an action are not evaluated.
            ConditionAction action = cond.Check(iOP, pos, env);
            if (action != ConditionAction.None)
            {
               return action;
            }
         }
         return ConditionAction.None;
      }
      return ConditionAction.None;
   }

   #region Implementation
   
   /// <summary>
   /// Reads the attributes in a fixed order: ID, priority, then everything that depends on a name
   /// being present. It returns early with the preset invalid when an ID or priority attribute
   /// exists but fails to parse, or when the name is missing. Fields read after the point of
   /// failure keep their defaults, and _doc stays null.
   /// </summary>
   private void ParsePreset(XmlElement presetNode, int DefaultPresetID, string xmlFilename,
      CXMLOperatorLocalization localization,
      Dictionary<int, CXMLOperatorEditorConditionDescription> envCond)
   {
      // Reset first, so every early return leaves the preset invalid.
      _valid = false;
      if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_ID))
      {
         if (!Module1.ParseInt(ref _ID, presetNode, OperatorXMLTags.UIDesc_Preset_ID))
         {
            ResDebug.wPrintf(201U, 0x15U, "*** " + "CXMLOperatorPreset::ParsePreset" + " " + xmlFilename +
               " Invalid preset ID.\n");
            GC.KeepAlive(this);
            return;
         }
      }
      else
      {
         // A preset without its own ID attribute takes the caller's default ID.
         _ID = DefaultPresetID;
      }

      if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Priority))
      {
         if (!Module1.ParseInt(ref _priority, presetNode, OperatorXMLTags.UIDesc_Preset_Priority))
         {
            // A priority that fails to parse invalidates the preset without writing a log message.
            GC.KeepAlive(this);
            return;
         }
      }
      else
      {
         // A missing priority attribute means priority 0.
         _priority = 0;
      }

      if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Name))
      {
         string name = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_Name);
         _name = name;
         // The untagged name is used only for the "default" check below, while _name receives the
         // translated form.
         string txName = CXMLOperatorTypeDescription.RemoveTranslateTag(name);
         _name = CXMLOperatorTypeDescription.TranslateXMLTag(_name, localization);

         // The list is created only for named presets, so CheckConditions sees null for presets
         // that failed before this point.
         _conditions = new List<CXMLOperatorEditorConditionDescription>();
         // Conditions are collected only when the attribute exists and the dictionary is
         // non-empty.
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Group_ConditionIDs) && envCond != null && envCond.Count > 0)
         {
            List<int> guids = new List<int>();
            if (Module1.ParseIntList(guids, presetNode, OperatorXMLTags.UIDesc_Preset_Group_ConditionIDs))
            {
               foreach (int guid in guids)
               {
                  // IDs not in the dictionary are skipped without a message. Conditions that are
                  // not environment conditions are logged and dropped, and a repeated ID adds the
                  // same condition again. With the list 3,5, where 3 is an environment condition
                  // and 5 is a parameter condition, only condition 3 is kept.
                  if (envCond.ContainsKey(guid))
                  {
                     CXMLOperatorEditorConditionDescription cond = envCond[guid];
                     if (cond.IsEnviromentCondition())
                     {
                        _conditions.Add(cond);
                     }
                     else
                     {
                        ResDebug.wPrintf(201U, 0x15U, "* " + "CXMLOperatorPreset::ParsePreset" + " " + xmlFilename +
                           " Parameter condition for preset " + _name + " -> ignored.\n");
                     }
                  }
               }
            }
         }


         _PiconName = "";
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_IconName))
         {
            _PiconName = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_IconName);
         }

         _MainShow = false;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_MainShow)
            && presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_MainShow).ToUpper() == "TRUE")
         {
            _MainShow = true;
         }

         _Group = "";
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Group))
         {
            string group = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_Group);
            if (!string.IsNullOrEmpty(group))
            {
               // Only a non-empty group is translated; an empty attribute leaves the group as an
               // empty string.
               _Group = CXMLOperatorTypeDescription.TranslateXMLTag(group, localization);
            }
         }

         _resetToDefault = true;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_ResetToDefault)
            && presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_ResetToDefault).ToUpper() == "FALSE")
         {
            _resetToDefault = false;
         }

         _ExclusivePresenter = false;
         // For example, a preset named default, whether tagged for translation or not, becomes the
         // exclusive presenter.
         if ((presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Representer) && presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_Representer).ToUpper() == "TRUE") || txName.Equals("default", StringComparison.InvariantCultureIgnoreCase))
         {
            _ExclusivePresenter = true;
         }

         // Missing aspect, host or timecode masks are logged and left as empty strings; the preset
         // can still become valid.
         _aspectMask = string.Empty;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_AspectMask))
         {
            _aspectMask = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_AspectMask);
         }
         else
         {
            ResDebug.wPrintf(201U, 0x16U, ("* " + "CXMLOperatorPreset::ParsePreset") +
                           " " + xmlFilename + " Missing preset AspectMask attribute.\n");
         }

         _hostMask = string.Empty;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_HostMask))
         {
            _hostMask = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_HostMask);
         }
         else
         {
            ResDebug.wPrintf(201U, 0x16U, ("* " + "CXMLOperatorPreset::ParsePreset") +
                           " " + xmlFilename + " Missing preset HostMask attribute.\n");
         }

         _timecodeMask = string.Empty;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_TimecodeMask))
         {
            _timecodeMask = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_TimecodeMask);
         }
         else
         {
            ResDebug.wPrintf(201U, 0x16U, ("* " + "CXMLOperatorPreset::ParsePreset") +
                           " " + xmlFilename + " Missing preset TimecodeMask attribute.\n");
         }

         _editable = 0;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Editable))
         {
            // When TryParse fails it writes 0 to the out field, so a malformed value behaves like
            // a missing one apart from the message.
            if (!int.TryParse(presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_Editable), out _editable))
            {
               ResDebug.wPrintf(201U, 0x16U, ("* " + "CXMLOperatorPreset::ParsePreset") +
                              " " + xmlFilename + " Incorrect preset Editbale attribute value.\n");
            }
         }
         else
         {
            ResDebug.wPrintf(201U, 0x16U, ("* " + "CXMLOperatorPreset::ParsePreset") +
                           " " + xmlFilename + " Missing preset Editable attribute.\n");
         }

         _description = string.Empty;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_Description))
         {
            string desc = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_Description);
            if (!string.IsNullOrEmpty(desc))
            {
               // Only a non-empty description is translated; otherwise it stays empty.
               _description = CXMLOperatorTypeDescription.TranslateXMLTag(desc, localization);
            }
         }

         _outType = "";
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_OutType))
         {
            string type = presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_OutType);
            if (!string.IsNullOrEmpty(type))
            {
               // Taken as written, without translation.
               _outType = type;
            }
         }

         _forceName = false;
         if (presetNode.HasAttribute(OperatorXMLTags.UIDesc_Preset_ForceName)
            && presetNode.GetAttribute(OperatorXMLTags.UIDesc_Preset_ForceName).ToUpper() == "TRUE")
         {
            _forceName = true;
         }

         // The copy is made after all attributes are read, so any early return leaves _doc null
         // and GetParameterValue returns null.
         _doc = new XmlDocument();
         _doc.LoadXml(presetNode.OuterXml);

         _valid = true;

         GC.KeepAlive(this);
      }
      else
      {
         // A nameless preset keeps only its ID and priority and stays invalid.
         ResDebug.wPrintf(201U, 0x15U, "*** " + "CXMLOperatorPreset::ParsePreset" + " " + xmlFilename +
                        " Missing preset Name.\n");
         GC.KeepAlive(this);
      }
   }

   private string _PiconName;
   private bool _ExclusivePresenter;
   private string _Group;
   private bool _resetToDefault;
   /// <summary>
   /// Evaluated in insertion order by CheckConditions. Null and empty are treated alike.
   /// </summary>
   private List<CXMLOperatorEditorConditionDescription> _conditions;
   private int _priority;
   private string _outType;
   private bool _forceName;
   private bool _MainShow;
   #endregion
}
