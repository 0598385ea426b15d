/*
 * Key callback taking the same three values that Win32KeyData stores.
 */
namespace Braveren.RenroTia.Api
{
    using System.Windows.Input;


    public delegate void Win32KeyEventHandler(Key Key, char KeyChar, ModifierKeys Modifiers);
}
