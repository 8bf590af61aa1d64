/*
 * Simulates and draws one ship: per-frame movement, energy bookkeeping, targeting, damage,
 * messages and a staged death sequence. Each update turns the ship, runs its AI and, while the
 * generator has status above zero, refreshes the energy pool, runs mounts and systems, applies
 * throttle and strafing, and rescans enemies about once per updateDelay. Damage enters through
 * inflictDamage and CollidesWith. It is split over the four sides of the shield Armor, and any
 * overflow goes into the hull Armor. When a hull side drops below zero, the generator is set to
 * zero. That sends update into a timed explosion countdown that ends in doExplode and remove.
 * Static debug-menu fields switch invincibility, teleporting and parts of the drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Velronor.GUI.DebugMenu;
using SolarStruggle.col;

namespace SpaceGame
{
    /// <summary>
    /// Gameplay values are split between plain public fields, which other classes change directly,
    /// and private state that only update and the damage and energy methods change.
    /// </summary>
    public class SpaceShip : GameObject
    {
        #region Developer Debug Commands
        /// <summary>
        /// Reads and writes the invincibility flag on the first player's ship. With no ship
        /// assigned, the getter reports false and the setter does nothing. Indexing players[0]
        /// needs at least one player in the list.
        /// </summary>
        [DebugMenuItemBoolean("Game.Player invicible", DefaultBooleanNames.YesNo)]
        public static bool PlayerShipInvincible
        {
            get
            {
                return globals.players[0].ship != null && globals.players[0].ship.isInvincible;
            }
            set
            {
                if (globals.players[0].ship != null)
                    globals.players[0].ship.isInvincible = value;
            }
        }

        /// <summary>
        /// A one-shot request. The next ship whose update runs moves itself to the origin and
        /// clears the flag, so only that single ship is moved.
        /// </summary>
        [DebugMenuItemBoolean("Game.Teleport to Origin", DefaultBooleanNames.YesNo)]
        public static bool TeleportToOrigin = false;

        /// <summary>
        /// Every ship's update overwrites this at its start, so the display shows whichever ship
        /// updated last in a frame.
        /// </summary>
        [DebugMenuItemDisplay("Game.Ship Position")]
        public static Vector3 ShipPosition = Vector3.Zero;

        [DebugMenuItemBoolean("Rendering.Debug.Broadsides", DefaultBooleanNames.VisibleInvisible)]
        public static bool DebugDrawBroadSidesFromPlayerView = false;

        [DebugMenuItemBoolean("Rendering.Spaceship Meshes", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawSpaceshipMeshes = true;

        [DebugMenuItemBoolean("Rendering.Spaceship Mounts", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawSpaceshipMounts = true;
        #endregion

        #region Generic Attributes
        /// <summary>
        /// Values are stored as object. GetCustomAttribute unboxes or casts them to T, so an
        /// unknown name throws KeyNotFoundException and a value stored as another type throws
        /// InvalidCastException, for example an int read back as float. SetCustomAttribute adds the
        /// entry or replaces it.
        /// </summary>
        private Dictionary<string, object> my_custom_attributes_dictionary = new Dictionary<string, object>();

        public T GetCustomAttribute<T>(string name)
        {
            return (T)my_custom_attributes_dictionary[name];
        }

        public void SetCustomAttribute<T>(string name, T value)
        {
            my_custom_attributes_dictionary[name] = value;
        }

        /// <summary>
        /// draw indexes transforms by each mesh's parent bone. The array is therefore rebuilt to
        /// the new model's bone count and refilled with absolute bone transforms before the effects
        /// are set up again for the new meshes.
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();
            transforms = new Matrix[Model.Bones.Count];
            Model.CopyAbsoluteBoneTransformsTo(transforms); 
            InitializeEffect();
        }
        #endregion

        /// <summary>
        /// Seconds between armor-hit sounds and sparks. inflictDamage sets
        /// my_played_armor_hit_delay to this value, and update counts it down by frame time.
        /// </summary>
        private const float ArmorHitCooldown = 0.1f;
        public ShipType shipType;
        public List<WeaponMount> weapons = new List<WeaponMount>();
        public List<SystemMount> systems = new List<SystemMount>();
        /// <summary>
        /// Multiplies Scale only for the shield drawing matrix in draw_shield. A value of 1 draws
        /// the shield at hull scale.
        /// </summary>
        public float shieldExpansion= 1f;
        /// <summary>
        /// Chooses which secondary launchers SecondaryFire triggers. reloadMissiles and
        /// switchSecondary keep it in step with the stocked ammunition.
        /// </summary>
        public MissileTypes curMissileType = MissileTypes.unguided;
        /// <summary>
        /// Any value above zero makes getMaxWeaponRange return it directly. Zero or less makes it
        /// scan the mounted weapons instead.
        /// </summary>
        int userDefinedWeaponRange;

        /// <summary>
        /// Gets or sets the user defined weapon range.
        /// The default value is 0 (undefined).
        /// </summary>
        /// <value>The user defined weapon range.</value>
        public int UserDefinedWeaponRange
        {
            get
            {
                return userDefinedWeaponRange;
            }
            set
            {
                userDefinedWeaponRange = value;
            }
        }
        
        static Dictionary<string, ShipType> _shipTypeList;
        public static Dictionary<string, ShipType> ShipTypes
        {
            get
            {
                // The table is built on the first read and the same instance is returned
                // afterwards. Each key is added once, since a second Add of the same key would
                // throw.
                if (_shipTypeList == null)
                {
                    _shipTypeList = new Dictionary<string, ShipType>();
                    _shipTypeList.Add("Military_Scout", ShipType.MilitaryScout);
                    _shipTypeList.Add("Military_Interceptor", ShipType.MilitaryInterceptor);
                    _shipTypeList.Add("Military_Bomber", ShipType.MilitaryBomber);
                    _shipTypeList.Add("Military_Destroyer", ShipType.MilitaryDestroyer);
                    _shipTypeList.Add("Military_Battleship", ShipType.MilitaryBattleship);
                    _shipTypeList.Add("Outlaw_Scout", ShipType.OutlawScout);
                    _shipTypeList.Add("Outlaw_Interceptor", ShipType.OutlawInterceptor);
                    _shipTypeList.Add("Outlaw_Bomber", ShipType.OutlawBomber);
                    _shipTypeList.Add("Transporter_Small", ShipType.SmallTransporter);
                    _shipTypeList.Add("Transporter_Big", ShipType.BigTransporter);
                    _shipTypeList.Add("Konsortium_Battleship", ShipType.ConsortiumBattleship);
                    _shipTypeList.Add("Konsortium_Scout", ShipType.ConsortiumScout);
                    _shipTypeList.Add("Konsortium_Interceptor", ShipType.ConsortiumInterceptor);
                    _shipTypeList.Add("Konsortium_Bomber", ShipType.ConsortiumBomber);
                    _shipTypeList.Add("Konsortium_Destroyer", ShipType.ConsortiumDestroyer);
                    _shipTypeList.Add("Outlaw_Transporter_Big", ShipType.Outlaw_BigTransporter);
                }
                return _shipTypeList;
            }
        }
        /// <summary>
        /// Refilled in update with ships of other factions within sensorRange. nextEnemy and
        /// previousEnemy step through it in list order.
        /// </summary>
        public List<GameObject> targets = new List<GameObject>(100);
        public int price;
        #region Audio
        Cue engine_sound;
        #endregion
        private Engine my_engine;
        private List<Vector4> my_EnginePositions = new List<Vector4>();
        /// <summary>
        /// Reads MaxVel, Acceleration and RotationSpeed at the moment of the call and passes the
        /// list filled by AddEnginePosition. The engine property is null until this runs, while
        /// update, updateSound, UpdateShipSystems, post_world_matrix_update and draw_shield all use
        /// it.
        /// </summary>
        public void CreateEngine()
        {
            my_engine = new Engine(this, MaxVel, Acceleration, RotationSpeed, my_EnginePositions);
        }
        public Engine engine
        {
            get { return my_engine; }
        }
        public Generator generator;
        public ShipSystem capacitor;
        public List<Vector3> strafeEnginePositions = new List<Vector3>();

        #region Energy System
        public ShieldEffect.Instance my_shield_effect;

        /// <summary>
        /// Current energy. Draining keeps it at or above 0, and InitializeEnergySystems keeps it at
        /// or below combinedCapacitorSize each powered frame.
        /// </summary>
        public float my_stored_energy_amount = 0f;
        private float my_drained_energy_avg = 0f;
        /// <summary>
        /// Net energy used during one update call. drainEnergy adds to it and RestoreEnergy
        /// subtracts from it. At the end of update it is folded into my_drained_energy_avg and
        /// reset to zero.
        /// </summary>
        private float my_drained_energy_current_tick = 0f;
        /// <summary>
        /// Both totals are rebuilt from scratch by InitializeEnergySystems every powered frame, so
        /// a removed or changed system stops counting on the next frame.
        /// </summary>
        public float combinedGeneratorPower = 0f;
        public float combinedCapacitorSize = 0f;

        public float DrainedEnergyAverage
        {
            get { return my_drained_energy_avg; }
        }

        public void OnProjectileFired(Projectile p)
        {
            // Only ships with an attached Player report shots, so AI ships skip the statistics
            // call.
            if (player != null)
                player.OnProjectileFired();
        }
        public void OnProjectileHit(Projectile p, GameObject opponent)
        {
            // Hits on asteroids are not reported to the player.
            if (opponent is Asteroid)
                return;

            if (player != null)
                player.OnProjectileHit();
        }
        #endregion
        public int missiles_unguided;
        public int missiles_guided;
        public int torpedos;
        public int armorPiercing;
        public SpaceShip curTarget;
        public float explosionTimer;
        public float elapsedExplosionTime;
        public bool isExploding = false;
        private List<ExplosionPoint> explosionPoints = new List<ExplosionPoint>();
        private float hoveringChange = 0f;
        private int hoveringDirection = 1;
        /// <summary>
        /// A random start delay of 0 to 2 seconds keeps idle small ships from bobbing in sync
        /// during cut-scenes.
        /// </summary>
        private float hoveringRemainingWaitTime = (float)globals.rand.NextDouble() * 2f;
        /// <summary>
        /// Compared as a squared distance in the enemy scan. The default 5000 is compared against
        /// 25,000,000.
        /// </summary>
        public float sensorRange = 5000f;
        private Random rnd = new Random();
        /// <summary>
        /// Milliseconds between enemy scans. remainingUpdateDelay is reset to this value and counts
        /// down.
        /// </summary>
        private float updateDelay = 1000;
        public bool shieldDown = false;

        public void AddExplosionPoint(Vector3 pos)
        {
            explosionPoints.Add(new ExplosionPoint(pos));
        }

        public float Throttle
        {
            get { return throttle; }
            // Stores the wanted speed as a fraction of MaxVel. Setting 1.7 stores 1, and setting
            // -0.2 stores 0.
            set { throttle = MathHelper.Clamp(value, 0, 1);}
        }

        public bool armorCritical = false;
        private float throttle = 0f;
        public Armor curShield;
        public Armor curArmor;
        public float hullArmor;
        public float internalArmor;
        public AIBehaviour aiBehaviour;
        public bool isInitialized = false;
        public float curRollAmount = 0f;
        public float targetRollAmount = 0f;
        public int faction;
        public Player player = null;
        public float strafing = 0f;
        private float my_strafe_target = 0f;
        private float smokeDelay;
        public float remainingUpdateDelay;
        public bool weaponsActive = true;
        private string curMessage;
        public string pilotName = "";
        private float remainingMessageTime = 0f;

        public float RemainingMessageTime
        {
            get { return remainingMessageTime;}
            set { remainingMessageTime = value;}
        }

        public bool isInvincible = false;
        private float lastRotation;
        private float my_rotation_torque;
        private float my_smoothed_rotation_torque;
        private float my_played_armor_hit_delay;
        private SpaceShip my_last_damage_giving_opponent;

        #region constructors
        //-------------------------------------------CONSTRUCTORS------------------------------------------

        public SpaceShip()
        {
            // Position and BS_Radius are read once here. The view range reflects their values at
            // construction time.
            viewRange.Center = Position;
            viewRange.Radius = BS_Radius * 2;
            showTargetRect = true;
        }
        #endregion

        #region public functions
        //---------------------------------------PUBLIC FUNCTIONS------------------------------------------

        #region effect
        private void InitializeEffect()
        {
            // Only the first effect of each mesh is configured. BasicEffect meshes get the
            // built-in lighting setup, while any other effect needs parameters with these exact
            // names in its shader.
            foreach (ModelMesh mesh in Model.Meshes)
            {
                if (mesh.Effects[0] is BasicEffect)
                {
                    if (DefaultLighting)
                        ((BasicEffect)mesh.Effects[0]).EnableDefaultLighting();
                    ((BasicEffect)mesh.Effects[0]).PreferPerPixelLighting = true;
                    ((BasicEffect)mesh.Effects[0]).DirectionalLight0.Enabled = true;
                    ((BasicEffect)mesh.Effects[0]).SpecularColor = (globals.LightColor);
                    ((BasicEffect)mesh.Effects[0]).AmbientLightColor = (globals.AmbientLightColor);
                    ((BasicEffect)mesh.Effects[0]).SpecularPower = 30.0f;
                }
                else
                {
                    mesh.Effects[0].Parameters["LightColor"].SetValue(globals.LightColor);
                    mesh.Effects[0].Parameters["AmbientLightColor"].SetValue(globals.AmbientLightColor);
                    mesh.Effects[0].Parameters["Shininess"].SetValue(shininess);
                    mesh.Effects[0].Parameters["SpecularPower"].SetValue(specularPower);
                }
            }
        }
        #endregion

        public void AddWeaponMount(Vector3 position)
        {
            // A fixed mount holding a placeholder noWeapon, not rotatable, with an angle range of
            // 0 to 0. updateMounts treats equal min and max angles as fixed and snaps the weapon
            // to the ship's heading.
            weapons.Add(new WeaponMount(this, position, 0.0f, new noWeapon(), false, 0, 0, MountType.MainWeapon));
        }
        public void AddWeaponMount(Vector3 pos, float startRotation, float minRotation, float maxRotation, MountType mountType)
        {
            // A rotatable mount limited to minRotation..maxRotation. The trigger type that
            // PrimaryFire and SecondaryFire filter on may depend on mountType.
            weapons.Add(new WeaponMount(this, pos, startRotation, new noWeapon(), true, minRotation, maxRotation, mountType));
        }

        public void AddEnginePosition(Vector4 position)
        {
            my_EnginePositions.Add(position);
        }

        public void AddStrafeEnginePosition(Vector3 position)
        {
            strafeEnginePositions.Add(position);
        }

        /// <summary>
        /// Keeps the mounts and their positions and puts noWeapon into both weapon slots of each
        /// mount.
        /// </summary>
        public void ClearWeapons()
        {
            foreach (WeaponMount m in weapons)
            {
                m.mountWeapon(new noWeapon());
                m.mountWeapon2(new noWeapon());
            }
        }

        /// <summary>
        /// Compares the simple runtime type name exactly, for example "MissileBay". A subclass
        /// therefore does not match here, unlike GetSystem&lt;T&gt;. Returns null for a dead ship
        /// or when nothing matches.
        /// </summary>
        public ShipSystem searchSystem(String pSystemName)
        {
            if (isAlive == true)
            {
                for (int i = 0; i < systems.Count; i++)
                {
                    if (systems[i].system.GetType().Name.Equals(pSystemName))
                        return systems[i].system;
                }
            }
            return null;
        }

        #region Energy System
        /// <summary>
        /// Takes at most what is stored and returns the amount actually taken. With 30 stored, a
        /// request of 50 returns 30 and leaves 0. A negative request throws.
        /// </summary>
        public float drainEnergy(float pAmount)
        {
            if (pAmount < 0)
                throw new ArgumentOutOfRangeException("Drained energy must be more than 0!");

            if (my_stored_energy_amount < pAmount)
                pAmount = my_stored_energy_amount;
            
            my_stored_energy_amount -= pAmount;
            my_drained_energy_current_tick += pAmount;
            if (my_stored_energy_amount < 0)
                my_stored_energy_amount = 0;

            return pAmount;
        }

        /// <summary>
        /// All or nothing. With 30 stored, a request of 50 returns false and drains nothing, while
        /// a request of 20 drains 20 and returns true.
        /// </summary>
        public bool TryDrainEnergy(float amount)
        {
            if (my_stored_energy_amount < amount)
                return false;
            drainEnergy(amount);
            return true;
        }

        /// <summary>
        /// Fills up to the free capacity and returns the part that did not fit. With capacity 100
        /// and 90 stored, restoring 25 stores 10 more and returns 15. The 10 is subtracted from
        /// this tick's net drain.
        /// </summary>
        public float RestoreEnergy(float energy_amount)
        {
            float total_energy_to_restore = Math.Min(combinedCapacitorSize - my_stored_energy_amount, energy_amount);
            if (total_energy_to_restore > 0)
                my_stored_energy_amount = Math.Min(my_stored_energy_amount + total_energy_to_restore, combinedCapacitorSize);
            my_drained_energy_current_tick -= total_energy_to_restore;
            // If the stored amount already exceeded capacity, the restore amount comes out
            // negative and nothing changes, so this throws. InitializeEnergySystems clamps the
            // stored amount to capacity just before its call, which keeps this from firing when
            // capacity shrinks.
            if (my_stored_energy_amount > combinedCapacitorSize)
                throw new InvalidOperationException("Energy restoration failed!");
            return energy_amount - total_energy_to_restore;
        }
        #endregion

        public void prepareShip()
        {
            // All three steps read the current weapons and systems and reset ammunition, armor and
            // shield to full. This should run after the loadout is mounted.
            reloadMissiles();
            PrepareArmor();
            PrepareShield();
        }
        
        public void reloadMissiles()
        {
            // Counts start at zero. A ship without launchers ends with MissileTypes.none.
            curMissileType = MissileTypes.none;
            missiles_unguided = 0;
            missiles_guided = 0;
            torpedos = 0;
            // Torpedo, guided and unguided launchers are scanned in that order, and each hit
            // overwrites curMissileType. The last type present wins: a ship with torpedo and
            // unguided launchers starts on unguided.
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i].weapon.type == Weapon._TorpedoLauncher)
                {
                    curMissileType = MissileTypes.torpedo;
                    torpedos += (int)((TorpedoLauncher)weapons[i].weapon).missileSlots;
                }
            }
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i].weapon.type == Weapon._MissileLauncher_guided)
                {
                    curMissileType = MissileTypes.guided;
                    missiles_guided += (int)((MissileLauncherGuided)weapons[i].weapon).missileSlots;
                }
            }
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i].weapon.type == Weapon._MissileLauncher)
                {
                    missiles_unguided += (int)((MissileLauncher)weapons[i].weapon).missileSlots;
                    curMissileType = MissileTypes.unguided;
                }
            }
            // Each MissileBay adds 30 unguided missiles, 10 guided missiles or 5 torpedoes, but
            // only to types that launchers already stocked. Two bays on a ship with 8 unguided
            // give 68.
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i].system.GetType().Name.Equals("MissileBay") == true)
                {
                    if (this.missiles_unguided > 0)
                    {
                        this.missiles_unguided += 30;
                    }
                    if (this.missiles_guided > 0)
                    {
                        this.missiles_guided += 10;
                    }
                    if (this.torpedos > 0)
                    {
                        this.torpedos += 5;
                    }
                }
            }
        }

        public void PrepareArmor()
        {
            // The hull value plus the strength of every ArmorPlates system, multiplied by five for
            // the first player's ship. Hull 100 with plates of 50 gives 150, or 750 for the
            // player. Every side starts at that value.
            float newArmor = hullArmor;
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i].system is ArmorPlates)
                    newArmor += (systems[i].system as ArmorPlates).strenght;
            }
            if (this.Equals(globals.players[0].ship))
                newArmor *= 5f;

            curArmor = new Armor(newArmor);
        }

        public void PrepareShield()
        {
            // Sums the capacity of the shield generators and applies the same fivefold player
            // bonus. A ship without a shield gets MaxValue 0, and draw_shield then skips drawing
            // it.
            float newShield = 0;
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i].system is ShieldGenerator || systems[i].system is LevelableShieldGenerator)
                    newShield += (systems[i].system as ShieldGenerator).capacity;
            }
            if (this.Equals(globals.players[0].ship))
                newShield *= 5f;

            curShield = new Armor(newShield);
        }

        public float getPrimaryWeaponSpeed()
        {
            // Returns the fastest primary projectile speed including the ship's own CurVel. A
            // primary weapon speed of 20 at CurVel 5 gives 25. Returns 0 when no primary weapon
            // exists.
            float maxSpeed = 0.0f;
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i] != null && weapons[i].weapon != null && weapons[i].trigger == WeaponMount._Primary
                    && maxSpeed < this.weapons[i].weapon.velocity + this.CurVel)
                {
                    maxSpeed = this.weapons[i].weapon.velocity + this.CurVel;
                }
            }
            return maxSpeed;
        }

        public bool IsPlayer
        {
            get
            {
                // Reference comparison. With no players registered it returns false instead of
                // indexing an empty list.
                if (globals.players.Count < 1)
                    return false;
                else
                    return object.ReferenceEquals(this, globals.players[0].ship);
            }
        }

        public float LastRotation
        {
            get
            {
                return lastRotation;
            }
            set
            {
                lastRotation = value;
            }
        }

        public void updateMounts()
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                WeaponMount wm = weapons[i];
                if (wm != null && wm.weapon != null)
                {
                    // Equal min and max angles mark a fixed mount, whose weapon rotation is forced
                    // to the ship's heading. Every mount then aims toward the heading through
                    // targetAngle before its own update.
                    if (wm.maxAngle == wm.minAngle)
                        wm.weapon.rotation.Y = rotation.Y;
                    wm.targetAngle = rotation.Y;
                    wm.update(globals.gameTime);
                }
            }
        }

        /// <summary>
        /// Runs from post_world_matrix_update, after the world matrix is current, so mount
        /// positions follow the pose of this frame.
        /// </summary>
        void updateMountPositions()
        {
            for (int i = 0; i < this.weapons.Count; i++)
            {
                WeaponMount wm = weapons[i];
                if (wm != null && wm.weapon != null)
                {
                    weapons[i].UpdateMountPosition();
                }
            }
        }
        protected void IncorporateSystemEnergy(ShipSystem s)
        {
            // Adds the system's extra capacity and generator power to the totals that
            // InitializeEnergySystems has just reset.
            this.combinedCapacitorSize += s.AdditionalCapacitorSize;
            this.combinedGeneratorPower += s.AdditionalGeneratorPower;
        }

        protected override void update(GameTime gameTime)
        {
            ShipPosition = Position;

            // Per-frame driver. It uses frame seconds for movement and energy but milliseconds for
            // the message, scan and explosion timers.
            float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            #region Handle sound collision and explosion timeout
            my_played_armor_hit_delay -= delta_time;
            #endregion

            if (TeleportToOrigin)
            {
                // LastPosition is set along with Position, so the jump leaves no movement delta
                // from the previous frame.
                LastPosition = Position = Vector3.Zero;
                TeleportToOrigin = false;
            }
            // Only initialized, active ships simulate. The broadside debug drawing, the energy
            // average and the sound handling below still run for other ships.
            if (isInitialized == true && isActive == true)
            {
                // Alternates between counting down and reloading. The scan below fires in the
                // frame the countdown first reaches zero or below, and the next frame reloads
                // updateDelay, so one scan happens per roughly updateDelay milliseconds.
                if (remainingUpdateDelay > 0)
                {
                    remainingUpdateDelay -= gameTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    remainingUpdateDelay = updateDelay;
                }
                LastPosition = Position;

                if (!globals.cutScene.freeze)
                {
                    //----mounts----
                    for (int i = 0; i < weapons.Count; i++)
                    {
                        WeaponMount wm = weapons[i];
                        // Turrets are turned by the same torque as the hull, so they keep their
                        // relative aim while the ship turns.
                        if (wm != null && wm.weapon != null)
                            wm.weapon.rotation.Y += this.RotationSpeed * my_rotation_torque * delta_time;
                    }
                }
                #region Shield Effect
                if (my_shield_effect != null)
                {
                    // The same scale, rotation and translation as CalculateWorldMatrix, including
                    // the visual roll, so shield impacts line up with the hull.
                    Matrix m = Matrix.CreateScale(Scale) 
                        * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, (rotation.Z + curRollAmount))) 
                        * Matrix.CreateTranslation(Position);
                    my_shield_effect.Update(ref m, delta_time);
                }
                #endregion
                #region Message Stuff
                //----object messages----
                if (this.remainingMessageTime > 0)
                {
                    this.remainingMessageTime -= gameTime.ElapsedGameTime.Milliseconds;
                }

                // While the global speech cue is playing, an expired message gets 100 ms more each
                // frame, so the text stays up as long as the voice. Once the voice stops, the text
                // is cleared.
                if (globals.curSpeech != null && this.curMessage != null && this.curMessage != "" && this.remainingMessageTime <= 0 && globals.curSpeech.IsPlaying)
                {
                    this.remainingMessageTime = 100;
                }
                else if (this.curMessage != null && this.remainingMessageTime <= 0)
                {
                    this.curMessage = "";
                }
                #endregion

                if (!globals.cutScene.freeze)
                {
                    //----ship angle----
                    my_smoothed_rotation_torque += (my_rotation_torque - my_smoothed_rotation_torque) * MathHelper.Clamp(delta_time * 10.0f, 0.0f, 1.0f);
                    rotation.Y += this.RotationSpeed * my_smoothed_rotation_torque * delta_time;
                    targetRollAmount += my_smoothed_rotation_torque;
                    // rotate must be called again every frame to keep turning, because the request
                    // is cleared here after use. Turning also feeds the roll target.
                    my_rotation_torque = 0.0f;

                    // aiBehaviour must be set before the first active update, because it is called
                    // unconditionally here.
                    aiBehaviour.update();

                    // Generator status above zero means a functioning ship. inflictDamage sets the
                    // status to 0 when a hull side is destroyed, which moves the ship into the
                    // countdown branch below.
                    if (this.generator.status > 0)
                    {
                        // The energy pool is refreshed before the mounts and systems run, so their
                        // drains this frame see the current capacity and generator input.
                        InitializeEnergySystems(delta_time);

                        if (weaponsActive)
                        {
                            updateMounts();
                        }

                        UpdateShipSystems();

                        //----speed----
                        if (IsAccelerating == true || (IsDeAccelerating == false && CurVel / MaxVel < Throttle))
                        {
                            this.accelerate();
                        }
                        else if (IsDeAccelerating == true || (IsAccelerating == false && CurVel / MaxVel > Throttle))
                        {
                            this.deaccelerate();
                        }
                        // CurVel is multiplied by 60 to give a per-second velocity, which is then
                        // integrated with frame seconds below.
                        Velocity = Functions.getDirectionVector(rotation.Y) * (CurVel * 60f);

                        // Strafing moves toward the requested value at 5 units per second without
                        // overshooting. From 0 toward 1 at dt 0.1 it reaches 0.5. The target is
                        // then cleared, so strafe must be called every frame.
                        int strafestatus = Math.Sign(my_strafe_target - strafing);
                        if (strafestatus == 1)
                            strafing = Math.Min(my_strafe_target, strafing + delta_time * 5);
                        else if (strafestatus == -1)
                            strafing = Math.Max(my_strafe_target, strafing - delta_time * 5);

                        my_strafe_target = 0;

                        // The lateral direction is the heading minus 90 degrees. Full strafing
                        // adds half of MaxVel×60 sideways.
                        Velocity += Functions.getDirectionVector(rotation.Y - MathHelper.ToRadians(90)) * (this.MaxVel * 60 * 0.5f) * strafing;
                        Position += Velocity * delta_time;


                        //----hovering simulation----
                        if (BS_Radius < 100 && CurVel == 0)
                        {
                            if (globals.cutScene.state == CutScene.CutSceneState.starting)
                            {
                                hoveringRemainingWaitTime = (float)globals.rand.NextDouble() * 2f;
                            }
                            if (globals.cutScene.state == CutScene.CutSceneState.playing && hoveringRemainingWaitTime > 0)
                            {
                                hoveringRemainingWaitTime -= delta_time;
                            }
                            if (hoveringRemainingWaitTime <= 0 && globals.cutScene.state != CutScene.CutSceneState.none)
                            {
                                // hoveringChange acts as a one-second timer per half cycle. The
                                // ship rises at 2 units per second for about a second, the
                                // direction flips, it sinks for about a second, and so on.
                                if (hoveringDirection == 1 && hoveringChange < 1f)
                                {
                                    hoveringChange += 1f * delta_time;
                                }
                                else if (hoveringChange >= 1f)
                                {
                                    hoveringDirection = -1;
                                    hoveringChange = 0f;
                                }
                                else if (hoveringDirection == -1 && hoveringChange > -1f)
                                {
                                    hoveringChange -= 1f * delta_time;
                                }
                                else if (hoveringChange <= -1f)
                                {
                                    hoveringDirection = 1;
                                    hoveringChange = 0f;
                                }
                                this.position.Y += hoveringDirection * 2 * delta_time;
                            }
                        }

                        //----find enemies nearby----
                        //turn this off if you don't totally need it! causes excessive collision calculations!!!
                        if (remainingUpdateDelay <= 0)
                        {
                            // Rebuilt from scratch, so ships that left range or changed faction
                            // drop out. Ships of the same faction are never added.
                            targets.Clear();
                            for (int i = 0; i < globals.objects.Spaceships.Count; i++)
                            {
                                SpaceShip curShip = globals.objects.Spaceships[i];
                                if (object.ReferenceEquals(curShip, this) == false && curShip.faction != faction)
                                {
                                    if ((curShip.Position - Position).LengthSquared() <= sensorRange * sensorRange)
                                    {
                                        targets.Add(curShip);
                                    }
                                }
                            }

                            // A missing, dead or inactive target is replaced automatically through
                            // nextEnemy, which also clears it when no enemies are in range.
                            if (curTarget == null || !curTarget.isAlive || !curTarget.isActive)
                            {
                                nextEnemy();
                            }

                        }

                        // The flags only last one frame. They also decide whether accelerate and
                        // deaccelerate clamp to the throttle.
                        IsAccelerating = false;
                        IsDeAccelerating = false;

                        #region Ship Rolling when strafing and turning
                        if (BS_Radius < 100)
                        {
                            // Small ships ease toward the roll requested by turning and strafing
                            // and are capped at ±60 degrees. Large ships never roll. The target is
                            // cleared every frame.
                            curRollAmount = MathHelper.Clamp(MathHelper.Lerp(curRollAmount, targetRollAmount, 5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds),
                                MathHelper.ToRadians(-60), MathHelper.ToRadians(60));
                        }
                        else
                        {
                            curRollAmount = 0;
                        }
                        targetRollAmount = 0;
                        #endregion

                        base.update(globals.gameTime);
                    }
                    else //ship is still active but has no energy!
                    {
                        #region Update elapsed exposion time
                        // Dying branch. elapsedExplosionTime counts down in milliseconds between
                        // blasts, and explosionTimer holds the budget left before the final
                        // explosion.
                        elapsedExplosionTime -= gameTime.ElapsedGameTime.Milliseconds;
                        #endregion

                        #region Exploding
                        if (this.explosionTimer <= 0)
                        {
                            this.elapsedExplosionTime = 0;
                            this.doExplode();
                        }
                        else if (this.elapsedExplosionTime <= 0)
                        {
                            // Each blast waits 200 to 699 ms and spends that time from
                            // explosionTimer. A timer of 1000 lasts about two to four blasts
                            // before doExplode. Only large ships show these intermediate blasts.
                            this.elapsedExplosionTime = rnd.Next(500) + 200;
                            this.explosionTimer -= this.elapsedExplosionTime;

                            if (this.BS_Radius >= 100)
                            {
                                globals.audioManager.Play3DCue("Explosion", this);
                                ParticleEffects.CreateExplosion(getDisplacedPosition(this.weapons[rnd.Next(weapons.Count - 1)].position), 10, Vector3.Zero, true, true);
                            }
                        }
                        #endregion
                    }

                    #region Critical Armor Explosions
                    // The number of points that burn grows as total armor falls relative to four
                    // full sides. With 4 points and half the armor left, 4×(1−0.5)=2 points are
                    // active, and each one explodes once.
                    for (int i = 0; i < Math.Round((float)explosionPoints.Count * (1f - (curArmor.GetTotal() / (curArmor.MaxValue * 4f)))); i++)
                    {
                        if (!explosionPoints[i].HasExploded)
                        {
                            globals.audioManager.Play3DCue("Explosion", this);
                            ParticleEffects.CreateExplosion(getDisplacedPosition(this.explosionPoints[i].position), BS_Radius / 10, Vector3.Zero, true, true);
                            explosionPoints[i].HasExploded = true;
                        }
                        // Smoke is spawned once the shared smokeDelay has run out, then the delay
                        // is reset to 0.01 s or 0.2 s depending on speed. The engine status
                        // chooses the smoke variant.
                        if (smokeDelay <= 0)
                        {
                            if (CurVel > ArmorHitCooldown)
                            {
                                smokeDelay = 0.01f;
                            }
                            else
                            {
                                smokeDelay = 0.2f;
                            }
                            if (this.engine.status <= 0)
                            {
                                ParticleEffects.CreateSmoke(this.getDisplacedPosition(this.explosionPoints[i].position), BS_Radius, true);
                            }
                            else
                            {
                                ParticleEffects.CreateSmoke(this.getDisplacedPosition(this.explosionPoints[i].position), BS_Radius, false);
                            }
                        }
                        else
                        {
                            smokeDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                    }
                    #endregion
                }
            }
            #region debug drawing broadsides
            // A debug view: for every other ship it draws the hull extent that the player would
            // see broadside, with crosses at both ends. This assumes the player's ship exists.
            if (SpaceShip.DebugDrawBroadSidesFromPlayerView && !object.ReferenceEquals(this, globals.players[0].ship))
            {
                Vector3 p = globals.players[0].ship.Position;
                Vector2 pos_2d = new Vector2(p.X, p.Z);
                LineSegment2D broadside;

                this.CalculateBroadside(ref pos_2d, out broadside);
                DebugRenderer.Instance.AddCross(broadside.start, Color.White, 30f, 0f);
                DebugRenderer.Instance.AddCross(broadside.end, Color.White, 30f, 0f);
                DebugRenderer.Instance.AddLine(broadside.start, broadside.end, Color.White, 0f);
            }
            #endregion

            // An exponential average that weights the latest frame by 0.75. An average of 4 with 8
            // drained this frame gives 7.
            this.my_drained_energy_avg = this.my_drained_energy_avg * 0.25f + this.my_drained_energy_current_tick * 0.75f;
            this.my_drained_energy_current_tick = 0;

            updateSound();
        }

        /// <summary>
        /// Runs after the world matrix update, so mounts and engine trails use the pose of the
        /// current frame.
        /// </summary>
        protected override void post_world_matrix_update(GameTime gameTime)
        {
            base.post_world_matrix_update(gameTime);
            updateMountPositions();
            this.engine.UpdateTrailEffect(gameTime);
        }
        
        void updateSound()
        {
            #region Handle engine sounds from on-off
            // The afterburner cue starts only while the afterburner is active, the engine works,
            // the battle screen is shown and the game is not paused. A disposed cue is replaced on
            // the next start.
            ShipSystem afterburner_system = this.GetSystem<Afterburner>();
            if (afterburner_system != null &&
                (afterburner_system as Afterburner).IsAfterburnerActive &&
                this.engine.status > 0)
            {
                if (engine_sound == null || engine_sound.IsDisposed)
                {
                    if (globals.game.battleScreen.IsPaused == false
                        && globals.GameState == GameStates._BattleScreen)
                        engine_sound = globals.audioManager.Play3DCue("Afterburner", this);
                }
            }
            if (engine_sound != null)
            {
                // Stops and drops the cue when the afterburner turns off, the ship dies, the
                // engine fails or the battle screen is left. It is only paused on pause and
                // resumed afterwards.
                if ((afterburner_system != null && !(afterburner_system as Afterburner).IsAfterburnerActive) ||
                    !isAlive || this.engine.status == 0 || globals.GameState != GameStates._BattleScreen)
                {
                    if (!engine_sound.IsDisposed)
                        engine_sound.Stop(AudioStopOptions.AsAuthored);
                    engine_sound = null;
                }
            }
            #endregion
            if (globals.game.battleScreen.IsPaused && engine_sound != null && !engine_sound.IsDisposed)
            {
                engine_sound.Pause();
            }
            else
            {
                if (!globals.game.battleScreen.IsPaused && engine_sound != null && !engine_sound.IsDisposed && engine_sound.IsPaused)
                {
                    engine_sound.Resume();
                }
            }
        }

        void UpdateShipSystems()
        {
            // The engine, generator and capacitor are updated every frame, then each mounted
            // system. All three core parts must be set, since none are null-checked.
            this.engine.UpdateObject(globals.gameTime);
            this.generator.UpdateObject(globals.gameTime);
            this.capacitor.UpdateObject(globals.gameTime);
            for (int i = 0; i < systems.Count; i++)
            {
                SystemMount s1 = systems[i];
                if (s1 != null)
                    systems[i].system.UpdateObject(globals.gameTime);
            }
        }

        private void InitializeEnergySystems(float delta_time)
        {
            // Capacity and generator power are rebuilt each powered frame. Stored energy is
            // clamped to the new capacity before generator output is added. A generator power of
            // 20 per second at dt 0.05 restores 1.
            this.combinedCapacitorSize = 0f;
            this.combinedGeneratorPower = 0f;
            this.IncorporateSystemEnergy(engine);
            this.IncorporateSystemEnergy(generator);
            this.IncorporateSystemEnergy(capacitor);
            for (int i = 0; i < systems.Count; i++)
            {
                SystemMount s1 = systems[i];
                if (s1 != null)
                    this.IncorporateSystemEnergy(s1.system);
            }
            this.my_stored_energy_amount = Math.Min(this.my_stored_energy_amount, this.combinedCapacitorSize);
            this.RestoreEnergy(this.combinedGeneratorPower * delta_time);
        }

        public int calcEquipmentValue()
        {
            // Adds the weapon and system prices of all non-empty mounts. doExplode adds the ship's
            // price and awards a tenth of the total as score.
            int equipmentValue = 0;
            foreach (WeaponMount o in weapons)
            {
                if (o != null)
                {
                    equipmentValue += o.weapon.price;
                }
            }
            foreach (SystemMount o in systems)
            {
                if (o != null)
                {
                    equipmentValue += o.system.price;
                }
            }
            return equipmentValue;
        }

        public void mountWeapon(int pPos, Weapon pWeapon)
        {
            // An out-of-range index or an empty mount slot is ignored without error.
            if (weapons.Count > pPos && weapons[pPos] != null)
            {
                weapons[pPos].mountWeapon(pWeapon);
                this.recalcDelays();
            }
        }

        public void nextEnemy()
        {
            if (targets.Count > 0)
            {
                // Moves to the entry after curTarget. If curTarget is last or not in the list, the
                // loop reaches the end and picks the first entry. With targets A,B,C and curTarget
                // C, the result is A.
                for (int i = 0; i < targets.Count; i++)
                {
                    if (targets[i].Equals(this.curTarget) && i + 1 < targets.Count)
                    {
                        this.curTarget = (SpaceShip)targets[i + 1];
                        return;
                    }
                    if (i + 1 >= targets.Count)
                    {
                        this.curTarget = (SpaceShip)targets[0];
                    }
                }
            }
            else
            {
                this.curTarget = null;
            }
        }

        public void previousEnemy()
        {
            if (targets.Count > 0)
            {
                // Moves to the entry before curTarget. If curTarget is first or not in the list,
                // the last entry is picked. With no targets in range, the target is cleared.
                for (int i = 0; i < targets.Count; i++)
                {
                    if (targets[i].Equals(this.curTarget) && i > 0)
                    {
                        this.curTarget = (SpaceShip)targets[i - 1];
                        return;
                    }
                }
                this.curTarget = (SpaceShip)targets[targets.Count - 1];
            }
            else
            {
                this.curTarget = null;
            }
        }

        public override void accelerate()
        {
            // Adds Acceleration, then caps. Outside an explicit acceleration the cap is
            // Throttle×MaxVel: with MaxVel 10, Throttle 0.5, CurVel 4 and Acceleration 2 the
            // result is 5, not 6. The hard cap is MaxVel.
            this.CurVel += this.Acceleration;
            if (this.IsAccelerating == false && this.CurVel / this.MaxVel > Throttle)
            {
                this.CurVel = this.Throttle * this.MaxVel;
            }
            if (this.CurVel > this.MaxVel)
            {
                this.CurVel = this.MaxVel;
            }
            this.IsAccelerating = true;
        }

        public override void deaccelerate()
        {
            // Subtracts Acceleration. Outside an explicit deceleration it stops at
            // Throttle×MaxVel, and it never goes below −MaxVel/2, so reverse speed is at most half
            // of forward speed.
            this.CurVel -= this.Acceleration;
            if (this.IsDeAccelerating == false && this.CurVel / this.MaxVel < Throttle)
            {
                this.CurVel = this.Throttle * this.MaxVel;
            }
            if (this.CurVel < -this.MaxVel / 2)
            {
                this.CurVel = -this.MaxVel / 2;
            }
            this.IsDeAccelerating = true;
        }

        public Vector3 getDirection()
        {
            return Functions.getDirectionVector(this.rotation.Y);
        }

        public override void rotate(float pRotation)
        {
            // Several calls in one frame add up, and the sum is clamped to −1..1. update reads the
            // value and clears it once per frame.
            my_rotation_torque = MathHelper.Clamp(my_rotation_torque + pRotation, -1.0f, 1.0f);
            lastRotation = my_rotation_torque;
        }

        public void strafe(float pDirection)
        {
                // Sets the strafe target for this frame and tilts the roll the opposite way.
                // update clears the target after using it.
                my_strafe_target = pDirection;
                targetRollAmount -= pDirection;
        }

        public bool PrimaryFire
        {
            set
            {
                // Sets or clears firing on every mount whose trigger is primary. Each call must
                // pass the current button state.
                for (int i = 0; i < weapons.Count; i++)
                {
                    if (weapons[i] != null && weapons[i].weapon != null && weapons[i].trigger == WeaponMount._Primary)
                        weapons[i].weapon.IsFireing = value;
                }
            }
        }

        public bool SecondaryFire
        {
            set
            {
                for (int i = 0; i < weapons.Count; i++)
                {
                    // Only launchers of the current missile type respond, so switchSecondary
                    // changes which mounts fire.
                    if (weapons[i] != null && weapons[i].weapon != null && weapons[i].weapon.missileType == this.curMissileType && weapons[i].trigger == WeaponMount._Secondary)
                        weapons[i].weapon.IsFireing = value;
                }
            }
        }

        public void switchSecondary()
        {
            // Cycles unguided → guided → torpedo → unguided and skips types without ammunition. If
            // every other type is empty, the current type is kept while it has ammunition, or
            // becomes none once it is empty too.
            if (curMissileType == MissileTypes.unguided)
            {
                if (this.missiles_guided > 0)
                    this.curMissileType = MissileTypes.guided;
                else if (this.torpedos > 0)
                    this.curMissileType = MissileTypes.torpedo;
                else if (this.missiles_unguided == 0)
                    this.curMissileType = MissileTypes.none;
            }
            else if (curMissileType == MissileTypes.guided)
            {
                if (this.torpedos > 0)
                    this.curMissileType = MissileTypes.torpedo;
                else if (this.missiles_unguided > 0)
                    this.curMissileType = MissileTypes.unguided;
                else if (this.missiles_guided == 0)
                    this.curMissileType = MissileTypes.none;
            }
            else if (curMissileType == MissileTypes.torpedo)
            {
                if (this.missiles_unguided > 0)
                    this.curMissileType = MissileTypes.unguided;
                else if (this.missiles_guided > 0)
                    this.curMissileType = MissileTypes.guided;
                else if (this.torpedos == 0)
                    this.curMissileType = MissileTypes.none;
            }
        }

        public void recalcDelays()
        {
        }

        public float getMaxWeaponRange()
        {
            if (userDefinedWeaponRange > 0)
            {
                return userDefinedWeaponRange;
            }

            float maxRange = 0;
            for (int i = 0; i < weapons.Count; i++)
            {
                // Placeholder noWeapon mounts are skipped. A ship without real weapons returns 0.
                if (weapons[i] != null && weapons[i].weapon != null && !(weapons[i].weapon is noWeapon)
                    && weapons[i].weapon.getMaxRange() > maxRange)
                {
                    maxRange = weapons[i].weapon.getMaxRange();
                }
            }
            return maxRange;
        }

        public override void CollidesWith(CollisionInformation ci)
        {
            // The ship's own projectiles, planets and objects smaller than this ship are ignored.
            // Only the smaller of two colliding objects is pushed out.
            if (object.ReferenceEquals(ci.OtherObject.Owner, this) == false
                && !(ci.OtherObject is Planet)
                && BS_Radius <= ci.OtherObject.BS_Radius)
            {
                // Shake, rumble and sound play only after more than half a second without contact.
                // The timer is reset on every contact, so scraping along something gives feedback
                // just once.
                if (timeWithoutCollision > 0.5)
                {
                    globals.Rumbles.IsColision = true;
                    globals.camera.setShake(500, 0.8f);

                    if (globals.cutScene.state == CutScene.CutSceneState.none)
                        globals.audioManager.Play3DCue("Collision", this);

                    // Only the player takes collision damage: the other object's radius divided by
                    // 15, so a radius of 300 gives 20.
                    if (this.Equals(globals.players[0].ship))
                        this.inflictDamage(ci.OtherObject.BS_Radius / 15f, GameObject.getAngle(Position, ci.OtherObject.Position), Vector3.Zero, ci.OtherObject);
                }
                timeWithoutCollision = 0;

                // The penetration is applied with Y zeroed, so the push-out stays in the
                // horizontal plane. The mounts are re-aimed at once.
                Vector3 newPosition = ci.Penetration;
                newPosition.Y = 0;
                this.Position += newPosition;
                this.updateMounts();
            }
        }

        #region Inflict damages
        /// <summary>
        /// Gets called from weapons upon the hit of the space ship
        /// </summary>
        public void inflictDamage(float pDamage, float pDirection, Vector3 pPosition, GameObject pDamagingObject)
        {
            // The attacker is recorded even for inactive ships. Only a SpaceShip becomes the
            // credited opponent that doExplode uses for scoring.
            lastDamageFrom = pDamagingObject;
            if (isActive == true)
            {
                // Converts the world hit angle to an angle relative to the heading, shifted by 45
                // degrees, modulo 360 degrees.
                pDirection = (pDirection - rotation.Y + MathHelper.ToRadians(45)) % MathHelper.ToRadians(360);
                
                if (pDamagingObject is SpaceShip)
                    my_last_damage_giving_opponent = pDamagingObject as SpaceShip;

                // Disabled small AI ships take no more damage, while the player and large ships
                // always do.
                if (this.Equals(globals.players[0].ship) || engine.status > 0 || BS_Radius >= 100)
                {
                    int side = 0;
                    if (pDirection > MathHelper.ToRadians(270))
                    {
                        side = 3;
                    }
                    else if (pDirection > MathHelper.ToRadians(180))
                    {
                        side = 1;
                    }
                    else if (pDirection > MathHelper.ToRadians(90))
                    {
                        side = 2;
                    }
                    else if (pDirection > MathHelper.ToRadians(0))
                    {
                        side = 0;
                    }

                    bool hadArmor = false;
                    bool hadShield = false;

                    // The damage is split evenly over all four sides. A hit of 40 removes 10 from
                    // each side's shield.
                    float FirstDamage = pDamage / 4;
                    for (int i = 0; i < 4; i++)
                    {
                        side = i;

                        if (!isInvincible && globals.cutScene.allowDamage)
                            this.curShield.AddValue(side, -FirstDamage);

                        hadShield = true;

                        // shield down!
                        if (curShield.GetValue(side) < 0f
                            || (curShield.GetValue(side) <= 0f && globals.cutScene.state != CutScene.CutSceneState.none))
                        {
                            hadArmor = true;
                            //as long as the player is not invincible
                            if (!isInvincible && globals.cutScene.allowDamage)
                            {
                                // The shield overflow moves into the armor of the same side. With
                                // 6 shield left and 10 incoming, the shield ends at 0 and the
                                // armor loses 4. Invincibility or a cut-scene that forbids damage
                                // skips this.
                                pDamage = -curShield.GetValue(side);
                                curShield.SetValue(side, 0f);
                                //ARMOR GETS HIT
                                curArmor.AddValue(side, -pDamage);
                                if (curArmor.GetValue(side) < 0)
                                {
                                    pDamage = -curArmor.GetValue(side);
                                    curArmor.SetValue(side, 0f);
                                    // A hull side below zero zeros the generator and hides the
                                    // target rectangle. update then runs the explosion countdown
                                    // instead of normal flight.
                                    this.generator.status = 0;
                                    this.showTargetRect = false;
                                }
                            }
                        }
                    }
                    // Armor hits are audible and spark at most once per ArmorHitCooldown, however
                    // many hits land in between.
                    if (hadArmor && my_played_armor_hit_delay <= 0)
                    {
                        globals.audioManager.Play3DCue("ArmorHit", this);
                        my_played_armor_hit_delay = ArmorHitCooldown;
                        ParticleEffects.CreateSparks(pPosition, Velocity);
                    }
                    if (hadShield && my_shield_effect != null)
                    {
                        my_shield_effect.AddImpact(pPosition);
                    }
                }
                if (this.IsPlayer)
                {
                    // pDamage here is the incoming value, unless a shield overflow changed it to
                    // the overflow amount passed on to the armor.
                    globals.camera.setShake(1, pDamage);
                    globals.Rumbles.Damage = pDamage;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets all the systems at a certain section of the hull
        /// </summary>
        /// <param name="pSection">the section: 1=back,2=left,3=right,0=front</param>
        /// <returns>a list of shipcomponents at the section</returns>
        public List<SystemMount> getMountedSystems(int pSection)
        {
            // Only systems that still have a status above zero are listed, so destroyed components
            // drop out.
            List<SystemMount> list = new List<SystemMount>();
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i] != null && systems[i].section == pSection
                    && systems[i].system.status > 0)
                {
                    list.Add(systems[i]);
                }
            }
            return list;
        }

        public T GetSystem<T>()
        where T : ShipSystem
        {
            // Returns the first system that is T or derives from it, in mount order, or null.
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i] != null && systems[i].system is T)
                {
                    return systems[i].system as T;
                }
            }
            return null;
        }

        public List<WeaponMount> getMountedWeapons()
        {
            // Only weapons with a status above zero are returned.
            List<WeaponMount> list = new List<WeaponMount>();
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i] != null && weapons[i].weapon.status > 0)
                {
                    list.Add(weapons[i]);
                }
            }
            return list;
        }

        #region destruction / memory management
        //----destruction & memory management----
        public event Action<SpaceShip> OnExploding;

        public void doExplode()
        {
            //---this is for shiny ending animation, do not remove!---
            if (this.Equals(globals.players[0].ship))
            {
                // The player's death delays the mission ending so the explosion can play out.
                globals.scenario.missionEndingDelay = 2000;
            }
            if (this.Equals(globals.players[0].ship) == false
                       && globals.players[0].ship.isAlive
                       && my_last_damage_giving_opponent != null
                           && my_last_damage_giving_opponent.player == globals.players[0])
            {
                // Only kills credited to the player score and fire OnExploding. Price 500 with
                // equipment worth 1234 gives 1734/10 = 173 points under integer division.
                globals.scenario.score += ((int)this.price + calcEquipmentValue()) / 10;
                my_last_damage_giving_opponent.player.OnEnemyDestroyed();
                if (this.BS_Radius < 100)
                {
                    this.playRadioMessage("enemy_shot_down_byPlayer", true);
                }
                else if (this.shipType == ShipType.ConsortiumDestroyer
                    && faction != globals.players[0].ship.faction)
                {
                    this.playRadioMessage("destroyer_down", true);
                }
                if (this.OnExploding != null)
                    this.OnExploding(this);
            }
            else if (this.Equals(globals.players[0].ship) == false && globals.players[0].ship.isAlive && my_last_damage_giving_opponent != null)
            {
                //Gives some more game feel!!!!
                if (this.BS_Radius < 100 && this.faction.Equals(globals.players[0].ship.faction))
                {
                    this.playRadioMessage("friend_shot_down", true);
                }
                else if (my_last_damage_giving_opponent.BS_Radius < 100)
                {
                    my_last_damage_giving_opponent.playRadioMessage("enemy_shot_down_byFriend", true);
                }
            }

            globals.objects.InsertObject(new ShockWave(globals.textures["Shockwave"], this.Position,
                globals.camera.position + new Vector3(1f, 3000f, 1f), this.BS_Radius, false));

            globals.audioManager.Play3DCue("Explosion", this);

            // Needs at least one point added through AddExplosionPoint, because the final blast is
            // placed at the first point.
            ParticleEffects.CreateExplosion(getDisplacedPosition(this.explosionPoints[0].position), BS_Radius, Vector3.Zero, true, true);

            // A DeadSpaceship object is inserted before this ship removes itself.
            globals.objects.InsertObject(new DeadSpaceship(this));
            //Destroying self
            this.remove();
        }

        public override void remove()
        {
            // Mount entries and the parts they hold are nulled before base removal, so later loops
            // over weapons or systems meet null slots.
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i] != null)
                    systems[i].system = null;
                systems[i] = null;
            }
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i] != null)
                    weapons[i].weapon = null;
                weapons[i] = null;
            }
            base.remove();
        }
        #endregion

        public override Vector3 getDisplacedPosition(Vector3 pDisplacement)
        {
            // Rotates a local offset by yaw, pitch and the visual roll only, then adds Position.
            // Explosion points and smoke therefore follow the hull's tilt.
            return
                Vector3.Transform(pDisplacement, Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, curRollAmount))) + Position;
        }

        public void playRadioMessage(String pMessage, bool pIgnoreCoolDown)
        {
            // Radio calls are suppressed during cut-scenes and for mines and drones. A call
            // without pIgnoreCoolDown waits for the shared cooldown, and every call restarts it at
            // 5000 to 14999 ms.
            if ((pIgnoreCoolDown || globals.remainingRadioCooldown <= 0)
                && globals.cutScene.state == CutScene.CutSceneState.none
                && shipType != ShipType.Mine
                && shipType != ShipType.Drone
                )
            {
                // The cue name is the message key, an underscore and the numeric language value.
                globals.audioManager.PlayCue(pMessage + "_" + (int)globals.language);

                globals.remainingRadioCooldown = globals.rand.Next(10000) + 5000;
            }
        }

        #region effect update and drawing
        //------effect, update and drawing-------

        #region target arrow
        public void setTargetArrow(bool pShow, Color pColor, bool pBlinkWhenCritical)
        {
            this.showTargetArrow = pShow;
            this.targetArrowColor = pColor;
            this.targetArrowBlinkWhenCritical = pBlinkWhenCritical;
        }

        public void drawTargetArrow()
        {
            if (this.isAlive == true)
            {
                if (this.showTargetArrow == true
                    && globals.cutScene.state == CutScene.CutSceneState.none)
                {
                    // Angle from the player to this ship relative to the player's heading. The
                    // arrow is only drawn when the projected position falls outside the screen.
                    float vectorAngle = getAngle(globals.players[0].ship.Position, this.position)
                        - globals.players[0].ship.rotation.Y;
                    vectorAngle %= (float)MathHelper.ToRadians(360);
                    screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(this.Position, globals.proj, globals.view, Matrix.Identity);
                    if (!new Rectangle(0, 0, globals.resX, globals.resY).Contains(new Point((int)Math.Round(screenCoord.X), (int)Math.Round(screenCoord.Y))))
                    {
                        Vector2 pos = new Vector2();
                        pos.X = -(float)Math.Sin(vectorAngle);
                        pos.Y = -(float)Math.Cos(vectorAngle);

                        // Places the arrow from the screen center along that angle, scaled by
                        // resolution and resizeFactor, and then clamps it into the title-safe
                        // area.
                        pos = new Vector2(globals.resX / 2 + pos.X * globals.resX * globals.resizeFactor, globals.resY / 2 + pos.Y * globals.resY * globals.resizeFactor);

                        if (pos.X < globals.TitleSafe.Left)
                        {
                            pos.X = globals.TitleSafe.Left;
                        }
                        if (pos.X > globals.TitleSafe.Right)
                        {
                            pos.X = globals.TitleSafe.Right;
                        }
                        if (pos.Y < globals.TitleSafe.Top)
                        {
                            pos.Y = globals.TitleSafe.Top;
                        }
                        if (pos.Y > globals.TitleSafe.Bottom)
                        {
                            pos.Y = globals.TitleSafe.Bottom;
                        }

                        // Blinks white near the ends of the blink cycle while total armor is below
                        // 40% of four times hullArmor.
                        bool blinkCritical = targetArrowBlinkWhenCritical
                            && (curTargetArrowBlinkTime >= 0.9f || curTargetArrowBlinkTime <= 0.1f)
                            && curArmor.GetTotal() / (hullArmor * 4f) < 0.4f;

                        globals.ForegroundBatch.Draw(globals.textures["TargetArrow"], new Rectangle((int)Math.Round(pos.X), (int)Math.Round(pos.Y),
                            (int)Math.Round(globals.textures["TargetArrow"].Width * globals.resizeFactor),
                            (int)Math.Round(globals.textures["TargetArrow"].Height * globals.resizeFactor)),
                            null, blinkCritical ? Color.White : this.targetArrowColor, -vectorAngle,
                            new Vector2(globals.textures["TargetArrow"].Width * globals.resizeFactor * .5f,
                            globals.textures["TargetArrow"].Height * globals.resizeFactor * .5f), SpriteEffects.None, 0);

                        // Blinking also sends one emergency-call message. A further one waits for
                        // the 20-second AI delay, and the player's own message has priority.
                        if (blinkCritical && aiBehaviour.emergencyCallDelay <= 0
                            && globals.players[0].ship.RemainingMessageTime <= 0)
                        {
                            this.setMessage("hud_emergency_call", 6000);
                            aiBehaviour.emergencyCallDelay = 20000f;
                        }
                    }
                }
            }
        }
        #endregion

        #region message & arrow
        public void setMessage(String pMessage, float pDuration)
        {
            // An unknown key gives an empty message. Display time is 140 ms per character clamped
            // to 6 to 15 seconds: 20 characters give 6000 ms and 50 give 7000 ms. Cut-scenes use
            // 70 ms per character and 3 to 15 seconds.
            this.curMessage = Functions.getString(pMessage);
            if (this.curMessage == null)
            {
                this.curMessage = "";
            }
            if (globals.cutScene.state != CutScene.CutSceneState.none)
            {
                this.remainingMessageTime = MathHelper.Clamp(curMessage.Length * 70, 3000, 15000);
            }
            else
            {
                this.remainingMessageTime = MathHelper.Clamp(curMessage.Length * 140, 6000, 15000);
            }
            globals.curDialogSpeaker = this;

            #region Play Voice
            {
                // The voice cue uses the same key and language pattern as radio calls. update
                // keeps the text on screen while this cue plays.
                globals.curSpeech = globals.audioManager.GetCue((pMessage + "_" + (int)globals.language));
                if (globals.curSpeech != null)
                    globals.curSpeech.Play();
            }
            #endregion
        }

        public void setFormatedMessage(String pMessage, Object pFormat, float pDuration)
        {
            // Same timing rules as setMessage but with formatted text and no voice cue.
            this.curMessage = String.Format(Functions.getString(pMessage), pFormat);
            if (this.curMessage == null)
            {
                this.curMessage = "";
            }
            if (globals.cutScene.state != CutScene.CutSceneState.none)
            {
                this.remainingMessageTime = MathHelper.Clamp(curMessage.Length * 70, 3000, 15000);
            }
            else
            {
                this.remainingMessageTime = MathHelper.Clamp(curMessage.Length * 140, 6000, 15000);
            }
            globals.curDialogSpeaker = this;
        }

        public void drawMessage()
        {
            // Emergency calls are dropped during cut-scenes.
            if (curMessage != null && globals.cutScene.state != CutScene.CutSceneState.none && curMessage.Equals(Functions.getString("hud_emergency_call")))
            {
                this.curMessage = "";
            }
            // The player's own message shows first. Other ships show theirs only when the player's
            // has expired.
            if (!BattleScreen.HideMessages
                && this.isAlive == true && this.curMessage != "" && this.remainingMessageTime > 0
                && (this.IsPlayer || globals.players[0].ship.RemainingMessageTime <= 0))
            {
                int yPosAdd = 0;
                if (globals.cutScene.state == CutScene.CutSceneState.none)
                {
                    // Outside cut-scenes the text starts lower, and lower still while the counter
                    // is shown.
                    yPosAdd = 123;
                    if (globals.counter.isActive)
                    {
                        yPosAdd += 50;
                    }
                }

                screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(this.Position, globals.proj, globals.view, Matrix.Identity);

                globals.ForegroundBatch.DrawString(globals.Titillium31_hud, pilotName + ":",
                    new Vector2(globals.TitleSafe.Left,
                               globals.TitleSafe.Top
                               + (int)Math.Round((float)yPosAdd * globals.resizeFactor)),
                        Color.Gold, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);

                List<String> text;
                if (globals.cutScene.state != CutScene.CutSceneState.none)
                {
                    // Lines wrap at 1320 scaled pixels in cut-scenes and at 800 otherwise, with 34
                    // scaled pixels per line.
                    text = Functions.formatString(globals.Titillium31_hud, curMessage, (int)Math.Round(1320f * globals.resizeFactor));
                }
                else
                {
                    text = Functions.formatString(globals.Titillium31_hud, curMessage, (int)Math.Round(800f * globals.resizeFactor));
                }
                for (int i = 0; i < text.Count; i++)
                {
                    globals.ForegroundBatch.DrawString(globals.Titillium31_hud, text[i],
                        new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top + (int)Math.Round((yPosAdd + 37 + 34 * i) * globals.resizeFactor)),
                        Color.Silver, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);
                }

                // During a playing cut-scene the speaker is marked when on screen and in front of
                // the far plane.
                if (this.isActive == true && globals.cutScene.state == CutScene.CutSceneState.playing &&
                    new Rectangle(0, 0, globals.resX, globals.resY)
                    .Contains(new Point((int)Math.Round(screenCoord.X), (int)Math.Round(screenCoord.Y))) && screenCoord.Z < 1)
                {
                    globals.ForegroundBatch.Draw(globals.textures["TargetRect"], new Rectangle(
                        (int)screenCoord.X - (int)MarkerSize.X / 2,
                        (int)screenCoord.Y - (int)MarkerSize.Y / 2,
                        (int)MarkerSize.X,
                        (int)MarkerSize.Y), new Color(Color.White, 255));
                }
            }
            else
            {
                // A ship with nothing to show gives up the global speaker slot, but only if it
                // holds that slot.
                if (ReferenceEquals(globals.curDialogSpeaker, this))
                {
                    globals.curDialogSpeaker = null;
                }
            }
        }
        #endregion

        #region draw
        protected override void CalculateWorldMatrix(out Matrix world_matrix)
        {
            // Roll adds the visual curRollAmount to rotation.Z, so banking from turns and strafing
            // shows up in the drawing.
            world_matrix = Matrix.CreateScale(Scale)
                           * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z + curRollAmount))
                           * Matrix.CreateTranslation(Position);
        }
        public override void draw()
        {
            Matrix world_matrix = WorldMatrix;
            if (this.isAlive == true && this.isActive == true)
            {
                if (DrawSpaceshipMeshes)
                {
                    foreach (ModelMesh mesh in Model.Meshes)
                    {
                        if (mesh.Effects[0] is BasicEffect)
                        {
                            ((BasicEffect)mesh.Effects[0]).DirectionalLight0.Direction = Vector3.Normalize(globals.lightDirection);
                            ((BasicEffect)mesh.Effects[0]).World = this.transforms[mesh.ParentBone.Index] * world_matrix;
                            ((BasicEffect)mesh.Effects[0]).View = globals.view;
                            ((BasicEffect)mesh.Effects[0]).Projection = globals.proj;
                        }
                        else
                        {
                            mesh.Effects[0].Parameters["World"].SetValue(this.transforms[mesh.ParentBone.Index] * world_matrix);
                            mesh.Effects[0].Parameters["View"].SetValue(globals.view);
                            mesh.Effects[0].Parameters["Projection"].SetValue(globals.proj);
                            mesh.Effects[0].Parameters["LightDirection"].SetValue(globals.lightDirection);
                        }
                        mesh.Draw();
                    }
                }
                #region Draw mounts (with culling)
                if (DrawSpaceshipMounts && weaponsActive)
                {
                    // Outside the battle screen mounts always draw. In battle they are culled
                    // beyond a distance of 4000 from the camera, since 4000² is 16,000,000.
                    if (Vector3.DistanceSquared(globals.camera.position, position) < 16000000 || globals.GameState != GameStates._BattleScreen)
                    {
                        foreach (WeaponMount m in this.weapons)
                        {
                            m.draw();
                        }
                    }
                }
                #endregion
            }
        }
        #endregion
        #region Shield
        public void draw_shield()
        {
            // The engine always draws here, even when the shield is skipped.
            this.engine.draw();

            if (GetSystem<ShieldGenerator>() != null
                && this.isActive == true && my_shield_effect != null && this.curShield.MaxValue > 0)
            {

                Matrix m = Matrix.CreateScale(Scale * shieldExpansion)
                    * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z + curRollAmount))
                    * Matrix.CreateTranslation(Position);

                // The shield strength passed to the effect is the fraction of all four sides left:
                // 0.5 when half remains.
                my_shield_effect.Draw(ref m, curShield.GetTotal() / (curShield.MaxValue * 4f));
            }
        }
        #endregion
        #endregion
        #endregion

        #region temporary settings and condition
        #region vector calculations
        public void PickRandomPointOnProjectedShipAxis(ref Vector2 projection_axis, out Vector2 point)
        {
            //BroadSide
            LineSegment2D BroadSide;
            // Works in the XZ plane. The hull is projected onto the given axis and a uniformly
            // random point is chosen between the ends of that projection.
            Vector2 ship_position = new Vector2(position.X, position.Z);

            this.my_col_obj.ProjectHullOntoRay(ref ship_position, ref projection_axis, out BroadSide);

            float s = (float)globals.rand.NextDouble();
            point = Vector2.Lerp(BroadSide.start, BroadSide.end, s);        
        }

        public void CalculateBroadside(ref Vector2 attacker_position, out LineSegment2D broadside)
        {
            Vector2 ship_position = new Vector2(position.X, position.Z);
            Vector2 ray = ship_position - attacker_position;
            // The axis is perpendicular to the line from the attacker to the ship, so the
            // projection is the hull width the attacker faces. The attacker must not sit exactly
            // on the ship's position, or the direction cannot be normalized.
            Vector2 normal = Vector2.Normalize(new Vector2(-ray.Y, ray.X));

            this.my_col_obj.ProjectHullOntoRay(ref ship_position, ref normal, out broadside);
        }
        #endregion
        public void setPosition(Vector3 pPosition, Vector3 pRotation)
        {
            this.Position = pPosition;
            this.rotation = pRotation;
            // Runs a full update at once, so mounts, movement and timers advance along with the
            // placement.
            this.update(globals.gameTime);
        }

        /// <summary>
        /// A local hull offset, turned into world space through getDisplacedPosition. HasExploded
        /// makes its critical-armor blast happen once.
        /// </summary>
        public class ExplosionPoint
        {
            public Vector3 position;
            private bool hasExploded;

            public bool HasExploded
            {
                get { return hasExploded; }
                set { hasExploded = value; }
            }

            public ExplosionPoint(Vector3 pPosition)
            {
                this.position = pPosition;
                hasExploded = false;
            }

            public void setExploded()
            {
                hasExploded = true;
            }
        }
        #region Armor class
        /// <summary>
        /// Four values, front, back, left and right, sharing one maximum. It is used for both
        /// shields and hull armor.
        /// </summary>
        public class Armor
        {
            public const int _Front = 0;
            public const int _Back = 1;
            public const int _Left = 2;
            public const int _Right = 3;
            public const int _ArraySize = 4;
            private float my_MaxValue = 0;
            public float MaxValue
            {
                get { return my_MaxValue; }
                set { my_MaxValue = value; }
            }
            public float front
            {
                get { return my_array[_Front]; }
                // The named setters cap at MaxValue but not below zero.
                set { my_array[_Front] = value < MaxValue ? value : MaxValue; }
            }
            public float left
            {
                get { return my_array[_Left]; }
                set { my_array[_Left] = value < MaxValue ? value : MaxValue; }
            }
            public float right
            {
                get { return my_array[_Right]; }
                set { my_array[_Right] = value < MaxValue ? value : MaxValue; }
            }
            public float back
            {
                get { return my_array[_Back]; }
                set { my_array[_Back] = value < MaxValue ? value : MaxValue; }
            }
            public float GetTotal()
            {
                return front + back + left + right;
            }
            private float[] my_array = new float[_ArraySize];
            public Armor(float pArmor)
            {
                this.MaxValue = pArmor;
                // A new Armor starts with every side full.
                SetValue(pArmor);
            }
            public void AddValue(float pAmount)
            {
                // Adds the same amount to every side and caps each at MaxValue. Negative amounts
                // are not floored.
                for (int i = 0; i < _ArraySize; i++)
                {
                    my_array[i] += pAmount;
                    if (my_array[i] > MaxValue)
                    {
                        my_array[i] = MaxValue;
                    }
                }
            }
            public void AddValue(int pSide, float pAmount)
            {
                if (pSide < 0 || pSide > 3)
                    throw new ArgumentOutOfRangeException("pSide must be between 0 and 3");
                // No cap in either direction. inflictDamage relies on values going below zero to
                // detect overflow.
                my_array[pSide] += pAmount;
            }
            public float GetValue(int pSide)
            {
                if (pSide < 0 || pSide > 3)
                    throw new ArgumentOutOfRangeException("pSide must be between 0 and 3");
                return my_array[pSide];
            }
            public void SetValue(float pAmount)
            {
                for (int i = 0; i < _ArraySize; i++)
                {
                    my_array[i] = pAmount;
                }
            }
            public void SetValue(int pSide, float pAmount)
            {
                if (pSide < 0 || pSide > 3)
                    throw new ArgumentOutOfRangeException("pSide must be between 0 and 3");
                my_array[pSide] = pAmount;
            }
            public float DistributeEnergy(float energy_amount)
            {
                // Splits energy evenly among the sides below maximum and returns the part that did
                // not fit. With maximum 100, sides 100/80/60/100 and 50 energy, each open side
                // gets 25: one reaches 105 and is capped, the other ends at 85, and 5 is returned.
                // With all sides full, everything is returned.
                int dirs = 0;
                float total_energy_deficite = 0;
                float total_overflow = 0;
                for (int i = 0; i < _ArraySize; i++)
                {
                    if (my_array[i] < my_MaxValue)
                    {
                        dirs++;
                        total_energy_deficite += my_MaxValue - my_array[i];
                    }
                }
                if (dirs > 0)
                {
                    float energy_per_dir = energy_amount / dirs;
                    for (int i = 0; i < _ArraySize; i++)
                    {
                        if (my_array[i] < my_MaxValue)
                        {
                            my_array[i] += energy_per_dir;
                            float overflow = my_array[i] - my_MaxValue;
                            if (overflow > 0)
                            {
                                total_overflow += overflow;
                                my_array[i] = my_MaxValue;
                            }
                        }
                    }
                }
                else
                {
                    total_overflow = energy_amount;
                }
                return total_overflow;
            }
        }
        #endregion
        #endregion
    }
}
