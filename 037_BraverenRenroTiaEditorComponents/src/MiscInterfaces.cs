/*
 * Small contracts used across editor panels: path editor name, path graph bag, asset type for
 * previews, refresh hooks, resolution edit mode, and the surround panel model. The surround panel
 * model adds keyframe navigation and editing commands to a canvas panel model, with flags for
 * which keyframe buttons show.
 */
using System.ComponentModel;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public interface IPathEditorView
    {
        string PathEditorName { get; }
    }

    internal interface IPathGraph
    {
        /// <summary>
        /// Takes a PathBag to hand the graph its path data.
        /// </summary>
        void SetBag(PathBag bag);
    }

    internal interface IPreviewModelAssetInfo
    {
        string DBAssetTypeName { get; }
    }

    public interface IRefreshable
    {
        void RefreshView();
    }

    public interface IResolutionSettings
    {
        bool ResolutionEditMode { get; set; }
    }

    public interface ISurroundPanelModel : IModel, INotifyPropertyChanged, ICanvasItemPanelModel
    {
        /// <summary>
        /// Keyframe navigation and edit commands; set, delete and toggle are separate commands.
        /// </summary>
        ICommand MoveToLeftKeyFrame { get; }
        ICommand MoveToRightKeyFrame { get; }
        ICommand DeleteAllKeyFrames { get; }
        ICommand SetKeyFrame { get; }
        ICommand DeleteKeyFrame { get; }
        ICommand ToggleKeyFrame { get; }
        bool IsDeleteKeyFrameButtonVisible { get; }
        bool IsAddKeyFrameButtonVisible { get; }
        bool IsSelectionChangeCommitDisabled { get; set; }
        /// <summary>
        /// The flag tells whether the update opens an action.
        /// </summary>
        void UpdateSurroundTrackData(bool isStartAction);
        void Refresh();
    }
}
