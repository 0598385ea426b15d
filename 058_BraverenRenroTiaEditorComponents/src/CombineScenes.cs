/*
 * Adds a "Combine" entry, also offered in scenes view, to the media library's context menu for
 * video assets; it merges the selected records through an asset database combine-subclips command.
 * Init registers a menu builder, and Shutdown removes it by the same callback, so Init must run
 * first. Each time the menu is built, the builder makes a fresh command from the current
 * selection. The click handler builds another command and runs it through the library's command
 * sequence.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class CombineScenes
    {
        private IMediaLibraryModel _libraryModel;

        public void Init(IMediaLibraryModel libraryModel)
        {
            _libraryModel = libraryModel;
            var combineScenesAction = _libraryModel.RegisterDynamicItemAction(new AssetTypeSet(AssetDbHelper.GetTypeId("Video")),
                "combine", "Combine", OnCreateCombineScenes, 91);
            combineScenesAction.IsAvailableInScenesView = true;

        }

        public void Shutdown()
        {
            _libraryModel.UnregisterItemAction(OnCreateCombineScenes);
        }

        /// <summary>
        /// Returns one entry, placed at the registered position, only when the command can run and
        /// every selected object is a sub record flagged HasScenes. The first selected object that
        /// fails this check ends the loop with an empty list.
        /// </summary>
        private List<ItemAction> OnCreateCombineScenes(IDbObject dbObject, ItemAction action)
        {
            var itemActions = new List<ItemAction>();
            var combineScenesCmd = CreateCombineScenesCommand(dbObject);
            if (!combineScenesCmd.CanDo())
                return itemActions;

            foreach (var selectedObj in _libraryModel.SelectedDbObjects)
            {
                var subRecord = selectedObj.Record as DbSubRecord;
                if (subRecord == null || (subRecord.StatusFlags & DbRecordStatusFlags.HasScenes) == 0)
                    return itemActions;
            }

            itemActions.Add(new ItemAction()
            {
                ActionCallback = OnCombineScenes,
                AppliedAssetTypes = new AssetTypeSet(AssetDbHelper.GetTypeId("Video")),
                Label = StringTranslator.GetString("combineScenesMenuString"),
                Position = action.Position
            });
            return itemActions;
        }

        private ICommand CreateCombineScenesCommand(IDbObject dbObject)
        {
            var combineScenesCmd = _libraryModel.CreateCommand<IAssetDbCombineSubClipsCmd>();
            foreach (var selectedObj in _libraryModel.SelectedDbObjects)
                combineScenesCmd.Records.Add(selectedObj.Record);
            return combineScenesCmd;
        }

        private void OnCombineScenes(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // The command is rebuilt from the selection as it stands at click time, and CanDo is
            // checked again before it runs.
            var combineScenesCmd = CreateCombineScenesCommand(dbObject);
            if (combineScenesCmd.CanDo())
                _libraryModel.CommandSequence.Execute(combineScenesCmd);
        }
    }
}
