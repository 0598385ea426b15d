/*
 * Holds fixed identifiers for mask effects: one three-Guid OperatorId for the mask panel property,
 * a single mask Guid, and integer parameter slots grouped by mask kind. Nothing here computes
 * anything. Callers read these static fields and pass them on. The same integer can name different
 * parameters in different groups, so a value is only meaningful together with its group.
 */
using System;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.ElromexTools
{
    public static class EffectGuidParameterIDs
    {
        // MaskTrack
        public static OperatorId MaskPanelPropertyID = new OperatorId(new Guid("{de43a45f-212e-41fe-8ffb-0f0203d79579}"), new Guid("{1AA2AED0-17F4-460C-B1B8-E71DC489EC7D}"), new Guid("{DF47E550-B206-47AE-9DD3-4D515D98BFF6}"));

        /// <summary>
        /// This is a single Guid, unlike the three-Guid OperatorId values around it.
        /// </summary>
        public static Guid MaskGuid = new Guid("B892C3BF-AE80-4DA1-A624-1A5CFB415EEB");
        public static int MaskParameterID_Active = 0;
        public static int MaskParameterID_MaskOpacity = 2;
        public static int MaskParameterID_BackOpacity = 3;
        public static int MaskParameterID_Opacity = 4;
        public static int MaskParameterID_EdgeSoftness = 5;

        // XMask
        public static int MaskParameterID_PositionXID = 1;
        /// <summary>
        /// These reuse numbers from the block above: 2 to 5 also name MaskOpacity, BackOpacity,
        /// Opacity and EdgeSoftness.
        /// </summary>
        public static int MaskParameterID_PositionYID = 2;
        public static int MaskParameterID_SizeXID = 3;
        public static int MaskParameterID_SizeYID = 4;
        public static int MaskParameterID_RotateID = 5;
        public static int MaskParameterID_FeatherID = 6;

        //  MaskBrushEx多边形遮罩
        public static int MaskParameterID_BrushRadiusID = 7;
        public static int MaskParameterID_ToleranceID = 8;
        /// <summary>
        /// This run jumps from 8 to 10, so no ID 9 is defined.
        /// </summary>
        public static int MaskParameterID_PathID = 10;
        public static int MaskParameterID_HueID = 11;
        public static int MaskParameterID_HoleID = 12;
        public static int MaskParameterID_NameID = 13;
        public static int MaskParameterID_SizeID = 14;
        public static int MaskParameterID_ViewWidthID = 15;
        public static int MaskParameterID_ViewHeightID = 16;
        public static int MaskParameterID_CompleteID = 17;
        public static int MaskParameterID_IsInvertMaskEnableID = 18;

        // MaskTrack
        public static int MaskParameterID_IsMotionTrackEnableID = 1000;
        /// <summary>
        /// Tracking flags start at 1000, clear of the low numbers used by the shape groups.
        /// </summary>
        public static int MaskParameterID_IsSegmentationTrackEnableID = 1001;
        public static int MaskParameterID_IsTrackFinishedID = 1002;

        /// <summary>
        /// These sit at 1080 and 1081, leaving a gap after the 1000 to 1005 range.
        /// </summary>
        public static int MaskParameterID_ExtraTrackSourcePathID = 1080;
        public static int MaskParameterID_ModifySourcePath = 1081;


        public static int MaskFilterParameterID_FilterTypeID = 0;
        
        /// <summary>
        /// The values 5 to 7 repeat the RotateID, FeatherID and BrushRadiusID values.
        /// </summary>
        public static int MaskParameterID_ThresholdID = 5;
        public static int MaskParameterID_InvertID = 6;
        public static int MaskParameterID_AssetTypeID = 7;




        // MaskImageProperties
        public static int MaskParameterID_ImageProperty_PsitionXID = 1003;
        /// <summary>
        /// These continue the 1000 range directly after IsTrackFinishedID at 1002.
        /// </summary>
        public static int MaskParameterID_ImageProperty_PsitionYID = 1004;
        public static int MaskParameterID_ImageProperty_PsitionZID = 1005;

    }
}
