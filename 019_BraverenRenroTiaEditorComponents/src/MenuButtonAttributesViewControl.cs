/*
 * Keeps the button-type and highlight combo boxes in step with a MenuButtonAttributesModel taken
 * from DataContext, and sends the user's picks back through the model's commands. InitUI moves the
 * PropertyChanged subscription from the old model to the new one each time DataContext changes,
 * then refreshes both boxes. A model change to ButtonType or ButtonHighlight refreshes only the
 * matching box. The _internalControlUpdate flag is raised around every programmatic SelectedIndex
 * write, so the SelectionChanged handlers do not echo a model-driven refresh back as a command.
 * Clicks on the three colour swatches open the model's colour picker with a caption read from this
 * control's resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public partial class MenuButtonAttributesViewControl : UserControl
	{
		Braveren.AppFramework.WPF.DropManager _dropManager;
			
		MenuButtonAttributesModel _menuButtonModel;
		
		/// <summary>
		/// True only while this code writes a combo box's SelectedIndex; both SelectionChanged
		/// handlers return at once while it is set.
		/// </summary>
		bool _internalControlUpdate;
		
		uint _pictureAssetType;
		
		uint _videoAssetType;
		
		bool _isLoaded;
		
		/// <summary>
		/// DataContext is assigned before InitializeComponent, so bindings in the markup resolve
		/// against the model from the start. DataContextChanged is hooked only after that
		/// assignment, so the first model is picked up by the explicit InitUI call at the end.
		/// </summary>
		public MenuButtonAttributesViewControl(Braveren.AppFramework.WPF.IModel model)
		{
			DataContext = model;

			this.InitializeComponent();

			DataContextChanged += OnDataContextChanged;
			
			Loaded += OnLoaded;
		
			Unloaded += OnUnloaded;

			InitUI();
		}
		
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			InitUI();
		}

		/// <summary>
		/// Unsubscribing first keeps a replaced model from still driving this control. If the new
		/// DataContext is not a MenuButtonAttributesModel, _menuButtonModel becomes null and every
		/// handler below does nothing.
		/// </summary>
		private void InitUI()
		{
			if (_menuButtonModel != null)
			{
				_menuButtonModel.PropertyChanged -= OnModelPropertyChanged;
			}
			
			_menuButtonModel = DataContext as MenuButtonAttributesModel;
			
			if (_menuButtonModel != null)
			{
				_menuButtonModel.PropertyChanged += OnModelPropertyChanged;
				
				UpdateButtonTypeComboBox();
				
				UpdateButtonHighlightComboBox();
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded)
			{
				return;
			}
			_isLoaded = true;
		}
		
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			_isLoaded = false;
		}
		
		/// <summary>
		/// Other property names are ignored here, because these two combo boxes are the only
		/// controls this code sets by hand.
		/// </summary>
		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(MenuButtonAttributesModel.ButtonType):
					UpdateButtonTypeComboBox();
					break;
					
				case nameof(MenuButtonAttributesModel.ButtonHighlight):
					UpdateButtonHighlightComboBox();
					break;
				
				default:
					break;
			}
		}
		
		private void OnCanDrop(object sender, Braveren.AppFramework.WPF.DropEventArgs e)
		{
			e.DragEventArgs.Effects = DragDropEffects.None;
		}

		private void OnDropped(object sender, Braveren.AppFramework.WPF.DropEventArgs e)
		{
		
		}
		
		/// <summary>
		/// The combo box item order must match this table: None 0, basicButton 1, imageButton 2,
		/// alphaInsensitiveButton 3, buttonWithSelector 4, fullSelectorButton 5. Any other value
		/// falls back to index 0. The reverse table in ButtonTypeComboBox_SelectionChanged must
		/// keep the same order.
		/// </summary>
		private void UpdateButtonTypeComboBox()
		{
			if (_menuButtonModel == null)
			{
				return;
			}
		
			int index = 0;
			
			switch(_menuButtonModel.ButtonType)
			{
				case DVDButtonType.None:
					index = 0;
					break;
				case DVDButtonType.basicButton:
					index = 1;
					break;
				case DVDButtonType.imageButton:
					index = 2;
					break;
				case DVDButtonType.alphaInsensitiveButton:
					index = 3;
					break;
				case DVDButtonType.buttonWithSelector:
					index = 4;
					break;
				case DVDButtonType.fullSelectorButton:
					index = 5;
					break; 
			}
			
			// Without the flag, this write would raise SelectionChanged and run a convert or
			// change command for a value the model already holds.
			_internalControlUpdate = true;
			
			ButtonTypeComboBox.SelectedIndex = index;
			
			_internalControlUpdate = false;
		}
		
		private void ButtonTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_internalControlUpdate)
			{
				return;
			}
			
			if (_menuButtonModel == null)
			{
				return;
			}
			
			int index = ButtonTypeComboBox.SelectedIndex;
				
			// SelectedIndex is -1 when nothing is selected, and that case is ignored.
			if (index < 0)
			{
				return;
			}
			
			// An index above 5 leaves type as None, which the code below treats as a request to
			// convert to a layer.
			DVDButtonType type = DVDButtonType.None;
			
			switch (index)
			{
				case 0:
					type = DVDButtonType.None;
					break;
				case 1:
					type = DVDButtonType.basicButton;
					break;
				case 2:
					type = DVDButtonType.imageButton;
					break;
				case 3:
					type = DVDButtonType.alphaInsensitiveButton;
					break;
				case 4:
					type = DVDButtonType.buttonWithSelector;
					break;
				case 5:
					type = DVDButtonType.fullSelectorButton;
					break; 
			}
			
			// Equal types return here, so the branches below never see None to None. For example,
			// a model holding imageButton with index 0 picked runs ConvertButtonToLayerCommand,
			// while imageButton with index 1 picked runs ChangeButtonTypeCommand with basicButton.
			if (_menuButtonModel.ButtonType == type)
			{
				return;
			}
			
			// this is a convert layer into button operation
			if (_menuButtonModel.ButtonType == DVDButtonType.None
				&& type != DVDButtonType.None)
			{
				_menuButtonModel.ConvertLayerToButtonCommand.Execute(type);
			}
			// this is the button into layer operation
			else if(_menuButtonModel.ButtonType != DVDButtonType.None
					&& type == DVDButtonType.None)
			{
				_menuButtonModel.ConvertButtonToLayerCommand.Execute(type);
			}
			else if (_menuButtonModel.ButtonType != DVDButtonType.None
					&& type != DVDButtonType.None)
			{
				_menuButtonModel.ChangeButtonTypeCommand.Execute(type);
			}
		}

		/// <summary>
		/// The mapping is AnimatedThumb 0, UserDefined 1, None 2, and any other value gives 0. It
		/// must mirror the table in ButtonHighlightComboBox_SelectionChanged.
		/// </summary>
		private void UpdateButtonHighlightComboBox()
		{
			if (_menuButtonModel == null)
			{
				return;
			}
		
			int index = 0;
			
			switch(_menuButtonModel.ButtonHighlight)
			{
				case DVDButtonHighlightType.kDVDHighlight_AnimatedThumb:
					index = 0;
					break;
				case DVDButtonHighlightType.kDVDHighlight_UserDefined:
					index = 1;
					break;
				case DVDButtonHighlightType.kDVDHighlight_None:
					index = 2;
					break;
			}
			
			_internalControlUpdate = true;
			
			ButtonHighlightComboBox.SelectedIndex = index;
			
			_internalControlUpdate = false;
		}
		
		private void ButtonHighlightComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_internalControlUpdate)
			{
				return;
			}
			
			if (_menuButtonModel == null)
			{
				return;
			}
			
			int index = ButtonHighlightComboBox.SelectedIndex;
				
			if (index < 0)
			{
				return;
			}
			
			DVDButtonHighlightType type = DVDButtonHighlightType.kDVDHighlight_AnimatedThumb;
			
			switch (index)
			{
				case 0:
					type = DVDButtonHighlightType.kDVDHighlight_AnimatedThumb;
					break;
				case 1:
					type = DVDButtonHighlightType.kDVDHighlight_UserDefined;
					break;
				case 2:
					type = DVDButtonHighlightType.kDVDHighlight_None;
					break;
			}
			
			// Every highlight pick goes through this one command, with no check against the
			// current ButtonHighlight.
			_menuButtonModel.SetDVDButtonHighlightFromSelectionCommand.Execute(type);
		}
		
		private void OnNormalButtonColorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The lookup searches only this control's own Resources dictionary. A missing key or a
			// value that is not a string passes a null caption.
			string caption = Resources["Titler.MenuButtonAttributesControl.ButtonNormalColor"] as string;
			
			OpenColorPicker(MenuButtonAttributesModel.ButtonColorState.Normal, caption);
		}

		private void OnActiveButtonColorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			string caption = Resources["Titler.MenuButtonAttributesControl.ButtonActiveColor"] as string;
			
			OpenColorPicker(MenuButtonAttributesModel.ButtonColorState.Active, caption);
		}

		private void OnSelectedButtonColorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			string caption = Resources["Titler.MenuButtonAttributesControl.ButtonSelectedColor"] as string;
			
			OpenColorPicker(MenuButtonAttributesModel.ButtonColorState.Selected, caption);
		}

		/// <summary>
		/// Without a model the click is dropped, because the picker and the colour state live on
		/// the model.
		/// </summary>
		private void OpenColorPicker(MenuButtonAttributesModel.ButtonColorState buttonColorState, string caption)
		{
			if (_menuButtonModel == null)
			{
				return;
			}
		
			_menuButtonModel.OpenColorPicker(buttonColorState, caption);
		}
	}
}
