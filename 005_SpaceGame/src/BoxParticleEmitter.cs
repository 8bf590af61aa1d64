/*
 * Emits particles at uniformly random points inside the axis-aligned box spanned by two corners.
 * Each update first runs the base emitter's effectors and alpha fade. Then, while looping and not
 * paused, every slot whose lifetime is zero gets a new random point, white color, no motion and
 * full lifetime. The particle array starts zeroed, so every slot is filled on the first looping
 * update.
 */
using System;

//XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    class BoxParticleEmitter : ParticleEmitter
    {
        private Vector3 positionStart;
        private Vector3 positionEnd;
        public Vector3 PositionStart
        {
            get
            {
                return positionStart;
            }
            set
            {
                positionStart = value;
            }
        }
        public Vector3 PositionEnd
        {
            get
            {
                return positionEnd;
            }
            set
            {
                positionEnd = value;
            }
        }
        public BoxParticleEmitter(Vector3 pPositionStart, Vector3 pPositionEnd, Vector3 pRotation, int pMaxLifeTime, Texture2D pTexture, float pSize, bool pLoop, int pMaxParticles)
        {
            texture = pTexture;
            PositionStart = pPositionStart;
            PositionEnd = pPositionEnd;
            // The emitter's own position starts at the first corner.
            Position = pPositionStart;
            rotation = pRotation;
            maxLifetime = pMaxLifeTime;
            particleSize = pSize;
            this.loop = pLoop;
            this.maxParticles = pMaxParticles;
            particles = new SpriteVertex[pMaxParticles];
            rand = new Random();
        }

        /// <summary>
        /// Each axis is drawn separately between the corners: start (0,0,0) and end (10,0,4) give X
        /// in 0–10, Y at 0 and Z in 0–4. This two-argument overload does not override the base
        /// CreateParticle(int).
        /// </summary>
        public void CreateParticle(int i, float pLifeTime)
        {
            particles[i].Position.X = PositionStart.X + (PositionEnd.X - PositionStart.X) * (float)rand.NextDouble();
            particles[i].Position.Y = PositionStart.Y + (PositionEnd.Y - PositionStart.Y) * (float)rand.NextDouble();
            particles[i].Position.Z = PositionStart.Z + (PositionEnd.Z - PositionStart.Z) * (float)rand.NextDouble();
            particles[i].Acceleration = Vector3.Zero;
            particles[i].Velocity = Vector3.Zero;
            particles[i].lifeTime = pLifeTime;
            particles[i].Color = Color.White;
        }

        public override void update(GameTime gameTime)
        {
            base.update(gameTime);
            if (loop && !isPaused)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    if (particles[i].lifeTime <= 0)
                    {
                        CreateParticle(i, maxLifetime);
                    }
                }
            }
        }

    }
}
