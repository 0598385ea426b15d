/*
 * Builds and ranks the editor model for a multi-cam track. Create makes a MultiCamTrackModel,
 * gives it a command sequence nested under the caller's, and stores the passed data on it.
 * GetRanking claims the data only by hint, and both open checks always decline, so this editor
 * never opens on add or from a context menu.
 */
using System.Text;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal class MultiCamTrackFactory : IEditorModelFactory
    {
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MultiCamTrackModel model = new MultiCamTrackModel();
            model.CreateCommandSequence("MultiCamTrack Sequence", ParentCommandSequence);

            model.objData = objData;

            return model;
        }

        public string EditorName
        {
            get
            {
                return "MultiCamTrack";
            }
        }

        public Braveren.RenroTia.Api.EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            // The comparison is exact and case-sensitive and ignores objData; a null or
            // differently cased hint falls through to DontKnowAnything.
            if ("MultiCamTrack" == Hint)
            {
                return EditorModelRanking.Excellent;
            }
            return EditorModelRanking.DontKnowAnything;
        }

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
                // The display name comes from the string table by key, so it follows the current
                // translation.
                string dataName = Braveren.AppFramework.WPF.StringTranslator.GetString("MultiCamTrack.MultiCam");
                return dataName;
            }
        }
    }
}
