/*
 * Holds a duration, a frame rate and a text for a numerical text box, raising PropertyChanged when
 * any of them changes. ToString writes the data member fields as DataContract XML; FromString
 * reads them back, resets the frame rate to the fixed default of 100 and falls back to a default
 * instance when the text cannot be read. Equality and the hash code use the duration and frame
 * rate but not the text.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace Desktop
{
    //Class is only used for serializing and deserializing the out the ValueProperty 
    [DataContractAttribute()]
    public class NumericalTextBoxValue : INotifyPropertyChanged, IEquatable<NumericalTextBoxValue>
    {
        [DataMemberAttribute()]
        const double FRAMERATE = 100;//the default framerate

        [DataMemberAttribute()]
        string  _text;
        [DataMemberAttribute()]
        double _duration = 3;
        /// <summary>
        /// Not a data member, so it is absent from the XML; deserialization skips initializers and
        /// constructors, which is why FromString sets it again afterwards.
        /// </summary>
        double _frameRate = FRAMERATE;

        /// <summary>
        /// A new instance starts with a duration of 3 and a frame rate of 100, the same state
        /// FromString falls back to on failure.
        /// </summary>
        public NumericalTextBoxValue()
        {
            Duration = 3;
        }

        public Braveren.TaltaNia.MTime Duration
        {
            // The duration is stored as a double and converted to and from MTime through that
            // type's explicit conversions, so only the double goes into the XML.
            get { return (Braveren.TaltaNia.MTime)_duration; }
            set
            {
                if ((Braveren.TaltaNia.MTime)_duration!= value)
                {
                    _duration = (double)value;
                    OnPropertyChanged("Duration");
                }
            }
        }

        //The frame rate of the sequence
        public double FrameRate
        {
            get { return _frameRate; }
            set
            {
                if (_frameRate != value)
                {
                    _frameRate = value;
                    OnPropertyChanged("FrameRate");
                }
            }
        }
        
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            using (MemoryStream Memory = new MemoryStream())
            {
                DataContractSerializer Serializer = new DataContractSerializer(typeof(NumericalTextBoxValue));
                Serializer.WriteObject(Memory, this);
                Memory.Seek(0, SeekOrigin.Begin);
                string XmlAsString = new StreamReader(Memory).ReadToEnd();
                return XmlAsString;
            }
        }

        /// <summary>
        /// Unlike the other value types, read errors are swallowed here: any exception while
        /// reading yields a new default instance instead.
        /// </summary>
        public static NumericalTextBoxValue FromString(string serializedInfo)
        {
            using (MemoryStream Memory = new MemoryStream())
            using (StreamWriter Writer = new StreamWriter(Memory))
            {
                Writer.Write(serializedInfo);
                Writer.Flush();
                Memory.Seek(0, SeekOrigin.Begin);

                NumericalTextBoxValue NV = null;
                try
                {
                    DataContractSerializer Serializer = new DataContractSerializer(typeof(NumericalTextBoxValue));
                    NV = (NumericalTextBoxValue)Serializer.ReadObject(Memory);
                    // Deserialization leaves _frameRate at zero, so it is forced back to 100 here.
                    NV.FrameRate = FRAMERATE;
                }
                catch (Exception)
                {
                    // Example: text that is not this type's XML comes back as duration 3 and frame
                    // rate 100.
                    NV = new NumericalTextBoxValue();
                }

                return NV;
            }
        }
        public bool Equals(NumericalTextBoxValue other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Text is ignored, so two values with the same duration and frame rate but different
            // text compare equal.
            return other._duration.Equals(_duration) && other._frameRate.Equals(_frameRate);
        }
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != typeof(NumericalTextBoxValue))
                return false;

            return Equals((NumericalTextBoxValue)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked keeps the multiply by 397 wrapping on overflow instead of throwing in
                // a checked build.
                int hash = _duration.GetHashCode();
                hash = (hash * 397) ^ _frameRate.GetHashCode();
                return hash;
            }
        }

    }

}
