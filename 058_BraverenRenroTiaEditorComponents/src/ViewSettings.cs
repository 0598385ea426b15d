/*
 * Holds a media browser's display style, display options and one sort key and one group key per
 * content kind, with a single sort direction and a single group direction shared by all kinds.
 * Defaults come from the parameterless constructor; ReadFromSettings loads values from a key/value
 * string stored under a category and "<preset>_view", and WriteToSettings writes them back under
 * the same name. CopyFrom and the long constructor fill the fields from another instance or from
 * arguments. After loading, SetStandardSortKey may turn Custom sort keys back into each kind's
 * fallback key.
 */
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ViewSettings
    {
        /// <summary>
        /// Public fields, so callers read and write them directly; nothing here checks their
        /// values.
        /// </summary>
        public ItemDisplayStyle ItemDisplay;
        public ItemDisplayOptions DisplayOptions;
        public BrowserSortKey SortKey;
        public BrowserSortKey MediaSortKey;
        public BrowserSortKey AllMediaSortKey;
        public BrowserSortKey ProjectsSortKey;
        public BrowserSortKey ProjectBinsSortKey;
        public BrowserSortKey CollectionsSortKey;
        public BrowserSortKey ContentSortKey;
        public BrowserSortKey PhotoSortKey;
        public BrowserSortKey VideoSortKey;
        public BrowserSortKey AudioSortKey;
        public BrowserSortKey MissingMediaSortKey;
        public BrowserSortKey StudioMovieProjectSortKey;
        public BrowserSortKey StudioDiscProjectSortKey;
        public BrowserSortKey StudioProjectPackageSortKey;
        /// <summary>
        /// One direction for every sort key above; no kind has its own.
        /// </summary>
        public ListSortDirection SortOrder;
        public BrowserSortKey GroupKey;
        public BrowserSortKey ProjectsGroupKey;
        public BrowserSortKey CollectionsGroupKey;
        public BrowserSortKey MediaGroupKey;
        public BrowserSortKey ProjectBinGroupKey;
        public BrowserSortKey AllMediaGroupKey;
        /// <summary>
        /// One direction for every group key; no kind has its own.
        /// </summary>
        public ListSortDirection GroupOrder;
        public BrowserSortKey PhotosGroupKey;
        public BrowserSortKey VideoGroupKey;
        public BrowserSortKey AudioGroupKey;
        public BrowserSortKey MissingMediaGroupKey;
        public BrowserSortKey StudioMovieProjectsGroupKey;
        public BrowserSortKey StudioDiscProjectsGroupKey;
        public BrowserSortKey StudioProjectPackagesGroupKey;
        public BrowserSortKey ContentGroupKey;
        /// <summary>
        /// Shared by all instances and fetched once in the static constructor; WriteToSettings
        /// skips writing when it is null, but ReadFromSettings uses it unguarded and so needs the
        /// service to exist.
        /// </summary>
        private static ISettings _settings;
        static ViewSettings()
        {
            _settings = Braveren.AppFramework.PublicInterface.Get<ISettings>();
        }
        /// <summary>
        /// Defaults: no grouping for any kind, icon view with thumbnails, ascending sort and group
        /// order, Name as the sort key for most kinds, ModificationDate for all media, photos and
        /// video, ENStart for audio and FileSize for missing media.
        /// </summary>
        public ViewSettings()
        {
            this.ItemDisplay = ItemDisplayStyle.IconView;
            this.DisplayOptions = ItemDisplayOptions.ThumbnailView;
            this.GroupKey = BrowserSortKey.None;
            this.ProjectsGroupKey = BrowserSortKey.None;
            this.CollectionsGroupKey = BrowserSortKey.None;
            this.MediaGroupKey = BrowserSortKey.None;
            this.GroupOrder = ListSortDirection.Ascending;
            this.AllMediaGroupKey = BrowserSortKey.None;
            this.ProjectBinGroupKey = BrowserSortKey.None;
            this.PhotosGroupKey = BrowserSortKey.None;
            this.VideoGroupKey = BrowserSortKey.None;
            this.AudioGroupKey = BrowserSortKey.None;
            this.MissingMediaGroupKey = BrowserSortKey.None;
            this.StudioMovieProjectsGroupKey = BrowserSortKey.None;
            this.StudioDiscProjectsGroupKey = BrowserSortKey.None;
            this.StudioProjectPackagesGroupKey = BrowserSortKey.None;
            this.ContentGroupKey = BrowserSortKey.None;
            this.SortKey = BrowserSortKey.Name;
            this.MediaSortKey = BrowserSortKey.Name;
            this.ProjectsSortKey = BrowserSortKey.Name;
            this.ProjectBinsSortKey = BrowserSortKey.Name;
            this.CollectionsSortKey = BrowserSortKey.Name;
            this.ContentSortKey = BrowserSortKey.Name;
            this.AllMediaSortKey = BrowserSortKey.ModificationDate;
            this.PhotoSortKey = BrowserSortKey.ModificationDate;
            this.VideoSortKey = BrowserSortKey.ModificationDate;
            this.AudioSortKey = BrowserSortKey.ENStart;
            MissingMediaSortKey = BrowserSortKey.FileSize;
            StudioMovieProjectSortKey = BrowserSortKey.Name;
            StudioDiscProjectSortKey = BrowserSortKey.Name;
            StudioProjectPackageSortKey = BrowserSortKey.Name;
            SortOrder = ListSortDirection.Ascending;
        }
        /// <summary>
        /// Copies all 32 public fields by value, so later changes to either object do not affect
        /// the other. It does not run SetStandardSortKey, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(ViewSettings otherView)
        {
            this.ItemDisplay = otherView.ItemDisplay;
            this.DisplayOptions = otherView.DisplayOptions;
            this.GroupKey = otherView.GroupKey;
            this.ProjectsGroupKey = otherView.ProjectsGroupKey;
            this.CollectionsGroupKey = otherView.CollectionsGroupKey;
            this.MediaGroupKey = otherView.MediaGroupKey;
            this.GroupOrder = otherView.GroupOrder;
            this.SortKey = otherView.SortKey;
            this.MediaSortKey = otherView.MediaSortKey;
            this.ProjectsSortKey = otherView.ProjectsSortKey;
            this.ProjectBinsSortKey = otherView.ProjectBinsSortKey;
            this.CollectionsSortKey = otherView.CollectionsSortKey;
            this.ContentSortKey = otherView.ContentSortKey;
            this.SortOrder = otherView.SortOrder;
            this.AllMediaGroupKey = otherView.AllMediaGroupKey;
            this.ProjectBinGroupKey = otherView.ProjectBinGroupKey;
            this.PhotosGroupKey = otherView.PhotosGroupKey;
            this.VideoGroupKey = otherView.VideoGroupKey;
            this.AudioGroupKey = otherView.AudioGroupKey;
            MissingMediaGroupKey = otherView.MissingMediaGroupKey;
            StudioMovieProjectsGroupKey = otherView.StudioMovieProjectsGroupKey;
            StudioDiscProjectsGroupKey = otherView.StudioDiscProjectsGroupKey;
            StudioProjectPackagesGroupKey = otherView.StudioProjectPackagesGroupKey;
            ContentGroupKey = otherView.ContentGroupKey;
            this.AllMediaSortKey = otherView.AllMediaSortKey;
            this.PhotoSortKey = otherView.PhotoSortKey;
            this.VideoSortKey = otherView.VideoSortKey;
            this.AudioSortKey = otherView.AudioSortKey;
            MissingMediaSortKey = otherView.MissingMediaSortKey;
            StudioMovieProjectSortKey = otherView.StudioMovieProjectSortKey;
            StudioDiscProjectSortKey = otherView.StudioDiscProjectSortKey;
            StudioProjectPackageSortKey = otherView.StudioProjectPackageSortKey;
        }
        /// <summary>
        /// Arguments are positional and all but four share one enum type, so a swapped pair
        /// compiles silently. Their order differs from the field declaration order, so match the
        /// parameter list itself. No Custom-key check runs here.
        /// </summary>
        public ViewSettings(ItemDisplayStyle s, ItemDisplayOptions o, BrowserSortKey sk, ListSortDirection so, BrowserSortKey gk, ListSortDirection go, BrowserSortKey msk, BrowserSortKey psk, BrowserSortKey pbsk, BrowserSortKey csk, BrowserSortKey pgk, BrowserSortKey mgk, BrowserSortKey cgk, BrowserSortKey congk, BrowserSortKey phgk, BrowserSortKey vigk, BrowserSortKey augk, BrowserSortKey stmogk, BrowserSortKey stdigk, BrowserSortKey stpagk, BrowserSortKey phsk, BrowserSortKey visk, BrowserSortKey ausk, BrowserSortKey stmosk, BrowserSortKey stdisk, BrowserSortKey stpask, BrowserSortKey mmgk, BrowserSortKey mmsk, BrowserSortKey algk, BrowserSortKey alsk, BrowserSortKey pbgk, BrowserSortKey ctgk)
        {
            this.ItemDisplay = s;
            this.DisplayOptions = o;
            this.SortKey = sk;
            this.MediaSortKey = msk;
            this.ProjectsSortKey = psk;
            this.ProjectBinsSortKey = pbsk;
            this.CollectionsSortKey = csk;
            this.ContentSortKey = congk;
            this.SortOrder = so;
            this.GroupKey = gk;
            this.ProjectsGroupKey = pgk;
            this.CollectionsGroupKey = cgk;
            this.MediaGroupKey = mgk;
            this.GroupOrder = go;
            AllMediaGroupKey = algk;
            PhotosGroupKey = phgk;
            VideoGroupKey = vigk;
            AudioGroupKey = augk;
            StudioMovieProjectsGroupKey = stmogk;
            StudioDiscProjectsGroupKey = stdigk;
            StudioProjectPackagesGroupKey = stpagk;
            AllMediaSortKey = alsk;
            PhotoSortKey = phsk;
            VideoSortKey = visk;
            AudioSortKey = ausk;
            StudioMovieProjectSortKey = stmosk;
            StudioDiscProjectSortKey = stdisk;
            StudioProjectPackageSortKey = stpask;
            MissingMediaGroupKey = mmgk;
            MissingMediaSortKey = mmsk;
            ProjectBinGroupKey = pbgk;
            ContentGroupKey = ctgk;
        }
        /// <summary>
        /// Runs only at the end of ReadFromSettings. If the pixie helper is absent, pixResult stays
        /// true and nothing changes; only a false lookup triggers the reset. Group keys and both
        /// directions are never touched.
        /// </summary>
        private void SetStandardSortKey()
        {
            IPixieHelper pixieHelper = PublicInterface.Get<IPixieHelper>();
            var pixResult = true;
            if (pixieHelper != null)
            {
                // The enum member's name, as ToString returns it, is the lookup key passed to the
                // helper's indexer.
                pixResult = pixieHelper[PixieFeatureenum.PT_1365.ToString()];
            }
            if (!pixResult)
            {
                // Each line replaces only Custom and keeps any other key. Example: SortKey Custom
                // becomes Name, VideoSortKey Custom becomes ModificationDate, AudioSortKey Custom
                // becomes ENStart, MissingMediaSortKey Custom becomes FileSize. All media falls
                // back to Name here.
                this.SortKey = this.SortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.SortKey;
                this.MediaSortKey = this.MediaSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.MediaSortKey;
                this.AllMediaSortKey = this.AllMediaSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.AllMediaSortKey;
                this.ProjectsSortKey = this.ProjectsSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.ProjectsSortKey;
                this.ProjectBinsSortKey = this.ProjectBinsSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.ProjectBinsSortKey;
                this.CollectionsSortKey = this.CollectionsSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.CollectionsSortKey;
                this.ContentSortKey = this.ContentSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.ContentSortKey;
                this.PhotoSortKey = this.PhotoSortKey == BrowserSortKey.Custom ? BrowserSortKey.ModificationDate : this.PhotoSortKey;
                this.VideoSortKey = this.VideoSortKey == BrowserSortKey.Custom ? BrowserSortKey.ModificationDate : this.VideoSortKey;
                this.AudioSortKey = this.AudioSortKey == BrowserSortKey.Custom ? BrowserSortKey.ENStart : this.AudioSortKey;
                this.MissingMediaSortKey = MissingMediaSortKey == BrowserSortKey.Custom ? BrowserSortKey.FileSize : this.MissingMediaSortKey;
                this.StudioMovieProjectSortKey = StudioMovieProjectSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.StudioMovieProjectSortKey;
                this.StudioDiscProjectSortKey = StudioDiscProjectSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.StudioDiscProjectSortKey;
                this.StudioProjectPackageSortKey = StudioProjectPackageSortKey == BrowserSortKey.Custom ? BrowserSortKey.Name : this.StudioProjectPackageSortKey;
            }
        }
        public void ReadFromSettings(string category, string preset)
        {
            // The display style fallback depends on the preset: "Audio" falls back to ListView,
            // any other preset to IconView.
            ItemDisplayStyle s = preset == "Audio" ? ItemDisplayStyle.ListView : ItemDisplayStyle.IconView;
            // Stored under the preset name plus "_view", for example "Audio_view" for the Audio
            // preset; WriteToSettings uses the same name.
            string str = _settings.ReadSettingString(category, preset + "_view", "");
            Braveren.AppFramework.DictionaryString dictionaryString = new Braveren.AppFramework.DictionaryString(str);
            // Casting an int to an enum does not check its range, so any stored integer is
            // accepted as is. The fallbacks here are integer literals, not the enum names the
            // constructor uses, so a default has to be changed in both places.
            this.ItemDisplay = (ItemDisplayStyle)dictionaryString.GetInt("ItemDisplay", (int)s);
            this.DisplayOptions = (ItemDisplayOptions)dictionaryString.GetInt("ItemDisplayOptions", 4);
            // GroupKey falls back to 0, while every per-kind group key below falls back to 1.
            this.GroupKey = (BrowserSortKey)dictionaryString.GetInt("GroupKey", 0);
            this.ProjectsGroupKey = (BrowserSortKey)dictionaryString.GetInt("ProjectsGroupKey", 1);
            this.CollectionsGroupKey = (BrowserSortKey)dictionaryString.GetInt("CollectionsGroupKey", 1);
            this.MediaGroupKey = (BrowserSortKey)dictionaryString.GetInt("MediaGroupKey", 1);
            this.GroupOrder = (ListSortDirection)dictionaryString.GetInt("GroupOrder", 0);
            this.SortKey = (BrowserSortKey)dictionaryString.GetInt("SortKey", 2);
            this.MediaSortKey = (BrowserSortKey)dictionaryString.GetInt("MediaSortKey", 2);
            this.AllMediaSortKey = (BrowserSortKey)dictionaryString.GetInt("MediaSortKey", 2);
            this.ProjectsSortKey = (BrowserSortKey)dictionaryString.GetInt("ProjectsSortKey", 2);
            this.ProjectBinsSortKey = (BrowserSortKey)dictionaryString.GetInt("ProjectBinsSortKey", 2);
            this.CollectionsSortKey = (BrowserSortKey)dictionaryString.GetInt("CollectionsSortKey", 2);
            this.ContentSortKey = (BrowserSortKey)dictionaryString.GetInt("ContentSortKey", 2);
            this.AllMediaGroupKey = (BrowserSortKey)dictionaryString.GetInt("AllMediaGroupKey", 1);
            this.ProjectBinGroupKey = (BrowserSortKey)dictionaryString.GetInt("ProjectBinGroupKey", 1);
            this.PhotosGroupKey = (BrowserSortKey)dictionaryString.GetInt("PhotosGroupKey", 1);
            this.VideoGroupKey = (BrowserSortKey)dictionaryString.GetInt("VideoGroupKey", 1);
            this.AudioGroupKey = (BrowserSortKey)dictionaryString.GetInt("AudioGroupKey", 1);
            MissingMediaGroupKey = (BrowserSortKey)dictionaryString.GetInt("MissingMediaGroupKey", 1);
            StudioMovieProjectsGroupKey = (BrowserSortKey)dictionaryString.GetInt("StudioMovieProjectsGroupKey", 1);
            StudioDiscProjectsGroupKey = (BrowserSortKey)dictionaryString.GetInt("StudioDiscProjectsGroupKey", 1);
            StudioProjectPackagesGroupKey = (BrowserSortKey)dictionaryString.GetInt("StudioProjectPackagesGroupKey", 1);
            ContentGroupKey = (BrowserSortKey)dictionaryString.GetInt("ContentGroupKey", 1);
            this.AllMediaSortKey = (BrowserSortKey)dictionaryString.GetInt("AllMediaSortKey", 19);
            this.PhotoSortKey = (BrowserSortKey)dictionaryString.GetInt("PhotoSortKey", 19);
            this.VideoSortKey = (BrowserSortKey)dictionaryString.GetInt("VideoSortKey", 19);
            this.AudioSortKey = (BrowserSortKey)dictionaryString.GetInt("AudioSortKey", 16);
            MissingMediaSortKey = (BrowserSortKey)dictionaryString.GetInt("MissingMediaSortKey", 10);
            StudioMovieProjectSortKey = (BrowserSortKey)dictionaryString.GetInt("StudioMovieProjectSortKey", 2);
            StudioDiscProjectSortKey = (BrowserSortKey)dictionaryString.GetInt("StudioDiscProjectSortKey", 2);
            StudioProjectPackageSortKey = (BrowserSortKey)dictionaryString.GetInt("StudioProjectPackageSortKey", 2);
            // Read last, before the Custom check, so every key is loaded before SetStandardSortKey
            // looks at it.
            this.SortOrder = (ListSortDirection)dictionaryString.GetInt("SortOrder", 0);
            this.SetStandardSortKey();
        }
        /// <summary>
        /// Silently does nothing without a settings store. Otherwise it stores every field as an
        /// int under the key name ReadFromSettings reads, so a write followed by a read restores
        /// the same values apart from the Custom reset.
        /// </summary>
        public void WriteToSettings(string category, string preset)
        {
            if (_settings == null)
                return;
            // Values are stored as enum integers, so renumbering BrowserSortKey, ItemDisplayStyle
            // or ItemDisplayOptions changes what already saved settings mean.
            Braveren.AppFramework.DictionaryString dictionaryString = new Braveren.AppFramework.DictionaryString();
            dictionaryString.AddInt("ItemDisplay", (int)this.ItemDisplay);
            dictionaryString.AddInt("ItemDisplayOptions", (int)this.DisplayOptions);
            dictionaryString.AddInt("GroupKey", (int)this.GroupKey);
            dictionaryString.AddInt("ProjectsGroupKey", (int)this.ProjectsGroupKey);
            dictionaryString.AddInt("CollectionsGroupKey", (int)this.CollectionsGroupKey);
            dictionaryString.AddInt("MediaGroupKey", (int)this.MediaGroupKey);
            dictionaryString.AddInt("GroupOrder", (int)this.GroupOrder);
            dictionaryString.AddInt("SortKey", (int)this.SortKey);
            dictionaryString.AddInt("MediaSortKey", (int)this.MediaSortKey);
            dictionaryString.AddInt("ProjectsSortKey", (int)this.ProjectsSortKey);
            dictionaryString.AddInt("ProjectBinsSortKey", (int)this.ProjectBinsSortKey);
            dictionaryString.AddInt("CollectionsSortKey", (int)this.CollectionsSortKey);
            dictionaryString.AddInt("ContentSortKey", (int)this.ContentSortKey);
            dictionaryString.AddInt("SortOrder", (int)this.SortOrder);
            dictionaryString.AddInt("AllMediaGroupKey", (int)this.AllMediaGroupKey);
            dictionaryString.AddInt("ProjectBinGroupKey", (int)this.ProjectBinGroupKey);
            dictionaryString.AddInt("PhotosGroupKey", (int)this.PhotosGroupKey);
            dictionaryString.AddInt("VideoGroupKey", (int)this.VideoGroupKey);
            dictionaryString.AddInt("AudioGroupKey", (int)this.AudioGroupKey);
            dictionaryString.AddInt("MissingMediaGroupKey", (int)MissingMediaGroupKey);
            dictionaryString.AddInt("StudioMovieProjectsGroupKey", (int)StudioMovieProjectsGroupKey);
            dictionaryString.AddInt("StudioDiscProjectsGroupKey", (int)StudioDiscProjectsGroupKey);
            dictionaryString.AddInt("StudioProjectPackagesGroupKey", (int)StudioProjectPackagesGroupKey);
            dictionaryString.AddInt("AllMediaSortKey", (int)this.AllMediaSortKey);
            dictionaryString.AddInt("PhotoSortKey", (int)this.PhotoSortKey);
            dictionaryString.AddInt("VideoSortKey", (int)this.VideoSortKey);
            dictionaryString.AddInt("AudioSortKey", (int)this.AudioSortKey);
            dictionaryString.AddInt("MissingMediaSortKey", (int)MissingMediaSortKey);
            dictionaryString.AddInt("StudioMovieProjectSortKey", (int)StudioMovieProjectSortKey);
            dictionaryString.AddInt("StudioDiscProjectSortKey", (int)StudioDiscProjectSortKey);
            dictionaryString.AddInt("StudioProjectPackageSortKey", (int)StudioProjectPackageSortKey);
            dictionaryString.AddInt("ContentGroupKey", (int)ContentGroupKey);
            // The whole set goes into one string, so each write replaces the preset's previous
            // settings entirely.
            string setting = dictionaryString.ToString();
            _settings.WriteSettingString(category, preset + "_view", setting);
        }
    }
}
