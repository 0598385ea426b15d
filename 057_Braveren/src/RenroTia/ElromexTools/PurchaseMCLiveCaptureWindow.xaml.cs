/*
 * WPF window that shows a purchase offer through bindable title, description, price, sales price,
 * type, savings badge and thumbnail properties. The owner and a DataContextChanged handler are set
 * in the constructor. ShowWindow opens the window either modelessly or modally. The buy button
 * sets DialogResult to true and closes the window, which is how a modal caller learns the offer
 * was accepted.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    public partial class PurchaseMCLiveCaptureWindow : BraverenWindow, INotifyPropertyChanged
    {
        private string _title          = string.Empty;
        private string _describe       = string.Empty;
        private string _price          = string.Empty;
        private string _salesPrice     = string.Empty;
        private string _typeDescription = string.Empty;
        private string _savingsBadge   = string.Empty;
        private System.Windows.Media.ImageSource _thumbnail;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // Raises the event only when a handler, such as a WPF binding, is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Each setter raises PropertyChanged only when the value really changes, so bindings do
        /// not refresh on repeated equal assignments; string comparison here is by content.
        /// </summary>
        public string TitleString { get { return _title; } set { if (_title != value) { _title = value; OnPropertyChanged("TitleString"); } } }
        public string Describe { get { return _describe; } set { if (_describe != value) { _describe = value; OnPropertyChanged("Describe"); } } }
        public string Price { get { return _price; } set { if (_price != value) { _price = value; OnPropertyChanged("Price"); } } }
        public string SalesPrice { get { return _salesPrice; } set { if (_salesPrice != value) { _salesPrice = value; OnPropertyChanged("SalesPrice"); } } }
        public string TypeDescription { get { return _typeDescription; } set { if (_typeDescription != value) { _typeDescription = value; OnPropertyChanged("TypeDescription"); } } }
        public string SavingsBadge { get { return _savingsBadge; } set { if (_savingsBadge != value) { _savingsBadge = value; OnPropertyChanged("SavingsBadge"); } } }
        public System.Windows.Media.ImageSource Thumbnail { get { return _thumbnail; } set { if (_thumbnail != value) { _thumbnail = value; OnPropertyChanged("Thumbnail"); } } }

        public PurchaseMCLiveCaptureWindow()
        {
            InitializeComponent();
            // Makes this window owned by the window from BraverenMessageBox.GetActiveWindow, so
            // WPF keeps it above that window and closes it with it.
            Owner = BraverenMessageBox.GetActiveWindow();
            DataContextChanged += PurchaseMCLiveCaptureWindow_DataContextChanged;
        }

        /// <summary>
        /// With basyn true, Show returns at once and there is no dialog result yet, so null is
        /// returned. Otherwise ShowDialog blocks until the window closes and returns its
        /// DialogResult.
        /// </summary>
        public bool? ShowWindow(bool basyn)
        {
            if (basyn)
            {
                Show();
                return null;
            }
            else
                return ShowDialog();
        }

        public void SetThumbnail(string filePath)
        {
            try
            {
                // The path must be absolute: a relative path makes the Uri constructor throw. If
                // it throws or the file can't be converted, the exception is swallowed and
                // Thumbnail keeps its previous value.
                Thumbnail = new System.Windows.Media.ImageSourceConverter().ConvertFromString(new Uri(filePath, UriKind.Absolute).AbsoluteUri) as System.Windows.Media.ImageSource;
            }
            catch (Exception)
            {
                // no thumbnail, leave empty
            }
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            // This true value is what ShowDialog hands back through ShowWindow.
            DialogResult = true;
            Close();
        }

        private void PurchaseMCLiveCaptureWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as PurchaseMCLiveCapture;
            var newModel = e.NewValue as PurchaseMCLiveCapture;
        }
    }
}
