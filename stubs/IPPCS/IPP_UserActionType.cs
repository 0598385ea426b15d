// Stand-in for the in-product purchase adapter's tracked user actions.
namespace IPPCS
{
    public enum IPP_UserActionType
    {
        IPP_USER_ACTION_DETAILS,
        IPP_UserAction_Preview,
        IPP_UserAction_License,
        UserActionTypeExtraText
    }
}
