/*
 * Tracks editor models across the application. Factories register here, and GetEditorModel asks
 * every registered factory to rank the given data, builds the model with the best-ranked one,
 * subscribes to its ShuttingDown and PropertyChanged events, and adds it to the static
 * M_OpenedEditors list. Those events and each new model run RefreshOpenedEditors, which drops
 * child editors (those with a ParentModel) from tracking and may write the file paths of root
 * document editors to the "Editors/OpenedEditors" setting. SaveActiveEditor records the active
 * movie or DVD editor, and RestoreEditors reads both settings back to reopen the files and
 * reactivate the editor that was last active. Every read or change of M_OpenedEditors here is done
 * under a lock on that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using PinnacleServices = Braveren.TaltaNia;

using Braveren.RenroTia.Api;
using System.IO;
using System.Windows;

namespace Braveren.RenroTia.ElromexTools
{
    public class EditorModelManager : ExtenderRegistration, IEditorModelManager
    {
        /// <summary>
        /// No interfaces are listed as needed before this extender initialises; it publishes only
        /// IEditorModelManager.
        /// </summary>
        static string[] dependon = { };
        static string[] publish = { "IEditorModelManager" };
        /// <summary>
        /// True only while RestoreEditors runs. It is exposed through IsRecoveryMode and reset in a
        /// finally block, so it clears even if restoring throws.
        /// </summary>
        private bool _RecoveryMode = false;

        /// <summary>
        /// Pairs a factory with the ranking it gave for one request, so GetMatchingEditors can sort
        /// by ranking and then keep only the factories.
        /// </summary>
        struct EditorRanking
        {
            public IEditorModelFactory EditorModel;
            public EditorModelRanking Ranking;
            public EditorRanking(IEditorModelFactory e, EditorModelRanking r)
            {
                EditorModel = e;
                Ranking = r;
            }
        };

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.Ok;
        }

        public string Description
        {
            get
            {
                return "Editors models manager";
            }
        }

        public override Error Init()
        {
            // Publishes a separate new instance rather than this registration object, so the
            // published manager has its own factory list and active-editor field; only
            // M_OpenedEditors, being static, is shared.
            PublicInterface.Publish<IEditorModelManager>(new EditorModelManager());
            return Error.Ok;
        }

        public override Error ShutDown()
        {
            return base.ShutDown();
        }

        private List<IEditorModelFactory> _editors = new List<IEditorModelFactory>();

        /// <summary>
        /// Matches the exact runtime type only, so a factory of a derived type is not found by its
        /// base type. Returns the first such factory in registration order, or null if none
        /// matches.
        /// </summary>
        public IEditorModelFactory FindEditorFactory(Type factoryType)
        {
            foreach (IEditorModelFactory em in _editors)
            {
                if (em.GetType() == factoryType)
                {
                    return em;
                }
            }
            return null;
        }

        /// <summary>
        /// Static, so every instance of the manager shares one list; the code here locks on it
        /// whenever it is enumerated or changed.
        /// </summary>
        public static Collection<IEditorModel> M_OpenedEditors = new Collection<IEditorModel>();


        private void OnEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these three properties affect which editors are tracked or which paths and
            // active editor are stored; other changes are ignored.
            if (e.PropertyName == "ParentModel" || e.PropertyName == "CurrentObject" || e.PropertyName == "FilePath")
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                // A FilePath change always rewrites the stored list; the other two properties
                // rewrite it only when a desktop exists and is not closing.
                this.RefreshOpenedEditors(e.PropertyName == "FilePath" || (desktop != null && !desktop.IsDesktopClosing));
                // Re-saving keeps ActiveEditorFile in step when the active editor's file path
                // changes.
                if (sender == _CurrentActiveEditor && e.PropertyName == "FilePath")
                    this.SaveActiveEditor(sender as IEditorModel);
            }
        }

        private void OnEditorShuttingDown(Object sender, ModelShuttingDownEventArgs e)
        {
            IEditorModel em = sender as IEditorModel;
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            // Without a desktop the editor stays listed with its handlers attached. While the
            // desktop closes the editor is removed but the stored list is not rewritten, so the
            // files open at shutdown stay stored for RestoreEditors.
            if (desktop != null)
            {
                this.RemoveEditor(em, true);
                this.RefreshOpenedEditors(!desktop.IsDesktopClosing);
            }
            if (_CurrentActiveEditor == sender)
                _CurrentActiveEditor = null;
        }

        /// <summary>
        /// Always detaches this manager's handlers; bRemove also takes the editor out of
        /// M_OpenedEditors. It uses the same lock as GetEditorModel's subscription.
        /// </summary>
        private void RemoveEditor(IEditorModel em, bool bRemove)
        {
            lock (M_OpenedEditors)
            {
                em.ShuttingDown -= new ModelShuttingDownEventHandler(OnEditorShuttingDown);
                em.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnEditorPropertyChanged);
                if (bRemove && M_OpenedEditors.Contains(em))
                    M_OpenedEditors.Remove(em);
            }
        }

        private void RefreshOpenedEditors(bool UpdateOpenedDocuments)
        {
            // Editors to drop are collected first because RemoveEditor changes M_OpenedEditors,
            // which cannot be modified while the foreach below enumerates it.
            Collection<IEditorModel> reference = new Collection<IEditorModel>();
            Collection<IEditorModel> orphan = new Collection<IEditorModel>();
            lock (M_OpenedEditors)
            {
                foreach (IEditorModel em in M_OpenedEditors)
                {
                    // An editor with a ParentModel is dropped from tracking. A root editor whose
                    // CurrentObject is a document stays tracked and its path may be stored. An
                    // editor matching neither stays tracked but is never stored.
                    if (em.ParentModel != null)
                        reference.Add(em);
                    else if (em.CurrentObject is PinnacleServices.IDocument)
                        orphan.Add(em);
                }
            }
            foreach (IEditorModel em in reference)
                this.RemoveEditor(em, true);

            if (UpdateOpenedDocuments)
            {
                ISettings settings = PublicInterface.Get<ISettings>();
                if (settings != null)
                {
                    Collection<string> list = new Collection<string>();
                    foreach (IEditorModel em in orphan)
                    {
                        if (em.CurrentObject is PinnacleServices.IDocument && !String.IsNullOrEmpty(em.FilePath))
                            list.Add(em.FilePath);
                    }
                    // Overwrites the whole stored list each time; with no document editors open it
                    // stores an empty list.
                    settings.WriteObjectBin("Editors", "OpenedEditors", list);
                }
            }
        }

        public bool IsRecoveryMode
        { get { return _RecoveryMode; } }
        /// <summary>
        /// Returns true only when it activates an editor: the restored last-active one if found,
        /// otherwise the editor that was current before restoring. It returns false when settings
        /// or desktop are missing or neither editor exists.
        /// </summary>
        public bool RestoreEditors(bool bRecoveryMode)
        {
            try
            {
                _RecoveryMode = bRecoveryMode;
                ISettings settings = PublicInterface.Get<ISettings>();
                if (settings != null)
                {
                    IDesktop desktop = PublicInterface.Get<IDesktop>();
                    if (desktop != null)
                    {
                        //First editor (that will be automatically be defined as active)
                        IEditorModel originalEditor = desktop.CurrentEditor;
                        //Open last editors
                        Collection<string> lastId = new Collection<string>();
                        string lastEditor = "";
                        string lastFile = "";
                        // Any read failure is swallowed, keeping values already read and the empty
                        // defaults for the rest. A damaged setting therefore means fewer editors
                        // restored rather than an exception.
                        try
                        {
                            lastEditor = settings.ReadSettingString("Editors", "ActiveEditorName", "");
                            lastFile = settings.ReadSettingString("Editors", "ActiveEditorFile", "");
                            lastId = settings.ReadObjectBin<Collection<string>>("Editors", "OpenedEditors", new Collection<string>());
                        }
                        catch { }

                        IEditorModel lastActiveEditor = null;
                        IEditorModel openedEditor = null;
                        foreach (string file in lastId)
                        {
                            // Stored paths whose files no longer exist are skipped without notice.
                            if (!String.IsNullOrEmpty(file) && System.IO.File.Exists(file))
                            {
                                using (new GBMess(DebugUser.Perf.Misc.AppStart, "Restore Editor for " + file))
                                    openedEditor = desktop.OpenNewEditor(file, "File", false, null, false, null);

                                // restore last active editor
                                if (openedEditor != null && !String.IsNullOrEmpty(lastFile) && file.ToLower() == lastFile.ToLower())
                                {
                                    // The file comparison ignores case through ToLower. An empty
                                    // stored editor name accepts any editor type for that file;
                                    // otherwise the full type name must match. If a path is stored
                                    // twice, the later opening wins.
                                    if (String.IsNullOrEmpty(lastEditor) || lastEditor == openedEditor.GetType().FullName)
                                        lastActiveEditor = openedEditor;
                                }
                            }
                        }
                        //(maybe) Activate latest editor selected since Desktop start
                        if (lastActiveEditor != null)
                        {
                            desktop.ActivateEditor(lastActiveEditor);
                            return true;
                        }
                        else if (originalEditor != null)
                        {
                            desktop.ActivateEditor(originalEditor);
                            return true;
                        }
                    }
                }
            }
            finally
            {
                _RecoveryMode = false;
            }

            return false;
        }

        private IEditorModel _CurrentActiveEditor = null;

        /// <summary>
        /// Always records em as the current editor, including null. Only movie and DVD editors are
        /// written to settings, so activating any other editor leaves the previously stored active
        /// editor in place.
        /// </summary>
        public void SaveActiveEditor(IEditorModel em)
        {
            string strFile = "";
            if (em != null)
            {
                if (em is IMovieEditorModel || em is IDVDEditorModel)
                    strFile = em.FilePath;
            }

            _CurrentActiveEditor = em;
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                if (em is IMovieEditorModel || em is IDVDEditorModel)
                {
                    settings.WriteSettingString("Editors", "ActiveEditorName", em.GetType().FullName);
                    settings.WriteSettingString("Editors", "ActiveEditorFile", strFile);
                }
            }
        }

        /// <summary>
        /// Clears all three stored values, so a later RestoreEditors opens nothing and falls back
        /// to the editor already current.
        /// </summary>
        public void ResetStoredEditors()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingString("Editors", "ActiveEditorName", "");
                settings.WriteSettingString("Editors", "ActiveEditorFile", "");
                settings.WriteObjectBin("Editors", "OpenedEditors", new Collection<string>());
            }
        }

        /// <summary>
        /// Returns null when no factory matches or the best factory returns null. Only the
        /// top-ranked factory is tried; lower-ranked ones are not used as a fallback.
        /// </summary>
        public IEditorModel GetEditorModel(object objData, string hint, ICommandSequence ParentCommandSequence)
        {
            //get matching editors
            System.Collections.Generic.IList<IEditorModelFactory> matchingEditors = GetMatchingEditors(objData, hint);
            if (matchingEditors == null || matchingEditors.Count == 0)
                return null;
            IEditorModel model = null;
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Create Model (via " + matchingEditors[0].ToString() + ")"))
                model = matchingEditors[0].Create(objData, hint, ParentCommandSequence);
            if (model != null)
            {
                lock (M_OpenedEditors)
                {
                    model.ShuttingDown += new ModelShuttingDownEventHandler(OnEditorShuttingDown);
                    model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnEditorPropertyChanged);
                    // The Contains check keeps the list free of duplicates if a factory returns a
                    // model that is already tracked.
                    if (!M_OpenedEditors.Contains(model))
                        M_OpenedEditors.Add(model);
                }
            }
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            // During crash repair the stored list is not overwritten, so the list being restored
            // is kept. With no desktop it is always written.
            if (desktop != null)
                this.RefreshOpenedEditors(!desktop.IsDesktopCrashRepairing);
            else
                this.RefreshOpenedEditors(true);

            return model;
        }

        /// <summary>
        /// Ranks every registered factory against the data, drops NoMatch, and returns the rest
        /// best first. The list is empty when nothing matches.
        /// </summary>
        public IList<IEditorModelFactory> GetMatchingEditors(Object objData, string hint)
        {
            List<EditorRanking> ed = new List<EditorRanking>();
            foreach (IEditorModelFactory f in _editors)
            {
                EditorModelRanking ranking = f.GetRanking(objData, hint);
                if (ranking != EditorModelRanking.NoMatch)
                    ed.Add(new EditorRanking(f, ranking));
            }
            // Subtracting e1 from e2 sorts descending: rankings 1, 3, 2 come out as 3, 2, 1.
            // List.Sort is not stable, so factories with equal rankings may come back in any
            // order.
            ed.Sort((EditorRanking e1, EditorRanking e2) => { return ((int)e2.Ranking) - ((int)e1.Ranking); });
            return ed.ConvertAll((EditorRanking e) => { return e.EditorModel; });
        }

        /// <summary>
        /// Null is rejected, but the same factory can be added more than once.
        /// </summary>
        public bool RegisterEditorModel(IEditorModelFactory editor)
        {
            if (editor != null)
            {
                _editors.Add(editor);
                return true;
            }
            return false;
        }

        public bool UnregisterEditorModel(IEditorModelFactory editor)
        {
            // Removes one occurrence only, so a factory registered twice needs two calls.
            if (_editors.Contains(editor))
            {
                _editors.Remove(editor);
                return true;
            }
            return false;
        }

        public IEditorModel FindRootEditor(IModel model)
        {
            return CommandEnabledModel.FindRootEditor(model);
        }
    }
}
