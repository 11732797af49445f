/*
 * Settings for the entity model: a settable root and an entity types file name.
 */
using System;

namespace Visualization.Entities
{
    public interface IEntityConfig
    {
        String Root { get; set; }

        String EntityTypesFile { get;} 
    }
}
