/*
 * Holds the sequence editing style choice: whether smart editing is on, whether a manually set
 * style is used, and the selected style number. Each setter raises PropertyChanged only on a real
 * change, and ToString and FromString turn the three data member fields into DataContract XML and
 * back for ValuePropertyEditingStyle. Unlike ComboBoxValue, all three fields take part in equality
 * and in the hash code.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace Desktop
{
    //Class is only used for serializing and deserializing the out the ValueProperty for the Sequence Editing Style
    [DataContractAttribute()]
    public class EditingStyleValue : INotifyPropertyChanged, IEquatable<EditingStyleValue>
    {
        /// <summary>
        /// The true initializer applies only to objects made with new; DataContractSerializer does
        /// not run constructors or field initializers, so a deserialized value gets this field from
        /// the XML alone.
        /// </summary>
        [DataMemberAttribute()]
        private bool _useSmartEditing = true;

        [DataMemberAttribute()]
        private bool _useManuallySetStyle;

        [DataMemberAttribute()]
        private int _selectedStyleNumber;

        public bool UseSmartEditing
        {
            get { return _useSmartEditing; }
            set
            {
                if (_useSmartEditing != value)
                {
                    _useSmartEditing = value;
                    OnPropertyChanged("UseSmartEditing");
                }
            }
        }

        public bool UseManuallySetStyle
        {
            get { return _useManuallySetStyle; }
            set
            {
                if (_useManuallySetStyle != value)
                {
                    _useManuallySetStyle = value;
                    OnPropertyChanged("UseManuallySetStyle");
                }
            }
        }

        public int SelectedStyleNumber
        {
            get { return _selectedStyleNumber; }
            set
            {
                if (_selectedStyleNumber != value)
                {
                    _selectedStyleNumber = value;
                    OnPropertyChanged("SelectedStyleNumber");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// ReadToEnd starts at the current position, which is the end after WriteObject, so the
        /// stream is rewound first.
        /// </summary>
        public override string ToString()
        {
            using (MemoryStream Memory = new MemoryStream())
            {
                DataContractSerializer Serializer = new DataContractSerializer(typeof(EditingStyleValue));
                Serializer.WriteObject(Memory, this);
                Memory.Seek(0, SeekOrigin.Begin);
                string XmlAsString = new StreamReader(Memory).ReadToEnd();
                return XmlAsString;
            }
        }
        /// <summary>
        /// Parse errors from ReadObject are not caught here and reach the caller.
        /// </summary>
        public static EditingStyleValue FromString(string serializedInfo)
        {
            using (MemoryStream Memory = new MemoryStream())
            using (StreamWriter Writer = new StreamWriter(Memory))
            {
                Writer.Write(serializedInfo);
                // Flush before the rewind so the whole text is in the memory stream when the
                // serializer reads it.
                Writer.Flush();
                Memory.Seek(0, SeekOrigin.Begin);

                DataContractSerializer Serializer = new DataContractSerializer(typeof(EditingStyleValue));
                return (EditingStyleValue)Serializer.ReadObject(Memory);
            }
        }
        public bool Equals(EditingStyleValue other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Two values are equal only when all three fields match.
            return other._useSmartEditing.Equals(_useSmartEditing) && 
                other._useManuallySetStyle.Equals(_useManuallySetStyle) && 
                other._selectedStyleNumber == _selectedStyleNumber;
        }
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != typeof(EditingStyleValue))
                return false;

            return Equals((EditingStyleValue)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: smart editing on (hash 1), manual style off (0) and style number 5 give
                // 1, then 1*397 ^ 0 = 397, then 397*397 = 157609 and 157609 ^ 5 = 157612.
                // unchecked keeps the multiplications wrapping on overflow even in a build with
                // overflow checking.
                int hash = _useSmartEditing.GetHashCode();
                hash = (hash * 397) ^ _useManuallySetStyle.GetHashCode();
                hash = (hash * 397) ^ _selectedStyleNumber;
                return hash;
            }
        }

    }

}
