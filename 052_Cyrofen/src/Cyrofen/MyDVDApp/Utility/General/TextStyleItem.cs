/*
 * Holds one text style (id, font family, size, color and bold, italic and underline flags). It is
 * read from or written to XML through the Ser-prefixed properties and shown in WPF through
 * converted views such as TextColor, TextWeight and TextDecoration. One set of fields backs both
 * kinds of property, so a deserialized item and a constructed one behave alike. Other get-only
 * properties turn the flags into TEXT_STYLE codes as uint. Selection is not stored here: a
 * delegate supplied through CurrentSelectedStyleIdHandler is asked for the selected id each time
 * IsSelected is read.
 */
using System.Windows.Media;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;


namespace Cyrofen.MyDVDApp.Utility.General
{
    [XmlRoot("TextStyleItem")]
    public sealed class TextStyleItem : BindableBase
    { 
        private string _fontFamilyName;
        private int _fontSize;
        private uint _fontColor;
        private bool _isBlod;
        private bool _isItalic;
        private bool _isUnderLine;

        private int _id;

        public delegate int SelectedTextStyleIdHandler();
        /// <summary>
        /// Set only from outside through CurrentSelectedStyleIdHandler; while it is null,
        /// IsSelected reports false.
        /// </summary>
        private SelectedTextStyleIdHandler _selectedTextStyleId;
        /// <summary>
        /// Title has only a getter and StyleTitle only a setter, so XmlSerializer writes neither,
        /// and items loaded from XML show this default until StyleTitle is assigned.
        /// </summary>
        private string _title = "Sample";

		//Need this constructor for seiralize as xml from file.
        public TextStyleItem()
        { }

        /// <summary>
        /// The IsBlack argument sets the bold flag, and all values are stored as given without
        /// checks.
        /// </summary>
        public TextStyleItem(int Id,string FontFamilyName,int FontSize,uint FontColor,
            bool IsBlack,bool IsItalic,bool IsUnderLine)
        {
            _id = Id;
            _fontFamilyName = FontFamilyName;
            _fontSize = FontSize;
            _fontColor = FontColor;
            _isBlod = IsBlack;
            _isItalic = IsItalic;
            _isUnderLine = IsUnderLine;
        }


        public string StyleTitle
        {
            set { _title = value; }
        }       


        public uint FontSize
        {
            get { return (uint)_fontSize; }
        }


        public uint FontBlodStyle
        {
            get { return (_isBlod)?(uint)TEXT_STYLE.TXT_SHP_STYLE_BOLD: 
                (uint)TEXT_STYLE.TXT_SHP_STYLE_REGULAR; }
        }

        public string FontFamily
        {
            get { return _fontFamilyName; }
        }


        public uint FontItalicStyle
        {
            get
            {
                return (_isItalic) ? (uint)TEXT_STYLE.TXT_SHP_STYLE_ITALIC :
                (uint)TEXT_STYLE.TXT_SHP_STYLE_NO_ITALIC;
            }
        }


        public uint FontUnderlineStyle
        {
            get
            {
                return (_isUnderLine) ? (uint)TEXT_STYLE.TXT_SHP_STYLE_UNDERLINE :
                (uint)TEXT_STYLE.TXT_SHP_STYLE_NO_UNDERLINE;
            }
        }
        public uint FontColor
        {
            get { return _fontColor; }
        }

        public int StyleId
        {
            get { return _id; }
        }


        /// <summary>
        /// Only the Ser properties have both accessors, so they alone make up the XML: id, family,
        /// color and size as child elements, and the three flags as attributes of TextStyleItem.
        /// </summary>
        [XmlElement("Id")]
        public int SerId
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlElement("FontFamily")]
        public string SerFontFamilyName
        {
            get { return _fontFamilyName; }
            set { _fontFamilyName = value; }
        }

        [XmlElement("FontColor")]
        public uint SerFontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        [XmlElement("FontSize")]
        public int SerFontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        [XmlAttribute("IsBlod")]
        public bool SerIsBlod
        {
            get { return _isBlod; }
            set { _isBlod = value;  }
        }

        [XmlAttribute("IsItalic")]
        public bool SerIsItalic
        {
            get { return _isItalic; }
            set { _isItalic = value; }
        }

        [XmlAttribute("IsUnderLine")]
        public bool SerIsUnderLine
        {
            get { return _isUnderLine; }
            set { _isUnderLine = value; }
        }

        public FontFamily TextFontFamily
        {
            get { return new FontFamily(_fontFamilyName); }
        }

        public bool IsSelected
        {
            get 
            {
                if (_selectedTextStyleId == null)
                    return false;

                return (_selectedTextStyleId() == _id); 
            }
        }

        public string Title
        {
            get { return _title; }
        }

        public FontStyle TextStyle
        {
            get 
            {
                return (_isItalic) ? FontStyles.Italic : FontStyles.Normal; 
            }
        }

        public FontWeight TextWeight
        {
            get
            {
                // Bold maps to the Black weight, not to Bold.
                return (_isBlod) ? FontWeights.Black : FontWeights.Normal;
            }
        }

        public TextDecorationCollection TextDecoration
        {
            // A null decoration leaves the text undecorated in WPF.
            get { return (_isUnderLine) ? TextDecorations.Underline : null; }
        }
        public Brush TextColor
        {
            get
            {
                // The uint is read with red in the lowest byte, then green, then blue; the top
                // byte is ignored and the brush is opaque. For 0x00FF8000 this gives r = 0x00, g =
                // 0x80 and b = 0xFF, which is RGB 0, 128, 255.
                byte r = (byte)(_fontColor & 0xFF);
                byte g = (byte)((_fontColor >> 8) & 0xFF);
                byte b = (byte)((_fontColor >> 16) & 0xFF);

                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(r,g,b));
            }
        }

        public double TextSize
        {
            get { return _fontSize; }
        }

        public SelectedTextStyleIdHandler CurrentSelectedStyleIdHandler
        {
            set { _selectedTextStyleId = value; }
        }

        public bool IsValid()
		{
			// Makes an exact, case-sensitive match of the stored name against the font families
			// installed through System.Drawing, and returns false when nothing matches, including
			// when no name is set.
			foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
			{
				if (family.Name == _fontFamilyName)
                    return true;
			}

			return false;
		}

    }
}
