  /// <summary>
  /// The module's handlers of the system's start and end; instances hold no state.
  /// </summary>
  internal class NGEBase
  {
    public NGEBase()
    {
    }

    /// <summary>
    /// Once the system has started, the module's update service begins its work.
    /// </summary>
    public static void OnSystemStarted(object sender, System.EventArgs e)
    {
      Braveren.TaltaNia.IUpdateManager updateManager = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IUpdateManager>();
      if (updateManager != null)
      {
        updateManager.Start();
      }
    }

    /// <summary>
    /// When the system shuts down, the update service stops.
    /// </summary>
    public static void OnSystemShutdown(object sender, System.EventArgs e)
    {
      Braveren.TaltaNia.IUpdateManager updateManager = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IUpdateManager>();
      if (updateManager != null)
      {
        updateManager.ShutDown();
      }
    }
  }
