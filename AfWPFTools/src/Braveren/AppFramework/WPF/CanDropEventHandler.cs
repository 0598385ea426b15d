/*
 * Signature of handlers for BraverenListBox's CanDrop, taking DropEventArgs.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void CanDropEventHandler(object sender, DropEventArgs e);
}
