// Stand-in for the usage-report adapter's export preset record.
namespace UEIPCS
{
    public class UEIPExportPreset
    {
        public string format;
        public string videoCodec;
        public string audioCodec;
        public string width;
        public string height;
        public string bitrate;
        public string framerate;
        public string scanType;
        public string exportType;
        public string exportPreset;
        public string exportFileName;
        public uint trackNumber;
        public uint videoCountInTrack;
        public uint audioCountInTrack;
        public bool isSampleProject;
    }
}
