using Visualization.Core;

namespace Visualization.Voices
{
    /// <summary>
    /// Writes the virtual voices to the console, a line a voice.
    /// </summary>
    public class VirtualVoiceVisualizer : ModelVisualizer
    {
        public VirtualVoiceVisualizer(IVirtualVoiceModel model)
            : base("VirtualVoices", VisualizationType.VirtualVoiceData, model.Init, model.Reset, model.Visualize)
        {
            model.DataChanged += data => ConsoleText.WriteList("Virtual voices", data);
        }
    }
}
