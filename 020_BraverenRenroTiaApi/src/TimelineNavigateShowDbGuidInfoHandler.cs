/*
 * Callback that shows information on the item with the given GUID, at an offset.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using Braveren.TaltaNia;


    public delegate void TimelineNavigateShowDbGuidInfoHandler(Guid guid, MTime offset);
}
