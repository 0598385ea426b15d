namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// How much a view may show of its model. The callers name the same levels under several
    /// names: each name stands for one level.
    /// </summary>
    public enum MvExpertLevel
    {
        Novice = 0,
        Beginner = Novice,
        Basic = Novice,
        BASIC = Novice,
        BasicUser = Novice,
        Elementary = Novice,
        eNoviceUser = Novice,
        NonUser = Novice,
        User = Novice,
        Normal = 1,
        Standard = Normal,
        Regular = Normal,
        Default = Normal,
        Intermediate = Normal,
        MvExpertLevel_Medium = Normal,
        eMediumlyExpert = Normal,
        Popular = Normal,
        ui = Normal,
        Inlay = Normal,
        DCES = Normal,
        Manual = Normal,
        Strict = Normal,
        Advanced = 2,
        Experienced = Advanced,
        ExpertBeginner = Advanced,
        Verbose = Advanced,
        Expert = 3,
        ExpertUser = Expert,
        ExpertView = Expert,
        Master = Expert,
        Professional = Expert,
        Admin = Expert
    }
}
