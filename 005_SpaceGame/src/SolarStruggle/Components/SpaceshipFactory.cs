/*
 * Builds configured SpaceShip objects from a table that maps each ship type to a
 * SpaceshipDescription. The constructor fills that table once through private builder methods,
 * many of which start from a shared default builder and then override the model, text identifiers
 * or engine values. CreateSpaceship looks up the description and copies its values onto a new
 * ship, then adds system mounts, collision shapes and engine points. It then scans the model's
 * bones for weapon, engine and strafe mounts, picks explosion points, attaches generator,
 * capacitor, engine and AI, and inserts the ship into globals.objects. The overloads taking
 * position, faction or rotation call down to that base version and set their value afterwards;
 * DumpDictionary writes the descriptions out as XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.IO;
using SpaceGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolarStruggle.Components
{
    /// <summary>
    /// Owns the description table; ships it creates are handed to globals.objects rather than kept
    /// here.
    /// </summary>
    public class SpaceshipFactory
    {
        /// <summary>
        /// Maps each ship type to the description it is built from; filled by the constructor and
        /// read by CreateSpaceship, so all ships of one type take their values from the same entry.
        /// A type without an entry makes CreateSpaceship throw.
        /// </summary>
        private Dictionary<ShipType, SpaceshipDescription> my_descriptions = new Dictionary<ShipType, SpaceshipDescription>();

        public SpaceshipFactory()
        {
            // The table must be filled before any CreateSpaceship call; doing it here gives every
            // factory instance its own full table of 24 types.
            CreateDictionary();
        }

        /// <summary>
        /// Serializes each description to a file named after its ship type, such as
        /// MilitaryScout.xml, relative to the current working directory; FileMode.Create overwrites
        /// an existing file of that name.
        /// </summary>
        public void DumpDictionary()
        {
            foreach (KeyValuePair<ShipType, SpaceshipDescription> pair in my_descriptions)
            {
                // An exception for one type is swallowed, so a failed write leaves no trace and
                // the loop goes on with the next type.
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SpaceshipDescription));
                    FileStream writer = new FileStream(pair.Key.ToString() + ".xml", FileMode.Create);
                    xmlSerializer.Serialize(writer, pair.Value);
                    writer.Close();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Most specific overload: it builds through the faction overload, which builds through the
        /// position overload and then the base version, and sets rotation last.
        /// </summary>
        public SpaceShip CreateSpaceship(ShipType type, Vector3 position, Vector3 rotation, int faction)
        {
            SpaceShip result = CreateSpaceship(type, position, faction);
            result.rotation = rotation;
            return result;
        }

        /// <summary>
        /// Faction is set only after the position overload has returned a finished ship.
        /// </summary>
        public SpaceShip CreateSpaceship(ShipType type, Vector3 position, int faction)
        {
            SpaceShip result = CreateSpaceship(type, position);
            result.faction = faction;
            return result;
        }

        /// <summary>
        /// Position is assigned only after the base version has finished, so the ship has already
        /// been through prepareShip and inserted into globals.objects when it is moved here.
        /// </summary>
        public SpaceShip CreateSpaceship(ShipType type, Vector3 position)
        {
            SpaceShip result = CreateSpaceship(type);
            result.Position = position;
            return result;
        }

        /// <summary>
        /// Builds one ship of the given type from its stored description. An unknown type throws
        /// NotImplementedException instead of returning null, so callers get either a ship or an
        /// exception.
        /// </summary>
        public SpaceShip CreateSpaceship(ShipType type)
        {
            if (my_descriptions.ContainsKey(type))
            {
                SpaceshipDescription description = my_descriptions[type];
                SpaceShip result = new SpaceShip();

                result.shipType = type;
                // Text is looked up through Functions.getString only for non-empty identifiers;
                // types whose identifiers are empty or unset, such as Drone, Mine, the big
                // transporters and the battleships, keep whatever Name and Description a new
                // SpaceShip starts with.
                if (!string.IsNullOrEmpty(description.NameIdentfier))
                    result.Name = Functions.getString(description.NameIdentfier);
                if (!string.IsNullOrEmpty(description.DescriptionIdentifier))
                    result.Description = Functions.getString(description.DescriptionIdentifier);

                // Per-type tweaks that the description does not carry. A drone gets one MainWeapon
                // mount at the origin holding noWeapon, which also makes its weapons list
                // non-empty before bone processing. The small transporter gets its own shininess
                // and specular power.
                if (type == ShipType.Drone)
                    result.weapons.Add(new WeaponMount(result, Vector3.Zero, 0f, new noWeapon(), false, 0f, 0f, MountType.MainWeapon));
                else if (type == ShipType.SmallTransporter)
                {
                    result.shininess = .2f;
                    result.specularPower = 10f;
                }

                // The shield effect and the ship's Model both read the same globals.models entry
                // named by the description's Modelname.
                result.my_shield_effect = new ShieldEffect.Instance(globals.shieldEffect, globals.models[description.Modelname]);
                result.hullArmor = description.MaxArmor;
                result.internalArmor = description.InternalArmor;
                result.price = description.Price;
                result.Scale = description.Scale;
                result.MarkerSize = description.MarkerSize;
                result.Model = globals.models[description.Modelname];
                result.BS_Radius = description.BoundingSphereRadius;
                result.MaxVel = description.Engine.My_MaxVelocity;
                result.Acceleration = description.Engine.Accelration;
                result.RotationSpeed = description.Engine.RotationSpeed;
                // View range scales with the bounding sphere: a scout with radius 30 sees 60, and
                // a battleship with radius 100 sees 200.
                result.viewRange.Radius = result.BS_Radius * 2f;


                // System mounts are appended left first, then right, built with 1 for left and 3
                // for right. An interceptor (3 and 3) ends up with six mounts, the first three
                // built with 1.
                for (int i = 0; i < description.SystemsLeftCount; ++i)
                    result.systems.Add(new SystemMount(1));
                for (int i = 0; i < description.SystemsRightCount; ++i)
                    result.systems.Add(new SystemMount(3));

                // Collision shapes and listed engine points are added before the bones are read,
                // so engine positions found in the model are appended after these.
                for (int i = 0; i < description.CollisionSpheres.Count; ++i)
                    result.AddCollisionSphere(description.CollisionSpheres[i].RelativePosition, description.CollisionSpheres[i].Radius);
                for (int i = 0; i < description.CollisionConvexPolygons.Count; ++i)
                    result.AddCollisionConvex(description.CollisionConvexPolygons[i].LocalPoints);
                for (int i = 0; i < description.EnginePositions.Count; ++i)
                    result.AddEnginePosition(description.EnginePositions[i]);

                // Must run after Model and BS_Radius are set: it reads Model's bones, uses
                // BS_Radius to choose big turret mount types, and fills weapons, which the
                // explosion-point choice below depends on.
                ProcessMountPoints(result);

                // Ships with a radius under 100, and ships with no weapon mounts, use the
                // description's explosion points; larger armed ships explode at each weapon mount
                // position instead. A battleship at exactly 100 with turret bones takes the second
                // path, so its eight listed points go unused. A satellite, also at 100, falls back
                // to its single listed point only when its model yields no weapons.
                if (result.BS_Radius < 100f || result.weapons.Count == 0)
                    for (int i = 0; i < description.ExplosionPoints.Count; ++i)
                        result.AddExplosionPoint(description.ExplosionPoints[i].Position);
                else
                    for (int i = 0; i < result.weapons.Count; ++i)
                        result.AddExplosionPoint(result.weapons[i].position);


                // Generator, capacitor, engine and AI are attached only once all mounts and engine
                // positions exist. The ship is then flagged initialized, prepared, and inserted
                // into the global object collection before it is returned, so each call adds a
                // ship there.
                result.generator = new Generator(result, description.GeneratorSize);
                result.capacitor = new Capacitor(result, description.CapaciatorSize);
                result.CreateEngine();
                result.aiBehaviour = new AIBehaviour(result, 0);
                result.isInitialized = true;
                result.showTargetRect = true;
                result.prepareShip();
                globals.objects.InsertObject(result);

                return result;
            }
            else
                throw new NotImplementedException("Not implemented for Shiptype: " + type.ToString());
        }
        /// <summary>
        /// Reads the model's bones in two passes, matching lower-cased names by substring. In the
        /// first pass, names containing "waffe" but not "waffenhalterung" become plain weapon
        /// mounts at the bone's translation. Names containing "triebwerk" become engine positions,
        /// and names containing "strafing" become strafe-engine positions shifted 0.4 along z. The
        /// second pass assigns typed weapon mounts and their weapons.
        /// </summary>
        private void ProcessMountPoints(SpaceShip ship)
        {
            foreach (ModelBone bone in ship.Model.Bones)
                if (bone.Name.ToLower().Contains("waffe") && !bone.Name.ToLower().Contains("waffenhalterung"))
                    ship.AddWeaponMount(bone.Transform.Translation);
                else if (bone.Name.ToLower().Contains("triebwerk"))
                {
                    // The engine size is the text after the last underscore, parsed from the name
                    // as written. A bone named "triebwerk_12" gives 12, which is stored as the
                    // fourth component 12 × 0.0377 = 0.4524, with the position shifted 0.6 along
                    // z. Such bones must end in a number after an underscore; otherwise
                    // float.Parse receives non-numeric text and throws.
                    float dimension = float.Parse(bone.Name.Substring(bone.Name.LastIndexOf("_") + 1));
                    ship.AddEnginePosition(new Vector4(bone.Transform.Translation + new Vector3(0f, 0f, .6f), dimension * .0377f));
                }
                else if (bone.Name.ToLower().Contains("strafing"))
                    ship.AddStrafeEnginePosition(bone.Transform.Translation + new Vector3(0f, 0f, .4f));

            // Second pass: each bone runs through an ordered chain of tests, and the first test
            // that matches decides the mount type.
            foreach (ModelBone bone in ship.Model.Bones)
            {
                MountType mounttype = MountType.None;
                float boundingsphereradius = ship.BS_Radius;

                // Order matters here. Side turrets ("turret-l", "turret-r") are tested before
                // other turrets, and cannons before turrets. Cannons and turrets pick a faction by
                // whether the ship type's enum name contains "Consortium", "Outlaw" or "Military".
                // Big turret types need a bounding radius of at least 100; on smaller ships a
                // "turret-dual" or "turret-single" bone falls through to the small-turret tests. A
                // ConsortiumScout turret bone becomes Consortium_Turret_Small_Single, and an
                // OutlawScout one becomes Outlaw_Turret.
                if (bone.Name.ToLower().Contains("turret-l"))
                    mounttype = MountType.Military_Turret_Small_Left;
                else if (bone.Name.ToLower().Contains("turret-r"))
                    mounttype = MountType.Military_Turret_Small_Right;
                else if (bone.Name.ToLower().Contains("cannon") && ship.shipType.ToString().Contains("Consortium"))
                    mounttype = MountType.Consortium_Cannon;
                else if (bone.Name.ToLower().Contains("cannon") && ship.shipType.ToString().Contains("Outlaw"))
                    mounttype = MountType.Outlaw_Cannon;
                else if (bone.Name.ToLower().Contains("cannon"))
                    mounttype = MountType.Military_Cannon;

                else if (bone.Name.ToLower().Contains("turret-dual") && boundingsphereradius >= 100f)
                    mounttype = MountType.Consortium_Turret_Big_Dual;
                else if (bone.Name.ToLower().Contains("turret-single") && boundingsphereradius >= 100f)
                    mounttype = MountType.Consortium_Turret_Big_Single;
                else if (bone.Name.ToLower().Contains("turret") && boundingsphereradius >= 100f && ship.shipType.ToString().Contains("Outlaw"))
                    mounttype = MountType.Outlaw_Turret_Big;
                else if (bone.Name.ToLower().Contains("turret") && boundingsphereradius >= 100f)
                    mounttype = MountType.Military_Turret_Big;
                else if (bone.Name.ToLower().Contains("turret") && ship.shipType.ToString().Contains("Outlaw"))
                    mounttype = MountType.Outlaw_Turret;
                else if (bone.Name.ToLower().Contains("turret") && ship.shipType.ToString().Contains("Military"))
                    mounttype = MountType.Military_Turret_Small;
                else if (bone.Name.ToLower().Contains("turret"))
                    mounttype = MountType.Consortium_Turret_Small_Single;

                // Bones that match no test add nothing in this pass.
                if (mounttype != MountType.None)
                {
                    // Bone names carry optional data after underscores. The text after the last
                    // underscore is split on '|' into two arc constraints, and the text between
                    // the first and last underscore is a rotation in degrees. For
                    // "cannon_90_0|180" the first underscore is at index 6 and the last at 9, so
                    // the rotation is "90" and the constraints are 0 and 180.
                    string[] constraints = bone.Name.Substring(bone.Name.LastIndexOf("_") + 1).Split(new char[] { '|' });
                    float additionalrotationangle = 0f;
                    // The difference test is true only when the name has at least two underscores.
                    // Even then, the extra rotation is read only for Military_Cannon,
                    // Military_Turret_Big, Consortium_Cannon and Consortium_Turret_Big_Single;
                    // every other mount keeps 0 radians.
                    if (bone.Name.LastIndexOf("_") - bone.Name.IndexOf("_") + 1 > 1)
                        if (mounttype == MountType.Military_Cannon || mounttype == MountType.Military_Turret_Big ||
                            mounttype == MountType.Consortium_Cannon || mounttype == MountType.Consortium_Turret_Big_Single)
                            additionalrotationangle = MathHelper.ToRadians(float.Parse(bone.Name.Substring(bone.Name.IndexOf("_") + 1, bone.Name.LastIndexOf("_") - bone.Name.IndexOf("_") - 1)));
                    // With no underscore, or with a last segment that does not hold two
                    // '|'-separated values, the constraints default to 0 and 360, so "turret-l"
                    // and "turret-l_45" both get 0 to 360. Otherwise both values are parsed as
                    // floats and must be numeric.
                    if (bone.Name.LastIndexOf("_") <= 0 || constraints.Length < 2)
                        constraints = new string[] { "0", "360" };

                    ship.AddWeaponMount(bone.Transform.Translation, additionalrotationangle, float.Parse(constraints[0]),
                                        float.Parse(constraints[1]), mounttype);

                    // AddWeaponMount appends, so the new mount sits at index Count - 1, and the
                    // weapons below go onto that mount.
                    int weaponindex = ship.weapons.Count;

                    // Cannons of every faction get a Laser_Big in the main slot and a second one
                    // through mountWeapon2; big single turrets of any faction get one FastGun_Big
                    // built with an AP instance.
                    switch (mounttype)
                    {
                        case MountType.Military_Cannon:
                        case MountType.Consortium_Cannon:
                        case MountType.Outlaw_Cannon:
                            ship.mountWeapon(weaponindex - 1, new Laser_Big(ship.weapons[weaponindex - 1], 2, 2f, 4f, 2f));
                            ship.weapons[weaponindex - 1].mountWeapon2(new Laser_Big(ship.weapons[weaponindex - 1], 2, 2f, 4f, 2f));
                            break;
                        case MountType.Military_Turret_Big:
                        case MountType.Consortium_Turret_Big_Single:
                        case MountType.Outlaw_Turret_Big:
                            ship.mountWeapon(weaponindex - 1, new FastGun_Big(ship.weapons[weaponindex - 1], 1, new AP()));
                            break;
                        default:
                            // Of the remaining types, Consortium_Turret_Big_Dual is the one that
                            // gets weapons here, two FastGun_Big with one per slot; side turrets
                            // and small turrets get no weapon from this method.
                            if (mounttype == MountType.Military_Turret_Big || mounttype == MountType.Consortium_Turret_Big_Dual)
                            {
                                ship.mountWeapon(weaponindex - 1, new FastGun_Big(ship.weapons[weaponindex - 1], 1, new AP()));
                                ship.weapons[weaponindex - 1].mountWeapon2(new FastGun_Big(ship.weapons[weaponindex - 1], 1, new AP()));
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Registers one freshly built description for each of the 24 ship types. Every builder
        /// ends in new description and engine objects, so variants built on another builder, such
        /// as the skirmish ships, change their own copy and leave the base type's entry untouched.
        /// </summary>
        private void CreateDictionary()
        {
            my_descriptions[ShipType.Drone] = DroneDescription();
            my_descriptions[ShipType.SmallTransporter] = SmallTransporterDescription();
            my_descriptions[ShipType.BigTransporter] = BigTransporterDescription();
            my_descriptions[ShipType.Outlaw_BigTransporter] = OutlawBigTransporterDescription();
            my_descriptions[ShipType.MilitaryScout] = MilitaryScoutDescription();
            my_descriptions[ShipType.MilitaryInterceptor] = MilitaryInterceptorDescription();
            my_descriptions[ShipType.MilitaryBomber] = MilitaryBomberDescription();
            my_descriptions[ShipType.MilitaryBattleship] = MilitaryBattleshipDescription();
            my_descriptions[ShipType.MilitaryDestroyer] = MilitaryDestroyerDescription();
            my_descriptions[ShipType.OutlawScout] = OutlawScoutDescription();
            my_descriptions[ShipType.OutlawInterceptor] = OutlawInterceptorDescription();
            my_descriptions[ShipType.OutlawBomber] = OutlawBomberDescription();
            my_descriptions[ShipType.ConsortiumScout] = ConsortiumScoutDescription();
            my_descriptions[ShipType.ConsortiumInterceptor] = ConsortiumInterceptorDescription();
            my_descriptions[ShipType.ConsortiumBomber] = ConsortiumBomberDescription();
            my_descriptions[ShipType.ConsortiumBattleship] = ConsortiumBattleshipDescription();
            my_descriptions[ShipType.ConsortiumDestroyer] = ConsortiumDestroyerDescription();
            my_descriptions[ShipType.ConsortiumBoss] = ConsortiumBossDescription();
            my_descriptions[ShipType.Mine] = MineDescription();
            my_descriptions[ShipType.Satellite] = SatelliteDescription();
            my_descriptions[ShipType.SkirmishConsortiumBattleship] = SkirmishConsortiumBattleshipDescription();
            my_descriptions[ShipType.SkirmishConsortiumDestroyer] = SkirmishConsortiumDestroyerDescription();
            my_descriptions[ShipType.SkirmishMilitaryBattleship] = SkirmishMilitaryBattleshipDescription();
            my_descriptions[ShipType.SkirmishMilitaryDestroyer] = SkirmishMilitaryDestroyerDescription();
        }

        /// <summary>
        /// Same values as the big transporter with another model; the name and description
        /// identifiers stay unset, as in the base.
        /// </summary>
        private SpaceshipDescription OutlawBigTransporterDescription()
        {
            SpaceshipDescription description = BigTransporterDescription();
            description.Modelname = "Outlaw_Transporter_Big";
            return description;
        }
        /// <summary>
        /// Big transporter: its radius of 640 puts it on the weapon-based explosion path whenever
        /// its model yields weapon mounts. Its hull is one eight-point convex polygon with no
        /// collision sphere, and its engine values match the scout's (10, 0.3, 2.4).
        /// </summary>
        private SpaceshipDescription BigTransporterDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.Modelname = "Transporter_Big";
            description.Price = 100;
            description.MaxArmor = 500;
            description.InternalArmor = .96f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 640f;
            description.MarkerSize = new Vector2(80f);
            description.SystemsLeftCount = 1;
            description.SystemsRightCount = 0;
            description.CollisionConvexPolygons.Add(new SpaceshipDescription.ConvexPolygonDescription(new Vector2[]
            { 
                new Vector2(-176.51942f, -376.46777f), new Vector2(-26.456577f, -434.85245f), new Vector2(26.424446f, -434.85245f),
                new Vector2(176.51942f, -376.46777f), new Vector2(117.42982f, 313.60706f), new Vector2(64.28173f, 386.79596f),
                new Vector2(-64.28173f, 386.79596f), new Vector2(-117.42982f, 313.60706f)
            }));
            // Four explosion points, the same as the bomber base; used only when no weapon mounts
            // are found.
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(14f, 1f, 14f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-14f, 1f, 14f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(4f, -1.5f, 24f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-4f, -1.5f, 24f)));
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 10f;
            description.Engine.Accelration = .3f;
            description.Engine.RotationSpeed = 2.4f;
            description.CapaciatorSize = 1;
            description.GeneratorSize = 1;
            return description;
        }
        /// <summary>
        /// Drone: small (radius 30, scale 2) with two listed engine positions of size 0.7 and a
        /// single explosion point and collision sphere at the origin; its empty identifiers leave
        /// name and description unset.
        /// </summary>
        private SpaceshipDescription DroneDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Drone";
            description.MaxArmor = 4;
            description.InternalArmor = .1f;
            description.Scale = new Vector3(2f, 2f, 2f);
            description.BoundingSphereRadius = 30f;
            description.SystemsLeftCount = 1;
            description.SystemsRightCount = 1;
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 8f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = 1.2f;
            description.EnginePositions.Add(new Vector4(4f, -1f, 16f, .7f));
            description.EnginePositions.Add(new Vector4(-4f, -1f, 16f, .7f));
            description.GeneratorSize = 1;
            description.CapaciatorSize = 1;
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(Vector3.Zero));
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 30f));
            return description;
        }
        /// <summary>
        /// Satellite: like the drone but with radius 100, scale 1 and no listed engine positions. A
        /// radius of exactly 100 lets weapon bones in its model replace its single explosion point
        /// and allows big turret mount types.
        /// </summary>
        private SpaceshipDescription SatelliteDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Satellite";
            description.MaxArmor = 4;
            description.InternalArmor = .1f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 100f;
            description.SystemsLeftCount = 1;
            description.SystemsRightCount = 1;
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 5f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = 1.2f;
            description.GeneratorSize = 1;
            description.CapaciatorSize = 1;
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(Vector3.Zero));
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 30f));
            return description;
        }
        /// <summary>
        /// Mine: drone-sized with 14 armor and the lowest acceleration in the table, 0.05.
        /// </summary>
        private SpaceshipDescription MineDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Mine";
            description.MaxArmor = 14;
            description.InternalArmor = .1f;
            description.Scale = new Vector3(2f, 2f, 2f);
            description.BoundingSphereRadius = 30f;
            description.SystemsLeftCount = 1;
            description.SystemsRightCount = 1;
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 4f;
            description.Engine.Accelration = .05f;
            description.Engine.RotationSpeed = 1.4f;
            description.GeneratorSize = 1;
            description.CapaciatorSize = 1;
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(Vector3.Zero));
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 30f));
            return description;
        }

        /// <summary>
        /// Starts from the scout defaults and sets the systems to one left and one right, two
        /// mounts instead of four.
        /// </summary>
        private SpaceshipDescription SmallTransporterDescription()
        {
            SpaceshipDescription description = DefaultScoutDescription();
            description.DescriptionIdentifier = "ship_small_transport_desc";
            description.NameIdentfier = "ship_small_transport";
            description.Modelname = "Transporter_Small";
            description.SystemsLeftCount = 1;
            description.SystemsRightCount = 1;
            return description;
        }
        /// <summary>
        /// The scout variants share DefaultScoutDescription and the same description text; only the
        /// name identifier and model differ.
        /// </summary>
        private SpaceshipDescription MilitaryScoutDescription()
        {
            SpaceshipDescription description = DefaultScoutDescription();
            description.DescriptionIdentifier = "ship_scout_desc";
            description.NameIdentfier = "ship_military_scout";
            description.Modelname = "Military_Scout";
            return description;
        }
        private SpaceshipDescription OutlawScoutDescription()
        {
            SpaceshipDescription description = DefaultScoutDescription();
            description.DescriptionIdentifier = "ship_scout_desc";
            description.NameIdentfier = "ship_outlaw_scout";
            description.Modelname = "Outlaw_Scout";
            return description;
        }
        private SpaceshipDescription ConsortiumScoutDescription()
        {
            SpaceshipDescription description = DefaultScoutDescription();
            description.DescriptionIdentifier = "ship_scout_desc";
            description.NameIdentfier = "ship_consortium_scout";
            description.Modelname = "Konsortium_Scout";
            return description;
        }


        /// <summary>
        /// Shared scout base: price 20000, 50 armor, radius 30 with a matching collision sphere, 2
        /// + 2 systems and three explosion points. Callers set the identifiers and the model.
        /// </summary>
        private SpaceshipDescription DefaultScoutDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.Price = 20000;
            description.MaxArmor = 50;
            description.InternalArmor = .9f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 30f;
            description.MarkerSize = new Vector2(60f);
            description.SystemsLeftCount = 2;
            description.SystemsRightCount = 2;
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 30f));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(0f, 0f, 8f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(10f, 0f, 15f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-10f, 0f, 15f)));
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 10f;
            description.Engine.Accelration = .3f;
            description.Engine.RotationSpeed = 2.4f;
            description.CapaciatorSize = 1;
            description.GeneratorSize = 1;
            return description;
        }

        /// <summary>
        /// The interceptor variants differ only in name identifier and model.
        /// </summary>
        private SpaceshipDescription MilitaryInterceptorDescription()
        {
            SpaceshipDescription description = DefaultInterceptorDescription();
            description.DescriptionIdentifier = "ship_interceptor_desc";
            description.NameIdentfier = "ship_military_interceptor";
            description.Modelname = "Military_Interceptor";
            return description;
        }
        private SpaceshipDescription OutlawInterceptorDescription()
        {
            SpaceshipDescription description = DefaultInterceptorDescription();
            description.DescriptionIdentifier = "ship_interceptor_desc";
            description.NameIdentfier = "ship_outlaw_interceptor";
            description.Modelname = "Outlaw_Interceptor";
            return description;
        }
        private SpaceshipDescription ConsortiumInterceptorDescription()
        {
            SpaceshipDescription description = DefaultInterceptorDescription();
            description.DescriptionIdentifier = "ship_interceptor_desc";
            description.NameIdentfier = "ship_consortium_interceptor";
            description.Modelname = "Konsortium_Interceptor";
            return description;
        }

        /// <summary>
        /// Interceptor base: three times the scout armor (150), six system mounts and a capacitor
        /// of 5 against the scout's 1, with a slightly slower engine (9, 0.2, 2).
        /// </summary>
        private SpaceshipDescription DefaultInterceptorDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.Price = 20000;
            description.MaxArmor = 150;
            description.InternalArmor = .92f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 30f;
            description.MarkerSize = new Vector2(60f);
            description.SystemsLeftCount = 3;
            description.SystemsRightCount = 3;
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 30f));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(10f, 0f, 20f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-10f, 0f, 20f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(0f, 0f, 20f)));
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 9f;
            description.Engine.Accelration = .2f;
            description.Engine.RotationSpeed = 2f;
            description.CapaciatorSize = 5;
            description.GeneratorSize = 1;
            return description;
        }

        /// <summary>
        /// The bomber variants differ only in name identifier and model.
        /// </summary>
        private SpaceshipDescription MilitaryBomberDescription()
        {
            SpaceshipDescription description = DefaultBomberDescription();
            description.DescriptionIdentifier = "ship_bomber_desc";
            description.NameIdentfier = "ship_military_bomber";
            description.Modelname = "Military_Bomber";
            return description;
        }
        private SpaceshipDescription OutlawBomberDescription()
        {
            SpaceshipDescription description = DefaultBomberDescription();
            description.DescriptionIdentifier = "ship_bomber_desc";
            description.NameIdentfier = "ship_outlaw_bomber";
            description.Modelname = "Outlaw_Bomber";
            return description;
        }
        private SpaceshipDescription ConsortiumBomberDescription()
        {
            SpaceshipDescription description = DefaultBomberDescription();
            description.DescriptionIdentifier = "ship_bomber_desc";
            description.NameIdentfier = "ship_consortium_bomber";
            description.Modelname = "Konsortium_Bomber";
            return description;
        }

        /// <summary>
        /// The boss reuses the Consortium bomber's model and text but gets a faster engine (15,
        /// 0.6, 2.8 against 8, 0.1, 1.2) and four right systems, eight mounts in total. Changing
        /// Engine here does not affect the bomber entry, because DefaultBomberDescription built a
        /// new EngineDescription for this call.
        /// </summary>
        private SpaceshipDescription ConsortiumBossDescription()
        {
            SpaceshipDescription description = DefaultBomberDescription();
            description.DescriptionIdentifier = "ship_bomber_desc";
            description.NameIdentfier = "ship_consortium_bomber";
            description.Modelname = "Konsortium_Bomber";
            description.Engine.My_MaxVelocity = 15f;
            description.Engine.Accelration = .6f;
            description.Engine.RotationSpeed = 2.8f;
            description.SystemsRightCount = 4;
            return description;
        }

        /// <summary>
        /// Bomber base: price 70000, 250 armor, radius 40 with a 40 collision sphere, 4 left and 3
        /// right systems, and four explosion points.
        /// </summary>
        private SpaceshipDescription DefaultBomberDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.Price = 70000;
            description.MaxArmor = 250;
            description.InternalArmor = .96f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 40f;
            description.MarkerSize = new Vector2(80f);
            description.SystemsLeftCount = 4;
            description.SystemsRightCount = 3;
            description.CollisionSpheres.Add(new SpaceshipDescription.CollisionSphereDescription(Vector3.Zero, 40f));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(14f, 1f, 14f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-14f, 1f, 14f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(4f, -1.5f, 24f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-4f, -1.5f, 24f)));
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 8f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = 1.2f;
            description.CapaciatorSize = 1;
            description.GeneratorSize = 1;
            return description;
        }

        /// <summary>
        /// The battleship variants add their own convex hull to the shared capital-ship base; this
        /// Military one has eight points.
        /// </summary>
        private SpaceshipDescription MilitaryBattleshipDescription()
        {
            SpaceshipDescription description = DefaultBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Military_Battleship";
            description.CollisionConvexPolygons.Add(new SpaceshipDescription.ConvexPolygonDescription(new Vector2[]
            {
                new Vector2(62.44751f, 535.94794f), new Vector2(-62.44751f, 535.94794f), new Vector2(-117.919495f, 405.05145f), new Vector2(-145.15625f, -270.45297f),
                new Vector2(-67.310005f, -444.8393f), new Vector2(67.310005f, -444.8393f), new Vector2(146.18178f, -270.45297f), new Vector2(117.9195f, 405.05145f)
            }));
            return description;
        }
        /// <summary>
        /// The Consortium battleship hull is a six-point polygon.
        /// </summary>
        private SpaceshipDescription ConsortiumBattleshipDescription()
        {
            SpaceshipDescription description = DefaultBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Konsortium_Battleship";
            description.CollisionConvexPolygons.Add(new SpaceshipDescription.ConvexPolygonDescription(new Vector2[]
            {
                new Vector2(120.14087f, 313.5085f), new Vector2(-120.14087f, 313.5085f), new Vector2(-314.25146f, 141.94788f),
                new Vector2(-116.73218f, -613.94464f), new Vector2(116.73218f, -613.94464f), new Vector2(314.25146f, 141.94788f)
            }));
            return description;
        }

        /// <summary>
        /// Skirmish copy of the Military battleship: max velocity drops from 4 to 0.5, while
        /// rotation speed rises from 0.06 to 0.2. The identifiers and model are set to the same
        /// values the copy already holds.
        /// </summary>
        private SpaceshipDescription SkirmishMilitaryBattleshipDescription()
        {
            SpaceshipDescription description = MilitaryBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Military_Battleship";
            description.Engine.My_MaxVelocity = .5f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = .2f;
            return description;
        }
        private SpaceshipDescription SkirmishConsortiumBattleshipDescription()
        {
            SpaceshipDescription description = ConsortiumBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Konsortium_Battleship";
            description.Engine.My_MaxVelocity = .5f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = .2f;
            return description;
        }

        /// <summary>
        /// Destroyer: capital-ship base with half the armor (5000 against 10000), a wider 300 by
        /// 150 marker and a ten-point hull.
        /// </summary>
        private SpaceshipDescription MilitaryDestroyerDescription()
        {
            SpaceshipDescription description = DefaultBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Military_Destroyer";
            description.MaxArmor = 5000;
            description.MarkerSize = new Vector2(300f, 150f);
            description.CollisionConvexPolygons.Add(new SpaceshipDescription.ConvexPolygonDescription(new Vector2[]
            {
                new Vector2(44.169346f, 352.71274f), new Vector2(-44.169346f, 352.71274f), new Vector2(-69.63832f, 268.43085f), new Vector2(-118.533325f, -137.60532f),
                new Vector2(-92.138504f, -310.64572f), new Vector2(-23.479733f, -415.9944f), new Vector2(23.479733f, -415.9944f), new Vector2(92.138504f, -310.64572f),
                new Vector2(118.533325f, -137.60532f), new Vector2(69.63833f, 268.43085f)
            }));
            return description;
        }
        /// <summary>
        /// The Consortium destroyer uses the same armor and marker overrides with an eight-point
        /// hull.
        /// </summary>
        private SpaceshipDescription ConsortiumDestroyerDescription()
        {
            SpaceshipDescription description = DefaultBattleshipDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Konsortium_Destroyer";
            description.MaxArmor = 5000;
            description.MarkerSize = new Vector2(300f, 150f);
            description.CollisionConvexPolygons.Add(new SpaceshipDescription.ConvexPolygonDescription(new Vector2[]
            {
                new Vector2(44.36282f, 184.85611f), new Vector2(-44.36282f, 184.85611f), new Vector2(-158.42828f, 157.36285f), new Vector2(-40.623936f, -469.2721f),
                new Vector2(-15.494f, -481.85168f), new Vector2(15.494f, -481.85168f), new Vector2(40.65607f, -469.2721f), new Vector2(158.42828f, 157.36285f)
            }));
            return description;
        }

        /// <summary>
        /// Skirmish destroyer: repeats the armor and marker already set by
        /// MilitaryDestroyerDescription and applies the same skirmish engine as the skirmish
        /// battleships.
        /// </summary>
        private SpaceshipDescription SkirmishMilitaryDestroyerDescription()
        {
            SpaceshipDescription description = MilitaryDestroyerDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Military_Destroyer";
            description.MaxArmor = 5000;
            description.MarkerSize = new Vector2(300f, 150f);
            description.Engine.My_MaxVelocity = .5f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = .2f;
            return description;
        }
        /// <summary>
        /// The Consortium skirmish destroyer follows the same pattern on top of
        /// ConsortiumDestroyerDescription.
        /// </summary>
        private SpaceshipDescription SkirmishConsortiumDestroyerDescription()
        {
            SpaceshipDescription description = ConsortiumDestroyerDescription();
            description.DescriptionIdentifier = "";
            description.NameIdentfier = "";
            description.Modelname = "Konsortium_Destroyer";
            description.MaxArmor = 5000;
            description.MarkerSize = new Vector2(300f, 150f);
            description.Engine.My_MaxVelocity = .5f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = .2f;
            return description;
        }

        /// <summary>
        /// Capital-ship base: 10000 armor and radius 100, which qualifies for the big turret types.
        /// It has 4 + 4 systems, generator and capacitor of 5, rotation speed 0.06, and eight
        /// explosion points along z from -690 to 800. It adds no collision shape, so each caller
        /// supplies a convex polygon.
        /// </summary>
        private SpaceshipDescription DefaultBattleshipDescription()
        {
            SpaceshipDescription description = new SpaceshipDescription();
            description.Price = 70000;
            description.MaxArmor = 10000;
            description.InternalArmor = .95f;
            description.Scale = new Vector3(1f, 1f, 1f);
            description.BoundingSphereRadius = 100f;
            description.MarkerSize = new Vector2(200f, 100f);
            description.SystemsLeftCount = 4;
            description.SystemsRightCount = 4;
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-100f, 40f, -690f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(100f, 40f, -540f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(50f, 40f, -250f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-100f, 40f, -60f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(100f, 40f, 315f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(0f, 0f, 560f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(-100f, 30f, 700f)));
            description.ExplosionPoints.Add(new SpaceshipDescription.ExplosionPointDescription(new Vector3(100f, 30f, 800f)));
            description.Engine = new SpaceshipDescription.EngineDescription();
            description.Engine.My_MaxVelocity = 4f;
            description.Engine.Accelration = .1f;
            description.Engine.RotationSpeed = .06f;
            description.CapaciatorSize = 5;
            description.GeneratorSize = 5;
            return description;
        }
    }

}
