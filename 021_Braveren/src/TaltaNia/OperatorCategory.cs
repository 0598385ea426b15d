namespace Braveren.TaltaNia
{
    /// <summary>
    /// Category of an operator. Values are implicit and sequential, so inserting a member shifts
    /// every later value.
    /// </summary>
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
        SoundStageExtUi
    }
}
