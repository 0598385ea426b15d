/*
 * Code-behind for the trigger-action panel. Button clicks are routed through the DataContext,
 * which the view sets to itself. A size handler keeps the export and update buttons at least as
 * wide as the queue button.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    /// <summary>
    /// TriggerActionControl.xaml 的交互逻辑
    /// </summary>
    public partial class TriggerActionControl : UserControl
    {
        public TriggerActionControl()
        {
            InitializeComponent();
        }

        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            // Walks from the view to its model and then to the export model; if any step is
            // missing or of another type, the click does nothing.
            TriggerActionView view = DataContext as TriggerActionView;
            TriggerActionModel model = view == null ? null : view.Model as TriggerActionModel;
            ExportModel em = model == null ? null : model.ExportModel as ExportModel;
            if (em != null)
            {
                em.AsynCurTaskFromService();
            }
        }

        private void OnQueueClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is TriggerActionView view)
                view.AddToQueueCommand.Execute(null);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // DesiredSize is zero until layout has measured a button, so the w > 0 checks skip
            // that case. For example, a queue button of 90 and an export button of 70 give the
            // export button a MinWidth of 90.
            double w = Math.Max(virtualQueueButton.DesiredSize.Width, exportButton.DesiredSize.Width);
            if (w > 0)
            {
                exportButton.MinWidth = w;
            }

            w = Math.Max(virtualQueueButton.DesiredSize.Width, updateButton.DesiredSize.Width);
            if (w > 0)
            {
                updateButton.MinWidth = w;
            }
        }
    }
}
