/*
 * Provides the code-behind for the stereoscopic attributes control. The control keeps a typed
 * reference to its DataContext when that is a StereoscopicAttributesModel, and refreshes the
 * reference whenever the DataContext changes.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for StereoscopicAttributesViewControl.xaml
    /// </summary>
    public partial class StereoscopicAttributesViewControl : UserControl
    {
        #region Members

        private StereoscopicAttributesModel _stereoscopicAttributesModel = null;

        #endregion

        #region Constructors

        public StereoscopicAttributesViewControl()
        {
            InitializeComponent();
        }

        public StereoscopicAttributesViewControl(IModel model)
        {
            // DataContext is set before InitializeComponent, so XAML bindings find the model as
            // soon as the control loads.
            DataContext = model;
            InitializeComponent();

            // The handler is attached after the initial DataContext assignment, so InitUI is
            // called once explicitly rather than through the event.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);

            InitUI();
        }

        #endregion

        #region Public Methods

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InitUI();
        }

        #endregion

        #region Helper Methods

        private void InitUI()
        {
            // The cached model becomes null when the DataContext is of any other type or is
            // cleared, as it is in the view's Shutdown.
            _stereoscopicAttributesModel = DataContext as StereoscopicAttributesModel;
        }

        #endregion
    }
}
