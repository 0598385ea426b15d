/*
 * Signature of handlers for BraverenListBox's CanDrag, taking CanDragEventArgs.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void CanDragEventHandler(object sender, CanDragEventArgs e);
}
