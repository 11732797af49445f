// Stand-in for the outside tool library: parsing enum members by name.
using System;
using System.Linq;

namespace rage.ToolLib.Extensions
{
    public static class Enum<T> where T : struct
    {
        /// <summary>
        /// Throws on a value that is not a member's name.
        /// </summary>
        public static T Parse(string value)
        {
            string name = FindName(value, false);
            if (name == null)
            {
                throw new ArgumentException(string.Format("\"{0}\" is not a member of {1}", value, typeof(T).Name));
            }
            return (T)Enum.Parse(typeof(T), name);
        }

        /// <summary>
        /// Gives the default for a value that is not a member's name.
        /// </summary>
        public static T TryParse(string value, bool ignoreCase, T defaultValue)
        {
            string name = FindName(value, ignoreCase);
            return name == null ? defaultValue : (T)Enum.Parse(typeof(T), name);
        }

        private static string FindName(string value, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Enum.GetNames(typeof(T)).FirstOrDefault(name => string.Equals(name, value, comparison));
        }
    }
}
