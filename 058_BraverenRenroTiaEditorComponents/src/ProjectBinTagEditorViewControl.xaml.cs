/*
 * A WPF control that shows a tree of tags. Users can apply tags to dragged or pasted database
 * objects, move tags within the tree, delete or rename a tag, and switch the filter modes.
 * Data-context changes are pushed into the "model" and "control" data providers in the control's
 * resources. OnLoaded, guarded by _isLoaded, wires the tree's drag-and-drop events, clipboard
 * paste and a selection adorner over the model's FilterSelectionModel, and OnUnloaded undoes that
 * wiring. _selectedTag is the shared state: it is refreshed from the selection model before paste,
 * drop, delete and rename, and mirrored into JalreVia.ProjectBinSelectTag. Drops and pastes both
 * go through PasteData, which sends DbObjectList data to tagging and any other data to tag moving.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// The tag view panel implementation.
	/// </summary>
	public partial class ProjectBinTagEditorViewControl : UserControl, ISelectionInfo<TagSelectCheckBox, Tag>
	{
		#region Static construction

		/// <summary>
		/// Static constructor
		/// </summary>
		static ProjectBinTagEditorViewControl()
		{
			// Register for dependency window data context changes
			DataContextProperty.OverrideMetadata(typeof(ProjectBinTagEditorViewControl), new FrameworkPropertyMetadata(OnDataContextChanged));
		}
		#endregion Static construction

		#region Constants

		/// <summary>
		/// Format key for the List&lt;Tag&gt; that OnTagListBeginDrag stores non-serialized on the
		/// drag data. OnTagSelfCanDrop and OnTagSelfDropped read it back to get the Tag objects
		/// themselves.
		/// </summary>
		private readonly string _tagObjectListDataFormat = "TagObjectList";

		#endregion Constants

		#region Private members

		/// <summary>
		/// The selection adorner that takes care of view selection features.
		/// </summary>
		private SelectionAdorner<TagSelectCheckBox, Tag> _selectionAdorner;
		/// <summary>
		/// Created in InitCommands and exposed through StartRenameTag. It can execute only when
		/// TagCommandsCanExec allows it.
		/// </summary>
		private ModelCommand _startRenameTagCmd;
		/// <summary>
		/// Exposed through DeleteTag. It has no can-execute delegate, so it is always enabled.
		/// </summary>
		private ModelCommand _deleteTagCmd;
		/// <summary>
		/// Fetched from PublicInterface in the constructor. It is used only to listen for the
		/// "RemoveSelectedTag" indication.
		/// </summary>
		private IAssetMessageTransceiver _messageTransceiver;

		private ProjectBinTagEditorView _view;
		/// <summary>
		/// WPF can raise Loaded more than once. This flag keeps the handlers from being attached
		/// twice, and OnUnloaded clears it so the next load wires them again.
		/// </summary>
		private bool _isLoaded = false;
		private ClipboardManager _clipboardManager;
		private TagSelectCheckBox _currentTagBox;

		/// <summary>
		/// Tag entity used in the last drop operation to provide feedback.
		/// This reference will become null right before setting IsDropHighlighted to false for this tag.
		/// </summary>
		private Tag _lastDropCandidate = null;
	
		/// <summary>
		/// Selected tag for move and delete operations.
		/// </summary>
		private Tag _selectedTag = null;
		#endregion Private members
		#region Public members

		/// <summary>
		/// DeleteTagExec reads its Config for the confirmation text and caption, so the view must
		/// be set before a tag with tagged items is deleted.
		/// </summary>
		public ProjectBinTagEditorView View
		{
			get
			{
				return _view;
			}
			set
			{
				_view = value;
			}
		}

		#endregion Public members

		#region Construction and destruction

		/// <summary>
		/// Constructor
		/// </summary>
		public ProjectBinTagEditorViewControl()
		{
			// InitCommands calls FindResource, so the XAML resources must already be loaded by
			// InitializeComponent.
			InitializeComponent();
			InitCommands();

			// Add support for clipboard commands
			_clipboardManager = new ClipboardManager(this, ClipboardManager.Activation.Private);
			_messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
			// If no transceiver is registered, the control simply never reacts to external
			// "RemoveSelectedTag" messages.
			if (_messageTransceiver != null)
			{
				_messageTransceiver.MessageActivity += OnMessageReceiveActivity;
			}
		}

		/// <summary>
		/// Handle event that triggered when receive a message.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event Args.</param>
		private void OnMessageReceiveActivity(object sender, AssetMessageActivityEventArgs e)
		{
			// Only this one indication is acted on. It clears the local selected tag and the
			// global label but leaves the selection model itself unchanged.
			if ((e.MessageType == AssetMessageType.Indication) && (e.Description == "RemoveSelectedTag"))
			{
				_selectedTag = null;
				JalreVia.ProjectBinSelectTag = string.Empty;
			}
		}

		/// <summary>
		/// Binds ViewCommands to ModelCommands and initializes the
		/// CanExe/Executed handlers of the selection and filter manipulation commands.
		/// </summary>
		private void InitCommands()
		{

			// Initialize selection commands
			_deleteTagCmd = new ModelCommand(DeleteTagExec);
			_startRenameTagCmd = new ModelCommand(StartRenameTagExec, TagCommandsCanExec);

			// Bind ViewCommands to ModelCommands
			ViewCommandList tagTreeEditorViewCommands = FindResource("tagTreeEditorViewCommands") as ViewCommandList;
			// Only the two named view commands are bound to this control's model commands. Other
			// entries in the list keep whatever command they had.
			foreach (ViewCommand viewCommand in tagTreeEditorViewCommands)
			{
				if (viewCommand.Name == "CollectionEditorView.DeleteCollection")
				{
					viewCommand.Command = _deleteTagCmd;
				}
				else if (viewCommand.Name == "CollectionEditorView.RenameCollection")
				{
					viewCommand.Command = _startRenameTagCmd;
				}
			}

		}

		#endregion Construction and destruction

		#region Static property binding

		/// <summary>
		/// Callback for dependency window data context changed
		/// </summary>
		/// <param name="d">Dependecy window</param>
		/// <param name="e">Event args</param>
		private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The static callback from OverrideMetadata runs for each DataContext change, so the
			// new value has to be pushed into the resource providers by hand.
			ProjectBinTagEditorViewControl tagTreeEditorViewControl = d as ProjectBinTagEditorViewControl;

			BraverenObjectDataProvider modelDataProvider = tagTreeEditorViewControl.Resources["model"] as BraverenObjectDataProvider;
			modelDataProvider.ObjectInstance = e.NewValue;
			// Refresh makes bindings on the "model" provider re-read the new data context.
			modelDataProvider.Refresh();

			BraverenObjectDataProvider controlDataProvider = tagTreeEditorViewControl.Resources["control"] as BraverenObjectDataProvider;
			// The "control" provider always points at this instance, so XAML can bind to its
			// commands, such as DeleteTag and StartRenameTag.
			controlDataProvider.ObjectInstance = tagTreeEditorViewControl;
			controlDataProvider.Refresh();
		}


		#endregion Static property binding

		#region Exsposing user interface

		/// <summary>
		/// Return the user control
		/// </summary>
		/// <returns>System.Windows.Controls.UserControl - Tag Tree Editor View Control class</returns>
		public UserControl GetUserControl()
		{
			return this;
		}

		#endregion Exsposing user interface

		#region Handling WPF events

		/// <summary>
		/// Called upon loading of the window
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		public void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded)
				return;
			// The flag is set before wiring, so a re-entrant Loaded during setup also returns
			// early.
			_isLoaded = true;


			// We accept folder, asset or collection drag and drop
			treeView.AllowDragFlags = DragFlags.AssetList | DragFlags.AssetPathList | DragFlags.CollectionList;
			// SelectionTag is added on top of the asset, path and collection flags.
			treeView.AllowDragFlags |= DragFlags.SelectionTag;

			// Drops onto a tag or onto the root
			treeView.AllowDropFlags = DropFlags.Copy | DropFlags.MakeRoot;

			// For drop feedback
			treeView.Dropped += OnDropped;
			treeView.CanDrop += OnCanDrop;
			treeView.DragLeave += OnDragLeave;
			// The Activated and Paste handlers are added here rather than in the constructor, so
			// OnUnloaded can remove them symmetrically.
			_clipboardManager.Activated += OnClipboardActivated;

			// Copy & Paste
			_clipboardManager.Paste += OnPaste;

			// Retrieve the model, in order to access the tag and filter section
			TagEditorModel tagTreeEditorModel = this.DataContext as TagEditorModel;
			// The model receives this control's Dispatcher on every load.
			tagTreeEditorModel.UiDispatcher = Dispatcher;

			// Initialize selection model with the filter tag section's selection model
			// and hook up an event handler for changes in selection
			SelectionModel<Tag> selection = tagTreeEditorModel.FilterSelectionModel;
			// Without a selection model, no adorner is created and selection changes are not
			// tracked. _selectedTag then stays null unless UpdateselectedTag finds a selection
			// later.
			if (null != selection)
			{
				// Create and attach selection adorner
				_selectionAdorner = new SelectionAdorner<TagSelectCheckBox, Tag>(treeView, this, selection);
				// set selection adorner properties
				_selectionAdorner.IsLassoEnabled = false;
				_selectionAdorner.CanClearSingleSelection = false;
				// Toggle mode, with lasso and navigation turned off, limits selection to clicking
				// individual check boxes. GetItemsInRange still serves range requests.
				_selectionAdorner.ManualSelectionMode = SelectionAdornerSelectionMode.Toggle;
				_selectionAdorner.IsNavigationEnabled = false;

				selection.SelectionChanged += OnTagSelectionChanged;
				// An initial sync picks up any selection that existed before the first
				// SelectionChanged event.
				UpdateSelectedTagFromSelectionModel(selection);
			}
		}

		/// <summary>
		/// Called upon unloading of the window.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Clearing the flag lets the next Loaded run the full wiring again.
			_isLoaded = false;

			if (null != _selectionAdorner)
			{
				// The adorner is detached and released, and the next OnLoaded builds a fresh one.
				_selectionAdorner.Detach();
				_selectionAdorner = null;
			}

			TagEditorModel tagTreeEditorModel = this.DataContext as TagEditorModel;
			// The same FilterSelectionModel instance must still be on the data context here, or
			// the earlier subscription cannot be removed.
			SelectionModel<Tag> selection = tagTreeEditorModel.FilterSelectionModel;
			if (null != selection)
			{
				selection.SelectionChanged -= OnTagSelectionChanged;
			}

			// Copy & Paste
			_clipboardManager.Paste -= OnPaste;
			_clipboardManager.Activated -= OnClipboardActivated;

			treeView.Dropped -= OnDropped;
			treeView.CanDrop -= OnCanDrop;
			treeView.DragLeave -= OnDragLeave;
		}

		/// <summary>
		/// Called when the tag is asked to be dragged.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void OnTagListCanDrag(object sender, CanDragEventArgs e)
		{
			TagEditorModel tagTreeEditorModel = this.DataContext as TagEditorModel;
			// Dragging is allowed only when the data context is a TagEditorModel whose
			// CanBinTaggingDrag feature is enabled. The feature is looked up by the enum member's
			// name string.
			e.CanDrag = (tagTreeEditorModel != null) ? tagTreeEditorModel.IsFeatureEnabled[PixieFeatureenum.CanBinTaggingDrag.ToString()] : false;
		}

		/// <summary>
		/// Called when we start dragging a tag
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void OnTagListBeginDrag(object sender, DraggingEventArgs e)
		{
			ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;
			TreeViewItem item = e.RelatedSource as TreeViewItem;
			// Drags that do not start on a TreeViewItem bound to a Tag are ignored and add no
			// data.
			if (item == null)
				return;

			Tag tag = item.Header as Tag;
			if (tag == null)
				return;

			// Update drag drop effects (allow Copy)
			e.AllowedEffects |= DragDropEffects.Copy;

			// Add data to data object, if needed
			if (e.DataObject == null)
				e.DataObject = new DataObject();

            // Add tag list (single) to data object
            var tagNames = new List<string>();
			// The drag data carries the tag in two forms. The serializable TagList holds only the
			// label and the model's SystemTagClassId. The non-serialized list holds the Tag
			// object, which drops inside this tree use.
			tagNames.Add(tag.Label);
			var tagList = new Braveren.RenroTia.Api.TagList();
			tagList.Tags = tagNames;
            tagList.SystemTagClassId = taggingModel.SystemTagClassId;
			DataObjectHelper.SetData(e.DataObject, DragDropFormats.TagList, tagList);

			// Add object reference
			var objList = new List<Tag>();
			objList.Add(tag);
			DataObjectHelper.SetDataNonSerialized(e.DataObject, _tagObjectListDataFormat, objList);
        }

		private void OnDropped(object sender, DropEventArgs e)
		{
            // _selectedTag is refreshed first because it becomes the tag that non-copy drops
            // replace.
            UpdateselectedTag();
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
			Tag targetTag = item != null ? item.Header as Tag : null;
            // A Copy effect only adds the target tag. Any other effect also replaces the selected
            // tag. Example: tag A is selected and objects are dropped on tag B without Ctrl,
            // giving a Move effect. The objects get B, and A is replaced by B on them.
            if ( e.DragEventArgs.Effects == DragDropEffects.Copy )
            {
                PasteData(e.DragEventArgs.Data, targetTag, null, e.DropFlags);
            }
            else
            {
                PasteData(e.DragEventArgs.Data, targetTag, _selectedTag, e.DropFlags);
            }            
            // The hover highlight is removed whether or not the paste succeeded.
            ClearDropFeedback();
		}

		private void OnClipboardActivated(object sender, ClipboardEventArgs e)
		{
			ClipboardManager clipboardManager = sender as ClipboardManager;
			// Paste is offered only for DbObjectList data. Tag drag data on the clipboard cannot
			// be pasted.
			clipboardManager.CanPaste = e.DataObject.GetDataPresent(DragDropFormats.DbObjectList);
		}

        private void UpdateselectedTag()
		{
			TagEditorModel tagTreeEditorModel = this.DataContext as TagEditorModel;
			if (tagTreeEditorModel != null)
			{
				SelectionModel<Tag> selection = tagTreeEditorModel.FilterSelectionModel;
				// Only the first selected item is used. With a multi-selection, the other items
				// are ignored here.
				if (selection != null && selection.SelectedItems != null && selection.SelectedItems.Count > 0)
				{
					_selectedTag = selection.SelectedItems[0];
					return;
				}
			}
			_selectedTag = null;
		}

		private void OnPaste(object sender, ClipboardEventArgs e)
		{
            UpdateselectedTag();
			// Pasting with nothing selected does nothing. A paste is always a copy onto the
			// selected tag, so no tag is replaced.
			if (_selectedTag != null)
				PasteData(e.DataObject, _selectedTag, null, DropFlags.Copy);
		}

		/// <summary>
		/// Public entry point with the same rules as the clipboard handler. A null data object is
		/// ignored.
		/// </summary>
		public void OnPaste(IDataObject dataObject)
        {
            UpdateselectedTag();
            if (dataObject != null)
            {
                if (_selectedTag != null)
                {
                    PasteData(dataObject, _selectedTag, null, DropFlags.Copy);
                }
            }
        }

        private void PasteData(IDataObject dataObject, Tag tag, Tag replacedTag, DropFlags dropFlags)
		{
			// Anything that is not a DbObjectList is treated as a tag move, including drops that
			// carry no tag list.
			if (dataObject.GetDataPresent(DragDropFormats.DbObjectList))
			{
                OnDbObjectsDropped(dataObject, tag, replacedTag);
            }
			else
            {
                OnTagSelfDropped(dataObject, tag, dropFlags);
            }
        }

        /// <summary>
        /// Tag DbObjects as asked.
        /// </summary>
        /// <param name="dataObject">Dragged data.</param>
        /// <param name="tag">Tag to apply.</param>
        /// <param name="tagToRemove">Tag to replace, if any.</param>
        private void OnDbObjectsDropped(IDataObject dataObject, Tag tag, Tag tagToRemove)
        {
            IList<IDbObject> records = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
            ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;

            // With a target tag, only that label is applied. With no target, every tag currently
            // selected in the filter section is applied to the records.
            if (tag != null)
            {
                taggingModel.ApplyTagToDbObjects(taggingModel.SystemTagClassId, tag.Label, records);
            }
            else
            {
                // no target tag, add all selected tags
                foreach (Tag selectedTag in taggingModel.FilterSelectionModel.SelectedItems)
                {
                    taggingModel.ApplyTagToDbObjects(taggingModel.SystemTagClassId, selectedTag.Label, records);
                }
            }

            // The replacement runs only when the selected tag differs from the target. Dropping
            // onto the already selected tag just re-applies it.
            if (tagToRemove != null && tagToRemove.Label != tag.Label)
            {
                taggingModel.ReplaceTagOnDbObjects(taggingModel.SystemTagClassId, tagToRemove.Label, tag.Label, records);
            }
        }

        /// <summary>
        /// Moves the dragged tags.
        /// </summary>
        /// <param name="dataObject">The drag data object.</param>
        /// <param name="targetTag">Target tag where the tags should be moved.</param>
        private void OnTagSelfDropped(IDataObject dataObject, Tag targetTag, DropFlags dropFlags)
		{
			List<Tag> movedTags = DataObjectHelper.GetData(dataObject, _tagObjectListDataFormat) as List<Tag>;
			// Moves need a target item. Root moves also arrive with the hovered tag and become
			// root moves below.
			if (targetTag == null)
				return;

            // remove moved tags that can't be moved to the target tag
            for (int i = 0; i < movedTags.Count; i++)
            {
                Tag movedTag = movedTags[i];
                foreach (Tag child in targetTag.Children)
                {
                    if (movedTag.Name == child.Name)
                    {
                        Point mousePos = Mouse.GetPosition(null);
                        // The dialog is placed slightly up and to the left of the cursor, using
                        // the cursor position relative to the window.
                        mousePos.Offset(-10, -60);
                        if (LibraryProjectBinsConnector.CreateMergeConfirmationProjectBinDialog(
                                child.Name, Screen.PointToNormalizedScreen(this, mousePos)))
                        {
                            break;
                        }
                        else
                        {
                            movedTags.Remove(movedTag);
                            i--;
                            break;
                        }
                    }
                }
            }              
            
            // MakeRoot comes from OnTagSelfCanDrop when the first top-level item is hovered. A
            // null target then tells MoveTags to move to the root.
            if (dropFlags == DropFlags.MakeRoot)
            {
                // to be set as root inside MoveTags()
                targetTag = null;
            }

            ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;
			// The list may be empty if every merge was declined, and it is still passed to
			// MoveTags.
			taggingModel.MoveTags(movedTags, targetTag);
		}

		private void OnDragLeave(object sender, DragEventArgs e)
		{
			// Leaving the tree drops the hover highlight even when no drop happens.
			ClearDropFeedback();
		}

		private void OnTagSelectionChanged(object sender, EventArgs e)
		{
			SelectionModel<Tag> selModel = sender as SelectionModel<Tag>;
			UpdateSelectedTagFromSelectionModel(selModel);
		}
		private void UpdateSelectedTagFromSelectionModel(SelectionModel<Tag> selModel)
		{
			// Detect last selection for move mechanism
			if (selModel.SelectedItems.Count > 0)
			{
				_selectedTag = selModel.SelectedItems[0];
				// The label of the first selected tag is published globally, and it is cleared to
				// empty when nothing is selected.
				JalreVia.ProjectBinSelectTag = _selectedTag.Label;
			}
			else
			{
				_selectedTag = null;
				JalreVia.ProjectBinSelectTag = string.Empty;
			}
		}

		private void ClearDropFeedback()
		{
			// Only the most recent candidate is unhighlighted. Tags hovered earlier were already
			// handled when the can-drop handlers reassigned the field.
			if (_lastDropCandidate != null)
				_lastDropCandidate.IsDropHighlighted = false;
		}

        /// <summary>
        /// Called when we receive drag over notification Raised by the treeView
        /// instance during drag hover/move events.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnCanDrop(object sender, DropEventArgs e)
        {
            // Uses the same routing as PasteData, so the drag feedback matches what a drop would
            // actually do.
            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                OnDbObjectCanDrop(sender, e);
            }
            else
            {
                OnTagSelfCanDrop(sender, e);
            }
        }

        /// <summary>
        /// Returns false when there is no DbObjectList. Otherwise each record with a non-null
        /// Record must have an AssetType between Video and Clip, inclusive, or equal the registry
        /// id of "MultiCameraProject". Records with no Record are skipped, so an empty list passes.
        /// </summary>
        private bool CheckRecordAssetType(IDataObject dataObject)
        {   
            IList<IDbObject> records = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (records == null)
            {
                return false;
            }
            var registry = PublicInterface.Get<IAssetTypeRegistry>();
            foreach (IDbObject record in records)
            {
                if (record.Record != null)
                {
                    if (record.Record.AssetType < (uint)AssetTypeEnum.Video || record.Record.AssetType > (uint)AssetTypeEnum.Clip)
                    {
                        if(record.Record.AssetType != registry.GetTypeIdByName("MultiCameraProject"))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

		private void OnDbObjectCanDrop(object sender, DropEventArgs e)
		{
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
            bool can = false;

            // Only Copy-flag drops onto a tree item are accepted. MakeRoot drops and drops on
            // empty space are refused for database objects.
            if (e.DropFlags != DropFlags.Copy)
            {
                can = false;
            }
            else if (item != null && e.DragEventArgs != null && e.DragEventArgs.Data != null && CheckRecordAssetType(e.DragEventArgs.Data))
            {
                can = true;
            }

            if (can == false)
            {
                // The effect, drop flags and feedback flags are all cleared together, so the tree
                // shows no drop target and OnDropped is not reached.
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
                return;
            }

            Tag tag = item.Header as Tag;
			if (tag != null)
			{
				// The highlight stays until ClearDropFeedback runs on drop or drag leave.
				tag.IsDropHighlighted = true;
				_lastDropCandidate = tag;
			}

			// If the source allows exactly Copy or exactly Move, that effect is used. For other
			// combinations, Ctrl selects Copy and otherwise Move is used. Example: Copy|Move
			// allowed with Ctrl up gives Move, so OnDropped replaces the selected tag.
			if (e.DragEventArgs.AllowedEffects == DragDropEffects.Copy ||
				e.DragEventArgs.AllowedEffects == DragDropEffects.Move)
			{
				e.DragEventArgs.Effects = e.DragEventArgs.AllowedEffects;
			}
			else
			{
				if ((e.DragEventArgs.KeyStates & DragDropKeyStates.ControlKey) != DragDropKeyStates.None)
				{
					e.DragEventArgs.Effects = DragDropEffects.Copy;
				}
				else
				{
					e.DragEventArgs.Effects = DragDropEffects.Move;
				}
			}
        }

        private void OnTagSelfCanDrop(object sender, DropEventArgs e)
        {
			List<Tag> movedTags = DataObjectHelper.GetData(e.DragEventArgs.Data, _tagObjectListDataFormat) as List<Tag>;
            ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;
			
            bool canDrop = false;
            Tag tag = null;
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
            if (item != null)
            {
                tag = item.Header as Tag;
            }
            bool canMoveToRoot = false;
            // A root move is accepted only while hovering the item whose Label equals the FullPath
            // of the tree's first top-level child. The query then uses a null target, which means
            // the root.
            if (e.DropFlags == DropFlags.MakeRoot && tag != null && tag.Label == taggingModel.TagTree.Children[0].FullPath)
            {
                canMoveToRoot = true;
            }

            // The model decides whether the tags can move under the hovered tag, or to the root
            // for a root move. A null hovered tag is passed through as is.
            if (taggingModel.QueryMoveTags(movedTags, canMoveToRoot ? null : tag))
			{
                canDrop = true;
			}
				
			if (tag != null)
			{
				// The highlight follows the model's answer, so an invalid target is explicitly
				// unhighlighted.
				tag.IsDropHighlighted = canDrop;
				_lastDropCandidate = tag;
			}

            if (!canDrop)
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
                return;
            }

			// Non-root moves are rewritten to Copy so that OnTagSelfDropped treats the target as
			// the new parent. Root moves keep MakeRoot and drop the item highlight, because the
			// item is not the destination.
			if(!canMoveToRoot)
			{
				e.DropFlags = DropFlags.Copy;
				e.FeedbackDropFlags = DropFlags.Copy;
			}
			else if (tag != null)
			{
				tag.IsDropHighlighted = false;
			}
             
            // Tag moves always report Move. OnDropped then passes _selectedTag, which
            // OnTagSelfDropped ignores.
            e.DragEventArgs.Effects = DragDropEffects.Move;
        }
		
		
		public void OnNotTaggedClicked(object sender, RoutedEventArgs e)
		{
			ToggleNotTaggedFilter();
		}

		private void OnAnyAllTagFilterClicked(object sender, RoutedEventArgs e)
		{
			ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;
			// Flips between And and Or. Any other current value becomes And.
			taggingModel.FilterMode = (taggingModel.FilterMode == TagFilterMode.And ? TagFilterMode.Or : TagFilterMode.And);
		}

		private void ToggleNotTaggedFilter()
		{
			ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;
			// The XOR flips only the NotTagged bit and leaves the other check-mode flags as they
			// are.
			taggingModel.CheckMode ^= TagCheckMode.NotTagged;
		}

		#endregion Handling WPF events

		 #region IEditCollectionView

        public ICommand DeleteTag { get { return _deleteTagCmd; } }

        public ICommand StartRenameTag { get { return _startRenameTagCmd; } }

        #endregion IEditCollectionView

        #region Tag cmds execution handlers

        private void DeleteTagExec(object param)
        {
            Tag tag = GetActiveTag();
            if (tag == null)
            {
                return;
            }

            ProjectBinTagEditorModel taggingModel = this.DataContext as ProjectBinTagEditorModel;

            // Confirmation is asked only when the tag is in use. The count is formatted into the
            // configured message, and anything but OK aborts. Example: 3 tagged items shows the
            // message with 3, while 0 deletes without asking.
            int itemCount = taggingModel.GetTaggedItemCount(tag);
            if (itemCount > 0)
            {
                var result = BraverenMessageBox.Show(Window.GetWindow(this), String.Format(_view.Config.DeleteTagsMessageText, itemCount),
                                                 _view.Config.DeleteTagsMessageCaption, MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            taggingModel.DeleteTag.Execute(tag);

            //Remove all of Filter presets in the filter Tag Section.
            TagEditorModel tagTreeEditorModel = this.DataContext as TagEditorModel;
            if (tagTreeEditorModel != null)
            {
                MediaLibraryModel libraryModel = tagTreeEditorModel.LibraryModel as MediaLibraryModel;
                if (libraryModel != null)
                {
                    // Filter presets are removed by the deleted tag's label; the global selected
                    // label is cleared afterwards.
                    libraryModel.DeleteAllViewFilterPresetFromSelection(tag.Label);
                }
            }
            // The global selected label is cleared after any completed delete, even without a
            // MediaLibraryModel.
            JalreVia.ProjectBinSelectTag = string.Empty;
        }

        private bool TagCommandsCanExec(object param)
        {
            TagEditorModel taggingModel = this.DataContext as TagEditorModel;
            if (taggingModel == null)
                return false;
            // Rename availability uses the same feature lookup pattern as dragging, keyed by
            // CanBinTaggingRename.
            return taggingModel.IsFeatureEnabled[PixieFeatureenum.CanBinTaggingRename.ToString()];
        }

        private Tag GetActiveTag()
        {
            // The selection is re-read so that the commands act on the current first selected tag.
            UpdateselectedTag();
            return _selectedTag;
        }

        private void StartRenameTagExec(object param)
        {
            Tag tag = GetActiveTag();
            if (tag != null)
            { 
                // Renaming only sets IsEditing on the active tag. Nothing else changes here.
                tag.IsEditing = true;
            }
        }

		#endregion Tag cmds execution handlers

		#region ISelectionInfo
		/// <summary>
		/// Works in the model's flat Tags order. The first pass finds which endpoint comes first
		/// and swaps them if needed. The second pass collects from begin through end, inclusive.
		/// Example: Tags [A,B,C,D] with begin D and end B: B is met first, so they swap and the
		/// result is [B,C,D]. If begin is absent, the result is empty.
		/// </summary>
		public IEnumerable<Tag> GetItemsInRange(
			TagSelectCheckBox beginElement, Tag beginItem,
			TagSelectCheckBox endElement, Tag endItem)
		{
			ProjectBinTagEditorModel taggingNamedModel = this.DataContext as ProjectBinTagEditorModel;

            bool endItemFirst = false;
            foreach ( Tag tag in taggingNamedModel.Tags)
            {
                if ( tag == beginItem)
                {
                    break;
                }
                else if ( tag == endItem)
                {
                    endItemFirst = true;
                    break;
                }
            }

            // switch?
            if (endItemFirst == true)
            {
                Tag temp = endItem;
                endItem = beginItem;
                beginItem = temp;
            }

			List<Tag> selection = new List<Tag>();
			// Despite its name, this flag marks being inside the range. It turns true at beginItem
			// and stays true until endItem.
			bool prevItemIsEndItem = false;

            foreach (Tag tag in taggingNamedModel.Tags)
            {
                if (!prevItemIsEndItem && tag == beginItem)
                    prevItemIsEndItem = true;

                if (prevItemIsEndItem)
                {
                    selection.Add(tag);
                    if (tag == endItem)
                        break;
                }
            }
            return selection;
		}

		public IEnumerable<Tag> GetItemsInRect(Rect rect)
		{
			// Returns no items. Lasso selection is disabled in OnLoaded.
			return null;
		}

		public IEnumerable<Tag> GetSelectableItems(TagSelectCheckBox testElement,
			HitTestParameters adornedParam, HitTestParameters hitParam)
		{
			// The selectable item is just the Tag bound to the hit check box.
			return new Tag[] { testElement.DataContext as Tag };
		}

		public IEnumerable<Tag> GetAllItems()
		{
			return null;
		}

		/// <summary>
		/// Only Up and Down are resolved, using WPF focus prediction. Any other point, or a
		/// predicted element that is not a TagSelectCheckBox, returns the origin element and item
		/// unchanged.
		/// </summary>
		public void Navigate(TagSelectCheckBox originElement, Tag originItem,
			SelectionAdornerNavigationPoint nav, object param,
			out TagSelectCheckBox visual, out Tag item)
		{
			DependencyObject dp = null;
			if (nav == SelectionAdornerNavigationPoint.Down)
			{
				dp = originElement.PredictFocus(FocusNavigationDirection.Down);
			}
			else if (nav == SelectionAdornerNavigationPoint.Up)
			{
				dp = originElement.PredictFocus(FocusNavigationDirection.Up);
			}

			TagSelectCheckBox newVisual = dp as TagSelectCheckBox;
			if (newVisual != null)
			{
				visual = newVisual;
                item = newVisual.DataContext as Tag;
				return;
			}
			visual = originElement;
            item = originItem;
		}

		#endregion ISelectionInfo

		#region Custom tagTreeEditorView control event handling
		private void OnTagBoxPreviewRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A sender that is not a TagSelectCheckBox sets the field to null and returns.
			_currentTagBox = sender as TagSelectCheckBox;
			if (_currentTagBox == null)
				return;

			// Don't change selection when right click so it wouldn't undo the selection
			// don't handle event here is to avoid deselect when right click an selected item.
			_currentTagBox.IsEnabled = true;
		}

		private void OnPreviewMouseDown(object sender, RoutedEventArgs e)
		{
			// The private clipboard manager is activated on every mouse press inside the control,
			// during the preview phase before children handle the press.
			_clipboardManager.Activate();
		}

		#endregion // Custom tagTreeEditorView control event handling

		#region Other Methods

		/// <summary>
		/// Moves the focus to the first tag tree item.
		/// </summary>
		public void FocusFirstVisibleTag()
		{
			// Focuses the first TagTreeViewItem found under the tree. If none is realized yet,
			// nothing is focused.
			TagTreeViewItem item = VisualTree.FindAssignableChild<TagTreeViewItem>(treeView);
			if (null != item) item.Focus();
		}
		#endregion Other Methods
	}
}
