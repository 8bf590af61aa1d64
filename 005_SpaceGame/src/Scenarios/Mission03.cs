/*
 * Scripts a space mission as a per-frame state machine: the player's scout fights a boss's
 * bodyguards, survives a timed ambush of respawning raiders, damages the fleeing boss, clears the
 * remaining raiders and then survives a final timed wave with allied reinforcements. load spawns
 * the player and the first enemies and registers the first objective. Each objective's Success
 * handler changes its state and usually resets curStep to 0, and that state gates one block in
 * update, which then plays a cutscene one step per frame. The last case of each cutscene closes or
 * re-states its objective and often creates the next one, so the blocks follow one another instead
 * of overlapping. curStep and timer are shared by every cutscene and by the mine launcher, and
 * globals.counter shows the time of whichever survive objective is unresolved.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using MapSerializing.Data;

namespace SpaceGame.Scenarios
{
    /// <summary>
    /// Keeps every special ship and objective in fields because update and the event handlers pass
    /// them from phase to phase. During the final wave the escort and ambush lists are used in
    /// step, so escort slot i fights ambush slot i.
    /// </summary>
    class Mission03 : SpaceGame.Scenarios.Mission
    {
        #region Objectives
        /// <summary>
        /// While _ADDED this gates the opening cutscene, and while _SUCCESS it gates the departure
        /// cutscene. load builds it over the bodyguard list.
        /// </summary>
        Objective_Destroy destroyBodyguards;
        /// <summary>
        /// Created only in the departure cutscene's closing step with 140000, so it is null until
        /// then and update checks it for null.
        /// </summary>
        Objective_Survive surviveAmbush;
        /// <summary>
        /// Created in OnAmbushSurvived. While it is unresolved, update's mine launcher is enabled.
        /// </summary>
        Objective_Damage damageBoss;
        /// <summary>
        /// Created in the base cutscene's closing step with 240000. It drives the second counter,
        /// the reinforcements and the outro.
        /// </summary>
        Objective_Survive surviveFinalWave;
        /// <summary>
        /// Built in OnBossDamaged over the outlawAmbush list. Its success starts the base cutscene.
        /// </summary>
        Objective_Destroy destroyRemainingShips;
        #endregion

        #region Special Ships
        /// <summary>
        /// Spawned in firstWave with five weapon slots. It is parked and deactivated after the
        /// opening cutscene, placed near the player in OnAmbushSurvived, and disarmed and moved to
        /// the player's faction in OnBossDamaged.
        /// </summary>
        public SpaceShip outlawBoss;
        /// <summary>
        /// Filled by firstWave from the map's BodyGuards entries. The first entry becomes the
        /// player's target when the opening cutscene ends.
        /// </summary>
        List<SpaceShip> outlawBodyGuards;
        /// <summary>
        /// Replaced as a whole by firstAmbush, then refilled slot by slot by addNewAmbush. Indices
        /// therefore stay stable for the escorts that target outlawAmbush[i].
        /// </summary>
        List<SpaceShip> outlawAmbush;
        /// <summary>
        /// Null until createEscort runs in the base cutscene. addNewEscort later overwrites dead
        /// slots in place.
        /// </summary>
        List<SpaceShip> consortiumEscort;
        /// <summary>
        /// Exists only from the base cutscene's first step to its closing step, where it is
        /// removed.
        /// </summary>
        SpaceShip consortiumTransporter;
        SpaceShip consortiumBase;
        /// <summary>
        /// Grows by one for each launched mine. Its count also tells update when the first mine has
        /// been fired.
        /// </summary>
        List<SpaceShip> mines;
        #endregion

        /// <summary>
        /// Cached player ship that all cutscenes use. load sets it and begin refreshes it from
        /// player slot 0.
        /// </summary>
        SpaceShip playerShip;


        /// <summary>
        /// Only sets menu data. The map position is scaled by globals.resizeFactor and rounded, so
        /// a factor of 1.5 gives (900, 600).
        /// </summary>
        public Mission03()
            : base(3)
        {
            description = Functions.getString("mission03_briefing");
            mapPosition = new Vector2(
                (int)Math.Round(600 * globals.resizeFactor),
                (int)Math.Round(400 * globals.resizeFactor));

            mapFile = @"Content\Maps\mission03";
        }

        /// <summary>
        /// Rebuilds the mission from the start: it clears ship references, spawns and equips the
        /// player, spawns the boss group, registers the first objective, and sets up the collision
        /// grid and the counter.
        /// </summary>
        public override void load()
        {
            base.load();

            // Every special-ship reference is cleared before anything is spawned.
            this.outlawBoss = null;
            this.outlawBodyGuards = null;
            this.outlawAmbush = null;
            this.consortiumEscort = null;
            this.consortiumTransporter = null;
            this.consortiumBase = null;
            // mines gets a new empty list rather than null, because update adds to it without
            // checking for null.
            this.mines = new List<SpaceShip>();

            // Spawns the player's scout at the SpawnPoint marker with the third argument 1, as
            // used for the consortium ships; outlaws and mines get 2.
            playerShip = globals.shipFactory.CreateSpaceship(
                ShipType.ConsortiumScout,
                map.GetMarkerByID("SpawnPoint").mTranslation,
                1);

            assignShip(playerShip);

            // Fits lasers to weapon slots 0 and 1 and fills four system slots on the ship held by
            // player slot 0.
            globals.players[0].ship.mountWeapon(0, new Laser(globals.players[0].ship.weapons[0], 2, 1f));
            globals.players[0].ship.mountWeapon(1, new Laser(globals.players[0].ship.weapons[1], 2, 1f));

            globals.players[0].ship.systems[0].mountSystem(new Afterburner(globals.players[0].ship));
            globals.players[0].ship.systems[1].mountSystem(new SupportGenerator(globals.players[0].ship, 1));
            globals.players[0].ship.systems[2].mountSystem(new ShieldGenerator(globals.players[0].ship, 1f));
            globals.players[0].ship.systems[3].mountSystem(new ShieldGenerator(globals.players[0].ship, 1f));

            // prepareShip is called after the mounts, here and for every ship this class sets up.
            playerShip.prepareShip();
            globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumScout);

            // firstWave has to run before the objective is built, because it is what assigns
            // outlawBodyGuards; without it the objective would receive null.
            firstWave();

            destroyBodyguards = new Objective_Destroy(Functions.getString("mission03_objective01"), true, outlawBodyGuards);
            objectives.Add(destroyBodyguards);
            // The _ADDED state, rather than _UNRESOLVED, is what starts the opening cutscene in
            // update. That cutscene's closing step switches the objective to _UNRESOLVED.
            destroyBodyguards.state = Objective.ObjectiveState._ADDED;
            destroyBodyguards.Success +=
                            new Objective.ObjectiveSuccessListener(OnBodyguardsDestroyed);

            // The world size is set before the collision grid is created from it.
            levelSize = 1000000f;

            globals.collisionManager.CreateGrid(levelSize);

            // The counter stays hidden until the ambush objective starts. Afterwards it shows a
            // survive objective's time in whole seconds.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10f;
            globals.counter.preText = Functions.getString("mission03_timer_name");
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(
                globals.TitleSafe.Left,
                globals.TitleSafe.Top);
        }

        /// <summary>
        /// Re-reads the ship from player slot 0, so update works on the instance held there, and
        /// then lets the base class start the mission.
        /// </summary>
        public override void begin()
        {
            playerShip = globals.players[0].ship;
            base.begin();
        }

        /// <summary>
        /// Runs once per frame. Each region is gated by an objective state, so at most one cutscene
        /// switch advances at a time, while the survive, mine and success checks run beside it.
        /// base.update is called last.
        /// </summary>
        public override void update()
        {
            #region Cutscene Sahr mantelt ab
            // Opening cutscene, active while the bodyguard objective is _ADDED. A curStep of -1
            // jumps straight to the end: it clears both speech lines, starts the bodyguard attack
            // that step 4 would otherwise start, and sets 6 so the next frame runs the closing
            // step.
            if (destroyBodyguards.state == Objective.ObjectiveState._ADDED)
            {
                switch (curStep)
                {
                    case -1:
                        curStep = 6;

                        playerShip.setMessage("", 0f);
                        outlawBoss.setMessage("", 0f);

                        //AI ON!
                        foreach (SpaceShip ship in outlawBodyGuards)
                        {
                            ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                        }

                        break;
                    #region cutscene
                    case 0:
                        // Each case performs one action and advances curStep, or waits for timer
                        // to reach zero or for a speech line to run out. For example, step 1 waits
                        // on the 1000 set here and step 2 on the player's 4000 line.
                        globals.cutScene.start(false, false, true);

                        setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100f, 100f, 150f)));
                        setCameraTarget(playerShip.Position);
                        timer = 1000;

                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission03_scene01_step01", 4000f);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            playerShip.setMessage("mission03_scene01_step02", 4000f);

                            timer = 3000;
                            // The boss goes to full throttle and the guards to 0.9, so the camera
                            // in steps 3 to 5 follows a departing boss.
                            outlawBoss.Throttle = 1f;
                            foreach (SpaceShip ship in outlawBodyGuards)
                                ship.Throttle = 0.9f;

                            curStep++;
                        }
                        break;
                    case 3:
                        // Steps 3 to 5 repeat the same camera moves every frame, while the field
                        // of view target goes from 10 to 5 and then to 20.
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(100f, 260f, 150f)), 4f, 100f);
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);
                        moveCameraFOV(10f, 2f);

                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission03_scene01_step03", 5000f);
                            curStep++;
                        }
                        break;
                    case 4:
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(100f, 260f, 150f)), 4f, 100f);
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);
                        moveCameraFOV(5f, 2f);

                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            outlawBoss.setMessage("mission03_scene01_step04", 5000f);

                            //AI ON!
                            foreach (SpaceShip ship in outlawBodyGuards)
                            {
                                // From this point the bodyguards attack the player, even though
                                // the cutscene is still running.
                                ship.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                            }

                            curStep++;
                        }
                        break;
                    case 5:
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(100f, 260f, 150f)), 4f, 100f);
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);
                        moveCameraFOV(20f, 1f);

                        if (outlawBoss.RemainingMessageTime <= 0f)
                        {
                            curStep++;
                        }
                        break;
                    case 6:
                        // Closing step: it ends the cutscene and makes the objective _UNRESOLVED
                        // so this block stops running. It also parks the boss, inactive, at the
                        // BossHidingPlace marker with a top speed of 8.5 instead of the 9 set in
                        // firstWave.
                        globals.cutScene.stop();

                        destroyBodyguards.state = Objective.ObjectiveState._UNRESOLVED;
                        // Needs at least one bodyguard to have been spawned from the map.
                        playerShip.curTarget = outlawBodyGuards[0];
                        //Boss wird platziert & eingefroren
                        outlawBoss.Position = map.GetMarkerByID("BossHidingPlace").mTranslation;
                        outlawBoss.Throttle = 0f;
                        outlawBoss.engine.MaxVel = 8.5f;
                        outlawBoss.isActive = false;

                        curStep++;
                        break;
                    #endregion
                }
            }
            #endregion

            #region Cutscene Sahr fliegt ab
            // Departure cutscene, started when OnBodyguardsDestroyed sets _SUCCESS and curStep 0.
            // The -1 path does in one frame what steps 4 to 8 stage: it resets the player at WP1,
            // spawns the ambush and sends the boss fleeing, then sets 9 for the closing step.
            if (destroyBodyguards.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        curStep = 9;
                        playerShip.setMessage("", 0f);
                        outlawBoss.setMessage("", 0f);

                        // Replacing the behaviour object discards orders given to the old one
                        // before the ship is stopped and placed at WP1.
                        playerShip.aiBehaviour = new SpaceGame.AIBehaviour(playerShip, 0);
                        playerShip.Throttle = 0f;
                        playerShip.CurVel = 0f;
                        playerShip.setPosition(map.GetMarkerByID("WP1").mTranslation,
                        new Vector3(0, 270f, 0));

                        firstAmbush();

                        outlawBoss.aiBehaviour.setFlee(playerShip);
                        outlawBoss.isActive = true;
                        break;
                    #region cutscene
                    case 0:
                        // Steps 0 and 1 zero throttle and velocity, so the player stays still
                        // under the opening camera.
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0f;
                        playerShip.CurVel = 0f;

                        setCameraPosition(playerShip.getDisplacedPosition(new Vector3(-100f, 100f, 150f)));
                        setCameraTarget(playerShip.Position);
                        timer = 500;

                        curStep++;
                        break;
                    case 1:
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(-100f, 100f, 150f)), 4f, 100f);
                        moveCameraTarget(playerShip.Position, 4f, 10f);

                        if (timer <= 0)
                        {
                            playerShip.Throttle = 0f;
                            playerShip.CurVel = 0f;
                            playerShip.setMessage("mission03_scene02_step01", 4000f);
                            curStep++;
                        }
                        break;
                    case 2:
                        moveCamera(playerShip.getDisplacedPosition(new Vector3(-100f, 100f, 150f)), 4f, 100f);
                        moveCameraTarget(playerShip.Position, 4f, 10f);

                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            playerShip.setMessage("mission03_scene02_step02", 4000f);
                            // The player's own AI flies it towards WP1 during the 4000 timer
                            // before the fade-out.
                            playerShip.aiBehaviour.setMoveToTarget(map.GetMarkerByID("WP1").mTranslation);
                            timer = 4000;
                            curStep++;
                        }
                        break;
                    case 3:
                        moveCameraTarget(map.GetMarkerByID("WP1").mTranslation, 4f, 10f);

                        if (timer <= 0)
                        {
                            globals.cutScene.FadeOut();
                            curStep++;
                        }
                        break;
                    case 4:
                        // Waits for the fade-out to finish, so the jump to WP1 happens while the
                        // screen is dark.
                        if (!globals.cutScene.isFadingOut)
                        {
                            playerShip.aiBehaviour = new SpaceGame.AIBehaviour(playerShip, 0);
                            playerShip.Throttle = 0f;
                            playerShip.CurVel = 0f;
                            playerShip.setPosition(map.GetMarkerByID("WP1").mTranslation,
                                new Vector3(0, MathHelper.ToRadians(0), 0));

                            // The camera is placed from the ship's first pose at WP1. Only then is
                            // the ship moved to the (-100, 0, 300) offset and turned, while the
                            // camera keeps its spot.
                            setCameraPosition(playerShip.getDisplacedPosition(new Vector3(100f, 100f, 500f)));
                            playerShip.setPosition(map.GetMarkerByID("WP1").mTranslation + new Vector3(-100f, 0f, 300f),
                                        new Vector3(0, MathHelper.ToRadians(90), 0));
                            setCameraTarget(map.GetMarkerByID("WP1").mTranslation);

                            timer = 2000;
                            outlawBoss.isActive = true;
                            curStep++;
                        }
                        break;
                    case 5:
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);

                        // Waits for both the fade-in and the 2000 timer.
                        if (!globals.cutScene.isFadingIn && timer <= 0)
                        {
                            curStep++;

                            playerShip.setMessage("mission03_scene02_step03", 4000f);
                        }
                        break;
                    case 6:
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);

                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            curStep++;

                            outlawBoss.setMessage("mission03_scene02_step04", 4000f);

                            // The ambush spawns while the boss is speaking. Step 7 then aims the
                            // camera at its second ship, so the map needs at least two FirstAmbush
                            // entries.
                            firstAmbush();
                        }
                        break;
                    case 7:
                        moveCameraTarget(outlawAmbush[1].Position, 4f, 10f);
                        moveCameraFOV(20f, 2f);

                        if (outlawBoss.RemainingMessageTime <= 0f)
                        {
                            curStep++;

                            playerShip.setMessage("mission03_scene02_step05", 3000f);

                            // The boss flees only now. The closing step deactivates it again and
                            // sets it to wait.
                            outlawBoss.aiBehaviour.setFlee(playerShip);
                        }
                        break;
                    case 8:
                        moveCameraTarget(outlawBoss.Position, 4f, 10f);
                        moveCameraFOV(45f, 2f);

                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            curStep++;
                        }
                        break;
                    case 9:
                        // Closing step: it closes the bodyguard objective so neither of its blocks
                        // runs again, and starts the 140000 survive objective and its counter. The
                        // boss stays frozen until OnAmbushSurvived.
                        globals.cutScene.stop();

                        destroyBodyguards.state = Objective.ObjectiveState._CLOSED;
                        surviveAmbush = new Objective_Survive(Functions.getString("mission03_objective02"), true, 140000f);
                        surviveAmbush.Success += new Objective.ObjectiveSuccessListener(OnAmbushSurvived);
                        objectives.Add(surviveAmbush);
                        surviveAmbush.state = Objective.ObjectiveState._UNRESOLVED;

                        globals.counter.isActive = true;

                        outlawBoss.isActive = false;
                        outlawBoss.aiBehaviour.setWait();

                        curStep++;
                        break;
                    #endregion
                }
            }
            #endregion

            #region steuert Gegner/Cutscene Baller-Aufpasser
            // Runs while either survive objective is unresolved. The counter gets the objective's
            // time divided by 1000 and rounded, so 139400 becomes 139. The final-wave assignment
            // comes second and would win if both were unresolved.
            if ((surviveAmbush != null && surviveAmbush.state == Objective.ObjectiveState._UNRESOLVED) ||
                (surviveFinalWave != null && surviveFinalWave.state == Objective.ObjectiveState._UNRESOLVED))
            {
                if (surviveAmbush != null && surviveAmbush.state == Objective.ObjectiveState._UNRESOLVED)
                    globals.counter.value = (float)Math.Round(surviveAmbush.time / 1000d);

                if (surviveFinalWave != null && surviveFinalWave.state == Objective.ObjectiveState._UNRESOLVED)
                    globals.counter.value = (float)Math.Round(surviveFinalWave.time / 1000d);

                // Dead raiders are replaced only while the counter is below 220. A value of 240,
                // from 240000, does not qualify; 139 does.
                if (globals.counter.value < 220f)
                {
                    // Each replacement is written into the same slot, so the number of slots never
                    // changes.
                    for (int i = 0; i < outlawAmbush.Count; i++)
                    {
                        if (!outlawAmbush[i].isAlive)
                            addNewAmbush(i);
                    }
                }

                // Reinforcement trigger: the counter must be above 145 and below 150 and escort
                // slot 0 must be dead. Then every dead slot below Count - 2 is refilled, which is
                // slots 0 to 2 when there are five escorts. On later frames slot 0 is alive, so
                // the else branch runs instead.
                if (surviveFinalWave != null &&
                    surviveFinalWave.state == Objective.ObjectiveState._UNRESOLVED &&
                    !consortiumEscort[0].isAlive &&
                    globals.counter.value < 150f &&
                    globals.counter.value > 145f)
                {
                    for (int i = 0; i < consortiumEscort.Count - 2; i++)
                    {
                        if (!consortiumEscort[i].isAlive)
                            addNewEscort(i);
                    }
                    consortiumEscort[0].setMessage("mission03_scene07_step01", 8000f);
                }
                else if (surviveFinalWave != null &&
                        surviveFinalWave.state == Objective.ObjectiveState._UNRESOLVED &&
                        globals.counter.value < 150f)
                {
                    // Otherwise, once the counter is below 150, each living escort in those slots
                    // is pointed every frame at the ambush ship in the same slot, or at the whole
                    // ambush list if that ship is dead.
                    for (int i = 0; i < consortiumEscort.Count - 2; i++)
                    {
                        if (consortiumEscort[i].isAlive)
                        {
                            if (outlawAmbush[i].isAlive)
                                consortiumEscort[i].aiBehaviour.
                                    setDestroyTarget(outlawAmbush[i], WeaponTypes.Primary);
                            else
                                consortiumEscort[i].aiBehaviour.
                                    setDestroyTarget(outlawAmbush, WeaponTypes.Primary);
                        }
                    }
                }
            }
            #endregion

            #region Mine wird geschossen
            // Mine launcher: it fires while the damage objective is unresolved, the shared timer
            // has run out and the player is within 1500 units of the boss. The mine is spawned at
            // the boss, shrunk to 0.35 scale and given a suicide order on the player.
            if ((damageBoss != null &&
                damageBoss.state == Objective.ObjectiveState._UNRESOLVED &&
                timer <= 0) &&
                Vector3.Distance(playerShip.Position, outlawBoss.Position) < 1500f)
            {
                mines.Add(globals.shipFactory.CreateSpaceship(ShipType.Mine, outlawBoss.Position, 2));
                mines[mines.Count - 1].Scale *= 0.35f;
                mines[mines.Count - 1].aiBehaviour.setSuicide(playerShip);

                // The next launch comes after 3000 to 5999, because rand.Next(3000) yields 0 to
                // 2999. This reuses the cutscene timer, which no cutscene block reads during the
                // damage phase.
                timer = globals.rand.Next(3000) + 3000;

                // Because load starts mines empty, a count of one marks the first launch and
                // triggers its warning line.
                if (mines.Count == 1)
                {
                    playerShip.setMessage("mission03_scene06_step01", 8000f);
                }
            }
            #endregion

            #region Cutscene Emma/Consortium Base
            // Base cutscene, started by OnRemainingShipsDestroyed. The -1 path clears the speech
            // lines and jumps to the closing step.
            if (destroyRemainingShips != null && destroyRemainingShips.state == Objective.ObjectiveState._SUCCESS)
            {
                switch (curStep)
                {
                    case -1:
                        curStep = 8;

                        playerShip.setMessage("", 0f);
                        outlawBoss.setMessage("", 0f);
                        break;
                    #region cutscene
                    case 0:
                        globals.cutScene.start(false, false, true);
                        playerShip.Throttle = 0f;
                        playerShip.CurVel = 0f;

                        // The battleship's type is looked up from the map entry's model name
                        // through SpaceShip.ShipTypes. The ship is placed at the entry's position
                        // and turned 270 degrees.
                        Ship bInfo = map.GetShipByID("BaseShip");
                        
                        consortiumBase = globals.shipFactory.CreateSpaceship(
                            SpaceShip.ShipTypes[bInfo.modelName],
                            bInfo.mTranslation, 1);
                        consortiumBase.rotation.Y = MathHelper.ToRadians(270);
                        consortiumBase.pilotName = Functions.getString("mission03_battleship");
                        consortiumBase.systems[0].mountSystem(new ShieldGenerator(consortiumBase, 1f));
                        consortiumBase.prepareShip();

                        consortiumTransporter = globals.shipFactory.CreateSpaceship(
                            ShipType.SmallTransporter,
                            map.GetShipByID("BaseShip").mTranslation + new Vector3(-400f, 0f, 0f),
                            map.GetShipByID("BaseShip").mRotation,
                            1);
                        // The transporter is spawned 400 units beside the base, and its collision
                        // category is set to None.
                        consortiumTransporter.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                        consortiumTransporter.systems[0].mountSystem(new ShieldGenerator(consortiumTransporter, 1f));
                        consortiumTransporter.prepareShip();

                        // Fills consortiumEscort, which the final wave later reuses slot by slot.
                        createEscort();

                        playerShip.setPosition(outlawBoss.getDisplacedPosition(new Vector3(100f, 0f, 150f)), outlawBoss.rotation);

                        setCameraPosition(outlawBoss.getDisplacedPosition(new Vector3(-100f, 125f, -250f)));
                        setCameraTarget(outlawBoss.Position);
                        timer = 1000;

                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission03_scene04_step01", 4000f);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            playerShip.setMessage("mission03_scene04_step02", 6000f);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            // The escorts and the transporter are each sent to a point displaced
                            // 50000 along -Z from themselves.
                            foreach (SpaceShip ally in this.consortiumEscort)
                                ally.aiBehaviour.setMoveToTarget(ally.getDisplacedPosition(new Vector3(0f, 0f, -50000f)));

                            consortiumTransporter.aiBehaviour.setMoveToTarget(consortiumTransporter.getDisplacedPosition(new Vector3(0f, 0f, -50000f)));


                            setCameraPosition(map.GetMarkerByID("CS4_CamPos").mTranslation);
                            setCameraTarget(consortiumTransporter.Position);

                            consortiumBase.setMessage("mission03_scene04_step03", 5000f);

                            curStep++;
                        }
                        break;
                    case 4:
                        moveCameraTarget(consortiumTransporter.Position, 10f, 1f);

                        if (consortiumBase.RemainingMessageTime <= 0f)
                        {
                            consortiumBase.setMessage("mission03_scene04_step04", 5000f);

                            curStep++;
                        }
                        break;
                    case 5:
                        moveCameraTarget(consortiumTransporter.Position, 10f, 1f);


                        if (consortiumBase.RemainingMessageTime <= 0f)
                        {
                            setCameraPosition(outlawBoss.getDisplacedPosition(new Vector3(-100f, 125f, -250f)));
                            setCameraTarget(outlawBoss.Position);


                            // They are deactivated while the camera is on the boss, and removed in
                            // the closing step.
                            consortiumBase.isActive = false;
                            consortiumTransporter.isActive = false;
                            foreach (SpaceShip ally in this.consortiumEscort)
                            {
                                ally.isActive = false;
                            }

                            outlawBoss.setMessage("mission03_scene04_step05", 6000f);
                            curStep++;
                        }
                        break;
                    case 6:
                        if (outlawBoss.RemainingMessageTime <= 0f)
                        {
                            outlawBoss.setMessage("mission03_scene04_step06", 6000f);

                            curStep++;
                        }
                        break;
                    case 7:
                        if (outlawBoss.RemainingMessageTime <= 0f)
                        {
                            curStep++;
                        }
                        break;
                    case 8:
                        // Closing step: it closes the objective, removes the allied ships created
                        // in step 0, and starts the 240000 final survive objective with the second
                        // counter label. The escort list itself is kept, because the final-wave
                        // logic still reads its slots and refills the dead ones.
                        globals.cutScene.stop();

                        destroyRemainingShips.state = Objective.ObjectiveState._CLOSED;

                        consortiumBase.remove();
                        consortiumTransporter.remove();
                        foreach (SpaceShip ally in this.consortiumEscort)
                        {
                            ally.remove();
                        }

                        //Next Objective
                        surviveFinalWave = new Objective_Survive(Functions.getString("mission03_objective05"), true, 240000f);
                        surviveFinalWave.Success += new Objective.ObjectiveSuccessListener(OnFinalWaveSurvived);
                        objectives.Add(surviveFinalWave);
                        surviveFinalWave.state = Objective.ObjectiveState._UNRESOLVED;

                        globals.counter.preText = Functions.getString("mission03_timer2_name");
                        globals.counter.isActive = true;

                        curStep++;
                        break;
                    #endregion
                }
            }
            #endregion

            #region Cutscene Outro
            // Outro, started by OnFinalWaveSurvived and played only while the player is alive. The
            // player is made invincible every frame, so the remaining raiders cannot destroy it
            // during the scene.
            if (surviveFinalWave != null && surviveFinalWave.state == Objective.ObjectiveState._SUCCESS && playerShip.isAlive)
            {
                globals.players[0].ship.isInvincible = true;

                switch (curStep)
                {
                    case -1:
                        curStep = 5;

                        playerShip.setMessage("", 0f);
                        outlawBoss.setMessage("", 0f);
                        break;
                    #region cutscene
                    case 0:
                        globals.cutScene.start(false, false, true);

                        playerShip.Throttle = 0f;
                        playerShip.CurVel = 0f;

                        // Living raiders are ordered to flee from the player.
                        for (int i = 0; i < outlawAmbush.Count; i++)
                        {
                            if (outlawAmbush[i].isAlive)
                            {
                                outlawAmbush[i].aiBehaviour.setFlee(globals.players[0].ship);
                            }
                        }

                        playerShip.setPosition(
                            outlawBoss.getDisplacedPosition(new Vector3(100f, 0f, 150f)),
                            outlawBoss.rotation);
                        setCameraPosition(outlawBoss.getDisplacedPosition(new Vector3(-100f, 125f, -250f)));
                        setCameraTarget(outlawBoss.Position);
                        timer = 1000;

                        curStep++;
                        break;
                    case 1:
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission03_scene05_step01", 4000f);
                            curStep++;
                        }
                        break;
                    case 2:
                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            outlawBoss.setMessage("mission03_scene05_step02", 6000f);
                            curStep++;
                        }
                        break;
                    case 3:
                        if (outlawBoss.RemainingMessageTime <= 0f)
                        {
                            playerShip.setMessage("mission03_scene05_step03", 4000f);
                            curStep++;
                        }
                        break;
                    case 4:
                        if (playerShip.RemainingMessageTime <= 0f)
                        {
                            curStep++;
                        }
                        break;
                    case 5:
                        globals.cutScene.stop();
                        // Closing the objective lets the success check below fire once the
                        // cutscene reports that it has stopped.
                        surviveFinalWave.state = Objective.ObjectiveState._CLOSED;

                        curStep++;
                        break;
                    #endregion
                }
            }
            #endregion

            #region Mission Success
            // Reached both through the full outro and through the -1 jump to step 5. Success is
            // set only once the cutscene state is stopped.
            if (surviveFinalWave != null && surviveFinalWave.state == Objective.ObjectiveState._CLOSED)
            {
                if (globals.cutScene.state == CutScene.CutSceneState.stopped)
                    setMissionSuccess();
            }
            #endregion

            base.update();
        }

        /// <summary>
        /// Spawns the map's ConsortiumEscort entries with third argument 1 and gives each one a
        /// shield in system slot 0 before prepareShip.
        /// </summary>
        private void createEscort()
        {
            this.consortiumEscort = spawnShips(map.GetShipsByID("ConsortiumEscort"), 1);

            foreach (SpaceShip ship in consortiumEscort)
            {
                ship.systems[0].mountSystem(new ShieldGenerator(ship, 1f));
                ship.prepareShip();
            }
        }

        /// <summary>
        /// Puts a new interceptor into escort slot i, 10000 units from the player at a random angle
        /// of 0 to 64 degrees. An angle of 30 degrees gives an offset of (-5000, 0, -8660).
        /// </summary>
        private void addNewEscort(int i)
        {
            #region generate position
            float rotY = (float)MathHelper.ToRadians(globals.rand.Next(0, 65));

            Vector3 trans = Vector3.Zero;

            trans.X = -((float)Math.Sin(rotY)) * 10000f;
            trans.Z = -((float)Math.Cos(rotY)) * 10000f;
            #endregion

            SpaceShip ally = globals.shipFactory.CreateSpaceship(
                                            ShipType.ConsortiumInterceptor,
                                            globals.players[0].ship.Position + trans,
                                            1);

            // Repeats update's per-frame targeting, so the new ship attacks straight away.
            if (outlawAmbush[i].isAlive)
                ally.aiBehaviour.setDestroyTarget(outlawAmbush[i], WeaponTypes.Primary);
            else
                ally.aiBehaviour.setDestroyTarget(outlawAmbush, WeaponTypes.Primary);

            ally.showTargetRect = true;
            ally.pilotName = Functions.getString("mission03_cavalry");
            ally.mountWeapon(0, new Laser(ally.weapons[0], 2, 0.5f));
            ally.mountWeapon(1, new Laser(ally.weapons[1], 2, 0.5f));
            ally.hullArmor = 200f;
            ally.systems[0].mountSystem(new ShieldGenerator(ally, 1f));
            ally.prepareShip();
            // Overwrites the slot in place, so the list keeps its length.
            consortiumEscort[i] = ally;
        }

        /// <summary>
        /// Replaces ambush slot i with a new scout, 10000 units from the player at a random angle
        /// of 0 to 358 degrees. An angle of 90 gives (-10000, 0, 0), and 180 gives (0, 0, 10000).
        /// </summary>
        private void addNewAmbush(int i)
        {
            #region generate position
            float rotY = (float)MathHelper.ToRadians(globals.rand.Next(0, 359));

            Vector3 trans = Vector3.Zero;

            trans.X = -((float)Math.Sin(rotY)) * 10000f;
            trans.Z = -((float)Math.Cos(rotY)) * 10000f;
            #endregion

            SpaceShip outlaw = globals.shipFactory.CreateSpaceship(
                                ShipType.OutlawScout,
                                globals.players[0].ship.Position + trans,
                                2);

            // Targets players[0].ship directly rather than the cached playerShip.
            outlaw.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);

            outlaw.showTargetRect = true;
            outlaw.mountWeapon(0, new Laser(outlaw.weapons[0], 2, 0.8f));
            outlaw.mountWeapon(1, new Laser(outlaw.weapons[1], 2, 0.8f));
            outlaw.systems[0].mountSystem(new ShieldGenerator(outlaw, 0.3f));
            outlaw.prepareShip();
            // Written back into the same list instance, so anything holding outlawAmbush sees the
            // new scout in slot i.
            outlawAmbush[i] = outlaw;
        }

        /// <summary>
        /// Creates a new outlawAmbush list from the map's FirstAmbush entries with third argument
        /// 2. Each scout attacks the player with skill 0.8, lasers and a 0.2 shield. It is called
        /// from the departure cutscene, either at step 6 or on the -1 path.
        /// </summary>
        private void firstAmbush()
        {
            outlawAmbush = spawnShips(
                map.GetShipsByID("FirstAmbush"),
                2);

            foreach (SpaceShip scout in outlawAmbush)
            {
                scout.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);

                scout.aiBehaviour.aiSkill = 0.8f;
                scout.mountWeapon(0, new Laser(scout.weapons[0], 2, 0.8f));
                scout.mountWeapon(1, new Laser(scout.weapons[1], 2, 0.8f));
                scout.systems[0].mountSystem(new ShieldGenerator(scout, 0.2f));
                scout.prepareShip();
            }
        }

        /// <summary>
        /// Spawns the boss and its bodyguards from the map and equips them. load calls it before
        /// building the bodyguard objective.
        /// </summary>
        private void firstWave()
        {
            this.outlawBoss = spawnShip(
                map.GetShipByID("Boss"),
                2);

            outlawBoss.pilotName = "Tibor Sahr";

            outlawBoss.aiBehaviour.aiSkill = 1f;

            outlawBoss.hullArmor = 500f;
            outlawBoss.engine.MaxVel = 9f;

            outlawBoss.mountWeapon(0, new Laser(outlawBoss.weapons[0], 2, 1f));
            outlawBoss.mountWeapon(1, new Laser(outlawBoss.weapons[1], 2, 1f));
            outlawBoss.mountWeapon(2, new FastGun(outlawBoss.weapons[2], 2, 1f, new AP()));
            outlawBoss.mountWeapon(3, new FastGun(outlawBoss.weapons[3], 2, 1f, new AP()));
            outlawBoss.mountWeapon(4, new Laser(outlawBoss.weapons[4], 1, 1f));
            outlawBoss.systems[0].mountSystem(new SupportGenerator(outlawBoss, 1));
            outlawBoss.systems[1].mountSystem(new ShieldGenerator(outlawBoss, 0.125f));

            // The boss flag is set before prepareShip, like every other mount.
            outlawBoss.aiBehaviour.isBoss = true;

            outlawBoss.prepareShip();

            outlawBodyGuards = spawnShips(
                map.GetShipsByID("BodyGuards"),
                2);

            foreach (SpaceShip fighter in outlawBodyGuards)
            {
                fighter.aiBehaviour.aiSkill = 0.8f;
                fighter.mountWeapon(0, new Laser(fighter.weapons[0], 2, 1f));
                fighter.mountWeapon(1, new Laser(fighter.weapons[1], 2, 1f));
                fighter.systems[0].mountSystem(new ShieldGenerator(fighter, 0.125f));
                fighter.prepareShip();
            }
        }

        /// <summary>
        /// Called when the bodyguard objective succeeds. _SUCCESS together with curStep 0 starts
        /// the departure cutscene on the next update.
        /// </summary>
        public void OnBodyguardsDestroyed(object sender, EventArgs args)
        {
            destroyBodyguards.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }

        /// <summary>
        /// Ends the ambush phase: it hides the counter and drops the boss 5000 units from the
        /// player at a random angle, so 0 degrees gives (0, 0, -5000). It then reactivates the boss
        /// in flight and opens the damage objective. No block is gated on this state, so the
        /// curStep reset starts no cutscene.
        /// </summary>
        public void OnAmbushSurvived(object sender, EventArgs args)
        {
            this.surviveAmbush.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            globals.counter.isActive = false;

            float rotY = (float)MathHelper.ToRadians(globals.rand.Next(0, 359));

            Vector3 trans = Vector3.Zero;

            trans.X = -((float)Math.Sin(rotY)) * 5000f;
            trans.Z = -((float)Math.Cos(rotY)) * 5000f;

            this.outlawBoss.setPosition(playerShip.Position + trans, Vector3.Zero);
            outlawBoss.isActive = true;

            // The damage objective covers the boss with 0.4 as its last argument. Its Success
            // event leads to OnBossDamaged.
            damageBoss = new Objective_Damage(Functions.getString("mission03_objective03"), true, outlawBoss, 0.4f);
            objectives.Add(damageBoss);
            damageBoss.state = Objective.ObjectiveState._UNRESOLVED;

            damageBoss.Success +=
                            new Objective.ObjectiveSuccessListener(OnBossDamaged);

            outlawBoss.aiBehaviour.setFlee(playerShip);
            playerShip.setMessage("mission03_scene03_step01", 8000f);
        }

        /// <summary>
        /// Sets _SUCCESS and curStep 0, which starts the outro if the player is still alive, and
        /// hides the counter.
        /// </summary>
        public void OnFinalWaveSurvived(object sender, EventArgs args)
        {
            surviveFinalWave.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            globals.counter.isActive = false;
        }

        /// <summary>
        /// Ends the boss fight without a cutscene: it makes the boss invincible, idle and of the
        /// player's faction, and puts noWeapon in all five slots mounted in firstWave. The cleanup
        /// objective reuses outlawAmbush, so whatever ships sit in its slots must be destroyed. No
        /// respawns happen in this phase, because neither survive objective is unresolved.
        /// </summary>
        public void OnBossDamaged(object sender, EventArgs args)
        {
            damageBoss.state = Objective.ObjectiveState._CLOSED;

            outlawBoss.isInvincible = true;
            outlawBoss.aiBehaviour.setWait();
            outlawBoss.faction = playerShip.faction;
            outlawBoss.mountWeapon(0, new noWeapon());
            outlawBoss.mountWeapon(1, new noWeapon());
            outlawBoss.mountWeapon(2, new noWeapon());
            outlawBoss.mountWeapon(3, new noWeapon());
            outlawBoss.mountWeapon(4, new noWeapon());

            this.destroyRemainingShips = new Objective_Destroy(Functions.getString("mission03_objective04"), true, outlawAmbush);
            objectives.Add(destroyRemainingShips);
            destroyRemainingShips.state = Objective.ObjectiveState._UNRESOLVED;
            destroyRemainingShips.Success +=
                            new Objective.ObjectiveSuccessListener(OnRemainingShipsDestroyed);
        }

        /// <summary>
        /// _SUCCESS together with curStep 0 starts the base cutscene in update.
        /// </summary>
        public void OnRemainingShipsDestroyed(object sender, EventArgs args)
        {
            destroyRemainingShips.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
        }
    }
}
