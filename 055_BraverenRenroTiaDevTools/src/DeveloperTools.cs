/*
 * Holds the developer-mode flag, which starts false, and publishes itself to the app framework as
 * IDeveloperTools when constructed.
 */
namespace Braveren.RenroTia.DevTools {
  using Braveren.AppFramework;
  using Braveren.RenroTia.Api;
  using System.Windows;


  public class DeveloperTools : IDeveloperTools, IPublicInterface {
    public string Description {
      get { return "DeveloperTools"; }
    }

    public bool Developermode {
      get;
      set;
    }

    public DeveloperTools() {
      PublicInterface.Publish<IDeveloperTools>(this); //register this object with the app framework.
      Developermode = false;
    }
  }
}
