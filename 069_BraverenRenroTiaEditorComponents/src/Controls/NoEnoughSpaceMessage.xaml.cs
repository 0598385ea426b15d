/*
 * Dialog that offers four ways to proceed. The constructor preselects the change-target-disc
 * option, and the OK button sets DialogResult to true. The caller then reads the four boolean
 * properties to learn which option was checked.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for NoEnoughSpaceMessage.xaml
    /// </summary>
    public partial class NoEnoughSpaceMessage : BraverenWindow
    {
        public NoEnoughSpaceMessage()
        {
            InitializeComponent();
            ChangeTargetDiscCtrl.IsChecked = true;
        }

        public bool ChangeTargetDisc
        {
            get
            {
                // IsChecked is a nullable bool, so .Value throws if the control is left in its
                // indeterminate (null) state.
                return ChangeTargetDiscCtrl.IsChecked.Value;
            }
        }

        public bool AdjustSettingsAuto
        {
            get
            {
                return AdjustSettingsAutoCtrl.IsChecked.Value;
            }
        }

        public bool AdjustSettingsManually
        {
            get
            {
                return AdjustSettingsManuallyCtrl.IsChecked.Value;
            }
        }

        public bool TrimVideo
        {
            get
            {
                return TrimVideoCtrl.IsChecked.Value;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
