/*
 * Holds one library view preset and records whether any settable part changed since the last
 * MarkClean. WriteToSettings hands the filter and the view to their own writers under the preset
 * name. It also packs the selection, active item and scroll position into one DictionaryString
 * setting. ReadSelectionFromSettings reads back only that packed setting. Name has no setter
 * because it keys every stored entry.
 */
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using System.Collections.Generic;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;

    /// <summary>
    /// One filter preset: its filter, view settings, selection and tab appearance.
    /// </summary>
    /// <remarks>
    /// WriteToSettings writes the preset's filter (&lt;name&gt;_filter), view (&lt;name&gt;_view) and
    /// selection (&lt;name&gt;_selection). Label, icon, category and pin state are kept in
    /// ViewFilterPresets' own lists.
    /// </remarks>
    public class ViewFilterPresetInfo : IViewFilterPresetInfo
    {
        private string _name;
        private IAssetFilter _filter;
        private ViewSettings _view;
        private List<uint> _selection;
        private uint _activeItem;
        private string _label;
        private string _iconGeometryResourceKey;
        private string _category;
        private bool _isTabPinned;
        private double _scrollPosition;
        /// <summary>
        /// Starts true, so a newly built preset counts as changed until the first MarkClean.
        /// </summary>
        private bool _isDirty = true;

        public ViewFilterPresetInfo(string name, IAssetFilter filter, ViewSettings view, List<uint> selection, uint activeItem)
            : this(name, filter, view, selection, activeItem, null, null, null, false)
        {
        }

        public ViewFilterPresetInfo(string name, IAssetFilter filter, ViewSettings view, List<uint> selection, uint activeItem,
            string label, string iconGeometryResourceKey, string category, bool isTabPinned)
        {
            _name = name;
            _filter = filter;
            _view = view;
            // Only the reference is kept. Later changes to the caller's list show through
            // Selection without marking the preset dirty.
            _selection = selection;
            _activeItem = activeItem;
            _label = label;
            _iconGeometryResourceKey = iconGeometryResourceKey;
            _category = category;
            _isTabPinned = isTabPinned;
        }

        public string Name
        {
            get { return _name; }
        }

        public IAssetFilter Filter
        {
            get { return _filter; }
            // Every setter marks the preset dirty, even when the new value equals the old one.
            set { _filter = value; _isDirty = true; }
        }

        public ViewSettings View
        {
            get { return _view; }
            set { _view = value; _isDirty = true; }
        }

        public List<uint> Selection
        {
            get { return _selection; }
            set { _selection = value; _isDirty = true; }
        }

        public uint ActiveItem
        {
            get { return _activeItem; }
            set { _activeItem = value; _isDirty = true; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; _isDirty = true; }
        }

        public string IconGeometryResourceKey
        {
            get { return _iconGeometryResourceKey; }
            set { _iconGeometryResourceKey = value; _isDirty = true; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; _isDirty = true; }
        }

        /// <summary>
        /// The group the preset's tab shows: its label.
        /// </summary>
        public string GroupName
        {
            get { return _label; }
        }

        public bool IsTabPinned
        {
            get { return _isTabPinned; }
            set { _isTabPinned = value; _isDirty = true; }
        }

        public double ScrollPosition
        {
            get { return _scrollPosition; }
            set { _scrollPosition = value; _isDirty = true; }
        }

        /// <summary>
        /// True when something changed since the last MarkClean.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        public void MarkClean()
        {
            // Nothing else in this class clears the flag; in particular WriteToSettings leaves it
            // set.
            _isDirty = false;
        }

        /// <summary>
        /// Writes the filter, the view and the selection of this preset under its name.
        /// </summary>
        public void WriteToSettings(string settingsCategory)
        {
            // A null filter or view writes nothing for that part.
            if (_filter != null)
            {
                _filter.WriteToSettings(settingsCategory, _name);
            }
            if (_view != null)
            {
                _view.WriteToSettings(settingsCategory, _name);
            }

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                DictionaryString dictString = new DictionaryString();
                // A null selection is written as an empty list, so the stored value always carries
                // a Selection entry.
                dictString.AddList("Selection", _selection ?? new List<uint>());
                dictString.AddUInt("ActiveItem", _activeItem);
                dictString.AddDouble("ScrollPosition", _scrollPosition);
                // The key is the preset name plus _selection, which must match the key
                // ReadSelectionFromSettings uses.
                settings.WriteSettingString(settingsCategory, _name + "_selection", dictString.ToString());
            }
        }

        /// <summary>
        /// Reads the selection, active item and scroll position that WriteToSettings stored.
        /// </summary>
        public void ReadSelectionFromSettings(string settingsCategory)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return;
            }

            // Each value below has its own fallback: an empty selection, the current active item,
            // and a scroll position of 0.
            DictionaryString dictString = new DictionaryString(settings.ReadSettingString(settingsCategory, _name + "_selection", ""));
            // The fields are assigned directly rather than through the setters, so reading does
            // not mark the preset dirty.
            _selection = new List<uint>(dictString.GetUIntList("Selection", new List<uint>()));
            _activeItem = dictString.GetUInt("ActiveItem", _activeItem);
            _scrollPosition = dictString.GetDouble("ScrollPosition", 0);
        }
    }
}
