/*
 * Tells the editor framework when and how to open the soundstage editor. GetRanking,
 * CanOpenWhenAdded and CanOpenFromContextMenu inspect the incoming data, which is either an
 * asset-database list or an object inside a document. They accept soundstage variations unless the
 * variation's provider supplies its own external UI. Create builds a SoundstageEditorModel with
 * its own command sequence under the parent's. The static NewSongCommand finds one fixed
 * soundstage asset, copies the frame length from a movie editor host, and asks that host to open a
 * nested editor with the "SoundstageNewSong" hint, which Create turns into IsSoundstageNewSong.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Factory for SoundstageEditorModel
    /// </summary>
    public class SoundstageEditorModelFactory : IEditorModelFactory
    {
        // Constructor
        public SoundstageEditorModelFactory()
        {
            // The static command is assigned in the instance constructor, so it stays null until a
            // factory is constructed, and each new factory replaces it.
            _NewSongCommand = new StateModelCommand(NewSongCommandExec);
        }

        // IEditorModelFactory implementations
        public string EditorName
        {
            // The display name is looked up in the localized strings each time it is read.
            get { return StringTranslator.GetString("SoundStage.Editor"); }
        }

        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            SoundstageEditorModel model = new SoundstageEditorModel();
            // Each model gets its own command sequence, created as a child of the caller's
            // sequence.
            model.CreateCommandSequence("Soundstage editor command sequence", ParentCommandSequence);

            // This is an exact, case-sensitive match with the hint that NewSongCommandExec passes
            // to OpenObjectEditor.
            if (Hint != null && Hint.Equals("SoundstageNewSong"))
            {
                model.IsSoundstageNewSong = true;
            }
            model.objData = objData;
            return model;
        }

        /// <summary>
        /// Any hint containing "MultiCam" or "Transition" (case-sensitive substring, e.g.
        /// "MultiCamEdit") returns NoMatch before the data is even examined.
        /// </summary>
        public EditorModelRanking GetRanking(object objData, string Hint)
        {
            if (Hint != null)
            {
                if (Hint.Contains("MultiCam") || Hint.Contains("Transition"))
                    return EditorModelRanking.NoMatch;
            }
            Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: trying to recognize object");

            // For a non-empty list only the first element is checked, so a list whose first item
            // is a SoundStage asset ranks PerfectMatch whatever follows it.
            IList items = objData as IList;
            if (items != null && items.Count > 0)
            {
                Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is single IDbObject");

                // Single Soundstage from Dbase
                IDbObject first_object = items[0] as IDbObject;
                if (first_object != null)
                {
                    // The record's asset type is compared with the type id the asset database
                    // assigns to "SoundStage".
                    if (first_object.Record.AssetType == AssetDbHelper.GetTypeId("SoundStage"))
                    {
                        Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is recognized: PerfectMatch");
                        return EditorModelRanking.PerfectMatch;
                    }
                    else
                        Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is not recognized. AssetType is " + first_object.Record.AssetType.ToString());
                }
                else
                    Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is not recognized. objData[0] is " + (items[0] == null ? "null" : items[0].GetType().FullName));
            }
            else if (objData is IObjectsInDocument)
            {
                Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is IObjectsInDocument");

                // Soundstage object from a document
                IObjectsInDocument iObjsInDoc = (IObjectsInDocument)objData;
                IObjectSnapshot os = iObjsInDoc.Document.GetObject(iObjsInDoc.ObjectID);
                if (os.Is<ISoundstageVariation>())
                {
                    ISoundstageService svc = PublicInterface.Get<ISoundstageService>();
                    ISoundstageVariation isv = os.As<ISoundstageVariation>();
                    // Variations from an external-UI provider fall through to NoMatch. Otherwise
                    // the result is PerfectMatch when there is no effect and the hint lacks
                    // "Effects", and GoodMatch when effects are involved.
                    if (!svc.IsExternalUiProvider(isv.ProviderID))
                    {
                        if (!(objData as IObjectsInDocument).ContainsEffect && (Hint == null || !Hint.Contains("Effects")))
                        {
                            Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is ISoundstageVariation (non External UI): PerfectMatch");
                            return EditorModelRanking.PerfectMatch;
                        }
                        else
                        {
                            Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is ISoundstageVariation (non External UI), effects to be edited: GoodMatch");
                            return EditorModelRanking.GoodMatch;
                        }
                    }
                }
            }
            else
                Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: object is not recognized. objData is IList or has no items");
            // Reached by unrecognized list items, objects that are not variations, external-UI
            // variations, and any other data type.
            return EditorModelRanking.NoMatch;
        }

        /// <summary>
        /// True only for a variation flagged IsNewVariation, so the editor opens automatically just
        /// for freshly added variations.
        /// </summary>
        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: CanOpenWhenAdded");

            var query = objData as IQueryInterface;
            if (query != null)
            {
                Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: objData is IQueryInterface");

                ISoundstageVariation sv = query.As<ISoundstageVariation>();
                if (sv != null && sv.IsNewVariation)
                {
                    Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: objData is variation with IsNewVariation == true: Opening editor");
                    return true;
                }

                Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: objData is not variation or has IsNewVariation == false: do NOT open editor");
            }

            Log.Trace(SoundstageEditorModel.EnableTraceLog, "SEMF: objData is NOT IQueryInterface: do NOT open editor");
            return false;
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            IQueryInterface iqObjData = objData as IQueryInterface;
            // Unlike GetRanking, this does not look at effects or the hint: any variation without
            // an external UI provider qualifies.
            return IsSoundstage(iqObjData);
        }

        public string DataName
        {
            get { return StringTranslator.GetString("SoundStage.Music"); }
        }

        /// <summary>
        /// Returns false for null input, for objects that are not variations, and for variations
        /// whose provider supplies its own external UI.
        /// </summary>
        private bool IsSoundstage(IQueryInterface clip)
        {
            if (clip == null)
            {
                return false;
            }

            ISoundstageVariation iSoundstageVariation = clip.As<ISoundstageVariation>();
            if (iSoundstageVariation == null)
            {
                return false;
            }

            ISoundstageService svc = PublicInterface.Get<ISoundstageService>();
            // Is Soundstage from a ExternalUI provider - then UI is from ExternalUI, skip this plug-in
            if (svc.IsExternalUiProvider(iSoundstageVariation.ProviderID))
            {
                return false;
            }

            return true;
        }

        // Command to handle new song button
        private static StateModelCommand _NewSongCommand;
        public static StateModelCommand NewSongCommand
        {
            get { return _NewSongCommand; }
        }

        /// <summary>
        /// Returns null when there is no desktop, no current editor, or the current editor cannot
        /// host nested editors; the command then does nothing.
        /// </summary>
        private static INestedObjectEditorHost GetCurrentEditorHost()
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null && desktop.CurrentEditor != null && desktop.CurrentEditor is INestedObjectEditorHost)
            {
                return (desktop.CurrentEditor as INestedObjectEditorHost);
            }
            return null;
        }

        /// <summary>
        /// The frame length is copied into the static value shared by soundstage models only when
        /// the host is also a movie editor model; otherwise the previous value is kept.
        /// </summary>
        private static void SetFramerateFromMovieEditor(INestedObjectEditorHost target)
        {
            IMovieEditorModel model = target as IMovieEditorModel;
            if (model != null)
            {
                SoundstageEditorModel.FrameLengthGeneral = model.FrameLength;
            }
        }

        /// <summary>
        /// Finds the fixed song asset, wraps it in a one-item list, picks a host, sets the frame
        /// length, and opens the nested editor. If there is no asset or no host, nothing happens.
        /// </summary>
        private static void NewSongCommandExec(object param)
        {
            IDbObject soundstageNewSong = GetSoundstageNewSong();
            if (soundstageNewSong == null)
                return;

            List<IDbObject> data = new List<IDbObject>();
            data.Add(soundstageNewSong);

            INestedObjectEditorHost host = null;
            if (param != null && param is INestedObjectEditorHost) // Is called from command button - use parameter
            {
                host = param as INestedObjectEditorHost;
            }
            else // Is called from command palette when NLE Xpand is active - use current editor
            {
                host = GetCurrentEditorHost();
            }
            
            if (host != null)
            {
                SetFramerateFromMovieEditor(host);
                host.OpenObjectEditor(data, "SoundstageNewSong");
            }
        }

        private static IDbObject GetSoundstageNewSong()
        {
            // The query selects assets whose DataType equals the SoundStage type id AND whose Name
            // equals the fixed name; if several match, the first returned id is used.
            List<uint> newSongIDs = PublicInterface.Get<IAssetDbQuery>().Query("<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + AssetDbHelper.GetTypeId("SoundStage") + "</SELECT><SELECT FIELD=\"Name\" CONDITION=\"EQU\">Classical - Bedside Lullaby</SELECT></AND>");
            if (newSongIDs.Any())
            {
                IAssetDbQuery adQuery = PublicInterface.Get<IAssetDbQuery>();
                if (adQuery != null)
                {
                    return adQuery.GetDbObject(newSongIDs.First());
                }
            }
            return null;
        }
    }
}
