/*
 * Groups debug flags by program area in nested static classes, so code names a flag by its path,
 * such as DebugUser.Af.Default.Error. Each flag is built from two numbers. The first is shared by
 * all flags of one group, and the second tells the flags of a group apart. The fields are static
 * readonly, so each flag is made once, when its class is first used.
 */
namespace Braveren.AppFramework
{
    /// <summary>
    /// The named debug flags of the program's areas.
    /// </summary>
    public static class DebugUser
    {
        /// <summary>
        /// Perf flags use first number 100, the Af groups 200 to 204, and Dali 300.
        /// </summary>
        public static class Perf
        {
            /// <summary>Timings of the program's work.</summary>
            public static class Misc
            {
                public static readonly DebugFlag AppStart = new DebugFlag(100u, 0u);
                public static readonly DebugFlag OpenEditor = new DebugFlag(100u, 1u);
                public static readonly DebugFlag Commands = new DebugFlag(100u, 2u);
                public static readonly DebugFlag SmartTransformation = new DebugFlag(100u, 3u);
            }
        }

        public static class Af
        {
            public static class Default
            {
                public static readonly DebugFlag Error = new DebugFlag(200u, 0u);
                public static readonly DebugFlag Warning = new DebugFlag(200u, 1u);
            }

            public static class Extender
            {
                public static readonly DebugFlag Error = new DebugFlag(201u, 0u);
            }

            public static class Startup
            {
                /// <summary>
                /// The Startup, MaskEditor and TimelineModel flags use second number 10 rather than
                /// 0.
                /// </summary>
                public static readonly DebugFlag Method = new DebugFlag(202u, 10u);
            }

            public static class MaskEditor
            {
                public static readonly DebugFlag Message = new DebugFlag(203u, 10u);
            }

            public static class TimelineModel
            {
                public static readonly DebugFlag SmartInsertParam = new DebugFlag(204u, 10u);
            }
        }

        public static class Dali
        {
            public static class MultiCamera
            {
                public static readonly DebugFlag Error = new DebugFlag(300u, 0u);
            }
        }
    }
}
