// Stand-in for the usage-report adapter's effect record.
namespace UEIPCS
{
    public class UEIPEffect
    {
        public UEIPEffectType type;
        public string name;
        public string tag;
        public uint rating;
        public bool favorite;
    }
}
