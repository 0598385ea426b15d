/*
 * Edits a fill colour or gradient by sending a remote colour-picker command, and takes picture or
 * video database objects dropped onto the control. On load it registers a DropManager for database
 * object lists and sends the picker command once with the refresh flag set; OnMouseLeftButtonDown
 * sends it again without that flag. Before each send, InitParameters copies the current value of
 * the ValuePropertyFillColor in DataContext into reused solid and gradient parameter objects and
 * attaches callbacks. Those callbacks write the picker's changes back as a new FillColor. A drop
 * stores the first picture or video object in the property's DroppedObject.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xaml;


using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;
#nullable disable
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents;



/// <summary>
/// Interaction logic for InspectorItemFillColor.xaml
/// </summary>
public partial class InspectorItemFillColor : System.Windows.Controls.UserControl

{

    #region Fields
    private const string REMOTE_COMMAND_NAME = "TitleEditor.ShowColorPicker";

    /// <summary>
    /// One command instance is reused for every send; only the parameter object passed to Execute
    /// differs between the solid and the gradient case.
    /// </summary>
    private RemoteModelCommand _invokeColorPickerCmd = new RemoteModelCommand() { RemoteCommandName = REMOTE_COMMAND_NAME };

    /// <summary>
    /// Resolved once by name in the constructor and compared against the AssetType of each dragged
    /// record.
    /// </summary>
    private readonly uint _pictureAssetType;
    private readonly uint _videoAssetType;

    private DropManager                                 _dropManager;
    /// <summary>
    /// Guards OnLoaded so that a repeated Loaded event without an Unloaded in between neither
    /// creates a second DropManager nor sends the command again.
    /// </summary>
    private bool                                        _isLoaded = false;
    /// <summary>
    /// Both parameter objects are created once and changed in place by InitParameters before each
    /// Execute, so they hold the values and callbacks of the latest send.
    /// </summary>
    private IShowColorCommandParameter                  _colorParameter;
    private IShowGradientCommandParameter               _gradientParameter;
    #endregion

    #region Public methods
    public InspectorItemFillColor()
    {
        InitializeComponent();

        _colorParameter    = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
        _gradientParameter = ClassTypeImplementingInterface.CreateInstance<IShowGradientCommandParameter>();

        _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
        _videoAssetType   = AssetDbHelper.GetTypeId("Video");

        this.Loaded   += OnLoaded;
        this.Unloaded += OnUnloaded;
    }
    #endregion

    #region event handling

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_isLoaded)
            return;
        _isLoaded = true;

        _dropManager               = new DropManager(this);
        _dropManager.AllowDropFlags = DropFlags.DbObjectList;
        _dropManager.CanDrop       += OnCanDrop;
        _dropManager.Dropped       += OnDropped;
        
        // Passing true sends the parameters with IsNeedRefresh set as soon as the control is
        // shown; later clicks pass false.
        InvokeCommand(true);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Clearing the flag lets a later Loaded build a fresh DropManager; the handlers are
        // detached so the discarded manager stops calling into this control.
        _isLoaded = false;
        if (_dropManager != null)
        {
            _dropManager.CanDrop -= OnCanDrop;
            _dropManager.Dropped -= OnDropped;
            _dropManager = null;
        }
    }

    private void OnCanDrop(object sender, DropEventArgs e)
    {
        IDbObject firstFoundPicVideoObject;
        bool      isVideo;

        // Copy is shown only when the data holds at least one picture or video and the bound
        // property allows media drops; other data, or a DataContext that is not a
        // ValuePropertyFillColor, shows None.
        if (DataHasPicVideo(e.DragEventArgs.Data, out firstFoundPicVideoObject, out isVideo) && EnableMediaDrop())
            e.DragEventArgs.Effects = DragDropEffects.Copy;
        else
            e.DragEventArgs.Effects = DragDropEffects.None;
    }

    /// <summary>
    /// Returns the first object, in list order, whose record is a picture or video and skips
    /// objects with a null Record; for [audio, video, picture] the video comes back with isVideo
    /// true. If there is no database object list, both outs are reset and false is returned.
    /// </summary>
    private bool DataHasPicVideo(IDataObject data, out IDbObject firstFoundPicVideoObject, out bool isVideo)
    {
        IList<IDbObject> dropList = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
        if (dropList != null)
        {
            foreach (IDbObject dropObject in dropList)
            {
                DbRecord r = dropObject.Record;
                if (r != null && (r.AssetType == _pictureAssetType || r.AssetType == _videoAssetType))
                {
                    firstFoundPicVideoObject = dropObject;
                    isVideo                  = r.AssetType == _videoAssetType;
                    return true;
                }
            }
        }

        firstFoundPicVideoObject = null;
        isVideo                  = false;
        return false;
    }

    private void OnDropped(object sender, DropEventArgs e)
    {
        IDbObject firstFoundPicVideoObject;
        bool      isVideo;

        // Hands the first picture or video to the bound property; its DroppedObject setter raises
        // the change event for non-null objects.
        if (DataHasPicVideo(e.DragEventArgs.Data, out firstFoundPicVideoObject, out isVideo))
        {
            ValuePropertyFillColor value = DataContext as ValuePropertyFillColor;
            value.DroppedObject = firstFoundPicVideoObject;
        }
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        InvokeCommand();
    }

    /// <summary>
    /// InitParameters must run first, because it alone fills the gradient parameter, and only when
    /// the value has a gradient; that same condition then picks which parameter is sent.
    /// </summary>
    private void InvokeCommand(bool isForce = false)
    {
        InitParameters(isForce);
        ValuePropertyFillColor property = DataContext as ValuePropertyFillColor;

        if (property.Value.HasGradient)
            _invokeColorPickerCmd.Execute(_gradientParameter);
        else
            _invokeColorPickerCmd.Execute(_colorParameter);
    }

    private void InitParameters(bool setForce = false)
    {
        ValuePropertyFillColor property    = DataContext as ValuePropertyFillColor;
        // Looked up in this control's own resource dictionary under a fixed key; it is null if the
        // entry is missing or is not a string.
        string                 Caption     = Resources["Titler.LookAttributesControl.FillColor"] as string;

        // Color is null when the value has no colour, such as a gradient fill. Both callbacks go
        // on each parameter so the picker can report either kind of change, whichever parameter it
        // received.
        _colorParameter.Color                     = property.Value.HasColor ? (ISolidColorBrushParameterValue)property.Value.Color : null;
        _colorParameter.ColorChangedCallBack      = OnColorChanged;
        _colorParameter.GradientChangedCallBack   = OnGradientChanged;
        _colorParameter.Caption                   = Caption; 
        _colorParameter.IsNeedRefresh             = setForce;

        if (property.Value.HasGradient)
        {
            _gradientParameter.Gradient               = property.Value.Gradient as ILinearGradientBrushParameterValue;
            _gradientParameter.ColorChangedCallBack   = OnColorChanged;
            _gradientParameter.GradientChangedCallBack= OnGradientChanged;
            _gradientParameter.Caption                = Caption;
            _gradientParameter.IsNeedRefresh          = setForce;         
        }
    }

    /// <summary>
    /// False when DataContext is not a ValuePropertyFillColor, so drops are refused until one is
    /// bound.
    /// </summary>
    private bool EnableMediaDrop()
    {
        ValuePropertyFillColor property = DataContext as ValuePropertyFillColor;
        return property != null && property.EnableMediaDrop;
    }

    /// <summary>
    /// Replaces the bound value with a new FillColor holding only the converted colour, so any
    /// previous gradient is not carried over.
    /// </summary>
    private void OnColorChanged(ISolidColorBrushParameterValue color)
    {
        var property    = DataContext as ValuePropertyFillColor;
        if(property != null)
            property.Value  = new FillColor { Color = TitlerColorHelper.ISCBPVToTitlerColor(color) } ;
    }

    /// <summary>
    /// Counterpart of OnColorChanged: the new FillColor holds only the converted gradient.
    /// </summary>
    private void OnGradientChanged(ILinearGradientBrushParameterValue gradient)
    {
        var property    = DataContext as ValuePropertyFillColor;
        if(property != null)
            property.Value  = new FillColor { Gradient = TitlerColorHelper.ILGBPVToTitlerGradientBrush(gradient) } ;
    }
    #endregion
}
