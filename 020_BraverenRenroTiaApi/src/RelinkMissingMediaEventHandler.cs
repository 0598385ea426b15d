/*
 * Callback given the IDs of the items that relinking missing media changed.
 */
namespace Braveren.RenroTia.Api
{
    using System.Collections.Generic;


    public delegate void RelinkMissingMediaEventHandler(IList<uint> changedIds);
}
