using System;
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// View side of the library, notifying before a browser item starts to play.
	/// </summary>
	public interface IMediaLibraryView
	{
        event EventHandler<BrowserItemPlayEventArgs> ItemPlayStarting;

        /// <summary>
        /// New Project Button
        /// Leverage current code to add this button to the brower footer.
        /// > MediaLibraryModel Interface Update
        /// > MediaLibraryViewModel Updates
        /// > Library UserControl XAML visibility update
        /// > BraverenLibrary XAML type unchanged.
        /// Pass in true to show the button, false to hide.
        /// </summary>
        /// <param name="vis"></param>
        void SetNewProjectButtonVis(bool vis);
    }

    /// <summary>
    /// Placeholder thumbnails are set per asset type, either from an image or from an application
    /// resource key.
    /// </summary>
    public interface IMediaLibraryViewConfig : IPublicInterface
	{
		//Trimming and Proxies Module - Already present in MediaLibraryModelFactory
		void SetThumbnailPlaceholder(AssetTypeSet assetTypes, ImageSource imageSource);
		void SetThumbnailPlaceholderFromAppResources(AssetTypeSet assetTypes, string imageSourceResourceKey);
	}
}
