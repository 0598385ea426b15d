using System.Text;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.ElromexTools
{
    public static partial class VideoFormatPresets
    {
        /// <summary>
        /// Represents a preset video format.
        /// </summary>
        public class Preset
        {
            /// <summary>
            /// Gets the name of the format.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the size of the format.
            /// </summary>
            public string Size { get; private set; }

            /// <summary>
            /// Gets the frame rate of the format.
            /// </summary>
            public string Framerate { get; private set; }

            /// <summary>
            /// Gets or sets a <see cref="Braveren.PinnacleServices.VideoSourceInfo"/> that holds a <see cref="Braveren.PinnacleServices.VideoFormat"/> that represents the preset.
            /// </summary>
            public VideoSourceInfo VideoSourceInfo { get; set; }

            /// <summary>
            /// Gets or sets the <see cref="VideoStandard">standard</see> of the preset.
            /// </summary>
            public VideoStandard Standard { get; set; }

            /// <summary>
            /// Creates a preset.
            /// </summary>
            /// <param name="nameUid">The UID of the format name string.</param>
            /// <param name="sizeUid">The UID of the format size string.</param>
            /// <param name="framerateUid">The UID of the format frame rate string.</param>
            /// <param name="videoSourceInfo"><see cref="Braveren.PinnacleServices.VideoSourceInfo"/> used to identify the <see cref="VideoStandard">standard</see>.</param>
            /// <param name="standard">The <see cref="VideoStandard">standard</see> of the preset.</param>
            /// <param name="nameSuffixUid">The UID of an optional format name suffix.</param>
            public Preset(string nameUid, string sizeUid, string framerateUid, VideoSourceInfo videoSourceInfo, VideoStandard standard, string nameSuffixUid = null)
            {
                // The name is looked up once here; later language changes do not update it.
                Name = StringTranslator.GetString(nameUid);
                // A null suffix UID leaves the name as the base string only.
                if (nameSuffixUid != null)
                {
                    Name += StringTranslator.GetString(nameSuffixUid);
                }

                // Size and frame rate hold display text, not values; compare formats through
                // IsVideoFormat instead.
                Size = StringTranslator.GetString(sizeUid);
                Framerate = StringTranslator.GetString(framerateUid);
                VideoSourceInfo = videoSourceInfo;
                Standard = standard;
            }

            /// <summary>
            /// Tells if a specified <see cref="Braveren.PinnacleServices.VideoFormat"/> corresponds to this preset or not.
            /// </summary>
            /// <returns><b>true</b> if the specified <see cref="Braveren.PinnacleServices.VideoFormat"/> corresponds to this preset, <b>false</b> otherwise.</returns>
            public bool IsVideoFormat(VideoFormat videoFormat)
            {
                // Throws if VideoSourceInfo has been set to null.
                VideoSourceInfo s = VideoSourceInfo;
                // Bitrate is ignored, so presets differing only in bitrate match the same format.
                return s.VideoFormat.EqualsIgnoreBitrate(videoFormat);
            }
        }
    }
}
