/*
 * Keeps an observable list of tab items, one per column, in step with two dependency properties:
 * ColumnCount decides how many tabs exist, and SelectIndex decides which one is marked selected.
 * The constructor and both change callbacks go through RefreshItems, which trims or grows the list
 * and rewrites each tab's TitleColumnItem data context. Each TitleColumnItem raises change
 * notifications, so bindings in the tab style can follow its Index, its one-based DisplayName and
 * IsSelect.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for TitleColumnTab.xaml
    /// </summary>
    public partial class TitleColumnTab : UserControl
    {
        /// <summary>
        /// Defaults to one column, so a new control holds a single tab without anything being set.
        /// </summary>
        public static DependencyProperty ColumnCountProperty
            = DependencyProperty.Register("ColumnCount",
                typeof(int),
                typeof(TitleColumnTab), new UIPropertyMetadata(1, OnColumnCountChanged));

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public static void OnColumnCountChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            var control = d as TitleColumnTab;
            if (control != null)
            {
                control.RefreshItems();
            }
        }

        /// <summary>
        /// The default of 0 selects the first tab. A value outside 0..ColumnCount-1 matches no
        /// index, so no tab is selected.
        /// </summary>
        public static DependencyProperty SelectIndexProperty
            = DependencyProperty.Register("SelectIndex",
                typeof(int),
                typeof(TitleColumnTab), new UIPropertyMetadata(0, OnSelectIndexChanged));

        public int SelectIndex
        {
            get { return (int)GetValue(SelectIndexProperty); }
            set { SetValue(SelectIndexProperty, value); }
        }

        public static void OnSelectIndexChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            var control = d as TitleColumnTab;
            if (control != null)
            {
                control.RefreshItems();
            }
        }

        /// <summary>
        /// Exposed through Items. RefreshItems reuses existing tabs rather than recreating them.
        /// </summary>
        private ObservableCollection<TabItem> _items = new ObservableCollection<TabItem>();
        public TitleColumnTab()
        {
            this.InitializeComponent();
            // Needed because change callbacks fire only when a value differs from the default, so
            // the default single tab would otherwise never be built.
            RefreshItems();
        }

        /// <summary>
        /// Existing tabs are reused and their data updated in place; tabs beyond the current
        /// column count are removed.
        /// </summary>
        private void RefreshItems()
        {
            // A zero or negative count clears every tab and skips the rebuild.
            if (ColumnCount <= 0)
            {
                _items.Clear();
                return;
            }
            // Shrinking drops tabs from the end, so the remaining tabs keep their positions; e.g.
            // going from 5 to 3 columns removes the tabs at positions 4 and 3.
            while (_items.Count > ColumnCount)
            {
                _items.RemoveAt(_items.Count - 1);
            }
            for ( int i = 0; i < ColumnCount; i++)
            {
                TabItem target = null;
                if (_items.Count > i)
                {
                    target = _items[i];
                }
                else
                {
                    target = new TabItem();
                    // FindResource searches from this control upward and throws if the key is not
                    // found; a value that is not a Style becomes null through the as-cast.
                    target.Style = this.FindResource("titleColumnTabItemStyle") as Style;
                    _items.Add(target);
                }
                // A tab whose data context is missing or is not a TitleColumnItem gets a new one,
                // so every tab ends with its own TitleColumnItem.
                TitleColumnItem data = target.DataContext as TitleColumnItem;
                if (data == null)
                {
                    data = new TitleColumnItem();
                    target.DataContext = data;
                }
                // Index and IsSelect are rewritten for every tab on every refresh, but their
                // setters notify only on a real change, so unchanged tabs raise nothing.
                data.Index = i;
                data.IsSelect = (i == SelectIndex);
            }
        }

        public ObservableCollection<TabItem> Items
        {
            get
            {
                return _items;
            }
        }
    }

    /// <summary>
    /// Per-tab view data. Each setter skips notification when the value is unchanged.
    /// </summary>
    public class TitleColumnItem : System.ComponentModel.INotifyPropertyChanged
    {
        #region NotifyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        private int _Index;
        private bool _isEnable;
        private bool _isSelect;

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                }
            }
        }
        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index != value)
                {
                    _Index = value;
                    OnPropertyChanged("Index");
                    // DisplayName is computed from Index, so its change is announced together with
                    // Index, letting bound text update.
                    OnPropertyChanged("DisplayName");
                }
            }
        }
        public string DisplayName
        {
            get
            {
                // The localized pattern receives the one-based column number; e.g. Index 0 is
                // shown as column 1.
                return string.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.TitleColumnTab.Column"), _Index + 1);
            }
        }
    }
}
