using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Interface representing presets as found in transformer description
    /// </summary>
    public interface IOperatorPreset
    {
        /// <summary>
        /// returns the parameter value of the parameter specified by the kParameter_* id
        /// </summary>
        string GetParameterValue(int parameterId);

        /// <summary>
        /// Checks the conditions between legal min/max settings and the specific parameter values.
        /// Returns the strictest result.
        /// </summary>
        ConditionAction CheckConditions(IOperatorProperty iOP, MTime pos, IConditionEnvironment env);

        /// <summary>
        /// Number of this preset
        /// </summary>
        int PresetID { get; }
        /// <summary>
        /// Preset name
        /// </summary>
        string PresetName { get; }
        /// <summary>
        /// Aspect mask for this preset
        /// </summary>
        string PresetAspectMask { get; }
        /// <summary>
        /// Host Mask for this preset
        /// </summary>
        string PresetHostMask { get; }
        /// <summary>
        /// Timecode Mask for this preset
        /// </summary>
        string PresetTimecodeMask { get; }
        /// <summary>
        /// Is the preset editable by showing or hiding the editors belonging to the preset.
        /// </summary>
        int PresetEditable { get; }
        /// <summary>
        /// Text description of this preset.
        /// </summary>
        string PresetDescription { get; }
        /// <summary>
        /// group of this preset
        /// </summary>
        string Group { get; }
        /// <summary>
        /// Use this preset to reset to a default set of parameter set. Means all other parameter get set to min/max/default.
        /// </summary>
        bool ResetToDefault { get; }
        /// <summary>
        /// The priority define whether the preset is selected.
        /// </summary>
        int Priority { get; }
        /// <summary>
        /// Returns the preset part of the xml document
        /// </summary>
        XmlDocument XML { get; }
        /// <summary>
        /// OutType, ForceName and MainShow are read straight from the preset entry.
        /// </summary>
        string OutType{ get; }
        bool ForceName { get; }
        bool MainShow { get; }
    }
}
