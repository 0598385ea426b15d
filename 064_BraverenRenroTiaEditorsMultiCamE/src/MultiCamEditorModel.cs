/*
 * Builds the multi-cam editor model. On construction it nests a compact library model set to
 * multi-cam mode and a track model linked back to this model, then records itself as the static
 * current model. Each track edit goes through OnDoEdit, which wraps it in a command carrying an
 * undo/redo action bound to this model. When the command sequence undoes or redoes that command,
 * the action calls OnUndo or OnRedo, which raise a Dirty change and forward to UndoRedoEvent.
 */
using System;
using System.ComponentModel;
using System.Text;

using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

using System.Diagnostics;
using Braveren.TaltaNia.AssetDb;
using UEIPCS;

namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    /// <summary>
    /// Sends every undo and redo to the model that made the edit, or to the static current
    /// model when none is set.
    /// </summary>
    [Serializable()]
    class MultiCamEditorModelUndoRedo : IMultiCamTrackAction
    {
        /// <summary>
        /// Not serialized, so a deserialized action has no model and falls back to
        /// CurrentMultiCamEditorModel.
        /// </summary>
        [NonSerialized]
        internal MultiCamEditorModel Model;

        public MultiCamEditorModelUndoRedo()
        { }

        public bool Undo(MultiCamTrackParam para)
        {
            return (Model ?? MultiCamEditorModel.CurrentMultiCamEditorModel).OnUndo(para);
        }

        public bool Redo(MultiCamTrackParam para)
        {
            return (Model ?? MultiCamEditorModel.CurrentMultiCamEditorModel).OnRedo(para);
        }
    }

    class MultiCamEditorModel : EditorModel, IMultiCamEditorModel, IPublicInterface
    {
        /// <summary>
        /// Every constructor call overwrites this, so it holds the model created most recently.
        /// </summary>
        public static MultiCamEditorModel CurrentMultiCamEditorModel = null;

        public string Description
        {
            get { return "MultiCam Editor Model"; }
        }

        public override bool Shutdown()
        {
            UEIPAdapter.Trace("MultiCam start window", "Close");
            
            TAUManager.UnregisterObject("MultiCamEditorModel");

            MemDebug.ShouldCollect(
                this,
                typeof(MultiCamEditorModel).Name,
                "MultiCamEditorModel");
            base.Shutdown();
            return true;
        }

        IRichLibraryModel _compactLibraryModel = null;
        public IRichLibraryModel CompactLibraryModel
        {
            get { return _compactLibraryModel; }
        }

        public MultiCamEditorModel()
        {
            UEIPAdapter.Trace("MultiCam start window", "Open");
            
            _compactLibraryModel = ClassTypeImplementingInterface.CreateInstance<IRichLibraryModel>();

            // Each nested model is set up and added only when its creation yields an instance;
            // otherwise it is skipped.
            if (_compactLibraryModel != null)
            {
                _compactLibraryModel.OpenEditorOnExecute = true;
                _compactLibraryModel.IsMultiCam = true;
                _compactLibraryModel.IsFullsized = false;

                _compactLibraryModel.LibraryModel.IsMultiCamModel = true;

                AddNestedModel(_compactLibraryModel);
            }
            
            IMultiCamTrackModel _multicamtrackmodel = ClassTypeImplementingInterface.CreateInstance<IMultiCamTrackModel>();

            if (_multicamtrackmodel != null)
            {
                _multicamtrackmodel.MultiCamEditorModel = this;
                
                AddNestedModel(_multicamtrackmodel);
            }

            CurrentMultiCamEditorModel = this;            
        }

        public override object objData
        {
            set
            {
                base.objData = value;
                // Assigning data resets the title to the bare translated title.
                SetEditorName(string.Empty);
            }
        }

        public override bool Save(bool bAskToSave)
        {
            // Check if dirty, otherwise we set dirty unnecessarily all the time.
            if (!Dirty)
            {
                return true;
            }

            return ExecuteSaveLogic(false);
        }

        private ID _sourceID = ID.InvalidId;

        private ID SourceID
        {
            get { return _sourceID; }

            set
            {
                // The title is reset only when the ID actually changes.
                if (value != _sourceID)
                {
                    _sourceID = value;
                    SetEditorName(string.Empty);
                }
            }
        }

        private void SetEditorName(string MultiCamName)
        {
            Name = StringTranslator.GetString("MultiCamEditor.MultiCamTitle") + MultiCamName;
        }

        public void OnDoEdit(EditType action, MultiCamTrackParam para)
        {
            IMultiCamTrackCommand command = CreateCommand<IMultiCamTrackCommand>();
            // The action holds this model, so undo and redo reach the editor that made the edit.
            command.TrackAction = new MultiCamEditorModelUndoRedo() { Model = this };
            command.TrackParam = para;
            CommandSequence.Execute(command);
            OnPropertyChanged("Dirty");
        }

        public delegate bool UndoRedoEventHander(MultiCamTrackParam para, bool IsUndo);

        public UndoRedoEventHander UndoRedoEvent = null;

        public bool OnUndo(MultiCamTrackParam para)
        {
            OnPropertyChanged("Dirty");
            // UndoRedoEvent must be assigned before any undo or redo runs. The Dirty change is
            // raised first, and the delegate's result is returned to the command.
            return UndoRedoEvent(para, true);
        }

        public bool OnRedo(MultiCamTrackParam para)
        {
            OnPropertyChanged("Dirty");
            return UndoRedoEvent(para, false);
        }
    }
}
