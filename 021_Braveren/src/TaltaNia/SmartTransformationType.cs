namespace Braveren.TaltaNia
{
    public enum SmartTransformationType
    {
        /// <summary>
        /// The two test values route the transformation to a test plugin or a test sink.
        /// </summary>
        Timeline = 0,
        Timeline_Test_Plugin = 1,
        Timeline_Test_Sink = 2
    }
}
