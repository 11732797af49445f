// Stand-in for the outside tool library: the project settings, read from a ProjectSettings XML file.
using System.Linq;
using System.Xml.Linq;

namespace rage.ToolLib
{
    /// <summary>
    /// Reads &lt;ProjectSettings&gt;&lt;Platform tag="PC" isBigEndian="false"/&gt;...&lt;/ProjectSettings&gt;.
    /// The first platform listed starts as the current one.
    /// </summary>
    public class audProjectSettings
    {
        private readonly XElement[] m_platforms;
        private XElement m_currentPlatform;

        public audProjectSettings(string fileName)
        {
            m_platforms = XDocument.Load(fileName).Root.Elements("Platform").ToArray();
            m_currentPlatform = m_platforms.First();
        }

        /// <summary>
        /// An unknown tag leaves the current platform as it was.
        /// </summary>
        public void SetCurrentPlatformByTag(string tag)
        {
            m_currentPlatform = m_platforms.FirstOrDefault(platform => (string)platform.Attribute("tag") == tag) ?? m_currentPlatform;
        }

        public bool IsBigEndian()
        {
            return (bool)m_currentPlatform.Attribute("isBigEndian");
        }
    }
}
