using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
    /// <summary>
    /// Registration class for the SoundstageExtEditor project.
    /// This registration will be loaded at appplication startup and it registers all the
    /// classes, interfaces and commands that will need to be accessible at runtime.
    /// </summary>
    public class SoundstageExtEditorRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Names this extender needs before it loads; the loader is given them through
        /// GetDependencies.
        /// </summary>
        private static string[] dependon = new string[]
        {
            "IDesktop",
            "MediaBrowserComponents",
            "ISettings"
        };
        private static string[] publish = new string[]
        {
            ""
        };

        /// <summary>
        /// Always succeeds and returns the same static arrays, so callers share one instance of
        /// each.
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.eNoErrorOccured;
        }

        public override Error Init()
        {
            // Load the resource dictionary and make it available to the application
            System.Windows.ResourceDictionary subdict = new System.Windows.ResourceDictionary();
            // The pack URI must name the assembly X_SoundstageExtEditor; any other assembly name
            // makes the resources fail to load.
            subdict.Source = new Uri("pack://application:,,,/X_SoundstageExtEditor;Component/Resources.xaml", UriKind.Absolute);
            // Merged into the application resources so views can find styles used with
            // StaticResource, such as BackgroundBorderColorStyle.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(subdict);

            // Register views
            ModelViewManager.RegisterView(new SoundstageExtEditorViewFactory());


            // Register models
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            // With no editor model manager, only the view is registered and Init still reports
            // success.
            if (manager != null)
            {
                manager.RegisterEditorModel(new SoundstageExtEditorModelFactory());
            }

            return Error.eNoErrorOccured;
        }
    }
}
