using System;
using System.Collections.Generic;
using rage.Generator;

namespace rage.Reflection
{
    /// <summary>
    /// Supplies the preloaded types and creates generators of a resolved type.
    /// </summary>
    public interface IReflector
    {
        List<Type> getReflectedTypes();
        IGenerator CreateGenerator(Type generatorType);
    }
}
