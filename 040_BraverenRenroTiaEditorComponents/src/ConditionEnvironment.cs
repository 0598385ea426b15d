using System.Collections.Generic;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// The environment an editor's conditions are checked against: the stereoscopic mode of the
    /// source, and the platform, product and system names (lower case) that conditions look up.
    /// </summary>
    public class ConditionEnvironment : IConditionEnvironment
    {
        public StereoscopicType Stereoscopic { get; set; }

        public ICollection<string> FeatureMatrix { get; set; } = new List<string>();

        public ICollection<string> ProductInfo { get; set; } = new List<string>();

        public ICollection<string> SystemInfo { get; set; } = new List<string>();
    }
}
