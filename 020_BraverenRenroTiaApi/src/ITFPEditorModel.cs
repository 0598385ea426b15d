namespace Braveren.RenroTia.Api
{
    using System.ComponentModel;

    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;

    /// <summary>
    /// This interface defines model for a text format plugin
    /// </summary>
    public interface ITFPEditorModel : IModel, INotifyPropertyChanged, IGenericPreviewModel, IPreviewMediaPlayerModel
    {

        /// <summary>
        /// Activates the model.
        /// </summary>
        /// <param name="sequence">The sequence to work on</param>
        /// <param name="referenceDocVersion">the version of the open doc; used for rollbacking</param>
        void Activate(ISequence sequence, uint referenceDocVersion);
    }
}
