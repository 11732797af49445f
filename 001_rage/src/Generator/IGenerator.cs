using rage.ToolLib;
using rage.ToolLib.Logging;
using rage.Types;

namespace rage.Generator
{
    public interface IGenerator
    {
        /// <summary>
        /// Receives the target's arguments; false means the generator is not used.
        /// </summary>
        bool Init(ILog log, string workingPath, audProjectSettings projectSettings, ITypeDefinitionsManager typeDefinitionsManager, params string[] args);
    }
}
