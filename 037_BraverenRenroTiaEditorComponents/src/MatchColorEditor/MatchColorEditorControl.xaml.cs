/*
 * A WPF user control that holds a reference to its owning view in a dependency property and sends
 * button clicks to the MatchColorEditorModel set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    public partial class MatchColorEditorControl : UserControl
    {
        /// <summary>
        /// Registered with a null default, so View stays null until a view assigns itself.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(IView), typeof(MatchColorEditorControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public IView View
        {
            get
            {
                return (IView)GetValue(ViewProperty);
            }
            set
            {
                SetValue(ViewProperty, value);
            }
        }
        public MatchColorEditorControl()
        {
            InitializeComponent();
        }

        

        /// <summary>
        /// The action is chosen from the button's Name, compared in lower case, so "ConvertBtn" and
        /// "convertbtn" both call Convert; any other name does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var viewModel = (DataContext as MatchColorEditorModel);
            if (btn.Name.ToLower().Equals("convertbtn"))
            {
                viewModel.Convert();
            }
            else if (btn.Name.ToLower().Equals("resetbtn"))
            {
                viewModel.Reset();
            }
        }
    }
}
