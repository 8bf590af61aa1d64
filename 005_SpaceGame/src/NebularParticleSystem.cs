using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpaceGame
{
    /// <summary>
    /// Huge, motionless, slowly growing background clouds.
    /// </summary>
    class NebularParticleSystem : ParticleSystem
    {
        public NebularParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/textures/smoke_blue";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(5);

            // Randomness spreads lifetimes around the 5 second base, so the clouds do not all fade
            // at the same moment.
            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.EndVelocity = 0;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // With every velocity at zero, particles stay where they are emitted. Only their size
            // changes, from 6000 to between 8000 and 12000.
            settings.MinStartSize = 6000;
            settings.MaxStartSize = 6000;

            settings.MinEndSize = 8000;
            settings.MaxEndSize = 12000;

            // Use an additive blend mode, so that our particles are able
            // to light up their background when they overlap one another.
            //
            // To see what the particles look like without this setting,
            // try changing it to Blend.InverseSourceAlpha instead.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
