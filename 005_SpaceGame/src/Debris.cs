using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// A burning piece thrown out of an explosion: flies on with its velocity (units per millisecond)
    /// and leaves a trail of fire and smoke until it burns out.
    /// </summary>
    public class Debris : GameObject
    {
        float remainingLifetime;
        float size;
        double smokeDelay = 0.0;

        public Debris(Model pModel, Vector3 pPosition, Vector3 pVelocity, Vector3 pViewerPosition, float pSize)
            : base(pModel, pPosition, Vector3.Zero, pVelocity, null, 0)
        {
            size = pSize;
            // Lifetime is in milliseconds: 100 per unit of size plus up to 500 at random, so a
            // piece of size 2 burns for 200 to 700 ms.
            remainingLifetime = pSize * 100 + (float)globals.rand.NextDouble() * 500;
        }

        protected override void update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            remainingLifetime -= elapsed;
            // The piece is removed before it moves or smokes, so its last frame leaves no trail.
            if (remainingLifetime <= 0)
            {
                remove();
                return;
            }
            Position += ac * elapsed;

            smokeDelay -= elapsed;
            if (smokeDelay <= 0)
            {
                ParticleEffects.CreateSmoke(Position, size, true);
                // Smoke is emitted at most once every 20 ms; a longer frame still gives only one
                // puff.
                smokeDelay = 20;
            }
        }
    }
}
