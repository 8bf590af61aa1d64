/*
 * Two particle systems make up a large explosion: slow, long-lived grey smoke that swells greatly,
 * and a short, brighter fireball drawn with additive blending. Each only overrides
 * InitializeSettings to fill ParticleSettings; emitting, updating and drawing come from
 * ParticleSystem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpaceGame
{
        #region Explosion Particle System

        /// <summary>
        /// Custom particle system for creating the big explosion effect.
        /// </summary>
        class BigExplosionSmokeParticleSystem : ParticleSystem
        {
            public BigExplosionSmokeParticleSystem(Game game, ContentManager content)
                : base(game, content)
            { }

            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "Content/Textures/smoke";

                // Upper bound on particles this smoke system holds at once.
                settings.MaxParticles = 500;

                settings.Duration = TimeSpan.FromSeconds(3);

                settings.MinHorizontalVelocity = 0;
                settings.MaxHorizontalVelocity = 375;

                // The range -75..375 lets a few puffs start downward, though most rise.
                settings.MinVerticalVelocity = -75;
                settings.MaxVerticalVelocity = 375;

                // Velocity ends at zero, so particles slow to a stop by the end of their life.
                settings.EndVelocity = 0;

                settings.MinColor = Color.LightGray;
                settings.MaxColor = Color.White;

                settings.MinRotateSpeed = -2;
                settings.MaxRotateSpeed = 2;

                // Every puff starts at size 75 and grows to between 750 and 1500, ten to twenty
                // times larger.
                settings.MinStartSize = 75;
                settings.MaxStartSize = 75;

                settings.MinEndSize = 750;
                settings.MaxEndSize = 1500;
            }
        }

        class BigExplosionParticleSystem : ParticleSystem
        {
            public BigExplosionParticleSystem(Game game, ContentManager content)
                : base(game, content)
            { }

            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "Content/textures/explosion";

                // Larger cap than the smoke, for a shorter one-second effect.
                settings.MaxParticles = 600;

                settings.Duration = TimeSpan.FromSeconds(1);
                settings.DurationRandomness = 0.1f;

                // The horizontal minimum of 150 makes every fireball particle fly outward.
                settings.MinHorizontalVelocity = 150;
                settings.MaxHorizontalVelocity = 225;

                settings.MinVerticalVelocity = -150;
                settings.MaxVerticalVelocity = 150;

                settings.EndVelocity = 0;

                settings.MinColor = Color.White;
                settings.MaxColor = Color.White;

                settings.MinRotateSpeed = -1;
                settings.MaxRotateSpeed = 1;

                settings.MinStartSize = 155;
                settings.MaxStartSize = 200;

                settings.MinEndSize = 750;
                settings.MaxEndSize = 1200;

                // Source alpha added onto the destination gives additive blending, so the fireball
                // brightens what lies behind it instead of covering it.
                settings.SourceBlend = Blend.SourceAlpha;
                settings.DestinationBlend = Blend.One;
            }
        }
        #endregion
}
