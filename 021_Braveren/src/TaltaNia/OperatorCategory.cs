/*
 * Classifies operators, from filters and transitions to titles and the smart and export kinds,
 * followed by the description categories. Only Unknown and NONE are set explicitly, so
 * SoundStageExtUi is 19 and EXTERNAL 35; adding a member midway renumbers every later one.
 */
namespace Braveren.TaltaNia
{
    public enum OperatorCategory : int
    {
        Unknown = 0,
        Filter,
        Transition,
        Title,
        DVDMenu,
        Montage,
        Transformer,
        TitleMotion,
        TitleLook,
        SmartMovie,
        SmartSlide,
        SmartDVD,
        File,
        SmartWebpage,
        Disc,
        Web,
        Device,
        SoundStage,
        MenuButton,
        SoundStageExtUi,

        // The categories of the operator descriptions (009 CXMLOperatorTypeDescription).
        BUILTIN_IMAGE,
        BUILTIN_COLOR,
        BUILTIN_GEOMETRIC,
        BUILTIN_TRANSITION,
        BUILTIN_TEXTANIMATION,
        BUILTIN_GENERATOR,
        BUILTIN_STILLSTORE,
        CUSTOM_IMAGE,
        CUSTOM_COLOR,
        CUSTOM_GEOMETRIC,
        CUSTOM_TRANSITION,
        CUSTOM_TEXTANIMATION,
        CUSTOM_GENERATOR,
        CUSTOM_STILLSTORE,
        COLOR_CORRECTION,
        EXTERNAL,
        /// <summary>
        /// An alias of Unknown, so both are 0 and converting 0 to text may give either name.
        /// </summary>
        NONE = Unknown
    }
}
