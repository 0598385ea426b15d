/*
 * Holds one clip's track and clip indices plus a source and a destination clip-mask index, all
 * readonly and fixed at construction. When the caller omits the destination index, it is 0.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterClipMask : EditActionParameterBase
    {
        private readonly uint _trackIndex;
        private readonly uint _clipIndex;
        private readonly uint _srcClipMaskIndex;
        private readonly uint _dstClipMaskIndex;

        public EditActionParameterClipMask(uint trackIndex, uint clipIndex, uint srcClipMaskIndex, uint dstClipMaskIndex = 0)
        {
            _trackIndex = trackIndex;
            _clipIndex = clipIndex;
            _srcClipMaskIndex = srcClipMaskIndex;
            _dstClipMaskIndex = dstClipMaskIndex;
        }

        public uint TrackIndex { get { return _trackIndex; } }
        public uint ClipIndex { get { return _clipIndex; } }
        public uint SrcClipMaskIndex { get { return _srcClipMaskIndex; } }
        public uint DstClipMaskIndex { get { return _dstClipMaskIndex; } }
    }
}
