/*
 * Registers the Movie Editor components with the application framework. GetDependencies reports
 * the fixed dependency and publication name lists. Init publishes a helper, merges shared XAML
 * resources, loads command lists and registers a command context. It also maps model interfaces to
 * concrete types, registers view factories and editor model factories, and starts the mask point
 * thread. ShutDown stops that thread, and PostInit does nothing.
 */
using System;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents.MaskEditor;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// Extender registration class for the Movie Editor Components.
    /// </summary>
    public class MovieEditorComponentsRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Interface names reported as dependencies, so the framework can order this extender after
        /// the extenders that publish them.
        /// </summary>
        private static string[] dependon = new string[] { "ISettings", "IPixieHandler" };

        /// <summary>
        /// Interface names this extender reports as published to other extenders.
        /// </summary>
        private static string[] publish = new string[] { "ITimelineModel", "INavigatorModel", "IStorylineModel", "IStorylineNavigationModel", "ITrimEditorModel" , "IPAZHelper"};
        /// <summary>
        /// Reports the interfaces the extender depends on and the ones it publishes.
        /// </summary>
        /// <param name="depending">The interfaces the extender depends on.</param>
        /// <param name="publishing">The interfaces the extender publishes.</param>
        /// <returns>outcome</returns>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // Hands out the shared static arrays themselves, not copies.
            depending = dependon;
            publishing = publish;
            return Error.None;
        }
        /// <summary>
        /// Resources are merged before any view factory is registered, so views created later can
        /// find their styles.
        /// </summary>
        public override Error Init()
        {
            // Puts the helper instance in the public interface registry, where PublicInterface.Get
            // can find it.
            PublicInterface.Publish<IPAZHelper>(new PAZHelper());
            //Style set   should make sure the resources been set before every views are created
            ResourceDictionary resources = new ResourceDictionary();
            // Absolute pack URIs load XAML resource dictionaries from the component assembly.
            resources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;Component/Resources.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resources);

            ResourceDictionary commandResources = new ResourceDictionary();
            commandResources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineView/TimelineCommands.xaml", UriKind.Absolute);
            // Each command list is looked up by key in a freshly loaded dictionary and cast to
            // ViewCommandList. A missing key, or an entry of another type, makes the cast throw
            // and ends Init.
            CommandRegistry.RegisterCommandList((ViewCommandList)commandResources["TimelineViewCommands"]);

            commandResources = new ResourceDictionary();
            commandResources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineView/TimelineControls/TimelineControl/TimelineEditCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandResources["TimelineEditViewCommands"]);

            commandResources = new ResourceDictionary();
            commandResources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineView/ToolControls/SurroundPanel/SurroundPanelCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandResources["SurroundPanelViewCommands"]);

            commandResources = new ResourceDictionary();
            commandResources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineMediaEditor/TimelineMediaEditorCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandResources["TimelineEditorCommands"]);

            commandResources = new ResourceDictionary();
            commandResources.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineMediaEditor/TimelineMediaEditorCommands.xaml", UriKind.Absolute);
            // The same dictionary file is loaded again to pull out its second keyed command list.
            CommandRegistry.RegisterCommandList((ViewCommandList)commandResources["TimelineKeyframeControlCommands"]);

            ResourceDictionary resources2 = new ResourceDictionary();
            resources2.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;Component/TimelineMediaEditor/TimelineEditorResource.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resources2);

            resources2 = new ResourceDictionary();
            resources2.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;Component/MaskEditor/MaskEditorResource.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resources2);

            //Command Set
            //context                      
            CommandRegistry.RegisterContext("MovieEditor");

            // Maps each interface to a concrete type, so
            // ClassTypeImplementingInterface.CreateInstance can build it elsewhere, as the preview
            // model does for its player.
            ClassTypeImplementingInterface.Publish<ITimelineModel>(typeof(TimelineModel));
            ClassTypeImplementingInterface.Publish<INavigatorModel>(typeof(NavigatorModel));
            ClassTypeImplementingInterface.Publish<IStorylineModel>(typeof(StorylineModel));
            ClassTypeImplementingInterface.Publish<IStorylineNavigationModel>(typeof(StorylineNavigationModel));
            ClassTypeImplementingInterface.Publish<ITrimEditorModel>(typeof(TrimEditorModel));
            ClassTypeImplementingInterface.Publish<IChapterMarkerModel>(typeof(ChapterMarkerModel));
            ClassTypeImplementingInterface.Publish<ITFPEditorModel>(typeof(TFPEditorModel));

         
            // Registers view factories with ModelViewManager, which can then find them when a view
            // for a model is requested.
            ModelViewManager.RegisterView(new GenericPreviewFactory());
            ModelViewManager.RegisterView(new TimelineViewFactory());
            ModelViewManager.RegisterView(new TimelineToolBarViewFactory());
            ModelViewManager.RegisterView(new NavigatorViewFactory());
            ModelViewManager.RegisterView(new NavigatorScrollerViewFactory());
            ModelViewManager.RegisterView(new NavigatorTimeRangeViewFactory());
            ModelViewManager.RegisterView(new ScrubberViewFactory());
            ModelViewManager.RegisterView(new ClipContextMenuViewFactory());

            ModelViewManager.RegisterView(new TrimEditorViewFactory());

            ModelViewManager.RegisterView(new StorylineViewFactory());
            ModelViewManager.RegisterView(new StorylineConnectorViewFactory());

            ModelViewManager.RegisterView(new MovieEditorFloatingPanelsViewFactory());

            ModelViewManager.RegisterView(new MovieEditorTabViewFactory());

            ModelViewManager.RegisterView(new TimelineMediaEditorViewFactory());

            ModelViewManager.RegisterView(new ChapterMarkerViewFactory());

            ModelViewManager.RegisterView(new TFPEditorViewFactory());

            ModelViewManager.RegisterView(new MaskEditorViewFactory());

            ModelViewManager.RegisterView(new TitleEditorViewFactory());

            ModelViewManager.RegisterView(new PathEditorViewFactory());

           

            ClassTypeImplementingInterface.Publish<IMorphingTransitionEditorModel>(typeof(Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor.MorphingTransitionEditorModel));
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            // Editor model factories, Match Color among them, are registered only when an editor
            // model manager is published. The view factories below are registered either way.
            if (manager != null)
            {
                manager.RegisterEditorModel(new Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor.MorphingTransitionEditorModelFactory());
                manager.RegisterEditorModel(new MatchColorEditor.MatchColorEditorModelFactory());
            }

            ModelViewManager.RegisterView(new Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor.MorphingTransitionEditorViewFactory());
            ModelViewManager.RegisterView(new MatchColorEditor.MatchColorEditorViewFactory());

            // Starts the mask brush's point-adding thread. ShutDown stops it.
            MaskGraphBrush.StartAddPointThread();
            return Error.None;
        }

        public override Error ShutDown()
        {
            MaskGraphBrush.ShutDownAddPointThread();
            return Error.None;
        }


        public override Error PostInit()
        {
            return Error.None;
        }
    }
}
