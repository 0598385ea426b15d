/*
 * Shows a media browser item as a row, with one field view per library column in a grid, sized to
 * the library's item display size. Column views are rebuilt when the library's column list differs
 * from the current views or raises a change. Each grid column's width is bound to its column
 * model's ColumnWidth. One shared ScaleTransform enlarges every field from a fixed base height of
 * 25. Selection, current and offline flags are joined into one string Tag on the border and on
 * every field view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Interaction logic for BrowserItemTextControl.xaml
	/// </summary>
	internal partial class BrowserItemTextControl : BrowserItemControlBase
	{
		public BrowserItemTextControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Returns the item height for the given icon size
		/// </summary>
		/// <param name="itemDisplaySize">The size of the icon</param>
		/// <returns>The height of the given item control</returns>
		public static double GetItemHeightForItemDisplaySize(double itemDisplaySize)
		{
			// The margin is added above and below, so 9 in total. For example, a display size of
			// 16 gives 16 + 9 = 25, which equals the base height and so a scale of 1.
			return itemDisplaySize + (_margin * 2);
		}
		#region IBrowserItemView Members

		protected override void InitFromItemModelOverride()
		{
			// Column views must exist before SetBorderState runs, because it tags each view in
			// _columnViews.
			OnLibraryModelChanged(this.ItemModel.LibraryModel);
			this.UpdateTextSize();
			this.SetBorderState();
		}
		#endregion

		#region implementation
		

		protected override void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.UpdateTextSize();
			base.OnLoaded(sender, e);
		}

		protected override void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Assigning a plain 1 replaces any offline opacity resource reference that
			// SetBorderState set.
			this.itemBorder.Opacity = 1;
			this.itemBorder.BorderBrush = null;
			base.OnUnloaded(sender, e);
		}

		protected override DragFeedbackControl CreateCustomFeedbackControl(ref Point? offset)
		{
			DbRecord record = this.ItemModel.Record;
			if (record == null)
				return null;

			TextBlock textBlock = new TextBlock();
			textBlock.Text = record.DisplayName;
			textBlock.HorizontalAlignment = HorizontalAlignment.Center;
			textBlock.VerticalAlignment = VerticalAlignment.Center;
			textBlock.TextAlignment = TextAlignment.Center;
			textBlock.Style = this.FindResource("Skin02_BrowserTextItemTextBlockStyle") as Style;
			// Measuring with unbounded space makes DesiredSize hold the full text width. A text 80
			// wide gives an x offset of 40, which centres it; y is fixed at -10.
			textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

			offset = new Point(0.5 * textBlock.DesiredSize.Width, -10);
			return new DragFeedbackControl(textBlock);
		}


		void CreateFieldViews(IMediaLibraryModel libraryModel)
		{
			if (libraryModel == null)
				return;

			// The list and the grid children are cleared together so view indices and grid columns
			// stay aligned.
			_columnViews.Clear();
			this.itemGrid.Children.Clear();
			if (libraryModel.Columns == null)
				return;
			GridColumnHelper.SyncHeaderGridColumnCount(itemGrid, libraryModel.Columns.Count);

			// Each grid column is indexed into Columns by position, so the grid must not have more
			// column definitions than the library has columns.
			for (int colIdx = 0; colIdx < this.itemGrid.ColumnDefinitions.Count; colIdx++)
			{
				ColumnDefinition col = this.itemGrid.ColumnDefinitions[colIdx];
				col.SetBinding(
					ColumnDefinition.WidthProperty,
					new System.Windows.Data.Binding("ColumnWidth") { Source = libraryModel.Columns[colIdx] });
			}

			int colNum = 0;
			foreach (IBrowserColumnModel columnModel in libraryModel.Columns)
			{
				IBrowserColumnFieldView columnView = ModelViewManager.GetView(columnModel) as IBrowserColumnFieldView;
				_columnViews.Add(columnView);
				Grid.SetColumn(columnView.UIElement, colNum);
				this.itemGrid.Children.Add(columnView.UIElement);
				// All field views share one transform, so UpdateTextSize rescales every field by
				// changing it once.
				columnView.UIElement.LayoutTransform = _layoutTransform;
				columnView.UIElement.Height = _initialControlHeight;
				columnView.UIElement.Margin = new Thickness(2, 0, 2, 0);
				colNum++;
			}
		}

		/// <summary>
		/// Views are compared to the models by reference and by position. The same columns in a
		/// different order count as changed. A null library reports no change, and null columns
		/// count as a change only if views still exist.
		/// </summary>
		bool HaveColumnsChanged(IMediaLibraryModel libraryModel)
		{
			if (libraryModel == null)
				return false;
			if (libraryModel.Columns == null)
				return _columnViews.Count > 0;
			if (libraryModel.Columns.Count != _columnViews.Count)
				return true;

			int index = 0;
			foreach (IBrowserColumnModel columnModel in libraryModel.Columns)
			{
				if (_columnViews[index].Model != columnModel)
					return true;
				++index;
			}
			return false;
		}

		void UpdateTextSize()
		{
			if (this.ItemModel == null)
				return;

			this.itemGrid.Height = GetItemHeightForItemDisplaySize(this.ItemModel.LibraryModel.ItemDisplaySize);
			// For example, ItemDisplaySize 41 gives a height of 41 + 9 = 50 and a scale of 50 / 25
			// = 2.
			double scale = this.itemGrid.Height / _initialControlHeight;
			_layoutTransform.ScaleX = scale;
			_layoutTransform.ScaleY = scale;
		}

		protected override void UpdateUiFromItemModel(bool forceReload)
		{
			// Without a record, the fields keep their previous content and the border state is not
			// refreshed.
			if (this.ItemModel.Record == null)
				return;

			foreach (IBrowserColumnFieldView fieldView in _columnViews)
				fieldView.UpdateContent(this.ItemModel);

			this.SetBorderState();
		}

		protected override void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnLibraryModelPropertyChanged(sender, e);

			// Size changes are applied only while the library displays items as a file list.
			if (this.ItemModel == null || this.ItemModel.LibraryModel.ItemDisplay != ItemDisplayStyle.FileList)
				return;

			if (e.PropertyName == "ItemDisplaySize")
			{
				this.UpdateTextSize();
			}
		}

		void OnLibraryModelChanged(IMediaLibraryModel model)
		{
			if (HaveColumnsChanged(model))
				CreateFieldViews(model);
		}

		protected override void ChangeCaption()
		{
			foreach (ColumnEditTextFieldView fieldView in _columnViews.OfType<ColumnEditTextFieldView>())
			{
				if (fieldView.Model is NameColumnModel)
					fieldView.GoToEditMode();
			}
		}

		void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			foreach (ColumnEditTextFieldView fieldView in _columnViews.OfType<ColumnEditTextFieldView>()) {
				if (fieldView.Model is NameColumnModel) {
					fieldView.ExitEditMode();
				}
			}
		}
		#endregion // implementation

		#region overriden methods
		protected override void OnLibraryModelColumnsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Unlike InitFromItemModelOverride, a column collection change always rebuilds the
			// views, without comparing them first.
			CreateFieldViews(ItemModel.LibraryModel);
			InvalidateContent();
		}

		protected override void OnItemSelectionStateChanged()
		{
			base.OnItemSelectionStateChanged();
			this.UpdateUiFromItemModel(false);
		}

		protected override void OnItemCurrentStateChanged(bool isCurrentChanged, bool isActiveChanged)
		{
			base.OnItemCurrentStateChanged(isCurrentChanged, isActiveChanged);
			this.UpdateUiFromItemModel(false);
		}
		#endregion // overriden methods


		void SetBorderState()
		{
			// The parts are joined in a fixed order. Selected, current and offline gives
			// "SelectedCurrentOffline"; with no flag set, the tag stays empty.
			string state = "";
			if (this.ItemModel.IsSelected)
				state = "Selected";
			if (this.ItemModel.IsCurrent)
				state += "Current";
			if (this.ItemModel.IsOffline)
			{
				state += "Offline";
				// A resource reference lets the opacity follow the skin resource. The else
				// branch's literal 1 replaces that reference.
				this.itemBorder.SetResourceReference(UIElement.OpacityProperty, "Skin02_Browser_OfflineItemOpacity");
			}
			else
				this.itemBorder.Opacity = 1;

			this.itemBorder.Tag = state;	// Use as style selector
			foreach (IBrowserColumnFieldView cv in _columnViews)
				cv.UIElement.Tag = state;	// Use as style selector
		}

		#region public interface
		public override void PreviewItem(bool inPlacePlay, bool fullScreen)
		{
			// The item becomes the only selection even when one of the early returns below is
			// taken.
			this.ItemModel.LibraryModel.SingleSelect(this.ItemModel.RecordId);
			if (!ItemModel.LibraryModel.IsPurchaseMusicHttpWebConnection(this.ItemModel.RecordId))
			{
				return;
			}
			BrowserItemPlayMode mode = GetPlayModeForItem(this.ItemModel, false);
			// Play-in-source items open no player window here.
			if (mode == BrowserItemPlayMode.PlayInSource)
				return;

			OpenPlayerWindowWithItem(this.ItemModel, mode, fullScreen);
		}

		#endregion // public interface

		/// <summary>
		/// Scale is set by UpdateTextSize and applied as the layout transform of every column view.
		/// </summary>
		ScaleTransform _layoutTransform = new ScaleTransform();
		List<IBrowserColumnFieldView> _columnViews = new List<IBrowserColumnFieldView>();

		static readonly double _margin = 4.5;
		/// <summary>
		/// This is the height that each field view is set to before scaling, and the divisor used
		/// to work out the scale.
		/// </summary>
		static readonly double _initialControlHeight = 25;

	}
}
