namespace Braveren.RenroTia.EditorComponents.Smart
{
    using System;

    using static Braveren.TaltaNia.UpdateEventArgs;

    /// <summary>
    /// Progress stages for SMART.
    /// </summary>
    public class SmartProgress
    {
        /// <summary>
        /// The stage of SMART: transforming, analyzing, creating movie, finished, 
        /// canceled, or failure.
        /// </summary>
        public enum Stage
        {
            /// <summary>
            /// No stage specified.
            /// </summary>
            None,

            /// <summary>
            /// Transforming.
            /// </summary>
            Transforming,

            /// <summary>
            /// Analyzing media.
            /// </summary>
            AnalyzingMedia,

            /// <summary>
            /// Creating movie.
            /// </summary>
            CreatingMovie,

            /// <summary>
            /// Completed.
            /// </summary>
            Completed,

            /// <summary>
            /// Canceled.
            /// </summary>
            Canceled,

            /// <summary>
            /// Failure.
            /// </summary>
            Failure,
        }

        /// <summary>
        /// Gets Stage from SMART theme progress.
        /// </summary>
        /// <param name="themeProgressStage">Smart theme progress.</param>
        /// <returns>Stage structure.</returns>
        public static Stage GetStageFromThemeProgress(SMARTStage themeProgressStage)
        {
            // Maps the service's stage onto the local stages shown by the editor; several service
            // stages may share one local stage.
            switch (themeProgressStage)
            {
                case SMARTStage.Transforming:
                    return Stage.Transforming;

                case SMARTStage.AnalyzingMedia:
                    return Stage.AnalyzingMedia;

                case SMARTStage.EDLCreation:
                // The final movie step is shown as the same stage as creating the movie, so
                // progress does not show a separate step for it.
                case SMARTStage.EDLCompilation:
                    return Stage.CreatingMovie;

                case SMARTStage.Completed:
                    return Stage.Completed;
                
                case SMARTStage.Canceled:
                    return Stage.Canceled;

                case SMARTStage.Failure:
                    return Stage.Failure;

                // Any service stage not listed here, including values added later, is reported as
                // None rather than throwing.
                default:
                    return Stage.None;
            }
        }
    }
}
