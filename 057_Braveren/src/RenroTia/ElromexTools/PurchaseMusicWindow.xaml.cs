/*
 * Window that lists PurchaseInfoItem rows and lets the user buy each one through the published
 * IPurchaseMusicManager, closing once every row is purchased. Each row's Buy and EULA buttons
 * carry the purchase id in Tag, which the handlers match against ItemList. After load, the width
 * becomes a fixed 610 plus the measured width of the EULA label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetWatcherService;

// INotifyPropertyChanged adds event handling capability to notify
// interested classes that a class is changing.
using System.ComponentModel;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Interaction logic for PurchaseMusicWindow.xaml
    /// </summary>
    public partial class PurchaseMusicWindow : BraverenWindow, INotifyPropertyChanged
    {
		/// <summary>
		/// A copy of the caller's list, so adding or removing entries there later does not change
		/// the rows shown; the item objects themselves are shared.
		/// </summary>
		private List<PurchaseInfoItem> _itemList;
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// A null list gives an empty dialog, which IsBuyAllTripleScoopMusic already counts as all
        /// bought.
        /// </summary>
        public PurchaseMusicWindow(List<PurchaseInfoItem> items)
        {
            this.InitializeComponent();
            _itemList = new List<PurchaseInfoItem>();
            if (items != null)
            {
                _itemList.AddRange(items);
            }

            this.OnPropertyChanged("ItemList");
        }

        public List<PurchaseInfoItem> ItemList
        {
            get { return _itemList; }
        }

        /// <summary>
        /// Width is set here because the row containers measured by EULAStringWidth only exist once
        /// the window has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
	        this.Width = this.DesignWidth;
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ContinueAnyway_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns false when no manager is published. The "Export" source makes the manager store
        /// the record id in PurchaseRecordID.
        /// </summary>
        private bool PurchaseTripleScoopMusic(uint recordId)
        {
            IPurchaseMusicManager manager = PublicInterface.Get<IPurchaseMusicManager>();
            if (manager == null)
            {
                return false;
            }

            return manager.PurchaseMuisc(this, recordId, "Export", false);
        }

        /// <summary>
        /// Returns true for an empty list; otherwise stops at the first unpurchased row.
        /// </summary>
        private bool IsBuyAllTripleScoopMusic()
        {
            for (int i = 0; i < ItemList.Count; ++i)
            {
                if (!ItemList[i].IsPurchased)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// PurchaseID is parsed with Convert.ToUInt32, so it must be a decimal record id. A failed
        /// purchase sets IsPurchased back to false. The all-bought check runs after every click, so
        /// the dialog closes itself once the last row succeeds.
        /// </summary>
        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            Button purchasebutton = sender as Button;
            if (purchasebutton != null)
            {
                for (int i = 0; i < ItemList.Count; ++i)
                {
	                if (ItemList[i].PurchaseID.Equals(purchasebutton.Tag.ToString()))
	                {
		                ItemList[i].IsPurchased = PurchaseTripleScoopMusic(Convert.ToUInt32(ItemList[i].PurchaseID));
						break;
					}
                }
            }
	        if (IsBuyAllTripleScoopMusic())
	        {
		        Close();
	        }
        }

        /// <summary>
        /// Opens the row's EULA through Process.Start, which uses the system's default handler.
        /// Failures are only logged, and the user sees nothing.
        /// </summary>
        private void EULAHypeLink_OnClick(object sender, RoutedEventArgs e)
        {
            Button hype = sender as Button;
            if (hype != null)
            {
                for (int i = 0; i < ItemList.Count; ++i)
                {
                    if (ItemList[i].PurchaseID.Equals(hype.Tag.ToString()))
                    {
                        string eulaUrl = PurchaseMusicItem.GetEULA(ItemList[i].DbObject);
                        try
                        {
                            System.Diagnostics.Process.Start(eulaUrl);
                        }
                        catch ( Exception exception )
                        {
                            ResDebug.wPrintf( RD.User, RD.Error, exception.ToString( ) );
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Measures the translated "PurchaseMusic.EULA" text in the font of the first row's
        /// EULAButton, plus 20 of padding. Any failure gives 0, such as a missing container or a
        /// template without that button.
        /// </summary>
        public double EULAStringWidth
        {
            get
            {
                if (PurchaseTSMListbox.Items.Count == 0)
                {
                    return 0.0;
                }
                	
				try
				{
					ListBoxItem item = PurchaseTSMListbox.ItemContainerGenerator.ContainerFromItem(PurchaseTSMListbox.Items[0]) as ListBoxItem;
					ContentPresenter presenter = FindVisualChild<ContentPresenter>(item);
					
					// Get the Button from within our DataTemplate
					Button eulaButton = presenter.ContentTemplate.FindName("EULAButton", presenter) as Button;
					double padding = 20;
					FormattedText text = new FormattedText(StringTranslator.GetString("PurchaseMusic.EULA"),
						System.Globalization.CultureInfo.CurrentCulture,
						FlowDirection.LeftToRight,
						new Typeface(eulaButton.FontFamily, eulaButton.FontStyle, eulaButton.FontWeight, eulaButton.FontStretch),
						eulaButton.FontSize,
						eulaButton.Foreground);
						
					return text.Width + padding;

				}
				catch
				{
					return 0.0;
				}
			}
        }
        
        /// <summary>
        /// For example, a label measuring 90 gives 610 + 90 + 20 = 720.
        /// </summary>
        public double DesignWidth
        {
	        get
	        {
		        return 610 + EULAStringWidth;
	        }
        }
        
        /// <summary>
        /// Searches depth first, testing each child before its descendants, and returns the first
        /// match of the given type, or null if there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}
