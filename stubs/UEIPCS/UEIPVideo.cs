// Stand-in for the usage-report adapter's video record.
namespace UEIPCS
{
    public class UEIPVideo
    {
        public string extension;
        public string format;
        public string videoCodec;
        public string audioCodec;
    }
}
