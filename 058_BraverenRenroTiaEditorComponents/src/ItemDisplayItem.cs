/*
 * Presents one display option as a checkable item tied to the media library's option flags. The
 * item listens for the library's ItemDisplayOptions change and re-raises IsChecked, so the check
 * state follows changes made from anywhere.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class ItemDisplayItem : OptionsItem
	{
		ItemDisplayOptions _option;

		public ItemDisplayItem (ItemDisplayOptions option, string caption, IMediaLibraryModel libModel, System.Windows.Media.Geometry iconPath)
		{
			this._caption    = caption;
            this._option     = option;
            this._libModel   = libModel;
            _libModel.PropertyChanged += LibModel_PropertyChanged;
			this._iconPath   = iconPath;
		}

        void LibModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemDisplayOptions")
            {
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsChecked
        {
            get { return (_libModel.ItemDisplayOptions & _option) != 0; }
            set 
            { 
                // XOR flips only this option's bits: flags 0b0101 with option 0b0100 become
                // 0b0001, and a second write flips them back.
                _libModel.ItemDisplayOptions ^= _option; 
                OnPropertyChanged("IsChecked"); 
            }
        }
	}
}
