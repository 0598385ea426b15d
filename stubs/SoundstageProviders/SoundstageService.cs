// Stand-in for the soundtrack provider service: two providers, one edited in the program and one with an external UI; one provider object per id.
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

namespace SoundstageProviders
{
    public class SoundstageService : ISoundstageService
    {
        // The external-UI provider has the id that the external soundstage editor (003) prefers by default.
        private static readonly Guid LibraryId = new Guid("6C1E4B52-8F3A-4D7E-9B21-3A5F0C7D9E14");
        private static readonly Guid ExternalId = new Guid("FD65071A-F7D3-4c33-8BAD-AB1B95DDB7A8");

        private readonly List<ISoundstageProviderDescription> _providers = new List<ISoundstageProviderDescription>();
        private readonly Dictionary<Guid, ISoundstageProvider> _instances = new Dictionary<Guid, ISoundstageProvider>();

        public SoundstageService()
        {
            _providers.Add(new SoundstageProviderDescription(LibraryId, "Music Library", "Songs picked by genre, song and version in the program", false));
            _providers.Add(new SoundstageProviderDescription(ExternalId, "Music Composer", "Songs picked in the composer's own window", true));
        }

        public string Description
        {
            get { return "Soundtrack providers"; }
        }

        public IList<ISoundstageProviderDescription> Providers
        {
            get { return _providers.AsReadOnly(); }
        }

        /// <exception cref="ArgumentException">no provider has the id</exception>
        public ISoundstageProviderDescription ProviderDescription(Guid id)
        {
            ISoundstageProviderDescription description = _providers.Find(p => p.ID == id);
            if (description == null)
                throw new ArgumentException("No soundtrack provider " + id, "id");
            return description;
        }

        public bool HasProvider(Guid id)
        {
            return _providers.Exists(p => p.ID == id);
        }

        public bool IsExternalUiProvider(Guid id)
        {
            return HasProvider(id) && ProviderDescription(id).HasExternalUi;
        }

        /// <exception cref="ArgumentException">no provider has the id</exception>
        public ISoundstageProvider GetProvider(Guid id)
        {
            ISoundstageProvider provider;
            if (!_instances.TryGetValue(id, out provider))
            {
                provider = new SoundstageProvider(ProviderDescription(id));
                _instances[id] = provider;
            }
            return provider;
        }
    }
}
