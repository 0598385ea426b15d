/*
 * Callback carrying only the sender, raised when a menu list is activated.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void MenuListActivatedDelegate(object sender);
}
