/*
 * Registers the DVD editor extension with the application framework. GetDependencies tells the
 * framework which services this extender needs and which it provides. Init then publishes the
 * concrete model types and registers their view factories. It loads each XAML command list and
 * registers it, merges the localization strings into the application resources, and registers
 * three further view factories that have no model of their own here.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using System;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    class DVDEditorComponentsRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Names of the services that must be available before Init runs; they are returned
        /// unchanged by GetDependencies.
        /// </summary>
        private static string[] dependon = {
                                               "MediaBrowserComponents",
                                               "ITimelineModel",
                                           };

        /// <summary>
        /// Interface names this extender provides to others. Each has a matching Publish call in
        /// Init.
        /// </summary>
        private static string[] publish = {
                                               "IDVDTimelineModel",
                                               "IDVDMenuListModel",
                                               "IDVDToolbarModel",
                                               "IDVDChapterListModel"
                                           };

        /// <summary>
        /// Hands out the shared static arrays themselves, so a caller that writes into them changes
        /// them for later calls too.
        /// </summary>
        public override ExtenderRegistration.Error GetDependencies(
            out string[] depending,
            out string[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.NoError;
        }

        public override ExtenderRegistration.Error Init()
        {
            // Each model interface is mapped to its concrete class, and the matching view factory
            // is registered next so that views can be created for that model.
            ClassTypeImplementingInterface.Publish<IDVDTimelineModel>(typeof(DVDTimelineModel));
            ModelViewManager.RegisterView(new DVDTimelineViewFactory());

            ClassTypeImplementingInterface.Publish<IDVDChapterListModel>(typeof(DVDChapterListModel));
            ModelViewManager.RegisterView(new DVDChapterListViewFactory());

            // Setting Source loads the XAML from this assembly at once; the command list is then
            // read by its resource key. The indexer returns null for a missing key, and the cast
            // passes that null on.
            ResourceDictionary chapterListViewCommandsResource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_DVDEditorComponents;component/ChapterList/DVDChapterListViewCommands.xaml", UriKind.Absolute) };
            CommandRegistry.RegisterCommandList((ViewCommandList)chapterListViewCommandsResource["DVDChapterListViewCommands"]);

            ClassTypeImplementingInterface.Publish<IDVDMenuListModel>(typeof(DVDMenuListModel));
            ModelViewManager.RegisterView(new DVDMenuListViewFactory());

            ResourceDictionary menuListViewCommandsResource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_DVDEditorComponents;component/MenuList/DVDMenuListViewCommands.xaml", UriKind.Absolute) };
            CommandRegistry.RegisterCommandList((ViewCommandList)menuListViewCommandsResource["DVDMenuListViewCommands"]);

            // The overlay model is registered here as well; DVDInlayView asks for its view.
            ClassTypeImplementingInterface.Publish<IMenuOverlayModel>(typeof(MenuOverlayModel));
            ModelViewManager.RegisterView(new MenuOverlayViewFactory());

            ResourceDictionary menuOverlayViewCommandsResource = new ResourceDictionary();
            menuOverlayViewCommandsResource.Source = new Uri("pack://application:,,,/X_DVDEditorComponents;component/MenuOverlay/MenuOverlayViewCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)menuOverlayViewCommandsResource["MenuOverlayViewCommands"]);

            ClassTypeImplementingInterface.Publish<IDVDToolbarModel>(typeof(DVDToolbarModel));
            ModelViewManager.RegisterView(new DVDToolbarViewFactory());

            ResourceDictionary menuToolbarViewCommandsResource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_DVDEditorComponents;component/Toolbar/DVDToolbarViewCommands.xaml", UriKind.Absolute) };
            CommandRegistry.RegisterCommandList((ViewCommandList)menuToolbarViewCommandsResource["DVDToolbarViewCommands"]);

            ResourceDictionary d = new ResourceDictionary();
            d.Source = new Uri("pack://application:,,,/X_DVDEditorComponents;Component/LocalizationDictionary.xaml", UriKind.Absolute);
            // Merging into Application.Current.Resources makes the localized keys resolvable from
            // any window, not just this component's controls.
            Application.Current.Resources.MergedDictionaries.Add(d);

            // These factories are registered without publishing a model type;
            // DVDMenuPreviewFactory builds views for DVDMenuPreviewModel.
            ModelViewManager.RegisterView(new SceneSelCreateMenuViewFactory());
            ModelViewManager.RegisterView(new SceneSelModifyMenuViewFactory());
            ModelViewManager.RegisterView(new DVDMenuPreviewFactory());

            return Error.NoError;
        }
    }
}
