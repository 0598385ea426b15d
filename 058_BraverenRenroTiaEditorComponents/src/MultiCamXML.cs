/*
 * Holds clip start times and item IDs per track for multi-camera XML data, and keeps each track's
 * clips ordered by begin time as they are added.
 */
using System;
using System.Collections.Generic;
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class XmlClipItem
    {
        public double begintime;
        public UInt32 ItemID;
        public XmlClipItem(double time, UInt32 ID)
        {
            begintime = time;
            ItemID = ID;
        }
    }

    class XmlTrackInfo
    {
        public List<XmlClipItem> ClipList = new List<XmlClipItem>();

        public XmlTrackInfo()
        {

        }

        /// <summary>
        /// Inserts before the first clip whose time is at least the new one, or else at the end:
        /// with times 1, 3, 5, adding 4 gives 1, 3, 4, 5, adding 6 appends, and an equal time goes
        /// before its match.
        /// </summary>
        public void AddItem(XmlClipItem item)
        {
            int pos = 0;
            for(int i = 0; i < ClipList.Count; i++) 
            {
                if (i == ClipList.Count - 1 && ClipList[i].begintime < item.begintime)
                {
                    pos = ClipList.Count;
                    break;
                }

                if(ClipList[i].begintime >= item.begintime)
                {
                    pos = i;
                    break;
                }                                
            }
            ClipList.Insert(pos, item);
        } 
    }
}
