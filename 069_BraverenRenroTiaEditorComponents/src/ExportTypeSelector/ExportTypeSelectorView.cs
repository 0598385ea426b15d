/*
 * Presents the export types the model supports as a bindable list and passes the selection into
 * the model's TargetType. The list is rebuilt, and a default is chosen, on Initialize and whenever
 * the parent export model reports a source change. The selection lives only in the model: the
 * getter searches the list for the model's target on each read, and a TargetType change in the
 * model is raised again as SelectedExportType. Two static fields, holding the last selected name
 * and whether the first entry is selected, are shared with every other instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.LocalizationTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector
{
  public class ExportTypeSelectorView : View,
  IViewEnableState
  {
    public const string ViewId = "ExportTypeSelectorView";
    /// <summary>
    /// True while the model's target equals the first list entry; it is recomputed on every read of
    /// SelectedExportType and after a default selection.
    /// </summary>
    public static bool smartFlag = false;
    /// <summary>
    /// Holds the display name of the last selection and starts as "File" before anything is
    /// selected.
    /// </summary>
    public static string selectedType = "File";

    public ExportTypeSelectorView()
    {
      _userControl = new ExportTypeSelectorControl();
      _settings = PublicInterface.Get<ISettings>();
    }

    public override string ViewName
    {
      get { return ViewId; }
    }

    public IExportTypeSelectorModel TypeSelectorModel
    {
      get { return Model as IExportTypeSelectorModel; }
    }

    /// <summary>
    /// List of all supported export types
    /// </summary>
    public ObservableCollection<ExportTypeUIEntity> ExportTypes
    {
      get
      {
        return _exportTypes;
      }
    }

    /// <summary>
    /// Linear search that returns the last entry with a matching Guid, or null.
    /// </summary>
    private ExportTypeUIEntity GetExportType2(Guid targetType)
    {
      ExportTypeUIEntity result = null;
      foreach (ExportTypeUIEntity exportType in ExportTypes)
      {
        if (targetType == exportType.Guid) result = exportType;
      }
      return result;
    }

    public ExportTypeUIEntity SelectedExportType
    {
      get { return GetExportType(); }
      set
      {
        // A null value is ignored, so a binding that clears the selection does not reset the
        // model.
        if (value == null) return;
        ExportTypeUIEntity exportType = GetExportType2(value.Guid);
        if (exportType != null)
        {
          // The name is updated only when the Guid is in the current list, but the model target is
          // set either way.
          selectedType = exportType.Name;
        }
        TypeSelectorModel.TargetType = value.Guid;
      }
    }

    private ExportTypeUIEntity GetExportType()
    {
      ExportTypeUIEntity result = null;
      if (ExportTypes != null)
      {
        foreach (ExportTypeUIEntity exportType in ExportTypes)
        {
          // Reading this property also recomputes smartFlag; the result is null when the model's
          // target is not in the list, for example after a rebuild dropped it.
          if (TypeSelectorModel.TargetType == exportType.Guid)
          {
            result = exportType;
          }
        }
      }

      if (ExportTypes.Count !=0 && TypeSelectorModel.TargetType == ExportTypes[0].Guid) {
        smartFlag = true;
      }
      else {
        smartFlag = false;
      }

      return result;
    }

    private void SetDefaultSelection()
    {
      if ((ExportTypes != null) && (ExportTypes.Count > 0))
      {
        Guid preferedTargetGuid;
        if (TypeSelectorModel.IsExportMyDVDFile())
        {
          // My DVD selected, this implies DVD export is required
          preferedTargetGuid = ExporterDefines.MyDvdTargetGuid;
        }
        else if (TypeSelectorModel.IsExportDiscFile())
        {
          // External DVD or autoprocess selected: select DVD as export type
          preferedTargetGuid = ExporterDefines.DvdTargetGuid;
        }
        else
        {
          // Else select file as target type
          preferedTargetGuid = ExporterDefines.FileTargetGuid;
        }

        // The preferred type is applied only when the model's current target is not in the list,
        // so an earlier choice survives a rebuild.
        if (SelectedExportType == null)
        {
            foreach (var exportType in ExportTypes)
            {
                if (preferedTargetGuid == exportType.Guid)
                {
                    SelectedExportType = exportType;
                    selectedType = SelectedExportType.Name;
                }
            }
        }

        // Falls back to the first entry when the preferred type is not offered.
        if (SelectedExportType == null)
            SelectedExportType = ExportTypes[0];

        // A reference comparison works here because both sides come from the same collection.
        if (SelectedExportType == ExportTypes[0])
        {
          smartFlag = true;
        }
        else
        {
          smartFlag = false;
        }
      }
    }

    /// <summary>
    /// Determine the export types that are available in the current context and DataContext.
    /// </summary>
    private void InitializeExportTypes()
    {
      // Authoring mode needs the setting and is off whenever My DVD export applies; the change is
      // raised by hand because the auto-property sends no notification.
      EnabledAuthoringMode = _settings.ReadSettingBool("EnabledAuthoringMode", "EnabledAuthoringMode", false) && !TypeSelectorModel.IsExportMyDVDFile();
      OnPropertyChanged("EnabledAuthoringMode");
      // Clearing and refilling keeps the same collection instance that the control is bound to.
      ExportTypes.Clear();

      foreach (Api.ExportType exportType in TypeSelectorModel.GetSupportedExportTypes())
      {
          ExportTypeUIEntity uiExportType = GetTypeUIEntity(exportType);
          ExportTypes.Add(uiExportType);
      }
    }

    /// <summary>
    /// returns the ui export type entity out of a basic export type
    /// </summary>
    private ExportTypeUIEntity GetTypeUIEntity(Api.ExportType exportType)
    {
      string toolTipString = string.Empty;
      Guid targetGuid = exportType.TargetGuid;

      // Targets other than these five get an empty tooltip.
      if (ExporterDefines.DvdTargetGuid.Equals(targetGuid))
      {
        toolTipString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ToolTip/DISC");
      }
      else if (ExporterDefines.FileTargetGuid.Equals(targetGuid))
      {
        toolTipString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ToolTip/FILE");
      }
      else if (ExporterDefines.WebTargetGuid.Equals(targetGuid))
      {
        toolTipString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ToolTip/WEB");
      }
      else if (ExporterDefines.DeviceTargetGuid.Equals(targetGuid))
      {
        toolTipString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ToolTip/DEVICE");
      }
      else if (ExporterDefines.MyDvdTargetGuid.Equals(targetGuid))
      {
        toolTipString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ToolTip/MYDVD");
      }

      return new ExportTypeUIEntity(exportType, toolTipString);
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Turns the model's TargetType change into a SelectedExportType notification, so bindings
      // read the getter again.
      if (e.PropertyName == "TargetType") OnPropertyChanged("SelectedExportType");
    }

    public override FrameworkElement UIElement
    {
      get { return _userControl; }
    }

    public override void Initialize(MVCInfo info)
    {
      // The default selection runs before the model handler is attached, so its TargetType change
      // does not pass through OnPropertyChanged.
      _userControl.DataContext = this;
      InitializeExportTypes();
      SetDefaultSelection();
      TypeSelectorModel.PropertyChanged += OnPropertyChanged;
      // Without a parent export model, source changes are not tracked.
      IExportModel sourceModel = TypeSelectorModel.FindParentModel(typeof(IExportModel)) as IExportModel;
      if(sourceModel != null) sourceModel.SourceChanged+= SourceChanged;
      base.Initialize(info);
    }

    public override void Shutdown()
    {
      // Detaches the two handlers that Initialize attached.
      IExportModel sourceModel = TypeSelectorModel.FindParentModel(typeof(IExportModel)) as IExportModel;
      if(sourceModel != null) sourceModel.SourceChanged-= SourceChanged;
      TypeSelectorModel.PropertyChanged -= OnPropertyChanged;
      base.Shutdown();
    }

    public override void CreateChildViews()
    {
      base.CreateChildViews();
    }

    public bool IsViewEnabled
    {
      get
      {
        return _isViewEnabled;
      }
      set
      {
        // Notifies only on a real change.
        if (value != _isViewEnabled)
        {
          _isViewEnabled = value;
          OnPropertyChanged("IsViewEnabled");
        }
      }
    }
    private bool _isViewEnabled = true;
    private void SourceChanged(object sender, EventArgs e)
    {
      InitializeExportTypes();
      SetDefaultSelection();
    }

    public bool EnabledAuthoringMode
    {
      get;
      set;
    }
    private ExportTypeSelectorControl _userControl;
    private ObservableCollection<ExportTypeUIEntity> _exportTypes = new ObservableCollection<ExportTypeUIEntity>();
    private ISettings _settings;

    public string HeaderToolTip
    {
      get
      {
        return LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector.ExportHeaderToolTipProperty");
      }

    }

  }
}
