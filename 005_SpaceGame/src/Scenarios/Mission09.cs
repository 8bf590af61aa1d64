/*
 * Scripts an escort mission. load builds the player's bomber, two escorted ships, two stations and
 * the first go-to objective, and update is polled every frame to move the story on. Progress is a
 * chain of objectives: reaching a waypoint, three attack waves, a survival timer, a base attack
 * and a final escape, each phase entered when the previous objective reaches a given state. The
 * phases share the inherited curStep counter and timer. A phase resets curStep to 0 to start its
 * cutscene, whose switch moves through camera setup and timed station messages, then closes its
 * objective and spawns the next one. Dead attackers are respawned by the refill methods at a
 * random point 10000 units from the player, so three of the waves end only when the escorted ship
 * reaches its marker, after which the attackers are told to flee.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame.Scenarios
{
    class Mission09 : Mission
    {
        /// <summary>
        /// Its Success event runs OnDelegation1Reached, which starts the first attack wave.
        /// </summary>
        Objective_GoTo gotoDelegation1;
        /// <summary>
        /// The wave objectives are created only when their phase starts, so update tests each one
        /// for null before reading its state.
        /// </summary>
        Objective_Destroy destroyFirstWave;
        Objective_Destroy destroySecondWave;
        /// <summary>
        /// Survival objective created at the end of the second wave's cutscene; its Success event
        /// runs OnWaitingEnd.
        /// </summary>
        Objective_Survive wait;
        Objective_Destroy destroyRemainingForces;
        Objective_Destroy destroyBaseAttackers;
        /// <summary>
        /// Uses the secondWave list as its targets, so the same slots are refilled again for the
        /// escape phase.
        /// </summary>
        Objective_Destroy destroyFinalWave;

        /// <summary>
        /// The wave lists keep a fixed slot count: the refill methods write a new ship into the
        /// slot of each dead one instead of adding, so the parity of a slot's index decides a
        /// respawn's target.
        /// </summary>
        List<SpaceShip> firstWave;
        List<SpaceShip> secondWave;
        /// <summary>
        /// update checks bomber slots 0 to 2 by index, so the map's Bomber group must hold at least
        /// three ships.
        /// </summary>
        List<SpaceShip> bombers;

        /// <summary>
        /// The two escorted ships; losing either one fails the mission. The second stays inactive
        /// and waiting until the first wave's cutscene ends.
        /// </summary>
        SpaceShip delegationShip1;
        SpaceShip delegationShip2;
        /// <summary>
        /// Station that speaks most cutscene messages and that the bombers attack; its loss fails
        /// the mission with the second fail text.
        /// </summary>
        SpaceShip delegationBase;
        /// <summary>
        /// Station used only as the camera subject and speaker of the last cutscene.
        /// </summary>
        SpaceShip militaryBase;

        /// <summary>
        /// Friendly escorts spawned together with the second wave and removed when that wave's
        /// cutscene starts.
        /// </summary>
        List<SpaceShip> delegationSupport;

        /// <summary>
        /// Set in load, then replaced in begin with the ship held by the first player.
        /// </summary>
        SpaceShip playerShip;

        /// <summary>
        /// Passes mission number 9 to the base class and sets the briefing text, map file and the
        /// mission's point on the campaign map.
        /// </summary>
        public Mission09()
            : base(9)
        {
            description = Functions.getString("mission09_briefing");
            // The map position is scaled by the resize factor and rounded; a factor of 1.5 gives
            // (900, 600).
            mapPosition = new Vector2((int)Math.Round(600 * globals.resizeFactor), (int)Math.Round(400 * globals.resizeFactor));
            mapFile = @"Content\Maps\mission09";
        }

        /// <summary>
        /// Builds the starting state. It must run before begin and update, which read the ships and
        /// objectives it creates.
        /// </summary>
        public override void load()
        {
            base.load();

            // Reset the wave and ship references before new ones are spawned below and in later
            // phases.
            firstWave = null;
            secondWave = null;
            delegationShip1 = null;
            delegationShip2 = null;
            delegationBase = null;

            delegationSupport = null;
            bombers = null;
  
            // The player spawns as an OutlawBomber at the SpawnPoint marker with a fixed loadout
            // of eight weapons and seven systems; prepareShip runs only after all of them are
            // mounted.
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.OutlawBomber, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
            assignShip(playerShip);

            playerShip.mountWeapon(0, new Laser(playerShip.weapons[0], 2, 1.0f));
            playerShip.mountWeapon(1, new Laser(playerShip.weapons[1], 2, 1.0f));
            playerShip.mountWeapon(2, new PlasmaGun(playerShip.weapons[2], 2, 1.0f, new AP()));
            playerShip.mountWeapon(3, new PlasmaGun(playerShip.weapons[3], 2, 1.0f, new AP()));
            playerShip.mountWeapon(4, new MissileLauncherGuided(playerShip.weapons[4], 2, 1.0f));
            playerShip.mountWeapon(5, new MissileLauncher(playerShip.weapons[5], 2, 1.0f));
            playerShip.mountWeapon(6, new FastGun(playerShip.weapons[6], 2, 1.0f, new AP()));
            playerShip.mountWeapon(7, new FastGun(playerShip.weapons[7], 2, 1.0f, new AP()));

            playerShip.systems[0].mountSystem(new Afterburner(playerShip));
            playerShip.systems[1].mountSystem(new SupportGenerator(playerShip,1));
            playerShip.systems[2].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[3].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[4].mountSystem(new ArmorPlates(playerShip, 1.0f));
            playerShip.systems[5].mountSystem(new MissileBay(playerShip, 1));
            playerShip.systems[6].mountSystem(new MissileBay(playerShip, 1));
            playerShip.prepareShip();
            // Adds this ship type to the first player's list of available ships.
            globals.players[0].availableSpaceShips.Add(ShipType.OutlawBomber);

            // Both escorted ships are spawned now, but the second is switched off until the first
            // wave's cutscene activates it.
            spawnDelegationShips();
            delegationShip2.isActive = false;
            spawnBaseShips();
            
            // The go-to objective starts as _ADDED, which is what makes update play the opening
            // cutscene; the last step of that cutscene sets it to _UNRESOLVED.
            MapSerializing.Data.Marker delegationWayPoint = map.GetMarkerByID("DelegationWayPoint1");
            gotoDelegation1 = new Objective_GoTo(Functions.getString("mission09_objective1"), true, delegationWayPoint.mTranslation, delegationWayPoint.mRadius, true);
            gotoDelegation1.state = Objective.ObjectiveState._ADDED;
            gotoDelegation1.Success += new Objective.ObjectiveSuccessListener(OnDelegation1Reached);
            objectives.Add(gotoDelegation1);

            // The collision grid is sized from levelSize, so levelSize must be set first.
            levelSize = 1000000;
            globals.collisionManager.CreateGrid(levelSize);
            // The score counter is configured but left inactive.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10.0f;

            globals.counter.preText = "Score: ";
            globals.counter.font = globals.Titillium36;
        }

        /// <summary>
        /// Takes the ship held by the first player before the base begin runs, so the cutscenes and
        /// the refill targeting use that ship.
        /// </summary>
        public override void begin()
        {
            playerShip = globals.players[0].ship;

            base.begin();
        }


        /// <summary>
        /// Polled every frame. Each cutscene switch runs only while its own objective is in one
        /// state, and every new phase resets curStep to 0. The fail checks run on every frame, and
        /// base.update runs last.
        /// </summary>
        public override void update()
        {
            // Opening cutscene; it runs only while the go-to objective is still _ADDED.
            if (gotoDelegation1.state == Objective.ObjectiveState._ADDED)
            {
                switch (curStep)
                {
                    // Step -1 jumps to the closing step and clears the station's message; every
                    // cutscene below follows the same pattern.
                    case -1:
                        curStep = 5;
                        delegationBase.setMessage("", 0.0f);
                        break;
                    case 0:
                        // Starts the cutscene and places the camera at an offset from the station,
                        // aimed 100 units below its center. The next step waits for timer to drop
                        // to 0.
                        globals.cutScene.start(false, false, true);
                        setCameraPosition(delegationBase.getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(delegationBase.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            delegationBase.setMessage("mission09_scene01_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        // Each message step waits until the previous message has finished showing
                        // before it queues the next one.
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene01_step02", 6000);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene01_step03", 4000);
                            curStep++;
                        }
                        break;
                    case 4:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    case 5:
                        globals.cutScene.stop();
                        // Making the go-to objective _UNRESOLVED ends this block and lets its
                        // Success event run OnDelegation1Reached. curStep moves to 6, which no
                        // case matches, so the switch idles.
                        gotoDelegation1.state = Objective.ObjectiveState._UNRESOLVED;
                        curStep++;
                        break;
                }
            }

            // Activates the first wave once, when the escorted ship comes within 500 of its first
            // waypoint. The isActive test on slot 0 stops the message and the activation from
            // repeating every frame.
            if (Vector3.Distance(delegationShip1.Position, map.GetMarkerByID("Delegation1_WP1").mTranslation) < 500 && !firstWave[0].isActive)
            {
                delegationShip1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Delegation1_WP2").mTranslation);
                delegationBase.setMessage("mission09_scene02_step01", 8000);

                foreach (SpaceShip ship in firstWave)
                    ship.isActive = true;
            }

            // Waypoint chain: within 500 of WP2, the ship is sent on to WP3.
            if (Vector3.Distance(delegationShip1.Position, map.GetMarkerByID("Delegation1_WP2").mTranslation) < 500)
            {
                delegationShip1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Delegation1_WP3").mTranslation);
            }

            // While the first wave is unresolved, dead attackers are replaced every frame, so the
            // wave keeps its size until the escort arrives.
            if (destroyFirstWave != null && destroyFirstWave.state == Objective.ObjectiveState._UNRESOLVED)
            {
                refillFirstWave();
            }


            // The first wave ends when the escorted ship is within 1000 of WP3. The attackers
            // flee, the objective is set to _SUCCESS directly and curStep is reset to 0 to start
            // the next cutscene.
            if (Vector3.Distance(delegationShip1.Position, map.GetMarkerByID("Delegation1_WP3").mTranslation) <= 1000)
            {
                if (destroyFirstWave != null && destroyFirstWave.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    for (int i = 0; i < firstWave.Count; i++)
                        firstWave[i].aiBehaviour.setFlee(delegationShip1);

                    destroyFirstWave.state = Objective.ObjectiveState._SUCCESS;
                    curStep = 0;
                }

            }

            // Cutscene after the first wave. Unlike the opening one, it halts the player by
            // zeroing throttle and velocity.
            if (destroyFirstWave != null && destroyFirstWave.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1: 
                        curStep = 5;
                        delegationBase.setMessage("", 0.0f);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(delegationBase.getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(delegationBase.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            delegationBase.setMessage("mission09_scene03_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene03_step02", 6000);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene03_step03", 4000);
                            curStep++;
                        }
                        break;
                    case 4:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    // Closing step: hides the first ship's arrow and makes it invincible, wakes
                    // the second ship, removes the surviving first-wave ships, then spawns the
                    // support and the second wave.
                    case 5:
                        globals.cutScene.stop();
                        destroyFirstWave.state = Objective.ObjectiveState._CLOSED;
                        delegationShip1.setTargetArrow(false, Color.LimeGreen, false);
                        delegationShip1.isInvincible = true;
                        delegationShip2.isActive = true;

                        for(int i=0; i<firstWave.Count; i++)
                        {
                            if (firstWave[i].isAlive)
                                firstWave[i].remove();
                        }

                        // spawnSecondWave must run before the loop and the objective below,
                        // because both read the secondWave list.
                        spawnDelegationSupport();
                        spawnSecondWave();
                        foreach (SpaceShip ship in delegationSupport)
                        {
                            ship.aiBehaviour.setDestroyTarget(secondWave, WeaponTypes.Primary);
                        }

                        delegationShip2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Delegation2_WP1").mTranslation);
                        delegationShip2.setTargetArrow(true, Color.LimeGreen, true);
                        destroySecondWave = new Objective_Destroy(Functions.getString("mission09_objective3"), true, secondWave);
                        objectives.Add(destroySecondWave);
                        destroySecondWave.state = Objective.ObjectiveState._UNRESOLVED;

                        curStep++;
                        break;
                }
            }

            // Dead second-wave ships are respawned with alternating targets until the second
            // escorted ship reaches its marker.
            if (destroySecondWave != null && destroySecondWave.state == Objective.ObjectiveState._UNRESOLVED)
            {
                firstRefillSecondWave();
            }

            // The second ship's chain: within 500 of WP1 it goes on to WP2, and within 1000 of WP2
            // the wave ends the same way as the first.
            if (Vector3.Distance(delegationShip2.Position, map.GetMarkerByID("Delegation2_WP1").mTranslation) < 500)
            {
                delegationShip2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Delegation2_WP2").mTranslation);
            }


            if (Vector3.Distance(delegationShip2.Position, map.GetMarkerByID("Delegation2_WP2").mTranslation) <= 1000)
            {
                if (destroySecondWave != null && destroySecondWave.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    for (int i = 0; i < secondWave.Count; i++)
                        secondWave[i].aiBehaviour.setFlee(delegationShip2);

                    destroySecondWave.state = Objective.ObjectiveState._SUCCESS;
                    curStep = 0;
                }

            }
            // A lost escorted ship takes priority over a lost station when the fail text is
            // chosen.
            if (!delegationShip1.isAlive || !delegationShip2.isAlive)
            {
                setMissionFailure(Functions.getString("mission09_failtext01"));
            }
            else if (!delegationBase.isAlive)
            {
                setMissionFailure(Functions.getString("mission09_failtext02"));
            }

            // Cutscene after the second wave. It removes the support escorts and makes the second
            // ship invincible before moving the camera.
            if (destroySecondWave != null && destroySecondWave.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        curStep = 4;
                        delegationBase.setMessage("", 0.0f);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        foreach (SpaceShip ship in delegationSupport)
                        {
                            if (ship.isAlive)
                                ship.remove();
                        }
                        delegationShip2.isInvincible = true;
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(delegationBase.getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(delegationBase.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            delegationBase.setMessage("mission09_scene04_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene04_step02", 6000);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    // Removes the remaining second-wave ships and starts a survival objective of
                    // 15000; its Success runs OnWaitingEnd, which starts the base attack.
                    case 4:
                        globals.cutScene.stop();
                        destroySecondWave.state = Objective.ObjectiveState._CLOSED;
                        delegationShip2.setTargetArrow(false, Color.LimeGreen, false);

                        for (int i = 0; i < secondWave.Count; i++)
                        {
                            if (secondWave[i].isAlive)
                                secondWave[i].remove();
                        }

                        wait = new Objective_Survive(Functions.getString("mission09_objective4"), true, 15000);
                        wait.Success += new Objective.ObjectiveSuccessListener(OnWaitingEnd);
                        objectives.Add(wait);

                        wait.state = Objective.ObjectiveState._UNRESOLVED;
                        curStep++;
                        break;
                }
            }

            // While the base-attack objective is unresolved and timer is above 0, dead scouts and
            // the bomber group are replenished. Once the 90000 set in OnWaitingEnd runs out,
            // refills stop, so the remaining attackers can be destroyed.
            if (destroyBaseAttackers != null && destroyBaseAttackers.state == Objective.ObjectiveState._UNRESOLVED && timer > 0)
            {
                refillSecondWave();
                // Bombers are refilled only when all three are dead, and then as a whole group.
                if (!bombers[0].isAlive && !bombers[1].isAlive && !bombers[2].isAlive)
                    refillBombers();

                // The refills put new ship objects into the lists, so the objective's target list
                // is rebuilt from both lists every frame.
                List<SpaceShip> targetShips = new List<SpaceShip>();
                targetShips.AddRange(bombers);
                targetShips.AddRange(secondWave);
                destroyBaseAttackers.targets = targetShips;
            }

            // Entered after OnBaseAttackersDestroyed sets _SUCCESS and resets curStep.
            if (destroyBaseAttackers != null && destroyBaseAttackers.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        curStep = 5;
                        delegationBase.setMessage("", 0.0f);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(delegationBase.getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(delegationBase.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            delegationBase.setMessage("mission09_scene06_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene06_step02", 6000);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (delegationBase.RemainingMessageTime <= 0)
                        {
                            delegationBase.setMessage("mission09_scene06_step03", 6000);
                            curStep++;
                        }
                        break;
                    case 4:
                        if (delegationBase.RemainingMessageTime <= 0)
                            curStep++;
                        break;
                    // Closing step: the second ship becomes vulnerable again and heads for
                    // EscapeWP, and a final destroy objective reuses the secondWave list.
                    case 5:
                        globals.cutScene.stop();
                        destroyBaseAttackers.state = Objective.ObjectiveState._CLOSED;
                        delegationShip2.setTargetArrow(true, Color.LimeGreen, true);
                        delegationShip2.isInvincible = false;
                        delegationShip2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapeWP").mTranslation);
                        destroyFinalWave = new Objective_Destroy(Functions.getString("mission09_objective6"), true, secondWave);
                        objectives.Add(destroyFinalWave);
                        destroyFinalWave.state = Objective.ObjectiveState._UNRESOLVED;
                        curStep++;
                        break;
                }
            }

            if (destroyFinalWave != null && destroyFinalWave.state == Objective.ObjectiveState._UNRESOLVED)
            {
                refillFinalWave();
            }

            // The final wave ends the same way as the others, when the second ship is within 1000
            // of EscapeWP.
            if (Vector3.Distance(delegationShip2.Position, map.GetMarkerByID("EscapeWP").mTranslation) <= 1000)
            {
                if (destroyFinalWave != null && destroyFinalWave.state == Objective.ObjectiveState._UNRESOLVED)
                {
                    for (int i = 0; i < secondWave.Count; i++)
                        secondWave[i].aiBehaviour.setFlee(delegationShip2);

                    destroyFinalWave.state = Objective.ObjectiveState._SUCCESS;
                    curStep = 0;
                }
            }


            // The final cutscene runs only while the player is alive. It makes the player's ship
            // invincible on every frame it runs and focuses on the military station.
            if (destroyFinalWave != null && destroyFinalWave.state == Objective.ObjectiveState._SUCCESS && playerShip.isAlive)
            {
                globals.players[0].ship.isInvincible = true;
                switch (curStep)
                {
                    case -1:
                        curStep = 3;
                        militaryBase.setMessage("", 0.0f);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        setCameraPosition(militaryBase.getDisplacedPosition(new Vector3(-400, 300, -950)));
                        setCameraTarget(militaryBase.Position + new Vector3(0, -100, 0));
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            militaryBase.setMessage("mission09_scene07_step01", 4000);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (militaryBase.RemainingMessageTime <= 0)
                            curStep++;
                        break;
                    case 3:
                        globals.cutScene.stop();

                        destroyFinalWave.state = Objective.ObjectiveState._CLOSED;
                        curStep++;
                        break;
                }

            }

            // Success is reported only after the final objective is closed and no cutscene is
            // playing.
            if (destroyFinalWave != null && destroyFinalWave.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none)
            {
                setMissionSuccess();
            }

            base.update();
        }


        /// <summary>
        /// Replaces each dead slot in secondWave with a new scout. Even slots target the second
        /// escorted ship and odd slots target the player.
        /// </summary>
        private void refillFinalWave()
        {
            for (int i = 0; i < secondWave.Count; i++)
            {
                if (!secondWave[i].isAlive)
                {
                    // Picks a random spawn point on a circle of radius 10000 around the player in
                    // the X-Z plane. Next(0, 359) yields 0 to 358 degrees. An angle of 90 gives
                    // sin 1 and cos 0, so the offset is (-10000, 0, 0); an angle of 0 gives (0, 0,
                    // -10000).
                    float angle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                    Vector3 vec = Vector3.Zero;

                    vec.X = -(float)Math.Sin(angle) * 10000;
                    vec.Z = -(float)Math.Cos(angle) * 10000;

                    SpaceShip ship = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, globals.players[0].ship.Position + vec, 2);

                    if (i % 2 == 0)
                    {
                        ship.aiBehaviour.setDestroyTarget(delegationShip2, WeaponTypes.Primary);
                    }
                    else
                    {
                        ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    }
                    ship.showTargetRect = true;

                    // Every weapon slot gets a random weapon at 3.0, and system 0 gets a 0.5
                    // shield; prepareShip runs after the mounts.
                    for (int j = 0; j < ship.weapons.Count; j++)
                        ship.mountWeapon(j, getRandomWeapon(ship.weapons[j], 3.0f));

                    ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                    ship.prepareShip();

                    secondWave[i] = ship;
                }
            }
        }

        /// <summary>
        /// Rebuilds every bomber slot, alive or not, at a random point 10000 from the player, with
        /// the same setup as spawnBombers.
        /// </summary>
        private void refillBombers()
        {
            for (int i = 0; i < bombers.Count; i++)
            {
                float angle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                Vector3 vec = Vector3.Zero;

                vec.X = -(float)Math.Sin(angle) * 10000;
                vec.Z = -(float)Math.Cos(angle) * 10000;

                SpaceShip ship = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumBomber, globals.players[0].ship.Position + vec, 2);
                ship.aiBehaviour.aiSkill = 0.8f;
                // Slot 0 gets a guided launcher with reload time 5, and the ship gets 5000 guided
                // missiles aimed at the station with both weapon types; the other slots get random
                // weapons at 0.5.
                ship.mountWeapon(0, new MissileLauncherGuided(ship.weapons[0], 3, 3.0f));
                ship.weapons[0].weapon.reloadTime = 5;
                ship.aiBehaviour.setDestroyTarget(delegationBase, WeaponTypes.Both);
                ship.hullArmor = 500;

                for (int j = 1; j < ship.weapons.Count; j++)
                    ship.mountWeapon(j, getRandomWeapon(ship.weapons[j], 0.5f));

                ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                ship.engine.MaxVel = 5.0f;
                ship.prepareShip();
                ship.missiles_guided = 5000;

                bombers[i] = ship;
            }
        }

        /// <summary>
        /// Creates the bomber group from the map's Bomber ships. It is called from OnWaitingEnd
        /// before the base-attack objective is built from the list.
        /// </summary>
        private void spawnBombers()
        {
            bombers = spawnShips(map.GetShipsByID("Bomber"), 2);

            foreach (SpaceShip ship in bombers)
            {
                ship.aiBehaviour.aiSkill = 0.8f;
                ship.mountWeapon(0, new MissileLauncherGuided(ship.weapons[0], 3, 3.0f));
                ship.weapons[0].weapon.reloadTime = 5;
                ship.aiBehaviour.setDestroyTarget(delegationBase, WeaponTypes.Both);
                ship.hullArmor = 500;

                for (int i = 1; i < ship.weapons.Count; i++)
                    ship.mountWeapon(i, getRandomWeapon(ship.weapons[i], 0.5f));

                ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                ship.engine.MaxVel = 5.0f;
                ship.prepareShip();
                ship.missiles_guided = 5000;
            }
        }

        /// <summary>
        /// Unlike the other refills, every respawn here targets the player. It is used during the
        /// base-attack phase and by OnWaitingEnd.
        /// </summary>
        private void refillSecondWave()
        {
            for (int i = 0; i < secondWave.Count; i++)
            {
                if (!secondWave[i].isAlive)
                {
                    float angle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                    Vector3 vec = Vector3.Zero;

                    vec.X = -(float)Math.Sin(angle) * 10000;
                    vec.Z = -(float)Math.Cos(angle) * 10000;

                    SpaceShip ship = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, globals.players[0].ship.Position + vec, 2);

                    ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    ship.showTargetRect = true;

                    for (int j = 0; j < ship.weapons.Count; j++)
                        ship.mountWeapon(j, getRandomWeapon(ship.weapons[j], 3.0f));

                    ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                    ship.prepareShip();

                    secondWave[i] = ship;
                }
            }
        }

        /// <summary>
        /// Support ships start out waiting; update then gives them the secondWave list as destroy
        /// targets.
        /// </summary>
        private void spawnDelegationSupport()
        {
            delegationSupport = spawnShips(map.GetShipsByID("Delegation2Support"), 1);

            foreach (SpaceShip ship in delegationSupport)
            {
                ship.aiBehaviour.aiSkill = 0.8f;
                ship.aiBehaviour.setWait();

                for (int i = 0; i < ship.weapons.Count; i++)
                    ship.mountWeapon(i, getRandomWeapon(ship.weapons[i], 0.5f));

                // Doubles hullArmor before prepareShip, then stores half of the armor value that
                // prepareShip left in curArmor.
                ship.hullArmor *= 2;
                ship.prepareShip();
                ship.curArmor.SetValue(ship.curArmor.GetValue(0) / 2);
            }
        }

        /// <summary>
        /// The same respawn as refillFinalWave. It runs while the second-wave objective is
        /// unresolved.
        /// </summary>
        private void firstRefillSecondWave()
        {
            for (int i = 0; i < secondWave.Count; i++)
            {
                if (!secondWave[i].isAlive)
                {
                    float angle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                    Vector3 vec = Vector3.Zero;

                    vec.X = -(float)Math.Sin(angle) * 10000;
                    vec.Z = -(float)Math.Cos(angle) * 10000;

                    SpaceShip ship = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, globals.players[0].ship.Position + vec, 2);

                    if (i % 2 == 0)
                    {
                        ship.aiBehaviour.setDestroyTarget(delegationShip2, WeaponTypes.Primary);
                    }
                    else
                    {
                        ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    }
                    ship.showTargetRect = true;

                    for (int j = 0; j < ship.weapons.Count; j++)
                        ship.mountWeapon(j, getRandomWeapon(ship.weapons[j], 3.0f));

                    ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                    ship.prepareShip();

                    secondWave[i] = ship;
                }
            }
        }

        /// <summary>
        /// Unlike the respawns, every initial second-wave ship targets the second escorted ship,
        /// with a skill of 0.8.
        /// </summary>
        private void spawnSecondWave()
        {
            secondWave = spawnShips(map.GetShipsByID("SecondAttack"), 0);

            foreach (SpaceShip ship in secondWave)
            {
                ship.aiBehaviour.aiSkill = 0.8f;
                ship.aiBehaviour.setDestroyTarget(delegationShip2, WeaponTypes.Primary);

                for (int i = 0; i < ship.weapons.Count; i++)
                    ship.mountWeapon(i, getRandomWeapon(ship.weapons[i], 3.0f));

                ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                ship.prepareShip();
            }
        }

        /// <summary>
        /// Respawns first-wave slots with a shield and a SupportGenerator. Even slots target the
        /// first escorted ship and odd slots target the player.
        /// </summary>
        private void refillFirstWave()
        {
            for (int i = 0; i < firstWave.Count; i++)
            {
                if (!firstWave[i].isAlive)
                {
                    float angle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                    Vector3 vec = Vector3.Zero;

                    vec.X = -(float)Math.Sin(angle) * 10000;
                    vec.Z = -(float)Math.Cos(angle) * 10000;

                    SpaceShip ship = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumScout, globals.players[0].ship.Position + vec, 2);

                    if (i % 2 == 0)
                    {
                        ship.aiBehaviour.setDestroyTarget(delegationShip1, WeaponTypes.Primary);
                    }
                    else
                    {
                        ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                    }
                    ship.showTargetRect = true;

                    for (int j = 0; j < ship.weapons.Count; j++)
                        ship.mountWeapon(j, getRandomWeapon(ship.weapons[j], 3.0f));

                    ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                    ship.systems[1].mountSystem(new SupportGenerator(ship, 5));
                    ship.prepareShip();

                    firstWave[i] = ship;
                }
            }
        }

        /// <summary>
        /// Spawns the FirstAttack group inactive; update activates it when the first escorted ship
        /// comes near Delegation1_WP1.
        /// </summary>
        private void spawnFirstWave()
        {
            firstWave = spawnShips(map.GetShipsByID("FirstAttack"), 0);

            foreach (SpaceShip ship in firstWave)
            {
                ship.aiBehaviour.aiSkill = 0.8f;
                ship.aiBehaviour.setDestroyTarget(delegationShip1, WeaponTypes.Primary);

                for (int i = 0; i < ship.weapons.Count; i++)
                    ship.mountWeapon(i, getRandomWeapon(ship.weapons[i], 3.0f));

                ship.systems[0].mountSystem(new ShieldGenerator(ship, 0.5f));
                ship.systems[1].mountSystem(new SupportGenerator(ship, 5));
                ship.prepareShip();
                ship.isActive = false;
            }
        }

        /// <summary>
        /// Both stations get 30000 hull armor and a 5.0 shield and hide their target rectangle.
        /// </summary>
        private void spawnBaseShips()
        {
            delegationBase = globals.shipFactory.CreateSpaceship(ShipType.Outlaw_BigTransporter, map.GetShipByID("Base").mTranslation, map.GetShipByID("Base").mRotation, 1);
            delegationBase.pilotName = Functions.getString("mission09_base_name");
            delegationBase.hullArmor = 30000;
            delegationBase.systems[0].mountSystem(new ShieldGenerator(delegationBase, 5.0f));
            delegationBase.showTargetRect = false;
            delegationBase.prepareShip();

            militaryBase = spawnShip(map.GetShipByID("MilitaryBase"), 1);            
            militaryBase.pilotName = Functions.getString("mission09_militarybase_name");
            militaryBase.systems[0].mountSystem(new ShieldGenerator(militaryBase, 5.0f));
            militaryBase.hullArmor = 30000;
            militaryBase.showTargetRect = false;
            militaryBase.prepareShip();
        }

        /// <summary>
        /// Both escorted ships get 8000 armor and a max velocity of 4.0. The first starts toward
        /// DelegationWayPoint1, the same marker as the go-to objective, while the second waits.
        /// </summary>
        private void spawnDelegationShips()
        {
            delegationShip1 = spawnShip(map.GetShipByID("Delegation1"), 1);
            delegationShip1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("DelegationWayPoint1").mTranslation);
            delegationShip1.hullArmor = 8000;
            delegationShip1.engine.MaxVel = 4.0f;
            delegationShip1.setTargetArrow(true, Color.LimeGreen, true);
            delegationShip1.pilotName = Functions.getString("mission09_delegation1_name");
            delegationShip1.prepareShip();

            delegationShip2 = spawnShip(map.GetShipByID("Delegation2"), 1);
            delegationShip2.aiBehaviour.setWait();
            delegationShip2.hullArmor = 8000;
            delegationShip2.engine.MaxVel = 4.0f;
            delegationShip2.pilotName = Functions.getString("mission09_delegation2_name");
            delegationShip2.prepareShip();
        }


        /// <summary>
        /// Success handler of the go-to objective: closes it, sends the first ship to
        /// Delegation1_WP1, spawns the first wave and builds its objective from the same list.
        /// </summary>
        public void OnDelegation1Reached(object sender, EventArgs args)
        {
            gotoDelegation1.state = Objective.ObjectiveState._CLOSED;

            delegationShip1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Delegation1_WP1").mTranslation);
            spawnFirstWave();
            
            destroyFirstWave = new Objective_Destroy(Functions.getString("mission09_objective2"), true, firstWave);

            objectives.Add(destroyFirstWave);

            destroyFirstWave.state = Objective.ObjectiveState._UNRESOLVED;
        }

        public void OnRemainingForcesDestroyed(object sender, EventArgs args)
        {
            destroyRemainingForces.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Runs when the survival objective succeeds. It spawns the bombers, sets timer to 90000 as
        /// the refill window checked in update, fills dead second-wave slots and builds the
        /// base-attack objective from both lists.
        /// </summary>
        public void OnWaitingEnd(object sender, EventArgs args)
        {
            wait.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;
            spawnBombers();

            delegationBase.setMessage("mission09_scene05_step01", 6000);
            timer = 90000;

            refillSecondWave();
           
            List<SpaceShip> targetShips = new List<SpaceShip>();
            targetShips.AddRange(bombers);
            targetShips.AddRange(secondWave);

            destroyBaseAttackers = new Objective_Destroy(Functions.getString("mission09_objective5"), true, targetShips);

            destroyBaseAttackers.Success += new Objective.ObjectiveSuccessListener(OnBaseAttackersDestroyed);
            objectives.Add(destroyBaseAttackers);
            destroyBaseAttackers.state = Objective.ObjectiveState._UNRESOLVED;
        }

        /// <summary>
        /// Marks the objective _SUCCESS and resets curStep, which starts the base-attack cutscene
        /// in update.
        /// </summary>
        public void OnBaseAttackersDestroyed(object sender, EventArgs args)
        {
            destroyBaseAttackers.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }
    }    
}
