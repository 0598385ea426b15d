/*
 * Builds the motion 3D track editor model for the host and tells the host when to prefer it.
 * Create makes a Motion3DTrackEditorModel, gives it a child command sequence under the caller's
 * sequence, and stores the passed data on it.
 */
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Resources;

namespace Motion3DTrackEditor
{
    ///
    /// Class name    : Motion3DEditorModelFactory
    /// Area          : Motion3DTrackEditor
    /// Synopsis      : IEditorModelFactory
    ///
    class Motion3DEditorModelFactory : IEditorModelFactory
    {
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            Motion3DTrackEditorModel editor = new Motion3DTrackEditorModel();
            editor.CreateCommandSequence("Motion3DTrackEditor Sequence", ParentCommandSequence);
            editor.objData = objData;
            return editor;
        }

        public string EditorName
        {
            get { return "Motion editor"; }
        }

        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            // Only the exact, case-sensitive hint "Motion3DTrack" ranks Good. Any other hint,
            // including null, ranks Low.
            if (Hint == "Motion3DTrack")
            {
                return EditorModelRanking.Good;
            }
            return EditorModelRanking.Low;
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // The editor never opens automatically when data is added, nor from the context menu.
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
                // The display name comes from the translated string table.
                return StringTranslator.GetString("Motion3DTrackEditor.Motion3DTrack");
            }
        }
    }
}
