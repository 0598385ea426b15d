/*
 * Builds and queries a static list of video format presets for two standards. The static
 * constructor fills Presets, FillVideoFormatPresetList can rebuild it with the other standard
 * first, and GetPresetName and IsHighDefinition scan it in order, so the first matching preset
 * wins. The Is… helpers and GetAspectRatio classify a VideoFormat only from its pixel aspect and
 * pixel dimensions, comparing aspects within a small tolerance, and map it to one of the display
 * aspect constants.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools {
    static public partial class VideoFormatPresets {
        #region Constants

        /// <summary>
        /// Pixel aspect ratios for presets: the SD presets use the NTSC or PAL pair and every other
        /// preset uses PR_1_1.
        /// </summary>
        public const double PR_NTSC = 8.0 / 9.0;
        public const double PR_W_NTSC = 1.2;
        public const double PR_PAL = 16.0 / 15.0;
        public const double PR_W_PAL = 64.0 / 45.0;
        public const double PR_HDV = 4.0 / 3.0;
        public const double PR_1_1 = 1.0;

        /// <summary>
        /// Frame lengths in seconds, one over the frame rate: 1/25 = 0.04, 1/50 = 0.02, and
        /// 1001/30000 ≈ 0.0333667 for 29.97.
        /// </summary>
        public const double Speed_50 = 0.02;
        public const double Speed_25 = 0.04;
        public const double Speed_24 = 0.041666666666666664;
        public const double Speed_23_976 = 0.04170833333333333;
        public const double Speed_29_97 = 0.03336666666666667;
        public const double Speed_59_94 = 0.016683333333333335;
        #endregion Constants

        //
        // Returns the first registered name that exactly matches the provided VideoFormat,
        //
        public static string GetPresetName( VideoFormat videoFormat ) {
            for( int i = 0; i < Presets.Count; i++ ) {
                if( Presets[i].IsVideoFormat( videoFormat ) ) {
                    return Presets[i].Name;
                }
            }

            // Reached when no preset matches, including when Presets is empty; the name then comes
            // from the translator instead of a preset.
            return StringTranslator.GetString( "ElromexTools.VideoFormatPreset.Custom");
        }

        #region Private methods

        /// <summary>
        /// Tolerance for comparing double pixel aspects, so a stored 0.8889 still counts as 8/9,
        /// since the difference is about 0.00001.
        /// </summary>
        private const double _roundingError = 0.0001;

        public static bool IsStandard( VideoFormat vf ) {
            // Only the 4:3 SD aspects qualify. The wide SD aspects 1.2 and 64/45 do not, so SDWide
            // formats fall through to the widescreen default of GetAspectRatio.
            return vf.PixelAspect.HasValue && ( Math.Abs( vf.PixelAspect.Value - PR_NTSC ) < _roundingError
                || Math.Abs( vf.PixelAspect.Value - PR_PAL ) < _roundingError );
        }

        public static bool IsWideScreen21(VideoFormat vf ) {
            // Needs 1:1 pixels and width over height equal to 2, as with 2160/1080. A PixelY of 0
            // returns false before the division is reached.
            return (vf.PixelAspect.HasValue && vf.PixelX.HasValue && vf.PixelY.HasValue && vf.PixelY.Value != 0
                && Math.Abs( vf.PixelAspect.Value - PR_1_1 ) < _roundingError
                && vf.PixelX.Value / vf.PixelY.Value == 2);
        }

        public static bool IsSuqare( VideoFormat vf ) {
            return (vf.PixelAspect.HasValue && vf.PixelX.HasValue && vf.PixelY.HasValue && vf.PixelY.Value != 0
                && Math.Abs( vf.PixelAspect.Value - 1.0 ) < _roundingError   
                && vf.PixelX.Value == vf.PixelY.Value );
        }

        public static bool IsMobile(VideoFormat vf) {
            // Checks for 9:16 portrait by cross-multiplying: for 1080x1920, 16*1080 = 17280 =
            // 9*1920.
            return (vf.PixelAspect.HasValue && vf.PixelX.HasValue && vf.PixelY.HasValue && vf.PixelY.Value != 0
                && Math.Abs( vf.PixelAspect.Value - 1.0 ) < _roundingError
                && 16 * vf.PixelX.Value == 9 * vf.PixelY.Value );
        }

        public static double GetAspectRatio(VideoFormat vf) {
            // IsStandard runs first; a format without a pixel aspect is not standard and
            // falls through to the widescreen default.
            if( IsStandard( vf ) ) {
                return STANDARD_ASPECT_RATIO;
            }
            if( IsWideScreen21( vf ) ) {
                return WIDESCREEN21_ASPECT_RATIO;
            }
            if( IsSuqare( vf ) ) {
                return SQUARE_ASPECT_RATIO;
            }
            if (IsMobile(vf)) {
                return MOBILE_ASPECT_RATIO;
            }
            // HD1080 ends here: 1920x1080 with 1:1 pixels is not 2:1, square or 9:16, so the
            // result is 16/9.
            return WIDESCREEN_ASPECT_RATIO;
        }

        //
        // Checks if the provided VideoFormat matches a preset whose pixel aspect is 1:1 or 4:3.
        //
        public static bool IsHighDefinition( VideoFormat videoFormat ) {
            for( int i = 0; i < Presets.Count; i++ ) {
                // Uses exact == comparisons. Of the presets built below, only the 1:1 ones can
                // satisfy this, since none uses 4/3.
                if( Presets[i].IsVideoFormat( videoFormat ) 
                    && (Presets[i].VideoSourceInfo.VideoFormat.PixelAspect == VideoFormatPresets.PR_1_1 
                        || Presets[i].VideoSourceInfo.VideoFormat.PixelAspect == VideoFormatPresets.STANDARD_ASPECT_RATIO) ) {
                    return true;
                }
            }

            return false;
        }

        //
        // Checks if the provided VideoFormat is at least 3840 pixels wide and 1714 pixels high.
        //
        public static bool IsUltraHighDefinition(VideoFormat videoFormat) {
            // Compares nullable values, so the result is false if PixelX or PixelY has no value.
            return videoFormat.PixelX >= 3840 && videoFormat.PixelY >= 1714;
        }
        #endregion

        static VideoFormatPresets() {
            // Presets must exist before any lookup, so the list is built here with the default
            // standard first.
            FillVideoFormatPresetList(VideoStandard.Default);
            _defaultStandard = OutStandard.None;
        }
        //
        // Fills Presets: the presets of the given standard first, then those of the other one, so
        // Presets[0] is the default format of the given standard. SECAM and Auto count as PAL.
        //
        public static void FillVideoFormatPresetList( VideoStandard standard ) {
            // A new list is built and assigned at the end, so the previous Presets is not changed
            // while the new one is filled.
            List<Preset> presets = new List<Preset>();
            // Any standard other than NTSC puts PAL first.
            bool ntscFirst = VideoStandard.NTSC.Equals( standard );
            AddStandardPresets( presets, ntscFirst ? VideoStandard.NTSC : VideoStandard.PAL );
            AddStandardPresets( presets, ntscFirst ? VideoStandard.PAL : VideoStandard.NTSC );
            Presets = presets;
        }

        private static void AddStandardPresets( List<Preset> presets, VideoStandard standard ) {
            bool ntsc = VideoStandard.NTSC.Equals( standard );
            // For example, NTSC gives 29.97 fps, 59.94 for HD720 and 720x480 SD; PAL gives 25, 50
            // and 720x576.
            double speed = ntsc ? Speed_29_97 : Speed_25;
            double doubleSpeed = ntsc ? Speed_59_94 : Speed_50;
            string rate = ntsc ? "29.97" : "25";
            string doubleRate = ntsc ? "59.94" : "50";
            uint sdHeight = ntsc ? 480u : 576u;

            // Adds eight presets per standard, sixteen after FillVideoFormatPresetList. This order
            // decides which preset GetPresetName and IsHighDefinition reach first.
            AddPreset( presets, standard, "HD1080", 1920, 1080, PR_1_1, speed, rate );
            AddPreset( presets, standard, "HD720", 1280, 720, PR_1_1, doubleSpeed, doubleRate );
            AddPreset( presets, standard, "UHD", 3840, 2160, PR_1_1, speed, rate );
            AddPreset( presets, standard, "SD", 720, sdHeight, ntsc ? PR_NTSC : PR_PAL, speed, rate );
            AddPreset( presets, standard, "SDWide", 720, sdHeight, ntsc ? PR_W_NTSC : PR_W_PAL, speed, rate );
            AddPreset( presets, standard, "Wide21", 2160, 1080, PR_1_1, speed, rate );
            AddPreset( presets, standard, "Square", 1080, 1080, PR_1_1, speed, rate );
            AddPreset( presets, standard, "Mobile", 1080, 1920, PR_1_1, speed, rate );
        }

        private static void AddPreset( List<Preset> presets, VideoStandard standard, string name, uint pixelX, uint pixelY, double pixelAspect, double frameLength, string rate ) {
            VideoSourceInfo info = new VideoSourceInfo();
            info.VideoFormat.PixelX = pixelX;
            info.VideoFormat.PixelY = pixelY;
            info.VideoFormat.PixelAspect = pixelAspect;
            info.VideoFormat.FrameLength = frameLength;
            info.FrameStart = 0.0;
            // Keys are built from the arguments. For example, HD1080 at 29.97 gives a size key
            // ending in Size.1920x1080 and a rate key ending in Framerate.29.97.
            presets.Add( new Preset( "ElromexTools.VideoFormatPreset." + name,
                                     "ElromexTools.VideoFormatPreset.Size." + pixelX + "x" + pixelY,
                                     "ElromexTools.VideoFormatPreset.Framerate." + rate,
                                     info, standard,
                                     "ElromexTools.VideoFormatPreset." + ( VideoStandard.NTSC.Equals( standard ) ? "NTSC" : "PAL" ) ) );
        }

        //
        // Gets the registered Video Format presets.
        //
        public static List<Preset> Presets { get; private set; }

        /// <summary>
        /// Display aspect ratios returned by GetAspectRatio: 4/3, 16/9, 2/1, 1/1 and 9/16 = 0.5625.
        /// </summary>
        public const double STANDARD_ASPECT_RATIO = PR_HDV;
        public const double WIDESCREEN_ASPECT_RATIO = 1.7777777777777777;
        public const double WIDESCREEN21_ASPECT_RATIO = 2;
        public const double SQUARE_ASPECT_RATIO = 1;
        public const double MOBILE_ASPECT_RATIO = 0.5625;
        
        /// <summary>
        /// Set to OutStandard.None by the static constructor after the presets are filled.
        /// </summary>
        public static OutStandard _defaultStandard;
    }
}
