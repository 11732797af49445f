/*
 * Holds the element a transformer returns; a null Result means the element was removed.
 */
using System.Xml.Linq;

namespace rage.Transform
{
    public class TransformResult
    {
        public XElement Result { get; set; }
    }
}
