/*
 * Shows one level of effect categories and, when one is selected, builds a nested
 * FxCategoriesControl for its sub-categories, either in a popup or in the level-up border. On each
 * new DataContext the control tears down what it hosted, then listens for SelectedSubCategory
 * changes. On an FxCategoriesCollection it also registers number-key view commands, while on a
 * plain sub-category list it listens to the first item's Parent. Every selection change detaches
 * the old nested level and closes popups first, so only one chain of nested controls exists at a
 * time.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Braveren.AppFramework.WPF;
using System.ComponentModel;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class FxCategoriesControl : FxCategoriesControlBase
    {
        /// <summary>
        /// Lets a parent supply a Border to host the next level instead of this control's own
        /// LevelUp.
        /// </summary>
        public static readonly DependencyProperty LevelUpOverrideProperty = DependencyProperty.Register(
            "LevelUpOverride",
            typeof(Border),
            typeof(FxCategoriesControlBase));

        public Border LevelUpOverride
        {
            get { return (Border)GetValue(LevelUpOverrideProperty); }
            set { SetValue(LevelUpOverrideProperty, value); }
        }

        public FxCategoriesControl()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(FxCategoriesControl_DataContextChanged);
        }

        /// <summary>
        /// Closes the child's popups, then clearing its DataContext runs its DataContextChanged
        /// teardown, which drops its listener, commands and own nested levels. Anything that is not
        /// an FxCategoriesControl, null included, is ignored.
        /// </summary>
        static void Detach(object child)
        {
            FxCategoriesControl c = child as FxCategoriesControl;
            if (c != null)
            {
                c.RemovePopups();
                c.DataContext = null;
            }
        }

        Border GetLevelUp()
        {
            if (LevelUpOverride != null)
                return LevelUpOverride;
            return LevelUp;
        }

        /// <summary>
        /// Finds the list item generated for cat and searches its visual tree for the popup named
        /// PART_LevelPopup; returns null when no container exists for the item.
        /// </summary>
        Popup GetLevelPopup(EffectCategory cat)
        {
            var item = (FrameworkElement)lbCategories.ItemContainerGenerator.ContainerFromItem(cat);
            if (item != null)
                return (Popup)VisualTree.FindChild(item, "PART_LevelPopup");
            return null;
        }

        INotifyPropertyChanged _NodeNotify;
        ViewCommandList _CommandList;

        /// <summary>
        /// Unsubscribes the previous source before subscribing the new one, so the control never
        /// listens to two sources or to one source twice.
        /// </summary>
        INotifyPropertyChanged NodeNotify 
        { 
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

        void RemovePopups()
        {
            // Each popup's Tag holds the nested control opened in it, which is detached as the
            // popup closes.
            if (this.DataContext != null && this.DataContext is Collection<EffectCategory>)
            {
                foreach (var cat in this.DataContext as Collection<EffectCategory>)
                {
                    Popup p = GetLevelPopup(cat);
                    if (p != null)
                    {
                        p.IsOpen = false;
                        Detach(p.Tag);
                    }
                }
            }
        }

        void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSubCategory")
            {
                EffectCategory selectedCategory = null;
                // The sender is the top-level collection or, for a nested list, the parent
                // EffectCategory.
                if (sender is FxCategoriesCollection)
                {
                    selectedCategory = (sender as FxCategoriesCollection).SelectedSubCategory;
                }
                else
                {
                    selectedCategory = (sender as EffectCategory).SelectedSubCategory;
                }

                // Detach runs before the border is emptied so the old nested control unsubscribes
                // instead of being left listening.
                Detach(GetLevelUp().Child);
                GetLevelUp().Child = null;
                RemovePopups();
                if (selectedCategory != null)
                {
                    // When the selected category has IsPopupLevelChild set, no deeper level opens:
                    // the popup hosting this control, kept in Tag, is closed.
                    if (selectedCategory.IsPopupLevelChild)
                    {
                        Popup p = this.Tag as Popup;
                        if (p != null)
                            p.IsOpen = false;
                    }
                    else
                    {
                        // Categories without sub-categories open nothing; the new level shares
                        // this control's Command.
                        if (selectedCategory.SubCategories.Count > 0)
                        {
                            FxCategoriesControl catControl = new FxCategoriesControl();
                            catControl.Command = Command;
                            catControl.DataContext = selectedCategory.SubCategories;

                            // A popup category shows its children vertically in the popup of its
                            // own list item, and control and popup reference each other through
                            // Tag so either can reach the other later. Other categories show the
                            // next level in the level-up border.
                            if (selectedCategory.IsPopupCategory)
                            {
                                Popup p = GetLevelPopup(selectedCategory);
                                if (p != null)
                                {
                                    catControl.Orientation = Orientation.Vertical;
                                    catControl.Tag = p;
                                    p.Tag = catControl;
                                    p.IsOpen = true;
                                }
                            }
                            else
                            {
                                GetLevelUp().Child = catControl;
                            }
                        }
                    }
                }
            }
        }
        void FxCategoriesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Detach(GetLevelUp().Child);
            GetLevelUp().Child = null;
            RemovePopups();
            NodeNotify = null;
            // Passing null removes any view commands registered for the previous DataContext.
            ViewCommandList cmd_list = null;
            _CommandList = null;
            CommandRegistry.SetViewCommands(this, cmd_list);
            if (this.DataContext != null && this.DataContext is Collection<EffectCategory>)
            {
                Collection<EffectCategory> catCollection = this.DataContext as Collection<EffectCategory>;
                if (catCollection is FxCategoriesCollection)
                {
                    NodeNotify = catCollection as INotifyPropertyChanged;
                    if (catCollection.Count > 0)
                    {
                        // Only the first nine categories get shortcuts, D1 to D9 without modifiers
                        // in collection order: the third category is handled when cmd_list.Count
                        // is 2, giving key D3.
                        cmd_list = new ViewCommandList();   
                        foreach (var cat in catCollection)
                        {
                            if (cmd_list.Count >= 9)
                                break;
                            ContextGesture gesture = new ContextGesture(CommandRegistry.DefaultContext, (Key)Enum.Parse(typeof(Key), "D" + (cmd_list.Count + 1).ToString()), ModifierKeys.None);
                            gesture.ProcessRepeat = false;

                            ViewCommand vc = new ViewCommand(cat.Name, cat.TooltipText, cat.Path, gesture);
                            vc.Command = Command;
                            cmd_list.Add(vc);
                        }
                        _CommandList = cmd_list;
                        CommandRegistry.SetViewCommands(this, cmd_list);
                    }
                }
                else if (catCollection.Count > 0)
                {
                    // A sub-category list listens to the parent of its first item; an empty list
                    // gets no listener.
                    NodeNotify = catCollection[0].Parent;
                }
            }
        }

        /// <summary>
        /// The control in the level-up border and the number-key view commands get the new
        /// command. Popup levels keep the command they were created with.
        /// </summary>
        public override void OnCommandChanged()
        {
            if (GetLevelUp().Child != null 
                && GetLevelUp().Child is FxCategoriesControl)
            {
                (GetLevelUp().Child as FxCategoriesControl).Command = Command;
            }
            if (_CommandList != null)
            {
                foreach (ViewCommand vc in _CommandList)
                    vc.Command = Command;
            }
        }

        /// <summary>
        /// Runs the collection's close handling with an empty path, which matches the popup
        /// container's empty Path.
        /// </summary>
        private void IsPopupClose(object sender, EventArgs e)
        {
            (this.DataContext as FxCategoriesCollection).ClosedToggleSubCategory(string.Empty);
        }
    }
}
