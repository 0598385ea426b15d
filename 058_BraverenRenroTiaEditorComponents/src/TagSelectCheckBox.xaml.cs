/*
 * Code-behind for a tag row control in a tree that keeps tree item selection, focus and inline
 * renaming in step with the bound Tag. On load it subscribes to the Tag's property changes. When
 * the tag becomes current the control takes focus, and its filter selection is mirrored onto the
 * parent TreeViewItem. A mouse press also selects that item. OnApplyTemplate finds the edit box
 * and a message popup in the template and hooks key and text-changed handlers. Edited text is
 * stripped of invalid characters, validated and used to rename the tag, and the user is asked to
 * confirm when the checked rename returns false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for TagSelectCheckBox.xaml
    /// </summary>
    public partial class TagSelectCheckBox : Control
    {
        /// <summary>
        /// Geometry for the root node icon, registered with a null default value.
        /// </summary>
        public static readonly DependencyProperty RootNodeIconProperty =
            DependencyProperty.Register("RootNodeIcon", typeof(System.Windows.Media.Geometry), typeof(TagSelectCheckBox), new UIPropertyMetadata(null));

        public System.Windows.Media.Geometry RootNodeIcon
        {
            get { return (System.Windows.Media.Geometry)GetValue(RootNodeIconProperty); }
            set { SetValue(RootNodeIconProperty, value); }
        }

        /// <summary>
        /// Template parts resolved in OnApplyTemplate; they stay null if the template has no
        /// elements with those names.
        /// </summary>
        Braveren.AppFramework.WPF.EditTextControl textEdit = null;
        private System.Windows.Controls.Primitives.Popup msgPopup;
        private TextBlock msgPopupText;
        public TagSelectCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes only when the DataContext is already a Tag at load time.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Tag tag = (this.DataContext as Tag);

            if (tag == null)
                return;

            // Monitor active item change so we can focus if needed.
            tag.PropertyChanged += OnTagPropertyChanged;
        }

        /// <summary>
        /// Looks up the named template parts; the key and text handlers are hooked only when the
        /// edit box is found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.textEdit = this.Template.FindName("PART_textEdit", this) as Braveren.AppFramework.WPF.EditTextControl;
            msgPopup = this.Template.FindName("toolsTipsPopup", this) as System.Windows.Controls.Primitives.Popup;
            msgPopupText = this.Template.FindName("toolsTipsmsg", this) as System.Windows.Controls.TextBlock;
            if (this.textEdit != null)
            {
                this.textEdit.KeyDown += OnTextBoxKeyDown;
                this.textEdit.EditTextChanged += textEdit_EditTextChanged;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetTreeViewItemSelection(true);
        }

        /// <summary>
        /// Walks up the visual tree to the nearest TreeViewItem ancestor and sets its IsSelected;
        /// without such an ancestor the call does nothing.
        /// </summary>
        private void SetTreeViewItemSelection(bool selected)
        {
            // Get bound TreeViewItem so we can synch display and logical selection.
            TreeViewItem tvi = Braveren.AppFramework.WPF.VisualTree.FindAssignableParent<TreeViewItem>(this);

            if (tvi != null)
            {
                Tag t = (this.DataContext as Tag);
                tvi.IsSelected = selected; //make sure mouse down actually makes it selected;
            }
        }

        // Monitor active item change so we can focus properly if needed.
        private void OnTagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Tag tag = (this.DataContext as Tag);

            if (tag == null)
                return;

            // Only these two property names are acted on. A tag becoming current takes keyboard
            // focus, while losing current status does nothing. IsFilterSelected is copied to the
            // tree item in both directions.
            if (e.PropertyName == "IsCurrentItem")
            {
                if (tag.IsCurrentItem)
                {
                    this.Focus();
                }
            }
            else
                if (e.PropertyName == "IsFilterSelected")
            {
                SetTreeViewItemSelection(tag.IsFilterSelected);
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is marked handled so later handlers do not act on it.
            if (e.Key == Key.Tab)
                e.Handled = true;

            // && binds tighter than ||, so this reads as Shift together with a key listed in
            // ArrInvalidKey, or Oem2 or Oem5 with any modifiers. Such keys are blocked and the
            // invalid-character tip is shown.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && Array.IndexOf(Braveren.RenroTia.EditorComponents.MediaBrowser.TagAutoCompleteEditBox.ArrInvalidKey, e.Key) != -1 ||
                e.Key == Key.Oem2 || e.Key == Key.Oem5)
            {
                msgPopup.IsOpen = true;
                e.Handled = true;
                msgPopupText.Text = Braveren.AppFramework.WPF.StringTranslator.GetString("InvalidProjNameTip") + TagAutoCompleteEditBox.InvalidCharsTips;
            }
        }

        /// <summary>
        /// Does nothing unless the DataContext is a Tag.
        /// </summary>
        private void textEdit_EditTextChanged(object sender, Braveren.AppFramework.WPF.EditTextChangedEventArgs e)
        {
            Tag tag = (this.DataContext as Tag);

            if(tag == null)
                return;

            string s = e.NewText;
            // IndexOfAny returns -1 only when none of the InvalidChars occur in the new text.
            bool isValid = e.NewText.IndexOfAny(Braveren.RenroTia.EditorComponents.MediaBrowser.TagAutoCompleteEditBox.InvalidChars) == -1;

            if (!isValid)
            {
                msgPopup.IsOpen = true;
                msgPopupText.Text = Braveren.AppFramework.WPF.StringTranslator.GetString("InvalidProjNameTip") + TagAutoCompleteEditBox.InvalidCharsTips;

                // Every occurrence of each invalid character is removed. A name holding two
                // different invalid characters comes out with both gone and the rest unchanged.
                foreach (char v in Braveren.RenroTia.EditorComponents.MediaBrowser.TagAutoCompleteEditBox.InvalidChars)
                {
                    s = s.Replace(v.ToString(), "");
                }
            }

            string validName = s;
            // Passed by ref, so the validator can replace the name, and the possibly changed value
            // is what the rename uses.
            Braveren.RenroTia.EditorComponents.MediaBrowser.TagValidationResult validationValue = Braveren.RenroTia.EditorComponents.MediaBrowser.Tag.ValidateTagName(ref validName);
            // Any result other than Ok leaves the tag's label untouched and IsEditing unchanged.
            if (validationValue == TagValidationResult.Ok)
            {
                // The first attempt uses CheckExisting; a false result leads to the confirmation
                // dialog.
                bool result = tag.RenameShortLabel(validName, TagRenameOptions.CheckExisting);
                if (!result)
                {
                    // Cancel is the starting value, so the retry below runs only when a dialog
                    // returns OK.
                    MessageBoxResult dlgResult = MessageBoxResult.Cancel;
                    // Collection tags get the collection wording and every other tag gets the
                    // project bin wording. Both formats receive the new name, the tag's Count and
                    // its current Label as arguments 0, 1 and 2.
                    if (tag.TagEditorModel != null && tag.TagEditorModel.SystemTagClassId == Braveren.TaltaNia.AssetDb.SystemTagsClass.Collection)
                    {
                        dlgResult = Braveren.AppFramework.WPF.BraverenMessageBox.Show(Window.GetWindow(this),
                             string.Format(Braveren.AppFramework.WPF.StringTranslator.GetString("collectionEditorRenameCollectionDialogString"), validName, tag.Count, tag.Label),
                                                                Braveren.AppFramework.WPF.StringTranslator.GetString("collectionEditorRenameCollectionDialogCaptionString"),
                                                                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        dlgResult = Braveren.AppFramework.WPF.BraverenMessageBox.Show(Window.GetWindow(this),
                            string.Format(Braveren.AppFramework.WPF.StringTranslator.GetString("projectBinEditorRenameProjectBinDialogString"), validName, tag.Count, tag.Label),
                            Braveren.AppFramework.WPF.StringTranslator.GetString("projectBinEditorRenameProjectBinDialogCaptionString"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    }

                    // On Cancel the tag keeps its old label, but editing still ends below.
                    if (dlgResult == MessageBoxResult.OK)
                    {
                        // Rename the tag ignoring the duplicates. This is called after user have clicked on OK
                        result = tag.RenameShortLabel(validName, TagRenameOptions.None);
                    }
                }

                // Done editing
                tag.IsEditing = false;
            }
        }
    }
}
