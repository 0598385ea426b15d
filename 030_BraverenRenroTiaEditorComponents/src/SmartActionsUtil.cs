/*
 * Describes the ribbon actions of the smart editors. SmartToolAction bundles an output action with
 * its label, tooltip and the integer form of a ribbon id. SmartActionsUtil builds one shared list
 * of three such entries, for preview, editor and export, from localized strings that are resolved
 * once when the class is first initialized.
 */
using Braveren.LocalizationTools;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Smart
{

    /// <summary>
    /// Data class representing an action associated with a ribbon button, e.g. Preview or Export.
    /// </summary>
    public class SmartToolAction
    {
        /// <summary>
        /// Which output action the ribbon button triggers.
        /// </summary>
        public OutAction Action;
        public string Label;
        public string ToolTip;
        /// <summary>
        /// Holds the integer value of a SmartRibbonIds member, which is how the shared list fills
        /// it.
        /// </summary>
        public int Id;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="action">Atom type.</param>
        /// <param name="label">Command label.</param>
        /// <param name="toolTip">Command tool tip.</param>
        /// <param name="id">Unique identifier.</param>
        public SmartToolAction(OutAction action,
          string label,
          string toolTip,
          int id)
        {
            Action = action;
            Label = label;
            ToolTip = toolTip;
            Id = id;
        }
    }

    /// <summary>
    /// Static field initializers run in textual order, so these localized strings must stay
    /// declared above SmartToolActions; otherwise the list would be built with null labels and
    /// tooltips. The list is a public mutable static field, so any change to it is seen by every
    /// user.
    /// </summary>
    public static class SmartActionsUtil
    {
        #region constants
        // Labels and tooltips
        private static readonly string PreviewToolActionLabel = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.PreviewToolActionLabel");

        /// <summary>
        /// Resolved once per process, so a later language change does not update these texts.
        /// </summary>
        private static readonly string PreviewToolActionToolTip = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.PreviewToolActionToolTip");

        private static readonly string EditorToolActionLabel = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.EditorToolActionLabel");

        private static readonly string EditorToolActionToolTip = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.EditorToolActionToolTip");

        private static readonly string ExportToolActionLabel = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.ExportToolActionLabel");

        private static readonly string ExportToolActionToolTip = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.ExportToolActionToolTip");
    #endregion

        // Atom Tool Actions (Monitor, Editor, Export)
        public static List<SmartToolAction> SmartToolActions = new List<SmartToolAction>
    {
      new SmartToolAction(OutAction.Preview,
        PreviewToolActionLabel,
        PreviewToolActionToolTip,
        (int) SmartRibbonIds.Preview),
      new SmartToolAction(OutAction.Editor,
        EditorToolActionLabel,
        EditorToolActionToolTip,
        (int) SmartRibbonIds.Editor),
      new SmartToolAction(OutAction.Export,
        ExportToolActionLabel,
        ExportToolActionToolTip,
        (int) SmartRibbonIds.Export)
    };
  }
}
