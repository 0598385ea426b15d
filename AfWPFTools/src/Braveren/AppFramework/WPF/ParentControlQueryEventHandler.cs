/*
 * Signature for handlers that receive a sender and a ParentControlQueryArgs.
 */
namespace Braveren.AppFramework.WPF
{
    public delegate void ParentControlQueryEventHandler(object sender, ParentControlQueryArgs e);
}
