/*
 * Holds the five display strings the tag editor panel uses: info texts for creating and applying
 * tags, the text for untagged items, and the message and caption for confirming tag deletion. The
 * constructor fills all five and each property reads or replaces one of them. Nothing is checked
 * here, so null or empty strings pass through unchanged.
 */
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Tooltip hints used in the Tag editor panel
    /// </summary>
    public class TagEditorViewConfigHint
    {
        private string _createTagInfoText;
        private string _applyTagInfoText;
        private string _notTaggedText;
        private string _deleteTagMessage;
        private string _deleteTagCaption;

        /// <summary>
        /// All parameters are strings, so argument order matters: create, apply, not-tagged, delete
        /// message, delete caption; a swap still compiles.
        /// </summary>
        public TagEditorViewConfigHint(string createText, string applyText, string notTaggedText, string delTagMsg, string delTagCaption)
        {
            _createTagInfoText = createText;
            _applyTagInfoText = applyText;
            _notTaggedText = notTaggedText;
            _deleteTagMessage = delTagMsg;
            _deleteTagCaption = delTagCaption;
        }

        public string ApplyTagInfoText { get { return _applyTagInfoText; } set { _applyTagInfoText = value; } }
        public string CreateTagInfoText { get { return _createTagInfoText; } set { _createTagInfoText = value; } }
        public string NotTaggedText { get { return _notTaggedText; } set { _notTaggedText = value; } }
        public string DeleteTagsMessageText { get { return _deleteTagMessage; } set { _deleteTagMessage = value; } }
        public string DeleteTagsMessageCaption { get { return _deleteTagCaption; } set { _deleteTagCaption = value; } }
    }
}
