/*
 * Declares the model that manages chapter markers for a document. It is given the document, the
 * timeline model and a player model. It exposes the sequence and whether a chapter lies under the
 * playhead, and offers commands to add, delete, rename and step between chapters.
 */
namespace Braveren.RenroTia.Api.MovieEditor
{
    using System.ComponentModel;
    using System.Windows.Input;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;


    public interface IChapterMarkerModel : IModel, INotifyPropertyChanged
    {
        IDocument Document { get; set; }

        ISequence Sequence { get; }

        void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs);

        /// <summary>
        /// Write-only, like TimelinePlayerModel: the owner injects these collaborators and cannot
        /// read them back.
        /// </summary>
        ITimelineModel TimelineModel { set; }

        IBasePlayerModel TimelinePlayerModel { set; }

        bool IsChapterUnderPlayhead { get; }

        
        ICommand AddChapterCommand { get; }
        ICommand DeleteChapterCommand { get; }
        ICommand SetChapterNameCommand { get; }

        ICommand SelectPreviousChapter { get; }
        ICommand SelectNextChapter { get; }
    }
}
