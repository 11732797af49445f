// Stand-in for the outside tool library: the log interface and a log that writes lines to the console.
using System;
using System.Collections.Generic;

namespace rage.ToolLib.Logging
{
    public enum ContextType
    {
        Element
    }

    public interface ILog
    {
        void Warning(string format, params object[] args);
        void Error(string format, params object[] args);
        void Information(string format, params object[] args);
        void PushContext(ContextType contextType, string context);
        void PopContext();
    }

    /// <summary>
    /// Writes each message on a line of its own, behind the innermost context.
    /// </summary>
    public class ConsoleLog : ILog
    {
        private readonly Stack<string> m_contexts = new Stack<string>();

        public void Warning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        public void Information(string format, params object[] args)
        {
            Write("Information", format, args);
        }

        public void PushContext(ContextType contextType, string context)
        {
            m_contexts.Push(contextType + " " + context);
        }

        public void PopContext()
        {
            m_contexts.Pop();
        }

        private void Write(string level, string format, object[] args)
        {
            string context = m_contexts.Count > 0 ? "[" + m_contexts.Peek() + "] " : string.Empty;
            Console.WriteLine(context + level + ": " + string.Format(format, args));
        }
    }
}
