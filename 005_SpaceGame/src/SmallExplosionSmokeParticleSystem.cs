/*
 * Defines the per-particle vertex layout and the settings for a small explosion smoke effect.
 * ParticleVertex's element table describes how position, velocity, a random colour and a time
 * value are packed into each vertex. SmallExplosionSmokeParticleSystem only fills in
 * ParticleSettings for its base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpaceGame
{
    struct ParticleVertex
    {
        public Vector3 Position;
        /// <summary>
        /// Velocity is passed in the Normal slot, at byte offset 12.
        /// </summary>
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Offsets must follow the field order: 0 and 12 for the vectors, 24 for the packed 4-byte
        /// colour, and 28 for Time in the texture-coordinate slot. Changing a field means changing
        /// these offsets and SizeInBytes.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(
                0, VertexElementFormat.Vector3,
                VertexElementUsage.Position, 0),

            new VertexElement(
                sizeof(float) * 3, VertexElementFormat.Vector3,
                VertexElementUsage.Normal, 0),

            new VertexElement(
                sizeof(float) * (3 + 3), 
                VertexElementFormat.Color, 
                VertexElementUsage.Color, 0),

            new VertexElement(
                sizeof(float) * (3 + 3 + 1), 
                VertexElementFormat.Single,
                VertexElementUsage.TextureCoordinate, 0),
        };

        // note, we cannot use sizeof, because it won't be a constant. Instead
        // we provide the sizes manually here.
        public const int SizeInBytes = (3 + 3 + 1) * sizeof(float) + 4;
    }
    class SmallExplosionSmokeParticleSystem : ParticleSystem
    {
        public SmallExplosionSmokeParticleSystem(Game game, ContentManager content) : base (game,content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/smoke";

            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(3 );

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 12.5f;

            // Vertical speed ranges from -2.5 to 12.5, so most puffs drift upward.
            settings.MinVerticalVelocity = -2.5f;
            settings.MaxVerticalVelocity = 12.5f;

            settings.EndVelocity = 0;
            
            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2.0f;
            settings.MaxRotateSpeed = 2.0f;

            settings.MinStartSize = 2.5f;
            settings.MaxStartSize = 2.5f;

            // Puffs start at size 2.5 and grow 10 to 20 times over their three seconds, ending
            // between 25 and 50.
            settings.MinEndSize = 2.5f*10;
            settings.MaxEndSize = 2.5f*20;
        }
    }
}
