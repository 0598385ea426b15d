/*
 * Draws one parameter's keyframes as a horizontal line and routes presses on it up to the
 * enclosing KeyframesControl. KeyframesLineControl is a ListBox over a KeyframeList whose
 * KeyframeListBoxItem containers forward a press as the key's index, while a press on the empty
 * line forwards -1. KeyframesLineCustomPanel places each key item by its time and widens it back
 * toward the previous key. The base class also sends clipboard copy and paste, and button-up
 * seeks, to commands on the list's parent KeyframedParametersList. ColorToSolidBrushConverter
 * turns a Color into a SolidColorBrush for bindings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  /// <summary>
  /// class to ListBoxItem in order to get access to the keys within the listbox constructed to represent one KeyframeList
  /// </summary>
  public class KeyframeListBoxItem : ListBoxItem
  { 
     /// <summary>
     /// Defaults to blue when nothing sets it.
     /// </summary>
     public static readonly DependencyProperty ParameterColorProperty =
      DependencyProperty.Register("ParameterColor", typeof(System.Windows.Media.Color), typeof(KeyframeListBoxItem),
          new PropertyMetadata(System.Windows.Media.Colors.Blue));  

    public Color ParameterColor
    {
      get { return (Color)GetValue(ParameterColorProperty); }
      set { SetValue(ParameterColorProperty, value); }
    }
    public KeyframeListBoxItem()
    {
    }
    /// <summary>
    /// Marked handled first so the line's own OnMouseDown does not also treat the same press as a
    /// line press with index -1.
    /// </summary>
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      e.Handled = true;

      // bubble up event to the control and let it decide what to do
      ListBox lb = ItemsControl.ItemsControlFromItemContainer(this) as ListBox;
      // The key index is only forwarded when the owning ListBox is a KeyframesLineControl.
      if (lb != null && lb is KeyframesLineControl)
      {
        KeyframesLineControl contlb = lb as KeyframesLineControl;
        contlb.StartDragKeyframe(this.DataContext as KeyframeListItem, e);
      }

    }
  }

  /// <summary>
  /// the listbox that is used to construct a KeyframeList, i.e. the full visible BF line, in clip control, 
  /// with key positions evaluated relative to this listbox.
  /// </summary>
  public class KeyframesLineControlBase : ListBox, INotifyPropertyChanged
  {
    /// <summary>
    /// Keyboard-focus activated; its Paste and Copy events run the parent list's paste and copy
    /// commands.
    /// </summary>
    private ClipboardManager _clipboardManager;
    public KeyframesLineControlBase() 
    {
      _clipboardManager = new ClipboardManager(this, ClipboardManager.Activation.KeyboardFocus);
      _clipboardManager.Paste += new ClipboardEventHandler(OnClipboardPaste);
      _clipboardManager.Copy += new ClipboardEventHandler(OnClipboardCopy);
    }

    /// <summary>
    /// DataContext is expected to be a KeyframeList, since ParameterID is read without a null
    /// check. The -1 index makes KeyframesControl treat this as a scrub or line press. Without a
    /// KeyframesControlItem ancestor, nothing happens.
    /// </summary>
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      e.Handled = true;

      KeyframeList lst = DataContext as KeyframeList;

      int param_id = lst.ParameterID;

      // const, just bubble up event (don't bother to locate key within lst) and let parent control figure out what to do      
      KeyframesControlItem ctrlItem = VisualTree.FindParent<KeyframesControlItem>(this);
      if (ctrlItem != null)
      {
        KeyframesControl ctrl = ctrlItem.ParentListbox as KeyframesControl;
        ctrl.StartDragKeyframe(param_id, -1, e);
      }

    }

    /// <summary>
    /// An item not found in the list gives index -1, and nothing is forwarded.
    /// </summary>
    public void StartDragKeyframe(KeyframeListItem kitem, MouseButtonEventArgs e)
    {
      KeyframeList lst = DataContext as KeyframeList;
      
      int key_idx = lst.IndexOf(kitem);

      // figure out the keyframe and bubble up event (don't bother to locate key within lst) and let parent control figure out what to do
      if (key_idx >= 0)
      {
        int param_id = lst.ParameterID;
        KeyframesControlItem ctrlItem = VisualTree.FindParent<KeyframesControlItem>(this);
        if (ctrlItem != null)
        {
          KeyframesControl ctrl = ctrlItem.ParentListbox as KeyframesControl;
          ctrl.StartDragKeyframe(param_id, key_idx, e);
        }
      }
    }
    public double VisibleStartTime
    {
      get { return (double)this.GetValue(VisibleStartTimeProperty); }
      set { this.SetValue(VisibleStartTimeProperty, value); }
    }

    public double VisibleTimespan
    {
      get { return (double)this.GetValue(VisibleTimespanProperty); }
      set { this.SetValue(VisibleTimespanProperty, value); }
    }

    public double PlayerPos
    {
      get { return (double)this.GetValue(PlayerPosProperty); }
      set { this.SetValue(PlayerPosProperty, value); }
    }

    public bool IsScrubbing
    {
      get { return (bool)this.GetValue(IsScrubbingProperty); }
      set { this.SetValue(IsScrubbingProperty, value); }
    }

    // datatype DependencyProperties cannot be bound here directly (they are tried as objects and cause edit updates)
    // so we're using primitives and constructing things like Color etc. ourselves
    public static readonly DependencyProperty VisibleStartTimeProperty =
    DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(KeyframesLineControlBase),
      new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None, OnTimingChanged));
    /// <summary>
    /// Changing the start or the span of the visible range redraws the control through
    /// OnTimingChanged.
    /// </summary>
    public static readonly DependencyProperty VisibleTimespanProperty =
      DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(KeyframesLineControlBase),
          new FrameworkPropertyMetadata((double)10, FrameworkPropertyMetadataOptions.None, OnTimingChanged));

    public static readonly DependencyProperty PlayerPosProperty =
      DependencyProperty.Register("PlayerPos", typeof(double), typeof(KeyframesLineControlBase),
          new FrameworkPropertyMetadata((double)0));
    public static readonly DependencyProperty IsScrubbingProperty =
      DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(KeyframesLineControlBase),
          new FrameworkPropertyMetadata(false));


    private static void OnTimingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // refresh visual
      (d as KeyframesLineControlBase).Refresh();
    }

    // Call when the Path needs to be recalculated
    protected void Refresh()
    {
      // Invalidating the visual makes WPF run render again for this control.
      InvalidateVisual();
    }

    #region INotifyPropertyChangedMembers
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion // INotifyPropertyChangedMembers


    // calculate timeline position related to listbox local coordinates when mouse button is up (no interferences with dragging keyframes)
    public void OnButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Adds SeekOffset to the pointer time. For example, offset 5, start 2, span 10, width 500
      // and x 250 give 5 + 2 + 5 = 12, sent as the string of the seconds, unlike KeyframesControl,
      // which passes a double. The ActualWidth check avoids dividing by zero.
      KeyframeList lst = DataContext as KeyframeList;
      if (lst == null)
        return;            
      KeyframedParametersList kfParams = lst.Parent;
      if (kfParams == null || kfParams.SeekCommand == null || ActualWidth <= 0)
        return;
      Point pos = e.GetPosition(this);
      MTime clippos = kfParams.SeekOffset + (MTime)VisibleStartTime + (MTime)(pos.X * VisibleTimespan / ActualWidth);
      kfParams.SeekCommand.Execute(clippos.Seconds.ToString());
    }

		#region The ContextMenu

		/// <summary>
		/// Each time the menu opens, a paste command that is a ModelCommand gets
		/// OnCanExecuteChanged called.
		/// </summary>
		public void OnContextmenuOpened(object sender, RoutedEventArgs e)
		{
			if (_clipboardManager == null)
				return;
			KeyframeList lst = DataContext as KeyframeList;
			if (lst != null)
			{
				KeyframedParametersList kfParams = lst.Parent;
			  if (kfParams != null && kfParams.PasteKeyCommand is ModelCommand)
			    ((kfParams.PasteKeyCommand as ModelCommand)).OnCanExecuteChanged();
			}
		}

		public void OnContextMenuClosed(object sender, RoutedEventArgs e)
		{
			if (_clipboardManager == null)
				return;
			// Closing the menu deactivates the clipboard manager.
			_clipboardManager.Deactivate();
		}
		/// <summary>
		/// Runs the paste command with a null parameter; it does nothing without a list, a parent
		/// or a command.
		/// </summary>
		private void OnClipboardPaste(object sender, ClipboardEventArgs e)
		{
			KeyframeList lst = DataContext as KeyframeList;
			if (lst == null)
				return;
			KeyframedParametersList kfParams = lst.Parent;
		  if (kfParams == null || kfParams.PasteKeyCommand == null)  
		    return;
			kfParams.PasteKeyCommand.Execute(null);
		}
		/// <summary>
		/// Same guards as paste, for the copy command.
		/// </summary>
		private void OnClipboardCopy(object sender, ClipboardEventArgs e)
		{
			KeyframeList lst = DataContext as KeyframeList;
			if (lst == null)
				return;
			KeyframedParametersList kfParams = lst.Parent;
      if (kfParams == null || kfParams.CopyKeyCommand == null)
        return;
      kfParams.CopyKeyCommand.Execute(null);
		}

		#endregion
  }

  /// <summary>
  /// Interaction logic for KeyframesLineControl.xaml
  /// </summary>
  public partial class KeyframesLineControl : KeyframesLineControlBase
  {
    public ListBox ParentListbox;

    public KeyframesLineControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Using KeyframeListBoxItem containers is what lets key presses reach StartDragKeyframe.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new KeyframeListBoxItem();
    }
  }


  /// <summary>
  /// color converter
  /// </summary>
  [ValueConversion(typeof(Brush), typeof(Color))]
  public class ColorToSolidBrushConverter : IValueConverter
  {
    /// <summary>
    /// Unboxes the value as a Color, so a value of any other type throws.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Color color = (Color)value;
      return new SolidColorBrush(color);
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
    {
      // Returning DoNothing means two-way bindings never write a value back.
      return Binding.DoNothing;
    }
  }

  /// <summary>
  /// panel for keyframe visuals
  /// </summary>
  public class KeyframesLineCustomPanel : Panel
  {
    /// <summary>
    /// Used as the minimum thumb width, capped by the panel height in ArrangeOverride.
    /// </summary>
    double dThumbRadius = 12;
    public KeyframesLineCustomPanel()
    {
    }

    /// <summary>
    /// AffectsMeasure re-runs layout whenever the visible range changes.
    /// </summary>
    public static readonly DependencyProperty VisibleStartTimeProperty =
      DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(KeyframesLineCustomPanel),
          new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure, null));
    public static readonly DependencyProperty VisibleTimespanProperty =
        DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(KeyframesLineCustomPanel),
            new FrameworkPropertyMetadata((double)10, FrameworkPropertyMetadataOptions.AffectsMeasure, null));

    public static readonly DependencyProperty PlayerPosProperty =
        DependencyProperty.Register("PlayerPos", typeof(double), typeof(KeyframesLineCustomPanel),
            new FrameworkPropertyMetadata((double)0));
    public static readonly DependencyProperty IsScrubbingProperty =
        DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(KeyframesLineCustomPanel),
            new FrameworkPropertyMetadata(false));

    public double VisibleStartTime
    {
      get { return (double)this.GetValue(VisibleStartTimeProperty); }
      set { this.SetValue(VisibleStartTimeProperty, value); }
    }

    public double VisibleTimespan
    {
      get { return (double)this.GetValue(VisibleTimespanProperty); }
      set { this.SetValue(VisibleTimespanProperty, value); }
    }

    public double PlayerPos
    {
      get { return (double)this.GetValue(PlayerPosProperty); }
      set { this.SetValue(PlayerPosProperty, value); }
    }

    public bool IsScrubbing
    {
      get { return (bool)this.GetValue(IsScrubbingProperty); }
      set { this.SetValue(IsScrubbingProperty, value); }
    }


    /// <summary>
    /// Maps time to x; for example, start 2, span 10, width 500 and time 4 give 100. A span that is
    /// not positive gives 0.
    /// </summary>
    internal double GetXFromTime(double time, double dWidth)
    {
      if (VisibleTimespan > 0)
        return (time - VisibleStartTime) / VisibleTimespan * dWidth;
      return 0;
    }

 		/// <summary>
 		/// Inverse of GetXFromTime; x 100 in the same setup gives 4, returned as what MTime keeps
 		/// of that value in seconds.
 		/// </summary>
 		public double GetTimeFromX(double x, double dWidth)
		{
			if (dWidth > 0)
			{
				MTime reltime = new MTime(VisibleStartTime + x * VisibleTimespan / dWidth);
				return reltime.Seconds;
			}
			return 0;
		}

    /// <summary>
    /// Pixel width of a duration; a span or duration that is not positive gives 0.
    /// </summary>
    internal double GetWidthFromTimelength(double time, double dWidth)
    {
      if (VisibleTimespan > 0 && time > 0)
        return Math.Max(0, time / VisibleTimespan * dWidth);
      return 0;
    }

    /// <summary>
    /// Infinite space falls back to 200 by 50, and the panel always claims the whole size. Every
    /// child must be a ContentControl, since the foreach casts each one.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
      if (Double.IsInfinity(availableSize.Width) || Double.IsInfinity(availableSize.Height))
      {
        availableSize = new Size(200, 50);
      }

      foreach (ContentControl child in InternalChildren)
      {
        if (child.Content is KeyframeListItem)
        {
          KeyframeListItem key = child.Content as KeyframeListItem;
          Size childsize = new Size(availableSize.Width, availableSize.Height);
          child.Measure(childsize);
        }
      }
      return availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      double thumbsize = Math.Min(dThumbRadius, finalSize.Height); // can never be larger than height

      // restrict thumb to not exceed left of previous key on timeline to put it outside overlay, visually at least
      foreach (ContentControl child in InternalChildren)
			{
        if (child.Content is KeyframeListItem)
        {
          KeyframeListItem key = child.Content as KeyframeListItem;
          double pos = GetXFromTime((double)key.Time, finalSize.Width);
          // Finds the latest key time strictly before this key by scanning all children; with no
          // earlier key it stays at time 0.
          MTime prevtime = new MTime(0);
          foreach (ContentControl child2 in InternalChildren)
          {
            if (child2.Content is KeyframeListItem)
            {
              KeyframeListItem key2 = child2.Content as KeyframeListItem;
              if (key2.Time < key.Time && key2.Time > prevtime)
                prevtime = key2.Time;

            }
          }
          double prevpos = GetXFromTime((double)prevtime, finalSize.Width);
          // The left edge is the smaller of pos - t/2 and prevpos + t/2, and the width is the
          // larger of pos - prevpos and t. For example, t 12, previous key at x 100 and this key
          // at x 200 give a rect from 106 to 206. Keys only 5 px apart (100 and 105) give 99 to
          // 111, a thumb centred on the key.
          Rect childRect = new Rect(new Point(Math.Min(pos - thumbsize/2, prevpos + thumbsize/2),0), new Size(Math.Max(pos - (prevpos + thumbsize/2) + thumbsize/2, thumbsize),finalSize.Height));
          child.Arrange(childRect);
        }
			}
      return finalSize;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      this.InvalidateVisual();
    }
 

    /// <summary>
    /// Returns the ListBox that owns the first child item holding a KeyframeListItem, or null if
    /// there is none.
    /// </summary>
    protected ListBox GetListbox()
    {
      ListBox lb = null;
      for (int i = 0; i < InternalChildren.Count; i++)
      {
        if (InternalChildren[i] is ListBoxItem && (InternalChildren[i] as ListBoxItem).Content is KeyframeListItem)
        {
          ListBoxItem item = InternalChildren[i] as ListBoxItem;
          lb = ItemsControl.ItemsControlFromItemContainer(item) as ListBox;
          break;
        }
      }
      return lb;
    }
    public KeyframeList Keyframes
    {
      get { return (KeyframeList)this.GetValue(KeyframesProperty); }
      set { this.SetValue(KeyframesProperty, value); }
    }

    /// <summary>
    /// AffectsArrange re-runs arrange whenever another KeyframeList is assigned.
    /// </summary>
    public static readonly DependencyProperty KeyframesProperty =
DependencyProperty.Register("Keyframes", typeof(KeyframeList), typeof(KeyframesLineCustomPanel),   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange, null));


    private static void OnKeyframesCollectionChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
      KeyframesLineCustomPanel ctrl = d as KeyframesLineCustomPanel;
      KeyframeList oldvalue = e.OldValue as KeyframeList;
      KeyframeList newvalue = e.NewValue as KeyframeList;
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
      base.OnMouseUp(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }
  }

}
