#if DEBUG
#define TRACE
#endif

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace MediaEditor
{

    /// <summary>
    /// Interaction logic for MediaEditorFxStack.xaml
    /// </summary>
    public partial class MediaEditorFxStack : UserControl, INotifyPropertyChanged
    {
        const string dropFormat = "FxStackEffect";

        Brush _selectForeground = new SolidColorBrush(Color.FromRgb(255, 133, 0));
        Brush _unSelectForeground = new SolidColorBrush(Color.FromRgb(199, 199, 199));

        public MediaEditorFxStack()
        {
            InitializeComponent();
            propertyLB.SelectedItemsChanged += OnSelectChange;
            effectsLB.SelectedItemsChanged += OnSelectChange;
            DataContextChanged += MediaEditorFxStack_DataContextChanged;
        }

        void MediaEditorFxStack_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MediaEditorSubEditorModel oldd = e.OldValue as MediaEditorSubEditorModel;
            if (oldd != null)
            {
                oldd.PropertyChanged -= PropertyChangedEvent;
            }
            MediaEditorSubEditorModel newd = e.NewValue as MediaEditorSubEditorModel;
            if (newd != null)
            {
                newd.PropertyChanged += PropertyChangedEvent;
            }
        }

        /// <summary>
        /// This property indicates if the editor allows effect editing.  Setting this to
        /// False will remove the EffectsPanel from the UI, making it impossible to edit
        /// (or even see) effects.
        /// </summary>
        public bool IsEffectEditorMode
        {
            get
            {
                return (bool)this.GetValue(IsEffectEditorModeProperty);
            }

            set
            {
                if (value != this.IsEffectEditorMode)
                {
                    this.SetValue(IsEffectEditorModeProperty, value);
                }
            }
        }

        static readonly DependencyProperty IsEffectEditorModeProperty =
            DependencyProperty.Register("IsEffectEditorMode", typeof(bool),
            typeof(MediaEditorFxStack),
            new FrameworkPropertyMetadata(false));

        private void btEditEffects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsEffectEditorMode)
            {
                IsEffectEditorMode = true;
            }
        }

        private void btEditCorrections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsEffectEditorMode)
            {
                IsEffectEditorMode = false;
            }
        }

        #region "Drag&Drop"
        private void effectsLB_BeginDrag(object sender, DraggingEventArgs e)
        {
            var draggedItemCollection = sender as SettingsAccordion;
            var draggedItemIndex = draggedItemCollection.ItemContainerGenerator.IndexFromContainer(e.RelatedSource as DependencyObject);

            IList<int> draggedItems = new List<int>();
            draggedItems.Add(draggedItemIndex);
            e.DataObject = new DataObject(dropFormat, draggedItems);
            e.AllowedEffects = DragDropEffects.All;
        }

        private void effectsLB_CanDrop(object sender, DropEventArgs e)
        {
            DragDropEffects effect = DragDropEffects.None;

            if (e.DragEventArgs.Data.GetDataPresent(dropFormat))
            {
                var draggedItemCollection = sender as SettingsAccordion;
                var downItemIndex = draggedItemCollection.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);
                var data = e.DragEventArgs.Data.GetData(dropFormat) as IList<int>;
                var upItemIndex = data[0];

                if (e.DropFlags == ControlDropFlags.DropHoverTop)
                {
                    if (downItemIndex > upItemIndex || downItemIndex < upItemIndex - 1)
                        effect = DragDropEffects.All;
                }

                if (e.DropFlags == ControlDropFlags.DropHoverBottom)
                {
                    if (downItemIndex > upItemIndex + 1 || downItemIndex < upItemIndex)
                        effect = DragDropEffects.All;
                }
            }

            e.DragEventArgs.Effects = effect;
        }

        private void effectsLB_Dropped(object sender, DropEventArgs e)
        {
            if (e.DragEventArgs.Data.GetDataPresent(dropFormat))
            {
                // Получаем перетаскиваемый элемент
                var data = e.DragEventArgs.Data.GetData(dropFormat) as IList<int>;
                var upItemIndex = data[0];

                // Получаем элемент, над которым был совершен Drop
                var draggedItemCollection = sender as SettingsAccordion;
                var downItemIndex = draggedItemCollection.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);

                // Обрабатываем вставку в список
                if (e.DropFlags == ControlDropFlags.DropHoverTop && downItemIndex < upItemIndex)
                    downItemIndex++;
                else if (e.DropFlags == ControlDropFlags.DropHoverBottom && downItemIndex > upItemIndex)
                    downItemIndex--;

                // Вызываем команду перемещения фильтра, если это разные фильтры
                if (downItemIndex != upItemIndex)
                {
                    (DataContext as MediaEditorSubEditorModel).MoveFxStackEffect(
                        (draggedItemCollection.ItemsSource as FxStackEffectsCollection),
                        upItemIndex, downItemIndex);
                }
            }
        }
        private void AcciordionContent_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid == null || grid.ColumnDefinitions.Count == 0)
            {
                return;
            }

            ColumnDefinition column = grid.ColumnDefinitions.Where(c => c.Name == "ScrollableColumn").FirstOrDefault();
            if (column == null)
            {
                e.Handled = true;
                return;
            }

            if (Mouse.GetPosition(grid).X > column.ActualWidth)
            {
                e.Handled = true;
            }
        }

        #endregion
        private void OnSelectChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshRowDefinition();
        }

        private void PropertyChangedEvent(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasEffect")
            {
                MediaEditorSubEditorModel vm = this.DataContext as MediaEditorSubEditorModel;
                if (!vm.HasEffect && vm.HasProperty)
                {
                    if (!vm.HasEffect)
                    {
                        vm.EffectTabSelectIndex = 0;
                    }
                    else if (!vm.HasProperty && vm.HasEffect)
                    {
                        vm.EffectTabSelectIndex = 1;
                    }

                    OnPropertyChanged("EffectWidth");
                }
            }
            else if (e.PropertyName == "Categories")
            {
                MediaEditorSubEditorModel vm = this.DataContext as MediaEditorSubEditorModel;
                if (vm != null)
                {
                    if (vm.EffectTabSelectIndex == 1 && !vm.HasEffect)
                    {
                        vm.EffectTabSelectIndex = 0;
                    }
                    if (vm.EffectTabSelectIndex == 0 && !vm.HasProperty)
                    {
                        vm.EffectTabSelectIndex = 1;
                    }
                }
            }
        }


        private void RefreshRowDefinition()
        {
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            EffectsActiveButton.Click += OnEffectsPanelClick;
            btEditEffects.Click += OnEffectsPanelClick;
            btSaveComposition.Click += OnEffectsPanelClick;
            OnSelectionChanged(null, null);
            tabControl.SelectionChanged += OnSelectionChanged;
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl.SelectedIndex == 0)
            {
                PropertyLabel.Foreground = _selectForeground;
                btEditEffects.Foreground = _unSelectForeground;
            }
            else
            {
                PropertyLabel.Foreground = _unSelectForeground;
                btEditEffects.Foreground = _selectForeground;
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            EffectsActiveButton.Click -= OnEffectsPanelClick;
            btEditEffects.Click -= OnEffectsPanelClick;
            btSaveComposition.Click -= OnEffectsPanelClick;
        }

        private void OnEffectsPanelClick(object sender, RoutedEventArgs e)
        {
            if (tabControl.Items.Count > 1)
                tabControl.SelectedIndex = 1;
        }

        public double PropertyWidth
        {
            get
            {
                if (PropertyLabel == null || PropertyLabel.Content.ToString() == null)
                {
                    return 0;
                }
                System.Double WrapPanelMargin = 5;
                System.Double LabelMargin = 10;
                System.Double Margin = 10;
                return GetLabelTextPixel(PropertyLabel, PropertyLabel.Content.ToString()) + WrapPanelMargin + LabelMargin + Margin;
            }
        }

        public double EffectWidth
        {
            get
            {
                System.Double Margin = 5;
                return MainGrid.ActualWidth - PropertyWidth - Margin;
            }
        }

        private double GetLabelTextPixel(Label label, string content)
        {
            Typeface typeface = new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch);

            FormattedText formattedText = new FormattedText(content, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, label.FontSize, System.Windows.Media.Brushes.Black);

            return formattedText.Width;
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnPropertyChanged("PropertyWidth");
            OnPropertyChanged("EffectWidth");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        //Create the OnPropertyChanged method to raise the event 
        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

}
