/*
 * Reuses the spark particle system and changes only the color range of its sparks.
 */
namespace SpaceGame {
    #region Using Statements

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    #endregion Using Statements

    /// <summary>
    /// Blue sparks where a shot hits a shield: the sparks in blue.
    /// </summary>
    class BlueSparkParticleSystem : SparkParticleSystem {
        #region Methods
        # pragma warning disable 1591

        public BlueSparkParticleSystem(Game game, ContentManager content)
            : base(game, content) { }


        protected override void InitializeSettings(ParticleSettings settings) {
            // Calls the base first, so the two colors below replace the ones it set, and every
            // other spark setting stays as the base sets it.
            base.InitializeSettings(settings);

            settings.MinColor = Color.LightBlue;
            settings.MaxColor = Color.DeepSkyBlue;
        }
        # pragma warning restore 1591
        #endregion Methods
    }
}
