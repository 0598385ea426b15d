/*
 * Declares delegate signatures for text comparison, command execution, key-down and text-input
 * callbacks, an internal command-completed notification, and an internal two-value enum naming
 * screen or world normalization.
 */
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public delegate bool CheckIsTextSame_TextBoxNoWpfUndo_Handler( string text );

    internal delegate void CommandCompletedEventHandler( ICommand command );

    public delegate void CommandExecute_TextBoxNoWpfUndo_Handler( object sender, ExecutedRoutedEventArgs args );

    public delegate void KeyDown_TextBoxNoWpfUndo_Handler( object sender, KeyEventArgs e );

    public delegate void TextInput_TextBoxNoWpfUndo_Handler( object sender, string text );

    internal enum NormalizeTypes
    {
        screen = 0,
        world = 1,
    }
}
