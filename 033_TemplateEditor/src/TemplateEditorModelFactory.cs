/*
 * Factory that creates template editor models and tells the editor framework when it can open
 * data. The constructor registers an open-file filter for template project files. Create builds a
 * model with its own command sequence under the caller's. GetRanking accepts a single selected
 * asset database object of the template project type.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System.Collections.Generic;
using System.Text;

namespace TemplateEditor
{
    public class TemplateEditorModelFactory : IEditorModelFactory
    {
        #region constructor
        //构造函数
        public TemplateEditorModelFactory()
        {
            // The filter is registered only when a desktop service exists; its text has the form
            // "label|*extension" and is paired with the temp documents folder.
            IDesktop _desktop = PublicInterface.Get<IDesktop>();
            if (_desktop != null)
            {
                IFolderSettingsInspectorControlPanelModel _folderPath = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
                string folderPath = _folderPath.TempDocumentsFolder;
                string filter = StringTranslator.GetString("Template.Project") + "|*" + ProjectFileTypes.TemplateExt;
                _desktop.RegisterEditorOpenFileFilter(filter, folderPath, typeof(ITemplateEditorModel));
            }

        }
        #endregion
        #region IEditorModelFactory 成员

        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            TemplateEditorModel templateEditorModel = new TemplateEditorModel();
            // The command sequence is created before the data is attached, so the model's commands
            // belong to a sequence under ParentCommandSequence.
            templateEditorModel.CreateCommandSequence("TemplateEditor Sequence", ParentCommandSequence);
            templateEditorModel.objData = objData;
            return templateEditorModel;
        }

        public string EditorName
        {
            get { return StringTranslator.GetString("TemplateEditor.TemplateEditorName"); }
        }

        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            IAssetTypeRegistry _registry = PublicInterface.Get<IAssetTypeRegistry>();
            // A "Template" hint returns Indifferent before the data is inspected at all.
            if (Hint == "Template")
            {
                return EditorModelRanking.Indifferent;
            }
            var selectedObjects = ObjData as System.Collections.Generic.IList<IDbObject>;
            if (selectedObjects == null)
            {
                return EditorModelRanking.CanNot;
            }
            // Only a selection of exactly one object whose asset type matches the registry's
            // "SaveTemplateProject" id ranks Primary; lists of any other size or type get CanNot.
            if (selectedObjects.Count == 1 && selectedObjects[0].Record.AssetType == _registry.GetTypeIdByName("SaveTemplateProject"))
            {

                return EditorModelRanking.Primary;
            }
            return EditorModelRanking.CanNot;
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // Returns false for all data, so this editor is never opened on add;
            // CanOpenFromContextMenu below does the same for the context menu.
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
                return StringTranslator.GetString("TemplateEditor.Template");
            }
        }

        #endregion
    }
}
