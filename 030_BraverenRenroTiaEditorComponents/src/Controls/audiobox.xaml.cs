/*
 * A list box named audioBox shows audio items, and a DropManager handles drag and drop for it.
 * CanDrop refuses video item lists, treats audio item lists as an internal move, and hands every
 * other payload to SmartModel. DragOver scrolls near the edges and moves the insertion cursor, and
 * Dropped reads that cursor's index to either reorder audio clips or add database objects.
 * Selection is mirrored between the list box and SmartModel.SelectedAudioItems; the model-to-list
 * direction only works between Opening, which subscribes to PropertyChanged, and Closing.
 * SmartModel comes from DataContext, so the handlers expect DataContext to be a SmartModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
 /// <summary>
  /// Interaction logic for AudioBox.xaml
  /// </summary>
  public partial class AudioBox : UserControl, IToolObserver
  {
    public static readonly DependencyProperty ToolTipCaptionProperty =
       DependencyProperty.Register("ToolTipCaption", typeof(string), typeof(AudioBox),
      new FrameworkPropertyMetadata(String.Empty));

    public static readonly DependencyProperty ToolTipContentProperty =
     DependencyProperty.Register("ToolTipContent", typeof(string), typeof(AudioBox),
      new FrameworkPropertyMetadata(String.Empty));

    /// <summary>
    /// Fraction of the control height, at the top and at the bottom, that triggers scrolling during
    /// a drag; with the default 0.05 and a height of 400, the bands are 20 pixels deep.
    /// </summary>
    public static readonly DependencyProperty ScrollingFieldsProperty =
    DependencyProperty.Register("ScrollingFields", typeof(double), typeof(AudioBox),
      new FrameworkPropertyMetadata(.05/*percent of visible field under cursor to trigger scrolling*/));

    /// <summary>
    /// The change callback forwards the new style to the drop manager, so the style must be set
    /// through this property to take effect.
    /// </summary>
    public static readonly DependencyProperty DropFeedBackStyleProperty =
      DependencyProperty.Register("DropFeedBackStyle", typeof(Style), typeof(AudioBox),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnDropFeedBackStyleChanged));

    /// <summary>
    /// Taken from SmartModel.SelectionAudioModel when the tool opens.
    /// </summary>
    private SelectionModel<uint> _selectionModel;

    readonly DropManager _dropManager;
    /// <summary>
    /// Tracks where a dragged item would land in audioBox; an index of -1 makes Dropped append
    /// instead of insert.
    /// </summary>
    readonly ListBoxInsertionCursor listBoxInsertionCursor;

    public AudioBox()
    {
      InitializeComponent();
      _dropManager = new DropManager(this);
      _dropManager.CanDrop += new CanDropEventHandler(OnDropManager_CanDrop);
      _dropManager.Dropped += new DroppedEventHandler(OnDropManager_Dropped);
      _dropManager.DragOver += new DroppedEventHandler(OnDropManager_DragOver);
      _dropManager.DragLeave += new DroppedEventHandler(OnDropManager_DragLeave);
      listBoxInsertionCursor= new ListBoxInsertionCursor(audioBox);

      // take mouse events from MyListBoxItems
      this.AddHandler(MyListBoxItem.MouseLeftButtonClickEvent, new RoutedEventHandler(OnItemMouseLeftButtonDown));
      // Registered on the control with AddHandler, so click events routed up from any item
      // container reach these handlers.
      this.AddHandler(MyListBoxItem.MouseLeftButtonDClickEvent, new RoutedEventHandler(OnItemMouseLeftButtonDoubleDown));
      // Used to focus the single selected item once its container exists.
      audioBox.ItemContainerGenerator.StatusChanged += new EventHandler(OnItemContainerGeneratorStatusChanged);
    }

    public DropManager DropManager
    {
      get
      {
        return _dropManager;
      }
    }

    /// <summary>
    /// Returns null when DataContext is null or is not a SmartModel.
    /// </summary>
    private SmartModel SmartModel
    {
      get
      {
        if (DataContext != null)
        {
          return this.DataContext as SmartModel;
        }
        else
        {
          return null;
        }
      }
    }

    public string ToolTipCaption
    {
      get
      {
        return (string)GetValue(ToolTipCaptionProperty);
      }
      set
      {
        SetValue(ToolTipCaptionProperty, value);
      }
    }

    public string ToolTipContent
    {
      get
      {
        return (string)GetValue(ToolTipContentProperty);
      }
      set
      {
        SetValue(ToolTipContentProperty, value);
      }
    }

    /// <summary>
    /// How many fields we should have under the cursor to scroll the list.
    /// </summary>
    public double ScrollingFields
    {
      get
      {
        return (double)GetValue(ScrollingFieldsProperty);
      }
      set
      {
        SetValue(ScrollingFieldsProperty, value);
      }
    }

    public Style DropFeedBackStyle
    {
      get
      {
        return (Style)GetValue(DropFeedBackStyleProperty);
      }
      set
      {
        SetValue(DropFeedBackStyleProperty, value);
      }
    }

    private static void OnDropFeedBackStyleChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      AudioBox timelineControl = (AudioBox)d;
      timelineControl._dropManager.DropFeedBackStyle = e.NewValue as Style;
    }

    /// <summary>
    /// The checks run in order. A video item list is marked as a self drop with no effect, so it is
    /// refused. An audio item list is a reorder within this box and gets Move. Anything else goes
    /// to SmartModel.ProcessDropEventArgs, which sets the effect.
    /// </summary>
    void OnDropManager_CanDrop(object sender, DropEventArgs e)
    {
      if (IsDroppingFromMediaBox(e))
      {
        e.IsSelfDrop = true;
        e.DragEventArgs.Effects = DragDropEffects.None;
        e.Handled = true;
        return;
      }
      if (e.DragEventArgs.Data.GetDataPresent(TransferingMetadata.AudioItemsListDataName))
      {
        e.DragEventArgs.Effects = DragDropEffects.Move;
        e.Handled = true;
      }
      else
      {
        SmartModel.ProcessDropEventArgs(e);
      }
    }

    private bool IsDroppingFromMediaBox(DropEventArgs e)
    {
      return e.DragEventArgs.Data.GetDataPresent(TransferingMetadata.VideoItemsListDataName);
    }

    void OnDropManager_Dropped(object sender, DropEventArgs e)
    {
      // The index is read before the cursor is cleared, and the cursor is cleared for every kind
      // of drop.
      int insertionindex = listBoxInsertionCursor.InsertionIndex;
      listBoxInsertionCursor.Clear();
      if (e.DragEventArgs.Data.GetDataPresent(TransferingMetadata.AudioItemsListDataName))
      {
        IList<uint> items = DataObjectHelper.GetData(e.DragEventArgs.Data, TransferingMetadata.AudioItemsListDataName) as IList<uint>;
        Dbg.Write(DbgLevel.General, "AudioBox.OnDropManager_Dropped at:", insertionindex.ToString() );
        // A move needs a real insertion position and at least one index; otherwise the drop is
        // only marked handled.
        if (insertionindex >= 0 && items!= null && items.Count > 0)
        {
          List<uint> movedItems = new List<uint>(items);
          // The selection holds item indices, so it is emptied before the move changes the item
          // order.
          SmartModel.SelectedAudioItems.Clear();
          SmartModel.MoveAudioClips(movedItems, (uint)insertionindex);
        }
      e.Handled = true;
      }
      else
      {
      	IList<IDbObject> dbObjects = Braveren.AppFramework.WPF.DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;

      	IList<IDbObject> mediaObjects;
      	IList<IDbObject> audioObjects;
      	// Splits the dropped objects into video-type and audio-type lists. Objects that fit
      	// neither list are left out of both.
      	SmartModel.SeparateMediaObjects(dbObjects, out mediaObjects, out audioObjects);
        if (dbObjects != null)
        {
          Dbg.Write(DbgLevel.General, "AudioBox.OnDropManager_Dropped dbObjects:", dbObjects.Count.ToString());

          // Video objects are always appended. Only audio objects use the insertion position, and
          // with -1 they are appended too.
          if (insertionindex == -1)
          {
          	// stright order adding
            if (mediaObjects.Count > 0)
              SmartModel.AddDbVideo(mediaObjects);
            if (audioObjects.Count > 0)
              SmartModel.AddDbAudio(audioObjects);
          }
          else
          {
          	// add on insertion pos
            if (mediaObjects.Count > 0)
              SmartModel.AddDbVideo(mediaObjects);
            if (audioObjects.Count > 0)
              SmartModel.InsertDbAudio(audioObjects, insertionindex);
          }

        // Queue to dispatcher to make sure that all adder has processed items and result coutn is up to date.
        SmartModel.UiDispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
        { 
          // Example: 5 objects are dropped and 2 of them are video and 2 are audio. Since 5 > 4,
          // one unusable source is reported through InfoMessage.
          if (dbObjects.Count > mediaObjects.Count + audioObjects.Count)
          {
            SmartModel.InfoMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.PartiallyWrongSourcesMessage");
          }
        });
        }
        e.Handled = true;
      }
    }

    void OnDropManager_DragLeave(object sender, DropEventArgs e)
    {
      listBoxInsertionCursor.Clear();
    }

    void OnDropManager_DragOver(object sender, DropEventArgs e)
    {
      // Video lists are ignored here. So is a drag whose effect is None, that is not a self drop
      // and has keys pressed. Neither moves the cursor or scrolls.
      if (IsDroppingFromMediaBox(e) || (e.DragEventArgs.Effects == DragDropEffects.None &&
        !e.IsSelfDrop && e.DragEventArgs.KeyStates != DragDropKeyStates.None))
      {
        e.Handled = true;
        return;
      }
      Point relativeToVideoBox = e.DragEventArgs.GetPosition(this); // this - videobox
      ScrollIfNeeded(relativeToVideoBox);
      listBoxInsertionCursor.DragOverHandler(e.DragEventArgs);

      e.Handled = true;
    }

    /// <summary>
    /// The ScrollViewer is looked up by name in the list box template; if it isn't found, nothing
    /// scrolls. Each DragOver event scrolls at most one line. With a height of 400 and the default
    /// fraction, Y &lt; 20 scrolls up and Y &gt; 380 scrolls down.
    /// </summary>
    private void ScrollIfNeeded(Point pointRelativeThis)
    {
      ScrollViewer scroller = audioBox.Template.FindName("audioScroller", audioBox) as ScrollViewer;
      if (scroller != null)
      {
        // top screen border above listbox
        if (pointRelativeThis.Y < this.ActualHeight * ScrollingFields)
        {
          scroller.LineUp();
          return;
        }
        if (pointRelativeThis.Y > this.ActualHeight * (1 - ScrollingFields))
        {
          scroller.LineDown();
        }
      }
    }
    /// <summary>
    /// Each removed or added MediaItem's Index is removed from or added to the model's selection.
    /// Items that aren't MediaItem are skipped.
    /// </summary>
    private void OnAudioBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // sync selection in your model as well.
      foreach (object removedItem in e.RemovedItems)
      {
        MediaItem item = removedItem as MediaItem;
        if (item != null)
        {
          SmartModel.SelectedAudioItems.Remove(item.Index);
        }
      }
      foreach (object addItem in e.AddedItems)
      {
        MediaItem item = addItem as MediaItem;
        if (item != null)
        {
          SmartModel.SelectedAudioItems.Add(item.Index);

          // gain the focus if listbox item were selected elswhere
          if (!audioBox.IsFocused)
          {
            audioBox.Focus();
          }
        }
      }
    }
    private void SmartModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // Rebuilds the list box selection from the model's indices.
        case "SelectedAudioItems":
          // Use copy, as select operation refresh SelectedAudioItems content in single step by step mode.
          List<uint> itemsCopy = new List<uint>();
          foreach (uint index in SmartModel.SelectedAudioItems)
          {
            itemsCopy.Add(index);
          }
          audioBox.UnselectAll();
          // audioBox.UnselectAll() should clean SmartModel.SelectedAudioItems, do clean up in case of emptiness of audioBox.Items.
          SmartModel.SelectedAudioItems.Clear();
          
          // With no items, the model selection stays empty after the clear above.
          if (audioBox.Items == null || audioBox.Items.Count == 0)
            break;

          foreach (uint itemIndex in itemsCopy)
          {
            // Each index is used directly as a position in Items, so an index at or beyond
            // Items.Count throws.
            audioBox.SelectedItems.Add(audioBox.Items[(int)itemIndex]);
          }
          break;
      }
    }

    void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
    {
      // Runs only after the containers exist and exactly one item is selected. The focus call is
      // queued at Input priority, and the delegate checks the selection again when it runs.
      if (audioBox.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated &&
        audioBox.SelectedItems != null && audioBox.SelectedItems.Count == 1)
      {
        this.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action<object>)delegate(object newState)
        {
          // Focus on selectable element to provide keyboard interface for clear screen on deletion.
          if (audioBox.SelectedItem == null)
            return;

          IInputElement element = audioBox.ItemContainerGenerator.ContainerFromItem(audioBox.SelectedItem) as IInputElement;
          if (element != null)
            element.Focus();
        },
        true );
      }
    }

    /// <summary>
    /// Every wheel event is marked handled, even when the sender isn't a ScrollViewer, so the
    /// default wheel scrolling never runs here. Each event scrolls exactly one line, and a Delta of
    /// 0 scrolls down.
    /// </summary>
    private void Scroller_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (sender is ScrollViewer)
      {
        ScrollViewer scroller = sender as ScrollViewer;
        // just an additional up and down for fast and sensetive scoller
        if (e.Delta > 0)
        {
          scroller.LineUp();
        }
        else
        {
          scroller.LineDown();
        }
      }
      e.Handled = true;
    }

    #region IToolObserver Member

    public void Opening()
    {
      // Must run before Closing, because Closing removes the same handler. A new delegate for the
      // same method and instance compares equal, so the removal works.
      _selectionModel = SmartModel.SelectionAudioModel;
      SmartModel.PropertyChanged += new PropertyChangedEventHandler(SmartModel_PropertyChanged);
    }

    public void Closing()
    {
      SmartModel.PropertyChanged -= new PropertyChangedEventHandler(SmartModel_PropertyChanged);
    }

    #endregion

    private void OnItemMouseLeftButtonDown(object sender, RoutedEventArgs e)
    {
      // Clicking the only selected item deselects it. RejectMouseUpBehaviour then tells the item
      // to skip its mouse-up handling, so the click doesn't select the item again.
      if (audioBox.SelectedItems.Count == 1)
      {
        MyListBoxItem item = (MyListBoxItem)e.OriginalSource;
        MediaItem data = (MediaItem)item.Content;
        if (data.Index == audioBox.SelectedIndex)
        {
          // remove selection if clicked on a single selected item
          audioBox.SelectedItems.Clear();
          item.RejectMouseUpBehaviour = true;
        }
      }

      bool IsCtrlPressed = Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ); 
      // Without Ctrl, the video selection is cleared, so a plain click in the audio list leaves no
      // video items selected.
      if( ! IsCtrlPressed )
        SmartModel.SelectedVideoItems.Clear();
    }

    private void OnItemMouseLeftButtonDoubleDown(object sender, RoutedEventArgs e)
    {
      // Both casts throw if the source isn't a MyListBoxItem holding a MediaItem.
      MyListBoxItem item = (MyListBoxItem)e.OriginalSource;
      MediaItem data = (MediaItem)item.Content;

      // select only item in audioBox in case of a double click
      audioBox.SelectedItem = data;
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // OriginalSource is the ScrollViewer only when the press lands on empty list space rather
      // than on an item.
      if (e.OriginalSource is ScrollViewer)
      {
        // remove selection if clicked inside not on item, but in empty listbox space
        audioBox.SelectedItems.Clear();
      }
    }
  }

}
