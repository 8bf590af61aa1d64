/*
 * Configures explosion smoke by overriding InitializeSettings on the ParticleSystem base and
 * filling in the texture, particle cap, lifetime, velocity, colour, rotation and size ranges.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SpaceGame
{
    class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/smoke";

            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(3);

            // Horizontal speed spans 0 to 50, while vertical speed spans -10 to 50, so vertical
            // motion leans toward positive values.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 50;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 50;

            settings.EndVelocity = 0;

            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Start size is fixed at 10 and end size lies between 100 and 200, so each puff grows
            // ten to twenty times over its three-second duration.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 200;
        }
    }
}
