using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Export Mode View
    /// </summary>
    public class ExportModeView : View
    {
        /// <summary>
        /// ViewId
        /// </summary>
        public const string ViewId = "ExportModeView";

        /// <summary>
        /// UI Control
        /// </summary>
        private ExportModeControl _userControl;

        // This is used to map between the StateItem Names and the XAML names
        private StateItemConvertorAutonamingMode _autonamingModeConverter = new StateItemConvertorAutonamingMode();

        /// <summary>
        /// Constructor
        /// </summary>
        public ExportModeView()
            : base()
        {
            _userControl = new ExportModeControl();
        }

        /// <summary>
        /// ExportModeModel
        /// </summary>
        public IExportModeModel ExportModeModel
        {
            get
            {
                return Model as IExportModeModel;
            }
        }

        /// <summary>
        /// Name of view, typically used for locating the view using FindView or GetViews methods.
        /// </summary>
        public override string ViewName
        {
            get { return ViewId; }
        }

        /// <summary>
        /// Override the UIElement property.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Initialize view
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            // Bindings in the control resolve against this view, not the model.
            _userControl.DataContext = this;
            base.Initialize(info);
        }

        /// <summary>
        /// Method to create child views
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }
    }
}
