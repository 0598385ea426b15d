/*
 * Wraps a shell item for data binding, exposing its path and whether the relink model lists that
 * path as missing media, with change notification for the latter.
 */
using System.ComponentModel;
using Braveren.AppFramework.WPF.Shell;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ShellItemViewModel : INotifyPropertyChanged
    {
        private readonly ShellItem _shellItem;
        private bool _isMissingContent;

        internal ShellItemViewModel(ShellItem shellItem)
        {
            _shellItem = shellItem;
        }

        public string Path { get { return _shellItem.Path; } }
        public bool IsMissingContent { get { return _isMissingContent; } }

        /// <summary>
        /// Asks the relink model about this item's path and raises a change notification every
        /// time, even when the value stays the same.
        /// </summary>
        internal void UpdateIsMissingContent(RelinkMissingMediaModel model)
        {
            _isMissingContent = model.IsMissingMedia(Path);
            OnPropertyChanged("IsMissingContent");
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
