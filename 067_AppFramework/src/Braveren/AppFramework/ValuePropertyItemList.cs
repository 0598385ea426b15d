/*
 * Keeps a list of item texts inside its Value and, separately, the index of the chosen item in
 * SelectedItem. Only SelectedItem takes part in saving and resetting. ValueToText writes the
 * index, TextToValue parses it back, and ResetValueToDefault picks index 0, so the item list
 * itself is never saved or cleared here.
 */
using System;
using System.Globalization;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A choice of one item of a list; SelectedItem is the index of the chosen item.
    /// </summary>
    [Serializable]
    public class ValuePropertyItemList : ValueProperty<ValuePropertyItemListValue>
    {
        private int _selectedItem;

        public ValuePropertyItemList(string id, string name, string hint, bool visible, bool enabled)
            : this(id, name, hint, visible, enabled, false, null, null)
        {
        }

        public ValuePropertyItemList(string id, string name, string hint, bool visible, bool enabled, bool selected)
            : this(id, name, hint, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyItemList(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : this(null, name, hint, visible, enabled, selected, customizedControlType, change)
        {
        }

        public ValuePropertyItemList(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            // A fresh list value is made for each instance and becomes both Value and Default, so
            // items added later change both and IsDefault keeps comparing the same object.
            Init(name, hint, new ValuePropertyItemListValue(), visible, enabled, selected, customizedControlType, change);
        }

        public int Count
        {
            get { return Value.ItemList.Count; }
        }

        /// <summary>The text of the item at index.</summary>
        public string this[int index]
        {
            get { return Value.ItemList[index]; }
        }

        /// <summary>
        /// Plain auto-properties: setting them raises no notification, and SelectedItem is checked
        /// against neither them nor Count.
        /// </summary>
        public int MinRange { get; set; }

        public int MaxRange { get; set; }

        public void AddItem(string item)
        {
            // Adds to the list in place, so no notification is raised.
            Value.ItemList.Add(item);
        }

        /// <summary>
        /// The index of the chosen item; a new index tells the subscribers "SelectedItem".
        /// </summary>
        public int SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                {
                    return;
                }
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                OnChange("SelectedItem");
            }
        }

        public override string ValueToText()
        {
            return _selectedItem.ToString(CultureInfo.InvariantCulture);
        }

        public override void TextToValue(string text)
        {
            // int.Parse throws on null or non-numeric text. "2" selects index 2 and raises
            // notifications only if the index changes.
            SelectedItem = int.Parse(text, CultureInfo.InvariantCulture);
        }

        public override void ResetValueToDefault()
        {
            // Index 0 is the reset target however many items exist.
            SelectedItem = 0;
        }
    }
}
