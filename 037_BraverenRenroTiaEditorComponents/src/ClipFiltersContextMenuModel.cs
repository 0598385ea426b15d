/*
 * Menu model for a clip's filter area that wraps a ClipEffectsMenuModel built on the same clip and
 * keeps the two on one clip: the ClipModel setter passes the new clip on before it raises its
 * notifications. Visibility and the edit command come from the effects menu model. The revert
 * command is this class's own: it runs the delete-all-corrections edit action on the clip's
 * sequence, and it is enabled only while corrections are visible.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Menu model of a clip's filter area: the clip's effects menu (held as ClipEffectsMenuModel,
    /// which follows the same clip) and the clip's corrections, which can be edited or reverted
    /// to the original.
    /// </summary>
    public class ClipFiltersContextMenuModel : Model, IFiltersContextMenuModel
    {
        private ISequenceClipModel _clipModel;
        /// <summary>
        /// Created once and readonly, so one instance serves across clip changes; only its
        /// ClipModel is replaced.
        /// </summary>
        private readonly ClipEffectsMenuModel _clipEffectsMenuModel;
        private readonly ModelCommand _correctionsRevertToOriginalCommand;

        public ClipFiltersContextMenuModel(ISequenceClipModel clipModel)
        {
            _clipModel = clipModel;
            _clipEffectsMenuModel = new ClipEffectsMenuModel(clipModel);
            _correctionsRevertToOriginalCommand = new ModelCommand(ExecuteCorrectionsRevertToOriginal, CanExecuteCorrectionsRevertToOriginal);
        }

        public ISequenceClipModel ClipModel
        {
            get { return _clipModel; }
            // There is no equality check, so setting the same clip again still raises both
            // notifications; IsCorrectionsVisible is raised because its value depends on the clip.
            set
            {
                _clipModel = value;
                _clipEffectsMenuModel.ClipModel = value;
                OnPropertyChanged("ClipModel");
                OnPropertyChanged("IsCorrectionsVisible");
            }
        }

        public IClipEffectsMenuModel ClipEffectsMenuModel
        {
            get { return _clipEffectsMenuModel; }
        }

        public bool IsCorrectionsVisible
        {
            // False whenever there is no clip, whatever the effects menu model reports.
            get { return _clipModel != null && _clipEffectsMenuModel.IsCorrectionsVisible; }
        }

        public ICommand CorrectionsEditCommand
        {
            get { return _clipEffectsMenuModel.CorrectionsEditCommand; }
        }

        public ICommand CorrectionsRevertToOriginalCommand
        {
            get { return _correctionsRevertToOriginalCommand; }
        }

        private void ExecuteCorrectionsRevertToOriginal(object parameter)
        {
            // Uses ClipModel without a null check; with no clip, CanExecute reports false through
            // IsCorrectionsVisible. The parameter names the clip by its clip and track indices,
            // with EffectCopyType.CopyEffect.
            ClipModel.SequenceModel.DoEditAction(EditActions.deleteAllCorrections, EditActionType.ApplyChange,
                new EditActionParameterTrackClipIndex(ClipModel.ClipIndex, ClipModel.TrackIndex, EffectCopyType.CopyEffect));
        }

        private bool CanExecuteCorrectionsRevertToOriginal(object parameter)
        {
            return IsCorrectionsVisible;
        }
    }
}
