/*
 * Registers the voice-over feature with the framework. It declares a dependency on the timeline
 * model and publishes the voice-over model. At Init it binds IVoiceOverModel to VoiceOverModel and
 * registers the view factory, and both methods report success unconditionally.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class VoiceOverRegistration : ExtenderRegistration
    {
        // dependons'n'publishns
        private static string[] dependon = new string[] { "ITimelineModel" };
        private static string[] publish = new string[] { "IVoiceOverModel" };

        /// <summary>
        /// Service registration
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // The same static arrays are handed out on every call.
            depending = dependon;
            publishing = publish;

            return Error.OK;
        }

        public override Error Init()
        {
            // bind an interface and implementor
            ClassTypeImplementingInterface.Publish<IVoiceOverModel>(typeof(VoiceOverModel));

            // publish our view
            ModelViewManager.RegisterView(new VoiceOverViewFactory());

            return Error.OK;
        }
    }
}
