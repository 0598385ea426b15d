/*
 * Base for WPF controls that show media items in a virtualizing tile panel and let a selection
 * adorner pick them by index. The IsAudioContainer flag makes every model accessor read either the
 * audio or the video members of the SmartModel data context. InitSelectionLogic must run after
 * DataContext is set: it creates the adorner and subscribes to model changes, and a change to the
 * matching list property reassigns Clips, which rebuilds the panel items. The adorner calls back
 * through the ISelectionInfo methods, which turn ranges, rectangles, hit elements and key moves
 * into item indices. Selection changes scroll the last selected item into view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Linq;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
	public abstract class BaseSelectionControl : UserControl, ISelectionInfo<FrameworkElement, uint>
	{
		#region Dependency Properties


		public static readonly DependencyProperty IsAudioContainerProperty =
			DependencyProperty.Register("IsAudioContainer", typeof(bool), typeof(BaseSelectionControl), new FrameworkPropertyMetadata(false));

		public bool IsAudioContainer
		{
			get { return (bool)GetValue(IsAudioContainerProperty); }
			set { SetValue(IsAudioContainerProperty, value); }
		}


		/// <summary>
		/// The default list is one instance held in the metadata and shared by every control that
		/// never sets Clips. Any change to the value runs ClipsPropertyChanged, which rebuilds the
		/// panel items.
		/// </summary>
		public static readonly DependencyProperty ClipsProperty =
			DependencyProperty.Register("Clips", typeof(IList<MediaItem>), typeof(BaseSelectionControl), 
                new FrameworkPropertyMetadata(new List<MediaItem>(), new PropertyChangedCallback(ClipsPropertyChanged)));

		public IList<MediaItem> Clips
		{
			get { return (IList<MediaItem>)GetValue(ClipsProperty); }
			set
			{
				// The list is compared element by element, so assigning a list with the same items
				// in the same order skips SetValue and leaves the panel untouched. Bindings and
				// SetValue calls bypass this check.
				if (!Clips.SequenceEqual(value))
				{
					SetValue(ClipsProperty, value);
				}
			}
		}

        private static void ClipsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BaseSelectionControl;
			if (control == null)
				return;

             // Each change gives the panel a new collection built from the new list rather than
             // changing the old one.
             control.Panel.Items = control.GetConvertedItems(control.Clips);
        }

		public static readonly DependencyProperty ScrollingFieldsProperty =
			DependencyProperty.Register("ScrollingFields", typeof(double), typeof(BaseSelectionControl),
				new FrameworkPropertyMetadata(0.05));

		public double ScrollingFields
		{
			get { return (double)GetValue(ScrollingFieldsProperty); }
			set { SetValue(ScrollingFieldsProperty, value); }
		}

		/// <summary>
		/// Derived controls supply the panel and scroll viewer, which every range, hit-test,
		/// navigation and scrolling method below uses.
		/// </summary>
		protected abstract VirtualizingTilePanel Panel { get; }
		protected abstract SoftScrollViewer ScrollViwer { get; }


		public static readonly DependencyProperty IsLassoEnabledProperty =
			DependencyProperty.Register("IsLassoEnabled", typeof(bool), typeof(BaseSelectionControl), new PropertyMetadata(true, OnIsLassoEnabledChanged));
		public bool IsLassoEnabled
		{
			get { return (bool)GetValue(IsLassoEnabledProperty); }
			set { SetValue(IsLassoEnabledProperty, value); }
		}

		/// <summary>
		/// The value is forwarded only once the adorner exists. Before that, InitSelectionLogic
		/// copies the current value when it creates the adorner. OnSelectOnMouseUpChanged follows
		/// the same pattern.
		/// </summary>
		static void OnIsLassoEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var itr = d as BaseSelectionControl;
			if (itr != null && itr._selectionAdorner != null)
				itr._selectionAdorner.IsLassoEnabled = itr.IsLassoEnabled;
		}

		public static readonly DependencyProperty SelectOnMouseUpProperty =
				DependencyProperty.Register("SelectOnMouseUp", typeof(bool), typeof(BaseSelectionControl), new PropertyMetadata(true, OnSelectOnMouseUpChanged));
		public bool SelectOnMouseUp
		{
			get { return (bool)GetValue(SelectOnMouseUpProperty); }
			set { SetValue(SelectOnMouseUpProperty, value); }
		}

		static void OnSelectOnMouseUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var itr = d as BaseSelectionControl;
			if (itr != null && itr._selectionAdorner != null)
				itr._selectionAdorner.SelectOnMouseUp = itr.SelectOnMouseUp;
		}


		#endregion

		#region Properties

		/// <summary>
		/// This is null when there is no data context or it is not a SmartModel. The accessors
		/// below read members from it directly.
		/// </summary>
		protected SmartModel SmartModel
		{
			get
			{
				if (DataContext != null)
					return DataContext as SmartModel;
				return null;
			}
		}

		protected SelectionModel<UInt32> SelectionModel
		{
			get
			{
				// adorner needs the selection model from the view-model
				if (IsAudioContainer)
				{
					return SmartModel.SelectionAudioModel;
				}
				else
				{
					return SmartModel.SelectionVideoModel;
				}
			}
		}

		protected List<MediaItem> ItemsList
		{
			get
			{
				if (IsAudioContainer)
				{
					return SmartModel.AudioList;
				}
				else
				{
					return SmartModel.VideoList;
				}
			}
		}


		protected IList<UInt32> SelectedItemsList
		{
			get
			{
				if (IsAudioContainer)
				{
					return SmartModel.SelectedAudioItems;
				}
				else
				{
					return SmartModel.SelectedVideoItems;
				}
			}
		}


		protected String ItemsListPropertyName
		{
			get
			{
				if (IsAudioContainer)
				{
					return TransferingMetadata.AudioItemsListPropertyName;
				}
				else
				{
					return TransferingMetadata.VideoItemsListPropertyName;
				}
			}
		}

		protected String ItemsListDataName
		{
			get
			{
				if (IsAudioContainer)
				{
					return TransferingMetadata.AudioItemsListDataName;
				}
				else
				{
					return TransferingMetadata.VideoItemsListDataName;
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// The cast requires the model's SelectedItems to implement INotifyPropertyChanged,
		/// otherwise it throws InvalidCastException. The adorner is built only when none exists,
		/// with this control as its ISelectionInfo.
		/// </summary>
		public virtual void InitSelectionLogic()
		{
			// Common logic for initialization after the ViewModel is set.
			// Selection-related logic, selection adorner etc.
			if (SelectionModel != null)
			{
				((INotifyPropertyChanged)SelectionModel.SelectedItems).PropertyChanged += OnSelectionModelPropertyChanged;
				if (_selectionAdorner == null)
				{
					_selectionAdorner = new SelectionAdorner<FrameworkElement, UInt32>(ScrollViwer, this, SelectionModel);
					_selectionAdorner.ModifySelectionModel = true;
					_selectionAdorner.IsLassoEnabled = IsLassoEnabled;
					// FindResource throws if a skin key cannot be found from this control's
					// position in the tree.
					_selectionAdorner.LassoBorderBrush = FindResource("SkinLassoBorderBrush") as Brush;
					_selectionAdorner.LassoBorderThickness = 1.5;
					_selectionAdorner.LassoFillBrush = FindResource("SkinLassoFillBrush") as Brush;
					_selectionAdorner.SelectOnPreviewMouseDown = false;
					_selectionAdorner.SelectOnMouseUp = SelectOnMouseUp;
				}
			}

			SmartModel.PropertyChanged += SmartModel_PropertyChanged;
		}

		/// <summary>
		/// Undoes InitSelectionLogic. The selection handler is removed only when an adorner exists,
		/// and it is removed after the adorner is detached.
		/// </summary>
		public virtual void DeinitSelectionLogic()
		{
			SmartModel.PropertyChanged -= SmartModel_PropertyChanged;

			if (_selectionAdorner != null)
			{
				_selectionAdorner.Detach();
				_selectionAdorner = null;
				((INotifyPropertyChanged)SelectionModel.SelectedItems).PropertyChanged -= OnSelectionModelPropertyChanged;
			}
		}
		protected SelectionAdorner<FrameworkElement, UInt32> _selectionAdorner = null;
		#region ISelectionInfo<FrameworkElement,uint> Members

		/// <summary>
		/// The elements are ignored and only indices count. For example, begin 7, end 3 and five
		/// panel items give first 3, last min(7, 4) = 4, and the result [3, 4]. An empty list comes
		/// back when there are no items or the lower index is past the end.
		/// </summary>
		public IEnumerable<UInt32> GetItemsInRange(FrameworkElement beginElement, uint beginItem, FrameworkElement endElement, uint endItem)
		{
			List<uint> itemsInRange = new List<uint>();

			// if we have no items, exit
			if (Panel == null
				|| Panel.Items == null
				|| Panel.Items.Count == 0)
			{
				return itemsInRange;
			}

			// find out max index
			UInt32 maxIndex = (uint)Panel.Items.Count - 1;

			// from now on, just use item index
			UInt32 firstIndex = Math.Min(beginItem, endItem);
			// if it is beyond the maximum index
			if (firstIndex > maxIndex)
			{
				return itemsInRange;
			}

			UInt32 lastIndex = Math.Max(beginItem, endItem);
			// last index is already limited to the number of items
			if (lastIndex > maxIndex)
			{
				lastIndex = maxIndex;
			}

			for (UInt32 index = firstIndex; index <= lastIndex; ++index)
			{
				itemsInRange.Add(index);
			}

			return itemsInRange;
		}

		public IEnumerable<UInt32> GetAllItems()
		{
			return null;
		}

		/// <summary>
		/// The rectangle arrives in this control's coordinates. Only its top-left corner is
		/// translated into panel coordinates and its size is kept. Each returned object is cast to
		/// MediaItem by the foreach, and a different type throws InvalidCastException. The result
		/// holds each item's Index.
		/// </summary>
		public IEnumerable<UInt32> GetItemsInRect(Rect rect)
		{
			List<UInt32> result = new List<UInt32>();

			// ask for items
			Point newTopLeft = TranslatePoint(rect.TopLeft, Panel);
			Rect newRect = new Rect(newTopLeft.X, newTopLeft.Y, rect.Width, rect.Height);
			IEnumerable<object> items = Panel.GetItemsInRect(newRect);

			// convert to result type
			foreach (MediaItem model in items)
			{
				result.Add(model.Index);
			}

			return result;
		}

		/// <summary>
		/// Returns null when the hit element's DataContext is not a MediaItem, otherwise a
		/// single-element array holding its index.
		/// </summary>
		public IEnumerable<UInt32> GetSelectableItems(FrameworkElement testElement, HitTestParameters adornedParam, HitTestParameters hitParam)
		{
			MediaItem model = testElement.DataContext as MediaItem;

			if (model == null)
			{
				// we haven't found item
				return null;
			}

			// return item index
			return new UInt32[] { model.Index };
		}

		/// <summary>
		/// The target element is always the origin element, and only the index moves.
		/// </summary>
		public void Navigate(FrameworkElement originElement, uint originItem, SelectionAdornerNavigationPoint nav, Object param, out FrameworkElement targetControl, out uint item)
		{
			targetControl = originElement;
			UInt32 targetItem = originItem;

			switch (nav)
			{
				case SelectionAdornerNavigationPoint.Left:
					// Left and Right step by one and stop at 0 and at the last clip.
					if (targetItem > 0)
						--targetItem;
					break;

				case SelectionAdornerNavigationPoint.Right:
					if (targetItem < (Clips.Count - 1))
						++targetItem;
					break;

				case SelectionAdornerNavigationPoint.Up:
					// Up moves back one row. With 4 tiles per row, item 6 goes to 2, and item 2
					// gives -2, which is clamped to 0.
					int channelPerPage = Panel.CalculateChildrenPerRow(Panel.RenderSize.Width);
					int prevLineItem = (int)targetItem - channelPerPage;
					if (prevLineItem >= 0)
					{
						targetItem = (uint)prevLineItem;
					}
					else
					{
						targetItem = 0;
					}
					break;

				case SelectionAdornerNavigationPoint.Down:
					{
						int nextPageItem = Panel.CalculateChildrenPerRow(Panel.RenderSize.Width);
						// Down moves forward one row and is clamped to the last clip. With 4 per
						// row and 9 clips, item 6 gives 10, which becomes 8.
						int nextLineItem = (int)targetItem + nextPageItem;
						if (nextLineItem > Clips.Count - 1)
						{
							targetItem = (uint)(Clips.Count - 1);
						}
						else
						{
							targetItem = (uint)nextLineItem;
						}
					}
					break;

				case SelectionAdornerNavigationPoint.Home:
					targetItem = 0;
					break;

				case SelectionAdornerNavigationPoint.End:
					// End uses the panel's padded item count, not Clips.Count.
					if (Panel.GetPaddedItemsCount() > 0)
					{
						targetItem = (uint)Panel.GetPaddedItemsCount() - 1;
					}
					else
					{
						targetItem = 0;
					}
					break;

				// PageUp and PageDown, like any other value, return the origin index unchanged.
				case SelectionAdornerNavigationPoint.PageUp:
					// currently not supported
					break;

				case SelectionAdornerNavigationPoint.PageDown:
					// currently not supported
					break;

				default:
					break;
			}

			item = targetItem;
		}
		#endregion

		#endregion

		#region Helper methods

		/// <summary>
		/// Gives the panel an empty, non-null item collection before any Clips value arrives.
		/// </summary>
		protected void Init()
		{
			IList<MediaItem> items = new List<MediaItem>();

			Panel.Items = GetConvertedItems(items);
		}

		BraverenObservableCollection<object> GetConvertedItems(IList<MediaItem> items)
		{
			return new BraverenObservableCollection<object>(items.Select(clipItemModel => clipItemModel));
		}



		/// <summary>
		/// Only the list property for this control's media type counts, with names from
		/// TransferingMetadata. The old count is taken before Clips is replaced so that growth can
		/// be detected. A list that shrinks or keeps its size keeps the current selection.
		/// </summary>
		private void SmartModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == ItemsListPropertyName)
			{
				int oldVideoListCount = Clips.Count;

				Clips = ItemsList;

                // Ensure the selection is lost when the list grows
                if (ItemsList.Count > oldVideoListCount)
				{
					SelectedItemsList.Clear();
				}
			}
		}

		#endregion

		#region Scroll To Selection

		/// <summary>
		/// Scrolls vertically so that the last index in the selected list is visible. Nothing
		/// happens when that index is outside the panel's items or there is nothing to scroll.
		/// </summary>
		private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (SelectedItemsList == null || SelectedItemsList.Count == 0)
				return;

			int LastSelectedIndex = Convert.ToInt32(SelectedItemsList[SelectedItemsList.Count - 1]);

			// Exit if the panel coresponding to current control contains no items
			// or if the index of the last selected item is out of bounds
			if (Panel.Items == null ||
				Panel.Items.Count == 0 ||
				LastSelectedIndex < 0 ||
				LastSelectedIndex > Panel.Items.Count - 1 ||
				ScrollViwer.ScrollableHeight <= 0)
			{
				return;
			}

			// Determine the realm in the virtualized panel of the last selected item
			Rect realm = Panel.GetItemRealm(Panel.Items[LastSelectedIndex]);

			// Define the bounds of the viewer
			double realUpperLimit = ScrollViwer.VerticalOffset;
			double realLowerLimit = realUpperLimit + ScrollViwer.ViewportHeight;

			// Define the margin from the top and bottom of the viewer
			double upperLimitDisplacement = 0;
			// Both margins are zero, so the realm's edges are compared directly with the viewport
			// edges.
			double lowerLimitDisplacement = 0;
            
			// If the visible viewport is smaller than the realm of the element
			if ((realLowerLimit - realUpperLimit) < realm.Height)
			{
				ScrollViwer.ScrollToVerticalOffsetHard(0);
			}
			else
			{
				// Test if the top limit of the realm is outside the extreme top area of the viewer
				if ((realm.Top + lowerLimitDisplacement) < realUpperLimit)
				{
					ScrollViwer.ScrollToVerticalOffsetHard(realm.Top - upperLimitDisplacement);
				}
				else
				{
					// Test if the bottom limit of the realm is outside the extreme bottom area of the viewer
					if ((realm.Bottom - lowerLimitDisplacement) > realLowerLimit)
					{
						ScrollViwer.ScrollToVerticalOffsetHard(realUpperLimit + realm.Bottom - realLowerLimit + upperLimitDisplacement);
					}
				}
			}
		}

		#endregion

	}
}
