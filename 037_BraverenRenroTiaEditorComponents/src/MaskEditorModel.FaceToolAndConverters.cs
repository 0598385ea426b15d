/*
 * Handles face-tracking mask shapes and the value converters their editor bindings use. Face
 * contour keyframes are read from a static source whose GUID is stored as bytes in the shape's
 * path parameter. Clearing the contour at the playhead stores the edited data under a fresh GUID,
 * deletes the old entry, and raises ChangedFacePathGuidEvent so the shape can be pointed at the
 * new GUID. The face tool is reinitialised through the InitTool delegate. The converters turn mask
 * types into labels or visibility, and doubles into MTime and back.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;

using AppExtensions = Braveren.RenroTia.EditorComponents.MovieEditorComponents.Properties.Resources;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel :EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region MaskImportType
        public enum MaskImportType
        {
            Object,
            Shape,
        }
        #endregion

        #region Delegates
        public delegate void InitToolSelectorEventHandler();
        public delegate void AsynRemoveHandleHandler();
        public delegate void ShowMaskEventHandler(bool isShow);
        public delegate void RasterisationEventHandler();
        public delegate void RefreshShapeHandler();
        public delegate void UndoRedoRefreshShapeHandler();
        public delegate void DrawEndEventHandler();
        public delegate void DiscardEndEventHandler();
        public delegate void CancelEndEventHandler();
        public delegate void SyncDisplayKeyframeEventHandler(double shift, object p, double lockTime);
        public delegate void ChangedFacePathGuidHandler(Guid guid);
        #endregion

        public static readonly int PanelAssetType = 0;   // type of asset without selected shape
        public static readonly int PanelShapeSelectType = -1;   // type of asset with selected shape
        public static readonly int ImportShapeSelectType = -2;   // type of asset with import shape

        /// <summary>
        /// Reads the path parameter at time 0. It returns null when the shape is null or the bytes
        /// are null or empty, and in those cases id is left as the caller passed it. Building a
        /// Guid from a byte array needs exactly 16 bytes.
        /// </summary>
        public List<MontionFaceInfo> GetShapeFaceInfos(IOperatorProperty shape, ref Guid id)
        {
            if (shape == null)
                return null;
            var faceID = (shape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID).InterpolatedValue(0) as TypedParameterValue<byte[]>).Value;
            if (faceID == null || faceID.Length == 0)
            {
                return null;
            }
            id = new Guid(faceID);
            var shepHelper = PublicInterface.Get<IStaticSourceHelper>();
            var srcArray = shepHelper.GetStaticSource(id);
            var infos = GraphFaceHelper.ConvertArrayToMontionFaceInfos(srcArray);
            return infos;
        }

        /// <summary>
        /// Clear the contours in current position
        /// </summary>
        public void ClearFaceContours()
        {
            // With no listener the new GUID could never reach the shape, so nothing is changed.
            if (this.ChangedFacePathGuidEvent == null)
                return;

            var curShape = this.GetShapeProperty(GetCurAreaProperty(), GetCurShapeIndex());
            Guid id = Guid.Empty;
            var infos = GetShapeFaceInfos(curShape, ref id);
            if (infos == null)
                return;
            bool modified = false;
            foreach (var info in infos)
            {
                // Matches the keyframe whose time is within 0.001 of the clip-relative position.
                // For example, Position 12.5 with RecIn 10 gives 2.5, so a keyframe at 2.5004
                // matches. Because of the break, only the first match is cleared.
                if (Math.Abs(info.Time - (MTime)(this.Position - this.RecIn)) < 0.001)
                {
                    modified = true;
                    info.ContoursPoints = null;
                    break;
                }
            }
            if (modified)
            {
                // The list is converted back to an array, and FrameLength is passed along. The
                // edited data goes under a new GUID instead of overwriting the old entry. The old
                // entry is deleted before the new one is stored.
                var srcs = GraphFaceHelper.ConvertMontionFaceInfosToArray(infos, FrameLength);
                var newId = Guid.NewGuid();
                //Remove the data
                DeleteStaticSource(id);
                //Set the data to id
                SetStaticSource(newId, srcs);

                // Listeners receive newId so the shape's path parameter stops referring to the
                // deleted id.
                this.ChangedFacePathGuidEvent(newId);
            }
        }

        /// <summary>
        /// Refresh the control that associated with face shape
        /// </summary>
        public void RefreshFaceTool( bool isForceRefresh = false)
        {
            // Nothing happens without an InitTool handler.
            if (this.InitTool == null)
                return;
            bool isReplace = this.GetIsReplaceProperty();
            // The tool is reinitialised only while the Face tool is selected, and only if the
            // refresh is forced or the replace property is set.
            if ((isForceRefresh || isReplace) && this.ToolSelector == MaskShapeToolType.Face)            
                this.InitTool();
        }

        /// <summary>
        /// Determine if the movie can enable the mask detect face button
        /// </summary>
        public bool DetectFaceMaskEnable()
        {
            // Creates a tracking manager for a 720x480 frame with a stride of width * 4 = 2880
            // bytes. It passes a 1,382,400-byte buffer together with the current position, and
            // destroys the manager before returning the tracker's result.
            int width = 720;
            int height = 480;
            byte[] barr = new byte[width * height * 4];
            IntPtr ptr = GraphCalculate_FaceTrack_InitTrackingManager(width, height, width * 4);
            int length = 0;
            bool hasFace = GraphCalculate_FaceTrack_Tracking(ptr, barr, this.Position, ref length, null);
            GraphCalculate_FaceTrack_DestroyTrackingManager(ptr);
            return hasFace;
        }
    }


    [ValueConversion(typeof(Enum), typeof(string))]
    public class MaskTypeEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-enum input returns UnsetValue, so the binding falls back to its default
            // or fallback value.
            if (value == null || !typeof(Enum).IsAssignableFrom(value.GetType()))
            {
                return DependencyProperty.UnsetValue;
            }

            switch ((MaskType)value)
            {
                case MaskType.Mask:
                    return StringTranslator.GetString("MaskEditor.Shape");
                case MaskType.Panel:
                    return StringTranslator.GetString("MaskEditor.Panel");
                case MaskType.Obj:
                    return StringTranslator.GetString("MaskEditor.Object");
                // Any other MaskType, such as None, shows no label.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // The binding is one-way; converting back always throws.
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(double), typeof(MTime))]
    public class DoubleToMTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, otherwise the unboxing cast throws. ConvertBack
            // reads Seconds from the MTime.
            MTime time = new MTime((double)value);
            return time;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            double timeInDouble = ((MTime)value).Seconds;
            return timeInDouble;
        }
    }

    [ValueConversion(typeof(Enum), typeof(Visibility))]
    public class MaskTypeEnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !typeof(Enum).IsAssignableFrom(value.GetType()))
            {
                return DependencyProperty.UnsetValue;
            }            
            MaskType maskType = (MaskType)value;
            // Without a string parameter, the element is shown only when the mask type is None.
            if (parameter == null || !(parameter is string) )
            {
                if (maskType == MaskType.None)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }

            var converterParameter = parameter as string;
            // The "Reverse" parameter inverts the rule, so the element is hidden for None and
            // shown for every other type.
            if (converterParameter == "Reverse")
            {
                if (maskType == MaskType.None)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                // Any other string parameter always yields Visible.
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
