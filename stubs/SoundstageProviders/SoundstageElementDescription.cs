// Stand-in for an entry of a soundtrack provider's lists: an organisation, a category or an element of a category.
using Braveren.TaltaNia;

namespace SoundstageProviders
{
    public class SoundstageElementDescription : ISoundstageElementDescription
    {
        public SoundstageElementDescription(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
