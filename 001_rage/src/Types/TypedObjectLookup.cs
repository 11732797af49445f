/*
 * Pairs a settable numeric Id with a list of compiled objects that each instance creates empty.
 */
using rage.Compiler;
using rage.Fields;
using rage.ToolLib;
using rage.ToolLib.Encryption;
using rage.ToolLib.Writer;
using System;
using System.Collections.Generic;

namespace rage.Types
{
    public class TypedObjectLookup
    {
        public List<CompiledObject> Objects { get; } = new List<CompiledObject>();
        public UInt32 Id { get; set; }
    }

}
