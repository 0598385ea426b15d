using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Interface representing an ImgCropPreview model
    /// </summary>
    public interface IImgCropPreviewModel : Braveren.AppFramework.WPF.IModel, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Exposed ValuePropertyBag parameter 
        /// </summary>
        ValuePropertyBag ValuePropertyBagParameter { get; }
    }
}
