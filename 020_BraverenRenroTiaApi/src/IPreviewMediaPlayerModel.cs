namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    using Braveren.TaltaNia.AssetDb;

    /// <summary>
    /// Defines the model for a preview media player.
    /// </summary>
    public interface IPreviewMediaPlayerModel : IModel, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// The base player
        /// </summary>
        IBasePlayerModel M_Player { get; }

        /// <summary>
        /// The transport interface
        /// </summary>
        ITransportModel M_Transport { get; }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Sets the content of the player to the specified filename. Field order is BFF. Use SetClip(IBaseClip,MTime) instead.
        /// </summary>
        /// <param name="Filename">File to set player content to.</param>
        void SetFile(string Filename);

        /// <summary>
        /// Sets the content of the player to the given document
        /// </summary>
        /// <param name="document">Document</param>
        void SetDocument(IDocument document);

        /// <summary>
        /// Sets the content of the player to the given document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="customPlayerInfo">additional player information</param>
        void SetDocument(IDocument document, Object customPlayerInfo);

        /// <summary>
        /// Sets the content of the player to the given document and indicates, whether the old document will be closed
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="bCloseDocument">flag indicating whether the old document will be closed</param>
        void SetDocument(IDocument document, bool bCloseDocument);

        /// <summary>
        /// Sets the content of the player to the given document and indicates, whether the old document will be closed.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="customPlayerInfo">additional player information</param>
        /// <param name="bCloseDocument">flag indicating whether the old document will be closed.</param>
        void SetDocument(IDocument document, Object customPlayerInfo, bool bCloseDocument);

        /// <summary>
        /// Sets the content of the player to the given document and indicates, whether the old document will be closed.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="customPlayerInfo">additional player information</param>
        /// <param name="bCloseDocument">flag indicating whether the old document will be closed.</param>
        /// <param name="initialPos">the initial playing position of this document</param>
        void SetDocument(IDocument document, Object customPlayerInfo, bool bCloseDocument, MTime initialPos);

        /// <summary>
        /// Sets the player content to the given track
        /// </summary>
        /// <param name="sequence">Parent object of track (is used for the (optional) source clip)</param>
        /// <param name="track">Track of clips</param>
        /// <param name="firstSeekPos">Seek position to which the transport should move afterwards.</param>
        /// <param name="videoFormat">Video format use for this track.</param>
        /// <param name="display3D">Force to display preview in 3D mode.</param>
        /// <param name="isMaskObjectPreviewMode">Is Mask Object Preview Mode True or False</param>
        /// <param name="isShowWholeObject">Is whole object</param>
        /// <param name="isMaskObjectSemiTransparent">Is Mask Object semi transparent</param>
        /// <param name="forceNew">Open a new document if true</param>
        void SetTrack(ISequence sequence, ITrack track, MTime firstSeekPos, VideoFormat videoFormat, bool display3D, bool isMaskObjectPreviewMode, bool isShowWholeObject, bool isMaskObjectSemiTransparent, bool forceNew);

        /// <summary>
        /// Sets the player content to the given clip
        /// </summary>
        /// <param name="track">Parent object of clip (is used for scratch track)</param>
        /// <param name="clip">Track of clips</param>
        /// <param name="firstSeekPos">Seek position to which the transport should move afterwards.</param>
        /// <param name="videoFormat">Video format use for this track.</param>
        /// <param name="forceNew">Open a new document if true</param>
        void SetColorGradeClip(ITrack track, IBaseClip clip, VideoFormat videoFormat, MTime firstSeekPos, bool forceNew);

        /// <summary>
        /// Closes the current document
        /// </summary>
        void CloseDocument();

        /// <summary>
        /// Sets the content of the player to the given clip
        /// </summary>
        /// <param name="clip">Content to be played</param>
        void SetClip(IBaseClip clip);

        /// <summary>
        /// Sets the content of the player to the given clip
        /// </summary>
        /// <param name="clip">Content to be played</param>
        /// <param name="InitialPosition">the initial playing position of this document</param>
        void SetClip(IBaseClip clip, MTime InitialPosition);

        /// <summary>
        /// Sets the content of the player to the given DB object
        /// </summary>
        /// <param name="dbObject">the asset</param>
        void SetClip(IDbObject dbObject); 

        /// <summary>
        /// Sets the content of the player to the given clip
        /// </summary>
        /// <param name="track">Parent object of clip (is used for scrub track)</param>
        /// <param name="clip">Content to be played</param>
        /// <param name="bEntireTrackToPlay">Flag that determines, whether the full track or some other range (e.g. given by MarkIn/MarkOut) play</param>
        void SetClip(ITrack track, IBaseClip clip, bool bEntireTrackToPlay);

        /// <summary>
        /// Sets the content of the player to the given clip
        /// </summary>
        /// <param name="track">Parent object of clip (is used for scrub track)</param>
        /// <param name="clip">Content to be played</param>
        /// <param name="bEntireTrackToPlay">Flag that determines, whether the full track or some other range (e.g. given by MarkIn/MarkOut) play</param>
        /// <param name="InitialPosition">the initial playing position of this document</param>
        void SetClip(ITrack track, IBaseClip clip, MTime InitialPosition, bool bEntireTrackToPlay);

        /// <summary>
        /// Open the document with the path and seek to an initial position and go to the pathEdit mode with the target pathId
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="pathId">the pathObject Id to go to the editing mode</param>
        /// <param name="InitialPosition">the initial playing position of this document</param>
        void TryEditAndPreviewPath(IDocument doc, ID pathId, MTime InitialPosition);

        /// <summary>
        /// Starts playing the content with normal playback speed
        /// </summary>
        void Play();

        /// <summary>
        /// Stops playing
        /// </summary>
        void Stop();

        /// <summary>
        /// Jump to timeline position
        /// </summary>
        /// <param name="position">Desired timeline position</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#", Justification = "Changing this would break clients and black box libs")]
        void Seek(MTime position);

        /// <summary>
        /// Jump to timeline position with additional info about the seek
        /// </summary>
        /// <param name="position">Desired timeline position</param>
        /// <param name="seekId">User defined value that will be reported by player audible events</param>
        /// <param name="bFirstSeek">Flag if this is the first seek after play is started. 
        /// This is used only for ASIO pre-fill operations.</param>
        void Seek(MTime position, Int32 seekId, bool bFirstSeek);
        #endregion Public Methods

        #region Properties
        /// <summary>
        /// True while the player is running; Play and Stop change this state.
        /// </summary>
        Boolean IsPlaying { get; }

        /// <summary>
        /// True once SetFile, SetDocument, SetTrack or a SetClip overload has given the player
        /// content.
        /// </summary>
        bool IsAssetLoaded { get; }

        /// <summary>
        /// True when the position equals StartPos, the start of the play range.
        /// </summary>
        bool IsPlayerAtStartPos { get; }

        /// <summary>
        /// True when the position equals EndPos, the end of the play range.
        /// </summary>
        bool IsPlayerAtEndPos { get; }

        /// <summary>
        /// Gets or sets the indicator whether player is scrubbing or not.
        /// </summary>
        bool IsScrubbing { [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "Changing this would break clients and black box libs")]get; set; }

        /// <summary>
        /// Gets or sets the indicator whether any audio asset is playing or not.
        /// </summary>
        bool IsAudioScrubbing { get; set; }

        /// <summary>
        /// Boolean indicator whether the player is in HW preview mode or not.
        /// </summary>
        Boolean IsHardwareModeActive { get; }

        /// <summary>
        /// Switches the preview between its embedded and full screen presentation.
        /// </summary>
        bool IsFullScreen { get; set; }

        /// <summary>
        /// Write-only; turns the mark in and mark out controls on or off for this player.
        /// </summary>
        bool EnableMarkInOut { set; }

        /// <summary>
        /// Turns scrub zoom on or off in the waveform preview.
        /// </summary>
        bool EnableWavePreviewScrubZoom { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow the output to go to start after a stop or not
        /// </summary>
        bool IsJumpToStartAllowed { get; set; }

        /// <summary>
        /// Gets or sets the settings section within the NGS settings file, from which to
        /// load and store settings specific to this instance of the preview.
        /// </summary>
        string SettingsSection { get; set; }

        /// <summary>
        /// Guid of the clip loaded in the player.
        /// </summary>
        Guid ClipGuid { get; }
        /// <summary>
        /// Mark in position for the loaded content; together with MarkOut it bounds the range
        /// played when the whole track is not requested.
        /// </summary>
        MTime MarkIn { get; }
        /// <summary>
        /// Mark out position; expected to lie at or after MarkIn.
        /// </summary>
        MTime MarkOut { get; }
        /// <summary>
        /// Size of the loaded content before any scaling for display.
        /// </summary>
        Size OriginalSize { get; }

        /// <summary>
        /// Whether the view shows the Duration value.
        /// </summary>
        bool ShowDuration { get; set; }
        /// <summary>
        /// Returns the duration of the clip that is edited in the player.
        /// If the player is not playing an asset, the MTime.Unknow property is returned.
        /// </summary>
        MTime Duration { get; }
        /// <summary>
        /// Gets or sets the player position without triggering seek or play position is not zero
        /// </summary>
        MTime Position { get; set; }
        /// <summary>
        /// Logical start of the play range; SetPlayerStart sets the same marker.
        /// </summary>
        MTime StartPos { get; set; }
        /// <summary>
        /// Logical end of the play range; SetPlayerEnd sets the same marker.
        /// </summary>
        MTime EndPos { get; set; }

        /// <summary>
        /// Gets or sets the source category mode for drag and drop behavior in case the area is controlled by a color picker.
        /// </summary>
        SourceCategories SourceCategoryMode { get; set; }

        /// <summary>
        /// Gets or sets the name of the entity beeing played by the prohject - if available.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Model of the content control that hosts the preview canvas.
        /// </summary>
        IEditorCanvasContentControlModel ContentControlModel { get; }

        #endregion Properties

        #region Handling Start/End Pos Markers (needed for master buss monitoring)
        /// <summary>
        /// Sets the playing area's logical start and end timeline positions - the player will seek to the given start
        /// position and play until the given end position.
        /// </summary>
        /// <param name="startPos">the start position of the play range</param>
        void SetPlayerStart(MTime startPos);

        /// <summary>
        /// Sets the playing area's logical start and end timeline positions - the player will seek to the given start
        /// position and play until the given end position.
        /// </summary>
        /// <param name="endPos">the end position of the play range</param>
        void SetPlayerEnd(MTime endPos);
        #endregion Handling Start/End Pos Markers (needed for master buss monitoring)
    }
}
