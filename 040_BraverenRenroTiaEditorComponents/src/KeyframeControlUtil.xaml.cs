/*
 * Draws the keyframe markers of the ExtendedParameterValueProperty held in DataContext on a
 * timeline strip, and lets the user select, drag and edit them. Rendering maps each item's Time to
 * an x position inside the visible window. Selection methods keep each KeyframeControlItem's
 * IsSelected flag in step with the property's sub-item selection, and they return the GroupIDs
 * whose state changed. A drag starts on left button down, where the item and its group are
 * selected and a DragKeyframeParameter with a clamp range is built. Mouse moves feed clamped
 * deltas to the property, and button up aligns the time to a frame, ends the drag and rebuilds the
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;


namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for KeyframeControlUtil.xaml
    /// </summary>
    public partial class KeyframeControlUtil : KeyframeControlBase
    {
        // Events
        public static readonly RoutedEvent KeyframeControlAddToList =
            EventManager.RegisterRoutedEvent("KeyframeControlAddToList", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(KeyframeControlUtil));

        //----------------------------------------------------------------
        //   Dependency properties
        //----------------------------------------------------------------
        public static readonly DependencyProperty GroupFeatureEnableProperty =
            DependencyProperty.Register("GroupFeatureEnable", typeof(bool), typeof(KeyframeControlUtil), new PropertyMetadata(false));

        /// <summary>
        /// Read only by CanPaste, which uses it to choose between its two branches.
        /// </summary>
        public static readonly DependencyProperty CanPasteEvenKeyframeNotEnableProperty =
            DependencyProperty.Register("CanPasteEvenKeyframeNotEnable", typeof(bool), typeof(KeyframeControlUtil), new PropertyMetadata(false));

        public bool CanPasteEvenKeyframeNotEnable
        {
            get { return (bool)GetValue(CanPasteEvenKeyframeNotEnableProperty); }
            set { SetValue(CanPasteEvenKeyframeNotEnableProperty, value); }
        }
        public bool GroupFeatureEnable
        {
            get
            {
                return (bool)base.GetValue(GroupFeatureEnableProperty);
            }
            set
            {
                base.SetValue(GroupFeatureEnableProperty, value);
            }
        }


        /// <summary>
        /// This property does not look at _curItem, so the delete entry's state comes only from the
        /// property in DataContext.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                ExtendedParameterValueProperty paramProperty = DataContext as ExtendedParameterValueProperty;
                if (paramProperty == null) return false;
                return paramProperty.GetCanDeleteKeyframe();
            }
        }
        /// <summary>
        /// A keyframe must lie under the menu position, and it must not be the first entry of
        /// Keyframes, so the first keyframe can be copied but never cut. Keyframes[0] is only read
        /// once _curItem is known to be non-null.
        /// </summary>
        public bool CanCut
        {
            get
            {
                ExtendedParameterValueProperty paramProperty = DataContext as ExtendedParameterValueProperty;
                return _curItem != null && Keyframes[0] != _curItem && paramProperty != null && paramProperty.GetCanCutKeyframe();
            }
        }
        public bool CanCopy
        {
            get
            {
                ExtendedParameterValueProperty paramProperty = DataContext as ExtendedParameterValueProperty;
                return _curItem != null && paramProperty != null && paramProperty.GetCanCopyKeyframe();
            }
        }
        /// <summary>
        /// Gated by CanCreate first, so paste is offered only where no keyframe was found and the
        /// property has keyframes enabled.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                if (!CanCreate)
                    return false;
                ExtendedParameterValueProperty paramProperty = DataContext as ExtendedParameterValueProperty;
                if (paramProperty == null) return false;
                if (CanPasteEvenKeyframeNotEnable)
                {
                    return _curItem == null && paramProperty.GetCanPasteKeyframe();
                }
                else
                {
                    return paramProperty.GetCanPasteKeyframe();
                }

            }
        }
        /// <summary>
        /// True only when no keyframe lies under the menu position (_curItem is null) and the
        /// property has KeyframesEnabled; ContextMenu_Opened also uses it to show or collapse the
        /// create entry.
        /// </summary>
        public bool CanCreate
        {
            get
            {
                ExtendedParameterValueProperty paramProperty = DataContext as ExtendedParameterValueProperty;
                return _curItem == null && paramProperty != null && paramProperty.KeyframesEnabled;
            }
        }
        /// <summary>
        /// With no content model this check allows dragging, but OnMouseLeftButtonDown still stops
        /// early when the model is null.
        /// </summary>
        public bool CanDrag
        {
            get
            {
                IMediaEditorKeyframeContentModel curveModel = MediaEditorKeyframeContentModel;
                return (curveModel == null) || !curveModel.IsKeyFrameLocked();
            }
        }
        /// <summary>
        /// Both group checks require the item under the menu to be selected; the final answer comes
        /// from the group content model, and it is false when that model is null.
        /// </summary>
        public bool CanGroup
        {
            get
            {
                if (_curItem == null) return false;
                if (_curItem == null || !_curItem.IsSelected) return false;
                IMediaEditorKeyframeGroupContentModel groupModel = MediaEditorKeyframeGroupContentModel;
                return groupModel != null && groupModel.CanGroup;
            }
        }
        public bool CanUnGroup
        {
            get
            {
                if (_curItem == null || !_curItem.IsSelected) return false;
                IMediaEditorKeyframeGroupContentModel groupModel = MediaEditorKeyframeGroupContentModel;
                return groupModel != null && groupModel.CanUngroup;
            }
        }
        public static readonly RoutedEvent GroupOrUnGroupEvent =
            EventManager.RegisterRoutedEvent("GroupOrUnGroup", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyframeControlUtil));

        /// <summary>
        /// Passed as the source of the GroupOrUnGroupEvent RoutedEventArgs, so handlers read these
        /// flags from e.Source; the group click handlers fill them with the negated CanGroup and
        /// CanUnGroup values taken after the operation.
        /// </summary>
        public class GroupOrUnGroupEventArgs
        {
            public bool CanGroup = false;
            public bool CanUnGroup = false;
        }

        /// <summary>
        /// Raised by ContextMenu_Opened with a null source just before the Can* values are read to
        /// set up the menu entries.
        /// </summary>
        public static readonly RoutedEvent RefreshCanGroupAndCanUnGroupEvent =
            EventManager.RegisterRoutedEvent("RefreshCanGroupAndCanUnGroup", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyframeControlUtil));

        public static readonly RoutedEvent SelectChangedKeyframeEvent =
            EventManager.RegisterRoutedEvent("SelectChangedKeyframeEvent", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(KeyframeControlUtil));

        /// <summary>
        /// Static caches shared by every instance. DrawKeyframeControlItem fills them from
        /// application resources on first use and clones them on each draw.
        /// </summary>
        private static Geometry _keyframeGeometry = null;
        private static Brush _normalBrush = null;
        private static Brush _selectedBrush = null;

        /// <summary>
        /// The keyframe under the context menu position. ContextMenu_Opened sets it and
        /// ContextMenu_Closed and RefreshItems clear it. During a drag on a locked property,
        /// OnDataContextPropertyChanged also uses it to track the moving item. Most Can* properties
        /// read it.
        /// </summary>
        private KeyframeControlItem _curItem;
        /// <summary>
        /// Drag state set on button down and cleared on button up. _lastPt holds the previous mouse
        /// position, so each move converts only the pixel change since the last event into time.
        /// </summary>
        private KeyframeControlItem _dragItem;
        private bool _isDrag;
        private Point _lastPt;

        /// <summary>
        /// Used with the two offsets as a MatrixTransform on the marker geometry: a point (gx, gy)
        /// is drawn at (0.7*gx + itemX - 4.5, 0.7*gy + 8.5).
        /// </summary>
        private double KeyframeScale
        {
            get
            {
                return 0.7;
            }
        }

        private double KeyframeOffsetX
        {
            get
            {
                return -4.5;
            }
        }

        private double KeyframeOffsetY
        {
            get
            {
                return 8.5;
            }
        }
        
        // commands
        private ModelCommand _DeleteCommand;
        /// <summary>
        /// Registered in the view command list as "KeyframeControlCommands.Delete"; it runs
        /// OnDeleteClick, and it can execute only while the property reports a selected keyframe.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _DeleteCommand;
            }
        }

        public KeyframeControlUtil()
        {
            InitializeComponent();
            InitializeCommands();
        }

        #region Command Support
        /// <summary>
        /// Loads the authored command dictionary from a pack URI. If its "KeyframeControlCommands"
        /// entry is not a ViewCommandList, no view commands are attached to this control, and the
        /// delete command cannot be reached through that list.
        /// </summary>
        private void InitializeCommands()
        {
            ResourceDictionary authoredResources = new ResourceDictionary();
            authoredResources.Source = new Uri(@"pack://application:,,,/X_EditorComponentsUtil;component/Timeline/KeyframeControlCommands.xaml", UriKind.Absolute);

            _DeleteCommand = new ModelCommand(new ModelCommandExecute(ExecuteDelete), new ModelCommandCanExecute(CanExecuteDeleteFromShortcut));

            ViewCommandList vcList = authoredResources["KeyframeControlCommands"] as ViewCommandList;
            if (vcList != null)
            {
                vcList.SetModelCommand("KeyframeControlCommands.Delete", DeleteCommand);
                CommandRegistry.SetViewCommands(this, vcList);
            }
        }

        /// <summary>
        /// Uses the property's selection state rather than _curItem, so the shortcut depends on
        /// what is selected and not on the context menu position.
        /// </summary>
        private bool CanExecuteDeleteFromShortcut(object parameter)
        {
            ExtendedParameterValueProperty paramProperty = this.DataContext as ExtendedParameterValueProperty;
            if (paramProperty == null) 
                return false;
            
            return paramProperty.IsHasKeyframeSelected();
        }

        /// <summary>
        /// Reuses the menu handler; OnDeleteClick ignores its sender and args, so the nulls are
        /// harmless.
        /// </summary>
        protected virtual void ExecuteDelete(object parameter)
        {
            this.OnDeleteClick(null, null);
        }

        private void CanExecuteUp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void ExecuteUp(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #endregion

        #region OnRender
        /// <summary>
        /// Draws in two passes: unselected items first, then selected ones. Selected markers are
        /// therefore painted over unselected markers at the same x. A selected item also moves
        /// keyboard focus to this control.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // When mediaEditorKeyframeContentModel is null we don't need to draw keyframes
            IMediaEditorKeyframeContentModel keyframeContentModel = this.MediaEditorKeyframeContentModel;
            if (keyframeContentModel == null)
            {
                base.OnRender(drawingContext);
                return;
            }
            
            // Read once so every item in this pass is mapped with the same visible window.
            double visibleStartTime = this.VisibleStartTime;
            double visibleTimespan = this.VisibleTimespan;
            // Draw keyframe
            List<KeyframeControlItem> hLightFrames = new List<KeyframeControlItem>();
            foreach(KeyframeControlItem i in Keyframes)
            {
                if (i.IsSelected)
                {
                    this.Focus();
                    hLightFrames.Add(i);
                }
                else
                {
                    DrawKeyframeControlItem(drawingContext, i, visibleStartTime, visibleTimespan);
                }
            }
            foreach (KeyframeControlItem i in hLightFrames)
            {
                DrawKeyframeControlItem(drawingContext, i, visibleStartTime, visibleTimespan);
            }
            
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Clears the property's selection and every item flag, and redraws only if at least one
        /// item was selected.
        /// </summary>
        public void ClearSelect()
        {
            bool s = false;
            ExtendedParameterValueProperty par2D = this.DataContext as ExtendedParameterValueProperty;
            if (par2D != null)
            {
                par2D.UnSelectAll();
            }

            foreach (KeyframeControlItem kci in Keyframes)
            {
                if (kci.IsSelected)
                {
                    s = true;
                    kci.IsSelected = false;
                }
            }
            if (s) this.InvalidateVisual();
        }
        #endregion

        /// <summary>
        /// Selects by pixel range: each item's time is mapped to x over ActualWidth and kept when
        /// from &lt; x &lt; to. It relies on Keyframes and the property's Keyframes sharing
        /// indices. The returned list holds the non-negative GroupIDs of items whose selected state
        /// flipped in either direction, each ID once.
        /// </summary>
        public List<int> SelectKeyframes(double from, double to)
        {
            double itemTime = 0;
            double x;
            List<int> hLightGroups = new List<int>();
            bool refresh = false, seleted = false;
            ExtendedParameterValueProperty par2d = this.DataContext as ExtendedParameterValueProperty;
            if (par2d != null) par2d.UnSelectAll();
            for (int i = 0; i < Keyframes.Count; i++)
            {
                KeyframeControlItem item = Keyframes[i];
                itemTime = item.Time;
                x = GetXFromTime(itemTime, this.ActualWidth);
                // Both bounds are strict. With from = 100 and to = 200, an item at x = 150 is
                // selected, but items at x = 100 or x = 200 are not.
                seleted = x > from && x < to;
                if (seleted) par2d.SelectSubItem(i);
                if (item.IsSelected != seleted)
                {
                    int gId = par2d.Keyframes[i].key.GroupID;
                    if (gId >= 0 && !hLightGroups.Contains(gId))
                    {
                        hLightGroups.Add(gId);
                    }
                    if (seleted) par2d.SelectSubItem(i);
                    item.IsSelected = seleted;
                    refresh = true;
                }
            }
            if (refresh) this.InvalidateVisual();
            return hLightGroups;
        }

        /// <summary>
        /// Each item time is aligned to FrameLength and then compared to position with exact
        /// equality, so position has to be frame-aligned already. isKeyframeExist is only ever set
        /// to true, so the caller must start it at false.
        /// </summary>
        public List<int> SelectKeyframeByTime(double position, ref bool isKeyframeExist)
        {
            double itemTime = 0;
            List<int> hLightGroups = new List<int>();
            bool refresh = false,
                seleted = false;
            ExtendedParameterValueProperty par2d = this.DataContext as ExtendedParameterValueProperty;
            if (par2d != null) par2d.UnSelectAll();
            for (int i = 0; i < Keyframes.Count; i++)
            {
                KeyframeControlItem item = Keyframes[i];
                itemTime = item.Time;
                itemTime = new MTime(itemTime).Align(FrameLength);
                seleted = position == itemTime;
                if (seleted)
                {
                    par2d.SelectSubItem(i);
                    isKeyframeExist = true;
                }
                if (item.IsSelected != seleted) // added for performance
                {
                    int gId = par2d.Keyframes[i].key.GroupID;
                    if (gId >= 0 && !hLightGroups.Contains(gId))
                    {
                        hLightGroups.Add(gId);
                    }
                    if (seleted) par2d.SelectSubItem(i);
                    item.IsSelected = seleted;
                    refresh = true;
                }
            }
            if (refresh) this.InvalidateVisual();
            return hLightGroups;
        }

        /// <summary>
        /// Adds to the current selection without clearing it first. Every item whose GroupID is in
        /// groupIds is selected, both in the property and on the item, so group lists returned by
        /// the other select methods can be fed back here to extend a selection to whole groups.
        /// </summary>
        public void SelectKeyframe(List<int> groupIds)
        {
            bool refresh = false;
            ExtendedParameterValueProperty par2D = this.DataContext as ExtendedParameterValueProperty;
            if (par2D == null) return;
            for (int i = 0; i < Keyframes.Count; i++)
            {
                KeyframeControlItem item = Keyframes[i];
                int groupId = par2D.Keyframes[i].key.GroupID;
                if (groupIds.Contains(groupId))
                {
                    par2D.SelectSubItem(i);
                    item.IsSelected = true;
                    refresh = true;
                }
            }
            if (refresh) this.InvalidateVisual();
        }

        /// <summary>
        /// Selects only the keyframe under the mouse's x. It returns an empty list when none is
        /// found. A group ID is returned only when that item was not selected before.
        /// </summary>
        public List<int> SelectMouseOverKeyframe()
        {
            Point p = Mouse.GetPosition(this);
            List<int> hLightGroups = new List<int>();
            bool refresh = false;
            int index = GetKeyframeIndexByX(p.X);
            if (index < 0) return hLightGroups;
            ExtendedParameterValueProperty par2D = this.DataContext as ExtendedParameterValueProperty;
            if (par2D != null) par2D.UnSelectAll();
            KeyframeControlItem item = Keyframes[index];
            par2D.SelectSubItem(index);
            if (!item.IsSelected)
            {
                int gId = par2D.Keyframes[index].key.GroupID;
                if (gId >= 0 && !hLightGroups.Contains(gId))
                    hLightGroups.Add(gId);
                
                par2D.SelectSubItem(index);
                item.IsSelected = true;
                refresh = true;
            }
            if (refresh) this.InvalidateVisual();
            return hLightGroups;
        }

        /// <summary>
        /// Returns null when the mouse is above or below the control; otherwise the lookup uses
        /// only the x position.
        /// </summary>
        public KeyframeControlItem GetHoveredItem()
        {
            Point p = Mouse.GetPosition(this);
            if (p.Y < 0 || p.Y > ActualHeight)
                return null;

            return GetKeyframeItemByX(p.X);
        }

        /// <summary>
        /// Moves the time of every item whose index is in the property's SelectedSubItem by
        /// lockTime + shift. For example, shift 0.5 and lockTime 2 move an item at 10 to 12.5.
        /// Indices come from the property's keyframe count, so Keyframes must be at least that
        /// long.
        /// </summary>
        public void OnSyncDisplayKeyframe(double shift, Object p, double lockTime)
        {
            ExtendedParameterValueProperty par2d = this.DataContext as ExtendedParameterValueProperty;
            if (par2d == null || par2d.Keyframes == null) return;
            bool refresh = false;
            for (int i = 0; i < par2d.Keyframes.Count; i++)
            {
                if (par2d.SelectedSubItem.Contains(i))
                {
                    refresh = true;
                    Keyframes[i].Time = Keyframes[i].Time + lockTime + shift;
                }
            }
            if (refresh) this.InvalidateVisual();
        }

        /// <summary>
        /// Unlike ClearSelect, this also clears the property's IsPasteStage, and it does nothing
        /// when Keyframes is null.
        /// </summary>
        public void UnSelectAll()
        {
            ExtendedParameterValueProperty par2d = this.DataContext as ExtendedParameterValueProperty;
            if (par2d == null || Keyframes == null) return;
            par2d.UnSelectAll();
            par2d.IsPasteStage = false;
            bool refresh = false;
            foreach (KeyframeControlItem kci in Keyframes)
            {
                if (kci.IsSelected)
                {
                    refresh = true;
                    kci.IsSelected = false;
                }
            }
            if (refresh) this.InvalidateVisual();
        }

        /// <summary>
        /// Resets the IsMouseOver flags that OnMouseMove sets to keep the dragged marker
        /// highlighted.
        /// </summary>
        public void ClearMouseOver()
        {
            bool s = false;
            foreach (KeyframeControlItem kci in Keyframes)
            {
                if (kci.IsMouseOver)
                {
                    s = true;
                    kci.IsMouseOver = false;
                }
            }
            if (s) this.InvalidateVisual();
        }

        /// <summary>
        /// Walks the property bag tree recursively and selects every keyframe whose GroupID equals
        /// groupId. A groupId of -1 selects nothing. A property whose ID is "Active" is matched at
        /// the bag itself without a parent check, while child properties must have keyframes
        /// enabled and sit under the scope named by pa.
        /// </summary>
        private void SelectGroup(ValuePropertyBag bag, int groupId, string pa)
        {
            List<ExtendedParameterValueProperty> selectPro = new List<ExtendedParameterValueProperty>();
            if (bag == null || groupId == -1) return;
            ExtendedParameterValueProperty par = bag as ExtendedParameterValueProperty;
            if (par != null && par.ID == "Active")
            {
                for (int j = 0; j < par.KeyframeCount; j++)
                {
                    if (groupId == par.Keyframes[j].key.GroupID)
                    {
                        selectPro.Add(par);
                        par.SelectSubItem(j);
                    }
                }
            }
            for (int i = 0; i < bag.Count; i++)
            {
                ValuePropertyBag bagTemp = bag[i] as ValuePropertyBag;
                if (bagTemp != null)
                    SelectGroup(bagTemp, groupId, pa);
                ExtendedParameterValueProperty eptemp = bag[i] as ExtendedParameterValueProperty;
                if (eptemp != null && eptemp.KeyframesEnabled &&
                    eptemp.Keyframes != null && eptemp.Keyframes.Count > 0)
                {
                    for (int j = 0; j < eptemp.KeyframeCount; j++)
                    {
                        if (groupId == eptemp.Keyframes[j].key.GroupID)
                        {
                            // Limits selection to properties whose parent or grandparent ID equals
                            // pa, so grouped keyframes in unrelated branches of the tree stay
                            // unselected.
                            if (eptemp.Parent.ID == pa || eptemp.Parent.Parent.ID == pa)
                            {
                                selectPro.Add(eptemp);
                                eptemp.SelectSubItem(j);
                            }
                        }
                    }
                }
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Climbs the Parent chain to the topmost node; the result is null if that node is not a
        /// ValuePropertyBag.
        /// </summary>
        private ValuePropertyBag GetRootPropertyBag(ValuePropertyBase bag)
        {
            while (bag.Parent != null)
            {
                bag = bag.Parent;
            }
            return bag as ValuePropertyBag;
        }
        /// <summary>
        /// Returns the nearest ancestor, not counting bag itself, that is a ValuePropertyBag with
        /// IsSubProp set, or null if there is none.
        /// </summary>
        public ValuePropertyBag FindRootSubProp(ValuePropertyBase bag)
        {
            ValuePropertyBase parent = bag.Parent;

            while(parent != null)
            {
                if (parent is ValuePropertyBag && (parent as ValuePropertyBag).IsSubProp)
                    return parent as ValuePropertyBag;

                parent = parent.Parent;
            }

            return null;
        }

        // event handlers
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land on a keyframe are handled; any other click passes through. The
            // seek happens before the drag checks, so a click seeks even when dragging is not
            // allowed.
            Point p = e.GetPosition(this);
            KeyframeControlItem item = GetKeyframeItemByX(p.X);
            if (item == null) return;
            e.Handled = true;

            // seek to time
            SeekToKeyframeControlItem(item);

            IMediaEditorKeyframeContentModel curveModel = this.MediaEditorKeyframeContentModel;

            double itemTime = item.Time;                                                // keyframe position in All EditorView
            // A time value despite its name: the item's offset from the visible start, adjusted by
            // the lock shift. When it is exactly zero, no drag starts.
            double deltaX = itemTime - VisibleStartTime + GetLockTimeShift();           // keyframe offset in Fullview
            if (deltaX == 0 || !CanDrag || curveModel == null) return;

            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.SetDragFrameLength(FrameLength);
            
            // Get the corresponding parameter point
            ParameterPoint paramP = property.GetParameterPoint(property.GetKeyframeIndex((MTime)(itemTime - curveModel.RecIn)));
            int groupId = paramP.GroupID;

            // Climbs from the property until the parent's CustomizedControlType is "MaskSubProp"
            // or there is no parent. The bag reached supplies the selection scope ID, except for
            // the "Active" property, which keeps its own ID.
            ValuePropertyBag parentOfMask = property;
            string selectPa = property.ID;
            if (property.Parent != null)
            {
                while(parentOfMask.Parent != null && parentOfMask.Parent.CustomizedControlType != "MaskSubProp")
                {
                    parentOfMask = parentOfMask.Parent as ValuePropertyBag;
                }
            }
            if (property.ID != "Active")
            {
                selectPa = parentOfMask.ID;
            }
            //		07 December 2012	Keyframe drag to another keyframe item will seek to that positon, but
            //							when grab the drag item, it will select the destination item
            if (!item.IsSelected)
                curveModel.ClearKeyframeSelect();
            _dragItem = item;
            property.SelectSubItem(property.GetKeyframeIndex((MTime)(_dragItem.Time - curveModel.RecIn)));
            
            // Extends the selection to the other keyframes of the same group, searching from the
            // tree's root.
            SelectGroup(GetRootPropertyBag(parentOfMask), groupId, selectPa);

            RaiseEvent(new RoutedEventArgs(KeyframeControlAddToList, this));

            if (curveModel != null)
            {
                // The model supplies the drag parameter. This control adds the dragged property
                // and the selected properties, and it fills in the clamp range when the model
                // leaves MinDragTime as NaN.
                object paramObject = curveModel.GetDragParameter(deltaX, itemTime, VisibleStartTime, this);
                if (paramObject is DragKeyframeParameter)
                {
                    DragKeyframeParameter p2 = (DragKeyframeParameter)paramObject;
                    p2.DragProperty = property;
                    p2.SelectProperty = GetSelectProperty();
                    if (double.IsNaN(p2.MinDragTime))
                    {
                        ResetMinMaxTime(ref p2);
                    }
                    property.StartDragKeyframe(p2);
                }
            }

            // Mouse capture keeps move and up events coming to this control while the pointer is
            // outside it.
            _isDrag = true;
            _lastPt = p;
            _dragItem.IsSelected = true;
            this.CaptureMouse();
        }

        /// <summary>
        /// Converts the pixel change since the last event into time with (lastX - x) *
        /// VisibleTimespan / ActualWidth. With a span of 10 and a width of 500, moving right by 25
        /// px gives deltaX = -0.5, so newTime = Time + 0.5.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDrag || _dragItem == null) return;

            Point p = Mouse.GetPosition(this);
            double deltaX = (_lastPt.X - p.X) * VisibleTimespan / this.ActualWidth;
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            double newTime = _dragItem.Time - deltaX;
            _dragItem.IsMouseOver = true;               // to force draw current _dragItem 
            _dragItem.IsDragging = _isDrag;
            if (property != null && property.DragParameter != null)
            {
                // The delta is measured from the drag start (DragTime and DragVisibleStartTime)
                // and clamped, and newTime is rebuilt from the clamped value. For example, with
                // DragTime 2, start 0, no lock shift, newTime 5 and range [-1, 1], deltaTime
                // becomes 1 and newTime becomes 3.
                double deltaTime = GetLimitedShiftTime(newTime - property.DragParameter.DragVisibleStartTime + GetLockTimeShift() - property.DragParameter.DragTime, property.DragParameter);
                newTime = property.DragParameter.DragTime + deltaTime + property.DragParameter.DragVisibleStartTime - GetLockTimeShift();
                
                // The property receives the total clamped delta since the drag began, while the
                // display sync below receives only the change since the last move.
                property.DragKeyframeDelta(deltaTime);

                // delta time relative to current source time point
                deltaTime = newTime - _dragItem.Time;

                SyncLockedProperty(property);
                SyncDisplayKeyframe(deltaTime, property.DragParameter);

                SeekToKeyframeControlItem(_dragItem);
                _dragItem.Time = newTime;
                InvalidateVisual();
            }
            _lastPt = p;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            ClearMouseOver();
        }

        /// <summary>
        /// Releases capture and clears the drag flags before anything can return early. The final
        /// time is aligned to FrameLength before clamping. RefreshItems rebuilds the items, which
        /// also clears _curItem.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isDrag || _dragItem == null) return;

            this.ReleaseMouseCapture();
            _isDrag = false;
            _dragItem.IsDragging = _isDrag;
        
            ClearMouseOver();
            
            Point p = Mouse.GetPosition(this);
            double deltaX = (_lastPt.X - p.X) * VisibleTimespan / this.ActualWidth;
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) 
                return;
            
            double newTime = _dragItem.Time - deltaX;
            // Aligning here makes a drop land on the frame grid, while the move handler shows
            // unaligned times during the drag.
            newTime = new MTime(newTime).Align(FrameLength);
            if (property.DragParameter != null)
            {
                double deltaTime = GetLimitedShiftTime(newTime - property.DragParameter.DragVisibleStartTime + GetLockTimeShift() - property.DragParameter.DragTime, property.DragParameter);
                newTime = property.DragParameter.DragTime + deltaTime + property.DragParameter.DragVisibleStartTime - GetLockTimeShift();

                property.EndDragKeyframe(deltaTime);
            }
            // for lock 19 April 2010   
            SyncLockedProperty(property);
            SeekToTime(newTime);
            _dragItem.Time = newTime;
            RefreshItems(true);
            InvalidateVisual();

            _dragItem = null;
        }

        /// <summary>
        /// Skips items outside the closed range [visibleStartTime, visibleStartTime +
        /// visibleTimespan]. It computes x = (Time - start) * ActualWidth / span. For example, Time
        /// 7, start 5, span 10 and width 400 give x = 80, and the geometry is translated to (75.5,
        /// 8.5).
        /// </summary>
        private void DrawKeyframeControlItem(DrawingContext drawingContext, 
                KeyframeControlItem item , double visibleStartTime, double visibleTimespan)
        {
            // A zero span would divide by zero in the x mapping below.
            if (item == null || drawingContext == null || visibleTimespan == 0)
            {
                return;
            }

            if (item.Time < visibleStartTime || item.Time > visibleStartTime + visibleTimespan)
            {
                return;
            }

            if (_keyframeGeometry == null)
            {
                _keyframeGeometry = Application.Current.FindResource("Skin_AddKeyframe2_Geometry") as Geometry;
            }

            if (_keyframeGeometry == null)
            {
                return;
            }

            if (_normalBrush == null || _selectedBrush == null)
            {
                _normalBrush = Application.Current.FindResource("Skin05_TextColor_Normal") as Brush;
                _selectedBrush = Application.Current.FindResource("Skin05_TextColor_Active") as Brush;
            }

            if (_normalBrush == null || _selectedBrush == null)
            {
                return;
            }

            double x = (item.Time - visibleStartTime) * this.ActualWidth / visibleTimespan;
            // Cloning keeps the shared static geometry and brushes unchanged when Transform and
            // Opacity are set for one item.
            Geometry g = _keyframeGeometry.Clone();

            g.Transform = new MatrixTransform(KeyframeScale, 0, 0,
                KeyframeScale, x + KeyframeOffsetX, KeyframeOffsetY);

            Brush brush = (item.IsSelected || item.IsMouseOver) ? _selectedBrush.Clone() : _normalBrush.Clone();
            // Keyframes flagged IsDefaultValue are drawn at half opacity.
            if (item.IsDefaultValue)
            {
                brush.Opacity = 0.5;
            }
            drawingContext.DrawGeometry(brush, null, g);
        }

        /// <summary>
        /// Handles the CurDragKeyframeTime notification that SyncLockedProperty sends to locked
        /// properties. The first notification finds the item at the DragKey time, and later ones
        /// move it to the current drag time until RefreshItems clears _curItem.
        /// </summary>
        protected override void OnDataContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDataContextPropertyChanged(sender, e);

            if (e.PropertyName == "CurDragKeyframeTime")
            {
                ExtendedParameterValueProperty paramProperty = this.DataContext as ExtendedParameterValueProperty;
                if (paramProperty == null) return;
                
                if (_curItem == null)
                {
                    _curItem = GetKeyframeItem(paramProperty.DragKey.key.Time);
                }
                if (_curItem != null)
                {
                    _curItem.Time = paramProperty.CurDragKeyframeTime;
                }
            }
        }

        /// <summary>
        /// _curItem is cleared before the base rebuild, so no reference to an old item survives it.
        /// </summary>
        protected override void RefreshItems(bool checkPasteStage)
        {
            _curItem = null;
            base.RefreshItems(checkPasteStage);
        }

        /// <summary>
        /// Groups the selection and then reports the negated CanGroup and CanUnGroup values through
        /// the event source.
        /// </summary>
        private void OnGroupClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.Group();
            RaiseEvent(new System.Windows.RoutedEventArgs(
                GroupOrUnGroupEvent, new GroupOrUnGroupEventArgs() { CanGroup = !this.CanGroup, CanUnGroup = !this.CanUnGroup}));
        }

        private void OnUnGroupClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.UnGroup();
            RaiseEvent(new System.Windows.RoutedEventArgs(
                GroupOrUnGroupEvent, new GroupOrUnGroupEventArgs() { CanGroup = !this.CanGroup, CanUnGroup = !this.CanUnGroup}));
        }

        /// <summary>
        /// Also called from ExecuteDelete with null arguments; it deletes through the property in
        /// DataContext.
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.DeleteKeyframe();
        }

        /// <summary>
        /// Creating goes through the property's ToggleKeyframeCommand.
        /// </summary>
        private void OnCreateClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property != null) property.ToggleKeyframeCommand.Execute(null);
        }

        /// <summary>
        /// CopyKeyframe(true) cuts, while the copy handler below passes false.
        /// </summary>
        private void OnCutClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.CopyKeyframe(true);
        }

        private void OnCopyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            property.CopyKeyframe(false);
        }

        private void OnPasteClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.PasteKeyframe();
        }

        private void OnPasteBlankClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return;
            property.PasteBlankKeyframe();
        }

        /// <summary>
        /// Finds the keyframe at the mouse time and seeks to it, or to the raw time if none is
        /// there. _curItem is saved and restored around the seek, so it still names the item under
        /// the menu when the Can* values are read.
        /// </summary>
        private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            Point p = Mouse.GetPosition(this);
            double time = GetTimeFromX(p.X, this.ActualWidth);
            _curItem = GetKeyframeItem(time);
            var oldItem = _curItem;

            //Disable some menu items
            //this should work also with Right clicks outside keyframe control
            e.Handled = true;

            if (_curItem != null)
            {
                SeekToKeyframeControlItem(_curItem);
            }
            else
            {
                SeekToTime(time);
            }
            _curItem = oldItem;

            RaiseEvent(new System.Windows.RoutedEventArgs(
                RefreshCanGroupAndCanUnGroupEvent, null));

            // Menu entries are set by fixed position: 0 to 4 follow CanDelete, CanCut, CanCopy,
            // CanPaste and CanPaste, and 5 is shown only when CanCreate is true. Entries 6, 7 and
            // 8 are made visible, 7 follows CanGroup and 8 follows CanUnGroup, so reordering the
            // menu items changes which flag drives which entry.
            int nIndex = 0;
            SetContextMenuEnabled(nIndex++, this.CanDelete);
            SetContextMenuEnabled(nIndex++, this.CanCut);
            SetContextMenuEnabled(nIndex++, this.CanCopy);
            SetContextMenuEnabled(nIndex++, this.CanPaste);
            SetContextMenuEnabled(nIndex++, this.CanPaste);
            SetContextMenuVisibility(nIndex++, (CanCreate) ? Visibility.Visible : Visibility.Collapsed);

            SetContextMenuVisibility(nIndex++, Visibility.Visible);
            SetContextMenuVisibility(nIndex, Visibility.Visible);

            SetContextMenuEnabled(nIndex++, this.CanGroup);
            SetContextMenuVisibility(nIndex, Visibility.Visible);

            SetContextMenuEnabled(nIndex++, this.CanUnGroup);
        }

        /// <summary>
        /// Clearing here keeps the Can* properties from seeing the item of a menu that has already
        /// closed.
        /// </summary>
        private void ContextMenu_Closed(object sender, System.Windows.RoutedEventArgs e)
        {
            _curItem = null;
        }

        /// <summary>
        /// Returns null when there is no menu, it has no items, the index is past the end, or the
        /// entry is not a UIElement; the setters then do nothing.
        /// </summary>
        private UIElement GetContextMenuItem(int nIndex)
        {
            if (this.ContextMenu == null || !this.ContextMenu.HasItems || nIndex >= this.ContextMenu.Items.Count)
            {
                return null;
            }

            return this.ContextMenu.Items[nIndex] as UIElement;
        }

        private void SetContextMenuEnabled(int nIndex, bool value)
        {
            UIElement menuItem = GetContextMenuItem(nIndex);
            if (menuItem != null)
                    menuItem.IsEnabled = value;
        }

        private void SetContextMenuVisibility(int nIndex, Visibility value)
        {
            UIElement menuItem = GetContextMenuItem(nIndex);
            if (menuItem != null)
                    menuItem.Visibility = value;
        }

        /// <summary>
        /// Returns LockTime - CurTime when both are numbers, otherwise 0. For example, LockTime 3
        /// and CurTime 5 give -2.
        /// </summary>
        private double GetLockTimeShift()
        {
            double lockTimeShift = 0;
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return lockTimeShift;

            if (!double.IsNaN(property.LockTime) && !double.IsNaN(property.CurTime))
            {
                lockTimeShift = property.LockTime - property.CurTime;
            }

            return lockTimeShift;
        }

        /// <summary>
        /// The DataContext property comes first, followed by the model's selected properties when
        /// they come back as a List&lt;ExtendedParameterValueProperty&gt;. The list is empty when
        /// there is no DataContext property.
        /// </summary>
        private List<ExtendedParameterValueProperty> GetSelectProperty()
        {
            IMediaEditorKeyframeContentModel curveModel = this.MediaEditorKeyframeContentModel;
            List<ExtendedParameterValueProperty> selectProperties = new List<ExtendedParameterValueProperty>();
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null) return selectProperties;
            selectProperties.Add(property);
            List<ExtendedParameterValueProperty> tempList = 
                curveModel == null ? null : curveModel.GetSelectProperties() as List<ExtendedParameterValueProperty>;
            if (tempList != null) selectProperties.AddRange(tempList);
            return selectProperties;
        }

        /// <summary>
        /// Takes the drag range from the model when it implements the manipulator interface. If
        /// either bound is NaN the parameter is left unchanged, so no clamping happens.
        /// </summary>
        private void ResetMinMaxTime(ref DragKeyframeParameter p)
        {
            IMediaEditorKeyframeMunipulatorContorl curveMunipulatorModel = this.MediaEditorKeyframeContentModel as IMediaEditorKeyframeMunipulatorContorl;
            ExtendedParameterValueProperty property = this.DataContext as ExtendedParameterValueProperty;
            if (curveMunipulatorModel == null || property == null) return;
            double limitTimeMin, limitTimeMax;
            curveMunipulatorModel.GetDragRange(property, FrameLength, out limitTimeMin, out limitTimeMax);
            if (double.IsNaN(limitTimeMax) || double.IsNaN(limitTimeMin)) return;
            p.MaxDragTime = limitTimeMax;
            p.MinDragTime = limitTimeMin;
        }

        /// <summary>
        /// Clamps time to [MinDragTime, MaxDragTime] and returns it unchanged if either bound is
        /// NaN. For example, with range [-1, 2], 3.5 becomes 2 and -4 becomes -1.
        /// </summary>
        private double GetLimitedShiftTime(double time, DragKeyframeParameter p)
        {
            if (double.IsNaN(p.MinDragTime) || double.IsNaN(p.MaxDragTime))
                return time;

            double min = p.MinDragTime;
            double max = p.MaxDragTime;
            
            return Math.Max(min, Math.Min(max, time));
        }

        /// <summary>
        /// Forwards the incremental shift and the current lock shift to the content model.
        /// </summary>
        private void SyncDisplayKeyframe(double shift, DragKeyframeParameter p)
        {
            IMediaEditorKeyframeContentModel curveModel = this.MediaEditorKeyframeContentModel;
            if (curveModel != null)
            {
                curveModel.SyncDisplayKeyframe(shift, p, GetLockTimeShift());
            }
        }

        /// <summary>
        /// Sends CurDragKeyframeTime to every other locked property, so their controls move their
        /// own markers in OnDataContextPropertyChanged. The dragged property itself is skipped.
        /// </summary>
        private void SyncLockedProperty(ExtendedParameterValueProperty property)
        {
            if (property.PropertyLocking != null && property.PropertyLocking.LockedProperties != null &&
                property.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty lockedProperty in property.PropertyLocking.LockedProperties)
                {
                    if (lockedProperty != property)
                    {
                        lockedProperty.Notify("CurDragKeyframeTime");
                    }
                }
            }
        }
    }
}
