/*
 * Provides a WPF user control for a tag editor whose data context is expected to be a
 * TagEditorModel, offering tag creation, deletion of all tags and a close request. The click and
 * text handlers read DataContext each time they run, and do nothing when it is not a
 * TagEditorModel. Typed text in newTagName reaches the model through OnTagTextAccepted, which
 * passes it to the AddTag command. Closing only raises CloseUserControlView, so a subscribing
 * container has to do the removal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    ///     Interaction logic for ElasticTagEditorView.xaml
    /// </summary>
    public partial class ElasticTagEditorView : UserControlView, IAddNewTag, ICloseUserControlView
    {

        /// <summary>
        /// Fixed name reported to the view framework, the same for every instance.
        /// </summary>
        public override string ViewName
        {
            get { return "TagEditor"; }
        }


        #region IsHeaderVisible property

        /// <summary>
        /// Registered with a default of false, so the value is false until set or bound.
        /// </summary>
        public static DependencyProperty IsHeaderVisibleProperty =
            DependencyProperty.Register("IsHeaderVisible", typeof (bool), typeof (ElasticTagEditorView),
                                        new PropertyMetadata(false));

        public ElasticTagEditorView()
        {
            InitializeComponent();
        }

        public bool IsHeaderVisible
        {
            get { return (bool) GetValue(IsHeaderVisibleProperty); }
            set { SetValue(IsHeaderVisibleProperty, value); }
        }

        #endregion

        #region IAddNewTag Members

        /// <summary>
        /// Part of IAddNewTag: moves focus into the newTagName editor, passing true, while the
        /// create button passes false.
        /// </summary>
        public void AddNewTag()
        {
            newTagName.FocusInEditor(true);
        }

        private void OnCreateNewTagClicked(object sender, RoutedEventArgs e)
        {
            // if something is entered in the edit box, 
            // accept it as a new tag
            newTagName.AcceptEnteredText();

            newTagName.FocusInEditor(false);
        }

        /// <summary>
        /// If nothing has subscribed to CloseUserControlView, the click has no effect.
        /// </summary>
        private void OnTaggingCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            // remove ourselves from parent
            if (CloseUserControlView != null) CloseUserControlView();
        }

        #endregion

        #region ICloseUserControlView Members

        public event Action CloseUserControlView;

        #endregion

        private void delAlTagsButton_Click(object sender, RoutedEventArgs e)
        {
            var editor = DataContext as TagEditorModel;
            if (editor == null)
                return;

            // Totals the usage counts of all tags, for example counts of 2 and 3 give 5, and a
            // prompt is shown. With all counts at 0 or no tags, deletion runs without asking.
            int taggedItemsCount = Enumerable.Sum(editor.Tags, tag => tag.TaggedItemsCount);
            if (taggedItemsCount > 0)
            {
                // Cancel is the default button, and any result other than OK leaves the tags
                // untouched.
                var result = BraverenMessageBox.Show(Window.GetWindow(this), StringTranslator.GetString("reallyDeleteAllTagsString"), StringTranslator.GetString("reallyDeleteAllTagsCaptionString"), 
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (result != MessageBoxResult.OK)
                    return;
            }

            editor.DeleteAllTags.Execute(null);
        }

        private void OnTagTextAccepted(object sender, RoutedEventArgs e)
        {
            // Text is read from the editor when the event fires and is passed to AddTag unchanged.
            var tagName = newTagName.Text;
            var editor = DataContext as TagEditorModel;
            if (editor == null) return;
            editor.AddTag.Execute(tagName);
        }
    }
}
