/*
 * Holds one entity's 32-bit id and its type name.
 */
using System;

namespace Visualization.Entities
{
    public class EntityData
    {
        public UInt32 Id { get; set; }

        public String Type { get; set; }
    }
}
