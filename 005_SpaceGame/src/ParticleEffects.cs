/*
 * Spawns visual effects by adding particles to particle systems fetched by name from
 * globals.particleSystems. Most methods emit a fixed burst at one position with one velocity.
 * CreateExplosion and the fire and smoke helpers pick a small, normal or big system by size, and
 * CreateExplosion can also shake globals.camera, add a rumble and insert debris objects.
 * CreateNebular is throttled by a shared static countdown and is built to be called every frame.
 * CreateMuzzle draws its angles from this class's own Random, while the other random placements
 * use globals.rand.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class ParticleEffects
    {
        private static Random rand = new Random();
        /// <summary>
        /// Milliseconds left until CreateNebular emits again. It is shared by all callers and
        /// starts at 0, so the first call emits at once.
        /// </summary>
        private static int frequency;

        /// <summary>
        /// Size tiers: under 10 uses the small systems with 30 flash particles, 10 to under 100 the
        /// normal ones with 15, and 100 or more the big ones with 10. Smoke is always 5 particles.
        /// size becomes the tier value 1, 10 or 100, which scales the shake and the debris.
        /// </summary>
        public static void CreateExplosion(Vector3 pPosition, float pSize, Vector3 pVelocity, bool pWithDebris, bool pWithShake)
        {
            int numOfexplosions = 30;
            int numOfSmokes = 5;
            float size = pSize;

            ParticleSystem explosionEffect, smokeEffect;

            if (pSize < 10.0f)
            {
                size = 1;
                explosionEffect = globals.particleSystems["ExplosionSmall"];
                smokeEffect = globals.particleSystems["ExplosionSmokeSmall"];
                numOfexplosions = 30;
            }
            else if (pSize >= 10.0f && pSize < 100.0f)
            {
                size = 10;
                explosionEffect = globals.particleSystems["Explosion"];
                smokeEffect = globals.particleSystems["ExplosionSmoke"];
                numOfexplosions = 15;
            }
            else
            {
                size = 100;
                explosionEffect = globals.particleSystems["ExplosionBig"];
                smokeEffect = globals.particleSystems["ExplosionSmokeBig"];
                numOfexplosions = 10;
            }

            //shake
            if (pWithShake &&
                Vector3.Distance(pPosition, globals.camera.position) < 6000.0f)
            {
                // Shake falls linearly from size*0.1 at the blast to 0 at 6000 units. A big
                // explosion 3000 units away asks for 100*0.1*0.5 = 5, which setShake caps at 4,
                // for 500 ms.
                float distance = Vector3.Distance(pPosition, globals.camera.position);
                globals.camera.setShake(500, size * 0.1f * (1.0f - distance / 6000.0f));
                globals.Rumbles.AddExplosion(distance);
            }



            for (int i = 0; i < numOfexplosions; i++)
            {
                explosionEffect.AddParticle(pPosition, pVelocity);
            }

            for (int i = 0; i < numOfSmokes; i++)
            {
                smokeEffect.AddParticle(pPosition, pVelocity);
            }

            // Debris needs the global debug_showDebris switch, pWithDebris and the normal tier.
            // The eight pieces get velocities below 0.15 per axis: one in each quadrant of the XY
            // plane and one in each quadrant of the YZ plane.
            if (globals.debug_showDebris)
            {
                if (pWithDebris && pSize >= 10.0f && pSize < 100.0f)
                {
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3((float)globals.rand.NextDouble() * 0.15f, (float)globals.rand.NextDouble() * 0.15f, 0), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(-(float)globals.rand.NextDouble() * 0.15f, (float)globals.rand.NextDouble() * 0.15f, 0), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(0, (float)globals.rand.NextDouble() * 0.15f, (float)globals.rand.NextDouble() * 0.15f), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(0, (float)globals.rand.NextDouble() * 0.15f, -(float)globals.rand.NextDouble() * 0.15f), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3((float)globals.rand.NextDouble() * 0.15f, -(float)globals.rand.NextDouble() * 0.15f, 0), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(-(float)globals.rand.NextDouble() * 0.15f, -(float)globals.rand.NextDouble() * 0.15f, 0), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(0, -(float)globals.rand.NextDouble() * 0.15f, (float)globals.rand.NextDouble() * 0.15f), globals.camera.position, size));
                    globals.objects.InsertObject(new Debris(null, pPosition, new Vector3(0, -(float)globals.rand.NextDouble() * 0.15f, -(float)globals.rand.NextDouble() * 0.15f), globals.camera.position, size));
                }
            }
        }

        /// <summary>
        /// Uses thresholds different from CreateExplosion: 5000 or more picks the big system, 100
        /// or more the normal one, anything smaller the small one (size 500 gives Explosion). Emits
        /// one particle per call, with Vector3.Up as its velocity.
        /// </summary>
        public static void CreateFire(Vector3 pPosition, float pSize)
        {
            ParticleSystem fireEffect;
            if (pSize >= 5000.0f)
            {
                fireEffect = globals.particleSystems["ExplosionBig"];
            }
            else
                if (pSize >= 100.0f)
                {
                    fireEffect = globals.particleSystems["Explosion"];
            }
            else
            {
                fireEffect = globals.particleSystems["ExplosionSmall"];
            }

            for (int i = 0; i < 1; i++)
            {
                fireEffect.AddParticle(pPosition, Vector3.Up);
            }
        }

        /// <summary>
        /// Uses the same thresholds as CreateFire, and the fire particle, if requested, is added
        /// first. The small tier uses TrailSmokeSmall rather than ExplosionSmokeSmall.
        /// </summary>
        public static void CreateSmoke(Vector3 pPosition, float pSize, bool pWithFire)
        {
            if (pWithFire)
            {
                CreateFire(pPosition, pSize);
            }

            ParticleSystem smokeEffect;
            if (pSize >= 5000.0f)
            {
                smokeEffect = globals.particleSystems["ExplosionSmokeBig"];
            }
            else
                if (pSize >= 100.0f)
                {
                    smokeEffect = globals.particleSystems["ExplosionSmoke"];
            }
            else
            {
                smokeEffect = globals.particleSystems["TrailSmokeSmall"];
            }
            for (int i = 0; i < 1; i++)
            {
                smokeEffect.AddParticle(pPosition, Vector3.Up);
            }
        }

        /// <summary>
        /// The countdown drops by the elapsed milliseconds. When it reaches zero, one particle is
        /// emitted and the wait resets to 1000 - pDensity*10 ms, e.g. 500 ms for density 50.
        /// Density 100 or more gives a wait of zero or less, so a particle is emitted on every
        /// call.
        /// </summary>
        public static void CreateNebular(int pDensity)
        {
            frequency -= globals.gameTime.ElapsedGameTime.Milliseconds;
            if (frequency <= 0)
            {
                frequency = 1000 - pDensity * 10;
                for (int i = 0; i < 1; i++)
                {
                    // A whole-degree heading gives a horizontal unit direction (X=-sin, Z=-cos). Y
                    // is a random -45..44 degrees converted to radians but used directly as a
                    // height of about -0.79 to 0.77.
                    float number = MathHelper.ToRadians(globals.rand.Next(360));
                    Vector3 offset = Vector3.Zero;
                    offset.X = -(float)Math.Sin(number);
                    offset.Z = -(float)Math.Cos(number);
                    offset.Y = MathHelper.ToRadians(globals.rand.Next(90) - 45);
                    // Multiplying by a vector with three equal components scales the direction
                    // uniformly by a whole number from 0 to 3999, placing the particle around the
                    // camera with zero velocity.
                    globals.particleSystems["Nebular"].AddParticle(globals.camera.position + offset * new Vector3(globals.rand.Next(0, 4000)), Vector3.Zero);
                }
            }
        }

        /// <summary>
        /// Twenty Spark particles at one position and velocity; CreateSpark adds just one.
        /// </summary>
        public static void CreateSparks(Vector3 pPosition, Vector3 pVelocity)
        {
            for (int i = 0; i < 20; i++)
            {
                globals.particleSystems["Spark"].AddParticle(pPosition, pVelocity);
            }
        }

        public static void CreateSpark(Vector3 pPosition, Vector3 pVelocity)
        {
            globals.particleSystems["Spark"].AddParticle(pPosition, pVelocity);
        }

        public static void CreateImpact(Vector3 pPosition, Vector3 pVelocity)
        {
            for (int i = 0; i < 20; i++)
            {
                globals.particleSystems["Shield"].AddParticle(pPosition, pVelocity);
            }
        }

        /// <summary>
        /// Emits 11 rings (c = 0..10) of 5 particles, 55 in all. Ring radius shrinks from 1 to 0 as
        /// c rises while the ring moves to Z = -c*0.5, forming a cone 5 units long (c = 5 gives
        /// radius 0.5 at Z -2.5). Each point is turned about Y by pRotation and placed at
        /// pPosition.
        /// </summary>
        public static void CreateMuzzle(Vector3 pPosition, Vector3 pVelocity, float pRotation, float pSize)
        {
            Matrix rotMat;
            Matrix.CreateRotationY(pRotation, out rotMat);
            ParticleSystem muzzleEffect = globals.particleSystems["Muzzle"];
            for (int c = 0; c <= 10; ++c)
            {
                for (int d = 0; d < 5; ++d)
                {

                    float circle = (float)rand.NextDouble() * MathHelper.TwoPi;
                    Vector3 spherePosition = Vector3.Zero;
                    spherePosition.X = -(float)Math.Sin(circle) * (1.0f - c * 0.1f);
                    spherePosition.Y = -(float)Math.Cos(circle) * (1.0f - c * 0.1f);
                    spherePosition.Z = -c * 0.5f;
                    Vector3 pos;
                    Vector3.Transform(ref spherePosition, ref rotMat, out pos);
                    muzzleEffect.AddParticle(pos + pPosition, pVelocity);
                }
            }
        }
    }
}
