/*
 * Holds the public side of the operator property bag: its bag-property list, the multimap from bag
 * names to FX parameter IDs, sub-bags, and group include/exclude settings. Bag values are
 * converted into ParameterValue objects for the operator in _iEP. Keyframe toolbar commands are
 * relayed as named change notifications on a ValuePropertyBag, and bag names can be looked up by
 * FX ID. A check reports whether one specific operator's mask position parameters all sit at their
 * maximum. _iEP, _Bag2FX and _BagProps are the shared state behind the conversions, the lookups
 * and the keyframe manipulator built for each page type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// This is the property bag for operator parameters.
    /// </summary>
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        #region Enumerations
        public enum GroupUsageActions
        {
            None,
            Include,
            Exclude
        }
        #endregion

        #region Properties

        public List<ValuePropertyBase> BagProp
        {
            get { return _BagProps; }
        }

        /// <summary>
        /// Each bag name maps to one or more FX parameter IDs; the ID lookups below compare only
        /// the first ID of each entry.
        /// </summary>
        public MultiMap<string, int> Bag2FX
        {
            get { return _Bag2FX; }
        }

        public Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags
        {
            get { return _SubBags; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so changes made through it affect the bag
        /// directly; the setter replaces the reference and may store null.
        /// </summary>
        public List<string> GroupUsageList
        {
            get { return _GroupUsageList; }
            set { _GroupUsageList = value; }
        }

        public GroupUsageActions GroupUsageAction
        {
            get { return _GroupUsageAction; }
            set { _GroupUsageAction = value; }
        }

        public delegate string ShapeDynamicNameHandler();
        #endregion

        #region Methods
        /// <summary>
        ///Convert value for a ValueProperty into a corresponding ParameterValue. 
        ///Only selected subset of types of ValuePropertyBase are supported, and the mapping between the types are fixed.
        /// </summary>
        ///<param name="valueprop">An object of one of the type(s) derived from ValuePropertyBase, containing a value to be converted.</param>
        public static ParameterValue NumericValuePropertyToParameterValue(ValuePropertyBase valueprop)
        {
            // Only double and int properties are mapped. Any other type, and null (which fails
            // both is checks), yields null, so callers must handle a null result.
            if (valueprop is ValuePropertyDouble)
                return new TypedParameterValue<double>(ParameterType.Double, (valueprop as ValuePropertyDouble).Value);

            if (valueprop is ValuePropertyInt)
                return new TypedParameterValue<int>(ParameterType.Int, (valueprop as ValuePropertyInt).Value);

            return null;
        }

        /// <summary>
        /// Channels come out as doubles in the 0-255 range. When the hint is "img" in any letter
        /// case, each is divided by 255, e.g. R=128 becomes about 0.502 and A=255 becomes 1.0. A
        /// null or empty hint keeps the raw 0-255 values.
        /// </summary>
        private void ColorToParameters(System.Drawing.Color col, string ColorSpaceHint, out double alpha, out double r, out double g, out double b)
        {
            alpha = col.A;
            r = col.R;
            g = col.G;
            b = col.B;
            if ((!string.IsNullOrEmpty(ColorSpaceHint)) && (ColorSpaceHint.ToLower() == "img"))
            {
                alpha = alpha / 255.0;
                r = r / 255.0;
                g = g / 255.0;
                b = b / 255.0;
            }
        }
        /// <summary>
        /// Builds values in a fixed order: text, font family, size, underline, italic, alignment,
        /// bold, then r, g, b and alpha, each included only if its EditMask bit is set. paramIDList
        /// must list parameter IDs in that same order, with the text at index 0, because startIndex
        /// walks it one slot per emitted value. Example: with only Fontsize and Color set, size
        /// reads paramIDList[1] and r, g, b read indexes 2, 3 and 4.
        /// </summary>
        private void GetTextAndFontParametersAndValues(ValuePropertyTextAndFont BagItem, IList<int> paramIDList, out IList<ParameterValue> valueList)
        {
            valueList = new List<ParameterValue>();
            ParameterValue p;

            p = new TypedParameterValue<string>(ParameterType.String, BagItem.Value.Text.Value);
            valueList.Add(p);

            // start with 1 due text has already been added
            int startIndex  = 1;

            if ((BagItem.EditMask &  ValuePropertyTextAndFont.EditMaskType.Fontfamily) != 0)
            {
                string family = BagItem.Value.FamilyName;
                // A missing family name is sent as an empty string rather than null.
                if (family == null)
                    family = "";
                p = new TypedParameterValue<string>(ParameterType.String, family);
                valueList.Add(p);
                // The family value does not read paramIDList, but the index still advances so
                // later values stay aligned with their IDs.
                startIndex++;
            }
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Fontsize) != 0)
            {
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                // ParmeterValueFromIParameter receives the parameter's metadata, so the size value
                // is built to match that parameter's own type.
                p = ParmeterValueFromIParameter(parameter, BagItem.Value.Size);
                valueList.Add(p);
                startIndex++;
            }
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Underline) != 0)
            {
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                // Boolean flags are sent as 1 for true and 0 for false.
                p = ParmeterValueFromIParameter(parameter, BagItem.Value.Underline ? 1 : 0);
                valueList.Add(p);
                startIndex++;
            }
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Italic) != 0)
            {
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                p = ParmeterValueFromIParameter(parameter, BagItem.Value.Italic ? 1 : 0);
                valueList.Add(p);
                startIndex++;
            }
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Alignment) != 0)
            {
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                // The alignment enum is sent as its underlying integer value.
                p = ParmeterValueFromIParameter(parameter,(int)BagItem.Value.Alignment);
                valueList.Add(p);
                startIndex++;
            }
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Bold) != 0)
            {
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                p = ParmeterValueFromIParameter(parameter, BagItem.Value.Bold ? 1 : 0);
                valueList.Add(p);
                startIndex++;
            }
            // One Color bit expands into three consecutive values (r, g, b), each consuming its
            // own slot in paramIDList.
            if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.Color) != 0)
            {
                double alpha, r, g, b;
                ColorToParameters(
                        BagItem.Value.Color,
                        BagItem.Value.ColorSpaceHint,
                        out alpha, out r, out g, out b
                        );
                IParameter parameter = _iEP.GetParameter(paramIDList[startIndex]);
                valueList.Add(ParmeterValueFromIParameter(parameter, r));
                startIndex++;
                parameter = _iEP.GetParameter(paramIDList[startIndex]);
                valueList.Add(ParmeterValueFromIParameter(parameter, g));
                startIndex++;
                parameter = _iEP.GetParameter(paramIDList[startIndex]);
                valueList.Add(ParmeterValueFromIParameter(parameter, b));
                startIndex++;
                // Alpha is emitted only when ColorAlpha is set together with Color, and it always
                // follows b.
                if ((BagItem.EditMask & ValuePropertyTextAndFont.EditMaskType.ColorAlpha) != 0)
                {
                    parameter = _iEP.GetParameter(paramIDList[startIndex]);
                    valueList.Add(ParmeterValueFromIParameter(parameter, alpha));
                    startIndex++;
                }
            }
        }
        #region KeyFrame Commands

        /// <summary>
        /// Each keyframe command handler casts its argument to ValuePropertyBag and raises
        /// NotifyChanged with a fixed command name; any other argument type, or null, is ignored
        /// without error.
        /// </summary>
        private void MotionTrackForwardCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("MotionTrackForward");
        }
        private void MotionTrackForwardStepCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("MotionTrackForwardStep");
        }
        private void MotionTrackBackwardCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("MotionTrackBackward");
        }
        private void MotionTrackBackwardStepCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("MotionTrackBackwardStep");
        }
        private void MotionTrackBothCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("MotionTrackBoth");
        }
        /// <summary>
        /// Sub-property deletion is relayed the same way, under the name "DeleteSubProp".
        /// </summary>
        private void DeleteSubPropCommandExecute(object parameter)
        {
            ValuePropertyBag vPB = parameter as ValuePropertyBag;
            if (vPB != null)
                vPB.NotifyChanged("DeleteSubProp");
        }
        #endregion
        #endregion
        

        /// <summary>
        /// Get a Bag name from FX ID. 
        /// </summary>
        /// <param name="id">ID of a FX. Should match one in the Bag2Id map. </param>
        /// <returns>Bag name. If the FX ID is not a valid value, an empty string is returned. </returns>
        public string GetBagValueID(int id)
        {
            // Scans keys in dictionary order and returns the first whose first mapped ID equals
            // id. If several bags share that ID, only one name comes back; use GetBagValueIDList
            // to get all of them.
            string result = string.Empty;
            foreach (string key in _Bag2FX.Keys)
            {
                if (_Bag2FX[key][0] == id)
                {
                    result = key;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same match rule as GetBagValueID but collects every matching key. The result is an empty
        /// list, not null, when nothing matches.
        /// </summary>
        public List<string> GetBagValueIDList(int id)
        {
            List<string> result = new List<string>();
            foreach (string key in _Bag2FX.Keys)
            {
                if (_Bag2FX[key][0] == id)
                {
                    result.Add(key);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false at once for any operator other than the one with this fixed three-part ID.
        /// For that operator, every position X and Y parameter must equal the max reported by
        /// GetNumericParameterInfo. Returns true when nothing disagrees, including when neither
        /// parameter is present.
        /// </summary>
        public bool IsShapeGroupPositionDefault()
        {
            IOperatorProperty op = _iEP;
            OperatorId OpId = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("CB98798E-99F9-4F48-B4FC-A50187F1CC2D"), new Guid("80A8011E-0C7B-4915-AB5D-239E18AB195E"));
            if (op.ID != OpId)
                return false;

            foreach (IParameter p in op.Parameters)
            {
                if ((p.ID == EffectGuidParameterIDs.MaskParameterID_PositionXID) || (p.ID == EffectGuidParameterIDs.MaskParameterID_PositionYID))
                {
                    double current, min, max, original;
                    op.GetNumericParameterInfo(p.ID, out current, out min, out max, out original);
                    TypedParameterValue < double> paraValue = null;
                    // Keyframed or inactive parameters are checked at every keyframe time;
                    // otherwise only the value at time 0 is checked.
                    if (p.KeyframesEnabled || !p.IsActivated)
                    {
                        foreach (Keyframe k in p.Keyframes)
                        {
                            // Values that are not TypedParameterValue<double> become null here and
                            // are skipped, so they cannot cause a false result.
                            paraValue = p.InterpolatedValue(k.key.Time) as TypedParameterValue<double>;
                            if (paraValue != null)
                            {
                                // This is an exact floating-point comparison, so a value only
                                // slightly below max counts as non-default.
                                if (paraValue.Value != max)
                                    return false;
                            }
                        }
                    }
                    else
                    {
                        paraValue = p.InterpolatedValue((MTime)0.0) as TypedParameterValue<double>;
                        if (paraValue != null)
                        {
                            if (paraValue.Value != max)
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        #region EventHandling

        public event EventHandler QueryCustomUI;
        public event EventHandler QueryAuto;

        public event EventHandler QueryStabilize;

        public event EventHandler QueryCustomUIModeless;
        public event EventHandler QueryActivateTool;
        public event EventHandler QueryMorphingTransition;

        public event EventHandler SubPropSelectIndexChanged;

        /// <summary>
        /// Re-raises the event with this bag as the sender, replacing the original sender. Does
        /// nothing when there are no subscribers.
        /// </summary>
        public void OnPropertySetted(object sender, PropertySettedArgs e)
        {
            if (PropertySetted != null)
            {
                PropertySetted(this, e);
            }
        }
        #endregion

        /// <summary>
        /// according to different panel, get different munipulator
        /// </summary>
        /// <param name="pageType"></param>
        /// <returns></returns>
        public KeyframeMunipulatorBase CreateMunipulator(PageType pageType = PageType.Base)
        {
            // The Mask page also passes the sub-property data (_subProps and _Bag2SubFX) to its
            // manipulator. Any unrecognised page type gets the same base manipulator as
            // PageType.Base.
            switch (pageType)
            {
                case PageType.Base:
                    return new KeyframeMunipulatorBase(_iEP, _Bag2FX, _BagProps);
                case PageType.PanAndZoom:
                    return new PAZKeyframeMunipulator(_iEP, _Bag2FX, _BagProps);
                case PageType.Mask:
                    return new MaskKeyframeMunipulator(_iEP, _Bag2FX,_subProps, _Bag2SubFX, _BagProps);
                default:
                    return new KeyframeMunipulatorBase(_iEP, _Bag2FX, _BagProps);
            }
        }
    }
}
