/*
 * Base particle emitter that owns a SpriteVertex array and draws it as camera-facing quads. update
 * passes the whole array to each effector in turn. It then clamps negative lifetimes to zero and
 * sets each particle's alpha to its remaining share of maxLifetime. draw queues every slot into a
 * QuadBatch created on first use and renders it with the particleEffect shader, using additive
 * blending and read-only depth. Subclasses supply particle creation and may override reset, update
 * and draw.
 */
using System;
using System.Collections.Generic;

//XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    class ParticleEmitter
    {
        public SpriteVertex[] particles;
        public Texture2D texture;
        public Random rand;
        public bool loop;
        public bool isPaused;
        
        public int maxParticles;
        public Vector3 rotation;
        public float maxLifetime;
        
        private Vector3 position;
        private Vector3 velocity;
        private Vector3 displacement;
        public Vector3 Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }
        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public Vector3 Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
            }
        }
        public Vector3 Displacement
        {
            get
            {
                return displacement;
            }
            set
            {
                displacement = value;
            }
        }
        public float particleSize = 2f;
        private QuadBatch quads;

        /// <summary>
        /// Applied in list order on each update, before the fade.
        /// </summary>
        public List<ParticleEffector> effectors = new List<ParticleEffector>();

        public ParticleEmitter()
        {
        }

        public void addEffector(ParticleEffector pEffector)
        {
            effectors.Add(pEffector);
        }

        /// <summary>
        /// Does nothing here; subclasses fill slot i.
        /// </summary>
        public virtual void CreateParticle(int i)
        {
        }

        /// <summary>
        /// Discards all particles; the new array is zeroed, so every slot starts with lifetime 0.
        /// </summary>
        public virtual void reset()
        {
            particles = new SpriteVertex[maxParticles];
        }

        public virtual void update(GameTime gameTime)
        {
            foreach (ParticleEffector effector in effectors)
            {
                effector.update(particles);
            }

            for (int i = 0; i < particles.Length; i++)
            {
                if (particles[i].lifeTime < 0)
                    particles[i].lifeTime = 0;
                // Alpha is 255·lifeTime/maxLifetime, truncated by the byte cast: 250 of 1000 gives
                // 63.
                particles[i].Color = new Color(particles[i].Color.R, particles[i].Color.G, particles[i].Color.B, (byte)(255 * (particles[i].lifeTime / this.maxLifetime)));
            }
        }
        public virtual void draw()
        {
            // Created on the first draw, when LoadContent can be given the graphics device.
            if (quads == null)
            {
                quads = new QuadBatch();
                quads.LoadContent(globals.graphics.GraphicsDevice);
            }
            globals.graphics.GraphicsDevice.BlendState = BlendState.Additive;
            // Particles are depth-tested against the scene but write no depth, so overlapping
            // sprites do not hide each other.
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            Matrix worldMatrix = Matrix.Identity;
            Matrix wvp = worldMatrix * globals.view * globals.proj;

            globals.effects["particleEffect"].Parameters["WorldViewProj"].SetValue(wvp);
            globals.effects["particleEffect"].Parameters["SpriteTexture"].SetValue(this.texture);

            foreach (EffectPass pass in globals.effects["particleEffect"].CurrentTechnique.Passes)
            {

                pass.Apply();

                // no point sprites: each particle is a camera-facing quad, drawn in batches of 1000
                for (int i = 0; i < particles.Length; i++)
                {
                    quads.QueueBillboard(ref particles[i].Position, new Vector2(particleSize), particles[i].Color);
                    // Flushes after every 1000 queued quads and after the last one, so 2500
                    // particles render as 1000, 1000 and 500. Every slot is queued, including
                    // those with zero lifetime and alpha 0.
                    if (i % 1000 == 999 || i == particles.Length - 1)
                    {
                        quads.RenderBatch(globals.graphics.GraphicsDevice);
                        quads.Reset();
                    }
                }
            }

            // Leaves the device in Default depth and NonPremultiplied blend state.
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            globals.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
        }
    }
}
