using Microsoft.Xna.Framework;

namespace SpaceGame
{
    /// <summary>
    /// A nebula or the star dust: density sprites of particle_size with the texture globals.textures[texture_name],
    /// drawn by a BoxParticleEmitter.
    /// A nebula fills a box of the given size (at least particle_size wide) around its position; its particles
    /// fade out as the camera comes nearer than min_distance to them, so that they do not cover the view.
    /// With min_distance 0 the cloud is star dust: its box moves with the camera and its particles fade with their
    /// distance to the camera.
    /// With loop, a particle that has faded out is born again somewhere in the box.
    /// </summary>
    public class Nebular : GameObject
    {
        private const float StarDustRange = 2000; // as far as the StarDustParticleEffector shows a particle

        private BoxParticleEmitter my_emitter;
        private float my_min_distance;

        public Nebular(string name, Vector3 position, Vector3 size, int density, bool loop, int particle_size, string texture_name, float min_distance)
        {
            Name = name;
            Position = position;
            my_min_distance = min_distance;
            // Half the box on each side. A nebula of size 1000 with particle_size 200 gets extent
            // 600, a box 1200 wide; star dust always gets a cube 4000 wide around the camera.
            Vector3 extent = min_distance == 0 ? new Vector3(StarDustRange) : (size + new Vector3(particle_size)) / 2;
            // This is the full lifetime, the fade span NearCameraEffector clamps to; star dust
            // uses 2000, its range.
            int max_lifetime = (int)(min_distance == 0 ? StarDustRange : min_distance);
            my_emitter = new BoxParticleEmitter(position - extent, position + extent, rotation, max_lifetime,
                globals.textures[texture_name], particle_size, loop, density);
            // Only one of the two effectors is used: the star dust fade or the near-camera fade.
            my_emitter.addEffector(min_distance == 0 ? (ParticleEffector)new StarDustParticleEffector() : new NearCameraEffector(min_distance));
            // All density particles are made at once, each with the full lifetime.
            for (int i = 0; i < density; i++)
                my_emitter.CreateParticle(i, max_lifetime);
        }

        protected override void update(GameTime gameTime)
        {
            base.update(gameTime);
            // Only star dust follows the camera. The box is re-centred before the emitter's
            // update, so particles born again this frame land around the camera's current
            // position.
            if (my_min_distance == 0)
            {
                my_emitter.PositionStart = globals.camera.position - new Vector3(StarDustRange);
                my_emitter.PositionEnd = globals.camera.position + new Vector3(StarDustRange);
            }
            my_emitter.update(gameTime);
        }

        public override void draw()
        {
            my_emitter.draw();
        }

        public override RenderPriority RenderPriority
        {
            get { return RenderPriority.Nebular; }
        }

        // hides the particles nearer to the camera than min_distance and fades them in over the next min_distance
        private class NearCameraEffector : ParticleEffector
        {
            private float my_min_distance;

            public NearCameraEffector(float min_distance)
            {
                my_min_distance = min_distance;
            }

            public override void update(SpriteVertex[] pParticles)
            {
                for (int i = 0; i < pParticles.Length; i++)
                {
                    float distance = Vector3.Distance(pParticles[i].Position, globals.camera.position);
                    // Recomputed from the distance every frame. With min_distance 500: at 400
                    // lifeTime is 0 (hidden), at 750 it is 250 (half faded in), from 1000 on it is
                    // 500 (full).
                    pParticles[i].lifeTime = MathHelper.Clamp(distance - my_min_distance, 0, my_min_distance);
                }
            }
        }
    }
}
