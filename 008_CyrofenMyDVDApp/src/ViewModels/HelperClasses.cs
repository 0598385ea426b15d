/*
 * Shared enums and one struct for the view models: what can be inserted into a menu, editor tab
 * kinds, menu styles, progress UI states, error dialog buttons, trim settings for imported media,
 * content borders, fades and alignment targets.
 */
using Cyrofen.MyDVDApp.Models.DVDProject;
using DSBurner;
using MyDVDProjectDataMgr;
using System.Windows;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public enum InsertObject
    {
        None,
        Background,
        Music,
        Media,
        Content,
        HomeButton,
        BackButton,
        NextButton,
        PreviousButton,
        Text
    }

    public enum TabType
    {
        Basic,
        Background,
        Music,
        Content,
        Text,
        Media,
        Element,
        None
    }

    internal enum VCUSelectionType
    {
        VCST_DVD = 1
    }
    public enum UEMenuStyle
    {
        DVD16x9,
        DVD4x3,
        HD
    }
    public enum UIStateType
    {
        Normal,
        Progress,
        ErrorDuringProgress,
        ErrorAtStart,
        Complete,
        Cancel
    }
    public enum ErrorButtons
    {
        /// <summary>
        /// Numbering starts at 1, so zero is not a named value and RetryCancel, CancelOnly and
        /// OkOnly follow as 2, 3 and 4.
        /// </summary>
        OkCancel = 1,
        RetryCancel,
        CancelOnly,
        OkOnly
    }
    public struct TrimParameter
    {
        public string FilePath;
        /// <summary>
        /// The in and out points trim the media at FilePath, and ApplyType says whether they apply
        /// to one file or to all.
        /// </summary>
        public double TrimInPointTime;
        public double TrimOutPointTime;
        public bool CancleImport;
        public TrimApplyType ApplyType;
    }
    public enum TrimApplyType
    {
        ApplyToOne,
        ApplyToAll
    }
    public enum ConentBorder
    {
        None,
        Color,
        Preset,
        Custom
    }
    public enum FadeInOutType
    {
        None,
        Liner,
        Slow,
        Fast
    }
    //Description of alignment destinations
    public enum Alignment
    {
        /// <summary>
        /// None is zero, the default for an unset alignment.
        /// </summary>
        None = 0,

        AlignLeft,

        AlignRight,

        AlignTop,

        ALignBottom,

        AlignCentersHorizontally,

        AlignCentersVertically,

        CenterToPage,

        CenterToPageHorizontally,

        CenterToPageVertically
    }
}
