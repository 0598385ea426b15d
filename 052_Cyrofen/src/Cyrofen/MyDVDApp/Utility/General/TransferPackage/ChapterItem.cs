/*
 * A chapter mark read from or written to XML, with a label and a text time mark that ToSeconds
 * turns into seconds.
 */
using System;

using System.Xml.Serialization;

namespace Cyrofen.MyDVDApp.Utility.General.TransferPackage
{
    [XmlType("Chapter")]
    public sealed class ChapterItem
    {
        [XmlAttribute("name")]
        public string DisplayLabel { get; set; }
        [XmlAttribute("time")]
        public string timeMark { get; set; }
                
        public float ToSeconds()
        {
            //timeMark should be "00:00:00.00" format only
            double retTime = 0;

            string[] timeParts = timeMark.Split(':');
            // A time mark without exactly three colon-separated parts returns 0 instead of
            // throwing, so "90.5" counts as the title start.
            if (timeParts.Length == 3) //format check
            { 
                int hourValue = Convert.ToInt32(timeParts[0]);
                int minuteValue = Convert.ToInt32(timeParts[1]);
                double secondValue = Convert.ToDouble(timeParts[2]);

                // For example, "01:02:03.5" gives 1*3600 + 2*60 + 3.5 = 3723.5.
                retTime = (hourValue * 3600d + minuteValue * 60d + secondValue);
            }

            return (float)retTime;
        }
    }
}
