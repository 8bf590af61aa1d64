namespace SpaceGame
{
    /// <summary>
    /// How strongly BloomComponent makes the bright parts of the screen glow.
    /// </summary>
    public class BloomSettings
    {
        public readonly string Name;

        // Brightness (0 to 1) from which a pixel starts to glow.
        public readonly float BloomThreshold;

        // Reach of the glow in quarter-resolution pixels.
        public readonly float BlurAmount;

        // Strength of the glow added to the screen; 0 draws no glow.
        public readonly float BloomIntensity;

        /// <summary>
        /// Values are not range-checked. The fields are readonly, so changing the look means
        /// choosing or building another instance. "Off" uses intensity 0, which adds no glow.
        /// </summary>
        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
        }

        /// <summary>
        /// [0] with the bloom option off, [1] with it on.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Off", 1, 0, 0),
            new BloomSettings("Default", 0.25f, 4, 1.25f),
        };
    }
}
