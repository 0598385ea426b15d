namespace Braveren.TaltaNia
{
    public enum SmartTransformationType
    {
        /// <summary>
        /// The two test values route the transformation to a test plugin or a test sink.
        /// </summary>
        Timeline = 0,
        Timeline_Test_Plugin = 1,
        Timeline_Test_Sink = 2,
        /// <summary>
        /// An export that encodes every frame anew, or one that keeps the parts of the source
        /// that need no new encoding (smart rendering).
        /// </summary>
        ReEncode = 3,
        Smart = 4,
        // Spelling of the transform service.
        Normal = Timeline
    }
}
