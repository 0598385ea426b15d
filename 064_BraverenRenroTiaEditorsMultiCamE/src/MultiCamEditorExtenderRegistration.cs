using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    /// <summary>
    /// This class carries all the information needed to register our sample editor model with the application.
    /// </summary>
    /// 
    class MultiCamEditorExtenderRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Services that must be registered before this extender initialises;
        /// "MediaBrowserComponents" appears twice.
        /// </summary>
        static string[] dependon = new string[] { "MediaBrowserComponents", "IEditorModelManager", 
            "IPreviewMediaPlayerModel", "MediaBrowserComponents", "ILinkedToolTip" };

        static string[] publish = new string[] { "IMultiCamEditor" };

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.ErrorNone;
        }
        /// <summary>
        /// Merges the editor's resources into the application, publishes the model type and
        /// registers model and view factories.
        /// </summary>
        public override Error Init()
        {
            ResourceDictionary rd = new ResourceDictionary();
            // The sequence below karate chops the / after MultiCamEditorModel
            // otherwise VS fails to recognise the URI
            rd.Source = new Uri(@"pack://application:,,,/"+
              "X_MultiCamEditor;Component/Resources.xaml", UriKind.Absolute);
            // Merged at application level so the resources are available to every window.
            Application.Current.Resources.MergedDictionaries.Add(rd);

            ClassTypeImplementingInterface.Publish<IMultiCamEditorModel>(typeof(MultiCamEditorModel));

            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();

            // Without the editor model manager the model factory is not registered, but the view
            // factory still is.
            if (manager != null)
            {
                manager.RegisterEditorModel(new MultiCamEditorModelFactory());
            }

            ModelViewManager.RegisterView(new MultiCamEditorViewFactory());

            return ExtenderRegistration.Error.ErrorNone;
        }
    }
}
