/*
 * The handler type for events that pass a DraggingEventArgs along with the sender.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void DraggingEventHandler(object sender, DraggingEventArgs e);
}
