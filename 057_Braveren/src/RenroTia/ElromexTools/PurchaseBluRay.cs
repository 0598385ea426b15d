using System;
using IPPCS;

namespace Braveren.RenroTia.ElromexTools
{
	public class PurchaseBluRay : PurchaseItem
	{
        //------------------------------------------------------------------------
		// DATA
        //------------------------------------------------------------------------
        private const string _BluRayInstallerKey = "PSInstaller";
        private const string _BluRayFeatureKey = "Feature";
        private const string _BluRayFeatureValue = "Blu-ray Authoring";
        private const string _BluRayCategoryName = "1";

        //------------------------------------------------------------------------
		// PROPERTIES
		//------------------------------------------------------------------------

		public static string BluRayInstallerKey				{ get { return _BluRayInstallerKey; } }
		public static string BluRayFeatureKey				{ get { return _BluRayFeatureKey; } }
		public static string BluRayFeatureValue				{ get { return _BluRayFeatureValue; } }
        public static string BluRayCategoryName { get { return _BluRayCategoryName; } }

		//------------------------------------------------------------------------
        // METHODS
		//------------------------------------------------------------------------
        private string GetTrackingItemName(string itemId)
        {
            // The doubled braces are literal here because this is plain concatenation, not a
            // format string. For id "42" the result is "purchaseItem:{{42}}".
            if (String.IsNullOrEmpty(itemId) == true)
                return String.Empty;
            else
                return ("purchaseItem:{{" + itemId + "}}");
        }

        private string GeTextraInfo(string source)
        {
            if (String.IsNullOrEmpty(source) == true)
                return String.Empty;
            else
                return ("UIState=" + source);
        }

		public bool PurchaseBD(System.Windows.Window parentWindow, string source)
		{
			// Early out if the user has already enabled the functionality, through an IPP registration key.
            if (JalreVia.GetIPPRegistration()) return true;

			// Get Blu-Ray measurements of interest
			IPP_Metadata bluRayFeatureMD;
			bluRayFeatureMD = new IPP_Metadata();

			// Retrieve the item that interests us, by matching this item identification system.
			bluRayFeatureMD.key		= BluRayFeatureKey ;	// "Feature";
			bluRayFeatureMD.value	= BluRayFeatureValue;	// "Blu-ray Authoring";

			// The item is found by its "Feature" metadata, so its store id is never hard-coded.
			IPP_Item item = GetItem(bluRayFeatureMD);
            if (item == null) return false;

            string trackingItemName = GetTrackingItemName(item.id);
            string extraInfo = GeTextraInfo(source);
            // Tracking happens only when a source is given. The purchase goes ahead either way.
            if (!String.IsNullOrEmpty(trackingItemName) && !String.IsNullOrEmpty(extraInfo))
            {
                TrackUserAction(trackingItemName, IPP_UserActionType.IPP_USER_ACTION_DETAILS, extraInfo);
            }

			// We found it - now call the base IPP functionality to buy and install this item.
            return Do(parentWindow, item.id, BluRayInstallerKey, null, true);

		}
	}
}
