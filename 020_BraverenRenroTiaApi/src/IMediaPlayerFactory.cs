using Braveren.AppFramework;
using System;
using System.Linq;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Interface describing a service that is able to create new MediaPlayer models (com.Braveren.SM.
	/// UI.IMediaPlayer) for a given source.
	/// 
	/// This class must be registered with the PluginManager using the 
	/// MediaPlayerFactoryRegistrationType.DefaultRegistrationType given in this library.
	/// </summary>
	public interface IMediaPlayerFactory : IPublicInterface
	{
		/// <summary>
		/// Creates a new MediaPlayer instance that can play the specified media source
		/// </summary>
		/// <param name="source">The media source.</param>
		/// <returns>The new media player instance.</returns>
		IMediaPlayer CreateMediaPlayerForSource(object source);

		/// <summary>
		/// Registers the specifed Type as the type of media player that should be created
		/// when the given source type is encountered. The sourceType must be a class that derives
		/// from MediaPlayer and mediaPlayerType must implement IMediaPlayer.
		/// </summary>
		/// <param name="sourceType">The type of source.</param>
		/// <param name="mediaPlayerType">The IMediaPlayer implementor Type.</param>
		void RegisterMediaPlayerTypeForSourceType(Type sourceType, Type mediaPlayerType);

		/// <summary>
		/// Unregisters the mediaPlayerType as the type of media player that handles the given sourceType.
		/// </summary>
		/// <param name="sourceType">The type of source.</param>
		/// <param name="mediaPlayerType">The IMediaPlayer implementor Type.</param>
		void UnregisterMediaPlayerTypeForSourceType(Type sourceType, Type mediaPlayerType);
	}
}
