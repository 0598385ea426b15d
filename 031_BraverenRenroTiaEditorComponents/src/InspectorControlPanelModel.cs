using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;


using System.Windows.Controls;
using Braveren.RenroTia.ElromexTools;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
  /// <summary>
  /// Base model class for inspector models registered to the controlpanel
  /// </summary>
  public abstract class InspectorControlPanelModel : Model, IApplyCancel
  {
    /// <summary>
    /// Part of the settings key, so it must stay stable across runs for stored values to be found
    /// again.
    /// </summary>
    public abstract Guid Id { get; }
    private ValuePropertyBag _propertyBag;
    private ISettings _settings = null;

    /// <summary>
    /// Constructor
    /// </summary>
    public InspectorControlPanelModel()
    {
      // Resolved once here; if ISettings is not published yet, reading and writing always fail for
      // this instance.
      this._settings = PublicInterface.Get<ISettings>();
    }

    /// <summary>
    /// Sets and gets the PropertyBag associated for this model.
    /// 
    /// Setting the PropertyBag will read the propertybag from disk.
    /// </summary>
    public ValuePropertyBag PropertyBag
    {
      get { return _propertyBag; }
      // Setting the bag immediately merges stored values into it, so a derived class must assign
      // it only after Id can be returned.
      protected set
      {
        _propertyBag = value;
        ReadSettings();
      }
    }

    /// <summary>
    /// The property of this ID in the PropertyBag, or null when it is missing or of another type.
    /// </summary>
    protected T GetBagProperty<T>(string id) where T : ValuePropertyBase
    {
      return _propertyBag == null ? null : _propertyBag.GetProperty<T>(id);
    }

    // ************************************
    // Client API
    // ************************************

    /// <summary>
    /// Called by the ControlPanel when the changes are to be applied.
    /// </summary>
    /// <returns>Returns true if successful otherwise false.</returns>
    public virtual bool ApplyChanges()
    {
      // Written before OnClose so the close handler sees the stored values.
      bool retVal = WriteSettings();
      OnClose(true);
      return retVal;
    }

    /// <summary>
    /// Called by the ControlPanel when the changes are to be abandoned.
    /// </summary>
    /// <returns>Returns true if successful otherwise false.</returns>
    public virtual bool CancelChanges()
    {
      // Reloading the stored settings discards edits; a pending restart request is also cleared so
      // cancel does not close the desktop.
      bool retVal = ReadSettings();
      if (JalreVia.IsNeedRestartPinnacle)
        JalreVia.IsNeedRestartPinnacle = false;
      OnClose(false);
      return retVal;
    }

    /// <summary>
    /// Called by the ControlPanel when this is activated.
    /// </summary>
    public virtual void OnActivate()
    {
    }

    /// <summary>
    /// Called by the ControlPanel when this model is closing.
    /// </summary>
    /// <param name="apply">Whether the ControlPanel is closing with an apply (true) or a cancel (false).</param>
    public virtual void OnClose(bool apply)
    {
    }

    // ************************************
    // Internal Logic
    // ************************************
    #region Read and Write settings.

    /// <summary>
    /// Reads the settings from the settings file and initializes the PropertyBag if any. 
    /// </summary>
    /// <returns>Returns true if settings found otherwise false.</returns>
    private bool ReadSettings()
    {
      if (_settings == null)
      {
        return false;
      }

      // The bag's current XML is the default, so a missing entry merges the bag's own values back
      // in.
      var xmlString = _settings.ReadSettingString("ControlPanel", "InspectorModel_" + Id.ToString(),
                                                  _propertyBag.XMLValueTree);

      _propertyBag.XMLMerge(xmlString);

      return true;
    }

    /// <summary>
    /// Writes the settings to disk using the PropertyBag or a generic settings file. 
    /// </summary>
    /// <returns>Returns true if successful otherwise false.</returns>
    private bool WriteSettings()
    {
      if (_settings == null)
      {
        return false;
      }

      return _settings.WriteSettingString("ControlPanel", "InspectorModel_" + Id.ToString(), _propertyBag.XMLValueTree);
    }

    /// <summary>
    /// Ask the User to restart Pinnacle
    /// </summary>
    /// <returns>True when the User wants to restart Pinnacle</returns>
    public bool RestartPinnacle()
    {
      // The prompt appears only when a library restore is pending and its message box has not yet
      // been answered.
      if (!JalreVia.IsRestoreLibrary || !PSBackupClass.IsRestoreMessageBoxVis)
        return false;

      string restartCaption = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.RestartPinnacle.caption");
      string restartText = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.RestartPinnacle.Message");
      string restartOkButton = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.RestartPinnacle.Restart");
      string restartCancelButton = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.RestartPinnacle.Later");
      // The Later text is passed before the Restart text and Cancel is the default result.
      if (BraverenMessageBox.Show(null, Application.Current.MainWindow, restartText, restartCaption,
                               MessageBoxButton.OKCancel, MessageBoxResult.Cancel, restartCancelButton, restartOkButton) ==
         MessageBoxResult.OK)
      {
        JalreVia.IsNeedRestartPinnacle = true;
        // Cleared on either answer so the prompt is shown at most once per restore.
        PSBackupClass.IsRestoreMessageBoxVis = false;
        return true;
      }
      PSBackupClass.IsRestoreMessageBoxVis = false;
      return false;
    }

    /// <summary>
    /// Close the Desktop
    /// </summary>
    public void TryCloseDesktop()
    {
      // Only raises a CloseWindow change; whoever listens to the model does the closing.
      OnPropertyChanged("CloseWindow");
    }
#endregion
  }
}
