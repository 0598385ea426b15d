using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cyrofen.MyDVDApp.Models
{
    // The data structure that provides the whole menu tree info.
    public sealed class UEDVDMenuTreeItemDataProvider : ObservableCollection<UEDVDMenuTreeItemData>
    {
        /// <summary>
        /// The top-level menu tree nodes. The list constructors copy the given items in order.
        /// </summary>
        public UEDVDMenuTreeItemDataProvider() : base() { }
        public UEDVDMenuTreeItemDataProvider(IEnumerable<UEDVDMenuTreeItemData> list) : base(list) { }
        public UEDVDMenuTreeItemDataProvider(List<UEDVDMenuTreeItemData> list) : base(list) { }
    }
}
