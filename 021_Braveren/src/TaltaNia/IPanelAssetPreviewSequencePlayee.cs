/*
 * Defines a single call that takes a sequence ID, a track ID and a reset flag.
 */
namespace Braveren.TaltaNia
{
    /// <summary>
    /// BladeServices用于集成蒙板轨道等编辑功能
    /// </summary>
    public interface IPanelAssetPreviewSequencePlayee
    {
        void AsycMaskProperty_MaskPanelAssetPreview(ID seqID, ID trackID, bool bResetPanelObj);
    }
}
