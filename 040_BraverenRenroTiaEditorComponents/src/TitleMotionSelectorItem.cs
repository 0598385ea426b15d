/*
 * Holds one selectable piece of title text, either a single character or a string, for a
 * data-bound control. Each setter stores its value only on a real change and then raises
 * PropertyChanged for that property and for every computed property that reads it, so Text,
 * Visible and Margin refresh without backing fields of their own. Compare and Merge let a holder
 * update an existing item from a freshly built one in place instead of replacing it.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;
using System.Windows;


namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TitleMotionSelectorItem : IItemsPanelItem, INotifyPropertyChanged
    {
        private bool _isSelected;
        private char _char;
        private int _Index;
        private string _strValue;
        private Motion3DSelectType _selectType;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Two items match by Index alone; character, string, selection and type are ignored. A
        /// null other never matches.
        /// </summary>
        public bool Compare(TitleMotionSelectorItem other)
        {
            if (other == null)
                return false;
            if (Index != other.Index)
                return false;
            return true;
        }
        /// <summary>
        /// Copies every field except Index, which Compare has just shown to be equal, and returns
        /// true; on a null or different-index item it changes nothing and returns false. Each
        /// copied setter raises its events only if the value differs.
        /// </summary>
        public bool Merge(TitleMotionSelectorItem other)
        {
            if (!Compare(other))
                return false;
            this.Character = other.Character;
            this.IsSelected = other.IsSelected;
            this.StringValue = other.StringValue;
            this.SelectType = other.SelectType;
            return true;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// Text and Visible are computed from the character, so their names are raised here too.
        /// </summary>
        public char Character
        {
            get { return _char; }
            set
            {
                if (_char != value)
                {
                    _char = value;
                    NotifyPropertyChanged("Character");
                    NotifyPropertyChanged("Text");
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index != value)
                {
                    _Index = value;
                    NotifyPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Character mode returns Hidden for whitespace, which keeps its layout slot, while Word
        /// and Line return Collapsed for an empty string, which takes no space; a null string is
        /// not "" and stays Visible, as does anything in Layer mode. Example: Line mode with
        /// StringValue "" gives Collapsed.
        /// </summary>
        public Visibility Visible
        {
            get
            {
                switch (_selectType)
                {
                    case Motion3DSelectType.Character:
                        if (Character == ' ' || Character == '\t' || Character == '\r' || Character == '\n')
                        {
                            return Visibility.Hidden;
                        }
                        break;
                    case Motion3DSelectType.Word:
                    case Motion3DSelectType.Line:
                        if (StringValue == "")
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Character mode shows the character as a one-letter string; every other mode shows
        /// StringValue.
        /// </summary>
        public string Text
        {
            get
            {
                switch (_selectType)
                {
                    case Motion3DSelectType.Character:
                        return Character.ToString();
                    default:
                        return _strValue;
                }
            }
        }

        public Motion3DSelectType SelectType
        {
            get { return _selectType; }
            set
            {
                if (_selectType != value)
                {
                    _selectType = value;
                    NotifyPropertyChanged("Text");
                    NotifyPropertyChanged("Visible");
                    NotifyPropertyChanged("Margin");
                }
            }
        }

        public string StringValue
        {
            get { return _strValue; }
            set
            {
                if (_strValue != value)
                {
                    _strValue = value;
                    NotifyPropertyChanged("Text");
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// Character pieces sit flush; other modes get 10 units on the right to separate words or
        /// lines.
        /// </summary>
        public Thickness Margin
        {
            get
            {
                if (_selectType == Motion3DSelectType.Character)
                    return new Thickness(0);
                else
                    return new Thickness(0, 0, 10, 0);
            }
        }
    }
}
