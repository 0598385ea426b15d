/*
 * Holds a clip index and a search clip index for a reuse request. Both are set once by the
 * constructor, and ToString prints them, e.g. "Index: 4, SearchIndex: 7".
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ReuseRequest : IReuseRequest
    {
        public uint ClipIndex { get; protected set; }

        public uint SearchClipIndex { get; protected set; }

        public ReuseRequest(uint clipIndex, uint searchClipIndex)
        {
            ClipIndex = clipIndex;
            SearchClipIndex = searchClipIndex;
        }

        public override string ToString()
        {
            return string.Format("Index: {0}, SearchIndex: {1}", ClipIndex, SearchClipIndex);
        }
    }
}
