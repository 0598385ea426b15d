using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Braveren.RenroTia.ElromexTools
{
  public class PixieHandlerRegistration : ExtenderRegistration
  {
    //  DEFINE THE DEPENDON VARIABLE WITH ALL OUR API REQUIREMENTS
    static string[] dependon = new string[] { "IControlPanel" };

    //  DEFINE THE PUBLISH VARIABLE TO PUBLISH OUR PIXIEHANDLER
    static string[] publish = new string[] { "IPixieHandler" };

    //  DEFINE A PIXIEHANDLER
    static PixieHandler _pixieHandler = null;

    //  GetDependencies
    public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
    {
      depending = dependon;
      publishing = publish;

      return ExtenderRegistration.Error.NoError;
    }

    //  INITIALIZE
    public override ExtenderRegistration.Error Init()
    {
      ResourceDictionary rd = new ResourceDictionary();
      // Resources are merged before the view factory is registered, so views built from it can
      // resolve keys from this dictionary.
      rd.Source = new Uri("pack://application:,,,/X_Elromextools;Component/Resources.xaml", UriKind.Absolute);
      Application.Current.Resources.MergedDictionaries.Add(rd);

      //
      //  TELL THE MODELVIEWMANAGER ABOUT THE PIXIEHANDLER VIEWFACTORY
      Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new PixieHandlerViewFactory());

      //  Get our pixiehandler model - it creates it thru Instance (singleton app)
      _pixieHandler = PixieHandler.Instance;

      //  PUBLISH THE PIXIEHANDLER TO INTERESTED PARTIES
      PublicInterface.Publish<IPixieHandler>(_pixieHandler);
      // Both interfaces are published before Init runs, so other parties can obtain them even when
      // Init later fails.
      PublicInterface.Publish<IPixieHelper>(PixieHelper.Instance);

      // Get My Controlpanel
      IControlPanel myCp = PublicInterface.Get<IControlPanel>();

      // register the pixie model in control panel
      if (myCp != null)
        myCp.Register(
          200,
          Braveren.AppFramework.WPF.StringTranslator.GetString("ElromexTools.Pixie"),
          "",                                     // icon name
          0,                                      // sort order in category
          _pixieHandler.Model,                    // model
          "",                                     // help url
          null                                    // no target on linked tooltip
      );

      // initialize pixie handler
      if (!_pixieHandler.Init())
        return ExtenderRegistration.Error.GenericError;

      // Control panel registration happens before handler Init; a GenericError return leaves the
      // entry registered and the interfaces published.
      return ExtenderRegistration.Error.NoError;

    }

    //  POSTINIT
    public override ExtenderRegistration.Error PostInit()
    {
      // get control panel and developer tools
      IControlPanel controlPanel = PublicInterface.Get<IControlPanel>();
      // Read in PostInit rather than Init, as developer tools may only be published after every
      // Init has run.
      IDeveloperTools iDevTools = PublicInterface.Get<IDeveloperTools>();

      if (controlPanel != null)
      {
        // Arguments must match the Register call in Init (id 200, same translated name, empty
        // icon, sort 0, same model) for the entry to be removed.
        if (iDevTools == null || !iDevTools.Developermode) // if no dev tools, or if dev mode is off, unregister
          controlPanel.Unregister(200, Braveren.AppFramework.WPF.StringTranslator.GetString("ElromexTools.Pixie"), "", 0, _pixieHandler.Model);
      }
      return ExtenderRegistration.Error.NoError;
    }

    public override ExtenderRegistration.Error ShutDown()
    {
      // Assumes Init already ran; if it never did, _pixieHandler is still null here and this call
      // throws.
      _pixieHandler.Shutdown();
      return base.ShutDown();
    }
  }
}
