/*
 * Draws the control panel: a column of category buttons and, for the selected category, the views
 * of its registered models grouped by subcategory. Loaded rebuilds the buttons from CategoriesMap
 * and selects a category. A button click or SwitchTo replaces the subcategory views on display,
 * and Unloaded shuts those views down and clears everything. _firstCategory carries the category
 * chosen by SwitchTo, or else the first button's category, into the next load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
    /// <summary>
    /// Interaction logic of ControlPanelView.xaml
    /// </summary>
    public partial class ControlPanelControl : UserControl
    {
        /// <summary>
        /// Set by ControlPanelMainView; assigning it does not redraw anything, and the buttons
        /// follow it at the next Loaded.
        /// </summary>
        private List<ControlPanelMainModel.Category> _categoriesMap;
        public List<ControlPanelMainModel.Category> CategoriesMap
        {
            get { return _categoriesMap; }
            set { _categoriesMap = value; }
        }

        /// <summary>
        /// Views created for the category on display; they are shut down whenever another category
        /// is shown or the control unloads.
        /// </summary>
        private List<IView> _currentSubCategoryViewList = new List<IView>();

        public ControlPanelControl()
        {
            InitializeComponent();

            Loaded += ControlPanelControl_Loaded;
            Unloaded += ControlPanelControl_Unloaded;
        }

        /// <summary>
        /// Kept across Unloaded, so a later load of the same control selects the category last
        /// switched to instead of the first one.
        /// </summary>
        private ControlPanelMainModel.Category _firstCategory;

        internal void ShowError(string message)
        {
            MessageBox.Show(message, StringTranslator.GetString("ControlPanel Title"));
        }

        private void ControlPanelControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each sub-view is shut down before its reference is dropped; the next Loaded rebuilds
            // the buttons and views from scratch.
            foreach (IView iView in _currentSubCategoryViewList)
            {
                iView.Shutdown();
            }
            _currentSubCategoryViewList.Clear();
            this.categories.Children.Clear();
            this.subCategoryContainer.Content = null;
        }

        private void ControlPanelControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The buttons must exist before SelectFirstCategory runs, because it reads the first
            // category from them when none has been chosen.
            UpdateCategories();
            SelectFirstCategory();
            if (Help.HelpWindowVisible)
            {
                Help.ShowF1Help(this);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag holds its Category, which is set when the buttons are built.
            var button = e.Source as StateButton;
            UpdateButtonStates(button.Tag as ControlPanelMainModel.Category);
            UpdateSubcategories(button.Tag as ControlPanelMainModel.Category);
        }

        private void OnPreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (Help.HelpWindowVisible)
            {
                Help.ShowF1Help(e.OriginalSource as FrameworkElement);
            }
        }

        private void UpdateCategories()
        {
            // Rebuilding starts from an empty column, and a null map leaves it empty.
            this.categories.Children.Clear();
            if (_categoriesMap == null)
            {
                return;
            }

            var sepInit = new Separator { Visibility = Visibility.Hidden };
            this.categories.Children.Add(sepInit);
            var sepInit2 = new Separator { Visibility = Visibility.Hidden };         //add second separator because menu does not show options at first and second position
            this.categories.Children.Add(sepInit2);

            var sepInit3 = new Separator { Visibility = Visibility.Hidden };         //yup! third separator because menu does not show options at first and second position anymore
            this.categories.Children.Add(sepInit3);

            int pos = 0;
            int prio = -1;
            foreach (ControlPanelMainModel.Category category in _categoriesMap)
            {
                // Hidden separators mark a change of priority, so each priority band forms its own
                // group. Example: priorities 10, 10 and 100 give three separators, two buttons,
                // three separators and then one button.
                if (category.Priority != prio && prio != -1)
                {
                    var sep = new Separator { Visibility = Visibility.Hidden };
                    this.categories.Children.Add(sep);
                    var sep2 = new Separator { Visibility = Visibility.Hidden };
                    this.categories.Children.Add(sep2);

                    var sep3 = new Separator { Visibility = Visibility.Hidden };
                    this.categories.Children.Add(sep3);
                }

                // With Focusable off, the category buttons never take keyboard focus.
                var button = new StateButton { Content = category.Name, Tag = category, Focusable = false };
                button.Style = (System.Windows.Style)FindResource("Skin02_ButtonIconTextMenu_Style");
                button.Click += button_Click;
                // Tooltip data is optional for each category; without a holder the button gets no
                // linked tooltip.
                if (category.LinkedTooltipHolder != null)
                {
                    LinkedToolTipEx.SetCaption(button, category.LinkedTooltipHolder.LinkedTooltipCaption);
                    LinkedToolTipEx.SetContent(button, category.LinkedTooltipHolder.LinkedTooltipContent);
                    LinkedToolTipEx.SetMediaCaption(button, category.LinkedTooltipHolder.LinkedTooltipMediaCaption);
                    LinkedToolTipEx.SetMediaLink(button, category.LinkedTooltipHolder.LinkedTooltipMediaLink);
                }
                this.categories.Children.Add(button);
                prio = category.Priority;
                pos++;
            }
        }

        private void UpdateSubcategories(ControlPanelMainModel.Category cat)
        {
            // Content is cleared first, so a null map or a null category leaves an empty pane.
            subCategoryContainer.Content = null;
            if (_categoriesMap == null)
            {
                return;
            }

            if (cat == null)
            {
                return;
            }

            foreach (IView iView in _currentSubCategoryViewList)
            {
                iView.Shutdown();
            }
            _currentSubCategoryViewList.Clear();


            // With a single subcategory, its views fill the pane directly in a DockPanel with no
            // expander. With several, each gets an expanded Expander titled with its name, stacked
            // vertically in key order.
            bool single = (cat.SubCategories.Keys.Count == 1);

            StackPanel subCategoriesCP = null;
            foreach (var key in cat.SubCategories.Keys)                //each ControlPanelCategoryOption
            {
                // Each subcategory is guarded on its own, so a failing view is logged and the
                // other subcategories are still built.
                try
                {
                    Panel panel = null;
                    if (single)
                    {
                        panel = new DockPanel
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch
                        };
                        subCategoryContainer.Content = panel;
                    }
                    else
                    {
                        panel = new StackPanel
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch
                        };
                        if (subCategoriesCP == null)
                        {
                            subCategoriesCP = new StackPanel
                            {
                                Orientation = Orientation.Vertical,
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                            };
                            subCategoryContainer.Content = subCategoriesCP;
                        }



                        Expander expander = new Expander
                        {
                            Header = key,
                            IsExpanded = true,
                            ExpandDirection = ExpandDirection.Down,
                            Content = panel
                        };
                        expander.SetResourceReference(FrameworkElement.StyleProperty, "SkinExpanderStyle");

                        subCategoriesCP.Children.Add(expander);
                    }


                    foreach (ControlPanelMainModel.SubCategoryEntry entry in cat.SubCategories[key])
                    {
                        // Each entry's model is resolved to a view at user expert level, and the
                        // view is recorded before its element is added so that it gets shut down
                        // later.
                        IView view = ModelViewManager.GetView(entry.Model, new MvViewHint(MvExpertLevel.User, null));
                        _currentSubCategoryViewList.Add(view);
                        System.Windows.UIElement el = view.UIElement;
                        panel.Children.Add(el);
                        if (panel is DockPanel)
                        {
                            // Docking each element to the top stacks the views of the single
                            // subcategory vertically.
                            DockPanel.SetDock(el, Dock.Top);
                        }
                    }
                    categoryHeader.Text = cat.Header;

                    UpdateCategoryHeaderBackground();
                }
                catch (Exception exc)
                {
                    ResDebug.wPrintf(10, 6, string.Format("ControlPanel::UpdateSubcategories() EXCEPTION {0}\n", exc));
                }

            }

        }

        /// <summary>
        /// The comparison is by reference, so only the button holding this exact Category instance
        /// is shown pressed; separators are skipped.
        /// </summary>
        private void UpdateButtonStates(ControlPanelMainModel.Category cat)
        {
            if (cat == null)
            {
                return;
            }

            foreach (var button in this.categories.Children)
            {
                if (button.GetType() != typeof(StateButton)) continue;

                var myButton = button as StateButton;
                if (cat == myButton.Tag as ControlPanelMainModel.Category)
                {
                    myButton.State = StateButton.ButtonState.Down;
                }
                else
                {
                    myButton.State = StateButton.ButtonState.Up;
                }
            }
        }

        /// <summary>
        /// Falls back to the first button's category, which has the smallest Priority because
        /// Categories is kept sorted.
        /// </summary>
        private void SelectFirstCategory()
        {
            if (_firstCategory == null)
            {
                foreach (var button in this.categories.Children)
                {
                    if (button.GetType() != typeof(StateButton)) continue;

                    var myButton = button as StateButton;
                    _firstCategory = myButton.Tag as ControlPanelMainModel.Category;
                    break;
                }
            }
            UpdateButtonStates(_firstCategory);
            UpdateSubcategories(_firstCategory);
        }

        /// <summary>
        /// Matches by Name, and an unknown name changes nothing. When this is called before the
        /// control has loaded, as the show command does, no buttons exist yet, and the stored
        /// _firstCategory is what Loaded then selects.
        /// </summary>
        public void SwitchTo(string category)
        {
            foreach (ControlPanelMainModel.Category cat in _categoriesMap)
            {
                if (cat.Name != category) continue;

                UpdateButtonStates(cat);
                UpdateSubcategories(cat);

                _firstCategory = cat;
                categoryHeader.Text = _firstCategory.Header;
                UpdateCategoryHeaderBackground();
                return;
            }
        }

        private void UpdateCategoryHeaderBackground()
        {
            //if headerName Text is empty change background color to "Transparent", this removes the ugly border on the right side
            if (!string.IsNullOrEmpty(categoryHeader.Text))
                categoryHeader.Background = FindResource("Skin05_BackgroundColor_Base3") as System.Windows.Media.SolidColorBrush;
            else
                categoryHeader.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }
    }
}
