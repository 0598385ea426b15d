namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// This interface defines the keyframe model of the title editor
    /// </summary>
    public interface ITitleEditorKeyframeModel
    {
        /// <summary>
        /// Gets the record in position
        /// </summary>
        double RecIn { get; }
    }
}
