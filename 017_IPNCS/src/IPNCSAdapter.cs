using System;
using System.Runtime.InteropServices;

namespace IPNCS
{
    /// <summary> Union Installer notification callback. </summary>
    /// <param name="isUpdateAvaliable"> true if update is available. </param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void CheckUpdateStatusNotify(
        [MarshalAs(UnmanagedType.I1)] bool isUpdateAvaliable);

    /// <summary>
    /// These are static wrappers over IPN.dll. The check methods return at once. A true return only
    /// means the request was accepted, and the answer arrives later through notify.
    /// </summary>
    public class IPNCSAdapter
    {
        /// <summary>
        /// Check and show the create if a new update for the particular
        /// TLA, language optional and version.
        /// Once the UnionInstaller has confirmed that the update was possible,
        /// it returns TRUE and the notify fucn will be called with the result.
        /// </summary>
        /// <param name="product"> Product to check on the IPN server</param>
        /// <param name="language"> Language to check on the IPN server</param>
        /// <param name="TLA"> TLA to check on the IPN server</param>
        /// <param name="version"> Version to check on the IPN server</param>
        /// <param name="notify"> Notification function called when the check is done</param>
        /// <returns></returns>
        public static bool CheckUpdate(
            string product,
            string language,
            string TLA,
            string version,
            CheckUpdateStatusNotify notify)
        {
            // The context handed back to this lambda is the GCHandle allocated below. Freeing it
            // here releases the delegate after the one callback it is meant to receive. The
            // callback must therefore arrive at most once per call.
            CheckUpdateStatusDelegate dgate = (isUpdateAvaliable, pContext) =>
            {
                notify(isUpdateAvaliable);
                // This comes after notify so the handle is released once the caller has its
                // result. If notify throws, this line is skipped and the handle stays allocated.
                GCHandle.FromIntPtr(pContext).Free();
            };

            // The handle keeps this delegate reachable while only native code holds it. Without it
            // the collector could reclaim the delegate and its thunk before the callback fires.
            // The handle's address goes to native code as the context, and that is how the
            // callback finds the handle to free.
            var handle = GCHandle.Alloc(dgate);
            bool result = NativeMethods.IPN_CheckUpdate(
                product,
                language,
                TLA,
                version,
                dgate,
                GCHandle.ToIntPtr(handle));
            // A false result means the native side accepted no request, so this code expects no
            // callback and nothing else would free the handle. On true, ownership of the handle
            // passes to the callback.
            if (false == result)
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Check and show the create for the specified feature on IPN server .
        /// Once the UnionInstaller has confirmed that the update was possible,
        /// it returns TRUE and the notify fucn will be called with the result.
        /// </summary>
        /// <param name="checkLink">URL to check for the feature.</param>
        /// <param name="notify">Notification function called when the check is done</param>
        /// <returns></returns>
        public static bool FeatureEnabled(
            string checkLink,
            CheckUpdateStatusNotify notify)
        {
            bool result = false;
            CheckUpdateStatusDelegate dgate = (isFeatureEnable, pContext) =>
            {
                notify(isFeatureEnable);
                GCHandle.FromIntPtr(pContext).Free();
            };

            // This has the same lifetime rule as CheckUpdate: the delegate stays rooted until the
            // native callback frees the handle through its context.
            var handle = GCHandle.Alloc(dgate);
            result = NativeMethods.IPN_FeatureEnabled(checkLink, dgate, GCHandle.ToIntPtr(handle));
            // When the native side rejects the request, no callback is expected, so the handle is
            // freed here to avoid a leak.
            if(false == result)
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Check and show the version update for a particular TLA, language optional and version.
        /// Once the UnionInstaller has confirmed that the update was possible,
        /// it returns TRUE and the notify fucn will be called with the result.
        /// </summary>
        /// <param name="product"> Product to check on the IPN server</param>
        /// <param name="language"> Language to check on the IPN server</param>
        /// <param name="TLA"> TLA to check on the IPN server</param>
        /// <param name="buildNum"> BuildNum to check on the IPN server</param>
        /// <param name="version"> Version to check on the IPN server</param>
        /// <param name="notify"> Notification function called when the check is done</param>
        /// <returns></returns>
        public static bool CheckVersionUpdate(
            string product,
            string language,
            string TLA,
            string buildNum,
            string version,
            CheckUpdateStatusNotify notify)
        {
            CheckUpdateStatusDelegate dgate = (isUpdateAvaliable, pContext) =>
            {
                notify(isUpdateAvaliable);
                GCHandle.FromIntPtr(pContext).Free();
            };

            // The delegate stays rooted until the callback frees this handle. The handle is freed
            // below if the native call returns false.
            var handle = GCHandle.Alloc(dgate);
            bool result = NativeMethods.IPN_CheckVersionUpdate(
                product,
                language,
                TLA,
                buildNum,
                version,
                dgate,
                GCHandle.ToIntPtr(handle));
            // On false no callback is expected, so the handle is released here. On true the lambda
            // above owns it.
            if (false == result)
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Display IPN update page for the particular TLA, language optional and version.
        /// Optional version.
        /// </summary>
        /// <param name="product"> Product to check on the IPN server</param>
        /// <param name="language"> Language to check on the IPN server</param>
        /// <param name="TLA"> TLA to check on the IPN server</param>
        /// <param name="version"> Version to check on the IPN server</param>
        /// <returns></returns>
        public static bool ShowUpdatePage(
            string product,
            string language,
            string TLA,
            string version)
        {
            // This call is synchronous, so there is no callback and no handle to manage.
            return NativeMethods.ShowUpdatePage(product, language, TLA, version);
        }

        /// <summary>
        /// Display IPN update page for the particular TLA, language optional and version.
        /// </summary>
        /// <param name="product"> Product to check on the IPN server</param>
        /// <param name="language"> Language to check on the IPN server</param>
        /// <param name="TLA"> TLA to check on the IPN server</param>
        /// <param name="BuildNum"> BuildNum to check on the IPN server</param>
        /// <param name="version"> Version to check on the IPN server</param>
        /// <returns></returns>
        public static bool ShowVersionUpdatePage(
            string product,
            string language,
            string TLA,
            string BuildNum,
            string version)
        {
            return NativeMethods.ShowVersionUpdatePage(product, language, TLA, BuildNum, version);
        }

        /// <summary>
        /// This private delegate is the shape native code calls, with the context pointer as its
        /// second argument. The public CheckUpdateStatusNotify delegate carries only the result.
        /// </summary>
        private delegate void CheckUpdateStatusDelegate(
            [MarshalAs(UnmanagedType.I1)] bool isUpdateAvaliable,
            IntPtr pContext);

        private class NativeMethods
        {
            /// <summary>
            /// With CharSet.Unicode, strings are marshaled as UTF-16 for every entry point in this
            /// class. The I1 return means the native function returns a one-byte boolean.
            /// </summary>
            [DllImport("IPN.dll", EntryPoint = "IPN_CheckUpdate", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool IPN_CheckUpdate(
                string product,
                string language,
                string TLA,
                string version,
                CheckUpdateStatusDelegate callback,
                IntPtr context);

            [DllImport("IPN.dll", EntryPoint = "IPN_FeatureEnabled", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool IPN_FeatureEnabled(
                string url,
                CheckUpdateStatusDelegate callback,
                IntPtr context);

            [DllImport("IPN.dll", EntryPoint = "IPN_CheckVersionUpdate", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool IPN_CheckVersionUpdate(
                string product,
                string language,
                string TLA,
                string buildNum,
                string version,
                CheckUpdateStatusDelegate callback,
                IntPtr context);

            [DllImport("IPN.dll", EntryPoint = "IPN_ShowUpdatePage", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowUpdatePage(
                string product,
                string language,
                string TLA,
                string version);

            [DllImport("IPN.dll", EntryPoint = "IPN_ShowVersionUpdatePage", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowVersionUpdatePage(
                string product,
                string language,
                string TLA,
                string BuildNum,
                string version);
        }
    }
}
