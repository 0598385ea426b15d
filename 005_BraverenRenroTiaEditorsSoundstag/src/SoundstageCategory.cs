using System.Collections.Generic;
using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// One of the provider's categories as a list of the editor shows it: the names of its
    /// elements and the one selected. A selection goes to the provider, whose selections in all
    /// categories make the song.
    /// </summary>
    public class SoundstageCategory : INotifyPropertyChanged
    {
        private readonly ISoundstageProvider _provider;

        public SoundstageCategory(ISoundstageProvider provider, string name)
        {
            _provider = provider;
            Name = name;
            Elements = new List<string>();
            foreach (ISoundstageElementDescription element in provider.GetCategoryList(name))
            {
                Elements.Add(element.Name);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public IList<string> Elements { get; private set; }

        /// <summary>
        /// An element the provider refuses leaves the selection as it was.
        /// </summary>
        public string Selection
        {
            get { return _provider.GetCurrentSelection(Name); }
            set
            {
                if (value == null || value == Selection || !_provider.SetCurrentSelection(Name, value))
                    return;

                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Selection"));
            }
        }
    }
}
