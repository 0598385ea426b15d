/*
 * RCM events: RCM_Move is zero, RCM_Click one.
 */
namespace Braveren.TaltaNia
{
    public enum eRCMEvent
    {
        RCM_Move,
        RCM_Click
    }
}
