using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Provides access to subclips in master source 
    /// </summary>
    public interface IMediaClipCollection : IObjectSnapshot
    {
        /// <summary>
        /// Subclips are addressed by the ids returned from GetSubClipIds.
        /// </summary>
        IBaseClip GetSubClip(uint SubId);

        SubClipInfo GetSubClipInfo(uint subId);

        List<uint> GetSubClipIds();

        ISource GetMasterSource();

        /// <summary>
        /// Returns the scene beginning at start; GetScenes lists valid starts.
        /// </summary>
        SceneInfo GetSceneInfo(MTime start);

        List<MTime> GetScenes();
    }
}
