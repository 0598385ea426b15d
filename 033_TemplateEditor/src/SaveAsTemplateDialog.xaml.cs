/*
 * Modal dialog that asks for a template name. RunDialog shows it over the main window and returns
 * the name only when Save closes it with a true result.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Controls;

namespace TemplateEditor
{
    /// <summary>
    /// SaveAsTemplateDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SaveAsTemplateDialog : BraverenWindow
    {

        #region private field

        private string _templateName;
        #endregion

        #region constructor
        public SaveAsTemplateDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region publich method
        /// <summary>
        /// 执行弹窗
        /// Returns the entered template name after save, or an empty string after cancel.
        /// </summary>
        public static string RunDialog()
        {
            SaveAsTemplateDialog dialog = new SaveAsTemplateDialog();
            // Setting the owner keeps the dialog above the main window while it is shown.
            dialog.Owner = Application.Current.MainWindow;
            return dialog.ShowDialog() == true ? dialog.TemplateName : string.Empty;
        }
        #endregion

        #region property
        public string TemplateName
        {
            get
            {
                return _templateName;
            }
            set
            {
                _templateName = value;
            }
        }
        #endregion

        #region private event
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            // An empty or null name leaves DialogResult unset, so the dialog stays open and Save
            // does nothing.
            if (!string.IsNullOrEmpty(_templateName))
            {
                this.DialogResult = true;
            }
        }

        private void CancleButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window; closing it any other way also makes
            // RunDialog return an empty string, because ShowDialog then does not return true.
            this.DialogResult = false;
        }
        #endregion
    }
}
