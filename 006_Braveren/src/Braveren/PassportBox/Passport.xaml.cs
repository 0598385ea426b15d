/*
 * Dialog that shows a passport string and a serial number. Callers assign the write-only PassPort
 * and SerialNumber properties, and OnLoaded copies the stored values into the two text boxes.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.PassportBox
{
    /// <summary>
    /// Interaction logic for Passport.xaml
    /// </summary>
    public partial class Passport : BraverenWindow
    {
        string _passport;
        string _serialNumber;

        public Passport()
        {
            InitializeComponent();
        }

        public string PassPort
        {
            set
            {
                _passport = value;
            }
        }

        public string SerialNumber
        {
            set
            {
                _serialNumber = value;
            }
        }
       
        
        /// <summary>
        /// This is the only place the text boxes are written. Values assigned to PassPort or
        /// SerialNumber after this handler has run are kept in the fields but are not displayed.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TextSerialNumber.Text = _serialNumber;
            TextPassport.Text = _passport;
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BraverenWindow_Closing(object sender, CancelEventArgs e)
        {
        }
    }
}
