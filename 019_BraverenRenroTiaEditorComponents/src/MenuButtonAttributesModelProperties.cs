/*
 * Holds the bindable state of the menu-button model. Each setter stores its value and raises
 * OnPropertyChanged with the property's own name even when the value is unchanged, with
 * IsDVDThumbnailButton as the exception. The three color properties have private setters, so only
 * this class changes them, either from the titler in UpdateButtonColors or from the picker
 * callbacks. CurrentObjectID uses -1 to mean that no object is current.
 */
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
    /// <summary>
    /// Starts at -1 so the model begins with no current object, matching what ResetSelection
    /// restores.
    /// </summary>
    private int _currentObjectID = -1;
    private bool _isDVDButton = false;
    private bool _isObjectSelected = false;
    /// <summary>
    /// This value drives the can-execute result of three commands, and it also decides which
    /// attributes UpdateButtonInfo reads from the titler.
    /// </summary>
    public bool IsDVDButton
    {
      get
      {
        return _isDVDButton;
      }
      set
      {
        _isDVDButton = value;
        OnPropertyChanged("IsDVDButton");
      }
    }
    public bool IsObjectSelected
    {
      get
      {
        return _isObjectSelected;
      }
      set
      {
        _isObjectSelected = value;
        OnPropertyChanged("IsObjectSelected");
      }
    }
    /// <summary>
    /// May hold either a button ID or the selected object's own ID, depending on whether
    /// GetDVDButtonID found a button.
    /// </summary>
    public int CurrentObjectID
    {
      get { return (_currentObjectID); }
      set {
        _currentObjectID = value;
        OnPropertyChanged("CurrentObjectID");
      }
    }

    private DVDButtonType _buttonType;
    /// <summary>
    /// For a DVD button this can be basicButton even when the titler reports None, because
    /// UpdateButtonType substitutes that value.
    /// </summary>
    public DVDButtonType ButtonType
    {
      get { return (_buttonType); }
      set
      {
        _buttonType = value;
        OnPropertyChanged("ButtonType");
      }
    }

    private DVDButtonHighlightType _buttonHighlight;
    public DVDButtonHighlightType ButtonHighlight
    {
      get { return (_buttonHighlight); }
      set
      {
        _buttonHighlight = value;
        OnPropertyChanged("ButtonHighlight");
      }
    }

    private bool _isButtonDefault = false;
    public bool IsButtonDefault
    {
      get { return (_isButtonDefault); }
      set
      {
        _isButtonDefault = value;
        OnPropertyChanged("IsButtonDefault");
      }
    }

    private bool _isButtonAutoPlay = false;
    public bool IsButtonAutoPlay
    {
      get { return (_isButtonAutoPlay); }
      set
      {
        _isButtonAutoPlay = value;
        OnPropertyChanged("IsButtonAutoPlay");
      }
    }

    private bool _isButtonStillThumbnail = false;
    public bool IsButtonStillThumbnail
    {
      get { return (_isButtonStillThumbnail); }
      set
      {
        _isButtonStillThumbnail = value;
        OnPropertyChanged("IsButtonStillThumbnail");
      }
    }

    /// <summary>
    /// The private setter means outside code changes colors only by going through OpenColorPicker
    /// and its callbacks.
    /// </summary>
    private ISolidColorBrushParameterValue _normalButtonColor;
    public ISolidColorBrushParameterValue NormalButtonColor
    {
      get { return (_normalButtonColor); }
      private set
      {
        _normalButtonColor = value;
        OnPropertyChanged("NormalButtonColor");
      }
    }

    private ISolidColorBrushParameterValue _activeButtonColor;
    public ISolidColorBrushParameterValue ActiveButtonColor
    {
      get { return (_activeButtonColor); }
      private set
      {
        _activeButtonColor = value;
        OnPropertyChanged("ActiveButtonColor");
      }
    }

    private ISolidColorBrushParameterValue _selectedButtonColor;
    public ISolidColorBrushParameterValue SelectedButtonColor
    {
      get { return (_selectedButtonColor); }
      private set
      {
        _selectedButtonColor = value;
        OnPropertyChanged("SelectedButtonColor");
      }
    }

    private bool _isDVDThumbnailButton;
    public bool IsDVDThumbnailButton
    {
      get { return (_isDVDThumbnailButton); }
      set
      {
        // Equal values are ignored. For example, repeated refreshes that set false while the value
        // is already false raise no notification.
        if (_isDVDThumbnailButton == value) return;
        _isDVDThumbnailButton = value;
        OnPropertyChanged("IsDVDThumbnailButton");
      }
    }
  }
}
