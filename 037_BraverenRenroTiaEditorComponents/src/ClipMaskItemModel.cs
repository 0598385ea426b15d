using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Clip Mask
    /// </summary>
    internal class ClipMaskItemModel : Model, IClipMaskItemModel
    {
        /// <summary>
        /// Takes the clip index before the track index, the reverse of EditActionParameterClipMask.
        /// clipMaskIndex is the position used by every edit action. clipNameIndex only shapes the
        /// display name.
        /// </summary>
        public ClipMaskItemModel(SequenceModel sequenceModel, uint clipIndex, uint trackIndex,
            IEffectSource clipMaskeffect, uint clipMaskIndex, uint clipNameIndex, MaskEditorModel maskEditorModel)
        {
            _clipIndex = clipIndex;
            _trackIndex = trackIndex;
            _sequenceModel = sequenceModel;
            _clipMaskeffect = clipMaskeffect;
            _clipMaskIndex = clipMaskIndex;
            _clipMaskName = StringTranslator.GetString("MECNS.NewClipMaskName");

            _maskEditorModel = maskEditorModel;

            // A name index of 0 keeps the plain translated name, and any other value is appended
            // in parentheses. Example: index 2 gives "<name> (2)".
            if (clipNameIndex != 0)
            {
                _clipMaskName = _clipMaskName + " (" + clipNameIndex + ")";
            }

            _deleteCommand = new ModelCommand(ExecuteClipMaskDeleteCommand, CanExecuteClipMaskDeleteCommand);
            _editCommand = new ModelCommand(ExecuteClipMaskEditCommand, CanExecuteClipMaskEditCommand);

            _cutCommand = new ModelCommand(ExecuteClipMaskCutCommand, CanExecuteClipMaskCutCommand);
            _copyCommand = new ModelCommand(ExecuteClipMaskCopyCommand, CanExecuteClipMaskCopyCommand);
        }


        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _clipMaskName; }
        }

        /// <summary>
        /// Clip Mask Index
        /// </summary>
        public uint Index
        {
            get { return _clipMaskIndex; }
        }

        /// <summary>
        /// Clip Index
        /// </summary>
        public uint ClipIndex
        {
            get { return _clipIndex; }
        }

        /// <summary>
        /// Track Index
        /// </summary>
        public uint TrackIndex
        {
            get { return _trackIndex; }
        }

        /// <summary>
        /// Bind to the editorModel, when active, processing
        /// </summary>
        public MaskEditorModel CurMaskEditorModel
        {
            get { return _maskEditorModel; }
        }
        
        /// <summary>
        /// Delete Clip Mask
        /// </summary>
        public bool Delete()
        {
            // The edit action's result is not read, so this always returns true.
            _sequenceModel.DoEditAction(EditActions.DelClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(TrackIndex, ClipIndex, _clipMaskIndex, 0));

            return true;
        }

        /// <summary>
        /// Move Clip Mask
        /// </summary>
        public bool Move(uint srcIndex, uint dstIndex)
        {
            // Both positions are passed straight through, and this item's own index is not used.
            // The stored index is readonly and does not follow the mask after a move.
            _sequenceModel.DoEditAction(EditActions.MoveClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(TrackIndex, ClipIndex, srcIndex, dstIndex));

            return true;
        }

        /// <summary>
        /// Selects this clip mask
        /// </summary>
        public void Select()
        {
            // Selection is what the context menu's single-mask commands later read back through
            // GetSelectedClipMaskIndex.
            _sequenceModel.DoEditAction(EditActions.SelectClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(TrackIndex, ClipIndex, _clipMaskIndex, 0));
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
        }
        public ICommand EditCommand
        {
            get { return _editCommand; }
        }
        public ICommand CopyCommand
        {
            get { return _copyCommand; }
        }
        public ICommand CutCommand
        {
            get { return _cutCommand; }
        }

        //Execute the command to delete the clip mask mix
        private void ExecuteClipMaskDeleteCommand(object parameter)
        {
            Delete();
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskDeleteCommand(object parameter)
        {
            return true;
        }

        //Execute the command to edit the clip mask mix
        private void ExecuteClipMaskEditCommand(object parameter)
        {
            // Selects before switching the tab. The switch is skipped when the sequence model is
            // not a TimelineModel.
            Select();
            var timelineModel = _sequenceModel as TimelineModel;
            if (timelineModel != null)
                timelineModel.SetCurrentTabType(CurTabType.Mask);
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskEditCommand(object parameter)
        {
            return true;
        }

        //Execute the command to cut the clip mask
        private void ExecuteClipMaskCutCommand(object parameter)
        {
            _sequenceModel.DoEditAction(EditActions.CutClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(TrackIndex, ClipIndex, _clipMaskIndex, 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCutCommand(object parameter)
        {
            return true;
        }

        //Execute the copy clip mask mix command
        private void ExecuteClipMaskCopyCommand(object parameter)
        {
            _sequenceModel.DoEditAction(EditActions.CopyClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(TrackIndex, ClipIndex, _clipMaskIndex, 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCopyCommand(object parameter)
        {
            return true;
        }

        private readonly IEffectSource _clipMaskeffect;
        private readonly SequenceModel _sequenceModel;
        private readonly MaskEditorModel _maskEditorModel;
        private readonly uint _clipMaskIndex;
        private readonly string _clipMaskName;
        private uint _clipIndex;
        private uint _trackIndex;

        private readonly ModelCommand _deleteCommand;
        private readonly ModelCommand _editCommand;
        private readonly ModelCommand _copyCommand;
        private readonly ModelCommand _cutCommand;
    }
}
