/*
 * Adds DVD menu-button editing to the player model: three commands turn selected layers into
 * buttons, turn them back into plain layers, and change the button type. Each command's execute
 * method builds a title command with CreateTitleCommand, fills in its parameters and runs it
 * through CommandSequence.Execute. If creation returns null, the command does nothing. The
 * can-execute checks all depend on IsButtonMemberSelected: making a button needs no selected
 * button member, while the other two need at least one. RefreshCmdCanExec re-raises
 * CanExecuteChanged for the three commands so bound controls check again. Media drops are accepted
 * only when they contain menu-button assets and land on empty space.
 */
using System;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Implements IDVDPlayerModel interface.
    /// </summary>
    public class DVDPlayerModel : IMGPlayerModel, RenroTia.Api.IDVDPlayerModel
    {
        #region private vars

        /// <summary>
        /// These back the public ICommand properties and are assigned only in the constructor, so
        /// bound controls keep the same instances.
        /// </summary>
        private ModelCommand _convertLayerToButtonCommand;
        private ModelCommand _convertButtonToLayerCommand;
        private ModelCommand _changeButtonTypeCommand;
        /// <summary>
        /// Set once in the constructor and used by CanAddButtonToInlayCommand to recognise dropped
        /// menu-button assets.
        /// </summary>
        private uint _menuButtonAssetType;
        #endregion

        #region Public Interface

        public ICommand ConvertLayerToButtonCommand
        {
            get { return _convertLayerToButtonCommand; }
        }

        private void ConvertLayerToButtonCommandExecute (object Parameter)
        {
            // Parameter must be a boxed DVDButtonType; null or any other value makes the call do
            // nothing.
            if (Parameter is DVDButtonType)
            {
                DVDButtonType btnType = (DVDButtonType)Parameter;

                ICreateDVDButtonFromSelectionTitleCommand cmd =
                    CreateTitleCommand<ICreateDVDButtonFromSelectionTitleCommand> ();
                if (cmd == null)
                    return;
                cmd.ButtonType = btnType;
                CommandSequence.Execute ((AppFramework.ICommand)cmd);
            }
        }

        /// <summary>
        /// Enabled only while no selected layer belongs to a DVD button; with no Adapter
        /// IsButtonMemberSelected returns false, so this stays enabled.
        /// </summary>
        private bool ConvertLayerToButtonCommandCanExecute (object Parameter)
        {
            return !IsButtonMemberSelected ();
        }

        public ICommand ConvertButtonToLayerCommand
        {
            get { return _convertButtonToLayerCommand; }
        }

        private void ConvertButtonToLayerCommandExecute (object Parameter)
        {
            // Takes no button type: Parameter is ignored.
            IRemoveDVDButtonFromSelectionTitleCommand cmd =
                 CreateTitleCommand<IRemoveDVDButtonFromSelectionTitleCommand> ();
            if (cmd == null)
                return;
            CommandSequence.Execute ((AppFramework.ICommand)cmd);
        }

        /// <summary>
        /// The inverse of ConvertLayerToButtonCommandCanExecute, so at any moment exactly one of
        /// the two convert commands is enabled.
        /// </summary>
        private bool ConvertButtontoLayerCommandCanExecute (object Parameter)
        {
            return IsButtonMemberSelected ();
        }

        public ICommand ChangeButtonTypeCommand
        {
            get { return _changeButtonTypeCommand; }
        }

        /// <summary>
        /// Follows the same path as ConvertLayerToButtonCommandExecute but builds the set-type
        /// command, which is enabled only when a button member is selected.
        /// </summary>
        private void ChangeButtonTypeCommandExecute (object Parameter)
        {
            if (Parameter is DVDButtonType)
            {
                DVDButtonType btnType = (DVDButtonType)Parameter;

                ISetDVDButtonTypeFromSelectionTitleCommand cmd =
                    CreateTitleCommand<ISetDVDButtonTypeFromSelectionTitleCommand> ();
                if (cmd == null)
                    return;
                cmd.ButtonType = btnType;
                CommandSequence.Execute ((AppFramework.ICommand)cmd);
            }
        }

        private bool ChangeButtonTypeCommandCanExecute (object Parameter)
        {
            return IsButtonMemberSelected ();
        }

        public void AddButtonToInlayCommand (IList<IDbObject> DbObjectsDropped,System.Windows.Point DropPosition)
        {
            // One command collects an insert for every dropped object, so the whole drop runs as a
            // single Execute.
            ICreateDVDButtonLayersTitleCommand addCmd = CreateTitleCommand<ICreateDVDButtonLayersTitleCommand> ();
            if (addCmd == null)
                return;

            // Add a layer-insert operation for each media item
            foreach (IDbObject dbobj in DbObjectsDropped)
            {
                // Objects without a Record are skipped; the remaining ones are inserted by record
                // Guid.
                if (dbobj.Record != null)
                    addCmd.AddInsertInfo (
                        new Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo (dbobj.Record.Guid));
            }

            // The drop point is converted with NormalizeXY into world coordinates before it is
            // stored, so the command gets normalised values and not raw control pixels.
            System.Windows.Point normalPos = NormalizeXY (DropPosition,NormalizeTypes.world);
            addCmd.PositionX = normalPos.X;
            addCmd.PositionY = normalPos.Y;

            CommandSequence.Execute ((AppFramework.ICommand)addCmd);
        }

        public bool CanAddButtonToInlayCommand (List<IDbObject> dbObjects,System.Windows.Point DropPosition)
        {
            // Both tests must pass: for example, a list holding a menu button dropped onto an
            // existing object (id not -1) is rejected.
            if (DbObjectsContains (_menuButtonAssetType,dbObjects) && (GetObjectIdAtPosition (DropPosition) == -1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        
        #region Ctor

        public DVDPlayerModel ()
        {
            // Resolved before the commands are created.
            _menuButtonAssetType = RenroTia.ElromexTools.AssetDbHelper.GetTypeId (DVDEditorAssetTypes.MenuButton);

            _convertLayerToButtonCommand = new ModelCommand (new ModelCommandExecute (ConvertLayerToButtonCommandExecute),new ModelCommandCanExecute (ConvertLayerToButtonCommandCanExecute));
            _convertButtonToLayerCommand = new ModelCommand (new ModelCommandExecute (ConvertButtonToLayerCommandExecute),new ModelCommandCanExecute (ConvertButtontoLayerCommandCanExecute));
            _changeButtonTypeCommand = new ModelCommand (new ModelCommandExecute (ChangeButtonTypeCommandExecute),new ModelCommandCanExecute (ChangeButtonTypeCommandCanExecute));
        }
        /// <summary>
        /// True only in menu mode and only for objects the titler reports as DVD button media;
        /// outside menu mode every drop is handled.
        /// </summary>
        public bool IgnoreMediaDropOnButton (int objectId)
        {
            // Ignore media dropped onto buttons during dvd editing
            return IsMenuMode && Adapter.Titler.IsDVDButtonMedia (objectId);
        }

        protected override void RefreshCmdCanExec ()
        {
            // The base commands refresh first, then the three DVD commands raise
            // CanExecuteChanged.
            base.RefreshCmdCanExec ();
            _convertLayerToButtonCommand.OnCanExecuteChanged ();
            _convertButtonToLayerCommand.OnCanExecuteChanged ();
            _changeButtonTypeCommand.OnCanExecuteChanged ();
        }

        private bool IsButtonMemberSelected ()
        {
            if (Adapter == null)
                return false;

            // Returns true at the first selected layer id that is a button member; an empty
            // selection gives false.
            foreach (Int32 id in SelectedLayers)
            {
                if (Adapter.Titler.IsDVDButtonMember (id))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
