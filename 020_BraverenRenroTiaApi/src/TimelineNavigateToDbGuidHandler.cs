/*
 * Callback that navigates the timeline to the item with the given GUID, at an offset.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using Braveren.TaltaNia;


    public delegate void TimelineNavigateToDbGuidHandler(Guid guid, MTime offset);
}
