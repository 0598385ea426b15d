using System;
using System.ComponentModel;
using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Base of the still-image operators (crop, rotate, straighten, flip, and the RTFx effects):
    /// each one names its operator id, says whether it changes the image, can be reset, copied
    /// and saved to XML, and tells its changes through PropertyChanged.
    /// </summary>
    public abstract class ImageOperator : IImageOperator
    {
        /// <summary>
        /// The ids of the operators the image editor treats by name. The RTFx ones are the
        /// engine's own still-image modules.
        /// </summary>
        public static readonly OperatorId CropID = new OperatorId(ImageOperatorManager._WPFEngineGuid, new Guid("0C1A7C80-2C7E-4B8C-8B2C-6F3C1E3D5A01"), Guid.Empty);
        public static readonly OperatorId RotateID = new OperatorId(ImageOperatorManager._WPFEngineGuid, new Guid("0C1A7C80-2C7E-4B8C-8B2C-6F3C1E3D5A02"), Guid.Empty);
        public static readonly OperatorId StraightenID = new OperatorId(ImageOperatorManager._WPFEngineGuid, new Guid("0C1A7C80-2C7E-4B8C-8B2C-6F3C1E3D5A03"), Guid.Empty);
        public static readonly OperatorId Image2dID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("81D21B11-B986-4e22-ABC6-77756FADE906"), ImageOperatorManager._RTFX1UIGuid);
        public static readonly OperatorId ImageCorrectionID = ModuleDef.ImageCorrection.ID;
        public static readonly OperatorId LensCorrectionID = ModuleDef.LensCorrection.ID;
        public static readonly OperatorId RedEyeID = ModuleDef.RedEye.ID;

        private bool _isUserDisabled;

        public abstract OperatorId ID { get; }

        public abstract string OperatorName { get; }

        public abstract bool IsActive { get; }

        /// <summary>
        /// Set when the user switched the operator off without removing it.
        /// </summary>
        public bool IsUserDisabled
        {
            get { return _isUserDisabled; }
            set
            {
                if (_isUserDisabled != value)
                {
                    _isUserDisabled = value;
                    OnPropertyChanged("IsUserDisabled");
                }
            }
        }

        public abstract void Reset();

        public abstract IImageOperator Clone();

        public abstract XmlElement ToXML(XmlDocument doc);

        public abstract bool FromXML(XmlElement xml);

        public virtual string Description
        {
            get { return OperatorName; }
        }

        /// <summary>
        /// Shows a value in the operator's parameter bag: the double parameter of that name
        /// (also one wrapped in a sub-bag) takes it.
        /// </summary>
        protected void SetDoubleParameter(ref ValuePropertyBag parameters, string name, double value)
        {
            ValueProperty<double> p = FindParameter(parameters, name) as ValueProperty<double>;
            if (p != null && p.Value != value)
                p.Value = value;
        }

        /// <summary>
        /// Selects the item of that index in the item list parameter of that name.
        /// </summary>
        protected void SetItemListParameter(ref ValuePropertyBag parameters, string name, int index)
        {
            ValuePropertyItemList p = FindParameter(parameters, name) as ValuePropertyItemList;
            if (p != null && p.SelectedItem != index)
                p.SelectedItem = index;
        }

        private static ValuePropertyBase FindParameter(ValuePropertyBag bag, string name)
        {
            if (bag == null)
                return null;
            foreach (ValuePropertyBase p in bag)
            {
                ValuePropertyBag sub = p as ValuePropertyBag;
                ValuePropertyBase found = sub != null ? FindParameter(sub, name) : (p.Name == name ? p : null);
                if (found != null)
                    return found;
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
