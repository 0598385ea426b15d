using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An inspector entry that lists LUT profile files (a drop-down of their paths); a newly saved
    /// LUT file is added and chosen.
    /// </summary>
    public class InspectorItemLUTProfile : ComboBox
    {
        private readonly ObservableCollection<string> _profiles = new ObservableCollection<string>();

        public InspectorItemLUTProfile()
        {
            ItemsSource = _profiles;
        }

        /// <summary>
        /// Adds the LUT file at path to the list (once) and chooses it.
        /// </summary>
        public void AddItem(string path)
        {
            if (!_profiles.Contains(path))
                _profiles.Add(path);
            SelectedItem = path;
        }
    }
}
