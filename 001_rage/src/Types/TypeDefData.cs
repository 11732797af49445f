/*
 * Exposes a loader's class prefix, include path and type definitions as read-only properties that
 * read the loader on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rage.Types
{
    public class TypeDefData
    {
        private readonly ITypeDefinitionsLoader m_loader;

        public TypeDefData(ITypeDefinitionsLoader loader)
        {
            if (loader == null)
            {
                throw new ArgumentNullException("loader");
            }

            m_loader = loader;
        }

        public string ClassPrefix
        {
            get
            {
                return m_loader.ClassPrefix;
            }
        }

        public string ClassIncludePath
        {
            get
            {
                return m_loader.ClassIncludePath;
            }
        }

        public IEnumerable<ITypeDefinition> TypeDefinitions
        {
            get
            {
                // Only the Value of each entry is projected, and the query is lazy, so the
                // loader's collection is read when it is enumerated.
                return m_loader.TypeDefinitions.Select(typeDefEntry => typeDefEntry.Value);
            }
        }
    }
}
