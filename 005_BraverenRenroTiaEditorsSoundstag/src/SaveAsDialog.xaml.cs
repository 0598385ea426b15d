using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Asks for the name a song is saved under.
    /// </summary>
    public partial class SaveAsDialog : BraverenWindow
    {
        public static readonly DependencyProperty NameResultProperty =
            DependencyProperty.Register("NameResult", typeof(string), typeof(SaveAsDialog), new PropertyMetadata(string.Empty));

        public SaveAsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The name shown for editing; read it after ShowDialog returned true.
        /// </summary>
        public string NameResult
        {
            get { return (string)GetValue(NameResultProperty); }
            set { SetValue(NameResultProperty, value); }
        }

        /// <summary>
        /// With an empty name the dialog stays open.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(NameResult))
            {
                DialogResult = true;
            }
        }
    }
}
