/*
 * A title read from or written to XML: a video's name and path, its chapter list, and a check for
 * a chapter at time zero.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Cyrofen.MyDVDApp.Utility.General.TransferPackage
{
    [XmlType("Title")]
    public sealed class TitleNode
    {
        [XmlAttribute("name")]
        public string titleFileName { get; set; }

        [XmlAttribute("videoPath")]
        public string titleFilePath{ get; set; } 

        /// <summary>
        /// Written as a Chapters element holding one Chapter element per item; stays null if no
        /// value is set.
        /// </summary>
        [XmlArray("Chapters")]
        [System.Xml.Serialization.XmlArrayItem("Chapter")]
        public List<ChapterItem> Chapters { get; set; }

        public bool HasChapter00()
        {
            bool bFound = false;
            // A null Chapters list gives false.
            if (Chapters != null)
            {
                foreach (Cyrofen.MyDVDApp.Utility.General.TransferPackage.ChapterItem  oneMark in Chapters)
                {
                    // This is an exact float comparison with zero, so "00:00:00.00" matches, and
                    // so does any malformed time mark, because ToSeconds returns 0 for those.
                    if (oneMark.ToSeconds() == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            return bFound;
        }

    }

}
