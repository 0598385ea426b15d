/*
 * A factory for IPlayee objects. It can build one from a file name, a database Guid, a bare ID, or
 * a track and clip combined with a VideoFormat. CanCreatePlayee takes the same ID type as
 * CreatePlayee(ID).
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    public interface IPlayeeController : IPublicInterface
    {
        //Functions allowed for creating Players from filenames, document ids, etc.

        IPlayee CreatePlayee(string fileName);
        IPlayee CreatePlayee(Guid guidDB);
        IPlayee CreatePlayee(ID id);
        /// <summary>
        /// Takes the same track, clip and VideoFormat inputs as the overload below but without its
        /// bool, and returns a color-grade playee.
        /// </summary>
        IPlayee CreateColorGradePlayee(ID trackID, ID clipID, VideoFormat videoFormat);
        IPlayee CreatePlayee(ID trackID, ID clipID, VideoFormat videoFormat, bool bEntireTrackToPlay);
        /// <summary>
        /// Takes a sequence ID and a track ID with a VideoFormat and four display flags.
        /// </summary>
        IPlayee CreateTrackPlayee( ID seqID,ID trackID, VideoFormat videoFormat,bool isMaskObjectPreviewMode,bool isShowWholeObject, bool isMaskObjectSemiTransparent,bool is3DPreview );
        IPlayee CreateEWPInputPlayee(ID ewpID, ID clipID);                      // 用于EWP输入媒体的Playee
        bool CanCreatePlayee(ID id);
    }
}
