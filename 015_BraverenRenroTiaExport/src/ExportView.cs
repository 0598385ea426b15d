/*
 * Shows the export screen by creating an ExportControl bound to the view's model.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Export
{
    public class ExportView : View
    {
        ExportControl m_ExportControl;

        public override FrameworkElement UIElement
        {
            get
            {
                // The control is created once, on first request. Setting DataContext to Model lets
                // its bindings reach the model's properties.
                if (m_ExportControl == null)
                {
                    m_ExportControl = new ExportControl();
                    m_ExportControl.DataContext = Model;
                }
                return m_ExportControl;
            }
        }
        
        public override string ViewName
        {
            get { return "ExportView"; }
        }
    }
}
