/*
 * A templated control shows one Tag in a tree. On load it watches the tag's property changes,
 * giving itself focus or syncing the enclosing TreeViewItem's selection. When the template's edit
 * box reports new text, it validates the name and renames the tag, asking the user before a rename
 * that would clash with an existing tag. A left click selects the enclosing tree item, and Tab
 * inside the edit box is swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
	public partial class TagSelectCheckBoxEx : Control 
	{
		/// <summary>
		/// Defaults to null, so no root icon geometry is shown unless it is set or bound.
		/// </summary>
		public static readonly DependencyProperty RootNodeIconProperty =
			DependencyProperty.Register("RootNodeIcon", typeof(Geometry), typeof(TagSelectCheckBoxEx),
				new UIPropertyMetadata(null));

		public Geometry RootNodeIcon 
		{
			get { return (Geometry)GetValue(RootNodeIconProperty); }
			set { SetValue(RootNodeIconProperty, value); }
		}
		public TagSelectCheckBoxEx()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// DataContext is read once at load; if it is not a Tag nothing is subscribed, and a
			// later DataContext change is not hooked here.
			Tag tag = DataContext as Tag;
			if (tag == null) return;

			tag.PropertyChanged += OnTagPropertyChanged;
		}

		EditTextControl textEdit;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The template must name its edit box PART_textEdit; otherwise renaming and Tab
			// suppression never take effect.
			textEdit = Template.FindName("PART_textEdit", this) as EditTextControl;
			if (textEdit != null)
			{
				textEdit.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
				textEdit.EditTextChanged += textEdit_EditTextChanged;
			}
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			SetTreeViewItemSelection(true);
		}

		private void SetTreeViewItemSelection(bool selected)
		{
			// Walks up the visual tree from this control; outside a TreeViewItem the call changes
			// nothing.
			TreeViewItem item =
				VisualTree.FindAssignableParent<TreeViewItem>(this);
			if (item != null)
			{
				item.IsSelected = selected;
			}
		}

		void OnTagPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Tag tag = this.DataContext as Tag;
			if (tag == null)
				return;

			if (e.PropertyName == "IsCurrentItem")
			{
				// Focus is only taken when the tag becomes current; losing that state does not
				// move focus away.
				if (tag.IsCurrentItem)
				{
					this.Focus();
				}
			}
			else if (e.PropertyName == "IsFilterSelected")
			{
				// Selection follows IsFilterSelected both ways, so clearing the flag also
				// deselects the tree item.
				SetTreeViewItemSelection(tag.IsFilterSelected);
			}

		}

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Tab)
			{
				// Marking Tab handled keeps keyboard focus in the edit box rather than letting it
				// move to the next control.
				e.Handled = true;
			}
		}

		void textEdit_EditTextChanged(object sender, EditTextChangedEventArgs e)
		{
			Tag tag = this.DataContext as Tag;
			if (tag == null) return;

			string name = e.NewText;
			// The name is passed by ref, so the text used for renaming can be the validator's
			// adjusted form rather than e.NewText.
			TagValidationResult result = MediaBrowser.Tag.ValidateTagName(ref name);
			if (result == TagValidationResult.Valid)
			{
				// Renames unless the name clashes; a false result means it clashes, so the user is
				// asked before merging into the existing tag.
				bool possible = tag.RenameShortLabel(name, TagRenameOptions.CheckExisting);
				if (!possible)
				{
					MessageBoxResult response = BraverenMessageBox.Show(Window.GetWindow(this),
						 String.Format(StringTranslator.GetString("projectBinEditorRenameProjectBinDialogString"), name, tag.Count, tag.Label),
						 StringTranslator.GetString("projectBinEditorRenameProjectBinDialogCaptionString"),
						 MessageBoxButton.OKCancel,
						 MessageBoxImage.Exclamation);
					if (response == MessageBoxResult.OK)
					{
						tag.RenameShortLabel(name, TagRenameOptions.None);
					}
				}
				// Editing ends after any valid name, even when the user cancels the merge; an
				// invalid name leaves the tag in edit mode.
				tag.IsEditing = false;
			}
		}
	}
}
