/*
 * WPF view for one level of the category tree, nesting itself to show deeper levels. When its
 * DataContext is the root FxCategoriesCollection, it listens to that collection and registers the
 * digit keys 1 to 9 as view commands for the first nine categories. When its DataContext is a
 * child collection, it listens to the parent EffectCategory instead. A SelectedSubCategory change
 * tears down every nested level and builds one new FxCategoriesControl for the chosen category.
 * That control goes into a popup for popup categories and into the level-up border otherwise. The
 * converter picks a Geometry resource by cycling the item index through a list of keys.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices.AssetDb;
using System.Linq;


namespace MediaEditor
{
    /// <summary>
    /// Shared base that supplies the Command and Orientation dependency properties for the category
    /// views.
    /// </summary>
    public class FxCategoriesControlBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A new Command value calls the virtual OnCommandChanged, so a derived view can pass it to
        /// nested levels.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
          DependencyProperty.Register("Command", typeof(StateModelCommand), typeof(FxCategoriesControlBase), new FrameworkPropertyMetadata(null, OnCommandPropertyChanged));

        /// <summary>
        /// Horizontal by default; nested levels shown in popups are switched to Vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(FxCategoriesControlBase), new FrameworkPropertyMetadata(Orientation.Horizontal));


        #region object implementation and construction
        public FxCategoriesControlBase()
        {
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Command dependency property
        public StateModelCommand Command
        {
            get { return (StateModelCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FxCategoriesControlBase).OnCommandChanged();
        }

        public virtual void OnCommandChanged()
        {
        }
        #endregion //Command dependency property

        #region Orientation
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion Orientation
    }


    /// <summary>
    /// Interaction logic for FxCategoriesControl.xaml
    /// </summary>
    public partial class FxCategoriesControl : FxCategoriesControlBase
    {
        /// <summary>
        /// Registered with FxCategoriesControlBase as owner. When set, the next level goes into
        /// this border instead of the control's own LevelUp border.
        /// </summary>
        public static readonly DependencyProperty LevelUpOverrideProperty =
            DependencyProperty.Register("LevelUpOverride", typeof(Border), typeof(FxCategoriesControlBase));

        /// <summary>
        /// The single source this view listens to for SelectedSubCategory; always replace it
        /// through NodeNotify so that only one handler stays attached.
        /// </summary>
        INotifyPropertyChanged _NodeNotify;
        /// <summary>
        /// Digit-key commands registered for the root level; null for nested levels or an empty
        /// root.
        /// </summary>
        ViewCommandList _CommandList;

        public Border LevelUpOverride
        {
            get { return (Border)GetValue(LevelUpOverrideProperty); }
            set { SetValue(LevelUpOverrideProperty, value); }
        }

        #region construction
        public FxCategoriesControl()
        {
            this.InitializeComponent();

            // The handler also runs for the first DataContext, which builds the listeners and key
            // commands.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(FxCategoriesControl_DataContextChanged);
        }
        #endregion construction

        #region helpers

        private Border GetLevelUp()
        {
            if (this.LevelUpOverride != null)
                return this.LevelUpOverride;
            return LevelUp;
        }

        private Popup GetLevelPopup(EffectCategory cat)
        {
            // Returns null when the list has not generated a container for the category yet, for
            // example before layout.
            FrameworkElement fe = (FrameworkElement)lbCategories.ItemContainerGenerator.ContainerFromItem(cat);
            if (fe != null)
                return (Popup)VisualTree.FindChild(fe, "PART_LevelPopup");

            return null;
        }

        private INotifyPropertyChanged NodeNotify
        {
            // Unhooks the previous source before hooking the new one; without that, old nodes
            // would keep calling into this view.
            set
            {
                if (_NodeNotify != null)
                {
                    _NodeNotify.PropertyChanged -= new PropertyChangedEventHandler(Node_PropertyChanged);
                }
                _NodeNotify = value;
                if (_NodeNotify != null)
                {
                    _NodeNotify.PropertyChanged += new PropertyChangedEventHandler(Node_PropertyChanged);
                }
            }
        }
        #endregion

        #region implementation
        /// <summary>
        /// Shuts down a nested view. Clearing its DataContext runs its DataContextChanged handler,
        /// which detaches its own nested level and unhooks it, so the teardown runs down the whole
        /// chain.
        /// </summary>
        private static void Detach(object child)
        {
            FxCategoriesControl control = child as FxCategoriesControl;
            if (control != null)
            {
                control.RemovePopups();
                control.DataContext = null;
            }
        }

        private void RemovePopups()
        {
            // Every popup of this level is closed, and the control stored in its Tag is detached.
            if (this.DataContext != null && this.DataContext is Collection<EffectCategory>)
            {
                foreach (EffectCategory Category in (this.DataContext as Collection<EffectCategory>))
                {
                    Popup popup = GetLevelPopup(Category);
                    if (popup != null)
                    {
                        popup.IsOpen = false;
                        Detach(popup.Tag);
                    }
                }
            }
        }

        /// <summary>
        /// The sender is either the root collection or an EffectCategory; any other sender with
        /// this property name would fail the cast.
        /// </summary>
        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSubCategory")
            {
                EffectCategory Category = null;
                if (sender is FxCategoriesCollection)
                {
                    Category = (sender as FxCategoriesCollection).SelectedSubCategory;
                }
                else
                {
                    Category = (sender as EffectCategory).SelectedSubCategory;
                }

                // if collapsed, close all popups
                Detach(GetLevelUp().Child);
                // Detaching comes before removing the child, so the old nested view unhooks from
                // the tree before it is dropped.
                GetLevelUp().Child = null;
                RemovePopups();

                if (Category != null)
                {
                    if (Category.IsPopupLevelChild)
                    {
                        // a category inside a popup was chosen, close the popup
                        Popup popup = (Popup)this.Tag;
                        // The Tag of a popup-hosted view holds its popup, as linked below. Picking
                        // an item inside it closes that popup.
                        if (popup != null)
                            popup.IsOpen = false;
                    }
                    else if (Category.SubCategories.Count > 0)
                    {
                        // A category with no subcategories opens nothing new; the teardown above
                        // still runs.
                        FxCategoriesControl subCategoriesControl = new FxCategoriesControl();
                        subCategoriesControl.Command = this.Command;
                        subCategoriesControl.DataContext = Category.SubCategories;
                        if (Category.IsPopupCategory)
                        {
                            Popup popup = GetLevelPopup(Category);
                            if (popup != null)
                            {
                                subCategoriesControl.Orientation = Orientation.Vertical;
                                // The view and the popup point at each other through Tag, so
                                // RemovePopups can reach the view and the view can close its
                                // popup.
                                subCategoriesControl.Tag = popup;
                                popup.Tag = subCategoriesControl;
                                popup.IsOpen = true;
                            }
                        }
                        else
                        {
                            GetLevelUp().Child = subCategoriesControl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sub-level in the level-up border and the digit-key view commands get the new
        /// command. Controls already shown in popups keep their command.
        /// </summary>
        public override void OnCommandChanged()
        {
            if (GetLevelUp().Child != null && GetLevelUp().Child is FxCategoriesControl)
                (GetLevelUp().Child as FxCategoriesControl).Command = this.Command;
            // Without this, the digit keys would keep firing the previous command.
            if (_CommandList != null)
            {
                foreach (ViewCommand viewCommand in _CommandList)
                    viewCommand.Command = this.Command;
            }
        }

        private void FxCategoriesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // if the context changed, close all popups
            Detach(GetLevelUp().Child);
            GetLevelUp().Child = null;
            RemovePopups();

            // Everything from the old context is dropped first, and view commands are cleared with
            // null before new ones may be registered.
            NodeNotify = null;
            ViewCommandList commandList = null;
            _CommandList = null;
            CommandRegistry.SetViewCommands(this, commandList);

            if (this.DataContext != null && this.DataContext is Collection<EffectCategory>)
            {
                Collection<EffectCategory> categories = this.DataContext as Collection<EffectCategory>;
                if (categories is FxCategoriesCollection)
                {
                    NodeNotify = categories as INotifyPropertyChanged;

                    if (categories.Count > 0)
                    {
                        commandList = new ViewCommandList();

                        foreach (EffectCategory category in categories)
                        {
                            // the digits 1 to 9 are taken from the keyboard, 0 is not used
                            if (commandList.Count >= 9)
                                break;

                            // The key name is built from the position. The third category gives
                            // "D3", which Enum.Parse turns into Key.D3.
                            ContextGesture gesture = new ContextGesture(CommandRegistry.DefaultContext, (Key)Enum.Parse(typeof(Key), "D" + (commandList.Count + 1).ToString()), ModifierKeys.None);
                            gesture.ProcessRepeat = false;
                            ViewCommand viewCommand = new ViewCommand(category.Name, category.TooltipText, category.Path, gesture);
                            viewCommand.Command = this.Command;

                            // add the category to the visible command list
                            commandList.Add(viewCommand);
                        }

                        _CommandList = commandList;
                        CommandRegistry.SetViewCommands(this, commandList);
                    }
                }
                else if (categories.Count > 0)
                {
                    // A nested level listens to the parent of its first item, assuming all items
                    // share one parent; an empty collection leaves it unhooked.
                    NodeNotify = categories[0].Parent;
                }
            }
        }

        #region event handlers
        /// <summary>
        /// Invoked when the popup is closed (or another popup was opened).
        /// </summary>
        private  void IsPopupClose(object sender, EventArgs e)
        {
            (this.DataContext as FxCategoriesCollection).ClosedToggleSubCategory(string.Empty);
        }
        #endregion

        #endregion //helpers
    }

    /// <summary>
    /// Maps an integer index to a Geometry from application resources, using the string[] parameter
    /// as the list of keys.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(int), typeof(System.Windows.Media.Geometry))]
    public class FxCategoryIndexToGeometryConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // It returns null when the target is not Geometry, the value is not an int, or the
            // parameter is not a non-empty string array.
            if (targetType != typeof(Geometry))
                return null;

            if (!(value is int))
                return null;

            // process parameter
            string[] geometryResources = parameter as string[];
            if (geometryResources == null || geometryResources.Count() <= 0)
                return null;

            // calculate index of geometry
            string key = geometryResources[(int)value % geometryResources.Count()];

            // return resource
            return System.Windows.Application.Current.Resources[key];
        }

        /// <summary>
        /// One-way only; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion //IValueConverter Members

        #region object implementation
        public FxCategoryIndexToGeometryConverter() : base() { }
        #endregion //object

    }
}
