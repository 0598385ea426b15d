using System;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A group of a group tree was deleted; IsGroupSelected tells whether it was the selected one.
    /// </summary>
    public class GroupTreeGroupDeletedEventArgs : EventArgs
    {
        public GroupTreeGroupDeletedEventArgs(GroupTreeModel treeModel, string groupPath, bool isGroupSelected)
        {
            TreeModel = treeModel;
            GroupPath = groupPath;
            IsGroupSelected = isGroupSelected;
        }

        public GroupTreeModel TreeModel { get; private set; }

        public string GroupPath { get; private set; }

        public bool IsGroupSelected { get; private set; }
    }
}
