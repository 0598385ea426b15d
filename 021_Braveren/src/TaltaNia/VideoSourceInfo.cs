/*
 * Serializable pair of a video format and a starting frame time.
 */
using System;

namespace Braveren.TaltaNia
{
    [Serializable]
    public struct VideoSourceInfo
    {
        public VideoFormat VideoFormat;
        public MTime FrameStart;
    }
}
