/*
 * Connects this editor-utility extender to the application framework. GetDependencies reports the
 * interface names it needs and those it offers. Init binds interfaces to implementing types,
 * registers view factories and command lists loaded from XAML resource dictionaries, and merges
 * shared string and style dictionaries into the application's resources.
 */
using System;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    internal class EditorComponentsUtilRegistration : ExtenderRegistration
    {
        private static String[] dependon = { "IAssetTypeRegistry", "IDocumentManager" };
        private static String[] publish = { "IPanZoomModel", "IPanZoomCalculator", "IPreviewMediaPlayerModel", "ILinkedToolTip"};

        /// <summary>
        /// Hands back the two static arrays themselves, not copies, so a caller that writes into
        /// them changes what every later call returns.
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.noError;
        }

        public override Error Init()
        {
            // Binds the interface to a type rather than an instance.
            ClassTypeImplementingInterface.Publish<IPanZoomCalculator>(typeof(PanAndZoomCalculator));

            // Register the EditorBottomBarModel and its View
            ModelViewManager.RegisterView(new EditorBottomBarViewFactory());
            ClassTypeImplementingInterface.Publish<IEditorBottomBarModel>(typeof(EditorBottomBarModel));
            
            // Register the Pan and Zoom view
            ClassTypeImplementingInterface.Publish<IPanZoomModel>(typeof(PanZoomModel));
            ModelViewManager.RegisterView(new PanZoomViewFactory());

            ResourceDictionary commandsResourceDictionary;

            commandsResourceDictionary = new ResourceDictionary();
            // Pack URIs resolve inside the X_EditorComponentsUtil assembly. Setting Source loads
            // and parses the XAML at once, so a missing or broken file fails here, inside Init.
            commandsResourceDictionary.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/PanZoom/PanZoomViewCommands.xaml",
                                                        UriKind.Absolute);
            // The key lookup returns the stored object, and the cast requires it to be a
            // ViewCommandList.
            CommandRegistry.RegisterCommandList((ViewCommandList)commandsResourceDictionary["PanZoomViewCommands"]);

            // Each XAML file gets a fresh dictionary, and the variable is simply reused.
            commandsResourceDictionary = new ResourceDictionary();
            commandsResourceDictionary.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/InfoPlayerCommands.xaml",
                                                        UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandsResourceDictionary["infoPlayerCommands"]);
            // This dictionary also holds a string context name, which is registered next to its
            // command list.
            CommandRegistry.RegisterContext((String)commandsResourceDictionary["infoPlayerPanelContextName"]);

            commandsResourceDictionary = new ResourceDictionary();
            commandsResourceDictionary.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/Timeline/KeyframeControlCommands.xaml",
                                                        UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandsResourceDictionary["KeyframeControlCommands"]);

            // Add global resources
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/resources/EditorComponentsUtilStrings.xaml",
                                                UriKind.Absolute);
            // Merging into Application.Current.Resources lets any element in the application find
            // these strings and styles by resource lookup. Application.Current must already exist
            // when Init runs.
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/resources/EditorComponentsUtilStylesAndDataTemplate.xaml",
                                                UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            ClassTypeImplementingInterface.Publish<ILinkedToolTip>(typeof(LinkedToolTipHolder));

            return Error.noError;
        }
    }
}
