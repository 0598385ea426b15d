/*
 * About dialog window whose Build and ProductName values are dependency properties, so they can be
 * set in code or bound, and which exposes two tunneling routed events for tab selection through
 * CLR event wrappers; CloseDialog closes the window.
 */
namespace Braveren.AboutBox
{
    using System.Windows;
    using System.Windows.Controls;

    using Braveren.AppFramework.WPF;

    public partial class About : Window
    {
        /// <summary>
        /// The default is an empty string, so Build reads as empty rather than null until something
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty BuildProperty =
            DependencyProperty.Register("Build", typeof(string), typeof(About), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ProductNameProperty =
            DependencyProperty.Register("ProductName", typeof(string), typeof(About), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Tunnel routing delivers the event from the root down toward the source, so handlers on
        /// this window run before handlers on inner elements.
        /// </summary>
        public static readonly RoutedEvent TabItemCopyrightsSelected =
            EventManager.RegisterRoutedEvent("TabItemCopyrightsSelected", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(About));

        public static readonly RoutedEvent TabItemCreditsSelectedEvent =
            EventManager.RegisterRoutedEvent("TabItemCreditsSelected", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(About));

        public About()
        {
            InitializeComponent();
        }

        public string Build
        {
            get { return (string)GetValue(BuildProperty); }
            set { SetValue(BuildProperty, value); }
        }

        public string ProductName
        {
            get { return (string)GetValue(ProductNameProperty); }
            set { SetValue(ProductNameProperty, value); }
        }

        public string Product { get; set; }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handlers added or removed here are attached to the TabItemCopyrightsSelected routed
        /// event field.
        /// </summary>
        public event RoutedEventHandler TabItemTermsSelected
        {
            add { AddHandler(TabItemCopyrightsSelected, value); }
            remove { RemoveHandler(TabItemCopyrightsSelected, value); }
        }

        public event RoutedEventHandler TabItemCreditsSelected
        {
            add { AddHandler(TabItemCreditsSelectedEvent, value); }
            remove { RemoveHandler(TabItemCreditsSelectedEvent, value); }
        }

        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
