/*
 * Scripts a three-phase escort mission: beat the chasers around a scout, keep the scout alive for
 * a timed stretch, then escort it to an escape marker, with a cutscene before each phase and a
 * closing one after the last. Each phase is a switch over the shared curStep, guarded by the state
 * of its objective, so only one switch runs its steps at a time. The objective success handlers
 * reset curStep to 0 and create the next objective, which hands control to the next switch. A
 * curStep of -1 makes the active switch jump straight to the step that ends its cutscene. The
 * mission succeeds once the closing scene ends and fails on any frame the scout is dead.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapSerializing.Data;

namespace SpaceGame.Scenarios
{
	class Mission06 : Mission
	{
		/// <summary>
		/// Resolved by the success handler when all chasers and the boss are gone. Its switch
		/// drives the opening cutscene, and it is later set to closed to open the counter and
		/// respawn block.
		/// </summary>
		Objective_Destroy destroyWave1;
		/// <summary>
		/// Null until the first wave is beaten, so every check against it is null-guarded.
		/// </summary>
		Objective_Survive protectScout;
		/// <summary>
		/// Null until the survive phase ends. The win check near the end of update writes its state
		/// without a null check.
		/// </summary>
		Objective_None gotoEscapePoint;

        /// <summary>
        /// After begin this is the same list object as the first objective's targets, so it also
        /// holds the boss as its last element. Every loop and respawn over it therefore includes
        /// the boss.
        /// </summary>
        List<SpaceShip> konsortiumChasers;
        SpaceShip konsortiumChasersBoss;
        SpaceShip escapingScout;
        SpaceShip playerShip;

        /// <summary>
        /// Makes the escape-phase attack warning fire once, even though its timer condition stays
        /// true on every later frame.
        /// </summary>
        bool attackMessageViewed;
        /// <summary>
        /// Latches once the scout is within 500 units of the escape marker, so the win branch sets
        /// the objective state and resets curStep only once.
        /// </summary>
        bool missionWon;

		public Mission06()
			: base(6)
		{
			description = Functions.getString("mission06_briefing");
			// Scales the base map coordinates by the display resize factor and rounds them to
			// whole pixels; with a factor of 1.5 the marker lands at (900, 600).
			mapPosition = new Vector2((int)Math.Round(600 * globals.resizeFactor), (int)Math.Round(400 * globals.resizeFactor));
            mapFile = "Content\\Maps\\mission06";
		}

		public override void load()
		{
			base.load();

            // Clears the references from any earlier load before the spawn helpers below assign
            // them again. The attack-warning flag is cleared so the warning can show again.
            konsortiumChasers = null;
            konsortiumChasersBoss = null;
            escapingScout = null;
            attackMessageViewed = false;

            // Builds the player's interceptor at the map's spawn marker on team 1, then fills
            // every weapon slot and six system slots before prepareShip.
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            assignShip(playerShip);
            playerShip.mountWeapon(0, new Laser(playerShip.weapons[0], 2, 1f));
            playerShip.mountWeapon(1, new Laser(playerShip.weapons[1], 2, 1f));
            playerShip.mountWeapon(2, new PlasmaGun(playerShip.weapons[2], 2, 1f, new AP()));
            playerShip.mountWeapon(3, new MissileLauncher(playerShip.weapons[3], 2, 1f));
            playerShip.mountWeapon(4, new FastGun(playerShip.weapons[4], 2, 1f, new AP()));
            playerShip.systems[0].mountSystem(new Afterburner(playerShip));
            playerShip.systems[1].mountSystem(new SupportGenerator(playerShip, 1));
            playerShip.systems[2].mountSystem(new ShieldGenerator(playerShip, 1f));
            playerShip.systems[3].mountSystem(new ShieldGenerator(playerShip, 1f));
            playerShip.systems[4].mountSystem(new ArmorPlates(playerShip, 1f));
            playerShip.systems[5].mountSystem(new ArmorPlates(playerShip, 1f));
            playerShip.prepareShip();
            // Adds the interceptor type to the player's list of available ships.
            globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumInterceptor);

            spawnFoxx();
            spawnFirstKonsortium();

            levelSize = 50000;
            // Sizes the collision grid to the 50000-unit level set just above, so levelSize must
            // be assigned first.
            globals.collisionManager.CreateGrid(levelSize);

            // Sets up the on-screen counter but leaves it hidden; the survive and escape phases
            // turn it on and write its value every frame.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10f;
            globals.counter.preText = Functions.getString("mission06_timer_name");
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);
		}

		public override void begin()
		{
            // Takes the ship from the player slot instead of keeping the one built in load, so
            // later steps act on the ship the player holds when the mission begins.
            playerShip = globals.players[0].ship;

			base.begin();
            // Before the opening cutscene, the scout flies to the search point while every chaser
            // hunts it.
            escapingScout.aiBehaviour.setMoveToTarget(map.GetMarkerByID("SearchPoint1").mTranslation);
            foreach (SpaceShip konsortiumChaser in konsortiumChasers)
            {
                konsortiumChaser.aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
            }
            // This is the same list object, not a copy, so adding the boss here also appends it to
            // konsortiumChasers.
            List<SpaceShip> wave1Targets = konsortiumChasers;
            wave1Targets.Add(konsortiumChasersBoss);
            destroyWave1 = new Objective_Destroy(Functions.getString("mission06_objective1"), true, wave1Targets);
            destroyWave1.Success += new Objective.ObjectiveSuccessListener(OnChasersDestroyed);
            objectives.Add(destroyWave1);
            // The objective is marked unresolved before the first update, since update's opening
            // switch only runs while the state is unresolved.
            destroyWave1.state = Objective.ObjectiveState._UNRESOLVED;
            konsortiumChasersBoss.aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
		}

		public override void update()
		{
			if (destroyWave1.state == Objective.ObjectiveState._UNRESOLVED)
			{
				// curStep walks through the opening cutscene. Steps 1 to 11 each wait for a timer
				// or the current speaker's message to end before starting the next line, and step
				// 12 returns control, after which curStep stays at 13.
				switch (curStep)
				{
                    // Skip path: puts the scout, player, chasers and boss where the full scene
                    // would leave them, clears the pending messages, sets the targets step 12 also
                    // sets, and jumps to step 12.
                    case -1:
                        curStep = 12;
                        playerShip.setMessage("", 0);
                        escapingScout.setMessage("", 0);
                        konsortiumChasersBoss.setMessage("", 0);
                        konsortiumChasers[0].setMessage("", 0);
                        escapingScout.setPosition(map.GetMarkerByID("SearchPoint1").mTranslation, new Vector3(0, MathHelper.ToRadians(285), 0));
                        escapingScout.prepareShip();
                        // After prepareShip, the scout's armor is lowered by 800 here, where the
                        // full scene instead halves it at step 2.
                        escapingScout.curArmor.AddValue(-800);
                        playerShip.setPosition(map.GetMarkerByID("CS1_PlayerStop").mTranslation, playerShip.rotation);
                        konsortiumChasers[0].setPosition(map.GetMarkerByID("CS1_Chaser1_Stop").mTranslation, Vector3.Zero);
                        konsortiumChasers[1].setPosition(map.GetMarkerByID("CS1_Chaser2_Stop").mTranslation, Vector3.Zero);
                        konsortiumChasers[2].setPosition(map.GetMarkerByID("CS1_Chaser3_Stop").mTranslation, Vector3.Zero);
                        konsortiumChasers[3].setPosition(map.GetMarkerByID("CS1_Chaser4_Stop").mTranslation, Vector3.Zero);
                        konsortiumChasersBoss.setPosition(map.GetMarkerByID("CS1_Boss_Stop").mTranslation, Vector3.Zero);
                        konsortiumChasers[0].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        konsortiumChasers[1].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        konsortiumChasers[2].aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
                        konsortiumChasers[3].aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
                        konsortiumChasersBoss.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        break;

					case 0:
                        // Starts the cutscene, moves the player back to the spawn marker facing
                        // 180 degrees, and aims the camera at the scout before the 1000 timer
                        // starts.
                        globals.cutScene.start(false, false, true);
						playerShip.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, new Vector3(0,MathHelper.ToRadians(180),0));
						setCameraPosition(map.GetMarkerByID("CS_01_Pos").mTranslation);
                        setCameraTarget(escapingScout.Position);
                        timer = 1000;
						++curStep;
						break;

					case 1:
                        moveCameraTarget(escapingScout.Position, 10, 10);
						if (timer <= 0)
						{
                            playerShip.setMessage("mission06_scene01_step01", 7000);
							++curStep;
						}
						break;

					case 2:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCameraFOV(10, 2);
                        // Waits for both the player's line to finish and the scout to be within
                        // 200 units of the search point. The scout then stops, its armor drops to
                        // half its maximum, and all five pursuers hold position.
                        if (playerShip.RemainingMessageTime <= 0 && Vector3.Distance(escapingScout.Position, map.GetMarkerByID("SearchPoint1").mTranslation) < 200f)
						{
                            escapingScout.engine.MaxVel = 0;
                            escapingScout.curArmor.SetValue(escapingScout.curArmor.MaxValue / 2);
                            konsortiumChasers[0].aiBehaviour.setWait();
                            konsortiumChasers[1].aiBehaviour.setWait();
                            konsortiumChasers[2].aiBehaviour.setWait();
                            konsortiumChasers[3].aiBehaviour.setWait();
                            konsortiumChasersBoss.aiBehaviour.setWait();
                            playerShip.setMessage("mission06_scene01_step02", 6000);
                            ++curStep;
						}
						break;

					case 3:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCameraFOV(10, 2);
                        if (playerShip.RemainingMessageTime <= 0)
						{
                            globals.cutScene.FadeOut();
							++curStep;
						}
						break;

					case 4:
						moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCameraFOV(10, 2);
                        // Once the fade-out ends, the screen is hidden, so the pursuers are moved
                        // to their start markers here and then flown to their stop markers for the
                        // next shot.
                        if (!globals.cutScene.isFadingOut)
						{
                            konsortiumChasers[0].setPosition(map.GetMarkerByID("CS1_Chaser1_Start").mTranslation, Vector3.Zero);
                            konsortiumChasers[1].setPosition(map.GetMarkerByID("CS1_Chaser2_Start").mTranslation, Vector3.Zero);
                            konsortiumChasers[2].setPosition(map.GetMarkerByID("CS1_Chaser3_Start").mTranslation, Vector3.Zero);
                            konsortiumChasers[3].setPosition(map.GetMarkerByID("CS1_Chaser4_Start").mTranslation, Vector3.Zero);
                            konsortiumChasersBoss.setPosition(map.GetMarkerByID("CS1_Boss_Start").mTranslation, Vector3.Zero);
                            konsortiumChasers[0].aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_Chaser1_Stop").mTranslation);
                            konsortiumChasers[1].aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_Chaser2_Stop").mTranslation);
                            konsortiumChasers[2].aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_Chaser3_Stop").mTranslation);
                            konsortiumChasers[3].aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_Chaser4_Stop").mTranslation);
                            konsortiumChasersBoss.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_Boss_Stop").mTranslation);
                            playerShip.aiBehaviour.setMoveToTarget(map.GetMarkerByID("CS1_PlayerStop").mTranslation);
							konsortiumChasersBoss.setMessage("mission06_scene01_step03", 4000);
							setCameraFOV(15);
							++curStep;
						}
						break;

					case 5:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        // The camera rises 200 units above the first camera marker while the
                        // boss's line plays.
                        moveCamera(map.GetMarkerByID("CS_01_Pos").mTranslation + new Vector3(0, 200, 0), 0.5f);
                        moveCameraFOV(15, 0.5f);
                        if (konsortiumChasersBoss.RemainingMessageTime <= 0)
						{
                            escapingScout.setMessage("mission06_scene01_step04", 5000);
							++curStep;
						}
						break;

					case 6:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        // Steps 6 to 11 alternate boss and player lines while the camera follows a
                        // point displaced 200 then 150 units from the player.
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 200, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (escapingScout.RemainingMessageTime <= 0)
						{
							konsortiumChasersBoss.setMessage("mission06_scene01_step05", 4000);
							++curStep;
						}
						break;

					case 7:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 200, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (konsortiumChasersBoss.RemainingMessageTime <= 0)
						{
							playerShip.setMessage("mission06_scene01_step06", 4000);
							++curStep;
						}
						break;

					case 8:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 150, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (playerShip.RemainingMessageTime <= 0)
						{
							konsortiumChasersBoss.setMessage("mission06_scene01_step07", 4000);
							++curStep;
						}
						break;

					case 9:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 150, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (konsortiumChasersBoss.RemainingMessageTime <= 0)
						{
							playerShip.setMessage("mission06_scene01_step08", 4000);
							++curStep;
						}
						break;

					case 10:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 150, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (playerShip.RemainingMessageTime <= 0)
						{
							konsortiumChasersBoss.setMessage("mission06_scene01_step09", 4000);
							++curStep;
						}
						break;

					case 11:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(0, 150, 200)), 0.1f);
                        moveCameraFOV(45, 0.2f);
                        if (konsortiumChasersBoss.RemainingMessageTime <= 0)
						{
                            ++curStep;
						}
						break;

					case 12:
                        // Ends the cutscene and arms the fight. Because the list includes the
                        // boss, the loop also raises the boss's top speed to 10 before the
                        // explicit line below. The two lower-indexed chasers and the boss target
                        // the player, and the other two target the scout.
                        globals.cutScene.stop();
                        destroyWave1.state = Objective.ObjectiveState._UNRESOLVED;
                        foreach (SpaceShip konsortiumChaser in konsortiumChasers)
                        {
                            konsortiumChaser.engine.MaxVel = 10;
                        }
                        konsortiumChasers[0].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        konsortiumChasers[1].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                        konsortiumChasers[2].aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
                        konsortiumChasers[3].aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
                        konsortiumChasersBoss.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);

                        escapingScout.engine.status = 1.0f;
                        escapingScout.engine.MaxVel = playerShip.engine.MaxVel;
                        konsortiumChasersBoss.engine.MaxVel = 10;
                        // Replaces the scripted movement the cutscene gave the player's ship with
                        // a fresh behaviour.
                        playerShip.aiBehaviour = new AIBehaviour(playerShip, 0);
                        ++curStep;
						break;
				}
			}

			//wave1/////////////////////////////////
            if (destroyWave1.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // Any chaser, or the boss, whose last damage came from the player's ship turns on
                // the player. This runs every frame of the first phase, so it overrides the split
                // targeting set in step 12.
                foreach (SpaceShip konsortiumChaser in konsortiumChasers)
                {
                    if (konsortiumChaser.lastDamageFrom != null && konsortiumChaser.lastDamageFrom.Equals(globals.players[0].ship))
                    {
                        konsortiumChaser.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                    }
                }
            }
			////////////////////////////////////////

//wave2///////////////////////////////
			if (protectScout != null && protectScout.state == Objective.ObjectiveState._UNRESOLVED)
			{
				// The survive-phase scene starts once the first wave's success handler has set
				// curStep to 0; its final step 5 hands control back and opens the counter block.
				switch (curStep)
				{
                    // Skip path: clears the scout's message and jumps to step 5.
                    case -1:
                        curStep = 5;
                        escapingScout.setMessage("", 0);
                        break;
					case 0:
						globals.cutScene.start(false, false, true);
                        // Parks the scout at the search point and puts the player 500 units off it
                        // along the same heading. The player is zeroed in throttle and speed and
                        // steered 100 units from the scout before the 2000 timer starts.
                        escapingScout.setPosition(map.GetMarkerByID("SearchPoint1").mTranslation, new Vector3(0, MathHelper.ToRadians(285), 0));
						playerShip.setPosition(escapingScout.getDisplacedPosition(new Vector3(500, 0, 500)), new Vector3(0,MathHelper.ToRadians(285),0));
                        playerShip.aiBehaviour.setMoveToTarget(escapingScout.getDisplacedPosition(new Vector3(100, 0, 100)));
						escapingScout.aiBehaviour.setWait();
                        escapingScout.engine.MaxVel = 0;
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
						setCameraPosition(escapingScout.getDisplacedPosition(new Vector3(200, 150, -350)));
                        setCameraTarget(escapingScout.Position);
                        timer = 2000;
                        ++curStep;
                        break;
					case 1:
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(200, 150, -350)), 10, 1);
                        moveCameraTarget(escapingScout.Position, 2, 100);
                        if (timer <= 0)
						{
                            escapingScout.setMessage("mission06_scene02_step01", 5000);
							// Each scout line comes with a small impact effect offset a few units
							// from the scout.
							ParticleEffects.CreateImpact(escapingScout.getDisplacedPosition(new Vector3(10, 0, 8)), Vector3.Zero);
							++curStep;
						}
						break;
					case 2:
                        moveCameraTarget(escapingScout.Position, 2, 100);
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(400, 100, 400)), 0.2f, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
						{
                            escapingScout.setMessage("mission06_scene02_step02", 4000);
							ParticleEffects.CreateImpact(escapingScout.getDisplacedPosition(new Vector3(-10, 0, 8)), Vector3.Zero);
							++curStep;
						}
						break;
					case 3:
                        moveCameraTarget(escapingScout.Position, 2, 100);
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(400, 100, 400)), 0.2f, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
						{
                            escapingScout.setMessage("mission06_scene02_step03", 8000);
							ParticleEffects.CreateImpact(escapingScout.getDisplacedPosition(new Vector3(0, 0, 8)), Vector3.Zero);
							++curStep;
						}
						break;
					case 4:
                        moveCameraTarget(escapingScout.Position, 2, 100);
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(50, 100, 150)), 0.3f, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
						{
                            ++curStep;
						}
						break;
					case 5:
                        globals.cutScene.stop();
                        // Closing the first objective is what enables the counter and respawn
                        // block below. The 15000 timer holds back respawns at the start of this
                        // phase.
                        destroyWave1.state = Objective.ObjectiveState._CLOSED;
						protectScout.state = Objective.ObjectiveState._UNRESOLVED;

						playerShip.aiBehaviour = new AIBehaviour(playerShip, 0);
                        globals.counter.isActive = true;
                        timer = 15000;
						++curStep;
						break;
				}
			}
////////////////////////////////////

            if (destroyWave1.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none)
            {
                // Runs only outside cutscenes and after the first wave is closed. It shows either
                // the survive time or the scout's distance to the escape marker, and it respawns
                // dead chasers.
                if (protectScout != null && protectScout.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    // Shows the survive objective's time in whole seconds; Math.Round rounds
                    // halves to even, so 14500 becomes 14.
                    globals.counter.value = (float)Math.Round(protectScout.time / 1000d);
                    // At a rounded 15 or less, every chaser is set to flee from the player on each
                    // frame. While the value is 14 or 15, the scout's closing line is set again
                    // every frame.
                    if (globals.counter.value <= 15)
                    {
                        for (int i = 0; i < konsortiumChasers.Count; ++i)
                        {
                            konsortiumChasers[i].aiBehaviour.setFlee(playerShip);
                        }
                        if (globals.counter.value >= 14)
                        {
                            escapingScout.setMessage("mission06_scene02_step04", 10000);
                        }
                    }
                }
                else if (gotoEscapePoint != null && gotoEscapePoint.state == Objective.ObjectiveState._UNRESOLVED &&
                         Vector3.Distance(escapingScout.Position, map.GetMarkerByID("EscapePoint").mTranslation) > 500)
                {
                    // Shows the scout's remaining distance in thousands of units, so 12400 units
                    // reads as 12. The branch is skipped within 500 units, where the win check
                    // below takes over.
                    globals.counter.value = (float)Math.Round(Vector3.Distance(escapingScout.Position, map.GetMarkerByID("EscapePoint").mTranslation) / 1000);
                    // The escape phase sets the timer to 10000, so this warning appears once the
                    // timer reaches 1000 or less.
                    if (timer <= 1000 && !attackMessageViewed)
                    {
                        escapingScout.setMessage("mission06_scene03_step04", 10000);
                        attackMessageViewed = true;
                    }
                }

                // Once the timer has reached zero, each dead slot, boss slot included, gets a
                // fresh scout-class chaser. In the escape phase, any living chaser still fleeing
                // from the survive phase is turned back onto the player.
                for(int i=0; i < konsortiumChasers.Count; ++i)
                {
                    if (!konsortiumChasers[i].isAlive && timer <= 0)
                    {
                        addNewKonsortiumChasers(i);
                    }
                    else if (gotoEscapePoint != null && gotoEscapePoint.state == Objective.ObjectiveState._UNRESOLVED && konsortiumChasers[i].isAlive && timer <= 0 && konsortiumChasers[i].aiBehaviour.behaviour == (int)AIBehaviours.FLEE)
                    {
                        konsortiumChasers[i].aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
                    }
                }
            }

            ////////wave3/////////////////////////
            if (gotoEscapePoint != null && gotoEscapePoint.state == Objective.ObjectiveState._UNRESOLVED)
            {
                // The escape-phase scene starts once the survive handler resets curStep to 0. Its
                // final step 5 sends the scout to the escape marker and restarts the counter with
                // new labels.
                switch (curStep)
                {
                    // Skip path: clears the scout's message and caps its speed at 3 before jumping
                    // to step 5, which sets its course to the escape marker.
                    case -1:
                        curStep = 5;
                        escapingScout.setMessage("", 0);
                        escapingScout.engine.MaxVel = 3;
                        break;
                    case 0:
                        globals.cutScene.start(false, false,true);
                        escapingScout.setPosition(map.GetMarkerByID("SearchPoint1").mTranslation, new Vector3(0, MathHelper.ToRadians(285), 0));
                        playerShip.setPosition(escapingScout.getDisplacedPosition(new Vector3(500, 0, 500)), new Vector3(0, MathHelper.ToRadians(285), 0));
                        playerShip.aiBehaviour.setMoveToTarget(escapingScout.getDisplacedPosition(new Vector3(100, 0, 100)));
                        escapingScout.aiBehaviour.setWait();
                        escapingScout.engine.MaxVel = 0;
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(escapingScout.getDisplacedPosition(new Vector3(200, 150, -350)));
                        setCameraTarget(escapingScout.Position);
                        timer = 2000;
                        ++curStep;
                        break;
                    case 1:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        if (timer <= 0)
                        {
                            escapingScout.setMessage("mission06_scene03_step01", 4000);
                            ++curStep;
                        }
                        break;
                    case 2:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(-300, 150, -350)), 0.15f, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
                        {
                            escapingScout.setMessage("mission06_scene03_step02", 4000);
                            ++curStep;
                        }
                        break;
                    case 3:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(-300, 150, -350)), 0.15f, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
                        {
                            escapingScout.setMessage("mission06_scene03_step03", 4000);
                            // The scout sets off during the scene at top speed 3, well below the
                            // 10 the chasers were given, and step 5 repeats the same move order.
                            escapingScout.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapePoint").mTranslation);
                            escapingScout.engine.MaxVel = 3;
                            ++curStep;
                        }
                        break;
                    case 4:
                        moveCameraTarget(escapingScout.Position, 10, 10);
                        if (escapingScout.RemainingMessageTime <= 0)
                        {
                            ++curStep;
                        }
                        break;
                    case 5:
                        globals.cutScene.stop();
                        gotoEscapePoint.state = Objective.ObjectiveState._UNRESOLVED;
                        escapingScout.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapePoint").mTranslation);
                        playerShip.aiBehaviour = new AIBehaviour(playerShip, 0);
                        globals.counter.isActive = true;
                        globals.counter.preText = Functions.getString("mission06_timer2_name");
                        globals.counter.postText = Functions.getString("mission06_timer2_post");
                        // Holds back respawns and the fleeing-chaser retarget for 10000 after the
                        // scene. The attack warning fires near the end of this span.
                        timer = 10000;
                        ++curStep;
                        break;
                }
            }
            /////////////////////////////////

            if (!missionWon && Vector3.Distance(escapingScout.Position, map.GetMarkerByID("EscapePoint").mTranslation) <= 500)
            {
                missionWon = true;
                gotoEscapePoint.state = Objective.ObjectiveState._SUCCESS;
                curStep = 0;
                globals.counter.isActive = false;
            }

            // While the closing scene plays, the player's ship is made invincible on every frame.
            // The scene only advances while the player's ship is alive.
            if (missionWon && playerShip.isAlive)
            {
                globals.players[0].ship.isInvincible = true;
                switch(curStep)
                {
                    // Skip path: jumps to step 4, which stops the cutscene and moves to 5, the
                    // value the success check below waits for.
                    case -1:
                        curStep = 4;
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        // Both ships are sent toward a point 150000 units along their local axis,
                        // the scout's top speed is matched to the player's, and all pursuers
                        // retreat to the player's spawn marker.
                        escapingScout.aiBehaviour.setMoveToTarget(escapingScout.getDisplacedPosition(new Vector3(0,0,-150000)));
                        playerShip.setPosition(escapingScout.getDisplacedPosition(new Vector3(150, 0, 150)), escapingScout.rotation);
                        playerShip.aiBehaviour.setMoveToTarget(playerShip.getDisplacedPosition(new Vector3(0, 0, -150000)));
                        escapingScout.engine.MaxVel = playerShip.engine.MaxVel;
                        foreach (SpaceShip konsortiumChaser in konsortiumChasers)
                        {
                            konsortiumChaser.aiBehaviour.setMoveToTarget(map.GetMarkerByID("SpawnPoint").mTranslation);
                        }
                        setCameraPosition(escapingScout.getDisplacedPosition(new Vector3(300, 200, -750)));
                        setCameraTarget(escapingScout.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        ++curStep;
                        break;
                    case 1:
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(300, 200, -750)), 10, 1);
                        moveCameraTarget(escapingScout.Position + new Vector3(0, -100, 0), 10, 1);
                        if (timer <= 0)
                        {
                            escapingScout.setMessage("mission06_scene04_step01", 4000);
                            ++curStep;
                        }
                        break;
                    case 2:
                        moveCamera(escapingScout.getDisplacedPosition(new Vector3(300, 200, -750)), 10, 1);
                        moveCameraTarget(escapingScout.Position + new Vector3(0, -100, 0), 10, 1);
                        moveCameraFOV(35, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
                        {
                            escapingScout.setMessage("mission06_scene04_step02", 4000);
                            ++curStep;
                        }
                        break;
                    case 3:
                        moveCameraTarget(escapingScout.Position + new Vector3(0, -100, 0), 10, 1);
                        if (escapingScout.RemainingMessageTime <= 0)
                        {
                            ++curStep;
                        }
                        break;
                    case 4:
                        globals.cutScene.stop();
                        ++curStep;
                        break;
                }
            }

			// Success needs the latch, the closing scene finished at step 5, and no cutscene
			// running, so a skipped scene reaches it through step 4 as well.
			if (missionWon && curStep == 5 && globals.cutScene.state == CutScene.CutSceneState.none)
			{
				setMissionSuccess();
			}

            // Scout loss is checked after the success check on every frame, in every phase,
            // cutscenes included.
            if (!escapingScout.isAlive)
            {
                setMissionFailure(Functions.getString("mission06_failtext01"));
            }

			base.update();
		}

        private void addNewKonsortiumChasers(int i)
        {
            // Picks a whole-degree angle from 0 to 358, since Random.Next excludes its upper
            // bound. It then places the ship on an 8000-unit circle around the player in the
            // horizontal plane. For example, 90 degrees gives sin 1 and cos 0, an offset of
            // (-8000, 0, 0).
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 offset = Vector3.Zero;
            offset.X = -(float)Math.Sin(angle) * 8000;
            offset.Z = -(float)Math.Cos(angle) * 8000;
            SpaceShip kc = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, globals.players[0].ship.Position + offset, 2);
            // Even slots hunt the player and odd slots hunt the scout. With the four map chasers,
            // the boss holds slot 4 and its replacement hunts the player.
            if (i % 2 == 0)
            {
                kc.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            }
            else
            {
                kc.aiBehaviour.setDestroyTarget(escapingScout, WeaponTypes.Primary);
            }
            kc.showTargetRect = true;
            kc.mountWeapon(0, new Laser(kc.weapons[0], 2, 0.5f));
            kc.mountWeapon(1, new Laser(kc.weapons[1], 2, 0.5f));
            kc.systems[0].mountSystem(new ShieldGenerator(kc, 0.3f));
            kc.hullArmor = 10;
            kc.prepareShip();
            // Overwrites the dead ship's slot in place, so the list keeps its size and index-based
            // targeting still lines up.
            konsortiumChasers[i] = kc;
        }

		void spawnFoxx()
		{
			// The scout spawns on team 1 with a 100000 shield boost, 6000 hull armor and top speed
			// 6. Its loadout is set before prepareShip is called.
			escapingScout = spawnShip(map.GetShipByID("EscapingScout"), 1);
            escapingScout.curShield.AddValue(100000);
			escapingScout.aiBehaviour.aiSkill = 0.8f;
			escapingScout.mountWeapon(0, new Laser(escapingScout.weapons[0], 2, 1));
            escapingScout.mountWeapon(1, new Laser(escapingScout.weapons[1], 2, 1));
            escapingScout.pilotName = Functions.getString("mission06_outlaw_name");
            escapingScout.engine.MaxVel = 6;
            escapingScout.hullArmor = 6000;
            escapingScout.setTargetArrow(true, Color.LimeGreen, false);
			escapingScout.prepareShip();
		}

		void spawnFirstKonsortium()
		{
            // Spawns the chasers the map lists on team 2, each with two random weapons at 0.5, one
            // shield system, top speed 6 and 100 hull armor, before prepareShip.
            konsortiumChasers = spawnShips(map.GetShipsByID("KonsortiumChasers"), 2);
            foreach (SpaceShip konsortiumChaser in konsortiumChasers)
            {
                konsortiumChaser.aiBehaviour.aiSkill = 0.8f;
                konsortiumChaser.mountWeapon(0, getRandomWeapon(konsortiumChaser.weapons[0], 0.5f));
                konsortiumChaser.mountWeapon(1, getRandomWeapon(konsortiumChaser.weapons[1], 0.5f));
                konsortiumChaser.systems[0].mountSystem(new ShieldGenerator(konsortiumChaser, 0.4f));
                konsortiumChaser.engine.MaxVel = 6;
                konsortiumChaser.hullArmor = 100;
                konsortiumChaser.prepareShip();
                konsortiumChaser.pilotName = "Carl";
            }
            // The boss gets four random weapons and double the chasers' hull armor. It is kept
            // outside the list until begin appends it.
            konsortiumChasersBoss = spawnShip(map.GetShipByID("KonsortiumChasersBoss"), 2);
            konsortiumChasersBoss.aiBehaviour.aiSkill = 0.8f;
            konsortiumChasersBoss.mountWeapon(0, getRandomWeapon(konsortiumChasersBoss.weapons[0], 0.5f));
            konsortiumChasersBoss.mountWeapon(1, getRandomWeapon(konsortiumChasersBoss.weapons[1], 0.5f));
            konsortiumChasersBoss.mountWeapon(2, getRandomWeapon(konsortiumChasersBoss.weapons[2], 0.5f));
            konsortiumChasersBoss.mountWeapon(3, getRandomWeapon(konsortiumChasersBoss.weapons[3], 0.5f));
            konsortiumChasersBoss.systems[0].mountSystem(new ShieldGenerator(konsortiumChasersBoss, 0.4f));
            konsortiumChasersBoss.pilotName = Functions.getString("mission06_squadleader_name");
            konsortiumChasersBoss.engine.MaxVel = 6;
            konsortiumChasersBoss.hullArmor = 200;
            konsortiumChasersBoss.prepareShip();
		}

        public void OnChasersDestroyed(object sender, EventArgs args)
        {
            // Fires when every ship in the shared list is destroyed. It marks the first phase won,
            // restarts curStep for the survive scene, and registers a 180000 survive objective (3
            // × 60 × 1000), which the counter shows as 180.
            destroyWave1.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;

            protectScout = new Objective_Survive(Functions.getString("mission06_objective2"), true, 3 * 60 * 1000);
            protectScout.Success += new Objective.ObjectiveSuccessListener(OnScoutProtected);
            objectives.Add(protectScout);
            protectScout.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnScoutProtected(object sender, EventArgs args)
        {
            // Hides the counter, restarts curStep for the escape scene, and creates the escape
            // objective at the escape marker. The win check in update later sets this objective's
            // state directly.
            protectScout.state = Objective.ObjectiveState._SUCCESS;
            globals.counter.isActive = false;
            curStep = 0;
            gotoEscapePoint = new Objective_None(Functions.getString("mission06_objective3"), true, map.GetMarkerByID("EscapePoint").mTranslation);
            gotoEscapePoint.Success += new Objective.ObjectiveSuccessListener(OnEscapePointReached);
            objectives.Add(gotoEscapePoint);
            gotoEscapePoint.state = Objective.ObjectiveState._UNRESOLVED;
        }

        /// <summary>
        /// Left empty: the win branch in update sets the escape objective's state and starts the
        /// closing scene.
        /// </summary>
        public void OnEscapePointReached(object sender, EventArgs args)
        {
        }
	}
}
