/*
 * Holds a combo box selection, an index plus its text, and raises PropertyChanged when either one
 * changes. ToString writes the object as DataContract XML and FromString reads it back, so a
 * ValuePropertyComboBox can store the value as text. Equality and the hash code use only the
 * selected index, so two values with the same index but different text count as equal.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace Desktop
{
    //Class is only used for serializing and deserializing the out the ValueProperty 
    [DataContractAttribute()]
    public class ComboBoxValue : INotifyPropertyChanged, IEquatable<ComboBoxValue>
    {
        /// <summary>
        /// Both fields carry the data member attribute, so they are what the XML holds; the public
        /// properties themselves are not serialized.
        /// </summary>
        [DataMemberAttribute()]
        private int _selectedValue;
        [DataMemberAttribute()]
        private string  _text;

        public int SelectedIndex
        {
            get { return _selectedValue; }
            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    OnPropertyChanged("SelectedIndex");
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
                    OnPropertyChanged("TextSettings");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when handlers are attached; each setter calls it only after
        /// storing a value that differs from the old one.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public override string ToString()
        {
            // Writing leaves the stream position at the end, so the seek back to the start is what
            // lets ReadToEnd return the XML instead of an empty string.
            using (MemoryStream Memory = new MemoryStream())
            {
                DataContractSerializer Serializer = new DataContractSerializer(typeof(ComboBoxValue));
                Serializer.WriteObject(Memory, this);
                Memory.Seek(0, SeekOrigin.Begin);
                string XmlAsString = new StreamReader(Memory).ReadToEnd();
                return XmlAsString;
            }
        }
        /// <summary>
        /// Malformed or foreign XML makes ReadObject throw, and nothing here catches it, so the
        /// exception reaches the caller.
        /// </summary>
        public static ComboBoxValue FromString(string serializedInfo)
        {
            using (MemoryStream Memory = new MemoryStream())
            using (StreamWriter Writer = new StreamWriter(Memory))
            {
                // Flush moves the writer's buffered text into the memory stream before the rewind;
                // without it the serializer could find the stream empty.
                Writer.Write(serializedInfo);
                Writer.Flush();
                Memory.Seek(0, SeekOrigin.Begin);

                DataContractSerializer Serializer = new DataContractSerializer(typeof(ComboBoxValue));
                return (ComboBoxValue)Serializer.ReadObject(Memory);
            }
        }
        public bool Equals(ComboBoxValue other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return other._selectedValue.Equals(_selectedValue);
        }
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type check means an instance of any derived type never compares equal to
            // this one.
            if (obj.GetType() != typeof(ComboBoxValue))
                return false;

            return Equals((ComboBoxValue)obj);
        }

        public override int GetHashCode()
        {
            return _selectedValue.GetHashCode();
        }
    }
}
