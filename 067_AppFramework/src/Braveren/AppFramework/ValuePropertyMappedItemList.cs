using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// An item list whose items stand for values of their own: Mapping[i] is the value of item i,
    /// and MappedSelectedItem reads and sets the selection by that value. Without a mapping an
    /// item's value is its index.
    /// </summary>
    [Serializable]
    public class ValuePropertyMappedItemList : ValuePropertyItemList
    {
        private readonly List<string> _toolTips = new List<string>();
        private int[] _mapping;
        private int _defaultItem;

        public ValuePropertyMappedItemList(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : base(id, name, hint, visible, enabled, selected, customizedControlType, change)
        {
        }

        public int[] Mapping
        {
            get { return _mapping; }
            set { _mapping = value; }
        }

        /// <summary>
        /// The value of the selected item; setting a value no item stands for selects nothing (-1).
        /// </summary>
        public int MappedSelectedItem
        {
            get
            {
                if (_mapping == null)
                {
                    return SelectedItem;
                }
                return SelectedItem >= 0 && SelectedItem < _mapping.Length ? _mapping[SelectedItem] : -1;
            }
            set
            {
                SelectedItem = _mapping == null ? value : Array.IndexOf(_mapping, value);
            }
        }

        /// <summary>
        /// The value the list is reset to.
        /// </summary>
        public int DefaultItem
        {
            get { return _defaultItem; }
            set { _defaultItem = value; }
        }

        /// <summary>Whether the list shows the recently chosen items first.</summary>
        public bool IsNeedRecentItems { get; set; }

        /// <summary>Whether a stereo value replaces the mapped value.</summary>
        public bool ReplaceStereoValue { get; set; }

        public List<string> ToolTips
        {
            get { return _toolTips; }
        }

        public void AddToolTip(string toolTip)
        {
            _toolTips.Add(toolTip);
        }

        public override void ResetValueToDefault()
        {
            MappedSelectedItem = _defaultItem;
        }
    }
}
