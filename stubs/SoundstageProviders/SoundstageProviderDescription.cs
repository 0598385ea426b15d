// Stand-in for a soundtrack provider plug-in's description: its id, name and whether it brings its own window.
using System;
using Braveren.TaltaNia;

namespace SoundstageProviders
{
    public class SoundstageProviderDescription : ISoundstageProviderDescription
    {
        public SoundstageProviderDescription(Guid id, string name, string description, bool hasExternalUi)
        {
            ID = id;
            Name = name;
            Description = description;
            HasExternalUi = hasExternalUi;
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool HasExternalUi { get; private set; }
    }
}
