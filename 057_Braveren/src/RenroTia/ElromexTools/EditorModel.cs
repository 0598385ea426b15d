/*
 * Editor model that sits in a tree of models and carries a name, a file path, a current object and
 * an optional context navigation model, and it passes activation down to nested editors. It
 * creates its command sequence either as a sub-sequence of a parent's sequence or as a new
 * sequence whose notifications go through the WPF application dispatcher. Closing goes through
 * SaveAndClose or CancelAndClose, and both end in Shutdown. Shutdown first shuts down nested
 * models from last to first, lets ShuttingDown listeners veto, then drops the navigator and the
 * sequence and removes the editor from its parent. The multi-camera handler exports a sequence to
 * XML, runs an external editing step and loads the result back through commands. Each added or
 * removed nested model is announced to this editor and to every EditorModel above it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using SaveDialogNS;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.Commands.MultiCamSDK;
using UEIPCS;
using System.Xml.XPath;

namespace Braveren.RenroTia.ElromexTools
{
    public class EditorModel : CommandEnabledModel, IEditorModel
    {


        /// <summary>
        /// Name and FilePath start as empty strings rather than null.
        /// </summary>
        public EditorModel()
        {
            _Name = "";
            _FilePath = "";
        }

        private string _Name;
        public virtual string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public virtual string Describe
        {
            get
            {
                return "EditorModel";
            }
        }

        public virtual string EditorWindowName => null;
        private bool _IsFullsized = true;

        /// <summary>
        /// Unlike the other properties, this setter raises no change notification.
        /// </summary>
        public virtual bool IsFullsized
        {
            get
            {
                return _IsFullsized;
            }
            set
            {
                _IsFullsized = value;
            }
        }

        private bool _IsActive;
        /// <summary>
        /// A change is announced, then pushed to the direct nested editors, and each of them pushes
        /// it further down through its own setter. A nested editor that is shutting down is always
        /// set to false, so activating the parent never reactivates a closing child.
        /// </summary>
        public virtual bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                if (_IsActive != value)
                {
                    _IsActive = value;
                    OnPropertyChanged("IsActive");
                    foreach (IModel model in NestedModels)
                    {
                        if (model is IEditorModel)
                        {
                            IEditorModel editor = (model as IEditorModel);
                            editor.IsActive = value && !editor.IsShuttingDown;
                        }
                    }
                }
            }
        }

        public virtual void Deactivate()
        {
            IsActive = false;
        }

        private string _FilePath = "";
        public virtual string FilePath
        {
            get
            {
                return _FilePath;
            }

            set
            {
                if (_FilePath != value)
                {
                    _FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// Always true here, so Save(bool) always goes on to the save logic unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool Dirty => true;

        public virtual object objData { get; set; }

        private object _CurrentObject;

        public virtual object CurrentObject
        {
            get
            {
                return _CurrentObject;
            }

            set
            {
                if (_CurrentObject != value)
                {
                    _CurrentObject = value;
                    OnPropertyChanged("CurrentObject");
                }
            }
        }

        /// <summary>
        /// A previous navigator is shut down and removed only if this editor owned it. A new
        /// navigator becomes a nested model only when it is owned, so this editor's Shutdown loop
        /// also shuts it down. An unowned navigator is only referenced and has its event hooked.
        /// </summary>
        public virtual void SetContextNavigationModel(IModel ContextModel, bool bShutdownOnEditorClose)
        {
            if ((ContextNavigationModel != null) && (_bShutdownContextNavigatorOnClose == true))
            {
                ContextNavigationModel.Shutdown();
                this.RemoveNestedModel(ContextNavigationModel);
            }

            ContextNavigationModel = ContextModel;
            _bShutdownContextNavigatorOnClose = bShutdownOnEditorClose;

            if (_bShutdownContextNavigatorOnClose == true)
            {
                AddNestedModel(ContextNavigationModel);
            }
        }



        private bool _bShutdownContextNavigatorOnClose;
        /// <summary>
        /// Passed to ShuttingDown listeners as bCancelAndClose. It is true when the close discards
        /// changes.
        /// </summary>
        private bool _bCancelAndClose;
        private IModel _contextNavigationModel;
        public virtual IModel ContextNavigationModel
        {
            get
            {
                return _contextNavigationModel;
            }
            // Moves the EditingObjectChanged subscription from the old navigator to the new one.
            // Only navigators that implement IContextNavigationModel are hooked.
            protected set
            {
                if (_contextNavigationModel != null)
                {
                    if (_contextNavigationModel is IContextNavigationModel)
                    {
                        ((IContextNavigationModel)_contextNavigationModel).EditingObjectChanged -= OnEditingObjectChanged;
                    }
                }

                _contextNavigationModel = value;

                if (_contextNavigationModel != null)
                {
                    if (_contextNavigationModel is IContextNavigationModel)
                    {
                        ((IContextNavigationModel)_contextNavigationModel).EditingObjectChanged += OnEditingObjectChanged;
                    }
                }
            }
        }

        protected virtual void OnEditingObjectChanged(IContextNavigationModel sender, object _objData, string hint)
        {
        }


        private bool _IsShuttingDown = false;

        public bool IsShuttingDown
        {
            get
            {
                return _IsShuttingDown;
            }
        }

        /// <summary>
        /// Listeners set bCancelShutdown to veto the close. bCancelAndClose tells them whether
        /// changes are being discarded.
        /// </summary>
        public class EditorModelShuttingDownEventArgs : ModelShuttingDownEventArgs
        {
            public bool bCancelShutdown;
            public bool bCancelAndClose { get; internal set; }
        }

        public override bool Shutdown()
        {
            // Always takes the last nested model, so the loop moves on only when that model's
            // Shutdown removes it from this list, as EditorModel.Shutdown does through
            // ParentModel.RemoveNestedModel. A failing nested editor stops the close and leaves
            // the remaining nested models in place.
            while (NestedModels.Count > 0)
            {
                IModel detachingModel = NestedModels[NestedModels.Count - 1];
                bool bResult = detachingModel.Shutdown();
                if ((detachingModel is IEditorModel) && (bResult == false))
                {


                    return false;
                }
            }

            EditorModelShuttingDownEventArgs args = new EditorModelShuttingDownEventArgs();

            args.bCancelShutdown = false;
            args.bCancelAndClose = _bCancelAndClose;
            // Set before the event so listeners and IsActive see the closing state, and reset when
            // a listener vetoes.
            _IsShuttingDown = true;

            RaiseShuttingDownEvent(args);

            if (args.bCancelShutdown == true)
            {
                _IsShuttingDown = false;
                return false;
            }

            // Order matters here. The navigator is unhooked first, redo history is reset while the
            // sequence is still reachable, and nulling the sequence unhooks handlers and clears
            // nested holders. Removing this editor from its parent comes last and fires
            // NestedModelRemoved up the chain.
            ContextNavigationModel = null;
            if (CommandSequence != null)
            {
                CommandSequence.ResetRedo();
            }

            CommandSequence = null;



            if (ParentModel != null)
            {
                ParentModel.RemoveNestedModel(this);
            }

            return true;
        }

        public virtual bool Save()
        {
            // Clears any earlier discard request, then saves nested editors in order and stops at
            // the first one that fails. It returns true when there are none.
            _bCancelAndClose = false;

            foreach (IModel detachingModel in NestedModels)
            {
                if (detachingModel is IEditorModel)
                {
                    if ((detachingModel as IEditorModel).Save() == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected ICommandSequence ParentCommandSequence { get; set; }

        //Original Commandsequence for Editor
        //If you are in Editor-Stack and Commandsequence is set - we will create a SubCommandSequence
        public virtual void CreateCommandSequence(string strCommandSeqName, ICommandSequence _ParentCommandSequence = null)
        {
            // The static counter is read and then incremented, so names stay unique across every
            // editor in the process. For example, "Timeline" with the counter at 3 gives
            // "SubSequence Edit (Timeline) 3" under a parent, or "Timeline 3" without one.
            ParentCommandSequence = _ParentCommandSequence;

            if (ParentCommandSequence != null)
            {
                CommandSequence = ParentCommandSequence.CreateCommandSubSequence("SubSequence Edit (" + strCommandSeqName + ") " + _instance++);
                return;
            }

            // Notifications are dispatched on Application.Current's dispatcher, so this branch
            // needs a running WPF application.
            CommandSequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence(strCommandSeqName + " " + _instance++, true, new WPFCommandNotificationDispatcher(Application.Current.Dispatcher));

        }

        /// <summary>
        /// Shared by all editors and never reset.
        /// </summary>
        private static long _instance = 0;

        public void AddNestedEditorModel(IEditorModel editor)
        {
            AddNestedModel(editor);
        }

        public virtual bool Save(bool bAskToSave)
        {
            // A clean editor counts as saved and skips both the prompt and the save.
            if (Dirty == false)
                return true;

            return ExecuteSaveLogic(bAskToSave);
        }

        /// <summary>
        /// Asking gives three outcomes. Cancel returns false, which aborts the close. Don't save
        /// discards changes and returns true, so the close proceeds. Save falls through to Save().
        /// Without asking, it goes straight to Save().
        /// </summary>
        protected bool ExecuteSaveLogic(bool bAskToSave)
        {
            if (bAskToSave == true)
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                SaveDialog dialog = new SaveDialog(bAskToSave, Name, false);

                dialog.ShowDialog();

                if (dialog.WasCanceled == true)
                {
                    return false;
                }


                if (dialog.DoSave == false)
                {
                    OnDontSaveClose();
                    return true;
                }
            }
            
            return Save();
        }
        /// <summary>
        /// Marks the close as a discard, resets the trim state held on JalreVia, and undoes every
        /// command in the sequence.
        /// </summary>
        protected virtual void OnDontSaveClose()
        {
            _bCancelAndClose = true;
            JalreVia.isTrimChanges = false;
            JalreVia.trimLeftIndex = 0;
            JalreVia.trimRightIndex = 0;
            UndoAll();
        }


        /// <summary>
        /// Runs only in multi-camera view with a sequence. It exports the sequence to XML, lets the
        /// check dialog inspect it, hands it to the external SDK, and on success loads the result
        /// back, deletes the temporary files and saves without asking. If the dialog declines, the
        /// method returns and the editor stays open. Every other failure ends in CancelAndClose.
        /// </summary>
        public void HandlerTimeLineForMultiCamera()
        {
            if (JalreVia.IsMultiCameraView && CommandSequence != null)
            {
                //read multi-cam sequence
                string stCamWorkingFolder = PublicInterface.Get<Braveren.AppFramework.ISettings>().ExpandSymbolicPath("?{UserCompanyDoc}") + StringTranslator.GetString("MNS.FilterAllASM");
                // The export file sits in the TEMP folder. The same path is the check dialog's
                // input and the SDK's input, and it is deleted after a successful load.
                string stCamInputXML = Environment.GetEnvironmentVariable("TEMP") + "\\TXVsdGlDYW1SZXR1cm4=.xml";

                ISequenceSaveToMultiCamXMLCommand saveToMultiCamXMLCommand = CreateCommand<ISequenceSaveToMultiCamXMLCommand>();
                saveToMultiCamXMLCommand.SetSequence(JalreVia.MultiCameraSequenceObjectId);
                saveToMultiCamXMLCommand.SetEditMode(SequenceEditMode.CameraSelect);
                saveToMultiCamXMLCommand.SetSavePath(stCamInputXML);

                // The export's result is not checked. The check dialog reads the file that was
                // written.
                ExecuteCommand(saveToMultiCamXMLCommand, false, false);

                //check is valid multi-cam sequence
                CheckMultiCameraCorrectionsDialog dialog = new CheckMultiCameraCorrectionsDialog();
                if (!dialog.ShowDialog(stCamInputXML))
                {
                    return;
                }

                IMultiCamSDKCommand multiCamSDKCommand = CreateCommand<IMultiCamSDKCommand>();
                // A null command skips the SDK step and falls through to CancelAndClose.
                if (multiCamSDKCommand != null)
                {
                    //call Multi-camera SDK
                    MULTICAM_DB_PARAM param = new MULTICAM_DB_PARAM()
                    {
                        hwnd = JalreVia.GetActiveWindow(),
                    };


                    // The SKU picks the capability value and video track count: Plus gives 2 and
                    // 4, Ultimate gives 6 and 6, and any other code gives 1 and 2.
                    PixieSKUCode skuCode = PublicInterface.Get<IPixieHandler>().SKU;
                    switch (skuCode)
                    {
                        case PixieSKUCode.Plus:
                            {
                                param.dwCameraCapabilities = 2;
                                param.videoTrackNum = 4;
                                break;
                            }
                        case PixieSKUCode.Ultimate:
                            {
                                param.dwCameraCapabilities = 6;
                                param.videoTrackNum = 6;
                                break;
                            }
                        default:
                            {
                                param.dwCameraCapabilities = 1;
                                param.videoTrackNum = 2;
                                break;
                            }
                    }

                    string lang = JalreVia.GetLanguage2();
                    param.szLanguage = lang;
                    param.szInputXML = stCamInputXML;
                    param.szWorkingFolder = stCamWorkingFolder;

                    multiCamSDKCommand.Param = param;
                    UEIPAdapter.Trace("MultiCam edit window - SDK", "Open");

                    multiCamSDKCommand.OpenMultiCamSDK();

                    UEIPAdapter.Trace("MultiCam edit window - SDK", "Close");
                    // Success needs ExeOk and at least one output file. Both are read back from
                    // the command's Param after the SDK call returns.
                    if (multiCamSDKCommand.Param.result == MultiCamResult.ExeOk && multiCamSDKCommand.Param.szOutputXMLFiles.Count > 0)
                    {
                        MultiCameraConversion conversion = new MultiCameraConversion();
                        string stInputXML = multiCamSDKCommand.Param.szOutputXMLFiles[0];
                        conversion.CreateMultiCamera(multiCamSDKCommand.Param.szOutputXMLFiles[0]);
                        // The .mcam name is the working folder plus the output's name without its
                        // extension. For example, folder C:\w and output a.xml give C:\w\a.mcam.
                        string stCamFile = multiCamSDKCommand.Param.szWorkingFolder + "\\" + Path.GetFileNameWithoutExtension(stInputXML) + ".mcam";

                        //copy mixed trim info
                        string trimBaseXML = stInputXML;
                        string trimBaseCamFile = stCamFile;
                        // With several outputs, the first one is converted on its own, removed,
                        // and the rest are converted together. The last remaining output's .mcam
                        // becomes the file to load. For example, outputs [a, b, c] load from
                        // c.mcam.
                        if (multiCamSDKCommand.Param.szOutputXMLFiles.Count > 1)
                        {
                            multiCamSDKCommand.Param.szOutputXMLFiles.RemoveAt(0);
                            conversion.CreateMultiCamera(multiCamSDKCommand.Param.szOutputXMLFiles, true);
                            trimBaseXML = multiCamSDKCommand.Param.szOutputXMLFiles[multiCamSDKCommand.Param.szOutputXMLFiles.Count - 1];
                            trimBaseCamFile = multiCamSDKCommand.Param.szWorkingFolder + "\\" + Path.GetFileNameWithoutExtension(trimBaseXML) + ".mcam";
                        }

                        ISequenceLoadFromMultiCamXMLCommand loadFromMultiCamXMLCommand = CreateCommand<ISequenceLoadFromMultiCamXMLCommand>();
                        loadFromMultiCamXMLCommand.SetSequence(JalreVia.MultiCameraSequenceObjectId);
                        loadFromMultiCamXMLCommand.SetEditMode(SequenceEditMode.CameraSelect);
                        loadFromMultiCamXMLCommand.SetLoadPath(trimBaseCamFile);
                        
                        // A failed load discards all changes and closes the editor.
                        if (!ExecuteCommand(loadFromMultiCamXMLCommand, false, false))
                        {
                            CancelAndClose();
                            return;
                        }

                        // The deletions cover only the export file, the first output XML and its
                        // .mcam.
                        if (File.Exists(stCamInputXML))
                        {
                            File.Delete(stCamInputXML);
                        }

                        if (File.Exists(stInputXML))
                        {
                            File.Delete(stInputXML);
                        }

                        if (File.Exists(stCamFile))
                        {
                            File.Delete(stCamFile);
                        }

                        // false means no save prompt is shown.
                        SaveAndClose(false);
                        return;
                    }
                }
            }
            // Reached when not in multi-camera view, with no sequence, with no SDK command, or
            // when the SDK reports no usable result.
            CancelAndClose();

        }

        private void UndoAll()
        {
            // UndoAll is called only when there is something to undo.
            if (CommandSequence != null && CommandSequence.UndoCount > 0)
            {
                CommandSequence.UndoAll();
            }
        }

        /// <summary>
        /// Returns true once saving succeeds, even if a ShuttingDown listener then vetoes and the
        /// editor stays open.
        /// </summary>
        public virtual bool SaveAndClose(bool bAskToSave)
        {
            _bCancelAndClose = false;
            if (Save(bAskToSave) == true)
            {
                this.Shutdown();
                return true;
            }

            return false;
        }

        public virtual void CancelAndClose()
        {
            // The flag is set before Shutdown so listeners receive bCancelAndClose as true. The
            // undo has to run first because Shutdown drops the sequence.
            _bCancelAndClose = true;
            UndoAll();
            this.Shutdown();
        }

        public virtual void SaveDefaultOpenFolder(string newFolder)
        {
            // override in inherited classes for specialized actions on selection from Open Recent menu
        }

        /// <summary>
        /// By default the editor accepts no document changes.
        /// </summary>
        public virtual bool IsUpdateAllowed(DocumentChangedEventArgs changes)
        {
            return false;
        }

        private IPixieHelper _isFeatureEnabled;
        /// <summary>
        /// Fetched on first access and cached.
        /// </summary>
        public IPixieHelper IsFeatureEnabled => _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());



        /// <summary>
        /// Calls inside this class bind to this copy. Unlike the base method, it never touches
        /// IsSimulationMode or cancels a running simulation.
        /// </summary>
        private bool ExecuteCommand(ICommand command, bool simulate, bool testOnly)
        {
            if (CommandSequence == null)
            {
                return false;
            }

            var canExecute = command.CanDo();
            if (testOnly == true) return canExecute;

            if (!canExecute)
            {
                return false;
            }

            command.Simulate = simulate;

            try
            {
                if (simulate)
                {
                    CommandSequence.ExecuteAsync(command);
                }
                else
                {
                    CommandSequence.Execute(command);
                }
            }
            catch (Exception e)
            {
                DebugLog.Trace(DebugUser.Af.Default.Warning, "Exception '{0}' while executing command: CommandName={1}", e.Message, command.Name);
                canExecute = false;
            }


            return canExecute;
        }


        public virtual bool IsUndoEnable()
        {
            return true;
        }

        public bool IsInitialized { get; private set; }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // Set only after the base initialization has completed.
            IsInitialized = true;
        }

        public event NestedModelAddedEventHandler NestedModelAdded;
        public event NestedModelRemovedEventHandler NestedModelRemoved;

        /// <summary>
        /// This editor and every editor above it hear of the added model.
        /// </summary>
        public override void AddNestedModel(IModel model)
        {
            // Checked before the base call, so a null model or one that is already nested adds
            // nothing and raises no event. The walk skips ancestors that are not EditorModel but
            // keeps climbing past them.
            bool added = model != null && !NestedModels.Contains(model);
            base.AddNestedModel(model);
            if (!added)
                return;
            for (IModel m = this; m != null; m = m.ParentModel)
            {
                EditorModel editor = m as EditorModel;
                if (editor != null && editor.NestedModelAdded != null)
                    editor.NestedModelAdded(model);
            }
        }

        public override void RemoveNestedModel(IModel model)
        {
            // A model that was not nested raises no event. Because Shutdown removes the editor
            // from its parent here, closing an editor notifies every EditorModel above it.
            bool removed = NestedModels.Contains(model);
            base.RemoveNestedModel(model);
            if (!removed)
                return;
            for (IModel m = this; m != null; m = m.ParentModel)
            {
                EditorModel editor = m as EditorModel;
                if (editor != null && editor.NestedModelRemoved != null)
                    editor.NestedModelRemoved(model);
            }
        }
    }
}
