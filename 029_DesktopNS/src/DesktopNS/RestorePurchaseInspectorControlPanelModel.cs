/*
 * Builds the inspector panel that restores earlier purchases. The constructor sets a fixed
 * description between spacer labels. OnActivate swaps in a fresh restore button each time the
 * panel is shown. Pressing the button collects the items to restore and hands them, with the
 * active window, to PurchaseItem.Restore. Nothing is staged, so ApplyChanges and CancelChanges
 * only defer to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.RenroTia.Api;
using Desktop;

namespace DesktopNS
{
    class RestorePurchaseInspectorControlPanelModel : InspectorControlPanelModel, IRestorePurchaseInspectorControlPanelModel, IPublicInterface
    {
        private static readonly Guid RestorePurchaseGuid = new Guid("2AC704FF-2944-4236-8DF2-607542541129");
        private static String RestorePurchaseId = "RestorePurchase";
        private static String RestorePurchaseDecsId = "RestorePurchaseDecs";
        private static String RestorePurchaseButtonId = "RestorePurchaseButton";
        private static int SpaceNumber = 128;
        /// <summary>
        /// Target width in characters that ButtonStringChange pads the button caption toward.
        /// </summary>
        private const int BUTTONSPACENUMBER = 21;
        public override Guid Id
        {
            get { return RestorePurchaseGuid; }
        }

        #region Constructors

        public RestorePurchaseInspectorControlPanelModel()
        {
            ValuePropertyBag valuePropertyBag = new ValuePropertyBag("RestorePurchase");
            ValuePropertyNonSerializableLabel valuePropertyLabel = new ValuePropertyNonSerializableLabel(
                RestorePurchaseId, string.Empty, string.Empty, string.Empty, true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName);
            // One empty label instance is reused here and below as a spacer.
            valuePropertyBag.Add(valuePropertyLabel);
            ValuePropertyNonSerializableString valuePropertyRestorePurchaseItem = new ValuePropertyNonSerializableString(
                RestorePurchaseDecsId, string.Empty, string.Empty, StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestorePurchase.Description"),
                true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            valuePropertyBag.Add(valuePropertyRestorePurchaseItem);
            valuePropertyBag.Add(valuePropertyLabel);
            valuePropertyBag.Add(valuePropertyLabel);

            PropertyBag = valuePropertyBag;
            
            // Registers this instance under the interface so other code can obtain it through
            // PublicInterface.
            PublicInterface.Publish<IRestorePurchaseInspectorControlPanelModel>(this);
        }

        #endregion

        public override void OnActivate()
        {
            ValuePropertyBag _bag = PropertyBag;
            ValuePropertyTrigger _trigger;
            // Removing the earlier button keeps repeated activations from stacking duplicates; the
            // new one is then appended at the end.
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(RestorePurchaseButtonId);
            if (_trigger != null)
            {
                _bag.RemoveProperty(_trigger);
            }

            string valuePropertyTriggerCategory = string.Empty;
            string _reseterPinnacleString = ButtonStringChange(StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestorePurchase.ButtonText"));
            _trigger = new ValuePropertyTrigger(RestorePurchaseButtonId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, true, false, null, OnRestorePurchaseControlPanel);
            _bag.Add(_trigger);
        }
        
        private string ButtonStringChange(string buttontext)
        {
            // Centres the caption with equal padding. A 9-character caption gets (21-9)/2 = 6
            // spaces per side, giving 21 characters. Captions of 20 or more characters give zero
            // or fewer spaces and come back unpadded.
            int repeatnumber = (BUTTONSPACENUMBER - buttontext.Length)/2;
            String spacestring = string.Empty;
            for (int i = 0; i < repeatnumber; i++)
            {
                spacestring += " ";
            }

            return spacestring + buttontext + spacestring;
        }

        private void OnRestorePurchaseControlPanel(ValuePropertyBase sender, string propertyname)
        {
            // Raised on every press, before the restore runs.
            this.OnPropertyChanged("HasPanelUnsavedChanges");
            Window _currentWin = null;
            // Takes the first active window; if none is active, null is passed to Restore.
            foreach (Window win in Application.Current.Windows)
            {
                if (win.IsActive)
                {
                    _currentWin = win;
                    break;
                }
            }

            IPixieHandler _purchaseItemPixiePermissions = PublicInterface.Get<IPixieHandler>();

            // Keys name the items to restore and values carry a download path; the two fixed
            // entries have no path. Entries are kept sorted by key, and Add throws on a repeated
            // key, so every key must be distinct.
            SortedList<string, string> restoremusiclist = new SortedList<string, string>();
            restoremusiclist.Add(PurchaseBluRay.BluRayInstallerKey, string.Empty);
            restoremusiclist.Add("Restore_MCLiveCapture", string.Empty);
            bool existamusic = false;
            // Each purchasable music feature adds its own entry only when it is enabled, and
            // records that music is involved.
            if (_purchaseItemPixiePermissions.IsFeatureEnabled(PixieFeatureenum.PurchaseableTripleScoopMusic))
            {
                existamusic = true;
                restoremusiclist.Add("Restore_TSM", PurchaseableTripleScoopMusic.DownloadMusicPath);
            }
            if (_purchaseItemPixiePermissions.IsFeatureEnabled(PixieFeatureenum.PurchaseableMuserkMusic))
            {
                existamusic = true;
                restoremusiclist.Add("Restore_Muserk", PurchaseableMuserkMusic.DownloadMusicPath);
            }
            
            // Restore runs on every press. The music manager is refreshed only when Restore
            // returns true and at least one music entry was added.
            if (PurchaseItem.Restore(_currentWin, restoremusiclist) && existamusic)
            {
                IPurchaseMusicManager _manager = PublicInterface.Get<IPurchaseMusicManager>();
                // If no music manager is registered, the refresh is skipped.
                if (_manager != null)
                {
                    _manager.UpdateRestore();
                }
            }
        }

        #region Public Methods

        public override bool ApplyChanges()
        {
            // The panel has no values of its own, so applying only runs the base logic.
            bool result = base.ApplyChanges();

            return result;
        }

        public override bool CancelChanges()
        {
            return base.CancelChanges();
        }
        #endregion

        #region IFunctionMenuEntry Members

        /// <summary>
        /// Returns a fixed, untranslated identifier string.
        /// </summary>
        public string Description
        {
            get
            {
                return "RestorePurchaseControlPanel";
            }
        }
        #endregion
    }
}
