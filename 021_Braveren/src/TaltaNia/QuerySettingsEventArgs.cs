namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Event arguments for the event called when PDL needs the settings to export.
    /// </summary>
    public class QuerySettingsEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the QuerySettingsEventArgs class.
        /// </summary>
        public QuerySettingsEventArgs(bool querySettings)
        {
            // The constructor flag becomes ShowAfterExportSettings; only UserCancelled can be
            // changed by a handler.
            ShowAfterExportSettings = querySettings;
            // Starts as not cancelled so that a handler which does nothing lets the export go on.
            UserCancelled = false;
        }
        
        /// <summary>
        /// Gets a value indicating if the settings have to be retrieved
        /// </summary>
        public bool ShowAfterExportSettings { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating if the user cancelled the request.
        /// </summary>
        public bool UserCancelled { get; set; }
    }
}
