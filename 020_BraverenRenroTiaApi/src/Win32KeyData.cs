/*
 * Holds one key event: the WPF key, the typed character and the modifier keys.
 */
namespace Braveren.RenroTia.Api
{
    using System.Windows.Input;


    public struct Win32KeyData
    {
        public Key Key;

        public char KeyChar;

        public ModifierKeys Modifiers;
    }
}
