/*
 * Plain data holders for conversion settings, clips, tracks and media entries, all with public
 * fields and empty constructors. Nothing is validated or preset, so after construction every
 * string and the Clips list are null, and every number and flag is zero or false until a caller
 * fills it in. The clip classes share BaseClip's fields, and a TrackInfo holds any mix of clip
 * kinds through one BaseClip list.
 */
using System.Collections.Generic;

namespace Cyrofen.TaltaNia.MultiCam
{
    public class ConvertSetttings
    {
        public uint trackLockedState;
        public string tvSystemType;
        public double frameLength;
        public int txDuration;
        public string txName;
        public string txID;
        public int autoApply;
        public string audioSourceName;
        public string multiXML;
        public uint pixelX;
        public uint pixelY;
        public double pixelAspect;

        public ConvertSetttings()
        {
        }
    }

    /// <summary>
    /// Fields common to every clip kind; TxClip, VideoClip, VirtualClip and AudioClip extend it
    /// directly, and ColorClip extends it through VideoClip.
    /// </summary>
    public class BaseClip
    {
        public int index;
        public double beginTime;
        public double duration;
        public double markInTime;
        public string name;
        public string guid;
        public string id;
        public double clipIn;
        public double clipOut;
        public string sourcePath;
        public bool ignoreTrimIn;
        public bool ignoreTrimOut;
        public double ignoreTrimInPos;
        public double ignoreTrimOutPos;
        public string fullPath;

        public BaseClip()
        {
        }
    }

    public class TxClip : BaseClip
    {
        public string singleSourceTxPosition;
        public bool isSingleSourceTx;

        public TxClip() : base()
        {
        }
    }

    public class VideoClip : BaseClip
    {
        public string sourceTrack;
        public uint indexTrack;
        public double fadeInTime;
        public double fadeOutTime;
        public string fadeInName;
        public string fadeOutName;
        public double overlayZoomRatioX;
        public double overlayZoomRatioY;
        public double overlayAnchorX;
        public double overlayAnchorY;
        public double rotateDegress;
        public double durationWOTX;
        public double markInTimeWOTX;
        public double beginTimeWOTX;
        public bool disableAudio;

        public VideoClip() : base()
        {
        }
    }

    /// <summary>
    /// Adds nothing to VideoClip, so only its runtime type sets it apart; a ColorClip also passes a
    /// test for VideoClip, so check ColorClip first where the two must be told apart.
    /// </summary>
    public class ColorClip : VideoClip {
        public ColorClip(): base()
        {
        }
    }

    /// <summary>
    /// Declares its own sourceTrack and indexTrack instead of inheriting them from VideoClip, so
    /// code that handles both kinds must read each type's own fields.
    /// </summary>
    public class VirtualClip : BaseClip
    {
        public string sourceTrack;
        public uint indexTrack;
        public double sourceBeginTime;

        public VirtualClip() : base()
        {
        }
    }

    public class AudioClip : BaseClip
    {
        public bool disableAudio;

        public AudioClip() : base()
        {
        }
    }

    public class TrackInfo
    {
        public int trackIndex;
        public string trackName;
        /// <summary>
        /// Typed as BaseClip so one list can hold any clip subclass; it is null after construction,
        /// so a caller must create it before adding clips.
        /// </summary>
        public List<BaseClip> Clips;
        public bool Virtual;
        public bool Visiable;
        public bool Audio;

        public TrackInfo()
        {
        }
    }

    public class MediaInfo
    {
        public string type;
        public string fileFullPath;
        public string filePath;
        public string fileName;
        public string fileGuid;
        public string fileCRC;
        public string fileID;
        public string fileNameWithoutExtension;
        public string trackName;
        public double beginTime;
        public uint trackIndex;
        public double fileDuration;

        public MediaInfo()
        {
        }
    }
}
