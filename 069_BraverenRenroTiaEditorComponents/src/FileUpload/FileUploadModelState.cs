/*
 * Two enums track uploads: FileUploadModelState steps through initialization, a web UI stage and
 * the upload outcome, while the internal AssetUploadState marks a single asset's result.
 */
using Braveren.LocalizationTools;
namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Simple state description for the file upload
    /// </summary>
    public enum FileUploadModelState
    {
        UnInitliazed,
        Initialized,
        InWebUI,
        WebUICancelled,
        WebUIConfirmed,
        Uploading,
        UploadError,
        UploadSuccess,
        UploadCancelled
    }

    enum AssetUploadState
    {
        pending,
        skipped,
        uploaded,
        failed,
        dulplicate,
    }
}
