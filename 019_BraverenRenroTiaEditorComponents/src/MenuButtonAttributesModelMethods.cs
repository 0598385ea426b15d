/*
 * Keeps the model in step with the titler and the document. Title and document change
 * notifications are routed into UpdateButtonInfo, which reads the single selected object from
 * Adapter.Titler, decides whether it is a DVD button and refreshes the bound properties. Color
 * editing goes through a remote color-picker command. Its callbacks store the new color and push
 * all three colors back through SetDVDButtonColorsCommand. The picker is hidden whenever the
 * selection is cleared or moves to a different object.
 */
using System.Security.Policy;
using System.Linq;
using System.Media;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  /// <summary>
  /// Handles model parts of the window.
  /// </summary>
  public partial class MenuButtonAttributesModel : BaseTitleEditorModel, IMenuButtonAttributesModel
  {
    public override string Description
    {
      get { return "Menu Button Attributes Model"; }
    }

    /// <summary>
    /// The base shutdown runs first, and then this instance is reported to MemDebug.ShouldCollect
    /// with a name built from the type name. The method returns true in every case.
    /// </summary>
    public override bool Shutdown()
    {
      base.Shutdown();

      MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(MenuButtonAttributesModel).Name + " Model");

      return true;
    }

    /// <summary>
    /// Without an Adapter there is nothing to read, so the notification is dropped after the base
    /// class has handled it.
    /// </summary>
    public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
    {
      base.OnTitleChangedUIThread(changedArgs);

      if (Adapter == null) return;

      // The flag collapses many entries into one refresh. For example, three ParameterChange
      // entries in one event cause a single UpdateButtonInfo call.
      bool update = false;
      foreach (TitleChangedInfo changedInfo in changedArgs.ChangedObjectIds)
      {
        switch (changedInfo.type)
        {
          case TitlerNotificationTypes.SceneChange:
            // Resetting to -1 first makes oldID -1 inside UpdateButtonInfo. As a result, the color
            // picker is hidden after every scene change, whether or not an object ends up
            // selected.
            CurrentObjectID = -1;
            update = true;
            break;

          case TitlerNotificationTypes.ObjectAdded:
          case TitlerNotificationTypes.ObjectDeleted:
          update = true;
            break;

          case TitlerNotificationTypes.ParameterChange:
            update = true;
            break;

          case TitlerNotificationTypes.SelectClear:
            update = true;
            break;

          case TitlerNotificationTypes.SelectSet:
            update = true;
            break;

          case TitlerNotificationTypes.Unknown:
            update = true;
            break;

          // Batch markers and any unlisted notification type leave the flag untouched and do not
          // trigger a refresh.
          case TitlerNotificationTypes.kTitleNotificationStartMultipleChanges:
          case TitlerNotificationTypes.kTitleNotificationEndMultipleChanges:
          case TitlerNotificationTypes.kTitleNotificationApplyUnlockedChange:
            // nothing to do here
            break;
          default:
            break;
        }
      }
      if (update)
      {
        UpdateButtonInfo();
      }
    }

    /// <summary>
    /// Leaving this empty keeps the base class from refreshing the model when the document is
    /// assigned.
    /// </summary>
    public override void OnDocumentSet()
    {
      // We want to prevent the base class from updating model here.
    }

    /// <summary>
    /// Forced updates take the same guarded path as ordinary document changes.
    /// </summary>
    protected override void ForceDocumentUpdate()
    {
      UpdateDocument();
    }

    public override void OnDocumentChangedUIThread(IDocument document, DocumentChangedEventArgs changedArgs)
    {
      base.OnDocumentChangedUIThread(Document, changedArgs);
      
      // Changes that only select a series, episode or instance return early. Every other change
      // type refreshes the button info.
      if(changedArgs.ChangeType == DocumentChangeType.kDocumentChangedSelectSeries ||
        changedArgs.ChangeType == DocumentChangeType.kDocumentChangedSelectEpisode ||
        changedArgs.ChangeType == DocumentChangeType.kDocumentChangedSelectInstance)
      {
        return;
      }

      UpdateDocument();
    }

    private void UpdateDocument()
    {
      // Both Adapter and Document must be present before the titler is queried.
      if (Adapter == null || Document == null) return;

      UpdateButtonInfo();
    }

    public override void ResetModel()
    {
      // Only the selection state is cleared; type, highlight, flag and color properties keep their
      // last values.
      ResetSelection();
    }

    public override void InitializeModel()
    {
      if (Adapter == null) return;

      UpdateButtonInfo();
    }

    /// <summary>
    /// Each branch seeds the picker with the current color for that state and wires the matching
    /// change callback. Gradient changes go to OnGradientChanged. An enum value outside the three
    /// states sends nothing, although the command object is still created.
    /// </summary>
    public void OpenColorPicker(ButtonColorState buttonColorState, string caption)
    {
      RemoteModelCommand command = new RemoteModelCommand();
      command.RemoteCommandName = "TitleEditor.ShowColorPicker";
      if (buttonColorState == ButtonColorState.Normal)
      {
        IShowColorCommandParameter colorParam = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
        colorParam.Color = NormalButtonColor;
        colorParam.ColorChangedCallBack = OnNormalButtonColorChanged;
        colorParam.GradientChangedCallBack = OnGradientChanged;
        colorParam.Caption = caption;
        command.Execute(colorParam);
      }
      else if(buttonColorState == ButtonColorState.Active)
      {
        IShowColorCommandParameter colorParam = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
        colorParam.Color = ActiveButtonColor;
        colorParam.ColorChangedCallBack = OnActiveButtonColorChanged;
        colorParam.GradientChangedCallBack = OnGradientChanged;
        colorParam.Caption = caption;
        command.Execute(colorParam);
      }
      else if(buttonColorState == ButtonColorState.Selected)
      {
        IShowColorCommandParameter colorParam = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
        colorParam.Color = SelectedButtonColor;
        colorParam.ColorChangedCallBack = OnSelectedButtonColorChanged;
        colorParam.GradientChangedCallBack = OnGradientChanged;
        colorParam.Caption = caption;
        command.Execute(colorParam);
      }
    }

    /// <summary>
    /// Stores the new normal color and then resends all three colors.
    /// </summary>
    private void OnNormalButtonColorChanged(ISolidColorBrushParameterValue Color)
    {
      NormalButtonColor = Color;
      ChangeButtonColors();
    }

    private void OnActiveButtonColorChanged(ISolidColorBrushParameterValue Color)
    {
      ActiveButtonColor = Color;
      ChangeButtonColors();
    }

    private void OnSelectedButtonColorChanged(ISolidColorBrushParameterValue Color)
    {
      SelectedButtonColor = Color;
      ChangeButtonColors();
    }

    /// <summary>
    /// All three colors are always sent together. For example, a new active color goes out along
    /// with the unchanged normal and selected colors.
    /// </summary>
    private void ChangeButtonColors()
    {
      SetDVDButtonColorsCommandParameter parameter = new SetDVDButtonColorsCommandParameter();
      parameter.NormalColor = NormalButtonColor;
      parameter.ActiveColor = ActiveButtonColor;
      parameter.SelectedColor = SelectedButtonColor;
      SetDVDButtonColorsCommand.Execute(parameter);
    }

    private void OnGradientChanged(ILinearGradientBrushParameterValue Gradient)
    {
    }

    /// <summary>
    /// The titler is queried on every call, and the model's properties are rebuilt from its
    /// answers.
    /// </summary>
    private void UpdateButtonInfo()
    {
      if (Adapter == null) return;

      int oldID = CurrentObjectID;

      // With exactly one object selected, GetDVDButtonID maps it to a button ID, and -1 means
      // there is none. For example, if object 42 reports -1, CurrentObjectID becomes 42, but if it
      // reports 7, it becomes 7. Zero or several selected objects reset the selection.
      if (Adapter.Titler.GetSelectedObjectCount() == 1)
      {
        IsObjectSelected = true;
        int currentObject= Adapter.Titler.GetSelectedObject(0);
        int objID = Adapter.Titler.GetDVDButtonID(currentObject);
        CurrentObjectID = objID == -1? currentObject : objID;

        IsDVDButton = Adapter.Titler.IsDVDButton(CurrentObjectID);
      }
      else
      {
        ResetSelection();
      }

      // The button type is refreshed even when nothing is selected, in which case the titler is
      // asked about ID -1. The remaining attributes are read only for DVD buttons and otherwise
      // keep their previous values.
      UpdateButtonType();
      if (IsDVDButton)
      {
        UpdateButtonHighlight();
        UpdateButtonDefault();
        UpdateButtonAutoPlay();
        UpdateButtonStillThumbnail();
        UpdateButtonColors();

        IsDVDThumbnailButton = Adapter.Titler.GetDVDButtonType(CurrentObjectID) == DVDButtonType.Thumbnail;
      }
      else
      {
        IsDVDThumbnailButton = false;
      }

      // The picker is closed when no object is current or when the current object has changed
      // since this method began.
      if((CurrentObjectID == -1) || (oldID != CurrentObjectID))
      {
        HideColorPicker();
      }
    }

    private void ResetSelection()
    {
      IsDVDButton = false;
      IsObjectSelected = false;

      // -1 is the "no current object" value that UpdateButtonInfo tests before hiding the picker.
      CurrentObjectID = -1;
    }

    private void UpdateButtonType()
    {
      if (Adapter == null) return;

      // For a non-button, the type the titler reports is kept as it is.
      ButtonType = Adapter.Titler.GetDVDButtonType(CurrentObjectID);
      if (IsDVDButton && (ButtonType == DVDButtonType.None))
      {
        // Basic button type isnt stored so we need to treat it a little special
        ButtonType = DVDButtonType.basicButton;
      }
    }

    private void UpdateButtonHighlight()
    {
      if (Adapter == null) return;

      ButtonHighlight = Adapter.Titler.GetDVDButtonHighlightType(CurrentObjectID);
    }

    private void UpdateButtonDefault()
    {
      if (Adapter == null) return;

      IsButtonDefault = Adapter.Titler.IsDVDButtonDefault(CurrentObjectID);
    }

    private void UpdateButtonAutoPlay()
    {
      if (Adapter == null) return;

      IsButtonAutoPlay = Adapter.Titler.IsDVDButtonAutoPlay(CurrentObjectID);
    }

    private void UpdateButtonStillThumbnail()
    {
      if (Adapter == null) return;

      IsButtonStillThumbnail = Adapter.Titler.IsDVDButtonStillThumbnail(CurrentObjectID);
    }

    /// <summary>
    /// These getters take no object ID, unlike the other attribute reads.
    /// </summary>
    private void UpdateButtonColors()
    {
      if (Adapter == null) return;

      NormalButtonColor = Adapter.Titler.GetDVDButtonNormalColor();
      ActiveButtonColor = Adapter.Titler.GetDVDButtonActiveColor();
      SelectedButtonColor = Adapter.Titler.GetDVDButtonSelectedColor();
    }

    private void HideColorPicker()
    {
      // The remote command is executed by name with no parameter.
      RemoteModelCommand command = new RemoteModelCommand();
      command.RemoteCommandName = "TitleEditor.HideColorPicker";
      command.Execute(null);
    }
  }
}
