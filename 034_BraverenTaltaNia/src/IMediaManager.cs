using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia

{
    /// <summary>
    /// These define the flags which you can OR together in order to
    /// specify which media categories for which you want to query or
    /// get all media objects.
    /// </summary>
    ///    

    [Flags]
    public enum SourceCategories
    {
        None = 0x00,
        Video = 0x01,
        Audio = 0x02,
        /// <summary>
        /// AV is 0x03, so HasFlag(Video) and HasFlag(Audio) are both true for it, and a category of
        /// AV also matches any single-bit test on either one.
        /// </summary>
        AV = Video | Audio,

        /// <summary>
        /// Virtual and Flags share the value 0x04, so a test against Flags matches exactly the
        /// records that carry the Virtual bit, and HasFlag(Flags) equals HasFlag(Virtual).
        /// </summary>
        Virtual = 0x04,

        /// <summary>
        /// This mask covers only bit 0x04. Clearing it with category &amp; ~SourceCategories.Flags
        /// leaves the Video and Audio bits, for example Virtual | AV (0x07) becomes AV (0x03).
        /// </summary>
        Flags = 0x04,

        /// <summary>
        /// The picture bit of a still image's media.
        /// </summary>
        Image = 0x08,

        /// <summary>
        /// A still file's category: Video | Image (0x09). The media import tests Still both as a
        /// value of its own (a file of category Audio, Video or Still is an audio, video or picture
        /// asset) and as the visual bit of any file: it fetches the Still object of every file with
        /// that bit, takes one without it for audio only, and accepts stream video of a category
        /// with the bit; the operator editors name Video | Still for "video and stills". So Still
        /// differs from Video yet shares its bit, as the image clip editor and the media import,
        /// which open a still's media object as Video, expect.
        /// </summary>
        Still = Video | Image,

        /// <summary>
        /// Media objects that are kept for the asset database (CFastPersistent: without a full probe).
        /// </summary>
        Persistent = 0x10,
        CFastPersistent = 0x20,

        /// <summary>
        /// The operator kinds of an effect object (IAccessProperty.GetProperty).
        /// </summary>
        Source = 0x40,
        Effect = 0x80,
        Transition = 0x100,
        Generator = 0x200,
        FadeInEffect = 0x400,
        FadeOutEffect = 0x800,

        /// <summary>
        /// Track kinds (ISequence.GetTrackSourceCategories) beside the media ones.
        /// </summary>
        Program = 0x1000,
        MediaIn = 0x2000,
        Static = 0x4000,
        MultiCamera = 0x8000,
        // The inputs that lie behind the others (a montage's background).
        Background = 0x10000,
        // The track of a 3D mask's preview.
        Preview3DMask = 0x20000,
        // The program's master audio track.
        MasterAudio = 0x40000,

        // Operator kinds of an effect beside Source/Effect/Transition: a transition's original
        // (template) property, and the effect's preview operators, primary first.
        Original = 0x80000,
        PrimaryPreview = 0x100000,
        SecondaryPreview = 0x200000,

        // A media's second video stream (the first is Video), a subtitle video track, an audio
        // effect track, and a clip whose media is offline.
        Video_Secondary = 0x400000,
        VideoSubtitle = 0x800000,
        SC_AudioEffectTrack = 0x1000000,
        SC_OFFLINE = 0x2000000,

        // Spellings used by several parts.
        VideoAudio = AV,
    }

    public interface IMediaManager : Braveren.AppFramework.IPublicInterface
    {
        #region Source media
        #region Query Filename
        /// <remarks>
        ///    Supports querying supported media formats. QueryFilename
        ///    takes a platform dependent filename, and returns the possible 
        ///    media categories.
        /// </remarks>
        /// <param name="filename">
        ///    This is the filename to query for information upon.
        /// </param>
        /// <returns>
        ///    This returns the categories of media the specified file
        ///    contains, or none if the file is not a usable file to
        ///    import from.
        /// </returns>
        SourceCategories QueryFilename(string filename);
        #endregion

        #region Query Media Object Member
        #region File name query member
        /// <remarks>
        ///    Queries the open media objects for the first one matching
        ///    the specified filename and category(s).
        /// </remarks>
        /// <param name="filename">
        ///    <p>The file path for which to retrieve the media file.
        ///    </p>
        /// </param>
        /// <param name="category">
        ///    This is a set of <see cref="SourceCategories"/> as a 
        ///    bitfield from which to search for a media file. A 
        ///    normal Audio/Video file would have 
        ///    SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <returns>
        ///    True if a matching media object was found, otherwise false.
        /// </returns>
        bool QueryMediaObject(string filename, SourceCategories category);

        /// <remarks>
        ///    Queries the open media objects for the first one matching
        ///    the specified filename, category(s), and stream.
        /// </remarks>
        /// <param name="filename">
        ///    <p>The file path for which to retrieve the media file.
        ///    </p>
        /// </param>
        /// <param name="category">
        ///    This is a set of <see cref="SourceCategories"/> as a 
        ///    bitfield from which to search for a media file. A 
        ///    normal Audio/Video file would have 
        ///    SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        ///    This is the media stream within the file. Each stream
        ///    is for all intents and purposes a discrete media entity.
        /// </param>
        /// <returns>
        ///    True if a matching media object was found, otherwise false.
        /// </returns>
        bool QueryMediaObject(string filename, SourceCategories category, uint stream);

        /// <remarks>
        ///    Queries the open media objects for the first one matching
        ///    the specified filename, category(s), stream and index.
        /// </remarks>
        /// <param name="filename">
        ///    <p>The file path for which to retrieve the media file.
        ///    </p>
        /// </param>
        /// <param name="category">
        ///    This is a set of <see cref="SourceCategories"/> as a 
        ///    bitfield from which to search for a media file. A 
        ///    normal Audio/Video file would have 
        ///    SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        ///    This is the media stream within the file. Each stream
        ///    is for all intents and purposes a discrete media entity.
        /// </param>
        /// <param name="index">
        ///    This is the index within the multi-media file, for
        ///    example the index of an image within a multi-image file.
        /// </param>
        /// <returns>
        ///    True if a matching media object was found, otherwise false.
        /// </returns>
        bool QueryMediaObject(string filename, SourceCategories category, uint stream, uint index);
        #endregion

        #region MediaGuid query member
        /// <remarks>
        ///   Queries whether a media record which matches the
        ///   specified GUID and category exists.
        /// </remarks>
        /// <param name="mediaGuid">
        ///   This is the media GUID for the media object to query
        ///   for.
        /// </param>
        /// <param name="category">
        ///   This is the media category for the object to look
        ///   for.
        /// </param>
        /// <returns>
        ///    True only if the specified media GUID object exists.
        ///    False, if it does not.
        /// </returns>
        bool QueryMediaObject(Guid mediaGuid, SourceCategories category);

        /// <remarks>
        ///   Queries whether a media record which matches the
        ///   specified GUID, category, and stream exists.
        /// </remarks>
        /// <param name="mediaGuid">
        ///   This is the media GUID for the media object to query
        ///   for.
        /// </param>
        /// <param name="category">
        ///   This is the media category for the object to look
        ///   for.
        /// </param>
        /// <param name="stream">
        ///   This is the desired stream, for media files which support
        ///   and/or contain them.
        /// </param>
        /// <returns>
        ///    True only if the specified media GUID object exists.
        ///    False, if it does not.
        /// </returns>
        bool QueryMediaObject(Guid mediaGuid, SourceCategories category, uint stream);

        /// <remarks>
        ///   Queries whether a media record which matches the
        ///   specified GUID, category, stream and index exists.
        /// </remarks>
        /// <param name="mediaGuid">
        ///   This is the media GUID for the media object to query
        ///   for.
        /// </param>
        /// <param name="category">
        ///   This is the media category for the object to look
        ///   for.
        /// </param>
        /// <param name="stream">
        ///   This is the desired stream, for media files which support
        ///   and/or contain them.
        /// </param>
        /// <param name="index">
        ///   This is the index within the multi-media file, for
        ///   example the index of an image within a multi-image file.
        /// </param>
        /// <returns>
        ///    True only if the specified media GUID object exists.
        ///    False, if it does not.
        /// </returns>
        bool QueryMediaObject(Guid mediaGuid, SourceCategories category, uint stream, uint index);
        #endregion
        #endregion

        #region Get Method
        #region File name get member
        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="filename">
        /// <p>The file path for which to retrieve the media file.
        /// </p>
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <returns>
        /// The first <see cref="IMediaObject"/> item which conforms
        /// to the specification.
        /// </returns>
        IMediaObject GetMediaObject(string filename, SourceCategories category);
        
        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="filename">
        /// <p>The file path for which to retrieve the media file.
        /// </p>
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        /// This is the media stream within the file. Each stream is for 
        /// all intents and purposes a discrete media entity.
        /// </param>
        /// <returns>
        /// The first <see cref="IMediaObject"/> item which conforms
        /// to the specification.
        /// </returns>
        IMediaObject GetMediaObject(string filename, SourceCategories category, uint stream);

        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="filename">
        /// <p>The file path for which to retrieve the media file.
        /// </p>
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        /// This is the media stream within the file. Each stream is for 
        /// all intents and purposes a discrete media entity.
        /// </param>
        /// <param name="index">
        /// This is the index within the multi-media file, for example the
        /// index of an image within a multi-image file.
        /// </param>
        /// <returns>
        ///    The first <see cref="IMediaObject"/> item which 
        /// conforms to the specification.
        /// </returns>
        IMediaObject GetMediaObject(string filename, SourceCategories category, uint stream, uint index);
        
        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="mediaGuid">
        /// This is the media GUID for the media object to query for.
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <returns>
        /// The first <see cref="IMediaObject"/> item which conforms
        /// to the specification.
        /// </returns>
        IMediaObject GetMediaObject(Guid mediaGuid, SourceCategories category);
        
        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="mediaGuid">
        /// This is the media GUID for the media object to query for.
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        /// This is the media stream within the file. Each stream is for 
        /// all intents and purposes a discrete media entity.
        /// </param>
        /// <returns>
        /// The first <see cref="IMediaObject"/> item which conforms
        /// to the specification.
        /// </returns>
        IMediaObject GetMediaObject(Guid mediaGuid, SourceCategories category, uint stream);

        /// <summary>
        ///    Retrieves the media object which matches the specified query.
        /// </summary>
        /// <param name="mediaGuid">
        /// This is the media GUID for the media object to query for.
        /// </param>
        /// <param name="category">
        /// This is a set of <see cref="SourceCategories"/> as a bitfield
        /// from which to search for a media file. A normal Audio/Video 
        /// file would have SourceCategories.Audio | SourceCategories.Video. 
        /// </param>
        /// <param name="stream">
        /// This is the media stream within the file. Each stream is for 
        /// all intents and purposes a discrete media entity.
        /// </param>
        /// <param name="index">
        /// This is the index within the multi-media file, for example the
        /// index of an image within a multi-image file.
        /// </param>
        /// <returns>
        ///    The first <see cref="IMediaObject"/> item which 
        /// conforms to the specification.
        /// </returns>
        IMediaObject GetMediaObject(Guid mediaGuid, SourceCategories category, uint stream, uint index);
        #endregion
        #endregion

        #endregion

        /// <summary>
        /// Returns an IImageSource for the specified database record.
        /// </summary>
        /// <param name="dbRecordGuid">
        /// This parameter could be either a media guid or a sequence/item
        /// composition guid.
        /// </param>
        /// <returns>
        /// Returns an IImageSource for the underlying container.
        /// </returns>
        /// 
        IImageSource GetImageSource(Guid dbRecordGuid);

        /// <summary>
        /// Both arguments are bitfields, so for example Audio together with Both asks for still and
        /// streamed audio extensions in one list.
        /// </summary>
        IList<string> GetExtensions(
            SourceCategories category,
            FileSupportTypes fileSupportTypes);

        void ResetNextDisplayUIRequest();

        /// <summary>
        /// The featureId is the same UInt32 value that MediaFeatureActivationEventArgs.FeatureId
        /// carries.
        /// </summary>
        bool ActivateFeature(uint featureId, bool active);

        event EventHandler<MediaFeatureActivationEventArgs> FeatureActivation;

        event EventHandler<LockedMediaUsageEventArgs> LockedMediaUsage;

        event EventHandler<MediaAuxInitUpdateEventArgs> MediaAuxInitUpdate;
    }

    /// <summary>
    /// Wave form data retrieved from a wave form source.
    /// </summary>
    public interface IWaveForm
    {
        uint Height { get; }

        uint Width { get; }

        /// <summary>
        /// The indexer and Value both take a position along the Width of the wave form.
        /// </summary>
        uint this[uint position] { get; }

        uint Value(uint position);
    }

    /// <summary>
    ///   <p>This interface provides a service to streaming
    ///   media sources, that they can retrieve wave form data from
    ///   them. </p>
    /// </summary>
    public interface IWaveFormSource
    {
        /// <summary>
        ///   Queries the media source for whether it can gather
        ///   wave form data for the specified timecode information.
        /// </summary>
        ///
        /// <param name="tcIn">
        /// The time code in point to retrieve wave forms for.
        /// </param>
        /// <param name="tcDuration">
        /// The duration for which to retrieve wave forms.
        /// </param>
        /// <param name="durationPerPixel">
        /// This is the duration which each data point represents.
        /// </param>
        /// <param name="options">
        /// Options for hinting how much wave form data to retrieve.
        /// </param>
        /// <returns>
        /// Boolean whether it was successful or not.
        /// </returns>
        bool QueryWaveForm(
            MTime tcIn,
            MTime tcDuration,
            MTime durationPerPixel,
            WaveFormOptions options);

        /// <summary>
        ///   Retrieve the wave form data for the specified time 
        ///   interval. The width and height pixel values are used
        ///   to hint at how the wave form should be drawn. 
        /// </summary>
        ///
        /// <param name="tcIn">
        /// The time code start point to retrieve wave forms for.
        /// </param>
        /// <param name="tcDuration">
        /// The duration for which to retrieve wave form data.
        /// </param>
        /// <param name="waveData">
        /// The retrieved wave form data.
        /// </param>
        /// <param name="widthPixel">
        /// The width in pixels which the wave will inhabit.
        /// </param>
        /// <param name="heightPixel">
        /// The height of the wave display in pixels.
        /// </param>
        /// <param name="options">
        /// Options for hinting how much wave form data to retrieve.
        /// </param>
        /// <returns>
        /// Boolean whether it was successful or not.
        /// </returns>
        bool GetWaveForm(
            MTime tcIn,
            MTime tcDuration,
            out IWaveForm waveData,
            uint widthPixel,
            uint heightPixel,
            WaveFormOptions options);
    }

    /// <summary>
    /// This defines the categories of metadata which can be requested
    /// from a media item.
    /// </summary>
    public enum MediaMetaDataCategory
    {
       /// <summary>
       /// Members are numbered from 0 in declaration order, so inserting one renumbers those after
       /// it.
       /// </summary>
       Resolution,
       StreamInfo,
       EXIF,
       ID3,
       // The clip's common metadata (author and the like) as Meta attributes.
       commonClip,
    }

    /// <summary>
    /// These define the flags that you can OR together, in order to
    /// hint at how you would like the wave form data to be retrieved
    /// from the IWaveFormSource implementor.
    /// </summary>
    [Flags]
    public enum WaveFormOptions
    {
        None = 0x0000,
        CacheOnly = 0x0001,

        /// <summary>
        /// Flags masks every defined option bit, which is currently just CacheOnly (0x0001).
        /// </summary>
        Flags = CacheOnly,
    }

    /// <summary>
    /// You can use these flags in order to hint at which kinds of file
    /// types, still or streamed, the extension list should contain.
    /// </summary>
    [Flags]
    public enum FileSupportTypes
    {
       None = 0x00,
       Still = 0x01,
       Stream = 0x02,
       Both = Still | Stream,

       /// <summary>
       /// Flags equals Both (0x03), the mask of all support-type bits.
       /// </summary>
       Flags = Both,

       /// <summary>
       /// A qualifier outside Flags: only the formats whose audio alone is imported (audio-only files).
       /// </summary>
       AudioOnly = 0x04,
    }

    public interface IMediaMetaData
    {
       string GetInfo(
           MediaMetaDataCategory mdCat);
    }

    /// <summary>
    /// You can use these media split types to query a particular
    /// source media object, like a video file, to see if it contains
    /// individual media elements which can be split out easily.
    /// </summary>
    public enum MediaSplitType
    {
       /// <summary>
       /// Used as an internal place holder for uninitialized 
       /// members.
       /// </summary>
       None,

       /// <summary>
       /// This means any split type.
       /// </summary>
       Any,

       /// <summary>
       /// Split for playback.
       /// </summary>
       Playback,

       /// <summary>
       /// Split for editing.
       /// </summary>
       Edit,
    }

    /// <summary>
    /// <p>This is the media object that the source media manager
    /// will return. </p> 
    /// </summary>
    public interface IMediaObject : IQueryInterface
    {
        #region Properties
        /// <summary>
        ///   This value is the full file system path to the media file.
        /// </summary>
        string TargetPath { get; }

        /// <summary>
        /// The codec name that the underlying media manager
        /// used, in order to decode the media file.
        /// </summary>
        string CodecName { get; }

        /// <summary>
        /// This field defines the media category.
        /// </summary>
        SourceCategories Category { get; }

        /// <summary>
        /// This defines which stream contained within the 
        /// underlying source media file the reference
        /// refers to.
        /// </summary>
        uint Stream { get; }

        /// <summary>
        /// This defines the duration of the media item in question.
        /// </summary>
        MTime Duration { get; }

        /// <summary>
        /// This defines the number of streams of a given category.
        /// </summary>
        uint Streams { get; }
        #endregion

        #region Methods
        /// <summary>
        /// <p>This queries whether the media item in question 
        /// contains sub elements which can be split out as per
        /// the media split type.</p> 
        /// </summary>
        /// 
        /// <param name="splitType">
        /// The media split type to query for.
        /// </param>
        bool QuerySplit(
            MediaSplitType splitType);
        #endregion

        #region Attributes
        /// <summary>
        /// <p>This field defines the crc of the media file.</p>
        /// </summary>
        Guid Crc { get; }

        /// <summary>
        /// <p>This field defines the quick crc of a given
        /// media file, which is computed over part of the file
        /// only.</p>
        /// </summary>
        Guid QuickCrc { get; }
        #endregion

        #region Protections
        /// <summary>
        /// This method checks whether a media object is locked.
        /// </summary>
        ///
        /// <param name="showDialog">
        /// If true, and the media object is locked, display the lock 
        /// dialog. If false, this function will run silently and return
        /// a boolean as to whether the object is locked or not.
        /// </param>
        /// <returns>
        /// True if the object is locked, otherwise false.
        /// </returns>
        bool IsLocked(bool showDialog);
        #endregion
    }

    public interface IPlaceHolderMediaRecord : Braveren.AppFramework.IPublicInterface
    {    
        /// <summary>
        /// This is typed as Object, so readers must cast it to whatever type the writer stored.
        /// </summary>
        Object PlaceHolderRecordInfo
        {
            get;
            set;
        }
    }

    [Flags]
    public enum Routings
    {
        #region Routing Audio Channel Values
        #region Discrete channel routings
        /// <summary>
        /// Used for flag checking sake.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// The discrete channels occupy bits 0x0001 to 0x0008, and the 0x0010 bit marks the ITU
        /// group defined below. New discrete channels must avoid 0x0010 and 0x0100, or they will
        /// collide with those groups.
        /// </summary>
        Channel0 = 0x0001,

        Channel1 = 0x0002,

        Channel2 = 0x0004,

        Channel3 = 0x0008,
        #endregion

        #region ITU multi-channel routings
        /// <summary>
        /// Channel4 through Channel7 reuse the bit of Channel0 through Channel3 and add 0x0010. For
        /// example, Channel4 is 0x0011, so HasFlag(Channel0) is also true for Channel4. Tell the
        /// two apart by testing the 0x0010 bit as well.
        /// </summary>
        Channel4 = Channel0 | 0x0010,

        Channel5 = Channel1 | 0x0010,

        Channel6 = Channel2 | 0x0010,

        Channel7 = Channel3 | 0x0010,
        #endregion
        #endregion

        #region Video routings
        /// <summary>
        /// The output for video.
        /// </summary>
        Channel8 = 0x0100,
        #endregion

        #region Routing flags
        /// <summary>
        /// Routing flag to mask out to retrieve routings.
        /// </summary>
        Flags = 0x0100,
        #endregion
    }

    #region Download Output Format Interfaces

    public enum InterlacedType
{
Progressive = 0,
OddLinesOnOddFields = 1,
/// <summary>
/// The values are 0, 1 and 16 rather than a running sequence. Code that stores or compares the
/// numbers depends on them, so they should not be renumbered.
/// </summary>
OddLinesOnEvenFields = 16,
}

public enum StereoscopicType
{
/// <summary>
/// The members take implicit values from 0, so the order of declaration fixes the numbers.
/// </summary>
None,
Anaglyph,
Anaglyph_CrossEyed,
SBS_100,
SBS_100_CrossEyed,
SBS_50,
SBS_50_CrossEyed,
TAB_100,
TAB_100_CrossEyed,
TAB_50,
TAB_50_CrossEyed,
Field_50,
Field_50_CrossEyed,
MultiStream,
MultiStream_CrossEyed,
// Left and right pictures in alternating frames.
Frame_Sequential,

// Spellings used by several parts.
Mono = None,
}

    public class ImageResolution
    {
        public enum ImageResolutionType
        {
            ImageResolution720x480 = 0,
            ImageResolution720x486 = 1,
            ImageResolution720x576 = 2,
            ImageResolution1280x720 = 3,
            ImageResolution1440x1080 = 4,
            ImageResolution1920x1080 = 5,
        }

        public static ImageResolutionType Default
        {
            get
            {
                // This must stay equal to the default branches of GetResolution and
                // GetResolutionString, which also fall back to 720x486 for values outside the
                // enum.
                return ImageResolutionType.ImageResolution720x486;
            }
        }

        /// <summary>
        /// Returns a new Resolution by value. Any integer cast to ImageResolutionType that is not
        /// listed here gives 720x486 instead of throwing.
        /// </summary>
        public static Resolution GetResolution(ImageResolutionType resType)
        {
            switch(resType)
            {
                case ImageResolutionType.ImageResolution720x480:
                    return new Resolution(720, 480);
                case ImageResolutionType.ImageResolution720x486:
                    return new Resolution(720, 486);
                case ImageResolutionType.ImageResolution720x576:
                    return new Resolution(720, 576);
                case ImageResolutionType.ImageResolution1280x720:
                    return new Resolution(1280, 720);
                case ImageResolutionType.ImageResolution1440x1080:
                    return new Resolution(1440, 1080);
                case ImageResolutionType.ImageResolution1920x1080:
                    return new Resolution(1920, 1080);
                default:
                    return new Resolution(720, 486);
            }
        }

        /// <summary>
        /// The text is always width "x" height, matching GetResolution, for example 1280x720 gives
        /// "1280x720".
        /// </summary>
        public static string GetResolutionString(ImageResolutionType resType)
        {
            switch(resType)
            {
                case ImageResolutionType.ImageResolution720x480:
                    return "720x480";
                case ImageResolutionType.ImageResolution720x486:
                    return "720x486";
                case ImageResolutionType.ImageResolution720x576:
                    return "720x576";
                case ImageResolutionType.ImageResolution1280x720:
                    return "1280x720";
                case ImageResolutionType.ImageResolution1440x1080:
                    return "1440x1080";
                case ImageResolutionType.ImageResolution1920x1080:
                    return "1920x1080";
                default:
                    return "720x486";
            }
        }

        /// <summary>
        /// The SD sizes all give Custom, and PixelAspect.GetPixelAspect returns 0 for Custom.
        /// Callers that divide by the aspect ratio must handle that zero for 720x480, 720x486 and
        /// 720x576.
        /// </summary>
        public static PixelAspect.PixelAspectType GetPixelAspectType(ImageResolutionType resType)
        {
            switch (resType)
            {
                case ImageResolutionType.ImageResolution720x480:
                    return PixelAspect.PixelAspectType.Custom;
                case ImageResolutionType.ImageResolution720x486:
                    return PixelAspect.PixelAspectType.Custom;
                case ImageResolutionType.ImageResolution720x576:
                    return PixelAspect.PixelAspectType.Custom;
                case ImageResolutionType.ImageResolution1280x720: 
                    return PixelAspect.PixelAspectType.Widescreen;
                case ImageResolutionType.ImageResolution1440x1080:
                    return PixelAspect.PixelAspectType.Widescreen;
                case ImageResolutionType.ImageResolution1920x1080:
                    return PixelAspect.PixelAspectType.Widescreen;
                default:
                    return PixelAspect.PixelAspectType.Custom;
            }
        }

        public static FrameLength.FrameLengthType GetFrameLengthType(ImageResolutionType resType)
        {
            // 1280x720, 1440x1080 and 1920x1080 appear in both the NTSC and PAL lists, and NTSC is
            // checked first, so these always map to NTSC. Only 720x576, or a value that is not in
            // the NTSC list, yields PAL.
            if (GetResolutions(FrameLength.FrameLengthType.NTSC).Contains(resType))
                return FrameLength.FrameLengthType.NTSC;
            else
                return FrameLength.FrameLengthType.PAL;
        }

        public static IList<ImageResolutionType> GetResolutions(FrameLength.FrameLengthType frameLengthType)
        {
            // A new list is built on each call, so callers may change it freely. A FrameLengthType
            // outside NTSC and PAL adds nothing and returns an empty list.
            IList<ImageResolutionType> iRet = new List<ImageResolutionType>();

            switch(frameLengthType)
            {
                // The order of Add calls is the order callers receive, with the SD entries first
                // and then the HD entries from smallest to largest.
                case FrameLength.FrameLengthType.NTSC:
                    iRet.Add(ImageResolutionType.ImageResolution720x480);
                    iRet.Add(ImageResolutionType.ImageResolution720x486);
                    iRet.Add(ImageResolutionType.ImageResolution1280x720);
                    iRet.Add(ImageResolutionType.ImageResolution1440x1080);
                    iRet.Add(ImageResolutionType.ImageResolution1920x1080);
                    break;
                case FrameLength.FrameLengthType.PAL:
                    iRet.Add(ImageResolutionType.ImageResolution720x576);
                    iRet.Add(ImageResolutionType.ImageResolution1280x720);
                    iRet.Add(ImageResolutionType.ImageResolution1440x1080);
                    iRet.Add(ImageResolutionType.ImageResolution1920x1080);
                    break;
            }

            return iRet;
        }

        //data cache
        public static string Name
        {
            get
            {
                return "Resolution";
            }
        }

        //capture
        public static string Capture
        {
            get
            {
                return "Resolution";
            }
        }
    }

    /// <summary>
    /// default(Resolution) is 0x0, which is not a size that ImageResolution ever returns.
    /// </summary>
    public struct Resolution
    {
        public Int32 PixelX;
        public Int32 PixelY;

        public Resolution(int x, int y)
        {
            this.PixelX = x;
            this.PixelY = y;
        }
    }

    public class PixelAspect
    {
        public enum PixelAspectType
        {
            Normal = 0,
            Widescreen = 1,
            Custom = 2,
        }

        /// <summary>
        /// This default differs from ImageResolution.Default, whose 720x486 maps to Custom through
        /// GetPixelAspectType, so the two defaults do not describe the same format.
        /// </summary>
        public static PixelAspectType Default
        {
            get
            {
                return PixelAspectType.Widescreen;
            }
        }

        /// <summary>
        /// Custom, and any unlisted value, gives String.Empty rather than a name, so an empty
        /// result means there is no fixed ratio.
        /// </summary>
        public static string GetPixelAspectString(PixelAspectType pixelAspectType)
        {
            switch (pixelAspectType)
            {
                case PixelAspectType.Normal:
                    return "Normal";
                case PixelAspectType.Widescreen:
                    return "Widescreen";
            }

            return String.Empty;
        }

        /// <summary>
        /// Normal gives 1.333 and Widescreen gives 1.778. Custom, and any other value, gives 0
        /// rather than a ratio.
        /// </summary>
        public static double GetPixelAspect(PixelAspectType resType)
        {
            switch (resType)
            {
                case PixelAspectType.Normal:
                    return 4.0 / 3.0;
                case PixelAspectType.Widescreen:
                    return 16.0 / 9.0;
                default:
                    return 0;
            }
        }

        //data cache
        public static string Name
        {
            get
            {
                return "PixelAspect";
            }
        }

        //capture
        public static string Capture
        {
            // Unlike the other classes, this capture label differs from Name ("PixelAspect"), so
            // the two keys cannot be swapped for one another.
            get
            {
                return "Frame Aspect";
            }
        }
    }

    public class FrameLength
    {
        public enum FrameLengthType
        {
            NTSC = 0,
            PAL = 1,
        }

        public static FrameLengthType Default
        {
            get
            {
                return FrameLengthType.NTSC;
            }
        }

        /// <summary>
        /// This returns seconds per frame. NTSC is 1001/30000, about 0.0333667 s or 29.97 frames
        /// per second, and PAL is 0.04 s or 25 frames per second. Unlisted values fall back to
        /// NTSC, matching Default.
        /// </summary>
        public static double GetFrameLength(FrameLengthType frameLengthType)
        {
            switch (frameLengthType)
            {
                case FrameLengthType.NTSC:
                    return 1001.0 / 30000.0;
                case FrameLengthType.PAL:
                    return 1.0 / 25.0;
                default:
                    return 1001.0 / 30000.0;
            }
        }

        /// <summary>
        /// The text is the same fraction that GetFrameLength evaluates, written as an expression,
        /// so "1001.0 / 30000.0" is 0.0333667 s. It is not the fps figure.
        /// </summary>
        public static string GetFrameLengthString(FrameLengthType frameLengthType)
        {
            switch (frameLengthType)
            {
                case FrameLengthType.NTSC:
                    return "1001.0 / 30000.0";
                case FrameLengthType.PAL:
                    return "1.0 / 25.0";
                default:
                    return "1001.0 / 30000.0";
            }
        }

        //data cache
        public static string Name
        {
            get
            {
                return "FrameLength";
            }
        }

        //capture
        public static string Capture
        {
            get
            {
                return "FrameLength";
            }
        }
    }

    public class Interlace
    {
        public static InterlacedType Default
        {
            get
            {
                // This matches the default branch of GetInterlacedTypeString, so an unknown value
                // prints as the default type.
                return InterlacedType.OddLinesOnEvenFields;
            }
        }

        /// <summary>
        /// Each name equals the enum member name, so the result can be parsed back with Enum.Parse.
        /// </summary>
        public static string GetInterlacedTypeString(InterlacedType interlacedType)
        {
            switch (interlacedType)
            {
                case InterlacedType.Progressive:
                    return "Progressive";
                case InterlacedType.OddLinesOnOddFields:
                    return "OddLinesOnOddFields";
                case InterlacedType.OddLinesOnEvenFields:
                    return "OddLinesOnEvenFields";
                default:
                    return "OddLinesOnEvenFields";
            }
        }

        //data cache
        public static string Name
        {
            get
            {
                return "InterlacedType";
            }
        }

        //capture
        public static string Capture
        {
            get
            {
                return "InterlacedType";
            }
        }
    }
    #endregion

    public abstract class LockedMediaUsageEventArgs : EventArgs
    {
        public abstract Guid MediaGuid { get; set; }
        public abstract string FeatureName { get; set; }
        public abstract string FeatureUsage { get; set; }
        /// <summary>
        /// Handlers grant or refuse use; the raiser reads the final value back.
        /// </summary>
        public abstract bool Permitted { get; set; }
    }

    public class MediaFeatureActivationEventArgs : EventArgs
    {
        /// <summary>
        /// FeatureId is a public field left at 0 unless the raiser assigns it, so 0 cannot tell an
        /// unset id from feature 0.
        /// </summary>
        public UInt32 FeatureId;
    }

    public class MediaAuxInitUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The values are stored as given, with no range or null checks, so percentage is not
        /// clamped.
        /// </summary>
        public MediaAuxInitUpdateEventArgs(string fileName, string text, double percentage)
        {
            FileName = fileName;
            Text = text;
            Percentage = percentage;
        }

        public string FileName { get; private set; }
        public string Text { get; private set; }
        public double Percentage { get; private set; }
        /// <summary>
        /// Cancel is the only member a handler can change, while the other values are fixed at
        /// construction. Whoever raises the event reads Cancel after the handlers have run.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
