/*
 * Event handler for a property being queried, with its arguments.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void PropertyQueriedHander(object sender, PropertyQueriedArgs e);
}
