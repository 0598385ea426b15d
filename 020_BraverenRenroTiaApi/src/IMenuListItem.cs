using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Defines the behavior for a Menu Item displayed in the Multi Menu Editor side panel.  
	/// </summary>
	public interface IMenuListItem
	{
		/// <summary>
		/// Removes the menu this item stands for from the project.
		/// </summary>
		System.Windows.Input.ICommand DeleteMenuCommand { get; }

        /// <summary>
		/// Reference to the cRendererMenu class that this item represents.
		/// </summary>
		ID PageRendererID { get; set; }

		/// <summary>
		/// The order of this menu compared with all others in the project
		/// </summary>
		uint Index { get; set; }

		/// <summary>
		/// The name of this menu.  Editable by the user and displayed to the menu's selector.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Object id of the IMenu this object represents.
		/// </summary>
		ID ObjectId { get; set; }

		/// <summary>
		/// Thumbnail representing this menu. 
		/// </summary>
        IImageSource MenuThumbnail { get; set; }

		/// <summary>
		/// Color of this menu in the Canvas/Motion path editors and remote device menu.
		/// </summary>
        SolidColorBrush Color { get; set; }


        /// <summary>
        /// Whether each page thumbnail shows a red "No Access" icon over its thumbnail. Used
        /// for random/shuffle menus that haven't synched their swap targets yet.
        /// </summary>
        bool IsReachable { get; set; }
		/// <summary>
		/// Selection and button-target state are set from outside to drive how the side panel draws
		/// the item.
		/// </summary>
		bool IsSelected { get; set; }
		bool IsButtonTarget { get; set; }

		/// <summary>
		/// One state for the next button and one for the previous button.
		/// </summary>
		eNextPreviousButtonState NextButtonState { get; set; }
		eNextPreviousButtonState PreviousButtonState { get; set; }

		// This flag is used in Mojo for the Scene view to dim-out menus that don't include what we want you to see
		bool IsPartOfSceneSelection { get; set; }

		/// <summary>
        /// The auto putton's mode to show the auto button active(blue) or not
        /// </summary>
        bool IsAutoMode { get; set; }

		/// <summary>
        /// Indicates if the menu is loading, that is it's not still loaded and the thumbnail is being displayed
        /// </summary>
        bool IsLoading { get; set; }
        /// <summary>
        /// Set while a menu already loaded is loading again, unlike IsLoading for the first load.
        /// </summary>
        bool IsReloading { get; set; }
        void UpdateGroupLinkVisible();
	}
}
