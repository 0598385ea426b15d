// Stand-in for the licence library: no licence is found, so every query refuses.
using System.Collections.Generic;

namespace Braveren.Pixie
{
    public class CPixie
    {
        private static readonly List<IPixieFlushHandler> _flushHandlers = new List<IPixieFlushHandler>();

        // No licence can be opened here.
        public bool PixieInit() { return false; }
        public void PixieFree() { }

        public bool GetProductID(ref string productId) { return false; }
        public bool GetProductName(ref string productName) { return false; }
        public bool GetSerialNumber(ref string serialNumber) { return false; }
        public bool GetUpgradedID(ref string upgradeId) { return false; }
        public bool GetTrialPeriod(ref string trialDays) { return false; }
        public BetaState GetBetaPeriod(ref string expireDate) { return BetaState.BP_NOTBETA; }

        public bool IsRegistered() { return false; }
        public bool IsStudio() { return false; }
        public bool IsStudioPlus() { return false; }
        public bool IsStudioUltimate() { return false; }
        public bool IsStudioOEM() { return false; }
        public bool IsStudioTrial() { return false; }

        public bool IsFeatureMPEG2(bool showUI) { return false; }
        public bool IsFeatureMPEG4(bool showUI) { return false; }
        public bool IsFeatureH264(bool showUI) { return false; }
        public bool IsFeatureH264MVC(bool showUI) { return false; }
        public bool IsFeatureDolby51(bool showUI) { return false; }
        public bool IsFeatureDolby2(bool showUI) { return false; }
        public bool IsFeatureMP3(bool showUI) { return false; }
        public bool IsFeatureMP3Dec(bool showUI) { return false; }
        public bool IsFeatureAMR(bool showUI) { return false; }
        public bool IsFeatureAAC(bool showUI) { return false; }

        // Gives "unlocked" as true; with no licence every element stays locked.
        public bool GetCreativeElementLocking(string effectGuid, string uiGuid) { return false; }
        public bool UnlockCreativeElementWithUI(string effectGuid, string uiGuid) { return false; }
        public bool UnlockCreativeElementListWithUI(List<string> effectGuids, List<string> uiGuids) { return false; }
        public void UnlockFreeWithRegFeature() { }
        public void CheckWav(string fileName) { }

        // The registration, store and key dialogs are the licence server's: they never succeed here.
        public bool Register() { return false; }
        public bool Upgrade() { return false; }
        public bool PurchaseCategory(string categoryId) { return false; }
        public bool PurchaseKeys(string parentWindow) { return false; }
        public bool EnterKeys(string parentWindow) { return false; }
        public bool ViewKeys(string parentWindow) { return false; }
        public bool RegenerateKeys(string parentWindow) { return false; }

        /// <summary>
        /// The build number is this library's own version; it says nothing of the licence.
        /// </summary>
        public static bool GetBuildNumber(ref string buildNumber)
        {
            buildNumber = typeof(CPixie).Assembly.GetName().Version.ToString();
            return true;
        }

        // An overridden product id has no licence either.
        public static void OverridePID(string productId) { }
        public static void RegisterFeatureMatrixCreativeElement(string effectGuid, string uiGuid, bool enabled) { }

        public static void RegisterFlushHandler(IPixieFlushHandler handler)
        {
            lock (_flushHandlers)
                _flushHandlers.Add(handler);
        }

        public static void UnregisterFlushHandler(IPixieFlushHandler handler)
        {
            lock (_flushHandlers)
                _flushHandlers.Remove(handler);
        }

        public static void FlushCache()
        {
            IPixieFlushHandler[] handlers;
            lock (_flushHandlers)
                handlers = _flushHandlers.ToArray();
            foreach (IPixieFlushHandler handler in handlers)
                handler.FlushCache();
        }
    }
}
