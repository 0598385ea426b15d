/*
 * Registers the montage template editor with the application's editor framework and provides a
 * command that inserts a default montage template into the current movie editor. The command picks
 * a template file from the sequence's video format, finds it in the asset database, and passes it
 * to the editor's insert interface in a DataObject tagged with the "MontageTemplate" hint. The
 * model factory ranks that hint, and single montage-template assets, as openable only after
 * checking that the project is an editable split-screen project, and it creates
 * MontageTemplateEditorModel instances. The view factory pairs those models with
 * MontageTemplateEditorView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using AppFramework = Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Its constructor also creates the shared static insert command, so
    /// NewSplitScreenTemplateCommand stays null until an instance has been built.
    /// </summary>
    public class MontageTemplateEditorModelFactory : IEditorModelFactory
    {
        #region command

        private static StateModelCommand _NewSplitScreenTemplateCommand;

        public MontageTemplateEditorModelFactory()
        {
            // Each new factory replaces the static command object, so code holding an older
            // reference keeps the previous instance.
            _NewSplitScreenTemplateCommand = new StateModelCommand(new ModelCommandExecute(NewSplitScreenCommandExec), null, false);
        }

        //导入时的快捷键命令
        public static StateModelCommand NewSplitScreenTemplateCommand
        {
            get
            {
                return _NewSplitScreenTemplateCommand;
            }
        }


        /// <summary>
        /// param only selects the insertion path: a non-null value uses InsertNewObject_GraphStuff,
        /// and null uses InsertNewObject(dataObj, false).
        /// </summary>
        private static void NewSplitScreenCommandExec(object param)
        {
            Boolean clickInsert = param != null;
            IStuffInsert insert = null;
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            // Only the active editor can be a target, and only if it implements IStuffInsert.
            if (desktop != null && desktop.CurrentEditor != null && desktop.CurrentEditor is IStuffInsert)
            {
                insert = desktop.CurrentEditor as IStuffInsert;
            }

            IDbObject fileinfo = null;
            // A template file is looked up only for a movie editor, because the video format comes
            // from its sequence. Any other editor leads to the warning below.
            if (insert is IMovieEditorModel)
            {
                ISequence sequence = (insert as IMovieEditorModel).Sequence;
                VideoFormat vf = default(VideoFormat);
                sequence.GetVideoFormat(out vf);
                fileinfo = GetMontageTemplateFileInfo(vf);
            }
            if (fileinfo == null)
            {
                IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                if (errorHandler != null)
                {
                    errorHandler.ReportWarning("MontageTemplateEditor", StringTranslator.GetString("MontageTemplate.NoDefaultError"), StringTranslator.GetString("MNS.MontageTemplates"));
                }
                return;
            }

            List<IDbObject> objs = new List<IDbObject>();
            objs.Add(fileinfo);
            DataObject dataObj = new DataObject();
            string hint = "MontageTemplate";

            // A one-item asset list plus this hint matches what GetRanking accepts. The hint text
            // "MontageTemplate" also makes CanOpenWhenAdded return true.
            dataObj.SetData(DragDropFormats.DbObjectList, objs);
            dataObj.SetData(DragDropFormats.InsertClipHint, hint);

            if (insert != null)
            {
                if (clickInsert)
                    insert.InsertNewObject_GraphStuff(dataObj);
                else
                    insert.InsertNewObject(dataObj,false);
            }
        }

        /// <summary>
        /// Returns null when the asset database or the content directory is unavailable, or when
        /// the chosen file has no database record.
        /// </summary>
        private static IDbObject GetMontageTemplateFileInfo(VideoFormat vf)
        {
            IAssetDbQuery db = PublicInterface.Get<IAssetDbQuery>();
            if (db != null)
            {
                string ContentDirectory = JalreVia.GetContentDirectory();
                if (string.IsNullOrEmpty(ContentDirectory))
                    return null;

                // Templates sit in a fixed subfolder of the content directory. The default
                // MontageTemplate.psmontage is replaced by the _4_3, _2_1 or _1_1 file when
                // IsStandard, IsWideScreen21 or IsSuqare matches, and the first match in that
                // order wins.
                string baseFolder = System.IO.Path.Combine(ContentDirectory, "IMG-Templates\\Creative Frames");
                string defaultTemplateName = "MontageTemplate.psmontage";

                if (VideoFormatPresets.IsStandard(vf))
                {
                    defaultTemplateName = "MontageTemplate_4_3.psmontage";
                }
                else if (VideoFormatPresets.IsWideScreen21(vf))
                {
                    defaultTemplateName = "MontageTemplate_2_1.psmontage";
                }
                else if (VideoFormatPresets.IsSuqare(vf))
                {
                    defaultTemplateName = "MontageTemplate_1_1.psmontage";
                }
                string defaultTemplatePath = System.IO.Path.Combine(baseFolder, defaultTemplateName);
                // The full path is the lookup key, so the file must already be registered in the
                // database for FindRecord to succeed.
                DbFileRecordKeyPattern pt = new DbFileRecordKeyPattern(defaultTemplatePath);
                Guid assetId = Guid.Empty;
                if (db.FindRecord(pt, out assetId))
                {
                    return db.GetDbObject(assetId);
                }
            }

            return null;
        }


        #endregion

        /// <summary>
        /// objData is passed to the model as it is, after the model's command sequence is created
        /// with ParentCommandSequence.
        /// </summary>
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MontageTemplateEditorModel model = new MontageTemplateEditorModel();
            model.CreateCommandSequence("Montage Template Editor Sequence", ParentCommandSequence);
            model.objData = objData;
            return model;
        }

        public string EditorName
        {
            get { return StringTranslator.GetString("SplitScreenEditor.EditorName"); }
        }

        /// <summary>
        /// Checks run in order. A hint containing "Transition" (case-sensitive) gives NoGood. A
        /// hint containing "montagetemplate" in any case gives BetterFit. Otherwise, a list holding
        /// exactly one montage-template asset gives Good. Both accepting paths still require
        /// IsEditEableSplitScreenProject.
        /// </summary>
        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            IAssetTypeRegistry reg = AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
            if (Hint != null && Hint.Contains("Transition"))
                return EditorModelRanking.NoGood;

            if (Hint != null && Hint.ToLower().Contains("montagetemplate"))
            {
                if (!IsEditEableSplitScreenProject(ObjData))
                    return EditorModelRanking.NoGood;
                return EditorModelRanking.BetterFit;
            }

            List<Braveren.TaltaNia.AssetDb.IDbObject> objs = ObjData as List<Braveren.TaltaNia.AssetDb.IDbObject>;
            if (objs != null && objs.Count == 1 && objs[0].Record.AssetType == reg.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
            {
                if (!IsEditEableSplitScreenProject(ObjData))
                    return EditorModelRanking.NoGood;
                return EditorModelRanking.Good;
            }
            return EditorModelRanking.NoGood;
        }

        /// <summary>
        /// 判断对象是不是可以作模板编辑的分屏模板为判断条件
        /// </summary>
        /// <param name="objData"></param>
        /// <returns></returns>
        private bool IsEditEableSplitScreenProject(object ObjData)
        {
            // Two data shapes are handled: objects already in an open document, where the first
            // entry of AllObjects is checked, and a one-asset list, where the project file is
            // opened only for this check.
            if (ObjData is ObjectsInDocument)
            {
                var objDoc = ObjData as ObjectsInDocument;

                IDocument document = objDoc.Document;
                if (document == null)
                    return false;

                Braveren.TaltaNia.IObjectSnapshot obj = objDoc.Document.GetObject(objDoc.AllObjects[0]);
                if (obj == null)
                    return false;

                Braveren.TaltaNia.ISequence sequence = obj.As<ISequence>();
                if (sequence == null)
                    return false;

                return SequenceHelper.IsEditEableSplitScreenProject(sequence);
            }
            else if (ObjData is List<Braveren.TaltaNia.AssetDb.IDbObject>)
            {
                List<Braveren.TaltaNia.AssetDb.IDbObject> objs = ObjData as List<Braveren.TaltaNia.AssetDb.IDbObject>;
                if (objs == null || objs.Count != 1)
                    return false;

                IAssetTypeRegistry reg = AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
                if (reg == null)
                    return false;

                if (objs[0].Record.AssetType != reg.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                    return false;

                var dbRecordFile = objs[0].Record as DbFileRecord;
                if (dbRecordFile == null || dbRecordFile.FullPath == null)
                    return false;

                string projectPath = dbRecordFile.FullPath;
                IDocumentManager docMgr = PublicInterface.Get<Braveren.TaltaNia.IDocumentManager>();
                if (docMgr == null)
                    return false;

                // The project is opened by path and its root object is read as the sequence to
                // test.
                uint docId = docMgr.OpenDocument(projectPath, false);
                IDocument document = docMgr.GetDocument(docId);
                if (document == null)
                    return false;

                Braveren.TaltaNia.ISequence sequence = document.GetObject(document.RootObjectId).As<ISequence>();
                if (sequence == null)
                    return false;

                // The result is taken before CloseDocument, so the sequence is not used after its
                // document is closed.
                bool isEditEableSplitScreenProject = SequenceHelper.IsEditEableSplitScreenProject(sequence);
                docMgr.CloseDocument(docId);

                return isEditEableSplitScreenProject;
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match on the hint that NewSplitScreenCommandExec sets.
        /// </summary>
        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            if (Hint == "MontageTemplate")
                return true;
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
                return StringTranslator.GetString("MontageTemplateEditor.MontageTemplate");
            }
        }
    }


    /// <summary>
    /// Returns a new MontageTemplateEditorView for any MontageTemplateEditorModel, including
    /// subclasses, and null for every other model.
    /// </summary>
    public class MontageTemplateEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            if (typeof(MontageTemplateEditorModel).IsAssignableFrom(model.GetType()))
            {
                var subModel = model as MontageTemplateEditorModel;
                return new MontageTemplateEditorView();
            }
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Uses the same type test as Create, so a BetterFit ranking always means Create
            // returns a view.
            if (!typeof(MontageTemplateEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NoGood;
            return MvRanking.BetterFit;
        }
    }
}
