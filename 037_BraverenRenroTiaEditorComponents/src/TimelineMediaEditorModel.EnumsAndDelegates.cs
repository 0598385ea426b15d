/*
 * Declares the shared vocabulary for the timeline media editor: nested delegate types for
 * callbacks, static OperatorId values built from three GUIDs each, and enums for editing modes,
 * correction, color and panorama kinds, presets and scopes. Fields without an access modifier are
 * private to the class, while the public ones can be read from other types. Every enum gives
 * explicit integer values, so converting to or from int stays stable if members are reordered.
 * Most enums put a None or invalid member at zero, which is what default(T) yields.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Microsoft.Win32;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel, ISubEditorModel, ICommandSequenceHolder
    {

        #region public event  and delegate define

        /// <summary>
        /// The bool is passed through to the handler as isForceUpdateOne.
        /// </summary>
        public delegate void RefreshVectorColorHandler(bool isForceUpdateOne);

        public delegate void ShowVectorColorCanvasEventHandler(bool isShow);

        public delegate void InitVectorColorHandler();

        public delegate void ImportSnippingImageHandler(string fileName);

        public delegate void InitSnippingRectHandler();

        public delegate void ExitDrawingModeHandler();

        /// <summary>
        /// Unlike the other handlers here, this one returns a value, a WPF Rect, to the caller.
        /// </summary>
        public delegate Rect GetSnippingRectHandler();

        #endregion

        #region opid define

        /// <summary>
        /// Each OperatorId combines three GUIDs; several IDs below share their first GUID and
        /// differ in the other two.
        /// </summary>
        static OperatorId redEyeID = new OperatorId(new Guid("35E7CE00-4872-11d0-90C3-0000E8CE8250"), new Guid("4a011f30-3ab4-413a-8fcf-4d9f1d46c85b"), new Guid("4a011f30-3ab4-413a-8fcf-4d9f1d46c85b"));
        static OperatorId image2DID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("6103BF2A-3B70-4aa8-A13D-25FED93B1530"), new Guid("6103BF2A-3B70-4aa8-A13D-25FED93B1530"));
        public static OperatorId enhanceID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("CFE6A5A6-1761-47ca-A78D-D3ACF95B73F9"), new Guid("181C1E99-DFFD-4138-8322-8E4D77E062A4"));
        /// <summary>
        /// Built from the same three GUIDs as lensCorrectionID below.
        /// </summary>
        static OperatorId LesID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("79705E28-C80D-40AE-9A8B-1757A34710AC"), new Guid("67041C31-AE03-4B1A-A152-E250A5BAB347"));
        public static OperatorId ToneCurveID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("E09CE52D-21A1-4A22-80AF-19BD4A3E6539"), new Guid("71E276BE-0DBE-4D38-8661-A690535C2BED"));
        public static OperatorId HSLTuningID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("11589D16-8366-4784-88DD-A342CB72BD00"), new Guid("DC0010E6-53DB-4469-9245-69CBEC1A1ABE"));
        public static OperatorId ColorWheelID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("9EF95FD3-F3DD-4C6D-B2EE-CD945E4F5987"), new Guid("B56619F7-0091-4409-BA35-9FACFBB5CA7A"));
        /// <summary>
        /// This and the six audio-named IDs after it share both their first and third GUID and
        /// differ only in the second.
        /// </summary>
        static OperatorId channelMixerID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("863C4711-4C4A-4679-AC26-1444ED4807D3"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId equalizerID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("AE9D4C1F-7826-405e-A839-B0A0215C9BD8"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId compressorID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("AB2475E7-0E82-479e-ACE1-429B45D0DB0A"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId expanderID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("36E0FECC-3BB6-4bb7-B853-057B75756C8B"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId deEsserID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("7300E325-0E97-4cd2-A609-67B49933E520"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId denoiseID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("628662FD-AAF5-429c-8419-CF1070958FBA"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId pitchScalingID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("1C44246C-F55A-455C-892E-EFAC692E79A9"), new Guid("00000000-0000-0000-0000-000000000001"));
        static OperatorId stabilizeID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("776A7F08-937B-465e-8C98-2802047FDCD5"), new Guid("776A7F08-937B-465e-8C98-2802047FDCD5"));
        static OperatorId lensCorrectionID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("79705E28-C80D-40AE-9A8B-1757A34710AC"), new Guid("67041C31-AE03-4B1A-A152-E250A5BAB347"));
        /// <summary>
        /// Shares its second and third GUIDs with m_AudioAdjustmentsID; only the first GUID tells
        /// the two apart.
        /// </summary>
        static OperatorId m_AdjustmentsID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("7893BF2A-3B70-8AA4-A13D-75FED93B1530"), new Guid("7893BF2A-3B70-8AA4-A13D-75FED93B1530"));
        static OperatorId m_AudioAdjustmentsID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("7893BF2A-3B70-8AA4-A13D-75FED93B1530"), new Guid("7893BF2A-3B70-8AA4-A13D-75FED93B1530"));
        static OperatorId m_SeamlessTransitionID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("BF18F9E5-B62D-4C19-8665-FE73ACEDC38A"), new Guid("DE619E94-A7C5-46CC-B3DE-D165996B63BB"));
        static OperatorId rotateID = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));

        /// <summary>
        /// A public static field that is not readonly, starting at 20.
        /// </summary>
        public static double StraightenMaxAngle = 20;
        /// <summary>
        /// InsertAs360ID and the two ...ToEquirectangularID values share their third GUID, and the
        /// three ...ToStandardID values share another. The seven panorama IDs correspond by name to
        /// the PanoramaType members.
        /// </summary>
        public static OperatorId InsertAs360ID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("050D0C35-B9DB-40CD-97CA-7E14693A5109"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));
        public static OperatorId Convert360ToStandardID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("DE117428-A3E9-4BC8-A446-1DD8DB62B986"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));
        public static OperatorId SingleFisheyeToStandardID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("17B05C3A-82E5-4BC3-977C-250CF63B00AB"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));
        public static OperatorId DoubleFisheyeToStandardID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("9C932A64-D31A-4995-809A-A479964B2B6B"), new Guid("E03D2BC9-7917-4A85-BE5D-C3CEF5D0DA6C"));
        public static OperatorId SingleFisheyeToEquirectangularID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("A5C63242-8721-4C11-9C87-FF951E3420FE"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));
        public static OperatorId DoubleFisheyeToEquirectangularID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("9AFAFF53-C297-4314-8D7C-750F8CDF09F2"), new Guid("25DF2B66-E542-45CF-A600-9207213B9D84"));
        public static OperatorId EquirectangularToSphericalPanoramaID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("7C61A739-44F5-4B7A-847D-AD1C28B8818E"), new Guid("79562A76-688B-4E71-8068-02BFC0E3543E"));

        /// <summary>
        /// The values fall in three blocks, 0–3, 100–103 and 110–112; the gaps are intentional, so
        /// new members must not reuse these numbers.
        /// </summary>
        private enum PAZPropertyID
        {
            ID_ZOOM = 0,
            ID_POSITIONX = 1,
            ID_POSITIONY = 2,
            ID_ROTATION = 3,
            ID_SD_CROPLEFT = 100,
            ID_SD_CROPTOP = 101,
            ID_SD_CROPRIGHT = 102,
            ID_SD_CROPBOTTOM = 103,
            ID_FLICKERING = 110,
            ID_STATIC_PRESET_INDEX = 111,
            ID_ANIMATION_PRESET_INDEX = 112
        }

        /// <summary>
        /// The underscores are needed because C# identifiers cannot begin with a digit. Default is
        /// 0 and is what an uninitialized field holds.
        /// </summary>
        public enum PresetSize : int
        {
            Default = 0,
            _480P = 1,
            _720P = 2,
            _1080P = 3,
            _2K = 4,
            _4K = 5,
        }
        /// <summary>
        /// Private, with four scope kinds numbered from 0.
        /// </summary>
        private enum VideoScopeType : int
        {
            WaveForm = 0,
            VectorColor = 1,
            Histogram = 2,
            RGBParade = 3,
        }

        private enum VideoFormatType : int
        {
            STANDARD_ASPECT_RATIO = 0,
            WIDESCREEN_ASPECT_RATIO = 1, //16:9
            WIDESCREEN21_ASPECT_RATIO = 2,//21:9
            SQUARE_ASPECT_RATIO = 3,//1:1
        }

        /// <summary>
        /// Starts at Property = 0, so an unset value selects Property rather than a none state.
        /// </summary>
        public enum CurEditEffectType : int
        {
            Property = 0,
            Corrections = 1,
            Color = 2,
            Effect = 3,
            PanAndZoom = 4,
            TransitionIn = 5,
            TransitionOut = 6,
            TimeRemapping = 7,
            ChannelMixer = 8,
            Panorama = 9
        }

        /// <summary>
        /// Blank lines split the members into three numbered runs, 1–4, 5–11 and 12–16. None = 0 is
        /// the default.
        /// </summary>
        public enum CorrectionsType : int
        {
            None = 0,

            Enhance_Video = 1,
            Adjustments_Video = 2,
            Stabilize = 3,
            LensCorrection = 4,

            Equalize = 5,
            Adjustments_Audio = 6,
            Compressor = 7,
            Expander = 8,
            DeEsser = 9,
            NoiseReduction = 10,
            PitchScaling = 11,

            Crop = 12,
            Straighten = 13,
            RedEye = 14,
            Snipping = 15,
            Rotate = 16
        }

        /// <summary>
        /// BufferTypeInvalid is 0, so an uninitialized value reads as invalid rather than as a real
        /// mode.
        /// </summary>
        public enum BufferType : int
        {
            BufferTypeInvalid = 0,
            BufferTypeMode1 = 1,
            BufferTypeMode2 = 2,
            BufferTypeMode3 = 3
        }

        /// <summary>
        /// None = 0 is what an unset color type holds.
        /// </summary>
        public enum ColorType : int
        {
            None = 0,
            Basic_Video = 1,
            ToneCurve_Video = 2,
            HSLTuning = 3,
            ColorWheel = 4
        }

        /// <summary>
        /// Members 1–7 carry the same names as the seven panorama OperatorId fields above; None = 0
        /// is the unset value.
        /// </summary>
        public enum PanoramaType : int
        {
            None = 0,
            InsertAs360 = 1,
            Convert360ToStandard = 2,
            SingleFisheyeToStandard = 3,
            DoubleFisheyeToStandard = 4,
            SingleFisheyeToEquirectangular = 5,
            DoubleFisheyeToEquirectangular = 6,
            EquirectangularToSphericalPanorama = 7
        }

        #endregion

        #region delegate
        public delegate void DelegateEvent(RoutedEventArgs args);
        /// <summary>
        /// The array is passed by ref so the callee can replace the array itself, not just fill its
        /// elements; zoom, x, y and r are passed through as plain doubles.
        /// </summary>
        public delegate void CreateAction(ref OperatorInterpolationAction[] actions, double zoom, double x, double y, double r);
        #endregion
    }
}
