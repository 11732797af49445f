using Visualization.Core;

namespace Visualization.Voices
{
    /// <summary>
    /// Writes the physical voices to the console, a line a voice.
    /// </summary>
    public class PhysicalVoiceVisualizer : ModelVisualizer
    {
        public PhysicalVoiceVisualizer(IPhysicalVoiceModel model)
            : base("PhysicalVoices", VisualizationType.PhysicalVoiceData, model.Init, model.Reset, model.Visualize)
        {
            model.DataChanged += data => ConsoleText.WriteList("Physical voices", data);
        }
    }
}
