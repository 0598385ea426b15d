/*
 * Builds and refreshes the editor's property tree for one operator, driven by the attribute
 * strings of its editor description. DoInitGroup walks the group tree recursively and hands nested
 * groups, controls and tool sets to DoInitGroup, DoInitControl and DoInitTools. Along the way it
 * creates bags and value properties and fills caller-owned collections: the flat BagProps list,
 * Bag2FX (property ID to parameter IDs), FX2Bag (parameter ID to parent bag), SubBags (group
 * description to bag) and the tool lists. SetGroupValues later walks the same tree in the same
 * order, using a running propcount index into BagProp to push current values, visibility, enabled
 * state and keyframe state into those properties. The two walks must stay in step, or values land
 * on the wrong properties. Small helpers parse attributes for bounds, granularity, converters,
 * enum values, font IDs, alpha and colours.
 */
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Media;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Has only static methods and no fields. Every collection it fills is owned by the caller and
    /// passed in by ref or through IOperatorPropertyData.
    /// </summary>
    public class OperatorPropertyBagHelper
    {
        /// <summary>
        /// Narrows a parameter's hard range [dmin, dmax] with optional soft limits from the
        /// control's attributes, parsed with the invariant culture. A soft minimum replaces dmin
        /// when it parses to a larger value, and a soft maximum replaces dmax when it parses to a
        /// smaller one. For example, a range of 0..100 with SoftMin "10" and SoftMax "200" becomes
        /// 10..100. Any exception while reading the attributes is swallowed, and the bounds keep
        /// whatever values they had at that moment.
        /// </summary>
        private static void GetSoftBounds(IOperatorEditorControlDescription control,
            ref double dmin,
            ref double dmax)
        {
            try
            {
                string ctrlMin = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_SoftMin);
                // An empty attribute means there is no soft minimum, so the hard minimum from the
                // operator stays.
                if (ctrlMin.Length > 0)
                {
                    double min = dmin;
                    if (!double.TryParse(ctrlMin, NumberStyles.Number, CultureInfo.InvariantCulture, out min) ||
                        min > dmin)
                    {
                        dmin = min;
                    }
                }

                string ctrlMax = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_SoftMax);
                // The soft maximum is handled on its own, so a control may set only one of the two
                // limits.
                if (ctrlMax.Length > 0)
                {
                    double max = dmax;
                    if (!double.TryParse(ctrlMax, NumberStyles.Number, CultureInfo.InvariantCulture, out max) ||
                        max < dmax)
                    {
                        dmax = max;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the control's own granularity attribute when it is present and parses as an
        /// invariant-culture number; otherwise returns the parameter's granularity. A null control
        /// also falls back. For example, "0.5" yields 0.5 whatever the parameter reports, while
        /// "abc" or a missing attribute yields dParamGranularity unchanged.
        /// </summary>
        private static double GetControlGranularity(IOperatorEditorControlDescription control,
            double dParamGranularity)
        {
            if (control == null)
                return dParamGranularity;

            string strGranularity = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_Granularity);
            if (string.IsNullOrEmpty(strGranularity))
                return dParamGranularity;

            double dAttrGranularity;
            if (double.TryParse(strGranularity, NumberStyles.Number, CultureInfo.InvariantCulture, out dAttrGranularity))
                return dAttrGranularity;
            else
                return dParamGranularity;
        }

        /// <summary>
        /// Picks value converters for a double property from the Mapping attribute, compared in
        /// lower case, so "Linear" and "linear" are the same. The control converter changes how the
        /// control position relates to the value, and the text converter changes how the value is
        /// displayed. Each converter is assigned only when its Valid() check passes. A missing or
        /// unknown mapping name leaves the property untouched. It must run after MinRange and
        /// MaxRange are set, because the linear mapping copies them.
        /// </summary>
        private static void AddDoubleValueConverters(ValuePropertyDouble res, IOperatorEditorControlDescription control)
        {
            if (res == null || control == null)
                return;
            
            string mapping = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_Mapping);
            string mapparam = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_MapParam);
            if (string.IsNullOrEmpty(mapping))
            {
                return;
            }
            
            // Linear mapping needs MapParam as "min;max". For example, "0;100" gives MapMin 0 and
            // MapMax 100, while RealMin and RealMax come from the property's own range. Parts
            // after the second are ignored, and an unparsable first or second part abandons the
            // mapping.
            if (mapping.ToLower() == "linear")
            {
                if (string.IsNullOrEmpty(mapparam))
                {
                    return;
                }
                string[] parts = mapparam.Split(new char[] { ';' });
                
                if (parts.Length < 2)
                {
                    return;
                }
                double lMin = 0;
                double lMax = 0;
                if (!double.TryParse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out lMin) ||
                    !double.TryParse(parts[1], NumberStyles.Number, CultureInfo.InvariantCulture, out lMax))
                {
                    return;
                }
                LinearValueConverterParam param = new LinearValueConverterParam();
                param.MapMin = lMin;
                param.MapMax = lMax;
                param.RealMin = res.MinRange;
                param.RealMax = res.MaxRange;
                if (param.Valid())
                {
                    res.ControlConverterParam = param;
                }
            }
            else if (mapping.ToLower() == "logarithmic")
            {
                // Logarithmic mapping reads only the first MapParam part, as the center. For
                // example, "0.5" gives Center 0.5, and any further parts are not looked at.
                if (string.IsNullOrEmpty(mapparam)) return;
                string[] parts = mapparam.Split(new char[]{';'});
                if (parts.Length < 1) return;
                double center = 0;
                if (!double.TryParse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out center))
                    return;
                LogarithmicValueConverterParam param = new LogarithmicValueConverterParam();
                param.Center = center;
                if (param.Valid())
                {
                    res.ControlConverterParam = param;
                }
            }
            else if (mapping.ToLower() == "volume")
            {
                // Volume mapping takes no parameters and sets both converters: one for the control
                // position, and a dB converter for the displayed text.
                VolumeValueConverterParam param = new VolumeValueConverterParam();
                if (param.Valid())
                {
                    res.ControlConverterParam = param;
                    res.TextConverterParam = new dBValueConverterParam();
                }
            }
            else if (mapping.ToLower() == "bitrate")
            {
                // Bitrate only changes the displayed text; the relation between control position
                // and value stays at its default.
                BitrateValueConverterParam param = new BitrateValueConverterParam();
                if (param.Valid())
                {
                    res.TextConverterParam = param;
                }                  
            }
            else if (mapping.ToLower() == "milli")
            {
                // Together with the milli text converter, the granularity is multiplied by 1000,
                // so a step of 0.001 becomes 1.
                MilliValueConverterParam param = new MilliValueConverterParam();
                if (param.Valid())
                {
                    res.TextConverterParam = param;
                    double gran = res.Granularity;
                    gran *= 1000;
                    res.Granularity = gran;
                }  
            }
        }

        /// <summary>
        /// Integer properties support only the bitrate text converter; every other mapping name is
        /// ignored for them, even when double properties accept it.
        /// </summary>
        private static void AddIntValueConverters(ValuePropertyInt res, IOperatorEditorControlDescription control) 
        {
            if (res == null || control == null) return;
            string mapping = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_Mapping);
            string mapparam = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_MapParam);
            if (string.IsNullOrEmpty(mapping)) return;
            if (mapping.ToLower() == "bitrate")
            {
                BitrateValueConverterParam param = new BitrateValueConverterParam();
                if (param.Valid())
                {
                    res.TextConverterParam = param;
                }
            }
        }

        /// <summary>
        /// Builds a double or an integer property for one parameter of the control, chosen by the
        /// parameter's value type. It reads range, current value and granularity from the operator,
        /// optionally tightens the range with soft bounds, and overrides granularity from
        /// attributes. It then attaches converters, adds background gradient colours for integer
        /// properties, and sets the unit. When numeric info is unavailable, a Distribute parameter
        /// still gets a double property; every other such case returns null, and callers must
        /// handle that.
        /// </summary>
        public static ValuePropertyBase CreateNumericProperty(IOperatorProperty iEP,
            IOperatorEditorControlDescription control,
            string ctrlUID,
            int iParamIdx,
            bool bSoftBounds,
            string hint)
        {
            // An empty CustomizedType becomes null, so the property gets no customised control
            // type rather than an empty one.
            string CustomType = control.GetAttribute("CustomizedType");
            CustomType = CustomType == string.Empty ? null : CustomType;

            string customTooltip = control.GetAttribute("CustomizedTooltip");
            string hintStr = "";

            // The tooltip text is chosen in this order: the CustomizedTooltip attribute, then the
            // control description, then a translated default string. The hint argument is passed
            // to the constructor separately and is not affected by this choice.
            if (!string.IsNullOrEmpty(customTooltip))
                hintStr = customTooltip;
            else if (!string.IsNullOrEmpty(control.description))
                hintStr = control.description;
            else
                hintStr = StringTranslator.GetString("SkinPackageElromex_Skin02_MediaEditorTextBlock_Style_DoubleClickTooltipText");

            double dmin, dmax, dVal, dGran;
            if (iEP.GetNumericParameterInfo(control.ParameterIDs[iParamIdx], out dmin, out dmax, out dVal, out dGran))
            {
                ValuePropertyBase res = null;

                if (bSoftBounds)
                    GetSoftBounds(control, ref dmin, ref dmax); // Check for external min/max limits

                // Granularity is resolved after soft bounds and before the property is built, so a
                // valid attribute value always wins over the parameter's own granularity.
                dGran = GetControlGranularity(control, dGran);

                IParameter par = iEP.GetParameter(control.ParameterIDs[iParamIdx]);
                
                // Every value type other than Double takes the integer branch. There, min, max and
                // value are truncated by the casts (2.9 becomes 2), and the granularity is not
                // passed on.
                if (par.ValueType == ParameterType.Double)
                {
                    res = new ValuePropertyDouble(ctrlUID, control.name, hint, dmin, dmax, dVal, dGran, /*IsSoftware*/ true, /*Enabled*/ true, /*Changing*/ false, CustomType, null, hintStr);
                    AddDoubleValueConverters(res as ValuePropertyDouble, control);
                }
                else
                {
                    res = new ValuePropertyInt(ctrlUID, control.name, hint, (int)dmin, (int)dmax, (int)dVal,  /*IsSoftware*/true, /*Enabled*/ true, /*Changing*/false, CustomType, null, hintStr);
                    AddIntValueConverters(res as ValuePropertyInt, control);
                    // Integer properties may carry background gradient colours as "R;G;B" strings,
                    // for example "255;128;0". Start and end must both be present; the center
                    // colour is optional.
                    string startColorStr = control.GetAttribute("StartBgColor");
                    string centerColorStr = control.GetAttribute("CenterBgColor");
                    string endColorStr = control.GetAttribute("EndBgColor");
                    bool IsHaveCenter = !string.IsNullOrEmpty(centerColorStr);
                    if (!string.IsNullOrEmpty(startColorStr) && !string.IsNullOrEmpty(endColorStr) )
                    {
                        string[] arrayStartColor = startColorStr.Split(new char[] { ';' });
                        string[] arrayEndColor = endColorStr.Split(new char[] { ';' });
                        string[] arrayCenterColor = null;
                        if(IsHaveCenter)
                            arrayCenterColor = centerColorStr.Split(new char[] { ';' });
                        // Both start and end need exactly three parts, or no colours are set. The
                        // center is applied only when it also has exactly three parts. Each part
                        // must be a whole number from 0 to 255: byte.Parse throws on anything
                        // else, and nothing in this method catches it.
                        if (arrayStartColor.Length == 3 && arrayEndColor.Length == 3)
                        {
                            IsHaveCenter = (arrayCenterColor != null && arrayCenterColor.Length == 3);
                            byte startColorR = byte.Parse(arrayStartColor[0]);
                            byte startColorG = byte.Parse(arrayStartColor[1]);
                            byte startColorB = byte.Parse(arrayStartColor[2]);
                            byte endColorR = byte.Parse(arrayEndColor[0]);
                            byte endColorG = byte.Parse(arrayEndColor[1]);
                            byte endColorB = byte.Parse(arrayEndColor[2]);
                            (res as ValuePropertyInt).BgStartColor = System.Windows.Media.Color.FromRgb(startColorR, startColorG, startColorB);
                            (res as ValuePropertyInt).BgEndColor = System.Windows.Media.Color.FromRgb(endColorR, endColorG, endColorB);
                            if (IsHaveCenter)
                            {
                                byte centerColorR = byte.Parse(arrayCenterColor[0]);
                                byte centerColorG = byte.Parse(arrayCenterColor[1]);
                                byte centerColorB = byte.Parse(arrayCenterColor[2]);
                                (res as ValuePropertyInt).BgCenterColor = System.Windows.Media.Color.FromRgb(centerColorR, centerColorG, centerColorB);
                            }
                        }
                    }
                }                               
                
                // The unit is applied to either kind of property once it is built; an empty
                // attribute keeps the constructor's default.
                string unit = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_DoubleControl_Unit);
                if (res != null && !string.IsNullOrEmpty(unit))
                {
                    res.Unit = unit;
                }             
                return res;
            }

            // Reached only when GetNumericParameterInfo failed. A Distribute parameter then gets a
            // double property with range 0 to 1, value 0 and granularity 1, and SetControlValues
            // later keeps writing 0 into it.
            IParameter par_distribute = iEP.GetParameter(control.ParameterIDs[iParamIdx]);
            if (par_distribute != null && par_distribute.ValueType == ParameterType.Distribute)
            {
                return new ValuePropertyDouble(ctrlUID, control.name, hint, 0, 1, 0, 1,  /*IsSoftware*/true, /*Enabled*/ true, /*Changing*/false, CustomType, null, hintStr);
            }          
            return null;
        }

        /// <summary>
        /// Parses the EnumValues attribute, a ';'-separated list of integers in XML number format,
        /// into the value mapping used by enum lists. For example, "0;2;5" gives [0, 2, 5]. Entries
        /// that XmlConvert rejects are skipped, so "0;x;5" gives [0, 5]. Returns null for a null
        /// control, an empty attribute, or when no entry parsed.
        /// </summary>
        private static int[] GetEnumValues(IOperatorEditorControlDescription control)
        {
            if (control == null)
                return null;

            string strEnumVals = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumValues);
            if (string.IsNullOrEmpty(strEnumVals))
                return null;

            string[] strVals = strEnumVals.Split(new char[] {';'});
            List<int> values = new List<int>();
            foreach (string strVal in strVals)
            {
                try
                {
                    values.Add(XmlConvert.ToInt32(strVal));
                }
                catch (Exception)
                {
                    // Should not happen, the values are written by Application
                }
            }
            if (values.Count > 0)
                return values.ToArray();
            return null;
        }

        /// <summary>
        /// Turns the FontIDs attribute into the parameter IDs and edit mask of a text-and-font
        /// property. FontIDs must hold at least six integers in a fixed order (family, size,
        /// underline, italic, alignment, bold), with -1 for each attribute the control doesn't
        /// edit. The returned list drops the -1 entries and may gain three colour IDs and one alpha
        /// ID, in exactly the order SetTextAndFont reads them back. Returns false when an entry
        /// fails to parse, fewer than six are given, or all six are -1.
        /// </summary>
        private static bool InitValuePropertyTextAndFontValue(string FontIDs,
            IOperatorEditorControlDescription control,
            IOperatorProperty iEP,
            out List<int> IDs,
            out BraverenFontAttributeEditMask mask,
            out string colorspacehint)
        {
            IDs = new List<int>();
            mask = BraverenFontAttributeEditMask.BraverenFontAttributeEditInvalid;
            colorspacehint = "";
            string[] arrayIDs = FontIDs.Split(new char[] { ';' });

            if (arrayIDs.Length == 0)
                return false;

            foreach (string ID in arrayIDs)
            {
                int i = 0;
                // A single unparsable entry rejects the whole attribute. This includes the empty
                // entry left by a trailing ';'.
                if (!Int32.TryParse(ID, NumberStyles.Number, CultureInfo.InvariantCulture, out i))
                {
                    return false;
                }
                IDs.Add(i);
            }
            
            // Only the first six entries map to mask bits; an entry beyond the sixth gets no bit.
            if (IDs.Count < 6)
                return false;

            // accept if at least one font relevant parameter was enabled
            if (IDs[0] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeFamilyName; ;
            if (IDs[1] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeFontSize; ;
            if (IDs[2] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeFlagsUnderline;
            if (IDs[3] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeFlagsItalic;
            if (IDs[4] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeTextAlign;
            if (IDs[5] != -1) mask |= BraverenFontAttributeEditMask.BraverenFontAttributeFlagsBold;
            if (mask == BraverenFontAttributeEditMask.BraverenFontAttributeEditInvalid)
                return false;

            // remove invalid ones
            for (int i = IDs.Count - 1; i >= 0; i--)
            {
                // Removal runs from the end so that earlier indices stay valid. For example,
                // "10;11;-1;12;-1;13" leaves [10, 11, 12, 13] with the family, size, italic and
                // bold bits set. After the text parameter, that is the order SetTextAndFont
                // consumes.
                if (IDs[i] == -1)
                {
                    IDs.RemoveAt(i);
                }
            }
            // Ink colour is optional and needs exactly three integer IDs. A partial or malformed
            // list adds nothing, and the method still returns true.
            string strColor = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_StringControl_ColorIDs);
            if (!string.IsNullOrEmpty(strColor))
            {
                arrayIDs = strColor.Split(new char[] { ';' });
                if (arrayIDs.Length == 3)
                {
                    List<int> colorIDs = new List<int>();
                    for (int i = 0; i < 3; i++)
                    {
                        int colorID = -1;
                        if (Int32.TryParse(arrayIDs[i], out colorID))
                        {
                            colorIDs.Add(colorID);
                        }
                    }
                    if (colorIDs.Count == 3)
                    {
                        mask |= BraverenFontAttributeEditMask.BraverenFontAttributeInkColor;
                        IDs.AddRange(colorIDs);
                        double alpha = 0;
                        // Only the returned ID is used here: a valid alpha parameter adds the
                        // InkAlpha bit, and its ID goes after the three colour IDs.
                        int alphaID = GetAlphaID(control, iEP, ref alpha);
                        if (alphaID != -1)
                        {
                            mask |= BraverenFontAttributeEditMask.BraverenFontAttributeInkAlpha;
                            IDs.Add(alphaID);
                        }
                        // The colour-space hint is set only together with ink colour. Through
                        // ParamsToColor, it decides whether channel values are scaled up from
                        // 0..1.
                        colorspacehint = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_ColorControl_ColorSpace);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the parameter ID named by the control's AlphaID attribute, or -1 when the
        /// attribute is missing, is not an integer, or the operator has no numeric info for that
        /// ID. Whenever the lookup runs, the operator writes AlphaValue through its out argument. A
        /// caller that passes 255 as a default therefore gets the parameter's current value
        /// instead.
        /// </summary>
        public static int GetAlphaID(IOperatorEditorControlDescription control, IOperatorProperty iEP, ref double AlphaValue)
        {
            int AlphaID = -1;
            string strAlpha = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_ColorControl_AlphaID);
            if (!string.IsNullOrEmpty(strAlpha))
            {
                try
                {
                    if (Int32.TryParse(strAlpha, NumberStyles.Number, CultureInfo.InvariantCulture, out AlphaID))
                    {
                        double dmin, dmax, dgran;
                        // A failed lookup must reset AlphaID to -1, because TryParse has already
                        // stored the parsed number in it.
                        if (!iEP.GetNumericParameterInfo(AlphaID, out dmin, out dmax, out AlphaValue, out dgran))
                            AlphaID = -1;
                    }
                    else
                        AlphaID = -1;
                }
                catch (Exception)
                {
                    // Should not happen, the value is written by Application
                }
            }
            return AlphaID;
        }

        /// <summary>
        /// Builds a System.Drawing colour from channel values. With colour space "img" (in any
        /// case), all four inputs are treated as 0..1 and multiplied by 255 first; otherwise they
        /// are taken as 0..255. Without an alpha parameter, alpha is forced to 255. Each value is
        /// then truncated to int and clamped. For example, "img" with r 0.5 gives 127, and a
        /// non-img r of 300 gives 255.
        /// </summary>
        public static System.Drawing.Color ParamsToColor(string colorspace, bool bHasAlpha, double alpha, double r, double g, double b)
        {
            if (!string.IsNullOrEmpty(colorspace) && colorspace.ToLower() == "img")
            {
                alpha *= 255;
                r *= 255;
                g *= 255;
                b *= 255;
            }
            if (!bHasAlpha)
            {
                // Alpha is forced after the scaling, so a colour without an alpha parameter is
                // fully opaque even when the alpha argument was 0.
                alpha = 255;
            }
            return System.Drawing.Color.FromArgb(
                ClampToByte((int)alpha),
                ClampToByte((int)r),
                ClampToByte((int)g),
                ClampToByte((int)b));
        }

        /// <summary>
        /// Clamps to 0..255 so that Color.FromArgb, which rejects components outside that range,
        /// always gets a valid value. For example, -5 gives 0 and 256 gives 255.
        /// </summary>
        private static int ClampToByte(int n)
        {
            return Math.Min(255, Math.Max(0, n));
        }

        /// <summary>
        /// Builds a bag for a tools element that is always expanded and cannot be collapsed. It
        /// adds one trigger per tool description in the element, then creates the bag's locks and
        /// adds it to the parent bag. Elements of other kinds inside the tools element are skipped.
        /// A tool that returns false stops the loop at once, and the bag is then not added.
        /// </summary>
        public static bool DoInitTools(IOperatorEditorToolsDescription Tools,
            ValuePropertyBag parentbag,
            ref int iControlIdx,
            bool ExtendedParameters,
            int controlCount,
            ValuePropertyBase.ChangeEventHandler OnActivateTool,
            ref List<ToolPropertyTrigger> BagTools,
            ref Dictionary<ToolPropertyTrigger, ValuePropertyBag> Tool2Bag)
        {
            // When this debug-level check reports inactive, no tools bag is built, and true is
            // returned so the caller carries on with the next element.
            if (!ResDebug.Is_wPrintf_User_Level_Active(168u, 0u))
                return true;

            ValuePropertyBag res = new ValuePropertyBag(Tools.name);
            res.IsExpanded = true;
            res.CanCollapse = false;
            IList<IOperatorEditorElement> elements = Tools.Elements;
            foreach (IOperatorEditorElement element in elements)
            {
                bool bRes = true;
                if (element is IOperatorEditorToolDescription)
                {
                    bRes = DoInitTool(element as IOperatorEditorToolDescription, res, parentbag, ref iControlIdx, ExtendedParameters, controlCount,
                        OnActivateTool, ref BagTools, ref Tool2Bag);
                }
                
                if (!bRes)
                    return false;
            }
            res.CreateLocks();
            parentbag.AddProperty(res);
            return true;
        }
        
        /// <summary>
        /// Creates one trigger property for a tool. It records the trigger in BagTools, maps it in
        /// Tool2Bag to masterParentGroup (the bag that contains the tools bag), and adds it to the
        /// tools bag itself. Like DoInitControl, it advances iControlIdx before the empty-parameter
        /// check, so tools and controls share one running index.
        /// </summary>
        private static bool DoInitTool(IOperatorEditorToolDescription tool,
            ValuePropertyBag parentbag,
            ValuePropertyBag masterParentGroup,
            ref int iControlIdx,
            bool ExtendedParameters,
            int controlCount,
            ValuePropertyBase.ChangeEventHandler OnActivateTool,
            ref List<ToolPropertyTrigger> BagTools,
            ref Dictionary<ToolPropertyTrigger, ValuePropertyBag> Tool2Bag)
        {
            iControlIdx++;
            string sIdx = "ctrl_" + (iControlIdx + controlCount).ToString();
            // A tool without parameters produces no trigger but still uses up one index.
            if (tool.ParameterIDs.Count == 0)
                return true;

            List<int> parameterIDs = new List<int>(tool.ParameterIDs);
            // The hint falls back to the Description attribute when the tool's own description is
            // empty.
            string hint = tool.description;
            if (string.IsNullOrEmpty(hint))
            {
                hint = tool.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description);
            }

            ToolPropertyTrigger res = new ToolPropertyTrigger(tool, hint, OnActivateTool);

            if(res != null)
            {
                res.NameVisible = false;

                BagTools.Add(res);
                Tool2Bag[res] = masterParentGroup;
                parentbag.AddProperty(res);
            }

            return true;
        }

        /// <summary>
        /// Creates the property for one control description and decorates it from attributes, then
        /// lets DefaultPropertyCreated replace it. It registers the result in the shared lists and
        /// maps, wraps it for extended or titler editing when asked, and places it in parentbag.
        /// Every path returns true, even when no property could be built, so a control that yields
        /// nothing never aborts the group walk.
        /// </summary>
        public static bool DoInitControl(IOperatorEditorControlDescription control,
            ValuePropertyBag parentbag,
            ref int iControlIdx,
            bool ExtendedParameters,
            int controlCount,
            IOperatorProperty iEP,
            IOperatorEditorDescription iEED,
            PropertyCreatedHandler DefaultPropertyCreated,
            object callBackSender,
            ref List<ValuePropertyBase> BagProps,
            ref MultiMap<string, int> Bag2FX,
            ref MultiMap<int, ValuePropertyBag> FX2Bag,
            bool EnableKeyframing,
            MTime CurrentPos,
            bool ExtendedTitlerParameters)
        {
            // The index advances before any early exit, so a control's ID depends only on its
            // position among all controls and tools. For example, iControlIdx 4 on entry with
            // controlCount 10 gives "ctrl_15".
            iControlIdx++;
            string sIdx = "ctrl_" + (iControlIdx + controlCount).ToString();
            // A control with no parameters produces nothing and registers nothing, but it has
            // already used up its index.
            if (control.ParameterIDs.Count == 0)
                return true;

            string forceGranularity = control.GetAttribute("forceGranularity");
            bool isForceGranularity = false;
            if (!string.IsNullOrEmpty(forceGranularity))
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws on any other
                // non-empty text.
                isForceGranularity = System.Convert.ToBoolean(forceGranularity);
            }

            // This is a copy of the control's IDs, because String and Color controls append extra
            // font, colour and alpha IDs. Those must reach Bag2FX and FX2Bag without altering the
            // description's own list.
            List<int> parameterIDs = new List<int>(control.ParameterIDs);
            ValuePropertyBase res = null;
            double dmin, dmax, dVal, dGran;
            // Set for Boolean controls that have a description, so they get the extended wrapper
            // even when extended parameters are off.
            bool bNeedExpand = false;

            string hint = control.description;
            if (string.IsNullOrEmpty(hint))
            {
                hint = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description);
            }

            string CustomType = control.GetAttribute("CustomizedType");
            CustomType = CustomType == string.Empty ? null : CustomType;

            // Used only for the extended wrapper built near the end, where it replaces the
            // wrapper's customised control type.
            string ExtendedCustomType = control.GetAttribute("ExtendedCustomizedType");

            switch (control.Type)
            {
                // Labels build nothing here. A label gets a property only when
                // DefaultPropertyCreated supplies one.
                case ControlType.Label:
                    break;

                case ControlType.Numeric:
                {
                    // Numeric controls always request soft bounds and always show the first
                    // parameter of the control.
                    res = CreateNumericProperty(iEP, control, sIdx, 0, true, hint);

                    // A null result skips the numeric extras, but the shared steps and the
                    // callback still run and may supply a property.
                    if (res == null)
                    {
                        break;
                    }

                    bool hasUpDownButton = true;
                    string sHasUpDownButton = control.GetAttribute("HasUpDownButton");
                    if (!string.IsNullOrEmpty(sHasUpDownButton))
                    {
                        hasUpDownButton = System.Convert.ToBoolean(sHasUpDownButton);
                    }

                    string textConverterParam = control.GetAttribute("TextConverterParam");
                    ValuePropertyDouble resObj = res as ValuePropertyDouble;
                    // An integer TextConverterParam installs a multiply converter as the string
                    // converter of a double property; for example, "100" sets Scale to 100.
                    // Integer properties ignore it.
                    if (int.TryParse(textConverterParam, out int tcParam) && resObj != null)
                    {
                        ValueConverterParam paramObj = new ValueConverterParam();
                        paramObj.IConv = new MultiplyDoubleConverter { Scale = Convert.ToDouble(tcParam) };
                        resObj.StringConverterParam = paramObj;
                    }

                    string upDownGranStr = control.GetAttribute("UpDownGranularity");
                    // A fixed culture is used so that '.' is always the decimal separator,
                    // whatever the user's locale. Only AllowDecimalPoint is permitted, so signs
                    // and thousands separators make the parse fail.
                    IFormatProvider formatProvider = new System.Globalization.CultureInfo(1033);
                    if (!string.IsNullOrEmpty(upDownGranStr) && (resObj != null) && double.TryParse(upDownGranStr, System.Globalization.NumberStyles.AllowDecimalPoint, formatProvider, out double upDownGranVal))
                    {
                        resObj.UpDownGranularity = upDownGranVal;
                    }

                    string upDownGranStrInt = control.GetAttribute("UpDownGranularity");
                    ValuePropertyInt intResObj = res as ValuePropertyInt;
                    // The same attribute is parsed again for integer properties. With
                    // AllowDecimalPoint, "2.0" gives 2, while "2.5" fails and leaves the default
                    // up/down step.
                    if (!string.IsNullOrEmpty(upDownGranStrInt) && (intResObj != null) && Int32.TryParse(upDownGranStrInt, System.Globalization.NumberStyles.AllowDecimalPoint, formatProvider, out int upDownGranValInt))
                    {
                        intResObj.UpDownGranularity = upDownGranValInt;
                    }
                    
                    // The hint is set again on the finished property. The up/down buttons stay
                    // enabled unless HasUpDownButton says false.
                    if (res != null)
                    {
                        res.Hint = hint;
                        res.HasUpDownButton = hasUpDownButton;
                    }                    
                    break;
                }

                case ControlType.Boolean:
                {
                    // Boolean controls need numeric info for their first parameter, or no property
                    // is created. Any non-zero current value starts the box as checked.
                    if (!iEP.GetNumericParameterInfo(control.ParameterIDs[0], out dmin, out dmax, out dVal, out dGran))
                    {
                        break;
                    }
                    string ActionKey = control.GetAttribute("ActionKey");
                    string PathResourceKey = control.GetAttribute("PathResourceKey");

                    // A non-null description, even an empty one, forces the extended wrapper and
                    // is passed through the translator to become the tooltip.
                    if (control.description != null)
                    {
                        bNeedExpand = true;

                        string tooltip = StringTranslator.GetString(control.description);
                        res = new ValuePropertyBool(sIdx, control.name, hint, (dVal != 0), true, true, false, null, null, tooltip);
                    }
                    else
                        res = new ValuePropertyBool(sIdx, control.name, hint, (dVal != 0), true, true, false, null, null);
                    res.CustomizedControlType = CustomType;

                    (res as ValuePropertyBool).DisplayText = control.GetAttribute("DisplayText");

                    (res as ValuePropertyBool).Margin = control.GetAttribute("CenterCheckButtonMargin");
                    (res as ValuePropertyBool).ActionKey = ActionKey;
                    (res as ValuePropertyBool).PathResourceKey = PathResourceKey;
                    break;
                }

                case ControlType.EnumDropDown:
                case ControlType.EnumList:
                {
                    // Enum controls need numeric info for the current selection, or nothing is
                    // created.
                    if (!iEP.GetNumericParameterInfo(control.ParameterIDs[0], out dmin, out dmax, out dVal, out dGran))
                    {
                        break;
                    }

                    ValuePropertyMappedItemList list =
                        new ValuePropertyMappedItemList(sIdx, control.name, hint, /*IsSoftware*/ true, /*Enabled*/
                            true, /*Changing*/
                            false, CustomType, null);

                    // Item labels and item tips are ';'-separated and added in order, so the n-th
                    // tip belongs to the n-th item.
                    string strItems = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumString);
                    string[] arrayItems = strItems.Split(new char[] { ';' });
                    foreach (string strItem in arrayItems)
                    {
                        list.AddItem(strItem);
                    }

                    string strTips = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_EnumTipString);
                    string[] arrayTips = strTips.Split(new char[] { ';' });
                    foreach (string stTip in arrayTips)
                    {
                        list.AddToolTip(stTip);
                    }

                    // Mapping may be null when EnumValues is absent. The selection and the default
                    // item both come from the truncated current value; for example, 3.0 selects
                    // mapped value 3.
                    int[] iMapping = GetEnumValues(control);

                    list.Mapping = iMapping;
                    list.MappedSelectedItem = (int)dVal;
                    list.DefaultItem = (int)dVal;
                    string isNeedRecentItemsStr = control.GetAttribute("IsNeedRecentItems");
                    bool isNeedRecentItems = false;
                    // IsNeedRecentItems is only ever switched on here. A value of "false" or an
                    // unparsable one leaves the list's own setting.
                    if (!string.IsNullOrEmpty(isNeedRecentItemsStr) && bool.TryParse(isNeedRecentItemsStr, out isNeedRecentItems))
                    {
                        if(isNeedRecentItems)
                            list.IsNeedRecentItems = isNeedRecentItems;
                    }
                    
                    res = list;
                    string customTooltip = control.GetAttribute("CustomizedTooltip");

                    if (!string.IsNullOrEmpty(customTooltip))
                    {
                        res.Tooltip = customTooltip;
                    }

                    string replaceStereo = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_EnumControl_ReplaceStereo);
                    if (!string.IsNullOrEmpty(replaceStereo) && replaceStereo.ToLower() == "true")
                    {
                        list.ReplaceStereoValue = true;
                    }

                    // The delay is parsed with the current culture and truncated to int (250.9
                    // gives 250). A missing or unparsable value sets it to null.
                    string TooltipInitDelay = control.GetAttribute("CustomizedTooltipInitDelay");

                    double result = 0.0; 
                    if (!string.IsNullOrEmpty(TooltipInitDelay) && double.TryParse(TooltipInitDelay, out result))
                    {
                        res.TooltipInitDelay = (int)result;
                    }
                    else
                    {
                        res.TooltipInitDelay = null;
                    }
                    
                    break;
                }

                case ControlType.String:
                {
                    // Lines defaults to 1, and MaxChars to 0. A failed TryParse writes 0 into its
                    // out variable, so each default is restored explicitly after a failure.
                    ushort nLines = 1;
                    string strLines = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_StringControl_Lines);
                    if (!string.IsNullOrEmpty(strLines) && !ushort.TryParse(strLines, NumberStyles.Number, CultureInfo.InvariantCulture, out nLines))
                    {
                        nLines = 1;
                    }

                    int nMaxNumOfLetters = 0;
                    string strMaxNumOfLetters = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_StringControl_MaxChars);
                    if (!string.IsNullOrEmpty(strMaxNumOfLetters) && !Int32.TryParse(strMaxNumOfLetters, NumberStyles.Number, CultureInfo.InvariantCulture, out nMaxNumOfLetters))
                    {
                        nMaxNumOfLetters = 0;
                    }

                    res = new ValuePropertyString(sIdx,
                        control.name,
                        hint,
                        /*Value*/ "",
                        /*IsSoftware*/ true,
                        /*Enabled*/ true,
                        /*Changing*/ false,
                        /*isReadOnly*/ false,
                        CustomType,
                        /*Lines*/ nLines,
                        /*MaxNumOfLetters*/ nMaxNumOfLetters,
                        null
                    );
                    // With FontIDs present, the plain string property becomes the Text part of a
                    // combined text-and-font property. The font, colour and alpha IDs are appended
                    // to parameterIDs after the control's own IDs, in the order SetTextAndFont
                    // expects.
                    string FontIDs = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_StringControl_FontIDs);
                    if (!string.IsNullOrEmpty(FontIDs) && res != null)
                    {
                        ValuePropertyTextAndFontValue AdditionalValue = new ValuePropertyTextAndFontValue();
                        List<int> IDs;
                        BraverenFontAttributeEditMask mask;
                        string colorspacehint;

                        if (!InitValuePropertyTextAndFontValue(FontIDs, control, iEP, out IDs, out mask, out colorspacehint))
                        {
                            // If the font IDs are rejected, break leaves res as the plain string
                            // property and parameterIDs unchanged. The control then still works as
                            // a simple text field.
                            break;
                        }

                        AdditionalValue.Text = res as ValuePropertyString;
                        AdditionalValue.ColorSpaceHint = colorspacehint;

                        res = new ValuePropertyTextAndFont(
                            sIdx,
                            control.name,
                            hint,
                            /*Value*/ AdditionalValue,
                            /*IsSoftware*/ true,
                            /*Enabled*/ true,
                            /*Changing*/ false,
                            /*isReadOnly*/ false,
                            CustomType,
                            null,
                            mask
                        );
                        parameterIDs.AddRange(IDs);
                    }
                    break;
                }
                case ControlType.Color:
                {
                    // A colour control needs at least three parameters, read as red, green and
                    // blue.
                    if (control.ParameterIDs.Count < 3)
                    {
                        break;
                    }
                    double AlphaValue = 255; // default alpha value
                    double r, g, b;
                    if (!iEP.GetNumericParameterInfo(control.ParameterIDs[0], out dmin, out dmax, out r, out dGran) ||
                        !iEP.GetNumericParameterInfo(control.ParameterIDs[1], out dmin, out dmax, out g, out dGran) ||
                        !iEP.GetNumericParameterInfo(control.ParameterIDs[2], out dmin, out dmax, out b, out dGran))
                    {
                        break;
                    }
                    // GetAlphaID replaces AlphaValue with the alpha parameter's value when it
                    // finds one. Otherwise ParamsToColor forces 255, whatever AlphaValue holds.
                    int AlphaID = GetAlphaID(control, iEP, ref AlphaValue);
                    bool bHasAlpha = (AlphaID != -1);
                    string colorspacehint = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_ColorControl_ColorSpace);
                    System.Drawing.Color value = ParamsToColor(colorspacehint, bHasAlpha, AlphaValue, r, g, b);

                    res = new ValuePropertyColor(sIdx, control.name, hint, value,  /*IsSoftware*/true, /*Enabled*/ true, /*Changing*/false, false, null, null);
                    (res as ValuePropertyColor).ColorSpaceHint = colorspacehint;
                    if (bHasAlpha)
                    {
                        (res as ValuePropertyColor).ModifyAlpha = true;
                        // The alpha ID is appended so that Bag2FX and FX2Bag also cover the alpha
                        // parameter.
                        parameterIDs.Add(AlphaID);
                    }
                    bool bHideHead;
                    // A missing or invalid HideHead attribute breaks out here, which skips only
                    // the HideHead assignment; the shared steps after the switch still run.
                    if (!bool.TryParse(control.GetAttribute("HideHead"), out bHideHead))
                        break;
                    (res as ValuePropertyColor).HideHead = bHideHead;
                    break;
                }
                case ControlType.MaskColor:
                {
                    // MaskColor needs exactly three parameters: min, max and an invert flag. The
                    // flag is true only when its value equals 1 exactly.
                    if (control.ParameterIDs.Count != 3 ||
                        !iEP.GetNumericParameterInfo(control.ParameterIDs[0], out dmin, out dmax, out double min, out dGran) ||
                        !iEP.GetNumericParameterInfo(control.ParameterIDs[1], out dmin, out dmax, out double max, out dGran) ||
                        !iEP.GetNumericParameterInfo(control.ParameterIDs[2], out dmin, out dmax, out double invert, out dGran))
                    {
                        break;
                    }

                    MaskColorStruct mask_value = new MaskColorStruct
                    {
                        Min = min,
                        Max = max,
                        Invert = (invert == 1)
                    };

                    res = new ValuePropertyMaskColor(sIdx, control.name, hint, mask_value, true, true, false, false, null, null);
                    break;
                }                
                case ControlType.Input:
                { 
                    // Input controls always get a drop-zone property. The media attribute, when
                    // present, narrows what the zone accepts.
                    res = new InputValueproperty(sIdx, control.name, hint, null, true, true, false, "DropZone");
                    string strInput = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_InputControl_Media);
                    if (string.IsNullOrEmpty(strInput))
                    {
                        break;
                    }
                    if (res is InputValueproperty)
                    {
                        (res as InputValueproperty).AllowedMedia = DropZoneControlMedia.None;
                        // Media words are matched case-insensitively as substrings; for example,
                        // "Video;Photo" allows Video and Still. If no word matches, the allowed
                        // set stays None.
                        if (strInput.ToLower().Contains("video"))
                        {
                            (res as InputValueproperty).AllowedMedia |= DropZoneControlMedia.Video;
                        }
                        if ((strInput.ToLower().Contains("audio")))
                        {
                            (res as InputValueproperty).AllowedMedia |= DropZoneControlMedia.Audio;
                        }
                        if ((strInput.ToLower().Contains("photo")))
                        {
                            (res as InputValueproperty).AllowedMedia |= DropZoneControlMedia.Still;
                        }
                    }
                    break;
                }
                
                case ControlType.Binary:
                {
                    // For the selective colour operator, each binary control becomes a colour
                    // picker. Every three consecutive indices share one vector number: iControlIdx
                    // 1 to 3 give 1, and 4 to 6 give 2. Only vector 1 has no recent items.
                    if (iEED.ID.Operator.Equals(JalreVia.SelectiveColorEffectGUID))
                    {
                        int nNumber = (iControlIdx - 1) / 3 + 1;
                        bool isNeedRecentItems = false;
                        if(nNumber != 1)
                        {
                            isNeedRecentItems = true;
                        }
                        string margin = control.GetAttribute("SelectiveColorPickerMargin");
                        res = new ValuePropertySelectiveColor(sIdx, control.name, hint, /*Value*/ new byte[] { },
                            /*IsSoftware*/true,
                            /*Enabled*/ true,
                            /*Changing*/ false,
                            readOnly: false,
                            CustomizedControlType: CustomType,
                            null,
                            numberOfVectors: nNumber,
                            isNeedRecentItems: isNeedRecentItems);
                        if(string.IsNullOrEmpty(margin) )
                        {
                            break;
                        }
                        (res as ValuePropertySelectiveColor).SelectiveColorPickerMargin = margin;
                        break;
                    }
                    // Every other operator gets a plain binary property that starts empty;
                    // SetControlValues fills it later.
                    res = new ValuePropertyBinary(sIdx, control.name, hint, /*Value*/ new byte[] { }, /*IsSoftware*/true, /*Enabled*/ true, /*Changing*/false, readOnly: false, CustomType, null);
                    
                    break;
                }
                case ControlType.SubProp:
                {
                    string CustomSubItemTemplate = control.GetAttribute("CustomizedItemTemplate");
                    // A SubProp becomes a nested bag keyed by the control ID. Its contents are
                    // filled later through IParameterToSubProp.
                    res = new ValuePropertyBag(sIdx);
                    
                    res.CustomizedControlType = CustomType;
                    (res as ValuePropertyBag).CustomizedSubPropItemTemplate = CustomSubItemTemplate;
                    break;
                }
                // Unknown control types return before the shared steps, so they get no property,
                // no callback and no map entries.
                default: 
                    return true;
            }

            // Margin and the replace/modify button flags apply to whichever property was built.
            // Convert.ToBoolean throws on non-empty text other than true or false.
            string Margin = control.GetAttribute("Margin");
            if (res != null && !string.IsNullOrEmpty(Margin))
            {
                res.Margin = Margin;
            }

            string replaceButtonVis = control.GetAttribute("ReplaceButtonVis");
            if (res != null && !string.IsNullOrEmpty(replaceButtonVis))
            {
                res.IsReplaceButtonVis = System.Convert.ToBoolean(replaceButtonVis);
            }

            string modifyButtonVis = control.GetAttribute("ModifyButtonVis");
            if (res != null && !string.IsNullOrEmpty(modifyButtonVis))
            {
                res.IsModifyButtonVis = System.Convert.ToBoolean(modifyButtonVis);
            }

            // The callback sees the property built so far, which may be null. It can substitute
            // its own by setting Handled, and the substitute then goes through the same
            // registration and wrapping.
            if (DefaultPropertyCreated != null)
            {
                PropertyCreatedArgs args = new PropertyCreatedArgs(res, control, sIdx, iEP);
                DefaultPropertyCreated(callBackSender, args);
                if (args.Handled)
                    res = args.ValueProperty;
            }
            
            // With no property, nothing is registered in BagProps, Bag2FX or FX2Bag, and nothing
            // is added to the bag.
            if (res != null)
            {
                res.IsForceGranularity = isForceGranularity;

                bool IsDefalutLock = false;
                string IsDefalutLockStr = control.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_DefalutLock);
                // DefalutLock is true only for "true" in any case; anything else, including an
                // empty string, gives false.
                if (String.Compare("true", IsDefalutLockStr, true) == 0)
                {
                    IsDefalutLock = true;
                }
                res.DefalutLock = IsDefalutLock;


                // Registration happens before the extended wrapper below replaces res. BagProps
                // and Bag2FX therefore hold the inner property and its ID, and SetControlValues
                // reaches the wrapper from that inner property.
                res.LockID = control.LockID;

                // add the new prop to the list of flat list of veusBag props
                BagProps.Add(res);
 
                // insert effectid to bag mapping
                Bag2FX.Add(res.ID, parameterIDs);

                // Every parameter ID of the control, including appended font, colour and alpha
                // IDs, is mapped to the bag that contains this control.
                foreach (int id in parameterIDs)
                {
                    FX2Bag.Add(id, parentbag);
                }

                // insert MaskParameterIDs -> PinnacleParameterIDs
                if (iEED.ID.Operator.Equals(EffectGuidParameterIDs.MaskGuid))
                {
                    // For the mask operator, fixed string keys are added to Bag2FX or replaced
                    // there. Each maps a name to a one-element list of parameter IDs, so other
                    // code can look those parameters up by name.
                    List<int> RelationParameterIDs = new List<int>() { EffectGuidParameterIDs.MaskParameterID_Opacity };
                    if(!Bag2FX.ContainsKey("MaskParameterID_Opacity"))
                    {
                        Bag2FX.Add("MaskParameterID_Opacity", RelationParameterIDs);
                    }
                    else
                    {
                        Bag2FX["MaskParameterID_Opacity"] = RelationParameterIDs;
                    }
                    RelationParameterIDs = new List<int>() { EffectGuidParameterIDs.MaskParameterID_EdgeSoftness };
                    if (!Bag2FX.ContainsKey("MaskParameterID_EdgeSoftness"))
                    {
                        Bag2FX.Add("MaskParameterID_EdgeSoftness", RelationParameterIDs);
                    }
                    else
                    {
                        Bag2FX["MaskParameterID_EdgeSoftness"] = RelationParameterIDs;
                    }
                    RelationParameterIDs = new List<int>() { OperatorIDs.MaskParameterID_Active };
                    if (!Bag2FX.ContainsKey("MaskParameterID_Active"))
                    {
                        Bag2FX.Add("MaskParameterID_Active", RelationParameterIDs);
                    }
                    else
                    {// 别替换为 "MaskParameterID_Active"是有意图的
                        Bag2FX["MaskParameterID_Opacity"] = RelationParameterIDs;
                    }
                }

                // create a subclass of the ControlType-subclass for title or extended parameter viewing
                if ((ExtendedParameters || ExtendedTitlerParameters || bNeedExpand) && control.Type != ControlType.Label && control.Type != ControlType.Input)
                {
                    // Wrapping applies when extended or titler viewing is on, or when a Boolean
                    // control asked for it, but never to labels or inputs. The titler wrapper gets
                    // no parameter; the standard one gets the control's first parameter. Both
                    // receive duration, position, lock time and current time.
                    Braveren.TaltaNia.IParameter par = iEP.GetParameter(control.ParameterIDs[0]);
                    if (ExtendedTitlerParameters)
                    {
                        res = new ExtendedTitleParameterValueProperty(res, null, EnableKeyframing);
                        (res as ExtendedTitleParameterValueProperty).Duration = iEP.Duration;
                        (res as ExtendedTitleParameterValueProperty).Position = CurrentPos;

                        (res as ExtendedTitleParameterValueProperty).LockTime = iEP.LockTime;
                        (res as ExtendedTitleParameterValueProperty).CurTime = iEP.CurTime;
                    }
                    else
                    {
                        res = new ExtendedParameterValueProperty(res, par, EnableKeyframing);
                        if (!string.IsNullOrEmpty(control.GetAttribute("ExtendedCustomizedType")))
                        {
                            (res as ExtendedParameterValueProperty).CustomizedControlType = control.GetAttribute("ExtendedCustomizedType");
                        }
                        (res as ExtendedParameterValueProperty).Duration = iEP.Duration;
                        (res as ExtendedParameterValueProperty).Position = CurrentPos;

                        (res as ExtendedParameterValueProperty).LockTime = iEP.LockTime;
                        (res as ExtendedParameterValueProperty).CurTime = iEP.CurTime;
                    }
                    // Margin and ExtendedCustomizedType are applied again because the wrapper is a
                    // new object that stands in the bag in place of the inner property.
                    if (!string.IsNullOrEmpty(Margin))
                    {
                        res.Margin = Margin;
                    }

                    if (!string.IsNullOrEmpty(ExtendedCustomType))
                    {
                        res.CustomizedControlType = ExtendedCustomType;
                    }
                }
                // For labels, res is non-null here only when the callback supplied it;
                // CustomizedTooltip then sets its tooltip.
                if (control.Type == ControlType.Label)
                {
                    string customTooltip = control.GetAttribute("CustomizedTooltip");
                    if (!string.IsNullOrEmpty(customTooltip))
                    {
                        res.Tooltip = customTooltip;
                    }
                }
                string IsTopProperty = control.GetAttribute("IsTopProperty");
                string IsGroupProperty = control.GetAttribute("IsGroupProperty");

                string disableWhenFirst = control.GetAttribute("DisableWhenFirst");
                // DisableWhenFirst, IsGroupProperty and IsTopProperty take effect only when res is
                // an extended wrapper, and each needs the text "true" in any case.
                if (!string.IsNullOrEmpty(disableWhenFirst) && disableWhenFirst.ToLower() == "true" && res is ExtendedParameterValueProperty)
                {
                    (res as ValuePropertyBag).DisableWhenFirst = true;
                }

                // A group or top property is not added as a child. Its wrapper gets parentbag as
                // Parent, and the bag stores the inner property as its group or top property. When
                // both attributes are true, group wins.
                if (!string.IsNullOrEmpty(IsGroupProperty) && IsGroupProperty.ToLower() == "true" && res is ExtendedParameterValueProperty)
                {
                    res.Parent = parentbag;
                    parentbag.GroupProperty = (res as ExtendedParameterValueProperty).ValueProperty;
                }
                else if (!string.IsNullOrEmpty(IsTopProperty) && IsTopProperty.ToLower() == "true" && res is ExtendedParameterValueProperty)
                {
                    res.Parent = parentbag;
                    parentbag.TopProperty = (res as ExtendedParameterValueProperty).ValueProperty;
                }
                else
                {
                    // Every other property is appended to the parent bag, so children appear in
                    // description order.
                    parentbag.AddProperty(res);
                }
            }
            return true;
        }

        /// <summary>
        /// Decides from a group's usage string whether the group is skipped. With action None, a
        /// null list or an empty list, nothing is excluded. Include keeps only groups whose usage
        /// is listed; Exclude drops the listed ones. For example, with the list ["Basic"], a group
        /// of usage "Advanced" is excluded under Include and kept under Exclude.
        /// </summary>
        static bool ExcludeGroup(IOperatorEditorGroupDescription group,
            List<string> GroupUsageList,
            OperatorPropertyBag.GroupUsageActions GroupUsageAction)
        {
            if ((GroupUsageAction == OperatorPropertyBag.GroupUsageActions.None) ||
                (GroupUsageList == null) ||
                (GroupUsageList.Count == 0))
                return false;

            if (GroupUsageAction == OperatorPropertyBag.GroupUsageActions.Include)
                return !GroupUsageList.Contains(group.usage);
            else if (GroupUsageAction == OperatorPropertyBag.GroupUsageActions.Exclude)
                return GroupUsageList.Contains(group.usage);

            return false;
        }

        /// <summary>
        /// Builds the bag for one group and recurses into its elements in description order,
        /// sharing iControlIdx and every ref collection with its children. Nested groups, controls
        /// and tool sets go to their own builders. The bag is registered and added only when it
        /// ended up holding something. A child returning false stops the walk at once and leaves
        /// this bag unadded.
        /// </summary>
        public static bool DoInitGroup(IOperatorEditorGroupDescription Group,
            ValuePropertyBag parentbag,
            ref int iControlIdx,
            bool ExtendedParameters,
            List<string> GroupUsageList,
            OperatorPropertyBag.GroupUsageActions GroupUsageAction,
            int controlCount,
            IOperatorProperty iEP,
            IOperatorEditorDescription iEED,
            PropertyCreatedHandler DefaultPropertyCreated,
            object callBackSender,
            ref List<ValuePropertyBase> BagProps,
            ref MultiMap<string, int> Bag2FX,
            ref MultiMap<int, ValuePropertyBag> FX2Bag,
            bool EnableKeyframing,
            MTime CurrentPos,
            bool ExtendedTitlerParameters,
            ref Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags,
            ValuePropertyBase.ChangeEventHandler OnActivateTool,
            ref List<ToolPropertyTrigger> BagTools,
            ref Dictionary<ToolPropertyTrigger, ValuePropertyBag> Tool2Bag)
        {
            // An excluded group counts as success and builds nothing, so its controls don't
            // advance iControlIdx. SetGroupValues skips the same groups, which keeps propcount
            // aligned.
            if (ExcludeGroup(Group, GroupUsageList, GroupUsageAction))
                return true;
            string margin = Group.GetAttribute("Margin");
            string ShapeDynamicName = Group.GetAttribute("ShapeDynamicName");
            bool IsShapeDynamicName = false;
            // ShapeDynamicName uses Convert.ToBoolean, so non-empty text other than true or false
            // throws.
            if (!string.IsNullOrEmpty(ShapeDynamicName))
            {
                IsShapeDynamicName = System.Convert.ToBoolean(ShapeDynamicName);
            }
            ValuePropertyBag res;
            if (!string.IsNullOrEmpty(margin))
            {
                res = new ValuePropertyBag(Group.name, margin);
            }
            else
            {
                res = new ValuePropertyBag(Group.name);
            }
            res.IsShapeDynamicName = IsShapeDynamicName;
            // Label groups are always open and cannot be collapsed.
            if (Group.usage == "Label")
            {
                res.IsExpanded = true;
                res.CanCollapse = false;
            }
            else
            {
                // A Rotation group under the bag "2D Editor Advanced" opens once while
                // JalreVia.IsCustomUse is set. The flag is cleared here, so the next matching
                // group falls back to ExtendedParameters.
                if (Group.name == "Rotation" && parentbag.ID == "2D Editor Advanced" && JalreVia.IsCustomUse)
                {
                    res.IsExpanded = true;
                    JalreVia.IsCustomUse = false;
                }
                else
                {
                    res.IsExpanded = ExtendedParameters;
                }
            }
            string CustomType = Group.GetAttribute("CustomizedType");
            CustomType = CustomType == string.Empty ? null : CustomType;
            res.CustomizedControlType = CustomType;

            string featureBagKeyframeEnabledStr = Group.GetAttribute("FeatureBagKeyframeEnabled");
            bool featureBagKeyframeEnabled = false;
            // TryParse leaves false for a missing or invalid value.
            bool.TryParse(featureBagKeyframeEnabledStr, out featureBagKeyframeEnabled);
            res.FeatureBagKeyframeEnabled = featureBagKeyframeEnabled;

            IList<IOperatorEditorElement> elements = Group.Elements;
            foreach (IOperatorEditorElement element in elements)
            {
                // bRes starts false, so an element that is not a group, control or tools
                // description ends the whole build with false.
                bool bRes = false;
                if (element is IOperatorEditorGroupDescription)
                {
                    bRes = DoInitGroup(element as IOperatorEditorGroupDescription, 
                        res, ref iControlIdx, ExtendedParameters,
                        GroupUsageList, GroupUsageAction, controlCount,
                        iEP, iEED, DefaultPropertyCreated, callBackSender,
                        ref BagProps,
                        ref Bag2FX,
                        ref FX2Bag,
                        EnableKeyframing,
                        CurrentPos,
                        ExtendedTitlerParameters,
                        ref SubBags, OnActivateTool, ref BagTools, ref Tool2Bag);
                }
                else if (element is IOperatorEditorControlDescription)
                {
                    bRes = DoInitControl(element as IOperatorEditorControlDescription,
                        res, ref iControlIdx, ExtendedParameters, controlCount,
                        iEP, iEED, DefaultPropertyCreated, callBackSender,
                        ref BagProps,
                        ref Bag2FX,
                        ref FX2Bag,
                        EnableKeyframing,
                        CurrentPos,
                        ExtendedTitlerParameters);
                }
                else if (element is IOperatorEditorToolsDescription)
                {
                    bRes = DoInitTools(element as IOperatorEditorToolsDescription, 
                        res, 
                        ref iControlIdx, 
                        ExtendedParameters, 
                        controlCount,
                        OnActivateTool, 
                        ref BagTools,
                        ref Tool2Bag);
                }
                if (!bRes)
                    return false;
            }
            // Locks are created only after all children exist. Empty bags are neither locked,
            // recorded in SubBags nor added, so SetGroupValues skips their bag-level updates
            // through its ContainsKey check.
            if (!res.IsEmpty)
            {
                res.CreateLocks();
                SubBags[Group] = res;
                parentbag.AddProperty(res);
            }

            return true;
        }

        /// <summary>
        /// Finds the group description that produced a given bag, by a linear scan with reference
        /// equality on the bag. Returns null when SubBags is null or no entry holds that bag.
        /// </summary>
        public static IOperatorEditorGroupDescription FindGroupDescripe(
            Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags,
            ValuePropertyBag group)
        {
            if (SubBags == null)
                return null;

            foreach (KeyValuePair<IOperatorEditorGroupDescription, ValuePropertyBag> item in SubBags)
            {
                if (item.Value == group)
                {
                    return item.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Pushes current operator state into the bags and properties DoInitGroup built for this
        /// group. It walks the elements in the same order, so propcount keeps pointing at the
        /// matching BagProp entry. It applies the group's conditions, recurses into children, and
        /// then sets the group bag's active, visibility and keyframe flags from the children's
        /// results. keyframeEnabled is only an output: it is reset to true and ANDed over the
        /// children that take part.
        /// </summary>
        public static void SetGroupValues(IOperatorEditorGroupDescription Group,
            ref int propcount,
            IOperatorProperty iEP,
            MTime CurrentPos,
            ref bool keyframeEnabled,
            double frameLength,
            ref bool bActiveChildren,
            ref bool bVisibleChildren,
            IOperatorPropertyData data)
        {
            // Skipping the same groups as DoInitGroup keeps propcount aligned with BagProp.
            if (ExcludeGroup(Group, data.GroupUsageList, data.GroupUsageAction))
                return;

            if (data.SubBags.ContainsKey(Group))
            {
                ValuePropertyBag VPBag = data.SubBags[Group];
                // Hide only hides the bag, and Disable also collapses it. Any other result enables
                // the bag, and shows it again only when the bag allows being shown by the default
                // condition.
                switch (Group.CheckConditions(iEP, CurrentPos, data.Environment))
                {
                    case ConditionAction.Hide:
                        VPBag.Visible = false;
                        break;
                    case ConditionAction.Disable:
                        VPBag.Enabled = false;
                        VPBag.IsExpanded = false;
                        break;
                    default:
                        if (VPBag.IsSetVisibleByDefaultCondition)
                        {
                            VPBag.Visible = true;
                        }
                        VPBag.Enabled = true;
                        break;
                }

                // FeaturePath is true when the group lists at least one path group.
                VPBag.FeaturePath = Group.PathGroups != null && Group.PathGroups.Count > 0;
                
                if(VPBag.FeaturePath)
                {
                    bool defaultFlag = true;
                    
                    foreach(IOperatorEditorPathGroupDescription path in Group.PathGroups)
                    {
                        int pathFlag = iEP.InterpolatePositions<int>(path.ParameterID, 0.0, 0);
                        defaultFlag = defaultFlag && (1 == pathFlag);
                    }
                    
                    VPBag.IsPathEnabled = false;
                }
            }

            // if at least one child in a group does not support KF FX.Keyframing should be disabled in the main gui
            keyframeEnabled = true;
            IList<IOperatorEditorElement> elements = Group.Elements;
            foreach (IOperatorEditorElement element in elements)
            {
                // controlKeyframeEnable receives the child's keyframe state.
                // bControlContainsActiveParams receives whether a control child counts toward the
                // group's result.
                bool controlKeyframeEnable = false;
                bool bControlContainsActiveParams = false;
                if (element is IOperatorEditorGroupDescription)
                {
                    bool activemate = false;
                    bool showIt = false;
                    SetGroupValues(element as IOperatorEditorGroupDescription,
                        ref propcount, iEP, CurrentPos,
                        ref controlKeyframeEnable, frameLength, ref activemate, ref showIt, data);
                    bActiveChildren |= activemate;
                    bVisibleChildren |= showIt;
                }
                else if (element is IOperatorEditorControlDescription)
                {
                    bool activemate = false;
                    bool showIt = false;
                    // The argument order matters here: SetControlValues writes its keyframeEnabled
                    // output into controlKeyframeEnable and its controlKeyframeEnable output into
                    // bControlContainsActiveParams.
                    SetControlValues(element as IOperatorEditorControlDescription,
                        ref propcount, CurrentPos, iEP, ref controlKeyframeEnable, frameLength, ref bControlContainsActiveParams, ref activemate, ref showIt, data);
                    bActiveChildren |= activemate;
                    bVisibleChildren |= showIt;
                }
                // Child groups always count. A control counts only when SetControlValues marked
                // it, which needs a parameter, UpdateFromDocument not "false", and
                // IsKeyframesEnabled not false. One counted child reporting keyframes off makes
                // the group's result false.
                if (bControlContainsActiveParams || !(element is IOperatorEditorControlDescription))
                {
                    keyframeEnabled &= controlKeyframeEnable;
                }
            }
            // The bag is found by a structural comparison of descriptions rather than a key
            // lookup, and only the first match in enumeration order is updated.
            foreach (IOperatorEditorGroupDescription item in data.SubBags.Keys)
            {
                if (CompareIOperatorEditorGroupDescription(item, Group))
                {
                    ValuePropertyBag VPBag = data.SubBags[item];
                    VPBag.HasActiveChildren = bActiveChildren;
                    // Visibility is only ever cleared here: a bag whose children are all hidden is
                    // hidden. Showing it again is left to the condition switch above.
                    if (!bVisibleChildren)
                        VPBag.Visible = false;

                    // Locks are refreshed after every child has been set, so they work from the
                    // final child values.
                    VPBag.UpdateLocks();
                    VPBag.IsBagKeyframeEnabled = keyframeEnabled;                
                    break;
                }
            }
        }

        /// <summary>
        /// Compares two group descriptions by structure. Two nulls are equal, and one null never
        /// equals a non-null. Otherwise element count, description, initial state, name and usage
        /// must match, and each element pair must share description and name. Element types,
        /// attributes and parameter IDs are not compared.
        /// </summary>
        private static bool CompareIOperatorEditorGroupDescription(IOperatorEditorGroupDescription first, IOperatorEditorGroupDescription second)
        {
            if (first == null && second == null)
                return true;
            else if (first == null || second == null)
                return false;
            else if (first.Elements.Count != second.Elements.Count)
                return false;
            else if (first.description != second.description)
                return false;
            else if (first.InitialState != second.InitialState)
                return false;
            else if (first.name != second.name)
                return false;
            else if (first.usage != second.usage)
                return false;
            else
            {
                for (int i = 0; i < first.Elements.Count; i++)
                {
                    if (first.Elements[i].description != second.Elements[i].description)
                        return false;
                    else if (first.Elements[i].name != second.Elements[i].name)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads a parameter's interpolated value at the given position as a double: doubles as
        /// they are, ints widened, bools as 1 or 0. A null parameter or any other value type gives
        /// 0, so callers cannot tell a real 0 from an unsupported type.
        /// </summary>
        private static double IParamererToDouble(IParameter par, MTime Position)
        {
            if (par == null)
                return 0;

            ParameterValue parVal = par.InterpolatedValue(Position);
            TypedParameterValue<double> dval = parVal as TypedParameterValue<double>;
            if (dval != null)
                return dval.Value;
            TypedParameterValue<int> ival = parVal as TypedParameterValue<int>;
            if (ival != null)
                return ival.Value;
            TypedParameterValue<bool> bval = parVal as TypedParameterValue<bool>;
            if (bval != null)
                return (bval.Value) ? 1 : 0;

            return 0;
        }

        /// <summary>
        /// Fills a text-and-font property using the ID list stored in Bag2FX under the property's
        /// ID. Index 0 holds the text parameter. The remaining IDs are consumed in a fixed order
        /// (family, size, underline, italic, alignment, bold, colour R, G, B, alpha). ParamIdx
        /// advances only for attributes whose bit is set in EditMask, mirroring the list
        /// InitValuePropertyTextAndFontValue built.
        /// </summary>
        private static void SetTextAndFont(
            ValuePropertyTextAndFont BagItem,
            MTime pos,
            MultiMap<string, int> Bag2FX,
            IOperatorProperty iEP)
        {
            if (BagItem == null)
                return;

            // This lookup relies on BagProp holding the inner property, whose ID DoInitControl
            // used as the Bag2FX key.
            IList<int> ids = Bag2FX[BagItem.ID];
            if (ids == null || ids.Count == 0)
                return;

            IParameter par = iEP.GetParameter(ids[0]);
            if (par != null && par.ValueType == ParameterType.String)
                BagItem.Value.Text.Value = (par.InterpolatedValue(pos) as TypedParameterValue<string>).Value;

            // Font attributes start at index 1 because index 0 holds the text parameter.
            int ParamIdx = 1;
            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeFamilyName) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                if (par != null && par.ValueType == ParameterType.String)
                    BagItem.Value.FamilyName = (par.InterpolatedValue(pos) as TypedParameterValue<string>).Value;
                ParamIdx++;
            }

            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeFontSize) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                // The size is truncated by the cast, so 12.7 gives 12.
                if (par != null)
                    BagItem.Value.Size = (uint)IParamererToDouble(par, pos);
                ParamIdx++;
            }

            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeFlagsUnderline) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                // Boolean attributes are true for any non-zero value.
                if (par != null)
                    BagItem.Value.Underline = (IParamererToDouble(par, pos) == 0 ? false : true);
                ParamIdx++;
            }

            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeFlagsItalic) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                if (par != null)
                    BagItem.Value.Italic = (IParamererToDouble(par, pos) == 0 ? false : true);
                ParamIdx++;
            }

            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeTextAlign) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                // The value is truncated and cast straight to the alignment enum; for example, 1.0
                // gives the member whose value is 1.
                if (par != null)
                    BagItem.Value.Alignment = (BraverenFontAttributeTextAlignment)(int)IParamererToDouble(par, pos);
                ParamIdx++;
            }

            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeFlagsBold) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                if (par != null)
                    BagItem.Value.Bold = (IParamererToDouble(par, pos) == 0 ? false : true);
                ParamIdx++;
            }

            // The colour IDs follow the bold entry. Alpha is read only when the InkAlpha bit is
            // set, and ParamsToColor then applies the colour-space hint and forces 255 when there
            // is no alpha.
            if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeInkColor) != 0)
            {
                par = iEP.GetParameter(ids[ParamIdx]);
                double r = IParamererToDouble(par, pos);
                ParamIdx++;
                par = iEP.GetParameter(ids[ParamIdx]);
                double g = IParamererToDouble(par, pos);
                ParamIdx++;
                par = iEP.GetParameter(ids[ParamIdx]);
                double b = IParamererToDouble(par, pos);
                ParamIdx++;
                double AlphaValue = 255;
                bool bHasAlpha = false;
                if ((BagItem.EditMask & BraverenFontAttributeEditMask.BraverenFontAttributeInkAlpha) != 0)
                {
                    par = iEP.GetParameter(ids[ParamIdx]);
                    AlphaValue = IParamererToDouble(par, pos);
                    bHasAlpha = true;
                    ParamIdx++;
                }
                BagItem.Value.Color = ParamsToColor(BagItem.Value.ColorSpaceHint, bHasAlpha, AlphaValue, r, g, b);
            }
        }

        /// <summary>
        /// Returns the interpolated byte array. A null parameter, a null value or a value of
        /// another type gives a new empty array.
        /// </summary>
        private static byte[] IParameterToByteArray(IParameter par, MTime Position)
        {
            if (par == null)
                return new byte[0];

            ParameterValue parVal = par.InterpolatedValue(Position);
            if (parVal != null && parVal is TypedParameterValue<byte[]>)
                return (parVal as TypedParameterValue<byte[]>).Value;

            return new byte[0];
        }

        /// <summary>
        /// Refreshes the default of the property at propcount from the control's first parameter,
        /// without advancing propcount. The PropertySetted callback runs first and can take over.
        /// Otherwise, while the property's Changing flag is false, only a numeric double property
        /// gets Default set to the parameter's current value.
        /// </summary>
        public static void SetControlDefault(
            IOperatorEditorControlDescription control,
            ref int propcount,
            double time,
            IOperatorProperty iEP,
            IOperatorPropertyData data)
        {
            double dmin, dmax, dVal, dGran;
            iEP.GetNumericParameterInfo(control.ParameterIDs[0], out dmin, out dmax, out dVal, out dGran);
            bool bHandled = false;
            // A propcount past the end of BagProp returns without doing anything.
            if (propcount >= data.BagProp.Count)
                return;
            PropertySettedArgs args = new PropertySettedArgs(data.BagProp[propcount],
                control, iEP, time);
            data.OnPropertySetted(data, args);
            if (args.Handled)
                bHandled = true;
            if (data.BagProp[propcount].Changing == false && bHandled == false)
            {
                switch (control.Type)
                {
                    case ControlType.Numeric:
                        if (data.BagProp[propcount] is ValuePropertyDouble)
                            (data.BagProp[propcount] as ValuePropertyDouble).Default = dVal;
                        break;
                }
            }
        }

        /// <summary>
        /// Pushes one control's current value, visibility, enabled state and keyframe state into
        /// the property at propcount, then advances propcount past it. Values are written only when
        /// the property isn't changing and the PropertySetted callback didn't handle it.
        /// keyframeEnabled and controlKeyframeEnable are outputs for SetGroupValues. bIsActive is
        /// ORed with this control's activation, and bVisibleControl reports whether the control
        /// stays visible.
        /// </summary>
        public static void SetControlValues(IOperatorEditorControlDescription control,
            ref int propcount,
            double time,
            IOperatorProperty iEP,
            ref bool keyframeEnabled,
            double frameLength,
            ref bool controlKeyframeEnable,
            ref bool bIsActive,
            ref bool bVisibleControl,
            IOperatorPropertyData data)
        {
            string UpdateFromDocument = control.GetAttribute("UpdateFromDocument");
            // A control marked with exactly "false" only uses up its slot and changes nothing.
            if (UpdateFromDocument == "false")
            {
                propcount++;
                return;
            }
            // The control is visible unless a Hide condition further down says otherwise.
            bVisibleControl = true; 
            IParameter par = iEP.GetParameter(control.ParameterIDs[0]);
            // Without a parameter, a Boolean control can show a fixed NoParameterValue. Either way
            // the slot is used up, and no condition or keyframe handling runs.
            if (par == null)
            {
                bool compatibilityValue;
                if (control.Type == ControlType.Boolean &&
                    bool.TryParse(control.GetAttribute("NoParameterValue"), out compatibilityValue))
                {
                    ValuePropertyBool bool_bag = data.BagProp[propcount] as ValuePropertyBool;
                    if (bool_bag != null)
                        bool_bag.Value = compatibilityValue;
                }
                
                propcount++;
                return;
            }
            // Running past BagProp returns without advancing, so every later call in the same walk
            // also returns here.
            if (propcount >= data.BagProp.Count)
                return;

            // From here on, the control takes part in the group's keyframe decision, with
            // keyframes assumed on until the wrapper reports its parameter's setting.
            keyframeEnabled = true;
            controlKeyframeEnable = true;
            
            bool bHandled = false;
            PropertySettedArgs args = new PropertySettedArgs(data.BagProp[propcount], 
                control, iEP, time);
            data.OnPropertySetted(data, args);
            if (args.Handled)
                bHandled = true;

            // Checking Changing means a value that is being changed in the editor is not
            // overwritten from the document.
            if (data.BagProp[propcount].Changing == false && bHandled == false)
            {
                switch (control.Type)
                {
                    case ControlType.Label:
                    {
                        break;    
                    }
                    case ControlType.Numeric:
                    {
                        // A Distribute parameter always shows 0 in the double property
                        // DoInitControl built for it.
                        if (par.ValueType == ParameterType.Distribute)
                            (data.BagProp[propcount] as ValuePropertyDouble).Value = 0;
                        else if (data.BagProp[propcount] is ValuePropertyDouble)
                            (data.BagProp[propcount] as ValuePropertyDouble).Value = IParamererToDouble(par, time);
                        else
                            (data.BagProp[propcount] as ValuePropertyInt).Value = (int)IParamererToDouble(par, time);
                        break;
                    }
                    // Any non-zero value reads as true.
                    case ControlType.Boolean:
                        (data.BagProp[propcount] as ValuePropertyBool).Value = (IParamererToDouble(par, time) == 0 ? false : true);
                        break;
                    case ControlType.EnumDropDown:
                    case ControlType.EnumList:
                        (data.BagProp[propcount] as ValuePropertyMappedItemList).MappedSelectedItem =
                            (int)IParamererToDouble(par, time);
                        break;
                    case ControlType.Binary:
                        (data.BagProp[propcount] as ValuePropertyBinary).Value = IParameterToByteArray(par, time);
                        break;
                    case ControlType.Input:
                        // Drop zones return before the visibility and keyframe steps, past the
                        // entry that DoInitControl made for them.
                        propcount++;
                        return;
                    case ControlType.SubProp:
                        // SubProp values are handed to the data object, which fills the nested
                        // bag.
                        data.IParameterToSubProp(par, data.BagProp[propcount] as ValuePropertyBag);
                        break;
                    case ControlType.String:
                    {
                        // String controls update only from string parameters. A plain string
                        // property takes the text directly, while a text-and-font property gathers
                        // text and font attributes through its Bag2FX IDs.
                        if (par.ValueType == ParameterType.String)
                        {
                            if (data.BagProp[propcount] as ValuePropertyString != null)
                                (data.BagProp[propcount] as ValuePropertyString).Value =
                                    (par.InterpolatedValue(time) as TypedParameterValue<string>).Value;
                            else if (data.BagProp[propcount] as ValuePropertyTextAndFont != null)
                                SetTextAndFont(data.BagProp[propcount] as ValuePropertyTextAndFont, time, data.Bag2FX, iEP);
                        }
                        break; 
                    }    
                    case ControlType.Color:
                    {
                        // Colours refresh only when the control has exactly three parameters; the
                        // alpha parameter found through GetAlphaID is read separately.
                        if (control.ParameterIDs.Count == 3)
                        {
                            double r = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[0]), time);
                            double g = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[1]), time);
                            double b = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[2]), time);
                            double AlphaValue = 255; // default alpha value
                            // For title keyframe editor data, channels that are all below 1 are
                            // taken as 0..1 and scaled to 0..255. For example, (0.5, 0.2, 0)
                            // becomes (127.5, 51, 0), which a non-img hint in ParamsToColor
                            // truncates to 127, 51, 0.
                            if ((data as ITitleKeyframeEditorModel) != null && r < 1 && g < 1 && b < 1)
                            {
                                r = r * 255;
                                g = g * 255;
                                b = b * 255;
                            }   
                            bool bHasAlpha = (GetAlphaID(control, iEP, ref AlphaValue) != -1);
                            // The colour-space hint comes from the stored property, where
                            // DoInitControl copied it from the attribute.
                            System.Drawing.Color value = ParamsToColor((data.BagProp[propcount] as ValuePropertyColor).ColorSpaceHint, bHasAlpha, AlphaValue, r, g, b);

                            (data.BagProp[propcount] as ValuePropertyColor).Value = value;
                        }
                        break;
                    }
                    case ControlType.MaskColor:
                    {
                        if (control.ParameterIDs.Count == 3)
                        {
                            double min = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[0]), time);
                            double max = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[1]), time);
                            double invert = IParamererToDouble(iEP.GetParameter(control.ParameterIDs[2]), time);

                            // Invert is true only when the value equals 1 exactly.
                            MaskColorStruct mask_value = new MaskColorStruct
                            {
                                Min = min,
                                Max = max,
                                Invert = (invert == 1)
                            };
                            (data.BagProp[propcount] as ValuePropertyMaskColor).Value = mask_value;
                        }

                        break;
                    }
                    default:
                        // Unlisted types return without advancing propcount; DoInitControl builds
                        // nothing for them either.
                        return;
                }
            } // changing false

            // Labels get condition and activation handling only when the callback handled them.
            if (bHandled || control.Type != ControlType.Label)
            {
                bool isDefaultParam = true;
                
                // IsActive becomes true only when every existing parameter of the control is
                // activated; parameters the operator doesn't return are ignored.
                foreach (int parameterID in control.ParameterIDs)
                {
                    IParameter parameter = iEP.GetParameter(parameterID);
                    if (parameter != null)
                    {
                        isDefaultParam = isDefaultParam && parameter.IsActivated;
                    }
                }
                
                ConditionAction conditionAction = control.CheckConditions(iEP, time, data.Environment);
                // Hide hides the property. Disable disables it but keeps it visible. Otherwise it
                // is enabled, shown if allowed, and its active flag is set; Hide and Disable leave
                // IsActive as it was.
                switch (conditionAction)
                {
                    case ConditionAction.Hide:
                        data.BagProp[propcount].Visible = false;
                        bVisibleControl = false;
                        break;
                    case ConditionAction.Disable:
                        data.BagProp[propcount].Enabled = false;
                        bVisibleControl = true;
                        break;
                    default:
                        if (data.BagProp[propcount].IsSetVisibleByDefaultCondition)
                        {
                            data.BagProp[propcount].Visible = true;
                        }
                        data.BagProp[propcount].Enabled = true;
                        data.BagProp[propcount].IsActive = isDefaultParam;
                        bVisibleControl = true;
                        break;
                }
            }

            // IsKeyframesEnabled decides whether this control counts toward the group's keyframe
            // result, and it also sets the wrapper's own flag below.
            string strIsKeyframesEnabled = control.GetAttribute("IsKeyframesEnabled");
            if (!string.IsNullOrEmpty(strIsKeyframesEnabled))
            {
                controlKeyframeEnable = System.Convert.ToBoolean(strIsKeyframesEnabled);
            }
            //-- Keyframing
            if (control.Type != ControlType.Label)
            {
                // The stored inner property leads to its extended wrapper. Without one, no
                // keyframe state is pushed and keyframeEnabled stays true.
                ExtendedParameterValueProperty itePar = ExtendedParameterValuePropertyBase.FromSubProperty(data.BagProp[propcount]) as ExtendedParameterValueProperty;
                if (itePar != null)
                {
                    itePar.FrameLength = frameLength;
                    itePar.Duration = iEP.Duration;
                    // Keyframes are replaced only when the wrapper already holds a list.
                    if (itePar.Keyframes != null)
                    {
                        itePar.Keyframes = par.Keyframes;
                    }
                    if (itePar.EnableKeyframesProperty != null)
                    {
                        itePar.EnableKeyframesProperty.Value = par.KeyframesEnabled;
                    }
                    keyframeEnabled = par.KeyframesEnabled;
                    
                    if (!string.IsNullOrEmpty(strIsKeyframesEnabled))
                    {
                        itePar.IsKeyframesEnabled = System.Convert.ToBoolean(strIsKeyframesEnabled);
                    }

                    // The reset button is wanted unless IsNeedResetButton says false.
                    string strIsNeedResetButton = control.GetAttribute("IsNeedResetButton");
                    bool isNeedResetButton = true;
                    if (!string.IsNullOrEmpty(strIsNeedResetButton))
                    {
                        isNeedResetButton = System.Convert.ToBoolean(strIsNeedResetButton);
                    }

                    itePar.KeyframesEnabled = par.KeyframesEnabled;
                    itePar.Position = time;
                    // activate parameter
                    if (itePar.ActivateParameterProperty != null)
                    {
                        // bIsActive is ORed with whether this parameter is activated and not at
                        // its default, so one such control marks its group as having active
                        // children.
                        bIsActive |= (par.IsActivated && !data.BagProp[propcount].IsDefault);
                        itePar.ActivateParameterProperty.Value = par.IsActivated;
                        itePar.ActivateParameterProperty.ResetButtonVis = isNeedResetButton;
                        // For parameters that can be deactivated, the reset control shows when the
                        // parameter is off or not at its default, and only if reset buttons are
                        // wanted; an activated parameter at its default hides it.
                        if (par.CanDeactivate)
                            itePar.ActivateParameterProperty.Visible = (!itePar.ActivateParameterProperty.Value || !data.BagProp[propcount].IsDefault) && isNeedResetButton;
                    }
                }
            }
            // propcount advances in step with the entries DoInitControl registered; labels take a
            // slot only when the callback handled them.
            if (bHandled || control.Type != ControlType.Label)
            {
                propcount++;
            }
        }
    }
}
