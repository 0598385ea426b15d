/*
 * Implements the media browser list: record ids from the library model are shown as tiles in a
 * grouped, virtualized panel, and a chosen item is kept in view when layout or scrolling changes.
 * Scroll positions are saved per filter preset, and a first visible item is saved when the library
 * becomes inactive. The type filter buttons (video, audio, photo, project) and the
 * used/unused-files menu edit the panel's Items in place. They restore items from
 * ProvisionalValue, a snapshot of the model's current view, so hidden items go back in their
 * original order. A header canvas places the toolbar elements recorded in m_ElementItems, either
 * spread over the full width or shown as a window that the left and right buttons scroll through
 * mPtr. OnLoaded relies on the template parts that OnApplyTemplate found, because the filter,
 * header and scroll code use them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using ID = Braveren.TaltaNia.AssetDb.DbRecord;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	internal partial class BrowserListBox : UserControl, IModelChangeTrackerTarget<BrowserListBox>, INotifyPropertyChanged
	{
		#region Delegate

		/// <summary>
		/// Callback type for the tagging button; OnTaggingClick passes it the button's current
		/// State value.
		/// </summary>
		public delegate void OnClickTaggingButton( int stat );
		/// <summary>
		/// Set by the owner; OnTaggingClick calls it only when it is assigned and the taggingButton
		/// template part exists.
		/// </summary>
		public OnClickTaggingButton _onClickTaggingButton;

		/// <summary>
		/// Callback type for the quick-import button, raised with no arguments.
		/// </summary>
		public delegate void OnQuickImport();
		/// <summary>
		/// Called by OnImportClick when assigned; while it is null, the import click does nothing.
		/// </summary>
		public OnQuickImport _onquickimportevent;

		#endregion
		/// <summary>
		/// 扩展长度
		/// </summary>
		private double nTotalLen;
		/// <summary>
		/// 是否初始化Element显示Canvash
		/// </summary>
		private bool IfInitCanvas;
		/// <summary>
		/// 用于记量Element位置显示
		/// </summary>
		private struct ElementItem
		{
			/// <summary>
			/// False when the current category or the top-control mask hides the element;
			/// refreshItemWidth and ShowAllItem then hide it and leave its width out when placing
			/// the others in the window.
			/// </summary>
			public bool IfShow;
			/// <summary>
			/// The template element placed on the BrowserHeader canvas.
			/// </summary>
			public FrameworkElement element;
			/// <summary>
			/// Group number; ShowAllItem inserts a gap wherever the group changes from one recorded
			/// element to the next.
			/// </summary>
			public int nGroup;

			/// <summary>
			/// The whole struct is replaced in m_ElementItems rather than edited, because the List
			/// indexer returns a copy of a struct value.
			/// </summary>
			public ElementItem( FrameworkElement value, bool show, int Group )
			{
				element = value;
				IfShow = show;
				nGroup = Group;
			}
		}

		/// <summary>
		/// 显示Element 列表
		/// </summary>
		private List<ElementItem> m_ElementItems = new List<ElementItem>();
		/// <summary>
		/// 头top尾部USN 用于记录用户界状态，右击左击是会用到
		/// </summary>
		private int[] mPtr = new int[2];

		/// <summary>
		/// The sequence that GetTopmostSelectedItem walks in display order; that loop casts each
		/// element to uint, so every element must be a record id.
		/// </summary>
		public IEnumerable Items
		{
			get
			{
				return (IEnumerable)this.GetValue( ItemsProperty );
			}
			set
			{
				this.SetValue( ItemsProperty, value );
			}
		}

		public System.Windows.Controls.Orientation Orientation
		{
			get
			{
				return (Orientation)this.GetValue( OrientationProperty );
			}
			set
			{
				this.SetValue( OrientationProperty, value );
			}
		}

		/// <summary>
		/// Registered with AffectsMeasure and AffectsArrange, so assigning a new sequence lays the
		/// control out again.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register( "Items",
			typeof( IEnumerable ), typeof( BrowserListBox ),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange ) );

		/// <summary>
		/// Defaults to Vertical; the change callback swaps the control's style, and the constructor
		/// applies the style for the default value because no change is raised for it.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register( "Orientation",
			typeof( System.Windows.Controls.Orientation ), typeof( BrowserListBox ),
			new FrameworkPropertyMetadata(
				System.Windows.Controls.Orientation.Vertical,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
				OnOrientationPropertyChanged ) );

		/// <summary>
		/// Passes the new value to InternalOrientation, which picks the matching style resource.
		/// </summary>
		public static void OnOrientationPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var render = d as BrowserListBox;
			render.InternalOrientation = ( System.Windows.Controls.Orientation )e.NewValue;
		}

		public bool IsAutoSizingItems
		{
			get
			{
				return (bool)this.GetValue( IsAutoSizingItemsProperty );
			}
			set
			{
				this.SetValue( IsAutoSizingItemsProperty, value );
			}
		}

		public static readonly DependencyProperty IsAutoSizingItemsProperty =
			DependencyProperty.Register( "IsAutoSizingItems",
			typeof( bool ), typeof( BrowserListBox ),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange,
				OnIsAutoSizingItemsPropertyChanged ) );

		/// <summary>
		/// Turning auto sizing on captures the panel's current column count, so later resizes keep
		/// that count; turning it off leaves _itemsPerRow as it is.
		/// </summary>
		private static void OnIsAutoSizingItemsPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var render = d as BrowserListBox;

			if ( (bool)e.NewValue )
			{
				render.InitCurrentItemsPerRow();
			}
		}

		/// <summary>
		/// Indicates whether the control should provide it's own implementation of drag and drop,
		/// or use the default one provided by system.
		/// </summary>
		public bool SupportDragAndDrop
		{
			get
			{
				return (bool)this.GetValue( SupportDragAndDropProperty );
			}
			set
			{
				this.SetValue( SupportDragAndDropProperty, value );
			}
		}

		public static readonly DependencyProperty SupportDragAndDropProperty =
			DependencyProperty.Register( "SupportDragAndDrop",
			typeof( bool ), typeof( BrowserListBox ),
			new PropertyMetadata(
				true ) );

		/// <summary>
		/// Upper limit on the item size the ItemsPerRow setter may choose; 0 or less means no
		/// limit. OnLibraryModelPropertyChanged resets it to 0 when the display size changes while
		/// auto sizing is off.
		/// </summary>
		public double AutoSizingMaxItemSize
		{
			get;
			set;
		}

		private BrowserGroupPanel GroupPanel
		{
			get
			{
				return _groupPanel;
			}
		}

		/// <summary>
		/// End point of the text gradient, two text-item heights down; for example, a text height
		/// of 20 gives (0, 40). Bindings learn of changes through UpdateTextGradient.
		/// </summary>
		public Point TextGradientEndPoint
		{
			get
			{
				return new Point( 0, TextItemHeight * 2 );
			}
		}

		/// <summary>
		/// Requires the DataContext to be an IMediaLibraryModel; the height is derived from the
		/// model's TextItemDisplaySize.
		/// </summary>
		public double TextItemHeight
		{
			get
			{
				var model = this.DataContext as IMediaLibraryModel;
				return BrowserItemTextControl.GetItemHeightForItemDisplaySize( model.TextItemDisplaySize );
			}
		}

		/// <summary>
		/// Write-only and passed on to the scroll viewer once the template has supplied it; it is
		/// set true when the display size changes and false when the scroll viewer gets focus.
		/// </summary>
		public bool IsZooming
		{
			set
			{
				if ( ListScrollViewer != null )
				{
					ListScrollViewer.IsZooming = value;
				}
			}
		}

		private ScrollBox ScrollBox
		{
			get
			{
				return _scrollBox;
			}
		}

		private SoftScrollViewer ListScrollViewer
		{
			get
			{
				return _scrollViewer;
			}
		}

		/// <summary>
		/// Tells WPF that this control handles its own scrolling.
		/// </summary>
		protected override bool HandlesScrolling
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// A new value is also written to the model's DisableHoverRecord, which turns hover records
		/// off while scrolling; setting the same value again does nothing.
		/// </summary>
		public bool IsScrolling
		{
			get
			{
				return _isScrolling;
			}
			set
			{
				if ( _isScrolling != value )
				{
					_isScrolling = value;

					var model = this.DataContext as IMediaLibraryModel;
					if ( model != null )
					{
						model.DisableHoverRecord = _isScrolling;
					}
				}
			}
		}

		/// <summary>
		/// Write-only; only Vertical and Horizontal map to a style resource, and any other value
		/// leaves the current style in place.
		/// </summary>
		System.Windows.Controls.Orientation InternalOrientation
		{
			set
			{
				if ( value == System.Windows.Controls.Orientation.Vertical )
				{
					this.Style = this.FindResource( "VerticalGroupedListStyle" ) as Style;
				}
				else if ( value == System.Windows.Controls.Orientation.Horizontal )
				{
					this.Style = this.FindResource( "HorizontalStripListStyle" ) as Style;
				}
			}
		}

		public ModelChangeTracker<BrowserListBox> ChangeTracker
		{
			get
			{
				return _libModelTracker;
			}
		}

		/// <summary>
		/// Number of tiles per row, read lazily from the panel: a stored 0 means unknown, and
		/// reading the property then calls InitCurrentItemsPerRow.
		/// </summary>
		public int ItemsPerRow
		{
			get
			{
				if ( _itemsPerRow == 0 )
					InitCurrentItemsPerRow();

				return _itemsPerRow;
			}

			set
			{
				// The setter works back from a column count to an item size and writes that size
				// to the model, which then lays out the tiles again.
				IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;
				// Rounding down keeps the size at or below the fitting width; for example, a fit
				// of 180.6 becomes 180, so the requested number of columns still fits.
				double itemSize = Math.Floor( GetItemDisplaySizeToFit( value ) );
				if ( AutoSizingMaxItemSize > 0 )
				{
					itemSize = Math.Min( itemSize, AutoSizingMaxItemSize );
				}

				// A size outside the model's range is snapped to the limit and _itemsPerRow
				// becomes 0. The next read then asks the panel how many columns the clamped size
				// really gives: for example, 2 columns needing 400 with a maximum of 300 sets 300,
				// and the count is read again.
				if ( model.ItemDisplayMaxSize < itemSize )
				{
					model.ItemDisplaySize = model.ItemDisplayMaxSize;
					_itemsPerRow = 0;
				}
				else if ( model.ItemDisplayMinSize > itemSize )
				{
					model.ItemDisplaySize = model.ItemDisplayMinSize;
					_itemsPerRow = 0;
				}
				else
				{
					model.ItemDisplaySize = itemSize;
					_itemsPerRow = value;
				}
			}
		}

		/// <summary>
		/// Yields one rectangle per selected id, in selection order, moved from panel coordinates
		/// into this control's coordinates; it yields nothing without a SelectionModel&lt;uint&gt;
		/// or with an empty selection.
		/// </summary>
		public IEnumerable<Rect> SelectedItemsRectangles
		{
			get
			{
				var selModel = Model.FindModelFrom( this.DataContext as IModel, typeof( SelectionModel<uint> ), false ) as SelectionModel<uint>;
				if ( selModel != null && 0 < selModel.SelectedItems.Count )
				{
					foreach ( var id in selModel.SelectedItems )
					{
						var rect = GroupPanel.GetItemRect( id );
						Point point = GroupPanel.TranslatePoint( rect.TopLeft, this );
						yield return new Rect( point.X, point.Y, rect.Width, rect.Height );
					}
				}

				yield break;
			}
		}

		/// <summary>
		/// Set from the ItemDropFeedbackStyle resource in OnLoaded and cleared in OnUnloaded.
		/// </summary>
		public Style DropFeedbackStyle
		{
			get;
			set;
		}

		/// <summary>
		/// Stores 0 while no VirtualizingTilePanel exists in the visual tree, so ItemsPerRow tries
		/// again on its next read.
		/// </summary>
		private void InitCurrentItemsPerRow()
		{
			var panel = VisualTree.FindAssignableChild<VirtualizingTilePanel>( this );
			_itemsPerRow = ( panel != null ) ? panel.ChildrenPerRow : 0;
		}

		/// <summary>
		/// Returns the item display size at which itemsPerRow tiles fit in a row, or 0 when the
		/// count is 0 or no panel exists yet.
		/// </summary>
		public double GetItemDisplaySizeToFit( int itemsPerRow )
		{
			if ( itemsPerRow == 0 )
				return 0;

			var panel = VisualTree.FindAssignableChild<VirtualizingTilePanel>( this );
			if ( panel == null )
				return 0;

			double value = panel.GetChildWidthToFit( itemsPerRow );

			IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;

			// The panel's fit width includes each tile's extra beyond the display size, so that
			// extra is taken off; for example, fit 200, ChildSize.Width 170 and ItemDisplaySize
			// 150 give 200 - 20 = 180.
			return value - ( panel.ChildSize.Width - model.ItemDisplaySize );
		}

		#region Private Attributes
		/// <summary>
		/// Snapshot of the model's CurrentView taken by InitializationItems. The filter handlers
		/// copy it to reinsert items in their original order, and removing items from the panel
		/// leaves it unchanged.
		/// </summary>
		private List<uint> ProvisionalValue = new List<uint>();

		/// <summary>
		/// Tick count of the last bring-into-view request that ran; it starts at Int32.MinValue so
		/// the first request always runs.
		/// </summary>
		private int _bringIntoViewRequestTimestamp = Int32.MinValue;
		/// <summary>
		/// Bit mask tested by ResetItemVisByTopControlType; it starts as All.
		/// </summary>
		private MediaEditor_TopControlType _topControlType = MediaEditor_TopControlType.All;

		/// <summary>
		/// Asset type ids looked up by name in GetAssetTypeSettings; the filters compare each
		/// record's AssetType with them.
		/// </summary>
		uint _pictureAssetType;
		uint _audioAssetType;
		uint _videoAssetType;
		uint _movieBundleAssetType;
		uint _discBundleAssetType;
		uint _discAssetType;
		uint _movieAssetType;
		uint _multiCamAssetType;
		uint _splitScreenAssetType;
		uint _templateAssetType;
		uint _montageAssetType;
		uint _titleAssetType;
		uint _stopMotionAssetType;

		/// <summary>
		/// Type ids that the project filter treats as projects; it stays null until
		/// GetAssetTypeSettings succeeds, so the filter code needs that method to have run first.
		/// </summary>
		List<uint> _projectIDs;
		/// <summary>
		/// Static, but every constructor assigns it again from PublicInterface.
		/// </summary>
		private static IAssetDbQuery _assetDbQuery;

		/// <summary>
		/// True means that type of media is hidden: InitializationItems removes it, and the Show
		/// handlers reinsert it when they toggle from true. The matching button has State 0 while
		/// the type is hidden and 1 while it is shown.
		/// </summary>
		private bool _isVideoSelect;
		private bool _isAudioSelect;
		private bool _isPhotoSelect;
		private bool _isProjectSelect;

		/// <summary>
		/// Collapsed when AssetRecordView changes, if it has been assigned.
		/// </summary>
		StackPanel _groupFilter;
		StateButton _photoFilter;
		StateButton _videoFilter;
		StateButton _audioFilter;
		StateButton _projectFilter;
		DropDownMenuButton _showHideUsedFilesButton;

		/// <summary>
		/// Template parts looked up by name in OnApplyTemplate; each stays null if the template has
		/// no part with that name.
		/// </summary>
		BrowserGroupPanel _groupPanel;
		ScrollBox _scrollBox;
		SoftScrollViewer _scrollViewer;
		Track _scrollViewerTrack;
		System.Windows.Shapes.Path _expendRectanglePath;

		bool _isScrolling;

		/// <summary>
		/// Set from the 500 ms timer to whether the remembered item was in view at that tick;
		/// StopKeepSelectionInView sets it back to false.
		/// </summary>
		bool _keepItemInView;
		/// <summary>
		/// The item that OnScrollChanged brings back into view after extent or viewport changes;
		/// BringItemIntoView and the selection timer set it, and StopKeepSelectionInView clears it
		/// to null.
		/// </summary>
		object _itemToKeepInView;
		ModelChangeTracker<BrowserListBox> _libModelTracker;
		/// <summary>
		/// Cached column count; 0 means unknown.
		/// </summary>
		int _itemsPerRow;

		/// <summary>
		/// Stays true until ResetGroupView(true) first succeeds, so InitializeGroupView sets up the
		/// groups fully only once.
		/// </summary>
		bool _needInitialGroupViewUpdate;
		/// <summary>
		/// The last activation state that OnIsLibraryActiveChanged handled; it starts false, so a
		/// first report of inactive is ignored.
		/// </summary>
		bool _lastLibraryActiveState;
		DispatcherTimer _timer;
		DropManager _dropManager;

		/// <summary>
		/// True while the scroll position is being restored from the current preset, so
		/// OnScrollChanged does not write the same offset back into the preset.
		/// </summary>
		bool _inSetScrollFromModel;

		static ISettings _settings;
		/// <summary>
		/// Converter for the IsChecked bindings of the menus; ConverterParameter names the enum
		/// value that counts as checked.
		/// </summary>
		private EnumToBoolConverter_SelectReturnTrue enumtobool = new EnumToBoolConverter_SelectReturnTrue();

		#endregion

		#region Constructors

		/// <summary>
		/// Restarted after AssetRecordView changes and shut down when the library becomes inactive.
		/// </summary>
		private ThumbnailPreloader _thumbnailPreloader = new ThumbnailPreloader();
		public BrowserListBox()
		{
			// InitializeComponent must come first, because the Resources lookup below needs the
			// loaded XAML.
			InitializeComponent();

			// Applies the style for the default orientation, since no change callback runs for a
			// default value.
			InternalOrientation = Orientation;

			// The tracker calls OnLibraryModelPropertyChanged when properties of the library model
			// change.
			_libModelTracker = new ModelChangeTracker<BrowserListBox>( this, OnLibraryModelPropertyChanged );

			// The XAML resource named "this" is given the control instance and refreshed, so XAML
			// bindings that go through it reach this object.
			var provider = this.Resources["this"] as BraverenObjectDataProvider;
			provider.ObjectInstance = this;
			provider.Refresh();

			// Makes the first InitializeGroupView run a full group set-up.
			_needInitialGroupViewUpdate = true;

			_assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
		}

		/// <summary>
		/// Runs once for the type: it sets up the tracker's static state and fetches the shared
		/// settings service.
		/// </summary>
		static BrowserListBox()
		{
			ModelChangeTracker<BrowserListBox>.Init();

			_settings = PublicInterface.Get<ISettings>();
		}
		#endregion

		#region Settings

		/// <summary>
		/// Loads the four hide-type flags from the model's settings category, each defaulting to
		/// false so every type is shown, then applies them to the panel through
		/// InitializationItems.
		/// </summary>
		void ReadProjectBinsFilterSettings()
		{
			IMediaLibraryModel mediaLibraryModel = this.DataContext as IMediaLibraryModel;

			if ( mediaLibraryModel != null )
			{
				_isVideoSelect = _settings.ReadSettingBool( mediaLibraryModel.SettingsCategory, "IsVideoSelect", false );
				_isAudioSelect = _settings.ReadSettingBool( mediaLibraryModel.SettingsCategory, "IsAudioSelect", false );
				_isPhotoSelect = _settings.ReadSettingBool( mediaLibraryModel.SettingsCategory, "IsPhotoSelect", false );
				_isProjectSelect = _settings.ReadSettingBool( mediaLibraryModel.SettingsCategory, "IsProjectSelect", false );
				InitializationItems();
			}
		}
		#endregion

		/// <summary>
		/// 获得资源类型
		/// </summary>
		bool GetAssetTypeSettings()
		{
			// Returns false and leaves every id and _projectIDs unset when no registry is
			// available.
			IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
			if ( registry != null )
			{
				_pictureAssetType = registry.GetTypeIdByName( "Picture" );
				_audioAssetType = registry.GetTypeIdByName( "Audio" );
				_videoAssetType = registry.GetTypeIdByName( "Video" );
				_movieAssetType = registry.GetTypeIdByName( "MovieProject" );
				_movieBundleAssetType = registry.GetTypeIdByName( ProjectFileTypes.ProjectBundleAssetName );
				_discBundleAssetType = registry.GetTypeIdByName( DVDEditorAssetTypes.DVDProjectBundleAssetName );
				_discAssetType = registry.GetTypeIdByName( DVDEditorAssetTypes.DVDProject );
				_multiCamAssetType = registry.GetTypeIdByName( ProjectFileTypes.ProjectMulticamAssetName );
				_splitScreenAssetType = registry.GetTypeIdByName( ProjectFileTypes.ProjectMontageTemplateAssetName );
				_templateAssetType = registry.GetTypeIdByName( ProjectFileTypes.ProjectTemplateAssetName );
				_montageAssetType = registry.GetTypeIdByName( "Montage" );
				_titleAssetType = registry.GetTypeIdByName( "Title" );
				_stopMotionAssetType = registry.GetTypeIdByName( ProjectFileTypes.ProjectStopMotionAssetName );

				// Ten project-like types; ShowProject, ShowAllFiles and InitializationItems remove
				// or restore the records whose type is in this list.
				_projectIDs = new List<uint>()
				{
					_movieAssetType, _movieBundleAssetType, _discBundleAssetType,
					_discAssetType, _multiCamAssetType, _splitScreenAssetType,
					_templateAssetType, _montageAssetType, _titleAssetType,
					_stopMotionAssetType
				};

				return true;
			}

			return false;
		}

		/// <summary>
		/// The order matters: ReadProjectBinsFilterSettings needs the asset type ids, and the
		/// header canvas needs template elements that have been measured, which is true once the
		/// control has loaded.
		/// </summary>
		void OnLoaded( object sender, RoutedEventArgs e )
		{
			Dbg.Traceln( "BrowserListBox.OnLoaded()" );
			// Returns before doing anything else when the template has not supplied the group
			// panel.
			if ( GroupPanel == null )
				return;
			DropFeedbackStyle = (Style)this.FindResource( "ItemDropFeedbackStyle" );

			GetAssetTypeSettings();

			InitializeGroupView();
			// Reading ItemsPerRow asks the panel for its count while the cached value is 0.
			_itemsPerRow = ItemsPerRow;

			UpdateTextGradient();

			var model = this.DataContext as IMediaLibraryModel;
			// The active state is replayed here, because OnLibraryModelPropertyChanged ignored any
			// change that came before loading.
			if ( model.IsActive )
			{
				OnIsLibraryActiveChanged( true );
			}

			ReadProjectBinsFilterSettings();

			InitCanvas();

			// Matched by the removal in OnUnloaded; each load adds one handler.
			model.UsedMediaChanged += new EventHandler( OnLibraryModelUsedMediaChanged );

			// On first load the used/unused setting is taken from the parent movie editor's
			// library model rather than pushed to it.
			RefreshUsedBtn( true );
		}

		/// <summary>
		/// Scrolls so that the item saved as FirstVisibleItem2 sits at the top with its group
		/// header above it; for example, an item top of 640 with a 24-pixel header scrolls to 616.
		/// It does nothing when no id is saved or the item has no rectangle.
		/// </summary>
		void ScrollToSavedPosition()
		{
			Dbg.Traceln( "ScrollToSavedPosition()" );
			IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;
			uint recordId = _settings.ReadSettingUInt( model.SettingsCategory, "FirstVisibleItem2", DbRecord.InvalidId );
			if ( recordId != DbRecord.InvalidId )
			{
				uint first = recordId;
				var rect = GroupPanel.GetItemRect( first );
				if ( !rect.IsEmpty )
				{
					double target = rect.Top - GroupPanel.GroupHeaderHeight;
					Dbg.Traceln( "ScrollToSavedPosition(): scroll to " + target );
					_scrollViewer.ScrollToVerticalOffsetHard( target );
				}
			}
		}

		void OnUnloaded( object sender, RoutedEventArgs e )
		{
			DropFeedbackStyle = null;
			Dbg.Traceln( "BrowserListBox.OnUnloaded()" );

			IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;
			// Removing a newly created delegate works, because delegates with the same target and
			// method compare equal.
			model.UsedMediaChanged -= new EventHandler( OnLibraryModelUsedMediaChanged );
		}

		/// <summary>
		/// The quick-import flag on JalreVia starts true. It becomes false when the first
		/// colon-separated part of the preset label matches the translated Collections group name
		/// or the label of a custom filter in the ProjectBins group; for example, "A:B" is tested
		/// as "A".
		/// </summary>
		void CheckQuickImportVisibility()
		{
			IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;
			JalreVia.QuickImportVisibility = true;
			if ( model != null && model.CurrentViewFilterPresetLabel != null )
			{
				var names = model.CurrentViewFilterPresetLabel.Split( ':' );

				if ( names.Length == 0 )
					return;

				if ( names[0] == StringTranslator.GetString( "groupNameCollectionsString" ) )
				{
					JalreVia.QuickImportVisibility = false;
					return;
				}

				foreach ( CustomFilterDescription desc in model.CustomFilters )
				{
					if ( desc != null && desc.UiHints != null && desc.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.ProjectBins &&
						desc.UiHints.Label == names[0] )
					{
						JalreVia.QuickImportVisibility = false;
						return;
					}
				}
			}
		}

		void OnPanelContextMenuOpened( object sender, RoutedEventArgs e )
		{
			CheckQuickImportVisibility();
			IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;

			// The builder is not kept, so only what its constructor does with the menu and the
			// model takes effect.
			var builder = new ActionMenuBuilder( sender as ContextMenu, model );
		}

		#region Overrides

		/// <summary>
		/// Looks up the named template parts and connects the group panel to the expansion-range
		/// callback, the expansion path and the scroll viewer; file drop support is added only in
		/// vertical orientation.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_scrollViewer = this.Template.FindName( "PART_scrollViewer", this ) as SoftScrollViewer;
			_scrollBox = this.Template.FindName( "PART_scrollBox", this ) as ScrollBox;
			_groupPanel = this.Template.FindName( "PART_groupPanel", this ) as BrowserGroupPanel;
			_photoFilter = this.Template.FindName( "PhotoFilter", this ) as StateButton;
			_videoFilter = this.Template.FindName( "VideoFilter", this ) as StateButton;
			_audioFilter = this.Template.FindName( "AudioFilter", this ) as StateButton;
			_projectFilter = this.Template.FindName( "ProjectFilter", this ) as StateButton;

			_showHideUsedFilesButton = this.Template.FindName( "ShowHideUsedFilesButton", this ) as DropDownMenuButton;

			_expendRectanglePath = this.Template.FindName( "ExpendRectangle", this ) as System.Windows.Shapes.Path;

			// _groupPanel is used here directly, so the template must contain PART_groupPanel.
			_groupPanel.SetExpendInformationDelegate( GetExpendedItemInformation );
			_groupPanel.SetExpendRectanglePath( _expendRectanglePath );
			_groupPanel.ScrollOwner = _scrollViewer;

			if ( Orientation == Orientation.Vertical )
			{
				InitFileDragDrop( _scrollViewer );
			}
			GroupPanel.InitGroups();
		}

		/// <summary>
		/// Reports the model's range of expanded items, or 0 and 0 when the DataContext is not a
		/// MediaLibraryModel.
		/// </summary>
		public void GetExpendedItemInformation( out int firstIndex, out int lastIndex )
		{
			firstIndex = 0;
			lastIndex = 0;
			MediaLibraryModel libModel = this.DataContext as MediaLibraryModel;
			if ( libModel!=null )
			{
				firstIndex = libModel.ExpendFirstItemIndex;
				lastIndex = libModel.ExpendLastItemIndex;
			}
		}
		#endregion

		#region Implementation Details
		/// <summary>
		/// The flag stays set when ResetGroupView fails because there is no model or panel yet, so
		/// a later call, such as on activation, tries again.
		/// </summary>
		void InitializeGroupView()
		{
			if ( _needInitialGroupViewUpdate && ResetGroupView( true ) )
			{
				_needInitialGroupViewUpdate = false;
			}
		}

		/// <summary>
		/// Acts only when the state really changes. On activation it starts the selection timer
		/// and, if the active library changed, restores the saved scroll position later at
		/// Background priority.
		/// </summary>
		void OnIsLibraryActiveChanged( bool isLibraryActive )
		{
			Dbg.Traceln( string.Format( "BrowserListBox.OnIsLibraryActiveChanged({0})",
				isLibraryActive ? "active" : "inactive" ) );

			if ( _lastLibraryActiveState == isLibraryActive )
				return;

			_lastLibraryActiveState = isLibraryActive;
			if ( isLibraryActive )
			{
				InstallKeepSelectionTimer();
				InitializeGroupView();

				var model = this.DataContext as IMediaLibraryModel;
				if ( model.HasActiveLibraryModelChanged )
				{
					// HACK: 只为热键能双向转移时可能还需要
					// 注：前面OnModelPropertyChanged里不能直接滚动，会出现死锁
					this.Dispatcher.BeginInvoke( DispatcherPriority.Background, new Action( ScrollToSavedPosition ) );
				}
			}
			else
			{
				// On deactivation, and only in vertical layout, the position to restore later is
				// saved as FirstVisibleItem2.
				UninstallKeepSelectionTimer();
				_thumbnailPreloader.Shutdown();
				if ( this.Orientation == Orientation.Vertical && _scrollViewer != null )
				{
					IMediaLibraryModel model = this.DataContext as IMediaLibraryModel;
					uint topSelItem = GetTopmostSelectedItem();
					uint lastSelItem = 0;
					lastSelItem = GetLastSelectedItem();
					// If there is a selection and its first or last item is visible, the topmost
					// selected item in display order is saved, so returning shows the selection.
					if ( topSelItem != DbRecord.InvalidId && lastSelItem != DbRecord.InvalidId && ( IsItemInView( lastSelItem ) || IsItemInView( topSelItem ) ) )
					{
						_settings.WriteSettingUInt( model.SettingsCategory, "FirstVisibleItem2", topSelItem );
					}
					else
					{
						bool save = false;

						uint firstVisible = _settings.ReadSettingUInt( model.SettingsCategory, "FirstVisibleItem2", DbRecord.InvalidId );
						if ( firstVisible == DbRecord.InvalidId )
						{
							save = true;
						}
						else
						{
							var rect = GroupPanel.GetItemRect( firstVisible );
							// The saved item no longer spans the line at the current offset, so
							// the saved value is replaced; an item whose rectangle still crosses
							// that line is kept.
							if ( rect.Top > _scrollViewer.VerticalOffset || rect.Bottom < _scrollViewer.VerticalOffset )
							{
								save = true;
							}
						}

						if ( save )
						{
							// Takes the first item found in a 50 by 50 area at the left edge of
							// the viewport's top as the new first visible item; nothing is saved
							// if that area holds no item.
							IEnumerable<uint> items = GroupPanel.GetItemsInRect( new Rect( 0, _scrollViewer.VerticalOffset, 50, 50 ) );
							IEnumerator<uint> itemEnumerator = items.GetEnumerator();
							if ( itemEnumerator.MoveNext() )
							{
								_settings.WriteSettingUInt( model.SettingsCategory, "FirstVisibleItem2", itemEnumerator.Current );
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each activation creates a new timer; UninstallKeepSelectionTimer stops it and lets it
		/// go.
		/// </summary>
		void InstallKeepSelectionTimer()
		{
			_timer = new DispatcherTimer();
			_timer.Interval = TimeSpan.FromMilliseconds( 500 );
			_timer.Tick += new EventHandler( OnCheckSelectionInViewTick );
			_timer.Start();
		}

		void UninstallKeepSelectionTimer()
		{
			if ( _timer != null )
			{
				_timer.Stop();
				StopKeepSelectionInView();
				_timer = null;
			}
		}

		void OnCheckSelectionInViewTick( object sender, EventArgs e )
		{
			KeepSelectionInView();
		}

		/// <summary>
		/// On each 500 ms tick, records the last selected item as the item to keep in view,
		/// together with whether it is visible now.
		/// </summary>
		void KeepSelectionInView()
		{
			var selModel = Model.FindModelFrom( this.DataContext as IModel, typeof( SelectionModel<uint> ), false ) as SelectionModel<uint>;
			if ( selModel != null && 0 < selModel.SelectedItems.Count )
			{
				_itemToKeepInView = selModel.SelectedItems[selModel.SelectedItems.Count - 1];
				_keepItemInView = IsItemInView( _itemToKeepInView );
			}
		}

		void StopKeepSelectionInView()
		{
			_keepItemInView = false;
			_itemToKeepInView = null;
		}

		/// <summary>
		/// Ignores changes until the control has loaded and the template has supplied the group
		/// panel; OnLoaded does the set-up these branches would otherwise do.
		/// </summary>
		void OnLibraryModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( !this.IsLoaded || GroupPanel == null )
				return;

			if ( e.PropertyName == "ItemDisplaySize" )
			{
				// Without auto sizing, the new display size came from somewhere else, so the
				// auto-size limit is dropped.
				if ( !IsAutoSizingItems )
				{
					AutoSizingMaxItemSize = 0;
				}

				IsZooming = true;
				// The panel's column count changes with the item size, so the cached count is
				// refreshed.
				InitCurrentItemsPerRow();

				UpdateTextGradient();
			}
			else if ( e.PropertyName == "DisplayProject" )
			{
				InitializationItems();
			}
			else if ( e.PropertyName == "AssetRecordView" )
			{
				if ( _groupFilter != null )
				{
					_groupFilter.Visibility = Visibility.Collapsed;
				}

				// For a new record view, the snapshot, the menus and the header are rebuilt, and
				// the used/unused setting is applied again to the new items.
				if ( this.DataContext as IMediaLibraryModel != null && ( this.DataContext as IMediaLibraryModel ).CurrentViewFilterPresetLabel != null )
				{
					var names = ( this.DataContext as IMediaLibraryModel ).CurrentViewFilterPresetLabel.Split( ':' );
					InitializationItems();

					ReSetIcon();
					OnFresh();
					if ( _showHideUsedFilesButton != null && _showHideUsedFilesButton.Visibility == Visibility.Visible )
					{
						if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
						{
							HideFiles();
							ShowAllFiles( true );
						}
					}
				}

				// Deferred, so the preloader restarts after the current change has been handled.
				this.Dispatcher.BeginInvoke( new Action( () => { _thumbnailPreloader.Restart( this.DataContext as IMediaLibraryModel, true ); } ) );
			}
			else if ( e.PropertyName == "GroupKey" || e.PropertyName == "GroupOrder" ||
				e.PropertyName == "MediaGroupKey" || e.PropertyName == "ProjectBinGroupKey" ||
				e.PropertyName == "ContentGroupKey" || e.PropertyName == "PhotosGroupKey" ||
				e.PropertyName == "VideoGroupKey" || e.PropertyName == "AudioGroupKey" ||
				e.PropertyName == "CollectionsGroupKey" || e.PropertyName == "StudioMovieProjectsGroupKey" ||
				e.PropertyName == "StudioDiscProjectsGroupKey" || e.PropertyName == "StudioProjectPackagesGroupKey" ||
				e.PropertyName == "MissingMediaGroupKey" )
			{
				// A change to any grouping key rebuilds the group description; a full set-up
				// follows only when a description already existed.
				ResetGroupView( false );
			}
			else if ( e.PropertyName == "IsActive" )
			{
				var model = this.DataContext as IMediaLibraryModel;
				OnIsLibraryActiveChanged( model.IsActive );
			}
			else if ( e.PropertyName == "CurrentViewFilterPreset" )
			{
				var model = this.DataContext as IMediaLibraryModel;
				if ( model.IsLibraryInitialized )
				{
					// The flag surrounds the scroll so OnScrollChanged does not save the restored
					// offset, and selection tracking is stopped so it does not pull the view back.
					_inSetScrollFromModel = true;

					StopKeepSelectionInView();
					_scrollViewer.ScrollToVerticalOffsetHard( model.CurrentViewFilterPreset.ScrollPosition );

					_inSetScrollFromModel = false;
				}
			}
			else if ( e.PropertyName == "FilesDisplayKey" )
			{
				var model1 = this.DataContext as IMediaLibraryModel;
				// Hiding and then restoring with isRecoveryRequiredFiles applies the new setting
				// whichever way it changed; ShowAll restores every item the type filters allow.
				if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
				{
					HideFiles();
					ShowAllFiles( true );
				}
				else
				{
					ShowAllFiles();
				}

				// Pushes the new setting to the parent movie editor's library model.
				RefreshUsedBtn();
			}
		}

		/// <summary>
		/// Looks for an open movie editor that is the parent of the current editor. On first load
		/// it copies that editor's FilesDisplayKey into this model, otherwise it copies this
		/// model's key to that editor. It does nothing without a desktop, a model or a current
		/// editor.
		/// </summary>
		void RefreshUsedBtn( bool isInitial = false )
		{
			IDesktop desktop = PublicInterface.Get<IDesktop>();
			IMediaLibraryModel libraryModel = this.DataContext as IMediaLibraryModel;
			if ( desktop != null && libraryModel != null )
			{
				IEditorModel cur = desktop.CurrentEditor;
				if ( cur == null )
					return;

				IEnumerable<IEditorModel> editors = desktop.GetOpenEditors();
				foreach ( IEditorModel editor in editors )
				{
					if ( editor != cur && editor is IMovieEditorModel movieModelEditor && 
						cur.ParentModel != null && movieModelEditor == cur.ParentModel )
					{
						if ( isInitial )
						{
							libraryModel.FilesDisplayKey = movieModelEditor.BrowserModel.LibraryModel.FilesDisplayKey;
						}
						else
						{
							movieModelEditor.BrowserModel.LibraryModel.FilesDisplayKey = libraryModel.FilesDisplayKey;
						}
					}
				}
			}
		}

		/// <summary>
		/// A change in used media applies the hide setting again, unless everything is shown.
		/// </summary>
		private void OnLibraryModelUsedMediaChanged( object sender, EventArgs e )
		{
			if ( ( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
			{
				return;
			}

			HideFiles();
			ShowAllFiles( true );
		}

		/// <summary>
		/// Removes the panel items that the used/unused setting excludes; it does nothing unless
		/// the DataContext is a MediaLibraryModel and the show/hide button is visible.
		/// </summary>
		private void HideFiles()
		{
			MediaLibraryModel model = this.DataContext as MediaLibraryModel;
			if ( model == null || _showHideUsedFilesButton == null || _showHideUsedFilesButton.Visibility != Visibility.Visible )
				return;

			for ( int i = 0; i < _groupPanel.Items.Count; i++ )
			{
				if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
				{
					// An item counts as used when this model reports it as used or the parent
					// movie editor's library does.
					if ( model.IsMediaUsed( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record ) || IsFileUsedInTL( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record ) )
					{
						if ( model.FilesDisplayKey.Equals( ShowAndHideType.HideUsedFiles ) )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							// Stepping back after a removal stops the next item, which has moved
							// into index i, from being skipped.
							i--;
						}
					}
					else if ( model.FilesDisplayKey.Equals( ShowAndHideType.HideUnusedFiles ) )
					{
						_groupPanel.Items.Remove( _groupPanel.Items[i] );
						i--;
					}
				}
			}

			if ( _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}

		/// <summary>
		/// True when an open movie editor that is the parent of the current editor reports the
		/// record as used; false when there is no desktop or no such editor.
		/// </summary>
		bool IsFileUsedInTL( DbRecord record )
		{
			IDesktop desktop = PublicInterface.Get<IDesktop>();
			if ( desktop != null )
			{
				IEditorModel cur = desktop.CurrentEditor;
				IEnumerable<IEditorModel> editors = desktop.GetOpenEditors();
				foreach ( IEditorModel editor in editors )
				{
					if ( editor != cur )
					{
						if ( editor is IMovieEditorModel movieModelEditor &&
							cur != null && cur.ParentModel != null && movieModelEditor == cur.ParentModel )
						{
							if ( movieModelEditor.BrowserModel.LibraryModel.IsMediaUsed( record ) )
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Puts back snapshot items that every active filter allows. With isRecoveryRequiredFiles
		/// the used/unused setting is applied too, counting an item as used the way HideFiles does.
		/// </summary>
		private void ShowAllFiles( bool isRecoveryRequiredFiles = false )
		{
			MediaLibraryModel model = this.DataContext as MediaLibraryModel;
			if ( model == null || _showHideUsedFilesButton == null || _showHideUsedFilesButton.Visibility != Visibility.Visible )
				return;

			List<uint> items = null;
			// The loop runs over a copy of the snapshot, so the panel's Items can change during
			// the loop.
			var names = ( model.CurrentViewFilterPresetLabel ?? string.Empty ).Split( ':' );
			if ( names.Length != 0 )
				items = new List<uint>( ProvisionalValue );
			else
				return;

			// insertPos counts the snapshot items that are already in the panel or have been
			// inserted, so each restored item lands after the ones before it; for example,
			// snapshot [A, B, C] with panel [A, C] inserts B at 1.
			var insertPos = 0;

			for ( int i = 0; i < items.Count; i++ )
			{
				if ( _assetDbQuery.GetDbObject( items[i] ) != null && _assetDbQuery.GetDbObject( items[i] ).Record != null )
				{
					// With isRecoveryRequiredFiles set, items that the used/unused setting would
					// hide are skipped instead of restored.
					if ( isRecoveryRequiredFiles )
					{
						if ( model.IsMediaUsed( _assetDbQuery.GetDbObject( items[i] ).Record ) || IsFileUsedInTL( _assetDbQuery.GetDbObject( items[i] ).Record ) )
						{
							if ( model.FilesDisplayKey.Equals( ShowAndHideType.HideUsedFiles ) )
							{
								continue;
							}
						}
						else
						{
							if ( model.FilesDisplayKey.Equals( ShowAndHideType.HideUnusedFiles ) )
							{
								continue;
							}
						}
					}

					if ( _groupPanel.Items.Contains( items[i] ) )
					{
						insertPos++;
						continue;
					}

					// Project records come back only when they are not hidden and the model's
					// DisplayProject is true.
					bool isSelect = !_isProjectSelect;
					isSelect &= model.DisplayProject;

					if ( !isSelect )
					{
						uint assetType = _assetDbQuery.GetDbObject( items[i] ).Record.AssetType;

						if ( _projectIDs.Contains( assetType ) )
						{
							continue;
						}
					}

					// An item of a hidden media type is left out; the empty branch is the skip.
					if ( ( _isVideoSelect && _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _videoAssetType ) ||
						( _isAudioSelect && _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _audioAssetType ) ||
						( _isPhotoSelect && _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _pictureAssetType ) )
					{
					}
					else
					{
						// Inserting at Count appends the item; the Add branch covers a position
						// past the end.
						if ( insertPos <= _groupPanel.Items.Count )
						{
							_groupPanel.Items.Insert( insertPos, items[i] );
						}
						else
						{
							_groupPanel.Items.Add( items[i] );
						}
						insertPos++;
					}
				}
			}

		}

		/// <summary>
		/// Refreshes the snapshot from the model's CurrentView, removes the hidden types from the
		/// panel, and sets the buttons of the shown types to State 1.
		/// </summary>
		private void InitializationItems()
		{
			var model = this.DataContext as IMediaLibraryModel;
			if ( model == null )
			{
				return;
			}
			ProvisionalValue.Clear();
			ProvisionalValue.AddRange( model.CurrentView );

			// Project records are hidden when their filter flag is set or the model's
			// DisplayProject is false.
			bool isSelect = !_isProjectSelect;
			isSelect &= ( this.DataContext as IMediaLibraryModel ).DisplayProject;

			if ( !isSelect )
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						uint assetType = _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType;

						if ( _projectIDs.Contains( assetType ) )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}
			else
			{
				if ( _projectFilter != null )
					_projectFilter.State = 1;
			}

			if ( _isVideoSelect )
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _videoAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}
			else
			{
				if ( _videoFilter != null )
					_videoFilter.State = 1;
			}

			if ( _isAudioSelect )
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _audioAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}
			else
			{
				if ( _audioFilter != null )
					_audioFilter.State = 1;
			}

			if ( _isPhotoSelect )
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _pictureAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}
			else
			{
				if ( _photoFilter != null )
					_photoFilter.State = 1;
			}

			if ( _groupPanel.Items != null && _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}

		/// <summary>
		/// Raises change notices for both text properties, so bindings read them again after the
		/// text size changes.
		/// </summary>
		private void UpdateTextGradient()
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( "TextGradientEndPoint" ) );
				PropertyChanged( this, new PropertyChangedEventArgs( "TextItemHeight" ) );
			}
		}

		/// <summary>
		/// Same as a ratio of 0.
		/// </summary>
		public void BringItemIntoView( object item )
		{
			BringItemIntoView( item, 0 );
		}

		/// <summary>
		/// allowedInvisibleHeightRatio is the share of the item's height that may stay out of view
		/// before a vertical scroll happens. The item is also remembered, so later layout changes
		/// scroll back to it.
		/// </summary>
		public void BringItemIntoView( object item, double allowedInvisibleHeightRatio )
		{
			_itemToKeepInView = item;
			if ( GroupPanel != null )
			{
				// A direct scroll is possible only when the list can scroll and the item already
				// has a rectangle; otherwise the request waits for ContextIdle priority, after
				// layout.
				if ( this.ListScrollViewer.ScrollableHeight > 0 )
				{
					if ( !GroupPanel.GetItemRect( item ).IsEmpty )
					{
						// NOTE: Directly scroll
						DoBringItemIntoView( item, allowedInvisibleHeightRatio, Environment.TickCount );
						return;
					}
				}

				// NOTE: Indirectly scroll
				this.Dispatcher.BeginInvoke( DispatcherPriority.ContextIdle, new Action<object, double, int>( DoBringItemIntoView ),
					item, allowedInvisibleHeightRatio, Environment.TickCount );
			}
		}

		/// <summary>
		/// Returns the item's rectangle in this control's coordinates, or Rect.Empty when there is
		/// no panel or the item has not been laid out.
		/// </summary>
		public Rect GetItemRect( uint recordId )
		{
			Rect rect = Rect.Empty;

			if ( GroupPanel == null )
				return rect;

			rect = GroupPanel.GetItemRect( recordId );
			if ( rect.IsEmpty )
				return rect;

			Point point = GroupPanel.TranslatePoint( rect.TopLeft, this );
			return new Rect( point.X, point.Y, rect.Width, rect.Height );
		}

		/// <summary>
		/// Returns null while the template has not supplied the group panel.
		/// </summary>
		public UIElement GetControlForItem( uint recordId )
		{
			if ( GroupPanel == null )
				return null;

			return GroupPanel.GetControlForItem( recordId );
		}

		/// <summary>
		/// Uses the last item in the selection list; returns Rect.Empty when nothing is selected.
		/// </summary>
		public Rect GetSelectedItemRect()
		{
			var selModel = Model.FindModelFrom( this.DataContext as IModel, typeof( SelectionModel<uint> ),
				false ) as SelectionModel<uint>;

			if ( selModel != null && 0 < selModel.SelectedItems.Count )
			{
				return GetItemRect( selModel.SelectedItems[selModel.SelectedItems.Count - 1] );
			}
			return Rect.Empty;
		}

		/// <summary>
		/// Returns the last item in the selection list, or InvalidId when there is no selection
		/// model or no selection.
		/// </summary>
		uint GetLastSelectedItem()
		{
			var selModel = Model.FindModelFrom( this.DataContext as IModel, typeof( SelectionModel<uint> ),
				false ) as SelectionModel<uint>;

			if ( selModel != null && 0 < selModel.SelectedItems.Count )
			{
				return selModel.SelectedItems[selModel.SelectedItems.Count - 1];
			}
			return DbRecord.InvalidId;
		}

		/// <summary>
		/// Walks Items in display order and returns the first selected item, so the result is the
		/// highest selected item shown, not the first in the selection list; returns InvalidId when
		/// nothing is selected.
		/// </summary>
		uint GetTopmostSelectedItem()
		{
			var selModel = Model.FindModelFrom( this.DataContext as IModel, typeof( SelectionModel<uint> ),
				false ) as SelectionModel<uint>;

			if ( selModel != null && 0 < selModel.SelectedItems.Count )
			{
				foreach ( uint item in Items )
				{
					if ( selModel.SelectedItems.Contains( item ) )
					{
						return item;
					}
				}
			}
			return DbRecord.InvalidId;
		}

		/// <summary>
		/// True when any of the item's rectangles touches the viewport, edges included; one item
		/// can have several rectangles.
		/// </summary>
		bool IsItemInView( object item )
		{
			List<Rect> rectangles = GroupPanel.GetItemRects( item );

			double minY = ListScrollViewer.VerticalOffset;
			double maxY = minY + ListScrollViewer.ViewportHeight;
			double minX = ListScrollViewer.HorizontalOffset;
			double maxX = minX + ListScrollViewer.ViewportWidth;

			bool itemInView = false;
			foreach ( Rect r in rectangles )
			{
				if ( maxY >= r.Top && minY <= r.Bottom &&
					( maxX >= r.Left && minX <= r.Right ) )
				{
					itemInView = true;
				}
			}
			return itemInView;
		}

		/// <summary>
		/// Scrolls so that the item's centre lines up with the viewer's centre; for example, left
		/// 1000, width 100 and viewer width 600 give offset 750. If the item has not been laid out
		/// yet, it tries again at Background priority for as long as the control is visible.
		/// </summary>
		public void CenterItemHorizontally( object item )
		{
			if ( GroupPanel != null )
			{
				Rect rect = GroupPanel.GetItemRect( item );
				if ( !rect.IsEmpty )
				{
					// NOTE: ActualWidth is better
					ListScrollViewer.ScrollToHorizontalOffset( rect.Left + ( rect.Width - ListScrollViewer.ActualWidth ) / 2 );
					return;
				}
			}

			if ( this.IsVisible )
			{
				this.Dispatcher.BeginInvoke( DispatcherPriority.Background, new Action<object>( CenterItemHorizontally ), item );
			}
		}

		/// <summary>
		/// Drops any request that is not newer than the last one run, so a deferred request cannot
		/// override a later one; for example, once a request stamped 1000 has run, a queued one
		/// stamped 990 is ignored.
		/// </summary>
		private void DoBringItemIntoView( object item, double allowedInvisibleHeightRatio, int requestTimestamp )
		{
			if ( _bringIntoViewRequestTimestamp >= requestTimestamp )
				return;
			_bringIntoViewRequestTimestamp = requestTimestamp;

			bool change = false;
			var info = GroupPanel.GetItemGroupInfo( item );
			// Expanding a collapsed group changes the layout, so the scroll waits until
			// ContextIdle priority, when the new rectangles exist.
			if ( info != null && info.IsCollapsed )
			{
				this.GroupPanel.ExpandGroup( info );
				change = true;
			}
			if ( change )
			{
				this.Dispatcher.BeginInvoke( DispatcherPriority.ContextIdle, new Action<object, double>( DoBringItemIntoViewCore ),
					item, allowedInvisibleHeightRatio );

				return;
			}
			DoBringItemIntoViewCore( item, allowedInvisibleHeightRatio );
		}

		void DoBringItemIntoViewCore( object item, double allowedInvisibleHeightRatio )
		{
			// Returns at once when any part of the item is visible, so the rules below apply only
			// to items that are wholly out of view.
			if ( IsItemInView( item ) )
			{
				return;
			}

			Rect rect = GroupPanel.GetItemRect( item );
			if ( this.ListScrollViewer.ScrollableHeight > 0 )
			{
				double min = ListScrollViewer.VerticalOffset;
				double max = min + ListScrollViewer.ViewportHeight;
				// A quarter of the item's size is left as a margin past the item after scrolling.
				double vgap = rect.Height / 4;
				double tolHidden =
					rect.Height * allowedInvisibleHeightRatio;
				// A viewport less than one pixel tall scrolls to the top.
				if ( Math.Abs( max - min ) < 1 )
				{
					ListScrollViewer.ScrollToVerticalOffsetHard( 0 ); // temporarily for web browser issue
				}
				else if ( rect.Top + tolHidden < min )
				{
					// The item lies above the view: for example, top 100, height 100, ratio 0 and
					// offset 400 give 100 < 400, so the list scrolls to 100 - 25 = 75.
					ListScrollViewer.ScrollToVerticalOffsetHard( rect.Top - vgap );
				}
				else if ( rect.Bottom - tolHidden > max )
				{
					// The item lies below the view: for example, offset 0, viewport 500, bottom
					// 700 and height 100 scroll to 0 + 700 - 500 + 25 = 225.
					ListScrollViewer.ScrollToVerticalOffsetHard( min + rect.Bottom - max + vgap );
				}
				vgap = rect.Width / 4;
			}
			if ( this.ListScrollViewer.ScrollableWidth > 0 )
			{
				double min = ListScrollViewer.HorizontalOffset;
				double max = min + ListScrollViewer.ViewportWidth;
				double hgap = rect.Width / 4;
				// Horizontally, 90% of the item may stay out of view whatever ratio was passed in.
				double tolHidden = rect.Width * 0.9; //at least 1/10 must be shown (partially or by boundary)

				// A viewport narrower than the item scrolls to the left edge.
				if ( ( max - min ) < rect.Width )
				{
					this.ListScrollViewer.ScrollToHorizontalOffsetHard( 0 ); //do not use more hgap here!!!
				}
				else if ( rect.Left + tolHidden < min )
				{
					this.ListScrollViewer.ScrollToHorizontalOffsetHard( rect.Left - hgap );
				}
				else if ( rect.Right - tolHidden > max )
				{
					this.ListScrollViewer.ScrollToHorizontalOffsetHard( min + rect.Right - max + hgap );
				}
			}
		}

		/// <summary>
		/// Rebuilds the single group description from the model's GroupKey and returns false when
		/// there is no model or no panel; a DataContext of another type throws on the cast.
		/// </summary>
		bool ResetGroupView( bool initialize )
		{
			MediaLibraryModel model = (MediaLibraryModel) this.DataContext;
			if ( model == null || GroupPanel == null )
				return false;

			// Group headers are one text item tall.
			GroupPanel.GroupHeaderHeight = this.TextItemHeight * 1;

			// No grouping is used when no key is set or in the horizontal strip.
			if ( model.GroupKey == BrowserSortKey.NoSortKeySpecified || this.Orientation == Orientation.Horizontal )
			{
				GroupPanel.GroupDescriptions.Clear();
			}
			else
			{
				if ( GroupPanel.GroupDescriptions.Count == 0 )
				{
					GroupPanel.GroupDescriptions.Add(
						new PropertyGroupDescription(
							null,
							new DbRecordIdGroupDescriptionConverter( model, model.GroupKey ) ) );
				}
				else
				{
					// Replacing an existing description always leads to InitGroups, even when
					// initialize was false.
					GroupPanel.GroupDescriptions[0] =
						new PropertyGroupDescription(
							null,
							new DbRecordIdGroupDescriptionConverter( model, model.GroupKey ) );
					initialize = true;
				}
			}

			if ( initialize )
			{
				GroupPanel.InitGroups();
			}

			return true;
		}

		/// <summary>
		/// Updates the scroll box, brings the remembered item back into view after size changes,
		/// and saves the vertical offset into the current preset.
		/// </summary>
		internal void OnScrollChanged( object sender, ScrollChangedEventArgs e )
		{
			UpdateScrollBox( sender, e );

			if ( e.ExtentHeightChange != 0 ||
				e.ExtentWidthChange != 0 ||
				e.ViewportHeightChange != 0 ||
				e.ViewportWidthChange != 0 )
			{
				// A size change caused by expanding or collapsing a group does not scroll to the
				// remembered item; the flag is then cleared for the next change.
				if ( !GroupPanel.IsExpandStateChanged )
					DoBringItemIntoView( _itemToKeepInView, 0, Environment.TickCount );
				GroupPanel.IsExpandStateChanged = false;
			}

			// save ends up true exactly when the scroll did not come from restoring the preset's
			// offset.
			bool save = false;
			if ( !save && !_inSetScrollFromModel )
			{
				save = true;
			}
			if ( save )
			{
				var model = this.DataContext as IMediaLibraryModel;
				// Requires the DataContext to be a model whose CurrentViewFilterPreset is a
				// ViewFilterPresetInfo.
				ViewFilterPresetInfo info = (ViewFilterPresetInfo) model.CurrentViewFilterPreset;
				info.ScrollPosition = e.VerticalOffset;
			}
		}

		void OnScrollViewerGotFocus( object sender, RoutedEventArgs e )
		{
			IsZooming = false;
		}

		void OnScrollViewerLostFocus( object sender, RoutedEventArgs e )
		{
		}

		/// <summary>
		/// Turning the wheel forward (positive Delta) shows one item fewer per row, so items grow;
		/// turning it back shows one more. The setter clamps the result to the model's size limits.
		/// </summary>
		void OnScrollViewerMouseWheel( object sender, MouseWheelEventArgs e )
		{
			ItemsPerRow = ItemsPerRow + ( e.Delta > 0 ? -1 : 1 );
		}

		/// <summary>
		/// Focuses the element that already holds logical focus in this control's focus scope,
		/// which gives it keyboard focus again.
		/// </summary>
		void OnLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			IInputElement element = FocusManager.GetFocusedElement( this );
			if ( element != null )
			{
				element.Focus();
			}
		}

		/// <summary>
		/// Shows the name of the group at the vertical middle of the viewport and, while the box is
		/// active, places it beside the scrollbar thumb.
		/// </summary>
		void UpdateScrollBox( object sender, ScrollChangedEventArgs e )
		{
			if ( this.ScrollBox != null )
			{
				this.ScrollBox.Text = GroupPanel.GetGroupNameAtHeight( e.VerticalOffset + e.ViewportHeight / 2 );

				if ( this.ScrollBox.IsActive )
				{
					var scrollViewer = sender as ScrollViewer;
					double verticalPos = 0.0;
					// The Track is looked up once and then cached.
					if ( _scrollViewerTrack == null )
						_scrollViewerTrack = VisualTree.FindChild<Track>( scrollViewer );
					if ( _scrollViewerTrack != null )
					{
						double range = _scrollViewerTrack.Maximum - _scrollViewerTrack.Minimum;
						if ( range > 0 )
						{
							// The thumb's length is the visible share of the content; for example,
							// viewport 400, range 1600 and track 380 give 400 / 2000 × 380 = 76.
							double thumbHeight = e.ViewportHeight / ( range + e.ViewportHeight ) * _scrollViewerTrack.ActualHeight;

							// NOTE: Conversion of coordinates between differrent FrameworkElements is tricky
							Point screenLoc = _scrollViewerTrack.TranslatePoint( new Point( 0, 0 ), scrollViewer );
							// Places the box at the thumb's centre in viewer coordinates, less
							// half the box height; for example, value 800 of range 1600 in that
							// track gives 0.5 × 304 + 38 + track top - half the box height.
							verticalPos = _scrollViewerTrack.Value / range * ( _scrollViewerTrack.ActualHeight - thumbHeight ) + thumbHeight / 2 + screenLoc.Y - this.ScrollBox.ActualHeight / 2;
						}
					}

					// Clamped so the box stays within the viewport height.
					if ( verticalPos < 0 )
					{
						verticalPos = 0;
					}
					else if ( verticalPos + this.ScrollBox.ActualHeight > e.ViewportHeight )
					{
						verticalPos = e.ViewportHeight - this.ScrollBox.ActualHeight;
					}
					this.ScrollBox.Margin = new Thickness( 0, verticalPos, 30, 0 );
				}
			}
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Starts Windows Explorer with no arguments.
		/// </summary>
		public void Button_Click( object sender, RoutedEventArgs e )
		{
			string strParameters = "explorer.exe";
			System.Diagnostics.Process.Start( strParameters );

		}
		#endregion

		#region Import Data Delegate

		/// <summary>
		/// Drops onto the given element go through a DropManager that calls OnCanDrop and
		/// OnDropped.
		/// </summary>
		void InitFileDragDrop( UIElement dropZone )
		{
			_dropManager = new DropManager( dropZone );
			_dropManager.CanDrop += new CanDropEventHandler( OnCanDrop );
			_dropManager.Dropped += new DroppedEventHandler( OnDropped );
		}

		/// <summary>
		/// Allows a copy drop when at least one dropped path is an existing file; folders do not
		/// count, because File.Exists returns false for them.
		/// </summary>
		void OnCanDrop( object sender, DropEventArgs e )
		{
			bool canDrop = false;

			if ( e.DragEventArgs.Data.GetDataPresent( DataFormats.FileDrop ) )
			{
				string[] files = (string[])DataObjectHelper.GetData( e.DragEventArgs.Data, DataFormats.FileDrop );
				if ( files != null )
				{
					foreach ( string file in files )
					{
						if ( System.IO.File.Exists( file ) )
						{
							canDrop = true;
							break;
						}
					}
				}
			}

			e.DragEventArgs.Effects = canDrop ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Imports into the project bin chosen in the mask, or else the first project bin of the
		/// current filter. It returns false when there is no such bin or a service is missing, and
		/// the caller then falls back to a collection.
		/// </summary>
		bool DragToProjectBins( List<string> files )
		{
			var model = this.DataContext as IMediaLibraryModel;
			var importer = PublicInterface.Get<IMediaImportAccess>();
			if ( model == null || importer == null )
			{
				return false;
			}

			string projectBinName = model.CurMaskSelectProjectBin;
			if ( string.IsNullOrEmpty( projectBinName ) )
				projectBinName = model.CurrentViewFilter.GetFirstProjectBinName();
			if ( string.IsNullOrEmpty( projectBinName ) )
			{
				return false;
			}

			model.DoMediaImport( projectBinName, SystemTagsClass.ProjectBin, files, true );
			return true;
		}

		/// <summary>
		/// Only existing files are imported; a drop that contains none is ignored.
		/// </summary>
		void OnDropped( object sender, DropEventArgs e )
		{
			string[] files = (string[])DataObjectHelper.GetData( e.DragEventArgs.Data, DataFormats.FileDrop );
			if ( files == null )
				return;

			List<string> filesToImport = new List<string>();
			foreach ( string file in files )
			{
				if ( System.IO.File.Exists( file ) )
				{
					filesToImport.Add( file );
				}
			}

			if ( filesToImport.Count == 0 )
			{
				return;
			}

			if ( DragToProjectBins( filesToImport ) )
			{
				return;
			}


			var model = this.DataContext as IMediaLibraryModel;
			if ( model == null )
			{
				return;
			}
			string collectionName = string.Empty;
			collectionName = model.CurrentViewFilter.GetFirstCollectionName();

			// When the filter has no collection, the name is empty and the last argument is false.
			model.DoMediaImport( collectionName, SystemTagsClass.Collection, filesToImport, !string.IsNullOrEmpty( collectionName ) );

		}

		#endregion

		#region hide project presets
		void WriteProjectBinsFilterSettings( string path, bool isSelect )
		{
			IMediaLibraryModel mediaLibraryModel = this.DataContext as IMediaLibraryModel;

			if ( mediaLibraryModel != null )
			{
				_settings.WriteSettingBool( mediaLibraryModel.SettingsCategory, path, isSelect );
			}
		}

		/// <summary>
		/// Maps the menu item's CommandParameter key to a FilesDisplayKey value; other senders and
		/// other keys change nothing.
		/// </summary>
		private void ShowHideUsedFiles_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			var model = this.DataContext as IMediaLibraryModel;
			if ( sender is System.Windows.Controls.MenuItem item )
			{
				var header = item.CommandParameter as string;
				if ( header == "groupNameShowAllString" )
				{
					model.FilesDisplayKey = ShowAndHideType.ShowAll;
				}
				else if ( header == "groupNameHideUsedFilesString" )
				{
					model.FilesDisplayKey = ShowAndHideType.HideUsedFiles;
				}
				else if ( header == "groupNameHideUnusedFilesString" )
				{
					model.FilesDisplayKey = ShowAndHideType.HideUnusedFiles;
				}
			}
		}

		/// <summary>
		/// Toggles the project flag first and then reinserts or removes project records; the other
		/// Show handlers act on the old flag and toggle it afterwards.
		/// </summary>
		private void ShowProject( object sender, System.Windows.RoutedEventArgs e )
		{
			_isProjectSelect = !_isProjectSelect;

			bool isSelect = !_isProjectSelect;
			if ( this.DataContext is IMediaLibraryModel )
			{
				isSelect &= ( this.DataContext as IMediaLibraryModel ).DisplayProject;
			}

			if ( isSelect )
			{
				// Reinsertion walks the snapshot; items already present move insertPos on, so
				// restored items keep the snapshot order; for example, snapshot [A, P, B] with
				// panel [A, B] inserts P at 1.
				var items = new List<uint>( ProvisionalValue );

				int insertPos = 0;
				for ( int i = 0; i < items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( items[i] ) != null && _assetDbQuery.GetDbObject( items[i] ).Record != null )
					{
						uint assetType = _assetDbQuery.GetDbObject( items[i] ).Record.AssetType;

						if ( _projectIDs.Contains( assetType ) )
						{
							_groupPanel.Items.Insert( insertPos, items[i] );
							insertPos++;
						}
						else
						{
							if ( _groupPanel.Items.Contains( items[i] ) )
							{
								insertPos++;
							}
						}
					}
				}
			}
			else
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						uint assetType = _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType;

						if ( _projectIDs.Contains( assetType ) )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}

			// Saves the new flag; the button shows State 0 while projects are hidden and 1 while
			// they are shown.
			WriteProjectBinsFilterSettings( "IsProjectSelect", _isProjectSelect );
			if ( _projectFilter != null )
			{
				if ( _isProjectSelect )
				{
					_projectFilter.State = 0;
				}
				else
				{
					_projectFilter.State = 1;
				}
			}

			// Applies the used/unused setting again, since the reinserted items may include some
			// it hides.
			if ( _showHideUsedFilesButton != null && _showHideUsedFilesButton.Visibility == Visibility.Visible )
			{
				if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
				{
					HideFiles();
					ShowAllFiles( true );
				}
			}

			if ( _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}

		/// <summary>
		/// A true flag on entry means videos are hidden, so they are reinserted; otherwise they are
		/// removed. The flag is toggled afterwards.
		/// </summary>
		private void ShowVideo( object sender, System.Windows.RoutedEventArgs e )
		{
			if ( _isVideoSelect )
			{
				// For example, snapshot [A, V1, B, V2] with panel [A, B]: A moves insertPos to 1,
				// V1 goes in at 1, B moves it to 3, and V2 goes in at 3, giving [A, V1, B, V2].
				var items = new List<uint>( ProvisionalValue );

				int insertPos = 0;
				for ( int i = 0; i < items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( items[i] ) != null && _assetDbQuery.GetDbObject( items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _videoAssetType )
						{
							_groupPanel.Items.Insert( insertPos, items[i] );
							insertPos++;
						}
						else
						{
							if ( _groupPanel.Items.Contains( items[i] ) )
							{
								insertPos++;
							}
						}
					}
				}
			}
			else
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _videoAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}

			_isVideoSelect = !_isVideoSelect;
			WriteProjectBinsFilterSettings( "IsVideoSelect", _isVideoSelect );
			if ( _videoFilter != null )
			{
				if ( _isVideoSelect )
				{
					_videoFilter.State = 0;
				}
				else
				{
					_videoFilter.State = 1;
				}
			}

			if ( _showHideUsedFilesButton != null && _showHideUsedFilesButton.Visibility == Visibility.Visible )
			{
				if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
				{
					HideFiles();
					ShowAllFiles( true );
				}
			}

			if ( _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}

		/// <summary>
		/// Same steps as ShowVideo, applied to audio records and their flag and button.
		/// </summary>
		private void ShowAudio( object sender, System.Windows.RoutedEventArgs e )
		{
			if ( _isAudioSelect )
			{
				var items = new List<uint>( ProvisionalValue );

				int insertPos = 0;
				for ( int i = 0; i < items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( items[i] ) != null && _assetDbQuery.GetDbObject( items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _audioAssetType )
						{
							_groupPanel.Items.Insert( insertPos, items[i] );
							insertPos++;
						}
						else
						{
							if ( _groupPanel.Items.Contains( items[i] ) )
							{
								insertPos++;
							}
						}
					}
				}
			}
			else
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _audioAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}

			_isAudioSelect = !_isAudioSelect;
			WriteProjectBinsFilterSettings( "IsAudioSelect", _isAudioSelect );
			if ( _audioFilter != null )
			{
				if ( _isAudioSelect )
				{
					_audioFilter.State = 0;
				}
				else
				{
					_audioFilter.State = 1;
				}
			}

			if ( _showHideUsedFilesButton != null && _showHideUsedFilesButton.Visibility == Visibility.Visible )
			{
				if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
				{
					HideFiles();
					ShowAllFiles( true );
				}
			}

			if ( _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}

		/// <summary>
		/// Same steps as ShowVideo, applied to picture records and their flag and button.
		/// </summary>
		private void ShowPhoto( object sender, System.Windows.RoutedEventArgs e )
		{

			if ( _isPhotoSelect )
			{
				var items = new List<uint>( ProvisionalValue );

				int insertPos = 0;
				for ( int i = 0; i < items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( items[i] ) != null && _assetDbQuery.GetDbObject( items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( items[i] ).Record.AssetType == _pictureAssetType )
						{
							_groupPanel.Items.Insert( insertPos, items[i] );
							insertPos++;
						}
						else
						{
							if ( _groupPanel.Items.Contains( items[i] ) )
							{
								insertPos++;
							}
						}
					}
				}
			}
			else
			{
				for ( int i = 0; i < _groupPanel.Items.Count; i++ )
				{
					if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ) != null && _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record != null )
					{
						if ( _assetDbQuery.GetDbObject( (uint)_groupPanel.Items[i] ).Record.AssetType == _pictureAssetType )
						{
							_groupPanel.Items.Remove( _groupPanel.Items[i] );
							i--;
						}
					}
				}
			}

			_isPhotoSelect = !_isPhotoSelect;

			WriteProjectBinsFilterSettings( "IsPhotoSelect", _isPhotoSelect );
			if ( _photoFilter != null )
			{
				if ( _isPhotoSelect )
				{
					_photoFilter.State = 0;
				}
				else
				{
					_photoFilter.State = 1;
				}
			}

			if ( _showHideUsedFilesButton != null && _showHideUsedFilesButton.Visibility == Visibility.Visible )
			{
				if ( !( this.DataContext as IMediaLibraryModel ).FilesDisplayKey.Equals( ShowAndHideType.ShowAll ) )
				{
					HideFiles();
					ShowAllFiles( true );
				}
			}

			if ( _groupPanel.Items.Count == 0 )
			{
				_groupPanel.Items.Clear();
			}
		}
		#endregion

		#region Tagging Button Action

		/// <summary>
		/// Sets the State of the taggingButton template part; does nothing if the part is missing.
		/// </summary>
		public void SetTaggingButtonStat( int stat )
		{
			var button = this.Template.FindName( "taggingButton", this ) as StateButton;
			if ( button != null )
				button.State = stat;

		}

		private void OnTaggingClick( object sender, RoutedEventArgs e )
		{
			var button = this.Template.FindName( "taggingButton", this ) as StateButton;
			if ( button != null && _onClickTaggingButton != null )
			{
				_onClickTaggingButton( button.State );
			}
		}

		private void OnImportClick( object sender, RoutedEventArgs e )
		{
			if ( _onquickimportevent != null )
				_onquickimportevent();
		}
		#endregion

		/// <summary>
		/// Write-only; a new value rebuilds the menus and the header layout, so elements whose bit
		/// is clear disappear.
		/// </summary>
		public MediaEditor_TopControlType TopControlType
		{
			set
			{
				if ( _topControlType != value )
				{
					_topControlType = value;

					ReSetIcon();
					OnFresh();
				}
			}
		}

		#region Canvas方法


		/// <summary>
		/// 计算整个需要显示的Element的长度
		/// </summary>
		/// <returns></returns>
		double GetTotalLen()
		{
			// Adds up the widths of all recorded elements, shown or not.
			double nLen = 0.0;
			for ( int i = 0; i < m_ElementItems.Count; i++ )
				nLen += m_ElementItems[i].element.RenderSize.Width;
			return nLen;
		}

		/// <summary>
		/// 用于Element数据初始化:未添加Element到显示列表中
		/// </summary>
		void InitCanvas()
		{
			// Runs only once; the flag is cleared again only when BrowserHeader is missing, which
			// lets OnFresh try again.
			if ( IfInitCanvas )
				return;
			IfInitCanvas = true;
			int nGroup = 0;
			FrameworkElement element = this.Template.FindName( "BrowserHeader", this ) as FrameworkElement;
			if ( element == null )
			{
				IfInitCanvas = false;
				return;
			}
			// Each element is centred vertically in the header: top = (header height - element
			// height) / 2; for example, 40 and 24 give 8.
			double nHeight = element.ActualHeight;

			element = this.Template.FindName( "ImportButton", this ) as FrameworkElement;
			if ( element == null )
				return;
			{
				// Feature checks decide whether _S3DButton and taggingButton are recorded or only
				// hidden.
				IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
				//changview 组
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				// Group 0 holds the import button at index 0.
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
				nGroup++;

				// Group 1 holds the four type filters and the used/unused button, at indexes 1 to
				// 5.
				element = this.Template.FindName( "VideoFilter", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
				

				element = this.Template.FindName( "AudioFilter", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				element = this.Template.FindName( "PhotoFilter", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				element = this.Template.FindName( "ProjectFilter", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );


				element = this.Template.FindName( "ShowHideUsedFilesButtonBoder", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
				nGroup++;

				//filter group
				element = this.Template.FindName( "openBrowseButton", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				element = this.Template.FindName( "GroupButtonBorder", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				element = this.Template.FindName( "SortByButtonBorder", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				// scaleinframe
				nGroup++;
				// Group 3 holds up to three elements. With both features on, _S3DButton,
				// taggingButton and RatingControlButton take indexes 9 to 11; with either feature
				// off, the later indexes move down.
				element = this.Template.FindName( "_S3DButton", this ) as FrameworkElement;
				if ( pixie.IsFeatureEnabled( PixieFeatureenum.Insert_S3dTo2d ) )
				{			
					Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
					m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
				}
				else
				{
					element.Visibility = Visibility.Hidden;
				}
				
				//tagging
				element = this.Template.FindName( "taggingButton", this ) as FrameworkElement;
				if ( pixie.IsFeatureEnabled( PixieFeatureenum.Smart_Categorization ) )
				{
					Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
					m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
				}
				else
				{
					element.Visibility = Visibility.Hidden;
				}
				
				//rating
				element = this.Template.FindName( "RatingControlButton", this ) as FrameworkElement;
				Canvas.SetTop( element,( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );

				nGroup++;
				// Group 4 holds the search box. The left and right arrows are only centred, not
				// recorded, so they are never part of the index window.
				element = this.Template.FindName( "SearchBoxBorder", this ) as FrameworkElement;
				Canvas.SetTop( element,( nHeight - element.RenderSize.Height ) / 2 );
				m_ElementItems.Add( new ElementItem( element, true, nGroup ) );
			
				element = this.Template.FindName( "LeftButton", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );
			
				element = this.Template.FindName( "RightButton", this ) as FrameworkElement;
				Canvas.SetTop( element, ( nHeight - element.RenderSize.Height ) / 2 );

				// The window starts out covering every recorded element, from index 0 to the last
				// index.
				mPtr[0] = 0;
				mPtr[1] = m_ElementItems.Count - 1;
				nTotalLen = GetTotalLen();
			}
		}

		/// <summary>
		/// 添加隐藏Element或显示Element
		/// </summary>
		void AddHidden()
		{
			// Shrinks the window by dropping its last element; OnFresh calls it while the window
			// is too wide.
			mPtr[1]--;
		}

		/// <summary>
		/// 减少隐藏Element或显示Element
		/// </summary>
		void SubHidden()
		{
			// Grows the window at its end while elements remain after it; otherwise it grows back
			// toward the start.
			if ( mPtr[1] != ( m_ElementItems.Count - 1 ) )
			{
				mPtr[1]++;
			}
			else
			{
				mPtr[0]--;
			}
		}

		/// <summary>
		/// 检查当前光标是否在头部
		/// </summary>
		/// <returns></returns>
		bool IfHead()
		{
			// True when no shown element lies before the window start, so the left arrow has
			// nothing to reveal.
			bool bRet = true;
			for ( int i = 0; i < mPtr[0]; i++ )
			{
				if ( m_ElementItems[i].IfShow )
				{
					bRet = false;
					break;
				}
			}
			return bRet;
		}

		/// <summary>
		/// 检查当前光标是否在尾部
		/// </summary>
		/// <returns></returns>
		bool IfEnd()
		{
			// Adds up the shown widths after the first window element and compares the sum with
			// the width less 40 for the arrows; true means the rest fits, so the right arrow is
			// disabled.
			double dWidth = 0.0;
			for ( int i = mPtr[0]+1; i < m_ElementItems.Count; i++ )
			{
				if ( m_ElementItems[i].IfShow )
				{
					dWidth += m_ElementItems[i].element.RenderSize.Width;
				}
			}
			return dWidth < ( this.RenderSize.Width-40 );
		}

		/// <summary>
		/// 改变Element项的配置状态
		/// </summary>
		/// <param name="nIndex"> ElementItem 在列表中的位置</param>
		/// <param name="stat"></param>
		void ChangeIconStat( int nIndex, bool stat )
		{
			// Indexes out of range are ignored; this happens when the feature-gated buttons were
			// not recorded.
			if ( nIndex >= m_ElementItems.Count )
				return;
			m_ElementItems[nIndex] = new ElementItem( m_ElementItems[nIndex].element, stat, m_ElementItems[nIndex].nGroup );
		}

		/// <summary>
		/// 用于刷新ElementItem的显示位置
		/// </summary>
		void refreshItemWidth()
		{
			FrameworkElement element = this.Template.FindName( "LeftButton", this ) as FrameworkElement;
			// Each arrow is enabled only when something is hidden in its direction.
			if ( IfHead() )
				element.IsEnabled = false;
			else
				element.IsEnabled = true;
			Canvas.SetLeft( element, 0 );

			element = this.Template.FindName( "RightButton", this ) as FrameworkElement;
			if ( IfEnd() )
				element.IsEnabled = false;
			else
				element.IsEnabled = true;
			Canvas.SetRight( element, 0 );

			// Layout starts 20 pixels in, after the left arrow; elements before the window start
			// are hidden, and the shown ones from the start onward are placed one after another.
			double xPos = 20;
			for ( int i = 0; i < m_ElementItems.Count; i++ )
			{
				if ( i < mPtr[0] )
				{
					m_ElementItems[i].element.Visibility = Visibility.Hidden;
				}
				else if ( i > mPtr[1] )
				{
					if ( m_ElementItems[i].IfShow )
					{
						m_ElementItems[i].element.Visibility = Visibility.Visible;
						Canvas.SetLeft( m_ElementItems[i].element, xPos );
						xPos += m_ElementItems[i].element.RenderSize.Width;
					}
					else
					{
						m_ElementItems[i].element.Visibility = Visibility.Hidden;
					}
				}
				else
				{
					if ( m_ElementItems[i].IfShow )
					{
						m_ElementItems[i].element.Visibility = Visibility.Visible;
						Canvas.SetLeft( m_ElementItems[i].element, xPos );
						xPos += m_ElementItems[i].element.RenderSize.Width;
					}
					else
					{
						m_ElementItems[i].element.Visibility = Visibility.Hidden;
					}
				}
			}
		}

		/// <summary>
		/// 实时获取当前光标之间可显示的Element项总长度
		/// </summary>
		/// <returns></returns>
		double GetCurrentAllItemLen()
		{
			// Starts at 40 for the two arrows and adds the widths of the shown elements inside the
			// window.
			double nLen = 40;
			for ( int i = 0; i < m_ElementItems.Count; i++ )
			{
				if ( i >= mPtr[0] && i <= mPtr[1] && m_ElementItems[i].IfShow )
					nLen += m_ElementItems[i].element.RenderSize.Width;
			}
			return nLen;
		}

		/// <summary>
		/// 检查是否可以显示合并头、尾部成员
		/// </summary>
		/// <param name="dWidth"></param>
		/// <returns></returns>
		bool CanSubHidden( double dWidth )
		{
			double nLen = GetCurrentAllItemLen();
			double nOppLen = 0;
			// Nothing more can be revealed when no direction has hidden elements.
			if ( IfEnd() && IfHead() )
				return false;
			// At the end, the candidate is the nearest shown element before the start; otherwise
			// it is the nearest shown element after the end. The window may grow only if adding
			// the candidate keeps the total under dWidth.
			if ( IfEnd() )
			{
				for ( int i = mPtr[0] - 1; i >= 0; i-- )
				{
					if ( m_ElementItems[i].IfShow )
					{
						nOppLen = m_ElementItems[i].element.RenderSize.Width;
						break;
					}
				}
			}
			else
			{
				for ( int i = mPtr[1] + 1; i < m_ElementItems.Count; i++ )
				{
					if ( m_ElementItems[i].IfShow )
					{
						nOppLen = m_ElementItems[i].element.RenderSize.Width;
						break;
					}
				}
			}
			return ( nLen + nOppLen ) < dWidth;
		}

		/// <summary>
		/// 填满整个背景
		/// </summary>
		/// <param name="dWidth"></param>
		void ShowAllItem( double dWidth )
		{
			// Full-width layout: every element is in the window, the arrows are hidden, and the
			// spare width is shared among the gaps between groups.
			mPtr[0] = 0;
			mPtr[1] = m_ElementItems.Count - 1;
			int nSep = 5;
			int nGroup = 5;
			FrameworkElement element = this.Template.FindName( "LeftButton", this ) as FrameworkElement;
			element.Visibility = Visibility.Hidden;

			element = this.Template.FindName( "RightButton", this ) as FrameworkElement;
			element.Visibility = Visibility.Collapsed;

			double nLittleSep = 0;
			double xPos = 0;
			// Five groups leave four gaps; for example, width 800 and total 600 give (800 - 600) /
			// 4 = 50 per gap. nTotalLen here is the value OnFresh stored, which includes its extra
			// 15.
			if ( nSep != 1 )
				nLittleSep = ( dWidth - nTotalLen ) / ( nSep - 1 );

			nGroup = 0;
			for ( int i = 0; i < m_ElementItems.Count; i++ )
			{
				if ( m_ElementItems[i].IfShow )
					m_ElementItems[i].element.Visibility = Visibility.Visible;
				else
					m_ElementItems[i].element.Visibility = Visibility.Hidden;
				if ( m_ElementItems[i].nGroup == nGroup )
				{
					// The element at index 9 gets 20 extra pixels on its left, and 40 extra are
					// added to the running position.
					if (i == 9 )
					{
						Canvas.SetLeft( m_ElementItems[i].element, xPos +20);
						xPos += ( m_ElementItems[i].element.RenderSize.Width +40);
					}
					else
					{
						Canvas.SetLeft( m_ElementItems[i].element, xPos);
						xPos += ( m_ElementItems[i].element.RenderSize.Width );				
					}					
				}
				else
				{
					// A change of group inserts the gap before placing the element, and that
					// element's group becomes the one tracked.
					xPos += nLittleSep;
					Canvas.SetLeft( m_ElementItems[i].element, xPos );
					xPos += m_ElementItems[i].element.RenderSize.Width ;
					nGroup = m_ElementItems[i].nGroup;
				}
			}

		}

		/// <summary>
		/// Sets the header canvas to the control's width and applies the top-control mask, then
		/// either spreads all elements out or fits a scrolling window between the arrows.
		/// </summary>
		void OnFresh()
		{
			double dWidth = this.RenderSize.Width;
			Canvas canvas = this.Template.FindName( "BrowserHeader", this ) as Canvas;
			if ( canvas == null )
				return;
			canvas.Width = dWidth;
			if ( !IfInitCanvas )
			{
				InitCanvas();
			}
			ResetItemVisByTopControlType();

			// 15 pixels are added to the content width before it is compared with the control
			// width.
			nTotalLen = GetTotalLen() + 15;
			if ( dWidth > nTotalLen )
			{
				ShowAllItem( dWidth );
			}
			else
			{
				FrameworkElement element = this.Template.FindName( "LeftButton", this ) as FrameworkElement;
				element.Visibility = Visibility.Visible;

				element = this.Template.FindName( "RightButton", this ) as FrameworkElement;
				element.Visibility = Visibility.Visible;
				if ( GetCurrentAllItemLen() > dWidth )
				{
					// Shrinks the window from its end while it is too wide, stopping at index 0.
					while ( GetCurrentAllItemLen() > dWidth )
					{
						if ( mPtr[1] <= 0 )
							break;
						AddHidden();
					}
				}
				else
				{
					// Otherwise grows the window while the next element still fits.
					while ( CanSubHidden( dWidth ) )
					{
						SubHidden();
					}
				}
				refreshItemWidth();
			}
		}

		/// <summary>
		/// Makes one menu item visible and binds its IsChecked to keyname through the enum
		/// converter; clearing first drops any binding left from a previous category. The binding
		/// path is resolved against the menu item's DataContext.
		/// </summary>
		void SetMenuItemVisibilityAndBindProperty( DropDownMenuButton button, int nIndex,string keyname,string paraname)
		{
			(button.DropDownMenu.Items[nIndex] as MenuItem).Visibility = Visibility.Visible;
			BindingOperations.ClearBinding(button.DropDownMenu.Items[nIndex] as MenuItem, MenuItem.IsCheckedProperty);
			BindingOperations.SetBinding( button.DropDownMenu.Items[nIndex] as MenuItem, MenuItem.IsCheckedProperty,
			new Binding( keyname )
			{
				Converter = this.enumtobool,
				ConverterParameter = paraname
			} );
		}
		void RefreshItem()
		{
		}

		/// <summary>
		/// Each kind of header element has a bit in _topControlType at position TopControlStruct; a
		/// clear bit marks its indexes as not shown. The method only hides elements, so ReSetIcon
		/// must have marked them shown first.
		/// </summary>
		void ResetItemVisByTopControlType()
		{
			if ( ( ( (int)_topControlType ) & ( 1 << (int)TopControlStruct.changview ) ) == 0 )
			{
				ChangeIconStat( 0, false );
			}

			if ( ( ( (int)_topControlType ) & ( 1 << (int)TopControlStruct.filter ) ) == 0 )
			{
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
				ChangeIconStat( 5, false );
			}

			// scaleinframe
			if ( ( ( (int)_topControlType ) & ( 1 << (int)TopControlStruct.scale ) ) == 0 )
			{
				ChangeIconStat( 6, false );
				ChangeIconStat( 7, false );
				ChangeIconStat( 8, false );
			}

			// tagging
			if ( ( ( (int)_topControlType ) & ( 1 << (int)TopControlStruct.tagging ) ) == 0 )
			{
				ChangeIconStat( 9, false );
				ChangeIconStat( 10, false );
				ChangeIconStat( 11, false );
			}

			if ( ( ( (int)_topControlType ) & (1 << (int)TopControlStruct.rating ) ) == 0 )
			{
				ChangeIconStat( 12, false );
			}
		}

		/// <summary>
		/// Picks menu items and header elements by the first colon-separated part of the preset
		/// label, compared in turn with translated category names; the last branch covers any other
		/// label.
		/// </summary>
		void ReSetIcon()//刷新 grouptype sorttype
		{
			if ( this.DataContext == null )
				return;
			var model = this.DataContext as IMediaLibraryModel;
			if ( model.CurrentViewFilterPresetLabel == null )
				return;
			var names = model.CurrentViewFilterPresetLabel.Split( ':' );

			DropDownMenuButton groupButton = this.Template.FindName( "GroupButton", this ) as DropDownMenuButton;
			DropDownMenuButton sortButton = this.Template.FindName( "SortByButton", this ) as DropDownMenuButton;
			DropDownMenuButton filesButton = this.Template.FindName( "ShowHideUsedFilesButton", this ) as DropDownMenuButton;

			if ( groupButton == null || groupButton.DropDownMenu.Items == null )
				return;
			if ( sortButton == null || sortButton.DropDownMenu.Items == null )
				return;
			if ( filesButton == null || filesButton.DropDownMenu.Items == null )
				return;

			// The foreach casts each item, so every item in the three menus must be a MenuItem;
			// all of them start collapsed, and the chosen ones are made visible.
			foreach ( MenuItem item in groupButton.DropDownMenu.Items )
			{
				item.Visibility = Visibility.Collapsed;
			}

			foreach ( MenuItem item in sortButton.DropDownMenu.Items )
			{
				item.Visibility = Visibility.Collapsed;
			}

			foreach ( MenuItem item in filesButton.DropDownMenu.Items )
			{
				item.Visibility = Visibility.Collapsed;
			}

			// Every element is marked shown before the category branches hide some of them.
			for ( int i = 0; i < m_ElementItems.Count; i++ )
			{
				m_ElementItems[i] = new ElementItem( m_ElementItems[i].element, true, m_ElementItems[i].nGroup );
			}

			IPixieHelper pixieHelper = PublicInterface.Get<IPixieHelper>();
			bool IsCategoryEnabled = true;
			// Sorting by tags is offered only when the Smart_Categorization feature is on, or when
			// no helper is available.
			if ( pixieHelper != null ) IsCategoryEnabled = pixieHelper[ PixieFeatureenum.Smart_Categorization.ToString() ];

			// The used/unused menu offers its three choices in every category.
			SetMenuItemVisibilityAndBindProperty( filesButton, 0, "FilesDisplayKey", "ShowAll" );
			SetMenuItemVisibilityAndBindProperty( filesButton, 1, "FilesDisplayKey", "HideUsedFiles" );
			SetMenuItemVisibilityAndBindProperty( filesButton, 2, "FilesDisplayKey", "HideUnusedFiles" );

			if ( names.Length != 0 && StringTranslator.GetString( "groupNameBinString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "ProjectBinGroupKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "ProjectBinGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "ProjectBinGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "ProjectBinGroupKey", "FileExtension" );			

				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "ProjectBinsSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "ProjectBinsSortKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 6, "ProjectBinsSortKey", "FileSize" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 7, "ProjectBinsSortKey", "Dimensions" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "ProjectBinsSortKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 10, "ProjectBinsSortKey", "Duration" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "ProjectBinsSortKey", "Tags" );				
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "ProjectBinsSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 13, "ProjectBinsSortKey", "FramesPerSecond" );				
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "NavigationPanel.watchedMediaCategoryString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "AllMediaGroupKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "AllMediaGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "AllMediaGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "AllMediaGroupKey", "FileExtension" );
				
				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "AllMediaSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 6, "AllMediaSortKey", "FileSize" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "AllMediaSortKey", "FileExtension" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "AllMediaSortKey", "Tags" );				
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "AllMediaSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 10, "AllMediaSortKey", "Duration" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "AllMediaSortKey", "DateTaken" );

				// Indexes 1 to 4 are the type filter buttons, which are hidden in this category.
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "NavigationPanel.photosSubCategoryString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 2, "PhotosGroupKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "PhotosGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "PhotosGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "PhotosGroupKey", "FileExtension" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 3, "PhotoSortKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "PhotoSortKey", "FileName" );
			    if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "PhotoSortKey", "Tags" );				 
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "PhotoSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 7, "PhotoSortKey", "Dimensions" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "PhotoSortKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 14, "PhotoSortKey", "MissingMedia" );
				
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "NavigationPanel.videoSubCategoryString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 2, "VideoGroupKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "VideoGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "VideoGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "VideoGroupKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 6, "VideoGroupKey", "VideoCodec" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 3, "VideoSortKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "VideoSortKey", "FileName" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "VideoSortKey", "Tags" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "VideoSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 7, "VideoSortKey", "Dimensions" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 8, "VideoSortKey", "VideoCodec" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "VideoSortKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 10, "VideoSortKey", "Duration" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 13, "VideoSortKey", "FramesPerSecond" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 14, "VideoSortKey", "MissingMedia" );
				
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "NavigationPanel.audioSubCategoryString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "AudioGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 7, "AudioGroupKey", "Album" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 8, "AudioGroupKey", "Artist" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 9, "AudioGroupKey", "Genre" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 0, "AudioSortKey", "Album" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 1, "AudioSortKey", "Artist" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 2, "AudioSortKey", "Genre" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "AudioSortKey", "Tags" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "AudioSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "AudioSortKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 10, "AudioSortKey", "Duration" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 14, "AudioSortKey", "MissingMedia" );

				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "NavigationPanel.missingMediaSubcategoryString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "MissingMediaGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "MissingMediaGroupKey", "FileExtension" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "MissingMediaSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "MissingMediaSortKey", "FileExtension" );

				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "MNS.MovieProjects" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "StudioMovieProjectsGroupKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "StudioMovieProjectsGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 10, "StudioMovieProjectsGroupKey", "FileExtension" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "StudioMovieProjectSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "StudioMovieProjectSortKey", "CreationDate" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "StudioMovieProjectSortKey", "Tags" );

				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
				ChangeIconStat( 5, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "StudioDiscProjectsGroupKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "StudioDiscProjectsGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "StudioDiscProjectSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "StudioDiscProjectSortKey", "CreationDate" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "StudioDiscProjectSortKey", "Tags" );
				
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
				ChangeIconStat( 5, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "StudioProjectPackagesGroupKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "StudioProjectPackagesGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "StudioProjectPackageSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "StudioProjectPackageSortKey", "CreationDate" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "StudioProjectPackageSortKey", "Tags" );

				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
				ChangeIconStat( 5, false );
			}
			else if ( names.Length != 0 && StringTranslator.GetString( "groupNameCollectionsString" ).Equals( names[0] ) )
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "CollectionsGroupKey", "DateTaken" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "CollectionsGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "CollectionsGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "CollectionsGroupKey", "FileExtension" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "CollectionsSortKey", "FileName" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 5, "CollectionsSortKey", "FileExtension" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 6, "CollectionsSortKey", "FileSize" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 7, "CollectionsSortKey", "Dimensions" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 9, "CollectionsSortKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 10, "CollectionsSortKey", "Duration" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "CollectionsSortKey", "Tags" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "CollectionsSortKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 13, "CollectionsSortKey", "FramesPerSecond" );

				// Collections also hide index 0, the import button.
				ChangeIconStat( 0, false );
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
			}
			else
			{
				SetMenuItemVisibilityAndBindProperty( groupButton, 0, "ContentGroupKey", "CreationDate" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 3, "ContentGroupKey", "DirectoryName" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 4, "ContentGroupKey", "Rating" );
				SetMenuItemVisibilityAndBindProperty( groupButton, 5, "ContentGroupKey", "FileExtension" );

				SetMenuItemVisibilityAndBindProperty( sortButton, 4, "ContentSortKey", "FileName" );
				if ( IsCategoryEnabled == true ) SetMenuItemVisibilityAndBindProperty( sortButton, 11, "ContentSortKey", "Tags" );
				SetMenuItemVisibilityAndBindProperty( sortButton, 12, "ContentSortKey", "Rating" );

				
				ChangeIconStat( 0, false );
				ChangeIconStat( 1, false );
				ChangeIconStat( 2, false );
				ChangeIconStat( 3, false );
				ChangeIconStat( 4, false );
				ChangeIconStat( 5, false );

				if ( names.Length != 0 )
				{
					// For these two labels, index 7 (GroupButtonBorder) is hidden as well.
					if ( StringTranslator.GetString( "customFilterLabelTripleScoopMusicString" ).Equals( names[0] )
				     || StringTranslator.GetString( "customFilterLabelMuserkMusic" ).Equals( names[0] ) )
					{
						ChangeIconStat( 7, false );
					}
				}
			}
		}

		#endregion
		#region Property System

#pragma warning disable 67
		/// <summary>
		/// Raised only by UpdateTextGradient.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore 67
		#endregion

		/// <summary>
		/// Each resize lays out the header again; with auto sizing on and a known column count, the
		/// count is applied again so the items resize to fill the new width.
		/// </summary>
		protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo )
		{
			base.OnRenderSizeChanged( sizeInfo );
			ReSetIcon();
			OnFresh();
			if ( !IsAutoSizingItems || _itemsPerRow == 0 )
				return;

			ItemsPerRow = _itemsPerRow;
		}

		/// <summary>
		/// Moves the window start to the next shown element, which scrolls the header right by one
		/// element.
		/// </summary>
		private void OnRightButtonClick( object sender, RoutedEventArgs e )
		{
			for ( int i = mPtr[0] + 1; i < m_ElementItems.Count; i++ )
			{
				if ( m_ElementItems[i].IfShow )
				{
					mPtr[0] = i;
					break;
				}
			}
			refreshItemWidth();
		}
		/// <summary>
		/// Moves the window start back to the previous shown element.
		/// </summary>
		private void OnLeftButtonClick( object sender, RoutedEventArgs e )
		{
			for ( int i = mPtr[0] - 1; i >= 0; i-- )
			{
				if ( m_ElementItems[i].IfShow )
				{
					mPtr[0] = i;
					break;
				}
			}
			refreshItemWidth();
		}

		/// <summary>
		/// Marks a click as handled when it falls inside any of the panel's skip rectangles, so the
		/// routed event goes no further.
		/// </summary>
		private void PART_groupPanel_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			Point location = e.GetPosition( this.GroupPanel );
			foreach ( Rect rect in this.GroupPanel.GetSkipRects() )
			{
				if ( rect.Contains( location ) )
				{
					e.Handled = true;
				}
			}
		}
	}
}
