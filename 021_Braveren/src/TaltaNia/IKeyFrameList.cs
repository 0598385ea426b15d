/*
 * List of key frames that can find an index for a given time.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IKeyFrameList : IList<IKeyFrame>
    {
        uint FindIndex(MTime time);
    }
}
