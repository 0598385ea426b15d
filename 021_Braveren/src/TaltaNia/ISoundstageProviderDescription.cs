/*
 * Describes a provider by Guid, name and description, and states whether it has an external UI.
 */
using System;

namespace Braveren.TaltaNia
{
    public interface ISoundstageProviderDescription
    {
        Guid						ID						{get; }
        string						Name					{get; }
        string						Description				{get; }
        bool						HasExternalUi			{get; }
    }
}
