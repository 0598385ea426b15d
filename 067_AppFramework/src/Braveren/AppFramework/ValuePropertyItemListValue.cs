using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The value of a ValuePropertyItemList: the items to choose from.
    /// </summary>
    [Serializable]
    public class ValuePropertyItemListValue
    {
        private readonly List<string> _itemList = new List<string>();

        public List<string> ItemList
        {
            get { return _itemList; }
        }
    }
}
