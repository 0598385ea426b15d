/*
 * A tab panel that shows the SmartModel's property bag in an inspector frame. Opening fills the
 * inspector and then listens for TheBag changes so a replaced bag is shown again, and Closing
 * stops listening. DataContext must hold a SmartModel before Opening and Closing are called.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : TabSelectionControl, IToolObserver
    {
        public SettingsControl()
        {
            InitializeComponent();
        }

        private SmartModel SmartModel
        {
            get { return DataContext != null ? DataContext as SmartModel : null; }
        }


        /// <summary>
        /// A non-null bag is forced open and made non-collapsible before it is handed over. A null
        /// bag is still assigned, which leaves the inspector without a bag.
        /// </summary>
        private void Init()
        {
            if (SmartModel.TheBag != null)
            {
                // Expand the inspector entries
                SmartModel.TheBag.IsExpanded = true;
                SmartModel.TheBag.CanCollapse = false;
            }

            inspectorFrame.Bag = SmartModel.TheBag;
        }

        /// <summary>
        /// Only a replacement of TheBag matters here, and it is handled by rerunning Init.
        /// </summary>
        private void SmartModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TheBag")
            {
                Init();
            }
        }

        #region IToolObserver

        /// <summary>
        /// Init runs before the subscription, so the frame has the current bag before any later
        /// change arrives.
        /// </summary>
        public void Opening()
        {
            Init();

            SmartModel.PropertyChanged += SmartModel_PropertyChanged;
        }

        public void Closing()
        {
            SmartModel.PropertyChanged -= SmartModel_PropertyChanged;
        }
        #endregion
    }
}
