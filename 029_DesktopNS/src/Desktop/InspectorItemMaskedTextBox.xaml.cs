/*
 * Watches the templated time control and rejects an accepted time whose Seconds part is zero by
 * showing a message and sending the control back into editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Desktop
{
    public class InspectorItemMaskedTextBox : Control
    {
        public override void OnApplyTemplate()
        {
            if (GetTemplateChild("tcDuration") is TimeControl timeControl)
            {
                // If the template has no part with this name, nothing is hooked and accepted times
                // go unchecked.
                timeControl.TimeAccepted += OnTimeAccepted;
            }
        }

        private void OnTimeAccepted(Object sender, EventArgs e)
        {
            if (sender is TimeControl)
            {
                TimeControl control = sender as TimeControl;
                // For a zero value it shows the translated project settings message over the main
                // window, then puts the control back into edit mode so another time must be
                // entered.
                if (control.Time.Seconds == 0)
                {
                    string message = StringTranslator.GetString("Desktop.ProjectSettings.Message");
                    BraverenMessageBox.Show(Application.Current.MainWindow, message, "", MessageBoxButton.OK);
                    control.IsInEditMode = true;
                }
            }
        }
    }
}
