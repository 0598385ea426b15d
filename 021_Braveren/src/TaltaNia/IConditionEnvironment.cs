using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Context that editor conditions are evaluated against: stereoscopy, feature, product and
    /// system information.
    /// </summary>
    public interface IConditionEnvironment
    {
        /// <summary>
        /// Stereoscopic
        /// </summary>
        StereoscopicType Stereoscopic { get; set; }

        /// <summary>
        /// FeatureMatrix
        /// </summary>
        ICollection<string> FeatureMatrix { get; set; }

        /// <summary>
        /// ProductInfo
        /// </summary>
        ICollection<string> ProductInfo { get; set; }

        /// <summary>
        /// SystemInfo
        /// </summary>
        ICollection<string> SystemInfo { get; set; }
    }
}
