using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One band of an audio equalizer shown as a single control: its frequency, Q and gain, each
    /// a numeric property of the effect. A change of any of the three is reported as a change of
    /// the band.
    /// </summary>
    public class EqBandValueProperty : ValuePropertyBase
    {
        private readonly ValuePropertyBase _valueFreq;
        private readonly ValuePropertyBase _valueQ;
        private readonly ValuePropertyBase _valueGain;

        public EqBandValueProperty(string id, string name, ValuePropertyBase valueFreq, ValuePropertyBase valueQ, ValuePropertyBase valueGain)
        {
            CustomizedControlType = "EqBand";
            ID = id;
            Name = name;
            _valueFreq = valueFreq;
            _valueQ = valueQ;
            _valueGain = valueGain;
            _valueFreq.ChangeEvent += OnBandValueChanged;
            _valueQ.ChangeEvent += OnBandValueChanged;
            _valueGain.ChangeEvent += OnBandValueChanged;
        }

        public ValuePropertyBase ValueFreq
        {
            get { return _valueFreq; }
        }

        public ValuePropertyBase ValueQ
        {
            get { return _valueQ; }
        }

        public ValuePropertyBase ValueGain
        {
            get { return _valueGain; }
        }

        private void OnBandValueChanged(ValuePropertyBase sender, string propertyName)
        {
            OnChange(this, propertyName);
        }
    }
}
