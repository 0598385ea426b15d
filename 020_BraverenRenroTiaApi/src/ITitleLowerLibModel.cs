namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia.AssetDb;
    using System.ComponentModel;

    /// <summary>
    /// The model for composite library user interface
    /// </summary>
    public interface ITitleLowerLibModel : IModel, INotifyPropertyChanged,IBaseTitleEditorModel
    {
        /// <summary>
        /// Gets or sets the IMG Player model which should be seeked on library item changes.
        /// </summary>
        IIMGPlayerModel IMGPlayerModel { set; }

        /// <summary>
        /// Gets if the composite library is open or not.
        /// </summary>
        bool IsLowerLibraryOpen { get; }
    }
}
