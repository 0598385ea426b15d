/*
 * Builds the title editor's view and the converters its XAML uses to switch captions and
 * visibility between title and menu mode. The factory claims any TitleEditorModel exclusively. The
 * view wraps a TitleEditorViewControl made in its constructor and receives the model through the
 * Model setter. CreateChildViews creates nested views for the submodels, and Initialize fills the
 * control's grids with library, panel, toolbar, player and pan-zoom views, each behind a
 * TitleEditorDebug switch. Splitter positions are restored from settings as 0–1 fractions in
 * Initialize and saved in Shutdown, before the control is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using UEIPCS;


namespace TitleEditorNS {
	/// IMultiValueConverter for binding Visibility of Menu-specific elements
	/// to the TitleEditorMode
	public class EditorModeToVisibilityConverter : IMultiValueConverter {
		/// Hide a Menu-specific element if we're not in menu mode.
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// values[0] is expected to be the mode and values[1] a bool flag; if either has
			// another type, for instance null, the element stays Visible rather than being hidden.
			if (   (!(values[0] is TitleEditorModes))
				|| (!   (values[1] is bool))
			   ) {
				return Visibility.Visible;
			}

			// Collapsed when the flag is false or the mode is not Menu; only a Menu with the flag
			// true stays Visible.
			if (   (((bool)values[1]) == false) 
				|| (((TitleEditorModes)values[0]) != TitleEditorModes.Menu)
			   ) {
				// Example: (Title, true) and (Menu, false) both land here; only (Menu, true) falls
				// through to Visible.
				return Visibility.Collapsed;
			}

			return Visibility.Visible;	// a Menu shows its own elements
		}

		/// Not available
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Menu mode gets the Titler.FileOpenMenu string and every other mode the title string; a value
	/// that is not a mode gets the fixed text, whose underscore marks the access key.
	/// </summary>
	public class EditorModeToFileOpenMenuNameConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			string defaultTitle = "_Open Title...";
			if (!(value is TitleEditorModes)) {
				return defaultTitle;
			}
			switch ((TitleEditorModes)value) {
				case TitleEditorModes.Menu:
					return StringTranslator.GetString("Titler.FileOpenMenu");
				default:
					return StringTranslator.GetString("Titler.FileOpenTitle");
			}
		}
	 
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Same scheme as the Open caption converter, applied to the Save As menu item.
	/// </summary>
	public class EditorModeToFileSaveAsMenuNameConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			string defaultTitle = "Save Title _As...";
			if (!(value is TitleEditorModes)) {
				return defaultTitle;
			}
			switch ((TitleEditorModes)value) {
				case TitleEditorModes.Menu:
					return StringTranslator.GetString("Titler.FileSaveMenu");
				default:
					return StringTranslator.GetString("Titler.FileSaveTitle");
			}
		}
	 
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	public class TitleEditorViewFactory : IViewFactory {
		public IView Create(IModel model, MvViewHint hint) {
			return new TitleEditorView(model);
		}


		/// <summary>
		/// A TitleEditorModel or any subclass gets ExclusiveMatch; every other model type gets
		/// NoneAvailable.
		/// </summary>
		public MvRanking GetRanking(IModel model, MvViewHint hint) {
			return (!(typeof (TitleEditorModel)).IsAssignableFrom(model.GetType()) ? MvRanking.NoneAvailable : MvRanking.ExclusiveMatch);
		}
	}

	public class TitleEditorView : EditorView {

		private TitleEditorViewControl _userControl;
		private TitleEditorModel				 _model;

		private IMediaLibraryView _mediaLibraryView	= null;
		private IView _baseCEView = null;

		public override string EstoreLink => "Titles";

		public override string ViewName => "TitleEditor";

		/// <summary>
		/// Order matters: the base setter runs first and _model is read back from this.Model.
		/// _model stays null when the model is not a TitleEditorModel, which the later null checks
		/// rely on. _userControl already exists, because the constructor creates it.
		/// </summary>
		public override IModel Model {
			set {
				base.Model = value;
				_model		 = this.Model as TitleEditorModel;
				_userControl.DataContext = this.Model;
			}
		}

		public override FrameworkElement UIElement {
			get { return _userControl; }
		}

		public override void CreateChildViews() {
			using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:CreateChildViews()")) {
				//Obtain a handle to the base editor model for later use
				IEditorModel base_model = this.Model as IEditorModel;

				//Create the nested views for the title editor.
				foreach (Model subModel in this.Model.NestedModels) {
					//NOTE: Rich Media library models and IMGPlayerModels are handled separately and aren't treated like nested views
					if ((!(subModel is IRichLibraryModel)) && (!(subModel is IIMGPlayerModel))) {
						// Bottom bar models are initialized with the editor model and use a
						// default view hint, and their view goes straight into the EditorBottomBar
						// slot instead of a grid.
						if (subModel is IEditorBottomBarModel) {
							if (TitleEditorDebug.BottomBarOn ) {
								using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "CreateBottomBarMediaLibrary")) {
									(subModel as IEditorBottomBarModel).Initialize(base_model);
									IView new_view = ModelViewManager.GetView(subModel, default(MvViewHint));
									AddNestedView(new_view);
									_userControl.EditorBottomBar.Child = new_view.UIElement;
								}
							}
						} else {
							using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "GetView")) {
								// Other submodels use this view's own hint; this method only
								// registers them as nested views and does not place them in the
								// control.
								IView view = ModelViewManager.GetView(subModel, base.MvViewHint);
								// May not have a view in certain situations.
								if (view != null) {
									using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "AddNestedView")) {
										AddNestedView(view);
									}
								}
							}
						}
					}
				}
			}
		}

		public override void OnModelNestedModelAdded(IModel model) {
			using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "TitleEditorView.OnModelNestedModelAdded()")) {
				base.OnModelNestedModelAdded(model);

				// Without a TitleEditorModel there is no color picker to match, so only the base
				// handling runs.
				if (_model == null) {
					return;
				}
    
				// This is a reference comparison: only the color picker submodel gets a view built
				// here, with a Beginner hint, initialized before it goes into ColorPickerGrid.
				if (_model.ColorPickerModel == model) {
					IView colorPickerView = ModelViewManager.GetView(_model.ColorPickerModel, new MvViewHint(MvExpertLevel.Beginner));
					colorPickerView.Initialize(new MVCInfo());
					AddNestedView(colorPickerView);
					FrameworkElement colorPickerUI = colorPickerView.UIElement;
					_userControl.ColorPickerGrid.Children.Add(colorPickerUI);
				}
			}
		}

		public override void OnModelNestedModelRemoved(IModel model) {
			base.OnModelNestedModelRemoved(model);
		}

		public override void Initialize(MVCInfo info) {
			base.Initialize(info);
			
			using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): Create mediaLibraryView")) { 
				// The compact library view is built only when the switch is on and the model has a
				// library; its ItemPlayStarting subscription is removed again in Shutdown.
				if (TitleEditorDebug.BrowserOn && (_model.CompactLibraryModel != null)) {
					IView mediaLibraryView = ModelViewManager.GetView(_model.CompactLibraryModel,
						new MvViewHint(MvExpertLevel.Beginner, "compact"));
					mediaLibraryView.Initialize(new MVCInfo());
					AddNestedView(mediaLibraryView);
					FrameworkElement mediaLibraryUI = mediaLibraryView.UIElement;
					_userControl.BrowserGrid.Children.Add(mediaLibraryUI);

					_mediaLibraryView = mediaLibraryView as IMediaLibraryView;
					if (_mediaLibraryView != null) {
						_mediaLibraryView.ItemPlayStarting	+= OnMediaLibraryViewItemPlayStarting;
					}
				}
			}

			using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): Create AttributesPanel")) {
				if (TitleEditorDebug.AttributesPanelOn) {
					// These panels are looked up by name with FindView, and only their UI elements
					// are placed into the control here.
					IView attributesPanelView = base.FindView("AttributesPanel", true);
					_userControl.SettingsGrid.Children.Add(attributesPanelView.UIElement);
				}
			}

			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): Create LayerList")) {
				if (TitleEditorDebug.LayerListOn) {
					IView layerListView = base.FindView("LayerList", true);
					_userControl.LayerListGrid.Children.Add(layerListView.UIElement);
				}
			}

			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): Create ToolBar")) {
				if (TitleEditorDebug.ToolBarOn) {
					IView _toolBarView = base.FindView("TitleToolbar", true);
					_userControl.ToolBar.Child = _toolBarView.UIElement;
				}
			}

			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): AddTitlePlayer")) {
				if (TitleEditorDebug.PlayerOn) {
					AddTitlePlayer();
				}
			}
			
			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): AddPanZoom")) {
				if (TitleEditorDebug.PanZoomOn) {
					// The ZoomViewer navigator lives in the EditorCanvas resources and shares the
					// model's pan-and-zoom calculator. It previews InlayGrid, which holds the
					// title player's UI, through a VisualBrush that reflects the grid's current
					// rendering.
					var navigator = (((FrameworkElement)_userControl.EditorCanvas).Resources["ZoomViewer"] as ImageNavigator);
					navigator.PnZ = _model.PanZoomModel.PnZCal as PanAndZoomCalculator;
				
					VisualBrush pView = new VisualBrush(_userControl.InlayGrid);
					pView.AutoLayoutContent = true;
					navigator.SetNavigatorBrush(pView);
				}
			}
			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TitleEditorView:Initialize(): AddUpperLib")) {
				if (TitleEditorDebug.UpperLibOn) {
					IView upperLibView = base.FindView("TitleLowerLib", true);
					_userControl.LowerLibraryBorder.Child = upperLibView.UIElement;
				}
			}
			LoadSettings();

			if (_model != null) {
				// The traced name follows the mode, "Title Editor" or "Menu Editor", and Shutdown
				// sends the matching Close.
				switch (_model.TitleEditorMode) {
				case TitleEditorModes.Title:
					// UEIP Adapter Start Call
					UEIPAdapter.Trace("Title Editor", "Open");
					break;
				case TitleEditorModes.Menu:
					// UEIP Adapter Start Call
					UEIPAdapter.Trace("Menu Editor", "Open");
					break;
				}
			}
			
		}

		public override void Shutdown() {
			if (_model != null) {
				switch (_model.TitleEditorMode) {
				case TitleEditorModes.Title:
					// UEIP Adapter Stop Call
					UEIPAdapter.Trace("Title Editor", "Close");
					break;
				case TitleEditorModes.Menu:
					// UEIP Adapter Stop Call
					UEIPAdapter.Trace("Menu Editor", "Close");					break;
				}
			}

			MemDebug.ShouldCollect(this, "TitleEditorModel", "View");
			MemDebug.ShouldCollect(_userControl, "TitleEditorModel", "Control");

			// SaveSettings must run before the control is released, because it reads the live
			// column and row sizes from _userControl. After that, bindings, the canvas, the
			// browser children and the DataContext are cleared, so the control drops its model
			// reference.
			if (_userControl != null) {
				SaveSettings();
				BindingOperations.ClearAllBindings(_userControl);
				_userControl.EditorCanvas.Shutdown();
				_userControl.BrowserGrid.Children.Clear();
				_userControl.DataContext = null;

				_userControl = null;
			}

			// Undo the subscription made in Initialize before dropping the library view.
			if (_mediaLibraryView != null) {
				_mediaLibraryView.ItemPlayStarting	-= OnMediaLibraryViewItemPlayStarting;
			}
			_mediaLibraryView = null;

			base.Shutdown();
		}

		private void AddTitlePlayer() {
			// Unlike the other child views, this one is added as nested before it is initialized.
			// Its UI fills InlayGrid, which the pan-zoom navigator previews, and a PanoInlay built
			// on the player's PlayerModel goes into PanoGrid.
			_baseCEView = ModelViewManager.GetView(_model.TitlePlayerModel, new MvViewHint(MvExpertLevel.Beginner));
			AddNestedView(_baseCEView);
			_baseCEView.Initialize(new MVCInfo());
			FrameworkElement pCEui	= _baseCEView.UIElement;
			_userControl.InlayGrid.Children.Add(pCEui);

			PanoInlay pPanel = new PanoInlay(_model.TitlePlayerModel.PlayerModel);
			_userControl.PanoGrid.Children.Add(pPanel.UIElement);
		}

		/// <summary>
		/// The control is built here, before any Model assignment, because the Model setter writes
		/// to its DataContext.
		/// </summary>
		public TitleEditorView(IModel model) {
			using (new GBMess (DebugUser.Perf.Misc.OpenEditor, "TitleEditorView: create TitleEditorViewControl()")) {
				_userControl = new TitleEditorViewControl(model);
			}
		}

		private void OnMediaLibraryViewItemPlayStarting(object sender, BrowserItemPlayEventArgs e) {
		}

		/// <summary>
		/// Each split is stored as the first pane's share of the total: 0.3 gives the browser 0.3*
		/// and the inlay 0.7*. A stored 0, which is also the default when nothing is saved, keeps
		/// the XAML layout silently. Any other value outside (0,1] is logged as an error and
		/// ignored.
		/// </summary>
		private void LoadSettings()
		{
			if (_userControl != null)
			{
				ISettings settings = PublicInterface.Get<ISettings>();

				if (settings != null)
				{
					System.Double browserWidth = settings.ReadSettingDouble("TitleEditorView", "BrowserWidth", 0);
					if (browserWidth > 0 && browserWidth <= 1)
					{
						_userControl.BrowserColumn.Width = new GridLength(browserWidth, GridUnitType.Star);
						_userControl.InlayColumn.Width = new GridLength(1 - browserWidth, GridUnitType.Star);
					}
					else
						if (browserWidth != 0)
						{
							string mess = "TitleEditorView Initialize() - INVALID browserWidth=" + browserWidth.ToString();
							ResDebug.wPrintf(RD.User, RD.Error, mess);
						}

					System.Double canvasHeight = settings.ReadSettingDouble("TitleEditorView", "CanvasHeight", 0);
					if (canvasHeight > 0 && canvasHeight <= 1)
					{
						_userControl.MainCanvasRow.Height = new GridLength(canvasHeight, GridUnitType.Star);
						_userControl.TimelineRow.Height = new GridLength(1 - canvasHeight, GridUnitType.Star);
					}
					else
						if (canvasHeight != 0)
						{
							string mess = "TitleEditorView Initialize() - INVALID canvasHeight=" + canvasHeight.ToString();
							ResDebug.wPrintf(RD.User, RD.Error, mess);
						}
				}
			}
		}

		private void SaveSettings()
		{
			if (_userControl != null)
			{
				ISettings settings = PublicInterface.Get<ISettings>();

				if (settings != null)
				{
					// Fractions come from the rendered sizes: a 300 px browser and a 700 px inlay
					// store 0.3. A zero total stores 1, and a fraction of 0 is not written, so the
					// earlier value stays.
					System.Double browserWidth   = _userControl.BrowserColumn.ActualWidth;
					System.Double inlayWidth     = _userControl.InlayColumn.ActualWidth;
					System.Double columnsWidth   = browserWidth + inlayWidth;
					System.Double browserPercent = columnsWidth <= 0 ? 1 : browserWidth / columnsWidth;
					if (browserPercent > 0 && browserPercent <= 1)
					{
						settings.WriteSettingDouble("TitleEditorView", "BrowserWidth", browserPercent);
					}

					// Rows are stored the same way, as the canvas row's share of canvas plus
					// timeline height.
					System.Double canvasHeight   = _userControl.MainCanvasRow.ActualHeight;
					System.Double timelineHeight = _userControl.TimelineRow.ActualHeight;
					System.Double rowsHeight     = canvasHeight + timelineHeight;
					System.Double canvasPercent  = rowsHeight <= 0 ? 1 : canvasHeight / rowsHeight;
					if (canvasPercent > 0 && canvasPercent <= 1)
					{
						settings.WriteSettingDouble("TitleEditorView", "CanvasHeight", canvasPercent);
					}
				}
			}
		}
	}
}
