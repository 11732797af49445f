/*
 * Gives typed access to appSettings values. Every getter calls Get, which uses CallerMemberName to
 * read the key equal to the property's own name, so Port reads the key "Port". Nothing is cached:
 * each read goes back to the collection, and Port and IsBigEndian parse again every time.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Visualization.Categories;

namespace Visualization
{
    /// <summary>
    /// The program's settings, each read from the appSettings under its property's name; Root comes
    /// from the command line.
    /// </summary>
    public class AppConfig : ICategoryDataConfig
    {
        private readonly NameValueCollection m_settings;

        public AppConfig(NameValueCollection settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Not read from the settings; Program sets it from its second argument.
        /// </summary>
        public String Root { get; set; }
        public String Address { get { return Get(); } }
        /// <summary>
        /// A missing key gives null, and Int32.Parse then throws ArgumentNullException; a value
        /// that is not a number throws FormatException.
        /// </summary>
        public Int32 Port { get { return Int32.Parse(Get()); } }
        /// <summary>
        /// Accepts only true or false, in any case and with surrounding spaces; null throws.
        /// </summary>
        public Boolean IsBigEndian { get { return Boolean.Parse(Get()); } }
        public String CategoryMetaDataFile { get { return Get(); } }
        public String CategoryDataFile { get { return Get(); } }
        public String VolumeLimits { get { return Get(); } }
        public String DistanceRollOffScaleLimits { get { return Get(); } }
        public String OcclusionDampingLimits { get { return Get(); } }
        public String EnvironmentalFilterDampingLimits { get { return Get(); } }
        public String SourceReverbDampingLimits { get { return Get(); } }
        public String DistanceReverbDampingLimits { get { return Get(); } }
        public String EnvironmentalLoudnessLimits { get { return Get(); } }
        public String PitchLimits { get { return Get(); } }
        public String LpfCutoffLimits { get { return Get(); } }
        public String HpfCutoffLimits { get { return Get(); } }

        /// <summary>
        /// Renaming a property changes which key it reads.
        /// </summary>
        private String Get([CallerMemberName] String name = null)
        {
            return m_settings[name];
        }
    }
}
