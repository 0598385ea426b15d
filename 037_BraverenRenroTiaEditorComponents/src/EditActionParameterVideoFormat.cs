/*
 * Wraps a VideoFormat together with an apply flag that defaults to false; both are fixed at
 * construction.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterVideoFormat : EditActionParameterBase
    {
        VideoFormat _videoFormat;
        bool _isSetApply;
        public EditActionParameterVideoFormat(VideoFormat videoFormat, bool isSetApply = false)
        {
            _videoFormat = videoFormat;
            _isSetApply = isSetApply;
        }

        public VideoFormat VideoFormat
        {
            get
            {
                return _videoFormat;
            }
        }

        public bool IsSetApply
        {
            get
            {
                return _isSetApply;
            }
        }
    }
}
