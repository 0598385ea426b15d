/*
 * Record that links a disc name to a preset id and a transformer name; the preset id and
 * transformer name are fixed at construction, and the disc name can be replaced later.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class SavedDiscName
    {
        private Int32 _presetID;
        private String _transformerName;
        private String _discName;

        public Int32 PresetID
        {
            get
            {
                return _presetID;
            }
        }

        public String TransformerName
        {
            get
            {
                return _transformerName;
            }
        }

        public String DiscName
        {
            get
            {
                return _discName;
            }
            // Unlike the constructor, this setter accepts null.
            set
            {
                _discName = value;
            }
        }

        /// <summary>
        /// A null transformerName or discName throws InvalidOperationException and nothing is
        /// stored; empty strings are accepted, and presetID is never checked.
        /// </summary>
        public SavedDiscName(Int32 presetID, String transformerName, String discName)
        {
            if (transformerName != null && discName != null)
            {
                _presetID = presetID;
                _transformerName = transformerName;
                _discName = discName;
            }
            else
                throw new InvalidOperationException("Parameter cannot be null");
        }
    }
}
