/*
 * Creates multi-cam editor models and ranks how well this editor fits a request. Create sets up
 * the model's command sequence, chained to the parent sequence, before assigning objData, whose
 * setter resets the editor title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    class MultiCamEditorModelFactory : IEditorModelFactory
    {
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MultiCamEditorModel editor = new MultiCamEditorModel();

            editor.CreateCommandSequence("MultiCamEditor Sequence", ParentCommandSequence);
            editor.objData = objData;
            return editor;
        }

        public string EditorName
        {
            get { return Braveren.AppFramework.WPF.StringTranslator.GetString("MultiCamEditor.MultiCamEditorName"); }
        }

        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            var assetTypeRegistry = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

            // The checks run in this order. A hint containing "Transition" is rejected first, and
            // an exact "MultiCam" hint ranks Perfect. Otherwise the data must be a list of exactly
            // one object whose record has asset type MultiCameraProject to rank Good. Anything
            // else, including a null hint with other data, is NoMatch.
            if (Hint != null && Hint.Contains("Transition"))
                return EditorModelRanking.NoMatch;

            if (Hint == "MultiCam")
            {
                // You've been selected
                return EditorModelRanking.Perfect;
            }


            if (ObjData is System.Collections.Generic.IList<Braveren.TaltaNia.AssetDb.IDbObject>) 
            {
                var list = (ObjData as System.Collections.Generic.IList<Braveren.TaltaNia.AssetDb.IDbObject>);

                if (list.Count == 1 && list[0].Record.AssetType == assetTypeRegistry.GetTypeIdByName("MultiCameraProject"))
                {
                    return EditorModelRanking.Good;
                }
            }

            return EditorModelRanking.NoMatch;
        }

        /// <summary>
        /// Both checks return false, so this editor is not opened when data is added or from a
        /// context menu.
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
                string name = Braveren.AppFramework.WPF.StringTranslator.GetString("MultiCamEditor.MultiCam");
                return name;
            }
        }
    }
}
