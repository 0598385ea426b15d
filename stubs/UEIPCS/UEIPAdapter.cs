// Stand-in for the usage-report adapter: it keeps its on/off switch in the process and records or sends nothing.
namespace UEIPCS
{
    public static class UEIPAdapter
    {
        private static bool _enabled;

        public static void Enable(bool enable) { _enabled = enable; }
        public static bool IsEnabled() { return _enabled; }
        // Nothing is ever collected for upload here.
        public static bool IsNeedUpload() { return false; }

        public static void SetProductInfo(string productName, string productId, string buildNumber, string sku, string serialNumber, string language) { }
        public static void Start() { }
        public static void Stop(bool firstTime) { }

        public static void Trace(string feature, string action) { }
        public static void ReportInstalledVersion(string version, bool activated) { }
        public static void ReportVideoInLibrary(ref UEIPVideo[] videos) { }
        public static void ReportAudioInLibrary(ref UEIPAudio[] audios) { }
        public static void ReportEffectTaggingInLibrary(ref UEIPEffect[] effects) { }
        public static void ReportVideoImportFailure(ref UEIPVideo[] videos) { }
        public static void ReportAudioImportFailure(ref UEIPAudio[] audios) { }
        public static void ReportExportPresets(ref UEIPExportPreset[] presets) { }
        public static void ReportExportFailure(ref UEIPExportPreset[] presets) { }
        public static void ReportEffects(ref UEIPEffect[] effects) { }
    }
}
