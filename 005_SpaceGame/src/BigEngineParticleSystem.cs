/*
 * Sets up a particle system whose sphere-textured particles live a quarter of a second, start 10
 * to 20 in size and grow to 30 to 40, are tinted between light gray and white, and do not spin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    class BigEngineParticleSystem : ParticleSystem
    {
        public BigEngineParticleSystem(Microsoft.Xna.Framework.Game game, ContentManager content)
            : base(game, content)
        { }

        // Set the properties for this system.
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/sphere";
            settings.MaxParticles = 50000;
            settings.Duration = System.TimeSpan.FromSeconds(0.25);
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 2;
            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 2;
            settings.EmitterVelocitySensitivity = 1.0f;
            settings.EndVelocity = 1.0f;
            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;
            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;
            settings.MinEndSize = 30;
            settings.MaxEndSize = 40;
            // SourceAlpha with One adds each particle's alpha-weighted colour to what is already
            // drawn, so overlapping particles brighten rather than cover each other.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
