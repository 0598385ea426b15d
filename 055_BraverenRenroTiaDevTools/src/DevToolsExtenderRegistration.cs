namespace Braveren.RenroTia.DevTools {
  using System;
  using Braveren.AppFramework;
  using Braveren.RenroTia.Api;
  using Braveren.AppFramework.WPF;
  using System.Windows;

  /// <summary>Extender registration for DevTools extensions</summary>
  public class DevToolsExtenderRegistration : ExtenderRegistration {

    //--------------------------------------------------
    // Fields

    /// <summary>Setup of dependencies.</summary>
    private static string[] dependon = {
      "ISystem",
      "IAssetDb",
      "ICache",
      "IAssetWatcherService",
      "MediaBrowserComponents",
      "IULSCloudConnector",
      "ISettings"
    };

    /// <summary>Setup of published components.</summary>
    private static string[] publish =
    {
    };

    /// <summary>DevTools provider that publishes the IDevTools public interface for use by extensions.</summary>
    private DeveloperTools _DevTools;

    private Braveren.TaltaNia.ISystem rt;

    //--------------------------------------------------
    // Methods
    /// <summary>Get the dependencies that the extender needs for launching the
    /// extender well.</summary>
    /// <param name="depending">The references that this extender depends on.</param>
    /// <param name="publishing">The publishing array where the implementations stored.</param>
    /// <returns>Type of error in this method it is always Ok</returns>
    public override Error GetDependencies(out string[] depending,
                                          out string[] publishing)
    {
      // Returns the shared static arrays. Nothing is listed for publishing because DeveloperTools
      // publishes IDeveloperTools from its own constructor.
      depending = dependon;
      publishing = publish;
      return Error.Ok;
    }

    /// <summary>Publish extenstion</summary>
    /// <returns>Type of error in this method it is always Ok</returns>
    public override Error Init()
    {
      // Created before the flag scan, so the interface is published in every mode. Developermode
      // starts false.
      _DevTools = new DeveloperTools();

      //scan the command line for the developer flag
      var args = System.Environment.GetCommandLineArgs();
      // Starts at 1 because element 0 of GetCommandLineArgs is the program path. Only these two
      // exact spellings match, so "-DEVELOPER" is ignored. Repeating the flag is harmless because
      // it only ever sets true.
      for (int i = 1; i < args.Length; ++i) {
        String arg = args[i];
        if ( arg == "-developer" || arg == "-Developer") {
          _DevTools.Developermode= true;
        }
      }

      if (_DevTools.Developermode) {
        // Developer commands are loaded from the XAML resource and registered only in developer
        // mode. Without the flag, none of them exist.
        var DevToolsCommandList = new ResourceDictionary() {
          Source = new System.Uri("pack://application:,,,/X_DevTools;Component/DevViewCommands.xaml")
        }["DevToolsViewCommands"] as ViewCommandList;

        CommandRegistry.AddCommands(DevToolsCommandList, typeof(DevToolsCommands));
      }

      // If the system is already started, the cloud server type command state is set up now;
      // otherwise it waits for SystemStarted. If ISystem is not available, it is never set up.
      rt = PublicInterface.Get<Braveren.TaltaNia.ISystem>();
      if (rt != null) {
        if (rt.IsStarted()) {
          DevToolsCommands.InitCloudServerTypeCommandState();
        }
        else {
          rt.SystemStarted += OnSystemStarted;
        }
      }

      return Error.Ok;
    }

    public override Error ShutDown() {
      return Error.Ok;
    }

    private void OnSystemStarted(object snder, EventArgs e) {
      DevToolsCommands.InitCloudServerTypeCommandState();
    }
  } //class DevToolsExtenderRegistration
}
