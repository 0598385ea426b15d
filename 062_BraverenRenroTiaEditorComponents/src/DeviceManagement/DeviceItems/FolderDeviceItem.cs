/*
 * Holds a tree of device items. A folder keeps its children and sets the parent link of any child
 * folder when it is added. GetFileDeviceItems walks the children to collect file items, descending
 * into subfolders when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems
{
    public abstract class FolderDeviceItem : DeviceItem
    {
        #region Members

        protected FolderDeviceItem _parent;
       
        protected List<DeviceItem> _children;
       
        #endregion

        #region Constructors

        /// <summary>
        /// This constructor leaves _children null. Children and AddChildren rely on the other
        /// constructor, or a subclass, to create the list.
        /// </summary>
        public FolderDeviceItem()
        {
            // no op
        }

        public FolderDeviceItem(String identifier, String name)
            : base(identifier, name)
        {
            _children = new List<DeviceItem>();
        }

        #endregion

        #region Properties

        public DeviceItem Parent
        {
            get { return _parent; }
        }

        public IEnumerable<DeviceItem> Children
        {
            get { return _children; }
        }

        #endregion

        #region Methods

        public void AddChildren(DeviceItem item)
        {
            // Only folders get a parent link; file items are added without one.
            if (item is FolderDeviceItem)
                ((FolderDeviceItem)item)._parent = this;

            _children.Add(item);
        }

        public static IEnumerable<FileDeviceItem> GetFileDeviceItems(FolderDeviceItem folderItem, Boolean recursive)
        {
            List<FileDeviceItem> items = new List<FileDeviceItem>();

            foreach (DeviceItem item in folderItem.Children)
            {
                // Any child that is not a FileDeviceItem is treated as a FolderDeviceItem when
                // recursing; with recursive false, such children are skipped. Example: a folder
                // holding {a.jpg, sub{b.jpg}} yields a.jpg alone, or a.jpg and b.jpg when
                // recursive.
                if (item is FileDeviceItem)
                    items.Add((FileDeviceItem)item);
                else if (recursive == true)
                    items.AddRange(GetFileDeviceItems((FolderDeviceItem)item, recursive));
            }

            return items.ToArray();
        }

        #endregion
    }
}
