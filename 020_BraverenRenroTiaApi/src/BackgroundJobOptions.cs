/*
 * Bit flags for a job in the background job display. Each option has its own bit, so options
 * combine with bitwise OR, and None (zero) sets no option.
 */
namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags for a job shown in the background job display.
    /// </summary>
    [System.Flags]
    public enum BackgroundJobOptions
    {
        None = 0,
        CanCancel = 0x1,
        Error = 0x2,
        HighPriority = 0x4,
        KeepAfterCompletion = 0x8,
        ModalDialog = 0x10,
        Passive = 0x20,
        ProgressIndicator = 0x40,
        ProgressText = 0x80,
        ShowAtTop = 0x100,
        ShowPercentage = 0x200,
        UserCanRemove = 0x400,
        Warning = 0x800,
        /// <summary>
        /// These three names share an existing option's bit rather than adding a new one.
        /// </summary>
        CancellableJob = CanCancel,
        EnableCancel = CanCancel,
        ShowProgressBar = ProgressIndicator,
    }
}
