/*
 * A user control around an auto-complete edit box for entering tag names, whose DataContext is
 * expected to be a TagEditorModel. Its suggestion list is rebuilt on focus and whenever the asset
 * database reports a tag being created, deleted or renamed. The list is read from either all tags
 * or the model's system tag class and split into path segments. Path and wildcard characters are
 * blocked at key-down and stripped from the text. On accept, TagPrefix plus the text is checked
 * for format and for case-insensitive duplicates before TextAccepted is raised, and failures show
 * a translated message in a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for TagAutoCompleteEditBox.xaml
    /// </summary>
    public partial class TagAutoCompleteEditBox : UserControl
    {
        #region Enent
        /// <summary>
        /// A bubbling event raised only after the entered text passes validation. The box is
        /// cleared right after it is raised, so handlers must read Text or TagPath inside the
        /// handler.
        /// </summary>
        public event RoutedEventHandler TextAccepted
        {
            add { AddHandler(TextAcceptedEvent, value); }
            remove { RemoveHandler(TextAcceptedEvent, value); }
        }

        /// <summary>
        /// Raised after the box has already been cleared.
        /// </summary>
        public event RoutedEventHandler TextRejected
        {
            add { AddHandler(TextRejectedEvent, value); }
            remove { RemoveHandler(TextRejectedEvent, value); }
        }
        #endregion

        #region Member
        public static readonly RoutedEvent TextAcceptedEvent = EventManager.RegisterRoutedEvent(
        "TextAccepted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TagAutoCompleteEditBox));

        public static readonly RoutedEvent TextRejectedEvent = EventManager.RegisterRoutedEvent(
        "TextRejected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TagAutoCompleteEditBox));

        /// <summary>
        /// Characters removed from the text by OnTextChanged.
        /// </summary>
        public static char[] InvalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        /// <summary>
        /// These keys are blocked in OnKeyDown only while Shift is held, except Oem2 and Oem5,
        /// which are blocked with or without Shift.
        /// </summary>
        public static Key[] ArrInvalidKey = { Key.D8, Key.Oem2, Key.Oem5, Key.OemComma, Key.OemPeriod };
        /// <summary>
        /// Appended to the translated tip and starts with a newline, so the characters appear on
        /// their own line.
        /// </summary>
        public static string InvalidCharsTips = "\n\\ / : * ? \" < > |";

        /// <summary>
        /// Null when no service is registered; Validate retries the lookup.
        /// </summary>
        private IAssetDbQuery _assetDbQuery;
        #endregion

        #region Property
        public double MaxDropDownHeight
        {
            get { return editBox.MaxDropDownHeight; }
            set { editBox.MaxDropDownHeight = value; }
        }

        public bool IsDropDownOpen
        {
            get { return editBox.IsDropDownOpen; }
        }

        public string Text
        {
            get { return editBox.Text; }
            set { editBox.Text = value; }
        }

        /// <summary>
        /// Prepended to Text without a separator, so a prefix "Animals/" with the text "Cats" gives
        /// the TagPath "Animals/Cats".
        /// </summary>
        public string TagPrefix
        {
            get;
            set;
        }

        public string TagPath
        {
            get
            {
                if (!string.IsNullOrEmpty(TagPrefix))
                {
                    return TagPrefix + Text;
                }
                else
                {
                    return Text;
                }
            }
        }
        #endregion

        #region Constructor
        public TagAutoCompleteEditBox()
        {
            InitializeComponent();
            // Looked up once at construction and may be null; ReadTagList and the Loaded handlers
            // check for that.
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
        }
        #endregion

        #region Operation
        /// <summary>
        /// Clearing happens at once, while focusing is delayed by about 100 ms on a pool thread and
        /// then marshalled back through Dispatcher.Invoke, because WPF elements may only be touched
        /// on their dispatcher thread. Blinking starts only when isClearAndBlink is set.
        /// </summary>
        public void FocusInEditor(bool isClearAndBlink)
        {
            if (isClearAndBlink)
            {
                editBox.Clear();
            }

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(
                a =>
                    {
                        System.Threading.Thread.Sleep(100);

                        editBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            () =>
                                {
                                    editBox.Focus();
                                    if (isClearAndBlink)
                                    {
                                        editBox.RaiseStartBlinking();
                                    }
                                }));
                    }));
        }
        #endregion

        #region Event
        /// <summary>
        /// Subscribes on Loaded and unsubscribes on Unloaded. Removing with a new delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged += new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged -= new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
            }
        }

        /// <summary>
        /// Only tag creation, deletion and renaming trigger a refresh, which is queued with
        /// BeginInvoke to run later on this control's dispatcher.
        /// </summary>
        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (e.Action == AssetDbChangedAction.TagCreated
                || e.Action == AssetDbChangedAction.TagDeleted
                || e.Action == AssetDbChangedAction.TagRenamed)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(
                        () => { ReadTagList(); }));
            }
        }

        private void OnGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ReadTagList();
        }

        /// <summary>
        /// Does nothing until DataContext is a TagEditorModel and a query service exists. Each tag
        /// containing "/" contributes every segment separately, so "Animals/Cats" adds both
        /// "Animals" and "Cats", and the combined list is sorted with the default string
        /// comparison.
        /// </summary>
        private void ReadTagList()
        {
            var model = DataContext as TagEditorModel;
            if (model == null || _assetDbQuery == null)
            {
                return;
            }

            List<string> list;
            // An empty SystemTagClassId means all tags; otherwise only the system tags of that
            // class are offered.
            if (String.IsNullOrEmpty(model.SystemTagClassId))
            {
                list = new List<string>(_assetDbQuery.Tags);
            }
            else
            {
                list = new List<string>(_assetDbQuery.GetSystemTags(model.SystemTagClassId));
            }

            List<string> allItems = new List<string>();
            foreach (var item in list)
            {
                if (item.Contains("/"))
                {
                    string[] itemArray = item.Split('/');
                    allItems.AddRange(itemArray);
                }
                else
                {
                    allItems.Add(item);
                }
            }
            allItems.Sort();

            editBox.AvailableItems = allItems;
        }

        private void OnTextAccepted(object sender, RoutedEventArgs e)
        {
            AcceptEnteredText();

            e.Handled = true;
        }

        /// <summary>
        /// Validates TagPath rather than Text, so the prefix counts toward the length and duplicate
        /// checks. On failure the text is kept and msgPopup explains why; on success the event is
        /// raised and then the box is cleared.
        /// </summary>
        public void AcceptEnteredText()
        {
            var model = DataContext as TagEditorModel;
            if (model == null)
            {
                //This would be a system bug.
                return;
            }

            string text = TagPath;

            TagValidationResult result = Validate(ref text);
            if (result != TagValidationResult.Ok)
            {
                // Each result maps to its own translated message, and any other result falls back
                // to the invalid-name text.
                if (result == TagValidationResult.NameAlreadyExists)
                {
                    msg.Text = StringTranslator.GetString("TagNameWindow.nameAlreadyExistsString");
                }
                else if (result == TagValidationResult.EmptyName)
                {
                    msg.Text = StringTranslator.GetString("TagNameWindow.emptyNameString");
                }
                else if (result == TagValidationResult.TooLongName)
                {
                    msg.Text = StringTranslator.GetString("TagNameWindow.tooLongNameString");
                }
                else
                {
                    msg.Text = StringTranslator.GetString("TagNameWindow.invalidNameString");
                }

                msgPopup.IsOpen = true;
                return;
            }

            //no error
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TagAutoCompleteEditBox.TextAcceptedEvent);
            this.RaiseEvent(newEventArgs);
            editBox.Clear();
        }

        /// <summary>
        /// Clears before raising, so handlers see an empty Text.
        /// </summary>
        private void OnTextRejected(object sender, RoutedEventArgs e)
        {
            editBox.Clear();
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TagAutoCompleteEditBox.TextRejectedEvent);
            this.RaiseEvent(newEventArgs);
            e.Handled = true;
        }


        /// <summary>
        /// Format checks run first. Duplicates are then matched case-insensitively against whole
        /// tag paths from the same source as ReadTagList, so an existing "Animals/Cats" rejects
        /// "animals/cats". If no query service can be found, the duplicate check is skipped and the
        /// result is Ok. It assumes DataContext is a TagEditorModel, as AcceptEnteredText checks
        /// beforehand.
        /// </summary>
        private TagValidationResult Validate(ref string text)
        {
            TagValidationResult result = MediaBrowser.Tag.ValidateTagName(ref text);
            if (result != TagValidationResult.Ok)
            {
                return result;
            }

            var model = DataContext as TagEditorModel;
            SelectionModel<Tag> selectedTagsModel = model.FilterSelectionModel;

            string newTag = text;
            if (_assetDbQuery == null)
            {
                _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
                if (_assetDbQuery == null)
                {
                    return TagValidationResult.Ok;
                }
            }
            List<string> list;
            if (String.IsNullOrEmpty(model.SystemTagClassId))
            {
                list = new List<string>(_assetDbQuery.Tags);
            }
            else
            {
                list = new List<string>(_assetDbQuery.GetSystemTags(model.SystemTagClassId));
            }
            if (list.Exists(item => string.Compare(item, newTag, true) == 0))
            {
                return TagValidationResult.NameAlreadyExists;
            }

            return TagValidationResult.Ok;
        }

        /// <summary>
        /// Any open message or tip popup closes when focus leaves.
        /// </summary>
        private void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// Every key press first closes any open popups, so old messages disappear. Keys marked
        /// handled never reach the text box, and a tip explains why.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            ClosePopup();
            if ((e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && Array.IndexOf(ArrInvalidKey, e.Key) != -1) ||
                 (e.Key == Key.Oem2 || e.Key == Key.Oem5))
            {
                e.Handled = true;

                toolsTipsPopup.IsOpen = true;
                toolsTipsmsg.Text = StringTranslator.GetString("InvalidProjNameTip") + InvalidCharsTips;
            }
        }

        /// <summary>
        /// Catches invalid characters that arrive by other routes than blocked keys, such as
        /// pasting. Each invalid character is removed in turn by reassigning Text, so "a/b:c"
        /// becomes "abc".
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            bool find = editBox.Text.IndexOfAny(InvalidChars) == -1;
            if (find == false)
            {
                toolsTipsPopup.IsOpen = true;
                toolsTipsmsg.Text = StringTranslator.GetString("InvalidProjNameTip") + InvalidCharsTips;
                foreach (char c in InvalidChars)
                {
                    editBox.Text = editBox.Text.Replace(c.ToString(), "");
                }
            }
        }
        #endregion

        #region Helper
        private void ClosePopup()
        {
            msgPopup.IsOpen = false;
            toolsTipsPopup.IsOpen = false;
        }
        #endregion
    }
}
