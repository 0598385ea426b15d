// Stand-in for the in-product purchase adapter's welcome window notifications.
namespace IPPCS
{
    public enum IPP_Notifications
    {
        IPP_Notify_Visibility
    }
}
