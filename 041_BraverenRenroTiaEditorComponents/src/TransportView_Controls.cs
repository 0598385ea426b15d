/*
 * Presents a TransportControl_Controls user control as a framework View. The control is created
 * once in the constructor and returned as UIElement. When a model is assigned it becomes the
 * control's DataContext, so the control's bindings read the transport model. Elements passes
 * straight through to the control's ControlsPanel, which owns the actual value.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Transport control bar of a TransportModel; Elements chooses which buttons the bar shows.
    /// </summary>
    public class TransportView_Controls : View, ITransportView, IPublicInterface
    {
        private TransportControl_Controls _UserControl;

        public TransportView_Controls()
        {
            _UserControl = new TransportControl_Controls();
        }

        public string Description
        {
            get { return "Transport Controls"; }
        }

        public override string ViewName
        {
            get { return "Transport Controls"; }
        }

        /// <summary>
        /// Only the setter is overridden. The base stores the value first, then Model is read back,
        /// so the control gets whatever the base getter returns.
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <summary>
        /// The setter writes and notifies only on a real change, so setting the same set twice
        /// raises one notice.
        /// </summary>
        public TransportElements Elements
        {
            get { return _UserControl.ControlsPanel.Elements; }
            set
            {
                if (_UserControl.ControlsPanel.Elements != value)
                {
                    _UserControl.ControlsPanel.Elements = value;
                    OnPropertyChanged("Elements");
                }
            }
        }
    }
}
