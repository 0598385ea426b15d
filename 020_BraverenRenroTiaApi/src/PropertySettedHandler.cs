/*
 * Event handler raised after a property is set, with its arguments.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void PropertySettedHandler(object sender, PropertySettedArgs e);
}
