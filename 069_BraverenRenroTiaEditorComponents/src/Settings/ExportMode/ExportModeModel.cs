using System;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Export Mode Model
    /// </summary>
    public class ExportModeModel : AppFramework.WPF.Model, IExportModeModel
    {
        /// <summary>
        /// ExportControlPanelModel
        /// </summary>
        private Braveren.RenroTia.EditorComponents.Export.ExportControlPanel.IExportControlPanelModel _controlPanel;

        /// <summary>
        /// constructor
        /// </summary>
        public ExportModeModel()
            : base()
        { }

        /// <summary>
        /// Name of the model - typically the class name, for identifying the model in the libero.log. 
        /// This is for debugging purpose only.
        /// </summary>
        public string Description
        {
            get { return "Export mode model"; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(AppFramework.WPF.MVCInfo info)
        {
            // Looks up the concrete ExportControlPanelModel type but keeps it through its
            // interface; the cast gives null if the found model lacks the interface.
            _controlPanel =
                FindRootModel().FindModel(typeof(Braveren.RenroTia.EditorComponents.
                    Export.ExportControlPanel.ExportControlPanelModel), false) as
                               Braveren.RenroTia.EditorComponents.Export.ExportControlPanel.IExportControlPanelModel;
            // The model cannot work without the control panel, so initialization fails at once
            // instead of later on null.
            if (_controlPanel == null)
                throw new InvalidOperationException("Can not get Control Panel");

            // Base initialization runs only after the control panel lookup succeeded.
            base.Initialize(info);
        }

        /// <summary>
        /// To shutdown this model
        /// </summary>
        /// <returns>true</returns>
        public override bool Shutdown()
        {
            return base.Shutdown();
        }
    }
}
