using System.Globalization;
using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// One titler keyframe, stored to and loaded from a Keyframe XML element.
    /// </summary>
    public class TitlerKeyframe
    {
        public double     Time;      //needs to convert in to XXXAniTime
        public TitlerValue      Value;     //If the TitlerKeyframeParamter is point , get the double value from this Point or int or double or bool or string (as applicable)
        public int        GroupID;   //Which group this frame belongs to?
        public bool       IsBlank;
        public bool       IsPasteStage;  //When true we store the propery in here (this is just a keepsake)..we delete were are done

        /// <summary>
        /// GroupID -1 marks a keyframe with no group.
        /// </summary>
        public TitlerKeyframe()
        {
            this.GroupID = -1;
        }

        /// <summary>
        /// Attributes that are missing keep their defaults, so GroupID is 0 here, not -1 as in the
        /// other constructor.
        /// </summary>
        public TitlerKeyframe(XmlElement ele)
        {
            if (ele.HasAttribute("Time"))
            {
                // ToXML formats with the current culture, which writes no group separators, so a
                // comma is read as the decimal separator and the value parses in any culture.
                this.Time = double.Parse(ele.GetAttribute("Time").Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            if (ele.HasAttribute("GroupID"))
            {
                // A malformed attribute throws a FormatException from Parse.
                this.GroupID = int.Parse(ele.GetAttribute("GroupID"));
            }
            if (ele.HasAttribute("IsBlank"))
            {
                this.IsBlank = bool.Parse(ele.GetAttribute("IsBlank"));
            }
            if (ele.HasAttribute("IsPasteStage"))
            {
                this.IsPasteStage = bool.Parse(ele.GetAttribute("IsPasteStage"));
            }

            // The value is read from the first child node, so it must be an element; whitespace or
            // text nodes before it give a null element.
            this.Value = new TitlerValue(ele.FirstChild as XmlElement);
        }

        public string ToXML()
        {
            // Booleans are written as "True" or "False", which bool.Parse reads back.
            string outputStr =  string.Format("<Keyframe Time=\"{0}\" GroupID=\"{1}\" IsBlank=\"{2}\" IsPasteStage=\"{3}\">", this.Time, this.GroupID, this.IsBlank, this.IsPasteStage);
            // Throws when Value is null.
            outputStr = outputStr + this.Value.ToXML();
            outputStr = outputStr + "</Keyframe>";
            
            return outputStr;
        }
    }
}
