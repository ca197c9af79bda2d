using System.Drawing;

namespace valdedor
{
    /// <summary>
    /// Saved settings of the chroma key filter.
    /// </summary>
    public class ConfigChromaKey
    {
        public bool Enabled;
        public Color KeyColor;
        public float HueDistance;
        public float HueFeather;
        public float SaturationDistance;
        public float SaturationFeather;
        public float ValueDistance;
        public float ValueFeather;
    }
}
