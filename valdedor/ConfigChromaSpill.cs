using System.Drawing;

namespace valdedor
{
    /// <summary>
    /// Saved settings of the chroma spill suppression filter.
    /// </summary>
    public class ConfigChromaSpill
    {
        public bool Enabled;
        public Color KeyColor;
        public float EdgeDistance;
        public float EdgeFeather;
        public float MinSaturation;
        public float AlphaStrength;
    }
}
