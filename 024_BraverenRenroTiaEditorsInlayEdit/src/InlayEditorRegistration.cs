using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;
using System;

namespace Braveren.RenroTia.Editors.InlayEditor {
    public class InlayEditorRegistration : ExtenderRegistration {
        /// <summary>
        /// No dependencies; the editor publishes itself under the name IInlayEditor.
        /// </summary>
        static string[] dependon = new string[] { };
        static string[] publish = new string[] { "IInlayEditor" };

        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing) {
            depending = dependon;
            publishing = publish;
            return ExtenderRegistration.Error.Success;
        }

        /// <summary>
        /// The model type is published before the view factory is registered, so queries for
        /// IInlayEditorModel can resolve it.
        /// </summary>
        public InlayEditorRegistration() {
            // publish the model's interface so that others can query it
            ClassTypeImplementingInterface.Publish<IInlayEditorModel>(typeof(InlayEditorModel));

            // register model view template for the editor
            ModelViewManager.RegisterView(new InlayEditorViewFactory());

            // register commands
            ResourceDictionary res = new ResourceDictionary();

            // Resource dictionary content is merged in the order in which you want computing the command routing to take place.
            // see http://msdn.microsoft.com/en-us/library/system.windows.applicationcommands.aspx
            // see http://msdn.microsoft.com/en-us/library/ms752288.aspx#Command_Routing_Order
            res.Source = new Uri("pack://application:,,,/X_InlayEditor;component/InlayEditorCommands.xaml", UriKind.Absolute);

            CommandRegistry.RegisterCommandList((ViewCommandList)res["InlayViewCommands"]);
        }
    }
}
