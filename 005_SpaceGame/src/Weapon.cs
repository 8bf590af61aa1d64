/*
 * Ship-mounted weapons: an abstract Weapon base and three guns that differ in stats, model and
 * projectile look. Each frame, update counts down the reload time and aims turret mounts at the
 * first target inside range and arc, leading it by its speed. UpdateFireingState then turns
 * elapsed time into shots spaced reloadTime apart. Each attempt drains ship energy first; only
 * when that succeeds does it call the subclass FireProjectile, which builds a spawn point and
 * calls createProjectile to add the shot to the world. Constructors set base stats; each reconfig
 * recomputes reload, damage, energy and lifetime from strenght, range and fireRate.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics.CodeAnalysis;
using Velronor.GUI;
using Velronor.GUI.DebugMenu;
using DebugMenu = Velronor.GUI.DebugMenu;
using SpaceGame;

namespace SpaceGame
{
   public abstract class Weapon : GameObject
   {
      /// <summary>
      /// Values for type; getMaxRange gives both missile launcher kinds the longer range, and
      /// rotate leaves weapons of type _None unturned.
      /// </summary>
      public const int _None = -1;
      public const int _Laser = 0;
      public const int _Cannon = 1;
      public const int _MissileLauncher = 2;
      public const int _MissileLauncher_guided = 3;
      public const int _TorpedoLauncher = 4;

      public WeaponMount mount;
      public string name;
      public string description;
      public int price;
      public int type;
      public MissileTypes missileType;
      public Model projectileModel;
      public int side;//1 or -1 (determine whether weapon is on left or right side of a ship)
      public Vector3 TurretPosition;
      public Vector3 WeaponPosition;
      public Vector3 projectileSpawnPosition;
      public float damage;
      /// <summary>
      /// Seconds left on the reload animation; update counts it down to 0, and drawWeapon divides
      /// it by reloadTime to push cannon models back along their yaw.
      /// </summary>
      public float remainingReloadTime;
      public float lifeTime;
      public int size;

      public float energyConsumption;

      public float velocity;
      public float StarsVelocity;
      public float StarsFireRate;
      public float StarsDamage;
      public float StarsEnergy;//not a star but energy
      public float status = 1;
      public Ammunition curAmmo;
      public Texture2D icon;

      /// <summary>
      /// Seconds between shots in UpdateFireingState; each gun derives it as 1 / (fireRate / n) in
      /// its constructor and reconfig.
      /// </summary>
      public float reloadTime = .1f;
      public float curHighlightPower;


      [DebugMenuItemBoolean("Rendering.Weapons", DebugMenu.DefaultBooleanNames.VisibleInvisible)]
      public static bool DrawWeapons = true;

      /// <summary>
      /// Seconds banked toward the next shot. It is capped at reloadTime while idle, so the first
      /// frame after BeginFire fires at once, but idle time never builds up a burst.
      /// </summary>
      float my_fire_cooldown = 0;
      bool my_is_fireing = false;
      /// <summary>
      /// Returns true if the projectile has been created
      /// </summary>
      /// <returns></returns>
      protected abstract bool FireProjectile(float time_offset);

      /// <summary>
      /// Applied only in createProjectile, only to projectiles owned by the first player's ship,
      /// and only when above 1.
      /// </summary>
      [DebugMenuItemInteger("Game.Player Fire Strength x", Min = 1, Max = 100, Step = 1)]
      public static int PlayerFireStrengthModifier = 1;

      public void UpdatePosition()
      {
         if (mount != null)
         {
            // Places the weapon at the world position the ship derives from the mount's offset.
            Position = mount.ship.getDisplacedPosition(mount.position);
         }
      }

      protected override void update(GameTime gameTime)
      {
         remainingReloadTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
         if (remainingReloadTime < 0) remainingReloadTime = 0;

         float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

         // Only mounts with a firing arc (minAngle differs from maxAngle) aim and run the base
         // update; fixed mounts go straight to the firing logic.
         if (mount.minAngle != mount.maxAngle)
         {
            if (mount.trigger == MissileTrigger.TargetVisible)
            {
               // -1 marks that no target was found; the loop overwrites it only when a target
               // passes the range and arc tests.
               mount.targetAngle = -1;
               foreach (GameObject go in mount.ship.targets)
               {
                  if (Vector3.Distance(this.Position, go.Position) <= getMaxRange())
                  {
                     if (go != this.mount.ship)
                     {
                        // Leads the target by aiming at its position plus its heading times CurVel
                        // * distance / projectile velocity, scaled by 0.8. Example: speed 10,
                        // distance 3000 and velocity 60 put the aim point 10 * 3000 / 60 * 0.8 =
                        // 400 units ahead.
                        float targetAngle = GameObject.getAngle(Position, go.Position +
                                                                          Functions.getDirectionVector(go.rotation.Y) *
                                                                          (go.CurVel *
                                                                           Vector3.Distance(Position, go.Position) /
                                                                           velocity) * 0.8f);
                        float beta = this.mount.ship.rotation.Y;

                        // Angle relative to the ship's heading in degrees, brought into [0, 360);
                        // C# % keeps the dividend's sign, so -28.6 becomes 331.4.
                        mount.targetAngle = MathHelper.ToDegrees(targetAngle - beta) % 360;
                        if (mount.targetAngle < 0)
                           mount.targetAngle = 360 + mount.targetAngle;
                        // Accepts angles strictly inside the arc, plus arcs that wrap past 0 or
                        // 360; with minAngle -45 and maxAngle 45, 331.4 passes because it exceeds
                        // 360 - 45 = 315.
                        if ((mount.targetAngle > mount.minAngle && mount.targetAngle < mount.maxAngle) ||
                            (mount.minAngle < 0 && mount.targetAngle > 360 + mount.minAngle) ||
                            (mount.maxAngle > 360 && mount.maxAngle > mount.targetAngle + 360))
                        {
                           // Turns toward the same lead point by at most rotationSpeed * dt this
                           // frame; the break keeps the first qualifying target.
                           mount.targetAngle = GameObject.TurnToFace(this.Position,
                                                                        go.Position +
                                                                        Functions.getDirectionVector(go.rotation.Y) *
                                                                        (go.CurVel *
                                                                         Vector3.Distance(Position, go.Position) /
                                                                         velocity) * 0.8f, this.rotation.Y,
                                                                        this.mount.rotationSpeed * dt);
                           this.rotation = new Vector3(this.rotation.X, mount.targetAngle, this.rotation.Z);
                           break;
                        }
                        else mount.targetAngle = -1;
                     }
                  }
               }
               // Fires only when a target was found and either no cutscene is running or the
               // ship's BS_Radius is at least 100. Otherwise the turret eases back toward its
               // start rotation plus the ship's yaw, in steps of 0.02, and stops firing.
               if (mount.targetAngle != -1 && (globals.cutScene.state == CutScene.CutSceneState.none || mount.ship.BS_Radius >= 100))
               {
                  BeginFire();
               }
               else
               {
                  mount.targetAngle = GameObject.rotateToAngle((mount.startRotation + mount.ship.rotation.Y),
                                                                  this.rotation.Y, 0.02f);
                  this.rotation = new Vector3(this.rotation.X, mount.targetAngle, this.rotation.Z);
                  EndFire();
               }
            }
            else
            {
               // Mounts without the visible-target trigger follow the ship's heading plus twice
               // its current roll amount, turned by rotationSpeed without dt scaling.
               mount.targetAngle = GameObject.TurnToFace(mount.ship.Position, mount.ship.Position +
                                                                              Functions.getDirectionVector(mount.ship.rotation.Y +mount.ship.curRollAmount * 2), this.rotation.Y, this.mount.rotationSpeed);

               this.rotation = new Vector3(this.rotation.X, mount.targetAngle, this.rotation.Z);
            }
            base.update(globals.gameTime);
         }
         UpdateFireingState();
      }

      /// <summary>
      /// Example with reloadTime 0.2: a banked 0.2 plus a 0.5 s frame gives 0.7, so the loop fires
      /// three shots at time offsets 0, 0.2 and 0.4 and keeps 0.1. The comparison is strict, so a
      /// cooldown exactly equal to reloadTime waits another frame.
      /// </summary>
      private void UpdateFireingState()
      {
         my_fire_cooldown += (float)globals.gameTime.ElapsedGameTime.TotalSeconds;

         if (IsFireing)
         {
            float time_offset = 0;
            while (my_fire_cooldown > reloadTime)
            {
               my_fire_cooldown -= reloadTime;
               // Energy is taken before firing. When the ship cannot pay, the shot is skipped but
               // its time is still used up; a false FireProjectile refunds the energy.
               if (mount.ship.TryDrainEnergy(energyConsumption))
                  if (!FireProjectile(time_offset))
                     mount.ship.RestoreEnergy(energyConsumption);
               time_offset += reloadTime;
            }
         }
         else
         {
            my_fire_cooldown = Math.Min(my_fire_cooldown, reloadTime);
         }

      }

      /// <summary>
      /// Range used when scanning for targets: 12000 for either missile launcher type, 3000 for
      /// every other type.
      /// </summary>
      public virtual float getMaxRange()
      {
         if (type == _MissileLauncher || type == _MissileLauncher_guided)
         {
            return 12000;
         }
         else return 3000;
      }

      public bool IsFireing
      {
         get { return my_is_fireing; }
         // Assigning the current value does nothing; a change goes through EndFire or BeginFire.
         set
         {
            if (value != my_is_fireing)
            {
               if (value == false)
                  EndFire();
               else
                  BeginFire();
            }
         }
      }
      public void BeginFire()
      { my_is_fireing = true; }
      public void EndFire()
      { my_is_fireing = false; }

      public override void rotate(float pRotation)
      {
         // Scales the requested turn by RotationSpeed.
         if (type != Weapon._None)
            this.rotation.Y += pRotation * RotationSpeed;
      }

      /// <summary>
      /// Absolute bone transforms of the current model, rebuilt in OnModelChanged and indexed by
      /// mesh.ParentBone.Index in drawWeapon.
      /// </summary>
      private Matrix[] transforms;
      protected override void OnModelChanged()
      {
         transforms = new Matrix[Model.Bones.Count];
         Model.CopyAbsoluteBoneTransformsTo(transforms);
         base.OnModelChanged();
      }

      public void drawWeapon()
      {
         if (Model != null && Weapon.DrawWeapons)
         {
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
               ModelMesh mesh = Model.Meshes[i];
               for (int e = 0; e < mesh.Effects.Count; e++)
               {
                  Effect effect = mesh.Effects[e];
                  // curHighlightPower brightens both light colors, raises shininess and lowers
                  // specular power; at 0.4 the specular power drops from 30 to 30 - 29 = 1. Each
                  // mesh effect must expose these named parameters.
                  effect.Parameters["LightColor"].SetValue(globals.LightColor + new Vector3(curHighlightPower));
                  effect.Parameters["Shininess"].SetValue(0.6f + curHighlightPower);
                  effect.Parameters["SpecularPower"].SetValue(30 - (curHighlightPower * 72.5f));
                  effect.Parameters["AmbientLightColor"].SetValue(globals.AmbientLightColor + new Vector3(curHighlightPower));

                  // The world matrix applies, left to right: bone transform, scale, roll by
                  // rotation.Z, offset by WeaponPosition, yaw and pitch, then the move to
                  // Position. Cannon mounts add a recoil shift of 5 units along the yaw direction,
                  // scaled by remainingReloadTime / reloadTime, which shrinks to 0 as the reload
                  // counts down.
                  if ((mount.type == MountType.Military_Cannon) || (mount.type == MountType.Consortium_Cannon))
                     effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(0, 0, rotation.Z)) * Matrix.CreateTranslation(WeaponPosition) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0)) * Matrix.CreateTranslation(Position + new Vector3(5 * (float)Math.Sin(rotation.Y), 0, 5 * (float)Math.Cos(rotation.Y)) * (remainingReloadTime / reloadTime)));
                  else
                     effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(0, 0, rotation.Z)) *
                                                                                      Matrix.CreateTranslation(WeaponPosition) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0)) * Matrix.CreateTranslation(Position));
                  effect.Parameters["View"].SetValue(globals.view);
                  effect.Parameters["Projection"].SetValue(globals.proj);
                  effect.Parameters["LightDirection"].SetValue(globals.lightDirection);
               }
               mesh.Draw();
            }
         }
      }

      public void createProjectile(QuadBatchTexture pTexture, bool pIsBillboard, Vector3 pPosition, Vector3 pRotation, float pVelocity,
                                   GameObject pOwner, Ammunition pAmmunition, float pStrenght, Vector3 pColor, Vector3 pScale, float pLifeTime,
                                   float pRotationSpeed, GameObject pTarget, float time_offset)
      {
         // Example: strength 9.2 with modifier 3 becomes 27.6.
         if (PlayerFireStrengthModifier > 1 && pOwner == globals.players[0].ship)
         {
            pStrenght = pStrenght * Weapon.PlayerFireStrengthModifier;
         }


         // The projectile comes from Projectile.NewProjectile and gets every shot parameter
         // through reset. It is then added to the shared object list and, when its owner is a
         // SpaceShip, passed to that ship's OnProjectileFired.
         Projectile p = Projectile.NewProjectile();
         p.reset(pTexture, pIsBillboard, pPosition, pRotation, pVelocity, pOwner, pAmmunition, pStrenght, pColor, pScale, pLifeTime, pRotationSpeed, pTarget, time_offset);
         globals.objects.InsertObject(p);

         if (pOwner is SpaceShip)
         {
            ((SpaceShip)pOwner).OnProjectileFired(p);
         }
      }

      public override void draw()
      {
         drawWeapon();
      }
      /// <summary>
      /// Returns 0 here; the three weapons below do not override it.
      /// </summary>
      public virtual float GetDamagePerSecond()
      {
         return 0;
      }
   }
   public class Laser : Weapon
   {
      public float strenght;
      public float fireRate;
      public float range;

      /// <summary>
      /// With fireRate 10, reloadTime is 1 / (10 / 2) = 0.2 s; damage is 4.6 * multiplier * 2, so
      /// 9.2 at multiplier 1; lifeTime is 38000 / 60, about 633.
      /// </summary>
      public Laser(WeaponMount pParent, int pSize, float pDamageMultiplicator)
      {
         this.name = Functions.getString("weapon_laser");
         this.description = Functions.getString("weapon_laser_desc");
         this.icon = globals.textures["Icon_Laser"];
         this.mount = pParent;
         this.Model = globals.models["Weapon_Laser"];
         this.price = 2000;
         this.type = _Laser;
         this.size = pSize;

         this.strenght = 4.6f;
         this.range = 38000;
         this.fireRate = 10f;

         this.reloadTime = 1f / (fireRate / 2f);
         this.velocity = 60f;

         this.damage = (strenght * pDamageMultiplicator * 2);
         this.energyConsumption = 3.39f;

         this.lifeTime = range / velocity;


         // The spawn offset comes from a bone whose lowercased name contains "schuss". If several
         // match, the last one wins; with none it stays zero.
         foreach (ModelBone mb in this.Model.Bones)
         {
            if (mb.Name.ToLower().Contains("schuss"))
            {
               projectileSpawnPosition = mb.Transform.Translation;
            }
         }

         StarsVelocity = 5f;
         StarsFireRate = 3f;
         StarsDamage = 2f;
         StarsEnergy = 3f;
      }

      public int getFreeLaserPoints()
      {
         // Example: size 4 with range 5, strenght 2 and fireRate 3 gives round(12 - 10) + 3 = 5.
         return (int)Math.Round(size * 3 - (range + strenght + fireRate)) + 3;
      }

      public float EnergyConsumption(float range, float strength, float fireRate)
      {
         // Adds range / 1000 (0 when range is not positive), the strenght field and fireRate,
         // doubles the sum and divides by fireRate. With the constructor values that is (38 + 4.6
         // + 10) * 2 / 10 = 10.52. A fireRate of 0 gives infinity rather than an exception.
         return ((range > 0 ? range / 1000 : 0) + strenght + fireRate) * 2 / fireRate;
      }

      public float Damage(float strength)
      {
         return strength;
      }

      /// <summary>
      /// Recomputes the derived stats after strenght, range or fireRate change, setting velocity to
      /// 50; lifeTime keeps its old value when range is 0 or less.
      /// </summary>
      public void reconfig()
      {
         this.reloadTime = 1f / (fireRate / 2);
         this.velocity = 50f;

         this.damage = this.Damage(strenght) * 2f;
         this.energyConsumption = this.EnergyConsumption(range, strenght, fireRate);

         if (range > 0)
         {
            this.lifeTime = range / velocity;
         }
      }

      protected override bool FireProjectile(float time_offset)
      {
         globals.audioManager.Play3DCue("Laser", mount.ship);
         // The spawn point adds WeaponPosition and the bone offset to Position, each with its Z
         // part swung by the yaw through sin and cos. The projectile's speed adds the ship's
         // CurVel, and ProjectileColor lets subclasses tint the shot.
         createProjectile(QuadBatchTexture.Bullet2, false, Position + new Vector3(WeaponPosition.X + WeaponPosition.Z * (float)Math.Sin(rotation.Y), WeaponPosition.Y,
            WeaponPosition.Z * (float)Math.Cos(rotation.Y)) + new Vector3(projectileSpawnPosition.X + projectileSpawnPosition.Z * (float)Math.Sin(rotation.Y), projectileSpawnPosition.Y, projectileSpawnPosition.Z * (float)Math.Cos(rotation.Y)), rotation, (velocity + mount.ship.CurVel), mount.ship, null,
            damage, ProjectileColor.ToVector3(), new Vector3(size), this.lifeTime, 1, null, time_offset);

         // Always reports success, so energy drained for a laser shot is never refunded.
         return true;
      }

      protected override void update(GameTime gameTime)
      {
         base.update(gameTime);
      }

      public virtual Color ProjectileColor
      {
         get
         {
            return Color.White;
         }
      }
   }
   public class FastGun : Weapon
   {
      public float strenght;
      public float fireRate;
      public float range;

      /// <summary>
      /// With fireRate 18, reloadTime is 1 / 6 s, six shots per second; damage is 1.75 * multiplier
      /// * 3, so 5.25 at multiplier 1; lifeTime is 36000 / 22.5 = 1600.
      /// </summary>
      public FastGun(WeaponMount pParent, int pSize, float pDamageMultiplicator, Ammunition pCurAmmo)
      {
         this.name = Functions.getString("weapon_gatling");
         this.description = Functions.getString("weapon_gatling_desc");
         this.icon = globals.textures["Icon_FastGun"];
         this.price = 1000;
         this.type = _Cannon;
         this.mount = pParent;
         this.Model = globals.models["Weapon_Gatling"];
         this.size = pSize;
         this.curAmmo = pCurAmmo;

         this.fireRate = 18f;
         this.reloadTime = 1f / (fireRate / 3);
         this.velocity = 22.5f;
         this.range = 36000;

         this.lifeTime = range / velocity;
         this.damage = (1.75f * pDamageMultiplicator) * 3;
         this.energyConsumption = 2.41f;

         foreach (ModelBone mb in this.Model.Bones)
         {
            if (mb.Name.ToLower().Contains("schuss"))
            {
               projectileSpawnPosition = mb.Transform.Translation;
            }
         }

         StarsVelocity = 4f;
         StarsFireRate = 5f;
         StarsDamage = 1f;
         StarsEnergy = 0.5f;
      }

      /// <summary>
      /// The constructor does not set strenght, so it must be assigned before this runs; left at 0
      /// it gives damage 0.
      /// </summary>
      public void reconfig()
      {
         this.reloadTime = 1f / (this.fireRate / 3);
         this.velocity = 22.5f;

         this.damage = this.Damage(strenght) * 3;
         this.energyConsumption = this.EnergyConsumption(range, strenght, fireRate);
         if (range > 0)
         {
            this.lifeTime = range / velocity;
         }
      }

      public float Damage(float strength)
      {
         return strength;
      }

      public float EnergyConsumption(float range, float strength, float fireRate)
      {
         return ((range > 0 ? range / 1000 : 0) + strenght + fireRate) * 2 / fireRate;
      }

      protected override bool FireProjectile(float time_offset)
      {
         // Each shot rolls the model by 0.5, which drawWeapon applies as its first rotation, so
         // the barrels spin while firing.
         this.rotation.Z -= 0.5f;

         globals.audioManager.Play3DCue("MachineGun", mount.ship);
         Vector3 firePos = Position + new Vector3(WeaponPosition.X + WeaponPosition.Z * (float)Math.Sin(rotation.Y), WeaponPosition.Y,
                                                                  WeaponPosition.Z * (float)Math.Cos(rotation.Y)) +
                                              new Vector3(projectileSpawnPosition.X + projectileSpawnPosition.Z * (float)Math.Sin(rotation.Y), projectileSpawnPosition.Y,
                                                            projectileSpawnPosition.Z * (float)Math.Cos(rotation.Y));
         createProjectile(QuadBatchTexture.Bullet, false, firePos, rotation, velocity + mount.ship.CurVel,
            mount.ship, this.curAmmo, this.damage, Color.White.ToVector3(), new Vector3(0.5f), this.lifeTime, 1, null, time_offset);
         // The muzzle flash starts at the same point and carries the ship's velocity.
         ParticleEffects.CreateMuzzle(firePos, mount.ship.Velocity, rotation.Y, 0.5f);
         return true;
      }
   }
   public class PlasmaGun : Weapon
   {
      public float strenght;
      public float fireRate;
      public float range;

      /// <summary>
      /// With fireRate 5, reloadTime is 1 / 2.5 = 0.4 s; damage is 10 * multiplier * 2, so 20 at
      /// multiplier 1; lifeTime is 40000 / 15, about 2667.
      /// </summary>
      public PlasmaGun(WeaponMount pParent, int pSize, float pDamageMultiplicator, Ammunition pCurAmmo)
      {
         this.name = Functions.getString("weapon_plasma");
         this.description = Functions.getString("weapon_plasma_desc");
         this.icon = globals.textures["Icon_PlasmaGun"];
         this.price = 1000;
         this.type = _Cannon;
         this.mount = pParent;
         this.Model = globals.models["Weapon_Plasma"];
         this.size = pSize;
         this.curAmmo = pCurAmmo;

         this.fireRate = 5f;
         this.range = 40000;
         this.reloadTime = 1f / (fireRate / 2f);
         this.velocity = 15;
         this.lifeTime = range / velocity;

         this.damage = (10f * pDamageMultiplicator) * 2;
         this.energyConsumption = 7.2f;

         foreach (ModelBone mb in this.Model.Bones)
         {
            if (mb.Name.ToLower().Contains("schuss"))
            {
               projectileSpawnPosition = mb.Transform.Translation;
            }
         }

         StarsVelocity = 2f;
         StarsFireRate = 2f;
         StarsDamage = 3f;
         StarsEnergy = 4f;
      }

      /// <summary>
      /// Works like FastGun.reconfig but divides fireRate by 2; strenght must be set first, as the
      /// constructor leaves it at 0.
      /// </summary>
      public void reconfig()
      {
         this.reloadTime = 1f / (this.fireRate / 2f);
         this.velocity = 15;

         this.damage = this.Damage(strenght) * 2;
         this.energyConsumption = this.EnergyConsumption(range, strenght, fireRate);
         if (range > 0)
         {
            this.lifeTime = range / velocity;
         }
      }

      public float Damage(float strength)
      {
         return strength;
      }

      public float EnergyConsumption(float range, float strength, float fireRate)
      {
         return ((range > 0 ? range / 1000 : 0) + strenght + fireRate) * 2 / fireRate;
      }

      protected override bool FireProjectile(float time_offset)
      {
         // Rolls the model by 0.5 per shot, as FastGun does.
         this.rotation.Z -= 0.5f;

         globals.audioManager.Play3DCue("Plasma", mount.ship);
         createProjectile(QuadBatchTexture.Plasma1, false, Position + new Vector3(WeaponPosition.X + WeaponPosition.Z * (float)Math.Sin(rotation.Y), WeaponPosition.Y,
            WeaponPosition.Z * (float)Math.Cos(rotation.Y)) + new Vector3(projectileSpawnPosition.X + projectileSpawnPosition.Z * (float)Math.Sin(rotation.Y), projectileSpawnPosition.Y, projectileSpawnPosition.Z * (float)Math.Cos(rotation.Y)), rotation, velocity + mount.ship.CurVel, mount.ship, curAmmo,
            damage, Color.White.ToVector3(), new Vector3((float)size), this.lifeTime, 1, null, time_offset);

         // The muzzle flash uses the same spawn point, computed again.
         ParticleEffects.CreateMuzzle(Position + new Vector3(WeaponPosition.X + WeaponPosition.Z * (float)Math.Sin(rotation.Y), WeaponPosition.Y,
            WeaponPosition.Z * (float)Math.Cos(rotation.Y)) + new Vector3(projectileSpawnPosition.X + projectileSpawnPosition.Z * (float)Math.Sin(rotation.Y), projectileSpawnPosition.Y, projectileSpawnPosition.Z * (float)Math.Cos(rotation.Y)), mount.ship.Velocity, rotation.Y, 0.5f);
         return true;
      }
   }
}
