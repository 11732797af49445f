/*
 * A transformer rewrites one XML element, a validator checks one, and a processor handles a whole
 * document, with shouldTransform deciding whether to transform.
 */
using rage.ToolLib.Logging;
using System.Xml.Linq;

namespace rage.Transform
{
    public interface ITransformer
    {
        TransformResult Transform(ILog log, XElement element);
    }

    public interface IValidator
    {
        ValidationResult Validate(XElement element);
    }

    public interface ITransformAndValidatorProcessor
    {
        bool Process(XDocument doc, bool shouldTransform);
    }
}
