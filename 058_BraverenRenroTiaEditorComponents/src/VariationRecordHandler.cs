/*
 * Adds a "revert to original" entry to the media library's item actions for every asset type. The
 * model calls back when it builds the actions, and the callback offers the entry only when the
 * current selection holds a variation record. Running the entry removes all corrections from every
 * selected object, variation or not.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal class VariationRecordHandler
    {
        private IDocumentManager _docMgr;
        private IMediaLibraryModel _libraryModel;
        public VariationRecordHandler(IMediaLibraryModel libModel)
        {
            _docMgr = PublicInterface.Get<IDocumentManager>();
            _libraryModel = libModel;
            // The tag object, display text, callback and the number 25.0 are handed to the model
            // as given; the callback decides per request whether an action appears.
            libModel.RegisterDynamicItemAction(libModel.AllAssetTypes, (object)"revert to original", "Revert to original", new CreateItemActionsCallback(OnItemCreateRevertToOriginal), 25.0);
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Ignores its dbObject argument and checks the whole selection, so the offer depends on
        /// what is selected, not on the clicked item.
        /// </summary>
        private List<ItemAction> OnItemCreateRevertToOriginal(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> itemActionList = new List<ItemAction>();

            bool isVarFound = false;
            foreach(var o in _libraryModel.SelectedDbObjects)
            {
                // Bitwise test of the Variation status flag; the loop stops at the first match, so
                // one variation among many selected items is enough.
                if ((o.Record.StatusFlags & DbRecordStatusFlags.Variation) != 0)
                {
                    isVarFound = true;
                    break;
                }
            }
            if (isVarFound)
            {
                ItemAction itemAction = new ItemAction();
                itemAction.Label = Braveren.AppFramework.WPF.StringTranslator.GetString("variationRevertToOriginalString");
                itemAction.ActionCallback = new ItemActionCallback(OnRevertToOriginal);
                itemActionList.Add(itemAction);
            }
            // Empty when no selected object is a variation, so no entry is shown.
            return itemActionList;
        }

        /// <summary>
        /// Uses the model passed to the callback, not the stored one, and removes corrections from
        /// every selected object, including those without the Variation flag.
        /// </summary>
        private void OnRevertToOriginal(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            foreach(var o in libraryModel.SelectedDbObjects)
            {
                libraryModel.RemoveAllCorrectionFromItem(o);
            }
        }
    }
}
