using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Creates the concrete item actions that a dynamic item action stands for, for one object.
    /// </summary>
    public delegate List<ItemAction> CreateItemActionsCallback(IDbObject dbObject, ItemAction action);
}
