using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
   // Ammunition.type of the ammunitions that explode on impact
   public static class AmmunitionTypes
   {
      public const int missile = Ammunition._Missile;
      public const int plasmaBall = 3;
   }

   // Weapon.type of the missile launchers
   public enum ProjectileType
   {
      missile = Weapon._MissileLauncher,
      missile_guided = Weapon._MissileLauncher_guided,
   }

   // WeaponMount.trigger of a turret that aims and fires by itself at the targets in its range
   public static class MissileTrigger
   {
      public const int TargetVisible = WeaponMount._Auto;
   }

   /// <summary>
   /// The empty mount: fires nothing.
   /// </summary>
   public class noWeapon : Weapon
   {
      public noWeapon()
      {
         this.name = Functions.getString("weapon_no_weapon");
         this.description = "";
         this.icon = globals.textures["EquipmentSlot_Empty"];
         this.price = 0;
         this.type = _None;
      }

      protected override bool FireProjectile(float time_offset)
      {
         return false;
      }

      protected override void update(GameTime gameTime)
      {
      }
   }

   /// <summary>
   /// Fires unguided missiles. A launcher takes no energy: each shot uses one missile of the ship's
   /// stock of its kind (SpaceShip.reloadMissiles fills the stock from missileSlots).
   /// </summary>
   public class MissileLauncher : Weapon
   {
      public float missileSlots;
      public float turnSpeed;

      public MissileLauncher(WeaponMount pParent, int pSize, float pDamageMultiplicator)
         : this(pParent, pSize, _MissileLauncher, MissileTypes.unguided, 10, 0.5f, 20f, 40f * pDamageMultiplicator)
      {
         this.name = Functions.getString("weapon_missile");
         this.description = Functions.getString("weapon_missile_desc");
         this.icon = globals.textures["Icon_MissileLauncher"];
         this.price = 1500;

         StarsVelocity = 4f;
         StarsFireRate = 3f;
         StarsDamage = 4f;
         StarsEnergy = 0f;
      }

      protected MissileLauncher(WeaponMount pParent, int pSize, int pType, MissileTypes pMissileType, int pSlotsPerSize,
                                float pReloadTime, float pVelocity, float pDamage)
      {
         this.mount = pParent;
         this.size = pSize;
         this.type = pType;
         this.missileType = pMissileType;
         this.curAmmo = new Missile(pMissileType);
         this.missileSlots = pSize * pSlotsPerSize;
         this.reloadTime = pReloadTime;
         this.velocity = pVelocity;
         this.damage = pDamage;
         this.energyConsumption = 0;
         // milliseconds to fly the weapon's range
         this.lifeTime = getMaxRange() * 1000 / (velocity * 60);
      }

      protected override bool FireProjectile(float time_offset)
      {
         SpaceShip ship = mount.ship;
         if (missileType == MissileTypes.unguided && ship.missiles_unguided > 0)
            ship.missiles_unguided--;
         else if (missileType == MissileTypes.guided && ship.missiles_guided > 0)
            ship.missiles_guided--;
         else if (missileType == MissileTypes.torpedo && ship.torpedos > 0)
            ship.torpedos--;
         else
            return false;

         createProjectile(QuadBatchTexture.Bullet, false, Position, rotation, velocity + ship.CurVel, ship, curAmmo, damage,
            Color.White.ToVector3(), Vector3.One, lifeTime, turnSpeed, ship.curTarget, time_offset);
         return true;
      }
   }

   /// <summary>
   /// Fires missiles that turn toward the ship's current target.
   /// </summary>
   public class MissileLauncherGuided : MissileLauncher
   {
      public MissileLauncherGuided(WeaponMount pParent, int pSize, float pDamageMultiplicator)
         : base(pParent, pSize, _MissileLauncher_guided, MissileTypes.guided, 5, 1f, 15f, 30f * pDamageMultiplicator)
      {
         this.name = Functions.getString("weapon_missile_guided");
         this.description = Functions.getString("weapon_missile_guided_desc");
         this.icon = globals.textures["Icon_MissileLauncherGuided"];
         this.price = 3000;
         this.turnSpeed = 0.05f;

         StarsVelocity = 3f;
         StarsFireRate = 2f;
         StarsDamage = 3f;
         StarsEnergy = 0f;
      }
   }

   /// <summary>
   /// Fires slow, heavy torpedoes at close range, against big ships.
   /// </summary>
   public class TorpedoLauncher : MissileLauncher
   {
      public TorpedoLauncher(WeaponMount pParent, int pSize, float pDamageMultiplicator)
         : base(pParent, pSize, _TorpedoLauncher, MissileTypes.torpedo, 2, 2f, 8f, 150f * pDamageMultiplicator)
      {
         this.name = Functions.getString("weapon_torpedo");
         this.description = Functions.getString("weapon_torpedo_desc");
         this.icon = globals.textures["Icon_Torpedo"];
         this.price = 4000;

         StarsVelocity = 1f;
         StarsFireRate = 1f;
         StarsDamage = 5f;
         StarsEnergy = 0f;
      }
   }

   /// <summary>
   /// The laser cannon of the big ships' cannon mounts: pStrength and pFireRate as the Laser's strenght and fireRate.
   /// </summary>
   public class Laser_Big : Laser
   {
      public Laser_Big(WeaponMount pParent, int pSize, float pDamageMultiplicator, float pStrength, float pFireRate)
         : base(pParent, pSize, pDamageMultiplicator)
      {
         this.Model = globals.models["Military_Cannon_Laser"];
         projectileSpawnPosition = SpawnPosition(Model);
         this.strenght = pStrength;
         this.fireRate = pFireRate;
         this.reloadTime = 1f / (fireRate / 2f);
         this.damage = strenght * pDamageMultiplicator * 2;
      }

      internal static Vector3 SpawnPosition(Model pModel)
      {
         Vector3 result = Vector3.Zero;
         foreach (ModelBone mb in pModel.Bones)
         {
            if (mb.Name.ToLower().Contains("schuss"))
               result = mb.Transform.Translation;
         }
         return result;
      }

      protected override bool FireProjectile(float time_offset)
      {
         // the cannon recoils (Weapon.drawWeapon) until it is reloaded
         remainingReloadTime = reloadTime;
         return base.FireProjectile(time_offset);
      }
   }

   /// <summary>
   /// The gatling gun of the big ships' turrets.
   /// </summary>
   public class FastGun_Big : FastGun
   {
      public FastGun_Big(WeaponMount pParent, int pSize, Ammunition pCurAmmo)
         : base(pParent, pSize, 2f, pCurAmmo)
      {
         this.Model = globals.models["Weapon_Gatling_Big"];
         projectileSpawnPosition = Laser_Big.SpawnPosition(Model);
      }
   }
}
