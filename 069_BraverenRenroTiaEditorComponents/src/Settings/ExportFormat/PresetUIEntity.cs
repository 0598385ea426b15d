/*
 * Wraps a required IOperatorPreset for display lists; Name and ToString read PresetName on each
 * call, and ToString falls back to the type name when PresetName is null or empty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public class PresetUIEntity
    {
        IOperatorPreset _preset;
        public PresetUIEntity(IOperatorPreset preset)
        {
            // A null preset is refused here, so the members below can use _preset without checks.
            if (preset == null)
            {
                throw new System.InvalidOperationException("Preset is null");
            }
            _preset = preset;
        }

        public IOperatorPreset OperatorPreset
        {
            get
            {
                return _preset;
            }
        }

        public string Name
        {
            get
            {
                return _preset.PresetName;
            }
        }

        public override string ToString()
        {
            string value = _preset.PresetName;
            if (!string.IsNullOrEmpty(value))
                return value;
            else
                return base.ToString();
        }
    }
}
