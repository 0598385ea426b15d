/*
 * Shows one layer of a layer tree and lets the user rename it in place. The bound
 * HierarchicalLayer drives the display: IsSelected is copied to the enclosing TreeViewItem, and
 * IsEditing turning true starts editing in the template's "textEdit" box. A click on an already
 * selected layer, Return, or loss of focus commits the new name through MyModel.RenameLayer, and
 * Escape ends editing without renaming. When the layer signals shutdown, the context menu's
 * commands are cleared and the model handlers are removed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    #region LayerSelectBox class
    public partial class LayerSelectBox : Control
    {
        /// <summary>
        /// Set on mouse down and used on mouse up, so that clicking a layer that is already
        /// selected starts a rename.
        /// </summary>
        private bool              _prepareToEdit;
        private bool              _isLoaded;
        /// <summary>
        /// The layer currently bound as DataContext; the handlers on it are removed before it is
        /// replaced.
        /// </summary>
        private HierarchicalLayer _layerModel;

        // Containing control can register an "MyModelProperty" binding to us...
        public LayerListModel MyModel
        {
            get { return (LayerListModel)GetValue(MyModelProperty); }
            set { SetValue(MyModelProperty, value); }
        }

        public static readonly DependencyProperty MyModelProperty = DependencyProperty.Register(
            "MyModel",              // Property name 
            typeof(LayerListModel), // Property type
            typeof(LayerSelectBox), // Property owner type
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnMyModelChanged)));

        /// <summary>
        /// The callback does nothing; MyModel is read directly at rename time.
        /// </summary>
        private static void OnMyModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        // Construction
        public LayerSelectBox()
        {
            InitializeComponent();

            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        // Initialization
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The menu is taken from resources the first time it opens, and only if no menu is set
            // yet.
            object resource = TryFindResource("LayerListContextMenu");
            if (resource != null && resource is ContextMenu && ContextMenu == null)
            {
                ContextMenu = resource as ContextMenu;
            }
        }

        private void NullOutCommand(object element)
        {
            // The walk goes down through the whole item tree and clears every MenuItem's Command
            // on the way.
            if (element == null) return;

            MenuItem item = element as MenuItem;
            if (item != null)
            {
                // Force the commands out of CommandReflectionProxy
                item.Command = null;
            }
            
            ItemsControl itemsControl = element as ItemsControl;
            if (itemsControl != null && itemsControl.Items.Count > 0)
            {
                foreach (var moreElement in (element as ItemsControl).Items)
                {
                    NullOutCommand(moreElement);
                }
            }
        }


        #region Data context

        // We  have a data context... both display and backend
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers on the old layer are removed first, so a replaced layer no longer drives
            // this control.
            UnHookToPropertyChanged();

            _layerModel = this.DataContext as HierarchicalLayer;

            // Sanity chk...
            if (_layerModel == null) return;

            _layerModel.PropertyChanged += new PropertyChangedEventHandler(OnLayerPropertyChanged);
            _layerModel.ShutDownEvent += new HierarchicalLayerShutdown(OnLayerShutDownEvent);

            // Set initial properties...
            UpdatePropertiesFromModel(); 
        }

        private void OnLayerShutDownEvent()
        {
            // Work around CLR bug... without this, uninstantiated MenuItems will 
            // cause a strong reference to our Model (bug in CommandManager?)
            NullOutCommand(ContextMenu);

            UnHookToPropertyChanged();
        }

        private void UnHookToPropertyChanged()
        {
            if (_layerModel != null)
            {
                // A new delegate instance still removes the earlier one, since delegates compare
                // by target and method.
                _layerModel.PropertyChanged -= new PropertyChangedEventHandler(OnLayerPropertyChanged);
                _layerModel.ShutDownEvent   -= new HierarchicalLayerShutdown(OnLayerShutDownEvent);
            }
        }

        private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsSelected":
                    // Selection is pushed up to the tree item that holds this box, so the tree
                    // view and the model agree.
                    TreeViewItem tvItem = VisualTree.FindAssignableParent<TreeViewItem>(this);
                    if (tvItem != null)
                    {
                        tvItem.IsSelected = _layerModel.IsSelected;
                    }
                    break;

                case "IsEditing":
                    // Only the start of editing is handled here; ending it is done by EndTagEdit
                    // through the key and focus handlers.
                    if (_layerModel.IsEditing)
                    {
                        StartTagEdit(_layerModel);
                    }
                    break;
            }
        }

        private void UpdatePropertiesFromModel()
        {
            // This routes to the OnLayerPropertyChanged callback with the appropriate updates...
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsCurrentItem"));
            // Replaying the change names brings a newly bound layer's selection and edit state
            // onto the control without waiting for events.
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsEditing"));
        }

        #endregion   


        // Various events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Normal inefficient WPF "Loaded" behavior... repeated on item scroll recycle...
            if (_isLoaded) return;
            _isLoaded = true;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
        }

        private void StartTagEdit(HierarchicalLayer layer)
        {
            layer.IsEditing = true;

            // The template holds a TextBox named "textEdit"; FindName needs the template to be
            // applied, and gives null before that.
            this.ApplyTemplate();
            TextBox tagEdit     = this.Template.FindName("textEdit", this) as TextBox;
            if (tagEdit == null) return;
            tagEdit.Text        = layer.Name;
            tagEdit.Focus(); 
        }

        private void OnTextMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ctrl-click on a selected layer is left to selection handling and does not arm a
            // rename.
            if (_layerModel.IsSelected && (Keyboard.Modifiers == ModifierKeys.Control)) return;

            // A first click only selects; a second click on the selected, non-editing layer arms
            // the rename.
            _prepareToEdit = !_layerModel.IsEditing && _layerModel.IsSelected;
        }

        private void OnTextMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_prepareToEdit)
            {
                _prepareToEdit = false;
                // Setting IsEditing reaches StartTagEdit through OnLayerPropertyChanged when the
                // layer raises PropertyChanged.
                _layerModel.IsEditing = true;
            }
        }

        private void OnTextEditLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            // Context menu clicked?  We really never left the editing session...
            if ((e.NewFocus is MenuBase) || (e.NewFocus is MenuItem)) return;

            // Update physical tag name...
            if (_layerModel.IsEditing && MyModel != null)
            {
                TextBox tagEdit = this.Template.FindName("textEdit", this) as TextBox;
                MyModel.RenameLayer(tagEdit.Text, _layerModel.ID);
            }

            EndTagEdit();
        }

        private void EndTagEdit()
        {
            _layerModel.IsEditing = false;
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) { return; }
            if (e.Key == Key.Add || e.Key == Key.Subtract)
            {
                // For text "abcde" with the caret at 3, Add gives "abc+de" and moves the caret to
                // 4.
                string toInsert = (e.Key == Key.Add) ? "+" : "-";
                int cursorPos = textBox.CaretIndex;
                textBox.Text = textBox.Text.Insert(cursorPos, toInsert);
                textBox.CaretIndex = cursorPos + toInsert.Length;
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                TextBox textEdit = this.Template.FindName("textEdit", this) as TextBox;
                if (MyModel != null)
                {
                    MyModel.RenameLayer(textEdit.Text, _layerModel.ID);
                }

                EndTagEdit();

                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape ends editing without renaming; the focus loss that may follow finds
                // IsEditing false and skips the rename.
                EndTagEdit();
            }
            else if (e.Key == Key.Tab)
            {
                // Tab is swallowed, so focus stays in the edit box.
                e.Handled = true;
            }
        }

        void EditLayerName_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            StartTagEdit(_layerModel);
        }
    }
    #endregion
}
