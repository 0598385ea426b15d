/*
 * A shell folder whose contents are listed on the first read of ChildItems, subfolders as
 * ShellFolder and then files as ShellItem, and kept from then on.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Braveren.AppFramework.WPF.Shell
{
    /// <summary>
    /// A folder of the shell with the folders and files in it; an unreadable folder has none.
    /// </summary>
    public class ShellFolder : ShellItem
    {
        private ObservableCollection<ShellItem> _childItems;

        public ShellFolder(string path)
            : base(path)
        {
        }

        public ObservableCollection<ShellItem> ChildItems
        {
            get
            {
                if (_childItems == null)
                {
                    // The list is made before the listing, so a folder that cannot be read keeps
                    // whatever was added before the failure and is never listed again.
                    _childItems = new ObservableCollection<ShellItem>();
                    try
                    {
                        foreach (string directory in Directory.GetDirectories(Path))
                        {
                            // Subfolders are listed lazily in turn, so one read lists only one
                            // level.
                            _childItems.Add(new ShellFolder(directory));
                        }
                        foreach (string file in Directory.GetFiles(Path))
                        {
                            _childItems.Add(new ShellItem(file));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return _childItems;
            }
        }
    }
}
