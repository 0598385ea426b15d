namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;

    /// <summary>
    /// Defines the interface for a storyline context navigator.
    /// </summary>
    public interface IStorylineNavigationModel : IContextNavigationModel
    {
        /// <summary>
        /// Gets or sets a reference to the edited document.
        /// </summary>
        IDocument Document { get; set; }

        /// <summary>
        /// Gets or sets the sequence of the document to be edited
        /// </summary>
        ISequence Sequence { get; set; }

        /// <summary>
        /// Indicates that the timeline should be replaced by the given new document. Usually, a click into
        /// a storyline thumbnail will effect this method to be called.
        /// </summary>
        /// <param name="editedObjects">the new document and sequence</param>
        void SetActiveObject(IObjectsInDocument editedObjects);
    }
}
