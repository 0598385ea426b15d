/*
 * Query surface over a DVD project's structure: buckets, menus and their links, menu sequences,
 * PGC chains and anchors. Items are reached either by position, through a Count property and an
 * index-taking getter, or by uint UID. UID_Is* methods classify a UID, and the *_GetIndex methods
 * turn IDs or UIDs into positions. Lookups that yield more than one value return a bool and fill
 * out parameters.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IDVDProject : IObjectSnapshot, IImageSource
    {
        uint BucketCount { get; }
        IDVDBucket GetBucket(uint index);
        uint GetBucketIndex(ID bucketId);

        uint MenuCount { get; }
        IDVDMenu GetMenu(uint index);
        uint GetMenuIndex(ID menuId);

        bool UID_IsMenuLink(uint linkUID);
        bool UID_IsMenu(uint menuUID);
        /// <summary>
        /// Turns a link UID into the menu position and the link's position within that menu, usable
        /// with GetMenu and the menu's index-based link methods.
        /// </summary>
        bool MenuLinkUID_GetMenuAndLinkIndex(uint linkUID, out uint menuIndex, out uint linkIndex);

        /// <summary>
        /// Maps a renderer ID within one menu back to its link, giving both the link UID and the
        /// link index.
        /// </summary>
        bool MenuRenderID_GetLink(uint uMenuIndex, uint renderID, out uint linkUID, out uint uLinkIndex);

        bool Menu_IsUnreachable(uint uMenuIndex);

        bool Link_IsSelected(uint linkUID);

        uint Link_GetRenderID(uint linkUID);

        string Link_GetName(uint linkUID);

        uint Link_GetTargetUID(uint linkUID);

        eMenuButtonType Link_GetType(uint linkUID);

        uint Menu_GetMenuSequenceIndex(uint menuIndex);

        uint MenuSequenceCount { get; }

        uint MenuSequence_GetFirst(uint sequenceIndex);

        uint MenuSequence_GetLast(uint sequenceIndex);

        uint MenuSequence_GetActive();

        uint ProgramChainCount { get; }

        uint PGC_GetIndex(uint pgcUID);

        uint PGC_GetTargetUID(uint uPGCIndex);

        /// <summary>
        /// Returns the origin UID and also reports, through out parameters, the menu and link
        /// indices tied to that origin.
        /// </summary>
        uint PGC_GetOriginUID(uint uPGCIndex, out uint uMenuIndex, out uint uLinkIndex);

        bool PGC_IsStartSelected(uint uPGCIndex);

        bool PGC_IsEndSelected(uint uPGCIndex);

        uint PGC_GetNPrograms(uint uPGCIndex);

        uint PGC_Program_GetStartUID(uint uPGCIndex, uint uPGIndex);

        uint PGC_Program_GetEndUID(uint uPGCIndex, uint uPGIndex);

        bool UID_IsPGC(uint pgcUID);

        uint PGC_GetMenuSequenceIndex(uint pgcUID);

        bool Anchor_GetLinks(uint uAnchorUID, out List<uint> StartLinkUIDs, out List<uint> EndLinkUIDs);
                
        bool Anchor_GetProgramChains(uint uAnchorUID, 
                                     out List<uint> StartProgramChainUIDs, 
                                     out List<uint> EndProgramChainUIDs);

        /// <summary>
        /// Topmost variant of Anchor_GetProgramChains; both split the chain UIDs into start and end
        /// lists for the anchor.
        /// </summary>
        bool Anchor_GetTopmostProgramChains(uint uAnchorUID, 
                                            out List<uint> StartProgramChainUIDs, 
                                            out List<uint> EndProgramChainUIDs);
       
        bool AnchorList_GetInfo(out List<IAnchorInfo> Info);

        List<uint> Anchor_FindPGStart(uint uAnchorUID);
        List<uint> Anchor_FindPGEnd(uint uAnchorUID);

        bool UID_IsAnchor(uint UID);

        /// <summary>
        /// Inverse of Anchor_GetUID: turns an anchor UID into a bucket position and a position
        /// inside that bucket, which the per-bucket Anchor_ methods below take.
        /// </summary>
        bool AnchorUID_GetBucketAndAnchorIndex(uint anchorUID, out uint bucketIndex, out uint anchorIndex);

        string Anchor_GetLabel(uint anchorUID, bool start);

        uint Anchor_GetTopmostMenuSequenceIndex(uint anchorUID, bool start);

        /// <summary>
        /// Anchor_GetCount gives how many anchors one bucket has; the getters below take that
        /// bucket index plus an anchor index.
        /// </summary>
        uint Anchor_GetCount(uint uBucketIndex);

        MTime Anchor_GetPosition(uint uBucketIndex, uint uIndex);

        bool Anchor_IsSelected(uint uBucketIndex, uint uIndex);

        uint Anchor_GetUID(uint uBucketIndex, uint uIndex);

        uint Anchor_GetIndex(uint uBucketIndex, uint uAnchorUID);
    }
}
