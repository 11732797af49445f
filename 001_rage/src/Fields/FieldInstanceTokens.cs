/*
 * Defines field instance tokens; its only member, tags, has value 0.
 */
using rage.Compiler;
using rage.ToolLib;
using rage.ToolLib.Encryption;
using rage.ToolLib.Logging;
using rage.ToolLib.Writer;

namespace rage.Fields
{
    public enum FieldInstanceTokens
    {
        tags = 0
    }
}
