using System;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A record was added under a group of a group tree.
    /// </summary>
    public class GroupTreeItemAddedEventArgs : EventArgs
    {
        public GroupTreeItemAddedEventArgs(GroupTreeModel treeModel, DbRecord record, string groupPath)
        {
            TreeModel = treeModel;
            Record = record;
            GroupPath = groupPath;
        }

        public GroupTreeModel TreeModel { get; private set; }

        public DbRecord Record { get; private set; }

        public string GroupPath { get; private set; }
    }
}
