/*
 * Scripts a multi-phase space mission on top of a Mission base. load builds the player's
 * interceptor, the outlaw base transporters and a first outlaw wave. update runs every frame as a
 * chain of switch blocks, each guarded by one objective's state and driven by the shared curStep
 * and timer values, and each plays a cutscene before handing control back. The objective Success
 * handlers set their objective to _SUCCESS and reset curStep to 0, which starts the next block at
 * case 0, and each block closes its objective at its last step to unlock the following one. The
 * phases are: clear the first wave, protect the allied bombers from respawning waves, destroy
 * eight escaping rescue ships before the escape counter runs out, then a closing cutscene and
 * mission success.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame.Scenarios{

    class Mission05 : Mission{

        /// <summary>
        /// Objective for the opening wave; its state gates the intro and bomber cutscenes, and its
        /// _CLOSED state opens the wave phase.
        /// </summary>
        private Objective_Destroy destroyFirstDefense;
        /// <summary>
        /// Created only when the second wave spawns; until then the bomber counter and the
        /// bomber-loss failure check stay off.
        /// </summary>
        private Objective_Destroy defendBombers;
        /// <summary>
        /// Created at the end of the rescue cutscene with all eight rescue ships as targets; once
        /// it exists the wave phase and the bomber-loss failure check stop.
        /// </summary>
        private Objective_Destroy destroyTransporters;

        /// <summary>
        /// Set to null in load; update tests the second and third wave lists for null to know
        /// whether they have spawned yet.
        /// </summary>
        private List<SpaceShip> outlawsFirstDefense;
        private List<SpaceShip> outlawsSecondDefense;
        private List<SpaceShip> outlawsThirdDefense;

        /// <summary>
        /// Filled once by createBaseTransporters in map order; update and spawnOutlawRescue index
        /// it 0 to 3.
        /// </summary>
        private List<SpaceShip> outlawsBaseTransporters;
        /// <summary>
        /// Eight rescue ships, parallel by index to escapeTimer; they start inactive and are
        /// switched on one at a time.
        /// </summary>
        private List<SpaceShip> outlawRescue;
        /// <summary>
        /// Dead escorts are replaced in place, so list length and indices stay fixed while the
        /// transporter objective is open.
        /// </summary>
        private List<SpaceShip> outlawRescueEscort;
        /// <summary>
        /// Null until OnFirstDefenseDestroyed; the counter, failure check and cutscenes index it 0
        /// to 3.
        /// </summary>
        private List<SpaceShip> consortiumBombers;

        private SpaceShip playerShip;

        /// <summary>
        /// Index of the first bomber found alive, chosen again before each leader message so the
        /// line comes from a bomber that was alive when picked.
        /// </summary>
        private int curSquadLeader;
        /// <summary>
        /// Remaining escape time in milliseconds per rescue ship, clamped at 0; a destroyed ship's
        /// entry is set to 600000 so it can't pull the shown minimum below the 600 s cap.
        /// </summary>
        private int[] escapeTimer;

        /// <summary>
        /// The map position is scaled by globals.resizeFactor and rounded, so a factor of 1.5 gives
        /// (900, 600).
        /// </summary>
        public Mission05() : base(5){
            description = Functions.getString("mission05_briefing");
            this.mapPosition = new Vector2((int)System.Math.Round(600 * globals.resizeFactor), (int)System.Math.Round(400 * globals.resizeFactor));
            mapFile = "Content\\Maps\\mission05";
        }

        public override void load(){
            base.load();

            // With these set to null, update's null checks treat the second and third waves and
            // the bombers as not yet spawned.
            outlawsFirstDefense = null;
            outlawsSecondDefense = null;
            outlawsThirdDefense = null;
            outlawsBaseTransporters = new List<SpaceShip>();
            consortiumBombers = null;

            // One slot per rescue ship; spawnOutlawRescue fills in the starting times.
            escapeTimer = new int[8];

            //init player
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, (map.GetMarkerByID("SpawnPoint")).mTranslation, 1);
            // The player and the bombers are created with 1 as the last CreateSpaceship argument,
            // every outlaw ship with 2.
            assignShip(playerShip);

            playerShip.mountWeapon(0, new Laser(playerShip.weapons[0], 2, 1.0f));
            playerShip.mountWeapon(1, new Laser(playerShip.weapons[1], 2, 1.0f));
            playerShip.mountWeapon(2, new PlasmaGun(playerShip.weapons[2], 2, 1.0f, new AP()));
            playerShip.mountWeapon(3, new PlasmaGun(playerShip.weapons[3], 2, 1.0f, new AP()));
            playerShip.mountWeapon(4, new FastGun(playerShip.weapons[4], 2, 1.0f, new AP()));

            playerShip.systems[0].mountSystem(new Afterburner(playerShip));
            playerShip.systems[1].mountSystem(new SupportGenerator(playerShip, 1));
            playerShip.systems[2].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[3].mountSystem(new ShieldGenerator(playerShip, 1.0f));
            playerShip.systems[4].mountSystem(new ArmorPlates(playerShip, 1.0f));
            playerShip.systems[5].mountSystem(new ArmorPlates(playerShip, 1.0f));
            // prepareShip runs after all weapons and systems are mounted, the same order every
            // ship in this class follows.
            playerShip.prepareShip();
            globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumInterceptor);

            //init spaceObjects
            createBaseTransporters();

            createFirstDefenseWave();

            //init objectives
            destroyFirstDefense = new Objective_Destroy(Functions.getString("mission05_objective1"), true, outlawsFirstDefense);
            objectives.Add(destroyFirstDefense);
            destroyFirstDefense.state = Objective.ObjectiveState._UNRESOLVED;
            destroyFirstDefense.Success += new Objective.ObjectiveSuccessListener(OnFirstDefenseDestroyed);
            levelSize = 50000;
            globals.collisionManager.CreateGrid(levelSize);

            // The counter is configured here but kept hidden until the bomber phase uses it to
            // show surviving bombers.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10;
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);

        }


        /// <summary>
        /// From here on update uses whichever ship players[0] holds when the mission begins, not
        /// necessarily the one built in load; base.begin runs after the reassignment.
        /// </summary>
        public override void begin(){
            playerShip = globals.players[0].ship;
            base.begin();
        }

        /// <summary>
        /// Blocks run in a fixed order each frame, so a step that changes an objective state lets a
        /// later block act on the new state in the same frame, e.g. closing the first objective
        /// enters the wave block immediately.
        /// </summary>
        public override void update(){
            // Intro cutscene; once curStep passes 4 no case matches and the block idles until
            // OnFirstDefenseDestroyed changes the state.
            if(destroyFirstDefense.state == Objective.ObjectiveState._UNRESOLVED){
                switch (curStep)
                {
                    // A curStep of -1 jumps straight to the step that ends the cutscene, clearing
                    // the running message first; every phase block handles -1 this way.
                    case -1:
                        playerShip.setMessage("", 0);
                        curStep = 4;
                        break;
                    case 0://start scene 1 step 1
                        globals.cutScene.start(false, false, true);
                        playerShip.setPosition((map.GetMarkerByID("SpawnPoint")).mTranslation, new Vector3(0, MathHelper.ToRadians(285), 0));
                        setCameraPosition(map.GetMarkerByID("CS_01_POS").mTranslation);
                        setCameraTarget(outlawsBaseTransporters[2].Position);
                        // The camera holds on transporter 2 for 2000 ms before the first message
                        // appears.
                        timer = 2000;
                        curStep++;
                        break;
                    case 1:
                        moveCameraTarget(outlawsBaseTransporters[2].Position, 4f, 100f);
                        if (timer <= 0)
                        {
                            // Message steps advance only when RemainingMessageTime reaches zero,
                            // so the cutscene lasts as long as its messages.
                            playerShip.setMessage("mission05_scene01_step01", 7000);
                            curStep++;
                        }
                        break;
                    case 2:
                        moveCameraTarget(outlawsBaseTransporters[3].Position, 0.15f, 100f);
                        moveCamera(map.GetMarkerByID("CS_01_POS").mTranslation + new Vector3(0, 500, 0), 4f, 10);
                        moveCameraFOV(15, 2f);

                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            playerShip.setMessage("mission05_scene01_step02", 3000);
                            curStep++;
                        }
                        break;
                    case 3:
                        moveCameraTarget(playerShip.Position, 4f, 100f);
                        moveCamera(map.GetMarkerByID("CS_01_POS").mTranslation, 4f, 10);
                        moveCameraFOV(45, 2f);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    case 4:
                        globals.cutScene.stop();
                        destroyFirstDefense.state = Objective.ObjectiveState._UNRESOLVED;
                        // The first wave receives a behaviour only here; before the intro ends its
                        // ships have just their aiSkill set.
                        foreach(SpaceShip s in outlawsFirstDefense){
                            s.aiBehaviour.setLurk(globals.players[0].ship);
                        }
                        curStep++;
                        break;
                }
            }

            // Bomber arrival cutscene, entered at case 0 because OnFirstDefenseDestroyed resets
            // curStep after spawning the bombers.
            if (destroyFirstDefense != null && destroyFirstDefense.state == Objective.ObjectiveState._SUCCESS){//start scene 2

                switch (curStep)
                {
                    case -1:
                        curStep = 3;
                        consortiumBombers[0].setMessage("", 0);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);

                        setCameraPosition(map.GetMarkerByID("CS_02_POS").mTranslation);
                        setCameraTarget(consortiumBombers[0].Position);

                        // Throttle and velocity are zeroed so the player's ship holds still while
                        // the camera is on the bombers.
                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;
                        timer = 2500;
                        curStep++;
                        break;
                    case 1:
                        moveCameraTarget(consortiumBombers[0].Position, 4f, 100f);
                        if (timer <= 0)
                        {
                            consortiumBombers[0].setMessage("mission05_scene02_step01", 9000);
                            curStep++;
                        }
                        break;
                    case 2:
                        moveCameraTarget(consortiumBombers[0].Position, 4f, 100f);
                        moveCameraFOV(20, 2f);
                        if (consortiumBombers[0].RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    case 3:
                        globals.cutScene.stop();
                        // Closing the objective ends this block and opens the wave block; the
                        // 15000 timer is the delay before the second and third waves spawn.
                        destroyFirstDefense.state = Objective.ObjectiveState._CLOSED;
                        timer = 15000;
                        curStep++;
                        break;
                }
            }

            // Wave phase, active from the closed first objective until the transporter objective
            // is created.
            if (destroyFirstDefense != null && destroyFirstDefense.state == Objective.ObjectiveState._CLOSED && destroyTransporters == null)
            {
                //check second wave

                if (timer <= 0 && outlawsThirdDefense == null)
                {
                    outlawsThirdDefense = new List<SpaceShip>();
                    // Two ships, each placed 15000 units from the player.
                    for(int i = 0; i < 2; i++){
                        addAShipTo3rdDefenseWave();
                    }
                }
                else if(outlawsThirdDefense != null && !outlawsBaseTransporters[0].isInvincible && !outlawsBaseTransporters[1].isInvincible && !outlawsBaseTransporters[2].isInvincible && !outlawsBaseTransporters[3].isInvincible){
                    for(int i = 0; i < outlawsThirdDefense.Count; i++){
                        if(!outlawsThirdDefense[i].isAlive){
                            AddNewShipTo3rdDefenseWave(i);
                        }
                    }
                }



                // Spawns the second wave, then builds the bomber objective over both waves
                // combined.
                if (timer <= 0 && outlawsSecondDefense == null)
                {

                    spawnScondDefense();
                    consortiumBombers[0].setMessage("mission05_scene02_step02", 10000);

                    List<SpaceShip> tmp1 = new List<SpaceShip>();
                    tmp1.AddRange(outlawsSecondDefense);
                    tmp1.AddRange(outlawsThirdDefense);

                    defendBombers = new Objective_Destroy(Functions.getString("mission05_objective2"), true, tmp1);
                    objectives.Add(defendBombers);
                    defendBombers.Success += new Objective.ObjectiveSuccessListener(this.OnBombersDefended);
                    defendBombers.state = Objective.ObjectiveState._UNRESOLVED;


                    globals.counter.isActive = true;
                    globals.counter.preText = Functions.getString("mission05_remaining_bombers");
                    globals.counter.postText = " / 4";

                    
                }
                else if (outlawsSecondDefense != null && !outlawsBaseTransporters[0].isInvincible && !outlawsBaseTransporters[1].isInvincible && !outlawsBaseTransporters[2].isInvincible && !outlawsBaseTransporters[3].isInvincible)
                {
                    // Steps by 2, so only ships at even indices are replaced when they die; ships
                    // at odd indices stay dead.
                    for (int i = 0; i < outlawsSecondDefense.Count; i += 2)
                    {
                        if (!outlawsSecondDefense[i].isAlive)
                        {
                            addANewShipT0SecoundDefenseWave(i);
                        }
                    }

                    
                }
                

                // Respawns write new ship objects into the wave lists, so the objective's target
                // list is rebuilt each frame to include them.
                if(defendBombers != null){
                    List<SpaceShip> tmp1 = new List<SpaceShip>();
                    tmp1.AddRange(outlawsSecondDefense);
                    tmp1.AddRange(outlawsThirdDefense);
                    defendBombers.targets = tmp1;

                    // Counts living bombers 0 to 3, e.g. one bomber lost gives 3.
                    globals.counter.value = 0;
                    if(consortiumBombers[0].isAlive){
                        globals.counter.value++;
                    }
                    if(consortiumBombers[1].isAlive){
                        globals.counter.value++;
                    }
                    if(consortiumBombers[2].isAlive){
                        globals.counter.value++;
                    }
                    if(consortiumBombers[3].isAlive){
                        globals.counter.value++;
                    }
                }
            }

            // Runs every frame in every phase. A transporter turns invincible once its armor total
            // falls to MaxValue * 4 * 0.2, that is 0.8 times MaxValue, e.g. MaxValue 1000 gives a
            // threshold of 800; nothing in this class clears the flag again.
            if(outlawsBaseTransporters[0].curArmor.GetTotal() <= outlawsBaseTransporters[0].curArmor.MaxValue * 4 * 0.2){
                outlawsBaseTransporters[0].isInvincible = true;
            }
            if (outlawsBaseTransporters[1].curArmor.GetTotal() <= outlawsBaseTransporters[1].curArmor.MaxValue * 4 * 0.2)
            {
                outlawsBaseTransporters[1].isInvincible = true;
            }
            if (outlawsBaseTransporters[2].curArmor.GetTotal() <= outlawsBaseTransporters[2].curArmor.MaxValue * 4 * 0.2)
            {
                outlawsBaseTransporters[2].isInvincible = true;
            }
            if(outlawsBaseTransporters[3].curArmor.GetTotal() <= outlawsBaseTransporters[3].curArmor.MaxValue * 4 * 0.2){
                outlawsBaseTransporters[3].isInvincible = true;
            }
                

            // Rescue cutscene; OnBombersDefended sets timer to 15000, so the scene waits that long
            // after the bomber objective succeeds.
            if(defendBombers != null && defendBombers.state == Objective.ObjectiveState._SUCCESS && timer <= 0){//start scene 3
                switch (curStep)
                {
                    case -1:
                        curStep = 5;
                        playerShip.setMessage("", 0);
                        consortiumBombers[0].setMessage("", 0);
                        break;
                    case 0:
                        globals.cutScene.start(false, false, true);

                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;

                        // The loop stops at the first living bomber, so arrows are cleared only
                        // for bombers up to and including the chosen leader.
                        for (int i = 0; i < consortiumBombers.Count; i++)
                        {
                            consortiumBombers[i].showTargetArrow = false;
                            if (consortiumBombers[i].isAlive)
                            {
                                curSquadLeader = i;
                                break;
                            }
                        }

                        // Creates all eight rescue ships and their escort, but only ship 0 is
                        // activated for the cutscene.
                        spawnOutlawRescue();
                        outlawRescue[0].isActive = true;
                        setCameraPosition(outlawRescue[0].getDisplacedPosition(new Vector3(-300, 0, -350)));
                        setCameraTarget(outlawRescue[0].Position);
                        timer = 500;
                        curStep++;
                        break;
                    case 1:
                        moveCameraTarget(outlawRescue[0].Position, 10f, 1f);
                        if(timer <= 0){
                            consortiumBombers[curSquadLeader].setMessage("mission05_scene04_step01", 5000);
                            curStep++;
                        }
                        break;
                    case 2:
                        moveCameraTarget(outlawRescue[0].Position, 10f, 1f);
                        // Ship 0 sinks 0.6 units per frame; the step advances only when the
                        // message has ended and the ship is at Y -200 or lower, then it is sent
                        // toward a point displaced (0, 0, -200000) from itself.
                        outlawRescue[0].setPosition(outlawRescue[0].Position + new Vector3(0, -0.6f, 0), outlawRescue[0].rotation);
                        if (consortiumBombers[curSquadLeader].RemainingMessageTime <= 0 && outlawRescue[0].Position.Y <= -200)
                        {
                            consortiumBombers[curSquadLeader].setMessage("mission05_scene04_step02", 6000);
                            outlawRescue[0].aiBehaviour.setMoveToTarget(outlawRescue[0].getDisplacedPosition(new Vector3(0, 0, -200000)));
                            curStep++;
                        }

                        break;
                    case 3:
                        moveCameraTarget(outlawRescue[0].Position, 10f, 1f);
                        if (consortiumBombers[curSquadLeader].RemainingMessageTime <= 0)
                        {
                            consortiumBombers[curSquadLeader].setMessage("mission05_scene04_step03", 6000);
                            curStep++;
                        }
                        break;
                    case 4:
                        moveCameraTarget(outlawRescue[0].Position, 10f, 1f);
                        if (consortiumBombers[curSquadLeader].RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    // The escorts have waited since spawning and get their attack orders only
                    // here; the counter switches to remaining escape time, and timer 15000 is the
                    // delay before the next rescue ship starts.
                    case 5:
                        globals.cutScene.stop();
                        defendBombers.state = Objective.ObjectiveState._CLOSED;
                        foreach(SpaceShip s in outlawRescueEscort){
                            s.aiBehaviour.setDestroyTarget(playerShip, WeaponTypes.Primary);
                            s.prepareShip();
                        }
                        
                        globals.counter.isActive = true;
                        globals.counter.preText = Functions.getString("mission05_remaining_time");
                        globals.counter.postText = " s";
                        globals.counter.value = 600;
                        destroyTransporters = new Objective_Destroy(Functions.getString("mission05_objective3"), true, outlawRescue);
                        objectives.Add(destroyTransporters);
                        destroyTransporters.Success += new Objective.ObjectiveSuccessListener(this.OnRescueDestroyed);
                        destroyTransporters.state = Objective.ObjectiveState._UNRESOLVED;
                        timer = 15000;
                        curStep++;
                        break;
                }
            }

            // Transporter phase, active from the objective's creation until OnRescueDestroyed sets
            // it to _SUCCESS.
            if (destroyTransporters != null && destroyTransporters.state == Objective.ObjectiveState._UNRESOLVED)
            {
                for(int i = 0; i < outlawRescueEscort.Count; i++){
                    if (!outlawRescueEscort[i].isAlive)
                    {
                        addNewShipToRescueEscort(i);
                    }
                }

                //counter rescueShips with premissions
                
                globals.counter.value = 600;
                // The counter is reset to 600 each frame and lowered to the smallest remaining
                // escape time in whole seconds among the active living ships checked; if none
                // qualify it stays at 600.
                for (int i = 0; i < 8; i++)
                {
                    if (outlawRescue[i].isAlive && outlawRescue[i].isActive)
                    {
                        // A ship below Y 0 outside a cutscene is made collidable and rises 1 unit
                        // per frame; the category stays All once it reaches 0.
                        if (outlawRescue[i].Position.Y < 0 && globals.cutScene.state == CutScene.CutSceneState.none)
                        {
                            outlawRescue[i].Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.All;
                            outlawRescue[i].Position += new Vector3(0, 1, 0);
                        }

                        // Integer division drops the fraction, so 59999 ms shows as 59.
                        escapeTimer[i] -= globals.gameTime.ElapsedGameTime.Milliseconds;
                        if (escapeTimer[i] < 0)
                        {
                            escapeTimer[i] = 0;
                        }
                        if (escapeTimer[i] / 1000 < globals.counter.value)
                        {
                            globals.counter.value = escapeTimer[i] / 1000;
                        }

                    }
                    else if (!outlawRescue[i].isAlive)
                    {
                        // 600000 ms is 600 s, equal to the counter's reset value, so a destroyed
                        // ship never lowers the minimum.
                        escapeTimer[i] = 60000 * 10;
                    }

                    //activate next rescueship
                    if (i > 0)
                    {
                        // Activates the first ship from index 1 up that is inactive, either
                        // because timer has run out or because the ship before it was active and
                        // is now dead. The break stops the loop, so at most one ship starts per
                        // frame and later ships skip that frame's escape-time and counter update.
                        if ((timer <= 0 && !outlawRescue[i].isActive) || (outlawRescue[i - 1].isActive && !outlawRescue[i - 1].isAlive && !outlawRescue[i].isActive))
                        {
                            outlawRescue[i].isActive = true;
                            timer = 15000;
                            // The new ship is dropped 200 units so the rising step above brings it
                            // up and makes it collidable.
                            outlawRescue[i].Position += new Vector3(0, -200, 0);
                            outlawRescue[i].aiBehaviour.setMoveToTarget(outlawRescue[i].getDisplacedPosition(new Vector3(0, 0, -200000)));
                            for (int j = 0; j < consortiumBombers.Count; j++)
                            {
                                if (consortiumBombers[j].isAlive)
                                {
                                    curSquadLeader = j;
                                    break;
                                }
                            }
                            consortiumBombers[curSquadLeader].setMessage("mission05_scene04_step04", 6000);
                            break;
                        }
                    }

                }

                // A counter at 0 means a checked active ship's escape time has run out.
                if(globals.counter.value <= 0){
                    this.setMissionFailure(Functions.getString("mission05_failtext02"));
                }

            }

            // Closing cutscene, entered only while the player is alive; the player's ship is made
            // invincible every frame it runs.
            if (destroyTransporters != null && destroyTransporters.state == Objective.ObjectiveState._SUCCESS && playerShip.isAlive){//start scene 5
                globals.players[0].ship.isInvincible = true;
                switch (curStep)
                {
                    case -1:
                        curStep = 3;
                        playerShip.setMessage("", 0);
                        break;
                    case 0:

                        globals.cutScene.start(false, false, true);

                        for(int i = 0; i < outlawRescueEscort.Count; i++){
                            outlawRescueEscort[i].aiBehaviour.setFlee(playerShip);
                        }

                        playerShip.Throttle = 0;
                        playerShip.CurVel = 0;

                        // Each living bomber is removed from the scene before the camera moves.
                        if (consortiumBombers[0].isAlive)
                        {
                            consortiumBombers[0].remove();
                        }
                        if (consortiumBombers[1].isAlive)
                        {
                            consortiumBombers[1].remove();
                        }
                        if (consortiumBombers[2].isAlive)
                        {
                            consortiumBombers[2].remove();
                        }
                        if (consortiumBombers[3].isAlive)
                        {
                            consortiumBombers[3].remove();
                        }

                        setCameraPosition(map.GetMarkerByID("CS_03_CamPos").mTranslation);
                        setCameraTarget(outlawsBaseTransporters[0].Position);
                        setCameraFOV(25);

                        // Generator status goes to 0 one transporter at a time over the 6000 ms
                        // timer: transporter 0 now, then 1 at 5000 or less, 2 at 4000 or less, 3
                        // at 3500 or less; each is set again every frame after its threshold.
                        outlawsBaseTransporters[0].generator.status = 0;


                        timer = 6000;
                        curStep++;
                        break;
                    case 1:
                        moveCameraTarget(outlawsBaseTransporters[0].Position, 10f, 2f);
                        if(timer <= 5000){
                            outlawsBaseTransporters[1].generator.status = 0;
                        }
                        if(timer <= 4000){
                            outlawsBaseTransporters[2].generator.status = 0;
                        }
                        if(timer <= 3500){
                            outlawsBaseTransporters[3].generator.status = 0;
                        }
                        if (timer <= 0)
                        {
                            playerShip.setMessage("mission05_scene05_step01", 7000);
                            playerShip.RemainingMessageTime = 7000;
                            curStep++;
                        }
                        break;
                    case 2:
                        moveCameraTarget(map.GetMarkerByID("OutlawBase").mTranslation, 0.5f, 10f);
                        moveCameraFOV(65, 0.5f);
                        if (playerShip.RemainingMessageTime <= 0)
                        {
                            curStep++;
                        }
                        break;
                    case 3:
                        globals.cutScene.stop();
                        destroyTransporters.state = Objective.ObjectiveState._CLOSED;
                        curStep++;
                        break;
                }
            }

            // Success waits for the cutscene state to return to none after the closing step has
            // run.
            if (destroyTransporters != null && destroyTransporters.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none){
                setMissionSuccess();
            }

            // Only checked from the bomber objective's creation until the transporter objective
            // exists; losing all four bombers in that span fails the mission.
            if(destroyTransporters == null && defendBombers != null && !consortiumBombers[0].isAlive && !consortiumBombers[1].isAlive && !consortiumBombers[2].isAlive && !consortiumBombers[3].isAlive){
                setMissionFailure(Functions.getString("mission05_failtext01"));
            }

            // Base update runs after all mission logic for the frame.
            base.update();
        }

        /// <summary>
        /// Builds a replacement escort scout and writes it over index i. The angle comes from
        /// Next(0, 359), so 0 to 358 degrees, and the offset is (-sin, 0, -cos) times 10000, e.g.
        /// 90 degrees puts it about 10000 units along -X from the player. Escorts pass 0.3 to
        /// getRandomWeapon where the wave spawners pass 0.4.
        /// </summary>
        private void addNewShipToRescueEscort(int i)
        {
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 velVec = Vector3.Zero;
            velVec.X = (float)-Math.Sin(angle) * 10000;
            velVec.Z = (float)-Math.Cos(angle) * 10000;

            SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, globals.players[0].ship.Position + velVec, 2);
            n.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            n.showTargetRect = true;

            n.mountWeapon(0, this.getRandomWeapon(n.weapons[0], 0.3f));
            n.mountWeapon(1, this.getRandomWeapon(n.weapons[1], 0.3f));

            //mount turrets and armor
            n.systems[0].mountSystem(new ShieldGenerator(n, 0.4f));
            n.hullArmor *= 0.4f;
            n.prepareShip();

            outlawRescueEscort[i] = n;
        }

        /// <summary>
        /// Creates the eight rescue ships, all inactive and non-collidable, then the escort group,
        /// which waits until the rescue cutscene gives orders.
        /// </summary>
        private void spawnOutlawRescue(){
            outlawRescue = new List<SpaceShip>();
            for(int i = 0; i < 8; i++){
                // Ship i starts at base transporter map entry i % 4, so two rescue ships share
                // each point, e.g. ships 1 and 5; the copied rotation relies on
                // outlawsBaseTransporters having been filled from the same map list in the same
                // order.
                SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.SmallTransporter, map.GetShipsByID("BaseTransporters")[i % 4].mTranslation, 2);
                
                n.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;

                n.hullArmor *= 20f;
                n.engine.MaxVel = 3f;
                n.rotation = outlawsBaseTransporters[i % 4].rotation;
                n.isActive = false;
                n.prepareShip();
                // The half-armor value is applied after prepareShip.
                n.curArmor.SetValue(n.curArmor.MaxValue / 2);
                outlawRescue.Add(n);

                // Ships 0 to 3 get 60000 ms; ships 4 to 7 get 75000 plus 5000 per step, i.e.
                // 75000, 80000, 85000 and 90000 ms.
                escapeTimer[i] = ((i < 4) ? 60000 : 1000 * 75 + ((i%4)*5000));
            }
            outlawRescueEscort = spawnShips(map.GetShipsByID("RescueEscort"), 2);
            foreach(SpaceShip s in outlawRescueEscort){
                s.aiBehaviour.aiSkill = 0.8f;
                s.aiBehaviour.setWait();
                s.mountWeapon(0, this.getRandomWeapon(s.weapons[0], 0.3f));
                s.mountWeapon(1, this.getRandomWeapon(s.weapons[1], 0.3f));

                //mount turrets and armor
                s.systems[0].mountSystem(new ShieldGenerator(s, 0.4f));
                s.hullArmor *= 0.4f;
                s.prepareShip();
            }
        }

        /// <summary>
        /// Builds a replacement second-wave scout 10000 units from the player at a random angle,
        /// aimed at the bomber list, and writes it over index i.
        /// </summary>
        private void addANewShipT0SecoundDefenseWave(int i)
        {
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 velVec = Vector3.Zero;
            velVec.X = (float)-Math.Sin(angle) * 10000;
            velVec.Z = (float)-Math.Cos(angle) * 10000;

            SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, globals.players[0].ship.Position + velVec, 2);
            n.aiBehaviour.setDestroyTarget(consortiumBombers, WeaponTypes.Primary);
            n.showTargetRect = true;

            n.mountWeapon(0, this.getRandomWeapon(n.weapons[0], 0.4f));
            n.mountWeapon(1, this.getRandomWeapon(n.weapons[1], 0.4f));

            //mount turrets and armor
            n.systems[0].mountSystem(new ShieldGenerator(n, 0.4f));
            n.hullArmor *= 0.4f;
            n.prepareShip();

            outlawsSecondDefense[i] = n;
        }

        /// <summary>
        /// Second-wave ships target the consortiumBombers list, so this must run after
        /// OnFirstDefenseDestroyed has created it.
        /// </summary>
        private void spawnScondDefense(){
            outlawsSecondDefense = spawnShips(map.GetShipsByID("OutlawsSecondDefense"), 2);
            foreach(SpaceShip s in outlawsSecondDefense){
                s.aiBehaviour.aiSkill = 0.8f;
                s.aiBehaviour.setDestroyTarget(consortiumBombers, WeaponTypes.Primary);
                s.mountWeapon(0, this.getRandomWeapon(s.weapons[0], 0.4f));
                s.mountWeapon(1, this.getRandomWeapon(s.weapons[1], 0.4f));

                //mount turrets and armor
                s.systems[0].mountSystem(new ShieldGenerator(s, 0.4f));
                s.hullArmor *= 0.4f;
                s.prepareShip();
            }
        }

        /// <summary>
        /// Builds a replacement third-wave scout 10000 units from the player, aimed at the player's
        /// ship, and writes it over index i.
        /// </summary>
        private void AddNewShipTo3rdDefenseWave(int i)
        {
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 velVec = Vector3.Zero;
            velVec.X = (float)-Math.Sin(angle) * 10000;
            velVec.Z = (float)-Math.Cos(angle) * 10000;

            SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, globals.players[0].ship.Position + velVec, 2);
            n.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            n.showTargetRect = true;

            n.mountWeapon(0, this.getRandomWeapon(n.weapons[0], 0.4f));
            n.mountWeapon(1, this.getRandomWeapon(n.weapons[1], 0.4f));

            //mount turrets and armor
            n.systems[0].mountSystem(new ShieldGenerator(n, 0.4f));
            n.hullArmor *= 0.4f;
            n.prepareShip();

            outlawsThirdDefense[i] = n;
        }

        /// <summary>
        /// Appends a new third-wave scout 15000 units from the player, further out than the
        /// 10000-unit replacements.
        /// </summary>
        private void addAShipTo3rdDefenseWave(){
            float angle = MathHelper.ToRadians(globals.rand.Next(0, 359));
            Vector3 velVec = Vector3.Zero;
            velVec.X = (float)-Math.Sin(angle) * 15000;
            velVec.Z = (float)-Math.Cos(angle) * 15000;

            SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.OutlawScout, globals.players[0].ship.Position + velVec, 2);
            n.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Primary);
            n.showTargetRect = true;

            n.mountWeapon(0, this.getRandomWeapon(n.weapons[0], 0.4f));
            n.mountWeapon(1, this.getRandomWeapon(n.weapons[1], 0.4f));

            //mount turrets and armor
            n.systems[0].mountSystem(new ShieldGenerator(n, 0.4f));
            n.hullArmor *= 0.4f;
            n.prepareShip();

            outlawsThirdDefense.Add(n);
        }

        /// <summary>
        /// Spawns the first wave from map data; the ships get no AI orders until the intro cutscene
        /// ends.
        /// </summary>
        private void createFirstDefenseWave()
        {
            outlawsFirstDefense = spawnShips(map.GetShipsByID("OutlawFirstDefense"), 2);
            foreach(SpaceShip s in outlawsFirstDefense){
                s.aiBehaviour.aiSkill = 0.8f;

                s.mountWeapon(0, this.getRandomWeapon(s.weapons[0], 0.4f));
                s.mountWeapon(1, this.getRandomWeapon(s.weapons[1], 0.4f));

                //mount turrets and armor
                s.systems[0].mountSystem(new ShieldGenerator(s, 0.4f));
                s.hullArmor *= 0.4f;
                s.prepareShip();
            }
        }

        /// <summary>
        /// Creates one big transporter per map entry with a strong shield, 11000 hull armor,
        /// weapons off and its target rectangle hidden.
        /// </summary>
        private void createBaseTransporters()
        {
            List<MapSerializing.Data.Ship> cur = map.GetShipsByID("BaseTransporters");

            foreach (MapSerializing.Data.Ship ship in cur)
            {
                SpaceShip n = globals.shipFactory.CreateSpaceship(ShipType.Outlaw_BigTransporter, ship.mTranslation, 2);

                n.systems[0].mountSystem(new ShieldGenerator(n, 100));
                n.hullArmor = 11000;
                n.explosionTimer = 10000;
                n.weaponsActive = false;
                n.showTargetRect = false;

                n.prepareShip();
                outlawsBaseTransporters.Add(n);
            }
        }

        /// <summary>
        /// Marks the first objective successful, resets curStep to start the bomber cutscene, and
        /// spawns the bombers. Every bomber is sent against the transporter list with both weapon
        /// types; bombers after the first also get setPrimaryTarget with their own index.
        /// missiles_guided is set after prepareShip.
        /// </summary>
        public void OnFirstDefenseDestroyed(object sender, EventArgs args){
            destroyFirstDefense.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            consortiumBombers = spawnShips(map.GetShipsByID("KonsortiumsBombers"), 1);
            int i = 0;
            foreach (SpaceShip s in consortiumBombers)
            {
                s.aiBehaviour.aiSkill = 0.8f;
                s.mountWeapon(0, new MissileLauncherGuided(s.weapons[0], 3, 3f));
                s.mountWeapon(6, new FastGun(s.weapons[6], 1, 1.0f, new AP()));
                s.aiBehaviour.setDestroyTarget(outlawsBaseTransporters, WeaponTypes.Both);
                if (i > 0)
                {
                    s.aiBehaviour.setPrimaryTarget(i);
                }
                s.pilotName = Functions.getString("mission05_bomber_name");
                s.hullArmor = 2000;
                s.setTargetArrow(true, Color.LimeGreen, true);
                s.prepareShip();
                s.missiles_guided = 5000;
                i++;
            }
        }

        /// <summary>
        /// Marks the bomber objective successful and resets curStep; timer 15000 delays the rescue
        /// cutscene. Every transporter's armor is set to half its MaxValue, and the bomber counter
        /// is hidden.
        /// </summary>
        public void OnBombersDefended(object sender, EventArgs args)
        {
            defendBombers.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            timer = 15000;
            playerShip.setMessage("mission05_scene03_step01", 6000);

            foreach (SpaceShip s in consortiumBombers)
            {
                s.setTargetArrow(false, Color.LimeGreen, false);
            }

            foreach (SpaceShip s in outlawsBaseTransporters)
            {
                s.curArmor.SetValue(s.curArmor.MaxValue / 2);
            }

            globals.counter.isActive = false;
        }

        /// <summary>
        /// Marks the transporter objective successful, resets curStep to start the closing cutscene
        /// and hides the escape counter.
        /// </summary>
        public void OnRescueDestroyed(object sender, EventArgs args)
        {
            destroyTransporters.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            globals.counter.isActive = false;
        }
    }
}
