/*
 * Exposes the menu-button editing actions of the title editor as WPF ICommand objects that a view
 * can bind to. Each execute handler first checks that the bound parameter has the expected type,
 * then asks the base class for a typed title command through CreateTitleCommand, fills in its
 * value and runs it through CommandSequence. Converting a layer to a button, converting back and
 * changing the button type are enabled or disabled by IsDVDButton, which UpdateButtonInfo keeps
 * current. The color command is also driven in code by ChangeButtonColors, with a
 * SetDVDButtonColorsCommandParameter carrying all three colors.
 */
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  /// <summary>
  /// Handles model parts of the window. (e.g. the part that does not handle the view)
  /// </summary>
  public partial class MenuButtonAttributesModel : BaseTitleEditorModel, IMenuButtonAttributesModel
  {
    /// <summary>
    /// Built once in the constructor and handed out by the read-only properties below, so a binding
    /// always receives the same command instance.
    /// </summary>
    private ModelCommand _convertLayerToButtonCommand;
    private ModelCommand _convertButtonToLayerCommand;
    private ModelCommand _changeButtonTypeCommand;
    private ModelCommand _SetDVDButtonHighlightFromSelectionCommand;
    private ModelCommand _SetDVDButtonAsDefaultFromSelectionCommand;
    private ModelCommand _SetDVDButtonStillThumbnailFromSelectionCommand;
    private ModelCommand _SetDVDButtonColorsCommand;

    public MenuButtonAttributesModel()
    {
      // The first three commands get a can-execute delegate tied to IsDVDButton; the last four are
      // created with null in its place.
      _convertLayerToButtonCommand = new ModelCommand(ConvertLayerToButtonCommandExecute, ConvertLayerToButtonCommandCanExecute);
      _convertButtonToLayerCommand = new ModelCommand(ConvertButtonToLayerCommandExecute, ConvertButtontoLayerCommandCanExecute);
      _changeButtonTypeCommand = new ModelCommand(ChangeButtonTypeCommandExecute, ChangeButtonTypeCommandCanExecute);
      _SetDVDButtonHighlightFromSelectionCommand = new ModelCommand(SetDVDButtonHighlightFromSelectionCommandExec, null);
      _SetDVDButtonAsDefaultFromSelectionCommand = new ModelCommand(SetDVDButtonAsDefaultFromSelectionCommandExec, null);
      _SetDVDButtonStillThumbnailFromSelectionCommand = new ModelCommand(SetDVDButtonStillThumbnailFromSelectionCommandExec, null);
      _SetDVDButtonColorsCommand = new ModelCommand(SetDVDButtonColorsCommandExec, null);
    }

    public ICommand ConvertLayerToButtonCommand
    {
      get { return _convertLayerToButtonCommand; }
    }

    /// <summary>
    /// The parameter must be a boxed DVDButtonType, and any other value is ignored. If
    /// CreateTitleCommand yields null, nothing is executed.
    /// </summary>
    private void ConvertLayerToButtonCommandExecute(object Parameter)
    {
      if (Parameter is DVDButtonType)
      {
        DVDButtonType type = (DVDButtonType)Parameter;
        var command = CreateTitleCommand<ICreateDVDButtonFromSelectionTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.ButtonType = type;
        CommandSequence.Execute(command);
      }
    }
    /// <summary>
    /// This is the exact inverse of ConvertButtontoLayerCommandCanExecute, so at most one of the
    /// two conversions is offered for the current selection.
    /// </summary>
    private bool ConvertLayerToButtonCommandCanExecute(object Parameter)
    {
      return !IsDVDButton;
    }

    public ICommand ConvertButtonToLayerCommand
    {
      get { return _convertButtonToLayerCommand; }
    }

    /// <summary>
    /// The parameter is not read; the title command works from the current selection alone.
    /// </summary>
    private void ConvertButtonToLayerCommandExecute(object Parameter)
    {
      var command = CreateTitleCommand<IRemoveDVDButtonFromSelectionTitleCommand>();
      if (command == null)
      {
        return;
      }
      CommandSequence.Execute(command);
    }
    private bool ConvertButtontoLayerCommandCanExecute(object Parameter)
    {
      return IsDVDButton;
    }

    public ICommand ChangeButtonTypeCommand
    {
      get { return _changeButtonTypeCommand; }
    }

    /// <summary>
    /// This follows the same pattern as the layer conversion, but it retypes a button that already
    /// exists, which is why its can-execute needs IsDVDButton to be true.
    /// </summary>
    private void ChangeButtonTypeCommandExecute(object Parameter)
    {
      if (Parameter is DVDButtonType)
      {
        DVDButtonType type = (DVDButtonType)Parameter;
        var command = CreateTitleCommand<ISetDVDButtonTypeFromSelectionTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.ButtonType = type;
        CommandSequence.Execute(command);
      }
    }
    private bool ChangeButtonTypeCommandCanExecute(object Parameter)
    {
      return IsDVDButton;
    }

    public ICommand SetDVDButtonHighlightFromSelectionCommand
    {
      get { return _SetDVDButtonHighlightFromSelectionCommand; }
    }

    /// <summary>
    /// The parameter must be a DVDButtonHighlightType. The chosen highlight is copied onto the
    /// title command before it is executed.
    /// </summary>
    private void SetDVDButtonHighlightFromSelectionCommandExec(object Parameter)
    {
      if (Parameter is DVDButtonHighlightType)
      {
        DVDButtonHighlightType type = (DVDButtonHighlightType)Parameter;
        var command = CreateTitleCommand<ISetDVDButtonHighlightFromSelectionTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.ButtonHighlight = type;
        CommandSequence.Execute(command);
      }
    }

    public ICommand SetDVDButtonAsDefaultFromSelectionCommand
    {
      get { return _SetDVDButtonAsDefaultFromSelectionCommand; }
    }

    /// <summary>
    /// Only a real bool is accepted. For example, the string "true" from a binding fails the type
    /// test, and nothing happens.
    /// </summary>
    private void SetDVDButtonAsDefaultFromSelectionCommandExec(object Parameter)
    {
      if (Parameter is bool)
      {
        bool isDefault = (bool)Parameter;
        var command = CreateTitleCommand<ISetDVDButtonAsDefaultFromSelectionTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.IsDefault = isDefault;
        CommandSequence.Execute(command);
      }
    }

    public ICommand SetDVDButtonStillThumbnailFromSelectionCommand
    {
      get { return _SetDVDButtonStillThumbnailFromSelectionCommand; }
    }

    /// <summary>
    /// This uses the same bool rule as the default flag. The value is passed on as IsStill.
    /// </summary>
    private void SetDVDButtonStillThumbnailFromSelectionCommandExec(object Parameter)
    {
      if (Parameter is bool)
      {
        bool isStill = (bool)Parameter;
        var command = CreateTitleCommand<ISetDVDButtonStillThumbnailFromSelectionTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.IsStill = isStill;
        CommandSequence.Execute(command);
      }
    }

    public ICommand SetDVDButtonColorsCommand
    {
      get { return _SetDVDButtonColorsCommand; }
    }

    /// <summary>
    /// After the type test, the as cast cannot produce null, so the first early return is not
    /// reached. The second return covers a null title command. All three colors are copied
    /// together, so one execution sets normal, active and selected at once.
    /// </summary>
    private void SetDVDButtonColorsCommandExec(object Parameter)
    {
      if (Parameter is SetDVDButtonColorsCommandParameter)
      {
        SetDVDButtonColorsCommandParameter commandParameter = Parameter as SetDVDButtonColorsCommandParameter;
        if (commandParameter == null)
        {
          return;
        }
        var command = CreateTitleCommand<ISetDVDButtonColorsTitleCommand>();
        if (command == null)
        {
          return;
        }
        command.NormalColor = commandParameter.NormalColor;
        command.ActiveColor = commandParameter.ActiveColor;
        command.SelectedColor = commandParameter.SelectedColor;
        CommandSequence.Execute(command);
      }
    }

    /// <summary>
    /// Holds one value for each button color state. ChangeButtonColors fills it from the model's
    /// current colors before executing SetDVDButtonColorsCommand.
    /// </summary>
    public class SetDVDButtonColorsCommandParameter
    {
      private ISolidColorBrushParameterValue _normalColor;
      private ISolidColorBrushParameterValue _activeColor;
      private ISolidColorBrushParameterValue _selectedColor;

      public ISolidColorBrushParameterValue NormalColor
      {
        get { return _normalColor; }
        set { _normalColor = value; }
      }

      public ISolidColorBrushParameterValue ActiveColor
      {
        get { return _activeColor; }
        set { _activeColor = value; }
      }

      public ISolidColorBrushParameterValue SelectedColor
      {
        get { return _selectedColor; }
        set { _selectedColor = value; }
      }
    }

    /// <summary>
    /// Selects which color OpenColorPicker shows and which callback receives the user's change.
    /// </summary>
    public enum ButtonColorState
    {
      Normal = 0,
      Active = 1,
      Selected = 2,
    }
  }
}
