/*
 * Holds the state of a completion panel for binding: six routed commands a view can raise, one
 * visibility flag per matching button, a message text and a command target element. Each setter
 * stores its value and raises PropertyChanged with the property's name, even when the value has
 * not changed, so bindings re-read on every assignment. All flags start false, so no button shows
 * until a caller sets its flag.
 */
using System.Windows;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class CompleteInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The commands are static, so every instance shares them, and their owner type is
        /// CompleteInfo. The null gesture collection means none of them comes with a key binding.
        /// </summary>
        public static RoutedCommand DoneCommand = new RoutedCommand("DoneCommand", typeof(CompleteInfo), null);
        public static RoutedCommand MakeAnotherCommand = new RoutedCommand("MakeAnotherCommand", typeof(CompleteInfo), null);
        public static RoutedCommand DiscLabelerCommand = new RoutedCommand("DiscLabelerCommand", typeof(CompleteInfo), null);
        public static RoutedCommand SaveCommand = new RoutedCommand("SaveCommand", typeof(CompleteInfo), null);
        public static RoutedCommand ContinueCommand = new RoutedCommand("ContinueCommand", typeof(CompleteInfo), null);
        public static RoutedCommand CancelCommand = new RoutedCommand("CancelCommand", typeof(CompleteInfo), null);

        /// <summary>
        /// Each Show flag pairs with the command of the same name and starts false.
        /// </summary>
        bool _ShowDone = false;
        public bool ShowDone
        {
            get { return _ShowDone; }
            set
            {
                _ShowDone = value;
                NotifyPropertyChanged("ShowDone");
            }
        }

        bool _ShowMakeAnother = false;
        public bool ShowMakeAnother
        {
            get { return _ShowMakeAnother; }
            set
            {
                _ShowMakeAnother = value;
                NotifyPropertyChanged("ShowMakeAnother");
            }
        }

        bool _ShowDiscLabeler = false;
        public bool ShowDiscLabeler
        {
            get { return _ShowDiscLabeler; }
            set
            {
                _ShowDiscLabeler = value;
                NotifyPropertyChanged("ShowDiscLabeler");
            }
        }

        bool _ShowSave = false;
        public bool ShowSave
        {
            get { return _ShowSave; }
            set
            {
                _ShowSave = value;
                NotifyPropertyChanged("ShowSave");
            }
        }

        bool _ShowContinue = false;
        public bool ShowContinue
        {
            get { return _ShowContinue; }
            set
            {
                _ShowContinue = value;
                NotifyPropertyChanged("ShowContinue");
            }
        }

        bool _ShowCancel = false;
        public bool ShowCancel
        {
            get { return _ShowCancel; }
            set
            {
                _ShowCancel = value;
                NotifyPropertyChanged("ShowCancel");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so a bound text element shows nothing before
        /// the first assignment.
        /// </summary>
        string _Text = string.Empty;
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Starts null, and is stored and announced like the other properties for the view to bind.
        /// </summary>
        private UIElement _CommandTarget = null;
        public System.Windows.UIElement CommandTarget
        {
            get { return _CommandTarget; }
            set
            {
                _CommandTarget = value;
                NotifyPropertyChanged("CommandTarget");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on this instance only when a handler is attached, so setting a property
        /// with no listener only stores the value.
        /// </summary>
        private void NotifyPropertyChanged(string strName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strName));
            }
        }
    }
}
