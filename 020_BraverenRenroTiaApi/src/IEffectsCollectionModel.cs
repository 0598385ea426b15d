using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Model for a collection of effects.
    /// </summary>
    public interface IEffectsCollectionModel : Braveren.AppFramework.WPF.IModel, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the collection this data effect items.
        /// </summary>
        ObservableCollection<IEffectItem> Effects { get; }

        /// <summary>
        /// Gets or sets the currently selected effect.
        /// </summary>
        IEffectItem SelectedEffect { get; set; }

        /// <summary>
        /// Yes when enabled.
        /// </summary>
        bool Previewing { get; set; }

        /// <summary>
        /// Write-only source image for previews; the scaled result is read from
        /// OriginalImagePreview.
        /// </summary>
        BitmapSource OriginalImage { set; }

        /// <summary>
        /// Sets the size at which previews are rendered.
        /// </summary>
        void SetPreviewSize(double dWidth, double dHeight);

        /// <summary>
        /// Preview built from OriginalImage.
        /// </summary>
        BitmapSource OriginalImagePreview { get; }
    }
}
