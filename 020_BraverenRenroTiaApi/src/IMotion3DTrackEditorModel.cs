namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The model of the 3D motion track editor.
    /// </summary>
    public interface IMotion3DTrackEditorModel
    {
    }
}
