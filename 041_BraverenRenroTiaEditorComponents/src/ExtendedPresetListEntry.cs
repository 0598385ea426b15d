/*
 * Holds a preset's name, its group name and an optional IOperatorPreset object together, with the
 * name alone as the entry's text form.
 */
using System;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ExtendedPresetListEntry
    {
        public ExtendedPresetListEntry(string presetName, string groupName, IOperatorPreset iOP)
        {
            PresetName = presetName;
            PresetGroupName = groupName;
            Preset = iOP;
        }
        /// <summary>
        /// A preset known by its name only (no group, no preset object).
        /// </summary>
        public ExtendedPresetListEntry(string presetName) : this(presetName, "", null)
        {
        }
        public string PresetName { get; set; }
        /// <summary>
        /// Group and preset never appear when the entry is formatted as text, and a null name
        /// yields null here.
        /// </summary>
        public override string ToString() { return PresetName; }
        public String PresetGroupName { get; set; }
        public IOperatorPreset Preset { get; set; }
    }
}
