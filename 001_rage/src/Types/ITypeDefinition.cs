using rage.Transform;
using System.Collections.Generic;

namespace rage.Types
{
    /// <summary>
    /// One object type; the transformer and validator may be null.
    /// </summary>
    public interface ITypeDefinition
    {
        string Name { get; }
        ITransformer Transformer { get; }
        IValidator Validator { get; }
        ITypeDefinition InheritsFrom { get; }
    }

    public interface ITypeDefinitionsLoader
    {
        string ClassPrefix { get; }
        string ClassIncludePath { get; }
        IDictionary<string, ITypeDefinition> TypeDefinitions { get; }
    }

    public interface ITypeDefinitionsManager
    {
    }
}
