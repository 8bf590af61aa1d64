/*
 * Binds up to two weapons to a point on a ship and renders the turret geometry that carries them.
 * The constructor stores the ship, placement and angle limits. It then picks the turret model, and
 * an optional base model, from the mount type and clones their first effect with lighting preset.
 * Only after that does it mount the first weapon, because mounting reads the turret model's bones
 * to place the weapon. update advances the weapons, and draw renders the base, turret and weapons
 * from the weapon's own position, scale and rotation. The trigger mode is recomputed whenever a
 * weapon is mounted and can be cycled with switchTrigger.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Base type that carries only a position; WeaponMount adds everything else.
    /// </summary>
    public class Mount
    {
        public Vector3 position;
    }

    public class WeaponMount : Mount
    {
        #region weapon triggering

        /// <summary>
        /// Trigger modes stored in the trigger field. switchTrigger steps through them in numeric
        /// order, so its wrap-around depends on _None being the lowest value and _Auto the highest.
        /// </summary>
        public const int _None = 0;
        public const int _Primary = 1;
        public const int _Secondary = 2;
        public const int _Auto = 3;

        #endregion

        /// <summary>
        /// Owning ship; drawTurretBase reads its yaw so the base follows the hull.
        /// </summary>
        public SpaceShip ship;
        /// <summary>
        /// Holds one of the _None.._Auto constants; set by mountWeapon and mountWeapon2 and cycled
        /// by switchTrigger.
        /// </summary>
        public int trigger;
        /// <summary>
        /// Primary weapon. It must be non-null after construction, because update,
        /// UpdateMountPosition, draw and both turret draw methods dereference it without a check.
        /// </summary>
        public Weapon weapon;
        /// <summary>
        /// Optional second weapon, null until mountWeapon2 is called; each use here checks for null
        /// first.
        /// </summary>
        public Weapon weapon2;
        public float rotationSpeed = MathHelper.PiOver2;
        public float initialDelay;
        public bool isVisible;
        public float targetAngle;
        /// <summary>
        /// When minAngle equals maxAngle, mounting a non-missile weapon selects _Primary; otherwise
        /// it selects _Auto.
        /// </summary>
        public float minAngle;
        public float maxAngle;
        public MountType type;

        /// <summary>
        /// Chosen by assignTurretModel from type. It stays null for mount types with no branch
        /// there, in which case no turret is drawn and assignWeaponPositions does nothing.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Model TurretModel;
        /// <summary>
        /// Only four mount types load a base model; for all others this stays null and
        /// drawTurretBase draws nothing.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Model TurretBaseModel;
        /// <summary>
        /// Yaw offset written into each mounted weapon's rotation.Y, and added to the ship's yaw
        /// when drawing the base.
        /// </summary>
        public float startRotation;

        /// <summary>
        /// Per-mount copies of each model's first effect, so setting World here does not alter the
        /// effect object reached through globals.models.
        /// </summary>
        private Effect my_cloned_turret_effect;
        private Effect my_cloned_turret_base_effect;
        /// <summary>
        /// Cached parameter handles, so the draw calls avoid a string lookup on every draw.
        /// </summary>
        private EffectParameter my_cloned_turret_effect_world_param;
        private EffectParameter my_cloned_turret_effect_proj_param;
        private EffectParameter my_cloned_turret_effect_view_param;
        private EffectParameter my_cloned_turret_base_effect_world_param;
        private EffectParameter my_cloned_turret_base_effect_proj_param;
        private EffectParameter my_cloned_turret_base_effect_view_param;

        /// <summary>
        /// Absolute bone transforms copied once in assignTurretModel; drawing uses only entry 0.
        /// </summary>
        private Matrix[] my_turret_base_transforms;
        private Matrix[] my_turret_transforms;

        /// <summary>
        /// Creates a new weapon mount.
        /// </summary>
        public WeaponMount(SpaceShip pShip, Vector3 pPosition, float pStartRotation, Weapon pWeapon, bool pVisible, float pMinAngle, float pMaxAngle, MountType pType)
        {
            ship = pShip;
            position = pPosition;
            startRotation = pStartRotation;
            // Starts with no trigger; mountWeapon below overwrites it.
            trigger = _None;
            isVisible = pVisible;
            minAngle = pMinAngle;
            maxAngle = pMaxAngle;
            type = pType;

            // assignTurretModel must run before mountWeapon, because mountWeapon calls
            // assignWeaponPositions, which reads TurretModel's bones. With the order swapped, the
            // first weapon would get no bone-based position.
            assignTurretModel();
            mountWeapon(pWeapon);
        }



        /// <summary>
        /// Updates the mount
        /// </summary>
        /// <param name="gameTime">The relative in-game time.</param>
        public void update(GameTime gameTime)
        {
            weapon.UpdateObject(gameTime);

            if (weapon2 != null)
            {
                weapon2.UpdateObject(gameTime);
            }
        }

        /// <summary>
        /// Updates the mount's position.
        /// Should only called if ship somehow moves without receiving a 3D transform.
        /// </summary>
        public void UpdateMountPosition()
        {
            weapon.UpdatePosition();
            if (weapon2 != null)
            {
                weapon2.UpdatePosition();
            }
        }

        /// <summary>
        /// Draws the mount.
        /// </summary>
        public void draw()
        {
            // A primary weapon of type _None hides the base, turret and weapon entirely, while a
            // second weapon is still drawn if present.
            if (weapon.type != (int)WeaponTypes._None)
            {
                // The base is drawn first, then the turret, then the weapon.
                drawTurretBase();
                drawTurret();
                weapon.draw();
            }
            if (weapon2 != null)
            {
                weapon2.draw();
            }
        }

        /// <summary>
        /// Mounts a weapon to the mount.
        /// </summary>
        /// <param name="pWeapon">The weapon to mount.</param>
        public void mountWeapon( Weapon pWeapon)
        {
            weapon = pWeapon;

            // Missiles, guided missiles and torpedoes always get _Secondary, whatever the angle
            // limits. For example, a cannon with minAngle = maxAngle = 0 gets _Primary, while the
            // same cannon with limits -1..1 gets _Auto.
            if (pWeapon.type == (int)WeaponTypes.Missile_Unguided || pWeapon.type == (int)WeaponTypes.Missile_Guided || pWeapon.type == (int)WeaponTypes.Torpedo)
            {
                trigger = WeaponMount._Secondary;
            }
            else if (minAngle == maxAngle)
            {
                trigger = WeaponMount._Primary;
            }
            else
            {
                trigger = WeaponMount._Auto;
            }

            // Re-run so the newly assigned weapon picks up its position from the turret bones.
            assignWeaponPositions();
            weapon.rotation.Y = startRotation;
        }

        /// <summary>
        /// Same rules as mountWeapon, but the trigger is recomputed from the second weapon's type.
        /// The mount's trigger therefore reflects whichever weapon was mounted last.
        /// </summary>
        public void mountWeapon2(Weapon pWeapon)
        {
            weapon2 = pWeapon;
            if (pWeapon.type == (int)WeaponTypes.Missile_Unguided || pWeapon.type == (int)WeaponTypes.Missile_Guided || pWeapon.type == (int)WeaponTypes.Torpedo)
            {
                trigger = WeaponMount._Secondary;
            }
            else if (minAngle == maxAngle)
            {
                trigger = WeaponMount._Primary;
            }
            else
            {
                trigger = WeaponMount._Auto;
            }

            // Now that weapon2 is set, bones named waffe_02 go to it instead of the first weapon.
            assignWeaponPositions();
            weapon2.rotation.Y = startRotation;
        }

        /// <summary>
        /// Assigns every model bone in the ship model that contains the string "Waffe" (weapon) the weapon's position.
        /// </summary>
        public void assignWeaponPositions()
        {
            // Bone names are lower-cased first, so matching ignores case. While weapon2 is null, a
            // "waffe_02" bone fails the first test and falls through to the second, so the first
            // weapon takes it. When several bones match, the last one in Bones order wins.
            if (TurretModel != null)
            {
                foreach (ModelBone mb in TurretModel.Bones)
                {
                    if (mb.Name.ToLower().Contains("waffe_02") && weapon2 != null)
                    {
                        // Uses the bone's own Transform translation, not the absolute transform
                        // cached in assignTurretModel.
                        weapon2.WeaponPosition = mb.Transform.Translation;
                    }
                    else if (mb.Name.ToLower().Contains("waffe"))
                    {
                        weapon.WeaponPosition = mb.Transform.Translation;
                    }
                }
            }
            
        }

        /// <summary>
        /// Switches the weapon's trigger.
        /// </summary>
        public void switchTrigger()
        {
            // Cycles _None → _Primary → _Secondary → _Auto → _None; for example, from 3 the
            // increment gives 4, which exceeds _Auto and wraps to 0.
            trigger++;
            if (trigger > WeaponMount._Auto)
            {
                trigger = WeaponMount._None;
            }
        }

        /// <summary>
        /// Assigns the turretModel and the turretBaseModel model if existent
        /// </summary>
        public void assignTurretModel()
        {
            // Maps each MountType to its key in globals.models. A type with no branch here leaves
            // both model fields as they were, which is null right after construction.
            if (type == MountType.Military_Turret_Small_Left)
            {
                TurretModel = globals.models["Military_Turret_Small_L"];
            }
            else if (type == MountType.Military_Turret_Small_Right)
            {
                TurretModel = globals.models["Military_Turret_Small_R"];
            }
            else if (type == MountType.Military_Turret_Small)
            {
                TurretModel = globals.models["Military_Turret_Small"];
            }
            else if (type == MountType.Outlaw_Turret)
            {
                TurretModel = globals.models["Outlaw_Turret"];
            }
            else if (type == MountType.Outlaw_Turret_Big)
            {
                TurretModel = globals.models["Outlaw_Turret_Big"];
            }
            else if (type == MountType.Military_Turret_Big)
            {
                // The big military turret and the three cannon types are the only ones that also
                // load a base model.
                TurretModel = globals.models["Military_Turret_Big"];
                TurretBaseModel = globals.models["Military_Turret_Big_Base"];
            }
            else if (type == MountType.Military_Cannon)
            {
                TurretModel = globals.models["Military_Cannon"];
                TurretBaseModel = globals.models["Military_Cannon_Base"];
            }
            else if (type == MountType.Consortium_Cannon)
            {
                TurretModel = globals.models["Consortium_Cannon"];
                TurretBaseModel = globals.models["Consortium_Cannon_Base"];
            }
            else if (type == MountType.Outlaw_Cannon)
            {
                TurretModel = globals.models["Outlaw_Cannon"];
                TurretBaseModel = globals.models["Outlaw_Cannon_Base"];
            }
            else if (type == MountType.Consortium_Turret_Small_Single)
            {
                TurretModel = globals.models["Consortium_Turret_Single"];
            }
            else if (type == MountType.Consortium_Turret_Small_Dual)
            {
                TurretModel = globals.models["Consortium_Turret_Dual"];
            }
            else if (type == MountType.Consortium_Turret_Big_Single)
            {
                TurretModel = globals.models["Consortium_Turret_Big_Single"];
            }
            else if (type == MountType.Consortium_Turret_Big_Dual)
            {
                TurretModel = globals.models["Consortium_Turret_Big_Dual"];
            }

            // Base and turret are prepared the same way. Each caches its absolute bone transforms,
            // clones the first mesh's first effect and sets fixed lighting values on the clone. It
            // also keeps the World, View and Projection handles for the draw calls.
            if ( TurretBaseModel != null )
            {
                my_turret_base_transforms = new Matrix[ TurretBaseModel.Bones.Count ];
                TurretBaseModel.CopyAbsoluteBoneTransformsTo( my_turret_base_transforms );

                // Cloning gives this mount its own effect instance, so per-mount World matrices do
                // not carry over between mounts that share a model.
                my_cloned_turret_base_effect = TurretBaseModel.Meshes[ 0 ].Effects[ 0 ].Clone();
                my_cloned_turret_base_effect.Parameters[ "LightColor" ].SetValue( globals.LightColor );
                my_cloned_turret_base_effect.Parameters[ "AmbientLightColor" ].SetValue( globals.AmbientLightColor );
                my_cloned_turret_base_effect.Parameters[ "Shininess" ].SetValue( 0.6f );
                my_cloned_turret_base_effect.Parameters[ "SpecularPower" ].SetValue( 30.0f );
                my_cloned_turret_base_effect_world_param = my_cloned_turret_base_effect.Parameters[ "World" ];
                my_cloned_turret_base_effect_view_param = my_cloned_turret_base_effect.Parameters[ "View" ];
                my_cloned_turret_base_effect_proj_param = my_cloned_turret_base_effect.Parameters[ "Projection" ];
                my_cloned_turret_base_effect.Parameters[ "LightDirection" ].SetValue( globals.lightDirection );
            }
            else
            {
                my_cloned_turret_base_effect = null;
            }

            if ( TurretModel != null )
            {
                my_turret_transforms = new Matrix[ TurretModel.Bones.Count ];
                TurretModel.CopyAbsoluteBoneTransformsTo( my_turret_transforms );

                my_cloned_turret_effect = TurretModel.Meshes[ 0 ].Effects[ 0 ].Clone();
                my_cloned_turret_effect.Parameters[ "LightColor" ].SetValue( globals.LightColor );
                my_cloned_turret_effect.Parameters[ "AmbientLightColor" ].SetValue( globals.AmbientLightColor );
                my_cloned_turret_effect.Parameters[ "Shininess" ].SetValue( 0.6f );
                my_cloned_turret_effect.Parameters[ "SpecularPower" ].SetValue( 30.0f );
                my_cloned_turret_effect_world_param = my_cloned_turret_effect.Parameters[ "World" ];
                my_cloned_turret_effect_view_param = my_cloned_turret_effect.Parameters[ "View" ];
                my_cloned_turret_effect_proj_param = my_cloned_turret_effect.Parameters[ "Projection" ];
                my_cloned_turret_effect.Parameters[ "LightDirection" ].SetValue( globals.lightDirection );
            }
            else
            {
                my_cloned_turret_effect = null;
            }
        }

        /// <summary>
        /// Draws the turret
        /// </summary>
        public void drawTurret()
        {
            if (TurretModel != null)
            {
                // Scale first, then yaw and pitch from the weapon's rotation with no roll, then
                // translation to the weapon's position, so the turret turns and tilts with the
                // weapon.
                Matrix worldMatrix =
                    Matrix.CreateScale(weapon.Scale) *
                    Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(weapon.rotation.Y,
                                                                          weapon.rotation.X,
                                                                          0.0f)) *
                    Matrix.CreateTranslation(weapon.Position);

                my_cloned_turret_effect_proj_param.SetValue( globals.proj );
                my_cloned_turret_effect_view_param.SetValue( globals.view );
                // The root bone transform, entry 0, is applied before the world matrix; the other
                // bone transforms are not used here.
                my_cloned_turret_effect_world_param.SetValue( my_turret_transforms[ 0 ] * worldMatrix );

                Functions.DrawMesh(TurretModel, my_cloned_turret_effect );
            }
        }

        /// <summary>
        /// Draws the turret base.
        /// </summary>
        public void drawTurretBase()
        {
            if (TurretBaseModel != null)
            {
                // Yaw is the ship's yaw plus startRotation rather than the weapon's yaw, so the
                // base keeps its orientation to the hull while the turret above it swivels. Pitch,
                // scale and position still come from the weapon.
                Matrix turretbaseWorldMatrix =
                    Matrix.CreateScale(weapon.Scale) *
                    Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(ship.rotation.Y + startRotation,
                                                                          weapon.rotation.X,
                                                                          0.0f)) *
                    Matrix.CreateTranslation(weapon.Position);

                my_cloned_turret_base_effect_proj_param.SetValue( globals.proj );
                my_cloned_turret_base_effect_view_param.SetValue( globals.view );
                my_cloned_turret_base_effect_world_param.SetValue( my_turret_base_transforms[ 0 ] * turretbaseWorldMatrix );

                Functions.DrawMesh( TurretBaseModel, my_cloned_turret_base_effect );
            }
        }
    }
}
