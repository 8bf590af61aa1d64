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

        public List<ParticleEffector> effectors = new List<ParticleEffector>();

        public ParticleEmitter()
        {
        }

        public void addEffector(ParticleEffector pEffector)
        {
            effectors.Add(pEffector);
        }

        public virtual void CreateParticle(int i)
        {
        }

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
                particles[i].Color = new Color(particles[i].Color.R, particles[i].Color.G, particles[i].Color.B, (byte)(255 * (particles[i].lifeTime / this.maxLifetime)));
            }
        }
        public virtual void draw()
        {
            globals.graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
            globals.graphics.GraphicsDevice.RenderState.PointSize = particleSize;
            globals.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            globals.graphics.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
            globals.graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            globals.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
            globals.graphics.GraphicsDevice.RenderState.SeparateAlphaBlendEnabled = false;
            globals.graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
            globals.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Greater;
            globals.graphics.GraphicsDevice.RenderState.ReferenceAlpha = 0;
            globals.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            globals.graphics.GraphicsDevice.VertexDeclaration = globals.vDec;
            Matrix worldMatrix = Matrix.Identity;
            Matrix wvp = worldMatrix * globals.view * globals.proj;

            globals.effects["particleEffect"].Parameters["WorldViewProj"].SetValue(wvp);
            globals.effects["particleEffect"].Parameters["SpriteTexture"].SetValue(this.texture);

            globals.effects["particleEffect"].Begin();

            foreach (EffectPass pass in globals.effects["particleEffect"].CurrentTechnique.Passes)
            {

                pass.Begin();

                globals.graphics.GraphicsDevice.DrawUserPrimitives<SpriteVertex>(PrimitiveType.PointList, particles, 0, particles.Length / 3);

                globals.graphics.GraphicsDevice.DrawUserPrimitives<SpriteVertex>(PrimitiveType.PointList, particles, particles.Length / 3, particles.Length / 3);

                globals.graphics.GraphicsDevice.DrawUserPrimitives<SpriteVertex>(PrimitiveType.PointList, particles, (2*particles.Length) / 3, particles.Length / 3);

                pass.End();
            }

            globals.effects["particleEffect"].End();

            globals.graphics.GraphicsDevice.RenderState.PointSpriteEnable = false;
            globals.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            globals.graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            globals.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
