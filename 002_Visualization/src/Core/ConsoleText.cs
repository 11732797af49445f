using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Visualization.Core
{
    /// <summary>
    /// Text for the console views; each view's output is written in one call so that lines from
    /// other threads do not cut into it.
    /// </summary>
    public static class ConsoleText
    {
        /// <summary>
        /// Every property of the data as Name=value.
        /// </summary>
        public static string Describe(object data)
        {
            return string.Join(" ", data.GetType().GetProperties().Select(property => property.Name + "=" + Convert.ToString(property.GetValue(data, null), CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The title with the count, then a line an item.
        /// </summary>
        public static void WriteList<T>(string title, IList<T> items)
        {
            var text = new StringBuilder(title + ": " + items.Count + Environment.NewLine);
            foreach (T item in items)
            {
                text.AppendLine("  " + Describe(item));
            }
            Console.Write(text);
        }
    }
}
