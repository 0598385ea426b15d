/*
 * Window code-behind that passes every released key to its view model after the window's own key
 * handling.
 */
using System.Windows;
using System.Windows.Input;
using Cyrofen.MyDVDApp.ViewModels;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The project settings dialog (ProjectSettingWindowViewModel).
    /// </summary>
    public partial class ProjectSettingWindow : Window
    {
        public ProjectSettingWindow()
        {
            InitializeComponent();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Its DataContext must be a ProjectSettingWindowViewModel for the cast and call below
            // to succeed.
            base.OnKeyUp(e);
            ((ProjectSettingWindowViewModel)DataContext).OnWindowKeyUp(e.Key);
        }
    }
}
