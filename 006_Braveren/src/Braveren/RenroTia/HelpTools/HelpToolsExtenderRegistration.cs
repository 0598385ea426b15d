/*
 * Registers the help tools with the application framework. GetDependencies declares a dependency
 * on ISkinPackageDefault, publishes nothing, and registers two command lists loaded from XAML
 * resource dictionaries. Init merges style and infotip dictionaries into the application resources
 * and calls MTBFTools.MTBF_StartNG. ShutDown closes the external help viewer, calls MTBF_StopNG
 * and shuts down SmartMessageManager.
 */
namespace Braveren.RenroTia.HelpTools
{
    using System;
    using System.Windows;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;

    public class HelpToolsExtenderRegistration : ExtenderRegistration
    {
        private static string[] dependon = new string[] { "ISkinPackageDefault" };
        private static string[] publish = new string[0];

        #region ExtenderRegistration

        public override Error GetDependencies(out String[] depending, out String[] publishing)
        {
            depending = dependon;
            publishing = publish;
            // Each call loads a resource dictionary from the X_HelpTools assembly and looks up the
            // named key. It casts the result with "as", giving null on a missing key or wrong
            // type, and pairs the list with the class that defines the commands. The registration
            // happens in GetDependencies, before Init.
            CommandRegistry.AddCommands(new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_HelpTools;Component/HelpViewCommands.xaml") }["HelpToolsViewCommands"] as ViewCommandList, typeof(HelpToolsCommands));
            CommandRegistry.AddCommands(new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_HelpTools;Component/EstoreViewCommands.xaml") }["EStoreToolsViewCommands"] as ViewCommandList, typeof(Braveren.RenroTia.EStoreTools.EStoreToolsCommands));
            return Error.OK;
        }

        public override Error Init()
        {
            ResourceDictionary styles = new ResourceDictionary();
            styles.Source = new Uri(@"pack://application:,,,/X_HelpTools;Component/Resources.xaml", UriKind.Absolute);
            // Merging into Application.Current.Resources makes the styles visible to every window.
            // For a duplicate key, the dictionary merged later, here the infotips below, takes
            // precedence.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(styles);

            ResourceDictionary linkinfo = new ResourceDictionary();
            linkinfo.Source = new Uri(@"pack://application:,,,/X_HelpTools;Component/LinkedInfotipsResources.xaml", UriKind.Absolute);
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(linkinfo);

            // This start call is paired with MTBF_StopNG in ShutDown.
            MTBFTools.MTBF_StartNG();
            return Error.OK;
        }

        public override Error ShutDown()
        {
            HelpToolsCommands.CloseExternalHelpViewer();
            MTBFTools.MTBF_StopNG();
            SmartMessageManager.Shutdown();
            return Error.OK;
        }
        #endregion
    }
}
