namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System.ComponentModel;

    /// <summary>
    /// Preview model used by the timeline editor to open the title player and the image crop editor
    /// over a document.
    /// </summary>
    public interface ITimelineEditorPreviewModel : IGenericPreviewModel, IPreviewMediaPlayerModel, IModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Open the Player
        /// </summary>
        /// <param name="DocumentId">Document ID</param>
        /// <param name="TitleObjID">Title Object ID</param>
        /// <param name="SeqID">Sequence ID</param>
        /// <param name="SoloNodeID">Solo Node ID</param>
        /// <param name="defaulMode">Title Editor Context Mode</param>
        /// <param name="Mode">IMG Mode</param>
        /// <param name="Type">Title editor type: 2D or 3D</param>
        /// <param name="start">Source Start</param>
        /// <param name="end">Source End</param>
        /// <param name="isForceOpen">Indicate whether force open the titleeditor, used to refresh the content.</param>
        void OpenPlayer(uint DocumentId, ID TitleObjID, ID SeqID, ID SoloNodeID, SoloContextMode defaultMode, IMGMode Mode, TitleEditorType Type, MTime start, MTime end, bool isForceOpen = false);

        /// <summary>
        /// Gets the Titler
        /// </summary>
        ITitler Titler { get; }

        /// <summary>
        /// Gets or sets the command sequence
        /// </summary>
        ICommandSequence CommandSequence { set; }

        /// <summary>
        /// Gets the Timeline Editor's preview type.
        /// </summary>
        TimelinePreviewType TimelineEditType { get; }
        /// <summary>
        /// Gets the Timeline Editor's preview type.
        /// </summary>
        TimelinePreviewType TimelinePreviewType { get; }

        /// <summary>
        /// Player model for title content opened through OpenPlayer.
        /// </summary>
        IIMGPlayerModel TitlePlayerModel { get; }
        /// <summary>
        /// Model for the image crop preview used by EditImgCrop.
        /// </summary>
        IImgCropPreviewModel ImgCropModel { get;}

        /// <summary>
        /// Try editing given image resource.
        /// </summary>
        /// <param name="p">Callback which delivers data from image crop editor to title editor.</param>
        /// <returns>Result</returns>
        bool EditImgCrop(OpenImgCropParameter p);

        /// <summary>
        /// Try to reopen the titler editor
        /// </summary>
        void TryReOpen();
    }
}
