using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Relinking missing media runs through this model; the dialog itself is shown by handlers of
	/// RelinkMissingMedia.
	/// </summary>
	public interface IMissingMediaModel : IPublicInterface
	{
		/// <summary>
		/// Attempt to relink all missing media. This will open the MissingMedia dialog.
		/// </summary>
        /// <param name="objects"></param>
		void RelinkMedia(IEnumerable<IDbObject> objects);
		
		/// <summary>
		/// Fired when asset relink should be handled.
		/// </summary>
		event RelinkMissingMediaEventHandler RelinkMissingMedia;

		/// <summary>
		/// determine whether the missing media modal dialog should be shown
		/// Check to have we should show once.
		/// </summary>
		bool ShowRelinkNotification();

		/// <summary>
		/// Used to determine if media is missing while loading the .emx
		/// </summary>
		/// <param name="usedMediaContainer"></param>
		void CheckDocumentMissingObjectsMessage(IMediaContainer usedMediaContainer);
	}
}
