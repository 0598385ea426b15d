/*
 * Signature of ClipboardManager's Activated, Cut, Copy and Paste events.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void ClipboardEventHandler(object sender, ClipboardEventArgs e);
}
