/*
 * Code-behind for a WPF user control that shows a DVD menu list and passes user actions to a
 * DVDMenuListModel taken from its DataContext. The model is copied into a read-only dependency
 * property each time DataContext changes, and the handlers check that it is not null before
 * calling it. Context-menu clicks, template buttons, double clicks and mouse-downs each map to one
 * model command. Drag-and-drop handlers are attached only while the control is loaded.
 * OnPreviewDragEnter limits the allowed drop flags by data format, OnCanDrop asks the model in
 * test-only mode whether a drop would work, and OnDropped runs the same commands for real, with
 * targets taken from GetTargetIndex or GetElementIndexRightOfDropPoint.
 */
using System;
using System.Collections.Generic; 
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using AssetDb = Braveren.TaltaNia.AssetDb;


namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Interaction logic for DVDMenuListViewControl.xaml
    /// </summary>
    public partial class DVDMenuListViewControl : UserControl
    {
        /// <summary>
        /// Caps the number of thumbnails collected as drag feedback. For example, with 12 selected
        /// menus only the first 5 that have a generated thumbnail are shown, while the feedback
        /// control is still given the full count of 12.
        /// </summary>
        private const int MAXIMUM_DRAG_FEEDBACK_ITEMS = 5;

        /// <summary>
        /// Registered read-only, so only this class can set the value, through the key in
        /// SetMyModel; other code can only read the value or bind to MyModelProperty.
        /// </summary>
        private static readonly DependencyPropertyKey MyModelPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "MyModel", 
                typeof( DVDMenuListModel ), 
                typeof( DVDMenuListViewControl ),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MyModelProperty = MyModelPropertyKey.DependencyProperty;

        /// <summary>
        /// Typed accessor that is null whenever DataContext is not a DVDMenuListModel, which is why
        /// the handlers below test it before each call.
        /// </summary>
        private DVDMenuListModel MyModel
        {
            get { return (DVDMenuListModel)GetValue( MyModelProperty ); }
        }

        private void SetMyModel( DVDMenuListModel value )
        {
            SetValue( MyModelPropertyKey, value );
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The model used as data context</param>
        public DVDMenuListViewControl( IModel model )
        {
            // The handler is attached before DataContext is assigned, so assigning the model on
            // the next line already fills MyModel.
            DataContextChanged += OnDataContextChanged;
            DataContext = model;
          

            // Creates the named elements from the XAML, so it must run before MenuListBox is used
            // below.
            InitializeComponent();

            // Loaded and Unloaded attach and detach the drag-and-drop handlers, so those handlers
            // are active only while the control is in the visual tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            // When the on screen listbox gets focus (when hit by a mousedown) notify the model.  
            MenuListBox.PreviewMouseDown += OnMenuListBox_MouseDown;

            // The double-click handler is registered on the control itself, and
            // OnDVDMenuItemDoubleClick only acts when the event's OriginalSource is a
            // DVDMenuListBoxItem.
            AddHandler( DVDMenuListBoxItem.MouseDoubleClickEvent, new RoutedEventHandler( OnDVDMenuItemDoubleClick ) );
        }


        /// <summary>
        /// Set by OnLoaded and cleared by OnUnloaded. It stops the drag handlers from being
        /// attached twice when Loaded is raised again without an Unloaded in between.
        /// </summary>
        private bool _isLoaded = false;


        /// <summary>
        /// When the properties of the view model change we want to update internal fields.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // Any other value, including null, clears MyModel.
            if ( DataContext is DVDMenuListModel )
            {
                SetMyModel( DataContext as DVDMenuListModel );
            }
            else
            {
                SetMyModel( null );
            }
        }
        /// <summary>
        /// Before the context menu is shown, sets the check mark of the element named AutoModeItem
        /// from the item's IsAutoMode. If the name is not found, or is not a MenuItem, nothing is
        /// changed.
        /// </summary>
        private void OnMenuItemContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            // Show the user that the context menu is displayed for the correct menu item
            // If the item is not selected, when we display the context menu the 
            // context menu is displayed for the previously selected menu item.
            if( sender is FrameworkElement )
            {
                FrameworkElement senderElement = sender as FrameworkElement;
                IMenuListItem senderMenuItem = senderElement.DataContext as IMenuListItem;
                // The sender's DataContext is not a menu list item, so there is nothing to sync.
                if( senderMenuItem == null )
                {
                    return;
                }
                else
                {
                    Object obj = senderElement.FindName( "AutoModeItem" );
                    if( obj != null && obj is MenuItem )
                    {
                        ( obj as MenuItem ).IsChecked = senderMenuItem.IsAutoMode;
                    }
                }
            }
        }



        /// <summary>
        /// Passes the clicked menu item's DataContext, cast to IMenuListItem, to the model so it
        /// can navigate to that menu.
        /// </summary>
        private void findSource_Click( object sender, RoutedEventArgs e )
        {
            MenuItem menuItem = sender as MenuItem;
            if ( menuItem != null && MyModel != null )
            {
                MyModel.NavigateToMenuItem( menuItem.DataContext as IMenuListItem );
            }
        }

        /// <summary>
        /// Asks the model to fill a scene selection for the menu item the context menu belongs to.
        /// </summary>
        private void OnCreateSceneSelectionClick( object sender, RoutedEventArgs e )
        {
            MenuItem menuItem = sender as MenuItem;
            if ( menuItem != null && MyModel != null )
            {
                IMenuListItem model = menuItem.DataContext as IMenuListItem;
                if ( model != null )
                {
                    MyModel.PopulateSceneSelectionCommand( model );
                }
            }
        }

        private void OnAutoModeClick( object sender, RoutedEventArgs e )
        {
            MenuItem menuItem = sender as MenuItem;
            // Only a checkable menu item triggers the scene selection mode command.
            if ( MyModel != null && menuItem != null && menuItem.IsCheckable )
            {
                IMenuListItem model = menuItem.DataContext as IMenuListItem;
                if ( model != null )
                {
                    MyModel.SetSceneSelectionModeCommand( model );
                }
            }
        }

        private void OnDVDMenuItemDoubleClick( object sender, RoutedEventArgs e )
        {
            // The item must be the original source of the event. A double click whose
            // OriginalSource is a child element of the item does nothing here.
            DVDMenuListBoxItem item = e.OriginalSource as DVDMenuListBoxItem;
            if ( item != null && item.Content is IMenuListItem && MyModel != null )
            {
                MyModel.EditMenuCommand( item.Content as IMenuListItem );
            }
        }

        /// <summary>
        /// Subscribed as a preview event, so the model still hears about the mouse-down when a
        /// child element handles the click itself.
        /// </summary>
        private void OnMenuListBox_MouseDown( object sender, MouseButtonEventArgs e )
        {
            if ( MyModel != null )
            {
                MyModel.MouseDownOnMenuList();
            }
        }
        #region OnLoaded and OnUnLoaded
        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            if ( _isLoaded )
            {
                return;
            }

            // Set before the handlers are attached, so a second Loaded returns early at the check
            // above.
            _isLoaded = true;

            //---------------------------
            // Setup the drop capabilties
            MenuListBox.AllowDropFlags = Braveren.AppFramework.WPF.DropFlags.DropAtFind | Braveren.AppFramework.WPF.DropFlags.DragOver
                | Braveren.AppFramework.WPF.DropFlags.DropAfter;

            //---------------------------
            // Setup the drag capabilities
            MenuListBox.AllowDragFlags = Braveren.AppFramework.WPF.DragFlags.DragAtFind;
            // DbObjectList is the default drag format; OnBeginDrag replaces the data object with
            // DVDMenu data when a drag starts from a menu item.
            MenuListBox.DragDataFormat = DragDropFormats.DbObjectList;

            // PreviewDragEnter is used in order to be able to overwrite the AllowDropFlags if ChapterMarkers are dragged
            MenuListBox.PreviewDragEnter += new DragEventHandler( OnPreviewDragEnter );

            MenuListBox.BeginDrag += OnBeginDrag;
            MenuListBox.CanDrop += OnCanDrop;
            MenuListBox.Dropped += OnDropped;

        }

        /// <summary>
        /// Removing a newly created delegate works here because delegates compare equal by target
        /// and method.
        /// </summary>
        private void OnUnloaded( object sender, RoutedEventArgs e )
        {
            // Cleared so the next Loaded attaches the handlers again.
            _isLoaded = false; 
            
            if ( MenuListBox != null )
            {
                //-----------------------
                // turn off drop capabilties
                MenuListBox.PreviewDragEnter -= new DragEventHandler( OnPreviewDragEnter );
                MenuListBox.BeginDrag -= OnBeginDrag;
                MenuListBox.CanDrop -= OnCanDrop;
                MenuListBox.Dropped -= OnDropped;
            }
        }
        #endregion

        #region Drag and Drop Events
        /// <summary>
        /// PreviewDragEnter is used in order to be able to overwrite the AllowDropFlags if ChapterMarkers are dragged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewDragEnter( object sender, DragEventArgs e )
        {
            // Buttons and markers may only be dropped onto an existing menu, so DropAtFind is the
            // only allowed flag for them; every other format may also insert or append.
            if ( e.Data.GetDataPresent( Api.DragDropFormats.DVDButton ) || 
                 e.Data.GetDataPresent( Api.DragDropFormats.DVDMarker ) )
            {
                MenuListBox.AllowDropFlags = DropFlags.DropAtFind;
            }
            else
            {
                MenuListBox.AllowDropFlags = DropFlags.DropAtFind | DropFlags.DragOver | DropFlags.DropAtIndex;
            }
        }

        /// <summary>
        /// Builds the drag payload. The model turns the item under the pointer into the menus to
        /// drag; up to five of their thumbnails form the feedback, and the menus are sent as
        /// IDVDMenu objects in the DVDMenu format. If no thumbnail is found, or the model returns
        /// no menus, no data object is set.
        /// </summary>
        private void OnBeginDrag( object sender, DraggingEventArgs e )
        {
            IList<IMenuListItem> selectedItems;
            if ( MyModel == null )
            {
                return;
            }
            if ( e.RelatedSource is DVDMenuListBoxItem )
            {
                // Restores insert-at-index dropping, which OnPreviewDragEnter may have narrowed
                // during an earlier button or marker drag, so menus dragged from this list can be
                // dropped between items.
                MenuListBox.AllowDropFlags = DropFlags.DropAtFind | DropFlags.DragOver | DropFlags.DropAtIndex;

                DVDMenuListBoxItem boxItem = e.RelatedSource as DVDMenuListBoxItem;

                if ( boxItem.Content is IMenuListItem )
                {
                    IMenuListItem hitData = boxItem.Content as IMenuListItem;
                    selectedItems = MyModel.GetMenusForDrag( hitData );
                    int i = 0;
                    ItemContainerGenerator itemContainerGenerator = MenuListBox.ItemContainerGenerator;
                    List<UIElement> containerElements = new List<UIElement>();
                    foreach ( IMenuListItem menuListItem in selectedItems )
                    {
                        // ContainerFromItem returns null for items that have no generated
                        // container, for example items not yet realized. Such items give no
                        // thumbnail and do not count toward the cap.
                        DependencyObject obj = itemContainerGenerator.ContainerFromItem( menuListItem );
                        if ( obj is FrameworkElement )
                        {
                            MenuListThumbnail contentPresenter = VisualTree.FindAssignableChild<MenuListThumbnail>( obj as UIElement );
                            if ( contentPresenter != null )
                            {
                                containerElements.Add( contentPresenter );
                                i++;
                            }
                        }
                        // i counts only the thumbnails that were found, so the loop stops once
                        // five are collected, not after five items.
                        if ( i == MAXIMUM_DRAG_FEEDBACK_ITEMS )
                        {
                            break;
                        }
                    }

                    if ( containerElements.Count > 0 )
                    {
                        IList<IDVDMenu> retIDVDMenu = MyModel.GetIDVDMenuFromIMenuListItem( selectedItems );
                        if ( retIDVDMenu == null || retIDVDMenu.Count == 0 )
                        {
                            return;
                        }
                        e.AllowedEffects = DragDropEffects.Link;
                        // Drops of this DVDMenu payload are handled as moves by DoMoveMenu, both
                        // in OnCanDrop and in OnDropped.
                        e.DataObject = new DataObject( Api.DragDropFormats.DVDMenu, retIDVDMenu );

                        // Will need to create a rendition thumgnail of the item we are collecting the drag from
                        e.DragFeedback = new DragFeedbackControl(containerElements, selectedItems.Count);
                        // The collected thumbnails are laid out as a stack with no offset from the
                        // pointer.
                        e.DragFeedbackLayoutType = LayoutType.Stack;
                        e.DragFeedbackOffset = new Point( 0, 0 );
                    }
                }
            }
        }

        /// <summary>
        /// Checks the data formats in a fixed order: assets, then markers, then buttons, then
        /// menus. Each accepted case sets Effects and returns. Any case that falls through reaches
        /// the end, which sets both Effects and DropFlags to None.
        /// </summary>
        private void OnCanDrop( object sender, DropEventArgs e )
        {
            List<AssetDb.IDbObject> AssetObjects;

            if ( MyModel == null )
            {
                return;
            }

            if ( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DbObjectList ) )
            {
                AssetObjects = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DbObjectList ) as List<AssetDb.IDbObject>;

                if ( AssetObjects != null && MyModel != null )
                {
                    // DropAtFind means the drop lands on a menu, which the assets would replace.
                    if ( e.DropFlags == DropFlags.DropAtFind )
                    {
                        int targetMenuIndex = GetTargetIndex( e );
                        if ( MyModel.CanReplaceMenu( AssetObjects, targetMenuIndex ) )
                        {
                            e.DragEventArgs.Effects = DragDropEffects.All;
                            return;
                        }
                    }
                    else if( e.DropFlags == DropFlags.DragOver )
                    {
                        // DragOver checks adding at the end of the list. For example, with 4 menus
                        // the index is 4.
                        int targetMenuIndex = MenuListBox.Items.Count;
                        if( MyModel.CanAddMenu( AssetObjects, targetMenuIndex ) )
                        {
                            e.DragEventArgs.Effects = DragDropEffects.All;
                            return;
                        }
                    }
                    else
                    {
                        // Covers the remaining flags, such as DropBefore, DropAfter and
                        // DropAtIndex. DropAfter moves the index past the target, so dropping
                        // after item 2 gives 3. When no item is under the pointer, -1 is passed to
                        // the model as is.
                        int targetMenuIndex = GetTargetIndex( e );
                        if ( targetMenuIndex >= 0 && e.DropFlags == DropFlags.DropAfter )
                        {
                            targetMenuIndex += 1;
                        }
                        if ( MyModel.CanAddMenu( AssetObjects, targetMenuIndex ) )
                        {
                            e.DragEventArgs.Effects = DragDropEffects.All;
                            return;
                        }
                    }
                }
            }
            else if ( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DVDMarker ) )
            {
                IChapterListItem item = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDMarker ) as IChapterListItem;

                if ( item != null )
                {
                    // Markers are only checked when dropped onto an existing menu.
                    if ( e.DropFlags == DropFlags.DropAtFind )
                    {
                        if ( OnCanDropMarker( sender, e ) )
                        {
                            e.DragEventArgs.Effects = DragDropEffects.Link;
                            return;
                        }
                    }
                }
            }
                //--------------------------
                // DVD Button dragged in from DVDButtonListPresenter
            else if ( e.DragEventArgs.Data.GetDataPresent( Api.DragDropFormats.DVDButton ) )
            {
                IDVDButtonInfo buttonInfo = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDButton )
                    as IDVDButtonInfo;
                // A button is only checked when dropped onto a menu; the true argument makes this
                // a test-only call.
                if ( e.DropFlags == DropFlags.DropAtFind && DoLinkButtonToMenuCommand( e, buttonInfo, true ) )
                {
                    e.DragEventArgs.Effects = DragDropEffects.Link;
                    return;
                }
            }
            else if( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DVDMenu ) )
            {
                // Menus dragged from this list are checked as a move in test-only mode.
                if ( DoMoveMenu( sender, e, true ) )
                {
                    e.DragEventArgs.Effects = DragDropEffects.Link;
                    return;
                }
            }

            //----------------------------
            // If we haven't returned yet
            // we are not allowing these flags
            e.DragEventArgs.Effects = DragDropEffects.None;
            // Both the effect and the flags are cleared, so an unmatched format or a rejected case
            // allows no drop.
            e.DropFlags = DropFlags.None;
        }

        /// <summary>
        /// Finds the current list positions of the dragged menus by ObjectId and asks the model to
        /// move them, either as a check or for real depending on CanDoTestOnly. Indices are added
        /// in list order, not in drag order. For example, with list ids A, B, C, D and a drag of
        /// [D, B], indices is [1, 3]. Dragged menus that are no longer in the list add no index.
        /// </summary>
        private bool DoMoveMenu( object sender, DropEventArgs e, bool CanDoTestOnly )
        {
            List<uint> indices;
            IList<IDVDMenu> iDVDMenuItems = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDMenu ) as IList<IDVDMenu>;
            if ( iDVDMenuItems != null && iDVDMenuItems.Count > 0 )
            {
                uint index;
                index = 0;
                indices = new List<uint>();
                foreach ( IMenuListItem ML in MenuListBox.Items )
                {
                    foreach ( IDVDMenu dvdMenu in iDVDMenuItems )
                    {
                        if ( ML.ObjectId == dvdMenu.ObjectId )
                        {
                            indices.Add( index );
                            break;
                        }
                    }
                    index++;
                }
                if ( e.DropFlags == DropFlags.DragOver )
                {
                    // For DragOver the target is the first item whose left edge is at or to the
                    // right of the pointer. A null result means no move.
                    int? targetMenuIndex = GetElementIndexRightOfDropPoint( e );
                    if ( targetMenuIndex.HasValue && MyModel.DVDMenuMoveCommand( indices, ( uint )targetMenuIndex, CanDoTestOnly ) )
                    {
                        return true;
                    }
                }
                else
                {
                    // Otherwise the item under the pointer is the target. DropAtFind and DropAfter
                    // insert after it, so target 2 becomes 3, while other flags keep 2. A result
                    // of -1 means no item is under the pointer and nothing moves.
                    int targetMenuIndex = GetTargetIndex( e );
                    if ( targetMenuIndex >= 0 )
                    {
                        if ( e.DropFlags == DropFlags.DropAtFind || e.DropFlags == DropFlags.DropAfter )
                        {
                            targetMenuIndex += 1;
                        }
                        if ( MyModel.DVDMenuMoveCommand( indices, ( uint )targetMenuIndex, CanDoTestOnly ) )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only scene markers qualify. The marker's LinkUID is checked in test-only mode against
        /// the menu under the pointer, which may be -1.
        /// </summary>
        private bool OnCanDropMarker( object sender, DropEventArgs e )
        {
            IChapterListItem item = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDMarker ) as IChapterListItem;
            return ( item != null &&
                     item.ItemType == ChapterListItemType.SceneMarker &&
                     DoSetProgramChainReturnCommand( item.LinkUID, GetTargetIndex( e ), true ) );

        }

        /// <summary>
        /// Wraps the single link uid in a list, as the model command takes a list, and returns
        /// false when there is no model.
        /// </summary>
        private bool DoSetProgramChainReturnCommand( uint LinkUid, int TargetMenuIndex, bool CanDoTestOnly )
        {
            if ( MyModel == null )
            {
                return false;
            }
            IList<uint> progIndices = new List<uint>();	
            progIndices.Add( LinkUid );
            return ( MyModel.DVDSetProgramChainReturnCommand( progIndices, TargetMenuIndex, CanDoTestOnly ) );
        }

        /// <summary>
        /// Mirrors OnCanDrop for each format, but calls the model commands with test-only set to
        /// false. Handled is set at the end for every format, including formats that match no
        /// branch.
        /// </summary>
        private void OnDropped( object sender, DropEventArgs e )
        {
            if ( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DbObjectList ) )
            {
                // get a model
                if ( MyModel == null )
                {
                    return;
                }

                List<AssetDb.IDbObject> AssetObjects = DataObjectHelper.GetData( e.DragEventArgs.Data,
                                                                           DragDropFormats.DbObjectList ) as List<AssetDb.IDbObject>;
                if ( e.DropFlags == DropFlags.DropAtFind )
                {
                    int targetMenuIndex = GetTargetIndex( e );
                    MyModel.ReplaceMenuCommand( AssetObjects, targetMenuIndex );
                }
                    //-------------------
                    // Add
                else if( e.DropFlags == DropFlags.DragOver )
                {
                    // An asset drop with DragOver is placed by horizontal position, using the same
                    // rule as a menu move. Nothing is added when the position gives null.
                    int? targetMenuIndex = GetElementIndexRightOfDropPoint( e );
                    if ( targetMenuIndex.HasValue )
                    {
                        MyModel.AddMenuCommand( AssetObjects, targetMenuIndex.Value );
                    }
                }
                else
                {
                    // DropAfter inserts after the target, so a drop after item 2 adds at 3. A drop
                    // with no item under the pointer passes -1.
                    int targetMenuIndex = GetTargetIndex( e );
                    if ( targetMenuIndex >= 0 && e.DropFlags == DropFlags.DropAfter )
                    {
                        targetMenuIndex += 1;
                    }
                    MyModel.AddMenuCommand( AssetObjects, targetMenuIndex );
                }
               
            }
            else if ( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DVDMarker ) )
            {
                IChapterListItem item = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDMarker ) as IChapterListItem;

                if ( item != null )
                {
                    if ( e.DropFlags == DropFlags.DropAtFind )
                    {
                        DoSetProgramChainReturnCommand( item.LinkUID, GetTargetIndex( e ), false );
                    }
                }
            }
                //--------------------------
                // DVD Button dragged in from DVDButtonListPresenter
            else if ( e.DragEventArgs.Data.GetDataPresent( Api.DragDropFormats.DVDButton ) )
            {
                IDVDButtonInfo buttonInfo = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDButton )
                    as IDVDButtonInfo;
                if ( e.DropFlags == DropFlags.DropAtFind )
                {
                    DoLinkButtonToMenuCommand( e, buttonInfo, false );
                }
            }
            else if ( e.DragEventArgs.Data.GetDataPresent( DragDropFormats.DVDMenu ) )
            {
                IList<IDVDMenu> retIDVDMenu = DataObjectHelper.GetData( e.DragEventArgs.Data, DragDropFormats.DVDMenu ) as IList<IDVDMenu>;
                if ( retIDVDMenu != null )
                {
                    // Only these four flags lead to a move; any other flag leaves the list
                    // unchanged.
                    if (    e.DropFlags == DropFlags.DragOver ||
                            e.DropFlags == DropFlags.DropAtFind ||
                            e.DropFlags == DropFlags.DropBefore ||
                            e.DropFlags == DropFlags.DropAfter )
                        DoMoveMenu( sender, e, false );
                }
            }

            // Marks the drop as processed for every format.
            e.Handled = true;
        }


        /// <summary>
        /// Used only with DragOver; any other flag gives null. Compares the pointer's X position,
        /// in this control's coordinates, with each container's left edge and returns the index of
        /// the first edge at or right of it. Otherwise it returns Items.Count, which appends. For
        /// example, with edges at 0, 120 and 240 and the pointer at 150, the result is 2. An empty
        /// list gives 0, and a missing MenuListBox gives null.
        /// </summary>
        private int? GetElementIndexRightOfDropPoint( DropEventArgs e )
        {
            Point pos;
            if ( e.DropFlags != DropFlags.DragOver ) return null;
            
            pos = e.DragEventArgs.GetPosition( this );
            if ( MenuListBox != null )
            {
                if ( MenuListBox.Items.Count > 0 )
                {
                    ItemContainerGenerator gen = MenuListBox.ItemContainerGenerator;
                    if ( gen != null )
                    {
                        int i = 0;
                        foreach ( IMenuListItem menuitem in MenuListBox.Items )
                        {
                            DependencyObject obj = gen.ContainerFromItem( menuitem );
                            if ( obj is UIElement )
                            {
                                Point pt = ( obj as UIElement ).TranslatePoint( new Point( 0, 0 ), this );
                                if ( pos.X <= pt.X )
                                {
                                    return ( i );
                                }
                            }
                            // Items without a container are skipped but still counted, so i stays
                            // equal to the item's position in Items.
                            i++;
                        }
                    }
                }
                return ( MenuListBox.Items.Count );
            }
            else
            {
                return ( null );
            }
        }

        /// <summary>
        /// Links only the first button id to the menu under the pointer. It returns false when
        /// there is no model, no button info, no button ids, or no target menu.
        /// </summary>
        private bool DoLinkButtonToMenuCommand( DropEventArgs DropArgs, 
                                                IDVDButtonInfo ButtonInfo, 
                                                bool CanDoTestOnly )
        {

            if ( MyModel != null && ButtonInfo != null && ButtonInfo.ButtonIds.Count > 0 )
            {
                int targetMenuIndex = GetTargetIndex( DropArgs );
                if ( targetMenuIndex >= 0 )
                {
                    return ( MyModel.LinkButtontoMenuCommand( ButtonInfo.ButtonIds[0], ( uint )targetMenuIndex, CanDoTestOnly ) );
                }
            }
            return false;
        }

        /// <summary>
        /// The drop's RelatedTarget must be a DVDMenuListBoxItem whose content is an IMenuListItem.
        /// The result is that item's position in Items, and -1 in every other case, including
        /// content that IndexOf does not find.
        /// </summary>
        private int GetTargetIndex( DropEventArgs e )
        {
            DVDMenuListBoxItem targetPresenter = e.RelatedTarget as DVDMenuListBoxItem;

            if ( targetPresenter == null || targetPresenter.Content == null )
            {
                return ( -1 );
            }

            if ( targetPresenter.Content is IMenuListItem )
            {
                IMenuListItem targeMIItem = targetPresenter.Content as IMenuListItem;
                if ( MenuListBox!= null && MenuListBox.Items != null )
                {
                    return ( MenuListBox.Items.IndexOf( targeMIItem ) );
                }
            }
            return ( -1 );
        }
        #endregion

        /// <summary>
        /// The button sits inside an item template, so its DataContext is the menu list item whose
        /// scene selection mode is set.
        /// </summary>
        private void OnAutoModeButton_Click( object sender, RoutedEventArgs e )
        {
            IMenuListItem menuListItem = ( sender as Button ).DataContext as IMenuListItem;
            if ( menuListItem != null )
            {
                if ( MyModel != null )
                {
                    MyModel.SetSceneSelectionModeCommand( menuListItem );
                }
            }
        }

        /// <summary>
        /// Button counterpart of OnCreateSceneSelectionClick, taking the menu list item from the
        /// button's DataContext.
        /// </summary>
        private void OnCreateSceneSelectionButton_Click( object sender, RoutedEventArgs e )
        {
            IMenuListItem menuListItem = ( sender as Button ).DataContext as IMenuListItem;
            if ( menuListItem != null )
            {
                if ( MyModel != null )
                {
                    MyModel.PopulateSceneSelectionCommand( menuListItem );
                }
            }
        }

    }
}
