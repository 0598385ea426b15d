/*
 * Code-behind that forwards the page's lifecycle events and button clicks to
 * TemplateDesignerViewModel, which it reads from DataContext each time.
 */
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The template designer page (TemplateDesignerViewModel): the templates, the edit commands and
    /// the selection's place and size; back to the advanced page.
    /// </summary>
    public partial class TemplateDesignerView : UserControl
    {
        public TemplateDesignerView()
        {
            InitializeComponent();
            // Loaded fires each time the view enters the visual tree; because ViewManager reuses
            // one view per mode, Init runs again on every showing, always before OnLoaded.
            Loaded += (s, e) =>
            {
                ViewModel.Init();
                ViewModel.OnLoaded();
            };
            // Pairs with Loaded, so the view model sees each showing end.
            Unloaded += (s, e) => ViewModel.OnUnloaded();
        }

        private TemplateDesignerViewModel ViewModel
        {
            get { return (TemplateDesignerViewModel)DataContext; }
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchWorkView2AdvancedDVDMaker();
        }

        private void OnImportThemeClick(object sender, RoutedEventArgs e)
        {
            ViewModel.ImportThemeFile();
        }

        private void OnTemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection or an item of another type gives null and applies nothing.
            UEDVDThemeItem template = ((ListBox)sender).SelectedItem as UEDVDThemeItem;
            if (template != null)
                ViewModel.ApplyTemplate(template.ThemeStyleName);
        }
    }
}
