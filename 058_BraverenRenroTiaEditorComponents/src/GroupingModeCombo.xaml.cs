/*
 * A combo box that offers a fixed set of grouping keys and keeps its selected item and the
 * GroupKey dependency property in step. Each key maps to a GroupComboItemInfo holding its label
 * resource, its availability and the item index it received in the last rebuild. Setting
 * AvailableGroups marks keys available and rebuilds the items. A GroupKey change moves the
 * selection through the key's stored index, and a selection change maps the index back to the
 * available key that owns it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// ItemIndex is only meaningful while IsAvailable is true, because a rebuild assigns indices to
    /// available keys alone.
    /// </summary>
    internal class GroupComboItemInfo
    {
        public string LabelResource;
		public int ItemIndex;
        public bool IsAvailable;

        public GroupComboItemInfo(string labelRsc)
        {
            LabelResource = labelRsc;
            IsAvailable = true;
        }
    }

    public partial class GroupingModeCombo : ComboBox
    {
        public static readonly DependencyProperty GroupKeyProperty;
        private static string _groupPrefix;

        /// <summary>
        /// Registers GroupKey with None as its default and a change callback, and translates the
        /// item prefix once for all instances.
        /// </summary>
        static GroupingModeCombo()
        {
            // Register dependency properties
            GroupKeyProperty = DependencyProperty.Register("GroupKey",
                                                            typeof(BrowserSortKey),
                                                            typeof(GroupingModeCombo),
                                                            new FrameworkPropertyMetadata(BrowserSortKey.None,
                                                                                          FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                          OnGroupKeyChanged));
            _groupPrefix = StringTranslator.GetString("groupByPrefixString");
        }

        public BrowserSortKey GroupKey
        {
            get { return (BrowserSortKey)GetValue(GroupKeyProperty); }
            set { SetValue(GroupKeyProperty, value); }
        }

        private static void OnGroupKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupingModeCombo groupBox = d as GroupingModeCombo;
            groupBox.UpdateSelectionFromGroupKey();
        }

        private IList<BrowserSortKey> _availableGroups;

        public IList<BrowserSortKey> AvailableGroups
        {
            get
            {
                return _availableGroups;
            }
            set
            {
                _availableGroups = value;
                // Every key is first marked unavailable, so any key missing from the new list
                // drops out; each listed key must be one of those added in the constructor, or the
                // indexer throws.
                foreach (GroupComboItemInfo info in _groupKeys.Values)
                {
                    info.IsAvailable = false;
                }
                foreach (BrowserSortKey grp in _availableGroups)
                {
                    _groupKeys[grp].IsAvailable = true;
                }
                UpdateComboList();
            }
        }

        private Dictionary<BrowserSortKey, GroupComboItemInfo> _groupKeys = new Dictionary<BrowserSortKey, GroupComboItemInfo>();
        internal Dictionary<BrowserSortKey, GroupComboItemInfo> GroupKeyDict
        {
            get
            {
                return _groupKeys;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupingModeCombo()
        {
            // The nine entries exist before InitializeComponent and all start available, so the
            // first UpdateComboList lists every key.
            _groupKeys[BrowserSortKey.Folder] = new GroupComboItemInfo("groupNameFolderString");
            _groupKeys[BrowserSortKey.Rating] = new GroupComboItemInfo("groupNameRatingString");
            _groupKeys[BrowserSortKey.CreationDate] = new GroupComboItemInfo("groupNameCreationDateString");
            _groupKeys[BrowserSortKey.FileExtension] = new GroupComboItemInfo("groupNameFileExtensionString");
            _groupKeys[BrowserSortKey.MediaCodec] = new GroupComboItemInfo("groupNameCodecString");
            _groupKeys[BrowserSortKey.MusicAlbum] = new GroupComboItemInfo("groupNameAlbumString");
            _groupKeys[BrowserSortKey.MusicArtist] = new GroupComboItemInfo("groupNameArtistString");
            _groupKeys[BrowserSortKey.MusicGenre] = new GroupComboItemInfo("groupNameGenreString");
            _groupKeys[BrowserSortKey.DateTaken] = new GroupComboItemInfo("groupNameDateTakenString");
            InitializeComponent();
        }

        /// <summary>
        /// Override OnInitialized to get the items to the right place
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UpdateComboList();
            // Selects the first listed item; with all keys available, that is whichever key the
            // dictionary enumerates first.
            SelectedIndex = 0;
        }

        private void UpdateSelectionFromGroupKey()
        {
            if (GroupKey == BrowserSortKey.None)
            {
                SelectedIndex = -1;
                return;
            }
            // Uses the index stored in the last rebuild; for a key that is not currently
            // available, that index is stale.
            SelectedIndex = _groupKeys[GroupKey].ItemIndex;
        }
        
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means no item is selected, which maps to no grouping.
            if (SelectedIndex == -1)
            {
                GroupKey = BrowserSortKey.None;
                return;
            }
            foreach (KeyValuePair<BrowserSortKey, GroupComboItemInfo> kvp in _groupKeys)
            {
                // No early exit here. Unavailable keys keep stale indices, so only available keys
                // are matched.
                if (kvp.Value.IsAvailable && kvp.Value.ItemIndex == SelectedIndex)
                {
                    GroupKey = kvp.Key;
                }
            }
        }

        private void UpdateComboList()
        {
            // Saved before Items.Clear, since clearing the items can drop the selection and send
            // GroupKey to None through OnSelectionChanged.
            BrowserSortKey selectedKey = GroupKey;
            Items.Clear();
            foreach (KeyValuePair<BrowserSortKey, GroupComboItemInfo> kvp in _groupKeys)
            {
                if (kvp.Value.IsAvailable)
                {
                    ComboBoxItem itm = new ComboBoxItem();
                    itm.Content = _groupPrefix + StringTranslator.GetString(kvp.Value.LabelResource);
                    Items.Add(itm);
                    // Indices count available keys only, in enumeration order: if Folder and
                    // DateTaken are the only available keys and enumerate in that order, they get
                    // 0 and 1.
                    kvp.Value.ItemIndex = Items.Count - 1;
                }
            }
            // Update the selection (the index might have changed)
            if (selectedKey != BrowserSortKey.None && _groupKeys[selectedKey].IsAvailable)
            {
                // Reassigning the same key raises no change callback, so the selection is restored
                // explicitly; a key that became unavailable leaves the selection as the rebuild
                // left it.
                GroupKey = selectedKey;
                UpdateSelectionFromGroupKey();
            }
        }
    }
}
