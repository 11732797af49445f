/*
 * Describes the settings a category data model reads: a settable root, the endianness flag, the
 * metadata and data file names, and one limits string per audio parameter such as volume, pitch
 * and filter cutoffs.
 */
using System;

namespace Visualization.Categories
{
    public interface ICategoryDataConfig
    {
        String Root { get; set; }
        Boolean IsBigEndian { get; }
        String CategoryMetaDataFile { get;}
        String CategoryDataFile { get;}
        String VolumeLimits { get; }
        String DistanceRollOffScaleLimits { get; }
        String OcclusionDampingLimits { get; }
        String EnvironmentalFilterDampingLimits { get; }
        String SourceReverbDampingLimits { get; }
        String DistanceReverbDampingLimits { get; }
        String EnvironmentalLoudnessLimits { get; }
        String PitchLimits { get; }
        String LpfCutoffLimits { get; }
        String HpfCutoffLimits { get; }
    }
}
