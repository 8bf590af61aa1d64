/*
 * Runs the first campaign mission as a chain of objectives and scripted cutscenes: a flight
 * tutorial, a checkpoint race against a 35-second counter, a mine-shooting weapons drill, a chase
 * that lasts until Stan is damaged, two outlaw ambush waves, and a closing rescue scene that ends
 * in mission success. load builds every ship and objective up front but puts only the rotation
 * objective in the list. After that, each objective's success handler closes its own objective,
 * resets the shared curStep to 0, and adds or activates the next one. update runs every frame and
 * picks the active scene from the mix of objective states. It then advances that scene's switch on
 * curStep, using the inherited timer, message countdowns and cutscene fade state as wait
 * conditions. Conditional info screens are checked at the start of every frame; dismissing one
 * turns them all off and turns on shortcuts that skip the remaining tutorial and the per-mine
 * drill.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame.Scenarios
{
    class Mission01 : Mission
    {
        //start
        Objective_RotateShip rotateShip;
        /// <summary>
        /// Tutorial steps after rotation, chained by their success handlers in this order:
        /// accelerate, decelerate, afterburner, side thrusters, then the race start.
        /// </summary>
        Objective_PressKey accelerateShip;
        Objective_PressKey deAccelerateShip;
        Objective_PressKey useAfterburner;
        Objective_PressKey useSideThrusters;
        /// <summary>
        /// Reaching the race start loads the counter with the race limit. This objective's _CLOSED
        /// state also gates the countdown in update, and the retry scene puts it back to
        /// _UNRESOLVED.
        /// </summary>
        Objective_GoTo gotoRaceStart;
        //race:time 35 secs
        Objective_GoTo gotoRaceWP1;
        /// <summary>
        /// Checkpoints one to six are opened one at a time by the previous checkpoint's handler; a
        /// failed race puts all six back to _ADDED.
        /// </summary>
        Objective_GoTo gotoRaceWP2;
        Objective_GoTo gotoRaceWP3;
        Objective_GoTo gotoRaceWP4;
        Objective_GoTo gotoRaceWP5;
        Objective_GoTo gotoRaceWP6;
        /// <summary>
        /// The finish objective's state selects the phase after the race: _SUCCESS starts the
        /// post-race scene, _FAILURE the retry scene, and _CLOSED marks that the mine drill has
        /// begun.
        /// </summary>
        Objective_GoTo gotoRaceFinish;
        //targets
        Objective_TargetShip targetShip1;
        /// <summary>
        /// The target and destroy objectives are only created when their drill step begins, so null
        /// means that step has not started yet; update and the info screen preconditions test for
        /// null before reading their state.
        /// </summary>
        Objective_Destroy destroyMine1;
        Objective_TargetShip targetShip2;
        Objective_Destroy destroyMine2;
        Objective_TargetShip targetShip3;
        /// <summary>
        /// destroyMine3 is also built by the shortcut path as one objective over all three mines,
        /// and its _SUCCESS state opens the scene before the Stan chase.
        /// </summary>
        Objective_Destroy destroyMine3;
        //stan
        Objective_Damage damageStan;
        //ambush
        Objective_Destroy defendAmbush;
        /// <summary>
        /// While this second-wave objective is _UNRESOLVED and the timer has run out, the rescue
        /// ships are brought in; its _SUCCESS state starts the closing scene.
        /// </summary>
        Objective_Destroy defendAmbush2;
        //ships
        SpaceShip stan;
        /// <summary>
        /// The three mines spawned after the race. load gives this field a fresh empty list, and
        /// the targeting objectives and the shortcut destroy objective all hold this same list.
        /// </summary>
        List<SpaceShip> targets;
        SpaceShip ambushOutlaw1;
        SpaceShip ambushOutlaw2;
        SpaceShip ambushOutlawLeader;
        /// <summary>
        /// First-wave ships. This list must exist before defendAmbush is constructed, because that
        /// objective is handed the list itself.
        /// </summary>
        List<SpaceShip> ambushOutlaws;
        /// <summary>
        /// Second-wave ships, created inactive in load and switched on by OnAmbushDefended.
        /// </summary>
        List<SpaceShip> ambushOutlaws2;
        /// <summary>
        /// Stays null until spawnRescueShips runs, either from the wave-two timer in update or from
        /// the closing scene, which checks for null first.
        /// </summary>
        List<SpaceShip> rescuingMilitary;
        /// <summary>
        /// The base ship and the recruiter are placed inactive in load and only switched on during
        /// the closing scene.
        /// </summary>
        SpaceShip base_ship;
        SpaceShip recruiter;
        /// <summary>
        /// Set in load to the newly created ship and again in begin from the first player slot; the
        /// scene code mostly reads globals.players[0].ship directly.
        /// </summary>
        SpaceShip player;

        /// <summary>
        /// Gates the info screens whose precondition needs it false. Success handlers set it false,
        /// and update sets it true right after the screens are checked. Such a screen can therefore
        /// only appear on the first frame after its handler runs.
        /// </summary>
        bool infoScreenViewed;
        /// <summary>
        /// Race limit in seconds. It is loaded into the counter when the race starts and is used to
        /// turn the counter's remainder back into elapsed time.
        /// </summary>
        float the_race_time_to_beat = 35f;
        /// <summary>
        /// Elapsed race time, set on finishing and inserted into Stan's first line of the post-race
        /// scene.
        /// </summary>
        float my_race_time_taken = 0.0f;
        /// <summary>
        /// Cleared for the rest of the mission when the player picks Dismiss on any info screen.
        /// That stops all later screens and turns on the shortcut blocks at the top of update.
        /// </summary>
        bool my_show_any_info_screen = true;

        /// <summary>
        /// Callback for info screen choices, assigned on first use in ShowInfoScreen and reused
        /// afterwards.
        /// </summary>
        Action<InfoScreen.Choice> my_info_screen_action;

        /// <summary>
        /// One tutorial pop-up. It is displayed on the first checked frame where its precondition
        /// returns true while screens are enabled, and shown becomes true only when it is actually
        /// displayed.
        /// </summary>
        class ConditionalInfoScreen
        {
            public string title;
            public string text;
            public Func<bool> precondition;
            public bool shown;
        }

        /// <summary>
        /// Filled by InitInfoScreens when the mission begins, and scanned in insertion order on
        /// every update.
        /// </summary>
        List<ConditionalInfoScreen> my_info_screens = new List<ConditionalInfoScreen>();


        /// <summary>
        /// Passes mission number 1 to the base and only sets menu data; the world itself is built
        /// in load.
        /// </summary>
        public Mission01() :
            base(1)
        {
            //Set briefing text
            description = Functions.getString("mission01_briefing");
            // Campaign map marker at (600, 400) scaled by the global resize factor and rounded; a
            // factor of 0.5 gives (300, 200), and 1.5 gives (900, 600).
            mapPosition = new Vector2((int)Math.Round(600f * globals.resizeFactor), (int)Math.Round(400f * globals.resizeFactor));
            // Map whose markers and ship entries are looked up by ID throughout load and the
            // scenes.
            mapFile = "Content\\Maps\\mission01";

        }

        /// <summary>
        /// Builds the player, Stan, every objective and both enemy waves up front, so later
        /// handlers only change states and lists. base.load runs before any map lookup.
        /// </summary>
        public override void load()
        {
            base.load();

            //Free any ship reference
            stan = null;
            ambushOutlaw1 = null;
            ambushOutlaw2 = null;
            ambushOutlawLeader = null;
            ambushOutlaws = null;
            ambushOutlaws2 = null;
            rescuingMilitary = null;
            base_ship = null;
            recruiter = null;
            // Starts empty because the mines are only added in the post-race scene. The targeting
            // objectives share this list, so it is never replaced after load.
            targets = new List<SpaceShip>();

            infoScreenViewed = false;

            //Create the player's ship
            player = globals.shipFactory.CreateSpaceship(ShipType.SmallTransporter, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            // The weapon and system mounts below go through globals.players[0].ship, so they act
            // on whatever ship this call leaves in the first player slot.
            assignShip(player);

            //Mount weapons
            globals.players[0].ship.mountWeapon(0, new FastGun(globals.players[0].ship.weapons[0], 2, 1f, new AP()));
            // System slot 0 gets the afterburner that the afterburner tutorial step asks for; slot
            // 1 gets a support generator.
            globals.players[0].ship.systems[0].mountSystem(new Afterburner(globals.players[0].ship));
            globals.players[0].ship.systems[1].mountSystem(new SupportGenerator(globals.players[0].ship, 1));
            //Prepare the ship
            player.prepareShip();

            //Add a small transporter
            globals.players[0].availableSpaceShips.Add(ShipType.SmallTransporter);

            //Create Stan's ship
            stan = globals.shipFactory.CreateSpaceship(ShipType.SmallTransporter, map.GetMarkerByID("SpawnPoint_Stan").mTranslation, 1);
            // Stan is a faction 1 transporter with 150 armor and AI skill 1. He shows a target
            // rectangle, and the player's target is pointed back at him between the mine drills.
            stan.pilotName = "Stan";
            stan.showTargetRect = true;
            stan.curArmor = new SpaceShip.Armor(150f);
            stan.aiBehaviour.aiSkill = 1f;
            stan.UserDefinedWeaponRange = 1500;
            stan.RotationSpeed = 1.2f;
            stan.MaxVel = 8f;
            stan.CreateEngine();

            //Add main objective: rotate ship
            List<Keys> loko = new List<Keys>();
            loko.Add(globals.myMap.Right); loko.Add(globals.myMap.Left);
            List<Texture2D> loto = new List<Texture2D>();
            List<float> rotations = new List<float>();
            rotations.Add(0.5f);
            rotateShip = new Objective_RotateShip(Functions.getString("mission01_objective08"), true, rotations, loto);
            rotateShip.Success += new Objective.ObjectiveSuccessListener(OnShipRotated);
            // Only the rotation objective enters the list here; every later objective is added by
            // the handler of the one before it or by a scene step in update.
            objectives.Add(rotateShip);


            //Add objective: accelerate player's ship
            loko = new List<Keys>();
            loko.Add(globals.myMap.IncreaseSpeed);
            accelerateShip = new Objective_PressKey(Functions.getString("mission01_objective09"), true, loko, loto);
            accelerateShip.Success += new Objective.ObjectiveSuccessListener(OnShipAccelerated);
            accelerateShip.successDelay = 1500;

            ////Add objective: decelerate ship
            loko = new List<Keys>();
            loko.Add(globals.myMap.DecreaseSpeed);
            deAccelerateShip = new Objective_PressKey(Functions.getString("mission01_objective10"), true, loko, loto);
            deAccelerateShip.Success += new Objective.ObjectiveSuccessListener(OnShipDeAccelerated);
            deAccelerateShip.successDelay = 6000;

            ////Add objective: use aferburner
            loko = new List<Keys>();
            loko.Add(globals.myMap.Afterburner);
            loto = new List<Texture2D>();
            useAfterburner = new Objective_PressKey(Functions.getString("mission01_objective11"), true, loko, loto);
            useAfterburner.Success += new Objective.ObjectiveSuccessListener(OnAfterburnerUsed);
            useAfterburner.successDelay = 8000;

            ////Add objective: use sidethrusters
            loko = new List<Keys>();
            loko.Add(globals.myMap.StrafeLeft);
            loko.Add(globals.myMap.StrafeRight);
            loto = new List<Texture2D>();
            useSideThrusters = new Objective_PressKey(Functions.getString("mission01_objective12"), true, loko, loto);
            useSideThrusters.Success += new Objective.ObjectiveSuccessListener(OnSideThrustersUsed);
            useSideThrusters.successDelay = 12000;



            MapSerializing.Data.Marker mark = map.GetMarkerByID("Race_Start");
            // Each race objective takes its position and radius from a map marker, so moving or
            // resizing a checkpoint is a map change. None of them enter the list until
            // OnSideThrustersUsed adds the start.
            gotoRaceStart = new Objective_GoTo(Functions.getString("mission01_objective01"), true, mark.mTranslation, mark.mRadius, true);
            gotoRaceStart.Success += new Objective.ObjectiveSuccessListener(OnRaceStartReached);


            mark = map.GetMarkerByID("Race_WP1");
            // All checkpoints share one localized title with the number appended, so checkpoint 3
            // shows that string followed by " 3".
            gotoRaceWP1 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 1", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP1.Success += new Objective.ObjectiveSuccessListener(OnRaceWP1Reached);

            mark = map.GetMarkerByID("Race_WP2");
            gotoRaceWP2 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 2", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP2.Success += new Objective.ObjectiveSuccessListener(OnRaceWP2Reached);

            mark = map.GetMarkerByID("Race_WP3");
            gotoRaceWP3 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 3", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP3.Success += new Objective.ObjectiveSuccessListener(OnRaceWP3Reached);

            mark = map.GetMarkerByID("Race_WP4");
            gotoRaceWP4 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 4", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP4.Success += new Objective.ObjectiveSuccessListener(OnRaceWP4Reached);

            mark = map.GetMarkerByID("Race_WP5");
            gotoRaceWP5 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 5", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP5.Success += new Objective.ObjectiveSuccessListener(OnRaceWP5Reached);

            mark = map.GetMarkerByID("Race_WP6");
            gotoRaceWP6 = new Objective_GoTo(Functions.getString("mission01_objective02") + " 6", true, mark.mTranslation, mark.mRadius, true);
            gotoRaceWP6.Success += new Objective.ObjectiveSuccessListener(OnRaceWP6Reached);

            mark = map.GetMarkerByID("Race_Finish");
            gotoRaceFinish = new Objective_GoTo(Functions.getString("mission01_objective03"), true, mark.mTranslation, mark.mRadius, true);
            gotoRaceFinish.Success += new Objective.ObjectiveSuccessListener(OnRaceFinishReached);

            //damage stan
            damageStan = new Objective_Damage(Functions.getString("mission01_objective05"), true, stan, 0.05f);
            // Built with Stan as its subject, but only added and activated at the end of the scene
            // after the last mine, when Stan turns hostile.
            damageStan.Success += new Objective.ObjectiveSuccessListener(OnStanDamaged);

            //spawn ambush ships
            spawnAmbushShips();
            // spawnAmbushShips must run first, because this objective is handed ambushOutlaws,
            // which is null until that call.
            defendAmbush = new Objective_Destroy(Functions.getString("mission01_objective06"), true, ambushOutlaws);
            defendAmbush.Success += new Objective.ObjectiveSuccessListener(OnAmbushDefended);

            //ambush wave 2
            spawnAmbushShips_Wave2();
            // The same order rule applies here: spawnAmbushShips_Wave2 fills ambushOutlaws2 before
            // the objective receives it.
            defendAmbush2 = new Objective_Destroy(Functions.getString("mission01_objective07"), true, ambushOutlaws2);
            defendAmbush2.Success += new Objective.ObjectiveSuccessListener(OnAmbushDefended2);

            //Position base ship
            base_ship = spawnShip(map.GetShipByID("BaseShip"), 1);
            base_ship.showTargetRect = false;
            base_ship.isActive = false;

            //Position recruiter
            recruiter = spawnShip(map.GetShipByID("Recruiter"), 1);
            recruiter.pilotName = Functions.getString("mission01_recruiter");
            recruiter.showTargetRect = true;
            recruiter.isActive = false;

            //Set the level size and create the grid
            levelSize = 1000000f;
            // The collision grid is sized from levelSize, so the size must be set before
            // CreateGrid is called.
            globals.collisionManager.CreateGrid(levelSize);

            //Set the counter object
            globals.counter.isActive = true;
            // The counter is first set up as a score display; begin then moves it, relabels it as
            // remaining time and hides it until the race starts.
            globals.counter.countSpeed = 10;
            globals.counter.preText = "Score: ";
            globals.counter.font = globals.Titillium36;

        }

        /// <summary>
        /// Refreshes player from the first slot and appends the nine info screens before
        /// base.begin; the counter is then placed at the top-left of the title-safe area and hidden
        /// until OnRaceStartReached shows it.
        /// </summary>
        public override void begin()
        {
            player = globals.players[0].ship;
            InitInfoScreens();
            base.begin();
            globals.counter.position = new Vector2((float)globals.TitleSafe.Left, (float)globals.TitleSafe.Top);
            globals.counter.preText = Functions.getString("mission01_remaining_time") + " ";
            globals.counter.isActive = false;
        }

        /// <summary>
        /// The phase blocks below are separate if statements, not an else chain. Their gates are
        /// objective-state combinations that hand control from one scene to the next, and all of
        /// them share curStep. Every handler that opens a new phase resets curStep to 0, so that
        /// phase's switch starts at its first case.
        /// </summary>
        public override void update()
        {
            CheckForInfoScreens();
            // Setting this after the check gives each screen that needs infoScreenViewed false
            // exactly one frame to fire after a handler clears the flag.
            infoScreenViewed = true;
            #region New InfoScreen debuging

            // Shortcut mode, active after an info screen was dismissed. If the race start has not
            // been opened yet, the remaining tutorial objectives are dropped and the race start
            // becomes the only active objective.
            if (!my_show_any_info_screen)
            {
                if( gotoRaceStart.state == Objective.ObjectiveState._ADDED )
                {
                    objectives.Clear();
                    objectives.Add(gotoRaceStart);
                    gotoRaceStart.state = Objective.ObjectiveState._UNRESOLVED;
                }
            }
            
            // Second shortcut. Once the finish is closed and before any destroyMine3 exists, the
            // three-step mine drill becomes one destroy objective over all mines. All mines are
            // made vulnerable and the fast gun is remounted, so OnMine3Destroyed leads straight to
            // the scene before the chase.
            if (!my_show_any_info_screen && gotoRaceFinish.state == Objective.ObjectiveState._CLOSED && destroyMine3 == null)
            {
                objectives.Clear();
                destroyMine3 = new Objective_Destroy(Functions.getString("mission01_objective04a"), true, targets);
                destroyMine3.state = Objective.ObjectiveState._UNRESOLVED;
                destroyMine3.Success += new Objective.ObjectiveSuccessListener(OnMine3Destroyed);
                objectives.Add(destroyMine3);
                foreach (SpaceShip ship in targets)
                {
                    ship.isInvincible = false;
                }
                globals.players[0].ship.mountWeapon(0, new FastGun(globals.players[0].ship.weapons[0], 2, 1f, new AP()));
                globals.players[0].ship.reloadMissiles();
            }

            // Refills missiles whenever weapon slot 0 holds the unguided or the guided launcher
            // and the matching ammo count is zero, so the missile drills cannot run out of
            // ammunition.
            if (((globals.players[0].ship.weapons[0].weapon.type == (int)ProjectileType.missile) && (globals.players[0].ship.missiles_unguided == 0)) || ((globals.players[0].ship.weapons[0].weapon.type == (int)ProjectileType.missile_guided) && (globals.players[0].ship.missiles_guided == 0)))
            {
                globals.players[0].ship.reloadMissiles();

            }

            #endregion


            //Is the player starting the race?
            if (rotateShip.state == Objective.ObjectiveState._ADDED)
            {
                // Intro cutscene, played while rotateShip is still _ADDED. Case 8 sets rotateShip
                // to _UNRESOLVED, which ends this block.
                switch (curStep)
                {

                    #region --> SKIP INTRO
                    // -1 is the skip value. It clears both ships' messages, starts the fade and
                    // jumps to case 7, which waits for the fade before stopping the cutscene.
                    case -1:
                        {
                            globals.cutScene.FadeOut();
                            stan.setMessage("", 0);
                            globals.players[0].ship.setMessage("", 0);
                            curStep = 7;
                            break;
                        }
                    case 0: 
                        {
                            //start
                            globals.cutScene.start(false, false, true);
                            //stan's position
                            stan.aiBehaviour.setMoveToTarget(stan.Position);
                            // Each ship's AI target stays at its current spot while setPosition
                            // moves it to a point displaced by (900, 0, 1350). Case 1 waits until
                            // both have slowed below 1 before the dialogue starts.
                            stan.setPosition(stan.getDisplacedPosition(new Vector3(900, 0, 1350)), stan.rotation);
                            //player's position
                            setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(300, 100, 900)));
                            globals.players[0].ship.aiBehaviour.setMoveToTarget(globals.players[0].ship.Position);
                            globals.players[0].ship.setPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(900, 0, 1350)), globals.players[0].ship.rotation);
                            setCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)));
                            // The 4000 timer is a minimum wait before case 1 starts testing the
                            // ships' speeds.
                            timer = 4000;
                            curStep++;
                            break;
                        }
                    case 1:
                        {
                            moveCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)), 4f, 10f);
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(200, 100, 300)), 0.5f, 10f);
                            // Talking starts only when the timer has run out and both ships move
                            // slower than 1; at that point the player's ship gets a fresh AI
                            // behaviour.
                            if (timer <= 0)
                                if ((stan.CurVel < 1) && (globals.players[0].ship.CurVel < 1))
                                {
                                    stan.aiBehaviour.setWait();
                                    globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                                    stan.setMessage("mission01_scene01_step01", 4000);
                                    curStep++;
                                }
                            break;
                        }
                    // Cases 2 to 5 each wait until the current speaker's message time reaches zero
                    // before starting the next line, so the lines never overlap.
                    case 2:
                        {
                            moveCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)), 4f, 10f);
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(200, 100, 300)), 0.5f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                globals.players[0].ship.setMessage("mission01_scene01_step02", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 3:
                        {
                            moveCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)), 4f, 10f);
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(400, 100, -400)), 0.1f, 10f);
                            if (globals.players[0].ship.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene01_step03", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            moveCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)), 4f, 10f);
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(400, 100, -400)), 0.1f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene01_step04", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 5:
                        {

                            moveCameraTarget(stan.getDisplacedPosition(new Vector3(-50, 0, 0)), 4f, 10f);
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(400, 100, -400)), 0.1f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene01_step05", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 6:
                        {
                            // Besides waiting for Stan's last line, this case waits for
                            // moveCameraTarget to return true for the race start marker, so the
                            // fade only starts once the pan has arrived.
                            if ((stan.RemainingMessageTime <= 0) && moveCameraTarget(gotoRaceStart.position, 0.4f, 150f))
                            {
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 7:
                        {
                            // The cutscene is only stopped after the fade-out has finished; every
                            // scene below repeats this two-step ending.
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }
                    #endregion 
                    case 8:
                        {
                            // Both ships go back to their spawn markers, the player's throttle and
                            // speed are zeroed, and its yaw is turned 120 degrees before the
                            // rotation objective is activated.
                            stan.aiBehaviour.setWait();
                            globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                            stan.setPosition(map.GetMarkerByID("SpawnPoint_Stan").mTranslation, stan.rotation);
                            globals.players[0].ship.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, globals.players[0].ship.rotation);
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;

                            globals.players[0].ship.rotation.Y -= MathHelper.ToRadians(120f);
                            rotateShip.state = Objective.ObjectiveState._UNRESOLVED;
                            curStep++;
                            break;
                        }
                }
            }
            //The player finished the race?
            if (gotoRaceStart.state == Objective.ObjectiveState._CLOSED)
            {
                // The countdown runs only between reaching the race start and the finish being
                // resolved; the three excluded finish states cover a race that was won, lost or
                // already closed.
                if(gotoRaceFinish.state != Objective.ObjectiveState._CLOSED && gotoRaceFinish.state != Objective.ObjectiveState._SUCCESS && gotoRaceFinish.state != Objective.ObjectiveState._FAILURE)
                {
                    if (globals.counter.value > 0)
                    {
                        // The countdown subtracts real frame time in seconds; at a steady 60
                        // frames per second that is about 0.0167 per frame from 35. On the frame
                        // it crosses zero the value can dip slightly below zero, and the check
                        // below still counts that as expiry.
                        globals.counter.value -= (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        globals.counter.value = 0;
                    }
                    if (globals.counter.value <= 0)
                    {
                        // Expiry marks the finish as failed and resets curStep, so the retry scene
                        // below starts during this same update.
                        gotoRaceFinish.state = Objective.ObjectiveState._FAILURE;
                        globals.counter.isActive = false;
                        curStep = 0;
                    }
                }
            }
            //Handle the failure stuff
            if (gotoRaceFinish.state == Objective.ObjectiveState._FAILURE)
            {
                // Retry scene: Stan speaks at the spawn points, then the race objectives are put
                // back so the player can reach the start again.
                switch (curStep)
                {
                    #region --> SKIP CUTSCENE
                    // Skip clears Stan's message and jumps to case 3, which waits for the fade and
                    // stops the cutscene.
                    case -1:
                        {
                            globals.cutScene.FadeOut();
                            stan.setMessage("", 0);
                            curStep = 3;
                            break;
                        }
                    #endregion

                    //no velocity, walla
                    case 0:
                        {
                            globals.cutScene.start(true, true, false);
                            globals.cutScene.FadeOut();
                            // The player is halted before the fade, so the repositioning in case 1
                            // acts on a stationary ship.
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            curStep++;
                            break;
                        }
                    case 1:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                // Repositioning waits until the fade-out has finished, and both
                                // ships are placed with a zero rotation.
                                stan.setPosition(map.GetMarkerByID("SpawnPoint_Stan").mTranslation, Vector3.Zero);
                                stan.aiBehaviour.setWait();
                                globals.players[0].ship.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, Vector3.Zero);
                                setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(100, 60, 150)));
                                setCameraTarget(stan.Position);
                                timer = 2000;
                                stan.setMessage("mission01_scene08_step01", 5000);
                                curStep++;
                            }
                            break;
                        }

                    case 2:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;

                        }
                    #region --> RESTART RACE
                    case 3:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            // The race start returns to _UNRESOLVED, so reaching it again runs
                            // OnRaceStartReached, which reloads the counter and reopens checkpoint
                            // 1. The finish leaves _FAILURE here, so this block stops running.
                            gotoRaceStart.state = Objective.ObjectiveState._UNRESOLVED;
                            gotoRaceFinish.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP1.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP2.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP3.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP4.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP5.state = Objective.ObjectiveState._ADDED;
                            gotoRaceWP6.state = Objective.ObjectiveState._ADDED;
                            curStep++;
                            break;
                        }
                    #endregion
                }
            }

            // Post-race scene. Case 7 both creates targetShip1 and closes the finish, so this gate
            // stays false from then on.
            if (gotoRaceFinish.state == Objective.ObjectiveState._SUCCESS && targetShip1 == null)
            {
                switch (curStep)
                {
                    #region --> SKIP CUTSCENE
                    // Skip clears Stan's message and jumps to case 6, which waits for the fade
                    // before stopping the cutscene.
                    case -1:
                        {
                            globals.cutScene.FadeOut();
                            stan.setMessage("", 0);
                            curStep = 6;
                            break;
                        }
                    #endregion

                    //Start the cutscene
                    case 0:
                        {
                            globals.cutScene.start(false, true, true);
                            //Spawn the mines
                            targets.Add(globals.shipFactory.CreateSpaceship(ShipType.Mine, map.GetMarkerByID("Target1").mTranslation, 2));
                            targets.Add(globals.shipFactory.CreateSpaceship(ShipType.Mine, map.GetMarkerByID("Target2").mTranslation, 2));
                            targets.Add(globals.shipFactory.CreateSpaceship(ShipType.Mine, map.GetMarkerByID("Target3").mTranslation, 2));
                            //Move ships to end position
                            stan.setPosition(map.GetMarkerByID("Stan_WP1").mTranslation, stan.rotation);
                            // Position is assigned before setMoveToTarget, so the AI target
                            // becomes the finish marker. setPosition then moves the ship 1400 away
                            // along the displaced offset, leaving that AI target in place.
                            globals.players[0].ship.Position = map.GetMarkerByID("Race_Finish").mTranslation;
                            globals.players[0].ship.aiBehaviour.setMoveToTarget(globals.players[0].ship.Position);
                            globals.players[0].ship.setPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(0, 0, 1400)), globals.players[0].ship.rotation);
                            //Move camera
                            setCameraPosition(map.GetMarkerByID("Camera_CS2_Pos").mTranslation);
                            setCameraTarget(globals.players[0].ship.Position);
                            timer = 3000;
                            curStep++;
                            break;
                        }
                    //Move camera towards the target
                    case 1:
                        {
                            moveCameraTarget(globals.players[0].ship.Position, 4f, 10f);
                            if (timer <= 0)
                            {
                                globals.players[0].ship.Throttle = 0f;
                                globals.players[0].ship.CurVel = 0f;
                                globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                                // Stan's formatted line receives my_race_time_taken, which
                                // OnRaceFinishReached computed.
                                stan.setFormatedMessage("mission01_scene02_step01", my_race_time_taken, 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 2:
                        {
                            moveCameraTarget(map.GetMarkerByID("Camera_CS2_Target").mTranslation, 1f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene02_step02", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 3:
                        {
                            moveCameraTarget(map.GetMarkerByID("Camera_CS2_Target").mTranslation, 1f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene02_step03", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            moveCameraTarget(map.GetMarkerByID("Target2").mTranslation, 1f, 10f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene02_step04", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 5:
                        {
                            moveCameraTarget(map.GetMarkerByID("Target2").mTranslation, 1f, 10f);
                            // Along with the pan to the second mine marker, the field of view is
                            // narrowed toward 15 while Stan's last line plays.
                            moveCameraFOV(15f, 4f);
                            if (stan.RemainingMessageTime <= 0)
                            {
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 6:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }

                    #region --> SKIP RUN UP TO DESTROY ENEMIES
                    // Hands control back with the ship stopped, opens the first targeting task
                    // over all mines, and sets the player's current target to Stan, who is not in
                    // targets.
                    case 7:
                        {
                            //Assign the new objectives
                            globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            targetShip1 = new Objective_TargetShip(Functions.getString("mission01_objective13"), true, targets);
                            targetShip1.state = Objective.ObjectiveState._UNRESOLVED;
                            targetShip1.Success += new Objective.ObjectiveSuccessListener(OnShip1Targeted);
                            objectives.Add(targetShip1);
                            globals.players[0].ship.curTarget = stan;
                            //Set the _CLOSED state on the finish objective in order to indicate the next half of the campaign
                            gotoRaceFinish.state = Objective.ObjectiveState._CLOSED;
                            foreach (SpaceShip ship in targets)
                            {
                                // All mines start invincible. Each targeting handler makes only
                                // the currently selected mine vulnerable.
                                ship.isInvincible = true;
                            }
                            curStep++;
                            break;
                        }
                    #endregion
                }
            }

            //Final half
            if ((destroyMine3 != null) && (destroyMine3.state == Objective.ObjectiveState._SUCCESS))
            {
                // Scene before the chase: it runs after the last mine is destroyed and ends in
                // case 6, which closes destroyMine3 and so turns this gate off.
                switch (curStep)
                {
                    #region --> SKIP INTRO
                    // Skip clears Stan's message and jumps to case 5, which waits for the fade and
                    // stops the cutscene.
                    case -1:
                        {
                            globals.cutScene.FadeOut();
                            stan.setMessage("", 0);
                            curStep = 5;
                            break;
                        }
                    #endregion

                    case 0:
                        {
                            globals.cutScene.start(false, true, true);
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            //Move both ships
                            stan.setPosition(map.GetMarkerByID("Stan_WP1").mTranslation, stan.rotation);
                            globals.players[0].ship.Position = map.GetMarkerByID("Race_Finish").mTranslation;
                            //Camera position
                            setCameraPosition(map.GetMarkerByID("Camera_CS2_Pos").mTranslation);
                            setCameraTarget(map.GetMarkerByID("Camera_CS2_Target").mTranslation);
                            timer = 2000;
                            curStep++;
                            break;
                        }
                    case 1:
                        {
                            if (timer <= 0)
                            {
                                stan.setMessage("mission01_scene03_step01", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 2:
                        {

                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene03_step02", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 3:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene03_step03", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                //Transition to next campaign part
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 5:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }
                    case 6:
                        {
                            // Stan switches to faction 2 and flees the player. damageStan is added
                            // and activated, and its handler, OnStanDamaged, returns him to
                            // faction 1.
                            destroyMine3.state = Objective.ObjectiveState._CLOSED;
                            //Stan flees the player!
                            globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            stan.faction = 2;
                            stan.aiBehaviour.setFlee(globals.players[0].ship);
                            //This should work without any further actions
                            objectives.Add(damageStan);
                            damageStan.state = Objective.ObjectiveState._UNRESOLVED;
                            curStep++;
                            break;
                        }
                }
            }

            //Handle part 3: the ambush
            if (damageStan.state == Objective.ObjectiveState._CLOSED && defendAmbush.state != Objective.ObjectiveState._CLOSED)
            {
                // Ambush scene: it runs from Stan being damaged until the first wave is beaten,
                // because OnAmbushDefended closes defendAmbush.
                switch (curStep)
                {


                    #region --> SKIP INTRO
                    // The outlaws are set up across cases 7 to 9, so the skip does all of that at
                    // once: it activates them, places them at their waypoints, adds the objective
                    // and orders the attack. It then jumps to case 10, which stops the cutscene
                    // after the fade.
                    case -1:
                        {
                            //Reset the ambush ships
                            globals.cutScene.FadeOut();
                            stan.setMessage("", 0);
                            ambushOutlawLeader.setMessage("", 0);
                            ambushOutlaw1.isActive = true;
                            ambushOutlaw2.isActive = true;
                            ambushOutlawLeader.isActive = true;
                            ambushOutlaw1.setPosition(map.GetMarkerByID("Ambush_WP1").mTranslation, ambushOutlaw1.rotation);
                            ambushOutlaw2.setPosition(map.GetMarkerByID("Ambush_WP2").mTranslation, ambushOutlaw2.rotation);
                            ambushOutlawLeader.setPosition(map.GetMarkerByID("Ambush_WPLeader").mTranslation, ambushOutlawLeader.rotation);
                            objectives.Add(defendAmbush);
                            defendAmbush.state = Objective.ObjectiveState._UNRESOLVED;
                            ambushOutlaw1.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                            ambushOutlaw2.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                            ambushOutlawLeader.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                            curStep = 10;
                            break;
                        }
                    #endregion
                    //Spawn the ambush ships
                    case 0:
                        {
                            //Start camera movement
                            globals.cutScene.start(false, true, false);
                            stan.aiBehaviour.setWait();
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            globals.cutScene.FadeOut();
                            curStep++;
                            break;
                        }
                    case 1:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                //Set cutscene position
                                stan.setPosition(map.GetMarkerByID("Stan_WP1").mTranslation, Vector3.Zero);
                                // Roll and pitch are zeroed on both ships before placement; the
                                // player's yaw is kept.
                                globals.players[0].ship.rotation.Z = 0f; //reset rotation
                                globals.players[0].ship.rotation.X = 0f;
                                stan.rotation.Z = 0f;
                                stan.rotation.X = 0f;
                                globals.players[0].ship.setPosition(map.GetMarkerByID("Race_Finish").mTranslation, globals.players[0].ship.rotation);
                                setCameraPosition(map.GetMarkerByID("Camera_CS2_Pos").mTranslation);
                                setCameraTarget(map.GetMarkerByID("Camera_CS2_Target").mTranslation);
                                stan.setMessage("mission01_scene04_step01", 6000);
                                curStep++;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene04_step02", 4500);
                                curStep++;
                            }
                            break;
                        }
                    case 3:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                stan.setMessage("mission01_scene04_step03", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (stan.RemainingMessageTime <= 0)
                            {
                                //Set player target
                                globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("WayPoint1").mTranslation);
                                // The freeze flag is cleared once the player's AI has its
                                // destination, and case 5 then follows the ship with the camera.
                                globals.cutScene.freeze = false;
                                curStep++;
                            }
                            break;
                        }
                    case 5:
                        {
                            //Set the camera target
                            setCameraTarget(globals.players[0].ship.Position);
                            //Fade if the player rushes to ahead
                            if (Vector3.Distance(globals.players[0].ship.Position, map.GetMarkerByID("Race_Finish").mTranslation) > 1500f)
                            {
                                // The fade starts once the player is more than 1500 from the
                                // finish marker.
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 6:
                        {
                            //Set the camera target
                            setCameraTarget(globals.players[0].ship.Position);
                            if (!globals.cutScene.isFadingOut)
                            {
                                // After the fade the player is placed at WayPoint1 and sent on to
                                // the ambush marker, and the camera is set up behind the ship.
                                globals.players[0].ship.Position = map.GetMarkerByID("WayPoint1").mTranslation;
                                //Send the player
                                globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Ambush").mTranslation);
                                setCameraPosition(globals.players[0].ship.getDisplacedPosition(new Vector3(130, 100, 350)));
                                setCameraTarget(globals.players[0].ship.Position);
                                curStep++;
                            }
                            break;
                        }
                    case 7:
                        {
                            //Move camera
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(130, 100, 350)), 10f, 1f);
                            //Set the camera target
                            moveCameraTarget(globals.players[0].ship.Position, 10f, 1f);
                            // Within 300 of the ambush marker the player is stopped with a fresh
                            // AI behaviour, and the inactive outlaws are switched on and sent to
                            // their waypoints.
                            if (Vector3.Distance(globals.players[0].ship.Position, map.GetMarkerByID("Ambush").mTranslation) < 300f)
                            {
                                globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                                globals.players[0].ship.Throttle = 0f;

                                //Get outlaws in position
                                ambushOutlaw1.isActive = true;
                                ambushOutlaw2.isActive = true;
                                ambushOutlawLeader.isActive = true;
                                ambushOutlaw1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Ambush_WP1").mTranslation);
                                ambushOutlaw2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Ambush_WP2").mTranslation);
                                ambushOutlawLeader.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Ambush_WPLeader").mTranslation);
                                curStep++;
                            }
                            break;
                        }
                    case 8:
                        {
                            //Move camera
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(130, 100, 350)), 10f, 1f);
                            //Set the camera target
                            moveCameraTarget(globals.players[0].ship.Position, 10f, 1f);
                            // Only the leader's distance is tested; both scouts are turned toward
                            // the player at the same moment, wherever they are.
                            if (Vector3.Distance(ambushOutlawLeader.Position, map.GetMarkerByID("Ambush_WPLeader").mTranslation) < 300f)
                            {
                                //Turn to the player
                                ambushOutlaw1.aiBehaviour.rotateToTarget(ambushOutlaw1, globals.players[0].ship.Position);
                                ambushOutlaw2.aiBehaviour.rotateToTarget(ambushOutlaw2, globals.players[0].ship.Position);
                                ambushOutlawLeader.aiBehaviour.rotateToTarget(ambushOutlawLeader, globals.players[0].ship.Position);
                                ambushOutlawLeader.setMessage("mission01_scene05_step01", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 9:
                        {
                            //Move camera
                            moveCamera(globals.players[0].ship.getDisplacedPosition(new Vector3(130, 100, 350)), 10f, 1f);
                            //Set the camera target
                            moveCameraTarget(globals.players[0].ship.Position, 10f, 1f);
                            // The battle starts when the leader's line ends: defendAmbush joins
                            // the list and all three outlaws are ordered to attack the player with
                            // primary weapons.
                            if (ambushOutlawLeader.RemainingMessageTime <= 0)
                            {
                                //Battle!
                                objectives.Add(defendAmbush);
                                defendAmbush.state = Objective.ObjectiveState._UNRESOLVED;
                                ambushOutlaw1.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                                ambushOutlaw2.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                                ambushOutlawLeader.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 10:
                        {
                            //Stop the camera
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }
                    case 11:
                        {
                            //free the player
                            globals.players[0].ship.aiBehaviour = new AIBehaviour(globals.players[0].ship, 0);
                            // Control returns to the player at the ambush marker and Stan is
                            // removed. The final curStep++ leaves this switch with no matching
                            // case until defendAmbush closes.
                            globals.players[0].ship.Position = map.GetMarkerByID("Ambush").mTranslation;
                            //Remove stan
                            stan.remove();
                            curStep++;
                            break;
                        }
                }
            }

            // OnAmbushDefended leaves defendAmbush2 _UNRESOLVED with timer at 25000 and curStep at
            // 0. Once the timer reaches zero the rescue ships spawn, and curStep 1 keeps this from
            // repeating. If the wave falls before then, the closing scene spawns them instead.
            if(defendAmbush2.state == Objective.ObjectiveState._UNRESOLVED && timer <= 0 && curStep == 0)
            {
                spawnRescueShips();
                globals.players[0].ship.setMessage("mission01_scene06_step01", 8000);
                globals.remainingRadioCooldown = 6000;
                curStep = 1;
            }

            // Closing scene, run while the second wave is beaten and the player is alive; the
            // player is made invincible on each of those frames.
            if ((defendAmbush2.state == Objective.ObjectiveState._SUCCESS) && globals.players[0].ship.isAlive)
            {
                globals.players[0].ship.isInvincible = true;
                switch (curStep)
                {
                    case -1:
                        {
                            //Skip the intro
                            globals.cutScene.FadeOut();
                            // Skip clears the first rescue ship's message and jumps to case 14,
                            // which waits for the fade and stops the cutscene.
                            rescuingMilitary[0].setMessage("", 0);
                            curStep = 14;
                            break;
                        }
                    case 0:
                        {
                            //Start the cutscene and stop the player's ship
                            globals.cutScene.start(false, true, true);
                            globals.players[0].ship.Throttle = 0f;
                            globals.players[0].ship.CurVel = 0f;
                            globals.players[0].ship.rotation.Z = 0f; //reset rotation

                            //Set both ships
                            if (rescuingMilitary == null)
                                spawnRescueShips();
                            // Only the first rescue ship takes part in the scene. It is placed at
                            // its start marker with the yaw returned by GameObject.TurnToFace for
                            // the military end marker and the player's position, starting from its
                            // current yaw, with 100 as the last argument.
                            globals.players[0].ship.setPosition(map.GetMarkerByID("CS3_PlayerStart").mTranslation, globals.players[0].ship.rotation);
                            rescuingMilitary[0].setPosition(map.GetMarkerByID("CS3_MilitaryStart").mTranslation, new Vector3(0, GameObject.TurnToFace(map.GetMarkerByID("CS3_MilitaryEnd").mTranslation, globals.players[0].ship.Position, rescuingMilitary[0].rotation.Y, 100), 0));
                            //Send the ships to their new positions
                            globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS3_PlayerEnd").mTranslation);
                            rescuingMilitary[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS3_MilitaryEnd").mTranslation);
                            //Set the camera positions
                            setCameraPosition(map.GetMarkerByID("Camera_CS3_Pos").mTranslation);
                            setCameraTarget(map.GetMarkerByID("Camera_CS3_Target").mTranslation);

                            //Set the base ship position
                            base_ship.isActive = true;
                            recruiter.isActive = true;

                            timer = 4000;
                            curStep++;
                            break;
                        }
                    case 1:
                        {
                            if (timer <= 0)
                            {
                                rescuingMilitary[0].setMessage("mission01_scene09_step01", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (rescuingMilitary[0].RemainingMessageTime <= 0)
                            {
                                globals.players[0].ship.setMessage("mission01_scene09_step02", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 3:
                        {
                            if (globals.players[0].ship.RemainingMessageTime <= 0)
                            {
                                rescuingMilitary[0].setMessage("mission01_scene09_step03", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (rescuingMilitary[0].RemainingMessageTime <= 0)
                            {
                                globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Base").mTranslation);
                                curStep++;
                            }
                            break;
                        }
                    case 5:
                        {
                            moveCameraTarget(globals.players[0].ship.Position, 4f, 10f);
                            // The fade starts when the player is more than 1500 from the first
                            // rescue ship or within 1200 of the base marker, whichever happens
                            // first.
                            if ((Vector3.Distance(globals.players[0].ship.Position, rescuingMilitary[0].Position) > 1500) || (Vector3.Distance(globals.players[0].ship.Position, map.GetMarkerByID("Base").mTranslation) < 1200))
                            {
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 6:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.players[0].ship.setPosition(map.GetMarkerByID("CS4_PlayerStart").mTranslation, globals.players[0].ship.rotation);
                                globals.players[0].ship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Base").mTranslation);
                                setCameraPosition(map.GetMarkerByID("Camera_CS4_Pos").mTranslation);
                                base_ship.isActive = true;
                                setCameraTarget(map.GetMarkerByID("Camera_CS4_Target").mTranslation);
                                timer = 3000;
                                curStep++;
                            }
                            break;
                        }
                    case 7:
                        {
                            if (timer <= 0)
                            {
                                // The recruiter is switched on and flies to its end marker while
                                // the player's line plays.
                                recruiter.isActive = true;
                                recruiter.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS4_RecruiterEnd").mTranslation);
                                globals.players[0].ship.setMessage("mission01_scene09_step04", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 8:
                        {
                            if (globals.players[0].ship.RemainingMessageTime <= 0)
                            {
                                recruiter.setMessage("mission01_scene09_step05", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 9:
                        {
                            if (recruiter.RemainingMessageTime <= 0)
                            {
                                recruiter.setMessage("mission01_scene09_step06", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 10:
                        {
                            if (recruiter.RemainingMessageTime <= 0)
                            {
                                recruiter.setMessage("mission01_scene09_step07", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 11:
                        {
                            if (recruiter.RemainingMessageTime <= 0)
                            {
                                globals.players[0].ship.setMessage("mission01_scene09_step08", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 12:
                        {
                            if (globals.players[0].ship.RemainingMessageTime <= 0)
                            {
                                recruiter.setMessage("mission01_scene09_step09", 4000);
                                curStep++;
                            }
                            break;
                        }
                    case 13:
                        {
                            if (recruiter.RemainingMessageTime <= 0)
                            {
                                globals.cutScene.FadeOut();
                                curStep++;
                            }
                            break;
                        }
                    case 14:
                        {
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                curStep++;
                            }
                            break;
                        }
                    case 15:
                        {
                            //Set the _CLOSED state on the ambush completion objective
                            defendAmbush2.state = Objective.ObjectiveState._CLOSED;
                            // Closing defendAmbush2 ends this block. Together with the cutscene
                            // that case 14 stopped, it lets the success check below fire.
                            curStep++;
                            break;
                        }

                }
            }

            //Let the player know that the mission won was completed successfully
            if ((defendAmbush2.state == Objective.ObjectiveState._CLOSED) && (globals.cutScene.state == CutScene.CutSceneState.stopped))
            {
                // Success is reported when the second wave's objective is closed and no cutscene
                // is running.
                setMissionSuccess();
            }

            base.update();

        }

        #region Ships
        /// <summary>
        /// Creates the first wave: two faction 2 OutlawScouts with two guns and AI skill 0.2, and
        /// an OutlawInterceptor leader with four guns, a shield generator and AI skill 0.4. Each is
        /// placed from the map ship entry with the same ID, for both position and rotation, and
        /// stays inactive until the ambush scene switches it on.
        /// </summary>
        public void spawnAmbushShips()
        {
            //Spawn the ships
            ambushOutlaws = new List<SpaceShip>();
            ambushOutlaw1 = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, map.GetShipByID("AmbushShip1").mTranslation, map.GetShipByID("AmbushShip1").mRotation, 2);
            ambushOutlaw1.mountWeapon(0, new FastGun(ambushOutlaw1.weapons[0], 2, 0.2f, new AP()));
            ambushOutlaw1.mountWeapon(1, new FastGun(ambushOutlaw1.weapons[1], 2, 0.2f, new AP()));
            ambushOutlaw1.aiBehaviour.aiSkill = 0.2f;
            ambushOutlaw1.isActive = false;
            ambushOutlaw1.RotationSpeed = 1.6f;
            ambushOutlaw1.MaxVel = 8f;
            ambushOutlaw1.hullArmor = 10f;
            ambushOutlaw1.CreateEngine();
            ambushOutlaw1.prepareShip();
            ambushOutlaws.Add(ambushOutlaw1);
            ambushOutlaw2 = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, map.GetShipByID("AmbushShip2").mTranslation, map.GetShipByID("AmbushShip2").mRotation, 2);
            ambushOutlaw2.mountWeapon(0, new FastGun(ambushOutlaw2.weapons[0], 2, 0.2f, new AP()));
            ambushOutlaw2.mountWeapon(1, new FastGun(ambushOutlaw2.weapons[1], 2, 0.2f, new AP()));
            ambushOutlaw2.aiBehaviour.aiSkill = 0.2f;
            ambushOutlaw2.isActive = false;
            ambushOutlaw2.RotationSpeed = 1.6f;
            ambushOutlaw2.MaxVel = 8f;
            ambushOutlaw2.hullArmor = 10f;
            ambushOutlaw2.CreateEngine();
            ambushOutlaw2.prepareShip();
            ambushOutlaws.Add(ambushOutlaw2);
            ambushOutlawLeader = globals.shipFactory.CreateSpaceship(ShipType.OutlawInterceptor, map.GetShipByID("AmbushShip_Leader").mTranslation, map.GetShipByID("AmbushShip_Leader").mRotation, 2);
            ambushOutlawLeader.mountWeapon(0, new FastGun(ambushOutlawLeader.weapons[0], 2, 0.05f, new AP()));
            ambushOutlawLeader.mountWeapon(1, new FastGun(ambushOutlawLeader.weapons[1], 2, 0.05f, new AP()));
            ambushOutlawLeader.mountWeapon(2, new FastGun(ambushOutlawLeader.weapons[2], 2, 0.05f, new AP()));
            ambushOutlawLeader.mountWeapon(3, new FastGun(ambushOutlawLeader.weapons[3], 2, 0.05f, new AP()));
            ambushOutlawLeader.systems[0].mountSystem(new ShieldGenerator(ambushOutlawLeader, 0.075f));
            ambushOutlawLeader.aiBehaviour.aiSkill = 0.4f;
            ambushOutlawLeader.isActive = false;
            ambushOutlawLeader.RotationSpeed = 1.6f;
            ambushOutlawLeader.MaxVel = 8f;
            ambushOutlawLeader.hullArmor = 10f;
            ambushOutlawLeader.CreateEngine();
            ambushOutlawLeader.prepareShip();
            ambushOutlawLeader.pilotName = Functions.getString("mission01_outlaw_squadleader");
            ambushOutlaws.Add(ambushOutlawLeader);
        }

        /// <summary>
        /// Builds one OutlawScout for each map ship entry with ID AmbushWave2, so the map sets the
        /// wave size. Each ship already has the player as its destroy target but stays inactive
        /// until OnAmbushDefended, which repeats that order.
        /// </summary>
        public void spawnAmbushShips_Wave2()
        {
            List<MapSerializing.Data.Ship> outlaws = map.GetShipsByID("AmbushWave2");
            ambushOutlaws2 = new List<SpaceShip>();
            foreach (MapSerializing.Data.Ship outlaw in outlaws)
            {
                SpaceShip currentOutlawShip = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, outlaw.mTranslation, outlaw.mRotation, 2);
                ambushOutlaws2.Add(currentOutlawShip);
                // Index Count - 1 is the ship just added, the same object as currentOutlawShip.
                ambushOutlaws2[ambushOutlaws2.Count - 1].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                ambushOutlaws2[ambushOutlaws2.Count - 1].showTargetRect = true;
                ambushOutlaws2[ambushOutlaws2.Count - 1].mountWeapon(0, new FastGun(ambushOutlaws2[ambushOutlaws2.Count - 1].weapons[0], 2, 0.025f, new AP()));
                ambushOutlaws2[ambushOutlaws2.Count - 1].mountWeapon(1, new FastGun(ambushOutlaws2[ambushOutlaws2.Count - 1].weapons[1], 2, 0.025f, new AP()));
                ambushOutlaws2[ambushOutlaws2.Count - 1].systems[0].mountSystem(new ShieldGenerator(currentOutlawShip, 0.25f));
                ambushOutlaws2[ambushOutlaws2.Count - 1].RotationSpeed = 1.6f;
                ambushOutlaws2[ambushOutlaws2.Count - 1].MaxVel = 8f;
                ambushOutlaws2[ambushOutlaws2.Count - 1].hullArmor = 10f;
                ambushOutlaws2[ambushOutlaws2.Count - 1].CreateEngine();
                ambushOutlaws2[ambushOutlaws2.Count - 1].prepareShip();
                ambushOutlaws2[ambushOutlaws2.Count - 1].isActive = false;
                ambushOutlaws2[ambushOutlaws2.Count - 1].aiBehaviour.aiSkill = 0.2f;
            }

        }


        /// <summary>
        /// Creates one faction 1 MilitaryBomber for each map entry with ID RescueShip, and each is
        /// ordered to destroy the whole second-wave list. Ship i &gt; 0 also gets
        /// setPrimaryTarget(i), so with three entries the second and third receive 1 and 2, while
        /// the first gets no such call. All of them share the same localized pilot name.
        /// </summary>
        public void spawnRescueShips()
        {
            List<MapSerializing.Data.Ship> rescueShips = map.GetShipsByID("RescueShip");
            rescuingMilitary = new List<SpaceShip>();
            for( int i = 0; i < rescueShips.Count; ++i)
            {
                SpaceShip militaryShip = globals.shipFactory.CreateSpaceship(ShipType.MilitaryBomber, rescueShips[i].mTranslation, rescueShips[i].mRotation, 1);
                
                rescuingMilitary.Add(militaryShip);

                rescuingMilitary[rescuingMilitary.Count - 1].aiBehaviour.setDestroyTarget(ambushOutlaws2, WeaponTypes.Primary);
                if (i > 0)
                    rescuingMilitary[rescuingMilitary.Count - 1].aiBehaviour.setPrimaryTarget(i);

                rescuingMilitary[rescuingMilitary.Count - 1].aiBehaviour.aiSkill = 1f;
                rescuingMilitary[rescuingMilitary.Count - 1].showTargetRect = true;
                rescuingMilitary[rescuingMilitary.Count - 1].mountWeapon(0, new FastGun(rescuingMilitary[rescuingMilitary.Count - 1].weapons[0], 2, 0.5f, new AP()));
                rescuingMilitary[rescuingMilitary.Count - 1].mountWeapon(1, new FastGun(rescuingMilitary[rescuingMilitary.Count - 1].weapons[1], 2, 0.5f, new AP()));
                rescuingMilitary[rescuingMilitary.Count - 1].mountWeapon(2, new FastGun(rescuingMilitary[rescuingMilitary.Count - 1].weapons[0], 2, 0.5f, new AP()));
                rescuingMilitary[rescuingMilitary.Count - 1].mountWeapon(3, new FastGun(rescuingMilitary[rescuingMilitary.Count - 1].weapons[1], 2, 0.5f, new AP()));
                rescuingMilitary[rescuingMilitary.Count - 1].hullArmor = 20f;
                rescuingMilitary[rescuingMilitary.Count - 1].pilotName = Functions.getString("mission01_military_squadleader");
                rescuingMilitary[rescuingMilitary.Count - 1].systems[0].mountSystem(new ShieldGenerator(rescuingMilitary[rescuingMilitary.Count - 1], 0.5f));
                rescuingMilitary[rescuingMilitary.Count - 1].prepareShip();
            }
        }
        #endregion

        #region Objectives

        #region 1st half
        //1st half
        public void OnShipRotated(object sender, EventArgs args)
        {
            // The tutorial handlers share one pattern: close their own objective, reset curStep,
            // clear infoScreenViewed so the next info screen can be tested, then activate and add
            // the next objective.
            rotateShip.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            accelerateShip.state = Objective.ObjectiveState._UNRESOLVED;
            accelerateShip.Success += new Objective.ObjectiveSuccessListener(OnShipAccelerated);
            objectives.Add(accelerateShip);
        }

        public void OnShipAccelerated(object sender, EventArgs args)
        {
            accelerateShip.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            deAccelerateShip.state = Objective.ObjectiveState._UNRESOLVED;
            deAccelerateShip.Success += new Objective.ObjectiveSuccessListener(OnShipDeAccelerated);
            objectives.Add(deAccelerateShip);
        }

        public void OnShipDeAccelerated(object sender, EventArgs args)
        {
            deAccelerateShip.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            // The throttle is zeroed after deceleration, so the afterburner step starts with it at
            // zero.
            globals.players[0].ship.Throttle = 0f;
            useAfterburner.state = Objective.ObjectiveState._UNRESOLVED;
            useAfterburner.Success += new Objective.ObjectiveSuccessListener(OnAfterburnerUsed);
            objectives.Add(useAfterburner);
        }

        public void OnAfterburnerUsed(object sender, EventArgs args)
        {
            useAfterburner.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            useSideThrusters.state = Objective.ObjectiveState._UNRESOLVED;
            useSideThrusters.Success += new Objective.ObjectiveSuccessListener(OnSideThrustersUsed);
            objectives.Add(useSideThrusters);
        }

        public void OnSideThrustersUsed(object sender, EventArgs args)
        {
            useSideThrusters.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            // After the last tutorial key the race start becomes the active objective, and its
            // handler begins the timed race.
            gotoRaceStart.state = Objective.ObjectiveState._UNRESOLVED;
            gotoRaceStart.Success += new Objective.ObjectiveSuccessListener(OnRaceStartReached);
            objectives.Add(gotoRaceStart);
        }
        #endregion

        #region Race
        /// <summary>
        /// Starts the race: the counter is reset to the full limit and shown, checkpoint 1 is
        /// opened and Stan is sent to his first waypoint. A retry comes through here again and
        /// reloads the full time.
        /// </summary>
        public void OnRaceStartReached(object sender, EventArgs args)
        {
            gotoRaceStart.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP1);
            gotoRaceWP1.state = Objective.ObjectiveState._UNRESOLVED;
            globals.counter.value = the_race_time_to_beat; //35
            globals.counter.isActive = true;
            stan.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Stan_WP1").mTranslation);
        }

        /// <summary>
        /// Each checkpoint handler closes its own checkpoint and opens only the next one; the sixth
        /// opens the finish.
        /// </summary>
        public void OnRaceWP1Reached(object sender, EventArgs args)
        {
            gotoRaceWP1.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP2);
            gotoRaceWP2.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceWP2Reached(object sender, EventArgs args)
        {
            gotoRaceWP2.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP3);
            gotoRaceWP3.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceWP3Reached(object sender, EventArgs args)
        {
            gotoRaceWP3.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP4);
            gotoRaceWP4.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceWP4Reached(object sender, EventArgs args)
        {
            gotoRaceWP4.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP5);
            gotoRaceWP5.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceWP5Reached(object sender, EventArgs args)
        {
            gotoRaceWP5.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceWP6);
            gotoRaceWP6.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceWP6Reached(object sender, EventArgs args)
        {
            gotoRaceWP6.state = Objective.ObjectiveState._CLOSED;
            objectives.Add(gotoRaceFinish);
            gotoRaceFinish.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRaceFinishReached(object sender, EventArgs args)
        {
            // Elapsed time is the limit minus what remains. With 35 and 16.2 left, 18.8 seconds
            // were taken, which earns the fast-race award because it is at most 19; with 15 left
            // it is 20 and no award.
            my_race_time_taken = the_race_time_to_beat - globals.counter.value;
            if( my_race_time_taken <= 19f) // 19 seconds
            {
                globals.award_manager.AchieveAward("mission01fastrace");
            }
            gotoRaceFinish.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            globals.counter.isActive = false;
        }
        #endregion

        #region 2nd half
        /// <summary>
        /// The mine the player has selected becomes the subject of the first destroy objective and
        /// is the only one made vulnerable; the objective gets an empty image list.
        /// </summary>
        public void OnShip1Targeted(object sender, EventArgs args)
        {
            targetShip1.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            infoScreenViewed = false;
            //Mark Enemeies as attackable now
            globals.players[0].ship.curTarget.isInvincible = false;
            destroyMine1 = new Objective_Destroy(Functions.getString("mission01_objective04"), true, globals.players[0].ship.curTarget);
            destroyMine1.state = Objective.ObjectiveState._UNRESOLVED;
            destroyMine1.Success += new Objective.ObjectiveSuccessListener(OnMine1Destroyed);
            List<Texture2D> images = new List<Texture2D>();
            destroyMine1.images = images;
            objectives.Add(destroyMine1);

        }

        /// <summary>
        /// Mirrors OnShip1Targeted for the second mine; infoScreenViewed is left as it is.
        /// </summary>
        public void OnShip2Targeted(object sender, EventArgs args)
        {
            targetShip2.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            //Mark Enemeies as attackable now
            globals.players[0].ship.curTarget.isInvincible = false;
            destroyMine2 = new Objective_Destroy(Functions.getString("mission01_objective04"), true, globals.players[0].ship.curTarget);
            destroyMine2.state = Objective.ObjectiveState._UNRESOLVED;
            destroyMine2.Success += new Objective.ObjectiveSuccessListener(OnMine2Destroyed);
            List<Texture2D> images = new List<Texture2D>();
            destroyMine2.images = images;
            objectives.Add(destroyMine2);
        }

        public void OnShip3Targeted(object sender, EventArgs args)
        {
            targetShip3.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            //Mark Enemeies as attackable now
            globals.players[0].ship.curTarget.isInvincible = false;
            destroyMine3 = new Objective_Destroy(Functions.getString("mission01_objective04"), true, globals.players[0].ship.curTarget);
            destroyMine3.state = Objective.ObjectiveState._UNRESOLVED;
            destroyMine3.Success += new Objective.ObjectiveSuccessListener(OnMine3Destroyed);
            List<Texture2D> images = new List<Texture2D>();
            destroyMine3.images = images;
            objectives.Add(destroyMine3);
        }

        /// <summary>
        /// The player's target returns to Stan, who is not in targets. Slot 0 gets an unguided
        /// missile launcher and a missile reload, and the second targeting task opens with no
        /// success delay.
        /// </summary>
        public void OnMine1Destroyed(object sender, EventArgs args)
        {
            destroyMine1.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            infoScreenViewed = false;
            globals.players[0].ship.curTarget = stan;
            //Add guided missile
            globals.players[0].ship.weapons[0].mountWeapon(new MissileLauncher(globals.players[0].ship.weapons[0], 1, 1f));
            globals.players[0].ship.reloadMissiles();
            //Open second test obj
            targetShip2 = new Objective_TargetShip(Functions.getString("mission01_objective13"), true, targets);
            targetShip2.state = Objective.ObjectiveState._UNRESOLVED;
            targetShip2.Success += new Objective.ObjectiveSuccessListener(OnShip2Targeted);
            objectives.Add(targetShip2);
            targetShip2.successDelay = 0;
        }

        /// <summary>
        /// Same as the first mine handler, except that slot 0 now gets the guided launcher and the
        /// third targeting task is opened.
        /// </summary>
        public void OnMine2Destroyed(object sender, EventArgs args)
        {
            destroyMine2.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            infoScreenViewed = false;
            globals.players[0].ship.curTarget = stan;
            //Change missile into guided one
            globals.players[0].ship.weapons[0].mountWeapon(new MissileLauncherGuided(globals.players[0].ship.weapons[0], 1, 1f));
            globals.players[0].ship.reloadMissiles();
            //Open second test obj
            targetShip3 = new Objective_TargetShip(Functions.getString("mission01_objective13"), true, targets);
            targetShip3.state = Objective.ObjectiveState._UNRESOLVED;
            targetShip3.Success += new Objective.ObjectiveSuccessListener(OnShip3Targeted);
            objectives.Add(targetShip3);
            targetShip3.successDelay = 0;
        }

        /// <summary>
        /// Puts the fast gun back in slot 0 and reloads missiles. Setting _SUCCESS with curStep 0
        /// starts the scene before the chase in update.
        /// </summary>
        public void OnMine3Destroyed(object sender, EventArgs args)
        {
            globals.players[0].ship.mountWeapon(0, new FastGun(globals.players[0].ship.weapons[0], 2, 1f, new AP()));
            globals.players[0].ship.reloadMissiles();

            infoScreenViewed = false;
            destroyMine3.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Stan rejoins faction 1 and waits; closing damageStan with curStep 0 starts the ambush
        /// scene.
        /// </summary>
        public void OnStanDamaged(object sender, EventArgs args)
        {
            stan.faction = 1;
            stan.aiBehaviour.setWait();
            damageStan.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
        }
        #endregion

        #region Ambush
        /// <summary>
        /// First wave down: the player gets a message and the second wave is switched on and sent
        /// at the player. Timer 25000 delays the rescue trigger in update, and defendAmbush2 is
        /// opened.
        /// </summary>
        public void OnAmbushDefended(object sender, EventArgs args)
        {
            globals.players[0].ship.setMessage("mission01_scene07_step01", 8000);
            defendAmbush.state = Objective.ObjectiveState._CLOSED;
            foreach (SpaceShip ship in ambushOutlaws2)
            {
                //Set them active
                ship.isActive = true;
                ship.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            }
            timer = 25000;
            //Modify objectives
            curStep = 0;
            objectives.Add(defendAmbush2);
            defendAmbush2.state = Objective.ObjectiveState._UNRESOLVED;
        }

        /// <summary>
        /// _SUCCESS with curStep 0 starts the closing scene in update, which sets _CLOSED itself in
        /// its last case.
        /// </summary>
        public void OnAmbushDefended2(object sender, EventArgs args)
        {
            defendAmbush2.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }
        #endregion

        #endregion

        #region Custom Methods

        /// <summary>
        /// Only Dismiss matters. It turns off every later info screen for this mission and enables
        /// the shortcut blocks in update, while any other choice leaves screens on.
        /// </summary>
        private void InfoScreenResponse(InfoScreen.Choice c)
        {
            if (c == InfoScreen.Choice.Dismiss)
            {
                my_show_any_info_screen = false;
            }
        }

        /// <summary>
        /// Returns early without marking the screen shown, so while screens are disabled its
        /// precondition is still tested on every frame.
        /// </summary>
        private void ShowInfoScreen(ConditionalInfoScreen cis)
        {
            if (!my_show_any_info_screen) { return; }

            if (my_info_screen_action == null)
            {
                my_info_screen_action = InfoScreenResponse;
            }

            // The dismiss label is looked up in globals.strings, and the cached callback receives
            // the player's choice.
            globals.info_screen.ShowAcceptDismiss(cis.title, cis.text, globals.strings["infoscreen.dismiss"], my_info_screen_action);
        
            // Marking the screen shown here limits each screen to one appearance.
            cis.shown = true;
        }

        private void AddInfoScreen(string title, string text, Func<bool> precondition)
        {
            // Screens are appended in call order, which is also the order they are tested in.
            ConditionalInfoScreen c = new ConditionalInfoScreen() { title = title, text = text, precondition = precondition, shown = false };
            my_info_screens.Add(c);
        }

        /// <summary>
        /// Every screen not yet shown is tested on every frame. If two preconditions hold on the
        /// same frame, both are passed to ShowInfoScreen in list order.
        /// </summary>
        private void CheckForInfoScreens()
        {
            for (int i = 0; i < my_info_screens.Count; ++i)
            {
                if (!my_info_screens[i].shown)
                {
                    if (my_info_screens[i].precondition())
                    {
                        ShowInfoScreen(my_info_screens[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the nine tutorial screens. Each text is wrapped by Functions.formatString to the
        /// title-safe width with the HUD font; the returned pieces are joined back into one string,
        /// and Functions.stringFormation is applied before it is stored.
        /// </summary>
        private void InitInfoScreens()
        {
            List<string> txtFormat01 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_01_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat02 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_02_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat03 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_03_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat04 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_04_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat05 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_05_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat06 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_06_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat07 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_07_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat08 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_08_txt_pc"], globals.TitleSafe.Width);
            List<string> txtFormat09 = Functions.formatString(globals.Titillium36_hud, globals.strings["mission01_info_screen_09_txt_pc"], globals.TitleSafe.Width);

            string txt01 = "";
            string txt02 = "";
            string txt03 = "";
            string txt04 = "";
            string txt05 = "";
            string txt06 = "";
            string txt07 = "";
            string txt08 = "";
            string txt09 = "";

            // The join adds no separator, so the pieces come back together exactly as formatString
            // returned them.
            for (int i = 0; i < txtFormat01.Count; ++i)
            {
                txt01 += txtFormat01[i];
            }
            for (int i = 0; i < txtFormat02.Count; ++i)
            {
                txt02 += txtFormat02[i];
            }
            for (int i = 0; i < txtFormat03.Count; ++i)
            {
                txt03 += txtFormat03[i];
            }
            for (int i = 0; i < txtFormat04.Count; ++i)
            {
                txt04 += txtFormat04[i];
            }
            for (int i = 0; i < txtFormat05.Count; ++i)
            {
                txt05 += txtFormat05[i];
            }
            for (int i = 0; i < txtFormat06.Count; ++i)
            {
                txt06 += txtFormat06[i];
            }
            for (int i = 0; i < txtFormat07.Count; ++i)
            {
                txt07 += txtFormat07[i];
            }
            for (int i = 0; i < txtFormat08.Count; ++i)
            {
                txt08 += txtFormat08[i];
            }
            for (int i = 0; i < txtFormat09.Count; ++i)
            {
                txt09 += txtFormat09[i];
            }

            AddInfoScreen(globals.strings["mission01_info_screen_01"], Functions.stringFormation(txt01), delegate()
            {
                // The first screen waits for the rotation objective to be active and the intro
                // cutscene to be fully stopped.
                return rotateShip.state == Objective.ObjectiveState._UNRESOLVED && globals.cutScene.state == CutScene.CutSceneState.stopped;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_02"], Functions.stringFormation(txt02), delegate()
            {
                // Screens 2 to 5 follow the tutorial handlers: each fires on the frame after its
                // objective closes, while infoScreenViewed is still false from that handler.
                return rotateShip.state == Objective.ObjectiveState._CLOSED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_03"], Functions.stringFormation(txt03), delegate()
            {
                return deAccelerateShip.state == Objective.ObjectiveState._CLOSED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_04"], Functions.stringFormation(txt04), delegate()
            {
                return useAfterburner.state == Objective.ObjectiveState._CLOSED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_05"], Functions.stringFormation(txt05), delegate()
            {
                return useSideThrusters.state == Objective.ObjectiveState._CLOSED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_06"], Functions.stringFormation(txt06), delegate()
            {
                // Screen 6 shows once the first targeting task exists and the post-race cutscene
                // has stopped; it does not depend on infoScreenViewed.
                return targetShip1 != null && targetShip1.state == Objective.ObjectiveState._UNRESOLVED && globals.cutScene.state == CutScene.CutSceneState.stopped;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_07"], Functions.stringFormation(txt07), delegate()
            {
                // Screens 7 to 9 need their objective to be both created and active, plus the
                // one-frame window after a handler clears infoScreenViewed.
                return destroyMine1 != null && destroyMine1.state == Objective.ObjectiveState._UNRESOLVED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_08"], Functions.stringFormation(txt08), delegate()
            {
                return targetShip2 != null && targetShip2.state == Objective.ObjectiveState._UNRESOLVED && !infoScreenViewed;
            });

            AddInfoScreen(globals.strings["mission01_info_screen_09"], Functions.stringFormation(txt09), delegate()
            {
                return targetShip3 != null && targetShip3.state == Objective.ObjectiveState._UNRESOLVED && !infoScreenViewed;
            });
        }

        #endregion

        /// <summary>
        /// Checks the hit ratio for the accuracy award, then hands over to the base success
        /// handling.
        /// </summary>
        public override void setMissionSuccess()
        {
            // The hit count is cast to float so this is not integer division: 18 hits out of 20
            // shots gives 0.9.
            float precision = (((float)globals.players[0].StatisticsForCurrentMission.projectiles_hit) / (globals.players[0].StatisticsForCurrentMission.projectiles_fired));//Precision
            // The award is only considered if at least one shot was fired.
            if (globals.players[0].StatisticsForCurrentMission.projectiles_fired > 0)
            {
                // The ratio must be strictly above 0.85: 17 of 20 is exactly 0.85 and misses the
                // award, while 18 of 20 earns it.
                if (precision > 0.85)//If over 85 percent
                {
                    globals.award_manager.AchieveAward("mission0195precision");
                }
            }
            base.setMissionSuccess();
        }
    }
}
