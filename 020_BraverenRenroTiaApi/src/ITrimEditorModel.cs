/*
 * Declares the trim editor's model. Activate binds it to a sequence at a given document version,
 * and two write-only handlers receive the set-trim-point and trim requests.
 */
namespace Braveren.RenroTia.Api
{
    using System.ComponentModel;
    using System;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;


    public interface ITrimEditorModel : IGenericPreviewModel, IPreviewMediaPlayerModel, IModel, INotifyPropertyChanged
    {
        void Activate(ISequence sequence, uint referenceDocVersion);

        bool IsTimelinePreviewMode { get; set; }

        bool IsSoloMode { get; set; }

        EventHandler<SetTrimPointEventArgs> OnSetTrimPoint { set; }
        EventHandler<DoTrimEventArgs> OnDoTrim { set; }
    }
}
