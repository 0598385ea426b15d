/*
 * Code-behind for a content control whose template has left and right Thumb parts, with bindable
 * flags that show or collapse each thumb. The flags can change before or after the template is
 * applied. Change callbacks update thumbs that have already been found, and OnApplyTemplate looks
 * the thumbs up and applies the current flags. The control also holds tooltip and move settings
 * for the handles, tells which thumb is the left one by its name, and switches the Foreground of
 * Button content between two skin brushes for selection.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Util
{
  /// <summary>
  /// Interaction logic for TimlineItem.xaml
  /// </summary>
  [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
  [TemplatePart(Name = PART_LeftThumb, Type = typeof(Thumb))]
  [TemplatePart(Name = PART_RightThumb, Type = typeof(Thumb))]
  public partial class TimelineItem : ContentControl
  {

    //===========================================================================
    // Constructor
    //===========================================================================
    #region Constructor
    public TimelineItem()
    {
       InitializeComponent();
    }
    #endregion

    #region Template Part
    /// <summary>
    /// These names are shared by the TemplatePart attributes, the FindName lookups and IsLeftThumb,
    /// so a template must use exactly these names.
    /// </summary>
    private const String PART_LeftThumb = "PART_LeftThumb";
    private const String PART_RightThumb = "PART_RightThumb";
    /// <summary>
    /// Null until OnApplyTemplate finds a Thumb of that name, and still null if the template lacks
    /// one; every use checks for null.
    /// </summary>
    Thumb _left;
    Thumb _right;


    #region LeftThumbVisible
    /// <summary>
    /// Defaults to true, so both thumbs show unless turned off.
    /// </summary>
    public static readonly DependencyProperty IsLeftThumbVisibleProperty = DependencyProperty.Register(
          "IsLeftThumbVisible", typeof(Boolean), typeof(TimelineItem),
          new FrameworkPropertyMetadata(true, OnIsLeftThumbVisibleChanged)
      );
    public Boolean IsLeftThumbVisible
    {
      get { return (Boolean)GetValue(IsLeftThumbVisibleProperty); }
      set { SetValue(IsLeftThumbVisibleProperty, value); }
    }
    /// <summary>
    /// The property's owner is TimelineItem, so the cast holds. Forwarding to a virtual instance
    /// method lets derived classes react as well.
    /// </summary>
    static void OnIsLeftThumbVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TimelineItem)d).OnIsLeftThumbVisibleChanged(e);
    }
    /// <summary>
    /// An override that skips this base call leaves the thumb's visibility unchanged.
    /// </summary>
    protected virtual void OnIsLeftThumbVisibleChanged(DependencyPropertyChangedEventArgs e)
    {
      UpdateLeftThumbVisibility();
    }
    #endregion

    #region RightThumbVisible
    public static readonly DependencyProperty IsRightThumbVisibleProperty = DependencyProperty.Register(
          "IsRightThumbVisible", typeof(Boolean), typeof(TimelineItem),
          new FrameworkPropertyMetadata(true, OnIsRightThumbVisibleChanged)
      );
    public Boolean IsRightThumbVisible
    {
      get { return (Boolean)GetValue(IsRightThumbVisibleProperty); }
      set { SetValue(IsRightThumbVisibleProperty, value); }
    }
    static void OnIsRightThumbVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TimelineItem)d).OnIsRightThumbVisibleChanged(e);
    }
    protected virtual void OnIsRightThumbVisibleChanged(DependencyPropertyChangedEventArgs e)
    {
      UpdateRightThumbVisibility();
    }
    #endregion

    #region Highlighted

    public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
      "IsHighlighted",
      typeof(Boolean),
      typeof(TimelineItem),
      new FrameworkPropertyMetadata(false, OnIsHighlightedChanged)
      );

    public Boolean IsHighlighted
    {
      get { return (Boolean)GetValue(IsHighlightedProperty); }
      set { SetValue(IsHighlightedProperty, value); }
    }

    static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TimelineItem)d).OnIsHighlightedChanged(e);
    }

    /// <summary>
    /// Does nothing in this class, but it is virtual, so a derived class can react to highlighting.
    /// </summary>
    protected virtual void OnIsHighlightedChanged(DependencyPropertyChangedEventArgs e)
    {
    }
    #endregion

    #region Update Visibility
    /// <summary>
    /// Uses Collapsed rather than Hidden, so a hidden thumb also gives up its layout space. Before
    /// the template is applied, _left is null and this does nothing.
    /// </summary>
    private void UpdateLeftThumbVisibility()
    {
      if (_left != null) {
        if (IsLeftThumbVisible) {
          _left.Visibility = Visibility.Visible;
        } else {
          _left.Visibility = Visibility.Collapsed;
        }
      }
    }

    private void UpdateRightThumbVisibility()
    {
      if (_right != null) {
        if (IsRightThumbVisible) {
          _right.Visibility = Visibility.Visible;
        } else {
          _right.Visibility = Visibility.Collapsed;
        }
      }
    }
    #endregion

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // The as cast yields null when the part is missing or of another type, and the visibility
      // updates tolerate that.
      _left = Template.FindName(PART_LeftThumb, this) as Thumb;
      _right = Template.FindName(PART_RightThumb, this) as Thumb;
      // Needed because flag changes made before the template existed found no thumb to update.
      UpdateLeftThumbVisibility();
      UpdateRightThumbVisibility();
    }

    /// <summary>
    /// Compares the thumb's Name with the template part name, so MyThumb must not be null. A right
    /// thumb, or any thumb with another name, gives false.
    /// </summary>
    public bool IsLeftThumb(Thumb MyThumb)
    {
      return (MyThumb.Name == PART_LeftThumb);
    }
    #endregion

    #region Left/Right Handle ToolTip
    /// <summary>
    /// Both tooltip texts default to string.Empty, and nothing in this class reads them.
    /// </summary>
    public static readonly DependencyProperty RightHandleToolTipProperty = DependencyProperty.Register(
          "RightHandleToolTip", typeof(string), typeof(TimelineItem), new FrameworkPropertyMetadata(string.Empty)
      );

    public string RightHandleToolTip
    {
      get { return (string)GetValue(RightHandleToolTipProperty); }
      set { SetValue(RightHandleToolTipProperty, value); }
    }

    public static readonly DependencyProperty LeftHandleToolTipProperty = DependencyProperty.Register(
          "LeftHandleToolTip", typeof(string), typeof(TimelineItem), new FrameworkPropertyMetadata(string.Empty)
      );

    public string LeftHandleToolTip
    {
      get { return (string)GetValue(LeftHandleToolTipProperty); }
      set { SetValue(LeftHandleToolTipProperty, value); }
    }



    #endregion

    #region AllowMove Property
    // Using a DependencyProperty as the backing store for AllowMove.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty AllowMoveProperty =
        DependencyProperty.Register("AllowMove", typeof(bool), typeof(TimelineItem), new FrameworkPropertyMetadata(true));

    /// <summary>
    /// Defaults to true and has no change callback; this class never reads it.
    /// </summary>
    public bool AllowMove
    {
      get { return (bool)GetValue(AllowMoveProperty); }
      set { SetValue(AllowMoveProperty, value); }
    }
    #endregion

    #region Select/UnSelect
    public void UnSelect()
    {
      // Only Button content is recoloured; any other content is left as it is.
      Button but = Content as Button;
      if (but != null) {
        // FindResource throws if the key is not found from this element upward; UnSelect accepts
        // any Brush.
        but.Foreground = FindResource("Skin05_TextColor_Normal") as Brush;
      }
    }

    public void Select()
    {
      Button but = Content as Button;
      if (but != null) {
        // Here the resource is cast to SolidColorBrush, so a brush of another type becomes null
        // rather than being applied.
        but.Foreground = FindResource("Skin05_TextColor_Active") as SolidColorBrush;
      }
    }
    #endregion
  }
}
