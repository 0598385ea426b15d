/*
 * Keeps a bindable list of menu items in step with the menus of a DVD project document, and turns
 * user actions on that list into project commands. The list is built from the project when a
 * document is set. Each batch of document changes (added, removed or modified objects) is then
 * applied to it, and list selection is reconciled with each menu's Selected flag, opening or
 * closing the player as needed. Most user actions (select, add, replace, delete, move, link,
 * scene-selection setup) create a typed command, fill it from project and list indexes, and run it
 * through CommandSequence only when CanDo passes. The nested MenuListItem holds per-menu display
 * state, forwards its own commands to the parent model, and reads its neighbours in MenuList to
 * drive group-link buttons. _ignoreSelectionChange must be raised around any selection change the
 * model makes itself, so that OnMenuSelectionChanged does not re-sync items in the middle of an
 * update.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuListModel : BaseDVDEditorModel, IDVDMenuListModel
    {
        /// <summary>
        /// Brush showing the sequence colour of the first selected menu; only RefreshSelection
        /// assigns it.
        /// </summary>
        private SolidColorBrush _selectedMenuColor;
        /// <summary>
        /// Changes to its TargetMenuIndexOfSelectedReturn drive IsButtonTarget on the items; the
        /// ChapterListModel setter moves the subscription when the reference changes.
        /// </summary>
        private IDVDChapterListModel _chapterListModel;
        /// <summary>
        /// Supplies the frame length for the scene-selection dialog; it may be null, in which case
        /// ticksPerFrame stays 0 there.
        /// </summary>
        private IDVDTimelineModel _timelineModel;

        /// <summary>
        /// Bound once in the constructor; each MenuListItem has its own commands that forward to
        /// the handlers behind these.
        /// </summary>
        private ModelCommand _addPageCommand;
        private ModelCommand _deleteMenuCommand;

        //Observable collection for (main) menulist
        private ObservableCollection<IMenuListItem> _menuList;
        //boolean to set true if MenueList has no entries
        private bool _isMenuListEmpty = true;
        //Selection of Menuitems
        private SelectionModel<IMenuListItem> _menuSelectionModel;

        /// <summary>
        /// Asset type ids accepted as menus when adding or replacing; a database record qualifies
        /// if its AssetType equals either one.
        /// </summary>
        private uint _dvdMenuAssetType;
        private uint _dvdMenuAssetTypeCustom;
        /// <summary>
        /// Translated prefix for item names, joined with the one-based index, e.g. project index 2
        /// gives the prefix followed by " 3".
        /// </summary>
        private string _menuString;
        /// <summary>
        /// Raised while this model edits item flags or MenuSelectionModel itself, so that
        /// OnMenuSelectionChanged skips its item sync during that edit.
        /// </summary>
        private bool _ignoreSelectionChange;
        private IDVDMenu _prevSelectedMenu;    // Optimization; used to detect whether new menu was selected
        /// <summary>
        /// Filled on the first read of IsFeatureEnabled and reused afterwards.
        /// </summary>
        private IPixieHelper _isFetureEnabled;


        /// <summary>
        /// Runs for every property change of the chapter list model but acts only on
        /// TargetMenuIndexOfSelectedReturn. It walks all items, setting IsButtonTarget on those
        /// whose Index equals the target and clearing it on the rest, so a previous target loses
        /// the flag.
        /// </summary>
        private void OnChapterListModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TargetMenuIndexOfSelectedReturn")
            {
                foreach (IMenuListItem menuListItem in MenuList)
                {
                    if (menuListItem.Index == ChapterListModel.TargetMenuIndexOfSelectedReturn)
                    {
                        menuListItem.IsButtonTarget = true;
                    }
                    else
                    {
                        menuListItem.IsButtonTarget = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Index of the first item in the selection, or -1 if nothing is selected;
        /// LinkButtontoMenuCommand uses this as the source menu.
        /// </summary>
        public int GetSelectedMenuIndex()
        {
            if (MenuSelectionModel.SelectedItems.Count > 0)
            {
                // Index is a uint, so it is cast to int to share the return type with the -1
                // sentinel.
                return (int)MenuSelectionModel.SelectedItems[0].Index;
            }
            return -1;
        }

        public SolidColorBrush SelectedMenuColor
        {
            get { return _selectedMenuColor; }
            private set
            {
                // Compares references, so a new brush of the same colour still raises the change.
                if (_selectedMenuColor == value) return;
                _selectedMenuColor = value;
                OnPropertyChanged("SelectedMenuColor");
            }
        }

        public event MenuListActivatedDelegate MenuListActivated;

        /// <summary>
        /// Passes MenuList.Count as the insert position, so the menus go after the last item; it
        /// does nothing before the list has been created.
        /// </summary>
        public void AppendMenuToList(IList<IDbObject> dbObjects)
        {
            if (MenuList == null) return;

            AddMenuCommand_Do(dbObjects, MenuList.Count, false);
        }

        public void MouseDownOnMenuList()
        {
            // Raised with this model as argument; without subscribers the click has no effect.
            if (MenuListActivated != null)
            {
                MenuListActivated(this);
            }
        }

        /// <summary>
        /// Selects menus by project index with the caller's selection type; negative indexes are
        /// dropped and the rest are cast to uint.
        /// </summary>
        public void SelectMenusCommand(IList<int> SelectedIndexes, SelectionType SelectionType)
        {
            IDVDSelectMenuCommand cmd = CreateCommand<IDVDSelectMenuCommand>();
            cmd.DVDProjectId = Project.ObjectId;
            cmd.MenuSelectionType = SelectionType;

            foreach (int index in SelectedIndexes)
            {
                if (index >= 0)
                {
                    cmd.AddMenu((uint)index);
                }
            }

            // When the command refuses, nothing runs and no message is shown.
            if (cmd.CanDo())
            {
                CommandSequence.Execute(cmd);
            }
        }

        /// <summary>
        /// Resolves the item's document object to an asset database record and asks the browser to
        /// show it. If any lookup along the way fails, nothing happens.
        /// </summary>
        public void NavigateToMenuItem(IMenuListItem item)
        {
            if (item == null) return;

            Guid guid;
            if (GetObjectSnapshotGuid(Document.GetObject(item.ObjectId), out guid))
            {
                ((IMovieEditorModel)EditorModel).BrowserModel.NavigateToDbItem(guid);
            }
        }

        /// <summary>
        /// Walks from the snapshot to its access property for its categories and then to an
        /// operator id. It then searches the asset database with a pattern built from the engine,
        /// operator and UI parts of that id. Any null step returns false with guid left as
        /// Guid.Empty; otherwise FindRecord decides the result and the guid.
        /// </summary>
        private static bool GetObjectSnapshotGuid(IObjectSnapshot os, out Guid guid)
        {
            guid = Guid.Empty;
            if (os == null) return false;

            IAccessProperty accessProperty = os.As<IAccessProperty>();
            if (accessProperty == null) return false;

            ICategories categories = os.As<ICategories>();
            if (categories == null) return false;

            IOperatorProperty property = accessProperty.GetProperty(categories.Categories);
            if (property == null) return false;

            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            DbRecordKeyPattern pattern = new DbFxRecordKeyPattern(property.ID.Engine, property.ID.Operator, property.ID.UI);
            return query.FindRecord(pattern, out guid);
        }

        /// <summary>
        /// Fires the named remote editor command only for an item that is in the current selection;
        /// editing an unselected item, or calling this before the list exists, does nothing.
        /// </summary>
        public void EditMenuCommand(IMenuListItem menuListItem)
        {
            if (MenuList != null && MenuSelectionModel.SelectedItems.Contains(menuListItem))
            {
                RemoteModelCommand command = new RemoteModelCommand();
                command.RemoteCommandName = "DVDEditor.EditMenu";
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }

        #region Properties
        /// <summary>
        /// The getter is private, so only this model reads the chapter list model.
        /// </summary>
        public IDVDChapterListModel ChapterListModel
        {
            private get { return _chapterListModel; }
            set
            {
                // Detaching from the old model first keeps a replaced chapter model from still
                // updating these items.
                if (_chapterListModel != null)
                {
                    _chapterListModel.PropertyChanged -= OnChapterListModel_PropertyChanged;
                }
                _chapterListModel = value;
                
                if(_chapterListModel != null)
                { 
                    _chapterListModel.PropertyChanged += OnChapterListModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only stores the reference; nothing is subscribed, unlike ChapterListModel.
        /// </summary>
        public IDVDTimelineModel TimelineModel
        {
            private get { return _timelineModel; }
            set { _timelineModel = value; }
        }
        #endregion

        #region Validation Feature methods.

        public ObservableCollection<IMenuListItem> MenuList
        {
            get { return _menuList; }
            // Assigning a list moves the CollectionChanged handler from the old list to the new
            // one and raises MenuList so bindings switch lists.
            set
            {
                if (_menuList != null)
                {
                    _menuList.CollectionChanged -= OnMenuList_CollectionChanged;
                }
                _menuList = value;
                // whenever we set a new list it's by definition empty
                // we assume user is never going to delete and create a new list in one operation.
                IsMenuListEmpty = true;
                // Items added later raise CollectionChanged, which is what clears the empty flag
                // set just above.
                _menuList.CollectionChanged += OnMenuList_CollectionChanged;
                OnPropertyChanged("MenuList");
            }
        }

        /// <summary>
        /// Recomputes emptiness from Count on every change, so the first Add sets false and
        /// removing the last item sets true again.
        /// </summary>
        private void OnMenuList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (MenuList.Count == 0)
            {
                IsMenuListEmpty = true;
                return;
            }

            IsMenuListEmpty = false;
        }

        /// <summary>
        /// property to returns true if MenuList has no items
        /// </summary>
        public bool IsMenuListEmpty
        {
            get { return _isMenuListEmpty; }
            // Raises a change on every assignment, even when the value is unchanged.
            set 
            { 
                _isMenuListEmpty = value;
                OnPropertyChanged("IsMenuListEmpty"); 
            }
        }
        /// <summary>
        /// Created once in the constructor and registered as a nested model; the private setter
        /// keeps the same instance, and so the same event subscriptions, for the model's life.
        /// </summary>
        public SelectionModel<IMenuListItem> MenuSelectionModel
        {
            get { return _menuSelectionModel; }
            private set { _menuSelectionModel = value; }
        }
        #endregion

        #region Constructor

        public DVDMenuListModel()
        {
            // Both ids are looked up once here and reused by the add and replace paths, rather
            // than on every drop.
            _dvdMenuAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDMenu);
            _dvdMenuAssetTypeCustom = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.MenuProject);

            _deleteMenuCommand = new ModelCommand(DeleteMenuCommandExecute);
            _addPageCommand = new ModelCommand(AddPageCommandExecute);

            // Read once, so the item name prefix does not follow a language change made later.
            _menuString = StringTranslator.GetString("DVD.ToolTip.Menu");
            // SelectionChanged syncs item flags and SelectionChangeEnded pushes the selection to
            // the project; Shutdown removes both handlers.
            MenuSelectionModel = new SelectionModel<IMenuListItem>();
            AddNestedModel(MenuSelectionModel);
            MenuSelectionModel.SelectionChanged += OnMenuSelectionChanged;
            MenuSelectionModel.SelectionChangeEnded += OnMenuSelectionChangeEnded;
        }

        #endregion

        #region Object Members

        public override string Description { get { return "DVD Menu List Model"; } }

        /// <summary>
        /// Detaches the chapter list and selection handlers attached by this model before the base
        /// shutdown runs.
        /// </summary>
        public override bool Shutdown()
        {
            if (_chapterListModel != null)
            {
                _chapterListModel.PropertyChanged -= OnChapterListModel_PropertyChanged;
            }

            if (MenuSelectionModel != null)
            {
                MenuSelectionModel.SelectionChanged -= OnMenuSelectionChanged;
                MenuSelectionModel.SelectionChangeEnded -= OnMenuSelectionChangeEnded;
            }
            return base.Shutdown();
        }

        #endregion

        #region Model Members

        public override void InitializeModel()
        {
        }

        #endregion

        #region Document
        /// <summary>
        /// Every time a document is set, the list is replaced with one built from that document's
        /// project.
        /// </summary>
        public override void OnDocumentSet()
        {
            CreateInitialMenus();
        }

        /// <summary>
        /// Dragging a selected item drags the whole selection, returned as SelectedItems itself;
        /// dragging an unselected item drags only that item, in a new one-element list.
        /// </summary>
        public IList<IMenuListItem> GetMenusForDrag(IMenuListItem source)
        {
            if (source.IsSelected)
            {
                return MenuSelectionModel.SelectedItems;
            }

            List<IMenuListItem> list = new List<IMenuListItem>();
            list.Add(source);
            return list;
        }

        /// <summary>
        /// Maps list items back to project menus, keeping only items whose Index is within the
        /// project's menu count and whose ObjectId still matches the menu at that index. Items that
        /// no longer match are left out without error. Returns null when there is no project or no
        /// input.
        /// </summary>
        public IList<IDVDMenu> GetIDVDMenuFromIMenuListItem(IList<IMenuListItem> menuListItems)
        {
            if (Project == null || menuListItems == null) return null;

            IList<IDVDMenu> dvdMenus = new List<IDVDMenu>();
            uint count = Project.MenuCount;

            foreach (IMenuListItem item in menuListItems)
            {
                if (item.Index <= count - 1)
                {
                    IDVDMenu menu = Project.GetMenu(item.Index);
                    if (menu.ObjectId == item.ObjectId)
                    {
                        dvdMenus.Add(menu);
                    }
                }
            }
            return dvdMenus;
        }

        #endregion

        #region Commands
        #region Menu selection stuff

        /// <summary>
        /// Mirrors MenuSelectionModel onto each item's IsSelected flag; skipped while
        /// _ignoreSelectionChange is set, because RefreshSelection then sets the flags itself.
        /// </summary>
        private void OnMenuSelectionChanged(object sender, EventArgs e)
        {
            if (_ignoreSelectionChange) return;

            if (MenuList != null)
            {
                foreach (IMenuListItem menuListItem in MenuList)
                {
                    if (MenuSelectionModel.SelectedItems.Contains(menuListItem))
                    {
                        menuListItem.IsSelected = true;
                    }
                    else
                    {
                        menuListItem.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// The project is told about the selection when a selection change ends, not on every
        /// SelectionChanged.
        /// </summary>
        private void OnMenuSelectionChangeEnded(object sender, EventArgs e)
        {
            MenuSelectionCmd();
        }

        /// <summary>
        /// Sends the current list selection to the project as an exclusive selection. If the
        /// command refuses, RefreshSelection pulls the project's selection back into the list, so
        /// the list does not show a selection the project did not take.
        /// </summary>
        private void MenuSelectionCmd()
        {
            if (Project != null)
            {
                IDVDSelectMenuCommand cmd = CreateCommand<IDVDSelectMenuCommand>();

                cmd.DVDProjectId = Project.ObjectId;
                cmd.MenuSelectionType = SelectionType.Exclusive;

                foreach (IMenuListItem menuListItem in MenuSelectionModel.SelectedItems)
                {
                    if (menuListItem.Index >= 0)
                    {
                        cmd.AddMenu(menuListItem.Index);
                    }
                }

                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                }
                else
                {
                    RefreshSelection();
                    return;
                }

            }
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Builds a new list from the project in menu order, then syncs selection and player.
        /// MenuList is assigned before the loop because UpdateMenuListItem and the
        /// CollectionChanged handler both read it.
        /// </summary>
        private void CreateInitialMenus()
        {
            if (Project == null) return;
            uint count = Project.MenuCount;
            MenuList = new ObservableCollection<IMenuListItem>();

            for (uint i = 0; i < count; i++)
            {
                IDVDMenu menu = Project.GetMenu(i);
                IMenuListItem item = CreateMenuListItem(menu);
                MenuList.Add(item);
            }
            RefreshSelection();
        }

        private IMenuListItem CreateMenuListItem(IDVDMenu Menu)
        {
            // The item is filled before it is added, so during UpdateMenuListItem it is not yet
            // part of MenuList.
            IMenuListItem item = new MenuListItem(this);
            UpdateMenuListItem(Menu, item);
            return item;
        }

        /// <summary>
        /// Copies every displayed field from the menu and project onto the item. Index comes from
        /// the project rather than from the list, so it reflects the project's order even when the
        /// list position differs.
        /// </summary>
        private void UpdateMenuListItem(IDVDMenu Menu, IMenuListItem ItemToUpdate)
        {
            ItemToUpdate.PageRendererID = Menu.PageRendererId;
            uint index = Project.GetMenuIndex(Menu.ObjectId);
            ItemToUpdate.Index = index;
            // E.g. project index 0 gives the prefix followed by " 1".
            ItemToUpdate.Name = _menuString + " " + (index + 1);
            ItemToUpdate.ObjectId = Menu.ObjectId;
            uint sequenceIndex = Project.Menu_GetMenuSequenceIndex(index);
            // The colour is derived from the menu's sequence index through GetColor, not from its
            // own index.
            ItemToUpdate.Color = new SolidColorBrush(GetColor(sequenceIndex));
            ItemToUpdate.IsReachable = !Project.Menu_IsUnreachable(index);
            ItemToUpdate.NextButtonState = Menu.NextButtonState;
            ItemToUpdate.PreviousButtonState = Menu.PreviousButtonState;
            ItemToUpdate.IsPartOfSceneSelection = Menu.IsSceneSelection;
            ItemToUpdate.IsAutoMode = Menu.IsAutoSceneLinkingMode;

            // Group-link buttons depend on the neighbours' IsPartOfSceneSelection, so this item
            // and the items around the project index re-raise their computed properties.
            ItemToUpdate.UpdateGroupLinkVisible();
            UpdateNeighbourElementsByIndex((int)index);

            // The thumbnail is taken from the project as an image source, only when the project
            // offers one.
            if (Project.Is<IImageSource>())
            {
                ItemToUpdate.IsLoading = true;
                if (ItemToUpdate.MenuThumbnail == null)
                {
                    ItemToUpdate.IsReloading = false;
                    ItemToUpdate.MenuThumbnail = Project.As<IImageSource>();
                }
                else
                {
                    ItemToUpdate.MenuThumbnail = Project.As<IImageSource>();
                    if (ItemToUpdate.IsReloading)
                    {
                        ItemToUpdate.IsReloading = false;
                    }
                    ItemToUpdate.IsReloading = true;
                }
            }
        }

        /// <summary>
        /// A forced update always ends with RefreshSelection, even when the refresh reports no menu
        /// change.
        /// </summary>
        protected override void ForceDocumentUpdate()
        {
            UpdateDocument(true);
        }

        /// <summary>
        /// Undo and redo notifications return after the base handling, so they do not reach
        /// UpdateDocument from here.
        /// </summary>
        public override void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs ChangedArgs)
        {
            base.OnDocumentChangedUIThread(SenderDocument, ChangedArgs);

            if (ChangedArgs.ChangeType == DocumentChangeType.Undone || ChangedArgs.ChangeType == DocumentChangeType.Redone)
            {
                return;
            }
            // Update our diplayed state
            UpdateDocument(false);
        }

        /// <summary>
        /// Re-raises the computed group-link properties on the item at index and on its two
        /// neighbours. An index past the end is clamped to the last item: e.g. index 3 in a list of
        /// 3 refreshes items 1 and 2. A negative index or an empty list does nothing.
        /// </summary>
        private void UpdateNeighbourElementsByIndex(int index)
        {
            if (index >= 0 && MenuList.Count > 0)
            {
                if (index > MenuList.Count - 1)
                {
                    index = MenuList.Count - 1;
                }
                if (index >= 1)
                {
                    MenuList[index - 1].UpdateGroupLinkVisible();
                }
                if (index + 1 <= MenuList.Count - 1)
                {
                    MenuList[index + 1].UpdateGroupLinkVisible();
                }
                MenuList[index].UpdateGroupLinkVisible();
            }
        }

        /// <summary>
        /// Pulls pending changes from Document.Refresh and applies them to the list in the order
        /// reported. RefreshSelection then runs once at the end if a menu or project change was
        /// applied, or if a refresh was forced.
        /// </summary>
        private void UpdateDocument(bool forceSelectionRefresh)
        {
            if (Document == null) return;

            List<ObjectChangedInfo> objectChangedInfoList = Document.Refresh();

            // set this variable if we need update selection of DVD menuListModel. 
            bool refreshSelection = forceSelectionRefresh;

            foreach (ObjectChangedInfo objectChangedInfo in objectChangedInfoList)
            {
                switch (objectChangedInfo.ChangeType)
                {
                    case ObjectChangeType.Added:
                        {
                            IObjectSnapshot addedObject = Document.GetObject(objectChangedInfo.ObjectId);
                            if (addedObject != null && addedObject.Is<IDVDMenu>())
                            {
                                IDVDMenu addedMenu = addedObject.As<IDVDMenu>();
                                // The project index is clamped to the list size so Insert stays in
                                // range: e.g. index 5 with 3 items inserts at 3.
                                int index = (int)Project.GetMenuIndex(addedMenu.ObjectId);
                                if (index > MenuList.Count)
                                {
                                    index = MenuList.Count;
                                }

                                IMenuListItem item = CreateMenuListItem(addedMenu);
                                MenuList.Insert(index, item);
                                UpdateNeighbourElementsByIndex(index);
                                refreshSelection = true;
                            }
                            break;
                        }
                    case ObjectChangeType.Removed:
                        {
                            // index tracks the position of the matching item; if no item matches,
                            // it ends at Count and the neighbour refresh clamps it to the last
                            // item.
                            int index = 0;
                            foreach (IMenuListItem item in MenuList)
                            {
                                if (item.ObjectId == objectChangedInfo.ObjectId)
                                {
                                    // The break right after the removal keeps the foreach from
                                    // advancing over the changed collection.
                                    MenuList.RemoveAt(index);
                                    // The flag is raised around the removal so
                                    // OnMenuSelectionChanged does not re-sync every item while the
                                    // list is mid-update.
                                    _ignoreSelectionChange = true;
                                    MenuSelectionModel.RemoveItem(item);
                                    _ignoreSelectionChange = false;
                                    refreshSelection = true;
                                    break;
                                }

                                ++index;
                            }

                            UpdateNeighbourElementsByIndex(index);
                            break;
                        }
                    case ObjectChangeType.Modified:
                        {
                            IObjectSnapshot modifiedObject = Document.GetObject(objectChangedInfo.ObjectId);
                            if (modifiedObject != null)
                            {
                                // A changed menu updates only its own item; a changed project may
                                // mean the menus were reordered, which RefreshMenuList handles.
                                if (modifiedObject.Is<IDVDMenu>())
                                {
                                    IDVDMenu modifiedMenu = modifiedObject.As<IDVDMenu>();
                                    refreshSelection = true;
                                    RefreshMenu(modifiedMenu);
                                }
                                else if (modifiedObject.Is<IDVDProject>())
                                {
                                    refreshSelection = true;
                                    RefreshMenuList();
                                }
                            }
                            break;
                        }
                }
            }

            if (refreshSelection)
            {
                RefreshSelection();
            }
        }

        /// <summary>
        /// Updates the first item with the same ObjectId; a menu with no item in the list is
        /// ignored.
        /// </summary>
        private void RefreshMenu(IDVDMenu Menu)
        {
            foreach (IMenuListItem item in MenuList)
            {
                if (item.ObjectId == Menu.ObjectId)
                {
                    UpdateMenuListItem(Menu, item);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles a reorder of the same menus. When the counts match, any slot that now holds a
        /// different menu is rewritten from that menu. Items still in place only refresh
        /// IsReachable, which can change without a reorder.
        /// </summary>
        private void RefreshMenuList()
        {
            if (MenuList == null) return;
            uint count = Project.MenuCount;

            // Menus have been either deleted or added, which is not handled here
            if (MenuList.Count != count)
                return;

            // Same count, just reorder
            for (uint i = 0; i < count; i++)
            {
                IDVDMenu menu = Project.GetMenu(i);
                IMenuListItem item = MenuList[(int)i];
                if (item.ObjectId != menu.ObjectId)
                {
                    UpdateMenuListItem(menu, item);
                }
                else
                {
                    MenuList[(int)i].IsReachable = !Project.Menu_IsUnreachable(i);
                }
            }
        }

        /// <summary>
        /// Makes the list match each project menu's Selected flag and then updates the player. The
        /// first selected menu found, and only when EditorModel exists, sets SelectedMenuColor and
        /// becomes the menu the player shows.
        /// </summary>
        private void RefreshSelection()
        {
            //boolean to indicate if a selected menu was found
            bool hasSelection = false;

            uint count = Project.MenuCount;
            IDVDMenu selectedmenu = null;
            //set _ignoreSelectionChangefor GUI Update only to true
            _ignoreSelectionChange = true;

            for (uint i = 0; i < count; ++i)
            {
                IDVDMenu menu = Project.GetMenu(i);
                // Menus the project returns as null are skipped and leave their items untouched.
                if (menu == null)
                {
                    continue;
                }

                if (menu.Selected)
                {
                    if (!hasSelection && EditorModel != null)
                    {
                        hasSelection = true;
                        selectedmenu = menu;
                        SelectedMenuColor = new SolidColorBrush(GetColor(Project.Menu_GetMenuSequenceIndex(Project.GetMenuIndex(menu.ObjectId))));
                    }
                    foreach (IMenuListItem ListItem in MenuList)
                    {
                        if (ListItem.ObjectId == menu.ObjectId)
                        {
                            ListItem.IsSelected = true;
                            // An item already in the selection model is not added again, and an
                            // unselected item that is not in it is not removed, so no duplicate
                            // entry is created here.
                            if (MenuSelectionModel.IsSelected(ListItem)) break;

                            MenuSelectionModel.AddItem(ListItem);
                            break;
                        }
                    }
                }
                else
                {
                    foreach (IMenuListItem ListItem in MenuList)
                    {
                        if (ListItem.ObjectId == menu.ObjectId)
                        {
                            ListItem.IsSelected = false;
                            if (!MenuSelectionModel.IsSelected(ListItem)) break;
                            MenuSelectionModel.RemoveItem(ListItem);
                            break;
                        }
                    }
                }
            }

            _ignoreSelectionChange = false;

            // With no selected menu, or no menus at all, the selection is cleared and an open
            // player is closed. Otherwise the player is opened only if the selected menu differs
            // from the previous run or the player is closed. E.g. reselecting the same menu with
            // the player open does nothing.
            if (EditorModel != null)
            {
                if (selectedmenu == null || count == 0)
                {
                    //clear menuselectionList
                    MenuSelectionModel.SelectedItems.Clear();
                    if (EditorModel.IsPlayerOpen())
                    {
                        EditorModel.ClosePlayer();
                    }
                }
                else if ((selectedmenu != null && _prevSelectedMenu != selectedmenu) || !EditorModel.IsPlayerOpen())
                {
                    // Either a new menu was selected or the player is closed - set up the player
                    EditorModel.OpenPlayer(Document, Project, selectedmenu);
                }
            }

            // Stored even when EditorModel is null, so the next call compares against this run's
            // result.
            _prevSelectedMenu = selectedmenu;
        }

        /// <summary>
        /// After a video format change, the menu info for the last selected menu is refreshed later
        /// on the dispatcher. The lambda reads _prevSelectedMenu when it runs, not when it is
        /// queued.
        /// </summary>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            base.OnCommandExecuted(sender, e);

            if (e.CustomCommandInfo.CommandType == typeof(ISetVideoFormatCommand) && EditorModel != null && Document != null && Project != null && _prevSelectedMenu != null)
            {
                AppDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    EditorModel.UpdateMenuInfo(Project, _prevSelectedMenu);
                }));
            }
        }

        private uint GetPageIndex()
        {
            return 0;
        }
        #endregion

        #endregion


        #region Add, Delete and Replace
        public ICommand AddPageCommand
        {
            get { return _addPageCommand; }
        }

        /// <summary>
        /// Accepts only a boxed uint menu index; MenuListItem passes its uint Index, which
        /// satisfies the check. Any other parameter type does nothing.
        /// </summary>
        private void AddPageCommandExecute(object Parameter)
        {
            if (Parameter is uint)
            {
                uint menuIndex = (uint)Parameter;

                IDVDMenuAddPageCommand cmd = CreateCommand<IDVDMenuAddPageCommand>();
                cmd.DVDProjectId = Project.ObjectId;
                cmd.MenuIndex = menuIndex;

                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                }
            }
        }

        public ICommand DeleteMenuCommand
        {
            get { return _deleteMenuCommand; }
        }

        /// <summary>
        /// Deletes the menu passed as parameter, or every selected menu when the parameter is not
        /// an item, e.g. null from MenuListItem. Nothing runs if no id was collected.
        /// </summary>
        private void DeleteMenuCommandExecute(object Parameter)
        {
            IDVDDeleteItemsCommand cmd = CreateCommand<IDVDDeleteItemsCommand>();
            cmd.DVDProjectId = Project.ObjectId;

            IList<ID> itemIDList = new List<ID>();
            if (Parameter is IMenuListItem)
            {
                itemIDList.Add((Parameter as IMenuListItem).ObjectId);
            }
            else
            {
                foreach (IMenuListItem item in MenuSelectionModel.SelectedItems)
                {
                    itemIDList.Add(item.ObjectId);
                }
            }

            if (itemIDList.Count > 0)
            {
                cmd.ItemId = itemIDList;
                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                }
            }
        }

        #endregion
        #region Feature enabled.

        /// <summary>
        /// Fetched on first read and cached; a null result is not cached, so the next read asks
        /// again.
        /// </summary>
        public IPixieHelper IsFeatureEnabled
        {
            get { return _isFetureEnabled ?? (_isFetureEnabled = PublicInterface.Get<IPixieHelper>()); }
        }

        private bool IsMultipleDvdMenusFeatureAllow
        {
            // The feature is looked up by the name of the enum member, used as a string key.
            get { return IsFeatureEnabled[PixieFeatureenum.MultipleDvdMenus.ToString()]; }
        }

        private bool IsDvdMenuExists
        {
            get
            {
                // True as soon as the list holds one item; used to block a second menu when
                // multiple menus are not allowed.
                return MenuList != null && MenuList.Count >= 1;
            }
        }
        #endregion

        #region Add and Delete

        /// <summary>
        /// Test the necessary parts of AddMenu to see if it is possible to add.
        /// </summary>
        /// <param name="DbObjects"></param>
        /// <param name="InsertIndex"></param>
        /// <returns></returns>
        public bool CanAddMenu(IList<IDbObject> DbObjects, int InsertIndex)
        {
            return AddMenuCommand_Do(DbObjects, InsertIndex, true);
        }

        /// <summary>
        /// Adds new menu in the menu
        /// </summary>
        /// <param name="DbObjects"></param>
        /// <param name="InsertIndex"></param>
        public void AddMenuCommand(IList<IDbObject> DbObjects, int InsertIndex)
        {
            AddMenuCommand_Do(DbObjects, InsertIndex, false);
        }

        /// <summary>
        /// Decides from a menu template's operator buttons whether it is a scene selection menu. It
        /// returns true as soon as the buttons include at least one Regular and at least one Root
        /// type. Only records of the DVDMenu asset type that are fx records are considered. Any
        /// missing operator data returns false.
        /// </summary>
        private bool IsSceneSelectionMenu(IDbObject dbObject)
        {
            IOperatorManager operMgr = PublicInterface.Get<IOperatorManager>();
            if (operMgr == null) return false;

            uint dvdMenuTypeId = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDMenu);
            if (dbObject != null && dbObject.Record != null && dbObject.Record.AssetType == dvdMenuTypeId &&
                dbObject.Record is DbFxRecord)
            {
                DbFxRecord dbRec = dbObject.Record as DbFxRecord;
                OperatorId operId = new OperatorId(dbRec.EngineGuid, dbRec.EffectGuid, dbRec.UIGuid);
                IOperatorInitializationData opInitData = operMgr.GetInitializationData(operId);
                if (opInitData == null || opInitData.XML == null) return false;

                IOperatorButtons buttons = operMgr.GetOperatorButtons(opInitData.XML);
                if (buttons == null) return false;

                uint count = buttons.ButtonCount;
                bool hasSceneChapters = false;
                bool hasReturns = false;
                for (uint i = 0; i < count; i++)
                {
                    eMenuButtonType type = buttons.Type(i);
                    if (type == eMenuButtonType.Regular)
                        hasSceneChapters = true;
                    else if (type == eMenuButtonType.Root)
                        hasReturns = true;
                    if (hasReturns && hasSceneChapters)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by CanAddMenu (test only) and the real add. The insert position must lie within
        /// 0..Count inclusive. Every object must have a record of one of the two accepted asset
        /// types, so a single non-menu rejects the whole list, and so does an empty list.
        /// </summary>
        private bool AddMenuCommand_Do(IList<IDbObject> DbObjects, int InsertIndex, bool CanDoTestOnly)
        {
            if (DbObjects != null && InsertIndex >= 0 && InsertIndex <= MenuList.Count)
            {
                IDVDAddItemsCommand cmd = CreateCommand<IDVDAddItemsCommand>();

                cmd.DVDProjectId = Project.ObjectId;
                // Menus go on track 0 with a default duration of 1.0, inserted before the
                // requested position.
                cmd.TrackIndex = 0;
                cmd.DefaultDuration = new MTime(1.0);

                cmd.InsertBeforeIndex = (uint)InsertIndex;

                // Let's iterate all objects and make sure they are proper menus...
                IEnumerable<IDbObject> menuItems = DbObjects.Where(o => o.Record != null && (o.Record.AssetType == _dvdMenuAssetType ||
                        o.Record.AssetType == _dvdMenuAssetTypeCustom));
                if (DbObjects.Count == 0 || DbObjects.Count() != menuItems.Count())
                {
                    return false;
                }

                // Without the multiple-menus feature only the first object is ever added. In a
                // real add, an existing menu shows a message and blocks the add; with no menu yet,
                // dropping several objects shows the message but still adds the first. Test-only
                // runs show no message and do not check for an existing menu.
                if (!IsMultipleDvdMenusFeatureAllow)
                {
                    if (!CanDoTestOnly)  // do not show the message during the drag and drop
                    {
                        if (IsDvdMenuExists)
                        {
                            ShowHDMessage();
                            return false;
                        }
                        else
                        {
                            if (DbObjects.Count > 1)
                            {
                                ShowHDMessage();
                            }
                        }
                    }

                    DbObjects = new List<IDbObject>{ DbObjects.First() };
                }

                foreach (IDbObject dbObject in DbObjects)
                {
                    cmd.AddInsertInfo(new RecordInsertInfo(dbObject.Record.Guid));
                }

                // Test mode returns CanDo without running anything, so a drag can show whether a
                // drop would succeed.
                if (CanDoTestOnly)
                {
                    // Prepare to see if we also can drop
                    return cmd.CanDo();
                }

                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                    return true;
                }
            }
            return false;
        }

        private void ShowHDMessage()
        {
            BraverenMessageBox.Show(StringTranslator.GetString("DVD.DVDEditorNS.DVDEditorControl.MenuList.HDMessage.Content"), StringTranslator.GetString("DVD.DVDEditorNS.DVDEditorControl.MenuList.HDMessage.Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion      //Adding and Deleting Menues

        #region SceneSelection

        /// <summary>
        /// Opens the scene selection dialog for a menu in the list and, on OK, runs the populate
        /// command for it. The item's position in MenuList is used as the menu index, and items not
        /// in the list are ignored.
        /// </summary>
        public void PopulateSceneSelectionCommand(IMenuListItem menu)
        {
            if (menu == null)
                return;

            int menuIndex = MenuList.IndexOf(menu);
            if (menuIndex < 0)
                return;

            ISequence seq = Bucket.GetSequence();
            bool noClips = true;
            bool hasSelectedClips = false;

            // Scans the tracks to learn whether the sequence has any clip and whether any clip is
            // selected; the scan stops at the first selected clip.
            uint nTracks = seq.GetTrackCount();
            for (uint iTrack = 0; iTrack < nTracks; iTrack++)
            {
                ITrack videoTrack = seq.GetTrack(iTrack);
                uint nClips = videoTrack.GetClipCount();
                if (nClips > 0)
                {
                    for (uint iClip = 0; iClip < nClips; iClip++)
                    {
                        if (videoTrack.IsSelected(iClip))
                        {
                            hasSelectedClips = true;
                            break;
                        }
                    }
                    noClips = false;
                    if (hasSelectedClips)
                        break;
                }
            }

            // With no clips at all the chapter wizard cannot run, so only a message is shown.
            if (noClips)
            {
                string caption = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Title");
                string message = StringTranslator.GetString("DVDEditorComponents.CannotRunChapterWizard");
                BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, System.Windows.MessageBoxButton.OK);
                return;
            }

            // The default of 10.0 stays only if seq is null.
            MTime seqDuration = (MTime)10.0;
            if (seq != null)
            {
                seqDuration = seq.ClipDuration;
            }
            // The proposed interval is the sequence length divided by 20 and by 10, rounded up and
            // multiplied by 10, in the same units as these casts. E.g. 600 gives 3, so 30; 250
            // gives 1.25, so 20. It is capped at the sequence length: a sequence of 5 gives 10,
            // which is capped to 5.
            MTime desiredDuration = (MTime)(10.0 * Math.Ceiling((double)(seqDuration / (MTime)20.0 / (MTime)10.0)));
            if (desiredDuration > seqDuration)
            {
                desiredDuration = (MTime)seqDuration.Seconds;
            }

            // Stays 0 without a timeline model or with a zero frame length, which avoids dividing
            // by zero.
            double ticksPerFrame = 0;
            if (TimelineModel != null)
            {
                if (TimelineModel.VideoFormat.FrameLength != 0)
                    ticksPerFrame = (double)((MTime)1.0 / TimelineModel.VideoFormat.FrameLength);
            }

            // The dialog model starts from whether the menu is already part of a scene selection,
            // and gets the same command sequence. It is also told whether any clip is selected and
            // whether the sequence has markers.
            SceneSelModifyMenuModel modifyMenuModel = new SceneSelModifyMenuModel(menu.IsPartOfSceneSelection, desiredDuration, ticksPerFrame);
            modifyMenuModel.CommandSequence = CommandSequence;
            modifyMenuModel.IsAnySelectedItem = hasSelectedClips;
            modifyMenuModel.IsAnyMarker = seq.GetNumberOfMarkers() != 0;
            Window dlgWindow = new ViewDlgWindow(ModelViewManager.GetView(modifyMenuModel), StringTranslator.GetString("DVDEditorComponents.ModifySceneSelMenuDialogTitle") + " - " + menu.Name,
                ViewDlgWindowButtons.Ok | ViewDlgWindowButtons.Cancel, new Size(510.0, 100.0), ViewDlgWindowDefaultButton.Ok);
            dlgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlgWindow.SizeToContent = SizeToContent.WidthAndHeight;
            if (dlgWindow.ShowDialog() == true)
            {
                IDVDPopulateSceneSelectionCommand cmd = CreateCommand<IDVDPopulateSceneSelectionCommand>();
                cmd.DVDProjectId = Project.ObjectId;

                // OptimalInterval is set only when optimal positions were chosen, truncated to
                // whole seconds.
                if (modifyMenuModel.IsOptimalPositions)
                {
                    cmd.OptimalInterval = (int)modifyMenuModel.OptimalInterval.Seconds;
                }
                cmd.TimelineMarkers = modifyMenuModel.IsLinkAtTimelineMarkersChecked;
                cmd.SelectedClipsOnly = modifyMenuModel.UseOnlySelectedClips;
                // MovieEndReturn and ChaptersOnly are the negations of the dialog's
                // return-after-every-chapter and link-chapters-to-buttons choices.
                cmd.MovieEndReturn = !modifyMenuModel.IsReturnAfterEveryChapter;
                cmd.MenuIndex = (uint)menuIndex;
                cmd.ChaptersOnly = !modifyMenuModel.LinkChaptersToMenuButtons;

                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                }
            }

            // The dialog model is shut down whether the dialog was confirmed or cancelled.
            modifyMenuModel.Shutdown();
        }
        #endregion

        #region Replace Menu
        /// <summary>
        /// Check if we can replace a menu.
        /// </summary>
        /// <param name="DbObjects"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        public bool CanReplaceMenu(IList<IDbObject> DbObjects, int Index)
        {
            return ReplaceMenuCommand_Do(DbObjects, Index, true);
        }

        /// <summary>
        /// Method for replacing a menu in the Editor
        /// </summary>
        /// <param name="DbObjects"></param>
        /// <param name="Index"></param>
        public void ReplaceMenuCommand(IList<IDbObject> DbObjects, int Index)
        {
            ReplaceMenuCommand_Do(DbObjects, Index, false);
        }

        /// <summary>
        /// Accepts exactly one object whose record has one of the two menu asset types; more, fewer
        /// or a non-menu return false. In a real replace, the player is closed before the command
        /// runs, and only after CanDo has passed.
        /// </summary>
        private bool ReplaceMenuCommand_Do(IList<IDbObject> DbObjects, int Index, bool CanDoTestOnly)
        {
            if (DbObjects != null && DbObjects.Count == 1 && Index >= 0)
            {
                IDVDSetMenuTemplateCommand cmd = CreateCommand<IDVDSetMenuTemplateCommand>();
                cmd.DVDProjectId = Project.ObjectId;
                cmd.MenuIndex = (uint)Index;
                IDbObject dbObject = DbObjects[0];

                if (dbObject.Record != null &&
                    (dbObject.Record.AssetType == _dvdMenuAssetType ||
                    dbObject.Record.AssetType == _dvdMenuAssetTypeCustom))
                {
                    cmd.MenuTemplate = new RecordInsertInfo(dbObject.Record.Guid);
                    if (CanDoTestOnly)
                    {
                        return cmd.CanDo();
                    }
                    else
                    {
                        if (cmd.CanDo())
                        {
                            if (EditorModel.IsPlayerOpen())
                            {
                                EditorModel.ClosePlayer();
                            }
                            CommandSequence.Execute(cmd);
                            return true;
                        }
                    }

                }
            }
            return false;
        }
        #endregion

        #region Linking non-sceneselection menu 

        /// <summary>
        /// Links a button of the currently selected menu to the menu at MenuIndex. ButtonId is
        /// mapped to the button's RefId through DVDMenuInfo, and the project then gives the link
        /// UID for that RefId in the selected menu. That UID is what the command carries. Any
        /// failed step returns false without running anything.
        /// </summary>
        public bool LinkButtontoMenuCommand(int ButtonId, uint MenuIndex, bool CanDoTestOnly)
        {
            if (DVDMenuInfo == null) return false;

            IDVDLinkButtonToMenuCommand cmd = CreateCommand<IDVDLinkButtonToMenuCommand>();
            cmd.DVDProjectId = Project.ObjectId;
            cmd.MenuIndex = MenuIndex;

            if (ButtonId < 0)
            {
                return false;
            }

            uint uid;
            uint state;

            // The source menu is the first selected list item, not MenuIndex, which names the
            // target.
            int menuIndex = GetSelectedMenuIndex();
            if (menuIndex < 0) return false;

            int refId = -1;
            foreach (IDVDButton button in DVDMenuInfo.Buttons)
            {
                if (button.ButtonId == ButtonId)
                {
                    refId = button.RefId;
                    break;
                }
            }

            // A ButtonId with no matching button in DVDMenuInfo leaves refId at -1 and stops here.
            if (refId == -1) return false;

            if (!Project.MenuRenderID_GetLink((uint)menuIndex, (uint)refId, out uid, out state))
            {
                return false;
            }

            cmd.LinkUID = uid;

            if (CanDoTestOnly)
            {
                return (cmd.CanDo());
            }
            else
            {
                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Set ProgramChainReturn

        /// <summary>
        /// A TargetMenuIndex of -1 means no target and returns false. Any other value is cast to
        /// uint and passed on together with the link UIDs.
        /// </summary>
        public bool DVDSetProgramChainReturnCommand(IList<uint> LinkUids, int TargetMenuIndex, bool CanDoTestOnly)
        {
            IDVDSetProgramChainReturnCommand cmd = CreateCommand<IDVDSetProgramChainReturnCommand>();
            cmd.DVDProjectId = Project.ObjectId;
            cmd.LinkUIDs = LinkUids;

            if (TargetMenuIndex == -1)
            {
                return false;
            }

            cmd.MenuIndex = (uint)TargetMenuIndex;

            if (CanDoTestOnly)
            {
                return (cmd.CanDo());
            }
            else
            {
                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Rearrange
        /// <summary>
        /// Moves the listed menus so they sit before NewIndex; the indices are passed on as given,
        /// with no checks here.
        /// </summary>
        public bool DVDMenuMoveCommand(IList<uint> MenuIndices, uint NewIndex, bool CanDoTestOnly)
        {
            IDVDMenuMoveCommand cmd = CreateCommand<IDVDMenuMoveCommand>();
            cmd.DVDProjectId = Project.ObjectId;

            foreach (uint menuIndex in MenuIndices)
            {
                cmd.AddMenu(menuIndex);
            }
            cmd.InsertBeforeIndex = NewIndex;

            if (CanDoTestOnly)
            {
                return (cmd.CanDo());
            }
            else
            {
                if (cmd.CanDo())
                {
                    CommandSequence.Execute(cmd);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region SetSceneSelectionMode
        /// <summary>
        /// Runs a menu sort command for the item's position in MenuList; an item that is not in the
        /// list does nothing.
        /// </summary>
        public void SetSceneSelectionModeCommand(IMenuListItem menuItem)
        {
            IDVDMenuSortCommand cmd = CreateCommand<IDVDMenuSortCommand>();
            cmd.DVDProjectId = Project.ObjectId;

            int menuIndex = MenuList.IndexOf(menuItem);
            if (menuIndex < 0)
                return;

            cmd.MenuIndex = (uint)menuIndex;
            if (cmd.CanDo())
            {
                CommandSequence.Execute(cmd);
            }
        }

        /// <summary>
        /// Connects or disconnects two menus by their project indexes; both item callers pass the
        /// right-hand item as A and the left-hand item as B.
        /// </summary>
        private void ToggleLinkCommand(IMenuListItem menuA, IMenuListItem menuB, bool isConnected)
        {
            IDVDMenusConnectCommand cmd = CreateCommand<IDVDMenusConnectCommand>();
            cmd.DVDProjectId = Project.ObjectId;
            cmd.MenuIndexA = menuA.Index;
            cmd.MenuIndexB = menuB.Index;
            cmd.Connected = isConnected;

            if (cmd.CanDo())
            {
                CommandSequence.Execute(cmd);
            }
        }

        #endregion

        #region MenuListItem
        /// <summary>
        /// Bindable state for one menu row. It keeps a back reference to its parent model and reads
        /// MenuList to find its neighbours, so position-based properties are only meaningful while
        /// the item is in that list.
        /// </summary>
        internal class MenuListItem : IMenuListItem, INotifyPropertyChanged
        {
            private DVDMenuListModel _model;

            private ModelCommand _addPageCommand;
            private ModelCommand _deleteMenuCommand;
            private ModelCommand _toggleGroupLinkLeftCommand;
            private ModelCommand _toggleGroupLinkRightCommand;

            private ID _pageRenderedID;
            private uint _index;
            private string _name;
            private ID _objectId;
            private IImageSource _menuThumbnail;
            private SolidColorBrush _color;
            private bool _isReachable;
            private bool _isSelected;
            private bool _isButtonTarget;
            private bool _isMouseOverLeftButton;
            private bool _isMouseOverRightButton;
            private eNextPreviousButtonState _nextButtonState;
            private eNextPreviousButtonState _previousButtonState;
            private bool _isPartOfSceneSelection;
            private bool _isLoading;
            private bool _isReloading;
            /// <summary>
            /// Starts true, so a new item shows auto mode until UpdateMenuListItem copies the
            /// menu's setting.
            /// </summary>
            private bool _isAutoMode = true;

            public MenuListItem(DVDMenuListModel parentModel)
            {
                _model = parentModel;

                _addPageCommand = new ModelCommand(AddPageCommandExecute);
                _deleteMenuCommand = new ModelCommand(DeleteMenuCommandExecute);
                _toggleGroupLinkLeftCommand = new ModelCommand(ToggleGroupLinkLeftCommandExecute);
                _toggleGroupLinkRightCommand = new ModelCommand(ToggleGroupLinkRightCommandExecute);
            }

            #region Commands

            public ICommand AddPageCommand
            {
                get { return _addPageCommand; }
            }

            private void AddPageCommandExecute(object Parameter)
            {
                // The boxed uint Index passes the parent's uint check, so the page is added to
                // this item's project menu.
                _model.AddPageCommandExecute(Index);
            }

            public ICommand DeleteMenuCommand
            {
                get { return _deleteMenuCommand; }
            }

            private void DeleteMenuCommandExecute(object Parameter)
            {
                // Passes null, so the parent deletes the whole selection and not only this item.
                _model.DeleteMenuCommandExecute(null);
            }

            public ICommand ToggleGroupLinkLeftCommand
            {
                get { return _toggleGroupLinkLeftCommand; }
            }

            /// <summary>
            /// The Connected flag comes from this item's NextButtonState: anything other than
            /// Inactive asks to connect. Nothing happens for the first item, which has no left
            /// neighbour.
            /// </summary>
            private void ToggleGroupLinkLeftCommandExecute(object Parameter)
            {
                bool isNormalCopyState = NextButtonState != eNextPreviousButtonState.Inactive;
                int leftMenuIndex = _model.MenuList.IndexOf(this) - 1;
                if (leftMenuIndex >= 0)
                {
                    _model.ToggleLinkCommand(this, _model.MenuList[leftMenuIndex], isNormalCopyState);
                }
            }

            public ICommand ToggleGroupLinkRightCommand
            {
                get { return _toggleGroupLinkRightCommand; }
            }

            /// <summary>
            /// Works like the left case but with the right neighbour, which becomes menu A; nothing
            /// happens for the last item.
            /// </summary>
            private void ToggleGroupLinkRightCommandExecute(object Parameter)
            {
                bool isNormalCopyState = NextButtonState != eNextPreviousButtonState.Inactive;
                int rightMenuIndex = _model.MenuList.IndexOf(this) + 1;
                if (_model.MenuList.Count > rightMenuIndex)
                {
                    _model.ToggleLinkCommand(_model.MenuList[rightMenuIndex], this, isNormalCopyState);
                }
            }
            #endregion

            #region Properties

            public ID PageRendererID
            {
                get { return _pageRenderedID; }
                set
                {
                    if (_pageRenderedID == value) return;
                    _pageRenderedID = value;
                    OnPropertyChanged("PageRendererID");
                }
            }

            public uint Index
            {
                get { return _index; }
                set
                {
                    // Unlike most setters here, this raises a change on every assignment, even
                    // with an equal value.
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }

            public string Name
            {
                get { return _name; }
                set
                {
                    if (_name == value) return;
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }

            public ID ObjectId
            {
                get { return _objectId; }
                set
                {
                    if (_objectId == value) return;
                    _objectId = value;
                    OnPropertyChanged("ObjectId");
                }
            }

            public IImageSource MenuThumbnail
            {
                get { return _menuThumbnail; }
                set
                {
                    if (_menuThumbnail == value) return;
                    _menuThumbnail = value;
                    OnPropertyChanged("MenuThumbnail");
                }
            }

            public SolidColorBrush Color
            {
                get { return _color; }
                set
                {
                    if (_color == value) return;
                    _color = value;
                    OnPropertyChanged("Color");
                }
            }

            public bool IsReachable
            {
                get { return _isReachable; }
                set
                {
                    if (_isReachable == value) return;
                    _isReachable = value;
                    OnPropertyChanged("IsReachable");
                }
            }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (value == _isSelected) return;
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }

            public bool IsButtonTarget
            {
                get { return _isButtonTarget; }
                set
                {
                    if (value == _isButtonTarget) return;
                    _isButtonTarget = value;
                    OnPropertyChanged("IsButtonTarget");
                }
            }

            /// <summary>
            /// Computed from the list: true only when this item and its right neighbour are both
            /// part of a scene selection. E.g. with A and B in a scene selection and C not, B shows
            /// its left button and hides its right one. It raises no change of its own;
            /// UpdateGroupLinkVisible does.
            /// </summary>
            public bool IsRightGroupBtnVisible
            {
                get {
                    int rightMenuIndex = _model.MenuList.IndexOf(this) + 1;
                    return (_model.MenuList.Count > rightMenuIndex) && (IsPartOfSceneSelection && _model.MenuList[rightMenuIndex].IsPartOfSceneSelection);
                }
            }

            /// <summary>
            /// Mirror of the right-hand check, using the left neighbour; the first item never shows
            /// it.
            /// </summary>
            public bool IsLeftGroupBtnVisible
            {
                get {
                    int leftMenuIndex = _model.MenuList.IndexOf(this) - 1;
                    return (leftMenuIndex >= 0) && (IsPartOfSceneSelection && _model.MenuList[leftMenuIndex].IsPartOfSceneSelection);
                }
            }

            /// <summary>
            /// Mirrors the hover onto the left neighbour's right button so the shared link button
            /// highlights on both items. The field is set before the neighbour is told, so when the
            /// neighbour mirrors back, the equality check ends the exchange.
            /// </summary>
            public bool IsMouseOverLeftButton
            {
                get{ return _isMouseOverLeftButton; }
                set
                {
                    if (_isMouseOverLeftButton != value)
                    {
                        _isMouseOverLeftButton = value;
                        int currentIndex = _model.MenuList.IndexOf(this);
                        if (currentIndex > 0)
                            ((MenuListItem)_model.MenuList[currentIndex - 1]).IsMouseOverRightButton = value;
                        OnPropertyChanged("IsMouseOverLeftButton");
                    }
                }
            }

            public bool IsMouseOverRightButton
            {
                get { return _isMouseOverRightButton; }
                // Mirrors onto the right neighbour's left button; the order inside the setter ends
                // the back-and-forth, as in the left case.
                set
                {
                    if (_isMouseOverRightButton != value)
                    {
                        _isMouseOverRightButton = value;
                        int currentIndex = _model.MenuList.IndexOf(this);
                        if (_model.MenuList.Count > (currentIndex + 1))
                            ((MenuListItem)_model.MenuList[currentIndex + 1]).IsMouseOverLeftButton = value;
                        OnPropertyChanged("IsMouseOverRightButton");
                    }
                }
            }

            /// <summary>
            /// The right neighbour's colour, or this item's own colour for the last item.
            /// </summary>
            public SolidColorBrush ColorOfRigthBtn
            {
                get
                {
                    int rightMenuIndex = _model.MenuList.IndexOf(this) + 1;
                    return (_model.MenuList.Count > rightMenuIndex) ? _model.MenuList[rightMenuIndex].Color : Color;
                }
            }

            /// <summary>
            /// Raises every neighbour-based property plus both button states, so bindings re-read
            /// them after items are added, removed or updated around this one.
            /// </summary>
            public void UpdateGroupLinkVisible()
            {
                OnPropertyChanged("IsRightGroupBtnVisible");
                OnPropertyChanged("IsLeftGroupBtnVisible");
                OnPropertyChanged("ColorOfRigthBtn");

                OnPropertyChanged("NextButtonState");
                OnPropertyChanged("PreviousButtonState");
            }

            public eNextPreviousButtonState NextButtonState
            {
                get { return _nextButtonState; }
                set
                {
                    if (_nextButtonState == value) return;
                    _nextButtonState = value;
                    OnPropertyChanged("NextButtonState");
                }
            }

            public eNextPreviousButtonState PreviousButtonState
            {
                get { return _previousButtonState; }
                set
                {
                    if (_previousButtonState == value) return;
                    _previousButtonState = value;
                    OnPropertyChanged("PreviousButtonState");
                }
            }

            public bool IsPartOfSceneSelection
            {
                get { return _isPartOfSceneSelection; }
                set
                {
                    if (_isPartOfSceneSelection == value) return;
                    _isPartOfSceneSelection = value;
                    OnPropertyChanged("IsPartOfSceneSelection");
                }
            }

            public bool IsAutoMode
            {
                get { return _isAutoMode; }
                set
                {
                    if (_isAutoMode == value) return;
                    _isAutoMode = value;
                    OnPropertyChanged("IsAutoMode");
                }
            }

            public bool IsLoading
            {
                get { return _isLoading; }
                set
                {
                    if (_isLoading == value) return;
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }

            public bool IsReloading
            {
                get { return _isReloading; }
                set
                {
                    if (_isReloading == value) return;
                    _isReloading = value;
                    OnPropertyChanged("IsReloading");
                }
            }
            #endregion

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises only for listeners attached at the time of the call; without listeners
            /// nothing happens.
            /// </summary>
            private void OnPropertyChanged(string PropertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
                }
            }

            #endregion
        }
        #endregion
    }
}
