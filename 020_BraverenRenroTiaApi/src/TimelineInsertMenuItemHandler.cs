/*
 * Callback for an insert menu item, given the database object to insert.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia.AssetDb;


    public delegate void TimelineInsertMenuItemHandler(IDbObject obj);
}
