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
    /// Short-lived, fast-shrinking puffs drawn behind a booster.
    /// </summary>
    class BoosterExhaustParticleSystem : ParticleSystem
    {
        public BoosterExhaustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/explosion";

            settings.MaxParticles = 3000;

            // Each puff lives only 0.05 seconds, so the exhaust trail stays very short.
            settings.Duration = TimeSpan.FromSeconds(.05);

            settings.MinHorizontalVelocity = 1;
            settings.MaxHorizontalVelocity = 1;

            settings.MinVerticalVelocity = 1;
            settings.MaxVerticalVelocity = 1;

            settings.EndVelocity = .5f;

            // Both colour limits are fully opaque; particles range from white to gray.
            settings.MinColor = new Color(Color.White, 1f);
            settings.MaxColor = new Color(Color.Gray, 1f);

            settings.MinRotateSpeed = -20;
            settings.MaxRotateSpeed = 20;

            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            // Particles start 20 to 30 units wide and end at 0, so each one shrinks to nothing
            // over its brief life.
            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;

            // Use an additive blend mode, so that our particles are able
            // to light up their background when they overlap one another.
            //
            // To see what the particles look like without this setting,
            // try changing it to Blend.InverseSourceAlpha instead.
            settings.EmitterVelocitySensitivity = 1.5f;
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
