/*
 * Code-behind for a user control that forwards the user's actions to a TitleEditorModel. It
 * reaches the model through the TitleEditorView held in DataContext. Button clicks create, save or
 * load titles, and three commands turn a string parameter into a number and adjust the record
 * region. Each handler looks up the model again on every call and does nothing when there is no
 * model.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TitleEditorCreateControl.xaml
    /// </summary>
    public partial class TitleEditorCreateControl : UserControl
    {
        /// <summary>
        /// Each field wraps one private handler and is handed out only through its read-only
        /// ICommand property below.
        /// </summary>
        private ModelCommand _seekStartCmd;
        private ModelCommand _seekEndCmd;
        private ModelCommand _seekDurationCmd;

        //
        // Constructor
        //
        public TitleEditorCreateControl()
        {
            // The commands are built before InitializeComponent, so the properties already return
            // them while the markup is loaded and bound.
            _seekStartCmd = new ModelCommand(ExecuteStartSeek, null);
            _seekEndCmd = new ModelCommand(ExecuteEndSeek, null);
            _seekDurationCmd = new ModelCommand(ExecuteDurationSeek, null);
            InitializeComponent();
        }

        //
        // Event handler for click
        //
        private void OnCreateButtonClick(Object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            // Any sender that is not a Button ends the handler silently, so no title is created.
            if (button == null)
            {
                return;
            }

            // Call Model to create a default graphic.
            AddTitle();
        }

        private void AddTitle()
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            // A null DataContext, a DataContext that is not a TitleEditorView, or a Model of
            // another type all give null here, and the call is then skipped.
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            if (model != null)
            {
                model.CreateNewTitle();      
            }
        }

        //
        // Event handler for save
        //
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            if (model != null)
            {
                // The save handler resolves the model the same way as AddTitle and does nothing
                // when the model is missing.
                model.DoSaveAs(true);
            }
        }

        //
        // Event handler for load
        //
        private void loadButton_Click(object sender, RoutedEventArgs e)
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            if (model != null)
            {
                model.DoLoad();
            }
        }

        public ICommand SeekStartCommand
        {
            get { return _seekStartCmd; }
        }

        public ICommand SeekEndCommand
        {
            get { return _seekEndCmd; }
        }

        public ICommand SeekDurationCommand
        {
            get { return _seekDurationCmd; }
        }

        //
        // Set start of record region
        //
        private void ExecuteStartSeek(Object parameter)
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            // Only string parameters pass; a boxed number is ignored even if it holds a valid
            // value.
            if (model == null || !(parameter is string))
            {
                return;
            }

            double temp;
            // TryParse uses the current culture, so "12.5" becomes 12.5 where the decimal
            // separator is a dot, while text like "abc" leaves the model untouched.
            if (!double.TryParse((string)parameter, out temp))
            {
                return;
            }
            model.ModifyRecIn(temp);
        }

        //
        // Set end of record region
        //
        private void ExecuteEndSeek(Object parameter)
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            if (model == null || !(parameter is string))
            {
                return;
            }

            double temp;
            if (!double.TryParse((string)parameter, out temp))
            {
                return;
            }
            // This is reached only after the same string check and parse as the start seek, so the
            // model always receives a number here.
            model.ModifyRecOut(temp);
        }

        //
        // Set duration of record region
        //
        private void ExecuteDurationSeek(Object parameter)
        {
            TitleEditorView view = this.DataContext as TitleEditorView;
            TitleEditorModel model = view == null ? null : view.Model as TitleEditorModel;
            if (model == null || !(parameter is string))
            {
                return;
            }

            double temp;
            if (!double.TryParse((string)parameter, out temp))
            {
                return;
            }
            // The parsed value is passed on without any range check, so zero or negative values
            // reach the model as given.
            model.ModifyDuration(temp);
        }
    }
}
