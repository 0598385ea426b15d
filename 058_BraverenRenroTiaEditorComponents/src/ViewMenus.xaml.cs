/*
 * Code-behind for the library view menus. OptionsList is rebuilt whenever the DataContext changes,
 * from the IMediaLibraryModel it holds. The list contains thumbnail-option toggles in a fixed
 * order, plus one filename display entry. The tag indicator is added only when the asset-tags
 * feature is enabled. Captions come from StringTranslator and icons from the Path_* resources.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public partial class ViewMenus
    {
        public ObservableCollection<OptionsItem> OptionsList { get; private set; }

        /// <summary>
        /// OptionsList exists before InitializeComponent runs, so XAML bindings to it never see
        /// null.
        /// </summary>
        public ViewMenus()
        {
            OptionsList = new ObservableCollection<OptionsItem>();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ViewMenus_DataContextChanged);
            InitializeComponent();
        }

        private void ViewMenus_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateThumbnailOptions();
        }

        private IMediaLibraryModel LibModel
        {
            get
            {
                return DataContext as IMediaLibraryModel;
            }
        }
        
        /// <summary>
        /// The list is cleared first, so a new or non-model DataContext leaves no stale entries; a
        /// null model leaves the list empty.
        /// </summary>
        private void UpdateThumbnailOptions()
        {
            OptionsList.Clear();
            
            if (LibModel == null)
            {
                return;
            }

            AddThumbnailOption(ThumbnailOptions.Ratings, "Thumbnailview.Ratings", "Path_Rating");
            AddThumbnailOption(ThumbnailOptions.StereoscopicIndicator, "Thumbnailview.StereoscopicIndicator", "Path_Stereoscopic");
            AddThumbnailOption(ThumbnailOptions.Infoicon, "Thumbnailview.Infoicon", "Path_Infoicon");
            AddThumbnailOption(ThumbnailOptions.CorrectionsIndicator, "Thumbnailview.CorrectionsIndicator", "Path_Corrections");
            AddThumbnailOption(ThumbnailOptions.Collectionindicator, "Thumbnailview.Collectionindicator", "Path_Collections");
            // The feature flag is looked up by the enum member's name string.
            if (LibModel.IsFeatureEnabled[PixieFeatureenum.AVIDLABS_ASSET_TAGS.ToString()])
            {
                AddThumbnailOption(ThumbnailOptions.TagIndicator, "Thumbnailview.tagindicator", "Path_Tags");
            }
            AddThumbnailOption(ThumbnailOptions.UsedMediaIndicator, "Thumbnailview.UsedMediaIndicator", "Path_UsedMedia");
            // This entry binds ItemDisplayOptions.Filename through ItemDisplayItem rather than a
            // ThumbnailOptions flag, and sits between the used-media and shortcut toggles.
            OptionsList.Add(
                new ItemDisplayItem(Api.ItemDisplayOptions.Filename, StringTranslator.GetString("libraryViewTextOptionString"), LibModel, TryFindResource("Path_Filename") as Geometry));
            AddThumbnailOption(ThumbnailOptions.ShortcutIndicator, "Thumbnailview.ShortcutIndicator", "Path_Shortcut");
        }
        
        /// <summary>
        /// TryFindResource returns null for a missing key, so the item's icon geometry can be null.
        /// </summary>
        private void AddThumbnailOption(Api.ThumbnailOptions option, string translationKey, string iconKey)
        {
            var iconPath = TryFindResource(iconKey) as Geometry;
            var item = new ThumbnailItem(option, StringTranslator.GetString(translationKey), LibModel, iconPath);
            OptionsList.Add(item);
        }
    }
}
