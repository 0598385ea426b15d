/*
 * Contract for a media player model. It exposes window handles, playback state, audio settings,
 * display and quality options. It also gives several ways to hand the player something to play: a
 * file name, a clip or track, a snapshot, a document with an optional object ID, or Load by object
 * ID. Position, StartPos, EndPos and FrameLength use MTime, while FPS is a double.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IBasePlayerModel : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// hWnd can only be read, while SyncMasterHWnd can only be set.
        /// </summary>
        IntPtr hWnd { get; }
        IntPtr SyncMasterHWnd { set; }

        /// <summary>
        /// IsAssetLoaded, IsVideo and HasAudio are read-only; the flags from IsPlaying on also have
        /// setters.
        /// </summary>
        bool IsAssetLoaded { get; }
        bool IsVideo { get; }
        bool HasAudio { get; }
        bool IsPlaying { get; set; }
        bool IsFullScreen { get; set; }
        bool IsPlayable { get; set; }
        bool HideInlayHWnd { get; set; }
        bool ForceDXMode { get; set; }

        bool VideoMode { get; set; }
        ICommand FullScreenCommand { get; }

        double AspectRatio { get; set; }
        Size OriginalSize { get; }
        double PixelAspect { get; }

        void UpdateAspectRatio();

        bool Mute { get; set; }
        float Volume { get; set; }

        VideoFormat DropZoneVideoFormat { get; set; }
        PlaybackQuality PlaybackQualityMode { get; set; }

        bool IgnoreClipInOut { get; set; }

        bool ForceCPUDisplay { get; set; }
        /// <summary>
        /// Nullable, so a display quality can be left unset as well as forced.
        /// </summary>
        RTDisplayQuality? ForceDisplayQuality { get; set; }
        PlaybackDisplayMode PlaybackDisplayMode { get; set; }

        bool ClearOnZeroJobID { get; set; }

        bool ForceRescaleForPreview { get; set; }

        //if the model/player are used in both assets panel and designer (menu ) panel
        // show first item in timeline should be control by designer(menu) panel only.
        bool IgnoreFirstMenu { get; set; }
        bool EnableDoubleClick { get; set; }

        void SetFile(String Filename);

        /// <summary>
        /// Overloads differ by an optional track, first seek position and entire-track flag; the
        /// fullest form takes all four arguments.
        /// </summary>
        void SetClip( IBaseClip clip );
        void SetClip( IBaseClip clip, MTime firstSeekPos );
        void SetClip( ITrack track, IBaseClip clip, bool bEntireTrackToPlay );
        void SetClip( ITrack track, IBaseClip clip, MTime firstSeekPos, bool bEntireTrackToPlay);
        /// <summary>
        /// SetTrack and SetColorGradeClip both take a VideoFormat and a forceNew flag besides the
        /// track and position.
        /// </summary>
        void SetTrack( ITrack track, ISequence seq, MTime firstSeekPos, VideoFormat videoFormat, bool display3D, bool isMaskObjectPreviewMode, bool isShowWholeObject, bool isMaskObjectSemiTransparent, bool forceNew );
        void SetColorGradeClip(ITrack track, IBaseClip clip, VideoFormat videoFormat, MTime firstSeekPos, bool forceNew);

        void SetEWPInput(IObjectSnapshot iEWP, IBaseClip iBC);
        void SetEWPInput( IObjectSnapshot iEWP, IBaseClip iBC, MTime InitialPosition );

        /// <summary>
        /// Document overloads add custom info, a first seek position or an object ID; only the last
        /// one takes all three.
        /// </summary>
        void SetDocument( IDocument document );
        void SetDocument( IDocument document, object customPlayerInfo );
        void SetDocument( IDocument document, MTime firstSeekPos );
        void SetDocument( IDocument document, ID objectID );
        void SetDocument( IDocument document, ID objectID, MTime firstSeekPos, object customInfo );

        /// <summary>
        /// Load names the object by ID; the longest overload adds a bNoCompile flag.
        /// </summary>
        void Load( ID objectID, object customInfo );
        void Load( ID objectID, object customInfo, MTime FirstSeekPos );
        void Load( ID objectID, object customInfo, MTime FirstSeekPos, bool bNoCompile );
        void Unload();

        bool CanLoad( ID objectID );
        IBaseClip CurrentClip { get; }
        IBaseClip Clip { get; }
        MTime Position { get; set; }
        MTime StartPos { get; set; }
        MTime EndPos { get; set; }

        void Play();
        void Suspend();
        void SuspendClose();
        void Resume();

        void ForceUpdateOneFrame();

        IPlayer Player { get; set; }

        VideoSourceInfo GetVideoSourceInfo( MTime position );
        MTime FrameLength { get; }
        double FPS { get; set; }
    }
}
