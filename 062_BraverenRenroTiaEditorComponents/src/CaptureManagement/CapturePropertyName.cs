/*
 * String keys for capture settings properties, with a prefix test telling capture keys from
 * others.
 */
using System;

// NG Studio
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Import;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    /// <summary>
    /// Names of capture settings properties.
    /// </summary>
    public static class CapturePropertyName
    {
        /// <summary>
        /// This key and StopCapturingOnSiganlEnds lack the "capture_" prefix, so IsCaptureProperty
        /// returns false for them.
        /// </summary>
        public static readonly string VideoSettingsDictionary = "video_settings_dictionary";

        public static readonly string CaptureFormat = "capture_format";

        public static readonly string CaptureMode = "capture_mode";

        public static readonly string StopCapturingOnSiganlEnds = "stop_on_signal_ends";

        public static readonly string SceneDetectionMethod = "capture_scenedetect_method";

        public static readonly string SceneDetectionInterval = "capture_scenedetect_interval";


        /// <summary>
        /// A case-sensitive prefix check: "capture_format" gives true, "stop_on_signal_ends" false.
        /// A null name throws.
        /// </summary>
        public static bool IsCaptureProperty(string propertyName)
        {
            return propertyName.StartsWith("capture_");
        }        
    }
}
