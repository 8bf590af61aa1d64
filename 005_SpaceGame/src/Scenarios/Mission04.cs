/*
 * Runs the fourth mission as a per-frame state machine: load spawns the player ship, two big
 * transporters and their escort, begin sends the transporters along numbered WP markers, and
 * update drives each objective in turn. Objectives chain: once one reaches _SUCCESS a cutscene
 * plays, stepped by curStep, then it is closed and the next objective is created. The Success
 * handlers reset curStep to 0 so each new cutscene starts from its first step. load must run
 * before begin, and begin before update, because update indexes the ship lists and escort offsets
 * they fill.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using torravan.Awards;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using torravan.Storage;

namespace SpaceGame.Scenarios
{
    class Mission04 : Mission
    {
        /// <summary>
        /// Each objective stays null until its stage is reached, so update null-checks it before
        /// reading its state.
        /// </summary>
        private Objective_Destroy destroyEscort;
        private Objective_Destroy destroyBoss;
        private Objective_Destroy damageTransporters;
        private Objective_Survive protectBoardingCrew;

        private List<SpaceShip> bigTransporters;
        private List<SpaceShip> militaryEscort;
        private SpaceShip militaryBoss;
        private SpaceShip playerShip;
        private List<SpaceShip> boardingTransporters;

        /// <summary>
        /// Milliseconds left before a dead escort slot may be refilled; it is counted down in
        /// update and read by spawnMilitaryEscort.
        /// </summary>
        private int escortCoolDown;
        private List<Vector3> escortPositions;
        /// <summary>
        /// Guards the one-time spawn of the full escort wave at the start of the boarding-crew
        /// defence.
        /// </summary>
        private bool initialWaveSpawned;

        /// <summary>
        /// Ensures the message for the first disabled transporter is shown only once, whichever
        /// transporter is disabled first.
        /// </summary>
        private bool msg_firstTransporter_viewed;

        /// <summary>
        /// Index of the WP marker each big transporter is heading for; 0 tracks bigTransporters[0]
        /// and 1 tracks bigTransporters[1].
        /// </summary>
        private int curWP0 = 1, curWP1 = 1;

        public Mission04() : base(4)
        {
            description = Functions.getString("mission04_briefing");
            // The map marker is placed at 600 by 400 scaled by resizeFactor and rounded; for
            // example a factor of 1.5 gives (900, 600).
            mapPosition = new Vector2((int)Math.Round(600 * globals.resizeFactor), (int)Math.Round(400 * globals.resizeFactor));
            mapFile = "Content\\Maps\\mission04";
        }

        public override void load()
        {
            // Fields are cleared after base.load so a reloaded mission starts over without ships,
            // waypoints or flags left from a previous run.
            base.load();

            bigTransporters = null;
            militaryEscort = null;
            militaryBoss = null;
            boardingTransporters = null;

            initialWaveSpawned = false;
            msg_firstTransporter_viewed = false;

            curWP0 = 1;
            curWP1 = 1;

            escortCoolDown = 0;

            // spawn player ship
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            assignShip(playerShip);
            playerShip.mountWeapon(0, new Laser(playerShip.weapons[0], 2, 1.0f));
            playerShip.mountWeapon(1, new Laser(playerShip.weapons[1], 2, 1.0f));
            playerShip.mountWeapon(2, new FastGun(playerShip.weapons[2], 2, 1.0f, new AP()));
            playerShip.mountWeapon(3, new FastGun(playerShip.weapons[3], 2, 1.0f, new AP()));
            playerShip.mountWeapon(4, new FastGun(playerShip.weapons[4], 2, 1.0f, new AP()));
            playerShip.systems[0].mountSystem(new Afterburner(playerShip));
            playerShip.systems[1].mountSystem(new SupportGenerator(playerShip, 1));
            playerShip.systems[2].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[3].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[4].mountSystem(new ArmorPlates(playerShip, 1.0f));
            playerShip.systems[5].mountSystem(new ArmorPlates(playerShip, 1.0f));
            playerShip.prepareShip();
            // Adds the interceptor to the player's available ships alongside the ship assigned
            // just above.
            globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumInterceptor);

            // spawn nebular
            addObject(new Nebular("Nebular", new Vector3(40000, -50, -76350), Vector3.Zero, 20, true, 6000, "Smoke_Blue", 1000));


            // Fills bigTransporters and militaryEscort, which begin and update index from here on.
            spawnFirstWave();

            levelSize = 1000000; // important for the map radar
            // The collision grid is built from the same levelSize that the radar uses, so both
            // cover the same area.
            globals.collisionManager.CreateGrid(levelSize);


            // prepare mission counter
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10;
            globals.counter.preText = Functions.getString("mission04_timer_name");
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);
        }

        public override void begin()
        {
            // Reads the ship back from the player record before base.begin runs, so the cached
            // reference matches the ship the player actually flies.
            playerShip = globals.players[0].ship;

            base.begin();

            // Both transporters head for WP1 first; update then advances each one through WP2 to
            // WP23 on its own.
            bigTransporters[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP1").mTranslation);
            bigTransporters[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP1").mTranslation);
            // Destroying both transporters is not required: update marks this objective a success
            // once both have been disabled and made invincible.
            damageTransporters = new Objective_Destroy(Functions.getString("mission04_objective1"), true, bigTransporters);
            objectives.Add(damageTransporters);
            damageTransporters.state = Objective.ObjectiveState._ADDED;

            // assign initial military escort behaviours
            escortPositions = new List<Vector3>();
            // Five offsets around a transporter, given in its local frame through
            // getDisplacedPosition; cutscene skipping also uses them to place escorts by index.
            escortPositions.Add(new Vector3(0, 0, 650));
            escortPositions.Add(new Vector3(200, 0, -250));
            escortPositions.Add(new Vector3(-200, 0, -250));
            escortPositions.Add(new Vector3(200, 0, 250));
            escortPositions.Add(new Vector3(-200, 0, 250));
            // Vector3.Zero serves as the "no offset chosen yet" marker; this works because none of
            // the five offsets is zero.
            Vector3 minDist = Vector3.Zero;
            foreach (SpaceShip a in militaryEscort)
            {
                // Overrides the quartered armor set in spawnFirstWave, so prepareShip is called
                // again to apply the new value.
                a.hullArmor = 100;
                a.prepareShip();
                foreach (Vector3 b in escortPositions)
                {
                    // setEscortTarget is called each time a nearer offset is found, across both
                    // transporters in turn, so the last call made decides the escort's transporter
                    // and slot.
                    if (minDist == Vector3.Zero || Vector3.Distance(a.Position, bigTransporters[0].getDisplacedPosition(b)) < Vector3.Distance(a.Position, bigTransporters[0].getDisplacedPosition(minDist)))
                    {
                        minDist = b;
                        a.aiBehaviour.setEscortTarget(bigTransporters[0], 10, minDist, true);
                    }
                }
                foreach (Vector3 b in escortPositions)
                {
                    if (minDist == Vector3.Zero || Vector3.Distance(a.Position, bigTransporters[1].getDisplacedPosition(b)) < Vector3.Distance(a.Position, bigTransporters[1].getDisplacedPosition(minDist)))
                    {
                        minDist = b;
                        a.aiBehaviour.setEscortTarget(bigTransporters[1], 10, minDist, true);
                    }
                }
            }
        }

        public override void update()
        {
            // make the enemy transporters wait if they are too close to each other
            if (Vector3.Distance(bigTransporters[0].Position, bigTransporters[1].Position) < 1400)
            {
                bigTransporters[0].aiBehaviour.setWait();
            }

            // A transporter counts as disabled once total armor falls to MaxValue × 4 × ~0.4, i.e.
            // about 1.6 × MaxValue; with MaxValue 1000 that threshold is about 1600.
            if (bigTransporters[0].curArmor.GetTotal() <= bigTransporters[0].curArmor.MaxValue * 4 * 0.39999998f)
            {
                bigTransporters[0].aiBehaviour.setWait();
                // A disabled transporter switches to the player's faction, becomes invincible and
                // loses its target rectangle, which turns it from a target into an ally.
                bigTransporters[0].faction = playerShip.faction;
                bigTransporters[0].isInvincible = true;
                bigTransporters[0].showTargetRect = false;
                // The message only shows while the other transporter is still hostile, so it
                // appears after the first transporter is disabled, not the second.
                if (bigTransporters[1].faction != playerShip.faction && !msg_firstTransporter_viewed)
                {
                    playerShip.setMessage("mission04_scene02_step01", 6000);
                    msg_firstTransporter_viewed = true;
                }
            }
            if (bigTransporters[1].curArmor.GetTotal() <= bigTransporters[1].curArmor.MaxValue * 4 * 0.39999998f)
            {
                bigTransporters[1].aiBehaviour.setWait();
                bigTransporters[1].faction = playerShip.faction;
                bigTransporters[1].isInvincible = true;
                bigTransporters[1].showTargetRect = false;
                if (bigTransporters[0].faction != playerShip.faction && !msg_firstTransporter_viewed)
                {
                    playerShip.setMessage("mission04_scene02_step01", 6000);
                    msg_firstTransporter_viewed = true;
                }
            }

            // move the base ships through their waypoints
            if (Vector3.Distance(bigTransporters[0].Position, map.GetMarkerByID("WP" + curWP0).mTranslation) < 500 && curWP0 < 23)
            {
                curWP0++;
                bigTransporters[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP" + curWP0).mTranslation);
            }
            else if (curWP0 == 23)
            {
                // This branch only runs when the marker is not reached first, and it keeps calling
                // failure on every later frame while curWP0 stays 23.
                setMissionFailure(Functions.getString("mission04_failtext01"));
            }
            if (Vector3.Distance(bigTransporters[1].Position, map.GetMarkerByID("WP" + curWP1).mTranslation) < 500 && curWP1 < 23)
            {
                curWP1++;
                bigTransporters[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP" + curWP1).mTranslation);
            }
            else if (curWP1 == 23)
            {
                setMissionFailure(Functions.getString("mission04_failtext01"));
            }

            // decide when the military escort engages the player
            if (damageTransporters != null && damageTransporters.state == Objective.ObjectiveState._UNRESOLVED)
            {
                if (escortCoolDown > 0)
                {
                    // Counts down by the frame's elapsed milliseconds; at 16 ms per frame, a 1000
                    // ms cooldown ends after about 63 frames.
                    escortCoolDown -= globals.gameTime.ElapsedGameTime.Milliseconds;
                }
                // Refills dead escort slots with interceptors that attack the player; at most one
                // is added per second, because each spawn resets the cooldown.
                spawnMilitaryEscort(false, false);
                // The escort turns on the player once it has fired more than 10 projectiles,
                // unless the first escort already shows behaviour value 2.
                if (militaryEscort[0].aiBehaviour.behaviour != 2 && globals.players[0].StatisticsForCurrentMission.projectiles_fired > 10)
                {
                    foreach (SpaceShip a in militaryEscort)
                    {
                        a.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    }
                }
            }

            // mission 4 step 1
            #region objective1
            if (damageTransporters.state == Objective.ObjectiveState._ADDED || damageTransporters.state == Objective.ObjectiveState._UNRESOLVED)
            {
                switch (curStep)
                {
                    // A curStep of -1 skips the intro: it sets the transporters, waypoints and
                    // escorts as they would be after the cutscene and jumps to step 4.
                    case -1:
                        curStep = 4;
                        playerShip.setMessage("", 0);

                        bigTransporters[0].setPosition(map.GetMarkerByID("WP2").mTranslation, bigTransporters[0].rotation);
                        // The second transporter is put 2000 units along the first one's local Z,
                        // one marker behind it, so both are spaced before moving on.
                        bigTransporters[1].setPosition(bigTransporters[0].getDisplacedPosition(new Vector3(0, 0, 2000)), bigTransporters[0].rotation);
                        curWP0 = 3;
                        bigTransporters[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP" + curWP0).mTranslation);
                        curWP1 = 2;
                        bigTransporters[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP" + curWP1).mTranslation);

                        for (int i = 0; i < militaryEscort.Count; i++)
                        {
                            // i % 2 spreads escorts over both transporters in turn, and
                            // escortPositions[i] gives each its own offset; this expects no more
                            // escorts than the five offsets.
                            militaryEscort[i].setPosition(bigTransporters[i % 2].getDisplacedPosition(escortPositions[i]), bigTransporters[0].rotation);
                        }

                        break;

                    case 0:
                        // mission objectives:
                        // disable enemy transporters

                        // start cut scene fly over
                        globals.cutScene.start(false, false, true);
                        setCameraPosition(map.GetMarkerByID("Camera_CS1_POS").mTranslation);
                        setCameraTarget(bigTransporters[1].Position);
                        // timer is counted down outside this code; steps that check timer <= 0
                        // wait for it, here 4000 ms of fly-over.
                        timer = 4000;
                        curStep++;
                        break;

                    case 1:
                        // enter cut scene fly over
                        moveCameraTarget(bigTransporters[1].Position, 4, 100);
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission04_scene01_step01", 7000);
                            curStep++;
                        }
                        break;

                    case 2:
                        // wait untill transporters are moving and display some text
                        moveCameraTarget(bigTransporters[1].Position, 4, 100);
                        moveCameraFOV(10, 2);
                        // Waits for the message to finish and for transporter 1 to still be
                        // heading for WP2, so the next line comes while it sets off.
                        if (playerShip.RemainingMessageTime <= 0 && curWP1 == 2)
                        {
                            playerShip.setMessage("mission04_scene01_step02", 3000);
                            curStep++;
                        }
                        break;

                    case 3:
                        // leave cut scene
                        moveCameraTarget(playerShip.Position, 4, 100);
                        moveCameraFOV(45, 2);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;

                    case 4:
                        globals.cutScene.stop();
                        // Moving to _UNRESOLVED is what enables the escort's aggression and
                        // respawn logic above.
                        damageTransporters.state = Objective.ObjectiveState._UNRESOLVED;
                        foreach (SpaceShip a in bigTransporters)
                        {
                            // The transporters are capped at speed 3 for the rest of the mission.
                            a.engine.MaxVel = 3.0f;
                        }
                        curStep++;
                        break;
                }

                // both transporters disabled
                if (bigTransporters[0].isInvincible && bigTransporters[1].isInvincible && damageTransporters.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    damageTransporters.state = Objective.ObjectiveState._SUCCESS;
                    curStep = 0;
                }
            }
            #endregion

            // Runs once: the state is set to _CLOSED at once, so the escort objective is created
            // and its handler attached only one time.
            if (damageTransporters != null && damageTransporters.state == Objective.ObjectiveState._SUCCESS)
            {
                damageTransporters.state = Objective.ObjectiveState._CLOSED;
                playerShip.setMessage("mission04_scene03_step01", 8000);

                destroyEscort = new Objective_Destroy(Functions.getString("mission04_objective2"), true, militaryEscort);
                objectives.Add(destroyEscort);
                destroyEscort.state = Objective.ObjectiveState._UNRESOLVED;
                // OnEscortDestroyed sets this objective to _SUCCESS and curStep to 0, which starts
                // the boss cutscene below on the next frame it is checked.
                destroyEscort.Success += OnEscortDestroyed;
            }

            // mission 4 step 2
            #region objective2
            if (destroyEscort != null && destroyEscort.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        // Skipping jumps to step 5, so the boss objective is still created; both
                        // ships' messages are cleared first.
                        curStep = 5;
                        playerShip.setMessage("", 0);
                        militaryBoss.setMessage("", 0);
                        break;

                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        // Zeroing throttle, speed and rotation keeps the player still and facing a
                        // known way while the boss is placed relative to it.
                        playerShip.setPosition(playerShip.Position, new Vector3(0, 0, 0));

                        // SpawnBoss places the boss relative to the player, so it must run after
                        // the player's position and rotation are fixed above.
                        SpawnBoss();

                        setCameraPosition(playerShip.getDisplacedPosition(new Vector3(150, 100, 350)));
                        setCameraTarget(militaryBoss.Position);
                        timer = 3000;
                        curStep++;
                        break;

                    case 1:
                        // fly to boss
                        moveCameraTarget(militaryBoss.Position, 4, 100);
                        if (timer <= 0)
                        {
                            militaryBoss.setMessage("mission04_scene04_step01", 5000);
                            curStep++;
                        }
                        break;

                    case 2:
                        moveCameraTarget(militaryBoss.Position, 4, 100);
                        moveCameraFOV(15, 2);
                        if (militaryBoss.RemainingMessageTime <= 0)
                        {
                            militaryBoss.setMessage("mission04_scene04_step02", 5000);
                            curStep++;
                        }
                        break;

                    case 3:
                        moveCameraTarget(militaryBoss.Position, 4, 100);
                        moveCameraFOV(15, 2);
                        if (militaryBoss.RemainingMessageTime <= 0)
                        {
                            playerShip.setMessage("mission04_scene04_step03", 4000);
                            curStep++;
                        }
                        break;

                    case 4:
                        // leave cut scene
                        moveCameraTarget(playerShip.Position, 4, 100);
                        moveCameraFOV(45, 2);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;

                    case 5:
                        globals.cutScene.stop();
                        militaryBoss.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);

                        // destroyBoss
                        destroyEscort.state = Objective.ObjectiveState._CLOSED;
                        destroyBoss = new Objective_Destroy(Functions.getString("mission04_objective3"), true, militaryBoss);
                        objectives.Add(destroyBoss);
                        destroyBoss.state = Objective.ObjectiveState._UNRESOLVED;
                        destroyBoss.Success += OnBossDestroyed;
                        curStep++;
                        break;
                }
            }
            #endregion

            // decide when the afterburner of the military boss turns on
            if (destroyBoss != null && destroyBoss.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // The boss's afterburner is found by name; a boss without one skips this logic.
                ShipSystem search = militaryBoss.searchSystem("Afterburner");
                if (search != null)
                {
                    // Turns on within 750 units and off beyond 1250; between those distances the
                    // current state is kept, so it does not flicker at a single range.
                    if (Vector3.Distance(playerShip.Position, militaryBoss.Position) < 750)
                    {
                        ((Afterburner)search).isActive = true;
                    }
                    else if (Vector3.Distance(playerShip.Position, militaryBoss.Position) > 1250 && ((Afterburner)search).isActive)
                    {
                        ((Afterburner)search).deactivate();
                    }
                }
            }

            // mission 4 step 3
            #region objective3
            if (destroyBoss != null && destroyBoss.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        // Skipping jumps to step 4, after the boarding ships were spawned in step
                        // 0; this expects that step to have run.
                        curStep = 4;
                        playerShip.setMessage("", 0);
                        break;

                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;

                        // spawn transporters
                        escortCoolDown = 20000;
                        spawnBoardingTransporters();
                        // The two boarding ships head for points 300 units to opposite sides of
                        // their transporter, in that transporter's frame.
                        boardingTransporters[0].aiBehaviour.setMoveToTarget(bigTransporters[0].getDisplacedPosition(new Vector3(300, 0, 300)));
                        boardingTransporters[1].aiBehaviour.setMoveToTarget(bigTransporters[1].getDisplacedPosition(new Vector3(-300, 0, 300)));

                        setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100, 100, -250)));
                        setCameraTarget(playerShip.Position);
                        timer = 2000;
                        curStep++;
                        break;

                    case 1:
                        // fly to ship
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission04_scene05_step01", 5000);
                            curStep++;
                        }
                        break;

                    case 2:
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            // show boarding transporter
                            setCameraPosition(boardingTransporters[0].getDisplacedPosition(new Vector3(300, 150, -1500)));
                            setCameraTarget(boardingTransporters[0].Position);
                            playerShip.setMessage("mission04_scene05_step02", 9000);
                            // The message time is set again to 9000 right after setMessage, and
                            // step 3 waits on it before leaving the cutscene.
                            playerShip.RemainingMessageTime = 9000;
                            curStep++;
                        }
                        break;

                    case 3:
                        // leave cut scene
                        moveCameraTarget(boardingTransporters[0].Position, 10, 1);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;

                    case 4:
                        globals.cutScene.stop();
                        destroyBoss.state = Objective.ObjectiveState._CLOSED;
                        // Survive objective with 180000 ms, i.e. three minutes;
                        // OnBoardingCrewProtected marks it a success and hides the counter.
                        protectBoardingCrew = new Objective_Survive(Functions.getString("mission04_objective4"), true, 180000);
                        objectives.Add(protectBoardingCrew);
                        protectBoardingCrew.state = Objective.ObjectiveState._UNRESOLVED;
                        protectBoardingCrew.Success += OnBoardingCrewProtected;

                        // activate mission counter
                        globals.counter.isActive = true;

                        curStep++;
                        break;
                }
            }
            #endregion

            // spawn an initial wave of military escort
            if (protectBoardingCrew != null && protectBoardingCrew.state == Objective.ObjectiveState._UNRESOLVED && escortCoolDown <= 1000 && !initialWaveSpawned)
            {
                initialWaveSpawned = true;
                spawnMilitaryEscort(true, true);
                playerShip.setMessage("mission04_scene05_step03", 4000);
            }

            #region objective4
            // Runs only while the player is alive; the player is made invincible each frame so the
            // closing cutscene cannot be cut short.
            if (protectBoardingCrew != null && protectBoardingCrew.state == Objective.ObjectiveState._SUCCESS && playerShip.isAlive)
            {
                globals.players[0].ship.isInvincible = true;

                switch (curStep)
                {
                    case -1:
                        // Skipping jumps to step 4, which closes the objective and so leads to
                        // mission success.
                        curStep = 4;
                        playerShip.setMessage("", 0);
                        break;

                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(bigTransporters[0].getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(bigTransporters[0].Position);
                        timer = 2000;
                        curStep++;
                        break;

                    case 1:
                        // fly to base ship
                        if (timer <= 0)
                        {
                            bigTransporters[0].setMessage("mission04_scene06_step01", 5000);
                            curStep++;
                        }
                        break;

                    case 2:
                        if (bigTransporters[0].RemainingMessageTime <= 0)
                        {
                            setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100, 100, -250)));
                            setCameraTarget(playerShip.Position);
                            playerShip.setMessage("mission04_scene06_step02", 4000);
                            curStep++;
                        }
                        break;

                    case 3:
                        // leave cut scene
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;

                    case 4:
                        globals.cutScene.stop();
                        protectBoardingCrew.state = Objective.ObjectiveState._CLOSED;
                        curStep++;
                        break;
                }
            }
            #endregion

            // spawn MilitaryEscort
            if (protectBoardingCrew != null && protectBoardingCrew.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // Converts milliseconds to whole seconds for display; for example 179600 ms shows
                // as 180.
                globals.counter.value = (float)Math.Round(protectBoardingCrew.time / 1000d);
                if (escortCoolDown > 0)
                {
                    escortCoolDown -= globals.gameTime.ElapsedGameTime.Milliseconds;
                }
                // Refills dead slots with support scouts that target the boarding ships, one per
                // cooldown period.
                spawnMilitaryEscort(true, false);

                foreach (SpaceShip a in militaryEscort)
                {
                    // An escort aiming at something other than the player switches to the player
                    // as soon as the player was the last to damage it.
                    if (a.aiBehaviour.targets.Count > 0)
                    {
                        if (
                            !a.aiBehaviour.targets[0].Equals(globals.players[0].ship) && // player not target
                            a.lastDamageFrom != null && a.lastDamageFrom.Equals(globals.players[0].ship)) // last damage by player
                        {
                            a.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        }
                    }
                }

                // check mission failure
                if (!boardingTransporters[0].isAlive && !boardingTransporters[1].isAlive)
                {
                    setMissionFailure(Functions.getString("mission04_failtext02"));
                }
            }

            // mission 4 step 4
            #region objective5
            if (protectBoardingCrew != null && protectBoardingCrew.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none)
            {
                setMissionSuccess();
            }
            #endregion

            // base.update runs after all mission logic, at the end of each frame.
            base.update();
        }

        private void spawnBoardingTransporters()
        {
            // Boarding ships use side value 1, like the player ship, and are marked with a green
            // target arrow.
            boardingTransporters = spawnShips(map.GetShipsByID("BoardingShip"), 1);
            foreach (SpaceShip a in boardingTransporters)
            {
                a.aiBehaviour.aiSkill = 0.8f;
                a.pilotName = Functions.getString("mission04_boarding_name");
                a.engine.MaxVel = 4.0f;
                a.mountWeapon(0, new Laser(a.weapons[0], 3, 1.0f));
                // prepareShip is called after the armor and weapon changes so they take effect.
                a.hullArmor = 1500;
                a.setTargetArrow(true, Color.LimeGreen, true);
                a.prepareShip();
            }
        }

        private void SpawnBoss()
        {
            // spawn military boss
            militaryBoss = spawnShip(map.GetShipByID("MilitaryBoss"), 2);
            // The boss is placed 2500 units along the player's local -Z and turned to face a point
            // 500 units along that axis from the player.
            militaryBoss.setPosition(playerShip.getDisplacedPosition(new Vector3(0, 0, -2500)), new Vector3(0, GameObject.TurnToFace(playerShip.getDisplacedPosition(new Vector3(0, 0, -500)), playerShip.Position, militaryBoss.rotation.Y, 100), 0));
            // Sends the boss to within 400 units of the player along the same axis, so it closes
            // in during the cutscene.
            militaryBoss.aiBehaviour.setMoveToTarget(playerShip.getDisplacedPosition(new Vector3(0, 0, -400)));
            militaryBoss.pilotName = Functions.getString("mission04_ace_name");
            militaryBoss.aiBehaviour.isBoss = true;
            // The boss's speed cap of 11.5 sits just below the escort's 12.0.
            militaryBoss.MaxVel = 11.5f;
            militaryBoss.aiBehaviour.aiSkill = 1.0f;
            militaryBoss.hullArmor = 500;

            // mount weapons
            militaryBoss.mountWeapon(0, new PlasmaGun(militaryBoss.weapons[0], 3, 2.0f, new AP()));
            militaryBoss.mountWeapon(1, new PlasmaGun(militaryBoss.weapons[1], 3, 2.0f, new AP()));
            militaryBoss.mountWeapon(2, new Laser(militaryBoss.weapons[2], 2, 2.0f));
            militaryBoss.mountWeapon(3, new Laser(militaryBoss.weapons[3], 2, 2.0f));
            militaryBoss.mountWeapon(4, new FastGun(militaryBoss.weapons[4], 2, 2.0f, new AP()));
            militaryBoss.systems[0].mountSystem(new Afterburner(militaryBoss));
            militaryBoss.systems[1].mountSystem(new SupportGenerator(militaryBoss, 1));
            militaryBoss.systems[2].mountSystem(new SupportGenerator(militaryBoss, 1));
            militaryBoss.systems[3].mountSystem(new ShieldGenerator(militaryBoss, 0.75f));
            militaryBoss.prepareShip();
        }

        private void spawnFirstWave()
        {
            // read the big transporters from the map
            bigTransporters = spawnShips(map.GetShipsByID("BigTransporters"), 2);
            militaryEscort = spawnShips(map.GetShipsByID("MilitaryEscort"), 2);
            foreach (SpaceShip a in bigTransporters)
            {
                a.hullArmor = 1500;
                a.engine.RotationSpeed = 0.1f;
                // Weapons are removed, so the transporters cannot fire back; only a weak shield is
                // added.
                a.ClearWeapons();
                a.pilotName = Functions.getString("mission04_boarding_name");
                a.systems[0].mountSystem(new ShieldGenerator(a, 0.5f));
                a.prepareShip();
            }

            // sanitize military escort
            foreach (SpaceShip a in militaryEscort)
            {
                a.aiBehaviour.aiSkill = 0.8f;
                a.MaxVel = 12.0f;
                a.mountWeapon(0, new PlasmaGun(a.weapons[0], 3, 0.8f, new AP()));
                a.mountWeapon(1, new PlasmaGun(a.weapons[1], 3, 0.8f, new AP()));
                a.systems[0].mountSystem(new ShieldGenerator(a, 0.2f));
                // Armor is divided by four, but begin later sets every escort's armor to 100
                // regardless.
                a.hullArmor /= 4;
                a.prepareShip();
            }
        }

        /// <summary>
        /// Refills dead escort slots with new ships 10000 units from the player at a random
        /// heading. isSupport picks scouts that attack the boarding ships over interceptors that
        /// attack the player, and ignoreCooldown lets every dead slot refill in one call.
        /// </summary>
        public void spawnMilitaryEscort(bool isSupport, bool ignoreCooldown)
        {
            for (int i = 0; i < militaryEscort.Count; i++)
            {
                if (!militaryEscort[i].isAlive)
                {
                    if (escortCoolDown <= 0 || ignoreCooldown)
                    {
                        // Next(0, 359) gives a whole number of degrees from 0 to 358; at 90°, X is
                        // -10000 and Z is about 0, which puts the spawn along the world -X axis
                        // from the player.
                        float a = MathHelper.ToRadians(globals.rand.Next(0, 359));
                        Vector3 p = Vector3.Zero;
                        p.X = -(float)Math.Sin(a) * 10000;
                        p.Z = -(float)Math.Cos(a) * 10000;

                        SpaceShip spawned;
                        if (isSupport)
                        {
                            spawned = globals.shipFactory.CreateSpaceship(ShipType.MilitaryScout, globals.players[0].ship.Position + p, 2);
                            // The support branch targets boardingTransporters, so it must only run
                            // once spawnBoardingTransporters has filled that list.
                            spawned.aiBehaviour.setDestroyTarget(boardingTransporters, WeaponTypes.Primary);
                            spawned.mountWeapon(0, getRandomWeapon(spawned.weapons[0], 0.8f));
                            spawned.mountWeapon(1, getRandomWeapon(spawned.weapons[1], 0.8f));
                        }
                        else
                        {
                            spawned = globals.shipFactory.CreateSpaceship(ShipType.MilitaryInterceptor, globals.players[0].ship.Position + p, 2);
                            spawned.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                            spawned.mountWeapon(0, getRandomWeapon(spawned.weapons[0], 0.5f));
                            spawned.mountWeapon(1, getRandomWeapon(spawned.weapons[1], 0.5f));
                            spawned.mountWeapon(2, getRandomWeapon(spawned.weapons[2], 0.5f));
                            spawned.mountWeapon(3, getRandomWeapon(spawned.weapons[3], 0.5f));
                        }
                        spawned.showTargetRect = true;
                        spawned.hullArmor /= 4;
                        spawned.systems[0].mountSystem(new ShieldGenerator(spawned, 0.2f));
                        spawned.prepareShip();
                        // The new ship takes over the dead one's slot, so the escort list keeps
                        // its size.
                        militaryEscort[i] = spawned;
                        if (!ignoreCooldown)
                        {
                            // Once a ship has spawned, the cooldown is no longer <= 0, so other
                            // dead slots wait until a later call.
                            escortCoolDown = 1000;
                        }
                    }
                }
            }
        }

        public void OnEscortDestroyed(object sender, EventArgs args)
        {
            // Setting curStep to 0 restarts the step counter, so the boss cutscene in update
            // begins at its first step.
            destroyEscort.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        public void OnBossDestroyed(object sender, EventArgs args)
        {
            destroyBoss.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        public void OnBoardingCrewProtected(object sender, EventArgs args)
        {
            protectBoardingCrew.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            // Hides the on-screen counter once its time has run out and the objective has
            // succeeded.
            globals.counter.isActive = false;
        }
    }
}
