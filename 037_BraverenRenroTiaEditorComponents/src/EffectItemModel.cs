/*
 * Represents one effect in a clip's effect list for the clip menu. It is built from the clip, the
 * effect and the effect's position in the list. Name is computed on each read: the effect's
 * operator property gives an ID, and the effect manager turns that ID into a unique name. All
 * three commands share one CanExecute guard. Edit opens the editor at the clip's track and clip
 * index on the effect's object id, Delete removes the list entry at the stored position, and Find
 * in library navigates to the effect's guid.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One effect of a clip's effect list, as the clip's context menu shows it: its name, and
    /// commands to edit it in the effects editor, remove it from the clip and find it in the library.
    /// </summary>
    public class EffectItemModel : IEffectItemModel
    {
        private readonly ISequenceClipModel _clipModel;
        private readonly IEffect _effect;
        /// <summary>
        /// Delete removes by this position rather than by _effect, so the two refer to the same
        /// effect only while the clip's effect list keeps its order.
        /// </summary>
        private readonly int _index;
        private readonly ModelCommand _editCommand;
        private readonly ModelCommand _deleteCommand;
        private readonly ModelCommand _findSourceCommand;

        /// <param name="clipModel">the clip that holds the effect</param>
        /// <param name="effect">the effect</param>
        /// <param name="index">its position in the clip's effect list</param>
        public EffectItemModel(ISequenceClipModel clipModel, IEffect effect, int index)
        {
            _clipModel = clipModel;
            _effect = effect;
            _index = index;
            _editCommand = new ModelCommand(ExecuteEdit, CanExecute);
            _deleteCommand = new ModelCommand(ExecuteDelete, CanExecute);
            _findSourceCommand = new ModelCommand(ExecuteFindSource, CanExecute);
        }

        public string Name
        {
            get
            {
                // Gives an empty name when no IEffectManager is registered; otherwise the name of
                // ID, which is OperatorId.Empty when there is no effect or property.
                IEffectManager manager = PublicInterface.Get<IEffectManager>();
                return manager != null ? manager.GetUniqueNameByOperatorId(ID) : string.Empty;
            }
        }

        public OperatorId ID
        {
            get
            {
                // The property is looked up by the effect's own Categories value.
                IOperatorProperty property = _effect != null ? _effect.GetProperty(_effect.Categories) : null;
                return property != null ? property.ID : OperatorId.Empty;
            }
        }

        public ICommand EditCommand
        {
            get { return _editCommand; }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
        }

        public ICommand FindSourceCommand
        {
            get { return _findSourceCommand; }
        }

        /// <summary>
        /// One guard for all three commands. The Execute methods dereference _effect, _clipModel
        /// and SequenceModel without checks of their own.
        /// </summary>
        private bool CanExecute(object parameter)
        {
            return _effect != null && _clipModel != null && _clipModel.SequenceModel != null;
        }

        private void ExecuteEdit(object parameter)
        {
            // string.Empty is passed as the last argument.
            _clipModel.SequenceModel.OpenEditor(_clipModel.TrackIndex, _clipModel.ClipIndex, _effect.ObjectId, string.Empty);
        }

        private void ExecuteDelete(object parameter)
        {
            // The source is null when the clip has no base clip, and it is passed to RemoveEffect
            // as it is, together with the sequence's command sequence for the removal.
            ISource source = _clipModel.BaseClip != null ? _clipModel.BaseClip.As<ISource>() : null;
            EffectCollectionHandler.RemoveEffect(source, _index, EffectUsage.Effects, _clipModel.SequenceModel.CommandSequence);
        }

        private void ExecuteFindSource(object parameter)
        {
            // MTime.Unassigned is passed as the time, so no position within the found item is
            // given.
            _clipModel.SequenceModel.OnNavigateToDbGuid(SequenceHelper.GetEffectGuid(_effect), MTime.Unassigned);
        }
    }
}
