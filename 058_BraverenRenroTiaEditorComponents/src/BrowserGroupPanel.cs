/*
 * Shows the library's records as tiles, split into named groups, each group under its own header
 * row. When the DataContext becomes a MediaLibraryModel, the panel listens to that model's record
 * view and copies it into its own item list whenever it changes. Every change to the items or to
 * the group descriptions rebuilds the groups. Layout turns the groups into header rectangles and
 * tile rectangles, which measure, arrange, drawing and hit-testing all read. Because of that, the
 * lookups by item or by point reflect only the last layout pass. The collapsed state of each group
 * is stored by group name, so it survives a regroup.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The library's tile panel with groups: the items (record ids of the library view) are cut
    /// into groups by the first group description, each group under a header row of
    /// GroupHeaderHeight, and a collapsed group shows its header only.
    /// </summary>
    internal class BrowserGroupPanel : VirtualizingBrowserPanel
    {
        /// <summary>
        /// The list box supplies this delegate. It reports the first and last item index of the
        /// range shown after an expanded record, and UpdateExpendRectangle is its only caller.
        /// </summary>
        public delegate void ExpendInformationDelegate(out int firstIndex, out int lastIndex);

        /// <summary>
        /// Adding or removing a description regroups at once, through the handler set up in the
        /// constructor.
        /// </summary>
        private readonly ObservableCollection<GroupDescription> _groupDescriptions = new ObservableCollection<GroupDescription>();
        /// <summary>
        /// Changes to this list regroup through the constructor's handler, in addition to the
        /// explicit InitGroups call at the end of FillItems.
        /// </summary>
        private readonly BraverenObservableCollection<object> _items = new BraverenObservableCollection<object>();
        /// <summary>
        /// The groups are kept in item order. After a layout, group i owns _headerRects[i].
        /// </summary>
        private readonly List<BrowserGroupInfo> _groups = new List<BrowserGroupInfo>();
        private readonly List<Rect> _headerRects = new List<Rect>();
        /// <summary>
        /// Collapsed groups are remembered by name, not by index, so that a regroup keeps them
        /// collapsed. Two groups with the same name therefore share one state.
        /// </summary>
        private readonly HashSet<string> _collapsedGroups = new HashSet<string>();
        /// <summary>
        /// Holds one rectangle per item index, with Rect.Empty for items in collapsed groups. Each
        /// Layout call replaces the whole array.
        /// </summary>
        private Rect[] _itemRects = new Rect[0];
        private ExpendInformationDelegate _expendInformation;
        private Path _expendRectanglePath;

        /// <summary>
        /// The name of the favorites group.
        /// </summary>
        public static string FavoritesLanguageString
        {
            get { return StringTranslator.GetString("effectfavorites"); }
        }

        public BrowserGroupPanel()
        {
            _groupDescriptions.CollectionChanged += (sender, e) => InitGroups();
            _items.CollectionChanged += (sender, e) => InitGroups();
            // The base panel is given the panel's own copy of the items, not the view itself, so
            // any thinning out the list box does stays local to the panel.
            Items = _items;
            DataContextChanged += OnDataContextChanged;
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return _groupDescriptions; }
        }

        public double GroupHeaderHeight { get; set; }

        public double RowHeight
        {
            // Tile rows take their height from ChildSize. Header rows use GroupHeaderHeight
            // instead.
            get { return ChildSize.Height; }
        }

        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Set when a group was expanded or collapsed; the list box clears it after the scroll
        /// change that follows.
        /// </summary>
        public bool IsExpandStateChanged { get; set; }

        private bool IsGrouped
        {
            // Grouping reads only the first description. Any further entries only count toward
            // making IsGrouped true.
            get { return _groupDescriptions.Count > 0; }
        }

        /// <summary>
        /// The panel shows its own copy of the library view, which the list box may thin out
        /// (used files, media kinds); it is filled anew whenever the view changes.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler is taken off the old model before being put on the new one, so a
            // replaced model no longer refills the panel.
            MediaLibraryModel old = e.OldValue as MediaLibraryModel;
            if (old != null)
                ((INotifyCollectionChanged)old.AssetRecordView).CollectionChanged -= OnRecordViewChanged;
            MediaLibraryModel model = e.NewValue as MediaLibraryModel;
            if (model != null)
                ((INotifyCollectionChanged)model.AssetRecordView).CollectionChanged += OnRecordViewChanged;
            // The items are refilled even when the new context is not a library model, which
            // leaves the panel empty.
            FillItems();
        }

        private void OnRecordViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillItems();
        }

        private void FillItems()
        {
            MediaLibraryModel model = DataContext as MediaLibraryModel;
            // The items are cleared before the model check, so a null or foreign DataContext shows
            // nothing.
            _items.Clear();
            if (model != null)
            {
                _items.AddRange(model.AssetRecordView.Cast<object>());
                model.UpdateExpendItemInformation(_items, 0);
            }
            InitGroups();
        }

        public void SetExpendInformationDelegate(ExpendInformationDelegate expendInformation)
        {
            _expendInformation = expendInformation;
        }

        public void SetExpendRectanglePath(Path path)
        {
            _expendRectanglePath = path;
        }

        /// <summary>
        /// Cuts the items into groups anew, keeping the collapsed state of groups by name.
        /// </summary>
        public void InitGroups()
        {
            _groups.Clear();
            MediaLibraryModel model = DataContext as MediaLibraryModel;
            // The converter is read only when the first description is a PropertyGroupDescription.
            // When it is not, every name is empty and all items land in a single group.
            PropertyGroupDescription description = IsGrouped ? _groupDescriptions[0] as PropertyGroupDescription : null;
            // With no items, no groups are made, so Layout produces no headers and measuring
            // yields zero height.
            int count = Items != null ? Items.Count : 0;
            BrowserGroupInfo group = null;
            for (int i = 0; i < count; i++)
            {
                string name = String.Empty;
                if (description != null && description.Converter != null)
                    name = description.Converter.Convert(Items[i], typeof(string), null, CultureInfo.CurrentCulture) as string ?? String.Empty;
                // A new group starts only when the name differs from the previous item's, so
                // groups are runs of neighbouring items. For example, names A, A, B, A give three
                // groups: A (2 items), B (1) and A (1). Ungrouped, all items go into the one group
                // made for the first item.
                if (group == null || (IsGrouped && name != group.GroupName))
                {
                    group = new BrowserGroupInfo();
                    // GroupIndex always equals the group's position in _groups, and GetGroupInfo
                    // depends on that.
                    group.GroupIndex = _groups.Count;
                    group.GroupKey = model != null ? model.GroupKey : BrowserSortKey.NoSortKeySpecified;
                    group.GroupName = name;
                    // Index is the group's first item. Together with ItemCount it covers items
                    // Index up to Index+ItemCount-1, and GetItemGroupInfo and Layout both rely on
                    // this range.
                    group.Index = i;
                    group.IsCollapsed = _collapsedGroups.Contains(name);
                    _groups.Add(group);
                }
                group.ItemCount++;
                // Only items that are uint record ids can count as selected.
                if (model != null && model.SelectionModel != null && Items[i] is uint && model.SelectionModel.IsSelected((uint)Items[i]))
                    group.SelectedCount++;
            }
            InvalidateMeasure();
            InvalidateVisual();
        }

        public BrowserGroupInfo GetGroupInfo(int groupIndex)
        {
            // An index out of range gives null instead of throwing.
            return groupIndex >= 0 && groupIndex < _groups.Count ? _groups[groupIndex] : null;
        }

        public BrowserGroupInfo GetItemGroupInfo(object item)
        {
            // An item that is not present gives -1, which lies in no group's range, so the result
            // is null.
            int index = Items != null ? Items.IndexOf(item) : -1;
            foreach (BrowserGroupInfo group in _groups)
            {
                if (index >= group.Index && index < group.Index + group.ItemCount)
                    return group;
            }
            return null;
        }

        public void ToggleExpandGroup(int groupIndex)
        {
            BrowserGroupInfo group = GetGroupInfo(groupIndex);
            if (group != null)
                SetCollapsed(group, !group.IsCollapsed);
        }

        public void ExpandGroup(BrowserGroupInfo info)
        {
            if (info != null)
                SetCollapsed(info, false);
        }

        public void SetAllGroupsExpandState(bool expanded)
        {
            foreach (BrowserGroupInfo group in _groups)
                SetCollapsed(group, !expanded);
        }

        private void SetCollapsed(BrowserGroupInfo group, bool collapsed)
        {
            // If the state does not change, the method returns early: there is no invalidation,
            // and IsExpandStateChanged is left untouched.
            if (group.IsCollapsed == collapsed)
                return;
            group.IsCollapsed = collapsed;
            if (collapsed)
                _collapsedGroups.Add(group.GroupName);
            else
                _collapsedGroups.Remove(group.GroupName);
            // The flag is set before the re-layout, so the list box can tell that the scroll
            // change that follows comes from expanding or collapsing.
            IsExpandStateChanged = true;
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// The tile of the item in the panel; empty when the item is not there or its group is
        /// collapsed.
        /// </summary>
        public new Rect GetItemRect(object item)
        {
            // The rectangle comes from the last Layout pass. An unknown item, or an index beyond
            // that pass's array, gives Rect.Empty.
            int index = Items != null ? Items.IndexOf(item) : -1;
            return index >= 0 && index < _itemRects.Length ? _itemRects[index] : Rect.Empty;
        }

        public List<Rect> GetItemRects(object item)
        {
            List<Rect> rects = new List<Rect>();
            Rect rect = GetItemRect(item);
            if (!rect.IsEmpty)
                rects.Add(rect);
            return rects;
        }

        public new IEnumerable<uint> GetItemsInRect(Rect rect)
        {
            List<uint> found = new List<uint>();
            for (int i = 0; i < _itemRects.Length && i < Items.Count; i++)
            {
                // Tiles in collapsed groups have empty rectangles and are skipped. Only uint items
                // are reported.
                if (!_itemRects[i].IsEmpty && _itemRects[i].IntersectsWith(rect) && Items[i] is uint)
                    found.Add((uint)Items[i]);
            }
            return found;
        }

        public UIElement GetControlForItem(uint recordId)
        {
            int index = Items != null ? Items.IndexOf(recordId) : -1;
            // Child i is taken to belong to item i. When the id is not among the items, or no
            // child exists at that index, the result is null.
            return index >= 0 && index < InternalChildren.Count ? InternalChildren[index] : null;
        }

        public string GetGroupNameAtHeight(double height)
        {
            for (int i = 0; i < _headerRects.Count; i++)
            {
                // Header i covers the band from its own top down to the next header's top, and the
                // last header covers everything below it. For example, with headers at 0 and 190,
                // a height of 50 falls in group 0 and a height of 500 in group 1. A negative
                // height finds no band and returns the empty string.
                double next = i + 1 < _headerRects.Count ? _headerRects[i + 1].Top : double.MaxValue;
                if (height >= _headerRects[i].Top && height < next)
                    return _groups[i].GroupName;
            }
            return String.Empty;
        }

        /// <summary>
        /// The header rows: a click there selects no item.
        /// </summary>
        public IEnumerable<Rect> GetSkipRects()
        {
            // Ungrouped, an empty list is returned, so clicks are never skipped. This holds even
            // though Layout still records zero-height headers.
            return IsGrouped ? _headerRects : new List<Rect>();
        }

        private void Layout(double width)
        {
            int count = Items != null ? Items.Count : 0;
            int perRow = CalculateChildrenPerRow(width);
            // Ungrouped, the single group still gets a header, but it is zero high, so the tiles
            // start at y = 0.
            double headerHeight = IsGrouped ? GroupHeaderHeight : 0;
            _itemRects = new Rect[count];
            _headerRects.Clear();
            double y = 0;
            foreach (BrowserGroupInfo group in _groups)
            {
                // The header spans the full width, clamped at zero, so a negative width cannot
                // produce an invalid Rect.
                Rect header = new Rect(0, y, Math.Max(0, width), headerHeight);
                _headerRects.Add(header);
                group.HeaderSize = header.Size;
                y += headerHeight;
                for (int i = 0; i < group.ItemCount; i++)
                {
                    // Within a group, tile i sits in column i % perRow and row i / perRow. For
                    // example, with perRow 4, tiles 100x80 and headers 30 high, the first group's
                    // header covers 0–30, its tile 5 lands at (100, 110), and a group of 6 tiles
                    // spans 2 rows, so the next header starts at y = 190.
                    _itemRects[group.Index + i] = group.IsCollapsed ? Rect.Empty
                        : new Rect((i % perRow) * ChildSize.Width, y + (i / perRow) * ChildSize.Height, ChildSize.Width, ChildSize.Height);
                }
                if (!group.IsCollapsed)
                    y += (group.ItemCount + perRow - 1) / perRow * ChildSize.Height;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // With an unbounded width, the width becomes CalculateChildrenPerRow of it times the
            // tile width, so Layout always works with a finite value.
            double width = double.IsInfinity(availableSize.Width) ? CalculateChildrenPerRow(availableSize.Width) * ChildSize.Width : availableSize.Width;
            Layout(width);
            foreach (UIElement child in InternalChildren)
                child.Measure(ChildSize);
            // The panel's height is the lowest bottom edge of any visible tile or header.
            double height = 0;
            foreach (Rect rect in _itemRects)
                if (!rect.IsEmpty)
                    height = Math.Max(height, rect.Bottom);
            foreach (Rect rect in _headerRects)
                height = Math.Max(height, rect.Bottom);
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Layout runs again with the final width, which may differ from the width measured, so
            // the tile positions match the arranged size.
            Layout(finalSize.Width);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                Rect rect = i < _itemRects.Length ? _itemRects[i] : Rect.Empty;
                // Items in collapsed groups are arranged at zero size at the origin, which hides
                // them without removing them.
                InternalChildren[i].Arrange(rect.IsEmpty ? new Rect(0, 0, 0, 0) : rect);
            }
            // This must run after Layout, because the frame is built from the freshly computed
            // tile rectangles.
            UpdateExpendRectangle();
            return finalSize;
        }

        /// <summary>
        /// Frames the items shown after an expanded record, as the list box reports them.
        /// </summary>
        private void UpdateExpendRectangle()
        {
            if (_expendRectanglePath == null)
                return;
            // Without a delegate the range stays 0 to 0, and nothing is framed.
            int first = 0, last = 0;
            if (_expendInformation != null)
                _expendInformation(out first, out last);
            Rect frame = Rect.Empty;
            for (int i = first; i <= last && i < _itemRects.Length; i++)
            {
                // Nothing is framed unless first is greater than 0, so a range starting at item 0
                // shows no frame. For example, first 3 and last 5 give the union of tiles 3, 4 and
                // 5, skipping any empty tiles.
                if (first > 0 && !_itemRects[i].IsEmpty)
                    frame.Union(_itemRects[i]);
            }
            // Setting null geometry hides the path when there is no range or every tile in it is
            // collapsed.
            _expendRectanglePath.Data = frame.IsEmpty ? null : new RectangleGeometry(frame);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // Ungrouped panels draw no header text.
            if (!IsGrouped)
                return;
            for (int i = 0; i < _headerRects.Count && i < _groups.Count; i++)
            {
                BrowserGroupInfo group = _groups[i];
                FormattedText text = new FormattedText(group.GroupName + " (" + group.ItemCount + ")", CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface(TextElement.GetFontFamily(this), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                    TextElement.GetFontSize(this), TextElement.GetForeground(this));
                // The text is drawn 4 units from the left, centred vertically in the header. If
                // the text is taller than the header, it is pinned to the header's top instead.
                dc.DrawText(text, new Point(4, _headerRects[i].Top + Math.Max(0, (_headerRects[i].Height - text.Height) / 2)));
            }
        }
    }
}
