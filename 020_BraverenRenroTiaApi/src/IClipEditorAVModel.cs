/*
 * Callback for a clip property change, addressed by track and clip index.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IClipEditorAVModel
    {
        void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, object obj, bool commit);
    }
}
