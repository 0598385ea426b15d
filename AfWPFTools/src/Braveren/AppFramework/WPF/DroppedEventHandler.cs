/*
 * The handler type for events that pass a DropEventArgs along with the sender.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void DroppedEventHandler(object sender, DropEventArgs e);
}
