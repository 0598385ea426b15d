/*
 * User control exposing a single MessageText string, a dependency property defaulting to null, for
 * the editor-running message. It also implements INotifyPropertyChanged through an overridable
 * raise helper.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for EditorRunningMessage.xaml
    /// </summary>
    public partial class EditorRunningMessage : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; MessageText itself is notified through the
        /// dependency property system, not through this event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public static readonly DependencyProperty MessageTextProperty =
            DependencyProperty.Register("MessageText", typeof(string), typeof(EditorRunningMessage), new UIPropertyMetadata(null));
        public string MessageText
        {
            get { return (string)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        public EditorRunningMessage()
        {
            InitializeComponent();
        }
    }
}
