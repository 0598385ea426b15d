/*
 * Runs a lightbox prompt that asks whether to save, optionally collecting a project name or a
 * save-as name, and leaves the answer in WasCanceled, DoSave, DoSaveAs, SaveName and NoAskAgain
 * for the caller. The constructor picks the starting mode, and the routed Save, DontSave and
 * SaveAs commands switch modes or close the window. One TextBox serves both name prompts, and
 * HandleSaveCommand keeps the dialog open until it holds text.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using LightboxNS;
using System.Windows.Markup;
using System.Windows.Input;

namespace SaveDialogNS
{
    /// <summary>
    /// Interaction logic for SaveDialog.xaml
    /// </summary>
    public partial class SaveDialog : Lightbox, IComponentConnector
    {
        /// <summary>
        /// Start as canceled with save chosen; closing without a command handler firing therefore
        /// reports a cancel.
        /// </summary>
        bool _wasCanceled = true, _doSave = true, _doSaveAs;
        bool _askForSaveName;
        string _saveName;

        string _saveAsName;

        public SaveDialog(bool askUserIfTheyWantToSave, string currentName, bool askForSaveName, bool hasSaveAs = false, string saveAsName = null, bool gotoSaveAs = false)
        {
            // Each routed command is handled here, so controls in the markup that raise these
            // commands reach the handlers below.
            this.CommandBindings.Add(new CommandBinding(SaveCommand, HandleSaveCommand));
            this.CommandBindings.Add(new CommandBinding(DontSaveCommand, HandleDontSaveCommand));
            this.CommandBindings.Add(new CommandBinding(SaveAsCommand, HandleSaveAsCommand));

            InitializeComponent();
            if (this.Save.IsDefault)
                this.Save.Focus();
            else if (this.SaveAs.IsDefault)
                this.SaveAs.Focus();
            else if (this.DontSave.IsDefault)
                this.DontSave.Focus();
            else if (this.Cancel.IsDefault)
                this.Cancel.Focus();

            if(hasSaveAs == false)
            {
                SaveAs.Visibility = Visibility.Collapsed;
                NoAskAgainCheckBox.Visibility = Visibility.Collapsed;
            }

            // _saveAsName stays null unless save-as is offered and a name was given; ProcessSaveAs
            // puts it into the TextBox.
            if(hasSaveAs == true && saveAsName != null)
            {
                _saveAsName = saveAsName;
            }

            _saveName = currentName;
            _askForSaveName = askForSaveName;
            TextBlock.Text = StringTranslator.GetString("ElromexTools.SaveQuestion") + " " + currentName + "?";
            if(askForSaveName)
            {
                ProceedToAskingForName();
            }
            // Runs after ProceedToAskingForName, so when both flags are set the save-as text and
            // layout win.
            if(gotoSaveAs)
            {
                ProcessSaveAs();
            }
        }

        public bool WasCanceled { get { return _wasCanceled; } }
        public bool DoSave { get { return _doSave; } }
        public string SaveName { get { return _saveName; } }
        public bool DoSaveAs { get { return _doSaveAs; } }
        public bool NoAskAgain { get { return NoAskAgainCheckBox.IsChecked.Value; } }

        private void ProceedToAskingForName()
        {
            DontSave.Visibility = Visibility.Collapsed;
            // The empty-name message is used only once save-as mode is on; otherwise a fixed
            // request for a project name is shown.
            TextBlock.Text = _doSaveAs ? StringTranslator.GetString("ElromexTools.FileNameEmpty") : "Please enter a name for the project:";
            TextBox.Visibility = Visibility.Visible;
            TextBox.Focus();
            // Resets the cancel flag that HandleSaveCommand cleared, so closing the window at this
            // point still reports a cancel.
            _wasCanceled = true;
        }

        void HandleSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _wasCanceled = false;
            if (_doSaveAs)
            {
                _doSave = false;
                _saveName = TextBox.Text;
            }

            e.Handled = true;

            // Example: with askForSaveName and an empty TextBox, Save re-prompts and returns;
            // typing a name and saving again stores it in SaveName, leaves DoSave true and closes.
            if (_askForSaveName || _doSaveAs)
            {
                if (TextBox.Visibility == Visibility.Collapsed || TextBox.Text == "")
                {
                    ProceedToAskingForName();
                    return;
                }
            }

            if (_askForSaveName)  // setting save name for new/untiltled projects
                _saveName = TextBox.Text;

            this.Close();
        }

        void HandleSaveAsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ProcessSaveAs();
            e.Handled = true;
        }

        private void ProcessSaveAs()
        {
            NoAskAgainCheckBox.Visibility = Visibility.Collapsed;
            DontSave.Visibility = Visibility.Collapsed;
            SaveAs.Visibility = Visibility.Collapsed;
            TextBlock.Margin = new Thickness(10, 10, 20, 10);
            TextBlock.Text = StringTranslator.GetString("ElromexTools.SaveAs");
            TextBox.Visibility = Visibility.Visible;
            TextBox.Text = _saveAsName;
            TextBox.Focus();
            TextBox.CaretIndex = TextBox.Text.Length;
            _doSaveAs = true;
            // Save-as replaces a plain save, so a later Save command reports DoSaveAs true and
            // DoSave false.
            _doSave = false;
        }

        void HandleDontSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _wasCanceled = false;
            _doSave = false;
            e.Handled = true;
            this.Close();
        }

        public static readonly RoutedCommand SaveCommand = new RoutedCommand();
        public static readonly RoutedCommand DontSaveCommand = new RoutedCommand();
        public static readonly RoutedCommand SaveAsCommand = new RoutedCommand();

        bool _dragging;

        private void PART_WindowCaption_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragging = true;
        }

        private void PART_WindowCaption_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragging = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                // A press that started on the caption skips the base handler, which would call
                // DragMove, and clears the flag for the next press.
                _dragging = !_dragging;
            }
            else
            {
                base.OnMouseLeftButtonDown(e);
            }
        }
    }
}
