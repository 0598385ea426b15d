/*
 * Property and data names that BaseSelectionControl picks between for the audio and video item
 * lists.
 */
namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
	public class TransferingMetadata
	{
		public static string AudioItemsListDataName = "AudioItemList";
		public static string VideoItemsListDataName = "VideoItemList";
		public static string AudioItemsListPropertyName = "AudioList";
		public static string VideoItemsListPropertyName = "VideoList";
	}
}
