using Braveren.LocalizationTools;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Braveren.RenroTia.ElromexTools
{
    public enum PixieReportType
    {
        Product,
        Feature,
        SKU,
        SerialNumber,
        UpgradeID,
        Registered,
        Trial,
        TrialPeriod,
        BetaPeriod
    }

    public enum PixieSKUCode
    {
        None,
        OEM,
        HD,
        Plus,
        Ultimate,
        Trial,
        Express,
        MXF,
        MXFPro,
        ISA,
        VCH,
        // Editions whose licence unlocks the effect editor's pan and zoom.
        PixieConform,
        EffectComposer,
        // Capture hardware editions: they fix the multi-camera editor's track count.
        Classic_4_Channel,
        Classic_2_Channel_HQ,
        // The edition that opens disc projects in the movie editor.
        kPixieSKUBlackDiamond,
        // The title edition, whose project settings offer a default mask duration.
        PixieSKUCode_Title
    }

    [Flags]
    public enum ViewDlgWindowButtons
    {
        Ok = 0x1,
        Cancel = 0x2,
        /// <summary>
        /// OkCancel combines both flags, so test a single button with HasFlag rather than equality.
        /// </summary>
        OkCancel = Ok | Cancel,
        /// <summary>
        /// The OK button continues: the same buttons as OkCancel.
        /// </summary>
        ContinueCancel = OkCancel
    }

    [Flags]
    public enum ViewDlgWindowDefaultButton
    {
        /// <summary>
        /// Values match the Ok and Cancel bits of ViewDlgWindowButtons, so a default can be checked
        /// against the offered buttons.
        /// </summary>
        Ok = 0x1,
        Cancel = 0x2,
        /// <summary>
        /// The first button offered, which is Ok.
        /// </summary>
        First = Ok
    }

    struct WindowInfo
    {
        /// <summary>
        /// Zero means no window handle.
        /// </summary>
        public IntPtr hWnd;
        public string szWindowName;
        public string szClassName;
    }
}
