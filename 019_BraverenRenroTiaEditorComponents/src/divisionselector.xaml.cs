/*
 * Turns a bound collection of DivisionItem into a reusable list of Buttons, each carrying a
 * DivisionTabItem, and marks the buttons whose type equals CurrentSelectType. Clicking a button
 * sets CurrentSelectType. RefreshItems runs again when the collection is replaced, when its
 * contents change, or when CurrentSelectType changes, so the selection flags always follow.
 * DivisionTabItem and DivisionItem are change-notifying holders that the button style can bind to.
 * The converters map a Motion3DSelectType or a flat flag to an application resource for an icon or
 * tooltip text.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Data;
using System.Globalization;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public partial class DivisionSelector : UserControl
	{
		/// <summary>
		/// The change callback rewires CollectionChanged, so edits inside the collection also reach
		/// RefreshItems, not only replacement of the whole collection.
		/// </summary>
		public static DependencyProperty DivisionItemsProperty = DependencyProperty.Register("DivisionItems",
	            typeof(ObservableCollection<DivisionItem>),
	            typeof(DivisionSelector),
	            new UIPropertyMetadata(OnDivisionItemsChanged));
	    

		/// <summary>
		/// The metadata gives no default, so the initial value is default(Motion3DSelectType). Any
		/// change runs RefreshItems to recompute IsSelect on every button.
		/// </summary>
		public static DependencyProperty CurrentSelectTypeProperty = DependencyProperty.Register("CurrentSelectType",
				 typeof(Motion3DSelectType),
				 typeof(DivisionSelector),
				 new UIPropertyMetadata(OnCurrentSelectTypeChanged));
        /// <summary>
        /// Buttons are pooled by position and reused across refreshes, so each button gets its
        /// Click handler and style only once, when it is created.
        /// </summary>
        private ObservableCollection<Button> _items = new ObservableCollection<Button>();				            
	    

		public DivisionSelector()
		{
			this.InitializeComponent();
		}
		
		public ObservableCollection<DivisionItem> DivisionItems
		{
			get 
			{
				return (ObservableCollection<DivisionItem>)GetValue(DivisionItemsProperty); 
			}
			set 
			{ 
					SetValue(DivisionItemsProperty, value); 
				}
		}
		
		public Motion3DSelectType CurrentSelectType
		{
			get 
			{
				return (Motion3DSelectType)GetValue(CurrentSelectTypeProperty); 
			}
			set 
			{ 
					SetValue(CurrentSelectTypeProperty, value); 
				}
		}
		
		public static void OnDivisionItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DivisionSelector s = d as DivisionSelector;
			if (s != null)
			{
				s.OnDivisionItemsChanged(e);
			}
		}
		
		public static void OnCurrentSelectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DivisionSelector s = d as DivisionSelector;
			if (s != null)
			{
				s.RefreshItems();
			}
		}
		
		/// <summary>
		/// The new collection is detached before it is attached, so the handler can never be
		/// subscribed to it twice.
		/// </summary>
		private void OnDivisionItemsChanged(DependencyPropertyChangedEventArgs e)
		{
			ObservableCollection<DivisionItem> oldItems = e.OldValue as ObservableCollection<DivisionItem>;
			ObservableCollection<DivisionItem> newItems = e.NewValue as ObservableCollection<DivisionItem>;

			if (oldItems != null)
			{
				oldItems.CollectionChanged -= OnDivisionItemsCollectionChanged;
			}
			if (newItems != null)
			{
				newItems.CollectionChanged -= OnDivisionItemsCollectionChanged;
				newItems.CollectionChanged += OnDivisionItemsCollectionChanged;
			}
			
			RefreshItems();
		}
		public void OnDivisionItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RefreshItems();
		}
		
		/// <summary>
		/// Rebuilds the flags in place rather than recreating the buttons. For example, with 4
		/// pooled buttons and 2 items, buttons 0 and 1 are rewritten and the while loop removes
		/// indexes 2 and 3. With 2 buttons and 3 items, a third button is created. An empty or null
		/// collection clears the pool entirely.
		/// </summary>
		private void RefreshItems()
		{
			if (DivisionItems == null || DivisionItems.Count == 0)
			{
				_items.Clear();
				return;
			}
			
			for (int i = 0; i < DivisionItems.Count; ++i)
			{
				Button button = null;
				
				if (_items.Count > i)
				{
					button = _items[i];
				}
				else
				{
				    button = new Button();
				    button.Click += Item_Click;
					// FindResource throws if the key cannot be found in this control or its
					// ancestors, so the style must be reachable from here.
					button.Style = this.FindResource("titleDivisionItemStyle") as Style;
					_items.Add(button);
				}
				
				// A freshly created button has no DivisionTabItem yet, so it gets one here, and
				// later refreshes reuse that same object.
				DivisionTabItem item = button.DataContext as DivisionTabItem;
				
				if (item == null)
				{
					item = new DivisionTabItem();
					button.DataContext = item;
				}
				
				item.Division = DivisionItems[i];
				item.Index = i;
				// Selection goes by type, not by position, so two items sharing a type would both
				// show as selected.
				item.IsSelect = item.Division.Type == CurrentSelectType;
			}
			
			while (_items.Count > DivisionItems.Count)
			{
				// Removing at DivisionItems.Count each time drops the first surplus button until
				// the pool and the collection are the same length.
				_items.RemoveAt(DivisionItems.Count);
			}
		}
		
		private void Item_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as Button;
		    var source = e.OriginalSource as FrameworkElement;
		    // A click that starts on an element named flatButton inside the button's template is
		    // ignored, so that inner element does not also change the selection.
		    if(source != null && source.Name == "flatButton")
		    {
		        return;
		    }
			DivisionTabItem item = btn == null ? null : btn.DataContext as DivisionTabItem;
				
			if (item == null)
			{
				return;
			}
			// Setting the dependency property fires OnCurrentSelectTypeChanged, which refreshes
			// every IsSelect flag.
			CurrentSelectType = item.Division.Type;
		}
		
		/// <summary>
		/// Always returns the same collection instance, so consumers see adds and removes through
		/// its notifications instead of a replaced collection.
		/// </summary>
		public ObservableCollection<Button> Items
		{
			get
			{
				return _items;
			}
		}
	}
	
	/// <summary>
	/// Per-button state for binding. Each setter raises PropertyChanged only when the value
	/// actually changes.
	/// </summary>
	public class DivisionTabItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
			
		private void OnPropertyChanged(String propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		
		private int _Index;
		private DivisionItem _division;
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
		
		public DivisionItem Division
		{
			get { return _division; }
			set 
            { 
				// This compares references, since DivisionItem defines no equality of its own, so
				// assigning the same item again raises nothing.
				if (_division != value) 
				{
					_division = value;
					
					OnPropertyChanged("Division");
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
				} 
			}
		}
	}
	
	/// <summary>
	/// The data behind one division button. OnPropertyChanged is public, so code outside the class
	/// can also raise notifications.
	/// </summary>
	public class DivisionItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
			
		public void OnPropertyChanged(String propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		
		private Motion3DSelectType _type;
		private bool _isFlat;
		private bool _hasKeyframe;
		public Motion3DSelectType Type
		{
			get { return _type; }
			set 
			{ 
				if(_type != value)
				{
					_type = value; 
					OnPropertyChanged("Type");
				}
			}
		}
		public bool IsFlat
		{
			get { return _isFlat; }
			set 
			{ 
				if(_isFlat != value)
				{
					_isFlat = value; 
					OnPropertyChanged("IsFlat");
				}
			}
		}
		
		public bool HasKeyframe
		{
			get { return _hasKeyframe; }
			set 
			{ 
				if(_hasKeyframe != value)
				{
					_hasKeyframe = value; 
					OnPropertyChanged("HasKeyframe");
				}
			}
		}
	}
	
	/// <summary>
	/// treate selecttype to resource
	/// </summary>
	public class MotionSelectTypeToResourceConverter : IValueConverter
    {
        /// <summary>
        /// Returns null for a value that is not a Motion3DSelectType, for a type not listed, or
        /// when there is no running Application. FindResource throws if a listed key is absent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Motion3DSelectType) || Application.Current == null)
            {
                return null;
            }
            switch((Motion3DSelectType)value)
            {
                case Motion3DSelectType.Layer:
                    return Application.Current.FindResource("Skin02_TitlePage_Geometry");
                case Motion3DSelectType.Letter:
                    return Application.Current.FindResource("Skin02_TitleLetter_Geometry");
                case Motion3DSelectType.Line:
                    return Application.Current.FindResource("Skin02_TitleLine_Geometry");
                case Motion3DSelectType.Word:
                    return Application.Current.FindResource("Skin02_TitleWord_Geometry");
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
	
	/// <summary>
	/// treate selecttype to tooltips content resource
	/// </summary>
	public class MotionSelectTypeToToolTipContentConvert : IValueConverter
	{
		/// <summary>
		/// Same mapping as the icon converter but with tooltip content keys. The fallback is an
		/// empty string rather than null.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Motion3DSelectType) || Application.Current == null)
            {
                return "";
            }
            switch((Motion3DSelectType)value)
            {
                case Motion3DSelectType.Layer:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Layer.Content");
                case Motion3DSelectType.Letter:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Letter.Content");
                case Motion3DSelectType.Line:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Line.Content");
                case Motion3DSelectType.Word:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Word.Content");
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
	}
	
	/// <summary>
	/// treate selecttype to tooltips Caption resource
	/// </summary>
	public class MotionSelectTypeToToolTipCaptionConvert : IValueConverter
	{
		/// <summary>
		/// Uses the caption keys in place of the content keys and has the same fallbacks as the
		/// content converter.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Motion3DSelectType) || Application.Current == null)
            {
                return "";
            }
            switch((Motion3DSelectType)value)
            {
                case Motion3DSelectType.Layer:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Layer.Caption");
                case Motion3DSelectType.Letter:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Letter.Caption");
                case Motion3DSelectType.Line:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Line.Caption");
                case Motion3DSelectType.Word:
                    return Application.Current.FindResource("TitleEditor.Motions.TypeButton.Word.Caption");
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
	}
	
	/// <summary>
	/// treate flat to tooltips Caption resource
	/// </summary>
	public class MotionFlatToToolTipCaptionConvert : IValueConverter
	{
		/// <summary>
		/// true selects the Enable text and false the Disable text. A value that is not a bool
		/// gives an empty string.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool) || Application.Current == null)
            {
                return "";
            }
            if ((bool)value)
            {
                return Application.Current.FindResource("TitleEditor.Motions.FlattenView.Enable.Content");
            }
            else
            {
                return Application.Current.FindResource("TitleEditor.Motions.FlattenView.Disable.Content");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
	}
	
	
	 
		
}
