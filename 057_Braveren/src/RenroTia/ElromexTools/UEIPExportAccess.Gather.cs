/*
 * Copies the export settings held in this class's fields into a new preset record, then hands that
 * record back to the caller as the only entry of a fresh array.
 */
namespace Braveren.RenroTia.ElromexTools
{
    public partial class UEIPExportAccess
    {
        /// <summary>
        /// Puts the export settings collected so far into one report record.
        /// </summary>
        private void GatherExportInfo(ref UEIPCS.UEIPExportPreset[] exportPreset)
        {
            UEIPCS.UEIPExportPreset preset = new UEIPCS.UEIPExportPreset();
            preset.format = _format;
            preset.videoCodec = _videoCodec;
            preset.audioCodec = _audioCodec;
            preset.width = _width;
            preset.height = _height;
            preset.bitrate = _bitrate;
            preset.framerate = _framerate;
            preset.scanType = _scanType;
            preset.exportType = _exportType;
            preset.exportPreset = _exportPreset;
            preset.exportFileName = _exportFileName;
            preset.trackNumber = _trackNumber;
            preset.videoCountInTrack = _videoCountInTrack;
            preset.audioCountInTrack = _audioCountInTrack;
            preset.isSampleProject = _isSampleProject;
            // The caller's array is replaced, not filled. Whatever array was passed in, of any
            // length, is dropped, and the caller always ends up with exactly one preset.
            exportPreset = new UEIPCS.UEIPExportPreset[] { preset };
        }
    }
}
