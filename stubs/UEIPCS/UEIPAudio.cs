// Stand-in for the usage-report adapter's audio record.
namespace UEIPCS
{
    public class UEIPAudio
    {
        public string extension;
        public string format;
        public string audioCodec;
    }
}
