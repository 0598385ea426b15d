using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.Import;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's view; SetCurrentImport switches its model to that import.
    /// </summary>
    public class ImportView : View
    {
        private ContentControl _uiElement = new ContentControl();

        public override FrameworkElement UIElement => _uiElement;

        public override string ViewName => "Import view";

        /// <summary>
        /// Set when the screen is shown inside the program's editor frame.
        /// </summary>
        public bool ElromexUIMode { get; set; }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                _uiElement.DataContext = value;
            }
        }

        public void SetCurrentImport(ImportMode mode)
        {
            IImportModel model = Model as IImportModel;
            if (model != null)
            {
                model.ActiveMode = mode;
            }
        }
    }
}
