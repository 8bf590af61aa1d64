/*
 * Asteroids drift along their yaw heading and spin by a fixed step each update, and each one sits
 * in a static list until it is removed. Setting Scale derives health from the average of the three
 * scale axes. It also rebuilds the collision sphere and view radius from the instanced model's
 * bounds, so the constructor must assign InstancedModelID and Position before Scale. Drawing goes
 * through the instanced renderer by model id, so draw is empty here. inflictDamage plays a hit
 * sound and spawns sparks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolarStruggle;
using SolarStruggle.col;

namespace SpaceGame
{
    public class Asteroid : GameObject
    {
        /// <summary>
        /// Each constructed asteroid adds itself here; it leaves the list only through remove(),
        /// which doExplode also calls.
        /// </summary>
        public static List<Asteroid> AllAsteroids = new List<Asteroid>();

        public float curHealth;
        public float maxHealth;
        public bool isInitialized;
        public Vector3 spin;

        /// <summary>
        /// Index into globals.instanced_renderer; UpdateCollisionImportance looks up the model
        /// bounds through it.
        /// </summary>
        private int my_instancing_model_id;
        public override Vector3 Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                // Example: scale (10,20,30) averages 20 and gives maxHealth 200. An average of 50
                // or more gives -1, which update treats as not alive, so the asteroid stops
                // moving.
                float scale = (value.X + value.Y + value.Z) / 3.0f;
                if (scale < 50.0f)
                {
                    maxHealth = scale * 10.0f;
                }
                else
                {
                    maxHealth = -1;
                }
                // Any rescale restores full health.
                curHealth = maxHealth;
                UpdateCollisionImportance();
            }
        }

        public void UpdateCollisionImportance()
        {
            float scale = (this.scale.X + this.scale.Y + this.scale.Z) / 3.0f;
            BoundingSphere model_bounds = globals.instanced_renderer.GetModelForIndex(my_instancing_model_id).Bounds;

            // The model radius is scaled by the average axis scale, e.g. radius 2 at scale 20
            // gives 40.
            BS_Radius = model_bounds.Radius * scale;
            Vector3 center = model_bounds.Center * scale + Position;
            ClearCollisionPoints();
            // A sphere is added only when the scaled bounds centre lies within BS_Radius + 50 of
            // the Y = 0 plane; otherwise the asteroid keeps no collision points after the clear.
            // The sphere sits at offset zero, not at the computed centre.
            if (Math.Abs(center.Y) < BS_Radius + 50)
            {
                AddCollisionSphere(Vector3.Zero, BS_Radius);
            }
            viewRange.Radius = BS_Radius;
        }

        public int InstancedModelID
        {
            get { return my_instancing_model_id; }
            set { my_instancing_model_id = value; }
        }
        public string my_model_name = "";
        public Asteroid(string model_name, Vector3 pPosition, Vector3 pRotation, Vector3 pSpin, float pSpeed, float pSize)
            : base()
        {
            AllAsteroids.Add(this);

            // Must come before the Scale assignment below, whose setter reads the model bounds
            // through this id.
            InstancedModelID = globals.instanced_model_id_map[model_name];
            my_model_name = model_name.ToLower();

            Name = "Asteroid";
            Position = pPosition;
            rotation = pRotation;
            spin = pSpin;
            CurVel = pSpeed;
            RotationSpeed = 0.02f;
            Model = null;
            Scale = new Vector3(pSize);

            isInitialized = true;

            viewRange.Center = Position;

            my_col_obj.CollisionCategory = eCollisionCategory.Cat1;
            // Bitwise complement of 1, which sets every category bit except the lowest.
            my_col_obj.CollidesCategory = (eCollisionCategory)(~1);
        }

        protected override void update(GameTime gameTime)
        {
            if (isInitialized)
            {
                // Movement and spin run only while curHealth is positive; the base update and
                // debug drawing still run.
                if (curHealth > 0)
                {
                    rotation += spin;
                    Vector3 direction = Vector3.Zero;
                    // Heading comes from yaw alone. Yaw 0 gives (0,0,-1), so the asteroid moves
                    // along -Z by CurVel units per update, whatever the elapsed time.
                    direction.X = -(float)Math.Sin(rotation.Y);
                    direction.Z = -(float)Math.Cos(rotation.Y);
                    direction *= CurVel;
                    Velocity = direction;
                    Position += Velocity;
                }
                // Passes globals.gameTime rather than the gameTime parameter.
                base.update(globals.gameTime);
                if (GameLocic.EnableDebugRenderer)
                {
                    foreach (CollisionGeomerty lGeom in my_col_obj.Geoms)
                    {
                        if (lGeom is CollisionSphere)
                        {
                            CollisionSphere lSphere = lGeom as CollisionSphere;
                            DebugRenderer.Instance.AddSphere(lSphere.DisplacedPosition, lSphere.Radius, Color.White);
                        }
                    }
                }
            }
        }

        protected override void CalculateWorldMatrix(out Matrix world_matrix)
        {
            // Scale first, then yaw and pitch (roll fixed at 0), then translation.
            world_matrix = Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0.0f)) * Matrix.CreateTranslation(Position);
        }

        public override void draw()
        {
        }

        public override void rotate(float pRotation)
        {
            // The input is scaled by RotationSpeed (0.02 from the constructor), so an input of 1.0
            // adds 0.02 radians of yaw.
            rotation.Y += pRotation * RotationSpeed;
        }

        /// <param name="pPosition">Position relative to asteroid that it was hit.</param>
        public void inflictDamage(float pDamage, Vector3 pPosition)
        {
            // The sound is positioned at this asteroid; sparks start at pPosition and inherit the
            // asteroid's velocity.
            globals.audioManager.Play3DCue("ArmorHit", this);
            ParticleEffects.CreateSparks(pPosition, Velocity);
        }

        private void doExplode()
        {
            // The explosion size scales with the collision radius, e.g. radius 40 gives 4000.
            ParticleEffects.CreateExplosion(Position, BS_Radius * 100, Velocity, false, true);
            remove();
        }

        public override void remove()
        {
            // Leaves the static list before the base removal runs.
            AllAsteroids.Remove(this);
            base.remove();
        }

        public override RenderPriority RenderPriority
        {
            get
            {
                return RenderPriority.Asteroid;
            }
        }
    }
}
