// Stand-in for the usage-report adapter's export preset record.
namespace UEIPCS
{
    public class UEIPExportPreset
    {
    }
}
