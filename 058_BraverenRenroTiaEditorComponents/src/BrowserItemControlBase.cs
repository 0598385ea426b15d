/*
 * Defines the routed event arguments for item playback and a base WPF control for one item in a
 * media browser list, which subclasses extend through the virtual hooks. A ModelChangeTracker
 * built in the constructor reports when an item model is installed or released. On install, the
 * control takes the model from DataContext, subscribes to it and to its library model, and
 * initializes the UI. Drag, drop, mouse and keyboard handlers are attached on Loaded and detached
 * on Unloaded. A single click raises a tap only after the system double-click time, so a double
 * click executes the item instead. Dropped tag lists are added to the selected items.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Carries the play mode and database object for ItemPlay; handlers may overwrite Mode, and
	/// GetPlayModeForItem returns whatever value Mode holds after raising the event.
	/// </summary>
	public class BrowserItemPlayRoutedEventArgs:RoutedEventArgs
	{
		public BrowserItemPlayRoutedEventArgs(RoutedEvent e):base(e)
		{
		}
		public BrowserItemPlayMode Mode { get; set; }
		public IDbObject DbObject { get; set; }
	}

	internal class BrowserItemControlBase : UserControl, IModelChangeTrackerTarget<BrowserItemControlBase>
	{
		/// <summary>
		/// Bubbles up the tree from the item control and is registered with MediaLibraryView as
		/// owner type.
		/// </summary>
		public static readonly RoutedEvent ItemPlayEvent = EventManager.RegisterRoutedEvent(
			"ItemPlay",
			RoutingStrategy.Bubble, 
			typeof(BrowserItemPlayRoutedEventHandler), 
			typeof(MediaLibraryView));

		/// <summary>
		/// Shared by every item control, so a MouseEnter on one item is compared with the position
		/// recorded by whichever item was entered last.
		/// </summary>
		private static Point _lastMouseEnterPosition;
      private static IAssetDb _assetDb;

      private ModelChangeTracker<BrowserItemControlBase> _itemModelTracker = null;
		private DragManager _dragManager = null;
		private DropManager _dropManager = null;
		private SelectionModel<uint> _selectionModel;
      private IBrowserItemModel _browserItemModel;
      private IMediaLibraryModel _libraryModel;
      private bool _isLoaded;
      /// <summary>
      /// Cleared by a double click so that a tap timer already running does nothing when it fires.
      /// </summary>
      private bool _triggerTap = false;
      /// <summary>
      /// Prevents a second mouse-up, such as the one inside a double click, from starting another
      /// tap timer.
      /// </summary>
      private bool _triggerTapTimerRunning = false;

      protected IBrowserItemModel ItemModel { get { return _browserItemModel; } }
      protected IMediaLibraryModel LibraryModel
      {
	      get { return _libraryModel; }
	      // Assigning the same model is a no-op; otherwise handlers move from the old model to the
	      // new one, and null simply releases them.
	      private set
	      {
		      if (_libraryModel != value)
		      {
			      if (_libraryModel != null)
			      {
				      ReleaseLibraryModelHandlers(_libraryModel);
			      }

			      _libraryModel = value;

			      if (_libraryModel != null)
			      {
				      InstallLibraryModelHandlers(_libraryModel);
			      }
		      }
	      }
      }

      protected SelectionModel<uint> SelectionModel { get { return _selectionModel; } }

		public event RoutedEventHandler ItemPlay { add { AddHandler(ItemPlayEvent, value); } remove { RemoveHandler(ItemPlayEvent, value); } }

      /// <summary>
      /// Runs once for the type, before any instance creates its tracker.
      /// </summary>
      static BrowserItemControlBase()
      {
         ModelChangeTracker<BrowserItemControlBase>.Init();
         _assetDb = PublicInterface.Get<IAssetDb>();
      }

		public BrowserItemControlBase()
		{
			// The tracker sends item property changes to OnItemModelPropertyChanged, and its
			// install and release events bind and unbind the item model below.
			_itemModelTracker = new ModelChangeTracker<BrowserItemControlBase>(this, OnItemModelPropertyChanged);
			_itemModelTracker.ModelHandlerInstalled += OnModelHandlerInstalled;
         _itemModelTracker.ModelHandlerReleased += OnModelHandlerReleased;
		}

		public ModelChangeTracker<BrowserItemControlBase> ChangeTracker { get { return _itemModelTracker; } }

		/// <summary>
		/// The drag and drop managers are created once per control; their events are only
		/// subscribed while the control is loaded.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			_dragManager = new DragManager(this);
			_dropManager = new DropManager(this);

			// Makes the control itself the placement target of its context menu.
			SetValue(ContextMenuService.PlacementTargetProperty, this);
		}


		/// <summary>
		/// Order matters: LibraryModel must be set before InitFromItemModel, because setting it
		/// installs the library handlers and caches the SelectionModel that hover and focus logic
		/// use.
		/// </summary>
		private void OnModelHandlerInstalled(object sender, EventArgs e)
		{
			_browserItemModel = DataContext as IBrowserItemModel;
         _browserItemModel.Initialized += OnItemModelInitialized;
			_browserItemModel.RecordChanged += OnItemModelRecordChanged;
			LibraryModel = _browserItemModel.LibraryModel;
			
         InitFromItemModel();
		}

		/// <summary>
		/// Undoes the install steps; clearing LibraryModel also drops the cached selection model.
		/// </summary>
		private void OnModelHandlerReleased(object sender, ReleaseModelEventArgs e)
		{
         _browserItemModel.Initialized -= OnItemModelInitialized;
			_browserItemModel.RecordChanged -= OnItemModelRecordChanged;
			LibraryModel = null;
			_browserItemModel = null;
		}

      private void OnItemModelInitialized(object sender, EventArgs e)
      {
         InitFromItemModel();
      }

		protected virtual void OnItemModelRecordChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Loaded can fire more than once without Unloaded in between, and the _isLoaded guard
		/// keeps handlers from being attached twice; OnUnloaded resets the guard.
		/// </summary>
		protected virtual void OnLoaded(object sender, RoutedEventArgs e)
		{
         if (_isLoaded) return;
         _isLoaded = true;

			// The adorner container is assigned even when no BrowserListBox parent exists, in
			// which case it becomes null and the drop feedback style is left unchanged.
			var listBox = this.FindParent<BrowserListBox>();
			_dropManager.FeedbackAdornerContainer = listBox;
			if (listBox != null)
			{
				_dropManager.DropFeedBackStyle = listBox.DropFeedbackStyle;
			}

			_dragManager.CanDrag += OnCanDrag;
			_dragManager.BeginDrag += OnBeginDrag;

			_dropManager.CanDrop += OnCanDrop;
			_dropManager.Dropped += OnDropped;

         MouseDoubleClick += OnDoubleClick;
         MouseLeftButtonUp += OnMouseUp;
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
         KeyDown += OnKeyDown;
		}

      /// <summary>
      /// Runs the subclass hook first, then refreshes the UI without a forced reload, stops any
      /// preview and clears hover, so a recycled control does not keep the previous item's state.
      /// </summary>
      private void InitFromItemModel()
      {
         InitFromItemModelOverride();
         UpdateUiFromItemModel(false);
         StopPreview();
			ClearHoverState();
      }

		protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
		{
			_dragManager.CanDrag -= OnCanDrag;
			_dragManager.BeginDrag -= OnBeginDrag;

			_dropManager.CanDrop -= OnCanDrop;
			_dropManager.Dropped -= OnDropped;
			_dropManager.FeedbackAdornerContainer = null;
			_dropManager.DropFeedBackStyle = null;

         MouseDoubleClick -= OnDoubleClick;
         MouseLeftButtonUp -= OnMouseUp;
			MouseEnter -= OnMouseEnter;
			MouseLeave -= OnMouseLeave;
         KeyDown -= OnKeyDown;

         // due to virtualization, we can get into situation, where our element has focus,
         // but since we're no longer in a list box, there is nothing to handle key input anyway;
         // need to clear the focus on the current scope, otherwise no one else will get keyboard focus
         if (IsKeyboardFocused)
         {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), null);
            Keyboard.Focus(null);
         }

         _isLoaded = false;
		}

		/// <summary>
		/// Reloads the item's content from the database before refreshing the UI; it requires an
		/// installed item model.
		/// </summary>
		protected void InvalidateContent()
		{
			ItemModel.UpdateContentFromDb();
			UpdateUiFromItemModel(false);
		}

		/// <summary>
		/// ChangeCaption is raised by the library for any record, so only the control showing that
		/// record id reacts.
		/// </summary>
		private void OnChangeCaption(object sender, BrowserItemEventArgs e)
		{
         if (ItemModel != null && e.RecordId == ItemModel.RecordId)
			{
				ChangeCaption();
			}
		}

		/// <summary>
		/// IsCurrent calls OnItemCurrentStateChanged(true, false) and IsActive calls (false, true);
		/// other property names are ignored here.
		/// </summary>
		protected virtual void OnItemModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsSelected")
			{
				OnItemSelectionStateChanged();
			}
			else if (e.PropertyName == "IsCurrent")
			{
				OnItemCurrentStateChanged(true, false);
			}
			else if (e.PropertyName == "IsActive")
			{
				OnItemCurrentStateChanged(false, true);
			}
		}

		protected virtual void OnLibraryModelChanged()
		{
      }

		/// <summary>
		/// Columns may be null, in which case column changes are not observed. If this item is
		/// already the active one, it takes logical focus in its focus scope right away.
		/// </summary>
		private void InstallLibraryModelHandlers(IMediaLibraryModel model)
		{
			if (model != null)
			{
				model.ChangeCaption += OnChangeCaption;
				model.PropertyChanged += OnLibraryModelPropertyChanged;
				if (model.Columns != null)
				{
					model.Columns.CollectionChanged += OnLibraryModelColumnsChanged;
				}
				_selectionModel = model.SelectionModel;

				if ((ItemModel != null) && (_selectionModel != null) && (_selectionModel.ActiveItem == ItemModel.RecordId))
				{
					FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
				}

				OnLibraryModelChanged();
			}
		}

		private void ReleaseLibraryModelHandlers(IMediaLibraryModel model)
		{
			if (model != null)
			{
				model.ChangeCaption -= OnChangeCaption;
				model.PropertyChanged -= OnLibraryModelPropertyChanged;
				if (model.Columns != null)
				{
					model.Columns.CollectionChanged -= OnLibraryModelColumnsChanged;
				}
				_selectionModel = null;
			}
		}

		protected virtual void OnItemCurrentStateChanged(bool isCurrentChanged, bool activeChanged)
      {
			// Focus follows only changes of the active state, and only while the item is the
			// active one.
			if (activeChanged && ItemModel != null && SelectionModel != null && SelectionModel.ActiveItem == ItemModel.RecordId)
			{
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
			}
      }

		protected virtual void UpdateUiFromItemModel(bool forceReload)
		{
      }

		protected virtual void InitFromItemModelOverride()
		{
		}

		protected virtual void StopPreview()
		{
		}

		protected virtual void ChangeCaption()
		{
		}

		/// <summary>
		/// Hover always follows the pointer. CurrentItem changes only when the window position
		/// differs from the last enter, so an enter at the same position, as when items move under
		/// a still pointer, leaves it unchanged.
		/// </summary>
		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
         if (ItemModel != null)
         {
				ItemModel.LibraryModel.HoverRecord = ItemModel.RecordId;
				if(_lastMouseEnterPosition != e.GetPosition(Application.Current.MainWindow))
				{
					SelectionModel.CurrentItem = ItemModel.RecordId;
				}

				_lastMouseEnterPosition = e.GetPosition((Application.Current.MainWindow));
			}
		}

		/// <summary>
		/// Resets the current item to the invalid id and clears HasCurrentItem before clearing
		/// hover.
		/// </summary>
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			if(SelectionModel != null)
			{
				SelectionModel.CurrentItem = DbRecord.InvalidId;
				SelectionModel.HasCurrentItem = false;
			}
			ClearHoverState();
		}
		private void ClearHoverState()
		{
			if (ItemModel != null)
			{
				ItemModel.LibraryModel.HoverRecord = DbRecord.InvalidId;
			}
		}
		/// <summary>
		/// Nothing is added when no item model is installed; the builder instance is not kept.
		/// </summary>
		internal void FillActionMenu(MenuBase actionMenu)
		{
         if (ItemModel != null)
         {
            new ActionMenuBuilder(actionMenu, ItemModel.LibraryModel,  ItemModel.RecordId);
         }
		}

		/// <summary>
		/// Cancels the pending single-click tap and queues ExecItem on the dispatcher instead of
		/// running it inside the input handler; marking the event handled stops it from bubbling
		/// further.
		/// </summary>
		protected virtual void OnDoubleClick(object sender, MouseButtonEventArgs e)
		{
			KillTapItemDelayed();
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) ExecItem);
			e.Handled = true;
		}

      /// <summary>
      /// Example with a double-click time of 500 ms: a single click starts the timer and taps at
      /// 500 ms. In a double click, the second mouse-up is ignored because the timer is running,
      /// OnDoubleClick clears _triggerTap, and the tick at 500 ms only stops the timer.
      /// </summary>
      private void OnMouseUp(object sender, MouseButtonEventArgs e)
      {
         if (!_triggerTapTimerRunning)
         {
            TriggerTapItemDelayed();
         }
      }

      private void TriggerTapItemDelayed()
      {
         _triggerTap = true;
         // This DispatcherTimer constructor starts the timer immediately; the instance is not
         // stored and is stopped from inside its own tick.
         DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime), DispatcherPriority.Normal, TriggerTapItem, Dispatcher);
			_triggerTapTimerRunning = true;
      }

      private void TriggerTapItem(object sender, EventArgs e)
      {
         // The tick disables the timer, so each click produces at most one tick.
         DispatcherTimer timer = sender as DispatcherTimer;
         timer.IsEnabled = false;
			_triggerTapTimerRunning=false;
         if (_triggerTap)
         {
            TapItem();
         }
      }

      private void KillTapItemDelayed()
      {
         _triggerTap = false;
      }

      /// <summary>
      /// Return executes the item at once and Space taps it at once, with none of the delay used
      /// for mouse clicks.
      /// </summary>
      private void OnKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Return)
         {
            ExecItem();
         }

         if (e.Key == Key.Space)
         {
				TapItem();
         }
      }

      /// <summary>
      /// If the asset database query interface is available and the record is a purchase-music item
      /// that has not been purchased, execution stops without notifying the library; without that
      /// interface, the item executes unchecked.
      /// </summary>
      private void ExecItem()
      {
         IAssetDbQuery assetDb = PublicInterface.Get<IAssetDbQuery>();
         if (assetDb != null)
         {
            IDbObject dbObject = assetDb.GetDbObject(ItemModel.RecordId);
            PurchaseMusicItem pmItem = PurchaseMusicItem.Create(dbObject);
            if (pmItem != null && !pmItem.IsPurchaseMusicPurchased())
            {
               
               return;
            }
         }

         ItemModel.LibraryModel.TriggerBrowserItemExecute(ItemModel.RecordId);
      }

      private void TapItem()
		{
         if (ItemModel != null)
         {
            ItemModel.LibraryModel.TriggerBrowserItemTapped(ItemModel.RecordId);
         }			
		}

		protected virtual void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnLibraryModelColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
      }

      protected virtual void OnItemSelectionStateChanged()
      {
      }

      public virtual void PreviewItem(bool enableInPlacePlay, bool fullScreen)
      {
      }

      /// <summary>
      /// The initial mode comes from IsPlayable and inPlacePlay. For example, a playable item with
      /// inPlacePlay false starts as Background. The bubbling ItemPlay event then lets ancestors
      /// replace that value before it is returned.
      /// </summary>
      protected BrowserItemPlayMode GetPlayModeForItem(IBrowserItemModel itemModel, bool inPlacePlay)
      {
	      var mode = BrowserItemPlayMode.None;
			if (!ItemModel.IsPlayable)
				mode = BrowserItemPlayMode.InPlaceNotSupported;
			else if (inPlacePlay)
				mode = BrowserItemPlayMode.InPlace;
			else
				mode = BrowserItemPlayMode.Background;


			var arg = new BrowserItemPlayRoutedEventArgs(ItemPlayEvent);
			arg.Mode = mode;
			arg.DbObject = itemModel.LibraryModel.GetDbObject(itemModel.RecordId);
         RaiseEvent(arg);
			mode = arg.Mode;
			return mode;
      }

      /// <summary>
      /// Only Background and InPlaceNotSupported open the info player window, attached to the
      /// nearest parent Window; fullScreen selects the full-screen player mode.
      /// </summary>
      protected void OpenPlayerWindowWithItem(IBrowserItemModel itemModel, BrowserItemPlayMode playMode, bool fullScreen)
      {
         DebugLog.Traceln(650u, 0, "OpenPlayerWindowWithItem started. fullScreen: {0}", fullScreen);
         if (playMode == BrowserItemPlayMode.Background || playMode == BrowserItemPlayMode.InPlaceNotSupported)
         {
            DebugLog.Traceln(650u, 0, "playMode is {0}", playMode);
            var parent = VisualTree.FindAssignableParent<Window>(this);
            InfoPlayerWindow.EnsureVisible(itemModel.LibraryModel, fullScreen ? InfoPlayerMode.InfoAndPlayerAsFullScreenPlayer : InfoPlayerMode.InfoAndPlayerAsPlayer, parent);
         }
      }
      
      /// <summary>
      /// With no BrowserListBox parent, dragging is allowed by default; subclasses can further
      /// limit it by the pointer position.
      /// </summary>
      internal void OnCanDrag(object sender, CanDragEventArgs e)
		{
			var listBox = this.FindParent<BrowserListBox>();
			bool supportsSafeDrag = true;
			if (listBox != null)
			{
				supportsSafeDrag = listBox.SupportDragAndDrop;
			}

			e.CanDrag = supportsSafeDrag && CanDragFromMousePosition(Mouse.GetPosition(this));
		}

		protected virtual bool CanDragFromMousePosition(Point mousePos)
		{
			return true;
		}

		/// <summary>
		/// Offers both this item's object and the library's sorted selection, so a target can use
		/// either the single item or the whole selection.
		/// </summary>
		private IDataObject CreateDataObjectForCopyOperation(BrowserItemControlBase elem)
		{
			DataObject data = new DataObject();
			data.SetDataNonSerialized(DragDropFormats.DbObject, elem.ItemModel.LibraryModel.GetDbObject(elem.ItemModel.RecordId));
			data.SetDataNonSerialized(DragDropFormats.DbObjectList, elem.ItemModel.LibraryModel.SelectedDbObjectsSorted);
			
			return data;
		}
		
		/// <summary>
		/// In the scenes view only copying is allowed. A subclass may supply its own feedback
		/// control and offset, and the default feedback is used otherwise. The mouse event is
		/// marked handled even when there is no DataContext.
		/// </summary>
		private void OnBeginDrag(object sender, DraggingEventArgs e)
      {
			var itemElement = sender as BrowserItemControlBase;
         if (itemElement.DataContext != null)
         {
				if (itemElement.ItemModel.LibraryModel.IsScenesViewActive)
				{
					e.AllowedEffects = DragDropEffects.Copy;
				}
				else
				{
					e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
				}

				Point? offsetCache;
				offsetCache = null;

				var dragFeedbackControl = CreateCustomFeedbackControl(ref offsetCache);
				if (dragFeedbackControl == null)
					dragFeedbackControl = new DragFeedbackControl(itemElement, false);

				if (offsetCache != null)
					e.DragFeedbackOffset = (Point) offsetCache;

				e.DragFeedback = dragFeedbackControl;

				e.DataObject = CreateDataObjectForCopyOperation(itemElement);
				itemElement.ItemModel.LibraryModel.OnDragStarted(itemElement.ItemModel.RecordId);
			}

			e.MouseEventArgs.Handled = true;
		}

		protected virtual DragFeedbackControl CreateCustomFeedbackControl(ref Point? offset)
		{
			return null;
		}

		/// <summary>
		/// Only tag lists are accepted, and only as a copy; every other format is refused.
		/// </summary>
		internal void OnCanDrop(object sender, DropEventArgs e)
		{
			IDataObject data = e.DragEventArgs.Data;
			if (data.GetDataPresent(DragDropFormats.TagList))
			{
				e.DragEventArgs.Effects = DragDropEffects.Copy;
			}
			else
			{
				e.DragEventArgs.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// If this item is not selected, it becomes the selected item before the tags are added; if
		/// it is already selected, the existing selection is kept and all of it receives the tags.
		/// </summary>
		internal void OnDropped(object sender, DropEventArgs e)
		{
			IDataObject data = e.DragEventArgs.Data;
			var tagList = data.GetData(DragDropFormats.TagList) as TagList;
			if (tagList.Tags != null)
			{
            if (ItemModel != null)
				{
					if (!_selectionModel.IsSelected(ItemModel.RecordId))
					{
						_selectionModel.SetSelectedItem(ItemModel.RecordId);
					}

					ItemModel.LibraryModel.AddTagsToSelectedItems(tagList.SystemTagClassId, tagList.Tags);
            }
			}
		}
	}
}
