using Braveren.AppFramework;
using System;
using System.ComponentModel;
using System.Linq;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Behavior interface common to all Player models.
	/// 
	/// Initially this interface won't allow for distinct speeds for forward/backward motion.
	/// We'll put that capability in when we need it.
	/// </summary>
	public interface IMediaPlayer : INotifyPropertyChanged
	{
		/// <summary>
		/// The capabilities supported by this IPlayerModel.  Generally based on the source.
		/// </summary>
		MediaPlayerCapabilities AvailableCapabilities { get; }

		/// <summary>
		/// The capabilities supported by this IPlayerModel with its current source.
		/// Generally looks the same as AvailableCapabilities except while Source is
		/// null, when only HasUI and HasInitChangeEvents will be true.
		/// </summary>
		MediaPlayerCapabilities CurrentCapabilities { get; }

		/// <summary>
		/// Some source material that is compatible with this type of IPlayerModel.
		/// 
		/// Typically the source will initially be null, but will very quickly be non-null on all 
		/// PlayerModels, with just a few exceptions.  Even then, the exceptions will never be 
		/// visible to users.  The only way to say that there is no source is to drop the reference to, 
		/// (remove), the object.
		/// </summary>
		object Source { get; set; }

		/// <summary>
		/// Tells whether the specified object can be used as the Source of this media player model.
		/// </summary>
		bool CanHandleSource(object source);

		#region Position/Time-related properties

		/// <summary>
		/// Position is in mediatime (36,441,600fps).  The rest are unitless indicators
		/// from player to visible content.
		/// </summary>
		long CurrentPosition { get; set; }

		/// <summary>
		/// The earliest valid value for the CurrentPosition
		/// </summary>
		long MinPosition { get; }

		/// <summary>
		/// The latest valid value for the CurrentPosition
		/// </summary>
		long MaxPosition { get; }
		#endregion Time-related properties

		// Transport methods
		void StepBack();
		void StepForward();
		void GotoStart();
		void GotoEnd();
		/// <summary>
		/// Run starts playback, Pause keeps the position and Stop ends play; MediaPlayerState
		/// reports the outcome.
		/// </summary>
		void Run();
		void Pause();
		void Stop();

		/// <summary>
		/// Indicate whether the player is currently playing, or allowed to do so.  
		/// Initially equal to either Stopped or Paused.
		/// </summary>
		MediaPlayerState MediaPlayerState { get; }


		#region IO Devices

		/// <summary>
		/// Controls attenuation of this IPlayerModel's sound.
		/// </summary>
		double Volume { get; set; }

		/// <summary>
		/// If IsMuted = true, Volume is set to zero, 
		/// and then restored when IsMuted is set back to false.
		/// </summary>
		bool IsMuted { get; set; }


		/// <summary>
		/// The media player's video output device (or null, which is allowed).
		/// </summary>
		/// <remarks>
		/// An exception will be thrown if this property is set to anything that is not
		/// an instance of Type returned by GetMediaPlayerDeviceType() (except null, 
		/// because it must be permitted to remove/discard the output device).
		/// </remarks>
		IVideoOutput VideoOutput { get; set; }

		/// <summary>
		/// The type a VideoOutput assigned to this player must be an instance of.
		/// </summary>
		Type GetMediaPlayerVideoOutputType();

		/// <summary>
		/// The media player's audio output device (or null, which is allowed).
		/// </summary>
		/// <remarks>
		/// An exception will be thrown if this property is set to anything that is not
		/// an instance of Type returned by GetMediaPlayerDeviceType() (except null, 
		/// because it must be permitted to remove/discard the output device).
		/// </remarks>
		IAudioOutput AudioOutput { get; set; }

		/// <summary>
		/// The type an AudioOutput assigned to this player must be an instance of.
		/// </summary>
		Type GetMediaPlayerAudioOutputType();
		#endregion IO Devices
	}
}
