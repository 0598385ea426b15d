/*
 * The handler type for events that pass an EditTextChangedEventArgs along with the sender.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void EditTextChangedEventHandler(object sender, EditTextChangedEventArgs e);
}
