/*
 * Serializable keyframe direction: positive is 0, negative is 1.
 */
namespace Braveren.TaltaNia
{
    using System;

    [Serializable]
    public enum KeyframeDirection
    {
        positive = 0,
        negative = 1
    }
}
