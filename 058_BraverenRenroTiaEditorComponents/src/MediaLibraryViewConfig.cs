using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Implementation of a public interface class that is used to setup the view configuration for
	/// the browser and library.
	/// 
	/// The class inherits the Braveren.RenroTia.Api.IMediaLibraryViewConfig interface class, which defines methods and a 
	/// static member for accessing an instance of the class. The only view setting that can be changed 
	/// using the interface is the thumbnail placeholder image used for different asset types. See the 
	/// individual methods for more information on the settable properties.
	/// </summary>
	public class MediaLibraryViewConfig : IMediaLibraryViewConfig
	{
		private static MediaLibraryViewConfig _instance = null;
		private Dictionary<UInt32, ImageSource> _assetTypePlaceholders = new Dictionary<UInt32, ImageSource>();
		private ImageSource _defaultPlaceholder;

		#region Constructors

		/// <summary>
		/// Reached through Instance. This needs Application.Current with the skin resources loaded,
		/// because FindResource throws for a missing key. Dictionary.Add throws if two type names
		/// resolve to the same id.
		/// </summary>
		internal MediaLibraryViewConfig()
		{
			// Set default placeholders
			_defaultPlaceholder = Application.Current.FindResource("Skin02_LibThumbUndefined_Image") as ImageSource;
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Picture"), "Skin02_LibThumbImage_Image");
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Video"), "Skin02_LibThumbVideo_Image");
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Audio"), "Skin02_LibThumbMusic_Image");
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Transition"), "Skin02_LibThumbTransitions_Image");
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Filter"), "Skin02_LibThumbEffects_Image");
			// Overlays reuse the picture placeholder.
			AddPlaceholderFromResource(AssetDbHelper.GetTypeId("Overlays"), "Skin02_LibThumbImage_Image");
		}
		
		#endregion Constructors

		#region IMediaLibraryViewConfig Members
		#region Properties
		/// <summary>
		/// Provides the implementation of the Description property inherited from interface IPublicInterface.
		/// </summary>
		public String Description 
		{ 
			get { return "Media Library Configuration"; }
		}
		#endregion Properties

		#region Public Methods
		/// <summary>
		/// Sets the thumbnail placeholder image to be shown when no thumbnail is available for assets of
		/// of the set of asset types. 
		/// </summary>
		/// <param name="assetTypes">The set of asset types (ID:s) to apply the image to</param>
		/// <param name="imageSource">An image source (WPF ImageSource object) which must have been initialized somewhere before this call</param>
		/// <remarks>
		/// Note that this method is intended to be called during the application (test) startup phase. The session 
		/// statics are typically initialized and ready for use during the startup complete phase. Therefore, it is
		/// recommended to implement the logic for setting up the view settings in the Startup() startup phase method.
		/// </remarks>
		public void SetThumbnailPlaceholder(AssetTypeSet assetTypes, ImageSource imageSource)
		{
			// The indexer overwrites the defaults and earlier settings, so the last call for a
			// type wins.
			foreach (UInt32 assetTypeId in assetTypes)
			{
				_assetTypePlaceholders[assetTypeId] = imageSource;
			}
		}

		/// <summary>
		/// Sets the thumbnail placeholder image to be shown when no thumbnail is available for assets of
		/// of the set of asset types using an image source resource key. 
		/// </summary>
		/// <param name="assetTypes">The set of asset types (ID:s) to apply the image to</param>
		/// <param name="imageSourceResourceKey">
		/// A resource key (a string value) to be used for getting the image source from the application resources 
		/// (see method implementation)
		/// </param>
		public void SetThumbnailPlaceholderFromAppResources(AssetTypeSet assetTypes, String imageSourceResourceKey)
		{
			// A missing key makes FindResource throw. The null check only skips resources that
			// exist but are not an ImageSource.
			ImageSource imgSrc = Application.Current.FindResource(imageSourceResourceKey) as ImageSource;
			if (imgSrc != null)
				SetThumbnailPlaceholder(assetTypes, imgSrc);
		}
		#endregion Public Methods
		#endregion IMediaLibraryViewConfig Members

		#region Public Fields
		/// <summary>
		/// Public static member for accessing the single instance of the class (singleton).
		/// </summary>
		public static MediaLibraryViewConfig Instance
		{
			// Created on first access. Construction reads application resources, so the first
			// access must come after the skin is loaded.
			get { return _instance ?? (_instance = new MediaLibraryViewConfig());  }
		}
		#endregion Public Fields

		#region Internal Methods
		private void AddPlaceholderFromResource(UInt32 assetType, String resource)
		{
			_assetTypePlaceholders.Add(assetType, Application.Current.FindResource(resource) as ImageSource);
		}

		/// <summary>
		/// Types with no entry fall back to the undefined placeholder. A type explicitly set to
		/// null returns null, not the default.
		/// </summary>
		internal ImageSource GetThumbnailPlaceholder(UInt32 assetType)
		{
			ImageSource img = null;
			if (_assetTypePlaceholders.TryGetValue(assetType, out img))
				return img;

			return _defaultPlaceholder;
		}

		/// <summary>
		/// Music flags override the per-type table and are looked up on every call. If both flags
		/// are set, the triple-scoop image wins.
		/// </summary>
		public ImageSource GetThumbnailPlaceholder( UInt32 assetType, DbRecordStatusFlags statusFlag) {
			if ((statusFlag & DbRecordStatusFlags.MusicFlag_IsTripleScoop) != 0) {
				return Application.Current.FindResource("Skin02_LibThumbTripleScoopMusic_Image") as ImageSource;
			}
			if ((statusFlag & DbRecordStatusFlags.IsMuserk) != 0) {
				return Application.Current.FindResource("Skin02_LibThumbMuserkMusic_Image") as ImageSource;
			}
			return GetThumbnailPlaceholder(assetType);
		}
		#endregion Internal Methods
	}
}
