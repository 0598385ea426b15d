using System;

using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Gives the image source of a record's media, found by the record's guid, or for a clip inside
	/// a record by the parent's guid and the clip's sub id path.
	/// </summary>
	public interface IDbGuidToImageSource : IPublicInterface
	{
		IImageSource GetImageSource( Guid dbGuid );

		IImageSource GetImageSource( Guid superDbGuid, int[] subIdPath );
	}
}
