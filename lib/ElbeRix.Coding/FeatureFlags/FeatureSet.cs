using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Coding.FeatureFlags
{
    /// <summary>
    /// A set of switched-on features.
    /// </summary>
    public class FeatureSet
    {
        private readonly HashSet<FlowFeature> _features;

        public FeatureSet(IEnumerable<FlowFeature> features)
        {
            _features = new HashSet<FlowFeature>(features);
        }

        /// <summary>
        /// The features of this program on this machine: this build ships every feature switched on.
        /// </summary>
        public static FeatureSet Local { get; } = new FeatureSet(Enum.GetValues(typeof(FlowFeature)).Cast<FlowFeature>());

        public bool HasFeature(FlowFeature feature)
        {
            return _features.Contains(feature);
        }

        /// <summary>
        /// A copy of the switched-on features; changing it leaves the set as it is.
        /// </summary>
        public HashSet<FlowFeature> GetFeatureFlags()
        {
            return new HashSet<FlowFeature>(_features);
        }
    }
}
