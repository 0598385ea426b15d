namespace Braveren.TaltaNia
{
    /// <summary>
    /// Interface to provide callbacks about DVD export progress.
    /// </summary>
    public interface IDVDExportProgress
    {
        /// <summary>
        /// Callback to provide export progress.
        /// </summary>
        /// <param name="args">UpdateEventArgs</param>
        void OnUpdate(UpdateEventArgs args);

        /// <summary>
        /// Callback to provide error messages during export.
        /// </summary>
        /// <param name="args">DisplayErrorEventArgs</param>
        void OnDisplayError(DisplayErrorEventArgs args);

        /// <summary>
        /// Callback to notify the ending of the export.  The caller can check the error status
        /// to determine if the export was successful.
        /// </summary>
        /// <param name="args">ExportEndedEventArgs</param>
        void OnExportEnded(ExportEndedEventArgs args);
    }
}
