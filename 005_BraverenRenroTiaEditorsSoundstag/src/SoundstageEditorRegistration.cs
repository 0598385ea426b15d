using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Registration class for the SoundstageEditor project: registers the editor's view and model
    /// factories, as the external-UI soundstage editor does for its own.
    /// </summary>
    public class SoundstageEditorRegistration : ExtenderRegistration
    {
        private static string[] dependon = new string[]
        {
            "IEditorModelManager",
            "IDesktop"
        };
        private static string[] publish = new string[0];

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.eNoErrorOccured;
        }

        public override Error Init()
        {
            ModelViewManager.RegisterView(new SoundstageEditorViewFactory());

            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager != null)
            {
                manager.RegisterEditorModel(new SoundstageEditorModelFactory());
            }

            return Error.eNoErrorOccured;
        }
    }
}
