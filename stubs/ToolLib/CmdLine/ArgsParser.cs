// Stand-in for the outside tool library: splitting a command line into arguments.
using System.Collections.Generic;
using System.Text;

namespace rage.ToolLib.CmdLine
{
    public interface IArgsParser
    {
        string[] GetArgs(string commandLine);
    }

    /// <summary>
    /// Whitespace outside double quotes separates arguments, and the quotes go:
    /// Type="A.B, C" -x "y z" gives Type=A.B, C and -x and y z.
    /// </summary>
    public class ArgsParser : IArgsParser
    {
        public string[] GetArgs(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false, inArg = false;
            foreach (char c in commandLine)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    inArg = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (inArg)
                    {
                        args.Add(current.ToString());
                        current.Clear();
                        inArg = false;
                    }
                }
                else
                {
                    current.Append(c);
                    inArg = true;
                }
            }
            if (inArg)
            {
                args.Add(current.ToString());
            }
            return args.ToArray();
        }
    }
}
