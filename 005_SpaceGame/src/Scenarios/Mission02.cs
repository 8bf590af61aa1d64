/*
 * Runs a staged escort-and-strike mission as a state machine inside update. Each objective's state
 * picks a block of update, and within that block curStep walks a scripted cut scene one condition
 * at a time. load builds and equips the player's ship and the collision grid. begin spawns the
 * friendly base ship and the first outlaw attack. Each Success handler either sets its objective
 * to _SUCCESS and resets curStep to 0 so the next scene starts, or spawns the next wave directly,
 * and every stage's last step registers the next objective, so all stages share curStep, timer and
 * the global counter.
 */
namespace SpaceGame.Scenarios
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;


    /// <summary>
    /// Holds one field per objective and per ship group. Fields for later stages stay null until
    /// their stage starts, and update null-checks them before reading their state.
    /// destroyFirstAttack is read with no check, so update needs begin to have run first.
    /// </summary>
    class Mission02 : Mission
    {
        #region OBJECTIVES
        /// <summary>
        /// Created in begin with state _ADDED, which runs the opening scene. The scene's last step
        /// sets _UNRESOLVED, which starts the chase.
        /// </summary>
        Objective_Destroy destroyFirstAttack;
        Objective_Destroy destroySecondAttack;
        /// <summary>
        /// Wave 1 has no closing scene: its handler closes it and creates the wave 2 objective at
        /// once.
        /// </summary>
        Objective_Destroy destroyFourthAttackWave1;
        Objective_Destroy destroyFourthAttackWave2;
        /// <summary>
        /// Its success stops the escort refill in update and creates destroyTransporterEscort over
        /// the same escort list.
        /// </summary>
        Objective_Destroy destroyTransporters;
        /// <summary>
        /// The final objective. Once it is closed and no cut scene is running, update calls
        /// setMissionSuccess.
        /// </summary>
        Objective_Destroy destroyTransporterEscort;
        /// <summary>
        /// Go-to objective toward the CS3_PlayerStart marker, created at the end of wave 2's
        /// closing scene.
        /// </summary>
        Objective_GoTo findConvoi;
        #endregion

        #region SPACESHIPS
        /// <summary>
        /// Must hold at least three ships, because step 8 of the opening scene moves indices 0, 1
        /// and 2 to the Escape markers.
        /// </summary>
        List<SpaceShip> firstAttackingOutlaws;
        /// <summary>
        /// Attacks the base ship during the first stage. Any still alive are removed when the
        /// second scene starts, and no objective tracks them.
        /// </summary>
        List<SpaceShip> firstAttackingOutlawsBomber;
        /// <summary>
        /// Dead entries are replaced in their slots by spawnSecondAttackingAdditionalOutlaw while
        /// transportersSurvived is false.
        /// </summary>
        List<SpaceShip> secondAttackingOutlaws;
        /// <summary>
        /// spawnConvoi sends indices 0 to 3 to four separate waypoints, so the map group needs at
        /// least four ships.
        /// </summary>
        List<SpaceShip> outlawTransporters;
        /// <summary>
        /// Dead entries are refilled by index in spawnNextOutlawEscort while destroyTransporters is
        /// unresolved.
        /// </summary>
        List<SpaceShip> outlawTransporterEscort;
        List<SpaceShip> outlawBaseDefender;
        SpaceShip outlawBase;
        /// <summary>
        /// Friendly scouts spawned with fourth wave 1. They fight wave 1, are retargeted to wave 2
        /// by its handler, and any survivors are removed at the end of wave 2's closing scene.
        /// </summary>
        List<SpaceShip> consortiumScouts;
        List<SpaceShip> fourthAttackingOutlawsWave1;
        List<SpaceShip> fourthAttackingOutlawsWave2;
        /// <summary>
        /// Two friendly transporters. The second stage fails if both die, and its pressure ends
        /// when either one gets within 500 units of its own waypoint.
        /// </summary>
        List<SpaceShip> transporters;
        /// <summary>
        /// Friendly flagship that the first attack and the bombers target. Its messages pace most
        /// scene steps through RemainingMessageTime.
        /// </summary>
        SpaceShip base_ship;
        /// <summary>
        /// Created only in spawnWingman at the start of the find-convoy stage. From step 5 of the
        /// convoy scene onward it is used with no null check.
        /// </summary>
        SpaceShip wingman;
        /// <summary>
        /// Set in load and read back from globals in begin. Much of update uses
        /// globals.players[0].ship directly instead.
        /// </summary>
        SpaceShip playerShip;
        #endregion

        /// <summary>
        /// Becomes true once a transporter is near its waypoint. From then on, dead second-wave
        /// outlaws are no longer replaced, so that wave can be worn down.
        /// </summary>
        bool transportersSurvived;

        /// <summary>
        /// Sets only the briefing text, the map icon position and the map file. Ships and
        /// objectives are built later, in load and begin.
        /// </summary>
        public Mission02()
            : base(2)
        {
            description = Functions.getString("mission02_briefing");
            // Scaled by resizeFactor and rounded: at a factor of 1.5 the position is (900, 600).
            mapPosition = new Vector2((int)Math.Round(600f * globals.resizeFactor),
                                       (int)Math.Round(400f * globals.resizeFactor));
            mapFile = @"Content\Maps\mission02";
        }

        /// <summary>
        /// Clears the stage fields so this instance keeps nothing from an earlier run, then creates
        /// and equips the player's ship at the SpawnPoint marker.
        /// </summary>
        public override void load()
        {
            base.load();
            firstAttackingOutlaws = null;
            secondAttackingOutlaws = null;
            outlawTransporters = null;
            outlawTransporterEscort = null;
            outlawBaseDefender = null;
            outlawBase = null;
            consortiumScouts = null;
            fourthAttackingOutlawsWave1 = null;
            fourthAttackingOutlawsWave2 = null;
            transporters = null;
            // Cleared so that the second stage starts with outlaw replacement switched on.
            transportersSurvived = false;
            wingman = null;
            // The weapons and systems below are mounted on globals.players[0].ship, which is the
            // slot begin later reads playerShip from.
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            this.assignShip(playerShip);
            // Weapon slots 0 and 1 and system slots 0 to 3 are all filled before prepareShip is
            // called on the ship.
            globals.players[0].ship.mountWeapon(0, new FastGun(globals.players[0].ship.weapons[0], 2, 1, new AP()));
            globals.players[0].ship.mountWeapon(1, new FastGun(globals.players[0].ship.weapons[1], 2, 1, new AP()));
            globals.players[0].ship.systems[0].mountSystem(new Afterburner(globals.players[0].ship));
            globals.players[0].ship.systems[1].mountSystem(new SupportGenerator(globals.players[0].ship, 1));
            globals.players[0].ship.systems[2].mountSystem(new ShieldGenerator(globals.players[0].ship, 1));
            globals.players[0].ship.systems[3].mountSystem(new ShieldGenerator(globals.players[0].ship, 1));
            playerShip.prepareShip();
            globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumScout);
            // levelSize must be set before CreateGrid, which receives it.
            this.levelSize = 1000000;
            globals.collisionManager.CreateGrid(levelSize);
        }

        /// <summary>
        /// Spawns the base ship, the bombers and the first outlaw group, and creates the first
        /// objective in state _ADDED so update plays the opening scene. Also sets up the counter as
        /// inactive. base.begin runs last, after all of this.
        /// </summary>
        public override void begin()
        {
            //Get the player ship from the globals
            playerShip = globals.players[0].ship;

            //Get the friendly base
            MapSerializing.Data.Ship tempShip = map.GetShipByID("BaseShip");
            // The ship type is looked up in SpaceShip.ShipTypes by the map entry's model name, so
            // that name must be a key there.
            base_ship = globals.shipFactory.CreateSpaceship(
                    SpaceShip.ShipTypes[tempShip.modelName], tempShip.mTranslation, 1);

            // Needs at least eight system slots: six shield generators of 500 and two support
            // generators of 10000, all mounted before prepareShip.
            base_ship.systems[0].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[1].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[2].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[3].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[4].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[5].mountSystem(new ShieldGenerator(base_ship, 500));
            base_ship.systems[6].mountSystem(new SupportGenerator(base_ship, 10000));
            base_ship.systems[7].mountSystem(new SupportGenerator(base_ship, 10000));
            // Multiplied rather than assigned, so the result scales with the model's own value: a
            // hull of 20 becomes 10000.
            base_ship.hullArmor *= 500;
            base_ship.rotation.Y = MathHelper.ToRadians(180f);
            base_ship.showTargetRect = true;
            base_ship.pilotName = Functions.getString("mission02_battleship");
            base_ship.prepareShip();

            //Get the first attacking outlaws
            this.firstAttackingOutlaws = spawnShips(map.GetShipsByID("OutlawsFirstAttack"), 2);

            // Bombers get AI skill 0.8, one guided missile launcher, two lasers, 10 hull armor and
            // 5000 guided missiles. They attack the base ship with both weapon types.
            this.firstAttackingOutlawsBomber = spawnShips(map.GetShipsByID("OutlawsFirstAttackBomber"), 2);
            foreach (SpaceShip obj in this.firstAttackingOutlawsBomber)
            {
                obj.aiBehaviour.aiSkill = 0.8f;
                obj.mountWeapon(0, new MissileLauncherGuided(obj.weapons[0], 2, 2.0f));
                obj.mountWeapon(1, new Laser(obj.weapons[1], 2, 1));
                obj.mountWeapon(2, new Laser(obj.weapons[2], 2, 1));
                obj.systems[0].mountSystem(new SupportGenerator(obj, 1));
                obj.hullArmor = 10;
                obj.prepareShip();
                // Set after prepareShip, like the current armor and shield of the first wave
                // below, so the value is applied to the prepared ship.
                obj.missiles_guided = 5000;
                obj.aiBehaviour.setDestroyTarget(base_ship, WeaponTypes.Both);
            }

            // Invincible during the opening scene, so they are still alive when step 8 makes them
            // vulnerable and sends them off. They target the base ship with primary weapons until
            // then.
            foreach (SpaceShip obj in firstAttackingOutlaws)
            {
                obj.mountWeapon(0, new Laser(obj.weapons[0], 2, 1));
                obj.mountWeapon(1, new Laser(obj.weapons[1], 2, 1));
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 0.125f));
                obj.systems[1].mountSystem(new SupportGenerator(obj, 1));
                obj.isInvincible = true;
                obj.hullArmor = 40;
                obj.prepareShip();
                obj.curArmor.SetValue(20);
                obj.curShield.SetValue(10);
                obj.aiBehaviour.aiSkill = 0.8f;
                obj.aiBehaviour.setDestroyTarget(base_ship, WeaponTypes.Primary);
            }
            // The first-wave list is the target set. OnFirstAttackDestroyed then sets _SUCCESS and
            // resets curStep, which starts the second scene.
            destroyFirstAttack = new Objective_Destroy(Functions.getString("mission02_objective01"), true, firstAttackingOutlaws);
            this.objectives.Add(destroyFirstAttack);
            // Set to _ADDED rather than _UNRESOLVED, so update runs the opening cut scene before
            // the chase.
            destroyFirstAttack.state = Objective.ObjectiveState._ADDED;
            destroyFirstAttack.Success += new Objective.ObjectiveSuccessListener(OnFirstAttackDestroyed);

            // The counter is positioned at the top-left of the title-safe area. It stays inactive
            // until the opening scene's last step turns it on.
            globals.counter.countSpeed = 10;
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);
            globals.counter.preText = Functions.getString("mission02_timer01");
            globals.counter.postText = Functions.getString("mission02_timer01_post");
            globals.counter.isActive = false;

            base.begin();
        }

        /// <summary>
        /// Each frame, checks the objective states in a fixed order, and each matching block runs
        /// one scene step or its stage's checks. Later blocks see state changes made earlier in the
        /// same frame. For example, step 8 of the opening scene sets _UNRESOLVED, and the chase
        /// block below then runs in that same frame.
        /// </summary>
        public override void update()
        {
            base.update();

            // Opening scene. Steps 0 to 8 advance one at a time, each waiting for the timer, a
            // message or the fade to finish.
            if (destroyFirstAttack.state == Objective.ObjectiveState._ADDED)
            {
                switch (curStep)
                {
                    // Cuts the scene short: fades out, clears the base ship's message and jumps to
                    // step 7. Step 7 waits for the fade to end and then stops the cut scene.
                    case -1:
                        globals.cutScene.FadeOut();
                        curStep = 7;
                        base_ship.setMessage("", 0);
                        break;
                    case 0:
                        globals.cutScene.start(false, true, true);
                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(map.GetMarkerByID("CS1_CamTarget1").mTranslation);
                        // Step 1 waits until this 3000 has run down to zero or below before the
                        // first message.
                        timer = 3000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            // Each message is given a time, and the following step waits until
                            // RemainingMessageTime is at or below zero.
                            base_ship.setMessage("mission02_scene01_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        // Steps 2 to 6 keep easing the camera toward the base ship and CS1_CamPos2
                        // every frame while each message plays. From step 3 on, the field of view
                        // is also eased toward 30.
                        moveCameraTarget(base_ship.Position, 0.1f, 10);
                        moveCamera(map.GetMarkerByID("CS1_CamPos2").mTranslation, 0.1f, 10);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene01_step02", 4000);
                            curStep++;
                        }
                        break;
                    case 3:
                        moveCameraTarget(base_ship.Position, 0.1f, 10);
                        moveCamera(map.GetMarkerByID("CS1_CamPos2").mTranslation, 0.1f, 10);
                        moveCameraFOV(30, 0.1f);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene01_step03", 7000);
                            curStep++;
                        }
                        break;
                    case 4:
                        moveCameraTarget(base_ship.Position, 0.1f, 10);
                        moveCamera(map.GetMarkerByID("CS1_CamPos2").mTranslation, 0.1f, 10);
                        moveCameraFOV(30, 0.1f);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene01_step04", 7000);
                            curStep++;
                        }
                        break;
                    case 5:
                        moveCameraTarget(base_ship.Position, 0.1f, 10);
                        moveCamera(map.GetMarkerByID("CS1_CamPos2").mTranslation, 0.1f, 10);
                        moveCameraFOV(30, 0.1f);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene01_step05", 7000);
                            curStep++;
                        }
                        break;
                    case 6:
                        moveCameraTarget(base_ship.Position, 0.1f, 10);
                        moveCamera(map.GetMarkerByID("CS1_CamPos2").mTranslation, 0.1f, 10);
                        moveCameraFOV(30, 0.1f);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            // The last message has finished, so fade out and let step 7 wait for
                            // the fade.
                            globals.cutScene.FadeOut();
                            curStep++;
                        }
                        break;
                    case 7:
                        // Waits for the fade to finish before stopping the cut scene, so the
                        // switch back to play happens while the screen is dark.
                        if (!globals.cutScene.isFadingOut)
                        {
                            globals.cutScene.stop();
                            curStep++;
                        }
                        break;
                    case 8:
                        // Teleports the three first-wave outlaws to Escape1, Escape2 and Escape3,
                        // each turned to face Wave1_Escape.
                        firstAttackingOutlaws[0].setPosition(map.GetMarkerByID("Escape1").mTranslation, new Vector3(0, GameObject.TurnToFace(map.GetMarkerByID("Escape1").mTranslation, map.GetMarkerByID("Wave1_Escape").mTranslation, firstAttackingOutlaws[0].rotation.Y, 100), 0));
                        firstAttackingOutlaws[1].setPosition(map.GetMarkerByID("Escape2").mTranslation, new Vector3(0, GameObject.TurnToFace(map.GetMarkerByID("Escape2").mTranslation, map.GetMarkerByID("Wave1_Escape").mTranslation, firstAttackingOutlaws[1].rotation.Y, 100), 0));
                        firstAttackingOutlaws[2].setPosition(map.GetMarkerByID("Escape3").mTranslation, new Vector3(0, GameObject.TurnToFace(map.GetMarkerByID("Escape3").mTranslation, map.GetMarkerByID("Wave1_Escape").mTranslation, firstAttackingOutlaws[2].rotation.Y, 100), 0));

                        // Starts the chase. The _UNRESOLVED block below runs in this same frame.
                        this.destroyFirstAttack.state = Objective.ObjectiveState._UNRESOLVED;
                        // Every outlaw flees to Wave1_Escape at a max velocity of 7, loses
                        // invincibility and gets 20 armor and 5 shield.
                        foreach (SpaceShip obj in firstAttackingOutlaws)
                        {
                            obj.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Wave1_Escape").mTranslation);
                            obj.engine.MaxVel = 7f;
                            obj.isInvincible = false;
                            obj.curArmor.SetValue(20);
                            obj.curShield.SetValue(5);
                        }
                        globals.counter.isActive = true;
                        curStep++;
                        break;
                }
            }

            // Chase stage. Tracks the outlaw nearest Wave1_Escape for the counter and checks idle
            // outlaws for a counterattack or an escape.
            if (destroyFirstAttack.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // -1 means no distance yet, so the first outlaw always sets it. The loop then
                // keeps the smallest distance.
                float shortestDistance = -1;
                foreach (SpaceShip obj in firstAttackingOutlaws)
                {
                    if (shortestDistance == -1 || Vector3.Distance(obj.Position, map.GetMarkerByID("Wave1_Escape").mTranslation) < shortestDistance)
                        shortestDistance = Vector3.Distance(obj.Position, map.GetMarkerByID("Wave1_Escape").mTranslation);

                    // Only outlaws whose behaviour has become BEHAVIOUR_NONE are checked. If one
                    // was last damaged by the player, the whole group turns on the player.
                    // Otherwise, one inside Wave1_Escape's radius fails the mission.
                    if (obj.aiBehaviour.behaviour == AIBehaviour.BEHAVIOUR_NONE)
                    {
                        // lastDamageFrom is checked for null before Equals is called on it.
                        if (obj.lastDamageFrom != null && obj.lastDamageFrom.Equals(globals.players[0].ship))
                        {
                            foreach (SpaceShip outlaw in firstAttackingOutlaws)
                                outlaw.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                            continue;
                        }
                        else if (Vector3.Distance(obj.Position, map.GetMarkerByID("Wave1_Escape").mTranslation) < map.GetMarkerByID("Wave1_Escape").mRadius)
                            setMissionFailure(Functions.getString("mission02_failtext01"));
                    }
                }
                // Shown in thousands of units, rounded: a nearest distance of 12600 displays 13.
                globals.counter.value = (float)Math.Round(shortestDistance / (1000.0f));
            }

            // Second scene, started when OnFirstAttackDestroyed resets curStep to 0. It removes
            // the bombers, shows the player flying to a checkpoint, then sets up the transporter
            // escort.
            if (destroyFirstAttack.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (this.curStep)
                {
                    // Skip path: puts the player at CS1_PlayerStop with throttle 60 and speed 6,
                    // then jumps to step 7 to finish the fade.
                    case -1:
                        globals.cutScene.FadeOut();
                        base_ship.setMessage("", 0);
                        playerShip.setMessage("", 0);
                        globals.players[0].ship.setPosition(map.GetMarkerByID("CS1_PlayerStop").mTranslation, new Vector3(0, 240, 0));
                        globals.players[0].ship.Throttle = 60;
                        globals.players[0].ship.CurVel = 6;
                        this.curStep = 7;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        // Bombers still alive are removed here, since no objective requires
                        // destroying them.
                        foreach (SpaceShip obj in firstAttackingOutlawsBomber)
                        {
                            if (obj.isAlive)
                                obj.remove();
                        }
                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(base_ship.Position);
                        timer = 1000;
                        this.curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            base_ship.setMessage("mission02_scene02_step01", 4000);
                            this.curStep++;
                        }
                        break;
                    case 2:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene02_step02", 4000);
                            // The camera is placed at offset (-100, 60, 150) from the player's
                            // ship via getDisplacedPosition and aimed at the ship.
                            setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(-100, 60, 150)));
                            setCameraTarget(globals.players[0].ship.Position);
                            this.curStep++;
                        }
                        break;
                    case 3:
                        moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(-100, 60, 150)), 10, 1);
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            globals.players[0].ship.setMessage("mission02_scene02_step03", 3000);
                            // During the scene the player's ship is flown by its AI behaviour.
                            // Step 8 later replaces that behaviour with BEHAVIOUR_NONE.
                            globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_PlayerStop").mTranslation);
                            this.curStep++;
                        }
                        break;
                    case 4:
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (globals.players[0].ship.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 5:
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (!globals.cutScene.isFadingOut)
                        {
                            // After the fade, the player is moved to KontrollPunkt1 with the same
                            // throttle and speed as the skip path. Step 6 then holds the view for
                            // 3000.
                            globals.players[0].ship.setPosition(map.GetMarkerByID("KontrollPunkt1").mTranslation, new Vector3(0, 240, 0));
                            globals.players[0].ship.Throttle = 60;
                            globals.players[0].ship.CurVel = 6;

                            setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(-200, 125, -700)));
                            setCameraTarget(globals.players[0].ship.Position);
                            timer = 3000;
                            this.curStep++;
                        }
                        break;
                    case 6:
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (timer <= 0)
                        {
                            this.curStep++;
                            globals.cutScene.FadeOut();
                        }
                        break;
                    case 7:
                        if (!globals.cutScene.isFadingOut)
                        {
                            globals.cutScene.stop();
                            this.curStep++;
                        }
                        break;
                    case 8:
                        // Closes the first objective so this block stops running. Then it spawns
                        // the transporters and the second wave and registers their objective as
                        // _UNRESOLVED.
                        destroyFirstAttack.state = Objective.ObjectiveState._CLOSED;

                        this.spawnSecondAttackingOutlaws();
                        // secondAttackingOutlaws must already be built by
                        // spawnSecondAttackingOutlaws, on the line above, before it is passed to
                        // the objective.
                        this.destroySecondAttack = new Objective_Destroy(Functions.getString("mission02_objective02"), true, secondAttackingOutlaws);
                        this.objectives.Add(destroySecondAttack);
                        destroySecondAttack.state = Objective.ObjectiveState._UNRESOLVED;
                        destroySecondAttack.Success += new Objective.ObjectiveSuccessListener(OnSecondAttackDestroyed);

                        // Hands the ship back from scripted movement by giving it a fresh
                        // BEHAVIOUR_NONE behaviour.
                        globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, AIBehaviour.BEHAVIOUR_NONE);
                        globals.counter.preText = Functions.getString("mission02_timer02");
                        globals.counter.isActive = true;
                        this.curStep++;
                        break;
                }
            }

            // Transporter escort stage. It is null-checked because this objective does not exist
            // until the second scene ends.
            if (destroySecondAttack != null && destroySecondAttack.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // The mission fails only when both transporters are dead; one survivor is enough
                // to continue.
                if (!transporters[0].isAlive && !transporters[1].isAlive)
                    setMissionFailure(Functions.getString("mission02_failtext02"));

                // Each dead outlaw is replaced in its slot while transportersSurvived is false.
                // Living outlaws last hit by the player switch to attacking the player.
                for (int i = 0; i < secondAttackingOutlaws.Count; i++)
                {
                    if (!secondAttackingOutlaws[i].isAlive && !transportersSurvived)
                        spawnSecondAttackingAdditionalOutlaw(i);
                    else
                    {
                        if (secondAttackingOutlaws[i].lastDamageFrom != null && secondAttackingOutlaws[i].lastDamageFrom.Equals(globals.players[0].ship))
                        {
                            secondAttackingOutlaws[i].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        }
                    }
                }

                // Either transporter within 500 units of its own waypoint ends the pressure:
                // replacements stop and the counter is hidden.
                if (Vector3.Distance(transporters[0].Position, map.GetMarkerByID("WayPointTransporter1").mTranslation) < 500
                    || Vector3.Distance(transporters[1].Position, map.GetMarkerByID("WayPointTransporter2").mTranslation) < 500)
                {
                    transportersSurvived = true;
                    globals.counter.isActive = false;
                    base_ship.setMessage("mission02_scene02_step04", 8000);
                }

                float distance = -1;
                if (transporters[0].isAlive && Vector3.Distance(transporters[0].Position, map.GetMarkerByID("WayPointTransporter1").mTranslation) < distance)
                {
                    distance = Vector3.Distance(transporters[0].Position, map.GetMarkerByID("WayPointTransporter1").mTranslation);
                }
                else
                {
                    distance = Vector3.Distance(transporters[1].Position, map.GetMarkerByID("WayPointTransporter2").mTranslation);
                }
                globals.counter.value = (float)Math.Round((distance / 1000));
            }

            // Third scene, after the second wave falls. Its last step removes surviving
            // transporters, closes the objective and starts fourth wave 1.
            if (destroySecondAttack != null && destroySecondAttack.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (this.curStep)
                {
                    // Skip path: jumps to step 9, which waits for the fade, gives the ship a fresh
                    // AI behaviour, moves it to KontrollPunkt2 and stops the scene.
                    case -1:
                        globals.cutScene.FadeOut();
                        base_ship.setMessage("", 0);
                        playerShip.setMessage("", 0);
                        this.curStep = 9;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        // Halts the player's ship for the scene by zeroing both throttle and
                        // current velocity.
                        globals.players[0].ship.Throttle = 0;
                        globals.players[0].ship.CurVel = 0;

                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(base_ship.Position);
                        timer = 1000;
                        this.curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            base_ship.setMessage("mission02_scene03_step01", 4000);
                            this.curStep++;
                        }
                        break;
                    case 2:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene03_step02", 4000);
                            this.curStep++;
                        }
                        break;
                    case 3:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 4:
                        if (!globals.cutScene.isFadingOut)
                        {
                            setCameraPosition(playerShip.getDisplacedPosition(new Vector3(-200, 160, -250)));
                            setCameraTarget(playerShip.Position);
                            timer = 2000;
                            this.curStep++;
                        }
                        break;
                    case 5:
                        moveCameraFOV(25, 0.1f);
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission02_scene03_step03", 2000);
                            // The player's ship flies itself toward KontrollPunkt2 while the
                            // message plays.
                            playerShip.aiBehaviour.setMoveToTarget(map.GetMarkerByID("KontrollPunkt2").mTranslation);
                            this.curStep++;
                        }
                        break;
                    case 6:
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 7:
                        moveCameraTarget(globals.players[0].ship.Position, 10, 1);
                        if (!globals.cutScene.isFadingOut)
                        {
                            // The Y rotation is given in radians, here 300 degrees converted with
                            // ToRadians.
                            globals.players[0].ship.setPosition(map.GetMarkerByID("CS2_PlayerStart").mTranslation, new Vector3(0, MathHelper.ToRadians(300), 0));
                            globals.players[0].ship.Throttle = 60;
                            globals.players[0].ship.CurVel = 6;

                            setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(-200, 125, -700)));
                            setCameraTarget(globals.players[0].ship.Position);
                            timer = 3000;
                            this.curStep++;
                        }
                        break;
                    case 8:
                        moveCameraTarget(playerShip.Position, 10, 1);
                        if (timer <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 9:
                        if (!globals.cutScene.isFadingOut)
                        {
                            playerShip.aiBehaviour = new AIBehaviour(playerShip, 0);
                            // Both the normal path and the skip path end here, with the ship at
                            // KontrollPunkt2 keeping its current rotation.
                            globals.players[0].ship.setPosition(map.GetMarkerByID("KontrollPunkt2").mTranslation, playerShip.rotation);
                            globals.cutScene.stop();
                            this.curStep++;
                        }
                        break;
                    case 10:
                        // Each transporter is null-checked and removed only if alive, so this
                        // works whichever of them survived.
                        if (transporters[0] != null && transporters[0].isAlive)
                            transporters[0].remove();
                        if (transporters[1] != null && transporters[1].isAlive)
                            transporters[1].remove();

                        destroySecondAttack.state = Objective.ObjectiveState._CLOSED;

                        // Wave 1 and the consortium scouts are spawned before the objective is
                        // built over fourthAttackingOutlawsWave1.
                        this.spawnFourthAttackingOutlawsWave1();
                        this.destroyFourthAttackWave1 = new Objective_Destroy(Functions.getString("mission02_objective03"), true, fourthAttackingOutlawsWave1);
                        this.objectives.Add(destroyFourthAttackWave1);
                        destroyFourthAttackWave1.state = Objective.ObjectiveState._UNRESOLVED;
                        destroyFourthAttackWave1.Success += new Objective.ObjectiveSuccessListener(OnFourthAttackWave1Destroyed);

                        globals.players[0].ship.Throttle = 1;
                        this.curStep++;
                        break;
                }
            }

            // Fourth scene, started when wave 2's handler resets curStep. It ends by spawning the
            // wingman and the go-to objective.
            if (destroyFourthAttackWave2 != null && destroyFourthAttackWave2.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (this.curStep)
                {
                    case -1:
                        globals.cutScene.FadeOut();
                        base_ship.setMessage("", 0);
                        playerShip.setMessage("", 0);
                        // Skip path: jumps to step 5, which resets the player to SpawnPoint and
                        // stops the scene.
                        this.curStep = 5;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        globals.players[0].ship.Throttle = 0;
                        globals.players[0].ship.CurVel = 0;

                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(base_ship.Position);
                        timer = 1000;
                        this.curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            base_ship.setMessage("mission02_scene05_step01", 4000);
                            this.curStep++;
                        }
                        break;
                    case 2:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene05_step02", 4000);
                            this.curStep++;
                        }
                        break;
                    case 3:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            base_ship.setMessage("mission02_scene05_step03", 4000);
                            this.curStep++;
                        }
                        break;
                    case 4:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 5:
                        if (!globals.cutScene.isFadingOut)
                        {
                            // Returns the player to SpawnPoint with zero rotation.
                            globals.players[0].ship.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, new Vector3(0, 0, 0));

                            globals.cutScene.stop();
                            this.curStep++;
                        }
                        break;
                    case 6:
                        destroyFourthAttackWave2.state = Objective.ObjectiveState._CLOSED;
                        // spawnWingman reads playerShip's position and rotation at this point to
                        // place the wingman.
                        this.spawnWingman();
                        // Surviving consortium scouts are removed before the convoy hunt starts.
                        foreach (SpaceShip obj in consortiumScouts)
                        {
                            if (obj.isAlive)
                                obj.remove();
                        }

                        // Targets the CS3_PlayerStart marker, which is also where the convoy scene
                        // places the player.
                        this.findConvoi = new Objective_GoTo(Functions.getString("mission02_objective05"), true, map.GetMarkerByID("CS3_PlayerStart").mTranslation, 200, true);
                        this.objectives.Add(findConvoi);
                        findConvoi.state = Objective.ObjectiveState._UNRESOLVED;
                        findConvoi.Success += new Objective.ObjectiveSuccessListener(OnConvoiFound);
                        this.curStep++;
                        break;
                }
            }

            // Convoy scene. Spawns the convoy, moves the player to CS3_PlayerStart and flies it to
            // CS3_PlayerStop, then starts the transporter objective.
            if (findConvoi != null && findConvoi.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (this.curStep)
                {
                    // Skip path: the escorts speed up to 12 and attack the player, and the scene
                    // jumps to step 4. The escort list iterated here is filled by spawnConvoi in
                    // step 0.
                    case -1:
                        globals.cutScene.FadeOut();
                        foreach (SpaceShip obj in outlawTransporterEscort)
                        {
                            obj.engine.MaxVel = 12;
                            obj.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Both);
                        }
                        base_ship.setMessage("", 0);
                        playerShip.setMessage("", 0);
                        this.curStep = 4;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        globals.players[0].ship.Throttle = 0;
                        globals.players[0].ship.CurVel = 0;
                        // The convoy and escort are spawned as the scene starts, so the camera can
                        // follow outlawTransporters[0] from step 1.
                        this.spawnConvoi();
                        globals.players[0].ship.setPosition(map.GetMarkerByID("CS3_PlayerStart").mTranslation, new Vector3(0, 0, 0));
                        globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS3_PlayerStop").mTranslation, 100);

                        setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(0, 100, 350)));
                        setCameraTarget(outlawTransporters[0].Position);
                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(base_ship.Position);
                        this.curStep++;
                        break;
                    case 1:
                        moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(0, 100, 350)), 10, 1);
                        moveCameraTarget(outlawTransporters[0].Position, 10, 1);

                        // Within 300 units of CS3_PlayerStop the scripted flight ends: the AI is
                        // reset and the ship is halted.
                        if (Vector3.Distance(globals.players[0].ship.Position, map.GetMarkerByID("CS3_PlayerStop").mTranslation) <= 300)
                        {
                            globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, AIBehaviour.BEHAVIOUR_NONE);
                            globals.players[0].ship.Throttle = 0;
                            globals.players[0].ship.CurVel = 0;
                            globals.players[0].ship.setMessage("mission02_scene05_step04", 4000);
                            this.curStep++;
                        }
                        break;
                    case 2:
                        moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(0, 400, 350)), 10, 1);
                        moveCameraTarget(outlawTransporters[0].Position, 10, 1);
                        // Eases the field of view toward 5 for a close look at the lead
                        // transporter. Step 3 widens it back toward 45.
                        moveCameraFOV(5, 2);
                        if (globals.players[0].ship.RemainingMessageTime <= 0)
                        {
                            globals.players[0].ship.setMessage("mission02_scene05_step05", 4000);
                            this.curStep++;
                        }
                        break;
                    case 3:
                        moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(0, 100, 350)), 10, 1);
                        moveCameraTarget(outlawTransporters[0].Position, 10, 1);
                        moveCameraFOV(45, 2);
                        if (globals.players[0].ship.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 4:
                        if (!globals.cutScene.isFadingOut)
                        {
                            globals.cutScene.stop();
                            this.curStep++;
                        }
                        break;
                    case 5:
                        // Closes the go-to objective, sets the wingman on the escort and registers
                        // destroyTransporters. The escorts then move at max velocity 10 and attack
                        // the player.
                        findConvoi.state = Objective.ObjectiveState._CLOSED;
                        globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, AIBehaviour.BEHAVIOUR_NONE);
                        globals.players[0].ship.Throttle = 0;
                        globals.players[0].ship.CurVel = 0;
                        wingman.aiBehaviour.setDestroyTarget(outlawTransporterEscort, WeaponTypes.Primary, true);
                        destroyTransporters = new Objective_Destroy(Functions.getString("mission02_objective06"), true, outlawTransporters);
                        this.objectives.Add(destroyTransporters);
                        destroyTransporters.state = Objective.ObjectiveState._UNRESOLVED;
                        destroyTransporters.Success += new Objective.ObjectiveSuccessListener(OnConvoiDestroyed);
                        foreach (SpaceShip obj in outlawTransporterEscort)
                        {
                            obj.engine.MaxVel = 10;
                            obj.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Both);
                        }
                        globals.counter.preText = Functions.getString("mission02_timer03");
                        globals.counter.isActive = true;
                        this.curStep++;
                        break;
                }
            }

            // Convoy hunt. Dead escorts are replaced in their slots and the wingman is retargeted
            // to the list. The mission fails if any transporter gets within 200 units of its AI
            // destination.
            if (destroyTransporters != null && destroyTransporters.state == Objective.ObjectiveState._UNRESOLVED)
            {
                for (int i = 0; i < outlawTransporterEscort.Count; i++)
                {
                    if (!outlawTransporterEscort[i].isAlive)
                    {
                        spawnNextOutlawEscort(i);
                        wingman.aiBehaviour.setDestroyTarget(outlawTransporterEscort, WeaponTypes.Primary, true);
                    }
                }

                // The counter tracks the transporter nearest Wave1_Escape, found the same way as
                // in the chase stage.
                float shortestDistance = -1;
                for (int counter = 0; counter < outlawTransporters.Count; counter++)
                {
                    if (shortestDistance == -1 || Vector3.Distance(outlawTransporters[counter].Position, map.GetMarkerByID("Wave1_Escape").mTranslation) < shortestDistance)
                        shortestDistance = Vector3.Distance(outlawTransporters[counter].Position, map.GetMarkerByID("Wave1_Escape").mTranslation);

                    if (Vector3.Distance(outlawTransporters[counter].Position, outlawTransporters[counter].aiBehaviour.destination) < 200)
                        setMissionFailure(Functions.getString("mission02_failtext03"));
                }
                // Rounded thousands minus 2: a nearest distance of 7400 displays 7 - 2 = 5.
                globals.counter.value = (float)Math.Round(shortestDistance / (1000.0f)) - 2;
            }

            // Outro after the escort falls. It runs only while the player's ship is alive and
            // makes that ship invincible every frame it runs.
            if (destroyTransporterEscort != null && destroyTransporterEscort.state == Objective.ObjectiveState._SUCCESS && globals.players[0].ship.isAlive)
            {
                globals.players[0].ship.isInvincible = true;
                switch (this.curStep)
                {
                    // Skip path: jumps to step 3, which waits for the fade and stops the scene.
                    case -1:
                        globals.cutScene.FadeOut();
                        base_ship.setMessage("", 0);
                        this.curStep = 3;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);

                        setCameraPosition(map.GetMarkerByID("CS1_CamPos1").mTranslation);
                        setCameraTarget(base_ship.Position);
                        timer = 1000;
                        this.curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            base_ship.setMessage("mission02_scene07_step01", 4000);
                            this.curStep++;
                        }
                        break;
                    case 2:
                        if (base_ship.RemainingMessageTime <= 0)
                        {
                            globals.cutScene.FadeOut();
                            this.curStep++;
                        }
                        break;
                    case 3:
                        if (!globals.cutScene.isFadingOut)
                        {
                            globals.cutScene.stop();
                            this.curStep++;
                        }
                        break;
                    case 4:
                        globals.cutScene.stop();
                        // Closing this objective is what the success check below waits for.
                        destroyTransporterEscort.state = Objective.ObjectiveState._CLOSED;
                        this.curStep++;
                        break;
                }
            }

            // Succeeds once the last objective is closed and the cut scene state is none, that is,
            // after the outro has stopped.
            if (destroyTransporterEscort != null && destroyTransporterEscort.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none)
            {
                setMissionSuccess();
            }
        }

        /// <summary>
        /// Spawns an interceptor at offset (300, 0, -300) from playerShip, with the player's
        /// rotation and faction. It is sent toward CS3_PlayerStart plus (-200, 0, -200) and marked
        /// with a lime target arrow.
        /// </summary>
        private void spawnWingman()
        {
            wingman = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, playerShip.getDisplacedPosition(new Vector3(300, 0, -300)), playerShip.rotation, playerShip.faction);
            wingman.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS3_PlayerStart").mTranslation + new Vector3(-200, 0, -200));
            wingman.aiBehaviour.aiSkill = 0.8f;
            wingman.mountWeapon(0, new Laser(wingman.weapons[0], 2, .35f));
            wingman.mountWeapon(1, new Laser(wingman.weapons[1], 2, .35f));
            wingman.systems[0].mountSystem(new ShieldGenerator(wingman, 0.125f));
            wingman.systems[1].mountSystem(new SupportGenerator(wingman, 1));
            // Its hull armor of 1200 is far above the 10 to 40 given to the outlaw ships in this
            // mission.
            wingman.hullArmor = 1200;
            wingman.setTargetArrow(true, Color.LimeGreen, true);
            wingman.prepareShip();
        }

        /// <summary>
        /// Spawns both friendly transporters and the second outlaw wave. Transporters 0 and 1 are
        /// each sent to their own waypoint, so the Transporters group needs at least two ships.
        /// </summary>
        private void spawnSecondAttackingOutlaws()
        {
            transporters = spawnShips(map.GetShipsByID("Transporters"), 1);

            foreach (SpaceShip obj in transporters)
            {
                // Max velocity 5, and mounted before prepareShip like every other ship set up
                // here.
                obj.engine.MaxVel = 5;
                obj.setTargetArrow(true, Color.LimeGreen, true);
                obj.pilotName = Functions.getString("mission02_transporter");
                obj.hullArmor = 500;
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 1));
                obj.prepareShip();
            }
            transporters[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WayPointTransporter1").mTranslation);
            transporters[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WayPointTransporter2").mTranslation);

            // The outlaws target the transporters first, and the player is added as a further
            // target.
            this.secondAttackingOutlaws = spawnShips(map.GetShipsByID("OutlawsSecondAttack"), 2);
            foreach (SpaceShip obj in secondAttackingOutlaws)
            {
                obj.aiBehaviour.setDestroyTarget(transporters, WeaponTypes.Primary);
                obj.aiBehaviour.addTarget(globals.players[0].ship);

                obj.aiBehaviour.aiSkill = 0.8f;
                obj.mountWeapon(0, new Laser(obj.weapons[0], 2, 1));
                obj.mountWeapon(1, new Laser(obj.weapons[1], 2, 1));
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 0.125f));
                obj.systems[1].mountSystem(new SupportGenerator(obj, 1));
                obj.hullArmor = 15;
                obj.prepareShip();
            }
        }

        /// <summary>
        /// Spawns one outlaw scout 10000 units from the player in the XZ plane at a random angle
        /// and writes it into slot i, replacing the dead ship there.
        /// </summary>
        private void spawnSecondAttackingAdditionalOutlaw(int i)
        {
            // Next(0, 359) excludes 359, so the angle ranges from 0 to 358 degrees.
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 vk = Vector3.Zero;
            // An angle of 90 gives sin 1 and cos 0, so vk is (-10000, 0, 0). An angle of 0 gives
            // (0, 0, -10000). Y stays 0.
            vk.X = -(float)Math.Sin(angle) * 10000;
            vk.Z = -(float)Math.Cos(angle) * 10000;
            Vector3 v2 = globals.players[0].ship.Position;
            SpaceShip t = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, v2 + vk, 2);
            t.aiBehaviour.setDestroyTarget(transporters, WeaponTypes.Primary);
            t.aiBehaviour.addTarget(globals.players[0].ship);
            t.aiBehaviour.aiSkill = 0.8f;
            t.mountWeapon(0, new Laser(t.weapons[0], 2, 1));
            t.mountWeapon(1, new Laser(t.weapons[1], 2, 1));
            t.systems[0].mountSystem(new ShieldGenerator(t, 0.125f));
            t.hullArmor = 15;
            t.systems[1].mountSystem(new SupportGenerator(t, 1));
            t.prepareShip();

            // Written back by index, so the list keeps its length and the loop in update sees the
            // new ship there.
            secondAttackingOutlaws[i] = t;
        }

        /// <summary>
        /// Spawns the friendly consortium scouts and wave 1 and sets each side against the other.
        /// Wave 1 also gets the player as a target.
        /// </summary>
        private void spawnFourthAttackingOutlawsWave1()
        {
            // consortiumScouts is assigned here, and the wave 2 handler and the fourth scene later
            // rely on it.
            consortiumScouts = spawnShips(map.GetShipsByID("KonsortiumDefence"), 1);
            this.fourthAttackingOutlawsWave1 = spawnShips(map.GetShipsByID("OutlawsFourthAttackWave1"), 2);
            foreach (SpaceShip obj in consortiumScouts)
            {
                obj.aiBehaviour.setDestroyTarget(fourthAttackingOutlawsWave1, WeaponTypes.Primary);
                obj.aiBehaviour.aiSkill = 0.8f;
                obj.mountWeapon(0, new FastGun(obj.weapons[0], 2, 1, new AP()));
                obj.mountWeapon(1, new FastGun(obj.weapons[1], 2, 1, new AP()));
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 1));
                obj.systems[1].mountSystem(new ShieldGenerator(obj, 1));
                obj.prepareShip();
            }
            foreach (SpaceShip obj in fourthAttackingOutlawsWave1)
            {
                obj.aiBehaviour.setDestroyTarget(consortiumScouts, WeaponTypes.Primary);
                obj.aiBehaviour.addTarget(globals.players[0].ship);
                obj.aiBehaviour.aiSkill = 0.8f;
                obj.mountWeapon(0, new Laser(obj.weapons[0], 2, .9f));
                obj.mountWeapon(1, new Laser(obj.weapons[1], 2, .9f));
                obj.hullArmor = 20;
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 0.125f));
                obj.prepareShip();
            }
        }

        /// <summary>
        /// Called from OnFourthAttackWave1Destroyed. Wave 2 targets the consortium scouts spawned
        /// with wave 1, plus the player.
        /// </summary>
        private void spawnFourthAttackingOutlawsWave2()
        {
            this.fourthAttackingOutlawsWave2 = spawnShips(map.GetShipsByID("OutlawsFourthAttackWave2"), 2);
            foreach (SpaceShip obj in fourthAttackingOutlawsWave2)
            {
                obj.aiBehaviour.setDestroyTarget(consortiumScouts, WeaponTypes.Primary);
                obj.aiBehaviour.addTarget(globals.players[0].ship);
                obj.aiBehaviour.aiSkill = 0.8f;
                obj.mountWeapon(0, new Laser(obj.weapons[0], 2, 0.7f));
                obj.mountWeapon(1, new Laser(obj.weapons[1], 2, 0.7f));
                obj.hullArmor = 15;
                obj.systems[0].mountSystem(new ShieldGenerator(obj, 0.125f));
                obj.prepareShip();
            }
        }

        /// <summary>
        /// Spawns the convoy, which heads to WaypointConvoi1 to 4 at max velocity 2. Also spawns
        /// its escort, which is sent toward the point getDisplacedPosition(0, 0, -50000) from each
        /// ship at the same speed.
        /// </summary>
        private void spawnConvoi()
        {
            outlawTransporters = spawnShips(map.GetShipsByID("Outlaw_Transporter"), 2);
            foreach (SpaceShip t in outlawTransporters)
            {
                t.engine.MaxVel = 2;
                t.hullArmor = 100;
                t.systems[0].mountSystem(new ShieldGenerator(t, 0.125f));
                t.prepareShip();
            }
            outlawTransporters[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WaypointConvoi1").mTranslation);
            outlawTransporters[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WaypointConvoi2").mTranslation);
            outlawTransporters[2].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WaypointConvoi3").mTranslation);
            outlawTransporters[3].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WaypointConvoi4").mTranslation);

            this.outlawTransporterEscort = spawnShips(map.GetShipsByID("OutlawConvoiEscort"), 2);
            foreach (SpaceShip t in outlawTransporterEscort)
            {
                t.aiBehaviour.setWait();
                t.aiBehaviour.aiSkill = 0.8f;
                t.mountWeapon(0, new Laser(t.weapons[0], 2, 1.5f));
                t.mountWeapon(1, new Laser(t.weapons[1], 2, 1.5f));
                t.systems[0].mountSystem(new ShieldGenerator(t, 0.01f));
                t.aiBehaviour.setMoveToTarget(t.getDisplacedPosition(new Vector3(0, 0, -50000)));
                t.engine.MaxVel = 2;
                t.prepareShip();
            }
        }

        /// <summary>
        /// Same scheme as spawnSecondAttackingAdditionalOutlaw but 30000 units out: an angle of 0
        /// puts the scout at the player's position plus (0, 0, -30000). It targets only the player
        /// and is written into slot count.
        /// </summary>
        private void spawnNextOutlawEscort(int count)
        {
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 vk = Vector3.Zero;
            vk.X = -(float)Math.Sin(angle) * 30000;
            vk.Z = -(float)Math.Cos(angle) * 30000;
            SpaceShip t = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, (globals.players[0].ship.Position + vk), 2);
            t.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            t.aiBehaviour.addTarget(globals.players[0].ship);
            t.aiBehaviour.aiSkill = 0.8f;
            t.mountWeapon(0, new Laser(t.weapons[0], 2, 1));
            t.mountWeapon(1, new Laser(t.weapons[1], 2, 1));
            t.systems[0].mountSystem(new ShieldGenerator(t, 0.01f));
            t.prepareShip();
            outlawTransporterEscort[count] = t;
        }

        /// <summary>
        /// Marks the first objective _SUCCESS, hides the counter and resets curStep, so update
        /// starts the second scene at step 0.
        /// </summary>
        public void OnFirstAttackDestroyed(object sender, EventArgs args)
        {
            this.destroyFirstAttack.state = Objective.ObjectiveState._SUCCESS;
            globals.counter.isActive = false;
            curStep = 0;
        }

        /// <summary>
        /// Resetting curStep to 0 starts the third scene block in update.
        /// </summary>
        public void OnSecondAttackDestroyed(object sender, EventArgs args)
        {
            destroySecondAttack.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Plays no scene. Closes wave 1, spawns wave 2 with its own objective, retargets the
        /// consortium scouts onto wave 2 and shows a base ship message for 8000.
        /// </summary>
        public void OnFourthAttackWave1Destroyed(object sender, EventArgs args)
        {
            this.destroyFourthAttackWave1.state = Objective.ObjectiveState._CLOSED;

            this.spawnFourthAttackingOutlawsWave2();
            this.destroyFourthAttackWave2 = new Objective_Destroy(Functions.getString("mission02_objective04"), true, fourthAttackingOutlawsWave2);
            this.objectives.Add(destroyFourthAttackWave2);
            destroyFourthAttackWave2.state = Objective.ObjectiveState._UNRESOLVED;
            destroyFourthAttackWave2.Success += new Objective.ObjectiveSuccessListener(this.OnFourthAttackWave2Destroyed);
            foreach (SpaceShip obj in consortiumScouts)
                obj.aiBehaviour.setDestroyTarget(fourthAttackingOutlawsWave2, WeaponTypes.Primary);

            this.base_ship.setMessage("mission02_scene04_step01", 8000);
        }

        /// <summary>
        /// Sets _SUCCESS and curStep 0, which starts the fourth scene in update.
        /// </summary>
        public void OnFourthAttackWave2Destroyed(object sender, EventArgs args)
        {
            this.destroyFourthAttackWave2.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Sets _SUCCESS and curStep 0, which starts the convoy scene in update.
        /// </summary>
        public void OnConvoiFound(object sender, EventArgs args)
        {
            this.findConvoi.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Marking the transporters destroyed stops update's escort refill. It then creates the
        /// final objective over the escort list, so the remaining escorts can now be wiped out.
        /// </summary>
        public void OnConvoiDestroyed(object sender, EventArgs args)
        {
            destroyTransporters.state = Objective.ObjectiveState._SUCCESS;

            destroyTransporterEscort = new Objective_Destroy(Functions.getString("mission02_objective07"), true, outlawTransporterEscort);
            this.objectives.Add(destroyTransporterEscort);
            destroyTransporterEscort.state = Objective.ObjectiveState._UNRESOLVED;
            destroyTransporterEscort.Success += new Objective.ObjectiveSuccessListener(this.OnConvoiEscortDestroyed);
            base_ship.setMessage("mission02_scene06_step01", 8000);
            globals.counter.isActive = false;
        }

        /// <summary>
        /// Starts the outro scene in update, which closes this objective and leads to
        /// setMissionSuccess.
        /// </summary>
        public void OnConvoiEscortDestroyed(object sender, EventArgs args)
        {
            this.destroyTransporterEscort.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }
    }
}
