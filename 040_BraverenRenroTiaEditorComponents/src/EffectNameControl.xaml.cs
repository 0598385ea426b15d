/*
 * Shows an effect name that can be edited in place in editBox. A mouse down, or a double click
 * when EditWhenMouseDown is false, copies Text into EditText and turns on IsEdit, and losing focus
 * ends the edit. Text holds the committed name and EditText the text being typed.
 * EffectNameChanged bubbles up when Text is assigned through its CLR setter, or when an edit ends
 * with a new non-blank name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for EffectNameControl.xaml
    /// </summary>
    public partial class EffectNameControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public static readonly RoutedEvent EffectNameChangedEvent =
            EventManager.RegisterRoutedEvent("EffectNameChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EffectNameControl));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(EffectNameControl));
        
        private bool _isEdit = false;
        private String _editText = string.Empty;
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool), typeof(EffectNameControl));


        public EffectNameControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only assignments through this setter copy the value into EditText and raise
        /// EffectNameChanged; WPF bindings and styles write the dependency property directly and
        /// skip both.
        /// </summary>
        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                EditText = value;
                RaiseEvent(new RoutedEventArgs(EffectNameControl.EffectNameChangedEvent));
            }
        }

        public String EditText
        {
            get { return _editText; }
            set
            {
                if(_editText != value)
                {
                    _editText = value;
                    OnPropertyChanged("EditText");
                }
            }
        }

        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        /// <summary>
        /// Reads false whenever CanEdit is false, whatever the stored flag holds.
        /// </summary>
        public bool IsEdit
        {
            get { return CanEdit && _isEdit; }
            set
            {
                if(_isEdit != value)
                {
                    _isEdit = value;
                    OnPropertyChanged("IsEdit");
                }
            }
        }

        // EffectNameControl based on mouse single click, default is true
        // EffectNameControl based on mouse double click, you have to set it as false

        public static readonly DependencyProperty EditWhenMouseDownProperty = DependencyProperty.Register("EditWhenMouseDown", 
            typeof(bool), typeof(EffectNameControl), new PropertyMetadata(true));
        public bool EditWhenMouseDown
        {
            get { return (bool)GetValue(EditWhenMouseDownProperty); }
            set { SetValue(EditWhenMouseDownProperty, value); }
        }

        private void _this_MouseMove(object sender, MouseEventArgs e)
        {
            if (CanEdit)
            {
                Cursor = Cursors.IBeam;
            }
        }

        /// <summary>
        /// Text itself is not changed here; a new name leaves only as EditText along with the
        /// raised event. An empty or spaces-only entry (tabs do not count) that differs from Text
        /// is replaced by Text.
        /// </summary>
        private void _this_LostFocus(object sender, RoutedEventArgs e)
        {
            IsEdit = false;
            if(EditText == null) EditText = string.Empty;
            // A string of spaces of the same length, used to spot a name made only of spaces.
            string text = new string(' ', EditText.Length);
            bool isspace = EditText.Equals(text);

            if( EditText !=Text &&  EditText != string.Empty && !isspace )
            {
                RaiseEvent(new RoutedEventArgs(EffectNameControl.EffectNameChangedEvent));

            }
            else if( EditText !=Text &&  EditText == string.Empty | isspace )
            {
                EditText = Text;
            }
        }

        /// <summary>
        /// Marks the press handled, then focuses the box and selects all of its text so typing
        /// replaces the name.
        /// </summary>
        private void _this_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CanEdit && EditWhenMouseDown == true)
            {
                EditText = Text;
                IsEdit = true;
                e.Handled = true;
                editBox.Focus();
                Keyboard.Focus(editBox);
                editBox.Select(0, EditText == null ? 0 : EditText.Length);
            }
        }

        private void _this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CanEdit && EditWhenMouseDown == false)
            {
                EditText = Text;
                IsEdit = true;
                e.Handled = true;
                editBox.Focus();
                Keyboard.Focus(editBox);
                editBox.Select(0, EditText == null ? 0 : EditText.Length);
            }
        }

        /// <summary>
        /// Enter ends the edit by moving focus to the next element instead of committing the text
        /// here.
        /// </summary>
        private void editBox_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && e.Key == Key.Return)
            {
                tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
