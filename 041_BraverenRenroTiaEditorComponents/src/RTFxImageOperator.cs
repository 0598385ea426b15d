using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// A still-image operator done by an RTFx module of the engine: _RTFxID names the module,
    /// _MD holds its definition and parameter values, and GetRTFxEffect hands it to the
    /// renderer. The module's parameters are the operator's effect property.
    /// </summary>
    public class RTFxImageOperator : ImageOperator, IImageOperatorParameters
    {
        protected OperatorId _RTFxID;
        protected ModuleDef _MD;
        protected ValuePropertyBag _parameters;

        public RTFxImageOperator()
        {
        }

        public OperatorId RTFxID
        {
            get { return _RTFxID; }
        }

        public override OperatorId ID
        {
            get { return _RTFxID; }
        }

        public override string OperatorName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Active unless the user switched it off or the module is missing.
        /// </summary>
        public override bool IsActive
        {
            get { return !IsUserDisabled && GetRTFxEffect() != null; }
        }

        public override void Reset()
        {
            _MD = null;
            _MD = GetRTFxEffect();
            OnPropertyChanged("EffectProperty");
        }

        /// <summary>
        /// A new operator of the same kind, with the same parameter values.
        /// </summary>
        public override IImageOperator Clone()
        {
            RTFxImageOperator op = (RTFxImageOperator)System.Activator.CreateInstance(GetType());
            op.IsUserDisabled = IsUserDisabled;
            if (_MD != null && op.GetRTFxEffect() != null)
                op.EffectProperty = EffectProperty;
            return op;
        }

        /// <summary>
        /// Saves the module's id and parameters as an "RTFxEffect" element.
        /// </summary>
        public override XmlElement ToXML(XmlDocument doc)
        {
            XmlElement xml = doc.CreateElement("RTFxEffect");
            xml.SetAttribute("Engine", _RTFxID.Engine.ToString());
            xml.SetAttribute("Operator", _RTFxID.Operator.ToString());
            ModuleDef md = GetRTFxEffect();
            if (md != null && md.paramstring != null)
                xml.InnerXml = md.paramstring;
            return xml;
        }

        /// <summary>
        /// Takes the parameters of an element ToXML made (or of the first child of xml).
        /// </summary>
        public override bool FromXML(XmlElement xml)
        {
            XmlElement effect = xml.Name == "RTFxEffect" ? xml : xml.FirstChild as XmlElement;
            ModuleDef md = GetRTFxEffect();
            if (effect == null || md == null)
                return false;
            md.paramstring = effect.InnerXml;
            OnPropertyChanged("EffectProperty");
            return true;
        }

        /// <summary>
        /// The module's parameters as the engine's effect property; setting it takes over the
        /// values of another clip's effect.
        /// </summary>
        public virtual IOperatorProperty EffectProperty
        {
            get
            {
                ModuleDef md = GetRTFxEffect();
                return md != null ? md.param : null;
            }
            set
            {
                ModuleDef md = GetRTFxEffect();
                if (md == null || md.param == value)
                    return;
                md.param = value;
                OnPropertyChanged("EffectProperty");
            }
        }

        public virtual ModuleDef GetRTFxEffect()
        {
            return _MD;
        }

        #region IImageOperatorParameters

        public ValuePropertyBag Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// RTFx effects may be previewed at half resolution while they are edited.
        /// </summary>
        public virtual ImageOperatorEditFlags EditFlags
        {
            get { return ImageOperatorEditFlags.OptimzePreviewForSpeed; }
        }

        #endregion
    }
}
