/*
 * A factory through which the editor model manager asks whether the title editor fits some data,
 * and gets a TitleEditorModel for it. Create and GetRanking both read the object's type through
 * GetObjectType, which follows a DVD menu to its page renderer object. Any known type other than
 * Title opens the editor in Menu mode. The factory also holds two static commands. Each finds a
 * default 2D or 3D title asset in the asset database and hands it to the current editor as
 * drag-drop style data. The constructor assigns both commands, so they stay null until a factory
 * has been built.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;

namespace TitleEditorNS
{
    public class TitleEditorModelFactory : IEditorModelFactory
    {
        /// <summary>
        /// Looks up the error handler first and throws if it is absent, before any model is built.
        /// </summary>
        public IEditorModel Create(Object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();

            if (null == errorHandler)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            try
            {
                ObjectType? objectType = GetObjectType(objData);
                // Mode choice: an unknown type (null) or Title gives Title mode. DVD or any other
                // known type gives Menu mode.
                TitleEditorModel ret 
                    = new TitleEditorModel((objectType.HasValue && objectType != ObjectType.Title) ? TitleEditorModes.Menu : TitleEditorModes.Title);

                // Creates the command sequence under the caller's parent sequence before the data
                // is attached to the model.
                ret.CreateCommandSequence("TitleEditor Sequence", ParentCommandSequence);
                ret.objData = objData;

                return ret;
            }
            catch (IMGPlayerInstanceException) // only one instance of title on timeline allowed
            {
                // Reports a modal error and returns null, so the caller gets no model when this
                // exception is thrown while the model is being built.
                errorHandler.ReportModalError(null, "TitleEditor", "Alpha Limitation: can not open titler, only single instance of Title or DVD Editor allowed.", "Title Editor");
                return null;
            }
        }

        public string EditorName
        {
            // Translated again on every read.
            get { return StringTranslator.GetString("Titler.TitleEditor"); }
        }


        /// <summary>
        /// Hint checks run in order: a title hint wins outright, an effect-style hint lowers the
        /// rank to CanHandle, and a multicam or transition hint refuses. A hint holding both Title
        /// and Transition is still Perfect.
        /// </summary>
        public EditorModelRanking GetRanking(object objData, string Hint)
        {
            // Starts at Perfect. An effect-style hint may lower it to CanHandle, and that lowered
            // value is what the DVD and plain-title branches return.
            EditorModelRanking ret = EditorModelRanking.Perfect;

            if (null != Hint)
            {
                if ((Hint.Contains("Title")) || (Hint.Contains("title")))
                    return EditorModelRanking.Perfect;
                // Example: the hint "EffectsTransition" first sets CanHandle, then the next check
                // matches "Transition" and returns NoMatch.
                if ((Hint.Contains("Effects")) || (Hint.Contains("PanAndZoom")) || (Hint.Contains("MotionTrack")) || (Hint.Contains("Video360")) || (Hint.Contains("Motion3DTrack")))
                    ret = EditorModelRanking.CanHandle;
                if ((Hint.Contains("MultiCam")) || (Hint.Contains("MorphingTransition")) || (Hint.Contains("Transition")))
                    return EditorModelRanking.NoMatch;
            }


            // Document objects are ranked by their resolved type. A null type, from an invalid id
            // or from a menu without a renderer, is refused.
            if (objData is IObjectsInDocument)
            {
                ObjectType? objectType = GetObjectType(objData);

                if(!objectType.HasValue)
                    return EditorModelRanking.NoMatch;
                // A DVD object returns the hint-based rank, which is Perfect or CanHandle.
                if(objectType == ObjectType.DVD)
                    return ret;
                else if (objectType == ObjectType.Title)
                {
                    // A title carrying an effect ranks only CanHandle, so an effect editor with a
                    // better rank takes it.
                    if (!(objData as IObjectsInDocument).ContainsEffect) // normal title clip
                         return ret;
                    else // title fx
                        return EditorModelRanking.CanHandle; // can not target real title editor
                }
                else
                    return EditorModelRanking.NoMatch;
            }
            else if (objData is IList<IDbObject>)
            {
                // For asset lists, only the first item decides the rank. An empty list is refused.
                IList<IDbObject> objects = objData as IList<IDbObject>;

                if(objects.Count == 0)
                    return EditorModelRanking.NoMatch;

                IDbObject obj = objects[0];

                // Only Title and TitleProject assets match. Project bundles, menu projects and
                // other assets fall through to NoMatch.
                if (obj.Record.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title))
                    return ret;
                else if (obj.Record.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleProject))
                    return ret;
            }

            return EditorModelRanking.NoMatch;
        }

        /// <summary>
        /// Returns null for null data, for data that is not IObjectsInDocument, for an invalid
        /// object id, and for a DVD menu with no valid page renderer. For a valid menu it returns
        /// the renderer object's type, so a menu whose renderer is a Title counts as a title.
        /// </summary>
        private static ObjectType? GetObjectType(object ObjData)
        {
            if (null != ObjData)
            {
                IObjectsInDocument objectInDoc = ObjData as IObjectsInDocument;

                if (null == objectInDoc || objectInDoc.ObjectID == null || objectInDoc.ObjectID.IsInvalid())
                    return null;

                IObjectSnapshot toObj = objectInDoc.Document.GetObject(objectInDoc.ObjectID);

                if (toObj.Is<IDVDMenu>())
                {
                    IDVDMenu menu = toObj.As<IDVDMenu>();

                    if (menu.PageRendererId == null || menu.PageRendererId.IsInvalid())
                        return null;

                    toObj = objectInDoc.Document.GetObject(menu.PageRendererId);
                }

                return toObj.ObjectType;
            }
            else
            {
                return null;
            }
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // Opens on its own only when the hint reports a newly inserted object and the data is
            // a Title snapshot.
            return (Hint == CommonHintStrings.InsertedNewObject) && IsTitle(objData as IObjectSnapshot);
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return IsTitle(objData as IObjectSnapshot);
        }

        /// <summary>
        /// Static fields shared by every factory instance. Each constructor call replaces them.
        /// </summary>
        static StateModelCommand _NewTitleCommand;
        static StateModelCommand _new3DTitleCommand;

        public string DataName
        {
            get { return StringTranslator.GetString("Titler.Title"); }
        }
        private static bool IsTitle(IObjectSnapshot clip)
        {
            if (null == clip)
                return false;

            return clip.ObjectType == ObjectType.Title;

        }

        public TitleEditorModelFactory()
        {
            // Both commands are created with a null second argument and false.
            _NewTitleCommand = new StateModelCommand(NewTitleCommandExec, null, false);
            _new3DTitleCommand = new StateModelCommand(New3DTitleCommandExec, null, false);
        }

        public static StateModelCommand NewTitleCommand
        {
            get { return _NewTitleCommand; }
        }

        private static void NewTitleCommandExec(object param)
        {
            // If no default title is found, a translated warning is shown when an error handler
            // exists, and nothing is inserted.
            IDbObject obj = GetDefaultTitle();

            if (null == obj)
            {
                IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                if (null != errorHandler)
                {
                    errorHandler.ReportWarning("TitleEditor", StringTranslator.GetString("Title.NoDefaultTitleError"),
                        StringTranslator.GetString("Titler.Title"));
                }
                    return;
            }

             // Inserts as a 2D title with the default duration.
             AddAndEditItem(obj, true, false);
        }

        /// <summary>
        /// Queries every Title-type asset, loads each one in turn, and returns the first whose
        /// DbFxRecord EffectGuid equals JalreVia.Title3DID. It returns null if none matches.
        /// GetDefaultTitle matches on UIGuid instead.
        /// </summary>
        private static IDbObject GetDefault3DTitle()
        {
            IAssetDbQuery assetDb = PublicInterface.Get<IAssetDbQuery>();

            Guid key = JalreVia.Title3DID;

            uint titleTypeId = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title);

            // Builds the query from the numeric type id. For example, an id of 7 gives a DataType
            // EQU filter with 7 between the tags.
            String strCmd = "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + titleTypeId.ToString() + "</SELECT>";  // filter for type = Title

            List<uint> titles = assetDb.Query(strCmd);

            if (titles.Count > 0)
            {
                for (int i = 0; (null != titles) && (i < titles.Count); ++i)
                {
                    IDbObject fxDbObject = assetDb.GetDbObject(titles[i]);
                    if(null != fxDbObject)
                        if (null != fxDbObject.Record)
                            if (fxDbObject.Record.AssetType == titleTypeId)
                            {
                                DbFxRecord fxRecord = fxDbObject.Record as DbFxRecord;
                                if (null != fxRecord)
                                    if (fxRecord.EffectGuid == key)
                                        return fxDbObject;
                            }
                }
            }

            return null;
        }


        public static StateModelCommand New3DTitleCommand
        {
            get { return _new3DTitleCommand; }
        }

        private static void New3DTitleCommandExec(object param)
        {
            IDbObject obj = GetDefault3DTitle();

            // Unlike the 2D command, a missing 3D default returns with no warning.
            if (null == obj)
            {
                return;
            }

            AddAndEditItem(obj, true, true);
        }

        /// <summary>
        /// The title is handed over only when the current editor implements both
        /// INestedObjectEditorHost and ITitleInsert. Otherwise the data is built and then dropped.
        /// </summary>
        private static void AddAndEditItem(IDbObject dbObject, bool useDefaultDuration, bool is3DTitle = false)
        {
            ITitleInsert inserter = null;

            IDesktop desktop = PublicInterface.Get<IDesktop>();
            INestedObjectEditorHost editorHost;
            if ((null != desktop) && (null != desktop.CurrentEditor))
            {
                editorHost = desktop.CurrentEditor as INestedObjectEditorHost;
                if (null != editorHost)
                {
                    inserter = desktop.CurrentEditor as ITitleInsert;
                }
            }

            List<IDbObject> dbObjects = new List<IDbObject>();
            dbObjects.Add(dbObject);
            // Packs a one-item asset list and an insert hint into a DataObject, shaped like a
            // drag-drop payload.
            DataObject data = new DataObject();

            // An empty hint is sent when the default duration is not requested.
            string str = string.Empty;
            if (useDefaultDuration)
                str = DragDropFormats.UseDefaultDurationInsertHint;

            data.SetData(DragDropFormats.DbObjectList, dbObjects);
            data.SetData(DragDropFormats.InsertClipHint, str);

            if(null != inserter)
                inserter.InsertNewTitle(new StuffInsertObject { ObjData = data, ReplaceDefaultTitleString = !is3DTitle }, is3DTitle);
        }

        private static IDbObject GetDefaultTitle()
        {
            IAssetDbQuery assetDb = PublicInterface.Get<IAssetDbQuery>();

            // Fixed UI identifier that the default 2D title's record must carry in UIGuid.
            Guid key = new Guid("{44c41490-277e-be61-a36c-790b4e764b5d}");

            uint titleTypeId = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title);

            String strCmd = "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + titleTypeId.ToString() + "</SELECT>";  // filter for type = Title

            List<uint> titles = assetDb.Query(strCmd);

            if (titles.Count > 0)
            {
                // Same scan as in GetDefault3DTitle: the first record whose UIGuid equals the key
                // above wins.
                for (int i = 0; (null != titles) && (i < titles.Count); ++i)
                {
                    IDbObject fxDbObject = assetDb.GetDbObject(titles[i]);
                    if (null != fxDbObject)
                        if (null != fxDbObject.Record)
                            if (fxDbObject.Record.AssetType == titleTypeId)
                            {
                                DbFxRecord fxRecord = fxDbObject.Record as DbFxRecord;
                                if (null != fxRecord)
                                    if (fxRecord.UIGuid == key)
                                        return fxDbObject;
                            }
                }
            }

            return null;
        }
    }
}
