/*
 * Callback carrying only the sender, requesting a menu view.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void RequestMenuViewDelegate(object sender);
}
