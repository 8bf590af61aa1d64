/*
 * Sets up a particle system whose puffs live a tenth of a second. Each puff starts 10 to 15 units
 * wide and ends at size 0, is tinted between white and light gray, turns at up to 10 either way,
 * and is added onto the frame weighted by its alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Exhaust trail of a ship's engines when the afterburner is off.
    /// </summary>
    class EngineParticleSystem : ParticleSystem
    {
        public EngineParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/explosion";

            settings.MaxParticles = 3000;

            settings.Duration = TimeSpan.FromSeconds(.1);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 1;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 1;

            settings.EndVelocity = .5f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.LightGray;

            settings.MinRotateSpeed = -10;
            settings.MaxRotateSpeed = 10;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;

            settings.EmitterVelocitySensitivity = 1f;
            settings.SourceBlend = Blend.SourceAlpha;
            // A destination factor of One adds each particle's colour to what lies behind it, so
            // overlapping puffs grow brighter instead of hiding each other.
            settings.DestinationBlend = Blend.One;
        }
    }
}
