/*
 * The model reads its state from Adapter.Titler and writes changes through title commands run by
 * CommandSequence. A font command runs first, then UpdateFont re-reads the titler and
 * CommandCompleted reports which command ran. EnterTextEditMode sets _editObjectId; while it is
 * set, typing, deleting and cutting call the titler's text-layer methods directly and set
 * _textChanged, and CommitTextCommand, also run on exit, turns those edits into one command. A
 * TitleKeyframeEditorModel holds the spacing track: its edits come back through
 * OnParametersChanged, and the timing setters push their values into it. OnTitleChangedUIThread
 * ties this together: a selection change can end edit mode and refreshes the spacing track, and
 * any selection or font change re-reads both font and text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// View model for the title editor's font panel. It mirrors the titler's current font, text
    /// alignment and flow for the selection, edits the selected text layer's text live (the panel's
    /// text box sends every input here), sends font changes as title commands, and keeps the line
    /// and letter spacing of the selected text layer as a keyframe track.
    /// </summary>
    public class FontAttributesModel : BaseTitleEditorModel, IFontAttributesModel, IMediaEditorKeyframeControlModel
    {
        /// <summary>
        /// Sizes the panel accepts; typed sizes outside them run no command.
        /// </summary>
        public const int MinFontSize = 1;
        public const int MaxFontSize = 999;

        /// <summary>
        /// These are offered in the size list, but FontSizeCommand accepts any int from 1 to 999,
        /// not just these.
        /// </summary>
        private static readonly int[] _commonlyUsedFontSizes = new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

        /// <summary>
        /// The commands are kept as fields so RunFontCommand can pass the one that ran to
        /// CommandCompleted.
        /// </summary>
        private readonly ModelCommand _fontFamilyCommand;
        private readonly ModelCommand _fontSizeCommand;
        private readonly ModelCommand _liveTextKeyDownCommand;
        /// <summary>
        /// Owns the spacing keyframe track. The constructor hooks its events, and the Timing
        /// setters push values into it.
        /// </summary>
        private readonly TitleKeyframeEditorModel _spacingEditor = new TitleKeyframeEditorModel();

        private string _fontFamily;
        private int _fontSize;
        /// <summary>
        /// False when the selection spans several families (or, for the next flag, several sizes);
        /// the getters then show the defaults instead.
        /// </summary>
        private bool _isFontFamilyValid;
        private bool _isFontSizeValid;
        /// <summary>
        /// Null when the selection mixes, for example, bold and non-bold text.
        /// </summary>
        private bool? _isBold;
        private bool? _isItalic;
        private bool? _isUnderline;
        /// <summary>
        /// Unlike the other styles, strike-through has no mixed state and takes the titler's value
        /// as it is.
        /// </summary>
        private bool _isStrikeThrough;
        private TextAlignTypes _textAlignType;
        private TextFlowTypes _textFlowType;

        /// <summary>
        /// A cached copy of the edited layer's text, refreshed by UpdateText. It starts empty and
        /// is never set to null.
        /// </summary>
        private string _text = string.Empty;
        /// <summary>
        /// Cursor and selection as last read from the titler, or as set by TextSelectionUpdate.
        /// </summary>
        private int _selectionStart;
        private int _selectionCount;
        /// <summary>
        /// The text layer in edit mode, -1 while none is.
        /// </summary>
        private int _editObjectId = -1;
        /// <summary>
        /// Set by every live edit and cleared only by a CommitTextCommand that ran, so several
        /// keystrokes become one command.
        /// </summary>
        private bool _textChanged;

        /// <summary>
        /// Holds the frame-aligned playhead.
        /// </summary>
        private double _position;
        /// <summary>
        /// The frame length defaults to 0.04, which is 25 frames per time unit, until FrameLength
        /// is set; Position aligns to it.
        /// </summary>
        private double _frameLength = 0.04;
        private double _duration = 1;
        private double _recIn;
        private double _visibleStartTime;
        private double _visibleTimespan;
        /// <summary>
        /// Guards against the Position setter running again from inside itself.
        /// </summary>
        private bool _isSetPosition;
        /// <summary>
        /// Kept in this model rather than in the spacing editor; ClearKeyframeSelect empties it
        /// too.
        /// </summary>
        private List<int> _selectKeyframeGroups = new List<int>();

        /// <summary>
        /// Raised after a font command ran, with the command, so the panel can give the keyboard
        /// focus back.
        /// </summary>
        public event Action<System.Windows.Input.ICommand> CommandCompleted;

        /// <summary>
        /// Raised when the text box should take the keyboard focus again and re-enter edit mode.
        /// </summary>
        public event EventHandler ResetLiveTextBoxKeyboradFocusHandler;

        public FontAttributesModel()
        {
            _fontFamilyCommand = new ModelCommand(FontFamilyCommandExec);
            _fontSizeCommand = new ModelCommand(FontSizeCommandExec);
            _liveTextKeyDownCommand = new ModelCommand(LiveTextKeyDownCommandExec);

            // The spacing editor asks for parameter names and reports edits and property changes
            // through these handlers.
            _spacingEditor.GetParamNameFromID += GetParamNameFromID;
            _spacingEditor.ParametersChanged += OnParametersChanged;
            _spacingEditor.PropertyChanged += OnSpacingEditorPropertyChanged;
        }

        #region Font

        public System.Windows.Input.ICommand FontFamilyCommand { get { return _fontFamilyCommand; } }
        public System.Windows.Input.ICommand FontSizeCommand { get { return _fontSizeCommand; } }
        public System.Windows.Input.ICommand LiveTextKeyDownCommand { get { return _liveTextKeyDownCommand; } }

        public IEnumerable<int> CommonlyUsedFontSizes { get { return _commonlyUsedFontSizes; } }

        public System.Drawing.FontFamily[] FontFamilyCollection
        {
            // A new InstalledFontCollection is built on every read, so the list shows the fonts
            // installed at that moment.
            get { return new System.Drawing.Text.InstalledFontCollection().Families; }
        }

        public bool HasWin32FontNames
        {
            get
            {
                // False when the lookup returns no IFindWin32FontNames service.
                IFindWin32FontNames finder = PublicInterface.Get<IFindWin32FontNames>();
                return finder != null && finder.HasFontNames;
            }
        }

        public string DefaultFontFamily { get { return "Arial"; } }
        public int DefaultFontSize { get { return 36; } }

        public bool IsFontFamilyValid { get { return _isFontFamilyValid; } }
        public bool IsFontSizeValid { get { return _isFontSizeValid; } }

        /// <summary>
        /// The panel's combo box writes the typed name here before it runs FontFamilyCommand.
        /// </summary>
        public string FontFamily
        {
            // Example: a selection spanning two families sets _isFontFamilyValid to false, so this
            // returns DefaultFontFamily whatever _fontFamily holds.
            get { return _isFontFamilyValid ? _fontFamily : DefaultFontFamily; }
            // The setter only stores the value and notifies. Nothing is applied until
            // FontFamilyCommand runs, and UpdateFont later overwrites the field from the titler.
            set { SetField(ref _fontFamily, value, "FontFamily"); }
        }

        public int FontSize
        {
            get { return _isFontSizeValid ? _fontSize : DefaultFontSize; }
            // Like FontFamily, this only stores the value; the size is applied through
            // FontSizeCommand.
            set { SetField(ref _fontSize, value, "FontSize"); }
        }

        public bool? IsBold { get { return _isBold; } }
        public bool? IsItalic { get { return _isItalic; } }
        public bool? IsUnderline { get { return _isUnderline; } }
        public bool IsStrikeThrough { get { return _isStrikeThrough; } }
        public TextAlignTypes TextAlignType { get { return _textAlignType; } }
        public TextFlowTypes TextFlowType { get { return _textFlowType; } }

        private void FontFamilyCommandExec(object parameter)
        {
            string family = parameter as string;
            // A null, empty or non-string parameter runs no command.
            if (string.IsNullOrEmpty(family))
            {
                return;
            }
            // If no command could be created, nothing runs and no notification is raised.
            ISetTextLayerFontTitleCommand cmd = CreateTitleCommand<ISetTextLayerFontTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            cmd.FontFamily = family;
            RunFontCommand(cmd, _fontFamilyCommand);
        }

        private void FontSizeCommandExec(object parameter)
        {
            // The parameter must be a boxed int; a string such as "12" is ignored.
            if (!(parameter is int))
            {
                return;
            }
            int size = (int)parameter;
            // Example: 0 and 1000 are dropped, while 1 and 999 pass.
            if (size < MinFontSize || size > MaxFontSize)
            {
                return;
            }
            ISetTextLayerFontTitleCommand cmd = CreateTitleCommand<ISetTextLayerFontTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            cmd.FontSize = size;
            RunFontCommand(cmd, _fontSizeCommand);
        }

        private void RunFontCommand(ITitleCommand cmd, System.Windows.Input.ICommand source)
        {
            // Order matters here: the command runs first, then the font is re-read, and only then
            // do listeners learn which command ran.
            CommandSequence.Execute(cmd);
            UpdateFont();
            if (CommandCompleted != null)
            {
                CommandCompleted(source);
            }
        }

        /// <summary>
        /// Reads the font, alignment and flow of the selection from the titler. A value the
        /// selection does not share is reported as not valid (or null for the styles).
        /// </summary>
        private void UpdateFont()
        {
            // Without a titler, every field and notification stays as it was.
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            IFontDetails font = Adapter.Titler.CalculateCurrentFont();
            // Without font details the previous font fields remain, but alignment and flow are
            // still read and every notification is still raised.
            if (font != null)
            {
                _fontFamily = font.FontFamily;
                // The titler's PointsHeight becomes the size shown.
                _fontSize = font.PointsHeight;
                _isFontFamilyValid = !font.DoesSelectionInludeOtherFontFamilies;
                _isFontSizeValid = !font.DoesSelectionIncludeOtherFontSizes;
                _isBold = font.DoesSelectionIncludeOtherFontBolds ? (bool?)null : font.IsBold;
                _isItalic = font.DoesSelectionIncludeOtherFontItalics ? (bool?)null : font.IsItalic;
                _isUnderline = font.DoesSelectionIncludeOtherFontUnderlines ? (bool?)null : font.IsUnderline;
                _isStrikeThrough = font.IsStrikeThrough;
            }
            _textAlignType = Adapter.Titler.CalculateTextAlignType();
            _textFlowType = Adapter.Titler.CalculateTextFlowType();

            // Every font property is announced even if unchanged, because the fields above were
            // written directly and not through SetField.
            foreach (string name in new string[] { "FontFamily", "FontSize", "IsFontFamilyValid", "IsFontSizeValid", "IsBold", "IsItalic",
                "IsUnderline", "IsStrikeThrough", "TextAlignType", "TextFlowType" })
            {
                OnPropertyChanged(name);
            }
        }

        #endregion

        #region Live text

        /// <summary>
        /// The text of the text layer in edit mode.
        /// </summary>
        public string Text { get { return _text; } }
        public int SelectionStart { get { return _selectionStart; } }
        public int SelectionCount { get { return _selectionCount; } }

        /// <summary>
        /// Puts the one selected text layer into edit mode; with no single text layer selected
        /// nothing happens.
        /// </summary>
        public void EnterTextEditMode()
        {
            // Does nothing while a layer is already in edit mode, so ExitTextEditMode must run
            // before switching to another layer.
            if (Adapter == null || Adapter.Titler == null || _editObjectId != -1)
            {
                return;
            }
            int objectId = GetSelectedTextObject();
            if (objectId == -1)
            {
                return;
            }
            // The titler enters edit mode before _editObjectId is set, and UpdateText reads
            // nothing until the id is set.
            Adapter.Titler.TextLayer_EnterTextEditMode(objectId);
            _editObjectId = objectId;
            UpdateText();
        }

        /// <summary>
        /// Commits pending edits and leaves edit mode.
        /// </summary>
        public void ExitTextEditMode()
        {
            if (_editObjectId == -1)
            {
                return;
            }
            // Pending edits are committed first, while the layer is still in edit mode.
            CommitTextCommand();
            // The id is cleared even when there is no titler, so the model never stays in edit
            // mode.
            _editObjectId = -1;
            if (Adapter != null && Adapter.Titler != null)
            {
                Adapter.Titler.TextLayer_ExitTextEditMode();
            }
        }

        /// <summary>
        /// Sends the text typed since the last commit to the document as one command.
        /// </summary>
        public void CommitTextCommand()
        {
            if (!_textChanged)
            {
                return;
            }
            // No properties are set on this command before it runs.
            IEditTextLayerTextTitleCommand cmd = CreateTitleCommand<IEditTextLayerTextTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            CommandSequence.Execute(cmd);
            // Only a command that ran clears the flag; if none could be created, the edits stay
            // pending for the next commit.
            _textChanged = false;
        }

        public void TextSelectionUpdate(int selectStart, int selectCount)
        {
            // Outside edit mode, a selection change is ignored and the cached values stay as they
            // are.
            if (_editObjectId == -1)
            {
                return;
            }
            ISelectTextLayerTextTitleCommand cmd = CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            cmd.SelectStart = selectStart;
            cmd.SelectCount = selectCount;
            CommandSequence.Execute(cmd);
            // The cache takes the requested range instead of re-reading the titler, and the font
            // fields then follow the new selection.
            _selectionStart = selectStart;
            _selectionCount = selectCount;
            UpdateFont();
        }

        /// <summary>
        /// Text typed into the box: it replaces the selection, else goes in at the cursor.
        /// </summary>
        public void LiveText_TextCompositionInput(string text)
        {
            // Backspace also arrives as a key and is deleted there.
            if (text == null || text == "\x8" || !IsEditing())
            {
                return;
            }
            // Whether a selection exists is asked of the titler at input time, not taken from the
            // cached _selectionCount.
            Adapter.Titler.TextLayer_InsertText(text, -1, -1, 0, false, Adapter.Titler.TextLayer_GetSelectCount() > 0);
            OnTextEdited();
        }

        /// <summary>
        /// The box text before an input: when it is not the layer's text, the layer takes it first,
        /// so the input lands on the text the user sees.
        /// </summary>
        public void LiveText_PresetSelection(string text)
        {
            // A null text, or one equal to the cached layer text, leaves the layer untouched.
            if (text != null && !LiveText_IsTextSame(text))
            {
                LiveText_TextCompositionInput_Force(text);
            }
        }

        /// <summary>
        /// Replaces the layer's whole text with the box text.
        /// </summary>
        public void LiveText_TextCompositionInput_Force(string text)
        {
            if (text == null || !IsEditing())
            {
                return;
            }
            // This also marks the text changed, so the next commit sends the replaced text.
            Adapter.Titler.TextLayer_InsertText(text, -1, -1, 0, true, false);
            OnTextEdited();
        }

        public bool LiveText_IsTextSame(string text)
        {
            // Null counts as empty and the compare is ordinal, so "a" and "A" differ and null
            // matches an empty layer.
            return string.Equals(text ?? string.Empty, _text ?? string.Empty, StringComparison.Ordinal);
        }

        public void LiveText_PasteText()
        {
            // Pasting needs edit mode and text on the clipboard. It takes the same path as typing,
            // so it replaces any selection.
            if (!IsEditing() || !Clipboard.ContainsText())
            {
                return;
            }
            LiveText_TextCompositionInput(Clipboard.GetText());
            // After the paste, the text box is asked to take the keyboard focus again.
            RaiseResetLiveTextBoxKeyboardFocus();
        }

        public void LiveText_Cut()
        {
            // The cached range must lie inside the cached text. Example: for a text of length 5,
            // start 3 and count 3 reach 6, so nothing is cut.
            if (!IsEditing() || _selectionCount <= 0 || _selectionStart + _selectionCount > _text.Length)
            {
                return;
            }
            // The cut text comes from the cached copy, which UpdateText refreshes after every edit
            // and cursor move.
            Clipboard.SetText(_text.Substring(_selectionStart, _selectionCount));
            Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Selected);
            OnTextEdited();
            RaiseResetLiveTextBoxKeyboardFocus();
        }

        /// <summary>
        /// Keys the box passes on: arrows, Home and End move the cursor (Shift selects, Ctrl moves
        /// by word), Back and Delete delete.
        /// </summary>
        private void LiveTextKeyDownCommandExec(object parameter)
        {
            KeyEventArgs e = parameter as KeyEventArgs;
            if (e == null || !IsEditing())
            {
                return;
            }
            // Modifier keys are read from the keyboard's current state, not from the event.
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            CursorMoveTypes? move = null;
            switch (e.Key)
            {
                case Key.Up: move = CursorMoveTypes.UpLine; break;
                case Key.Down: move = CursorMoveTypes.DownLine; break;
                case Key.Left: move = ctrl ? CursorMoveTypes.LeftWord : CursorMoveTypes.LeftLetter; break;
                case Key.Right: move = ctrl ? CursorMoveTypes.RightWord : CursorMoveTypes.RightLetter; break;
                case Key.Home: move = CursorMoveTypes.StartOfLine; break;
                case Key.End: move = CursorMoveTypes.EndOfLine; break;
                case Key.Back:
                case Key.Delete:
                    // With a selection, both keys delete it; otherwise Back deletes to the left of
                    // the cursor and Delete to the right.
                    if (Adapter.Titler.TextLayer_GetSelectCount() > 0)
                    {
                        Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Selected);
                    }
                    else
                    {
                        Adapter.Titler.TextLayer_DeleteText(e.Key == Key.Back ? TextDeleteTypes.Left : TextDeleteTypes.Right);
                    }
                    OnTextEdited();
                    // Marked handled so the text box does not also apply the key to its own text.
                    e.Handled = true;
                    return;
                default:
                    // Other keys are left to the text box and are not marked handled.
                    return;
            }
            // Cursor moves go through a title command, unlike deletes, which call the titler
            // directly.
            IMoveTextLayerCursorTitleCommand cmd = CreateTitleCommand<IMoveTextLayerCursorTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            cmd.CursorMoveType = move.Value;
            // With Shift held, the move extends the selection.
            cmd.DoSelect = shift;
            CommandSequence.Execute(cmd);
            // A cursor move changes no text, so _textChanged keeps its value.
            UpdateText();
            e.Handled = true;
        }

        private bool IsEditing()
        {
            // Every live-text entry point checks this before it touches Adapter.Titler.
            return _editObjectId != -1 && Adapter != null && Adapter.Titler != null;
        }

        private void OnTextEdited()
        {
            _textChanged = true;
            UpdateText();
        }

        /// <summary>
        /// Re-reads the edited layer's text, cursor and selection and tells the panel.
        /// </summary>
        private void UpdateText()
        {
            if (!IsEditing())
            {
                return;
            }
            // A null text from the titler is stored as empty.
            _text = Adapter.Titler.TextLayer_GetText() ?? string.Empty;
            _selectionStart = Adapter.Titler.TextLayer_GetSelectStart();
            _selectionCount = Adapter.Titler.TextLayer_GetSelectCount();
            // Only Text is announced; SelectionStart and SelectionCount change without a
            // notification.
            OnPropertyChanged("Text");
        }

        private void RaiseResetLiveTextBoxKeyboardFocus()
        {
            if (ResetLiveTextBoxKeyboradFocusHandler != null)
            {
                ResetLiveTextBoxKeyboradFocusHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The id of the one selected text layer, or -1.
        /// </summary>
        private int GetSelectedTextObject()
        {
            // No selected object, or several, means no text layer.
            if (Adapter.Titler.GetSelectedObjectCount() != 1)
            {
                return -1;
            }
            int objectId = Adapter.Titler.GetSelectedObject(0);
            return Adapter.Titler.GetObjectType(objectId) == TitlerObjectTypes.Text ? objectId : -1;
        }

        #endregion

        #region Spacing keyframes

        /// <summary>
        /// The line and letter spacing of the selected text layer.
        /// </summary>
        public ValuePropertyBag SpacingBag { get { return _spacingEditor.PropertyBag; } }

        private void RefreshSpacingBag()
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            int objectId = GetSelectedTextObject();
            if (objectId == -1)
            {
                return;
            }
            // The spacing is fetched for the current Duration, and the same Duration is set on the
            // property before the editor reads it.
            IOperatorProperty spacing = Adapter.Titler.GetLineLetterSpacing(objectId, Duration);
            if (spacing != null)
            {
                spacing.Duration = (MTime)Duration;
                _spacingEditor.RefreshPropertyBag(spacing);
                // Keyframes are expanded except in menu mode.
                _spacingEditor.PropertyBag.IsKeyframeExpand = !IsMenuMode;
            }
        }

        private void OnSpacingEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A replaced bag makes the panel re-read SpacingBag, a moved editor playhead is copied
            // into Position, and keyframe status changes are passed on under the same name.
            if (e.PropertyName == "PropertyBag")
            {
                OnPropertyChanged("SpacingBag");
            }
            else if (e.PropertyName == "Position")
            {
                Position = _spacingEditor.Position;
            }
            else if (e.PropertyName == "RefreshKeyframeStatus")
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Parameter 0 of the spacing operator is the line spacing, 1 the letter spacing.
        /// </summary>
        private string GetParamNameFromID(int id)
        {
            if (id == 0)
            {
                return "LineSpacing";
            }
            if (id == 1)
            {
                return "LetterSpacing";
            }
            // Any other id gets an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Keyframe edits of the spacing track go to the selected text layer; uncommitted ones
        /// are simulated.
        /// </summary>
        private void OnParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            int objectId = GetSelectedTextObject();
            if (objectId == -1)
            {
                return;
            }
            ITitlerGeneralOperatorCommand cmd = CreateTitleCommand<ITitlerGeneralOperatorCommand>();
            if (cmd == null)
            {
                return;
            }
            // The command targets the selected text layer over the current Duration.
            cmd.Duration = Duration;
            cmd.Actions = actions;
            cmd.IMGObjectID = objectId;
            // Uncommitted actions run as a simulation through ExecuteAsync, while committed
            // actions run through Execute.
            cmd.Simulate = !commit;
            if (commit)
            {
                CommandSequence.Execute(cmd);
            }
            else
            {
                CommandSequence.ExecuteAsync(cmd);
            }
        }

        public List<SelectKeyframeItem> SelectKeyframes { get { return _spacingEditor.SelectKeyframes; } }

        public List<ExtendedParameterValueProperty> SelectedPropertys
        {
            get { return _spacingEditor.SelectedPropertys; }
            set { _spacingEditor.SelectedPropertys = value; }
        }

        public List<TimelineKeyframeControl> SelectKeyframeControls
        {
            get { return _spacingEditor.SelectKeyframeControls; }
            set { _spacingEditor.SelectKeyframeControls = value; }
        }

        public List<int> SelectKeyframeGroups
        {
            get { return _selectKeyframeGroups; }
            // Null is replaced by a new empty list, so ClearKeyframeSelect can always clear it.
            set { _selectKeyframeGroups = value ?? new List<int>(); }
        }

        public bool CanGroup
        {
            get { return _spacingEditor.CanGroup; }
            set { _spacingEditor.CanGroup = value; }
        }

        public bool CanUngroup
        {
            get { return _spacingEditor.CanUngroup; }
            set { _spacingEditor.CanUngroup = value; }
        }

        public bool NeedSelectChangedKeyframe
        {
            get { return _spacingEditor.NeedSelectChangedKeyframe; }
            set { _spacingEditor.NeedSelectChangedKeyframe = value; }
        }

        public double LastChangedPosition
        {
            get { return _spacingEditor.LastChangedPosition; }
            set { _spacingEditor.LastChangedPosition = value; }
        }

        public ValuePropertyBase LastChangedValueProperty
        {
            get { return _spacingEditor.LastChangedValueProperty; }
            set { _spacingEditor.LastChangedValueProperty = value; }
        }

        public GetTimelineKeyframeControlsHandler GetTimelineKeyframeControls
        {
            set { _spacingEditor.GetTimelineKeyframeControls = value; }
        }

        public SyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent
        {
            set { _spacingEditor.SyncDisplayKeyframeEvent = value; }
        }

        public void ClearKeyframeSelect()
        {
            _spacingEditor.ClearKeyframeSelect();
            _selectKeyframeGroups.Clear();
        }

        #endregion

        #region Timing

        /// <summary>
        /// The playhead, aligned to the frame grid; the spacing track follows it.
        /// </summary>
        public double Position
        {
            get { return _position; }
            set
            {
                // Setting the editor's position raises its "Position" change, which comes back
                // here; the flag stops that loop.
                if (_isSetPosition)
                {
                    return;
                }
                _isSetPosition = true;
                MTime aligned = new MTime(value).Align(FrameLength);
                // If the value is equal after alignment, nothing happens, not even a notification.
                if ((MTime)_position != aligned)
                {
                    _position = (double)aligned;
                    OnPropertyChanged("Position");
                    // The editor receives the value as passed in, not the aligned one.
                    _spacingEditor.Position = value;
                }
                _isSetPosition = false;
            }
        }

        public double FrameLength
        {
            get { return _frameLength; }
            set
            {
                // FrameLength and Duration always forward to the editor and raise no change
                // notification, unlike the setters below.
                _frameLength = value;
                _spacingEditor.FrameLength = value;
            }
        }

        public double Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                _spacingEditor.Duration = value;
            }
        }

        public double RecIn
        {
            get { return _recIn; }
            set
            {
                // The value is forwarded to the editor only when it actually changed.
                if (SetField(ref _recIn, value, "RecIn"))
                {
                    _spacingEditor.RecIn = value;
                }
            }
        }

        public double VisibleStartTime
        {
            get { return _visibleStartTime; }
            set
            {
                if (SetField(ref _visibleStartTime, value, "VisibleStartTime"))
                {
                    _spacingEditor.VisibleStartTime = value;
                }
            }
        }

        public double VisibleTimespan
        {
            get { return _visibleTimespan; }
            set
            {
                if (SetField(ref _visibleTimespan, value, "VisibleTimespan"))
                {
                    _spacingEditor.VisibleTimespan = value;
                }
            }
        }

        /// <summary>
        /// Returns whether the value changed. Equal values, judged by the type's default equality,
        /// are neither stored nor announced.
        /// </summary>
        private bool SetField<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        #endregion

        #region BaseTitleEditorModel

        public override string Description
        {
            get { return "Font Attributes Model"; }
        }

        protected override void ForceDocumentUpdate()
        {
            // The document is refreshed only when both an adapter and a document exist.
            if (Adapter != null && Document != null)
            {
                Document.Refresh();
            }
        }

        public override void OnDocumentSet()
        {
        }

        /// <summary>
        /// Leaving edit mode commits any pending text first; then the cached text is emptied and
        /// announced.
        /// </summary>
        public override void ResetModel()
        {
            ExitTextEditMode();
            _text = string.Empty;
            OnPropertyChanged("Text");
        }

        public override void InitializeModel()
        {
            // Without a titler, nothing is loaded.
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            // HasWin32FontNames is computed on every read, so this notification makes the panel
            // read it again.
            OnPropertyChanged("HasWin32FontNames");
            UpdateFont();
            RefreshSpacingBag();
        }

        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            base.OnTitleChangedUIThread(changedArgs);

            bool font = false;
            bool selection = false;
            // Each change entry counts as either a selection change or a font change; other types
            // are ignored.
            foreach (TitleChangedInfo tci in changedArgs.ChangedObjectIds)
            {
                switch (tci.type)
                {
                    case TitlerNotificationTypes.SelectSet:
                    case TitlerNotificationTypes.SelectClear:
                    case TitlerNotificationTypes.SceneChange:
                        selection = true;
                        break;
                    case TitlerNotificationTypes.FontCurrent:
                    case TitlerNotificationTypes.TextChange:
                    case TitlerNotificationTypes.ParameterChange:
                        font = true;
                        break;
                }
            }
            if (selection)
            {
                // Another layer (or none) is selected now: the edit of the old one ends.
                if (_editObjectId != -1 && GetSelectedTextObject() != _editObjectId)
                {
                    ExitTextEditMode();
                }
                RefreshSpacingBag();
            }
            if (selection || font)
            {
                // The font is re-read before the text, and UpdateText does nothing outside edit
                // mode.
                UpdateFont();
                UpdateText();
            }
        }

        #endregion
    }
}
