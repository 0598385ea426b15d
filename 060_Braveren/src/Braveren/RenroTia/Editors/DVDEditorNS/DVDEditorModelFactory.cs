/*
 * Picks, creates and tracks the single DVD editor the desktop opens, and drives the authoring
 * commands and the recent-project menu entries tied to it. GetRanking scores data and hint strings
 * so the desktop picks this factory, and Create then reuses or builds the one DVDEditorModel held
 * in the static _SingleEditorModel. SetSingleModel and OnSingleEditorModelShuttingDown keep that
 * static in step with the editor's lifetime, and RefreshCurrentEditor turns it into the checked
 * state of DvdCommand whenever the desktop's current editor changes. The constructor must run
 * before any static command property is read, because it is what assigns every command field.
 */
#pragma warning disable 1591

using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.DVDEditorNS
{
    public class DVDEditorModelFactory : Api.IEditorModelFactory
    {
        #region IEditorModelFactory Members

        /// <summary>
        /// Toggle command whose State is true only while the single DVD editor is the desktop's
        /// current editor; RefreshCurrentEditor is the only place that sets State.
        /// </summary>
        private static StateModelCommand _DvdCommand;

        /// <summary>
        /// The one DVD editor that is open, shared by every factory instance; it is set by
        /// SetSingleModel and cleared when that editor shuts down.
        /// </summary>
        static Api.IEditorModel _SingleEditorModel;

        /// <summary>
        /// Resolved in the constructor, which throws if it is missing, so Create's catch block can
        /// use it without a null check.
        /// </summary>
        IErrorHandler _errorHandler;

        /// <summary>
        /// Menu commands built in the constructor; each recent slot pairs an ExecuteRecentN handler
        /// with a ShowRecentN check that reads the same numbered settings key.
        /// </summary>
        private static ModelCommand _newCommand;
        private static ModelCommand _recent1Command;
        private static ModelCommand _recent2Command;
        private static ModelCommand _recent3Command;
        private static ModelCommand _recent4Command;
        private static ModelCommand _recent5Command;

        /// <summary>
        /// Returns the single DVD editor for objData, or null when saving the current editor fails
        /// or the player allows no further instance.
        /// </summary>
        public Api.IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            try
            {
                // A null cast result means no DVD editor exists yet, or the single slot holds some
                // other editor type.
                DVDEditorModel model = _SingleEditorModel as DVDEditorModel;
                if (model == null)
                {
                    // create just one editor
                    model = new DVDEditorModel();

                    // The slot holds an editor that is not a DVDEditorModel; it has to save and
                    // close before the new one takes its place, and a refused close drops the new
                    // model.
                    if (_SingleEditorModel != null)
                    {
                        if (_SingleEditorModel.SaveAndClose(true))
                            _SingleEditorModel = null;
                        else
                            return null;
                    }

                    Braveren.RenroTia.Api.IDesktop dexktop = PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();
                    if (dexktop != null)
                    {
                        // Only a model that the desktop actually shows gets Initialize, so with no
                        // desktop the model still gets a command sequence and data below but is
                        // never displayed.
                        model.Initialize(default(MVCInfo));
                        dexktop.ShowFullsizedEditorView(model, false);
                    }
                }
                else
                {
                    // Reusing an open editor first saves its current project; if that save fails,
                    // the caller gets null and the editor keeps its current data.
                    bool bSave = model.Save(true);
                    if (!bSave)
                    {
                        return null;
                    }

                    //change data, but keep instance (do not close/reopen DVD Editor)
                    if (objData is IList<Braveren.TaltaNia.AssetDb.IDbObject>)
                    {
                        model.objData = objData;
                        return model;
                    }
                }

                model.CreateCommandSequence("DVDEditor Sequence", ParentCommandSequence);
                model.objData = objData;
                
                // Only the first successful Create registers the model, which hooks ShuttingDown
                // and refreshes the command state.
                if (_SingleEditorModel == null)
                {
                    SetSingleModel(model);
                }

                return model;
            }
            catch (Braveren.RenroTia.Api.IMGPlayerInstanceException)
            {
                // Thrown while building or showing the editor when the player is already taken;
                // the user sees a modal error and the desktop gets null.
                _errorHandler.ReportModalError(null, "DVDEditor", "Alpha Limitation: can not open dvd editor, only single instance of titler or dvd allowed.", "Disc Editor");
                return null;
            }
        }

        public string EditorName
        {
            get
            {
                return StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Title");
            }
        }

        /// <summary>
        /// Scores how well this editor fits objData and Hint; checks run in order and the first
        /// match returns. Examples: a list of three assets with two DVD project records gives
        /// iProjectType 2, which is below 3 but above 0, so the result is CanOpenSomeOfSelected.
        /// The same list with all three as projects and Hint "Disc" gives CorrectSimilar.
        /// </summary>
        public Api.EditorModelRanking GetRanking(object objData, string Hint)
        {
            // Multicam and transition hints are refused before any data check, whatever objData
            // holds.
            if (Hint != null)
            {
                //Reject Multicam clips and transitions
                if (Hint.Contains("MultiCam") || Hint.Contains("Transition"))
                    return Api.EditorModelRanking.EditorModelRankingNone;
            }
            //Reject send to.
            //Send to menu click is handled from UI
            if (!String.IsNullOrEmpty(Hint))
            {
                // Send-to requests are refused here because the UI handles them itself.
                if (Hint == "compact:sendTo")
                    return Api.EditorModelRanking.EditorModelRankingNone;
            }

            // True when the hint names DVD or Disc; it raises an all-project or empty list from
            // PartiallyCorrect to CorrectSimilar.
            bool b = false;
            if (!String.IsNullOrEmpty(Hint))
            {
                if (Hint.Contains("DVD") || Hint.Contains("Disc"))
                {
                    b = true;
                }
            }

            if (objData is IList<Braveren.TaltaNia.AssetDb.IDbObject>)
            {
                IList<Braveren.TaltaNia.AssetDb.IDbObject> objCollection = objData as IList<Braveren.TaltaNia.AssetDb.IDbObject>;

                // An empty list is how DvdCommandExec and ExecuteNew request a blank project, so
                // it is always accepted.
                if (objCollection.Count == 0)
                {
                    if (b)
                        return Api.EditorModelRanking.EditorModelRankingCorrectSimilar;
                    return Api.EditorModelRanking.EditorModelRankingPartiallyCorrect;
                }
                else
                {
                    int iProjectType = 0;

                    foreach (Braveren.TaltaNia.AssetDb.IDbObject dbObject in objCollection)
                    {
                        Braveren.TaltaNia.AssetDb.DbFileRecord dbFileRecord = dbObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                        // Only file records whose asset type id equals the DVD project id count;
                        // records of any other kind do not.
                        if (dbFileRecord != null
                            && dbFileRecord.AssetType == RenroTia.ElromexTools.AssetDbHelper.GetTypeId(Api.DVDEditorAssetTypes.DVDProject))
                        {
                            ++iProjectType;
                        }
                    }

                    // A list with no project records at all skips both returns and goes on to the
                    // checks below.
                    if (iProjectType == objCollection.Count)
                    {
                        if (b)
                            return Api.EditorModelRanking.EditorModelRankingCorrectSimilar;
                        return Api.EditorModelRanking.EditorModelRankingPartiallyCorrect;
                    }
                    else if (iProjectType > 0)
                        return Api.EditorModelRanking.EditorModelRankingCanOpenSomeOfSelected;
                }
            }

            // A string is taken to be a file path when the hint is "File"; the document manager's
            // class for it decides whether it is a DVD project.
            if (objData is string && !String.IsNullOrEmpty(Hint))
            {
                if (Hint.Contains("DVD") || Hint.Contains("Disc"))
                {
                    return Api.EditorModelRanking.EditorModelRankingCorrectSimilar;
                }
                else if (Hint == "File")
                {
                    string fileToBeOpened = objData as string;
                    string fileClass;

                    PublicInterface.Get<Braveren.TaltaNia.IDocumentManager>().QueryDocumentClass(fileToBeOpened, out fileClass);
                    if (fileClass == Api.ProjectFileTypes.DVDProjectFileType)
                    {
                        return Api.EditorModelRanking.EditorModelRankingCorrectSimilar;
                    }
                }
            }

            // DvdCommandExec sends this object with the "DVD" hint when the user accepts turning a
            // movie sequence into a disc.
            if (objData is Braveren.RenroTia.Api.ICreateDVDFromSequence && b)
                return Api.EditorModelRanking.EditorModelRankingCorrectSimilar;

            return Api.EditorModelRanking.EditorModelRankingNone;
        }

        /// <summary>
        /// The editor never opens on its own when media is added or from a context menu; it opens
        /// only through explicit requests.
        /// </summary>
        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            return false;
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return false;
        }
	
    	public string DataName
        {
            get
            {
                return Braveren.AppFramework.WPF.StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Disc");
            }
        }
        #endregion

        /// <summary>
        /// Each construction replaces all the static commands, so the static properties return the
        /// commands of the factory built last.
        /// </summary>
        public DVDEditorModelFactory()
        {
            _DvdCommand = new StateModelCommand(DvdCommandExec, null, false);

            _newCommand = new ModelCommand(ExecuteNew, null);
            _recent1Command = new ModelCommand(ExecuteRecent1, ShowRecent1);
            _recent2Command = new ModelCommand(ExecuteRecent2, ShowRecent2);
            _recent3Command = new ModelCommand(ExecuteRecent3, ShowRecent3);
            _recent4Command = new ModelCommand(ExecuteRecent4, ShowRecent4);
            _recent5Command = new ModelCommand(ExecuteRecent5, ShowRecent5);

            _errorHandler = PublicInterface.Get<Braveren.AppFramework.IErrorHandler>();
            if (_errorHandler == null)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            Braveren.RenroTia.Api.IDesktop dexktop = PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();
            if (dexktop != null)
            {
                // Follows CurrentEditor changes so that DvdCommand's checked state tracks which
                // editor is active.
                dexktop.PropertyChanged += new PropertyChangedEventHandler(desk_PropertyChanged);

				// Only when the feature is enabled does the desktop's open-file dialog offer DVD
				// projects, with a filter built as "label|*extension" and the DVD documents folder
				// as the start folder.
				if (PublicInterface.Get<RenroTia.ElromexTools.IPixieHandler>().IsFeatureEnabled(RenroTia.ElromexTools.PixieFeatureenum.DVDOpenMenu))
				{
					string _DvdDirectory = PublicInterface.Get<Api.IFolderSettingsInspectorControlPanelModel>().DvdDocumentsFolder;
					string filter = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel") + "|*" + Api.ProjectFileTypes.DVDFileTypeExtended;
                    dexktop.RegisterEditorOpenFileFilter(filter, _DvdDirectory, typeof(Api.IDVDEditorModel));
				}
            }
        }

        public static StateModelCommand DvdCommand
        {
            get { return _DvdCommand; }
        }

        /// <summary>
        /// Returns true for a null sequence, a sequence with no tracks, or one whose tracks all
        /// hold zero clips; the loop stops at the first track that has a clip.
        /// </summary>
        public static bool IsSequenceEmpty(Braveren.TaltaNia.ISequence seq)
        {
            bool bEmpty = true;

            if (seq != null)
            {
                for (uint iTrack = 0; iTrack < seq.GetTrackCount(); ++iTrack)
                {
                    if (seq.GetTrack(iTrack).GetClipCount() > 0)
                    {
                        bEmpty = false;
                        break;
                    }
                }
            }

            return bEmpty;
        }

        /// <summary>
        /// Runs the DVD authoring command. From a movie editor, a DVD editor that already has
        /// content is brought forward at once. Otherwise the user may turn a non-empty movie
        /// sequence into a new disc, and if that is declined the existing DVD editor is activated
        /// or a blank one is opened.
        /// </summary>
        private static void DvdCommandExec(object param)
        {
            Braveren.RenroTia.Api.IDesktop dexktop = PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();
            if (dexktop == null)
                return;

            if (!(dexktop.CurrentEditor is DVDEditorModel))
            {
                UEIPCS.UEIPAdapter.Trace("Author", "Choose");
            }

            Braveren.RenroTia.Api.IMovieEditorModel movieEditorModel = dexktop.CurrentEditor as Braveren.RenroTia.Api.IMovieEditorModel;
            if (movieEditorModel != null)
            {
                // Stays true when the single editor is not an IDVDEditorModel or has no sequence,
                // so such an editor counts as empty.
                bool bIsEmpiy = true;
                Braveren.RenroTia.Api.IDVDEditorModel dvdEditorModel = _SingleEditorModel as Braveren.RenroTia.Api.IDVDEditorModel;
                if (dvdEditorModel != null && dvdEditorModel.Sequence != null)
                    bIsEmpiy = IsSequenceEmpty(dvdEditorModel.Sequence);

                if (_SingleEditorModel != null && !bIsEmpiy)
                {
                    dexktop.ActivateEditor(_SingleEditorModel);
                    return;
                }
                else if (_SingleEditorModel != null)
                {
                    // An empty DVD editor is activated but the method carries on, so the user can
                    // still be offered conversion of the movie sequence.
                    dexktop.ActivateEditor(_SingleEditorModel);
                }

                Braveren.TaltaNia.ISequence seq = movieEditorModel.Sequence;
                if (seq != null && !IsSequenceEmpty(seq))
                {
                    string title = Braveren.AppFramework.WPF.StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ConvertTitle");
                    string msg = Braveren.AppFramework.WPF.StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ConvertPrompt");
                    // The prompt defaults to No; only Yes opens a new editor fed from the movie's
                    // sequence.
                    if (BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, msg, title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        Braveren.RenroTia.Api.ICreateDVDFromSequence newDvdCreate = ClassTypeImplementingInterface.CreateInstance<Braveren.RenroTia.Api.ICreateDVDFromSequence>();
                        newDvdCreate.Sequence = seq;
                        dexktop.OpenNewEditor(newDvdCreate, "DVD", false, null, false, null);
                        return;
                    }
                }
            }

            // Reached without a movie editor, after the prompt is declined, or when the movie
            // sequence is empty; a new editor gets an empty asset list, which GetRanking scores as
            // CorrectSimilar under the "DVD" hint.
            if (_SingleEditorModel != null)
            {
                dexktop.ActivateEditor(_SingleEditorModel);
            }
            else
                dexktop.OpenNewEditor(new Collection<Braveren.TaltaNia.AssetDb.IDbObject>(), "DVD", false, null, false, null);
        }

        // Keep track of single instance allowed
        private static void OnSingleEditorModelShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as Braveren.RenroTia.Api.IEditorModel).ShuttingDown -= OnSingleEditorModelShuttingDown;
            // Clearing the slot lets the next Create build a fresh editor; the refresh that
            // follows finds no editor and clears DvdCommand's state.
            _SingleEditorModel = null;

            // Update UI command state
            RefreshCurrentEditor();
        }

        /// <summary>
        /// Registers em as the single editor and subscribes to its shutdown so the slot is emptied
        /// when it closes; a null em leaves the slot null.
        /// </summary>
        private static void SetSingleModel(Braveren.RenroTia.Api.IEditorModel em)
        {
            _SingleEditorModel = em;
            if (_SingleEditorModel != null)
            {
                // Update UI command state
                RefreshCurrentEditor();

                _SingleEditorModel.ShuttingDown += OnSingleEditorModelShuttingDown;
            }
        }

        void desk_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentEditor")
                RefreshCurrentEditor();
        }

        /// <summary>
        /// Sets DvdCommand.State to true only when the single editor is the desktop's current
        /// editor; in every other case it ends false.
        /// </summary>
        private static void RefreshCurrentEditor()
        {
            // Set authoring mode checked if current editor it's the single editor
            if (_SingleEditorModel != null)
            {
                Braveren.RenroTia.Api.IDesktop dexktop = PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();
                if (dexktop != null)
                {
                    if (_SingleEditorModel == dexktop.CurrentEditor)
                    {
                        _DvdCommand.State = true;
                        return;
                    }

                    // When the single editor is not current and is a MovieEditorModel, its
                    // SuspendClosed flag is set before the state is cleared.
                    if (_SingleEditorModel is MovieEditorNS.MovieEditorModel)
                        (_SingleEditorModel as MovieEditorNS.MovieEditorModel).SuspendClosed = true;
                }
            }

            _DvdCommand.State = false;
        }

        /// <summary>
        /// This will be sent to the authoring menu "New DVD Project"
        /// </summary>
        public static ICommand NewCommand
        {
            get { return _newCommand; }
        }
        /// <summary>
        /// Starts a new project; with authoring mode off it opens a movie editor and turns
        /// authoring on in it, otherwise it asks for a blank disc editor with the "Disc" hint.
        /// </summary>
        private void ExecuteNew(object parameter)
        {
            Braveren.RenroTia.Api.IDesktop desk = PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();

            if (desk.AuthoringModeModel.EnabledAuthoringMode == false)
            {
                desk.OpenNewEditor(new Collection<Braveren.TaltaNia.AssetDb.IDbObject>(), "Movie", false, null, false, null);

                // Reads CurrentEditor right after OpenNewEditor, relying on the new movie editor
                // being current by then; any other editor type is left alone.
                Braveren.RenroTia.Api.IMovieEditorModel movieEditorModel = desk.CurrentEditor as Braveren.RenroTia.Api.IMovieEditorModel;
                if (movieEditorModel != null)
                {
                    movieEditorModel.IsAuthoringActive = true;
                 }
                }
            else
            {
                desk.OpenNewEditor(new Collection<Braveren.TaltaNia.AssetDb.IDbObject>(), "Disc", false, null, false, null);
            }
        }
        
        public static ICommand Recent1Command
        {
            get
            {
                return _recent1Command;
            }
        }
        public static ICommand Recent2Command
        {
            get
            {
                return _recent2Command;
            }
        }
        public static ICommand Recent3Command
        {
            get
            {
                return _recent3Command;
            }
        }
        public static ICommand Recent4Command
        {
            get
            {
                return _recent4Command;
            }
        }

        public static ICommand Recent5Command
        {
            get
            {
                return _recent5Command;
            }
        }
        private bool ShowRecent1(object param)
        {
            return DisplayRecent(1, param as MenuItem);
        }
        private bool ShowRecent2(object param)
        {
            return DisplayRecent(2, param as MenuItem);
        }
        private bool ShowRecent3(object param)
        {
            return DisplayRecent(3, param as MenuItem);
        }
        private bool ShowRecent4(object param)
        {
            return DisplayRecent(4, param as MenuItem);
        }
        private bool ShowRecent5(object param)
        {
            return DisplayRecent(5, param as MenuItem);
        }

        /// <summary>
        /// CanExecute check for recent slot Recent: the slot is enabled when the stored RecentNum
        /// count reaches it. With RecentNum 3, slots 1 to 3 return true and slots 4 and 5 return
        /// false.
        /// </summary>
        private bool DisplayRecent(uint Recent, MenuItem mi)
        {
            uint i = 0;
            ISettings setting = PublicInterface.Get<ISettings>();
            
            if (setting != null)
                i = setting.ReadSettingUInt(Api.DVDEditorSettings.Path, "RecentNum", 0);
            if (i >= Recent)
            {
                String Key = String.Format("Recent{0}", Recent);
                String strFileName = setting.ReadSettingString(Api.DVDEditorSettings.Path, Key, "");
                if (mi != null && !String.IsNullOrEmpty(strFileName))
                {
                    String _SimpleName = System.IO.Path.GetFileName(strFileName);
                    // The leading underscore gives the item an access key; slot 2 holding
                    // "C:\Discs\Trip.dvd" shows "_2 Trip.dvd".
                    mi.Header = String.Format("_{0} {1}", Recent, _SimpleName);
                    mi.Visibility = System.Windows.Visibility.Visible;
                }
                // Returns true even when the stored file name is empty; the menu item is then left
                // unchanged.
                return true;
            }
            return false;
        }
        private void ExecuteRecent1(object parameter)
        {
            LoadRecent("Recent1");
        }
        private void ExecuteRecent2(object parameter)
        {
            LoadRecent("Recent2");
        }
        private void ExecuteRecent3(object parameter)
        {
            LoadRecent("Recent3");
        }
        private void ExecuteRecent4(object parameter)
        {
            LoadRecent("Recent4");
        }

        private void ExecuteRecent5(object parameter)
        {
            LoadRecent("Recent5");
        }
        /// <summary>
        /// Opens the project stored under Key, such as "Recent3", or reports the missing file to
        /// the user.
        /// </summary>
        private void LoadRecent(String Key)
        {
            ISettings setting = PublicInterface.Get<ISettings>();
            if (setting == null)
                return;

            String strFileName = setting.ReadSettingString(Api.DVDEditorSettings.Path, Key, "");
            // An empty or missing setting fails File.Exists, so the message box then shows an
            // empty name under the not-found title.
            if (System.IO.File.Exists(strFileName))
            {
                RenroTia.ElromexTools.EditorHelper.FireDVDEditor(strFileName);
            }
            else
            {
                String strTitle = StringTranslator.GetString("MNS.ProjectNotFound");
                String strMessage = strFileName;
                BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, strMessage, strTitle, MessageBoxButton.OK);
            }
            return;
        }

    }
}
