/*
 * Plain holder for the values a category packet carries for one category; it has no logic, and the
 * tree visualizer prints it through ConsoleText.Describe.
 */
using System;

namespace Visualization.Categories
{
    /// <summary>
    /// One category's mix settings from a category packet.
    /// </summary>
    public class CategoryData
    {
        public String Name { get; set; }
        public Single Volume { get; set; }
        public Single DistanceRollOffScale { get; set; }
        public Single OcclusionDamping { get; set; }
        public Single EnvironmentalFilterDamping { get; set; }
        public Single SourceReverbDamping { get; set; }
        public Single DistanceReverbDamping { get; set; }
        public Single EnvironmentalLoudness { get; set; }
        /// <summary>
        /// The only signed integer here, so a pitch may be negative, while the two cutoffs range
        /// from 0 to 65535.
        /// </summary>
        public Int16 Pitch { get; set; }
        public UInt16 LpfCutoff { get; set; }
        public UInt16 HpfCutoff { get; set; }
    }
}
