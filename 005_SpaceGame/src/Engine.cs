/*
 * Applies engine flight values to the owning ship and emits exhaust particles from each engine
 * mount. Construction splits each mount's Vector4 into a local position (xyz) and a size (w) and
 * writes the flight values to the owner scaled by status. Every update writes them again unscaled.
 * UpdateTrailEffect turns elapsed time into a particle count with a carried remainder, switching
 * particle system and rate while the owner's Afterburner is boosting. The particles are spread
 * along the path each mount moved since the last call.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class Engine : ShipSystem
    {
        Cue engineSound;
        SpaceShip my_owner;
        bool my_has_engine_trails;
        float my_exhaust_time_remainder = 0;

        Matrix world;
        
        public List<Vector3> enginePositions = new List<Vector3>();
        public List<Vector3> lastEngineDisplacedPositions = new List<Vector3>();
        public List<float> engineSizes = new List<float>();
        float my_exhaust_particles_timing = 0.002f;

        public Engine(SpaceShip pOwner, float pMaxVel, float pAcceleration, float pRotationSpeed, List<Vector4> pEnginePositions)
        {
            Name = "";
            Owner = my_owner = pOwner;
            foreach (Vector4 v in pEnginePositions)
            {
                enginePositions.Add(new Vector3(v.X, v.Y, v.Z));
                // The last-position list starts with the same local coordinates and is kept
                // index-aligned with enginePositions and engineSizes.
                lastEngineDisplacedPositions.Add(new Vector3(v.X, v.Y, v.Z));
                engineSizes.Add(v.W);
            }
            MaxVel = pMaxVel;
            Acceleration = pAcceleration;
            RotationSpeed = pRotationSpeed;

            Owner.MaxVel = MaxVel * status;
            Owner.Acceleration = Acceleration * status;
            Owner.RotationSpeed = RotationSpeed * status;

            // Only these ship types emit trails; for any other type UpdateTrailEffect returns at
            // once.
            my_has_engine_trails =
                my_owner.shipType == ShipType.ConsortiumScout ||
                my_owner.shipType == ShipType.ConsortiumInterceptor ||
                my_owner.shipType == ShipType.ConsortiumBomber ||
                my_owner.shipType == ShipType.OutlawScout ||
                my_owner.shipType == ShipType.OutlawInterceptor ||
                my_owner.shipType == ShipType.OutlawBomber ||
                my_owner.shipType == ShipType.MilitaryScout ||
                my_owner.shipType == ShipType.MilitaryInterceptor ||
                my_owner.shipType == ShipType.MilitaryBomber ||
                my_owner.shipType == ShipType.ConsortiumBoss ||
                my_owner.shipType == ShipType.Drone ||
                my_owner.shipType == ShipType.SmallTransporter;
        }

        protected override void update(GameTime gameTime)
        {
            //adjust flight capabilities
            Owner.MaxVel = MaxVel;
            // These writes also overwrite whatever Afterburner set this frame, so update order
            // between the two systems decides the owner's final values.
            Owner.Acceleration = Acceleration;
            Owner.RotationSpeed = RotationSpeed;
            
            base.update(globals.gameTime);
        }

        public void UpdateTrailEffect(GameTime gameTime)
        {
            // No trails when the engine is destroyed (status 0 or below) or the owner is inactive;
            // time does not accumulate then.
            if(!my_has_engine_trails || status <= 0 || !my_owner.isActive)
            {
                return;
            }

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            my_exhaust_time_remainder += seconds;

            Afterburner afterburner = my_owner.GetSystem<Afterburner>();

            bool has_afterburner = afterburner != null;
            bool is_afterburner_active = has_afterburner && afterburner.IsAfterburnerActive;

            // The boost doubles the interval between particles, halving the rate from 500 to 250
            // per second per mount.
            float particle_timing = is_afterburner_active ?  my_exhaust_particles_timing * 2 : my_exhaust_particles_timing;

            Vector3 start_speed = -Owner.Forward * 200f;
            ParticleSystem my_used_system = is_afterburner_active ? globals.particleSystems["BoostExhaust"] : globals.particleSystems["Engine"];

            // With 0.0167 s accumulated and 0.002 s timing, 8 particles are emitted and 0.0007 s
            // carries over to the next call.
            int particle_count = (int)Math.Floor(my_exhaust_time_remainder / particle_timing);
            my_exhaust_time_remainder -= particle_count * particle_timing;

            for (int eng_pos_idx = 0; eng_pos_idx < enginePositions.Count; ++eng_pos_idx)
            {
                Vector3 particle_position = Owner.getDisplacedPosition(enginePositions[eng_pos_idx]);
                Vector3 last_particle_position = lastEngineDisplacedPositions[eng_pos_idx];

                DebugRenderer.Instance.AddCross(particle_position, Color.White, 5);

                for (int particle_idx = 0; particle_idx < particle_count; ++particle_idx)
                {
                    // Particle 0 sits at the current position and the last at the previous frame's
                    // position; a single particle uses the current one.
                    float lerp_amount = particle_count > 1 ? particle_idx / (float)(particle_count - 1) : 0f;
                    Vector3 particle_lerped_position = Vector3.Lerp(particle_position, last_particle_position, lerp_amount);
                    // The third argument steps back by one particle interval for each index,
                    // matching the interpolated positions.
                    my_used_system.AddParticle(particle_lerped_position, start_speed,
                        -particle_timing * particle_idx);
                }

                lastEngineDisplacedPositions[eng_pos_idx] = particle_position;
            }
        }

        public override void draw()
        {
        }

        public override void remove()
        {
            // Stops the cue only if it exists and is not disposed, before the base removal runs.
            if (engineSound != null && !engineSound.IsDisposed)
            {
                engineSound.Stop(AudioStopOptions.AsAuthored);
            }
            base.remove();
        }
    }
}
