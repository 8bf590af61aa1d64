using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Base of the particle systems that GameLocic keeps in globals.particleSystems.
    /// Particles are added at a position with a velocity; Update ages them and retires
    /// those past their duration; Draw moves, turns, grows and fades them as the
    /// settings say and draws each as a textured quad facing the camera.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        private ParticleSettings settings = new ParticleSettings();
        private BasicEffect effect;
        private BlendState blendState = new BlendState();

        // Ring buffer of the live particles from firstActive up to firstFree;
        // Time holds a particle's age in seconds.
        private ParticleVertex[] particles;
        private int firstActive;
        private int firstFree;
        private VertexPositionColorTexture[] vertices;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            // Virtual call from the base constructor: it runs before any constructor body of the
            // derived class, so it cannot rely on fields set there.
            InitializeSettings(settings);
            // One slot always stays empty so that firstActive == firstFree means empty and never
            // full. MaxParticles 100 gives 101 slots and at most 100 live.
            particles = new ParticleVertex[settings.MaxParticles + 1];
            // Six vertices per particle: two triangles per quad.
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 6];

            effect = new BasicEffect(game.GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = content.Load<Texture2D>(settings.TextureName);

            blendState.ColorSourceBlend = blendState.AlphaSourceBlend = settings.SourceBlend;
            blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend = settings.DestinationBlend;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Adds a particle at position with velocity (times EmitterVelocitySensitivity, plus the
        /// settings' random velocity). timeOffset is its emission time relative to now in seconds:
        /// a negative value makes it that much older. Nothing is added while MaxParticles live.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity, float timeOffset = 0)
        {
            int next = (firstFree + 1) % particles.Length;
            if (next == firstActive)
                return;

            velocity *= settings.EmitterVelocitySensitivity;
            float horizontal = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, Random.Shared.NextSingle());
            double angle = Random.Shared.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, Random.Shared.NextSingle());

            particles[firstFree].Position = position;
            particles[firstFree].Velocity = velocity;
            // Four random bytes per particle. Draw reads R for the duration scale, G for size, B
            // for rotation speed and A for color.
            particles[firstFree].Random = new Color((uint)Random.Shared.Next());
            // A positive offset makes Time start negative. Draw skips the particle until its Time
            // passes zero.
            particles[firstFree].Time = -timeOffset;
            firstFree = next;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = firstActive; i != firstFree; i = (i + 1) % particles.Length)
            {
                particles[i].Time += elapsed;
            }
            // Retires only from the oldest end and stops at the first unexpired particle. A later
            // one that ends sooner stays in the ring until those before it go, and Draw skips it
            // meanwhile.
            while (firstActive != firstFree && particles[firstActive].Time >= settings.Duration.TotalSeconds)
            {
                firstActive = (firstActive + 1) % particles.Length;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            float duration = (float)settings.Duration.TotalSeconds;
            Matrix view = globals.view;
            // The first two columns of the view matrix are the camera's right and up axes in world
            // space.
            Vector3 right = new Vector3(view.M11, view.M21, view.M31);
            Vector3 up = new Vector3(view.M12, view.M22, view.M32);
            int count = 0;

            for (int i = firstActive; i != firstFree; i = (i + 1) % particles.Length)
            {
                ParticleVertex p = particles[i];
                // Randomness only speeds ageing: DurationRandomness 1 with R = 255 ages twice as
                // fast, so the particle ends at half the Duration.
                float age = p.Time * (1 + settings.DurationRandomness * p.Random.R / 255f);
                float n = age / duration;
                if (n < 0 || n >= 1)
                    continue;

                // The speed falls linearly to EndVelocity times the start speed over the duration.
                Vector3 position = p.Position + p.Velocity * duration * (n + (settings.EndVelocity - 1) * n * n / 2);
                // Halved because x and y below are half-extents, while the settings give edge
                // lengths.
                float size = MathHelper.Lerp(
                    MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, p.Random.G / 255f),
                    MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, p.Random.G / 255f), n) / 2;
                float rotation = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, p.Random.B / 255f) * age;
                Color color = Color.Lerp(settings.MinColor, settings.MaxColor, p.Random.A / 255f);
                // Fades in fast and out slowly.
                color.A = (byte)(color.A * MathHelper.Clamp(n * (1 - n) * (1 - n) * 6.7f, 0, 1));

                // Half-axes of the quad, turned by rotation within the camera plane.
                Vector3 x = (right * (float)Math.Cos(rotation) + up * (float)Math.Sin(rotation)) * size;
                Vector3 y = (up * (float)Math.Cos(rotation) - right * (float)Math.Sin(rotation)) * size;
                int v = count++ * 6;
                vertices[v] = new VertexPositionColorTexture(position - x + y, color, new Vector2(0, 0));
                vertices[v + 1] = new VertexPositionColorTexture(position + x + y, color, new Vector2(1, 0));
                vertices[v + 2] = new VertexPositionColorTexture(position + x - y, color, new Vector2(1, 1));
                // The two triangles share corners v and v + 2.
                vertices[v + 3] = vertices[v];
                vertices[v + 4] = vertices[v + 2];
                vertices[v + 5] = new VertexPositionColorTexture(position - x - y, color, new Vector2(0, 1));
            }
            // Returns before touching any device state when nothing is visible.
            if (count == 0)
                return;

            GraphicsDevice.BlendState = blendState;
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            // No culling, so the quads show whatever their winding.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            effect.View = view;
            effect.Projection = globals.proj;
            effect.CurrentTechnique.Passes[0].Apply();
            // Two triangles per visible particle, taken from the front of the vertex array only.
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, count * 2);
        }
    }
}
