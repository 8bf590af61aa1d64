/*
 * Configures a particle system for very short-lived sparks. Each spark lives 0.25 s, with up to
 * 5000 alive at once, and starts with a random speed of ±50 on both axes. Sparks keep a fixed size
 * of 3, do not rotate, and are blended additively.
 */
namespace SpaceGame {
    #region Using Statements

    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content; 
    using Microsoft.Xna.Framework.Input;

    #endregion Using Statements

    /// <summary>
    /// Custom particle system for creating the fiery plasma explosions.
    /// </summary>
    class SparkParticleSystem : ParticleSystem {
        #region Methods
        # pragma warning disable 1591

        public SparkParticleSystem(Game game, ContentManager content)
            : base(game, content) { }


        protected override void InitializeSettings(ParticleSettings settings) {
            settings.TextureName = "Content/Textures/spark";

            // Upper bound on live sparks for this system.
            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(.25);

            settings.MinHorizontalVelocity = -50;
            settings.MaxHorizontalVelocity = 50;

            settings.MinVerticalVelocity = -50;
            settings.MaxVerticalVelocity = 50;

            // A value of 1 passes the emitter's full velocity on to new sparks.
            settings.EmitterVelocitySensitivity = 1f;

            settings.EndVelocity = 1;

            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 3;
            settings.MinEndSize = 3;
            settings.MaxEndSize = 3;

            // Source alpha with a destination factor of One adds spark colour to what is already
            // drawn, so overlapping sparks brighten.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;

        }
        # pragma warning restore 1591
        #endregion Methods


    }
}
