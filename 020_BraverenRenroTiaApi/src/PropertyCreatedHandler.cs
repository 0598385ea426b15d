/*
 * Event handler for a property being created, with its arguments.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void PropertyCreatedHandler(object sender, PropertyCreatedArgs e);
}
