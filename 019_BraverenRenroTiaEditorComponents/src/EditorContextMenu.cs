using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// The context menu of the title editor's text boxes: cut, copy and paste, sent to the text
    /// box the menu was opened on (the box handles paste and cut itself).
    /// </summary>
    public class EditorContextMenu : ContextMenu
    {
        public EditorContextMenu()
        {
            Items.Add(new MenuItem() { Command = ApplicationCommands.Cut });
            Items.Add(new MenuItem() { Command = ApplicationCommands.Copy });
            Items.Add(new MenuItem() { Command = ApplicationCommands.Paste });
        }
    }
}
