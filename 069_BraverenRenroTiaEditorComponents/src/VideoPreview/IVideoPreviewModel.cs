/*
 * Wraps a preview media player model and lets callers unload or reload the player and force its
 * mark-in and mark-out points to be set.
 */
using System.ComponentModel;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Export.VideoPreview
{
    public interface IVideoPreviewModel :
        IModel,
        INotifyPropertyChanged
    {
        IPreviewMediaPlayerModel PreviewMediaPlayerModel { get; }
        void UnloadPlayer();
        void ReloadPlayer();
        void ForceSetMarkInOut();
    }
}
