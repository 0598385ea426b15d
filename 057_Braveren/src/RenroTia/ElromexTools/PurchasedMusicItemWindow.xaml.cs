/*
 * Dialog that shows one purchase item's title, artist, price and sales price. Buy hands the item's
 * record id to the IPurchaseMusicManager service and sets DialogResult true only if that purchase
 * succeeds. The EULA link opens the item's EULA through Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System.Diagnostics;

namespace Braveren.RenroTia.ElromexTools
{
    public partial class PurchasedMusicItemWindow : BraverenWindow
    {
        private string purchaseId;
        private bool isRefreshCurView;
        private IDbObject _dbObject;

        public PurchasedMusicItemWindow(PurchaseInfoItem item, bool isRefresh = false)
        {
            InitializeComponent();
           
            PurchasedTitle.Text = item.Title;
            PurchasedArtist.Text = item.Artist;
            PurchasedPrice.Content = item.Price;
            SalesPrice.Text = item.SalesPrice;
            // Kept as a string and converted to uint only when Buy is clicked, so a non-numeric id
            // throws at that point.
            purchaseId = item.PurchaseID;
            // Passed on to the purchase manager as its last argument, and its effect is decided
            // there.
            isRefreshCurView = isRefresh;

            _dbObject = item.DbObject;

        }

       
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private bool PurchaseTripleScoopMusic(uint recordId)
        {
            var purchaseManager = PublicInterface.Get<IPurchaseMusicManager>();

            // Returns false when no purchase manager is registered, so Buy then closes without
            // setting DialogResult.
            return purchaseManager != null && purchaseManager.PurchaseMuisc(this, recordId,"PurchasedButton",isRefreshCurView);
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            if (PurchaseTripleScoopMusic(Convert.ToUInt32(purchaseId)))
            {
                this.DialogResult = true;
            }

            // The window closes whether or not the purchase succeeded, and the outcome shows only
            // in DialogResult.
            this.Close();
        }


        private void EULAHypeLink_OnClick(object sender, RoutedEventArgs e)
        {
            string hyperLink = PurchaseMusicItem.GetEULA(_dbObject);
            try
            {
                // A failure to start the link is logged and otherwise ignored, so the dialog stays
                // open.
                Process.Start(hyperLink);
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(RD.User, RD.Error, ex.ToString());
            }
        }
    }
}
