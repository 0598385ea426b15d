/*
 * Hosts a tag tree in which users select tags to filter by, rename and delete tags, create tags
 * and sub-tags, drag tags to reorder them, and drop or paste database objects onto tags to tag
 * them. OnLoaded subscribes the tree's drag-and-drop events and the clipboard events and builds a
 * selection adorner over the model's filter selection; OnUnloaded undoes each of these. The first
 * selected tag is cached in _selectedTag and used as the target of paste, rename and delete. Drag
 * payloads carry both a serializable TagList and an in-process list of Tag objects, and the
 * presence of DbObjectList data decides whether a drop or paste is treated as tagging objects or
 * as moving tags.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for HierarchicalTagEditorViewControl.xaml
    /// </summary>
    public partial class HierarchicalTagEditorViewControl : UserControl, ISelectionInfo<TagSelectCheckBox, Tag>
    {
        #region Private Properties

        /// <summary>
        /// Created in OnLoaded only when the model has a filter selection model, and detached and
        /// cleared in OnUnloaded.
        /// </summary>
        private SelectionAdorner<TagSelectCheckBox, Tag> _selectionAdorner = null;

        /// <summary>
        /// Built in InitCommands, placed into the view command list resource, and also exposed
        /// through the public ICommand properties.
        /// </summary>
        private ModelCommand _deleteSelectedTagsCmd;
        private ModelCommand _createTagCmd;
        private ModelCommand _createSubTagCmd;
        private ModelCommand _startRenameTagCmd;
        private ModelCommand _deleteTagCmd;

        /// <summary>
        /// Taken from PublicInterface in the constructor; it may be null, in which case no message
        /// handler is attached.
        /// </summary>
        private IAssetMessageTransceiver _messageTransceiver;
        
        private HierarchicalTagEditorView _view;
        /// <summary>
        /// Makes OnLoaded run its subscriptions once per load; OnUnloaded resets it so the next
        /// Loaded subscribes again.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Data format for the in-process List&lt;Tag&gt; that OnTagListBeginDrag stores and that
        /// OnTagSelfCanDrop and OnTagSelfDropped read back.
        /// </summary>
        private readonly string _tagObjectListDataFormat = "TagObjectList";
        private ClipboardManager _clipboardManager;
        /// <summary>
        /// The tag box last right-clicked; it is the parent that CreateSubTagExec uses, and
        /// CreateSubTagCanExec is false while it is null.
        /// </summary>
        private TagSelectCheckBox _currentTagBox;
        // the tag, we are about to highlight for visual drop feedback
        private Tag _lastDropCandidate;
        /// <summary>
        /// First item of the filter selection, or null; the target of paste, rename and delete and
        /// the tag replaced on a Move drop.
        /// </summary>
        private Tag _selectedTag;

        #endregion

        #region Public Properties

        public HierarchicalTagEditorView View
        {
            get { return _view; }
            set { _view = value; }
        }

        #endregion

        #region DependecyProperties

        /// <summary>
        /// Overrides DataContext metadata for this type so that every DataContext change runs
        /// OnDataContextChanged.
        /// </summary>
        static HierarchicalTagEditorViewControl()
        {
            FrameworkElement.DataContextProperty.OverrideMetadata(
                typeof(HierarchicalTagEditorViewControl),
                new FrameworkPropertyMetadata(
                    new PropertyChangedCallback(OnDataContextChanged)));
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Must run InitializeComponent before InitCommands, because InitCommands looks up the
        /// command list resource defined in XAML.
        /// </summary>
        public HierarchicalTagEditorViewControl()
        {
            InitializeComponent();
            // we cannot define commands in xaml so we do this here
            InitCommands();
            _clipboardManager = new ClipboardManager(this, ClipboardManager.Activation.ActivateOnFocus);
            _messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
            if (_messageTransceiver != null)
            {
                _messageTransceiver.MessageActivity += new EventHandler<AssetMessageActivityEventArgs>(OnMessageReceiveActivity);
            }
        }

        /// <summary>
        /// An Action message described as "RemoveSelectedTag" clears the cached tag, so paste,
        /// rename and single delete do nothing until the selection changes again.
        /// </summary>
        private void OnMessageReceiveActivity(object sender, AssetMessageActivityEventArgs e)
        {
            if (e.MessageType == AssetMessageType.Action)
            {
                if (e.Description == "RemoveSelectedTag")
                {
                    _selectedTag = null;
                }
            }
        }


        /// <summary>
        /// Creates the five commands and binds them to the entries of the tagTreeEditorViewCommands
        /// resource by name; entries with any other name are left as they are. Both delete commands
        /// are created without a can-execute predicate, while create and rename depend on the
        /// AdvancedTaggingEdit feature and sub-tag creation also needs a right-clicked tag box.
        /// </summary>
        private void InitCommands()
        {
            _deleteSelectedTagsCmd = new ModelCommand(DeleteSelectedTagsExec, null);
            _deleteTagCmd = new ModelCommand(DeleteTagExec, null);
            _createTagCmd = new ModelCommand(CreateTagExec, TagCommandsCanExec);
            _createSubTagCmd = new ModelCommand(CreateSubTagExec, CreateSubTagCanExec);
            _startRenameTagCmd = new ModelCommand(StartRenameTagExec, TagCommandsCanExec);

            ViewCommandList commands = this.FindResource("tagTreeEditorViewCommands") as ViewCommandList;

            foreach (ViewCommand command in commands)
            {
                if (command.Name == "CollectionEditorView.DeleteCollection")
                {
                    command.Command = _deleteTagCmd;
                    continue;
                }
                else if (command.Name == "CollectionEditorView.DeleteSelectedCollections")
                {
                    command.Command = _deleteSelectedTagsCmd;
                    continue;
                }
                else if (command.Name == "CollectionEditorView.AddCollection")
                {
                    command.Command = _createTagCmd;
                    continue;
                }
                else if (command.Name == "CollectionEditorView.AddSubCollection")
                {
                    command.Command = _createSubTagCmd;
                    continue;
                }
                else if (command.Name == "CollectionEditorView.RenameCollection")
                {
                    command.Command = _startRenameTagCmd;
                    continue;
                }
            }
        }

        /// <summary>
        /// Points the "model" data provider at the new DataContext and the "control" provider at
        /// the control itself, then refreshes both so that bindings through them are evaluated
        /// again.
        /// </summary>
        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HierarchicalTagEditorViewControl viewControl = d as HierarchicalTagEditorViewControl;
            BraverenObjectDataProvider objectDataProvider = viewControl.Resources["model"] as BraverenObjectDataProvider;
            objectDataProvider.ObjectInstance = e.NewValue;
            objectDataProvider.Refresh();
            objectDataProvider = viewControl.Resources["control"] as BraverenObjectDataProvider;
            objectDataProvider.ObjectInstance = viewControl;
            objectDataProvider.Refresh();
        }

        #endregion

        #region Public Methods

        public UserControl GetUserControl()
        {
            return this;
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is re-parented, so the
        /// _isLoaded guard keeps handlers from being subscribed twice.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            // Tags can be dragged as Move or Copy, and the tree accepts Copy drops (next to the
            // root) and Replace drops (onto a tag).
            treeView.AllowDragFlags = DragFlags.Move | DragFlags.Copy | DragFlags.HoldAndManipulate;
            treeView.AllowDropFlags = DropFlags.Copy | DropFlags.Replace;
            treeView.CanDrag += new CanDragEventHandler(OnTagListCanDrag);
            treeView.BeginDrag += new DraggingEventHandler(OnTagListBeginDrag);
            treeView.Dropped += new DroppedEventHandler(OnDropped);
            treeView.CanDrop += new CanDropEventHandler(OnCanDrop);
            treeView.DragLeave += new DragEventHandler(OnDragLeave);

            _clipboardManager.Activated += new ClipboardEventHandler(OnClipboardActivated);
            _clipboardManager.Paste += new ClipboardEventHandler(OnPaste);

            TagEditorModel model = this.DataContext as TagEditorModel;
            // Gives the model this control's dispatcher, which it can use to marshal work back
            // onto the UI thread.
            model.UiDispatcher = this.Dispatcher;
            SelectionModel<Tag> selectionModel = model.FilterSelectionModel;
            if (selectionModel != null)
            {
                // The adorner acts on single clicks only: lasso, keyboard navigation and clearing
                // a single selection are all turned off.
                _selectionAdorner = new SelectionAdorner<TagSelectCheckBox, Tag>(this.treeView, this, selectionModel);
                _selectionAdorner.IsLassoEnabled = false;
                _selectionAdorner.CanClearSingleSelection = false;
                _selectionAdorner.ManualSelectionMode = SelectionAdornerSelectionMode.SelectChildOnClick;
                _selectionAdorner.IsNavigationEnabled = false;
                selectionModel.SelectionChanged += new EventHandler(OnTagSelectionChanged);
                // Reads the selection that already exists, because SelectionChanged reports only
                // changes made after the subscription.
                UpdateSelectedTagFromSelectionModel(selectionModel);
            }
        }

		/// <summary>
		/// Undoes each subscription made in OnLoaded. Removing a newly constructed delegate works
		/// because delegates compare equal by target and method.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
            _isLoaded = false;

            if (_selectionAdorner != null)
            {
                _selectionAdorner.Detach();
                _selectionAdorner = null;
            }

            TagEditorModel model = this.DataContext as TagEditorModel;
            SelectionModel<Tag> selectionModel = model.FilterSelectionModel;
            if (selectionModel != null)
            {
                selectionModel.SelectionChanged -= new EventHandler(OnTagSelectionChanged);
            }

            _clipboardManager.Paste -= new ClipboardEventHandler(OnPaste);
            _clipboardManager.Activated -= new ClipboardEventHandler(OnClipboardActivated);

            treeView.CanDrag -= new CanDragEventHandler(OnTagListCanDrag);
            treeView.BeginDrag -= new DraggingEventHandler(OnTagListBeginDrag);
            treeView.Dropped -= new DroppedEventHandler(OnDropped);
            treeView.CanDrop -= new CanDropEventHandler(OnCanDrop);
            treeView.DragLeave -= new DragEventHandler(OnDragLeave);
        }

		/// <summary>
		/// Dragging tags is allowed only while the Tagging feature is on, and never when the
		/// DataContext is not a TagEditorModel.
		/// </summary>
		private void OnTagListCanDrag(object sender, CanDragEventArgs e)
        {
            TagEditorModel model = this.DataContext as TagEditorModel;
            e.CanDrag = model != null ? model.IsFeatureEnabled[PixieFeatureenum.Tagging.ToString()] : false;
        }

        /// <summary>
        /// Begins a tag drag from a tree item whose header is a Tag. The feedback text lists every
        /// selected tag, but the payload holds only the tag under the drag start, in two formats: a
        /// serializable TagList of labels and the in-process Tag object list.
        /// </summary>
        private void OnTagListBeginDrag(object sender, DraggingEventArgs e)
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            TreeViewItem treeItem = e.RelatedSource as TreeViewItem;

            if (treeItem == null)
            {
                return;
            }

            Tag tag = treeItem.Header as Tag;

            if (tag == null)
            {
                return;
            }

            // Labels are joined with newlines; for a selection of "Work" and "Trips" the feedback
            // reads "Work\nTrips".
            string sMessageText = "";
            bool firstTag = true;
            foreach (Tag t in model.FilterSelectionModel.SelectedItems)
            {
                if (!firstTag)
                    sMessageText += "\n";

                sMessageText += t.Label;
                firstTag = false;
            }

            TextBlock textBlock = new TextBlock();
            textBlock.Text = sMessageText;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.Foreground = new SolidColorBrush(Colors.White);
            // Measuring with unlimited space gives the text block its desired size before the
            // feedback control wraps it.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DragFeedbackControl feedback = new DragFeedbackControl(textBlock);
            e.DragFeedback = feedback;
            e.DragFeedbackOffset = new Point(-20, 0);
            // Copy is added to the allowed effects, so a drop can be a Copy even when the source
            // allowed only Move.
            e.AllowedEffects |= DragDropEffects.Copy;

            if (e.DataObject == null)
                e.DataObject = new DataObject();

            List<string> tagData = new List<string>();

            tagData.Add(tag.Label);

            TagList tagList = new TagList();
            tagList.Tags = tagData;
            tagList.SystemTagClassId = model.SystemTagClassId;
            // For a dragged tag labelled "Work" the TagList holds ["Work"] together with the
            // model's SystemTagClassId.
            DataObjectHelper.SetData(e.DataObject, DragDropFormats.TagList, tagList);

            List<Tag> tagObjectList = new List<Tag>();
            tagObjectList.Add(tag);
            DataObjectHelper.SetDataNonSerialized(e.DataObject, _tagObjectListDataFormat, tagObjectList);
        }

        /// <summary>
        /// The target is the header Tag of the item dropped on, or null. A Copy drop passes no tag
        /// to replace; any other effect passes _selectedTag, so dropped objects are moved from the
        /// currently selected tag to the target tag.
        /// </summary>
        private void OnDropped(object sender, DropEventArgs e)
        {
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
            Tag tag = item != null ? item.Header as Tag : null;

            // in case of Copy we must only add the tags without removing the previously selected collection
            if (e.DragEventArgs.Effects == DragDropEffects.Copy)
            {
                PasteData(e.DragEventArgs.Data, tag,null, e.DropFlags);
            }
            else
            {
                PasteData(e.DragEventArgs.Data, tag, _selectedTag, e.DropFlags);
            }

            // make sure clean up any decoration left on the drag over tag
            ClearDropFeedback();
        }

        /// <summary>
        /// Paste is allowed only when the clipboard holds a DbObjectList; tag data cannot be
        /// pasted.
        /// </summary>
        private void OnClipboardActivated(object sender, ClipboardEventArgs e)
        {
            ClipboardManager clipboard = sender as ClipboardManager;
            clipboard.CanPaste = e.DataObject.GetDataPresent(DragDropFormats.DbObjectList);
        }

        /// <summary>
        /// Pasting tags the clipboard objects with the selected tag and removes no other tag;
        /// nothing happens while no tag is selected.
        /// </summary>
        private void OnPaste(object sender, ClipboardEventArgs e)
        {
            if (_selectedTag != null)
            {
                PasteData(e.DataObject, _selectedTag, null, DropFlags.Replace);
            }
        }
        
        /// <summary>
        /// DbObjectList data means objects are being tagged; anything else is handled as Tag
        /// objects dragged inside the tree.
        /// </summary>
        private void PasteData(IDataObject dataObject, Tag tag, Tag replacedTag, DropFlags dropFlags)
        {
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
        /// This is the case where a tagged object is dropped onto the tag tree.
        /// 
        /// Tag is null if no target tag is given; the currently selected tags
        /// are applied to the dropped item(s) instead.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <param name="tagToRemove"></param>
        private void OnDbObjectsDropped(IDataObject dataObject, Tag tag, Tag tagToRemove)
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;

            if (tag != null)
            {
                model.ApplyTagToDbObjects(model.SystemTagClassId, tag.Label, dbObjects);
            }
            else
            {
                foreach (Tag t in model.FilterSelectionModel.SelectedItems)
                {
                    model.ApplyTagToDbObjects(model.SystemTagClassId, t.Label, dbObjects);
                }
            }

            if (tagToRemove != null && tagToRemove.Label != tag.Label)
            {
                model.ReplaceTagOnDbObjects(model.SystemTagClassId, tagToRemove.Label, tag.Label, dbObjects);
            }
        }

        /// <summary>
        /// This is the case where we are re-ordering collections within the tree view.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="targetTag"></param>
        /// <param name="dropFlags"></param>
        private void OnTagSelfDropped(IDataObject dataObject, Tag targetTag, DropFlags dropFlags)
        {
            List<Tag> dragTagList = DataObjectHelper.GetData(dataObject, _tagObjectListDataFormat) as List<Tag>;

            if (targetTag == null)
            {
                return;
            }

            // if we are about to drop on an item that already exists at the destination dialog to the user
            for (int i = 0; i < dragTagList.Count; i++)
            {
                Tag t = dragTagList[i];
                foreach (Tag childTag in targetTag.Children)
                {
                    if (t.Name == childTag.Name)
                    {
                        Point tMousePos = Mouse.GetPosition(null);
                        // Places the confirmation dialog up and to the left of the pointer, with
                        // the same offset the create dialogs use.
                        tMousePos.Offset(-10.0, -60);
                        var confirmationResult = LibraryCollectionsConnector.CreateMergeConfirmationCollectionDialog(childTag.Name, Screen.PointToNormalizedScreen(this, tMousePos));

                        if (confirmationResult)
                        {
                            break;
                        }
                        else
                        {
                            dragTagList.Remove(t);
                            i--;                            
                            break;
                        }
                    }
                }
            }

            // A Copy drop becomes a null target, the same value OnTagSelfCanDrop passes to
            // QueryMoveTags when the drop is next to the root.
            if (dropFlags == DropFlags.Copy)
            {
                targetTag = null;
            }

            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            model.MoveTags(dragTagList, targetTag);
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            ClearDropFeedback();
        }

        /// <summary>
        /// Keeps _selectedTag in step with the filter selection model.
        /// </summary>
        private void OnTagSelectionChanged(object sender, EventArgs e)
        {
            SelectionModel<Tag> selModel = sender as SelectionModel<Tag>;
            UpdateSelectedTagFromSelectionModel(selModel);
        }

        /// <summary>
        /// Only the first selected item is cached; an empty selection leaves _selectedTag null.
        /// </summary>
        private void UpdateSelectedTagFromSelectionModel(SelectionModel<Tag> selModel)
        {
            if (selModel.SelectedItems.Count > 0)
            {
                _selectedTag = selModel.SelectedItems[0];
            }
            else
            {
                _selectedTag = null;
            }
        }

        /// <summary>
        /// Removes the drop highlight from the last candidate and hides the top-level drop marker.
        /// The candidate reference is kept, so calling this again only resets the same flag.
        /// </summary>
        private void ClearDropFeedback()
        {
            if (_lastDropCandidate != null)
            {
                _lastDropCandidate.IsDropHighlighted = false;
            }
            this.topDrop.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the same test as PasteData, so the can-drop check and the actual drop always agree
        /// on the kind of payload.
        /// </summary>
        private void OnCanDrop(object sender, DropEventArgs e)
        {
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
        /// Objects can be dropped only as Replace onto a tree item; in every other case all effects
        /// and flags are set to None. Otherwise the target is highlighted and an effect is chosen
        /// for OnDropped.
        /// </summary>
        private void OnDbObjectCanDrop(object sender, DropEventArgs e)
        {
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
            bool couldDrop = false;

            if (e.DropFlags != DropFlags.Replace)
            {
                couldDrop = false;
            }
            else if (item != null)
            {
                couldDrop = true;
            }


            if (!couldDrop)
            {
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
                return;
            }

            Tag tag = item.Header as Tag;

            if (tag != null)
            {
                tag.IsDropHighlighted = true;
                _lastDropCandidate = tag;
            }

            // A single allowed effect is used as it is. With several allowed effects, holding Ctrl
            // gives Copy (tag added, none replaced) and no key gives Move. For example, with
            // Copy|Move allowed and Ctrl up, the drop becomes a Move.
            if ((e.DragEventArgs.AllowedEffects == System.Windows.DragDropEffects.Copy) ||
                (e.DragEventArgs.AllowedEffects == System.Windows.DragDropEffects.Move))
            {
                e.DragEventArgs.Effects = e.DragEventArgs.AllowedEffects;
            }
            else
            {
                if ((e.DragEventArgs.KeyStates & System.Windows.DragDropKeyStates.ControlKey) != 0)
                {
                    e.DragEventArgs.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.DragEventArgs.Effects = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Decides whether the dragged tags can go to the target and sets the highlight, the flags
        /// and the top marker to match.
        /// </summary>
        private void OnTagSelfCanDrop(object sender, DropEventArgs e)
        {
            List<Tag> dragTagList = DataObjectHelper.GetData(e.DragEventArgs.Data, _tagObjectListDataFormat) as List<Tag>;
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;

           
            bool couldDrop = false;
            Tag targetTag = null;
            TreeViewItem item = e.RelatedTarget as TreeViewItem;
            if (item != null)
            {
                targetTag = item.Header as Tag;
            }

            bool dropNextToRoot = false;
            // A Copy drop onto the tag whose Label equals the FullPath of the tree's first child
            // counts as a drop next to the root, and is queried with a null target instead of that
            // tag.
            if(e.DropFlags == DropFlags.Copy && targetTag != null && targetTag.Label == model.TagTree.Children[0].FullPath)
            {
                dropNextToRoot = true;
            }

            // this checks if the drop target allows dropping to it
            if (model.QueryMoveTags(dragTagList, dropNextToRoot == true? null : targetTag) == true)
            {
                couldDrop = true;
            }
            
            // The target is highlighted only when the move is allowed and is remembered so that
            // ClearDropFeedback can reset it later.
            if (targetTag != null)
            {
                targetTag.IsDropHighlighted = couldDrop;
                _lastDropCandidate = targetTag;
            }

            if (!couldDrop)
            {
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
                this.topDrop.Visibility = Visibility.Collapsed;
                return;
            }
            else if (dropNextToRoot == false)
            {
                e.DropFlags = DropFlags.Replace;
                e.FeedbackDropFlags = DropFlags.Replace;

                this.topDrop.Visibility = Visibility.Collapsed;
            }
            else if(dropNextToRoot)
            {
                targetTag.IsDropHighlighted = false;
                this.topDrop.Visibility = Visibility.Visible;
            }

            e.DragEventArgs.Effects = System.Windows.DragDropEffects.Move;
        }

        public void OnNotTaggedClicked(object sender, RoutedEventArgs e)
        {
            ToggleNotTaggedFilter();
        }

        /// <summary>
        /// Switches the filter between Any and All.
        /// </summary>
        private void OnAnyAllTagFilterClicked(object sender, RoutedEventArgs e)
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            model.FilterMode = model.FilterMode == TagFilterMode.Any ? TagFilterMode.All : TagFilterMode.Any;
        }

        /// <summary>
        /// XOR flips only the NotTagged flag and leaves any other CheckMode flags unchanged.
        /// </summary>
        private void ToggleNotTaggedFilter()
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            model.CheckMode ^= TagCheckMode.NotTagged;
        }

        #endregion

        #region commands

        /// <summary>
        /// Return the same command instances that InitCommands placed into the view command list.
        /// </summary>
        public ICommand CreateTag
        {
            get { return _createTagCmd; }
        }

        public ICommand CreateSubTag
        {
            get { return _createSubTagCmd; }
        }

        public ICommand DeleteSelectedTags
        {
            get { return _deleteSelectedTagsCmd; }
        }

        public ICommand DeleteTag
        {
            get { return _deleteTagCmd; }
        }

        public ICommand StartRenameTag
        {
            get { return _startRenameTagCmd; }
        }

        /// <summary>
        /// Acts on the cached selected tag and ignores the command parameter. When items carry the
        /// tag, the configured message is formatted with their count and any answer other than OK
        /// cancels the delete.
        /// </summary>
        private void DeleteTagExec(object param)
        {
            Tag activeTag = GetActiveTag();

            if (activeTag == null)
            {
                return;
            }

            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            int tagCount = model.GetTaggedItemCount(activeTag);

            if (tagCount > 0)
            {
                MessageBoxResult result = BraverenMessageBox.Show(
                    Window.GetWindow(this), 
                    string.Format(_view.Config.DeleteTagsMessageText, tagCount), 
                    _view.Config.DeleteTagsMessageCaption, 
                    MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            model.DeleteTag.Execute(activeTag);
        }

        /// <summary>
        /// Counts items over all selected tags; only an explicit Cancel stops the delete of the
        /// selection.
        /// </summary>
        private void DeleteSelectedTagsExec(object param)
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            int tagCount = model.GetSelectedTagsItemCount();

            if (tagCount > 0)
            {
                MessageBoxResult result = BraverenMessageBox.Show(
                    Window.GetWindow(this), 
                    string.Format(_view.Config.DeleteTagsMessageText, tagCount), 
                    _view.Config.DeleteTagsMessageCaption, 
                    MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            
            model.DeleteSelectedTags.Execute(null); 
        }

		/// <summary>
		/// Opens the new-collection dialog near the pointer with no parent path, so the new tag is
		/// created without a parent prefix.
		/// </summary>
		private void CreateTagExec(object param)
		{
			var mousePosition = Mouse.GetPosition(this);
			mousePosition.Offset(-10.0, -60);

			LibraryCollectionsConnector.CreateNewCollectionDialog(
				StringTranslator.GetString("newCollectionWindowTitleString"),
				this.DataContext as TagEditorModel,
				Screen.PointToNormalizedScreen(this, mousePosition),
                null);
		}

        /// <summary>
        /// Uses the tag of the last right-clicked box as the parent: a parent labelled "Work"
        /// passes the prefix "Work/". Nothing happens when no box has been right-clicked.
        /// </summary>
        private void CreateSubTagExec(object param)
        {
            if (_currentTagBox == null)
            {
                return;
            }
            Tag tag = _currentTagBox.DataContext as Tag;
            var mousePosition = Mouse.GetPosition(this);
            mousePosition.Offset(-10.0, -60);

            LibraryCollectionsConnector.CreateNewCollectionDialog(
                StringTranslator.GetString("newSubCollectionWindowTitleString"),
                this.DataContext as TagEditorModel,
                Screen.PointToNormalizedScreen(this, mousePosition),
                tag == null ? null:tag.Label + "/");
        }
        

        /// <summary>
        /// Needs a right-clicked tag box and the Tagging feature; OnTagBoxPreviewRightButtonDown
        /// asks for this to be checked again on every right-click.
        /// </summary>
        private bool CreateSubTagCanExec(object param)
        {
            TagEditorModel model = this.DataContext as TagEditorModel;
            bool featureOn = model != null ? model.IsFeatureEnabled[PixieFeatureenum.Tagging.ToString()] : false;
            return _currentTagBox != null && featureOn;
        }

        /// <summary>
        /// Create and rename are tied to AdvancedTaggingEdit, a different feature from the Tagging
        /// check used for drags.
        /// </summary>
        private bool TagCommandsCanExec(object param)
        {
            TagEditorModel model = this.DataContext as TagEditorModel;
            if (model == null)
                return false;
            return model.IsFeatureEnabled[PixieFeatureenum.AdvancedTaggingEdit.ToString()];
        }

        private Tag GetActiveTag()
        {
            return _selectedTag;
        }
        
        /// <summary>
        /// Rename only sets IsEditing on the selected tag; the editing itself happens in whatever
        /// presents the tag.
        /// </summary>
        private void StartRenameTagExec(object param)
        {
            Tag tag = GetActiveTag();

            if (tag != null)
            {
                tag.IsEditing = true;
            }
        }
        #endregion

        #region ISelectionInfo<TagSelectCheckBox, Tag> members

        /// <summary>
        /// Returns the inclusive run of model.Tags between the two items in list order. The first
        /// loop checks which of the two comes first and swaps them if needed, so with Tags [A, B,
        /// C, D], begin C and end A gives [A, B, C]. If the begin item is absent the result is
        /// empty; if the end item never follows it, the run continues to the end of the list.
        /// </summary>
        public IEnumerable<Tag> GetItemsInRange(TagSelectCheckBox beginElement, Tag beginItem, TagSelectCheckBox endElement, Tag endItem)
        {
            HierarchicalTagEditorModel model = this.DataContext as HierarchicalTagEditorModel;
            bool switchItems = false; ;

            // swap begin and end if necessary
            foreach (Tag t in model.Tags)
            {
                if (t == beginItem)
                {
                    break;
                }
                if (t == endItem)
                {
                    switchItems = true;
                    break;
                }
            }

            if (switchItems)
            {
                Tag tmp = endItem;
                endItem = beginItem;
                beginItem = tmp;
            }
            List<Tag> selItems = new List<Tag>();
            bool enabled = false;
            foreach (Tag t in model.Tags)
            {
                if (!enabled && t == beginItem)
                {
                    enabled = true;
                }
                if (enabled)
                {
                    selItems.Add(t);
                }
                if (enabled && t == endItem)
                {
                    break;
                }
            }
            return selItems;
        }

        /// <summary>
        /// Returns null; the adorner is created with lasso selection turned off in OnLoaded.
        /// </summary>
        public IEnumerable<Tag> GetItemsInRect(Rect rect)
        {
            return null;
        }

        // multiple entries can be associated with an object, in this case we only have
        // single objects per visual
        public IEnumerable<Tag> GetSelectableItems(TagSelectCheckBox testElement, HitTestParameters adornedParam, HitTestParameters hitParam)
        {
            // Wraps the box's DataContext in a one-element array; it holds null when the
            // DataContext is not a Tag.
            return new Tag[] { testElement.DataContext as Tag };
        }

        /// <summary>
        /// Returns null rather than a list of items.
        /// </summary>
        public IEnumerable<Tag> GetAllItems()
        {
            return null;
        }

        /// <summary>
        /// Only Up and Down move focus, using WPF focus prediction. Any other direction, or a
        /// predicted element that is not a TagSelectCheckBox, returns the origin element and item
        /// unchanged.
        /// </summary>
        public void Navigate(TagSelectCheckBox originElement, Tag originItem,
            SelectionAdornerNavigationPoint nav, object param,
            out TagSelectCheckBox visual, out Tag item)
        {
            DependencyObject element = null;
            if (nav == SelectionAdornerNavigationPoint.Down)
            {
                element = originElement.PredictFocus(FocusNavigationDirection.Down);
            }
            else if (nav == SelectionAdornerNavigationPoint.Up)
            {
                element = originElement.PredictFocus(FocusNavigationDirection.Up);
            }

            TagSelectCheckBox check = element as TagSelectCheckBox;
            if (check != null)
            {
                visual = check;
                item = check.DataContext as Tag;
                return;
            }
            visual = originElement;
            item = originItem;
        }

        #endregion

        /// <summary>
        /// Records the right-clicked box before the context menu opens and raises CanExecuteChanged
        /// so the create-sub-tag entry is re-evaluated.
        /// </summary>
        private void OnTagBoxPreviewRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _currentTagBox = sender as TagSelectCheckBox;
            _createSubTagCmd.OnCanExecuteChanged();
        }

        /// <summary>
        /// Activating the clipboard manager on any mouse press makes this control the paste target
        /// and triggers OnClipboardActivated.
        /// </summary>
        private void OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _clipboardManager.Activate();
        }

        /// <summary>
        /// Focuses the first TagTreeViewItem found in the tree's visual children; nothing happens
        /// when none has been generated yet.
        /// </summary>
        public void FocusFirstVisibleTag()
        {
            TagTreeViewItem item = VisualTree.FindAssignableChild<TagTreeViewItem>(this.treeView);
            if (item != null)
            {
                item.Focus();
            }
        }
    }
}
