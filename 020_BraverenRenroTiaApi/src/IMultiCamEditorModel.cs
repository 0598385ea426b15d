/*
 * One entry point applying an edit type with track parameters.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamEditorModel
    {
        void OnDoEdit(EditType action, MultiCamTrackParam para);
    }
}
