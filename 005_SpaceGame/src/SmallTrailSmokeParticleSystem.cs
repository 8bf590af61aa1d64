/*
 * Configures a trail smoke particle system: up to 5000 particles using the smoke texture, each
 * living four seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpaceGame
{
    class SmallTrailSmokeParticleSystem : ParticleSystem
    {
        public SmallTrailSmokeParticleSystem(Game game, ContentManager content) : base(game, content)
        {
        }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/smoke";
            settings.MaxParticles = 5000;
            settings.Duration = TimeSpan.FromSeconds(4);
            // Horizontal and vertical velocities both range from -3 to 3, so puffs spread evenly
            // in every direction.
            settings.MinHorizontalVelocity = -3;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = -3;
            settings.MaxVerticalVelocity = 3;
            settings.EndVelocity = 0;
            
            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2.0f;
            settings.MaxRotateSpeed = 2.0f;

            // Puffs start large and grow only modestly, from 30–35 to 40–60.
            settings.MinStartSize = 30.0f;
            settings.MaxStartSize = 35.0f;

            settings.MinEndSize = 40.0f;
            settings.MaxEndSize = 60.0f;
        }
    }
}
