/*
 * Sets up an explosion effect of up to 5000 white particles. Each has a base life of two seconds,
 * a sideways speed of 20–30 and a vertical speed of ±20, and grows from size 10 to 100–200 while
 * spinning slowly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SpaceGame
{
   class ExplosionParticleSystem : ParticleSystem
   {
      public ExplosionParticleSystem(Game game, ContentManager content)
         : base(game, content)
      { }

      protected override void InitializeSettings(ParticleSettings settings)
      {
         settings.TextureName = "Content/textures/explosion";
         settings.MaxParticles = 5000;

         settings.Duration = System.TimeSpan.FromSeconds(2);
         settings.DurationRandomness = 1;

         settings.MinHorizontalVelocity = 20;
         settings.MaxHorizontalVelocity = 30;

         settings.MinVerticalVelocity = -20;
         settings.MaxVerticalVelocity = 20;

         settings.EndVelocity = 0f;

         settings.MinColor = Color.White;
         settings.MaxColor = Color.White;

         settings.MinRotateSpeed = -1;
         settings.MaxRotateSpeed = 1;

         settings.MinStartSize = 10;
         settings.MaxStartSize = 10;

         settings.MinEndSize = 100;
         settings.MaxEndSize = 200;

         // Source alpha with a destination factor of One adds each particle onto what is already
         // drawn, so overlapping particles brighten instead of covering each other.
         settings.SourceBlend = Blend.SourceAlpha;
         settings.DestinationBlend = Blend.One;

      }
   }
}
