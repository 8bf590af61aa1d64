using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// What a ParticleSystem's InitializeSettings sets: texture, how many particles,
    /// how long they live, how they move, turn, grow and blend.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;
        /// <summary>
        /// Sizes the ring (MaxParticles + 1 slots) and the vertex array (6 per particle). More live
        /// particles than this are never kept.
        /// </summary>
        public int MaxParticles;

        // Lifetime; each particle ages up to DurationRandomness times faster.
        public TimeSpan Duration;
        /// <summary>
        /// Duration 2 s with DurationRandomness 1 gives lifetimes between 1 s (Random.R = 255) and
        /// 2 s (R = 0).
        /// </summary>
        public float DurationRandomness;

        // Part of the velocity given to AddParticle that the particle keeps.
        public float EmitterVelocitySensitivity = 1;

        // Random velocity added in the horizontal plane and along the up axis.
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        // Speed at the end of the life relative to the start speed.
        public float EndVelocity = 1;

        /// <summary>
        /// Picked once per particle from its random A byte, not blended over time.
        /// </summary>
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        // Radians per second.
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        // Quad edge length in world units at the start and the end of the life.
        public float MinStartSize;
        /// <summary>
        /// Start and end size use the same random G byte, so a particle near the top of the start
        /// range is also near the top of the end range.
        /// </summary>
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;

        /// <summary>
        /// Used for both the color and the alpha channels of the blend state.
        /// </summary>
        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
