/*
 * A registry of soundstage providers keyed by Guid. It lists their descriptions, checks whether a
 * provider exists or has an external UI, and returns the provider itself.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface ISoundstageService : IPublicInterface
    {
        IList<ISoundstageProviderDescription>	Providers							{get; }
        ISoundstageProviderDescription			ProviderDescription(Guid id);
        bool									HasProvider(Guid id);
        bool									IsExternalUiProvider(Guid id);
        ISoundstageProvider						GetProvider(Guid id);        
    }
}
