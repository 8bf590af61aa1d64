/*
 * Configures a small explosion by overriding InitializeSettings on the ParticleSystem base with
 * the explosion texture and small, short-lived particles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SpaceGame
{
    class SmallExplosionParticleSystem : ParticleSystem
    {
        public SmallExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/textures/explosion";

            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 5;
            settings.MaxHorizontalVelocity = 7.5f;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            settings.EndVelocity = 0;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;
            // The source colour, scaled by its alpha, is added to what is already drawn, so
            // overlapping particles brighten instead of covering each other.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Particles start at a fixed size of 2.5 and end between 25 and 50, ten to twenty
            // times larger.
            settings.MinStartSize = 2.5f;
            settings.MaxStartSize = 2.5f;

            settings.MinEndSize = 25;
            settings.MaxEndSize = 50;
        }
    }
}
