using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This is the path type for a keyframe. The keyframe default is none.
    /// </summary>
    [Serializable]
	public enum	GroupPathType { none, linear, bezier,
		// A free (unconstrained) curve, and the path presets that follow the keyframes.
		Free, KEYFRAME};
}
