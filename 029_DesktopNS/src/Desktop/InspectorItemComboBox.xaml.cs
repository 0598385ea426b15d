/*
 * Fills the templated duration combo box with one entry per value in the panel model's Durations
 * list, each shown as the number followed by ":00".
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Desktop
{
    public class InspectorItemComboBox : Control
    {
        public override void OnApplyTemplate()
        {
            if (GetTemplateChild("DurationCombobox") is ComboBox combo)
            {
                // Clearing first keeps a second template application from adding the list twice; a
                // duration of 5 shows as "5:00".
                combo.Items.Clear();
                foreach (uint Value in DesktopNS.ProjectSettingsInspectorControlPanelModel.Durations)
                    combo.Items.Add(Value.ToString() + ":00");

                // Selects the first entry when nothing is selected and the list is not empty.
                if (combo.SelectedIndex == -1 && combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }
            }
        }
    }
}
