/*
 * A header plus a list of selectable StateItem entries with a SelectedItem property, seeded with
 * OFF (mode 0) and ON (mode 1) when the list is empty. StateItem pairs display text with an
 * integer mode. Equality goes by mode alone, so an item created elsewhere matches a list entry
 * with the same mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for StateItemControl.xaml
    /// </summary>
    public partial class StateItemControl : UserControl
    {
        #region DepProperties

        public static DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(StateItemControl), new FrameworkPropertyMetadata(string.Empty));
        public static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(StateItem), typeof(StateItemControl), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The default collection is created once at registration and shared by every instance that
        /// does not assign its own Items. The OFF/ON seeding therefore runs for the first such
        /// control, and later ones find Count 2 and skip it.
        /// </summary>
        public static DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(ObservableCollection<StateItem>), typeof(StateItemControl), new FrameworkPropertyMetadata(new ObservableCollection<StateItem>()));

        #endregion

        #region CLR Prop

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public StateItem SelectedItem
        {
            get { return (StateItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<StateItem> Items
        {
            get { return (ObservableCollection<StateItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        #endregion


        public StateItemControl()
        {
            InitializeComponent();
            if (Items.Count == 0)
            {
                Items.Add(new StateItem("OFF", 0));
                Items.Add(new StateItem("ON", 1));
            }
        }
    }

    public class StateItem
    {
        private string _text;
        private int _mode;

        public string Text
        {
            get { return _text; }
        }

        public int Mode
        {
            get { return _mode; }
        }

        public StateItem(string text, int mode)
        {
            _text = text;
            _mode = mode;
        }

        /// <summary>
        /// Returns the text so list controls showing items without a template display it; null or
        /// empty text falls back to the type name.
        /// </summary>
        override public string ToString()
        {
            if (!String.IsNullOrEmpty(_text)) return _text;
            return base.ToString();
        }

        /// <summary>
        /// Two StateItems are equal when their modes match, whatever their text; any other object
        /// falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            StateItem outer = obj as StateItem;
            if (outer != null) return _mode == outer._mode;
            return base.Equals(obj);
        }
    }

}
