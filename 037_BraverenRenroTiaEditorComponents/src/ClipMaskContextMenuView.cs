/*
 * Backs the clip mask context menu by binding the shared ClipMaskContextMenu to this view and
 * exposing one set of commands for the selected mask and another for all masks of the clip. Every
 * command reaches the clip through Model cast to IBaseClipContextMenuModel. Each one looks up the
 * clip's mask collection on its track and sends an edit action to the sequence model. The action
 * carries the track index, the clip index and either the collection's selected mask index or 0 for
 * the all variants. PrepareOpen has to run before the menu is shown so that the menu's bindings
 * resolve against this view.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Context menu view for the masks on a single clip; the menu's XAML binds to ClipMaskItems and
    /// to the command properties below.
    /// </summary>
    public class ClipMaskContextMenuView : BaseContextMenuView
    {
        /// <summary>
        /// Each command is built once and pairs an execute handler with a can-execute handler, so
        /// the properties below always return the same instances.
        /// </summary>
        public ClipMaskContextMenuView()
        {
            _cutAllCommand = new ModelCommand(ExecuteClipMaskCutAllCommand, CanExecuteClipMaskCutAllCommand);
            _copyAllCommand = new ModelCommand(ExecuteClipMaskCopyAllCommand, CanExecuteClipMaskCopyAllCommand);
            _deleteAllCommand = new ModelCommand(ExecuteClipMaskDeleteAllCommand, CanExecuteClipMaskDeleteAllCommand);

            _cutCommand = new ModelCommand(ExecuteClipMaskCutCommand, CanExecuteClipMaskCutCommand);
            _copyCommand = new ModelCommand(ExecuteClipMaskCopyCommand, CanExecuteClipMaskCopyCommand);
            _pasteCommand = new ModelCommand(ExecuteClipMaskPasteCommand, CanExecuteClipMaskPasteCommand);
            _deleteCommand = new ModelCommand(ExecuteClipMaskDeleteCommand, CanExecuteClipMaskDeleteCommand);
        }

        public override ContextMenu MenuElement
        {
            // Every instance of this view returns the one shared menu, so the menu shows whichever
            // view last set its DataContext.
            get { return ClipMaskContextMenu.Instance; }
        }

        public override string ViewName
        {
            get { return "ClipMaskContextMenuView"; }
        }

        public override void PrepareOpen()
        {
            // Binds the shared menu to this view, and through it to the clip currently held by the
            // model.
            MenuElement.DataContext = this;
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            // Only a ClipModel change rebinds the menu; other property changes leave its
            // DataContext as it is.
            if (propertyName == "ClipModel")
            {
                PrepareOpen();
            }
        }

        public IEnumerable<ClipMaskMenuItemModle> ClipMaskItems
        {
            // No list is cached: each read queries the track again and builds new item models.
            get { return CreateClipMaskList(); }
        }

        private IEnumerable<ClipMaskMenuItemModle> CreateClipMaskList()
        {
            // A null collection produces an empty list instead of an exception.
            var clipMasks = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            IList<ClipMaskMenuItemModle> items = new List<ClipMaskMenuItemModle>();

            if (clipMasks != null)
            {
                for (int i = 0; i < clipMasks.Count; i++)
                {
                    // Items built for the menu get no mask editor model. The loop counter becomes
                    // the mask index, and the collection supplies the number that goes into the
                    // name.
                    IClipMaskItemModel clipMaskItemModel = new ClipMaskItemModel(
                        ClipModel.SequenceModel,
                        ClipModel.ClipIndex, ClipModel.TrackIndex, clipMasks[i], (uint)i,
                        (uint)clipMasks.GetClipMaskNameIndex(i), null);

                    // Inserting at position 0 reverses the order, so masks 0, 1, 2 are listed as
                    // 2, 1, 0, with the last mask at the top.
                    items.Insert(0, new ClipMaskMenuItemModle(clipMaskItemModel.Name, clipMaskItemModel));
                }
            }

            return items;
        }

        public ICommand CutAllCommand
        {
            get { return _cutAllCommand; }
        }
        public ICommand CopyAllCommand
        {
            get { return _copyAllCommand; }
        }
        public ICommand DeleteAllCommand
        {
            get { return _deleteAllCommand; }
        }

        public ICommand CutCommand
        {
            get { return _cutCommand; }
        }
        public ICommand CopyCommand
        {
            get { return _copyCommand; }
        }
        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
        }
        public ICommand PasteCommand
        {
            get { return _pasteCommand; }
        }

        //Execute the command to cut the clip mask
        private void ExecuteClipMaskCutCommand(object parameter)
        {
            // Works on the mask that the collection reports as selected; the command parameter is
            // ignored. A null collection is excluded by the can-execute check.
            IClipMaskCollection clipMasksEffects = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            ClipModel.SequenceModel.DoEditAction(EditActions.CutClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, clipMasksEffects.GetSelectedClipMaskIndex(), 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCutCommand(object parameter)
        {
            // Enabled whenever the clip has a mask collection, without checking how many masks it
            // holds or whether one is selected.
            return ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex) != null;
        }

        //Execute the copy clip mask mix command
        private void ExecuteClipMaskCopyCommand(object parameter)
        {
            IClipMaskCollection clipMasksEffects = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            ClipModel.SequenceModel.DoEditAction(EditActions.CopyClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex,
                                                clipMasksEffects.GetSelectedClipMaskIndex(), 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCopyCommand(object parameter)
        {
            return ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex) != null;
        }

        //Executes a command to delete the clip mask mix
        private void ExecuteClipMaskDeleteCommand(object parameter)
        {
            IClipMaskCollection clipMasksEffects = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            ClipModel.SequenceModel.DoEditAction(EditActions.DelClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex,
                                                clipMasksEffects.GetSelectedClipMaskIndex(), 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskDeleteCommand(object parameter)
        {
            return ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex) != null;
        }

        //Execute the command to paste the clip mask mix
        private void ExecuteClipMaskPasteCommand(object parameter)
        {
            IClipMaskCollection clipMasksEffects = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            ClipModel.SequenceModel.DoEditAction(EditActions.InsertClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex,
                    clipMasksEffects.GetSelectedClipMaskIndex(), 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskPasteCommand(object parameter)
        {
            // Paste is the only single-mask command that asks the sequence model first.
            IClipMaskCollection clipMasksEffects = ClipModel.Track.GetClipMaskEffects(ClipModel.ClipIndex);
            if (clipMasksEffects == null)
            {
                return false;
            }

            // Sends the same InsertClipMask action that the execute handler uses, but as a Query,
            // and uses only its CanDo answer.
            IEditActionResult result = ClipModel.SequenceModel.DoEditAction(EditActions.InsertClipMask, EditActionType.Query,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex,
                    clipMasksEffects.GetSelectedClipMaskIndex(), 0));

            return result.CanDo;
        }

        //Execute the command to cut all clip masks
        private void ExecuteClipMaskCutAllCommand(object parameter)
        {
            // The all variants pass 0 as the mask index and never read the collection.
            ClipModel.SequenceModel.DoEditAction(EditActions.CutAllClipMask, EditActionType.Simulate,
               new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCutAllCommand(object parameter)
        {
            // Always enabled, even when the clip has no mask collection.
            return true;
        }

        //Execute the copy clip mask mix command
        private void ExecuteClipMaskCopyAllCommand(object parameter)
        {
            // Same as cut-all, with the CopyAllClipMask action.
            ClipModel.SequenceModel.DoEditAction(EditActions.CopyAllClipMask, EditActionType.Simulate,
                    new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskCopyAllCommand(object parameter)
        {
            // Always enabled, even when the clip has no mask collection.
            return true;
        }

        //Executes a command to delete the clip mask mix
        private void ExecuteClipMaskDeleteAllCommand(object parameter)
        {
            // Same as cut-all, with the DelAllClipMask action.
            ClipModel.SequenceModel.DoEditAction(EditActions.DelAllClipMask, EditActionType.Simulate,
                new EditActionParameterClipMask(ClipModel.TrackIndex, ClipModel.ClipIndex, 0, 0));
        }

        //Query the clip mask can perform a command
        private bool CanExecuteClipMaskDeleteAllCommand(object parameter)
        {
            // Always enabled, even when the clip has no mask collection.
            return true;
        }

		private IBaseClipContextMenuModel ContextMenuModel
		{
		    // The 'as' cast yields null when Model is of another type, and reading ClipModel then
		    // throws a NullReferenceException.
		    get { return Model as IBaseClipContextMenuModel; }
		}

		private ISequenceClipModel ClipModel
		{
		    // Read again on every use, so each command acts on the model's current clip and not on
		    // the clip present when the menu was built.
		    get { return ContextMenuModel.ClipModel; }
		}
        
		/// <summary>
		/// Set in the constructor and exposed as ICommand through the properties above.
		/// </summary>
		private readonly ICommand _cutAllCommand;
        private readonly ICommand _copyAllCommand;
        private readonly ICommand _deleteAllCommand;
        private readonly ICommand _copyCommand;
        private readonly ICommand _cutCommand;
        private readonly ICommand _pasteCommand;
        private readonly ICommand _deleteCommand;
    }
}
