/*
 * Sets up a particle system for brief flashes. Each particle lasts a tenth of a second, starts 2
 * to 3 units wide and ends 0.5 to 1 wide, is coloured between white and yellow, and is added onto
 * the frame weighted by its alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Short flash at a gun's muzzle; ParticleEffects.CreateMuzzle puts its particles in a cone.
    /// </summary>
    class MuzzleParticleSystem : ParticleSystem
    {
        public MuzzleParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/explosion";

            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(.1);

            // Every random velocity range is zero, so a particle moves only with the velocity it
            // is given when emitted, taken at full weight through the sensitivity of 1.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.EmitterVelocitySensitivity = 1f;

            settings.EndVelocity = 1;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.Yellow;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 2;
            settings.MaxStartSize = 3;
            settings.MinEndSize = .5f;
            settings.MaxEndSize = 1;

            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
