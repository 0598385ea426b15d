/*
 * A list row control for one Tag, which it takes as its DataContext, that lets the user hover
 * over, rename, delete and start dragging that tag. OnApplyTemplate looks up the named template
 * parts and wires their events; a part the template lacks leaves its feature unwired. The rename
 * button toggles the tag's IsEditing, and the edit control's text-changed event validates the new
 * name and commits it, prompting when the rename fails or the name is too long. The button's
 * preview mouse-down records the edit state before the text box loses focus, so the click that
 * follows toggles from the state the user saw.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Interaction logic for TagListItem.xaml
	/// </summary>
    public partial class TagListItem : UserControl
    {
        /// <summary>
        /// Template parts found in OnApplyTemplate; each stays null when the template has no part
        /// of that name.
        /// </summary>
        EditTextControl textEdit = null;
        ButtonBase renameTagButton = null;
        ButtonBase delTagButton = null;

        // flag to prevent leaving edit mode, when the user clicks rename button
        bool _isInEditMode = false;

        /// <summary>
        /// Optional view to refresh, defaulting to null; RefreshView does nothing while it is
        /// unset.
        /// </summary>
        public static readonly DependencyProperty CollectionViewProperty =
            DependencyProperty.Register(
                "CollectionView",
                typeof(ICollectionView),
                typeof(TagListItem),
                new UIPropertyMetadata(null));

        public ICollectionView CollectionView
        {
            get { return (ICollectionView)GetValue(CollectionViewProperty); }
            set { SetValue(CollectionViewProperty, value); }
        }

		public TagListItem()
		{
			InitializeComponent();
        }
 
        protected void RefreshView()
        {
            if (CollectionView != null)
                CollectionView.Refresh();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            textEdit = Template.FindName("PART_textEdit", this) as EditTextControl;
            renameTagButton = Template.FindName("PART_renameTagButton", this) as ButtonBase;
            delTagButton = Template.FindName("PART_delTagButton", this) as ButtonBase;
            // Renaming needs both the text editor and the button, so neither is wired for rename
            // unless both exist.
            if (textEdit != null && renameTagButton != null)
            {
                renameTagButton.Click += new RoutedEventHandler(OnRenameClicked);
                renameTagButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(renameTagButton_PreviewMouseLeftButtonDown);
            }
            if (delTagButton != null)
            {
                delTagButton.Click += new RoutedEventHandler(OnDeleteClicked);
            }

            if (textEdit != null)
            {
                textEdit.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
                textEdit.EditTextChanged += new EditTextChangedEventHandler(textEdit_EditTextChanged);                
            }

            // Hover and mouse-up handling are attached whatever template parts were found.
            MouseEnter += new MouseEventHandler(OnMouseEnter);
            MouseLeave += new MouseEventHandler(OnMouseLeave);

            MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
        }

        private void renameTagButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // remember the mode before handling the button click that triggers OnRenameClicked().
            // this is necessary, because the text box will lose the focus when the button is clicked,
            // and the rename code in textEdit_EditTextChanged() will get called.
            var tag = DataContext as Tag;
            if (tag != null)
            {
                _isInEditMode = tag.IsEditing;
            }
        }

        /// <summary>
        /// Gets/sets a value on the tag when the rename button is clicked.
        /// </summary>
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            // Pushes the flag to the bound Tag; when DataContext is not a Tag, only the local flag
            // changes.
            set 
            { 
                _isInEditMode = value;

                // set IsEditing on the Tag
                var tag = DataContext as Tag;
                if (tag != null)
                    tag.IsEditing = _isInEditMode;
            }
        }

        void OnRenameClicked(object sender, RoutedEventArgs e)
        {
            // _isInEditMode was just copied from tag.IsEditing by the preview handler, so if the
            // tag was editing (true), this sets false and ends editing instead of reopening it
            // after the focus loss already closed it.
            IsInEditMode = !IsInEditMode;
        }

        /// <summary>
        /// Delete this tag
        /// </summary>
        private void OnDeleteClicked(object sender, RoutedEventArgs e)
        {
			var tag = DataContext as Tag;
            if (tag != null)
            {
                int mediaCount = tag.TaggedItemsCount;
                // Confirmation is asked only when media carry the tag; with a count of 0 the tag
                // is deleted at once, with 3 the message shows 3 and any answer but OK cancels.
                if (mediaCount > 0)
                {
                    string message = string.Format(StringTranslator.GetString("reallyDeleteTagString"), mediaCount);
                    MessageBoxResult res = BraverenMessageBox.Show(Window.GetWindow(this), message, StringTranslator.GetString("reallyDeleteTagCaptionString"), MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                    if (res != MessageBoxResult.OK)
                        return;
                }

                tag.Delete();
            }
        }

        void textEdit_EditTextChanged(object sender, EditTextChangedEventArgs e)
        {
			// get the tag
            var tag = DataContext as Tag;
            if (tag != null)
            {
                string newName = e.NewText;
                // ValidateTagName can rewrite newName through ref, so the name that is renamed and
                // shown in messages is the validated one.
                TagValidationResult validationResult = MediaBrowser.Tag.ValidateTagName(ref newName);
                if (validationResult == TagValidationResult.Ok)
                {
                    // A false result is treated as a clash with an existing tag; the prompt, which
                    // defaults to OK, offers to rename anyway without the existing-name check.
                    bool isSuccess = tag.Rename(newName, TagRenameOptions.CheckExisting);

                    // check for existing tags
                    if (!isSuccess)
                    {
                        string message = string.Format(StringTranslator.GetString("tagEditorRenameTagDialogString"), newName, tag.Count, tag.Label);
                        MessageBoxResult res = BraverenMessageBox.Show(Window.GetWindow(this), message, StringTranslator.GetString("tagEditorRenameTagDialogCaptionString"), MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK);
                        if (res == MessageBoxResult.OK)
                            tag.Rename(newName, TagRenameOptions.None);
                    }

                    // get out of edit mode
                    tag.IsEditing = false;
                }
                else if (validationResult == TagValidationResult.TooLongName)
                {
                    // For a too-long name the limit is shown, edit mode stays on, and focus
                    // returns to the text box so the user can shorten it; other validation results
                    // are ignored.
                    string message = string.Format(StringTranslator.GetString("tagEditorRenameTagDialogTooLongString"), MediaBrowser.Tag.MaxLength);
                    MessageBoxResult res = BraverenMessageBox.Show(Window.GetWindow(this), message, StringTranslator.GetString("tagEditorRenameTagDialogCaptionString"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                    if (res == MessageBoxResult.OK)
                    {
                        e.Handled = true;
                        textEdit.FocusTextBox();
                    }
                }
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Tab is swallowed so it does not move focus out of the editor.
                case Key.Tab:
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
			var tag = DataContext as Tag;
            if (tag != null)
                tag.IsHoverItem = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
			var tag = DataContext as Tag;
            if (tag != null)
                tag.IsHoverItem = false;
        }

        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
			var tag = DataContext as Tag;
            // While the tag is being edited, mouse-up is marked handled so clicks inside the
            // editor do not reach handlers further up.
            if(tag != null && tag.IsEditing)
                e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // request a drag 
		    var args = new DragManager.RequestBeginDragEventArgs(DragManager.RequestBeginDragEvent)
			{ 
				MouseDownEventArgs = e
			};
			// Each left press raises a drag request carrying the original mouse-down args, after
			// the base handling has run.
			RaiseEvent(args);
		}
    }
}
