/*
 * Loads a title or menu for editing from whatever is assigned to objData, attaches the matching
 * document, and keeps the player, the nested panels and the save commands in step with it. The
 * four sources are a timeline title clip, an imported title clip definition, a library title asset
 * (edited as a copy) and a title project file. SetDocument is the central step: it records the
 * version that Dirty compares against, subscribes to document changes, hands the document to the
 * nested title panels and opens the player. Reset and CloseDocument undo that, and they close the
 * document only when it was opened from the library, since the editor then owns it. Once the
 * player reports ready, its titler is wired up and this model becomes the Adapter of every nested
 * title panel. Document, titler and command callbacks are marshalled onto the application
 * dispatcher, and in the Is21Timeline mode a native panorama view converts pointer positions
 * through the clip's panorama effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using ClipEditor = Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using System.Windows.Threading;
using Braveren.TaltaNia.Commands.Documents;
using System.Windows.Input;
using System.Windows.Media;

//***********************************************************************

namespace TitleEditorNS
{
    /// <summary>
    /// Acts as its own IIMGAdapterModel: once the player reports a titler, this instance is what
    /// every nested IBaseTitleEditorModel receives as Adapter, and it is cleared to null again when
    /// the player goes down or on Reset.
    /// </summary>
    internal class TitleEditorModel : EditorModel, ITitleEditorModel, IIMGAdapterModel, IPublicInterface
    {
        const string BlankTitleGuidString = "{47ba1521-1088-414f-94e7-ea08ff57b930}";
        TitleEditorType _titleEditorType;
        ITitler _titler = null;
        /// <summary>
        /// Object the titler edits. It is the timeline title object, the title clip definition, or
        /// the root of a library document. DoSave and DoSaveAs build a new document around it, and
        /// the panorama code uses it to find the clip index on _track.
        /// </summary>
        ID _sourceID = null;
        ID _viewID = null;

        ModelCommand _openCommand;
        ModelCommand _saveCommand;
        ModelCommand _saveAsCommand;

        //360 Editor
        private IntPtr _panoramaViewPtr = IntPtr.Zero;
        /// <summary>
        /// Stored together with _nestedEditorObjToEdit when a nested editor opens.
        /// OnNestedEditorShuttingDown calls it once with that object and then clears it.
        /// </summary>
        NestedEditorClosedDelegate _openNestedEditorCallback;
        ObjectsInDocument _nestedEditorObjToEdit;
        ModelCommand _openNestedEditorCommand;

        ModelCommand _toggleColorPickerCommand;
        ModelCommand _showColorPickerCommand;
        ModelCommand _hideColorPickerCommand;
        /// <summary>
        /// Its State mirrors the player's IsFullScreen through OnTitlePlayerChanged. The
        /// constructor also hands it to the bottom bar so both drive the same command.
        /// </summary>
        StateModelCommand _fullScreenCommand;

        #region public properties
        bool _iscolorPickerVisible;
        string _colorPickerCaption;
        IRichLibraryModel _compactLibraryModel;
        IColorPickerModel _colorPickerModel;
        IAttributesPanelModel _attributesPanelModel;
        ILayerListModel _layerListModel;

        IIMGPlayerModel _titlePlayerModel;

        ITitleToolbarModel _titleToolbarModel;

        IPanZoomModel _panZoomModel;
        ITitleLowerLibModel _titleLowerLibModel;
        IEditorBottomBarModel _editorBottomBarModel;

        /// <summary>
        /// Set to true in OnCommandExecuting and back to false in DoOnCommandExecuted, which runs
        /// on the dispatcher thread.
        /// </summary>
        bool _isCommandExecuting;

        bool _isCanvasPnZInteractionEnabled;

        TitleEditorModes _mode;
        bool _is21Timeline;
        bool _isEdit;
        /// <summary>
        /// Set only after a successful Shutdown. Later objData assignments check it and skip Reset,
        /// because the player and document were already released.
        /// </summary>
        bool _hasShutDown;
        private IDocument _document;
        /// <summary>
        /// Document version at attach or at the last save. Dirty compares the current document
        /// against it, and uint.MaxValue marks that no document is attached.
        /// </summary>
        uint _initialDocumentVersion;
        uint _titleProjectType, _titleAssetType, _menuProjectType, _menuAssetType;
        System.Windows.Threading.Dispatcher _appDispatcher;
        bool _forceSaveAs = false;    // flag-> when we open a title asset from asset DB and "save as" must always launch
        /// <summary>
        /// False for timeline and imported title clips, true for library assets and projects. Save
        /// does nothing and reports success while it is false.
        /// </summary>
        bool _allowSave = false;
        string _defaultFileName = null; // auto-generated default file name, to be used as initial call of SaveAs

        /// <summary>
        /// DVD menu found in objData. In menu mode its page renderer is the object edited, and
        /// ReconcileButtonNames labels the titler's buttons from it.
        /// </summary>
        IDVDMenu _menu = null;
        /// <summary>
        /// Decides document ownership. When it is true, SetDocument, CloseDocument and DoSaveAs
        /// close the editor's document as their own. When it is false, the document belongs to the
        /// timeline and only new documents made for saving are closed.
        /// </summary>
        bool _isOpenFromLibrary;
        bool _isOpenFromTimeline;

        /// <summary>
        /// Both folders are static, so they live across editor instances. DoSaveAs seeds each from
        /// folder settings when it is empty and replaces it with the folder of every confirmed save
        /// in that mode.
        /// </summary>
        static string menuInitialDirectory; // initial saveAs directory- shared between editors
        static string titleInitialDirectory; // initial saveAs directory- shared between editors

        /// <summary>
        /// True when the timeline title sits on a track whose source category is neither
        /// Preview3DMask nor Effect. In that case the player only plays the range and no document
        /// is attached.
        /// </summary>
        bool _isMonitoringDisabled = false;
        //solo
        ID _soloID = null;
        /// <summary>
        /// Set from each track snapshot among the related objects of a timeline title, so it holds
        /// the last one. IsUpdateAllowed, Is21Timeline and the panorama methods need it, and
        /// CheckAndAdd360Effect swaps it for a fresh snapshot.
        /// </summary>
        ITrack _track = null;
        /// <summary>
        /// Sequence found among the related objects; it supplies ViewID, the title's track category
        /// and, in the panorama code, the track order.
        /// </summary>
        ISequence _seq = null;

        /// <summary>
        /// Assigned from outside. EditEffect loads the clip's panorama effect into it, and
        /// OnTitlePlayerChanged keeps its CurrentPos relative to the player's StartPos.
        /// </summary>
        private ClipEditor.EffectModel _panoramaEffectEditor;

        ModelCommand _SoloCommand;

        #endregion

        //360 Editor
        [DllImport("GraphCalculate.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void GraphCalculate_DestroyPanoramaView(IntPtr ptr);
        /// <summary>
        /// Returns a native panorama view handle. Is21Timeline creates it when the clip has a
        /// panorama effect, and each handle is released with GraphCalculate_DestroyPanoramaView,
        /// either when the mode is left or in Shutdown.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_InitPanoramaView();
        /// <summary>
        /// PreDealPoint passes the view handle, the content rect size as both size pairs, the
        /// current pan, the negated tilt and fov, no bilinear and no rotate, and the input point. A
        /// return of 1 means pX and pY hold the converted point.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static unsafe extern int GraphCalculate_360PointToStandardPoint(IntPtr ptr, int oW, int oH, int tW, int tH, double pan, double tilt, double fov, bool bilinear, bool rotate,
                                                                                int oX, int oY, int* pX, int* pY);

        #region Constructors

        /// <summary>
        /// The parameterless form opens the editor in title mode.
        /// </summary>
        public TitleEditorModel()
            : this(TitleEditorModes.Title)
        {
        }

        /// <summary>
        /// Builds the editor's commands and its nested models: the title player, layer list,
        /// attributes panel, toolbar, lower library, compact library, pan and zoom, and bottom bar.
        /// The mode is set last, so the nested panels get its menu flag.
        /// </summary>
        public TitleEditorModel(TitleEditorModes mode)
        {
            // The two title asset type ids are read once here. objData compares a library record's
            // AssetType against them to tell a title clip asset from a title project file.
            _titleAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title);
            _titleProjectType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleProject);

            _openCommand = new ModelCommand(ExecuteOpen, OpenCommandCanExecute);
            _saveCommand = new ModelCommand(ExecuteSave, SaveCommandCanExecute);
            _saveAsCommand = new ModelCommand(ExecuteSaveAs, SaveAsCommandCanExecute);
            _toggleColorPickerCommand = new ModelCommand(ExecuteToggleColorPicker);
            _showColorPickerCommand = new ModelCommand(ExecuteShowColorPicker);
            _hideColorPickerCommand = new ModelCommand(ExecuteHideColorPicker);
            _fullScreenCommand = new StateModelCommand(FullScreenCommandExecute, null);
            _SoloCommand = new ModelCommand(SoloCommandExecute, SoloCommandCanExecute);
            _openNestedEditorCommand = new ModelCommand(ExecuteOpenNestedEditor);

            // Nested models come from the type registry. The player, compact library and bottom
            // bar are null-checked before their events and links are wired.
            _titlePlayerModel = ClassTypeImplementingInterface.CreateInstance<ITitlePlayerModel>();
            if (_titlePlayerModel != null)
            {
                // These three handlers are removed again in Shutdown before the player reference
                // is dropped. Besides property changes, status changes deliver the titler and
                // PreDealPoint receives pointer positions.
                _titlePlayerModel.PropertyChanged += OnTitlePlayerChanged;
                _titlePlayerModel.PlayerStatusChanged += OnTitlePlayerModelStatusChanged;
                _titlePlayerModel.PreDealPointEvent += PreDealPoint;
                // Registered under a fixed name; Shutdown unregisters the same name.
                Braveren.AppFramework.WPF.TAUManager.RegisterObject("TitlePlayerModel", _titlePlayerModel);
                AddNestedModel(_titlePlayerModel);
            }

            _layerListModel = ClassTypeImplementingInterface.CreateInstance<ILayerListModel>();
            AddNestedModel(_layerListModel);

            _attributesPanelModel = ClassTypeImplementingInterface.CreateInstance<IAttributesPanelModel>();
            AddNestedModel(_attributesPanelModel);

            _titleToolbarModel = ClassTypeImplementingInterface.CreateInstance<ITitleToolbarModel>();
            AddNestedModel(_titleToolbarModel);

            _titleLowerLibModel = ClassTypeImplementingInterface.CreateInstance<ITitleLowerLibModel>();
            AddNestedModel(_titleLowerLibModel);

            _compactLibraryModel = ClassTypeImplementingInterface.CreateInstance<IRichLibraryModel>();
            if (_compactLibraryModel != null)
            {
                _compactLibraryModel.IsFullsized = false;
                // Executing an item in the compact library goes to OnBrowserItemExecute, which may
                // open it as a nested editor.
                _compactLibraryModel.LibraryModel.BrowserItemExecute += OnBrowserItemExecute;
                Braveren.AppFramework.WPF.TAUManager.RegisterObject("TitleLibraryModel", _compactLibraryModel.LibraryModel);
                AddNestedModel(_compactLibraryModel);
            }

            _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
            AddNestedModel(_panZoomModel);

            _editorBottomBarModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();
            if (_editorBottomBarModel != null)
            {
                // The bottom bar shares the same pan and zoom model, library and full screen
                // command. The ContextNavigationModel setter later replaces its LibraryModel.
                _editorBottomBarModel.PanZoomModel = _panZoomModel;
                _editorBottomBarModel.LibraryModel = _compactLibraryModel;
                _editorBottomBarModel.FullScreenCommand = _fullScreenCommand;
                AddNestedModel(_editorBottomBarModel);
            }

            TitleEditorMode = mode;
        }

        /// <summary>
        /// Opens the editor of the parameter's object (an OpenNestedEditorParameter) as a nested
        /// editor, its commands a sub-sequence of this editor's, and keeps the object and the
        /// callback that OnNestedEditorShuttingDown runs when that editor closes. While it is open
        /// the player is suspended and the panels do not follow the document
        /// (OnNestedEditorOpened), as its closing reverses.
        /// </summary>
        private void ExecuteOpenNestedEditor(object parameter)
        {
            if (!(parameter is OpenNestedEditorParameter))
                return;
            OpenNestedEditorParameter param = (OpenNestedEditorParameter)parameter;
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager == null)
                return;
            IEditorModel model = manager.GetEditorModel(param.ObjectToEdit, null, CommandSequence);
            if (model == null)
                return;

            _nestedEditorObjToEdit = param.ObjectToEdit;
            _openNestedEditorCallback = param.NestedEditorClosedCallback;
            OnNestedEditorOpened(this, EventArgs.Empty);

            // The nested editor gets its own navigator created from the compact library, so it can
            // browse the same content.
            if (_compactLibraryModel != null)
                model.SetContextNavigationModel(_compactLibraryModel.CreateContextNavigator(), true);
            if (!model.IsInitialized)
                model.Initialize(new MVCInfo());
            // Subscribing before the model is added means its shutdown always reaches
            // OnNestedEditorShuttingDown, which removes it and restores this editor.
            model.ShuttingDown += OnNestedEditorShuttingDown;
            AddNestedEditorModel(model);
        }

        #endregion

        #region EditorModel overrides

        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                base.IsActive = value;
                OnIsActiveChanged(value);
            }
        }

        private void OnIsActiveChanged(bool IsActive)
        {
        }

        /// <summary>
        /// Allows an update only for a timeline title with a known track. Undo and redo never
        /// qualify, and otherwise only an Add change on this editor's track object does. Example: a
        /// clip added to _track returns true, while an edit on another track, or any change in a
        /// library-opened editor, returns false.
        /// </summary>
        public override bool IsUpdateAllowed(DocumentChangedEventArgs changes)
        {
            if (IsOpenFromTimeline && _track != null &&
                changes.ChangeType != DocumentChangeType.Undo && changes.ChangeType != DocumentChangeType.Redo) // the change has happened in the timeline
            {
                foreach (ObjectChangedInfo oc in changes.ChangedObjectIds)
                {
                    if (_track.ObjectId == oc.ObjectId && oc.ChangeType == ObjectChangeType.Add) // we're interested in a new clip added to the timeline
                        return true;
                }
            }
            return false; // the change has happened somewhere else (library?)
        }

        #endregion

        #region public properties

        public TitleEditorType TitleEditorType
        {
            get { return _titleEditorType; }
            set { _titleEditorType = value; }
        }

        public ITitler Titler
        {
            get { return _titler; }
            internal set { _titler = value; }
        }
        
        /// <summary>
        /// -1 until the player has reported a titler, and again after the player goes down.
        /// </summary>
        public int IMGInstanceID
        {
            get
            {
                if (Titler == null)
                    return -1;
                return Titler.GetTitlerID();
            }
        }

        /// <summary>
        /// resource ID of element which player should compose and play
        /// </summary>
        public ID SourceID
        {
            get { return _sourceID;  }
            internal set { _sourceID = value; }
        }

        /// <summary>
        /// Root resource ID of element which player should compose and play.
        /// Always MovieSourceId whem opened from timeline
        /// </summary>
        public ID ViewID
        {
            get { return _viewID; }
            internal set { _viewID = value; }
        }

        #endregion

        #region IModel interface header
        public string Description
        {
            get { return "Title Editor Model"; }
        }

        #region "Open" command
        public System.Windows.Input.ICommand OpenCommand
        {
            get { return _openCommand; }
        }

        /// <summary>
        /// OpenCommand execute handler - open title project from disk
        /// </summary>
        private void ExecuteOpen(object parameter)
        {
            // Open only works for a title opened from the library (AllowOpenCommand), so the
            // document it loads becomes the editor's own.
            if (!AllowOpenCommand)
                return;
            // not editing title from library: open command considered as another file - need to check Dirty
            if (Dirty && !Save(true)) // may need to save - cancel if Save fails
                return;

            // The dialog filter lists a single project type chosen by the mode, with its
            // translated label.
            var d = new System.Windows.Forms.OpenFileDialog();

            if (TitleEditorMode == TitleEditorModes.Menu)
            {
                d.Filter = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.MenuProject") + "|*" + TitleEditorAssetTypes.MenuFileType;  
            }
            else
            {
                d.Filter = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.TitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType;
            }

            ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var pattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(d.FileName);
                var assetquery = PublicInterface.Get<IAssetDbQuery>();
                uint RecId;
                if (assetquery.FindRecord(pattern, out RecId)) // file in Monitor's BIN folder? need to use correct Monitor's open editor procedures
                {
                    IDbObject dbObject = assetquery.GetDbObject(RecId);
                    var bbb = new List<IDbObject> { dbObject };
                    // A file already recorded in the asset database is first offered to the
                    // library's 3D title handling. Only when that declines does the generic open
                    // below run.
                    if (_compactLibraryModel != null && _compactLibraryModel.LibraryModel != null &&
                        _compactLibraryModel.LibraryModel.TryExecute3DTitleItem(new BrowserItemExecuteEventArgs(bbb, string.Empty)))
                        return;
                }

                // FilePath and the editor name change before the open runs. The document arrives
                // later in DoOnCommandExecuted, which attaches it through SetDocument.
                IOpenDocumentCommand command = reg.CreateCommand<IOpenDocumentCommand>();
                FilePath = d.FileName;
                command.FilePath = FilePath;
                SetTitleName(System.IO.Path.GetFileName(FilePath));

                // Asynchronous: this returns before the document exists, and the command's
                // completion is handled by OnCommandExecuted.
                this.CommandSequence.ExecuteAsync(command, null, null);
            }
        }

        private bool OpenCommandCanExecute(object Parameter)
        {
            return AllowOpenCommand;
        }
        #endregion

        #region "Save" command
        public System.Windows.Input.ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        private void ExecuteSave(object parameter)
        {
            Save(); // no validation necessary, no dialog boxes involved
        }

        /// <summary>
        /// Save and SaveAs are available once a document is attached; RefreshCommands re-queries
        /// them after each attach.
        /// </summary>
        private bool SaveCommandCanExecute(object Parameter)
        {
            if (_document == null) return false;
            return true;
        }
        #endregion

        #region "SaveAs" command
        public System.Windows.Input.ICommand SaveAsCommand
        {
            get { return _saveAsCommand; }
        }

        private void ExecuteSaveAs(object parameter)
        {
            DoSaveAs(); // no validation necessary, no dialog boxes involved
        }

        private bool SaveAsCommandCanExecute(object Parameter)
        {
            if (_document == null) return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Without library ownership the editor works inside another document, so a new document is
        /// created around SourceID, saved to FilePath and closed at once. A library-opened editor
        /// saves its own document.
        /// </summary>
        private void DoSave()
        {
            if (!IsOpenFromLibrary) // need to save OBJ Container: IDocument->IProject-> ID_OBJ objectID
            {
                var dm = PublicInterface.Get<IDocumentManager>();
                if (dm is null)
                {
                    return;
                }
                uint newDocId = dm.NewObjectIDDocument(this.SourceID);
                SaveCmd(newDocId, FilePath);
                dm.CloseDocument(newDocId);
            }
            else
            {
                SaveCmd(_document.DocumentId, FilePath);
            }
        }

        /// <summary>
        /// Runs the save command synchronously, so the version read afterwards is the saved one and
        /// Dirty turns false. An existing file at filepath is overwritten without asking; in
        /// DoSaveAs the dialog asks before that point.
        /// </summary>
        void SaveCmd(uint DocId, string filepath)
        {
            ISaveDocumentCommand command = PublicInterface.Get<ICommandRegistry>().CreateCommand<ISaveDocumentCommand>();
            if (System.IO.File.Exists(filepath))
                command.Overwrite = true;
            command.DocumentId = DocId;
            command.FilePath = filepath;
            if (TitleEditorMode == TitleEditorModes.Menu)
            {
                // The saved project's asset type follows the mode: menu project in menu mode,
                // title project otherwise.
                command.ProjectAssetTypeId = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.MenuProject);
            }
            else
            {
                command.ProjectAssetTypeId = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleProject);
            }
            this.CommandSequence.Execute(command);
            // on saving, lock initial document version
            if (_document != null)
                _initialDocumentVersion = _document.DocumentVersion;
        }

        /// <summary>
        /// Asks for a target file and saves there. Returns true after a save and false when the
        /// dialog is cancelled or when folder settings or the document manager are missing.
        /// </summary>
        private bool DoSaveAs()
        {
            var d = new System.Windows.Forms.SaveFileDialog();

            if (TitleEditorMode == TitleEditorModes.Menu)
            {
                d.Filter = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.MenuProject") + "|*" + TitleEditorAssetTypes.MenuFileType;
            }
            else
            {
                d.Filter = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.TitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType;
            }
            d.OverwritePrompt = true;

            // Folder settings provide the default folders and file names; without them no dialog
            // is shown.
            var fileSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (fileSettings == null)
            {
                return false;
            }
            if (TitleEditorMode == TitleEditorModes.Menu)
            {
                // Empty on the first SaveAs in this mode, so the folder from settings is used.
                if (String.IsNullOrEmpty(menuInitialDirectory))
                {
                    menuInitialDirectory = fileSettings.MenuFilesFolder; // restore last saved folder
                }
                d.InitialDirectory = menuInitialDirectory;
            }
            else
            {
                if (String.IsNullOrEmpty(titleInitialDirectory))
                {
                    titleInitialDirectory = fileSettings.TitleFilesFolder; // restore last saved folder
                }
                d.InitialDirectory = titleInitialDirectory;
            }

            // With no current path, the proposal is the copy name prepared by objData for a
            // library asset, or otherwise the settings' default name in the initial folder.
            // AutonameFile then derives the proposed name from that path. With a current path, its
            // file name is proposed.
            String defaultPath;
            if (FilePath==null || FilePath==String.Empty)
            {
                if (!String.IsNullOrEmpty(_defaultFileName))
                {
                    defaultPath = _defaultFileName;
                }
                else
                {
                    if (TitleEditorMode == TitleEditorModes.Menu)
                    {
                        defaultPath = System.IO.Path.Combine(menuInitialDirectory, fileSettings.MenuFileDefaultName + TitleEditorAssetTypes.MenuFileType);
                    }
                    else
                    {
                        defaultPath = System.IO.Path.Combine(titleInitialDirectory, fileSettings.TitleFileDefaultName + TitleEditorAssetTypes.TitleFileType);
                    }
                }
                String unique = Braveren.AppFramework.FileUtil.AutonameFile(defaultPath);

                d.FileName = System.IO.Path.GetFileName(unique); // need to set filename, not pathname to force a bogus extension switch (such as bgfx.png or .avti)
            }
            else
            {
                d.FileName = System.IO.Path.GetFileName(FilePath); // same as above, but for existing title projects
            }

            // Example: "Intro.bgfx.png" becomes "Intro.bgfx" here and "Intro" after the loop. The
            // loop removes up to four more dot parts, and a name without dots is left as it is.
            String fdn = System.IO.Path.GetFileNameWithoutExtension(d.FileName); // strip up to 4 possible garbage extensions added by the filesave dialog box
            for (short i=0; i<4; i++)
                fdn = System.IO.Path.GetFileNameWithoutExtension(fdn);
            d.FileName = fdn;

            // Creating the initial folder lets the dialog open inside it. An IOException is
            // ignored and the dialog opens anyway.
            try
            {
                if (!System.IO.Directory.Exists(d.InitialDirectory))
                    System.IO.Directory.CreateDirectory(d.InitialDirectory);
            }
            catch (System.IO.IOException) { } // intentional eating of errors

            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var folder = System.IO.Path.GetDirectoryName(d.FileName); // saveas does not work if folder is different from initial
                // The chosen name is stripped the same way, so any extension typed or added in the
                // dialog is dropped before the mode's own extension is appended.
                fdn = System.IO.Path.GetFileNameWithoutExtension(d.FileName); // strip up to 4 possible garbage extensions added by the filesave dialog box
                for (short i = 0; i < 4; i++)
                    fdn = System.IO.Path.GetFileNameWithoutExtension(fdn);
                String filepath;
                if (TitleEditorMode == TitleEditorModes.Menu)
                {
                    if (folder!=menuInitialDirectory)
                    {
                        menuInitialDirectory = folder; // store last saved folder
                    }
                    // The chosen folder becomes the shared initial folder for the next menu SaveAs
                    // in any editor instance.
                    filepath = System.IO.Path.Combine(folder, fdn + TitleEditorAssetTypes.MenuFileType);
                }
                else
                {
                    if (folder!=titleInitialDirectory)
                    {
                        titleInitialDirectory = folder; // store last saved folder
                    }

                    filepath = System.IO.Path.Combine(folder, fdn + TitleEditorAssetTypes.TitleFileType);
                }
                // The paths are compared without case and with slashes unified. Example:
                // "c:/t/a.x" and "C:\T\A.X" count as the same file, which leads to a plain save.
                String compareCompare = filepath.ToUpper().Replace('/', '\\');
                String original = FilePath;
                original = original.ToUpper();
                original = original.Replace('/', '\\');
                if (compareCompare==original) // no need to SaveAs, just do a Save
                {
                    DoSave();
                }
                else
                {
                    var dm = PublicInterface.Get<IDocumentManager>();
                    if (dm is null)
                    {
                        return false;
                    }
                    // As in DoSave, a new document is created around SourceID, but here it is
                    // saved to the chosen path.
                    uint newDocId = dm.NewObjectIDDocument(this.SourceID);
                    SaveCmd(newDocId, filepath);
                    // A borrowed editor keeps editing inside the timeline document: the new
                    // document is closed and the method returns before FilePath and the name
                    // change.
                    if (!IsOpenFromLibrary)
                    {
                        dm.CloseDocument(newDocId);
                        return true;
                    }
                    else
                    {
                        // A library-opened editor moves to the new document. SetDocument closes
                        // the previous one, which the editor owned, and reopens the player on the
                        // current StartPos to EndPos range.
                        IDocument document = dm.GetDocument(newDocId);
                        SourceID = document.RootObjectId;
                        ViewID = SourceID;
                        //try to SetDocument before IMG create titler
                        //OpenPlayer may create titler, no need to create titler here 
                        SetDocument(newDocId, SourceID, ViewID, ID.InvalidId, TitlePlayerModel.StartPos, TitlePlayerModel.EndPos);
                    }
                }
                SetTitleName(System.IO.Path.GetFileName(filepath));
                FilePath = filepath;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true without saving while saving is not allowed, and false when there is nothing
        /// to save (not dirty, or no document). Otherwise it returns the result of the save. A
        /// forced SaveAs stays pending after a cancelled dialog, so the next save asks again.
        /// </summary>
        public override bool Save()
        {
            if (!_allowSave) // can't save
                return true;

            if (this.Dirty && _document != null)
            {
                // no file name yet, or a copy that must get its own file: ask for a file name
                if (FilePath == String.Empty || _forceSaveAs)
                {
                    bool result = DoSaveAs();
                    if (result)
                        _forceSaveAs = false; // reset _forceSaveAs only if a saveas was successfully completed
                    return result;
                }
                DoSave();
                return true;
            }
            return false;
        }
        #endregion

        #region NestedEditorsManaging

        public System.Windows.Input.ICommand OpenNestedEditorCommand
        {
            get { return _openNestedEditorCommand; }
        }

        /// <summary>
        /// Removes the nested editor and restores the player and panels before the callback runs,
        /// so the callback sees this editor active again. The callback is cleared after one call,
        /// so a repeated shutdown event does not run it twice.
        /// </summary>
        void OnNestedEditorShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            if (sender is IEditorModel model)
            {
                model.ShuttingDown -= OnNestedEditorShuttingDown;
                RemoveNestedModel(model);
            }
            OnNestedEditorClosed(this, new EventArgs());
            // after model is closed and all subscribers are notified - save
            if(_openNestedEditorCallback != null)
            {
                _openNestedEditorCallback(this, _nestedEditorObjToEdit);
                _openNestedEditorCallback = null;
            }
        }
        /// <summary>
        /// Suspends the player and stops nested panels from following document changes while a
        /// nested editor is open; OnNestedEditorClosed resumes both.
        /// </summary>
        void OnNestedEditorOpened(object sender, EventArgs e)
        {
            if(TitlePlayerModel != null)
                TitlePlayerModel.Suspend();
            UnHookDocumentChanges(this, true);
        }

        void OnNestedEditorClosed(object sender, EventArgs e)
        {
            if (TitlePlayerModel != null)
                TitlePlayerModel.Resume();
            UnHookDocumentChanges(this, false);
        }
        #endregion

        #region Color Picker

        /// <summary>
        /// Creates the picker on first use and adds it as a nested model. A colour parameter is
        /// handled before a gradient parameter, and any other parameter leaves the picker unchanged
        /// apart from that creation.
        /// </summary>
        void ShowColorPickerCore(object parameter)
        {
            if (ColorPickerModel == null)
            {
                ColorPickerModel = ClassTypeImplementingInterface.CreateInstance<IColorPickerModel>();
                if (ColorPickerModel == null)
                    return;
                AddNestedModel(ColorPickerModel as Model);
            }

            //background color picker may set more than once
            IColorPickerCallBacks callbacks = parameter as IColorPickerCallBacks;
            // A refresh request is dropped while the picker is hidden, so a repeated background
            // update does not reopen it.
            if (callbacks !=null && callbacks.IsNeedRefresh && !IsColorPickerVisible)
                return;

            IShowColorCommandParameter colorParameter = parameter as IShowColorCommandParameter;
            if (colorParameter != null)
            {
                ColorPickerCaption = colorParameter.Caption;
                ColorPickerModel.Show(colorParameter);
                IsColorPickerVisible = true;
                return;
            }

            IShowGradientCommandParameter gradientParameter = parameter as IShowGradientCommandParameter;
            if (gradientParameter != null)
            {
                ColorPickerCaption = gradientParameter.Caption;
                ColorPickerModel.Show(gradientParameter);
                IsColorPickerVisible = true;
                return;
            }
        }

        /// <summary>
        /// Setting IsColorPickerVisible to false also calls Hide on the picker model.
        /// </summary>
        void HideColorPickerCore(object parameter)
        {
            IsColorPickerVisible = false;
        }

        public System.Windows.Input.ICommand ToggleColorPickerCommand
        {
            get { return _toggleColorPickerCommand; }
        }

        /// <summary>
        /// The parameter is only used when showing, where it selects colour or gradient mode.
        /// </summary>
        private void ExecuteToggleColorPicker(object parameter)
        {
            if (IsColorPickerVisible)
            {
                HideColorPickerCore(parameter);
            }
            else
            {
                ShowColorPickerCore(parameter);
            }
        }

        public System.Windows.Input.ICommand ShowColorPickerCommand
        {
            get { return _showColorPickerCommand; }
        }

        private void ExecuteShowColorPicker(object parameter)
        {
            ShowColorPickerCore(parameter);
        }

        public System.Windows.Input.ICommand HideColorPickerCommand
        {
            get { return _hideColorPickerCommand; }
        }

        private void ExecuteHideColorPicker(object parameter)
        {
            HideColorPickerCore(parameter);
        }


        #endregion
        #region "FullScreen" command
        public StateModelCommand FullScreenCommand
        {
            get { return _fullScreenCommand; }
        }
        /// <summary>
        /// Virtual, so a derived editor can replace how full screen is entered; here it asks the
        /// player.
        /// </summary>
        protected virtual void FullScreenCommandExecute(object Parameter)
        {
            if (TitlePlayerModel != null)
            {
                TitlePlayerModel.ShowFullScreen();
            }
        }
        #endregion

        #region Properties Defn
        /// <summary>
        /// Setting the same value does nothing. Going to false also hides the picker model, and the
        /// binding is notified before that Hide runs.
        /// </summary>
        public bool IsColorPickerVisible
        {
            get { return _iscolorPickerVisible; }
            set
            {
                if (_iscolorPickerVisible == value) return;

                _iscolorPickerVisible = value;
                OnPropertyChanged("IsColorPickerVisible");
                if (!_iscolorPickerVisible && ColorPickerModel != null)
                {
                    ColorPickerModel.Hide();
                }
            }
        }

        public string ColorPickerCaption
        {
            get
            {
                return _colorPickerCaption;
            }
            internal set
            {
                _colorPickerCaption = value;
                OnPropertyChanged("ColorPickerCaption");
            }
        }

        public IRichLibraryModel CompactLibraryModel
        {
            get { return _compactLibraryModel; }
        }

        public IColorPickerModel ColorPickerModel
        {
            get { return _colorPickerModel; }
            internal set
            {
                _colorPickerModel = value;
                OnPropertyChanged("ColorPickerModel");
            }
        }

        public IAttributesPanelModel AttributesPanelModel
        {
            get { return _attributesPanelModel; }
        }

        public ILayerListModel LayerListModel
        {
            get { return _layerListModel; }
        }

        public IIMGPlayerModel TitlePlayerModel
        {
            get { return _titlePlayerModel; }
        }

        public ITitleToolbarModel TitleToolbarModel
        {
            get { return _titleToolbarModel; }
        }

        public IPanZoomModel PanZoomModel
        {
            get { return _panZoomModel; }
        }

        public ITitleLowerLibModel TitleLowerLibModel
        {
            get { return _titleLowerLibModel; }
        }

        public IEditorBottomBarModel EditorBottomBarModel
        {
            get { return _editorBottomBarModel; }
        }

        #endregion

        #region editor mode

        public bool IsCommandExecuting
        {
            get { return _isCommandExecuting; }
            internal set
            {
                if (_isCommandExecuting == value) return;

                _isCommandExecuting = value;
                this.OnPropertyChanged("IsCommandExecuting");
            }
        }

        /// <summary>
        /// Raised from the player's IsInlayEnabled change. It stores false whenever
        /// IsPanScreenSupported is false, which the getter below always returns, and it notifies
        /// even when the stored value does not change.
        /// </summary>
        public bool IsCanvasPnZInteractionEnabled
        {
            get
            {
                return _isCanvasPnZInteractionEnabled;
            }
            private set
            {
                if (!IsPanScreenSupported)
                    _isCanvasPnZInteractionEnabled = false;
                else
                    _isCanvasPnZInteractionEnabled = value;
                OnPropertyChanged("IsCanvasPnZInteractionEnabled");
            }
        }

        public bool IsPanScreenSupported
        {
            get
            {
                return false;
            }
        }

        


        /// <summary>
        /// Each assignment pushes IsMenuMode to the nested title panels present at that moment.
        /// </summary>
        public TitleEditorModes TitleEditorMode
        {
            get { return _mode; }
            private set
            {
                _mode = value;
                UpdateModeOnNestedModels();
            }
        }

        public bool AllowOpenCommand
        {
            get
            {
                // can only open a title file when in title mode and the editor was opened from library
                if (IsOpenFromLibrary && TitleEditorMode == TitleEditorModes.Title)
                    return true;
                return false;
            }
        }

        public bool AllowSave
        {
            get { return _allowSave; }
        }

        /// <summary>
        /// Only children implementing IBaseTitleEditorModel are updated; other nested models, such
        /// as the color picker, are skipped.
        /// </summary>
        void UpdateModeOnNestedModels()
        {
            if (HasNestedModels)
            {
                foreach (IModel childModel in this.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                        (childModel as IBaseTitleEditorModel).IsMenuMode = (TitleEditorMode == TitleEditorModes.Menu);
                }
            }
        }

        /// <summary>
        /// On a change with a track, it sets the fit margin, adds and loads the panorama effect,
        /// and creates or destroys the native panorama view. Without a track the field keeps its
        /// old value, and the notification is raised in both cases.
        /// </summary>
        public bool Is21Timeline 
        {
            get { return _is21Timeline; }
            set 
            { 
                if( _is21Timeline != value ) 
                {
                    if (_track != null)
                    {
                        _is21Timeline = value;
                        _panZoomModel.FitMargin = _is21Timeline ? new Thickness(0, 38, 0, 0) : new Thickness(0);
                        // The effect is added before EditEffect and the clip lookup below, so both
                        // see the effect that may have just been added.
                        CheckAndAdd360Effect();
                        EditEffect();
                        // The view is created only when the clip has a panorama effect and no view
                        // exists yet. Leaving the mode destroys it and resets the pointer, so
                        // PreDealPoint stops converting.
                        if (_is21Timeline && _panoramaViewPtr == IntPtr.Zero)
                        {
                            uint clipIndex = _track.GetClipIndex(_sourceID);
                            IEffect panEffect = _track.GetClipPanoramaEffect(clipIndex);
                            if (panEffect != null)
                            {
                                _panoramaViewPtr = GraphCalculate_InitPanoramaView();
                            }
                        }
                        else if (_is21Timeline == false && _panoramaViewPtr != IntPtr.Zero)
                        {
                            GraphCalculate_DestroyPanoramaView(_panoramaViewPtr);
                            _panoramaViewPtr = IntPtr.Zero;
                        }
                    }
                    OnPropertyChanged("Is21Timeline");
                }
            }
        }

        public bool IsEdit
        {
            get { return _isEdit; }
            set 
            {
                if (_isEdit != value)
                {
                    _isEdit = value;
                    OnPropertyChanged("IsEdit");
                }
            }
        }

#endregion
        #region Utility Properties
        /// <summary>
        /// Cached from the current application on first use. OnDocument_Changed, OnTitlerChanged
        /// and OnCommandExecuted marshal their work through it.
        /// </summary>
        Dispatcher AppDispatcher
        {
            get
            {
                if (_appDispatcher == null)
                    _appDispatcher = System.Windows.Application.Current.Dispatcher;
                return _appDispatcher;
            }
        }

        /// <summary>
        /// Each assignment also updates the toolbar's resolution settings and, when BottomBarOn is
        /// set, the bottom bar's library elements.
        /// </summary>
        bool IsOpenFromLibrary
        {
            get { return _isOpenFromLibrary; }
            set
            {
                _isOpenFromLibrary = value;
                UpdateIsOpenFromLibraryState(value);
            }
        }

        bool IsOpenFromTimeline
        {
            get { return _isOpenFromTimeline; }
            set
            {
                _isOpenFromTimeline = value;
                UpdateIsOpenFromTimelineState(value);
            }
        }

        /// <summary>
        /// Forwarded to the player so it plays without monitoring while the title is not being
        /// edited.
        /// </summary>
        bool IsMonitoringDisabled
        {
            get { return _isMonitoringDisabled; }
            set
            {
                _isMonitoringDisabled = value;
                if (_titlePlayerModel != null)
                {
                    _titlePlayerModel.IsMonitoringDisabled = value;
                }
            }
        }
        public ClipEditor.EffectModel PanoramaEffectEditor
        {
            get { return _panoramaEffectEditor; }
            set 
            {
                if (_panoramaEffectEditor != value)
                {
                    _panoramaEffectEditor = value;
                    OnPropertyChanged("PanoramaEffectEditor");
                }
            }
        }
        #endregion 

        #region Document management
        /// <summary>
        /// True once the attached document has moved past the version recorded at attach or at the
        /// last save, and false with no document. OnDocumentChangedUIThread raises its change
        /// notification.
        /// </summary>
        public override bool Dirty
        {
            get
            {
                return _document != null && _document.IsChangedFromVersion(_initialDocumentVersion);
            }
        }

        /// <summary>
        /// /Open and attach to a document. This should generally used for editing an existing title in a document. IDocument for opening directly from library.
        /// </summary>
        /// <param name="DocumentId"></param>
        /// <param name="EditId"></param>
        public void SetDocument(uint DocumentId, ID EditId, ID ViewId, ID SoloNodeID)
        {
            SetDocument(DocumentId, EditId, ViewId, SoloNodeID, MTime.Unassigned, MTime.Unassigned);
        }

        /// <summary>
        /// The previous document is detached first, and closed only if the editor owned it. With
        /// both Start and End assigned, the player opens on that range positioned at Start;
        /// otherwise it opens on its own default range.
        /// </summary>
        void SetDocument(uint DocumentId, ID EditId, ID ViewId, ID SoloNodeID, MTime Start, MTime End)
        {
            var dm = PublicInterface.Get<IDocumentManager>();
            if (dm is null)
            {
                return;
            }
            if (_document != null)
            {
                _document.Changed -= OnDocument_Changed;

                if (IsOpenFromLibrary) // if File is opened from library: we considered owning the doc and need to close
                    dm.CloseDocument(_document.DocumentId);

                _document = null;
            }

            _document = dm.GetDocument(DocumentId);
            // MaxValue keeps Dirty meaningful if GetDocument returns no document.
            _initialDocumentVersion = uint.MaxValue;
            if (_document != null)
            {
                var sequence = SequenceHelper.GetSequence(_document);
                if (sequence != null)
                {
                    VideoFormat videoFormat = new VideoFormat();
                    if (sequence.GetVideoFormat(out videoFormat))
                    {
                        // Set before the version below is recorded, so a panorama effect that
                        // CheckAndAdd360Effect adds here does not count as an unsaved change.
                        Is21Timeline = VideoFormatPresets.IsWideScreen21(videoFormat);
                    }
                }
                // CurrentObject is set before subscribing, and nested panels get the document
                // before the player opens.
                CurrentObject = _document;
                
                _initialDocumentVersion = _document.DocumentVersion;

                _document.Changed += OnDocument_Changed;

                // Every nested title panel is given the document by id, so the layer list,
                // attributes and toolbar follow the same document.
                UpdateDocumentOnNestedModels(this, DocumentId);
                if (_titlePlayerModel != null)
                {
                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorModel: SetDocument() Open Player"))
                    {
                        if (Start.IsAssigned && End.IsAssigned)
                        {
                            _titlePlayerModel.OpenPlayer(EditId, ViewId, SoloNodeID, SoloMode,
                                IMGMode.Edit, Start, End, Start);
                        }
                        else
                        {
                            _titlePlayerModel.OpenPlayer(EditId, ViewId, SoloNodeID, SoloMode, IMGMode.Edit);
                        }
                    }
                }
                // Save and SaveAs become executable now, and ShowSoloUI is re-read for the new
                // solo id.
                RefreshCommands();
            }
        }

        /// <summary>
        /// Releases the player (closed, unregistered, handlers removed), then the library handler
        /// and registration, then the native panorama view, then the document, and only then calls
        /// the base. _hasShutDown is set only after the base agrees.
        /// </summary>
        public override bool Shutdown()
        {
            if (_titlePlayerModel != null)
            {
                _titlePlayerModel.ClosePlayer();
                Braveren.AppFramework.WPF.TAUManager.UnregisterObject("TitlePlayerModel");
                _titlePlayerModel.PropertyChanged -= OnTitlePlayerChanged;
                _titlePlayerModel.PlayerStatusChanged -= OnTitlePlayerModelStatusChanged;
                _titlePlayerModel.PreDealPointEvent -= PreDealPoint;
                _titlePlayerModel = null;
                
            }
            if(_compactLibraryModel != null && _compactLibraryModel.LibraryModel != null)
            {
                _compactLibraryModel.LibraryModel.BrowserItemExecute -= OnBrowserItemExecute;
                Braveren.AppFramework.WPF.TAUManager.UnregisterObject("TitleLibraryModel");
            }
            if (_panoramaViewPtr != IntPtr.Zero)
            {
                GraphCalculate_DestroyPanoramaView(_panoramaViewPtr);
                _panoramaViewPtr = IntPtr.Zero;
            }
            CloseDocument();
            if (!base.Shutdown())
                return false;
            Braveren.AppFramework.MemDebug.ShouldCollect(this, "TitleEditorModel", "Model");
            _hasShutDown = true;
            return true;
        }

        /// <summary>
        /// Unsubscribes and clears the editor's own state before touching the manager. The document
        /// is closed only when the editor owns it, and a borrowed timeline document stays open.
        /// </summary>
        void CloseDocument()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocument_Changed;
                uint DocumentId = _document.DocumentId;
                _document = null;
                _initialDocumentVersion = UInt32.MaxValue;
                this.CurrentObject = null;
                var documentManager = PublicInterface.Get<IDocumentManager>();
                if(documentManager != null)
                {
                    if (IsOpenFromLibrary) // if File is opened from library: we considered owning the doc and need to close
                        documentManager.CloseDocument(DocumentId);
                }
            }
        }
        #endregion

        #region objData properties

        /// <summary>
        /// Assigning an object is how the editor is told what to edit. It resets first unless
        /// already shut down, clears the solo and view ids, and stops on null. An
        /// IObjectsInDocument opens a timeline title or an imported title clip inside an existing
        /// document, and an IList&lt;IDbObject&gt; opens a library title asset as a copy or a title
        /// project file. Anything else leaves the editor reset.
        /// </summary>
        public override object objData
        {
            set
            {
                base.objData = value;

                if (!_hasShutDown)
                {
                    Reset();
                }

                _soloID = ID.InvalidId;
                ViewID = ID.InvalidId;

                if (this.objData is null)
                    return;

                // Per-open defaults: monitoring on, no track, no prepared copy name.
                IsMonitoringDisabled = false;
                _track = null;
                _defaultFileName = string.Empty;
                if (this.objData is IObjectsInDocument o)
                {

                    // A document reached this way is borrowed, so it is never closed by the editor
                    // and has no file path of its own.
                    FilePath = String.Empty;
                    IsOpenFromLibrary = false;
                    if (o.Document == null)
                        return;
                    if (o.ObjectID == null || o.ObjectID.IsInvalid())
                        return;
                    IObjectSnapshot sourceSnapshot = o.Document.GetObject(o.ObjectID);

                    // For a DVD menu the page renderer object is what gets edited; without a valid
                    // renderer id nothing is opened.
                    if (sourceSnapshot.Is<IDVDMenu>())
                    {
                        _menu = sourceSnapshot.As<IDVDMenu>();
                        if (_menu.PageRendererId == null || _menu.PageRendererId.IsInvalid())
                            return;

                        sourceSnapshot = o.Document.GetObject(_menu.PageRendererId);
                    }
                    _forceSaveAs = false;
                    // Both are reset here and stay false for timeline and imported clips, so their
                    // titles are saved only through their own document.
                    _allowSave = false; // prevent saving Title Editor used for Binning, Previewing or Logging timeline clips
                    if (sourceSnapshot.ObjectType == ObjectType.Title) // Title Editor for timeline title clip
                    {
                        IsOpenFromTimeline = true;
                        MTime startTime = MTime.Unassigned, endTime = MTime.Unassigned;
                        // Each related object is inspected. A track supplies the clip's record in
                        // time, its duration and the formatter used as the solo target. A sequence
                        // supplies the view root. _track is set from each track snapshot, so it
                        // reflects the last track.
                        for (int i = 0; i < o.AllObjects.Length; i++)
                        {
                            if (o.AllObjects[i] != null)
                            {
                                IObjectSnapshot track = o.Document.GetObject(o.AllObjects[i]);

                                if (track != null)
                                {
                                    ITrack tr= track.As<ITrack>();
                                    if (tr != null)
                                    {
                                        _track = tr;
                                        uint titleClipIndex = tr.GetClipIndex(o.ObjectID);
                                        startTime = tr.GetRecIn(titleClipIndex);
                                        // Example: rec-in 10 s and duration 4 s give a player
                                        // range from 10 s to 14 s.
                                        endTime = startTime + tr.GetDuration(titleClipIndex);
                                        _soloID = tr.GetFormatter(titleClipIndex);
                                    }
                                    else
                                    {
                                        _seq = track.As<ISequence>();
                                        if (_seq != null)
                                        {
                                            ViewID = _seq.ObjectId;

                                            // The category of the title's own track decides the
                                            // mode. A title on a Preview3DMask or Effect track
                                            // stays editable, while one on any other category only
                                            // plays.
                                            if (_seq.GetTrackAndIndex(sourceSnapshot.ObjectId, out uint parentTIndex, out uint unusedClipId))
                                            {
                                                SourceCategories srcCategories = _seq.GetTrackSourceCategories(parentTIndex);
                                                if (srcCategories != SourceCategories.Preview3DMask &&
                                                    srcCategories != SourceCategories.Effect)
                                                {
                                                    IsMonitoringDisabled = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Set for both branches below, before the player opens.
                        SetTitleName(sourceSnapshot.Name);
                        if (IsMonitoringDisabled)
                        {
                            if (ViewID != null && !ViewID.IsInvalid() &&
                                startTime.IsAssigned && endTime.IsAssigned &&
                                _soloID != null && !_soloID.IsInvalid())
                            {
                                // A null edit ID with IMGMode.Normal plays the sequence range
                                // without making the title editable.
                                _titlePlayerModel.OpenPlayer(null, ViewID, _soloID, SoloMode, IMGMode.Normal,
                                    startTime, endTime, startTime);
                            }
                        }
                        else
                        {
                            // Editing path: the title object is edited, and the sequence is viewed
                            // when one was found, otherwise the title itself.
                            SourceID = sourceSnapshot.ObjectId;
                            if (ViewID == null || ViewID.IsInvalid())
                                ViewID = SourceID;
                            if (startTime.IsAssigned && endTime.IsAssigned)
                            {
                                var pReg = PublicInterface.Get<ICommandRegistry>();
                                if (pReg != null && _seq != null)
                                {
                                    VideoSourceInfo viSourceInfo;
                                    // The sequence's video format is read at time 0, and the title
                                    // is prepared only when both a sequence and that format are
                                    // available.
                                    if (_seq.As<ISource>().GetVideoSourceInfo(new MTime(0.0), out viSourceInfo))
                                    {
                                        var prepareTitleCmd = pReg.CreateCommand<IPrepareTitleCommand>();
                                        if (prepareTitleCmd != null)
                                        {
                                            prepareTitleCmd.SetObject(SourceID);    // id of a title plug-in
                                            prepareTitleCmd.VideoFormat = viSourceInfo.VideoFormat;
                                            this.CommandSequence.Execute(prepareTitleCmd);      // Make both player and titler in match
                                        }
                                    }
                                }

                                SetDocument(o.Document.DocumentId, SourceID, ViewID, _soloID, startTime, endTime);
                            }
                            else
                            {
                                // Without a full range the player opens on its default range.
                                SetDocument(o.Document.DocumentId, SourceID, ViewID, _soloID);
                            }
                        }
                    }
                    else if (sourceSnapshot.ObjectType == ObjectType.TitleClipDefinition) // InPlug-in Title Editor for imported title clip
                    {
                        // Imported clip: the document's root is both edited and viewed, with no
                        // solo target.
                        IsOpenFromTimeline = false;
                        SetTitleName(sourceSnapshot.Name);

                        SourceID = sourceSnapshot.ObjectId;
                        ViewID = SourceID;
                        SetDocument(o.Document.DocumentId, o.Document.RootObjectId, o.Document.RootObjectId, ID.InvalidId);
                    }
                    else
                    {
                        // Any other object type leaves the editor reset with nothing attached.
                        return;
                    }
                }
                else if (this.objData is IList<IDbObject>)
                {
                    IsOpenFromTimeline = false;
                    IsOpenFromLibrary = true;

                    // Only the first item of the list is used, and an empty list leaves the editor
                    // reset.
                    IList<IDbObject> dbl = this.objData as IList<IDbObject>;
                    if (dbl.Count == 0)
                        return;
                    IDbObject dbObject = dbl[0];
                    if (dbObject.Record != null && dbObject.Record.AssetType == _titleAssetType) // title clip asset, not a title project
                    {
                        var dm = PublicInterface.Get<IDocumentManager>(); // moved this inside to avoid locking issue on Ink files
                        if (dm != null)
                        {
                            uint DocId;
                            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorModel: Set objData - Open Doc "))
                            {
                                // Opened by the record's GUID. UInt32.MaxValue means the open
                                // failed, and the editor then stays empty.
                                DocId = dm.OpenDocument(dbObject.Record.Guid, false);
                            }

                            if (DocId != UInt32.MaxValue)
                            {
                                IDocument document = dm.GetDocument(DocId);

                                // A title asset is edited as a copy: there is no file path yet,
                                // SaveAs is forced on the first save, and the name combines the
                                // translated CopyOf text with the asset's display name.
                                _forceSaveAs = true;
                                _allowSave = true;
                                var pref = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
                                FilePath = String.Empty;
                                String defName = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.CopyOf") + " " + dbObject.Record.DisplayName;
                                SetTitleName(defName);
#region SaveAs file dialog & input placeholder updates
                                // We don't check the shared instance value here as it's changed while many changes made w/o saving. So use input(initial) value, either hard coded or value lately saved into setting. 
                                if (TitleEditorMode == TitleEditorModes.Menu)
                                {
                                    // This full path becomes the SaveAs proposal that DoSaveAs
                                    // uses while FilePath is still empty.
                                    _defaultFileName = System.IO.Path.Combine(pref.MenuFilesFolder, defName + TitleEditorAssetTypes.MenuFileType);
                                }
                                else
                                {
                                    _defaultFileName = System.IO.Path.Combine(pref.TitleFilesFolder, defName + TitleEditorAssetTypes.TitleFileType);
                                }
#endregion

#region: code setting the initial video format which is not enough as IIM uic placeholder and popup save as uic does not get updated
                                IProjectSettingsInspectorControlPanelModel prefProject =
                                    PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

                                if (prefProject != null)
                                {
                                    var cmdReg = PublicInterface.Get<ICommandRegistry>();
                                    if (cmdReg != null)
                                    {
                                        var prepareTitleCmd = cmdReg.CreateCommand<IPrepareTitleCommand>();
                                        if (prepareTitleCmd != null)
                                        {
                                            prepareTitleCmd.SetObject(document.RootObjectId);    // id of a title plug-in
                                            // The copy is prepared with the project's default
                                            // video format before the player opens it.
                                            prepareTitleCmd.VideoFormat = prefProject.DefaultVideoFormat;
                                            this.CommandSequence.Execute(prepareTitleCmd);
                                        }
                                    }
                                }
#endregion
                                if (document != null)
                                {
                                    SourceID = document.RootObjectId;
                                    ViewID = SourceID;
                                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorModel: Set objData. Set Doc "))
                                    {
                                        SetDocument(DocId, SourceID, ViewID, ID.InvalidId);
                                    }
                                }
                            }
                        }
                    }
                    else if(dbObject.Record != null && dbObject.Record.AssetType == _titleProjectType && dbObject.Record is DbFileRecord) // Title *.gfx project is dbRecord so title project from library anyway. No need check whether is a file from library.
                    {
                        IsOpenFromTimeline = false;
                        IsOpenFromLibrary = true;
                        // A project file is edited in place: the record's path becomes FilePath,
                        // and a normal save writes back to it.
                        DbFileRecord record = dbObject.Record as DbFileRecord;
                        var dm = PublicInterface.Get<IDocumentManager>(); // moved inside to avoid locking issue on Ink files
                        if (dm != null)
                        {
                            FilePath = record.FullPath;
                            _forceSaveAs = false;
                            _allowSave = true;
                            SetTitleName(System.IO.Path.GetFileName(FilePath));
                            IDocument document = null;
                            // A file already open for editing elsewhere is opened read-only;
                            // otherwise it is opened normally and fetched by its id.
                            if (dm.IsDocumentEdited(FilePath))
                            {
                                document = dm.OpenReadOnlyDocument(FilePath);
                            }
                            else
                            {
                                uint unusedDocId = dm.OpenDocument(FilePath, false);
                                if (unusedDocId != UInt32.MaxValue)
                                    document = dm.GetDocument(unusedDocId);
                            }
                            if (document != null)
                            {
                                SourceID = document.RootObjectId;
                                ViewID = SourceID;
                                SetDocument(document.DocumentId, SourceID, ViewID, ID.InvalidId);
                            }
                        }
                    }
                }

                // Re-queries Save and SaveAs and ShowSoloUI after any path, including the early
                // returns of neither.
                RefreshCommands();
            }
        }
        #endregion

        #region transport
        // methods used by Monitor's Press SPACE event (Title Player Model must be done by now)
        public bool IsPlaying
        {
            get
            {
                // False while no player exists, which includes the time after Shutdown.
                if (_titlePlayerModel == null)
                    return false;

                return _titlePlayerModel.IsPlaying;
            }
        }

        // methods used by Monitor' Wheel Event
        public void Pause()
        {
            if (_titlePlayerModel != null)
            {
                _titlePlayerModel.Pause();
            }
        }
        #endregion

        #region title 360 editor 
        /// <summary>
        /// Converts a pointer position on the 360 view into the standard view through the clip's
        /// panorama effect. Outside the mode, without a view or without a track, the point passes
        /// through unchanged with true. Without an effect property the result is false, and
        /// otherwise the native result decides.
        /// </summary>
        public unsafe bool PreDealPoint(ref Point pt)
        {
            if (Is21Timeline == false || _panoramaViewPtr == IntPtr.Zero || _track == null)
                return true;
            uint clipIndex = _track.GetClipIndex(_sourceID);
            IEffect panEffect = _track.GetClipPanoramaEffect(clipIndex);
            IOperatorProperty property = panEffect == null ? null : panEffect.GetProperty(panEffect.Categories);
            if (property == null)
                return false;
            // The property's duration is set to the player range before interpolation, so
            // keyframes are read against the clip's length.
            property.Duration = _titlePlayerModel.EndPos - _titlePlayerModel.StartPos;
            int panIndex = 0;
            int tiltIndex = 1;
            int fovIndex = 2;
            double panValue;
            double tiltValue;
            double fovValue;
            // Pan, tilt and fov are parameters 0, 1 and 2, read at the player position relative to
            // StartPos. Example: position 5 s and StartPos 2 s read them at 3 s.
            panValue = (property.GetParameter(panIndex).InterpolatedValue(_titlePlayerModel.Position - _titlePlayerModel.StartPos) as TypedParameterValue<double>).Value;

            tiltValue = (property.GetParameter(tiltIndex).InterpolatedValue(_titlePlayerModel.Position - _titlePlayerModel.StartPos) as TypedParameterValue<double>).Value;
            fovValue = (property.GetParameter(fovIndex).InterpolatedValue(_titlePlayerModel.Position - _titlePlayerModel.StartPos) as TypedParameterValue<double>).Value;
            Rect rc = (PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect;
            int rvX = 0;
            int rvY = 0;
            
            // Tilt is passed negated, and the content rect's size serves as both the source and
            // target size.
            if (GraphCalculate_360PointToStandardPoint(
                _panoramaViewPtr, Convert.ToInt32(rc.Width), Convert.ToInt32(rc.Height),
                Convert.ToInt32(rc.Width), Convert.ToInt32(rc.Height),
                panValue, -tiltValue, fovValue, false, false,
                Convert.ToInt32(pt.X), Convert.ToInt32(pt.Y), &rvX, &rvY) == 1)
            {
                pt = new Point(rvX, rvY);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Stereoscopic type comes from the source object's resolution and then from the sequence.
        /// When both have one, the sequence value wins, since it is assigned last.
        /// </summary>
        ConditionEnvironment GetEnviroment()
        {
            var env = new ConditionEnvironment();
            IResolution res = null;
            IObjectSnapshot obj = _document.GetObject(SourceID);
            if (obj != null)
            {
                res = obj.As<IResolution>();
            }
            VideoSourceInfo viSourceInfo2;
            if (res != null)
            {
                if (res.GetVideoSourceInfo(MTime.Zero, out viSourceInfo2) && viSourceInfo2.VideoFormat.StereoscopicType != null) // bug fix: using mediaVFormat.StereoscopicType or stateVFormat.StereoscopicType to get state of stereo configuration
                {
                    env.Stereoscopic = viSourceInfo2.VideoFormat.StereoscopicType.Value;
                }
            }
            if (_seq != null)
            {
                res = _seq.As<IResolution>();
                VideoSourceInfo viSourceInfo;
                if (res != null)
                {
                    if (res.GetVideoSourceInfo(MTime.Zero, out viSourceInfo) && viSourceInfo.VideoFormat.StereoscopicType != null)
                    {
                        env.Stereoscopic = viSourceInfo.VideoFormat.StereoscopicType.Value;
                    }
                }
            }
            return env;
        }

        /// <summary>
        /// Loads the clip's panorama effect into PanoramaEffectEditor with keyframes allowed and
        /// the sequence, track and clip as parents. Nothing changes when the mode is off or the
        /// track, sequence, clip or effect is missing.
        /// </summary>
        private void EditEffect()
        {
            if (SourceID == null || Is21Timeline == false || _track == null)
                return;

            uint clipIndex = _track.GetClipIndex(SourceID);
            IObjectSnapshot objSnapshot = _document.GetObject(SourceID);
            IEffect panEffect = _track.GetClipPanoramaEffect(clipIndex);
            if (_seq == null || objSnapshot == null || panEffect == null)
                return;
            PanoramaEffectEditor.VirtualProperty = null;
            PanoramaEffectEditor.ExtendedParameters = true;
            // Clip length is clip time 1 minus clip time 0. Example: 12 s and 20 s give 8 s.
            PanoramaEffectEditor.Duration = _track.GetClipTime(clipIndex, 1) - _track.GetClipTime(clipIndex, 0);
            PanoramaEffectEditor.Environment = GetEnviroment();
            PanoramaEffectEditor.CurrentPos = _titlePlayerModel.Position - _titlePlayerModel.StartPos;
            PanoramaEffectEditor.AllowKeyframes = EffectModelKeyframeMode.Allow;
            PanoramaEffectEditor.TheEffect = panEffect;
            PanoramaEffectEditor.IsVirtual = false;
            PanoramaEffectEditor.ParentSequence = _seq;
            PanoramaEffectEditor.ParentTrack = _track;
            PanoramaEffectEditor.ParentClip = objSnapshot.As<IBaseClip>();
        }

        /// <summary>
        /// Adds a panorama effect to the title's clip when it has none, unless
        /// IsApplyPanoramaEffect reports true. Afterwards the sequence and track snapshots are
        /// re-read.
        /// </summary>
        private void CheckAndAdd360Effect()
        {
            if (SourceID == null || Is21Timeline == false || _track == null)
                return;

            uint clipIndex = _track.GetClipIndex(SourceID);
            IEffect panEffect = _track.GetClipPanoramaEffect(clipIndex);
            if (panEffect != null) // already added
                return;
            OperatorId operatorId = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("050D0C35-B9DB-40CD-97CA-7E14693A5109"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));
            //Add panorama effect to clip
            if (_seq == null)
                return;

            // The index is taken before any command runs, so the track can be found again in the
            // refreshed sequence.
            uint track_index = _seq.GetTrackIndex(_track);

            if (false == IsApplyPanoramaEffect())
            {
                IPanoramaAddEffect cmd = CreateCommand<IPanoramaAddEffect>();
                cmd.SetSequence(_seq.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Selected);
                cmd.EffectOperatorId = operatorId;
                cmd.TrackIndex = _seq.GetTrackIndex(_track);
                cmd.ClipIndex = _track.GetClipIndex(SourceID);
                this.CommandSequence.Execute(cmd);
            }

            // Runs even when no command was executed. The old snapshots are replaced by object id
            // and index, so later lookups see the current clips.
            _document.Refresh();
            _seq = _document.GetObject(_seq.ObjectId).As<ISequence>();
            _track = _seq.GetTrack(track_index);
        }

        /// <summary>
        /// Looks only at the track directly above the title's track, and returns false for the top
        /// track. It returns true when a clip there covers the title's whole range and carries a
        /// panorama effect whose operator matches none of the three checked operators. A covering
        /// clip without an effect stops the search with false.
        /// </summary>
        private bool IsApplyPanoramaEffect()
        {
            if (_track == null)
                return false;

            uint clipIndex = _track.GetClipIndex(SourceID);
            MTime recIn = _track.GetRecIn(clipIndex);
            MTime recOut = recIn + _track.GetDuration(clipIndex);

            uint track_index = _seq.GetTrackIndex(_track);

            if (track_index + 1 < _seq.GetTrackCount())
            {
                ITrack top_track = _seq.GetTrack(track_index + 1);
                uint clipCount = top_track.GetClipCount();
                for (uint i = 0; i < clipCount; i++)
                {
                    MTime recInTop = top_track.GetRecIn(i);
                    MTime recOutTop = recInTop + top_track.GetDuration(i);
                    // A clip covers the title only if it starts no later and ends no earlier.
                    // Example: a title at 10 to 14 s is covered by 8 to 16 s but not by 11 to 16
                    // s.
                    if (recInTop <= recIn && recOut <= recOutTop) // clip overlap
                    {
                        IEffect panEffect = top_track.GetClipPanoramaEffect(i);
                        if (panEffect == null)
                        {
                            break;
                        }
                        int matchType = -1;
                        if (panEffect.GetProperty(panEffect.Categories).ID.Operator.Equals(JalreVia.SingleFisheyeToEquirectangularGuid))
                        {
                            matchType = 1;
                        }
                        else if (panEffect.GetProperty(panEffect.Categories).ID.Operator.Equals(JalreVia.DoubleFisheyeToEquirectangularGuid))
                        {
                            matchType = 2;
                        }
                        else if (panEffect.GetProperty(panEffect.Categories).ID.Operator.Equals(JalreVia.InsertAs360ID))
                        {
                            matchType = 3;
                        }

                        if (matchType == -1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Resolution settings in the toolbar are offered only for a library-opened editor.
        /// </summary>
        void UpdateIsOpenFromLibraryState(bool isOpenFromLibrary)
        {
            if (_titleToolbarModel != null)
                _titleToolbarModel.IsResolutionSettingsAvailable = isOpenFromLibrary;

            if (TitleEditorDebug.BottomBarOn)
            {
                // Example: clearing with the inverted mask removes only the library indicator and
                // show library bits, and every other bottom bar element stays as it was.
                if (EditorBottomBarModel != null)
                    EditorBottomBarModel.Elements &= ~(EditorBottomBarElements.LibraryOpenedIndicator | EditorBottomBarElements.ShowLibraryButton); // reining in library content
            }
        }


        void UpdateIsOpenFromTimelineState(bool isOpenFromTimeline)
        {
            if (_titleToolbarModel != null)
                _titleToolbarModel.IsOpenFromTimeline = isOpenFromTimeline;

        }

        #region event handlers
        /// <summary>
        /// Documents may change off the UI thread, so the work is queued on the application
        /// dispatcher at Send priority.
        /// </summary>
        void OnDocument_Changed(object sender, DocumentChangedEventArgs e)
        {
            if (AppDispatcher != null && sender is IDocument)
            {
                AppDispatcher.BeginInvoke(DispatcherPriority.Send, new OnDocumentChangedDelegate(OnDocumentChangedUIThread), sender as IDocument, e);
            }
        }

        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);
        /// <summary>
        /// Only Modified and Reloaded changes refresh the snapshot and announce Dirty; other change
        /// types are ignored here.
        /// </summary>
        public virtual void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
        {
            if (changedArgs.ChangeType == DocumentChangeType.Modified || changedArgs.ChangeType == DocumentChangeType.Reloaded)
            {
                if (_document != null)
                    _document.Refresh();
                OnPropertyChanged("Dirty");
            }
        }
        #endregion

        #region IModel private helpers
        /// <summary>
        /// Save and SaveAs depend on whether a document is attached, and ShowSoloUI depends on the
        /// solo id, so both are re-queried together.
        /// </summary>
        void RefreshCommands()
        {
            _saveAsCommand.OnCanExecuteChanged();
            _saveCommand.OnCanExecuteChanged();
            OnPropertyChanged("ShowSoloUI");
        }

        /// <summary>
        /// The 3D title path gets the first chance, and nothing else happens while the scenes view
        /// is active. Document assets are removed from the event's own list, so later subscribers
        /// see the shorter list. What remains opens as a nested editor with a navigator from the
        /// compact library.
        /// </summary>
        void OnBrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (_compactLibraryModel != null &&
                _compactLibraryModel.LibraryModel != null &&
                _compactLibraryModel.LibraryModel.TryExecute3DTitleItem(e))
                return;
            if (_compactLibraryModel.LibraryModel.IsScenesViewActive)
                return;

            IAssetTypeRegistry reg = PublicInterface.Get<IAssetTypeRegistry>();

            if (reg != null)
            {
                // Iterating backwards keeps the indexes valid while RemoveAt shrinks the list.
                for (int i = e.ExecutedDbObjects.Count - 1; i >= 0; i--)
                {
                    //we don't want to close the editor when executing a title item from the swipe
                    if (reg.IsDocumentAsset(e.ExecutedDbObjects[i].Record.AssetType))
                    {
                        e.ExecutedDbObjects.RemoveAt(i);
                    }
                }
            }


            if (e.ExecutedDbObjects.Count == 0)
                return; //if all of the items were removed there is nothing left to do

            IEditorModelManager editorModelManager = PublicInterface.Get<IEditorModelManager>();
            if (editorModelManager != null)
            {
                IEditorModel model = editorModelManager.GetEditorModel(e.ExecutedDbObjects, null, null);

                if (model == null)
                    return;

                //allow the editor to have the contents context view
                IModel lModel = _compactLibraryModel.CreateContextNavigator();
                model.SetContextNavigationModel(lModel, true);

                //we need to manually initialize the model
                if (!model.IsInitialized)
                    model.Initialize(new MVCInfo());

                AddNestedEditorModel(model);
            }
        }

        /// <summary>
        /// Name is the translated editor label for the mode, then ": " and the given name.
        /// </summary>
        void SetTitleName(string name)
        {
            if (TitleEditorMode == TitleEditorModes.Menu)
            {
                Name = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.MenuEditor") + ": " + name;
            }
            else
            {
                Name = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.TitleEditor") + ": " + name;
            }
        }
        #region Player and Titler sync
        /// <summary>
        /// On ready, the previous titler's handler is removed first, so a reinitialisation never
        /// leaves two subscriptions. Then buttons are labelled, this model becomes every panel's
        /// adapter, and the pan and zoom size is set. When not ready, the subscription and adapters
        /// are cleared and Titler is set to null.
        /// </summary>
        void OnTitlePlayerModelStatusChanged(object sender, bool IsReady, ITitler titler)
        {
            if (IsReady)
            {
                if (Titler != null) // if we're being re-initialized - deactivate everything first
                {
                    Titler.Changed -= OnTitlerChanged;
                }

                Titler = titler;

                if(Titler == null)
                    return;

                ReconcileButtonNames();

                IIMGAdapterModel AdapterValue = this;
                if (Titler != null)
                {
                    Titler.Changed += OnTitlerChanged;
                }
                UpdateAdapterOnNestedModels(this, AdapterValue);
                if (_panZoomModel != null && Titler != null)
                {
                    UpdatePanZoomOrigSize();
                }
                if (Titler != null && TitleEditorMode == TitleEditorModes.Title)
                {
                    // The untranslated default text is replaced by its translation in title mode;
                    // when both are equal the title is not touched.
                    var oldText = "Your Text Here";
                    var newText = Braveren.AppFramework.WPF.StringTranslator.GetString("Titler.YourTextHere");
                    if (oldText != newText)
                    {
                        Titler.ReplaceStringInTitle(oldText, newText);
                    }
                }
            }
            else
            {
                if (Titler != null) // if we're being re-initialized - deactivate everything first
                {
                    Titler.Changed -= OnTitlerChanged;
                }
                UpdateAdapterOnNestedModels(this, null);
                Titler = null;
            }
        }

        /// <summary>
        /// Width is PixelX times PixelAspect and height is PixelY. Example: 1440 pixels with aspect
        /// 4/3 give a width of 1920.
        /// </summary>
        private void UpdatePanZoomOrigSize()
        {
            if (TitlePlayerModel == null)
                return;

            VideoFormat vFormat = TitlePlayerModel.GetInlayVideoFormat();
            if (_panZoomModel != null)
            {
                _panZoomModel.OriginalContentSize = new Size(vFormat.PixelX.Value * vFormat.PixelAspect.Value, vFormat.PixelY.Value);
            }
        }

        // solve dilemma of matching number of buttons to number of links
        void ReconcileButtonNames()
        {
            if (TitleEditorMode != TitleEditorModes.Menu || _menu == null)
                return;

            if (Titler == null)
                return;
            
            // Only page 0 is used. Button i is labelled with page 0's template name for button i,
            // and it is addressed by the render id of link i.
            uint NButtons = _menu.Page_GetNButtons(0);
            for (uint i = 0; i < NButtons; ++i)
            {
                string templateName = _menu.Page_Button_GetTemplateName(0, i);
                uint renderId = _menu.Links_GetRenderID(i);
                Titler.SetButtonLabel((int)renderId, templateName);
            }
        }

        /// <summary>
        /// Forwards player properties to the layer list and toolbar. Duration is always EndPos
        /// minus StartPos, so a change of either end updates it. Nothing is forwarded until both
        /// the layer list and the toolbar exist.
        /// </summary>
        void OnTitlePlayerChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_layerListModel == null || _titleToolbarModel == null)
                return;
            switch (e.PropertyName)
                {
                    case "IsPlaying":
                        _layerListModel.IsPlaying = _titlePlayerModel.IsPlaying;
                        _titleToolbarModel.IsPlaying = _titlePlayerModel.IsPlaying;
                        break;
                    case "Position":
                        var pos = _titlePlayerModel.Position;
                        _layerListModel.Position = pos;
                        _titleToolbarModel.Position = pos;
                        PanoramaEffectEditor.CurrentPos = _titlePlayerModel.Position - _titlePlayerModel.StartPos;
                        break;
                    case "StartPos":
                        _layerListModel.StartPos = _titlePlayerModel.StartPos;
                        _titleToolbarModel.Duration = _titlePlayerModel.EndPos - _titlePlayerModel.StartPos;

                        PanoramaEffectEditor.CurrentPos = _titlePlayerModel.Position - _titlePlayerModel.StartPos;
                        break;
                    case "EndPos":
                        _layerListModel.EndPos = _titlePlayerModel.EndPos;
                        _titleToolbarModel.Duration = _titlePlayerModel.EndPos - _titlePlayerModel.StartPos;
                        break;
                    case "IsInlayEnabled":
                        IsCanvasPnZInteractionEnabled = !_titlePlayerModel.IsInlayEnabled;
                        break;
                    case "FrameRate":
                        _titleToolbarModel.FrameRate = _titlePlayerModel.FrameRate;
                        break;
                    case "VideoFormat":
                        UpdatePanZoomOrigSize();
                        break;
                    case "IsFullScreen":
                        if (FullScreenCommand != null)
                        {
                            FullScreenCommand.State = _titlePlayerModel.IsFullScreen;
                        }
                        break;
                }
        }

        delegate void OnTitleChangedDelegate(object sender, TitleChangedEventArgs changedArgs);

        /// <summary>
        /// Titler notifications may come off the UI thread and are queued on the dispatcher at Send
        /// priority.
        /// </summary>
        void OnTitlerChanged(object sender, TitleChangedEventArgs e)
        {
            // send all new values to player (such as duration, etc)
            AppDispatcher.BeginInvoke(DispatcherPriority.Send, new OnTitleChangedDelegate(OnTitleChangedUIThread), sender, e);
        }

        void OnTitleChangedUIThread(object sender, TitleChangedEventArgs e)
        {
            foreach (TitleChangedInfo tci in e.ChangedObjectIds)
            {
                // Only scene duration changes are acted on; the player's duration is set to the
                // titler's new scene duration.
                if (tci.type == TitlerNotificationTypes.SceneDuration && Titler != null)
                {
                    var newDuration = new MTime(Titler.GetSceneDuration());
                    if(_titlePlayerModel != null)
                        _titlePlayerModel.SetDuration(newDuration);
                }
            }
        }
        #endregion

        /// <summary>
        /// A removed title panel loses its adapter so it no longer reaches this editor's titler.
        /// </summary>
        public override void RemoveNestedModel(IModel model)
        {
            base.RemoveNestedModel(model);

            if (model is IBaseTitleEditorModel)
                    (model as IBaseTitleEditorModel).Adapter = null;
        }

        void UpdateAdapterOnNestedModels(IModel Model, IIMGAdapterModel NewAdapterValue)
        {
            if (Model.HasNestedModels)
            {
                foreach (IModel childModel in Model.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                        (childModel as IBaseTitleEditorModel).Adapter = NewAdapterValue;
                }
            }
        }

        /// <summary>
        /// Closes the player and clears adapters and panel documents before closing the document,
        /// so no panel holds a closed document. Then each title panel resets itself.
        /// </summary>
        void Reset()
        {
            if (_titlePlayerModel != null)
            {
                _titlePlayerModel.ClosePlayer();
            }
            UpdateAdapterOnNestedModels(this, null);
            RemoveDocumentFromNestedModels(this); // removes model's doc ref, and closes document if it was from library
            CloseDocument();

            if (HasNestedModels)
            {
                foreach (IModel childModel in this.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                        (childModel as IBaseTitleEditorModel).ResetModel();
                }
            }
        }

        /// <summary>
        /// Every title panel gets the same document looked up by id; without a document manager
        /// none is updated.
        /// </summary>
        void UpdateDocumentOnNestedModels(IModel Model, uint NewDocumentId)
        {
            if (Model.HasNestedModels)
            {
                var dm = PublicInterface.Get<IDocumentManager>();
                if (dm is null)
                {
                    return;
                }
                foreach (IModel childModel in Model.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                        (childModel as IBaseTitleEditorModel).Document = dm.GetDocument(NewDocumentId);
                }
            }
        }

        void UnHookDocumentChanges(IModel Model, bool unhook)
        {
            if (Model.HasNestedModels)
            {
                foreach (IModel childModel in Model.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                    {
                        IBaseTitleEditorModel lModel = childModel as IBaseTitleEditorModel;
                        if (unhook)
                            lModel.UnHookDocumentChanges();
                        else
                            lModel.HookDocumentChanges();
                    }
                }
            }
        }

        void RemoveDocumentFromNestedModels(IModel Model)
        {
            if (Model.HasNestedModels)
            {
                foreach (IModel childModel in Model.NestedModels)
                {
                    if (childModel is IBaseTitleEditorModel)
                        (childModel as IBaseTitleEditorModel).Document = null;
                }
            }
        }

        #endregion

        #region command sequence event handlers

        /// <summary>
        /// Command completion may be reported off the UI thread; in that case the handling is
        /// queued at Normal priority, otherwise it runs at once.
        /// </summary>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            base.OnCommandExecuted(sender, e);


            if (AppDispatcher != null && !AppDispatcher.CheckAccess())
            {
                AppDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => { DoOnCommandExecuted(sender, e); }));
            }
            else
            {
                DoOnCommandExecuted(sender, e);
            }
        }

        /// <summary>
        /// Simulated commands only clear the executing flag. A completed open hands the loaded
        /// document to SetDocument when the editor owns it, and closes it otherwise.
        /// </summary>
        void DoOnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            IsCommandExecuting = false;

            ICommandInfo info = e.CustomCommandInfo;
            if (info.Simulate)
                return;

            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            if (info.CommandType == typeof(IOpenDocumentCommand))
            {
                INewDocumentCommandInfo i = e.CustomCommandInfo as INewDocumentCommandInfo;
                if (i != null)
                {
                    var dm = PublicInterface.Get<IDocumentManager>();
                    if (dm != null)
                    {
                        IDocument doc = dm.GetDocument(i.DocumentId);
                        if (doc != null)
                        {
                            if (!IsOpenFromLibrary)
                                dm.CloseDocument(doc.DocumentId); // not IDocument from library: we're just borrowing it
                            else
                            {
                                SourceID = doc.RootObjectId;
                                ViewID = SourceID;
                                SetDocument(i.DocumentId, SourceID, ViewID, ID.InvalidId); // we only need to refresh from here if the file was opened from library
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The flag is raised before the base handler runs.
        /// </summary>
        protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            IsCommandExecuting = true;
            base.OnCommandExecuting(sender, e);
        }

        protected override void OnCommandProgress(object sender, CommandExecutionProgressedEventArgs e)
        {
            base.OnCommandProgress(sender, e);
        }
        #endregion


        #region Solo
        public System.Windows.Input.ICommand SoloCommand
        {
            get { return _SoloCommand; }
        }

        /// <summary>
        /// The command is enabled only when its parameter is a SoloContextMode.
        /// </summary>
        public bool SoloCommandCanExecute(object Parameter)
        {
            if (Parameter is SoloContextMode)
                return true;

            return false;
        }

        public void SoloCommandExecute(object Parameter)
        {
            if (Parameter is SoloContextMode)
                SoloMode = (SoloContextMode)Parameter;
        }

        SoloContextMode _SoloMode;
        public SoloContextMode SoloMode
        {
            get { return _SoloMode; }
            set
            {
                if (_SoloMode != value)
                {
                    _SoloMode = value;
                    UpdateSoloMode();
                    OnPropertyChanged("SoloMode");
                }
            }
        }

        /// <summary>
        /// Does nothing without a player or without a valid solo id. The clip's formatter becomes
        /// the solo target with the new mode.
        /// </summary>
        void UpdateSoloMode()
        {
            if (_titlePlayerModel == null || _soloID.IsInvalid())
            {
                return;
            }
            _titlePlayerModel.SetSolo(_soloID, ID.InvalidId, SoloMode);
        }

        /// <summary>
        /// True only when the title came from a timeline track that supplied a formatter.
        /// </summary>
        public bool ShowSoloUI
        {
            get
            {
                return !(_soloID.IsInvalid());
            }
        }
        #endregion

        #region Context Navigation
        /// <summary>
        /// Informs the model to call Dispose() on the current context navigation model when the editor is closed
        /// </summary>
        public override IModel ContextNavigationModel
        {
            get
            {
                return base.ContextNavigationModel;
            }
            // The bottom bar's library follows the navigator; a navigator that is not an
            // IRichLibraryModel sets it to null.
            protected set
            {
                base.ContextNavigationModel = value;

                _editorBottomBarModel.LibraryModel = ContextNavigationModel as IRichLibraryModel;
            }
        }

        /// <summary>
        /// A null or empty selection keeps the current edit. Anything else is assigned to objData,
        /// which resets and reloads the editor.
        /// </summary>
        protected override void OnEditingObjectChanged(IContextNavigationModel sender, object _objData, string hint)
        {
            if (_objData == null)
                return;
            if (_objData is IList<IDbObject> && (_objData as IList<IDbObject>).Count == 0)
                return;
            objData = _objData;
        }
        #endregion
    }
}
