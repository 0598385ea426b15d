/*
 * Picks a DataTemplate for chapter-list items by looking up a resource named for the item's marker
 * type, resolved from the container element upward.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
	public class ChapterTrackItemTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate( object item, DependencyObject container )
		{
			FrameworkElement element = container as FrameworkElement;
			if ( element != null && item != null && item is IChapterListItem )
			{
				switch ( (item as IChapterListItem).ItemType )
				{
					case ChapterListItemType.kStartChapterMarker:
						return element.FindResource( "StartChapterMarkerDataTemplate" ) as DataTemplate;
					case ChapterListItemType.kEndChapterMarker:
						return element.FindResource( "EndChapterMarkerDataTemplate" ) as DataTemplate;
					// Any unlisted type shares the unlinked template. A non-element container or
					// non-chapter item yields null, and a missing resource key makes FindResource
					// throw.
					default:
					case ChapterListItemType.kUnLinkedChapterMarker:
						return element.FindResource( "UnlinkedChapterMarkerDataTemplate" ) as DataTemplate;
				}
			}

			return null;
		}
	}
}
