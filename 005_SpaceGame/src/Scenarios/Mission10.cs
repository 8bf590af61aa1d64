/*
 * Runs mission ten as a per-frame state machine: load builds and arms the player's ship, spawns
 * the fixed map ships and registers the first objective, and update then advances whichever
 * cutscene its gate allows, where the gate is the state of one objective. Each scene is a switch
 * on the shared curStep counter. The Success handlers set their objective to _SUCCESS and reset
 * curStep to 0, so the scene gated on that objective starts at its step 0. Each scene's last step
 * closes its objective, spawns the next ships and creates the next objective with its handler.
 * Between cutscenes, refill methods overwrite dead attackers in their lists with fresh ships 10000
 * units from an anchor, so the fight goes on while a phase lasts. The mission fails if a protected
 * transporter dies or a Konsortium transporter reaches its waypoint, and it succeeds once the
 * battleship objective is closed and no cutscene is running.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame.Scenarios
{
    /// <summary>
    /// Szenario zehn
    /// </summary>
    class Mission10 : Mission
    {
        #region Variables

        /// <summary>
        /// Gate of Scene 1 while _ADDED. It becomes _UNRESOLVED when that cutscene ends, and its
        /// success gates Scene 2. It watches the konsortiumFirstAttack list passed in at load.
        /// </summary>
        Objective_Destroy destroyFirstKonsortiumAttack;
        /// <summary>
        /// Created in the last step of Scene 2 over konsortiumTransporters. While it is
        /// _UNRESOLVED, update refills the transport escort and checks each transporter against its
        /// waypoint for failure.
        /// </summary>
        Objective_Destroy destroyTransporters;
        /// <summary>
        /// Created by OnKonsortiumTransporterStopped over konsortiumTransportDefense. Its _SUCCESS
        /// gates Scene 3.
        /// </summary>
        Objective_Destroy destroyTransporterEscort;
        /// <summary>
        /// Although named for protection, this is a destroy objective over the same
        /// konsortiumFirstAttack list used in Scene 1, which the refills keep replenishing. Its
        /// _SUCCESS gates Scene 4.
        /// </summary>
        Objective_Destroy protectMilitaryTransporter;
        /// <summary>
        /// Damage objective on the battleship, created with a 0.9f argument in the last step of
        /// Scene 4. Its _SUCCESS gates the final cutscene.
        /// </summary>
        Objective_Damage destroyKonsortiumBattleship;
        Objective_Destroy destroyKonsortiumBattleshipDefense;

        /// <summary>
        /// konsortiumFirstAttack is spawned at load and reused in every phase. Each refill writes a
        /// new ship into the index of a dead one, so the list keeps its length, and every objective
        /// or AI holding this same list instance sees the new ships. The two transport lists stay
        /// null until the last step of Scene 2.
        /// </summary>
        List<SpaceShip> konsortiumFirstAttack, konsortiumTransporters, konsortiumTransportDefense;
        /// <summary>
        /// Spawned at load but given no destination until the last step of Scene 4 sends it to
        /// Battleship_WP1.
        /// </summary>
        SpaceShip konsortiumBattleship;
        /// <summary>
        /// Filled in the last step of Scene 4 and exposed through the KonsortiumBattleshipDefense
        /// property.
        /// </summary>
        List<SpaceShip> konsortiumBattleshipDefense;
		
        /// <summary>
        /// Both bases are invincible message speakers and camera targets, and militaryBase starts
        /// inactive. outlawTransporter is the ship defended in Scene 1 and is removed at the end of
        /// Scene 2, when militaryTransporter is spawned.
        /// </summary>
        SpaceShip outlawBase, militaryBase, outlawTransporter, militaryTransporter;
        /// <summary>
        /// militaryEscort exists from Scene 3 step 0 until Scene 4 step 0 removes it.
        /// militaryBombers is spawned in the last step of Scene 4 and is what the even-indexed
        /// ships of fourthRefillKonsortiumFirstAttack attack.
        /// </summary>
        List<SpaceShip> militaryEscort, militaryBombers;
        /// <summary>
        /// Set in load and read again in begin from player 0, so refills, messages and camera shots
        /// use the ship that is actually flown.
        /// </summary>
        SpaceShip playerShip;
 
        /// <summary>
        /// These flags make the radio call and the arrival message fire only once during the
        /// protection phase. load sets both back to false.
        /// </summary>
        bool radio_artifact_played = false;
        bool radio_artifactSaved_played = false; 

        #endregion

        #region Constructor

        /// <summary>
        /// setze Einstellungen
        /// </summary>
        public Mission10()
            : base(10)
        {
            #region Info
            // The briefing text is looked up by key, not stored as a literal.
            description = Functions.getString("mission10_briefing");
            // The map icon position is scaled by the global resize factor and rounded to whole
            // numbers. With a factor of 1.5, for example, 600 and 400 become 900 and 600.
            mapPosition = new Vector2((int)Math.Round(600 * globals.resizeFactor), (int)Math.Round(400 * globals.resizeFactor));
            mapFile = "Content\\Maps\\mission10";
            #endregion
        }

        #endregion

        #region Load

        /// <summary>
        /// lade die Szene
        /// </summary>
        public override void load()
        {
            // Base loading runs first, before any of the map lookups and global calls below.
            base.load();

            #region Initialize

            #region Player

            // The player bomber appears at the SpawnPoint marker. assignShip then hands it to the
            // player before it is armed.
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.OutlawBomber, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            assignShip(playerShip);

            // The weapon slots are addressed directly as indices 0 to 7, and the systems below as
            // 0 to 6, so this ship type must offer at least that many of each. Each new weapon is
            // built from the slot object it replaces.
            playerShip.mountWeapon(0, new Laser(playerShip.weapons[0], 2, 1.0f));
            playerShip.mountWeapon(1, new Laser(playerShip.weapons[1], 2, 1.0f));
            playerShip.mountWeapon(2, new PlasmaGun(playerShip.weapons[2], 2, 1.0f, new AP()));
            playerShip.mountWeapon(3, new PlasmaGun(playerShip.weapons[3], 2, 1.0f, new AP()));
            playerShip.mountWeapon(4, new MissileLauncherGuided(playerShip.weapons[4], 2, 1.0f));
            playerShip.mountWeapon(5, new MissileLauncher(playerShip.weapons[5], 2, 1.0f));
            playerShip.mountWeapon(6, new FastGun(playerShip.weapons[6], 2, 1.0f, new AP()));
            playerShip.mountWeapon(7, new FastGun(playerShip.weapons[7], 2, 1.0f, new AP()));

            // The systems are mounted before prepareShip below, matching the mount-then-prepare
            // order used for most spawned ships in this file.
            playerShip.systems[0].mountSystem(new Afterburner(playerShip));
            playerShip.systems[1].mountSystem(new SupportGenerator(playerShip, 1));
            playerShip.systems[2].mountSystem(new ShieldGenerator(playerShip, 1));
            playerShip.systems[3].mountSystem(new ShieldGenerator(playerShip, 1));
            playerShip.systems[4].mountSystem(new ArmorPlates(playerShip, 1));
            playerShip.systems[5].mountSystem(new MissileBay(playerShip, 1));
            playerShip.systems[6].mountSystem(new MissileBay(playerShip, 1));

            // prepareShip is called once, after every weapon and system is mounted.
            playerShip.prepareShip();

            // Registers the bomber as a ship type available to player 0.
            globals.players[0].availableSpaceShips.Add(ShipType.OutlawBomber);
            #endregion

            #region Allies
            // Clears every ship reference and both radio flags so that a repeated load starts
            // fresh. spawnOnLoad reassigns the base ships, the two early transporters' setup, the
            // battleship and the first wave right after.
            konsortiumFirstAttack = null;
            konsortiumTransporters = null;
            konsortiumTransportDefense = null;
            konsortiumBattleship = null;
            konsortiumBattleshipDefense = null;
            outlawBase = null;
            militaryBase = null;
            outlawTransporter = null;
            militaryTransporter = null;
            militaryBombers = null;
            militaryEscort = null;
            this.radio_artifact_played = false;
            this.radio_artifactSaved_played = false; 
            #endregion

            // Must run before the first objective is created below: the objective receives the
            // konsortiumFirstAttack reference, which at this point has just been set to null and
            // is only filled by spawnOnLoad.
            spawnOnLoad();
            #region Objects

            // Three artifact asteroids are placed at the same ArtifactPoint marker, which Scene
            // 1's opening camera also looks toward.
            globals.objects.InsertObject(new Asteroid("artifact1", map.GetMarkerByID("ArtifactPoint").mTranslation, Vector3.Zero, Vector3.Zero, 0.0f, 2.0f));
            globals.objects.InsertObject(new Asteroid("artifact2", map.GetMarkerByID("ArtifactPoint").mTranslation, Vector3.Zero, Vector3.Zero, 0.0f, 2.0f));
            globals.objects.InsertObject(new Asteroid("artifact3", map.GetMarkerByID("ArtifactPoint").mTranslation, Vector3.Zero, Vector3.Zero, 0.0f, 2.0f));

            #endregion

            #region Objectives
            // The Success handler is attached before the state is set. _ADDED is exactly the state
            // that lets Scene 1's switch run in update.
            destroyFirstKonsortiumAttack = new Objective_Destroy(Functions.getString("mission10_objective1"), true, konsortiumFirstAttack);
            destroyFirstKonsortiumAttack.Success += new Objective.ObjectiveSuccessListener(OnFirstAttackDestroyed);
            objectives.Add(destroyFirstKonsortiumAttack);
            destroyFirstKonsortiumAttack.state = Objective.ObjectiveState._ADDED;
            #endregion

            #region Collision
            // The collision grid is built for a level size of 1000000.
            levelSize = 1000000;
            globals.collisionManager.CreateGrid(levelSize);
            #endregion

            #region Counter
            // The score counter is configured but left inactive for this mission.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10f;
            globals.counter.preText = "Score: ";
            globals.counter.font = globals.Titillium36;
            #endregion
            #endregion
        }

        #endregion

        #region Begin

        /// <summary>
        /// beginnt die Mission
        /// </summary>
        public override void begin()
        {
            // Re-reads player 0's ship before base.begin, so the field used by scenes and refills
            // matches the ship that is flown.
            playerShip = globals.players[0].ship;

            base.begin();
        }

        #endregion

        #region Update

        /// <summary>
        /// aktualisiert die Mission
        /// </summary>
        public override void update()
        {
            #region Scene 1

            // Scene 1 runs only while the first objective is still _ADDED. Step 5 changes that
            // state, which ends this switch for good.
            if (destroyFirstKonsortiumAttack.state == Objective.ObjectiveState._ADDED)
            {
                switch (curStep)
                {
                    // A curStep of -1 jumps to step 5, which stops the cutscene and starts the
                    // fight. An empty message with zero duration clears whatever the base was
                    // saying.
                    case -1:
                        curStep = 5;
                        outlawBase.setMessage("", 0);
                        break;
                    #region Step 1
                    // Opening shot: the camera is placed at CS1_CamPos and looks 300 units above
                    // the artifact marker. The timer is set to 2000 and step 1 waits until it is
                    // no longer positive.
                    case 0:
                        globals.cutScene.start(false, false, true);

                        setCameraPosition(map.GetMarkerByID("CS1_CamPos").mTranslation);
                        setCameraTarget(map.GetMarkerByID("ArtifactPoint").mTranslation + new Vector3(0, 300, 0));

                        timer = 2000;
                        curStep++;
                        break;
                    #endregion
                    #region Step 2
                    case 1:
                        // Each frame the camera drifts toward a point offset by (-1000, 0, 500)
                        // from its start. The first line of dialogue comes once the timer has run
                        // out.
                        moveCamera(map.GetMarkerByID("CS1_CamPos").mTranslation + new Vector3(-1000, 0, 500), 0.2f, 10);

                        if (timer <= 0)
                        {
                            outlawBase.setMessage("mission10_scene01_step01", 8000);
                            curStep++;
                        }
                        break;
                    #endregion
                    #region Step 3
                    case 2:
                        moveCamera(map.GetMarkerByID("CS1_CamPos").mTranslation + new Vector3(-1000, 0, 500), 0.2f, 10);

                        // Every following step waits until the current speaker's
                        // RemainingMessageTime drops to zero before cutting to the next shot and
                        // starting the next message. The steps therefore chain on message
                        // durations: 8000, then 7000, then 5000.
                        if (outlawBase.RemainingMessageTime <= 0.0f)
                        {
                            setCameraPosition(outlawBase.getDisplacedPosition(new Vector3(400, 300, 950)));
                            setCameraTarget(outlawTransporter.Position);

                            outlawBase.setMessage("mission10_scene01_step02", 7000);
                            curStep++;
                        }
                        break;
                    #endregion
                    #region Step 4
                    case 3:
                        // The camera follows the outlaw transporter at a displaced point while its
                        // target tracks the transporter's position.
                        moveCamera(outlawTransporter.getDisplacedPosition(new Vector3(250, 100, -250)), 0.2f, 10);
                        moveCameraTarget(outlawTransporter.Position, 5, 10);

                        if (outlawBase.RemainingMessageTime <= 0.0f)
                        {
                            outlawBase.setMessage("mission10_scene01_step03", 5000);
                            curStep++;
                        }
                        break;
                    #endregion
                    #region Step 5
                    case 4:
                        moveCamera(outlawTransporter.getDisplacedPosition(new Vector3(250, 100, -250)), 0.2f, 10);
                        moveCameraTarget(outlawTransporter.Position, 5, 10);

                        // No new message is set here; this step only waits for the 5000 one to
                        // finish.
                        if (outlawBase.RemainingMessageTime <= 0.0f)
                            curStep++;
                        break;
                    #endregion
                    #region Step 6
                    // The attackers were spawned inactive in spawnOnLoad and are switched on only
                    // here. Setting _UNRESOLVED ends Scene 1's gate and starts the refill and
                    // failure checks. curStep moves to 6, which no case matches, so nothing more
                    // happens here.
                    case 5:
                        globals.cutScene.stop();

                        foreach (SpaceShip cur in konsortiumFirstAttack)
                            cur.isActive = true;

                        destroyFirstKonsortiumAttack.state = Objective.ObjectiveState._UNRESOLVED;

                        outlawTransporter.aiBehaviour.setMoveToTarget(map.GetMarkerByID("OutlawTransporterBreakDown").mTranslation);

                        curStep++;
                        break;
                    #endregion
                }
            }

            if (destroyFirstKonsortiumAttack != null)
            {
                #region Die KI der Angreifer ist auf das Transportschiff fixiert, einzelne Verstärkungen sollten aber auch hinter anderen hinterher fliegen
                // While the outlaw transporter is still more than 300 units from
                // OutlawTransporterBreakDown, dead attackers keep being replaced. Once it is
                // within 300, the replacements stop and the remaining wave can be worn down.
                if (destroyFirstKonsortiumAttack.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    if (Vector3.Distance(outlawTransporter.Position, map.GetMarkerByID("OutlawTransporterBreakDown").mTranslation) > 300)
                        refillKonsortiumFirstAttack();
                }
                #endregion
            }

            #endregion

            #region Scene 2

            if (destroyFirstKonsortiumAttack != null)
            {
                // Scene 2 runs after OnFirstAttackDestroyed has set _SUCCESS and reset curStep to
                // 0. Step 7 sets _CLOSED, which ends this switch.
                if (destroyFirstKonsortiumAttack.state == Objective.ObjectiveState._SUCCESS)
                {
                    switch (curStep)
                    {
                        // A curStep of -1 jumps to step 7 and clears all three speakers' messages.
                        case -1:
                            curStep = 7;
                            outlawTransporter.setMessage("", 0);
                            outlawBase.setMessage("", 0);
                            militaryBase.setMessage("", 0);
                            break;
                        #region Step 1
                        // The military base is activated here and stays active from now on. The
                        // player ship is halted by zeroing both throttle and current velocity, and
                        // the outlaw transporter is sent to the point getDisplacedPosition yields
                        // for (0, 0, -600).
                        case 0:
                            globals.cutScene.start(false, false, true);

                            militaryBase.isActive = true;
                            playerShip.Throttle = 0;
                            playerShip.CurVel = 0;

                            setCameraPosition(outlawTransporter.getDisplacedPosition(new Vector3(400, 300, -950)));
                            setCameraTarget(outlawTransporter.Position);

                            outlawTransporter.aiBehaviour.setMoveToTarget(outlawTransporter.getDisplacedPosition(new Vector3(0, 0, -600)));

                            timer = 2000;
                            curStep++;
                            break;
                        #endregion
                        #region Step 2
                        // After the 2000 timer runs out, the transporter speaks for 8000. The
                        // camera keeps easing toward a point behind it meanwhile.
                        case 1:
                            moveCamera(outlawTransporter.getDisplacedPosition(new Vector3(100, 100, -250)), 1, 10);
                            moveCameraTarget(outlawTransporter.Position, 3, 10);

                            if (timer <= 0)
                            {
                                outlawTransporter.setMessage("mission10_scene02_step01", 8000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 3
                        // When the transporter's line ends, the camera cuts to the outlaw base,
                        // which speaks next for 5000.
                        case 2:
                            moveCamera(outlawTransporter.getDisplacedPosition(new Vector3(100, 100, -250)), 1, 10);
                            moveCameraTarget(outlawTransporter.Position, 3, 10);

                            if (outlawTransporter.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(outlawBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                                setCameraTarget(outlawBase.Position);

                                outlawBase.setMessage("mission10_scene02_step02", 5000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 4
                        // Same pattern: when the base's line ends, the camera cuts to the military
                        // base for its 4000 line.
                        case 3:
                            moveCamera(outlawBase.getDisplacedPosition(new Vector3(600, 300, 950)), 0.1f, 10);
                            moveCameraTarget(outlawBase.Position, 3, 10);

                            if (outlawBase.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(militaryBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                                setCameraTarget(militaryBase.Position);

                                militaryBase.setMessage("mission10_scene02_step03", 4000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 5
                        // The field of view narrows toward 35 while the military base speaks. The
                        // next cut restores it to 45 with setCameraFOV, so the zoom does not carry
                        // over into the following shots.
                        case 4:
                            moveCameraFOV(35, 0.1f);
                            moveCameraTarget(militaryBase.Position, 3, 10);

                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(outlawBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                                setCameraTarget(outlawBase.Position);
                                setCameraFOV(45);

                                outlawBase.setMessage("mission10_scene02_step04", 6000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 6
                        // Two more outlaw base lines of 6000 and 4000 play back to back. Step 6
                        // only waits for the second one to end.
                        case 5:
                            if (outlawBase.RemainingMessageTime <= 0.0f)
                            {
                                outlawBase.setMessage("mission10_scene02_step05", 4000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 7
                        case 6:
                            if (outlawBase.RemainingMessageTime <= 0.0f)
                                curStep++;
                            break;
                        #endregion
                        #region Step 8
                        // The objective is set to _CLOSED before the outlaw transporter is
                        // removed. That way the failure check near the end of update, which only
                        // runs while this objective is _UNRESOLVED, never sees the removed ship as
                        // dead.
                        case 7:
                            globals.cutScene.stop();

                            destroyFirstKonsortiumAttack.state = Objective.ObjectiveState._CLOSED;

                            outlawTransporter.setTargetArrow(false, Color.LimeGreen, false);
                            outlawTransporter.remove();
                            // The military transporter replaces the outlaw one as the allied ship
                            // and heads to Artifact_WPMilitary.
                            spawnMilitaryTransporter();

                            militaryTransporter.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Artifact_WPMilitary").mTranslation);

                            // Both spawns must come before the escort assignments below. Those
                            // assignments index defense ships 0 to 5 and transporters 0 to 2, so
                            // the map must supply at least six defenders and three transporters.
                            // Each pair of defenders escorts one transporter, on two different
                            // offsets.
                            spawnKonsortiumTransporters();
                            spawnKonsortiumTransportDefense();

                            konsortiumTransportDefense[0].aiBehaviour.setEscortTarget(konsortiumTransporters[0], 200, new Vector3(0, 0, -500), false);
                            konsortiumTransportDefense[1].aiBehaviour.setEscortTarget(konsortiumTransporters[0], 200, new Vector3(-500, 0, 0), false);
                            konsortiumTransportDefense[2].aiBehaviour.setEscortTarget(konsortiumTransporters[1], 200, new Vector3(0, 0, -500), false);
                            konsortiumTransportDefense[3].aiBehaviour.setEscortTarget(konsortiumTransporters[1], 200, new Vector3(500, 0, 0), false);
                            konsortiumTransportDefense[4].aiBehaviour.setEscortTarget(konsortiumTransporters[2], 200, new Vector3(0, 0, -500), false);
                            konsortiumTransportDefense[5].aiBehaviour.setEscortTarget(konsortiumTransporters[2], 200, new Vector3(0, 0, 500), false);

                            // Created after spawnKonsortiumTransporters so that it receives the
                            // filled list and not null.
                            destroyTransporters = new Objective_Destroy(Functions.getString("mission10_objective2"), true, konsortiumTransporters);
                            objectives.Add(destroyTransporters);
                            destroyTransporters.Success += new Objective.ObjectiveSuccessListener(OnKonsortiumTransporterStopped);
                            destroyTransporters.state = Objective.ObjectiveState._UNRESOLVED;

                            curStep++;
                            break;
                        #endregion
                    }
                }
            }

            #endregion

            #region Erreicht ein Konsortiumstransporter sein Ziel, versagt der Spieler die Mission
            if (destroyTransporters != null)
            {
                // While the transporter objective is open, the escort is topped up every frame. It
                // can only be thinned out after that objective succeeds, which is also when the
                // escort objective is created.
                if (destroyTransporters.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    refillKonsortiumTransportDefense();
                    for (int i = 0; i < konsortiumTransporters.Count; i++)
                    {
                        // Transporter i is matched to marker Artifact_WP(i+1), the same mapping
                        // spawnKonsortiumTransporters uses. Failure needs both an exact Vector3
                        // match of its destination with that marker and a distance under 200. For
                        // example, transporter 0 at 150 units from Artifact_WP1 while still
                        // heading there fails the mission.
                        if ((konsortiumTransporters[i].aiBehaviour.destination.Equals(map.GetMarkerByID("Artifact_WP" + (i + 1)).mTranslation))&&(Vector3.Distance(konsortiumTransporters[i].Position, map.GetMarkerByID("Artifact_WP" + (i + 1)).mTranslation) < 200))
                            setMissionFailure(Functions.getString("mission10_failtext03"));
                    }
                }
            }          
            #endregion 

            #region Scene 3

            if (destroyTransporterEscort != null)
            {
                // Scene 3 starts when OnKonsortiumTransporterEscortDestroyed sets _SUCCESS and
                // resets curStep. Step 7 closes the objective and so ends this switch.
                if (destroyTransporterEscort.state == Objective.ObjectiveState._SUCCESS)
                {
                    switch (curStep)
                    {
                        // A curStep of -1 jumps to step 7 and clears the player's and the military
                        // transporter's messages.
                        case -1:
                            curStep = 7;
                            playerShip.setMessage("", 0);
                            militaryTransporter.setMessage("", 0);                        
                            break;
                        #region Step 1
                        // The military transporter is teleported onto its waypoint with its
                        // current rotation. secondRefillKonsortiumFirstAttack revives only the
                        // dead entries of the first wave, spawned around the transporter and all
                        // aimed at it, and the allied escort is spawned to meet them.
                        case 0:
                            globals.cutScene.start(false, false, true);

                            playerShip.Throttle = 0;
                            playerShip.CurVel = 0;

                            militaryTransporter.setPosition(map.GetMarkerByID("Artifact_WPMilitary").mTranslation, militaryTransporter.rotation);
                            secondRefillKonsortiumFirstAttack();
                            spawnMilitaryEscort();

                            
                            setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100, 100, -250)));
                            setCameraTarget(playerShip.Position);

                            timer = 2000;
                            curStep++;
                            break;
                        #endregion
                        #region Step 2
                        // The player ship speaks twice, for 4000 and then 5000, while the camera
                        // stays on it.
                        case 1:
                            if (timer <= 0)
                            {
                                playerShip.setMessage("mission10_scene03_step01", 4000);
                                
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 3
                        case 2:
                            if (playerShip.RemainingMessageTime <= 0.0f)
                            {
                                playerShip.setMessage("mission10_scene03_step02", 5000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 4
                        // Cuts to the military transporter for its 7000 line. The camera drifts to
                        // the other side of it in the next step.
                        case 3:
                            if (playerShip.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(militaryTransporter.getDisplacedPosition(new Vector3(-100, 100, -250)));
                                setCameraTarget(militaryTransporter.Position);

                                militaryTransporter.setMessage("mission10_scene03_step03", 7000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 5
                        case 4:
                            moveCamera(militaryTransporter.getDisplacedPosition(new Vector3(-150, 100, 250)), 0.2f, 10);
                            moveCameraTarget(militaryTransporter.Position, 5, 10);

                            // The transporter starts for MilitaryTransporterEscape here, during
                            // the cutscene, while its 4000 line plays.
                            if (militaryTransporter.RemainingMessageTime <= 0.0f)
                            {
                                militaryTransporter.setMessage("mission10_scene03_step04", 4000);
                                militaryTransporter.aiBehaviour.setMoveToTarget(map.GetMarkerByID("MilitaryTransporterEscape").mTranslation);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 6
                        case 5:
                            moveCamera(militaryTransporter.getDisplacedPosition(new Vector3(-150, 100, 250)), 0.2f, 10);
                            moveCameraTarget(militaryTransporter.Position, 5, 10);

                            // Back to the player for a 4000 line. Step 6 only waits for it to end.
                            if (militaryTransporter.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100, 100, -250)));
                                setCameraTarget(playerShip.Position);
                                playerShip.setMessage("mission10_scene03_step05", 4000);

                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 7
                        case 6:
                            if (playerShip.RemainingMessageTime <= 0.0f)
                                curStep++;
                            
                            break;
                        #endregion
                        #region Step 8
                        // The escape destination is issued again and the transporter gets a green
                        // target arrow. The new objective reuses the same konsortiumFirstAttack
                        // list, so its targets are the ships the refills keep rewriting.
                        case 7:
                            globals.cutScene.stop();

                            destroyTransporterEscort.state = Objective.ObjectiveState._CLOSED;

                            militaryTransporter.aiBehaviour.setMoveToTarget(map.GetMarkerByID("MilitaryTransporterEscape").mTranslation);
                            militaryTransporter.setTargetArrow(true, Color.LimeGreen, true);

                            protectMilitaryTransporter = new Objective_Destroy(Functions.getString("mission10_objective3"), true, konsortiumFirstAttack);
                            objectives.Add(protectMilitaryTransporter);
                            protectMilitaryTransporter.Success += new Objective.ObjectiveSuccessListener(OnMilitaryTransporterProtected);                                                       
                            protectMilitaryTransporter.state = Objective.ObjectiveState._UNRESOLVED;

                            curStep++;
                            break;
                            #endregion
                    }
                }
            }

            if (protectMilitaryTransporter != null)
            {
                #region Die KI der Angreifer ist auf den letzten Konvoi fixiert, einzelne Verstärkungen sollten aber auch hinter anderen hinterher fliegen
                // This block only runs while the transporter is more than 300 units from
                // MilitaryTransporterEscape. Inside 300, refilling and retargeting stop, so the
                // objective over the first-wave list can be completed.
                if (protectMilitaryTransporter.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    if (Vector3.Distance(militaryTransporter.Position, map.GetMarkerByID("MilitaryTransporterEscape").mTranslation) > 300)
                    {
                        // The radio call waits until no cutscene is running and then plays once,
                        // guarded by its flag.
                        if ((globals.cutScene.state == CutScene.CutSceneState.none) && (!radio_artifact_played))
                        {
                            this.militaryBase.playRadioMessage("story_save_artifact", true);
                            this.radio_artifact_played = true;
                        }

                        // Even indices aim at the transporter and odd indices at the player.
                        ThirdRefillKOnsortiumFirstAttack();

                        // Re-issued every frame after the refill, so the escorts are handed the
                        // list that now holds any ships just put in.
                        foreach (SpaceShip cur in militaryEscort)
                            cur.aiBehaviour.setDestroyTarget(konsortiumFirstAttack, WeaponTypes.Primary);

                        // This fires once, only between 300 and 500 units out because of the
                        // enclosing check. For example, at 450 units the transporter announces its
                        // arrival and the objective's displayed name switches to the
                        // mission10_objective4 text. At 250 units the whole block is skipped.
                        if (Vector3.Distance(militaryTransporter.Position, map.GetMarkerByID("MilitaryTransporterEscape").mTranslation) < 500 && !radio_artifactSaved_played)
                        {
                            this.militaryTransporter.setMessage("mission10_scene04_step01", 5000);
                            this.radio_artifactSaved_played = true;

                            this.protectMilitaryTransporter.name = Functions.getString("mission10_objective4");
                        }
                    }
                }
                #endregion
            }
            #endregion

            #region Scene 4

            if (protectMilitaryTransporter != null)
            {
                // Scene 4 follows OnMilitaryTransporterProtected. Step 6 closes the objective and
                // ends this switch.
                if (protectMilitaryTransporter.state == Objective.ObjectiveState._SUCCESS)
                {
                    switch (curStep)
                    {
                        // A curStep of -1 jumps to step 6 and clears the player's and both bases'
                        // messages.
                        case -1:
                            curStep = 6;
                            playerShip.setMessage("", 0);
                            outlawBase.setMessage("", 0);
                            militaryBase.setMessage("", 0);
                            break;
                        #region Step 1
                        // The surviving escorts and the military transporter are removed. This
                        // happens while the protect objective is already _SUCCESS, so the
                        // transporter-death failure check does not react to it.
                        case 0:
                            globals.cutScene.start(false, false, true);

                            foreach (SpaceShip cur in militaryEscort)
                                if (cur.isAlive)
                                    cur.remove();
                            militaryTransporter.remove();

                            militaryBase.isActive = true;
                            playerShip.Throttle = 0;
                            playerShip.CurVel = 0;

                            setCameraPosition(militaryBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                            setCameraTarget(militaryBase.Position);

                            timer = 2000;
                            curStep++;
                            break;
                        #endregion
                        #region Step 2
                        // Three military base lines of 8000, 5000 and 4000 play while the camera
                        // eases around the base. Then the camera cuts to the player for a final
                        // 6000 line.
                        case 1:
                            moveCamera(militaryBase.getDisplacedPosition(new Vector3(600, 300, 950)), 0.1f, 10);
                            moveCameraTarget(militaryBase.Position, 3, 10);

                            if (timer <= 0)
                            {
                                militaryBase.setMessage("mission10_scene05_step01", 8000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 3
                        case 2:
                            moveCamera(militaryBase.getDisplacedPosition(new Vector3(600, 300, 950)), 0.1f, 10);
                            moveCameraTarget(militaryBase.Position, 3, 10);

                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                militaryBase.setMessage("mission10_scene05_step02", 5000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 4
                        case 3:
                            moveCamera(militaryBase.getDisplacedPosition(new Vector3(600, 300, 950)), 0.1f, 10);
                            moveCameraTarget(militaryBase.Position, 3, 10);

                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                militaryBase.setMessage("mission10_scene05_step03", 4000);
                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 5
                        case 4:
                            moveCamera(militaryBase.getDisplacedPosition(new Vector3(600, 300, 950)), 0.1f, 10);
                            moveCameraTarget(militaryBase.Position, 3, 10);

                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100, 100, -250)));
                                setCameraTarget(playerShip.Position);
                                playerShip.setMessage("mission10_scene05_step04", 6000);

                                curStep++;
                            }
                            break;
                        #endregion
                        #region Step 6
                        // Only waits for the player's line to end.
                        case 5:
                            if (playerShip.RemainingMessageTime <= 0.0f)
                                curStep++;
                            break;
                        #endregion
                        #region Step 7
                        // The battleship begins moving to Battleship_WP1 and becomes targetable.
                        // The bombers and its defense spawn together, and the damage objective is
                        // added with its handler before it is set to _UNRESOLVED.
                        case 6:
                            globals.cutScene.stop();

                            protectMilitaryTransporter.state = Objective.ObjectiveState._CLOSED;
                                                        
                            konsortiumBattleship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Battleship_WP1").mTranslation);
                            konsortiumBattleship.showTargetRect = true;

                            militaryTransporter.setTargetArrow(false, Color.LimeGreen, false);
                            
                            spawnMilitaryBombers();
                            spawnKonsortiumBattleshipDefense();

                            destroyKonsortiumBattleship = new Objective_Damage(Functions.getString("mission10_objective5"), true, konsortiumBattleship, 0.9f);
                            destroyKonsortiumBattleship.Success += new Objective.ObjectiveSuccessListener(OnBattleshipDestroyed);
                            objectives.Add(destroyKonsortiumBattleship);
                            destroyKonsortiumBattleship.state = Objective.ObjectiveState._UNRESOLVED;
                            curStep++;
                            break;
                        #endregion
                    }
                }
            }

            if (destroyKonsortiumBattleship != null)
            {
                #region Das Schlachtschiff fliegt seine Wegpunkte ab
                // Runs every frame of the battleship phase, so dead first-wave ships are always
                // replaced. The waypoints chain by proximity: within 400 of WP1 the ship is sent
                // to WP2, and within 400 of WP2 to WP3. Nothing follows WP3.
                if (destroyKonsortiumBattleship.state == Objective.ObjectiveState._UNRESOLVED)
                {                   
                    fourthRefillKonsortiumFirstAttack();

                    if (Vector3.Distance(konsortiumBattleship.Position, map.GetMarkerByID("Battleship_WP1").mTranslation) < 400)
                        konsortiumBattleship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Battleship_WP2").mTranslation);

                    if (Vector3.Distance(konsortiumBattleship.Position, map.GetMarkerByID("Battleship_WP2").mTranslation) < 400)
                        konsortiumBattleship.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Battleship_WP3").mTranslation);
                }
                #endregion
            }

            #endregion

            #region End

            if (destroyKonsortiumBattleship != null)
            {
                // The final cutscene only plays while the player ship is alive. From then on the
                // player ship is made invincible every frame this gate holds.
                if ((destroyKonsortiumBattleship.state == Objective.ObjectiveState._SUCCESS)
                    && (playerShip.isAlive))
                {
                    globals.players[0].ship.isInvincible = true;

                    switch (curStep)
                    {
                        // A curStep of -1 jumps to step 6 and clears both bases' messages.
                        case -1:
                            curStep = 6;
                            outlawBase.setMessage("", 0);
                            militaryBase.setMessage("", 0);
                            break;
                        // The battleship's generator status is set to 0. The camera holds on it
                        // for 13000, longer than the 2000 waits used elsewhere, before the
                        // dialogue begins.
                        case 0:
                            globals.cutScene.start(false, false, true);
                            militaryBase.isActive = true;
                            playerShip.Throttle = 0;
                            playerShip.CurVel = 0;

                            setCameraPosition(konsortiumBattleship.getDisplacedPosition(new Vector3(400, 300, -950)));
                            setCameraTarget(konsortiumBattleship.Position);
                            konsortiumBattleship.generator.status = 0.0f;
                            timer = 13000;
                            curStep++;
                            break;
                        case 1:
                            moveCamera(konsortiumBattleship.getDisplacedPosition(new Vector3(800, 300, 950)), 0.1f, 10);
                            moveCameraTarget(konsortiumBattleship.Position, 3, 10);
                            if (timer <= 0)
                            {
                                setCameraPosition(militaryBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                                setCameraTarget(militaryBase.Position);

                                militaryBase.setMessage("mission10_scene06_step01", 8000);
                                curStep++;
                            }
                            break;
                        // Three military base lines of 8000, 5000 and 4000, then a 6000 line from
                        // the outlaw base. Step 5 waits for that last line to end.
                        case 2:
                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                militaryBase.setMessage("mission10_scene06_step02", 5000);
                                curStep++;
                            }
                            break;
                        case 3:
                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                militaryBase.setMessage("mission10_scene06_step03", 4000);
                                curStep++;
                            }
                            break;
                        case 4:
                            if (militaryBase.RemainingMessageTime <= 0.0f)
                            {
                                setCameraPosition(outlawBase.getDisplacedPosition(new Vector3(400, 300, -950)));
                                setCameraTarget(outlawBase.Position);

                                outlawBase.setMessage("mission10_scene06_step04", 6000);
                                curStep++;
                            }
                            break;
                        case 5:
                            if (outlawBase.RemainingMessageTime <= 0.0f)
                                curStep++;

                            break;
                        // Closing the objective is what allows the success check below, once the
                        // cutscene state is back to none.
                        case 6:
                            globals.cutScene.stop();
                            
                            destroyKonsortiumBattleship.state = Objective.ObjectiveState._CLOSED;

                            curStep++;
                            break;
                    }
                }
            }

            #region Missionsbedingungen
            // Losing the outlaw transporter fails the mission only during the open Scene 1 fight.
            if (destroyFirstKonsortiumAttack.state == Objective.ObjectiveState._UNRESOLVED)
            {
                if (outlawTransporter.isAlive == false)
                    setMissionFailure(Functions.getString("mission10_failtext01"));
            }

            // The same failure text is used if the military transporter dies while it is being
            // protected.
            if (protectMilitaryTransporter != null)
            {
                if (protectMilitaryTransporter.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    if (militaryTransporter.isAlive == false)
                        setMissionFailure(Functions.getString("mission10_failtext01"));
                }
            }

            if (destroyKonsortiumBattleship != null)
            {
                #region Ende
                // Success needs both the closed battleship objective and no running cutscene, so
                // it cannot trigger in the middle of the final scene.
                if ((destroyKonsortiumBattleship.state == Objective.ObjectiveState._CLOSED)&&(globals.cutScene.state == CutScene.CutSceneState.none))
                {
                    setMissionSuccess();
                }
                #endregion
            }
            #endregion

            // The base update runs last, after all scene and condition logic for this frame.
            base.update();
            #endregion
        }
        #endregion

        /// <summary>
        /// Refills the first wave during the battleship phase. Each dead entry is replaced by a
        /// ship of the same type at a random angle from 0 to 358 degrees, 10000 units from the
        /// player in the XZ plane. Unlike the other refills, the factory gets 2 as its last
        /// argument. Even indices attack the bomber list and odd indices attack the player.
        /// </summary>
        private void fourthRefillKonsortiumFirstAttack()
        {
            Vector3 differenz;

            for (int i = 0; i < konsortiumFirstAttack.Count; i++)
            {
                if (!konsortiumFirstAttack[i].isAlive)
                {
                    float angle;
                    angle = MathHelper.ToRadians(globals.rand.Next(0, 359));

                    // The offset lies on a circle of radius 10000. At 0 degrees it is (0, 0,
                    // -10000); at 90 degrees it is (-10000, 0, 0).
                    differenz  = Vector3.Zero;
                    differenz.X = -(float)Math.Sin(angle) * 10000.0f;
                    differenz.Z = -(float)Math.Cos(angle) * 10000.0f;

                    SpaceShip newShip = globals.shipFactory.CreateSpaceship(konsortiumFirstAttack[i].shipType, globals.players[0].ship.Position + differenz, 2);
                    if (i % 2 == 0)
                        newShip.aiBehaviour.setDestroyTarget(militaryBombers, WeaponTypes.Primary);
                    else
                        newShip.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    newShip.showTargetRect = true;
                    for (int j = 0; j < newShip.weapons.Count; j++)
                    {
                        newShip.mountWeapon(j, getRandomWeapon(newShip.weapons[j], 1.0f));
                    }
                    newShip.systems[0].mountSystem(new ShieldGenerator(newShip, 0.3f));
                    newShip.hullArmor *= 0.5f;
                    konsortiumFirstAttack[i] = newShip;
                }
            }
        }

        /// <summary>
        /// Spawns the battleship's guard from the map's KonsortiumDefense entries. Every guard
        /// targets the player with skill 0.8, random weapons at 0.5, a 0.3 shield and halved hull
        /// armor.
        /// </summary>
        private void spawnKonsortiumBattleshipDefense()
        {
            konsortiumBattleshipDefense = spawnShips(map.GetShipsByID("KonsortiumDefense"), 0);

            foreach (SpaceShip cur in konsortiumBattleshipDefense)
            {
                cur.aiBehaviour.aiSkill = 0.8f;
                cur.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);

                for (int i = 0; i < cur.weapons.Count; i++)
                {
                    cur.mountWeapon(i, getRandomWeapon(cur.weapons[i], 0.5f));
                }
                cur.systems[0].mountSystem(new ShieldGenerator(cur, 0.3f));
                cur.hullArmor *= 0.5f;
                cur.prepareShip ();
            }

        }

        /// <summary>
        /// The bombers get fixed stats (armor 2000, max velocity 6) and attack the battleship with
        /// secondary weapons. Slot 0 always gets a torpedo launcher, and random weapons fill only
        /// the slots from 1 up. Their torpedo count is set last, after prepareShip.
        /// </summary>
        private void spawnMilitaryBombers()
        {
            militaryBombers = spawnShips(map.GetShipsByID("MilitaryBombers"), 1);

            foreach (SpaceShip cur in militaryBombers)
            {
                cur.aiBehaviour.aiSkill = 1.0f;
                cur.hullArmor = 2000;
                cur.engine.MaxVel = 6;

                cur.pilotName = Functions.getString("mission10_bombers");
                cur.aiBehaviour.setDestroyTarget(konsortiumBattleship, WeaponTypes.Secondary);
                cur.mountWeapon(0, new TorpedoLauncher(cur.weapons[0], 3, 3.0f));
                for (int i = 1; i < cur.weapons.Count; i++)
                {
                    cur.mountWeapon(i, getRandomWeapon(cur.weapons[i], 1.0f));
                }
                cur.systems[0].mountSystem(new ShieldGenerator(cur, 2f));
                cur.systems[1].mountSystem(new ArmorPlates(cur, 2f));
                cur.setTargetArrow(true, Color.LimeGreen, true);
                cur.prepareShip();
                cur.torpedos = 5000;
            }
        }

        /// <summary>
        /// Refills the first wave during the protection phase. New ships appear 10000 units from
        /// the military transporter, with even indices attacking it and odd indices attacking the
        /// player.
        /// </summary>
        private void ThirdRefillKOnsortiumFirstAttack()
        {
            for (int i = 0; i < konsortiumFirstAttack.Count; i++)
            {
                if (!konsortiumFirstAttack[i].isAlive)
                {
                    float angle;
                    angle = MathHelper.ToRadians(globals.rand.Next(0, 359));

                    Vector3 differenz = Vector3.Zero;
                    differenz.X = -(float)Math.Sin(angle) * 10000.0f;
                    differenz.Z = -(float)Math.Cos(angle) * 10000.0f;

                    SpaceShip newShip = globals.shipFactory.CreateSpaceship(konsortiumFirstAttack[i].shipType, militaryTransporter.Position + differenz, 0);
                    if (i % 2 == 0)
                        newShip.aiBehaviour.setDestroyTarget(militaryTransporter, WeaponTypes.Primary);
                    else
                        newShip.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    newShip.showTargetRect = true;
                    for (int j = 0; j < newShip.weapons.Count; j++)
                    {
                        newShip.mountWeapon(j, getRandomWeapon(newShip.weapons[j], 1.0f));
                    }
                    newShip.systems[0].mountSystem(new ShieldGenerator(newShip, 0.3f));
                    newShip.hullArmor *= 0.5f;
                    newShip.prepareShip();

                    konsortiumFirstAttack[i] = newShip;
                }
            }
        }

        /// <summary>
        /// Allied escort from the map's MilitaryEscort entries. It has weak random weapons at 0.1
        /// and skill 0.4, and targets the first-wave list, which update re-issues every frame of
        /// the protection phase.
        /// </summary>
        private void spawnMilitaryEscort()
        {
            militaryEscort = spawnShips(map.GetShipsByID("MilitaryEscort"), 1);

            foreach (SpaceShip cur in militaryEscort)
            {
                cur.aiBehaviour.aiSkill = 0.4f;
                cur.aiBehaviour.setDestroyTarget(konsortiumFirstAttack, WeaponTypes.Primary);

                for (int i = 0; i < cur.weapons.Count; i++)
                {
                    cur.mountWeapon(i, getRandomWeapon(cur.weapons[i], 0.1f));
                }

                cur.systems[0].mountSystem(new ShieldGenerator(cur, 0.3f));
                cur.hullArmor *= 0.5f;
                cur.prepareShip();
                cur.prepareShip();
            }
        }

        /// <summary>
        /// Used once at the start of Scene 3. Every revived first-wave ship appears 10000 units
        /// from the military transporter and targets it, with no split by index.
        /// </summary>
        private void secondRefillKonsortiumFirstAttack()
        {
            for (int i = 0; i < konsortiumFirstAttack.Count; i++)
            {
                if (!konsortiumFirstAttack[i].isAlive)
                {
                    float angle;
                    angle = MathHelper.ToRadians(globals.rand.Next(0, 359));

                    Vector3 differenz = Vector3.Zero;
                    differenz.X = -(float)Math.Sin(angle) * 10000.0f;
                    differenz.Z = -(float)Math.Cos(angle) * 10000.0f;

                    SpaceShip newShip = globals.shipFactory.CreateSpaceship(konsortiumFirstAttack[i].shipType, militaryTransporter.Position + differenz, 0);
                    newShip.aiBehaviour.setDestroyTarget(militaryTransporter, WeaponTypes.Primary);
                    newShip.showTargetRect = true;
                    for (int j = 0; j < newShip.weapons.Count; j++)
                    {
                        newShip.mountWeapon(j, getRandomWeapon(newShip.weapons[j], 1.0f));
                    }
                    newShip.systems[0].mountSystem(new ShieldGenerator(newShip, 0.3f));
                    newShip.hullArmor *= 0.5f;
                    newShip.prepareShip();

                    konsortiumFirstAttack[i] = newShip;
                }
            }
        }

        /// <summary>
        /// Replaces dead transport escorts with ships of the same type 10000 units from the player,
        /// all targeting the player. They carry lighter random weapons at 0.3 and a 0.2 shield.
        /// </summary>
        private void refillKonsortiumTransportDefense()
        {
            for (int i = 0; i < konsortiumTransportDefense.Count; i++)
            {
                if (!konsortiumTransportDefense[i].isAlive)
                {
                    float angle;
                    angle = MathHelper.ToRadians(globals.rand.Next(0, 359));

                    Vector3 differenz = Vector3.Zero;
                    differenz.X = -(float)Math.Sin(angle) * 10000.0f;
                    differenz.Z = -(float)Math.Cos(angle) * 10000.0f;

                    SpaceShip newShip = globals.shipFactory.CreateSpaceship(konsortiumTransportDefense[i].shipType, globals.players[0].ship.Position + differenz, 0);
                    newShip.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    newShip.showTargetRect = true;
                    for (int j = 0; j < newShip.weapons.Count; j++)
                    {
                        newShip.mountWeapon(j, getRandomWeapon(newShip.weapons[j],0.3f));
                    }
                    newShip.systems[0].mountSystem(new ShieldGenerator(newShip, 0.2f));
                    newShip.hullArmor *= 0.5f;

                    konsortiumTransportDefense[i] = newShip;
                }
            }
        }

        /// <summary>
        /// No targets are set here; the last step of Scene 2 assigns each defender its escort
        /// target right after this call.
        /// </summary>
        private void spawnKonsortiumTransportDefense()
        {
            konsortiumTransportDefense = spawnShips(map.GetShipsByID("KonsortiumTransportDefense"), 0);

            foreach (SpaceShip cur in konsortiumTransportDefense)
            {
                cur.aiBehaviour.aiSkill = 0.8f;

                for (int i = 0; i < cur.weapons.Count; i++)
                {
                    cur.mountWeapon(i, getRandomWeapon(cur.weapons[i], 0.4f));
                }
                cur.systems[0].mountSystem(new ShieldGenerator(cur, 0.2f));
                cur.hullArmor *= 0.5f;
                cur.prepareShip();
            }

        }

        /// <summary>
        /// Transporter i is sent to Artifact_WP(i+1). The failure check in update relies on this
        /// same index-to-marker mapping, so the two must stay in step. The transporters are slow
        /// (max velocity 3) with 900 armor and a 0.8 shield.
        /// </summary>
        private void spawnKonsortiumTransporters()
        {
            konsortiumTransporters = spawnShips(map.GetShipsByID("KonsortiumTransporter"), 0);
            for (int i = 0; i < konsortiumTransporters.Count; i++)
            {
                konsortiumTransporters[i].aiBehaviour.setMoveToTarget(map.GetMarkerByID("Artifact_WP" + (i + 1)).mTranslation);
                konsortiumTransporters[i].hullArmor = 900;
                konsortiumTransporters[i].systems[0].mountSystem(new ShieldGenerator(konsortiumTransporters[i], 0.8f));
                konsortiumTransporters[i].engine.MaxVel = 3;
                konsortiumTransporters[i].prepareShip();
            }
        }

        /// <summary>
        /// The allied transporter for Scenes 3 and 4. It is as slow as the Konsortium transporters
        /// but has 3000 armor.
        /// </summary>
        private void spawnMilitaryTransporter()
        {
            militaryTransporter = spawnShip(map.GetShipByID("MilitaryTransporter"), 1);
            militaryTransporter.engine.MaxVel = 3;
            militaryTransporter.pilotName = Functions.getString("mission10_salvage_military");
            militaryTransporter.systems[0].mountSystem(new ShieldGenerator(militaryTransporter, 0.5f));
            militaryTransporter.hullArmor = 3000;
            militaryTransporter.prepareShip();
        }

        /// <summary>
        /// Refills the first wave during Scene 1. New ships appear 10000 units from the player,
        /// with even indices attacking the outlaw transporter and odd indices attacking the player.
        /// </summary>
        private void refillKonsortiumFirstAttack()
        {
            for (int i = 0; i < konsortiumFirstAttack.Count; i++)
            {
                if (!konsortiumFirstAttack[i].isAlive)
                {
                    float angle;
                    angle = MathHelper.ToRadians(globals.rand.Next(0, 359));

                    Vector3 differenz = Vector3.Zero;
                    differenz.X = -(float)Math.Sin(angle) * 10000.0f;
                    differenz.Z = -(float)Math.Cos(angle) * 10000.0f;

                    SpaceShip newShip = globals.shipFactory.CreateSpaceship(konsortiumFirstAttack[i].shipType, globals.players[0].ship.Position + differenz, 0);
                    if (i % 2 == 0)
                        newShip.aiBehaviour.setDestroyTarget(outlawTransporter, WeaponTypes.Primary);
                    else
                        newShip.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    newShip.showTargetRect = true;
                    for (int j = 0; j < newShip.weapons.Count; j++)
                    {
                        newShip.mountWeapon(j, getRandomWeapon(newShip.weapons[j], 1.0f));
                    }
                    newShip.systems[0].mountSystem(new ShieldGenerator(newShip, 0.3f));
                    newShip.hullArmor *= 0.5f;
                    newShip.prepareShip();

                    konsortiumFirstAttack[i] = newShip;
                }
            }
        }

        /// <summary>
        /// Creates everything present from the start. The outlaw transporter and both bases are the
        /// scene speakers, the battleship waits in place, and the first wave is spawned inactive
        /// until Scene 1 step 5 turns it on.
        /// </summary>
        private void spawnOnLoad()
        {
            outlawTransporter = spawnShip(map.GetShipByID("OutlawTransporter"), 1);
            outlawTransporter.pilotName = Functions.getString("mission10_salvage_team");
            outlawTransporter.engine.MaxVel = 3;
            outlawTransporter.hullArmor = 2500;
            outlawTransporter.systems[0].mountSystem(new ShieldGenerator(outlawTransporter, 0.5f));
            outlawTransporter.setTargetArrow(true, Color.LimeGreen, true);
            outlawTransporter.prepareShip();

            // The outlaw base is built through the ship factory from the map entry's translation
            // and rotation, not through spawnShip. It is invincible and has no target rectangle.
            outlawBase = globals.shipFactory.CreateSpaceship(ShipType.Outlaw_BigTransporter, map.GetShipByID("OutlawBase").mTranslation, map.GetShipByID("OutlawBase").mRotation, 1);
            outlawBase.pilotName = Functions.getString("mission10_outlaw_base");
            outlawBase.systems[0].mountSystem(new ShieldGenerator(outlawBase, 1));
            outlawBase.isInvincible = true;
            outlawBase.showTargetRect = false;

            // The battleship has slow rotation, 80000 hull armor and a 10000 explosion timer. Its
            // target rectangle stays hidden until Scene 4 shows it.
            konsortiumBattleship = spawnShip(map.GetShipByID("KonsortiumBattleship"), 0);
            konsortiumBattleship.pilotName = Functions.getString("mission10_consortium_base");
            konsortiumBattleship.systems[0].mountSystem(new ShieldGenerator(konsortiumBattleship, 1));
            konsortiumBattleship.engine.RotationSpeed = 0.1f;
            konsortiumBattleship.hullArmor = 80000;
            konsortiumBattleship.showTargetRect = false;
            konsortiumBattleship.explosionTimer = 10000f;
            konsortiumBattleship.prepareShip();

            militaryBase = spawnShip(map.GetShipByID("MilitaryBase"), 1);
            militaryBase.pilotName = Functions.getString("mission10_military_base");
            militaryBase.systems[0].mountSystem(new ShieldGenerator(militaryBase, 1));
            militaryBase.showTargetRect = false;
            militaryBase.isInvincible = true;
            // Stays inactive until step 0 of Scene 2 switches it on.
            militaryBase.isActive = false;

            konsortiumFirstAttack = spawnShips(map.GetShipsByID("KonsortiumTransporterFirstAttack"), 0);
            foreach (SpaceShip cur in konsortiumFirstAttack)
            {
                cur.aiBehaviour.aiSkill = 0.8f;
                // At first every attacker targets the outlaw transporter. Only refilled ships
                // split their targets by index.
                cur.aiBehaviour.setDestroyTarget(outlawTransporter, WeaponTypes.Primary);
                cur.isActive = false;
                for (int i = 0; i < cur.weapons.Count; i++)
                {
                    cur.mountWeapon(i, getRandomWeapon(cur.weapons[i], 1.0f));
                }
                cur.systems[0].mountSystem(new ShieldGenerator(cur, 0.3f));
                cur.hullArmor *= 0.5f;
                cur.prepareShip();
            }
        }

        /// <summary>
        /// Marks the first wave as beaten and restarts curStep at 0, which starts Scene 2 on the
        /// next update.
        /// </summary>
        public void OnFirstAttackDestroyed(Object sender, EventArgs args)
        {
            destroyFirstKonsortiumAttack.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// No scene is gated on this objective's success, so the handler creates the escort
        /// objective itself. Once this objective is no longer _UNRESOLVED, update stops refilling
        /// the escort, so it can now be destroyed.
        /// </summary>
        public void OnKonsortiumTransporterStopped(Object sender, EventArgs args)
        {
            destroyTransporters.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;

            destroyTransporterEscort = new Objective_Destroy(Functions.getString("mission10_objective4"), true, konsortiumTransportDefense);
            objectives.Add(destroyTransporterEscort);
            destroyTransporterEscort.Success += new Objective.ObjectiveSuccessListener(OnKonsortiumTransporterEscortDestroyed);
            destroyTransporterEscort.state = Objective.ObjectiveState._UNRESOLVED;
        }

        /// <summary>
        /// Sets _SUCCESS and resets curStep, which starts Scene 3.
        /// </summary>
        public void OnKonsortiumTransporterEscortDestroyed(Object sender, EventArgs args)
        {
            destroyTransporterEscort.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Sets _SUCCESS and resets curStep, which starts Scene 4.
        /// </summary>
        public void OnMilitaryTransporterProtected(Object sender, EventArgs args)
        {
            protectMilitaryTransporter.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Sets _SUCCESS and resets curStep, which starts the final cutscene if the player ship is
        /// alive.
        /// </summary>
        public void OnBattleshipDestroyed(Object sender, EventArgs args)
        {
            destroyKonsortiumBattleship.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Follows the same pattern as the other handlers, for the battleship-defense objective
        /// field.
        /// </summary>
        public void OnBattleshipDefenseDestroyed(Object sender, EventArgs args)
        {
            destroyKonsortiumBattleshipDefense.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Gives direct read and write access to the battleship guard list. It is null until the
        /// last step of Scene 4 spawns it.
        /// </summary>
        public List<SpaceShip> KonsortiumBattleshipDefense
        {
            get { return konsortiumBattleshipDefense; }
            set { konsortiumBattleshipDefense = value; }
        }
        
    }
}
