/*
 * Scripts a multi-phase escort mission: the player's outfitted ship, friendly military ships and
 * consortium enemies are spawned in load, and update then drives a chain of objectives. Each phase
 * opens with a cutscene stepped through the shared curStep counter. Each objective success
 * callback sets that objective's state and resets curStep to 0, which hands control to the switch
 * block in update whose guard matches the new state. Hunters, and later bombers, are respawned
 * around the player while some objectives are unresolved, and a HUD counter tracks the bombers
 * still alive. The mission fails if the battleship dies, if the scout dies in the first fight or
 * if the first three military bombers all die, and it succeeds once the final cutscene ends.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SolarStruggle.col;
using SolarStruggle.weapons;
using SolarStruggle.ai;
using SolarStruggle.enums;
using SolarStruggle.objectives;
using SolarStruggle.items;

namespace SpaceGame.Scenarios
{
    /// <summary>
    /// Mission number 8. State moves forward through destroyHunters, destroyBombers,
    /// destroyBombersWave2, destroyBackDestroyer and gotoEscapingPoint. Every objective after the
    /// first stays null until the step or callback that creates it, which is why update tests each
    /// of them for null before reading its state.
    /// </summary>
    class Mission08 : Mission
    {
        /// <summary>
        /// Offset added to the scout's escape marker whenever its move order is re-issued during
        /// the opening cutscene; its sign is flipped on every re-issue.
        /// </summary>
        Vector3 scoutEvasionDisplacement = new Vector3( 0, 0, 0 );

        Objective_GoTo gotoEscapingPointMilitaryScout;
        /// <summary>
        /// First objective, created in load over the hunter list. Its state gates the opening
        /// cutscene while _ADDED, the fight while _UNRESOLVED and the second cutscene while
        /// _SUCCESS.
        /// </summary>
        Objective_Destroy destroyHunters;
        /// <summary>
        /// Objectives for the two bomber waves. Each one watches whatever list consortiumBombers
        /// holds when it is created, and wave 2 is created in OnHuntingBombersDestroyed after that
        /// list has been replaced by a fresh spawn.
        /// </summary>
        Objective_Destroy destroyBombers;
        Objective_Destroy destroyBombersWave2;
        /// <summary>
        /// Damage objective on the destroyer with a parameter of 0.8. It stays _ADDED during a
        /// countdown of 10000 before the attack starts, then becomes _UNRESOLVED.
        /// </summary>
        Objective_Damage destroyBackDestroyer;
        /// <summary>
        /// Final objective that carries only a marker position. Update marks it successful once the
        /// battleship comes within 1500 units of the EscapingPoint marker.
        /// </summary>
        Objective_None gotoEscapingPoint;

        /// <summary>
        /// Hunter list. Dead entries are replaced in place by spawnNextConsortiumHunter, so the
        /// list object and its count stay as they were after load.
        /// </summary>
        List<SpaceShip> consortiumHunters;
        /// <summary>
        /// Bomber list. Each spawnConsortiumBomber call replaces the whole list, and
        /// spawnNextConsortiumBomber patches single indices. The HUD counter reads indices 0 to 2,
        /// so the map group must yield at least three ships.
        /// </summary>
        List<SpaceShip> consortiumBombers;

        /// <summary>
        /// Spawned only in the restart step of scene 4, first with isActive false; it is switched
        /// on when the countdown has run out.
        /// </summary>
        SpaceShip konsortiumDestroyer;
        List<SpaceShip> destroyerEscort;

        SpaceShip escapingMilitaryScout;
        List<SpaceShip> militarySupport;
        List<SpaceShip> militaryBombers;
        SpaceShip militaryBattleship;

        /// <summary>
        /// List of friendly ships rebuilt in several places. Respawned hunters and the destroyer
        /// escort receive it as their target list, so it must be assigned before either of them
        /// spawns.
        /// </summary>
        List<SpaceShip> combinedMilitary;

        /// <summary>
        /// Milliseconds left until the scout's move order is re-issued; it is counted down only
        /// while destroyHunters is _ADDED.
        /// </summary>
        float scoutEvasionCooldown;
        /// <summary>
        /// Built in load, then re-read from the first player in begin.
        /// </summary>
        SpaceShip playerShip;

        /// <summary>
        /// Passes mission number 8 to the base class. The map icon position is scaled by the global
        /// resize factor and rounded, so a factor of 1.5 puts it at (900, 600).
        /// </summary>
        public Mission08()
            : base( 8 )
        {
            description = Functions.getString( "mission08_briefing" );
            mapPosition = new Vector2( (int) Math.Round( 600f * globals.resizeFactor ), (int) Math.Round( 400f * globals.resizeFactor ) );
            mapFile = "Content\\Maps\\mission08";
        }

        /// <summary>
        /// Sets the mission up from scratch. Ship references are cleared, then the player ship is
        /// created and outfitted at the SpawnPoint marker. The friendly and hunter groups are
        /// spawned and the first objective is registered, and only after that are the collision
        /// grid and the hidden bomber counter set up.
        /// </summary>
        public override void load()
        {
            base.load();

            // Clears ship references so the spawn helpers below start from nothing. The bomber
            // list stays null until OnHuntersDestroyed spawns it.
            consortiumHunters = null;
            consortiumBombers = null;
            konsortiumDestroyer = null;
            destroyerEscort = null;
            escapingMilitaryScout = null;
            militarySupport = null;
            militaryBombers = null;
            militaryBattleship = null;

            // The last argument 1 is the same value the military ships are spawned with, while
            // consortium ships use 2.
            playerShip = globals.shipFactory.CreateSpaceship( ShipType.OutlawInterceptor, map.GetMarkerByID( "SpawnPoint" ).mTranslation, 1 );
            assignShip( playerShip );
            // Each mountWeapon call builds the new weapon from the slot object already at
            // weapons[i], so this ship type must provide weapon slots 0 to 4 and system slots 0 to
            // 5.
            playerShip.mountWeapon( 0, new Laser( playerShip.weapons[ 0 ], 2, 1f ) );
            playerShip.mountWeapon( 1, new Laser( playerShip.weapons[ 1 ], 2, 1f ) );
            playerShip.mountWeapon( 2, new PlasmaGun( playerShip.weapons[ 2 ], 2, 1f, new AP() ) );
            playerShip.mountWeapon( 3, new MissileLauncherGuided( playerShip.weapons[ 3 ], 2, 1f ) );
            playerShip.mountWeapon( 4, new FastGun( playerShip.weapons[ 4 ], 2, 1f, new AP() ) );
            playerShip.systems[ 0 ].mountSystem( new Afterburner( playerShip ) );
            playerShip.systems[ 1 ].mountSystem( new SupportGenerator( playerShip, 1 ) );
            playerShip.systems[ 2 ].mountSystem( new ShieldGenerator( playerShip, 1f ) );
            playerShip.systems[ 3 ].mountSystem( new ShieldGenerator( playerShip, 1f ) );
            playerShip.systems[ 4 ].mountSystem( new ArmorPlates( playerShip, 1f ) );
            playerShip.systems[ 5 ].mountSystem( new MissileBay( playerShip, 1 ) );
            // prepareShip runs after every weapon and system is mounted, and every ship in this
            // mission keeps that mount-then-prepare order.
            playerShip.prepareShip();

            // Adds the interceptor to the first player's list of available ships.
            globals.players[ 0 ].availableSpaceShips.Add( ShipType.OutlawInterceptor );

            // The scout is spawned before the hunters because begin points them at it, and the
            // hunter list must exist before the objective below is built over it.
            spawnMilitaryBattleship();
            spawnMilitarySupport();
            spawnEscapingScout();
            spawnConsortiumHunters();

            destroyHunters = new Objective_Destroy( Functions.getString( "mission08_objective1" ), true, consortiumHunters );
            destroyHunters.Success += new Objective.ObjectiveSuccessListener( OnHuntersDestroyed );
            objectives.Add( destroyHunters );

            // The collision grid covers a level size of 1000000.
            levelSize = 1000000;
            globals.collisionManager.CreateGrid( levelSize );

            // The counter is configured here but kept hidden until step 3 of act 2 turns it on;
            // postText fixes the displayed maximum at 3.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10;
            globals.counter.preText = Functions.getString( "mission08_remaining_bombers" );
            globals.counter.postText = " / 3";
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2( globals.TitleSafe.Left, globals.TitleSafe.Top );
        }

        /// <summary>
        /// Sends the scout toward its escape marker and makes every hunter chase it with primary
        /// weapons. Hunters get collision category None, so nothing can hit them during the opening
        /// cutscene; step 6 of update sets it back to All. base.begin runs only after these
        /// scripted orders are set.
        /// </summary>
        public override void begin()
        {
            playerShip = globals.players[ 0 ].ship;

            escapingMilitaryScout.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation );
            foreach ( SpaceShip ship in consortiumHunters )
            {
                ship.Collidable.CollisionCategory = eCollisionCategory.None;
                ship.aiBehaviour.setDestroyTarget( escapingMilitaryScout, WeaponTypes.Primary );
            }

            base.begin();
        }

        /// <summary>
        /// Runs once per frame. Independent if blocks, each guarded by an objective state, run in
        /// source order, so a state change made by an earlier block is seen by later blocks in the
        /// same frame. curStep is shared by every cutscene and only means something inside the
        /// block whose guard currently holds.
        /// </summary>
        public override void update()
        {
            if ( destroyHunters.state == Objective.ObjectiveState._ADDED )
            {
                // The cooldown drops by the elapsed milliseconds and may go below zero, which the
                // dialogue steps treat as expired.
                if ( scoutEvasionCooldown > 0 )
                    scoutEvasionCooldown -= (float) globals.gameTime.ElapsedGameTime.TotalMilliseconds;

                switch ( curStep )
                {
                    // skip cutscene
                    case -1:
                        // Skipping jumps straight to step 6, which ends the cutscene and starts
                        // the fight, and it clears any scout message still on screen.
                        curStep = 6;
                        escapingMilitaryScout.setMessage( "", 0 );
                        break;

                    // press button first time
                    case 0:
                        globals.cutScene.start( false, false, true );

                        // Puts the player back at SpawnPoint with zero rotation, and the player's
                        // AI flies it toward the scout while the camera watches the scout.
                        playerShip.setPosition( map.GetMarkerByID( "SpawnPoint" ).mTranslation, new Vector3( 0, MathHelper.ToRadians( 0 ), 0 ) );

                        setCameraPosition( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ) );
                        setCameraTarget( escapingMilitaryScout.Position );
                        playerShip.aiBehaviour.setMoveToTarget( escapingMilitaryScout.Position );

                        // The 2000 timer delays the first message; step 1 keeps easing the camera
                        // until the timer is no longer positive.
                        timer = 2000;
                        curStep++;
                        break;

                    case 1:
                        // Camera position and target are eased toward the scout every frame. Every
                        // scout shot uses the same offset of (150, 125, -350).
                        moveCameraTarget( escapingMilitaryScout.Position, 5, 5 );
                        moveCamera( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ), 5, 5 );

                        if ( timer > 0 )
                            break;

                        escapingMilitaryScout.setMessage( "mission08_scene01_step01", 4000 );
                        curStep++;
                        break;

                    case 2:
                        moveCameraTarget( escapingMilitaryScout.Position, 5, 5 );
                        moveCamera( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ), 5, 5 );

                        // When the cooldown has expired, the offset's sign flips and the scout is
                        // sent to its escape marker plus that offset. A new cooldown of 500 to
                        // 1499 ms is then drawn, since Next(1000) yields 0 to 999. Steps 3, 4 and
                        // 5 repeat this block.
                        if ( scoutEvasionCooldown <= 0 )
                        {
                            scoutEvasionDisplacement = -scoutEvasionDisplacement;
                            escapingMilitaryScout.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation + scoutEvasionDisplacement );
                            scoutEvasionCooldown = globals.rand.Next( 1000 ) + 500;
                        }

                        // Each dialogue step waits on the speaker's RemainingMessageTime, so a
                        // 4000 message holds the step for that long before the next line is
                        // queued.
                        if ( escapingMilitaryScout.RemainingMessageTime > 0 )
                            break;

                        // The camera cuts to the player with offset (100, 100, -250), and step 3
                        // eases it at a rate of 10 instead of 5.
                        setCameraTarget( playerShip.Position );
                        setCameraPosition( playerShip.getDisplacedPosition( new Vector3( 100, 100, -250 ) ) );

                        playerShip.setMessage( "mission08_scene01_step02", 4000 );
                        curStep++;
                        break;

                    case 3:
                        moveCameraTarget( playerShip.Position, 10, 10 );
                        moveCamera( playerShip.getDisplacedPosition( new Vector3( 100, 100, -250 ) ), 10, 10 );

                        if ( scoutEvasionCooldown <= 0 )
                        {
                            scoutEvasionDisplacement = -scoutEvasionDisplacement;
                            escapingMilitaryScout.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation + scoutEvasionDisplacement );
                            scoutEvasionCooldown = globals.rand.Next( 1000 ) + 500;
                        }

                        if ( playerShip.RemainingMessageTime > 0 )
                            break;

                        setCameraPosition( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ) );
                        setCameraTarget( escapingMilitaryScout.Position );

                        escapingMilitaryScout.setMessage( "mission08_scene01_step03", 4000 );
                        curStep++;
                        break;

                    case 4:
                        moveCameraTarget( escapingMilitaryScout.Position, 5, 5 );
                        moveCamera( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ), 5, 5 );

                        if ( scoutEvasionCooldown <= 0 )
                        {
                            scoutEvasionDisplacement = -scoutEvasionDisplacement;
                            escapingMilitaryScout.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation + scoutEvasionDisplacement );
                            scoutEvasionCooldown = globals.rand.Next( 1000 ) + 500;
                        }

                        if ( escapingMilitaryScout.RemainingMessageTime > 0 )
                            break;

                        escapingMilitaryScout.setMessage( "mission08_scene01_step04", 4000 );
                        curStep++;
                        break;

                    case 5:
                        moveCameraTarget( escapingMilitaryScout.Position, 5, 5 );
                        moveCamera( escapingMilitaryScout.getDisplacedPosition( new Vector3( 150, 125, -350 ) ), 5, 5 );

                        if ( scoutEvasionCooldown <= 0 )
                        {
                            scoutEvasionDisplacement = -scoutEvasionDisplacement;
                            escapingMilitaryScout.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation + scoutEvasionDisplacement );
                            scoutEvasionCooldown = globals.rand.Next( 1000 ) + 500;
                        }

                        if ( escapingMilitaryScout.RemainingMessageTime > 0 )
                            break;

                        // Advancing without queuing a message lets step 6 run on the next frame.
                        curStep++;
                        break;

                    // restart
                    case 6:
                        // Ends the cutscene and turns it into the fight.
                        globals.cutScene.stop();

                        // adjust player position
                        playerShip.aiBehaviour = new AIBehaviour( playerShip, 0 );
                        // Places the player at the scout's position displaced by (0, 0, -7000) and
                        // keeps the player's own rotation. The new AIBehaviour created just above
                        // drops the move order given in step 0.
                        playerShip.setPosition( escapingMilitaryScout.getDisplacedPosition( new Vector3( 0, 0, -7000 ) ), playerShip.rotation );

                        // let friends fight back
                        List<SpaceShip> friends = new List<SpaceShip>();
                        // Scout and support ships target the hunters. The player ship is appended
                        // only afterwards, so it is never handed a target list of its own.
                        friends.Add( escapingMilitaryScout );
                        friends.AddRange( militarySupport );

                        foreach ( SpaceShip friend in friends )
                            friend.aiBehaviour.setDestroyTarget( consortiumHunters, WeaponTypes.Primary );

                        friends.Add( globals.players[ 0 ].ship );

                        // let hunter firing at player and friends
                        foreach ( SpaceShip hunter in consortiumHunters )
                        {
                            // Hunters become collidable again, get skill 0.8 in place of the 0.2
                            // they spawn with, and target the whole friendly list including the
                            // player.
                            hunter.Collidable.CollisionCategory = eCollisionCategory.All;
                            hunter.aiBehaviour.aiSkill = 0.8f;
                            hunter.aiBehaviour.setDestroyTarget( friends, WeaponTypes.Primary );
                        }

                        // update objective state
                        destroyHunters.state = Objective.ObjectiveState._UNRESOLVED;

                        // The _UNRESOLVED state set just above stops this block and enables the
                        // damage reaction below. curStep becomes 7, which no case handles.
                        curStep++;
                        break;
                }
            }

            // react when hunter being damaged by the player
            if ( destroyHunters.state == Objective.ObjectiveState._UNRESOLVED )
            {
                // Every frame of the fight, any hunter whose last damage came from the player
                // switches its target to the player, overriding the friend list it got in step 6.
                foreach ( SpaceShip ship in consortiumHunters )
                {
                    if ( ship.lastDamageFrom != null && ship.lastDamageFrom.Equals( globals.players[ 0 ].ship ) )
                        ship.aiBehaviour.setDestroyTarget( globals.players[ 0 ].ship, WeaponTypes.Primary );
                }
            }

            // =====
            // act 2
            // =====
            if ( destroyHunters.state == Objective.ObjectiveState._SUCCESS )
            {
                // Act 2 cutscene, entered when OnHuntersDestroyed sets _SUCCESS and resets curStep
                // to 0. Step 3 closes the objective, so this block stops running after it.
                switch ( curStep )
                {
                    // skip cutscene
                    case -1:
                        // Skipping goes to step 3 and clears the messages of all three speakers.
                        curStep = 3;
                        militaryBattleship.setMessage( "", 0 );
                        escapingMilitaryScout.setMessage( "", 0 );
                        playerShip.setMessage( "", 0 );

                        break;

                    case 0:
                        globals.cutScene.start( false, false, true );

                        // Throttle and current velocity are zeroed so the player stays put during
                        // the cutscene; step 3 sets the throttle back to 1.
                        globals.players[ 0 ].ship.Throttle = 0;
                        globals.players[ 0 ].ship.CurVel = 0;

                        // The camera sits near the third bomber at offset (150, 150, 550) and
                        // looks at the battleship, so the list spawned in OnHuntersDestroyed must
                        // have an index 2.
                        setCameraPosition( consortiumBombers[ 2 ].getDisplacedPosition( new Vector3( 150, 150, 550 ) ) );
                        setCameraTarget( militaryBattleship.Position );

                        timer = 2000;
                        curStep++;
                        break;

                    case 1:
                        moveCameraTarget( militaryBattleship.Position, 6, 50 );
                        moveCamera( consortiumBombers[ 2 ].getDisplacedPosition( new Vector3( 150, 150, 550 ) ), 6, 50 );

                        if ( timer > 0 )
                            break;

                        // This 10000 message holds step 2 until its RemainingMessageTime runs out.
                        militaryBattleship.setMessage( "mission08_scene02_step01", 10000 );
                        curStep++;
                        break;

                    case 2:
                        moveCameraTarget( militaryBattleship.Position, 6, 50 );
                        moveCamera( consortiumBombers[ 2 ].getDisplacedPosition( new Vector3( 150, 150, 550 ) ), 6, 50 );

                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        curStep++;
                        break;

                    case 3:
                        globals.cutScene.stop();

                        destroyHunters.state = Objective.ObjectiveState._CLOSED;
                        // The player is moved to the first bomber's position displaced by (0, 0,
                        // 5000) and given that bomber's rotation.
                        playerShip.setPosition( consortiumBombers[ 0 ].getDisplacedPosition( new Vector3( 0, 0, 5000 ) ), consortiumBombers[ 0 ].rotation );
                        globals.players[ 0 ].ship.Throttle = 1;

                        // AI
                        combinedMilitary = new List<SpaceShip>();
                        // Scout and support ships target hunters and bombers together. The player
                        // is appended after those orders are given, and every hunter is pointed at
                        // the player alone.
                        combinedMilitary.Add( escapingMilitaryScout );
                        combinedMilitary.AddRange( militarySupport );

                        List<SpaceShip> enemies = new List<SpaceShip>();
                        enemies.AddRange( consortiumHunters );
                        enemies.AddRange( consortiumBombers );

                        foreach ( SpaceShip ship in combinedMilitary )
                            ship.aiBehaviour.setDestroyTarget( enemies, WeaponTypes.Primary );

                        combinedMilitary.Add( playerShip );

                        foreach ( SpaceShip hunter in consortiumHunters )
                            hunter.aiBehaviour.setDestroyTarget( playerShip, WeaponTypes.Primary );

                        // new objective
                        destroyBombers = new Objective_Destroy( Functions.getString( "mission08_objective2" ), true, consortiumBombers );
                        // Success of the first wave calls OnHuntingBombersDestroyed, which spawns
                        // the second wave.
                        destroyBombers.Success += new Objective.ObjectiveSuccessListener( OnHuntingBombersDestroyed );
                        objectives.Add( destroyBombers );

                        // Setting _UNRESOLVED here starts the bomber counter and the hunter
                        // respawn blocks below in this same frame.
                        destroyBombers.state = Objective.ObjectiveState._UNRESOLVED;

                        globals.counter.isActive = true;
                        curStep++;
                        break;
                }
            }

            // During either bomber wave the counter restarts from zero each frame and adds one for
            // each living bomber at indices 0 to 2. If only the third bomber is alive, it shows 1
            // followed by " / 3".
            if ( ( destroyBombers != null && destroyBombers.state == Objective.ObjectiveState._UNRESOLVED ) || ( destroyBombersWave2 != null && destroyBombersWave2.state == Objective.ObjectiveState._UNRESOLVED ) )
            {
                globals.counter.value = 0;
                if ( consortiumBombers[ 0 ].isAlive ) globals.counter.value++;
                if ( consortiumBombers[ 1 ].isAlive ) globals.counter.value++;
                if ( consortiumBombers[ 2 ].isAlive ) globals.counter.value++;
            }

            // =====
            // game mutate for second wave of bombers
            // =====
            if ( destroyBombersWave2 != null && destroyBombersWave2.state == Objective.ObjectiveState._SUCCESS )
            {
                // Scene 4, entered when OnHuntingBombersWave2Destroyed sets _SUCCESS. It plays
                // three battleship messages lasting 6000, 7000 and 8000 before step 5 starts the
                // destroyer phase.
                switch ( curStep )
                {
                    // skip cutscene
                    case -1:
                        // Skipping lands on step 5, the restart step.
                        curStep = 5;
                        militaryBattleship.setMessage( "", 0 );
                        escapingMilitaryScout.setMessage( "", 0 );
                        playerShip.setMessage( "", 0 );
                        break;

                    // scene init
                    case 0:
                        globals.cutScene.start( false, false, true );

                        globals.players[ 0 ].ship.Throttle = 0;
                        globals.players[ 0 ].ship.CurVel = 0;

                        setCameraPosition( militaryBattleship.getDisplacedPosition( new Vector3( 400, 300, -950 ) ) );
                        setCameraTarget( militaryBattleship.Position );

                        timer = 2000;
                        curStep++;
                        break;

                    // talk 1
                    case 1:
                        // Unlike the earlier scenes, the camera is not eased here, so it stays
                        // where step 0 put it.
                        if ( timer > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene04_step01", 6000 );
                        curStep++;
                        break;

                    // talk 2
                    case 2:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene04_step02", 7000 );
                        curStep++;
                        break;

                    // talk 3
                    case 3:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene04_step03", 8000 );
                        curStep++;
                        break;

                        // end lecture
                    case 4:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        curStep++;
                        break;

                    // restart
                    case 5:
                        // Closes wave 2 and spawns the destroyer.
                        globals.cutScene.stop();

                        destroyBombersWave2.state = Objective.ObjectiveState._CLOSED;
                        spawnConsortiumDestroyer();
                        // show konsortium destroyer short before it starts shooting
                        konsortiumDestroyer.isActive = false;

                        // Only living hunters are told to flee. During the countdown no objective
                        // is _UNRESOLVED, so no respawn block runs and the flee orders hold until
                        // the destroyer phase begins.
                        foreach ( SpaceShip hunter in consortiumHunters )
                        {
                            if ( hunter.isAlive )
                                hunter.aiBehaviour.setFlee( playerShip );
                        }

                        // new objective
                        destroyBackDestroyer = new Objective_Damage( Functions.getString( "mission08_objective3" ), true, konsortiumDestroyer, 0.8f );
                        destroyBackDestroyer.Success += new Objective.ObjectiveSuccessListener( OnDestroyerBackDestroyed );
                        objectives.Add( destroyBackDestroyer );
                        // Set to _ADDED, not _UNRESOLVED: the block below waits for the 10000
                        // timer set here to run out before it activates the destroyer.
                        destroyBackDestroyer.state = Objective.ObjectiveState._ADDED;
                        timer = 10000;
                        curStep++;
                        break;
                }
            }

            if ( destroyBackDestroyer != null && destroyBackDestroyer.state == Objective.ObjectiveState._ADDED && timer <= 0 )
            {
                // Runs once. When the countdown has run out, the destroyer is activated, the
                // military bombers and the escort spawn, targets are assigned and the objective
                // becomes _UNRESOLVED, which ends this guard.
                konsortiumDestroyer.isActive = true;

                // The military bombers must spawn before combinedMilitary is built from them, and
                // combinedMilitary must be built before spawnDestoyerEscort hands it to each
                // escort ship.
                spawnMilitaryBombers();

                globals.counter.isActive = true;

                // AI
                combinedMilitary = new List<SpaceShip>();
                combinedMilitary.AddRange( militaryBombers );
                combinedMilitary.Add( playerShip );
                combinedMilitary.AddRange( militarySupport );

                foreach ( SpaceShip hunter in consortiumHunters )
                {
                    if ( hunter.isAlive )
                        hunter.aiBehaviour.setDestroyTarget( combinedMilitary, WeaponTypes.Primary );
                }

                spawnDestoyerEscort();
                // Bombers attack the destroyer with both weapon types, while the scout and support
                // ships are sent against the escort.
                foreach ( SpaceShip bomber in militaryBombers )
                    bomber.aiBehaviour.setDestroyTarget( konsortiumDestroyer, WeaponTypes.Both );

                escapingMilitaryScout.aiBehaviour.setDestroyTarget( destroyerEscort, WeaponTypes.Primary );
                foreach ( SpaceShip support in militarySupport )
                    support.aiBehaviour.setDestroyTarget( destroyerEscort, WeaponTypes.Primary );

                militaryBattleship.setMessage( "mission08_scene07_step01", 4000 );

                destroyBackDestroyer.state = Objective.ObjectiveState._UNRESOLVED;
            }

            if ( destroyBackDestroyer != null && destroyBackDestroyer.state == Objective.ObjectiveState._UNRESOLVED )
            {
                // Counts the living military bombers at indices 0 to 2 and reuses the counter for
                // them. When the count reaches zero, the mission fails with the third fail text.
                globals.counter.value = 0;
                if ( militaryBombers[ 0 ].isAlive ) globals.counter.value++;
                if ( militaryBombers[ 1 ].isAlive ) globals.counter.value++;
                if ( militaryBombers[ 2 ].isAlive ) globals.counter.value++;

                if ( globals.counter.value == 0 )
                    setMissionFailure( Functions.getString( "mission08_failtext03" ) );
            }

            // =====
            // game mutate for konsortium destroyer back door
            // =====
            if ( destroyBackDestroyer != null && destroyBackDestroyer.state == Objective.ObjectiveState._SUCCESS )
            {
                // Scene 5, entered when OnDestroyerBackDestroyed sets _SUCCESS. It hides the
                // counter and plays two battleship messages.
                switch ( curStep )
                {
                    // skip cutscene
                    case -1:
                        // Skipping lands on step 4.
                        curStep = 4;
                        militaryBattleship.setMessage( "", 0 );
                        escapingMilitaryScout.setMessage( "", 0 );
                        playerShip.setMessage( "", 0 );
                        break;

                    // scene init
                    case 0:
                        globals.cutScene.start( false, false, true );

                        globals.players[ 0 ].ship.Throttle = 0;
                        globals.players[ 0 ].ship.CurVel = 0;

                        globals.counter.isActive = false;

                        setCameraPosition( militaryBattleship.getDisplacedPosition( new Vector3( 400, 300, -950 ) ) );
                        setCameraTarget( militaryBattleship.Position );

                        timer = 2000;
                        curStep++;
                        break;

                    // talk 1
                    case 1:
                        if ( timer > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene05_step01", 6000 );
                        curStep++;
                        break;

                    // talk 2
                    case 2:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene05_step02", 7000 );
                        curStep++;
                        break;

                        // end lecture
                    case 3:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        curStep++;
                        break;

                    // restart
                    case 4:
                        // Closes the destroyer objective, parks the destroyer with setWait and
                        // starts the escape. The battleship heads for the EscapingPoint marker,
                        // the friendly ships turn on hunters or bombers, and the military bombers
                        // lose their target arrows.
                        globals.cutScene.stop();

                        destroyBackDestroyer.state = Objective.ObjectiveState._CLOSED;
                        konsortiumDestroyer.aiBehaviour.setWait();

                        militaryBattleship.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPoint" ).mTranslation );
                        escapingMilitaryScout.aiBehaviour.setDestroyTarget( consortiumHunters, WeaponTypes.Primary );
                        foreach ( SpaceShip bomber in militaryBombers )
                        {
                            bomber.aiBehaviour.setDestroyTarget( consortiumBombers, WeaponTypes.Primary );
                            bomber.setTargetArrow( false, Color.LimeGreen, false );
                        }
                        foreach ( SpaceShip support in militarySupport )
                            support.aiBehaviour.setDestroyTarget( consortiumHunters, WeaponTypes.Primary );

                        // Every consortium bomber is pointed at the battleship with both weapon
                        // types.
                        for ( int i = 0; i < consortiumBombers.Count; i++ )
                            consortiumBombers[ i ].aiBehaviour.setDestroyTarget( militaryBattleship, WeaponTypes.Both );

                        // goto escaping point again
                        gotoEscapingPoint = new Objective_None( Functions.getString( "mission08_objective4" ), true, map.GetMarkerByID( "EscapingPoint" ).mTranslation );
                        // The new objective carries the EscapingPoint position and is set
                        // _UNRESOLVED at once, which starts both respawn blocks below.
                        objectives.Add( gotoEscapingPoint );
                        gotoEscapingPoint.state = Objective.ObjectiveState._UNRESOLVED;
                        curStep++;
                        break;
                }
            }

            // respawn deceased hunters
            if ( ( destroyBombers != null && destroyBombers.state == Objective.ObjectiveState._UNRESOLVED )
                || ( destroyBombersWave2 != null && destroyBombersWave2.state == Objective.ObjectiveState._UNRESOLVED )
                || ( destroyBackDestroyer != null && destroyBackDestroyer.state == Objective.ObjectiveState._UNRESOLVED )
                || ( gotoEscapingPoint != null && gotoEscapingPoint.state == Objective.ObjectiveState._UNRESOLVED ) )
            {
                // While any of the four objectives is _UNRESOLVED, each dead hunter is replaced at
                // its index by a fresh one. The replacement gets the combinedMilitary list as it
                // stood before this frame's rebuild below.
                for ( int i = 0; i < consortiumHunters.Count; i++ )
                {
                    if ( !consortiumHunters[ i ].isAlive )
                        spawnNextConsortiumHunter( i );
                }

                // update AI
                combinedMilitary = new List<SpaceShip>();
                // combinedMilitary is rebuilt each frame as the scout plus the support ships, and
                // they are aimed at all hunters and bombers. Because these orders are re-issued
                // every frame this block runs, they take over from targets that the phase steps
                // set only once.
                combinedMilitary.Add( escapingMilitaryScout );
                combinedMilitary.AddRange( militarySupport );

                List<SpaceShip> enemies = new List<SpaceShip>();
                enemies.AddRange( consortiumHunters );
                enemies.AddRange( consortiumBombers );

                foreach ( SpaceShip ship in combinedMilitary )
                    ship.aiBehaviour.setDestroyTarget( enemies, WeaponTypes.Primary );

                // hunter fight to different sitze
                for ( int i = 0; i < consortiumHunters.Count; i++ )
                {
                    // Hunters are split by index. Even ones go after the military bombers while
                    // the destroyer objective is unresolved and those bombers exist, and otherwise
                    // after the support ships; odd ones go after the player. With four hunters, 0
                    // and 2 take bombers or support, and 1 and 3 take the player.
                    if ( i % 2 == 0 && destroyBackDestroyer != null && destroyBackDestroyer.state == Objective.ObjectiveState._UNRESOLVED && militaryBombers != null )
                        consortiumHunters[ i ].aiBehaviour.setDestroyTarget( militaryBombers, WeaponTypes.Primary );
                    else if ( i % 2 == 0 )
                        consortiumHunters[ i ].aiBehaviour.setDestroyTarget( militarySupport, WeaponTypes.Primary );
                    else if ( i % 2 != 0 )
                        consortiumHunters[ i ].aiBehaviour.setDestroyTarget( playerShip, WeaponTypes.Primary );
                }

                // Consortium bombers are pointed at the battleship again every frame.
                foreach ( SpaceShip bomber in consortiumBombers )
                    bomber.aiBehaviour.setDestroyTarget( militaryBattleship, WeaponTypes.Both );
            }

            // =====
            // respawn deceased bombers after gotoEscapingPoint
            // =====
            if ( gotoEscapingPoint != null && gotoEscapingPoint.state == Objective.ObjectiveState._UNRESOLVED )
            {
                // In the escape phase, each dead bomber is replaced at its own index.
                for ( int i = 0; i < consortiumBombers.Count; i++ )
                {
                    if ( !consortiumBombers[ i ].isAlive )
                        spawnNextConsortiumBomber( i );
                }
            }

            // Losing the battleship fails the mission in every phase.
            if ( !militaryBattleship.isAlive )
                setMissionFailure( Functions.getString( "mission08_failtext01" ) );

            // =====
            // complete escape point objective
            // =====
            if ( gotoEscapingPoint != null && gotoEscapingPoint.state == Objective.ObjectiveState._UNRESOLVED )
            {
                // The escape succeeds when the battleship is within 1500 units of the
                // EscapingPoint marker. curStep is reset to 0 here for scene 6, because no
                // callback is attached to this objective.
                if ( Vector3.Distance( militaryBattleship.Position, map.GetMarkerByID( "EscapingPoint" ).mTranslation ) <= 1500 )
                {
                    gotoEscapingPoint.state = Objective.ObjectiveState._SUCCESS;
                    curStep = 0;
                }
            }

            // Scene 6 runs only while the player ship is alive, and the player is made invincible
            // on every frame it runs.
            if ( gotoEscapingPoint != null && gotoEscapingPoint.state == Objective.ObjectiveState._SUCCESS && playerShip.isAlive )
            {
                globals.players[ 0 ].ship.isInvincible = true;

                switch ( curStep )
                {
                    // skip cutscene
                    case -1:
                        // Skipping lands on step 3, which ends the cutscene.
                        curStep = 3;
                        militaryBattleship.setMessage( "", 0 );
                        break;

                    // scene init
                    case 0:
                        globals.cutScene.start( false, false, true );

                        globals.players[ 0 ].ship.Throttle = 0;
                        globals.players[ 0 ].ship.CurVel = 0;

                        setCameraPosition( militaryBattleship.getDisplacedPosition( new Vector3( 400, 300, -950 ) ) );
                        setCameraTarget( militaryBattleship.Position );

                        timer = 2000;
                        curStep++;
                        break;

                    // talk
                    case 1:
                        if ( timer > 0 )
                            break;

                        militaryBattleship.setMessage( "mission08_scene06_step01", 6000 );
                        curStep++;
                        break;

                    // end lecture
                    case 2:
                        if ( militaryBattleship.RemainingMessageTime > 0 )
                            break;

                        curStep++;
                        break;

                    // end
                    case 3:
                        globals.cutScene.stop();

                        // Closing the objective ends this block, and the success check below then
                        // applies.
                        gotoEscapingPoint.state = Objective.ObjectiveState._CLOSED;
                        curStep++;
                        break;
                }
            }

            // =====
            // game finished
            // =====
            if ( gotoEscapingPoint != null && gotoEscapingPoint.state == Objective.ObjectiveState._CLOSED
                && globals.cutScene.state == CutScene.CutSceneState.none
                )
            {
                // Success needs the goto objective closed and no cutscene playing, so it only
                // follows after scene 6 has stopped its cutscene.
                setMissionSuccess();
            }

            // The scout's death fails the mission only during the first fight and is not checked
            // after that.
            if ( destroyHunters.state == Objective.ObjectiveState._UNRESOLVED && !escapingMilitaryScout.isAlive )
                setMissionFailure( Functions.getString( "mission08_failtext02" ) );

            // base.update runs after all mission logic.
            base.update();
        }

        /// <summary>
        /// Creates a replacement bomber for index i at a random point 10000 units from the player
        /// on the X/Z plane. The angle is a whole degree from 0 to 358, since the upper bound of
        /// Next is exclusive; at 90 degrees the offset is (-10000, 0, about 0). Slot 0 gets a
        /// guided launcher with reload 5 and the other slots get random weapons. It has a 0.3
        /// shield and half the factory hull.
        /// </summary>
        void spawnNextConsortiumBomber( int i )
        {
            float angle = MathHelper.ToRadians( globals.rand.Next( 0, 360 - 1 ) );
            Vector3 displacement = Vector3.Zero;
            displacement.X = -(float) Math.Sin( angle ) * 10000;
            displacement.Z = -(float) Math.Cos( angle ) * 10000;

            SpaceShip bomber = globals.shipFactory.CreateSpaceship( ShipType.ConsortiumBomber, ( globals.players[ 0 ].ship.Position + displacement ), 2 );
            bomber.aiBehaviour.setDestroyTarget( militaryBattleship, WeaponTypes.Both );
            bomber.showTargetRect = true;
            bomber.mountWeapon( 0, new MissileLauncherGuided( bomber.weapons[ 0 ], 3, 3 ) );
            bomber.weapons[ 0 ].weapon.reloadTime = 5;
            for ( int j = 1; j < bomber.weapons.Count; j++ )
                bomber.mountWeapon( j, getRandomWeapon( bomber.weapons[ j ], 0.01f ) );
            bomber.systems[ 0 ].mountSystem( new ShieldGenerator( bomber, 0.3f ) );
            bomber.hullArmor *= 0.5f;
            bomber.engine.MaxVel = 5;

            bomber.prepareShip();
            bomber.missiles_guided = 5000;

            // Writes into the existing list, so i must already be a valid index of
            // consortiumBombers.
            consortiumBombers[ i ] = bomber;
        }

        /// <summary>
        /// Creates a replacement hunter for index i 15000 units from the player, using the same
        /// angle scheme as the bomber. It targets combinedMilitary, which must therefore be
        /// assigned, and gets skill 0.2, random weapons in every slot, a 0.3 shield and half the
        /// factory hull.
        /// </summary>
        void spawnNextConsortiumHunter( int i )
        {
            float angle = MathHelper.ToRadians( globals.rand.Next( 0, 360 - 1 ) );
            Vector3 displacement = Vector3.Zero;
            displacement.X = -(float) Math.Sin( angle ) * 15000;
            displacement.Z = -(float) Math.Cos( angle ) * 15000;

            SpaceShip hunter = globals.shipFactory.CreateSpaceship( ShipType.ConsortiumInterceptor, ( globals.players[ 0 ].ship.Position + displacement ), 2 );
            hunter.aiBehaviour.setDestroyTarget( combinedMilitary, WeaponTypes.Primary );
            hunter.showTargetRect = true;
            hunter.aiBehaviour.aiSkill = 0.2f;
            for ( int j = 0; j < hunter.weapons.Count; j++ )
                hunter.mountWeapon( j, getRandomWeapon( hunter.weapons[ j ], 0.01f ) );
            hunter.systems[ 0 ].mountSystem( new ShieldGenerator( hunter, 0.3f ) );
            hunter.hullArmor *= 0.5f;

            hunter.prepareShip();

            consortiumHunters[ i ] = hunter;
        }

        /// <summary>
        /// Spawns the DestroyerEscort map group with value 2 and points each ship at
        /// combinedMilitary. Each ship gets skill 0.8, random weapons with parameter 0.05, a 0.3
        /// shield and half its hull.
        /// </summary>
        void spawnDestoyerEscort()
        {
            destroyerEscort = spawnShips( map.GetShipsByID( "DestroyerEscort" ), 2 );
            foreach ( SpaceShip escort in destroyerEscort )
            {
                escort.aiBehaviour.aiSkill = 0.8f;
                escort.aiBehaviour.setDestroyTarget( combinedMilitary, WeaponTypes.Primary );
                for ( int j = 0; j < escort.weapons.Count; j++ )
                    escort.mountWeapon( j, getRandomWeapon( escort.weapons[ j ], 0.05f ) );
                escort.systems[ 0 ].mountSystem( new ShieldGenerator( escort, 0.3f ) );
                escort.hullArmor *= 0.5f;

                escort.prepareShip();
            }
        }

        /// <summary>
        /// Spawns the MilitaryBombers group with value 1 and sends it toward the scout's escape
        /// marker. Each bomber gets a guided launcher in slot 0, lasers in slots 2 and 3, a fixed
        /// hull of 2000 and a green target arrow. The counter and the failure check read indices 0
        /// to 2, so the group must yield at least three ships.
        /// </summary>
        void spawnMilitaryBombers()
        {
            militaryBombers = spawnShips( map.GetShipsByID( "MilitaryBombers" ), 1 );

            foreach ( SpaceShip bomber in militaryBombers )
            {
                bomber.aiBehaviour.aiSkill = 0.8f;
                bomber.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation );
                bomber.mountWeapon( 0, new MissileLauncherGuided( bomber.weapons[ 0 ], 3, 3 ) );
                bomber.mountWeapon( 2, new Laser( bomber.weapons[ 0 ], 2, 1f ) );
                bomber.mountWeapon( 3, new Laser( bomber.weapons[ 1 ], 2, 1f ) );
                bomber.hullArmor = 2000;
                bomber.weapons[ 0 ].weapon.reloadTime = 5;
                bomber.setTargetArrow( true, Color.LimeGreen, true );
                bomber.pilotName = Functions.getString( "mission08_military_bomber_name" );

                bomber.prepareShip();
                bomber.missiles_guided = 5000;
            }
        }

        /// <summary>
        /// Spawns the destroyer, sends it toward the scout's escape marker and gives it skill 0.8
        /// and hull 25000; the damage objective is built on it right after this call.
        /// </summary>
        void spawnConsortiumDestroyer()
        {
            konsortiumDestroyer = spawnShip( map.GetShipByID( "KonsortiumDestroyer" ), 2 );
            konsortiumDestroyer.aiBehaviour.setMoveToTarget( map.GetMarkerByID( "EscapingPointMilitaryScout" ).mTranslation );
            konsortiumDestroyer.aiBehaviour.aiSkill = 0.8f;
            konsortiumDestroyer.hullArmor = 25000;

            konsortiumDestroyer.prepareShip();
        }

        /// <summary>
        /// Spawns the HuntingBombers group as a new list, replacing any earlier one;
        /// OnHuntersDestroyed and OnHuntingBombersDestroyed call it once each. Every bomber targets
        /// the battleship with both weapon types, so militaryBattleship must already be spawned.
        /// </summary>
        void spawnConsortiumBomber()
        {
            consortiumBombers = spawnShips( map.GetShipsByID( "HuntingBombers" ), 2 );
            foreach ( SpaceShip bomber in consortiumBombers )
            {
                bomber.aiBehaviour.aiSkill = 0.8f;
                bomber.mountWeapon( 0, new MissileLauncherGuided( bomber.weapons[ 0 ], 3, 3 ) );
                bomber.weapons[ 0 ].weapon.reloadTime = 5;
                for ( int j = 1; j < bomber.weapons.Count; j++ )
                    bomber.mountWeapon( j, getRandomWeapon( bomber.weapons[ j ], 0.1f ) );
                bomber.systems[ 0 ].mountSystem( new ShieldGenerator( bomber, 0.7f ) );
                bomber.aiBehaviour.setDestroyTarget( militaryBattleship, WeaponTypes.Both );
                bomber.hullArmor = 350;
                bomber.engine.MaxVel = 5;

                bomber.prepareShip();
                bomber.missiles_guided = 5000;
            }
        }

        /// <summary>
        /// Hunters from the KonsortiumHunter group get skill 0.2, a laser with parameter 0.5 in
        /// every slot and a 0.1 shield; begin gives them their first target.
        /// </summary>
        void spawnConsortiumHunters()
        {
            consortiumHunters = spawnShips( map.GetShipsByID( "KonsortiumHunter" ), 2 );
            foreach ( SpaceShip hunter in consortiumHunters )
            {
                hunter.aiBehaviour.aiSkill = 0.2f;
                for ( int j = 0; j < hunter.weapons.Count; j++ )
                    hunter.mountWeapon( j, new Laser( hunter.weapons[ j ], 2, 0.5f ) );
                hunter.systems[ 0 ].mountSystem( new ShieldGenerator( hunter, 0.1f ) );

                hunter.prepareShip();
            }
        }

        /// <summary>
        /// The scout keeps a green target arrow until OnHuntersDestroyed turns it off, and its
        /// rotation speed is cut to 15 percent of the factory value.
        /// </summary>
        void spawnEscapingScout()
        {
            escapingMilitaryScout = spawnShip( map.GetShipByID( "EscapingScout" ), 1 );
            escapingMilitaryScout.aiBehaviour.aiSkill = 0.8f;
            escapingMilitaryScout.mountWeapon( 0, new Laser( escapingMilitaryScout.weapons[ 0 ], 2, 0.2f ) );
            escapingMilitaryScout.mountWeapon( 1, new Laser( escapingMilitaryScout.weapons[ 1 ], 2, 0.2f ) );
            escapingMilitaryScout.pilotName = Functions.getString( "mission08_military_scout_name" );
            escapingMilitaryScout.setTargetArrow( true, Color.LimeGreen, true );
            escapingMilitaryScout.systems[ 0 ].mountSystem( new ShieldGenerator( escapingMilitaryScout, 1f ) );
            escapingMilitaryScout.hullArmor = 1450;
            escapingMilitaryScout.engine.RotationSpeed *= 0.15f;

            escapingMilitaryScout.prepareShip();
        }

        /// <summary>
        /// Support ships wait until step 6 of the opening gives them targets, and they carry random
        /// weapons with parameter 0.2, a 0.2 shield and hull 350.
        /// </summary>
        void spawnMilitarySupport()
        {
            militarySupport = spawnShips( map.GetShipsByID( "MilitarySupporters" ), 1 );
            foreach ( SpaceShip support in militarySupport )
            {
                support.aiBehaviour.aiSkill = 0.8f;
                support.aiBehaviour.setWait();
                for ( int j = 0; j < support.weapons.Count; j++ )
                    support.mountWeapon( j, getRandomWeapon( support.weapons[ j ], 0.2f ) );
                support.systems[ 0 ].mountSystem( new ShieldGenerator( support, 0.2f ) );
                support.hullArmor = 350;

                support.prepareShip();
            }
        }

        /// <summary>
        /// The battleship gets a shield of 5 and hull 100000; update checks every frame whether it
        /// is still alive.
        /// </summary>
        void spawnMilitaryBattleship()
        {
            militaryBattleship = spawnShip( map.GetShipByID( "MilitaryBattleship" ), 1 );
            militaryBattleship.pilotName = Functions.getString( "mission08_military_base_name" );
            militaryBattleship.systems[ 0 ].mountSystem( new ShieldGenerator( militaryBattleship, 5 ) );
            militaryBattleship.hullArmor = 100000;

            militaryBattleship.prepareShip();
        }


        // ======
        // EVENTS
        // ======
        /// <summary>
        /// gets called as soon as all ships within the objective were destroyed
        /// </summary>
        public void OnHuntersDestroyed( object sender, EventArgs args )
        {
            // Marks the first objective won and resets curStep, so the act 2 cutscene starts at
            // step 0 on the next update. The bombers spawn here so that cutscene can frame them.
            destroyHunters.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            escapingMilitaryScout.setTargetArrow( false, Color.LimeGreen, false );

            // spawn new enemies
            spawnConsortiumBomber();
        }

        /// <summary>
        /// gets called as soon as all ships within the objective were destroyed
        /// </summary>
        public void OnHuntingBombersDestroyed( object sender, EventArgs args )
        {
            // Closes wave 1 directly without passing through _SUCCESS, so no cutscene block fires
            // for it. curStep is reset and a new bomber list is spawned.
            destroyBombers.state = Objective.ObjectiveState._CLOSED;
            curStep = 0;

            spawnConsortiumBomber();

            militaryBattleship.setMessage( "mission08_scene03_step01", 8000 );
            // Wave 2 reuses the objective text of wave 1 and watches the freshly spawned list. It
            // is _UNRESOLVED at once, so the counter and the respawns carry on without a pause.
            destroyBombersWave2 = new Objective_Destroy( Functions.getString( "mission08_objective2" ), true, consortiumBombers );
            destroyBombersWave2.Success += new Objective.ObjectiveSuccessListener( OnHuntingBombersWave2Destroyed );
            objectives.Add( destroyBombersWave2 );
            destroyBombersWave2.state = Objective.ObjectiveState._UNRESOLVED;
        }

        /// <summary>
        /// gets called as soon as all ships within the objective were destroyed
        /// </summary>
        public void OnHuntingBombersWave2Destroyed( object sender, EventArgs args )
        {
            // _SUCCESS together with curStep 0 opens scene 4 in update, and the counter stays
            // hidden until the destroyer phase.
            destroyBombersWave2.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;
            globals.counter.isActive = false;
        }

        /// <summary>
        /// gets called as soon as the destroyer took enough damage
        /// </summary>
        public void OnDestroyerBackDestroyed( object sender, EventArgs args )
        {
            // Opens scene 5 in update, and the destroyer is made invincible once the damage goal
            // has been reached.
            destroyBackDestroyer.state = Objective.ObjectiveState._SUCCESS;
            curStep = 0;

            konsortiumDestroyer.isInvincible = true;
        }
    }
}
