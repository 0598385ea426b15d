/*
 * Code-behind for the startup setting control. It copies the clicked check box's choice into the
 * StartupPageSettingModel held in its DataContext, matching the box to a StartUpPageType by
 * comparing names.
 */
namespace Desktop.Control_Panel
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.ControlPanelComponents;

    /// <summary>
    /// Interaction logic for StartupSettingControl.xaml
    /// </summary>
    public partial class StartupSettingControl : UserControl, IComponentConnector
    {
        #region Constructors

        public StartupSettingControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Acts only when the DataContext is a StartupPageSettingModel, and otherwise changes
        /// nothing. The checked state is never read, so clicking an already selected box sets the
        /// same type again. A sender that matches none of the four named boxes leaves the model
        /// unchanged.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            StartupPageSettingModel StartupPageSettingModel = this.DataContext as StartupPageSettingModel;

            if (StartupPageSettingModel != null)
            {
                if ((sender as CheckBox).Name == welcome_checkBox.Name)
                {
                    StartupPageSettingModel.StartUpPageType = StartUpPageType.Welcome;
                }
                else if ((sender as CheckBox).Name == edit_checkBox.Name)
                {
                    StartupPageSettingModel.StartUpPageType = StartUpPageType.Edit;
                }
                else if ((sender as CheckBox).Name == author_checkBox.Name)
                {
                    StartupPageSettingModel.StartUpPageType = StartUpPageType.Author;
                }
                else if ((sender as CheckBox).Name == auto_checkBox.Name)
                {
                    StartupPageSettingModel.StartUpPageType = StartUpPageType.Auto;
                }
            }
        }

        #endregion
    }
}
