/*
 * Contract for transformers: Init configures one from string arguments and reports success, and
 * Transform converts an XML element into a TransformResult.
 */
using rage.ToolLib;
using rage.ToolLib.Encryption;
using rage.ToolLib.Logging;
using rage.Types;
using System.Xml.Linq;

namespace rage.Transform
{
    // interface for all transformers
    public interface IGeneralTransformer
    {
        bool Init(ILog log, params string[] args);
        TransformResult Transform(ILog log, XElement element, ITypeDefinition typeDefinition, audProjectSettings projectSettings);
    }
}
