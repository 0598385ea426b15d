/*
 * Answers the range and keyboard-navigation queries that a selection adorner makes over a list of
 * tags, using the order of the editor model's Tags collection. Range selection is inclusive and
 * works whichever end comes first, and navigation moves by predicted focus up or down.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	///  ISelectionInfo for the tag editing media browser
	/// </summary>
	class TagEditorListSelectionInfo : 
		ISelectionInfo<TagListItem, Tag>
	{
		private TagEditorModel _tagEditorModel;

		public TagEditorListSelectionInfo(TagEditorModel model)
		{
			_tagEditorModel = model;
		}

		/// <summary>
		/// The first pass finds which endpoint comes first in Tags and swaps them so beginItem is
		/// the earlier one; the second pass collects items inclusively. For Tags [a,b,c,d], begin d
		/// and end b give [b,c,d]. A beginItem not in Tags yields an empty list, and an endItem not
		/// found after it runs to the end of the list.
		/// </summary>
		public IEnumerable<Tag>
		GetItemsInRange(TagListItem beginElement,
			Tag beginItem, TagListItem endElement, Tag endItem)
		{

			bool reversed = false;
			foreach (Tag tag in _tagEditorModel.Tags)
			{
				if (tag == beginItem)
				{
					break;
				}
				else if (tag == endItem)
				{
					reversed = true;
					break;
				}
			}

			if (reversed)
			{
				Tag tmp = endItem;
				endItem = beginItem;
				beginItem = tmp;
			}

			List<Tag> matchingItems = new List<Tag>();
			bool foundBeginning = false;
			foreach (Tag item in _tagEditorModel.Tags)
			{
				if (!foundBeginning && item == beginItem)
				{
					foundBeginning = true;
				}

				if (foundBeginning)
				{
					matchingItems.Add(item);

					if (item == endItem)
					{
						break;
					}
				}
			}

			return matchingItems;
		}

		public IEnumerable<Tag> GetAllItems()
		{
			return null;
		}

		public IEnumerable<Tag> GetItemsInRect(Rect rect)
		{
			return null;
		}

		public IEnumerable<Tag> GetSelectableItems(
							TagListItem testElement,
							HitTestParameters adornedParam,
							HitTestParameters hitParam)
		{
			// Hit-testing selects only the tag bound to the tested element.
			return new Tag[] { testElement.DataContext as Tag };
		}

		/// <summary>
		/// VisualAfter and VisualBefore move focus down or up. When no TagListItem lies in that
		/// direction, or for any other navigation point, the origin element and item are returned
		/// unchanged.
		/// </summary>
		public void Navigate(TagListItem originElement, Tag originItem,
			SelectionAdornerNavigationPoint nav, object param,
			out TagListItem visual, out Tag item)
		{
			DependencyObject element = null;
			if (nav == SelectionAdornerNavigationPoint.VisualAfter)
			{
				element = originElement.PredictFocus(
					FocusNavigationDirection.Down);
			}
			else if (nav == SelectionAdornerNavigationPoint.VisualBefore)
			{
				element = originElement.PredictFocus(
					FocusNavigationDirection.Up);
			}

			TagListItem nextListItem = element as TagListItem;
			if (nextListItem != null)
			{
				visual = nextListItem;
				item = nextListItem.DataContext as Tag;
			}
			else
			{
				visual = originElement;
				item = originItem;
			}
		}
	}
}
