/*
 * Projectiles are pooled game objects that are recycled instead of allocated per shot.
 * NewProjectile hands out an instance, reset fills in every per-shot field, and the object manager
 * then drives update and draw. NotifyRemovedFromObjectManager returns the instance to the static
 * pool. Each frame the projectile moves along a direction vector derived from its yaw, counts its
 * lifetime down, steers if it is a guided missile, and emits smoke. SpecialCollisionTest sweeps a
 * segment from the last to the current position and records a collision pair, and CollidesWith
 * turns hits on ships or asteroids into damage and ends the projectile.
 */
#region

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolarStruggle.col;
using Velronor.GUI.DebugMenu;

#endregion

namespace SpaceGame {
    public class Projectile : GameObject {
        /// <summary>
        /// Upper bound on kept instances; removed projectiles beyond this count are not pooled and
        /// are left to the garbage collector.
        /// </summary>
        private const int MaximumProjectilesPooled = 1000;
        /// <summary>
        /// Shared by every projectile; the stack is created with capacity equal to the cap, so
        /// pushes below the cap do not grow it.
        /// </summary>
        private static Stack<Projectile> ProjectilePool = new Stack<Projectile>(MaximumProjectilesPooled);

        /// <summary>
        /// Null means a plain shot: no smoke, no explosion and no model.
        /// </summary>
        private Ammunition ammo;
        /// <summary>
        /// Base damage: ships receive twice this value and asteroids once; reset also derives the
        /// marker size from it.
        /// </summary>
        private float strenght;
        private bool createSmoke;
        private bool createExplosion;
        public QuadBatchTexture texture;
        /// <summary>
        /// Billboard size in world units: a third of the texture's pixel size, using integer
        /// division, so a 64 px texture gives 21.
        /// </summary>
        private Vector2 size;
        /// <summary>
        /// When false, model-less, non-billboard projectiles are never queued to a quad batch and
        /// so are not drawn at all.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.Push Projectiles to QBs", DefaultBooleanNames.YesNo)]
        public static bool PushProjectileToQuadBatch = true;
        /// <summary>
        /// When set and no model is loaded, draw returns without drawing anything.
        /// </summary>
        public bool isBillboard;
        /// <summary>
        /// Remaining life in milliseconds; update subtracts frame milliseconds, and a value of zero
        /// or less means expired.
        /// </summary>
        private float lifetime;
        private float maxLifetime;
        public float Lifetime {
            get { return lifetime; }
            set { lifetime = value;}
        }
        public float MaxLifetime {
            get { return maxLifetime; }
            set { maxLifetime = value;}
        }
        /// <summary>
        /// Milliseconds until the next smoke puff may be spawned.
        /// </summary>
        private double smokeDelay = 0.0;
        /// <summary>
        /// Steered toward only by guided missiles, and only while the target's isAlive is true.
        /// </summary>
        private GameObject target;

        #region Projectile generation and pooling

        /// <summary>
        /// A popped instance still holds its previous shot's state until reset is called, so
        /// callers must call reset before use.
        /// </summary>
        public static Projectile NewProjectile() {
            return ProjectilePool.Count == 0 ? new Projectile() : ProjectilePool.Pop();
        }

        /// <summary>
        /// When the pool is already full, the instance is simply dropped.
        /// </summary>
        public static void PoolProjectile(Projectile p) {
            if (ProjectilePool.Count < MaximumProjectilesPooled)
                ProjectilePool.Push(p);
        }

        #endregion

        /// <summary>
        /// When false, expired projectiles stay in the manager; update stops advancing them along
        /// their velocity, and CollidesWith ignores them.
        /// </summary>
        [DebugMenuItemBoolean("Game.Remove Dead Projectiles", DefaultBooleanNames.YesNo)]
        public static bool RemoveProjectilesWhenDead = true;

        /// <summary>
        /// Reused by SpecialCollisionTest, which clears it first, so no list is allocated per call.
        /// </summary>
        private List<ICollidable> collidable_list = new List<ICollidable>(10);

        /// <summary>
        /// Travel direction computed from yaw (rotation.Y) only; update multiplies it by CurVel to
        /// get Velocity.
        /// </summary>
        private Vector3 my_direction_vector;

        /// <summary>
        /// Private, so instances come only from NewProjectile. The object is put in Cat2 and
        /// collides with every category except Cat2, which keeps projectiles from colliding with
        /// one another.
        /// </summary>
        private Projectile() {
            my_col_obj.CollisionCategory = eCollisionCategory.Cat2;
            my_col_obj.CollidesCategory = ~eCollisionCategory.Cat2;
            BS_Radius = 20;
            ClearCollisionPoints();
        }

        public void DumpCollisionStateToTrace() {
            my_col_obj.DumpStateToTrace();
        }

        /// <summary>
        /// Runs after base removal and returns this instance to the pool for reuse.
        /// </summary>
        public override void NotifyRemovedFromObjectManager() {
            base.NotifyRemovedFromObjectManager();
            PoolProjectile(this);
        }

        /// <summary>
        /// Sets lighting on the first effect of each mesh of the current Model. reset calls it only
        /// for missiles, after choosing the model.
        /// </summary>
        private void InitializeEffect() {
            foreach (ModelMesh mesh in Model.Meshes) {
                if (mesh.Effects[0] is BasicEffect) {
                    if (DefaultLighting)
                        ((BasicEffect)mesh.Effects[0]).EnableDefaultLighting();

                    ((BasicEffect)mesh.Effects[0]).PreferPerPixelLighting = true;
                    ((BasicEffect)mesh.Effects[0]).DirectionalLight0.Enabled = true;
                    ((BasicEffect)mesh.Effects[0]).SpecularColor = new Vector3(0.6f, 0.6f, 0.6f);
                    ((BasicEffect)mesh.Effects[0]).AmbientLightColor = new Vector3(0.5f, 0.5f, 0.5f);
                    ((BasicEffect)mesh.Effects[0]).SpecularPower = 30;
                } else {
                    // Non-BasicEffect shaders get global light colours and this object's shininess
                    // and specular power, looked up by parameter name.
                    mesh.Effects[0].Parameters["LightColor"].SetValue(globals.LightColor);
                    mesh.Effects[0].Parameters["AmbientLightColor"].SetValue(globals.AmbientLightColor);
                    mesh.Effects[0].Parameters["Shininess"].SetValue(shininess);
                    mesh.Effects[0].Parameters["SpecularPower"].SetValue(specularPower);
                }
            }
        }

        /// <summary>
        /// Overwrites every per-shot field, so a pooled instance keeps nothing from its last use.
        /// time_offset both moves the start point forward along the direction and shortens life:
        /// with MaxLifetime 2000 and time_offset 5, Lifetime is 1995 and the start is 5 direction
        /// lengths ahead, plus the further 8 added below.
        /// </summary>
        public void reset(QuadBatchTexture pTexture, bool pIsBillboard, Vector3 pPosition, Vector3 pRotation, float pVelocity,
                           GameObject pOwner, Ammunition pAmmunition,
                           float pStrenght, Vector3 pColor, Vector3 pScale, float pLifeTime, float pRotationSpeed, GameObject pTarget, float time_offset) {
            texture = pTexture;
            isBillboard = pIsBillboard;
            rotation = pRotation;
            my_direction_vector = Functions.getDirectionVector(rotation.Y);
            Position = pPosition + my_direction_vector * time_offset;
            // Stored speed is pVelocity times 60; for example, 5 gives CurVel 300, which update
            // scales by elapsed seconds.
            CurVel = pVelocity * 60f;
            Owner = pOwner;

            ammo = pAmmunition;
            strenght = pStrenght;
            color = pColor;
            Scale = pScale;
            target = pTarget;
            // Cleared so that a reused instance that was a missile does not keep its model for a
            // non-missile shot.
            Model = null;
            // The texture dictionary is keyed by the texture enum's string form, so the key must
            // be present in globals.textures.
            size = new Vector2(globals.textures[texture.ToString()].Width / 3, globals.textures[texture.ToString()].Height / 3);

            // Missile ammunition is cast to Missile to pick the model by missile type, and it
            // always emits smoke.
            if (ammo != null && ammo.type == AmmunitionTypes.missile) {
                createSmoke = true;
                Missile m = ammo as Missile;
                if (m.missiletype == MissileTypes.guided) {
                    Model = globals.models["Missile_Guided"];
                }
                else if (m.missiletype == MissileTypes.unguided) {
                    Model = globals.models["Missile_Unguided"];
                }
                else if (m.missiletype == MissileTypes.torpedo) {
                    Model = globals.models["Torpedo"];
                }
                InitializeEffect();
            } else {
                createSmoke = false;
            }

            // Only missiles and plasma balls explode on impact.
            if (ammo != null && (ammo.type == AmmunitionTypes.missile || ammo.type == AmmunitionTypes.plasmaBall)) {
                createExplosion = true;
            } else {
                createExplosion = false;
            }

            // MaxVel only limits accelerate and deaccelerate; reset can set CurVel higher
            // (pVelocity 10 gives 600).
            MaxVel = 500;

            Acceleration = 0.1f;
            RotationSpeed = pRotationSpeed;
            MaxLifetime = pLifeTime;
            Lifetime = MaxLifetime - time_offset;
            Position += my_direction_vector * 8;
            // Sets the start of the first collision sweep at the spawn point.
            LastPosition = Position;
            MarkerSize = new Vector2(strenght * 1.5f);
            isAlive = true;
        }

        /// <summary>
        /// The base call receives globals.gameTime rather than the gameTime parameter.
        /// </summary>
        protected override void update(GameTime gameTime) {
            base.update(globals.gameTime);
            if (smokeDelay > 0)
                smokeDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;

            float elapsedSeconds = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Velocity is rebuilt from direction and CurVel every frame, so a change made by
            // addVelocity lasts only until the next update.
            Velocity = my_direction_vector * CurVel;

            // Uses the integer Milliseconds field of globals.gameTime, so a 16.67 ms frame
            // subtracts 16.
            Lifetime = Lifetime - globals.gameTime.ElapsedGameTime.Milliseconds;

            // At expiry the projectile is removed if the flag allows; in either case its position
            // is not advanced by velocity.
            if (Lifetime <= 0) {
                if (RemoveProjectilesWhenDead) {
                    remove();
                }
            } else {
                Position += Velocity * elapsedSeconds;
            }

            Vector3 newPos = Position;

            // Moves Y toward zero by a fraction equal to elapsed seconds; for example, Y 100 at
            // 1/60 s becomes about 98.33.
            newPos.Y -= (Position.Y*elapsedSeconds);

            Position = newPos;

            // Guided missiles turn toward the target position offset by their own direction times
            // CurVel. The direction is then recomputed so the next frame's velocity follows the
            // new heading.
            if (ammo != null && ammo.type == AmmunitionTypes.missile && ((Missile) ammo).missiletype == MissileTypes.guided
                && target != null && target.isAlive) {
                rotation = new Vector3(rotation.X, TurnToFace(Position, target.Position + my_direction_vector*CurVel, rotation.Y, RotationSpeed),
                                        rotation.Z);
                my_direction_vector = Functions.getDirectionVector(rotation.Y);
            }

            // At most one smoke puff per 10 ms while smoke is enabled.
            if (createSmoke && smokeDelay <= 0) {
                ParticleEffects.CreateSmoke(Position, 1.0f, false);
                smokeDelay = 10;
            }

            // Draws the same extended segment that SpecialCollisionTest sweeps.
            if (GameLocic.EnableDebugRenderer) {
                LineSegment seg;
                seg.start = LastPosition - my_direction_vector*30;
                seg.end = Position + my_direction_vector*30;
                DebugRenderer.Instance.AddArrow(seg.start, seg.end, Color.White, 0f);
            }
        }
        /// <summary>
        /// The swept segment runs from LastPosition moved 30 units back to Position moved 30 units
        /// forward. Candidates belonging to Owner are skipped. Only the first other candidate is
        /// recorded, with no geometry and zero penetration, even when several are found.
        /// </summary>
        public void SpecialCollisionTest() {
            collidable_list.Clear();
            LineSegment seg;
            seg.start = LastPosition - my_direction_vector*30;
            seg.end = Position + my_direction_vector*30;
            globals.collisionManager.FindPotentialCollidingObjects(ref seg, ref collidable_list);
            if (collidable_list.Count > 0) {
                bool ok = true;
                ICollidable other = null;
                for (int i = 0; i < collidable_list.Count; i++) {
                    if (collidable_list[i].GameObject == Owner)
                        continue;
                    if (other == null)
                        other = collidable_list[i];
                    ok = false;
                }
                if (!ok) {
                    CollisionInformation ci1 = CollisionInformation.Empty;
                    CollisionInformation ci2 = CollisionInformation.Empty;
                    ci1.Geometry = null;
                    ci1.OtherObject = other.GameObject;
                    ci1.Penetration = Vector3.Zero;
                    ci2.Geometry = null;
                    ci2.OtherObject = this;
                    ci2.Penetration = Vector3.Zero;
                    globals.collisionManager.SaveCollisionPair(my_col_obj, other, ref ci1, ref ci2);
                }
            }
        }

        /// <summary>
        /// Clears isAlive before base removal, so checks such as the guided missile's
        /// target.isAlive see the object as dead.
        /// </summary>
        public override void remove() {
            isAlive = false;
            base.remove();
        }

        /// <summary>
        /// Adds along the current yaw; update overwrites Velocity on its next run.
        /// </summary>
        public override void addVelocity(float pVelStrenght) {
            Velocity = Velocity + Functions.getDirectionVector(rotation.Y) * pVelStrenght;
        }

        /// <summary>
        /// Raises CurVel by Acceleration and caps it at MaxVel.
        /// </summary>
        public override void accelerate() {
            CurVel = CurVel + Acceleration;

            if (CurVel > MaxVel) {
                CurVel = MaxVel;
            }
        }

        /// <summary>
        /// Slows at half the acceleration rate and allows reversing down to -MaxVel.
        /// </summary>
        public override void deaccelerate() {
            CurVel = CurVel - Acceleration * 0.5f;

            if (CurVel < -MaxVel) {
                CurVel = -MaxVel;
            }
        }

        /// <summary>
        /// Changes yaw only; my_direction_vector, and so the travel direction, stays the same until
        /// reset or guided steering recomputes it.
        /// </summary>
        public override void rotate(float pRotation) {
            rotation.Y = rotation.Y + pRotation * RotationSpeed;
        }

        /// <summary>
        /// Expired projectiles are ignored, so each one applies its effect at most once. A ship of
        /// the same faction as a ship owner stops the shot without damage, and the owner itself is
        /// passed through. Hostile ships take strenght times 2 (15 becomes 30), asteroids take
        /// strenght, and all other objects are ignored.
        /// </summary>
        public override void CollidesWith(CollisionInformation ci) {
            if (Lifetime <= 0) return;
            if (ci.OtherObject is SpaceShip && ci.OtherObject != Owner) {
                SpaceShip ship = ci.OtherObject as SpaceShip;
                if (!(Owner is SpaceShip) || ship.faction != ((SpaceShip) Owner).faction) {
                    if (Owner is SpaceShip) {
                        (Owner as SpaceShip).OnProjectileHit(this, ci.OtherObject);
                    }
                    ship.inflictDamage(strenght * 2, getAngle(ship.Position, Position), Position, Owner);
                    if (createExplosion) {
                        globals.audioManager.Play3DCue("Explosion", this);
                        ParticleEffects.CreateExplosion(Position + my_direction_vector*20, 10, Vector3.Zero, true, true);
                    }
                }
                // Setting Lifetime to zero ends the projectile: later collisions return early, and
                // the next update removes it.
                Lifetime = 0.0f;
                return;
            }
            if (ci.OtherObject is Asteroid) {
                Asteroid asteroid = ci.OtherObject as Asteroid;
                asteroid.inflictDamage(strenght, Position);
                if (createExplosion) {
                    globals.audioManager.Play3DCue("Explosion", this);
                    ParticleEffects.CreateExplosion(Position + my_direction_vector * 20, 10, Vector3.Zero, true, true);
                }
                Lifetime = 0.0f;
            }
        }

        /// <summary>
        /// Missiles draw their model using bone transform, then scale, then yaw-pitch-roll
        /// rotation, then translation. Other shots are queued as flat billboards.
        /// </summary>
        public override void draw() {
            if (Model != null) {
                Matrix[] transforms = new Matrix[Model.Bones.Count];
                Model.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in Model.Meshes) {
                    if (mesh.Effects[0] is BasicEffect) {
                        (mesh.Effects[0] as BasicEffect).DirectionalLight0.Direction = Vector3.Normalize(-globals.lightDirection);
                        (mesh.Effects[0] as BasicEffect).World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(Scale) *
                                                                 Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z)) * Matrix.CreateTranslation(Position);
                        (mesh.Effects[0] as BasicEffect).View = globals.view;
                        (mesh.Effects[0] as BasicEffect).Projection = globals.proj;
                    } else {
                        mesh.Effects[0].Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * Matrix.CreateScale(Scale) *
                                                                 Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z)) * Matrix.CreateTranslation(Position));
                        mesh.Effects[0].Parameters["View"].SetValue(globals.view);
                        mesh.Effects[0].Parameters["Projection"].SetValue(globals.proj);
                        mesh.Effects[0].Parameters["LightDirection"].SetValue(globals.lightDirection);
                    }
                    mesh.Draw();
                }
            } else {
                if (isBillboard) {
                    return;
                } else {
                    if (PushProjectileToQuadBatch) {
                        // Simplifies to min(1, 4 × lifetime / MaxLifetime): fully opaque for the
                        // first three quarters of life, then fading linearly, so 10% of life left
                        // gives alpha 0.4.
                        float alpha = System.Math.Min(1f, -4f*(1f - lifetime/MaxLifetime) + 4f );
                        Color drawColor = new Color(color.X, color.Y, color.Z, alpha);

                        Vector3 correctedPos = position;
                        correctedPos -= Velocity * (1f / 30f);

                        // Queued at the current position, rotated by yaw, into the batch that owns
                        // this texture.
                        globals.quadBatches.GetBatchWithTexture(texture).QueueFlatBillboard(ref position, size, rotation.Y, drawColor);
                    }
                }
            }
        }

        public override RenderPriority RenderPriority {
            get { return RenderPriority.Projectile; }
        }
    }
}
