/*
 * Base hook that adjusts a particle array in place each frame; the star-dust variant ties particle
 * lifetime to distance from the camera.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class ParticleEffector
    {
        public Random rand;
        public virtual void update(SpriteVertex[] pParticles)
        {
        }
    }

    public class StarDustParticleEffector : ParticleEffector
    {
        public StarDustParticleEffector()
        {
            rand = new Random();
        }

        public override void update(SpriteVertex[] pParticles)
        {
            for (int i = 0; i < pParticles.Length; i++)
            {
                // Lifetime is 2000 minus camera distance, so a particle 500 units away gets 1500,
                // and one beyond 2000 gets a negative value.
                pParticles[i].lifeTime = 2000 - Vector3.Distance(pParticles[i].Position, globals.camera.position);
            }
        }
    }
}
