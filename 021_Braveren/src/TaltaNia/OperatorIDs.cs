// The native engine is a stand-in (stubs/vfcore): these ids only need to be distinct and stable.
using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Ids of the engine's own operators and of their parameters, as the editors and commands name them.
    /// </summary>
    public static class OperatorIDs
    {
        /// <summary>
        /// The engine part shared by every operator id. Its text equals the Guid that Operator(0)
        /// would build, which is why operator numbering starts at 1.
        /// </summary>
        private static readonly Guid EngineGuid = new Guid("5A1E0000-0000-4000-8000-000000000000");

        /// <summary>
        /// Adds number to the first field of the base Guid and keeps every other field as in
        /// EngineGuid, so Operator(3) gives 5a1e0003-0000-4000-8000-000000000000. The same Guid is
        /// passed as both the second and the third OperatorId argument.
        /// </summary>
        private static OperatorId Operator(int number)
        {
            // 0x5A1E0000 plus the small numbers used here stays well inside the int range, so the
            // first field cannot overflow.
            Guid id = new Guid(0x5A1E0000 + number, 0, 0x4000, 0x80, 0, 0, 0, 0, 0, 0, 0);
            return new OperatorId(EngineGuid, id, id);
        }

        // Operators
        public static readonly OperatorId MaskOperatorID = Operator(1);
        public static readonly OperatorId Mask3DPropertyOperatorID = Operator(2);
        public static readonly OperatorId MaskShapeGroupID = Operator(3);
        public static readonly OperatorId MaskShapeOperatorID_Brush = Operator(4);
        public static readonly OperatorId MaskShapeOperatorID_Circle = Operator(5);
        public static readonly OperatorId MaskShapeOperatorID_Dropper = Operator(6);
        public static readonly OperatorId MaskShapeOperatorID_Face = Operator(7);
        public static readonly OperatorId MaskShapeOperatorID_Freehand = Operator(8);
        public static readonly OperatorId MaskShapeOperatorID_Gradient = Operator(9);
        public static readonly OperatorId MaskShapeOperatorID_Import = Operator(10);
        public static readonly OperatorId MaskShapeOperatorID_MultiPolygon = Operator(11);
        public static readonly OperatorId MaskShapeOperatorID_ObejectMask = Operator(12);
        public static readonly OperatorId MaskShapeOperatorID_Rectangle = Operator(13);
        public static readonly OperatorId MaskShapeOperatorID_Text = Operator(14);
        public static readonly OperatorId MaskShapeOperatorID_Vector = Operator(15);
        public static readonly OperatorId PitchScalingOperatorID = Operator(16);
        public static readonly OperatorId TitlerColorID = Operator(17);
        public static readonly OperatorId TitlerMotionID = Operator(18);
        public static readonly OperatorId TitlerMotion3DID = Operator(19);
        public static readonly OperatorId TitlerOpacityID = Operator(20);
        public static readonly OperatorId TitlerSpacingID = Operator(21);

        // Mask effect parameters
        public const int MaskParameterID_Shapes = 100;
        public const int MaskParameterID_Active = 101;
        public const int MaskParameterID_Complete = 102;
        public const int MaskParameterID_DiscardArrayID = 103;
        public const int MaskParameterID_LinkAssetModeIndex = 104;
        public const int MaskParameterID_MotionTrackAlgorithm = 105;
        public const int MaskParameterID_MotionTrackSensitivity = 106;
        public const int MaskParameterID_3DProperty = 107;
        /// <summary>
        /// These two group ids continue the mask block at 108 and 109, so the next free mask id is
        /// 110.
        /// </summary>
        public const int MaskGroupID_Shapes = 108;
        public const int MaskShapeGroupID_Shapes = 109;

        // Parameters common to every mask shape
        public const int MaskGraphCommonID_Type = 200;
        public const int MaskGraphCommonID_GraphType = 201;
        public const int MaskGraphCommonID_Name = 202;
        public const int MaskGraphCommonID_Path = 203;
        public const int MaskGraphCommonID_PositionX = 204;
        public const int MaskGraphCommonID_PositionY = 205;
        public const int MaskGraphCommonID_SizeX = 206;
        public const int MaskGraphCommonID_SizeY = 207;
        public const int MaskGraphCommonID_Rotate = 208;
        public const int MaskGraphCommonID_MixType = 209;
        public const int MaskGraphCommonID_IsDisplayEffect = 210;
        public const int MaskGraphCommonID_IsDrawRectOnPoint = 211;
        public const int MaskGraphCommonID_IsInAutoAdvanceMode = 212;
        public const int MaskGraphCommonID_IsInModifyMode = 213;
        public const int MaskGraphCommonID_IsInReplaceMode = 214;
        public const int MaskGraphCommonID_IsMotionTrackEnable = 215;
        public const int MaskGraphCommonID_IsSmartBrush = 216;
        public const int MaskGraphCommonID_EraserPath = 217;
        public const int MaskGraphCommonID_DropperGroupX = 218;
        public const int MaskGraphCommonID_DropperGroupY = 219;
        public const int MaskGraphCommonID_ImageGroupX = 220;
        public const int MaskGraphCommonID_ImageGroupY = 221;
        public const int MaskGraphCommonID_ObjectMaskType = 222;
        public const int MaskGraphCommonID_ObjectMaskStyle = 223;
        public const int MaskGraphCommonID_ObjectMaskSize = 224;
        public const int MaskGraphCommonID_ObjectMaskOpacity = 225;
        public const int MaskGraphCommonID_ObjectMaskBlur = 226;
        /// <summary>
        /// Fill and border colours take three ids each in R, G, B order: 227–229 and 230–232.
        /// </summary>
        public const int MaskGraphCommonID_ObjectMaskFillR = 227;
        public const int MaskGraphCommonID_ObjectMaskFillG = 228;
        public const int MaskGraphCommonID_ObjectMaskFillB = 229;
        public const int MaskGraphCommonID_ObjectMaskBorderR = 230;
        public const int MaskGraphCommonID_ObjectMaskBorderG = 231;
        public const int MaskGraphCommonID_ObjectMaskBorderB = 232;
        public const int MaskGraphCommonID_ObjectMaskBorderWidth = 233;
        public const int MaskGraphCommonID_ObjectMaskBorderSoftness = 234;

        // Mask shape kinds (values of MaskGraphCommonID_Type)
        public const int MaskGraphTypeID_Face = 300;

        // The mask's 3D property
        public const int Mask3DParameterID_X = 400;
        public const int Mask3DParameterID_Y = 401;
        public const int Mask3DParameterID_Z = 402;
        public const int Mask3DParameterID_PositionX = 403;
        public const int Mask3DParameterID_PositionY = 404;
        public const int Mask3DParameterID_SizeX = 405;
        /// <summary>
        /// Spelled with a lower-case s, unlike its neighbours; callers must use this exact name.
        /// </summary>
        public const int Mask3DParameterID_sizeY = 406;
        public const int Mask3DParameterID_Rotate = 407;
        public const int Mask3DParameterID_RotateX = 408;
        public const int Mask3DParameterID_RotateY = 409;
        public const int Mask3DParameterID_RotateZ = 410;
        public const int Mask3DParameterID_PivotType = 411;
        public const int Mask3DParameterID_PivotX = 412;
        public const int Mask3DParameterID_PivotY = 413;
        public const int Mask3DParameterID_PivotZ = 414;
        public const int Mask3DParameterID_PositionButton = 415;
        public const int Mask3DParameterID_OrientationButton = 416;
        public const int Mask3DParameterID_ShapePositionX = 417;
        public const int Mask3DParameterID_ShapePositionY = 418;
        public const int Mask3DParameterID_ShapeSizeX = 419;
        public const int Mask3DParameterID_ShapeSizeY = 420;
        public const int Mask3DParameterID_ShapeRotate = 421;

        // Track layer property
        public const int PropertyID_PositionX = 500;
        public const int PropertyID_PositionY = 501;
        public const int PropertyID_PositionZ = 502;
        public const int PropertyID_SizeX = 503;
        public const int PropertyID_SizeY = 504;
        public const int PropertyID_Rotate = 505;
        public const int PropertyID_PivotX = 506;
        public const int PropertyID_PivotY = 507;
        public const int PropertyID_PivotZ = 508;
        public const int PropertyID_PivotTrackLayer = 509;
        public const int PropertyID_PositionLink = 510;
        public const int PropertyID_SizeLink = 511;
        public const int PropertyID_RotateLink = 512;
        public const int PropertyID_TDLink = 513;

        // 2D image operator
        public const int Image2D_Left = 600;
        public const int Image2D_Top = 601;
        public const int Image2D_Right = 602;
        public const int Image2D_Bottom = 603;
        public const int Image2D_RotationZ = 604;

        // Colour correction
        public const int ColorID_Clarity = 700;
        public const int ColorID_Haze = 701;
        public const int ColorID_HSLTab = 702;

        // Pitch scaling
        public const int PitchScalingParameterID_Pitch = 800;
        public const int PitchScalingParameterID_Scale = 801;

        // Parameter names of the titler's look
        public const string TitleLookFillParamName_Color = "Color";
    }
}
