/*
 * Hosts an injected project-bins tree control beneath a header taken from the control template,
 * along with an add-tag button found in that same template. ProjectBinsControl and
 * ProjectBinsHeaderControl are only read when the template is applied, so they must be set before
 * OnApplyTemplate runs; setting them afterwards does not move anything into the visual tree.
 * Clicking the add button opens a new-project-bin dialog on the tree control's TagEditorModel,
 * placed near the button. It then asks the tree control to re-apply its stored bin selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Interaction logic for ProjectBinsTagControl.xaml
    /// </summary>
    
    public partial class ProjectBinsTagControl : UserControl
    {
        /// <summary>
        /// Becomes the header of a wrapper TreeViewItem under the export header when the template
        /// is applied. CreateNewTag only acts on it when it is a ProjectBinsTagTreeViewControl.
        /// </summary>
        private UIElement _projectBinsControl;
        /// <summary>
        /// Placed into the Border slot of the template when the template is applied.
        /// </summary>
        private UIElement _projectBinsHeaderControl;
        /// <summary>
        /// Looked up from the template. CreateNewTag needs it both as a non-null guard and as the
        /// anchor for the dialog's screen position.
        /// </summary>
        private Button _addButton;
        private MainGroupTreeViewItem _exportProjectBinsHeader;
        private Border _exportProjectBinsHeaderSlot;

        public ProjectBinsTagModel Model
        {
            // Null whenever DataContext is not a ProjectBinsTagModel.
            get { return DataContext as ProjectBinsTagModel; }
        }
        
        public ProjectBinsTagControl()
        {
            // Subscribed in the constructor, so the handlers run each time the control enters or
            // leaves the visual tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private void OnModelStateChanged(object sender, System.EventArgs e)
        {
            AttachGroupTreesToUi();
        }
        private void AttachGroupTreesToUi()
        {
            
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null when the template has no part of that name. The null result
            // passes through the casts, and the checks below then skip that part.
            _exportProjectBinsHeader = (MainGroupTreeViewItem)Template.FindName("exportProjectBinsHeader", this);
            _exportProjectBinsHeaderSlot = (Border)Template.FindName("exportProjectBinsHeaderSlot", this);
            _addButton = (Button)Template.FindName("addNewTagButton", this);

            if(_exportProjectBinsHeader != null)
            {
                // Each application of the template adds a new wrapper item named
                // "tviwrapper_projectBins" to the header's items.
                AddSubTreeViewItem(_exportProjectBinsHeader, "projectBins", _projectBinsControl, new TreeViewItem());
            }

            if (_projectBinsHeaderControl != null)
            {
                // Replaces any child the slot already holds.
                _exportProjectBinsHeaderSlot.Child = _projectBinsHeaderControl;
            }

            AttachGroupTreesToUi();
        }
        
        void OnLoaded(object sender, RoutedEventArgs e)
        {

            AttachGroupTreesToUi();
           
        }
        
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Gets or sets the custom tree control that will be placed under the export project bins header.
        /// </summary>
        public UIElement ProjectBinsControl
        {
            private get { return _projectBinsControl; }
            set { _projectBinsControl = value; }
        }

        /// <summary>
        /// Sets the custom tree view header  
        /// </summary>
        public UIElement ProjectBinsHeaderControl
        {
            set { _projectBinsHeaderControl = value; }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            CreateNewTag();
        }

        private void CreateNewTag()
        {
            TagEditorModel model = null;
            // The dialog needs the tree control's TagEditorModel. With any other injected control
            // type the click does nothing.
            if (_projectBinsControl is ProjectBinsTagTreeViewControl)
            {
                model = (_projectBinsControl as ProjectBinsTagTreeViewControl).Model;
            }
            if (model != null && _addButton != null)
            {
                // The dialog gets a translated title, the tree model and a position taken from the
                // add button offset by (-2, -2). After the call returns, the tree control
                // re-selects the bin whose label is stored.
                LibraryProjectBinsConnector.CreateNewProjectBinDialog(StringTranslator.GetString("newProjectBinWindowTitleString"), model, Screen.PointToNormalizedScreen(_addButton, new Point(-2, -2)), null);
                (_projectBinsControl as ProjectBinsTagTreeViewControl).UpdateSelectedTag();
            }

        }
        private void AddSubTreeViewItem(ItemsControl panel, string treeName, UIElement content, TreeViewItem subItem)
        {
            // For example, a treeName of "projectBins" gives the name "tviwrapper_projectBins".
            subItem.Name = "tviwrapper_" + treeName;
            subItem.Focusable = false; // Move the focus to contained elements
            
            // The content is shown as the item's header rather than as a child, and focus goes to
            // it because the wrapper itself is not focusable.
            subItem.Header = content;  
            panel.Items.Add(subItem);
        }
    }
}
