using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class LayerSelectControl : Control
    {
        /// <summary>
        /// Supplies RenameLayer. While it is null, an edit still ends on Enter or focus loss, but
        /// the layer is not renamed.
        /// </summary>
        public static readonly DependencyProperty MyModelProperty =
        DependencyProperty.Register("MyModel", typeof(LayerListModel), typeof(LayerSelectControl), new FrameworkPropertyMetadata(null, OnMyModelChanged));

        public LayerListModel MyModel
        {
            get { return (LayerListModel)GetValue(MyModelProperty); }
            set { SetValue(MyModelProperty, value); }
        }

        static void OnMyModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
        private bool _prepareToEdit = false;
        private bool _isLoaded = false;
        private HierarchicalLayer _layerModel = null;

        #region Constructor 
        public LayerSelectControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Get the context menu from the resources
            object cm = TryFindResource("LayerListContextMenu");

            // The menu is taken from resources only the first time. Later openings reuse the same
            // instance, so its items keep whatever Command they were given.
            if (cm != null && cm is ContextMenu)
            {
                if (ContextMenu == null)
                    ContextMenu = (ContextMenu)cm;
            }
        }

        /// <summary>
        /// Walks the menu tree recursively and clears every MenuItem's Command, so the menu keeps
        /// no command references once the layer shuts down.
        /// </summary>
        void NullOutCommand(object element)
        {
            if (element == null)
                return;

            if (element is MenuItem)
            {
                (element as MenuItem).Command = null;
            }

            if (element is ItemsControl)
            {
                if ((element as ItemsControl).Items.Count > 0)
                {
                    foreach (object o in (element as ItemsControl).Items)
                        NullOutCommand(o);
                }
            }

        }

        /// <summary>
        /// Detaches from the previous layer first, so only the current DataContext can drive this
        /// control. The state replay then brings a reused row in line with the new layer at once.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UnHookToPropertyChanged();

            _layerModel = DataContext as HierarchicalLayer;
            if (_layerModel == null)
                return;

            _layerModel.PropertyChanged += OnLayerPropertyChanged;
            _layerModel.ShutDownEvent += OnLayerShutDownEvent;

            UpdatePropertiesFromModel();
        }

        // This view model is about to be shutdown.  Time to get rid of our link to it.
        void OnLayerShutDownEvent()
        {
            // Clears menu commands before unhooking. After this, model changes no longer reach
            // this control.
            NullOutCommand(ContextMenu);
            UnHookToPropertyChanged();
        }

        void UnHookToPropertyChanged()
        {
            if (_layerModel != null)
            {
                _layerModel.PropertyChanged -= OnLayerPropertyChanged;
                _layerModel.ShutDownEvent -= OnLayerShutDownEvent;
            }
        }
        void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;

            switch (propertyName)
            {
                case "IsSelected":
                    {
                        // Selection flows from the model to the enclosing tree row. When the
                        // control is not hosted in a TreeViewItem this does nothing.
                        TreeViewItem treeItem = VisualTree.FindAssignableParent<TreeViewItem>(this);
                        if (treeItem != null)
                            treeItem.IsSelected = _layerModel.IsSelected;
                        break;
                    }
                case "IsEditing":
                    {
                        // Only a change to true starts editing. A change to false is handled by
                        // the template trigger, which swaps the TextBox back out for the display
                        // text.
                        if (_layerModel.IsEditing)
                            StartTagEdit(_layerModel);
                        break;
                    }
            }
        }

        void UpdatePropertiesFromModel()
        {
            // Replays the model state as if each property had just changed, in this order, so
            // selection and edit mode are applied on attach.
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsCurrentItem"));
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
            OnLayerPropertyChanged(this, new PropertyChangedEventArgs("IsEditing"));
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
        }

        void StartTagEdit(HierarchicalLayer layer)
        {
            // Sets IsEditing first so the template trigger makes the TextBox visible before it is
            // filled and focused.
            layer.IsEditing = true;

            // FindName needs the template to be applied; before that it gives null.
            ApplyTemplate();
            TextBox editBox = Template.FindName("textEdit", this) as TextBox;
            if (editBox == null)
                return;
            editBox.Text = layer.Name;
            editBox.Focus();
        }

        void OnTextMouseDown(object sender, MouseButtonEventArgs e)
        {
            //
            // If it's already selected, this click might be a candidate for in-line editing,
            // so mark the PrepareToEdit flag which will be checked in OnTextMouseUp
            //

            // If it's part of a control left click, the user is probably wanting to toggle selection
            // and not trying to enter Rename - so we're not going to set _prepareToEdit
            if (_layerModel.IsSelected && Keyboard.Modifiers == ModifierKeys.Control)
                return;

            // Arms the rename only when the layer is already selected and not being edited. The
            // first click selects; a later click on the selected layer renames.
            _prepareToEdit = !_layerModel.IsEditing && _layerModel.IsSelected;
        }

        /// <summary>
        /// Editing starts on release rather than press, so the click completes before the TextBox
        /// takes over.
        /// </summary>
        void OnTextMouseUp(object sender, MouseButtonEventArgs e)
        {
            // If _prepareToEdit is set, start in-line editing
            if (_prepareToEdit)
            {
                _prepareToEdit = false;
                _layerModel.IsEditing = true;
            }
        }

        /// <summary>
        /// Focus moving into a menu keeps the edit open, so the context menu can be used without
        /// committing the name.
        /// </summary>
        void OnTextEditLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Don't close on popups - assume a menu is coming up and the popup will resolve this
            if (e.NewFocus is MenuBase || e.NewFocus is MenuItem)
                return;

            // The name is saved only while editing. The edit is ended in every case.
            if (_layerModel.IsEditing)
            {
                // Let's make sure we make the name change
                if (MyModel != null)
                {
                    TextBox editBox = Template.FindName("textEdit", this) as TextBox;
                    MyModel.RenameLayer(editBox.Text, _layerModel.ID);
                }
            }
            // Either way, lets end tag edit, since focus is lost
            EndTagEdit();
        }

        void EndTagEdit()
        {
            _layerModel.IsEditing = false;
        }

        void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox editBox = sender as TextBox;
            if (editBox == null)
                return;

            // Handles the numeric keypad's plus and minus keys explicitly and marks them handled.
            if (e.Key == Key.Add || e.Key == Key.Subtract)
            {
                string masterKey = e.Key == Key.Add ? "+" : "-";

                int index = editBox.CaretIndex;
                editBox.Text = editBox.Text.Insert(index, masterKey); // need to jump "+" or "-" by inserting it there manually because normal M_TextBox.OnKeyDown won't process "-" or "+"
                editBox.CaretIndex = index + 2;
                e.Handled = true;
            }

            // Return pressed - accept change
            if (e.Key == Key.Return)
            {
                // Commits the TextBox text. Handled keeps Enter from being processed further.
                TextBox editBox2 = Template.FindName("textEdit", this) as TextBox;

                if (MyModel != null)
                {
                    MyModel.RenameLayer(editBox2.Text, _layerModel.ID);
                }

                EndTagEdit();

                e.Handled = true;

                return;
            }

            // Escape pressed - undo type edit to whatever it was before edit started
            if (e.Key == Key.Escape)
            {
                // Ends the edit without calling RenameLayer, so the layer keeps its name. The next
                // edit refills the box from Name.
                EndTagEdit();
                return;
            }

            // Tab pressed - do nothing. They probably wanted to save the product...hitting tab is a distracting UI interaction.
            if (e.Key == Key.Tab)
            {
                // Swallowing Tab keeps focus in the box, so the edit is not committed through
                // focus loss.
                e.Handled = true;
            }
        }

        #region Context Menu Handlers
        /// <summary>
        /// The menu path starts editing directly, without the selected-layer check that a click
        /// goes through.
        /// </summary>
        private void EditLayerName_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            StartTagEdit(_layerModel);
        }
        #endregion
    }
}
