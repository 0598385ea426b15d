/*
 * A snapshot of a soundstage variation: its provider Guid, organization, selection cookie, default
 * duration and a flag marking it as new.
 */
using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISoundstageVariation : IObjectSnapshot, IQueryInterface
    {
        Guid									ProviderID					{get; }
        string									Organization				{get; }
        string									SelectionCookie				{get; }
        MTime									DefaultDuration				{get; }
        bool									IsNewVariation				{get; }
    }
}
