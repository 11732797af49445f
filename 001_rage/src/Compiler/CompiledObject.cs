/*
 * Pairs an object's name with its offset, as CompiledObjectLookup reads them.
 */
using System;

namespace rage.Compiler
{
    public class CompiledObject
    {
        public string Name { get; set; }
        public UInt32 Offset { get; set; }
    }
}
