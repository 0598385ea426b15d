/*
 * Immutable pairing of a PreProcessingType with a display name; ToString returns the name so lists
 * show it, and falls back to the type name when the name is null or empty.
 */
using System.Diagnostics.CodeAnalysis;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public class PreProcessingUIEntity
    {
        private readonly PreProcessingType _type;
        private readonly string _name;
        public PreProcessingUIEntity(PreProcessingType type, string name)
        {
            _type = type;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public PreProcessingType PreProcessingType
        {
            get { return _type; }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(_name))
                return _name;
            else
                return base.ToString();
        }
    }
}
