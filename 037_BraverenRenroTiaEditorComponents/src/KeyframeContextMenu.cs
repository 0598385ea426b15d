using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The keyframe context menu, shared by every KeyframeContextMenuView (the view sets itself as
    /// the menu's DataContext before it opens, so the items bind to that view's model). Created on
    /// first read; use it on the UI thread.
    /// </summary>
    public class KeyframeContextMenu : ContextMenu
    {
        private static KeyframeContextMenu _instance;

        public static KeyframeContextMenu Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KeyframeContextMenu();
                }
                return _instance;
            }
        }

        public KeyframeContextMenu()
        {
            AddItem("Add Keyframe", "Model.AddKeyframeCommand");
            AddItem("Delete Keyframe", "Model.DeleteKeyframeCommand");
            AddItem("Delete All Keyframes", "Model.DeleteAllKeyframesCommand");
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
