using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Which items of an editor's toolbar are shown, by item name; an item not listed is shown.
    /// Name tells the editors' collections apart.
    /// </summary>
    public class ToolBarVisibleItemsCollection : INotifyPropertyChanged
    {
        private readonly Dictionary<string, bool> _items = new Dictionary<string, bool>();

        public ToolBarVisibleItemsCollection(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Dictionary<string, bool> Items
        {
            get { return _items; }
        }

        public bool this[string itemName]
        {
            get
            {
                bool visible;
                return !_items.TryGetValue(itemName, out visible) || visible;
            }
            set
            {
                _items[itemName] = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Item[]"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
