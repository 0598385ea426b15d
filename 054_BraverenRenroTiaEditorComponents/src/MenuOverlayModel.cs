/*
 * Keeps a bindable list of overlay rectangles, one for each regular button on page 0 of the
 * selected DVD menu, with each button's geometry scaled to the overlay size and its link target
 * shown as a label, colour and tooltip. The view feeds in mouse positions and overlay sizes, and
 * the hit test marks at most one rectangle as hovered. Click and drop handlers build project
 * commands, check them with CanDo and run them through CommandSequence. These commands replace the
 * menu template, link a button to a menu or a chapter anchor, set a return command or select
 * buttons. Refresh builds nothing until both a selected menu and a non-empty overlay size are
 * known. It runs when the overlay becomes visible, when the size changes, on InitializeModel, and
 * when a document change modifies the selected menu.
 */
#region Using directives

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class MenuOverlayModel : BaseDVDEditorModel, IMenuOverlayModel
    {

        #region Member

        private bool _isVisible = true;
        private ObservableCollection<IOverlayInfoItem> _overlayInfo = new ObservableCollection<IOverlayInfoItem>();
        /// <summary>
        /// The menu whose buttons are shown. It is null until InitializeModel or OnUpdate finds a
        /// menu with Selected set; while it is null, Refresh exits and the command methods do
        /// nothing or return false.
        /// </summary>
        private IDVDMenu _currSelectedMenu = null;
        /// <summary>
        /// Starts as Size.Empty, so Refresh leaves the list untouched until
        /// UpdateOverlaySizeCommand supplies a real size.
        /// </summary>
        private Size _overlaySize = Size.Empty;
        /// <summary>
        /// The last position reported by the view, kept so that Refresh can run the hit test again
        /// against rebuilt rectangles.
        /// </summary>
        private Point _currMousePosition;
        private Cursor _moveCursor;
        /// <summary>
        /// The asset type id of DVD menus, resolved once in the constructor and used to pick menu
        /// templates out of dropped database objects.
        /// </summary>
        private uint _menuAssetType;
        /// <summary>
        /// Localized tooltip text, loaded once in the constructor and reused on every Refresh.
        /// </summary>
        string _unlinkedButton;
        string _linkedToMenu;
        string _linkedToChapter;

        #endregion Member

        #region IMenuOverlayModel

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                OnPropertyChanged("IsVisible");

                // Only becoming visible triggers a rebuild; hiding leaves OverlayInfo exactly as
                // it was.
                if (_isVisible)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Walks the list in order and marks only the first rectangle containing the mouse, with
        /// all four edges inclusive. Every later rectangle is cleared even if it overlaps the
        /// point, so at most one item is hovered. For example, with X=10 and Width=20 the range is
        /// 10 to 30, so a point at X=30 still hits.
        /// </summary>
        private void UpdateRectangleHit()
        {
            // Check if mouse is in any rectangle.
            bool found = false;
            foreach (IOverlayInfoItem info in OverlayInfo)
            {
                if (found)
                {
                    info.IsMouseInRect = false;
                    continue;
                }

                if (_currMousePosition.X >= info.X &&
                    _currMousePosition.X <= info.X + info.Width &&
                    _currMousePosition.Y >= info.Y &&
                    _currMousePosition.Y <= info.Y + info.Height)
                {
                    info.IsMouseInRect = true;
                    found = true;
                }
                else
                {
                    info.IsMouseInRect = false;
                }
            }
        }

        /// <summary>
        /// Clears hover flags without touching _currMousePosition, so the next Refresh or position
        /// update applies the stored point again.
        /// </summary>
        public void ClearIsMouseInRect()
        {
            foreach (IOverlayInfoItem info in OverlayInfo)
            {
                info.IsMouseInRect = false;
            }
        }
        public void UpdateOverlayMousePosition(Point pos)
        {
            _currMousePosition = pos;
            UpdateRectangleHit();
        }

        public void UpdateOverlaySizeCommand(Size newSize)
        {
            // Passing Size.Empty here makes Refresh return early and keeps the previous
            // rectangles.
            _overlaySize = newSize;
            Refresh();
        }

        /// <summary>
        /// Expects CanReplaceMenuCommand to have passed, because Project and _currSelectedMenu are
        /// dereferenced without checks. Null objects and non-menu assets are skipped. The first
        /// menu asset whose command passes CanDo replaces the selected menu's template, and the
        /// loop stops there, so later dropped menus are ignored.
        /// </summary>
        public void ReplaceMenuCommand(IList<IDbObject> DbObjects)
        {
            foreach (IDbObject obj in DbObjects)
            {
                if (obj != null && obj.Record != null && obj.Record.AssetType == _menuAssetType)
                {
                    IDVDSetMenuTemplateCommand cmd = (IDVDSetMenuTemplateCommand)CreateCommand<IDVDSetMenuTemplateCommand>();
                    cmd.DVDProjectId = Project.ObjectId;
                    cmd.MenuIndex = Project.GetMenuIndex(this._currSelectedMenu.ObjectId);
                    cmd.MenuTemplate = new RecordInsertInfo(obj.Record.Guid);
                    if (cmd.CanDo())
                    {
                        // The player is closed only once the command is known to be valid, right
                        // before it executes.
                        if (EditorModel.IsPlayerOpen())
                        {
                            EditorModel.ClosePlayer();
                        }

                        CommandSequence.Execute(cmd);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True only with an open project, a selected menu and at least one dropped object of the
        /// menu asset type.
        /// </summary>
        public bool CanReplaceMenuCommand(List<IDbObject> dbObjects)
        {

            if (Project != null &&
                DbObjectsContains(_menuAssetType, dbObjects) &&
                _currSelectedMenu != null)
            {
                return true;
            }

            return false;
        }

        private bool DbObjectsContains(uint DbAssetType, IList<IDbObject> DbObjects)
        {
            // Returns on the first match; an empty list gives false.
            foreach (IDbObject obj in DbObjects)
            {
                if (obj.Record != null && obj.Record.AssetType == DbAssetType)
                {
                    return true;
                }
            }

            return false;
        }

        // Link a return command (NONE or TO_ALIAS) 
        // LinkUids can be lists of buttons or chapters.
        // Note: targetItem is only used for getting the link UID to set command TargetUID.
        internal bool DVDSetProgramChainReturnCommand(IOverlayInfoItem targetItem, IList<uint> LinkUids, bool CanDoTestOnly)
        {
            // Sets a return command on the selected menu's button. The button's ButtonRefId is
            // turned into a link through MenuRenderID_GetLink, and that link becomes the command
            // target.
            if (Project == null || targetItem == null)
                return false;

            IDVDSetProgramChainReturnCommand setPgcCommand = (IDVDSetProgramChainReturnCommand)CreateCommand<IDVDSetProgramChainReturnCommand>();

            setPgcCommand.DVDProjectId = Project.ObjectId;
            setPgcCommand.LinkUIDs = LinkUids;
            if (_currSelectedMenu == null)
                return false;
            uint menuIndex = Project.GetMenuIndex(_currSelectedMenu.ObjectId);

            // -1 marks a button with no render id. Without this check, the uint cast below would
            // turn it into 4294967295.
            if (targetItem.ButtonRefId == -1)
                return false;
            uint menderLinkUid, nextLinkUid;
            // Of the two link UIDs returned, this method targets the first, while Refresh uses the
            // second for button names and link targets.
            if (!Project.MenuRenderID_GetLink(menuIndex, (uint)targetItem.ButtonRefId, out menderLinkUid, out nextLinkUid))
                return false;

            setPgcCommand.TargetLinkUID = menderLinkUid;

            // In test mode the command is built and checked but never executed, so a caller can
            // ask whether the action would be allowed without changing the project.
            if (CanDoTestOnly)
            {
                return setPgcCommand.CanDo();
            }

            if (setPgcCommand.CanDo())
            {
                CommandSequence.Execute(setPgcCommand);
                return true;
            }

            return false;
        }

        public bool DVDLinkAnchorToButtonCommand(IOverlayInfoItem targetItem, IChapterListItem item, bool CanDoTestOnly)
        {
            // The chapter item is not null-checked, so callers must pass one.
            if (Project == null || targetItem == null || this._currSelectedMenu == null)
                return false;

            IDVDLinkAnchorToLayerCommand linkAnchorToButtonCmd = (IDVDLinkAnchorToLayerCommand)CreateCommand<IDVDLinkAnchorToLayerCommand>();

            linkAnchorToButtonCmd.DVDProjectId = Project.ObjectId;
            linkAnchorToButtonCmd.AnchorUID = item.UID;
            int id = targetItem.ButtonRefId;
            if (id == -1)
                return false;

            // Unlike the other link methods, this uses ButtonRefId directly as the layer id and
            // does not resolve a link UID.
            linkAnchorToButtonCmd.LayerID = id;
            uint menuIndex = Project.GetMenuIndex(this._currSelectedMenu.ObjectId);
            linkAnchorToButtonCmd.MenuIndex = menuIndex;
            // PageIndex is always 0 here.
            linkAnchorToButtonCmd.PageIndex = this.PageIndex;

            if (CanDoTestOnly)
            {
                return linkAnchorToButtonCmd.CanDo();
            }

            if (linkAnchorToButtonCmd.CanDo())
            {
                CommandSequence.Execute(linkAnchorToButtonCmd);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses only the first dropped menu as the target and resolves the source button's link in
        /// the same way as DVDSetProgramChainReturnCommand.
        /// </summary>
        public bool LinkButtontoMenuCommand(IOverlayInfoItem targetItem, IList<IDVDMenu> DroppedMenus, bool CanDoTestOnly)
        {
            if (Project == null || _currSelectedMenu == null || targetItem == null)
                return false;

            IDVDLinkButtonToMenuCommand linkButtonToMenuCommand = (IDVDLinkButtonToMenuCommand)CreateCommand<IDVDLinkButtonToMenuCommand>();

            linkButtonToMenuCommand.DVDProjectId = Project.ObjectId;
            // The command object is already created, but an empty or null drop list returns false
            // before it is used.
            if (DroppedMenus == null || DroppedMenus.Count == 0)
                return false;
            linkButtonToMenuCommand.MenuIndex = Project.GetMenuIndex(DroppedMenus[0].ObjectId);
            int id = targetItem.ButtonRefId;
            if (id == -1)
                return false;

            uint menuIndex = Project.GetMenuIndex(_currSelectedMenu.ObjectId);
            uint menderLinkUid, nextLinkUid;
            if (!Project.MenuRenderID_GetLink(menuIndex, (uint)id, out menderLinkUid, out nextLinkUid))
                return false;

            linkButtonToMenuCommand.LinkUID = menderLinkUid;

            if (CanDoTestOnly)
            {
                return linkButtonToMenuCommand.CanDo();
            }

            if (linkButtonToMenuCommand.CanDo())
            {
                CommandSequence.Execute(linkButtonToMenuCommand);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The item is not null-checked because ButtonRefId is read directly. The command runs
        /// without a CanDo check.
        /// </summary>
        public void SelectButtonCommand(IOverlayInfoItem targetItem)
        {
            if (Project == null || _currSelectedMenu == null)
                return;

            IDVDMenuSelectButtonCommand selectCommand = (IDVDMenuSelectButtonCommand)CreateCommand<IDVDMenuSelectButtonCommand>();

            selectCommand.DVDProjectId = Project.ObjectId;
            selectCommand.MenuIndex = Project.GetMenuIndex(_currSelectedMenu.ObjectId);
            selectCommand.RefID = targetItem.ButtonRefId;
            selectCommand.ButtonSelectionType = SelectionType.Exclusive;
            // Modifiers must equal exactly Control or exactly Shift to extend the selection. With
            // Control and Shift held together the value matches neither, so the selection stays
            // Exclusive.
            if ((Keyboard.Modifiers == ModifierKeys.Control) ||
                 (Keyboard.Modifiers == ModifierKeys.Shift))
            {
                selectCommand.ButtonSelectionType = SelectionType.Extend;
            }

            CommandSequence.Execute(selectCommand);
        }

        public ObservableCollection<IOverlayInfoItem> OverlayInfo
        {
            get
            {
                return _overlayInfo;
            }

            // Raises the change notification even when the same collection is assigned again.
            set
            {
                _overlayInfo = value;
                OnPropertyChanged("OverlayInfo");
            }
        }

        /// <summary>
        /// A plain holder for the button id list returned by GetDVDButtonInfo.
        /// </summary>
        private class DVDButtonInfo : IDVDButtonInfo
        {
            private IList<int> _buttonIds;
            public IList<int> ButtonIds
            {
                get
                {
                    return _buttonIds;
                }
                set
                {
                    _buttonIds = value;
                }
            }
        }
        #endregion IMenuOverlayModel

        #region internal class OverlayInfoItem

        /// <summary>
        /// A bindable state for one overlay rectangle. Every setter skips equal values, so when
        /// Refresh reassigns all properties on a reused item, only real changes reach the bindings.
        /// The back-reference to the model lets the item list menus and link itself.
        /// </summary>
        internal class OverlayInfoItem : IOverlayInfoItem, INotifyPropertyChanged
        {
            private double _x;
            private double _y;
            private double _width;
            private double _height;
            private bool _isMouseInRect = false;
            private string _toolTip;
            private string _linkedToolTip;
            private string _buttonName;
            private int _buttonId;
            private int _buttonRefId;
            private bool _moreThanOneMenu;
            /// <summary>
            /// Replaced on every Refresh, so this default appears only before the first one.
            /// </summary>
            private Brush _backgroundColor = new SolidColorBrush(Colors.White);
            private string _info = string.Empty;
            private bool _isLinked = true;
            private eMenuButtonType _buttonType = eMenuButtonType.Regular;
            private Cursor _cursor;
            private IMenuOverlayModel _myModel;
            #region Constructor

            public OverlayInfoItem(IMenuOverlayModel model, Cursor _moveCursor)
            {
                MyModel = model;
                _cursor = _moveCursor;
            }

            #endregion Constructor

            #region Public Functions

            public Cursor MyCursor
            {
                get
                {
                    return _cursor;
                }
            }

            public IMenuOverlayModel MyModel
            {
                get
                {
                    return _myModel;
                }

                private set
                {
                    _myModel = value;
                    OnPropertyChanged("MyModel");
                }
            }

            /// <summary>
            /// GetMenus is private on MenuOverlayModel and reachable only because this class is
            /// nested inside it. Any other IMenuOverlayModel implementation yields null.
            /// </summary>
            public IList<IDVDMenuItem> GetMenus()
            {
                if (MyModel == null)
                    return null;
                if (MyModel is MenuOverlayModel)
                    return (MyModel as MenuOverlayModel).GetMenus();
                return null;

            }

            /// <summary>
            /// Runs the link for real, not in test mode, with the chosen menu as the only list
            /// entry; the success flag is discarded.
            /// </summary>
            public void LinkButtontoMenuCommand(IDVDMenu menu)
            {
                if (MyModel == null)
                    return;
                if (MyModel is MenuOverlayModel)
                {
                    IList<IDVDMenu> tempList = new List<IDVDMenu>();
                    tempList.Add(menu);
                    (MyModel as MenuOverlayModel).LinkButtontoMenuCommand(this, tempList, false);
                }

            }

            /// <summary>
            /// X Coordination for Overlay Rectangle
            /// </summary>
            public double X
            {
                get
                {
                    return _x;
                }

                set
                {
                    if (value == _x)
                        return;
                    _x = value;
                    OnPropertyChanged("X");
                }
            }

            /// <summary>
            /// Y Coordination for Overlay Rectangle
            /// </summary>
            public double Y
            {
                get
                {
                    return _y;
                }

                set
                {
                    if (value == _y)
                        return;
                    _y = value;
                    OnPropertyChanged("Y");
                }
            }

            /// <summary>
            /// Width for Overlay Rectangle
            /// </summary>
            public double Width
            {
                get
                {
                    return _width;
                }

                set
                {
                    if (value == _width)
                        return;
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }

            /// <summary>
            /// Height for Overlay Rectangle
            /// </summary>
            public double Height
            {
                get
                {
                    return _height;
                }

                set
                {
                    if (value == _height)
                        return;
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }

            /// <summary>
            /// Is mouse hover Overlay Rectangle
            /// </summary>
            public bool IsMouseInRect
            {
                get
                {
                    return _isMouseInRect;
                }

                set
                {
                    if (_isMouseInRect == value)
                        return;
                    _isMouseInRect = value;
                    OnPropertyChanged("IsMouseInRect");
                }
            }

            public Brush BackgroundColor
            {
                get
                {
                    return _backgroundColor;
                }

                set
                {
                    // Brushes are compared by reference, so a new brush object of the same colour
                    // still raises a change.
                    if (value == _backgroundColor)
                        return;
                    _backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }

            /// <summary>
            /// The Information about button's external link
            /// </summary>
            public string Info
            {
                get
                {
                    return _info;
                }

                set
                {
                    if (_info == value)
                        return;
                    _info = value;
                    OnPropertyChanged("Info");
                }
            }

            /// <summary>
            /// Whether external link exists or not
            /// </summary>
            public bool IsLinked
            {
                get
                {
                    return _isLinked;
                }

                set
                {
                    if (value == _isLinked)
                        return;
                    _isLinked = value;
                    OnPropertyChanged("IsLinked");
                }
            }

            /// <summary>
            /// Tool Tip for OverlayRectangle, will be changed by usage scenario
            /// </summary>
            public string ToolTip
            {
                get
                {
                    return _toolTip;
                }

                set
                {
                    if (_toolTip == value)
                        return;
                    _toolTip = value;
                    OnPropertyChanged("ToolTip");
                }
            }

            /// <summary>
            /// Tool Tip for button linked state display
            /// </summary>
            public string LinkedToolTip
            {
                get
                {
                    return _linkedToolTip;
                }

                set
                {
                    if (_linkedToolTip == value)
                        return;
                    _linkedToolTip = value;
                    OnPropertyChanged("LinkedToolTip");
                }
            }

            public eMenuButtonType ButtonType
            {
                get
                {
                    return _buttonType;
                }

                set
                {
                    if (_buttonType == value)
                        return;
                    _buttonType = value;
                    OnPropertyChanged("ButtonType");
                }
            }

            public string ButtonName
            {
                get
                {
                    return _buttonName;
                }

                set
                {
                    if (_buttonName == value)
                        return;
                    _buttonName = value;
                    OnPropertyChanged("ButtonName");
                }
            }

            public int ButtonId
            {
                get
                {
                    return _buttonId;
                }

                set
                {
                    if (_buttonId == value)
                        return;
                    _buttonId = value;
                    OnPropertyChanged("ButtonId");
                }
            }

            public int ButtonRefId
            {
                get
                {
                    return _buttonRefId;
                }

                set
                {
                    if (_buttonRefId == value)
                        return;
                    _buttonRefId = value;
                    OnPropertyChanged("ButtonRefId");
                }
            }
            public bool MoreThanOneMenu
            {
                get
                {
                    return _moreThanOneMenu;
                }

                set
                {
                    if (value == _moreThanOneMenu)
                        return;
                    _moreThanOneMenu = value;
                    OnPropertyChanged("MoreThanOneMenu");
                }
            }

            #endregion Public Functions

            private void OnPropertyChanged(string PropertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
        #endregion internal class OverlayInfoItem

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MenuOverlayModel()
        {
            _unlinkedButton = StringTranslator.GetString("DVDEditorComponents.MenuOverlay.UnlinkedButton");
            _linkedToMenu = StringTranslator.GetString("DVDEditorComponents.MenuOverlay.ButtonLinkedToMenu");
            _linkedToChapter = StringTranslator.GetString("DVDEditorComponents.MenuOverlay.ButtonLinkedToChapterMarker");
            // Falls back to the hand cursor when the skin resource supplies no cursor.
            _moveCursor = (Application.Current.FindResource("Skin02_TimelineCursorMove") as CursorHelper).Cursor;
            if (_moveCursor == null)
            {
                _moveCursor = Cursors.Hand;
            }
            // Resolved once here, because ReplaceMenuCommand and CanReplaceMenuCommand compare
            // against it on every call.
            _menuAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDMenu);
        }

        #endregion Constructor

        #region IModel

        /// <summary>
        /// The description of the model.
        /// </summary>
        public override string Description
        {
            get { return "Menu Overlay Model"; }
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        #endregion IModel

        #region BaseDVDEditorModel

        public override void InitializeModel()
        {
            // Brings the document snapshot up to date before the project's menus are read.
            Document.Refresh();
            _currSelectedMenu = null;
            // Takes the first menu, in index order, whose Selected flag is set. If none is
            // selected, the field stays null and the Refresh below exits at once.
            for (uint i = 0; i < Project.MenuCount; ++i)
            {
                IDVDMenu menu = Project.GetMenu(i);
                if (menu.Selected)
                {
                    _currSelectedMenu = menu;
                    break;
                }
            }
            Refresh();
        }

        public override void OnDocumentSet()
        {
        }

        protected override void ForceDocumentUpdate()
        {
            // Forced updates follow the same path as ordinary document changes.
            OnUpdate();
        }

        public override void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs ChangedArgs)
        {
            base.OnDocumentChangedUIThread(SenderDocument, ChangedArgs);

            // Close and object-deletion changes do not go through OnUpdate, so the overlay keeps
            // its current items for them.
            if (ChangedArgs.ChangeType == DocumentChangeType.Close ||
                ChangedArgs.ChangeType == DocumentChangeType.OBJECT_DELETED)
            {
                return;
            }

            OnUpdate();
        }

        #endregion BaseDVDEditorModel

        #region IBaseDVDEditorComponentsModel

        /// <summary>
        /// Wraps the item's ButtonId, not its ButtonRefId, in a single-entry list; a null item
        /// gives null.
        /// </summary>
        public IDVDButtonInfo GetDVDButtonInfo(IOverlayInfoItem overlayInfo)
        {
            if (overlayInfo == null)
                return null;

            DVDButtonInfo info = new DVDButtonInfo();
            info.ButtonIds = new List<int>();
            info.ButtonIds.Add(overlayInfo.ButtonId);
            return info;

        }

        #endregion IBaseDVDEditorComponentsModel

        #region Private Functions

        class DVDMenuItem : IDVDMenuItem
        {
            public string Name { get; set; }
            public IDVDMenu Menu { get; set; }

        }

        /// <summary>
        /// Lists every menu except the selected one, which must be non-null when the project has
        /// menus. Each entry is named with the label followed by the menu index plus one, so the
        /// menu at index 2 is shown with the number 3.
        /// </summary>
        private IList<IDVDMenuItem> GetMenus()
        {
            if (Project == null)
                return null;

            uint count = Project.MenuCount;
            IList<IDVDMenuItem> menuList = new List<IDVDMenuItem>();
            string MenuLabel = StringTranslator.GetString("DVD.ToolTip.Menu");
            for (uint i = 0; i < count; ++i)
            {
                IDVDMenu menu = Project.GetMenu(i);
                if (menu.ObjectId == _currSelectedMenu.ObjectId)
                    continue;

                IDVDMenuItem item = new DVDMenuItem();
                uint menuIndex = Project.GetMenuIndex(menu.ObjectId);
                string name = MenuLabel + " " + (menuIndex + 1);
                item.Name = name;
                item.Menu = menu;
                menuList.Add(item);
            }
            return menuList;
        }

        /// <summary>
        /// Called when a Update is required.
        /// </summary>
        private void OnUpdate()
        {
            if (Document == null)
            {
                // Invalid Model
                return;
            }

            // The change list is processed here; a null list means there is nothing to examine.
            IList<ObjectChangedInfo> changes = Document.Refresh();

            if (changes == null)
            {
                return;
            }

            bool needRefreshMenu = false;
            foreach (ObjectChangedInfo info in changes)
            {
                #region Object Changed
                // Only modified objects that are menus with Selected set matter; all other changes
                // are ignored.
                if (info.ChangeType == ObjectChangeType.Modified)
                {
                    IObjectSnapshot changedObject = Document.GetObject(info.ObjectId);
                    if (changedObject != null)
                    {
                        if (changedObject.Is<IDVDMenu>())
                        {
                            IDVDMenu changedMenu = changedObject.As<IDVDMenu>();
                            if (changedMenu.Selected != true)
                                continue;
                            // A change to the menu already shown only sets the flag, so several
                            // changes to it cause a single Refresh after the loop.
                            if (_currSelectedMenu != null && changedMenu.ObjectId == _currSelectedMenu.ObjectId)
                            {
                                needRefreshMenu = true;
                                continue;
                            }
                            // A different menu becoming selected replaces the current one. The
                            // method then returns at once, without calling Refresh and without
                            // examining the remaining changes.
                            _currSelectedMenu = changedMenu;
                            return;
                        }
                    }
                }
                #endregion Object Changed
            }

            if (needRefreshMenu)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Page Index
        /// </summary>
        private uint PageIndex
        {
            // Fixed at 0, matching the page 0 that Refresh hard-codes for button counts and names.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Refresh
        /// </summary>
        private void Refresh()
        {
            // Without a selected menu, document or project, the list is left as it is.
            if (_currSelectedMenu == null || Document == null || Project == null)
            {
                return;
            }

            // A missing menu description clears all rectangles instead of keeping stale ones.
            if (DVDMenuInfo == null)
            {
                // Model can be empty, quit now
                OverlayInfo.Clear();
                return;
            }

            using (new GBMess(RD.User, RD.DVDEditorPerformance, "DVD MenuOverlay Refresh"))
            {
                // The size is checked inside the using block, so the early return still disposes
                // the object created for it.
                if (_overlaySize.IsEmpty)
                {
                    return;
                }

                int buttonCount = DVDMenuInfo.Buttons.Count;
                uint len = _currSelectedMenu.Page_GetNButtons(0);
                // The button list and page 0 of the selected menu must agree on the button count;
                // while they differ, the previous rectangles are kept unchanged.
                if (buttonCount != len)
                    return;

                if (OverlayInfo == null)
                {
                    OverlayInfo = new ObservableCollection<IOverlayInfoItem>();
                }

                uint menuIndex = Project.GetMenuIndex(_currSelectedMenu.ObjectId);

                // Existing items are reused in order: reUse counts the old items taken and
                // validCnt counts the buttons shown. New items are appended only after the old
                // ones run out. For example, 5 old items and 3 valid buttons reuse items 0 to 2
                // and later remove 4 and 3, while 2 old items and 4 valid buttons reuse 2 and add
                // 2.
                int validCnt = 0;
                int reUse = 0;
                int oldListLen = OverlayInfo.Count;

                for (int i = 0; i < buttonCount; i++)
                {
                    IDVDButton button = DVDMenuInfo.Buttons[i];
                    // Buttons are skipped for a negative RefId, missing geometry, no resolvable
                    // link or a non-Regular link type. Because of this, a list index need not
                    // match a button index.
                    if (button.RefId < 0)
                        continue;
                    IObjectGeometry geo = button.Geometry;
                    if (geo == null)
                        continue;
                    uint menderLinkUid, nextLinkUid;
                    if (!Project.MenuRenderID_GetLink(menuIndex, (uint)button.RefId, out menderLinkUid, out nextLinkUid))
                        continue;
                    eMenuButtonType type = Project.Link_GetType(menderLinkUid);
                    if (type != eMenuButtonType.Regular)
                        continue;

                    bool addNew = false;
                    IOverlayInfoItem info;
                    if (oldListLen > 0 && oldListLen > reUse)
                    {
                        info = OverlayInfo[reUse++];
                    }
                    else
                    {
                        info = new OverlayInfoItem(this, this._moveCursor);
                        addNew = true;
                    }

                    // Geometry is treated as a fraction of the overlay size. For example, on a
                    // 720-wide overlay with LeftTopX 0.25 and RightBottomX 0.5, X is 180 and Width
                    // is 360 - 180 = 180.
                    info.X = (double)_overlaySize.Width * geo.LeftTopX;
                    info.Y = (double)_overlaySize.Height * geo.LeftTopY;
                    info.Width = (double)_overlaySize.Width * geo.RightBottomX - info.X;
                    info.Height = (double)_overlaySize.Height * geo.RightBottomY - info.Y;
                    info.MoreThanOneMenu = Project.MenuCount > 1;
                    info.ButtonType = type;
                    info.ButtonName = _currSelectedMenu.Page_Button_GetName(0, nextLinkUid);
                    info.ButtonId = button.ButtonId;
                    info.ButtonRefId = button.RefId;

                    uint LinkUID = _currSelectedMenu.Link_GetTargetUID(nextLinkUid);
                    // A target UID of 0 is treated as unlinked: the label becomes "?", IsLinked is
                    // false and both tooltips show the unlinked text.
                    if (LinkUID == 0)
                    {
                        // Unlinked
                        info.Info = "?";
                        info.IsLinked = false;
                        info.BackgroundColor = GetUnlinkedBrush();
                        info.ToolTip = _unlinkedButton;
                        info.LinkedToolTip = _unlinkedButton;
                    }
                    else
                    {
                        info.IsLinked = true;
                        uint LinkedPGC = Project.PGC_GetIndex(LinkUID);
                        uint PgcUID = Project.PGC_GetTargetUID(LinkedPGC);

                        // A program chain with no programs is treated as a link to a menu. Its
                        // label is "M" plus the menu index plus one, so index 1 gives "M2", and
                        // the colour comes from that menu's sequence index.
                        if (Project.PGC_GetNPrograms(LinkedPGC) == 0)
                        {
                            // Link to Menu
                            uint linkIndex;
                            uint menuidx;
                            Project.MenuLinkUID_GetMenuAndLinkIndex(PgcUID, out menuidx, out linkIndex);
                            uint seqenceIdx = Project.Menu_GetMenuSequenceIndex(menuidx);
                            info.BackgroundColor = GetBrush(seqenceIdx);
                            info.Info = "M" + (menuidx + 1);
                            info.ToolTip = _linkedToMenu + ": " + info.Info;
                            info.LinkedToolTip = "";
                        }
                        else
                        {
                            // Link to Chapter Point
                            uint anchorUid = Project.PGC_Program_GetStartUID(Project.PGC_GetIndex(LinkUID), 0);
                            info.Info = Project.Anchor_GetLabel(anchorUid, true);
                            uint TimeLineIndex = Project.PGC_GetMenuSequenceIndex(LinkUID);
                            info.BackgroundColor = GetBrush(TimeLineIndex);
                            info.ToolTip = _linkedToChapter + ": " + info.Info;
                            info.LinkedToolTip = "";
                        }

                    }
                    validCnt++;
                    if (addNew)
                    {
                        OverlayInfo.Add(info);
                    }
                }

                // Removes leftover items from the end downward, so the indexes still to be removed
                // stay valid while the list shrinks.
                if (validCnt < OverlayInfo.Count)

                {
                    for (int i = OverlayInfo.Count - 1; i >= validCnt; i--)
                    {
                        OverlayInfo.RemoveAt(i);
                    }
                }

                // Applies the stored mouse position again, because reused and new items may now
                // sit in different places.
                UpdateRectangleHit();
            }
        }
        #endregion Private Functions
    }
}
