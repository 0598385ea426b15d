/*
 * Holds one fill setting as an optional FillColor, an optional FillClip and a FillSpreadTypes
 * value. ValuePropertyFill compares two of these part by part and uses HasColor and HasClip to
 * decide when a deeper compare is needed.
 */
using System;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [Serializable]
    public class Fill
    {
        public Fill() { }

        /// <summary>
        /// Only the references are copied, so the new Fill shares the same FillColor and FillClip
        /// instances as other and edits made through either show in both. other must not be null.
        /// </summary>
        public Fill(Fill other)
        {
            FillColor = other.FillColor;
            FillSpreadTypes = other.FillSpreadTypes;
            FillClip = other.FillClip;
        }

        public bool HasColor
        {
            get
            {
                return _color != null;
            }
        }

        public FillColor FillColor
        {
            get
            {
                return _color;
            }

            set
            {
                _color = value;
            }
        }

        public FillSpreadTypes FillSpreadTypes
        {
            get
            {
                return _types;
            }

            set
            {
                _types = value;
            }
        }

        public bool HasClip
        {
            get
            {
                return _clip != null;
            }
        }

        public FillClip FillClip
        {
            get
            {
                return _clip;
            }

            set
            {
                _clip = value;
            }
        }

        private FillColor _color;
        private FillClip _clip;
        /// <summary>
        /// A new Fill has no colour and no clip, and spreads as one overall fill.
        /// </summary>
        private FillSpreadTypes _types = FillSpreadTypes.None;
    }
}
