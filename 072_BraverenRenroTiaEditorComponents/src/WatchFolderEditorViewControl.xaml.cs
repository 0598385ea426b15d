/*
 * Code-behind for a WPF editor view where the user switches watch-folder monitoring and tooltips
 * on or off, keeps a list of selected folders, and follows a removal run that can be cancelled. On
 * load it subscribes to two model events and sets up the enable button, taking its state either
 * from the model's unsaved edits or from the live "watchfolders" watcher; on unload it
 * unsubscribes. When the model starts removing items, a modal progress window opens on the
 * dispatcher, is updated by the model's progress events, and can cancel the removal. When the
 * model applies changes, the button state is pushed into the watcher and a status message may be
 * sent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
	/// <summary>
	/// Interaction logic for WatchFolderEditorViewControl.xaml
	/// </summary>
	public partial class WatchFolderEditorViewControl
	{
		/// <summary>
		/// Returns null when the DataContext is not an IView or when its Model is not a
		/// WatchFolderEditorModel.
		/// </summary>
		private WatchFolderEditorModel WatchFolderModel
		{
			get
			{
				var viewBase = DataContext as IView;
				if (viewBase == null)
					return null;
				return viewBase.Model as WatchFolderEditorModel;
			}
		}
		
		public WatchFolderEditorViewControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The interface for the setting handler.
		/// </summary>
		private readonly ISettings settings = PublicInterface.Get<ISettings>();

		/// <summary>
		/// Defaults to true when no watcher service or watcher is found. True shows the Enable
		/// label and disables the folder list box.
		/// </summary>
		private bool _isEnableButton = true;

		/// <summary>
		/// Set from the tooltip button's label on each click and then copied into the model.
		/// </summary>
		private bool _isToolTipsEnableButton;
		/// <summary>
		/// Set true by a tooltip click and never reset here; the model carries the flag across
		/// reloads.
		/// </summary>
		private bool _isToolTipsChange;
		/// <summary>
		/// Decides whether InitWatchFolderStatus reads tooltip state from settings or keeps an edit
		/// the model still holds.
		/// </summary>
		private bool _isReadToolTipsDefaultSetting;

		/// <summary>
		/// Assigned only in ShowProgress; OnRemoveProgress writes into it.
		/// </summary>
		private ProgressWindow _progressWindow;

		/// <summary>
		/// With unsaved changes, the model's EnableButtonStatus wins and a pending tooltip edit is
		/// raised again rather than overwritten. Otherwise the watcher's live IsEnable is read and
		/// written back into the model. Example: unsaved changes with IsToolTipsChange true means
		/// settings are not read and ToolTipsEnable keeps its edited value.
		/// </summary>
		private void InitWatchFolderStatus()
		{
			if (WatchFolderModel.HasUnsavedChanges)
			{
				_isEnableButton = WatchFolderModel.EnableButtonStatus;
				if (WatchFolderModel.IsToolTipsChange)
				{
					WatchFolderModel.OnToolTipsPropertyChanged();
					_isReadToolTipsDefaultSetting = false;
				}
				else
				{
					_isReadToolTipsDefaultSetting = true;
				}
			}
			else
			{
				var watcherService = PublicInterface.Get<IAssetWatcherService>();
				if (watcherService != null)
				{
					var watchedFoldersWatcher = watcherService.GetWatcherByName("watchfolders") as IFolderWatcher;
					if (watchedFoldersWatcher != null)
					{
						_isEnableButton = watchedFoldersWatcher.IsEnable;
					}
				}
				WatchFolderModel.EnableButtonStatus = _isEnableButton;
				_isReadToolTipsDefaultSetting = true;
			}
			if (_isEnableButton)
			{
				EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Enable");
				watchFolderListbox.IsEnabled = false;
			}
			else
			{
				EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Disable");
				watchFolderListbox.IsEnabled = true;
			}
			if(_isReadToolTipsDefaultSetting)
				WatchFolderModel.ToolTipsEnable = settings.ReadSettingBool("ToolTipsEnableCategory", "ToolTipsEnableTag", true);
		}



		/// <summary>
		/// The handlers added here are removed in OnUnloaded so the model's events stop holding a
		/// reference to this control.
		/// </summary>
		private void OnLoaded(object sender,RoutedEventArgs e)
		{
			WatchFolderModel.RemoveDbItemsStarting += OnModelRemoveDbItemsStarting;
			WatchFolderModel.ApplyWatchFolder += OnModelApplyWatchFolder;
			InitWatchFolderStatus();
		}

		private void OnUnloaded(object sender,RoutedEventArgs e)
		{
			WatchFolderModel.RemoveDbItemsStarting -= OnModelRemoveDbItemsStarting;
			WatchFolderModel.ApplyWatchFolder -= OnModelApplyWatchFolder;
		}



		private void OnModelRemoveDbItemsStarting(object sender,EventArgs e)
		{
			// BeginInvoke queues ShowProgress on this control's dispatcher and returns at once, so
			// the code raising the event is not held up while the modal dialog runs.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(ShowProgress));
		}

		/// <summary>
		/// Does nothing without the service or the watcher. Disabled sends "WatchedMediaVisible";
		/// enabled with zero folders sends "WatchedMediaCollapsed"; enabled with folders sends
		/// nothing.
		/// </summary>
		private void OnModelApplyWatchFolder(object sender, EventArgs e)
		{
			var watcherService = PublicInterface.Get<IAssetWatcherService>();
			if (watcherService != null)
			{
				var watchedFoldersWatcher =
					watcherService.GetWatcherByName("watchfolders") as IFolderWatcher;
				if (watchedFoldersWatcher != null)
				{
				    watchedFoldersWatcher.IsEnable = _isEnableButton;

					var messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
					if (!_isEnableButton && messageTransceiver != null)
					{
						messageTransceiver.SendMessage(AssetMessageType.StatusMessage, "WatchedMediaVisible");
					}
					else if(WatchFolderModel != null)
					{
						if (WatchFolderModel.Folders.Count == 0 && _isEnableButton && messageTransceiver != null)
						{
							messageTransceiver.SendMessage(AssetMessageType.StatusMessage, "WatchedMediaCollapsed");
						}
					}
				}
			}
		}
		
		
		/**
		 * Show progress window
		 */
		private void ShowProgress()
		{
			// If the removal ended before the queued call ran, no window is shown.
			if(!WatchFolderModel.IsRemoveRunning)
				return;
			//listen for progress messages
			WatchFolderModel.Progress += OnRemoveProgress;
			_progressWindow = new ProgressWindow(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.DeleteProgressCaption"),
																 StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.DeleteProgressDescription"));
			//listen for when user clicks cancel
			_progressWindow.Cancel += OnProgressWindowCancel;
			//show dialog
			_progressWindow.ShowDialog();//does not continue until dialog closed
			// ShowDialog blocks, so both unsubscribes run only after the window has closed.
			_progressWindow.Cancel -= OnProgressWindowCancel;
			WatchFolderModel.Progress -= OnRemoveProgress;
		}

		/**
		 * On Remove progress
		 */
		private void OnRemoveProgress(object sender,WatchFolderEditorProgressEventArgs e)
		{
			//get progress from event instance
			_progressWindow.Progress = e.Progress;
			// Subscribed only while ShowProgress is running.
			_progressWindow.ProgressText = e.ProgressText;
		}
		


		/**
		 * On cancel progress window
		 */
		private void OnProgressWindowCancel(object sender,EventArgs e)
		{
			WatchFolderModel.CancelRemoveDbItems();
		}

		

		/**
		 * On selection changed
		 */
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Mirrors the list box's selection changes into WatchFolderEditorView.SelectedFolders;
			// items that are not UiWatchFolder are ignored.
			foreach (var i in e.RemovedItems)
			{
				var folder = i as UiWatchFolder;
				if (folder != null)
				{
					WatchFolderEditorView.SelectedFolders.Remove(folder);
				}
			}
			foreach (var i in e.AddedItems)
			{
				var folder = i as UiWatchFolder;
				// The Contains check stops a folder being added twice.
				if (folder != null && !WatchFolderEditorView.SelectedFolders.Contains(folder))
				{
					WatchFolderEditorView.SelectedFolders.Add(folder);
				}
			}
		}


		/**
		 * Prompt user to save changes
		 */
		public void AskToSaveChanges()
		{
			//prompt for save
			var title = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.WatchFolders");
			// Only Yes applies the changes; No leaves them pending in the model.
			if (BraverenMessageBox.Show(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.SaveChanges"), title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				//apply changes
				WatchFolderModel.ApplyChanges();
			}
		}

		/**
		 * Show error message
		 */
		public void ShowError()
		{
			//show message
			var title = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.WatchFolders");

			//tell user what went wrong
			if (WatchFolderModel.Status == WatchFolderEditorModel.Error.CantAddFolder)
			{
				// The Cantadd string is used as a format pattern, with ErrorDetail filling its
				// placeholder.
				BraverenMessageBox.Show(String.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Cantadd"), WatchFolderModel.ErrorDetail), title);
			}
			else
			{
				// For any other status, the enum value is appended after the unknown-error text.
				BraverenMessageBox.Show(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Unknownerror") + " " + WatchFolderModel.Status, title);
			}
		}

		private void EnableClicked(object sender, RoutedEventArgs e)
		{
			// The new state comes from the current label text, not from _isEnableButton: a label
			// equal to the translated Enable string switches to Disable and false; any other text
			// switches to Enable and true.
			if (StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Enable").Equals(EnableButton.Content.ToString()))
			{
				EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Disable");
				_isEnableButton = false;
			}
			else
			{
				EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Enable");
				_isEnableButton = true;
			}
			if (WatchFolderModel != null)
			{
				WatchFolderModel.EnableButtonStatus = _isEnableButton;
				// Lets the model recompute its unsaved state after EnableButtonStatus changes.
				WatchFolderModel.CheckIsDirty();
			}
		}

		private void ToolTipsClicked(object sender, RoutedEventArgs e)
		{
			var clickedButton = sender as DependencyObject;
			if (clickedButton == null)
				return;

			// A label equal to the Enable string makes tooltips enabled; this handler never
			// changes the label itself.
			if (StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.ToolTips.Enable").Equals(SwitchToolTipsButton.Content.ToString()))
			{
				_isToolTipsEnableButton = true;
			}
			else
			{
				_isToolTipsEnableButton = false;
			}

			if (WatchFolderModel != null)
			{
				WatchFolderModel.ToolTipsEnable = _isToolTipsEnableButton;
				WatchFolderModel.CheckIsDirty();
				_isToolTipsChange = true;
				// Tells InitWatchFolderStatus on the next load to keep this edit instead of
				// rereading settings.
				WatchFolderModel.IsToolTipsChange = _isToolTipsChange;
			}
		}

	}
}
