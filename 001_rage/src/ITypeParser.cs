using System;

namespace rage
{
    /// <summary>
    /// Resolves the type named by a Type="..." entry.
    /// </summary>
    public interface ITypeParser
    {
        Type GetType(string value);
    }
}
