using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The clip's context menu, shared by every ClipContextMenuView (the view sets itself as the
    /// menu's DataContext before it opens, so the items bind to that view's model). Created on
    /// first read; use it on the UI thread.
    /// </summary>
    public class ClipContextMenu : ContextMenu
    {
        private static ClipContextMenu _instance;

        public static ClipContextMenu Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClipContextMenu();
                }
                return _instance;
            }
        }

        public ClipContextMenu()
        {
            AddItem("Cut", "Model.CutCommand");
            AddItem("Copy", "Model.CopyCommand");
            AddItem("Paste", "Model.PasteCommand");
            AddItem("Delete", "Model.DeleteCommand");
            AddItem("Find in Library", "Model.FindSourceCommand");
        }

        private void AddItem(string header, string commandPath)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            Items.Add(item);
        }
    }
}
