using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
/// <summary>
/// Provides a font attributes control based on a font attributes Model.
/// </summary>
public partial class FontAttributesControl : UserControl
{
	#region Private Methods

	/// <summary>
	/// Element that held keyboard focus before focus moved into this control; OnCommandCompleted
	/// restores it once, then clears it.
	/// </summary>
	private System.Windows.FrameworkElement _oldFocusedElement;

	private FontAttributesModel _myModel;

	private bool _isOnlyCommitText = false;

	private System.Drawing.FontFamily[] _familyCollection;

	/// <summary>
	/// Initializes a new instance of the FontAttributesControl class.
	/// </summary>
	public FontAttributesControl(IModel model)
	{
		// The model is assigned before DataContextChanged is hooked, so that handler does not fire
		// for it and InitUI is called explicitly below.
		this.DataContext = model;
		InitializeComponent();

		this.DataContextChanged += new DependencyPropertyChangedEventHandler(FontAttributesControl_DataContextChanged);

		InitUI();

		// Attach to all the main UI elements that have events we are interested in
		LiveTextBox.KeyDown_TextBoxNoWpfUndo += new KeyDown_TextBoxNoWpfUndo_Handler(LiveTextBox_KeyDown);
		LiveTextBox.TextInput_TextBoxNoWpfUndo += new TextInput_TextBoxNoWpfUndo_Handler(LiveTextBox_TextInput);
        LiveTextBox.PresetForTextInput_TextBoxNoWpfUndo += new TextInput_TextBoxNoWpfUndo_Handler(LiveTextBox_PresetSelection);
        LiveTextBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(LiveTextBox_GotKeyboardFocus);
		// Handled in the preview phase so the text is committed, or edit mode left, before focus
		// actually moves.
		LiveTextBox.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(LiveTextBox_LostKeyboardFocus);
        LiveTextBox.TextInput_TextSet_Force += new TextInput_TextBoxNoWpfUndo_Handler(LiveTextBox_TextSetForce);
        LiveTextBox.Paste_TextBoxNoWpfUndo += new CommandExecute_TextBoxNoWpfUndo_Handler(LiveTextBox_Paste);
        LiveTextBox.Cut_TextBoxNoWpfUndo += new CommandExecute_TextBoxNoWpfUndo_Handler(LiveTextBox_Cut);
        LiveTextBox.CheckIsTextSame_TextBoxNoWpfUndo += new CheckIsTextSame_TextBoxNoWpfUndo_Handler(LiveTextBox_IsTextSameobject);

        // Opening the context menu takes focus from the text box; the flag makes that focus loss
        // commit the text instead of leaving edit mode.
        LiveTextBox.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(LiveTextBox_ContextMenuOpening);

        PreviewGotKeyboardFocus += new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus);			
	}

	private void OnPreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
	{
        // Record the previous element only when focus enters from outside or while the text box
        // holds it, so moves between this control's own buttons keep the element to return to.
        if (LiveTextBox.IsKeyboardFocusWithin || !IsKeyboardFocusWithin) {
            if (e.OldFocus is System.Windows.FrameworkElement) {
                _oldFocusedElement = e.OldFocus as System.Windows.FrameworkElement;
            }
        }
	}

	private void OnCommandCompleted(System.Windows.Input.ICommand command)
	{
        if (_oldFocusedElement != null) {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_oldFocusedElement), _oldFocusedElement);

			// Set it back at NULL because we have restored focus only one time after a command.
			// IE the keyboard focus was in the textbox of Strings Editor, and we click on PlayButton
			//    the Set Focus on the Textbox of Strings Editor.
            _oldFocusedElement = null;
		}
	}

	private void FontAttributesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		InitUI();
	}

	private void InitUI()
	{
		// Detach from the previous model first, so a DataContext change does not leave this
		// control subscribed twice.
		if(_myModel != null) {
			_myModel.PropertyChanged -= OnFontModelPropertyChanged;
			_myModel.CommandCompleted -= OnCommandCompleted;
			_myModel.ResetLiveTextBoxKeyboradFocusHandler -= ResetLiveTextBoxKeyboardFocus;
		}

		if(this.DataContext is FontAttributesModel) {
			_myModel = this.DataContext as FontAttributesModel;
			_myModel.CommandCompleted += OnCommandCompleted;

			_myModel.PropertyChanged += OnFontModelPropertyChanged;

			_myModel.ResetLiveTextBoxKeyboradFocusHandler += ResetLiveTextBoxKeyboardFocus;

			// Without Win32 names the combo boxes stay empty until the model raises
			// HasWin32FontNames.
			if(_myModel.HasWin32FontNames) {
				InitializeFontComboBoxes();
			}
		}

	}

    public void ResetLiveTextBoxKeyboardFocus(object sender, System.EventArgs arg)
    {
        if (_myModel != null)
        {
            _myModel.EnterTextEditMode();
        }

    }

    public void LiveTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        _isOnlyCommitText = true;
    }


    private void OnFontModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if(e.PropertyName == "HasWin32FontNames") {
			if(_myModel != null && _myModel.HasWin32FontNames) {
				InitializeFontComboBoxes();
			}		
		}
		else if(e.PropertyName == "Text") {
            UpdateLiveTextBoxSelection();
		}
        else if (e.PropertyName == "SpacingBag")
        {
            // Refresh makes the settings list re-read its items with the new spacing values.
            var settingsPanel = timelineEffectSettingsPanel.Content as SettingsExpandersList;
            if (settingsPanel != null)
            {
                settingsPanel.Items.Refresh();
            }
		}
        else if (e.PropertyName == "KeyframesEnabled")
        {
			if (_myModel != null) {
				_myModel.ExitTextEditMode();
			}
        }
	}

	/// <summary>
	/// Font sizes are filled at once; the family list, which needs a name lookup per font, is
	/// filled later at ContextIdle priority.
	/// </summary>
	private void InitializeFontComboBoxes()
	{
		if (FontSizeComboBox.Items != null)
		{
			FontSizeComboBox.Items.Clear();
		}
		foreach (int size in _myModel.CommonlyUsedFontSizes)
		{
			FontSizeComboBox.Items.Add(new FontSizeListItem((int)(size)));
		}

		if (FontFamilyComboBox.Items != null)
		{
			FontFamilyComboBox.Items.Clear();
		}

		// Time saver - but we may not use it if we POST the InitializeFontComboBoxes() to the dispatcher
		_familyCollection = _myModel.FontFamilyCollection;

		// Falls back to 15 when the DemoFontSize resource is missing; a resource that is not a
		// double makes the cast throw.
		double demoFontSize = 15.0;
		object o = TryFindResource("DemoFontSize");
        if (o != null)
        {
            demoFontSize = (double)o;
        }

        // This is important, moved some for to ContextIdle (to be less resources during init/load)
	    Dispatcher.BeginInvoke((Action)(() => 
        {
		    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "FontAttributesControl.InitializeFontComboBoxes (dispatched)"))
		    {
                IFindWin32FontNames win32Finder = PublicInterface.Get<IFindWin32FontNames>();
			    // If the finder service is absent or has no names, the family list is left empty.
			    if (_familyCollection != null && win32Finder != null && win32Finder.HasFontNames) {

                    // create an unsorted, and quite possibly sparsely populated, array.
				    FontFamilyListItem[] fontFamilyListItems = new FontFamilyListItem[_familyCollection.Length];
				    // track how many list items we successfully converted
				    int fontFamilyListItemsCount = 0;
				    foreach (System.Drawing.FontFamily fontFamily in _familyCollection)
				    {
					    try
					    {
						    string fontName = fontFamily.Name;
						    System.Globalization.CultureInfo currLang = System.Globalization.CultureInfo.InstalledUICulture;

						    if (currLang != null)
						    {
							    // The Win32 lookup is done on the family name in the installed UI
							    // language; the invariant Name is still used for logging and for
							    // the WPF font.
							    fontName = fontFamily.GetName(currLang.LCID);
						    }

						    string winFontName = win32Finder.GetWin32FontName(fontName);

						    if (winFontName == null) {
							    // A family without a Win32 name is left out of the list.
							    ResDebug.wPrintf(RD.User, RD.Error, "InitializeFontComboBoxes()Could not find win32 font name for:" + fontFamily.Name + "\n");
						    }
						    else {
                                fontFamilyListItems[fontFamilyListItemsCount] = new FontFamilyListItem(fontFamily, winFontName, demoFontSize);
							    fontFamilyListItemsCount++;
						    }
					    }
					    catch
					    {
						    // Also catches the NotSupportedException that FontFamilyListItem
						    // throws for ExtraGlyphlets families, so those are skipped too.
						    ResDebug.wPrintf(RD.User, RD.Error, "InitializeFontComboBoxes() - Exception, Could not create FontFamilyListItem for" + fontFamily.Name + "\n");
					    }
				    }

				    //Sort the array so the samples will appear in a sorted order in the
				    //combobox.
				    Array.Sort(fontFamilyListItems);
				    // Array.Sort orders null slots before every item, so the skipped families end
				    // up first and are dropped here; CompareTo never receives null.
				    foreach (FontFamilyListItem fontFamilyListItem in fontFamilyListItems)
				    {
					    if(fontFamilyListItem != null)
					    {
						    FontFamilyComboBox.Items.Add(fontFamilyListItem);
					    }
				    }
			    }
            }
		}), System.Windows.Threading.DispatcherPriority.ContextIdle, new object[] {} );
	}

	private void FontFamilyComboBox_DropDownClosed(object sender, System.EventArgs e)
	{
		if (_myModel != null)
		{
			// RULE	: A command should not be executed if source and target are the same!
			string oldFontFamily = _myModel.FontFamily;

			// The old value is read first because this explicit binding writes the combo text into
			// FontFamily.
			FontFamilyComboBox.GetBindingExpression(System.Windows.Controls.ComboBox.TextProperty).UpdateSource();

			int selectionIndex = FontFamilyComboBox.SelectedIndex;
			// -1 when the typed text matches no item; no command runs then, though the binding has
			// already written the text.
			if (selectionIndex != -1)
			{
				// ToString gives the display name, which is the Win32 name when one was found.
				string fontFamilyName = ((FontFamilyListItem)FontFamilyComboBox.Items[selectionIndex]).ToString();
				if (oldFontFamily == fontFamilyName) return;
				_myModel.FontFamilyCommand.Execute(fontFamilyName);
			}
		}
	}

	private void FontFamilyComboBox_KeyDown(object Sender, bool isEnter)
	{
		if (isEnter && (_myModel != null))
		{
			// RULE	: A command should not be executed if source and target are the same!
			string oldFontFamily = _myModel.FontFamily;

			FontFamilyComboBox.GetBindingExpression(System.Windows.Controls.ComboBox.TextProperty).UpdateSource();

			int selectionIndex = FontFamilyComboBox.SelectedIndex;
			if (selectionIndex != -1)
			{
				string fontFamilyName = ((FontFamilyListItem)FontFamilyComboBox.Items[selectionIndex]).ToString();
				if (oldFontFamily == fontFamilyName) return;
				_myModel.FontFamilyCommand.Execute(fontFamilyName);
			}
		}
	}

	private void FontSizeComboBox_DropDownClosed(object sender, System.EventArgs e)
	{
		if (_myModel != null)
		{
			// RULE	: A command should not be executed if source and target are the same!
			int oldFontSize = _myModel.FontSize;
			FontSizeComboBox.GetBindingExpression(System.Windows.Controls.ComboBox.TextProperty).UpdateSource();

			int fontSize = 0;
			// Text that is not an integer is ignored.
			if (Int32.TryParse(FontSizeComboBox.Text, out fontSize))
			{
				if (oldFontSize == fontSize) return;

                // Sizes outside MinFontSize to MaxFontSize run no command; both bounds themselves
                // are accepted.
                if (fontSize > FontAttributesModel.MaxFontSize || fontSize < FontAttributesModel.MinFontSize) return;

				_myModel.FontSizeCommand.Execute(fontSize);
			}
		}
	}

	private void FontSizeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
	{
		if (_myModel != null && FontSizeComboBox.SelectedIndex >= 0)
		{
			// The text box doesn't update when we change the selection
			FontSizeComboBox.Text = FontSizeComboBox.Items[FontSizeComboBox.SelectedIndex].ToString();

			// RULE	: A command should not be executed if source and target are the same!
			int oldFontSize = _myModel.FontSize;
			FontSizeComboBox.GetBindingExpression(System.Windows.Controls.ComboBox.TextProperty).UpdateSource();

			int fontSize = 0;
			if (Int32.TryParse(FontSizeComboBox.Text, out fontSize))
			{
				if (oldFontSize == fontSize) return;

				if (fontSize > FontAttributesModel.MaxFontSize || fontSize < FontAttributesModel.MinFontSize) return;

                _myModel.FontSizeCommand.Execute(fontSize);
			}
		}
	}

	private void FontSizeComboBox_KeyDown(object Sender, bool isEnter)
	{
		if (isEnter && (_myModel != null))
		{
			// RULE	: A command should not be executed if source and target are the same!
			int oldFontSize = _myModel.FontSize;
			FontSizeComboBox.GetBindingExpression(System.Windows.Controls.ComboBox.TextProperty).UpdateSource();

			int fontSize = 0;
			if (Int32.TryParse(FontSizeComboBox.Text, out fontSize))
			{
				if (oldFontSize == fontSize) return;

                if (fontSize > FontAttributesModel.MaxFontSize || fontSize < FontAttributesModel.MinFontSize) return;

				_myModel.FontSizeCommand.Execute(fontSize);
			}
		}
	}

	private int selStart = 0;
	private int selLen = 0;
	//Private variables used for selection changed so we don't send the messages too often.
	//If we remove this then there could be an infinite loop.

	// This function is called when the selection changes for LiveTextBox (and other "SelectionChanged" events)
	private void LiveTextBox_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
	{
		// RULE	: We get events from TextBox and ComboBoxes, ignore all events from ComboBoxes
		if (!((System.Windows.Controls.TextBox)sender).IsFocused) return;

		if (_myModel != null)
		{
			// If we don't check to see if things are different, we have an infinite loop.
            if (LiveTextBox.SelectionStart != selStart || LiveTextBox.SelectionLength != selLen)
			{
                // The cache is updated before notifying the model, because the model may push the
                // selection back and the equal values then stop the echo.
                selStart = LiveTextBox.SelectionStart;
                selLen = LiveTextBox.SelectionLength;
				// Tell the model the selection has changed (which sometimes causes the control to become
				//  events set up to update other aspects of the UI.
				_myModel.TextSelectionUpdate(selStart, selLen);
			}
		}
	}

	private void LiveTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	{
		if (_myModel != null)
		{
			_myModel.LiveTextKeyDownCommand.Execute(e);
		}
	}

	private void LiveTextBox_TextInput(object sender, string text)
	{
		if (_myModel != null)
		{
			_myModel.LiveText_TextCompositionInput(text);
		}
	}

    private void LiveTextBox_PresetSelection(object sender, string text)
    {
        if (_myModel != null)
        {
            _myModel.LiveText_PresetSelection(text);
        }
    }

    private void LiveTextBox_TextSetForce(object sender, string text)
    {
        if (_myModel != null)
        {
            _myModel.LiveText_TextCompositionInput_Force(text);
        }
    }

    private bool LiveTextBox_IsTextSameobject(string text)
    {
        // With no model the text counts as unchanged.
        bool isSame = true;
        if (_myModel != null)
        {
            isSame = _myModel.LiveText_IsTextSame(text);
        }
        return isSame;
    }

    private void LiveTextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
	{
		if(_myModel != null) {
			_myModel.EnterTextEditMode();
		}
	}

	private void LiveTextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
	{
		if (_myModel != null) {
            // After a context menu opened, commit the text but stay in edit mode; the flag is
            // cleared so only this one focus loss is affected.
            if (_isOnlyCommitText)
            {
                _myModel.CommitTextCommand();
            }
            else
            {
                _myModel.ExitTextEditMode();
            }
            _isOnlyCommitText = false;
		}
	}

    private void LiveTextBox_Paste(object sender, System.Windows.Input.ExecutedRoutedEventArgs args)
    {
        if (_myModel != null)
        {
            _myModel.LiveText_PasteText();
        }
    }

    private void LiveTextBox_Cut(object sender, System.Windows.Input.ExecutedRoutedEventArgs args)
    {
        if (_myModel != null)
        {
            _myModel.LiveText_Cut();
        }
    }

    private void UpdateLiveTextBoxSelection()
    {
        if (_myModel != null && LiveTextBox != null && LiveTextBox.Text != null) {
            // Model positions are applied only when they fit the current text length.
            if (_myModel.SelectionStart >= 0 && _myModel.SelectionStart <= LiveTextBox.Text.Length)
            {
                selStart = _myModel.SelectionStart;
                // The cache is set before the text box, so the SelectionChanged this raises
                // matches it and is not sent back to the model.
                LiveTextBox.SelectionStart = selStart;
            }
            if (_myModel.SelectionCount >= 0 && _myModel.SelectionCount <= LiveTextBox.Text.Length)
            {
                selLen = _myModel.SelectionCount;
                LiveTextBox.SelectionLength = selLen;
            }
        }
    }

    private void TimelineEffectSettingsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Update the extended parameters used in the UI to indicate whether
        // or not they are currently visible. This is used by the UI to control
        // whether or not we should update the parameter tooltips with info
        // from the underlying parameter value; it's a waste of time to
        // update a tooltip for a control that isn't actually being displayed/used.
        var paramBag = (sender as FrameworkElement).DataContext as ValuePropertyBag;
        if (paramBag != null)
        {
            // e.NewValue is the panel's new IsVisible value.
            foreach (ValuePropertyBase vp in paramBag.ValuePropertyList)
            {
                var exParam = vp as ExtendedParameterValueProperty;
				if(exParam != null) {
					exParam.Visible = (bool)e.NewValue;
                }
            }
        }
    }
	
	#endregion
}

/// Class to update the dropdown menu.
class FontFamilyListItem : System.Windows.Controls.TextBlock, System.IComparable
{
	#region Private members

		private string _displayName;
		private bool _hasBold;
		private bool _hasNormalFontWeight;
		private bool _hasItalic;
		private bool _hasNormalFontStyle;

	#endregion
	#region Constructor

		/// Construct a font family item.
		public FontFamilyListItem(System.Drawing.FontFamily fontFamily, string win32FontName, double FontDisplaySize)
		{
			// ExtraGlyphlets families are refused; InitializeFontComboBoxes catches this and skips
			// them.
			if (fontFamily.Name.ToString().Contains("ExtraGlyphlets"))
			{
				throw new System.NotSupportedException("Font Family not Supported: " + fontFamily.ToString());
			}

			// A null or empty Win32 name falls back to the family's Name.
			if (win32FontName != null && win32FontName.Length > 0)
			{
				_displayName = win32FontName;
			}
			else
			{
				_displayName = fontFamily.Name;
				ResDebug.wPrintf(RD.User, RD.Info, "TitleEditorComponents:FontFamilyListItem(): *** Default to WPF Font Name: " + _displayName + "\n");
			}

			// Each item renders its label in its own font at the demo size.
			this.FontFamily = new System.Windows.Media.FontFamily(fontFamily.Name);
			this.FontSize = FontDisplaySize;
			this.Text = _displayName;
		}

	#endregion
	#region Public Methods

		/// Convert the list item to a string.
		public override string ToString()
		{
			return _displayName;
		}

	#endregion
	#region Public properties
		/// Does this font have the bold attribute?
		public bool HasBoldFontWeight
		{
			get { return _hasBold; }
		}

		/// Does this font have the normal attribute?
		public bool HasNormalFontWeight
		{
			get { return _hasNormalFontWeight; }
		}

		/// Does this font have the italic attribute?
		public bool HasItalicFontStyle
		{
			get { return _hasItalic; }
		}

		/// Does this font have the normal attribute?
		public bool HasNormalFontStyle
		{
			get { return _hasNormalFontStyle; }
		}

	#endregion

	// Interface implementation for sorting.

		int System.IComparable.CompareTo(object obj)
		{
			// Case-insensitive, current-culture comparison of display names gives the order of the
			// family list.
			return string.Compare(_displayName , obj.ToString(), true, System.Globalization.CultureInfo.CurrentCulture );
		}
}

internal static class NameDictionaryHelper
{
	public static string GetDisplayName(System.Windows.Media.LanguageSpecificStringDictionary nameDictionary)
	{
		//The FamilyNames dictionary contains the locales the font has been translated into.
		//Our preferred language culture is .Net's current UI culture.
		//We are looking for the best match between those two.

		//Get our preferred culture in the form of a XmlLanguage
		System.Windows.Markup.XmlLanguage preferredCultureInfo = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);


		//If the dictionary contains our actual culture, just use it
		string displayName;
		// An exact match on the current UI language wins outright.
		if(nameDictionary.TryGetValue(preferredCultureInfo, out displayName)) {
			return displayName;
		}


		//Otherwise, find the "closest" match
		int bestScore = -1;
		// Starting below 0 means the first entry is taken even with score 0, and only a higher
		// score replaces it, so ties keep the earliest entry; an empty dictionary yields
		// string.Empty.
		string displayNameMatch = string.Empty;

		foreach(System.Collections.Generic.KeyValuePair<System.Windows.Markup.XmlLanguage, string> pair in nameDictionary) {
			//Score the candidate
			int score = GetRelatedness(pair.Key, preferredCultureInfo);

			//If the current candidate is better than our best score, take it
			if(score > bestScore) {
				bestScore = score;
				displayNameMatch = pair.Value;
			}
		}


		return displayNameMatch;
	}

	public static string GetDisplayName(System.Collections.Generic.IDictionary<System.Globalization.CultureInfo, string> nameDictionary)
	{
		//The FamilyNames dictionary contains the locales the font has been translated into.
		//Our preferred language culture is .Net's current UI culture.
		//We are looking for the best match between those two.


		//If the dictionary contains our actual culture, just use it
		string displayName;
		if(nameDictionary.TryGetValue(System.Globalization.CultureInfo.CurrentUICulture, out displayName)) {
			return displayName;
		}


		//Otherwise, find the "closest" match
		int bestScore = -1;
		// Same scoring as the XmlLanguage overload; keys are turned into XmlLanguage by their IETF
		// tag.
		string displayNameMatch = string.Empty;

		//Get our preferred culture in the form of a XmlLanguage
		System.Windows.Markup.XmlLanguage preferredCultureInfo = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);

		foreach(System.Collections.Generic.KeyValuePair<System.Globalization.CultureInfo, string> pair in nameDictionary) {
			//Score the candidate
			int score = GetRelatedness(System.Windows.Markup.XmlLanguage.GetLanguage(pair.Key.IetfLanguageTag), preferredCultureInfo);

			//If the current candidate is better than our best score, take it
			if(score > bestScore) {
				bestScore = score;
				displayNameMatch = pair.Value;
			}
		}


		return displayNameMatch;
	}

	/// <summary>
	/// Scores 2, 1 or 0. For user tag en-US: key en scores 2, key en-GB scores 1, key fr scores 0.
	/// </summary>
	private static int GetRelatedness(System.Windows.Markup.XmlLanguage keyLang, System.Windows.Markup.XmlLanguage userLang)
	{
		// Unknown or malformed tags throw ArgumentException, which scores 0.
		try
		{
			System.Globalization.CultureInfo keyLangCulture = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag(keyLang.IetfLanguageTag);
			System.Globalization.CultureInfo userCulture = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag(userLang.IetfLanguageTag);
			// A specific user culture is replaced by its neutral parent, so en-US is compared as
			// en.
			if(userCulture.IsNeutralCulture==false)
			{
				userCulture=userCulture.Parent;
			}

			// If keylang is longer than the user's requested language, and starts the same,
			if (IsPrefixOf(keyLang.IetfLanguageTag, userLang.IetfLanguageTag)||userCulture.Equals(keyLangCulture))
			{
				return 2;
			}

			// or the keylang really is just the parent of the user's requested language,
			if (IsPrefixOf(TrimSuffix(userLang.IetfLanguageTag), keyLang.IetfLanguageTag)||userCulture.Equals(keyLangCulture.Parent))
			{
				return 1;
			}
		}
		catch (ArgumentException)
		{
		}

		return 0;
	}

	private static string TrimSuffix(string tag)
	{
		// zh-Hant-TW becomes zh-Hant; a tag with no hyphen, or one only at index 0, comes back
		// unchanged.
		int i = tag.LastIndexOf('-');
		if (i > 0)
		{
			return tag.Substring(0, i);
		}

		return tag;
	}

	private static bool IsPrefixOf(string prefix, string tag)
	{
		// True only for a strictly shorter tag followed by a hyphen: en is a prefix of en-US, but
		// not of eng or of en itself.
		return
			prefix.Length < tag.Length &&
			tag[prefix.Length] == '-' &&
			string.CompareOrdinal(prefix, 0, tag, 0, prefix.Length) == 0;
	}
}
}
