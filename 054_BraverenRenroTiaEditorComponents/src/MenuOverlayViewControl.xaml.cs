/*
 * Shows the buttons of a DVD menu overlay as a list box and turns mouse and drag-and-drop gestures
 * into calls on the MenuOverlayModel found in its DataContext. Dragging an overlay item packs the
 * model's DVD button info into a data object, with a bordered name label as feedback. Drops run
 * through the same helpers twice. OnCanDrop calls them with a test-only flag to choose the drag
 * effect, and OnDropped calls them again to act. Library objects replace the menu, chapter markers
 * set a program-chain return or link an anchor, and DVD menus are linked to a button. Per-item
 * context menus list the menus a button can be linked to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Interaction logic for MenuOverlayViewControl.xaml
    /// </summary>
    public partial class MenuOverlayViewControl : BraverenListBox, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Cached cast of DataContext, refreshed by InitUI; it is null when the context is not a
        /// MenuOverlayModel, and then most handlers do nothing.
        /// </summary>
        MenuOverlayModel _myModel;
        /// <summary>
        /// Keeps OnLoaded from attaching its handlers a second time while the control stays loaded.
        /// </summary>
        bool _isLoaded = false;
        
        /// <summary>
        /// The DataContext is set before the XAML is loaded and before the DataContextChanged
        /// handler is attached, so InitUI is called at the end to cache the model.
        /// </summary>
        public MenuOverlayViewControl(IModel model)
        {
            this.DataContext = model;
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            this.SizeChanged += OnSizeChanged;
            this.MouseMove += OnMouseMove;
            InitUI();
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InitUI();
        }

        void InitUI()
        {
            _myModel = this.DataContext as MenuOverlayModel;
        }

        /// <summary>
        /// The allowed drop flags combine ReplaceMenu and IsData1, and each drop helper below
        /// accepts exactly one of them in e.DropFlags.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
            AllowDropFlags = DropFlags.ReplaceMenu | DropFlags.IsData1;
            AllowDragFlags = DragFlags.DragCopy;
            CanDrag += MenuOverlayViewControl_CanDrag;
            BeginDrag+=MenuOverlayViewControl_BeginDrag;
            CanDrop += OnCanDrop;
            Dropped += OnDropped;
        }

        /// <summary>
        /// Resetting the flag lets the next Loaded run its setup again.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {           
            _isLoaded = false;
            CanDrop -= OnCanDrop;
            Dropped -= OnDropped;
        }

        /// <summary>
        /// Positions are in this control's coordinates, the same space as the size that
        /// OnSizeChanged passes to the model.
        /// </summary>
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.DataContext is MenuOverlayModel)
            {
                (this.DataContext as MenuOverlayModel).UpdateOverlayMousePosition(e.GetPosition(this));
            }
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.DataContext is MenuOverlayModel)
            {
                (this.DataContext as MenuOverlayModel).UpdateOverlaySizeCommand(e.NewSize);
            }
        }

        /// <summary>
        /// A drag can start only from a list item whose content is an overlay item.
        /// </summary>
        private void MenuOverlayViewControl_CanDrag(object sender, CanDragEventArgs e)
        {
            IOverlayInfoItem item = GetDragTargetItem(e.RelatedSource);
            
            e.CanDrag = (item!=null);
        }

        /// <summary>
        /// Returns without setting a payload when there is no model, when the source holds no
        /// overlay item, or when the source is not a passive list box item.
        /// </summary>
        void MenuOverlayViewControl_BeginDrag(object sender, DraggingEventArgs e)
        {
            if (_myModel == null)
                return;

            IOverlayInfoItem dragItem = GetDragTargetItem(e.RelatedSource);

            if (dragItem == null)
                return;
            
            BraverenPassiveListBoxItem item = e.RelatedSource as BraverenPassiveListBoxItem;
            if (item == null)
                return;

            e.AllowedEffects = DragDropEffects.Link;

            // The white label holding the button name is measured at unbounded size so its desired
            // size is known. The border's minimum size is then the text plus twice (padding +
            // stroke) on each axis. For example, 40x16 text gives 40+2*(2+2)=48 by 16+8=24.
            TextBlock itemfbtb = new TextBlock();
            itemfbtb.Text = dragItem.ButtonName;
            itemfbtb.HorizontalAlignment = HorizontalAlignment.Center;
            itemfbtb.VerticalAlignment = VerticalAlignment.Center;
            itemfbtb.Foreground = new SolidColorBrush(Colors.White);
            itemfbtb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));            
            Brush strokeFB = this.FindResource("Skin02_LibSelectStroke_Brush") as Brush;            
            double strokeSpacingFB = 2;
            double strokeThicknessFB = 2;
            Border itemfb = new Border();
            itemfb.Width = item.ActualWidth;
            itemfb.Height = item.ActualHeight;
            itemfb.MinWidth = (itemfbtb.DesiredSize.Width + 2 * (strokeSpacingFB + strokeThicknessFB));
            itemfb.MinHeight = (itemfbtb.DesiredSize.Height + 2 * (strokeSpacingFB + strokeThicknessFB));
            itemfb.BorderThickness = new Thickness(strokeThicknessFB);
            itemfb.BorderBrush = strokeFB;
            itemfb.CornerRadius = new CornerRadius(3);
            itemfb.Padding = new Thickness(strokeSpacingFB);
            itemfb.Child = itemfbtb;
            itemfb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // The feedback offset is the desired size of the finished border, measured after its
            // child was set.
            e.DragFeedbackOffset = new Point(itemfb.DesiredSize.Width, itemfb.DesiredSize.Height);
            e.DragFeedback = itemfb;

            // The payload is the model's button info for the dragged item, stored under the
            // DVDButton format.
            IDVDButtonInfo dvdButtonInfoToDrag = _myModel.GetDVDButtonInfo(dragItem);

            e.DataObject = new DataObject(DragDropFormats.DVDButton,dvdButtonInfoToDrag);
        }

        /// <summary>
        /// Returns the overlay item behind a drag source, or null for a null source, another
        /// element type or empty content.
        /// </summary>
        IOverlayInfoItem GetDragTargetItem(object relatedSource)
        {
            if (relatedSource == null)
                return null;

            BraverenPassiveListBoxItem item = relatedSource as BraverenPassiveListBoxItem;
            if (item == null || item.Content == null)
                return null;

            if (item.Content is IOverlayInfoItem)
            {
                return (item.Content as IOverlayInfoItem);
            }
                
            return null;
        }

        /// <summary>
        /// Formats are checked in the order DbObjectList, DVDMarker, DVDMenu, and only the first
        /// one present is tested. An accepted library drop gets All, and markers and menus get
        /// Link. A refused or unrecognized drop resets the effect to None.
        /// </summary>
        protected override void OnCanDrop(object sender, DropEventArgs e)
        {
            bool canDrop = false;

            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                canDrop = OnDbObjectsCanDrop(sender, e);
                if (canDrop)
                {
                    e.DragEventArgs.Effects = DragDropEffects.All;
                }
            }
            else if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DVDMarker))
            {
                canDrop = OnCanDropMarker(sender, e);
                if (canDrop)
                {
                    e.DragEventArgs.Effects = DragDropEffects.Link;
                }
            }
            else if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DVDMenu))
            {
                canDrop = DoLinkButtonToMenuCommand(e,true);
                if (canDrop)
                {
                    e.DragEventArgs.Effects = DragDropEffects.Link;
                }
            }

            if(!canDrop)
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Accepts only a non-empty object list dropped with the ReplaceMenu flag that the model
        /// says can replace the menu.
        /// </summary>
        bool OnDbObjectsCanDrop(object sender, DropEventArgs e)
        {
            if (_myModel == null)
                return false;

            List<IDbObject> droppedObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as List<IDbObject>;

            if (droppedObjects.Count > 0 && e.DropFlags == DropFlags.ReplaceMenu && _myModel.CanReplaceMenuCommand(droppedObjects))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Markers must be dropped with IsData1. ProgramChain items set a return using their
        /// LinkUID, Anchor items are linked to the target button, and any other item type is
        /// refused.
        /// </summary>
        bool OnCanDropMarker(object sender, DropEventArgs e)
        {
            if (_myModel == null)
                return false;

            //This is a drop of dvd md marker from the chapter list.
            //The linkUID may link to the program chain or anchor for now.
            if (e.DropFlags != DropFlags.IsData1)
                return false;

            IChapterListItem item = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DVDMarker) as IChapterListItem;
            if (item != null)
            {
                if (item.ItemType == ChapterListItemType.ProgramChain)
                {
                    return DoSetProgramChainReturnCommand(e, item.LinkUID, true);
                }
                else if (item.ItemType == ChapterListItemType.Anchor)
                {
                    return DoLinkAnchorToButtonCommand(e, item, true);
                }
            }
            
            return false;
        }

        /// <summary>
        /// With CanDoTestOnly true, the model only reports whether the link would succeed; with
        /// false, it performs it. The target item can be null when the drop is not over an overlay
        /// item, and it is passed on unchanged.
        /// </summary>
        bool DoLinkButtonToMenuCommand(DropEventArgs e, bool CanDoTestOnly)
        {
            if (_myModel == null)
                return false;

            if (e.DropFlags != DropFlags.IsData1)
                return false;

            IList<IDVDMenu> menuFromFile = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DVDMenu) as IList<IDVDMenu>;

            IOverlayInfoItem item = GetTargetItem(e);

            return _myModel.LinkButtontoMenuCommand(item, menuFromFile, CanDoTestOnly);
        }

        #region IDroppable Interface
        /// <summary>
        /// Repeats the branches of OnCanDrop with the test flag false. Library objects are checked
        /// again with CanReplaceMenuCommand right before ReplaceMenuCommand runs.
        /// </summary>
        protected override void OnDropped(object sender, DropEventArgs e)
        {
            if (_myModel == null)
                return;

            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                //The folder or thumbnails are dragged from library
                List<IDbObject> droppedObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as List<IDbObject>;
                if (e.DropFlags == DropFlags.ReplaceMenu && _myModel.CanReplaceMenuCommand(droppedObjects))
                {
                    _myModel.ReplaceMenuCommand(droppedObjects);
                }
            }
            else if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DVDMarker))
            {
                IChapterListItem item = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DVDMarker) as IChapterListItem;

                if (item.ItemType == ChapterListItemType.ProgramChain)
                {
                    DoSetProgramChainReturnCommand(e, item.LinkUID, false);
                }
                else if (item.ItemType == ChapterListItemType.Anchor)
                {
                    DoLinkAnchorToButtonCommand(e, item, false);
                }
            }
            else if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DVDMenu))
            {
                DoLinkButtonToMenuCommand(e,false);
            }
        }

        /// <summary>
        /// The single LinkUID is wrapped in a one-element list, because the model command takes a
        /// list of positions.
        /// </summary>
        bool DoSetProgramChainReturnCommand(DropEventArgs e, uint LinkUid, bool CanDoTestOnly)
        {
            if (_myModel == null)
                return false;

            if (e.DropFlags != DropFlags.IsData1)
                return false;

            IList<uint> positions = new List<uint>();

            positions.Add(LinkUid);

            IOverlayInfoItem item = GetTargetItem(e);
            return _myModel.DVDSetProgramChainReturnCommand(item, positions, CanDoTestOnly);
        }

        bool DoLinkAnchorToButtonCommand(DropEventArgs e, IChapterListItem item, bool CanDoTestOnly)
        {
            if (_myModel == null)
                return false;

            if (e.DropFlags != DropFlags.IsData1)
                return false;

            IOverlayInfoItem targetItem = GetTargetItem(e);

            return _myModel.DVDLinkAnchorToButtonCommand(targetItem, item, CanDoTestOnly);
        }

        /// <summary>
        /// Unlike GetDragTargetItem, this reads the drop target (RelatedTarget), not the drag
        /// source.
        /// </summary>
        IOverlayInfoItem GetTargetItem(DropEventArgs e)
        {
            BraverenPassiveListBoxItem item = e.RelatedTarget as BraverenPassiveListBoxItem;

            if (item == null || item.Content == null)
                return null;

            if (item.Content is IOverlayInfoItem)
            {
                return (item.Content as IOverlayInfoItem);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Clicking a list item selects its overlay button in the model, found through the clicked
        /// element's data context.
        /// </summary>
        private void OnListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_myModel == null)
                return;

            if (sender is FrameworkElement && (sender as FrameworkElement).DataContext is IOverlayInfoItem)
            {
                _myModel.SelectButtonCommand((sender as FrameworkElement).DataContext as IOverlayInfoItem);
            }
        }

        /// <summary>
        /// Leaving the control clears the model's mouse-in-rectangle state.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if(_myModel!=null)
                _myModel.ClearIsMouseInRect();
        }

        /// <summary>
        /// A new menu is built on each click and opened at the button. It gets the button's data
        /// context, so OnMenuItem_Click can find the overlay item through the clicked MenuItem.
        /// </summary>
        private void OnDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                ContextMenu newContextMenu = CreateContextMenu(sender as FrameworkElement);
                if (newContextMenu != null)
                {
                    newContextMenu.PlacementTarget = sender as UIElement;
                    newContextMenu.DataContext = (sender as FrameworkElement).DataContext;
                    newContextMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Swaps in a freshly built menu before it opens, so it reflects the current menus; if none
        /// can be built, the existing context menu stays.
        /// </summary>
        void OnLayout_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                ContextMenu newContextMenu = CreateContextMenu(sender as FrameworkElement);
                if (newContextMenu != null)
                {
                    (sender as FrameworkElement).ContextMenu = newContextMenu;
                }
            }
        }

        /// <summary>
        /// Null from GetMenus gives no menu. An empty list gives a menu holding only a "no menus"
        /// separator. Otherwise a header separator is followed by one item per menu, tagged with
        /// that menu. Separators are added only when their style resource is found.
        /// </summary>
        ContextMenu CreateContextMenu(FrameworkElement sender)
        {
            if (sender != null && sender.DataContext is IOverlayInfoItem)
            {
                IList<IDVDMenuItem> menus = (sender.DataContext as IOverlayInfoItem).GetMenus();
                if (menus == null)
                    return null;

                ContextMenu newContextMenu = new ContextMenu();
                newContextMenu.Style = this.FindResource("Skin02_ContextMenu_Style") as Style;
                if (menus.Count == 0)
                {
                    Style menuSeperatorStyle = this.FindResource("SeperatorStyle") as Style;
                    if (menuSeperatorStyle != null)
                    {
                        CustomSeparator customSeperator = new CustomSeparator();
                        customSeperator.Text = StringTranslator.GetString("DVDEditorComponents.MenuOverlay.NoMenusToLinkButton");
                        customSeperator.Style = menuSeperatorStyle;
                        newContextMenu.Items.Add(customSeperator); 
                    }

                    return newContextMenu;
                }

                Style menuSeparatorStyle = this.FindResource("SeperatorStyle") as Style;
                if (menuSeparatorStyle != null)
                {
                    CustomSeparator customSeperator = new CustomSeparator();
                    customSeperator.Text = StringTranslator.GetString("DVDEditorComponents.MenuOverlay.LinkButtonToMenu");
                    customSeperator.Style = menuSeparatorStyle;
                    newContextMenu.Items.Add(customSeperator); 
                }

                foreach (IDVDMenuItem menu in menus)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = menu.Name;
                    menuItem.Tag = menu;
                    menuItem.Click += OnMenuItem_Click;
                    newContextMenu.Items.Add(menuItem);
                }

                return newContextMenu;
            }

            return null;
        }

        /// <summary>
        /// The MenuItem inherits the overlay item as its DataContext from the context menu. The
        /// link goes through the item itself, not the control's model, and is skipped when the tag
        /// or its Menu is null.
        /// </summary>
        void OnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe.DataContext is IOverlayInfoItem)
                {
                    IOverlayInfoItem item = fe.DataContext as IOverlayInfoItem;
                    IDVDMenuItem dvdMenuItem = fe.Tag as IDVDMenuItem;

                    if (dvdMenuItem != null)
                    {
                        if (dvdMenuItem.Menu != null)
                        {
                            item.LinkButtontoMenuCommand(dvdMenuItem.Menu);
                        }
                    }
                }
            }
        }
    }
}
