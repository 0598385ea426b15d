using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The colours picked for a selective colour effect, as the effect's binary parameter;
    /// NumberOfVectors tells which of the effect's pickers it is.
    /// </summary>
    [Serializable]
    public class ValuePropertySelectiveColor : ValuePropertyBinary
    {
        private readonly int _numberOfVectors;
        private readonly bool _isNeedRecentItems;

        public ValuePropertySelectiveColor(string id, string name, string hint, byte[] defaultValue, bool visible, bool enabled, bool selected, bool readOnly,
            string CustomizedControlType, ChangeEventHandler change, int numberOfVectors, bool isNeedRecentItems)
            : base(id, name, hint, defaultValue, visible, enabled, selected, readOnly, CustomizedControlType, change)
        {
            _numberOfVectors = numberOfVectors;
            _isNeedRecentItems = isNeedRecentItems;
        }

        public int NumberOfVectors
        {
            get { return _numberOfVectors; }
        }

        /// <summary>Whether the picker offers the recently picked colours.</summary>
        public bool IsNeedRecentItems
        {
            get { return _isNeedRecentItems; }
        }

        /// <summary>The margin of the picker, as "left,top,right,bottom".</summary>
        public string SelectiveColorPickerMargin { get; set; }
    }
}
