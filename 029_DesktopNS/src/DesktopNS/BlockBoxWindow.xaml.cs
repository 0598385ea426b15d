/*
 * A window that shows a title, a description, a progress bar fixed to 0 to 100 and a cancel
 * button, with its text and cancel state held in its own dependency properties. The cancel button,
 * the Escape key and closing the window each set IsCanceled, which is how the window reports that
 * the user gave up.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for BlockBox.xaml
    /// </summary>
    public partial class BlockBoxWindow : BraverenWindow
    {
        #region Dependency properties

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(BlockBoxWindow),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", typeof(string), typeof(BlockBoxWindow),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The default caption is looked up once, when the static field is initialised, so it
        /// follows the language active at that moment and not later changes.
        /// </summary>
        public static readonly DependencyProperty CancelButtonCaptionProperty = DependencyProperty.Register(
            "CancelButtonCaption", typeof(string), typeof(BlockBoxWindow),
            new UIPropertyMetadata(StringTranslator.GetString("Desktop.BlockBox.CancelButtonDefaultCaption")));

        public static readonly DependencyProperty CanCancelProperty = DependencyProperty.Register(
            "CanCancel", typeof(bool), typeof(BlockBoxWindow),
            new UIPropertyMetadata(true));

        #endregion

        #region Public properties

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string CancelButtonCaption
        {
            get { return (string)GetValue(CancelButtonCaptionProperty); }
            set { SetValue(CancelButtonCaptionProperty, value); }
        }

        public bool CanCancel
        {
            get { return (bool)GetValue(CanCancelProperty); }
            set { SetValue(CanCancelProperty, value); }
        }

        /// <summary>
        /// Only ever set to true in this class and never cleared, so once any cancel route fires it
        /// stays true for the life of the window.
        /// </summary>
        public bool IsCanceled
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        public BlockBoxWindow()
        {
            InitializeComponent();
            // The window is its own data context, so bindings resolve against these dependency
            // properties.
            this.DataContext = this;
            // Values given to the bar are read against 0 to 100, that is, as percentages.
            BlockBoxBar.Minimum = 0;
            BlockBoxBar.Maximum = 100;
        }

        #endregion

        #region Private Methods

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            IsCanceled = true;
        }

        #endregion

        #region Protected Methods

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Escape is recorded but not marked handled, so base processing still runs.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                IsCanceled = true;
            }
            base.OnKeyDown(e);


        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Any close, from the user or from code, counts as a cancel.
            IsCanceled = true;
            base.OnClosing(e);
        }

        #endregion
    }
}
