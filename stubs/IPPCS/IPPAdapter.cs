// Stand-in for the in-product purchase adapter: no store is reachable, so nothing is offered, bought or installed.
using System;

namespace IPPCS
{
    public static class IPPAdapter
    {
        public static IPP_Result Initialize(string vendorId, string language, string folder, bool offline, string appInfo)
        {
            return IPP_Result.IPP_RESULT_SUCCESS;
        }

        public static IPP_Result Uninitialize()
        {
            return IPP_Result.IPP_RESULT_SUCCESS;
        }

        // The catalogue comes from the store, which is not there: it is empty.
        public static IPP_Result GetItems(out IPP_CategoryNode categories)
        {
            categories = new IPP_CategoryNode();
            return IPP_Result.IPP_RESULT_SUCCESS;
        }

        // Unpaid: no purchase, install or restore goes through.
        public static IPP_Result Buy(IntPtr parent, string itemId, string currencyCode)
        {
            return IPP_Result.IPP_INVALID_REQUEST;
        }

        public static IPP_Result BuyAndInstallItem(IntPtr parent, string itemId, string currencyCode, string installKey, string installFolder)
        {
            return IPP_Result.IPP_INVALID_REQUEST;
        }

        public static IPP_Result Install(string itemId, string installKey, string installFolder, string commandLineVars, bool async, object context)
        {
            return IPP_Result.IPP_INVALID_REQUEST;
        }

        public static IPP_Result RestorePurchases(IntPtr parent, string currencyCode, RestorePurchasesCallback callback)
        {
            return IPP_Result.IPP_INVALID_REQUEST;
        }

        public static IPP_Result TrackUserAction(string itemName, IPP_UserActionType actionType, string extraInfo)
        {
            return IPP_Result.IPP_RESULT_SUCCESS;
        }

        // The store's welcome window is not there.
        public static IntPtr CreateWelcomeWindow(IntPtr parent, IPP_WelcomeScreenInitInfo info)
        {
            return IntPtr.Zero;
        }

        public static void DestroyWelcomeWindow(IntPtr window) { }

        public static void NotifyWelcomeWindow(IntPtr window, IPP_Notifications notification, int value) { }
    }
}
