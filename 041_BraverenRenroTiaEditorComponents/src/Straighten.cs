using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{

  #region Delegates

  public delegate void SetDeleteEventArgsEventHandler(Object sender, SetDeleteEventArgs e);

  public delegate void SetNewIsHiddenEventArgsEventHandler(Object sender, SetNewIsHiddenEventArgs e);

  public delegate void SetNewSelectedSceneEventArgsEventHandler(Object sender, SetNewSelectedSceneEventArgs e);

  public delegate void SetNewStartTimeEventArgsEventHandler(Object sender, SetNewStartTimeEventArgs e);

  public delegate void AsyncImageViewer(ImageViewer i);

  public delegate void DataTemplateChangedHandler(DataTemplate NewDateTemplate, Braveren.RenroTia.Api.MarkerTypes MarkerType);

  /// <summary>
  /// this is a generic interface that provides a method to create a build in type overlay for the image operator
  /// viewer
  /// </summary>
  public interface IImageOperatorOverlay
  {
    FrameworkElement CreateOverlay();
    ImageOperatorOverlayFlags OverlayFlags { get; }
  }

  public interface IImageOperatorOvelayControl
  {
    /// <summary>
    /// Gives the control its host, which supplies the images, operations and pan-and-zoom state.
    /// </summary>
    void SetModel(IImageOperatorOvelayControlHost pm);

    /// <summary>
    /// Binds the control to one operator and to the parent and image elements. The result reports
    /// whether it started.
    /// </summary>
    bool Init(IImageOperator op, UIElement parent, UIElement image);

    void Close();
  }


  public interface IImageOperatorOvelayControlHost
  {
    /// <summary>
    /// This is the page version of the original image
    /// </summary>
    BitmapSource OriginalImage { get; }

    /// <summary>
    /// This is the same as RealOriginalImage except it has the size of the screen coordinates the image will be
    /// displayed in.
    /// </summary>
    Size OriginalImageSize { get; }

    /// <summary>
    /// The operator chain this host edits.
    /// </summary>
    ImageOperations UserOperations { get; }

    BitmapSource UserImage { get; }

    Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator PnZ { get; }

    /// <summary>
    /// The crop rectangle that applies to the preview.
    /// </summary>
    Rect PreviewCropRect { get; }
  };

  #endregion Delegates

  #region Overlays

  /// <summary>
  /// These values are bit flags, so an overlay can combine them.
  /// </summary>
  [Flags]
  public enum ImageOperatorOverlayFlags : int
  {
    None = 0,
    /// <summary>
    /// if set the image opertor should not input this operator into the operation chain for the engine
    /// </summary>
    DoNotApplyForPreview = 0x1,
    WantUncroppedPreviewImage = 0x02,
  }


  #endregion Overlays

  #region Enum

  /// <summary>
  /// Straighten Frame grid mode.
  /// </summary>
  public enum StraightenFrameGridMode : int
  {
    /// <summary>
    ///  grid is displayed allong the sides crosswize
    /// </summary>
    StraightenFrameGrid,
    /// <summary>
    /// rule is displayed allong the top and the side
    /// </summary>
    StraightenFrameRuler,
    Grid = StraightenFrameGrid,
    Ruler = StraightenFrameRuler
  }

  /// <summary>
  /// Picks which stage of the chain the viewer starts from.
  /// </summary>
  public enum ImageViewerStartPoint : int
  {
    StartAtUserOperations,
    StartAtPreviewScaling,
    StartAtCurrentUserOperations
  }

  /// <summary>
  /// Fields follow the Win32 WINDOWPOS layout in order and type. Reordering them changes the
  /// marshalled layout.
  /// </summary>
  public struct WindowPos
  {
    public IntPtr hwnd;
    public IntPtr hwndInsertAfter;
    public int x;
    public int y;
    public int cx;
    public int cy;
    public uint flags;
  };
  #endregion Enum

}
