using Braveren.AppFramework.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for PanoramaPresetSaveDialog.xaml
    /// </summary>
    public partial class PanoramaPresetSaveDialog : BraverenWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PanoramaPresetSaveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs a dialog
        /// </summary>
        /// <param name="model">The model to bind to the dialog data context</param>
        /// <returns></returns>
        public static string RunDialog(PanoramaPresetModel model)
        {
            // A null model gives the same empty string as a cancel, so callers cannot tell the two
            // apart.
            if(model == null)
            {
                return string.Empty;
            }
            PanoramaPresetSaveDialog dialog = new PanoramaPresetSaveDialog();
            dialog.Owner = Application.Current.MainWindow;
            dialog.DataContext = model;
            // An empty name makes PrepareFileName autoname, and false is passed so that this
            // suggestion is not remembered as used.
            string tempName = model.PrepareFileName("", false);
            tempName = Path.GetFileNameWithoutExtension(tempName);
            // Everything from the first dot onward is cut, so "A.b" becomes "A"; a dot at index 0
            // is left alone.
            if(tempName.IndexOf('.') > 0)
            {
                // Remove the number if the name already exists
                tempName = tempName.Remove(tempName.IndexOf('.'));
            }
            // The suggestion goes into InfoText, not Text. If Text stays blank, Name stays blank
            // and the save path is autonamed again after OK.
            dialog.tbName.InfoText = tempName;
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // Name is only set when OK passed validation, and the result always carries the
                // preset extension.
                return model.PrepareFileName(model.Name, false);
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles user clicking OK button
        /// </summary>
        /// <param name="sender">Object that calls this, in this case OK button</param>
        /// <param name="e">Events arguments that describe this event, in this case an OK button click</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            string errorCaption;
            string errorString;
            string warningCaption;
            string warningString;
            // The character check below runs only for non-blank text; blank text goes straight to
            // the existence check and is accepted.
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            PanoramaPresetModel model = DataContext as PanoramaPresetModel;
            if (model != null)
            {
                if (!string.IsNullOrWhiteSpace(tbName.Text) && invalidFileNameChars != null && tbName.Text.IndexOfAny(invalidFileNameChars) != -1)
                {
                    errorCaption = "Error";
                    if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.Error"))
                    {
                        errorCaption = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.Error"] as string;
                    }
                    errorString = "Preset names cannot contain the following characters: {0}";
                    if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.InvalidName"))
                    {
                        errorString = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.InvalidName"] as string;
                    }
                    // Only characters above the space character are listed, because control
                    // characters would not show in the message.
                    string validChars = "";
                    foreach (char c in invalidFileNameChars)
                    {
                        if(c > ' ')
                        {
                            validChars += c.ToString() + " ";
                        }
                    }
                    // The text must have exactly one {0} slot; a stray brace in a translated
                    // string makes string.Format throw.
                    errorString = string.Format(errorString, validChars);
                    BraverenMessageBox.Show(errorString, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    //Check if the file exists, ask to overwrite if it does
                    if (model.NameExists(tbName.Text))
                    {
                        warningCaption = "Warning";
                        if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.Warning"))
                        {
                            warningCaption = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.Warning"] as string;
                        }
                        warningString = "A preset with that name already exists. Do you want to overwrite it?";
                        if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.FileExists"))
                        {
                            warningString = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.PanoramaPreset.FileExists"] as string;
                        }
                        // The fallback text has no {0}, so the name only appears if the resource
                        // string provides a slot for it.
                        warningString = string.Format(warningString, tbName.Text);
                        // No is the default button, so pressing Enter does not overwrite.
                        var result = BraverenMessageBox.Show(warningString, warningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                        // Returning here keeps the dialog open and leaves model.Name untouched.
                        if (result == MessageBoxResult.No)
                            return;
                    }
                }

                //Only set the model property if all of the logic has passed validation
                model.Name = tbName.Text;
            }
            // Setting DialogResult closes the modal dialog, and ShowDialog returns true.
            DialogResult = true;
        }

        /// <summary>
        /// Handles user clicking Cancel button
        /// </summary>
        /// <param name="sender">Object that calls this, in this case Cancel button</param>
        /// <param name="e">Events arguments that describe this event, in this case a cancel button click</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
