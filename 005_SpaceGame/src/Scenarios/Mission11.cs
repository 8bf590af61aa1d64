/*
 * Runs a scripted escort mission in which the player, flying a bomber, guards a flagship as it
 * moves through the waypoints FlagshipWP1 to FlagshipWP4 past a blockade line. load builds the
 * player ship and the distance counter, begin spawns every fleet and opens the first objective,
 * and update runs once per frame and advances the script. Each stage sets an objective state, and
 * the shared base fields curStep and timer drive a cut-scene switch that the next stage restarts
 * by setting curStep back to 0. The refill methods respawn dead wave and escort ships in place, so
 * those lists keep the length read from the map. The mission fails on any frame where the flagship
 * is no longer alive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using torravan.Awards;
using dotgametracker;

namespace SpaceGame.Scenarios
{
	/// <summary>
	/// Each later objective is created inside update only when the one before it changes state, so
	/// at most one stage's switch on curStep is active at a time.
	/// </summary>
	internal class Mission11 : Mission
	{
		// Objectives
		private Objective_Destroy destroyFirstKonsortiumWave;
		/// <summary>
		/// This and the third-wave objective are both built over konsoritiumFirstWave, which
		/// refillKonsortiumFirstWave keeps restocking; update marks them _SUCCESS when the flagship
		/// reaches a waypoint.
		/// </summary>
		private Objective_Destroy destroySecondKonsortiumWave;
		private Objective_Destroy destroyThirdKonsortiumWave;		
		private Objective_Destroy destroyBombers;
		/// <summary>
		/// Tracks attackingDestroyers; its Success event calls OnDestroyerDestroyed, which starts
		/// the scene04 cut-scene.
		/// </summary>
		private Objective_Destroy destroyDestroyer;					
		private Objective_Survive survive;				
		
		// Enemy ship placeholders
		private List<SpaceShip> BlockadeBattleships;
		private List<SpaceShip> BlockadeDestroyers;
		private List<SpaceShip> BlockadeDefense;
		private List<SpaceShip> attackingDestroyers;
		private SpaceShip flankingDestroyerLeft;
		private SpaceShip flankingDestroyerRight;
		/// <summary>
		/// Dead entries in these wave lists are replaced at the same index rather than removed, so
		/// indexing by i stays valid for the whole mission.
		/// </summary>
		private List<SpaceShip> konsoritiumFirstWave;
		private List<SpaceShip> konsoritiumBomberWave;
		private List<SpaceShip> konsoritiumLastWave;	

		private Random randomShipType;
		private System.Diagnostics.Stopwatch stopWatch;
		
		// Target list for konsortium attack waves
		private List<SpaceShip> konsoritumTargetList;
				
		// Flagship
		private SpaceShip flagship;
		
		// Outlaw base and escorts
		private SpaceShip outlawBase;
		private List<SpaceShip> outlawEscort;
		
		// Flagship support
		private List<SpaceShip> flagShipSupport;
		/// <summary>
		/// Allied destroyers paired crosswise with the flankers: DestroyerRight meets
		/// flankingDestroyerLeft and DestroyerLeft meets flankingDestroyerRight in the stop checks
		/// in update.
		/// </summary>
		SpaceShip DestroyerLeft;
		SpaceShip DestroyerRight;
		
		// Spawned military bombers
		private List<SpaceShip> militaryBombers;
		
		// Special behaviour for support ships
		private List<SpaceShip> supportShips;
		private bool supportShipsArrived;				
		
		// Explosion timer
		double explosionTimer;
				
		/// <summary>
		/// Reset in begin so the blockade radio message plays once per run.
		/// </summary>
		bool radio_blockade_played;
		
		/// <summary>
		/// Set in load and read again from players[0] in begin, so both point at the ship that
		/// assignShip registered.
		/// </summary>
		private SpaceShip playerShip;
		
		/// <summary>
		/// Passes the mission number 11 to the base and sets the briefing text, map marker position
		/// and map file.
		/// </summary>
		public Mission11 () : base(11)
		{
			this.description = Functions.getString( "mission11_briefing" );
            // Scales the map position by the resize factor and rounds it; with a factor of 1.5 the
            // marker lands at (900, 600).
            this.mapPosition = new Vector2((int)Math.Round(600 * globals.resizeFactor),
                                            (int)Math.Round(400 * globals.resizeFactor));
			this.mapFile = "Content\\Maps\\mission11";
		}
		
		/// <summary>
		/// Runs base.load first so that map exists before any marker lookup, then builds and equips
		/// the player ship.
		/// </summary>
		public override void load ()
		{
			base.load();
				
			// Set up player ship
			playerShip = globals.shipFactory.CreateSpaceship ( ShipType.MilitaryBomber, map.GetMarkerByID ( "SpawnPoint" ).mTranslation, 1 );
			// The ship is assigned before its weapons and systems are mounted; prepareShip is
			// called once all mounts are done.
			assignShip ( playerShip );
			
			// Primaries
			playerShip.mountWeapon ( 0, new Laser ( playerShip.weapons [ 0 ], 2, 1.0f ) );
			playerShip.mountWeapon ( 1, new Laser ( playerShip.weapons [ 1 ], 2, 1.0f ) );
			playerShip.mountWeapon ( 2, new PlasmaGun ( playerShip.weapons [ 2 ], 2, 1.0f, new AP () ) );
			playerShip.mountWeapon ( 3, new PlasmaGun ( playerShip.weapons [ 3 ], 2, 1.0f, new AP () ) );
			
			// Secondaries
			playerShip.mountWeapon ( 4, new MissileLauncherGuided ( playerShip.weapons [ 4 ], 2, 1.0f ) );
			// Slots 4 and 5 hold a guided missile launcher and a torpedo launcher.
			playerShip.mountWeapon ( 5, new TorpedoLauncher ( playerShip.weapons [ 5 ], 2, 1.0f ) );

			// Third weapon slot
			playerShip.mountWeapon ( 6, new FastGun ( playerShip.weapons [ 6 ], 2, 1.0f, new AP () ) );
			playerShip.mountWeapon ( 7, new FastGun ( playerShip.weapons [ 7 ], 2, 1.0f, new AP () ) );
			
			// Systems	
			playerShip.systems [ 0 ].mountSystem ( new Afterburner ( playerShip ) );
			playerShip.systems [ 1 ].mountSystem ( new SupportGenerator ( playerShip, 1 ) );
			playerShip.systems [ 2 ].mountSystem ( new ShieldGenerator ( playerShip, 1.0f ) );
			playerShip.systems [ 3 ].mountSystem ( new ShieldGenerator ( playerShip, 1.0f ) );
			playerShip.systems [ 4 ].mountSystem ( new ArmorPlates ( playerShip, 1.0f ) );
			playerShip.systems [ 5 ].mountSystem ( new MissileBay ( playerShip, 1 ) );
			playerShip.systems [ 6 ].mountSystem ( new MissileBay ( playerShip, 1 ) );
			
			// Called after every mount so the ship starts with the equipment set above.
			playerShip.prepareShip ();
			
			// Adds the bomber to the player's list of available ship types.
			globals.players [ 0 ].availableSpaceShips.Add ( ShipType.MilitaryBomber );
			
			// The collision grid below is sized from this value, so the two must change together.
			levelSize = 1000000.0f;
			// Initialize collision manager grid
			globals.collisionManager.CreateGrid ( levelSize );
			
			// Distance counter
			globals.counter.countSpeed = 10;
			// The counter shows the flagship's remaining distance; update writes its value every
			// frame.
			globals.counter.font = globals.Titillium36;
			globals.counter.position = new Vector2 ( globals.TitleSafe.Left, globals.TitleSafe.Top );
			globals.counter.preText = Functions.getString( "mission11_distance" );
			globals.counter.postText = Functions.getString( "mission02_timer01_post" );
			globals.counter.isActive = true;
		}
		
		/// <summary>
		/// Clears the per-run references, spawns every fleet from map entries, configures each
		/// ship, then opens the first objective and calls base.begin last.
		/// </summary>
		public override void begin ()
		{
			// These fields are nulled first and then reassigned from fresh spawns; randomShipType,
			// supportShips and supportShipsArrived are only reset here.
			randomShipType = null;
			supportShipsArrived = false;
			supportShips = null;
			konsoritiumFirstWave = null;
			konsoritiumBomberWave = null;
			konsoritiumLastWave = null;
			konsoritumTargetList = null;
			flagship = null;
			flagShipSupport = null;
			radio_blockade_played = false;
			
			// Reads the ship from the player record rather than the field set in load.
			playerShip = globals.players [ 0 ].ship;
			
			// The flagship and its support use last argument 1, the same as the player ship, while
			// blockade and Konsortium ships use 0.
			flagship = spawnShip ( map.GetShipByID ( "Flagship" ), 1 );
			flagship.pilotName = Functions.getString( "mission11_flagship" );
			flagship.aiBehaviour.aiSkill = 1f;
			// Hull armor of 200000 keeps the flagship alive; if it dies, the failure check at the
			// end of update ends the mission.
			flagship.hullArmor = 200000;
			flagship.setTargetArrow ( true, Color.LimeGreen, true );
			// Flagship single shield with max. strength 100%
			flagship.systems [ 0 ].mountSystem ( new ShieldGenerator ( flagship, 1f ) );
			// MaxVel 2.0 sets the pace of the escort; the waypoint checks in update wait for the
			// flagship to come within 500 or 2000 units of each marker.
			flagship.engine.MaxVel = 2.0f;
			flagship.prepareShip ();	
			
			flagShipSupport = spawnShips ( map.GetShipsByID ( "FlagshipSupport" ), 1 );
			
			// Military destroyers
			//////////////////////
			DestroyerLeft = spawnShip ( map.GetShipByID ( "MilitaryDestroyerLeft" ), 1 );
			// The move target lies 200000 units along the ship's local Z, so it keeps moving until
			// a later setMoveToTarget or setWait replaces the order.
			DestroyerLeft.aiBehaviour.setMoveToTarget ( DestroyerLeft.getDisplacedPosition ( new Vector3 ( 0, 0, -200000 ) ) );
			// Fix gimbal lock on moving the destroyer to new coordinates
			DestroyerLeft.engine.RotationSpeed = 0.1f;
			// Each destroyer in this mission gets an explosionTimer of 10000, while the blockade
			// battleships get 15000.
			DestroyerLeft.explosionTimer = 10000;
			DestroyerLeft.pilotName = Functions.getString( "mission11_destroyer" );
			DestroyerLeft.engine.MaxVel = 2.0f;
			DestroyerLeft.hullArmor = 900000;
			DestroyerLeft.systems [ 0 ].mountSystem ( new ShieldGenerator ( DestroyerLeft, 1 ) );					
			DestroyerLeft.prepareShip ();
			
			DestroyerRight = spawnShip ( map.GetShipByID ( "MilitaryDestroyerRight" ), 1 );
			DestroyerRight.aiBehaviour.setMoveToTarget ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 0, 0, -200000 ) ) );
			// Fix gimbal lock on moving the destroyer to new coordinates
			DestroyerRight.engine.RotationSpeed = 0.1f;
			DestroyerRight.explosionTimer = 10000;
			DestroyerRight.pilotName = Functions.getString( "mission11_destroyer" );
			DestroyerRight.engine.MaxVel = 2.0f;
			DestroyerRight.hullArmor = 900000;			
			DestroyerRight.systems [ 0 ].mountSystem ( new ShieldGenerator ( DestroyerRight, 1 ) );					
			DestroyerRight.prepareShip ();
			
			// Blockade line
			////////////////
			BlockadeBattleships = spawnShips ( map.GetShipsByID ( "BlockadeBattleship" ), 0 );
						
			// Blockade battleships get 300000 hull armor and a hidden target rectangle;
			// BlockadeBattleships[0] is later the reference point for the 25000-unit check in
			// update.
			foreach ( SpaceShip ship in BlockadeBattleships ) {			
				ship.hullArmor = 300000;
				ship.engine.RotationSpeed = 0.1f;
				ship.explosionTimer = 15000;
				ship.showTargetRect = false;
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1f ) );
				ship.prepareShip ();				
			}
			
			// The blockade destroyers follow the same setup pattern with 90000 armor; none of them
			// get move or attack orders in this file.
			BlockadeDestroyers = spawnShips ( map.GetShipsByID ( "BlockadeDestroyer" ), 0 );
			
			foreach ( SpaceShip ship in BlockadeDestroyers ) {				
				ship.hullArmor = 90000;
				ship.engine.RotationSpeed = 0.1f;
				ship.showTargetRect = false;
				ship.explosionTimer = 10000;
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1f ) );
				ship.prepareShip ();				
			}
			
			BlockadeDefense = spawnShips ( map.GetShipsByID ( "BlockadeDefense" ), 0 );	
					
			// The defense ships keep their target rectangle hidden until scene04 ends, when they
			// are ordered to attack the player and shown.
			foreach ( SpaceShip ship in BlockadeDefense ) {
				ship.aiBehaviour.aiSkill = 1.0f;
				// Every weapon slot is replaced through getRandomWeapon with factor 1.0, the same
				// factor used for allied escorts.
				for ( int i = 0; i < ship.weapons.Count; i++ )
					ship.mountWeapon ( i, getRandomWeapon ( ship.weapons [ i ], 1.0f ) );
				ship.showTargetRect = false;
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1 ) );			
				ship.prepareShip ();				
			}
			
			// Only attackingDestroyers[0] is scripted later: it is moved at the flagship, snapped
			// to Y = 0 and made a target once scene03 ends.
			attackingDestroyers = spawnShips ( map.GetShipsByID ( "AttackingDestroyer" ), 0 );
			
			foreach ( SpaceShip ship in attackingDestroyers ) {
				ship.hullArmor = 70000;
				ship.engine.RotationSpeed = 0.1f;
				ship.explosionTimer = 10000;
				ship.engine.MaxVel = 2.0f;
				ship.showTargetRect = false;
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1 ) );
				ship.prepareShip ();				
			}
			
			// Flanking destroyers
			//////////////////////			
			flankingDestroyerLeft = spawnShip ( map.GetShipByID ( "FlankingDestroyerLeft" ), 0 );
			// The flankers stay still until the scene03 script sends them to the
			// FlankerLeftDestination and FlankerRightDestination markers.
			flankingDestroyerLeft.engine.RotationSpeed = 0.1f;
			flankingDestroyerLeft.engine.MaxVel = 2.0f;
			flankingDestroyerLeft.hullArmor = 90000;
			flankingDestroyerLeft.explosionTimer = 10000;
			flankingDestroyerLeft.showTargetRect = false;
			flankingDestroyerLeft.systems [ 0 ].mountSystem ( new ShieldGenerator ( flankingDestroyerLeft, 1 ) );		
			flankingDestroyerLeft.prepareShip ();
			
			flankingDestroyerRight = spawnShip ( map.GetShipByID ( "FlankingDestroyerRight" ), 0 );
			flankingDestroyerRight.engine.RotationSpeed = 0.1f;
			flankingDestroyerRight.engine.MaxVel = 2.0f;
			flankingDestroyerRight.hullArmor = 90000;
			flankingDestroyerRight.explosionTimer = 10000;
			flankingDestroyerRight.showTargetRect = false;
			flankingDestroyerRight.systems [ 0 ].mountSystem ( new ShieldGenerator ( flankingDestroyerRight, 1 ) );					
			flankingDestroyerRight.prepareShip ();
					
			
			// Konsortium first wave
			konsoritiumFirstWave = spawnShips ( map.GetShipsByID ( "KonsortiumFirstWave" ), 0 );
			
			// The first wave is weaker than the escorts: AI skill 0.5, weapons at factor 0.075 and
			// a shield generator at 0.5.
			foreach ( SpaceShip ship in konsoritiumFirstWave ) {
				ship.aiBehaviour.aiSkill = 0.5f;
				for ( int i = 0; i < ship.weapons.Count; i++ )
					ship.mountWeapon ( i, getRandomWeapon ( ship.weapons [ i ], 0.075f ) );				
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 0.5f ) );			
				ship.prepareShip ();
			}
			
			// Support ships head 200000 units along their local Z at full skill; they only receive
			// attack orders when the first cut-scene ends.
			foreach ( SpaceShip ship in flagShipSupport ) {
				ship.aiBehaviour.aiSkill = 1.0f;
				ship.aiBehaviour.setMoveToTarget ( ship.getDisplacedPosition ( new Vector3 ( 0, 0, -200000 ) ) );			
				for ( int i = 0; i < ship.weapons.Count; i++ )
					ship.mountWeapon ( i, getRandomWeapon ( ship.weapons [ i ], 1.0f ) );
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1 ) );			
				ship.prepareShip ();					
			}
			
			// The flagship's first leg; reaching within 500 units of FlagshipWP1 closes the first
			// objective in update.
			flagship.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlagshipWP1" ).mTranslation );
			
			// The objective is set to _UNRESOLVED here, and the first-scene switch in update runs
			// only while that state holds.
			destroyFirstKonsortiumWave = new Objective_Destroy ( Functions.getString( "mission11_objective1" ), true, konsoritiumFirstWave );
			objectives.Add ( destroyFirstKonsortiumWave );
			destroyFirstKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;
			
			// Called after the first objective is added to objectives.
			base.begin ();
		}
		
		/// <summary>
		/// Runs once per frame. The order matters: refills, then the scene switches, then the
		/// waypoint checks, then the failure check, so a state change made by a waypoint check is
		/// seen by the matching switch on the next frame.
		/// </summary>
		public override void update ()
		{
			base.update ();
			
			// Adds 10000 to the flagship's distance from FlagshipWP4; at 45000 units away the
			// counter shows 55000.
			globals.counter.value = Vector3.Distance ( flagship.Position, map.GetMarkerByID ( "FlagshipWP4" ).mTranslation ) + 10000;

			// Fires once: after the Y coordinates are set to 0, the check on
			// attackingDestroyers[0].Position.Y fails on later frames unless something moves that
			// ship off the plane again.
			if ( Vector3.Distance ( playerShip.Position, BlockadeBattleships [ 0 ].Position ) < 25000.0f && attackingDestroyers [ 0 ].Position.Y != 0.0f ) {
				// Move a little to hide wrapping
				flankingDestroyerLeft.Position = new Vector3 (
					flankingDestroyerLeft.Position.X,
					0.0f,
					flankingDestroyerLeft.Position.Z );
				
				flankingDestroyerRight.Position = new Vector3 (
					flankingDestroyerRight.Position.X,
					0.0f,
					flankingDestroyerRight.Position.Z );
				
				attackingDestroyers [ 0 ].Position = new Vector3 (
					attackingDestroyers [ 0 ].Position.X,
					0.0f,
					attackingDestroyers [ 0 ].Position.Z );				
			}
			
			// Refill Konsortium bombers wave
			bool allBombersDead = true;
			// allBombersDead stays true when the bomber objective is null or no longer
			// _UNRESOLVED, so refillFlagShipSupport then sends every escort after the first wave.
			if ( destroyBombers != null && destroyBombers.state == Objective.ObjectiveState._UNRESOLVED  ) {
				allBombersDead = refillKonsortiumBomberWave ( allBombersDead );
			}
			
			// Refill Konsortium first wave
			if ( destroyFirstKonsortiumWave.state != Objective.ObjectiveState._UNRESOLVED ) {
				// Refilling
				refillKonsortiumFirstWave ();
				// Refilling starts only after the first objective leaves _UNRESOLVED, that is,
				// once the flagship reaches WP1, and then runs every frame to the end of the
				// mission.
				refillFlagShipSupport ( allBombersDead );
			}				
						
			// Scenario-script
			if ( destroyFirstKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED ) {
				// Step sequence: 0 starts the scene and a 2000 ms timer, 1 to 6 wait on the timer,
				// message times or fade-out, 7 restores control and gives orders, and 8 matches no
				// case, so the switch then does nothing.
				switch ( curStep ) {
				// cutscene is cancelled - skip to flagship move ai script
				case -1:
					// Jumps straight to step 7 and clears the flagship message so the end-of-scene
					// orders still run.
					curStep = 7;
					flagship.setMessage ( "", 0 );
					break;
				// Stops the player ship and places the camera relative to the flagship before the
				// timed steps begin.
				case 0:
				// Cut-scene
				// take camera control and init camera position and timer
				globals.cutScene.start ( false, false, true );
				playerShip.Throttle = 0.0f;
				playerShip.CurVel = 0.0f;
				setCameraPosition ( flagship.getDisplacedPosition ( new Vector3 ( 600, 400, -1550 ) ) );
				setCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ) );
				// Step 1 waits for this timer to reach 0 before showing the first message.
				timer = 2000;
				curStep++;
				break;
				case 1:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {
					flagship.setMessage ( "mission11_scene01_step01", 4000 );
					curStep++;
				}									
				break;
				case 2:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				// Each following message starts only when the previous one has run out, so the
				// scene lasts as long as the sum of the message times.
				if ( flagship.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene01_step02", 6000 );
					curStep++;
				}				
				break;
				case 3:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					// Step 4 waits until isFadingOut turns false before it moves the camera to the
					// CS1 markers.
					globals.cutScene.FadeOut ();
					curStep++;
				}				
				break;
				case 4:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( !globals.cutScene.isFadingOut ) {
					setCameraPosition ( map.GetMarkerByID ( "CS1_CamStart" ).mTranslation );
					setCameraTarget ( map.GetMarkerByID ( "CS1_CamTarget" ).mTranslation );	
					flagship.setMessage ( "mission11_scene01_step03", 6000 );
					curStep++;
				}
				break;
				case 5:
				moveCamera ( map.GetMarkerByID ( "CS1_CamStop" ).mTranslation, 0.1f, 10f );			
				if ( flagship.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene01_step04", 4000 );
					curStep++;
				}
				break;
				case 6:
				moveCamera ( map.GetMarkerByID ( "CS1_CamStop" ).mTranslation, 0.1f, 10f );
				if ( flagship.RemainingMessageTime <= 0 ) {
					curStep++;
				}				
				break;
				// Cut-scene end. Restore player cam control
				case 7:
				// Ends the cut-scene and sets the first-wave fight going.
				globals.cutScene.stop ();
				foreach ( SpaceShip ship in flagShipSupport )
					ship.aiBehaviour.setDestroyTarget ( konsoritiumFirstWave, WeaponTypes.Primary );
				// Even-index first-wave ships attack the player and odd-index ones attack the
				// support ships; refillKonsortiumFirstWave later reverses this split.
				for ( int i = 0; i < konsoritiumFirstWave.Count; i++ )	{
					if ( i % 2 == 0 )
						konsoritiumFirstWave [ i ].aiBehaviour.setDestroyTarget ( playerShip, WeaponTypes.Primary );
						else
							konsoritiumFirstWave [ i ].aiBehaviour.setDestroyTarget (flagShipSupport, WeaponTypes.Primary );
				}		
				
				// Move player ship near Flagship
				playerShip.setPosition ( flagship.getDisplacedPosition ( new Vector3 ( 250, 0, -300 ) ), flagship.rotation );				
				
				// Move military destroyers close to the Blockade Line
				DestroyerLeft.setPosition ( DestroyerLeft.getDisplacedPosition ( new Vector3 ( -2500, 0, 0 ) ), DestroyerLeft.rotation );
				// The destroyers are moved 2500 units sideways along their own X axis, left to
				// -2500 and right to +2500.
				DestroyerRight.setPosition ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 2500, 0, 0 ) ), DestroyerRight.rotation );				
				
				// Start destroy objective (fulfilled by cleaning konsortium wave1)
				destroyFirstKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;
				// Moves curStep to 8, which no case handles, so the step-7 orders run only once.
				curStep++;
				break;
				}
			}
			
			// Radio message
			if ( destroyFirstKonsortiumWave != null && destroyFirstKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED && globals.cutScene.state == CutScene.CutSceneState.none && !radio_blockade_played ) {
				// Played once, on the first frame after the first objective is active and no
				// cut-scene is running.
				flagship.playRadioMessage ( "story_blockade", true );
				radio_blockade_played = true;
			}
			
			// First waypoint reached
			if ( destroyFirstKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED && Vector3.Distance ( flagship.Position, map.GetMarkerByID ( "FlagshipWP1" ).mTranslation ) <= 500.0f ) {				
			// Start Flagship movement part 2	
				flagship.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlagshipWP2" ).mTranslation );
				// Closing the objective starts the first-wave and support refills at the top of
				// update on the next frame.
				destroyFirstKonsortiumWave.state = Objective.ObjectiveState._CLOSED;
				// Resets the shared step counter for the next scene, which starts only when
				// destroyBombers becomes _SUCCESS.
				curStep = 0;
				flagship.setMessage ( "mission11_scene02_step01", 10000 );
			// Spawn bomber wave				
				spawnKonsortiumBombers ();
				
				// The bomber objective tracks konsoritiumBomberWave, which spawnKonsortiumBombers
				// has just filled.
				destroyBombers = new Objective_Destroy ( Functions.getString( "mission11_objective2" ), true, konsoritiumBomberWave );
				// The handler sets _SUCCESS and curStep to 0; the WP2 distance check below sets
				// _SUCCESS the same way, so either one starts scene03.
				destroyBombers.Success += new Objective.ObjectiveSuccessListener ( OnBombersDestroyed );
				objectives.Add ( destroyBombers );
				destroyBombers.state = Objective.ObjectiveState._UNRESOLVED;				
			}
			

			// Last waypoint second part reached
			if ( destroyBombers != null && destroyBombers.state == Objective.ObjectiveState._UNRESOLVED && Vector3.Distance ( flagship.Position, map.GetMarkerByID ( "FlagshipWP2" ).mTranslation ) <= 500.0f ) {
				// Start Flagship movement part 3
				flagship.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlagshipWP3" ).mTranslation );							
				// Reaching WP2 completes the bomber stage even while bombers are still alive.
				destroyBombers.state = Objective.ObjectiveState._SUCCESS;
				curStep = 0;
			}

			// Konsortium bombers destroyed. Kick mission script, trigger attacking destroyers
			if ( destroyBombers != null && destroyBombers.state == Objective.ObjectiveState._SUCCESS ) {
				// Scene03 follows the same step pattern; the flankers and attackingDestroyers[0]
				// get their move orders at step 3, or in the -1 case when the scene is skipped.
				switch ( curStep ) {
				// cutscene is cancelled - skip to flagship move ai script
				case -1:
					// The skip path gives the same three move orders that step 3 gives, so the
					// flankers move whether the scene is watched or not.
					curStep = 7;
					flagship.setMessage ( "", 0 );
					// Start flankers movement
					attackingDestroyers [ 0 ].aiBehaviour.setMoveToTarget ( flagship.getDisplacedPosition ( new Vector3 ( 400, 0, -200 ) ) );
					flankingDestroyerLeft.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlankerLeftDestination" ).mTranslation );
					flankingDestroyerRight.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlankerRightDestination" ).mTranslation );
					break;
				// Uses the same camera offset as the first scene, but 950 units back instead of
				// 1550.
				case 0:
				// Cut-scene
				// take camera control and init camera position and timer
				globals.cutScene.start ( false, false, true );
				playerShip.Throttle = 0.0f;
				playerShip.CurVel = 0.0f;
				setCameraPosition ( flagship.getDisplacedPosition ( new Vector3 ( 600, 400, -950 ) ) );
				setCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ) );
				timer = 2000;
				curStep++;
				break;
				case 1:
				moveCamera ( flagship.getDisplacedPosition ( new Vector3 ( 600, 300, -950 ) ), 5, 10 );			
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {																			
					flagship.setMessage ( "mission11_scene03_step01", 4000 );
					curStep++;
				}									
				break;
				case 2:
				moveCamera ( flagship.getDisplacedPosition ( new Vector3 ( 600, 300, -950 ) ), 5, 10 );
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					globals.cutScene.FadeOut ();
					curStep++;
				}				
				break;
				case 3:
				moveCamera ( flagship.getDisplacedPosition ( new Vector3 ( 600, 300, -950 ) ), 5, 10 );
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( !globals.cutScene.isFadingOut ) {
					// Start flankers movement					
					setCameraPosition ( map.GetMarkerByID ( "CS1_CamStart" ).mTranslation );
					// The camera now follows attackingDestroyers[0] while it closes on a point 400
					// units to the side of the flagship.
					setCameraTarget ( attackingDestroyers [ 0 ].Position );
					flagship.setMessage ( "mission11_scene03_step02", 6000 );
					attackingDestroyers [ 0 ].aiBehaviour.setMoveToTarget ( flagship.getDisplacedPosition ( new Vector3 ( 400, 0, -200 ) ) );
					flankingDestroyerLeft.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlankerLeftDestination" ).mTranslation );
					flankingDestroyerRight.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlankerRightDestination" ).mTranslation );
					curStep++;
				}
				break;
				case 4:
				moveCameraTarget ( attackingDestroyers [ 0 ].Position, 5, 10 );
				moveCamera ( map.GetMarkerByID ( "CS1_CamStop" ).mTranslation, 0.1f, 10f );			
				if ( flagship.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene03_step03", 4000 );
					curStep++;
				}
				break;
				case 5:
				moveCameraTarget ( attackingDestroyers [ 0 ].Position, 5, 10 );
				moveCamera ( map.GetMarkerByID ( "CS1_CamStop" ).mTranslation, 0.1f, 10f );			
				if ( flagship.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene03_step04", 4000 );
					curStep++;
				}
				break;
				case 6:
				moveCameraTarget ( attackingDestroyers [ 0 ].Position, 5, 10 );
				moveCamera ( map.GetMarkerByID ( "CS1_CamStop" ).mTranslation, 0.1f, 10f );
				if ( flagship.RemainingMessageTime <= 0 ) {					
					curStep++;
				}				
				break;
				// Cut-scene end. Restore player cam control
				case 7:
				// Ends scene03. After this the bomber objective is closed, the refill of the
				// bomber wave stops, and the allied bombers and the destroyer objective are
				// created.
				globals.cutScene.stop ();				
				// Kick bombers
				destroyBombers.state = Objective.ObjectiveState._CLOSED;
				
				// Coutdown end, curStep is increased to ensure only one loop pass
				curStep++;
				
				// Spawn military bombers for flagship defense
				spawnMilitaryBombers ();
				
				// Start destroy objective for the attacking destroyer
				destroyDestroyer = new Objective_Destroy ( Functions.getString( "mission11_objective3" ), true, attackingDestroyers );
				// OnDestroyerDestroyed sets this objective to _SUCCESS and curStep to 0, which
				// starts the scene04 switch.
				destroyDestroyer.Success += new Objective.ObjectiveSuccessListener ( OnDestroyerDestroyed );
				objectives.Add ( destroyDestroyer );
				destroyDestroyer.state = Objective.ObjectiveState._UNRESOLVED;
				
				// Military destroyers intercept the flankers
				DestroyerLeft.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "DestroyerLeftDestination" ).mTranslation );
				DestroyerRight.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "DestroyerRightDestination" ).mTranslation );
				// The attacking destroyer becomes targetable only now; before this its target
				// rectangle was hidden.
				attackingDestroyers [ 0 ].showTargetRect = true;
				
				// The same Y snap as near the blockade line, repeated here after the move orders
				// so all three ships sit at Y = 0.
				flankingDestroyerLeft.Position = new Vector3 (
					flankingDestroyerLeft.Position.X,
					0.0f,
					flankingDestroyerLeft.Position.Z );
				
				flankingDestroyerRight.Position = new Vector3 (
					flankingDestroyerRight.Position.X,
					0.0f,
					flankingDestroyerRight.Position.Z );
				
				attackingDestroyers [ 0 ].Position = new Vector3 (
					attackingDestroyers [ 0 ].Position.X,
					0.0f,
					attackingDestroyers [ 0 ].Position.Z );
				break;
				}
			}
			
			// Destroyers stop when they meet their opponents
			if ( destroyDestroyer != null && destroyDestroyer.state == Objective.ObjectiveState._UNRESOLVED ) {
				// At under 2000 units both ships get setWait; this runs each frame while the
				// destroyer objective is _UNRESOLVED.
				if ( Vector3.Distance ( attackingDestroyers [ 0 ].Position, flagship.Position ) < 2000 ) {
					attackingDestroyers [ 0 ].aiBehaviour.setWait ();
					flagship.aiBehaviour.setWait ();
				}
				// The left flanker is matched with the right allied destroyer, and the right
				// flanker with the left one.
				if ( Vector3.Distance ( flankingDestroyerLeft.Position, DestroyerRight.Position ) < 2000 ) {
					flankingDestroyerLeft.aiBehaviour.setWait ();
					DestroyerRight.aiBehaviour.setWait ();
				}
				if ( Vector3.Distance ( flankingDestroyerRight.Position, DestroyerLeft.Position ) < 2000 ) {
					flankingDestroyerRight.aiBehaviour.setWait ();
					DestroyerLeft.aiBehaviour.setWait ();
				}
			}
			
			// Attacking destroyer destroyed
			if ( destroyDestroyer != null && destroyDestroyer.state == Objective.ObjectiveState._SUCCESS ) {
				// Scene04 has only steps 0 to 3; the -1 path jumps to 3 and removes
				// attackingDestroyers[0] if it is still alive.
				switch ( curStep ) {
				// cutscene is cancelled - skip to flagship move ai script
				case -1:
					curStep = 3;
					flagship.setMessage ( "", 0 );
					// Without this the destroyer could survive a skipped scene while its objective
					// is already _SUCCESS.
					if ( attackingDestroyers [ 0 ].isAlive )
						attackingDestroyers [ 0 ].remove ();
					break;
				case 0:
				// Cut-scene
				// take camera control and init camera position and timer
				globals.cutScene.start ( false, false, true );
				playerShip.Throttle = 0.0f;
				playerShip.CurVel = 0.0f;
				setCameraPosition ( flagship.getDisplacedPosition ( new Vector3 ( 600, 400, -950 ) ) );
				setCameraTarget ( attackingDestroyers [ 0 ].Position + new Vector3 ( 0, -100, 0 ) );
				timer = 2000;
				curStep++;
				break;
				case 1:
				moveCamera ( flagship.getDisplacedPosition ( new Vector3 ( 600, 300, -950 ) ), 5, 10 );
				moveCameraTarget ( attackingDestroyers [ 0 ].Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {
					flagship.setMessage ( "mission11_scene04_step01", 11000 );
					// RemainingMessageTime is set to 11000 right after the call, and step 2 waits
					// for it to run out.
					flagship.RemainingMessageTime = 11000;
					curStep++;
				}
				break;
				case 2:
				moveCamera ( flagship.getDisplacedPosition ( new Vector3 ( 600, 300, -950 ) ), 5, 10 );
				moveCameraTarget ( attackingDestroyers [ 0 ].Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					curStep++;
				}
				break;
				// Cut-scene end. Restore player cam control
				case 3:
				globals.cutScene.stop ();
				// Closing this objective stops the stop-distance checks above.
				destroyDestroyer.state = Objective.ObjectiveState._CLOSED;
				
				// Coutdown end, curStep is increased to ensure only one loop pass
				curStep++;
				// Let flagship go on
				flagship.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlagshipWP3" ).mTranslation );
				
				// Set blockade defense aggressive and show target rect
				foreach ( SpaceShip ship in BlockadeDefense ) {
					// The defense ships attack the player from now on and their target rectangles
					// become visible.
					ship.aiBehaviour.setDestroyTarget ( playerShip, WeaponTypes.Primary );
					ship.showTargetRect = true;
				}
				
				// Kick military bombers
				foreach ( SpaceShip ship in militaryBombers ) {
					// Only living bombers are removed; dead entries are left in the list.
					if ( ship.isAlive ) {
						ship.remove ();
					}
				}		
				
				// Start destroy battle in second wave
				destroySecondKonsortiumWave = new Objective_Destroy ( Functions.getString( "mission11_objective4" ), true, konsoritiumFirstWave );
				// The list used here is konsoritiumFirstWave, which the refill keeps restocking,
				// so this stage ends by reaching FlagshipWP3 rather than by clearing the wave.
				objectives.Add ( destroySecondKonsortiumWave );
				destroySecondKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;			
				break;
				}
			}
			
			// Third waypoint part 2 reached
			if ( destroySecondKonsortiumWave != null && destroySecondKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED && Vector3.Distance ( flagship.Position, map.GetMarkerByID ( "FlagshipWP3" ).mTranslation ) <= 500.0f ) {				
			// Start Flagship movement part 3	
				flagship.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "FlagshipWP4" ).mTranslation );
				// Marking _SUCCESS with curStep 0 starts the scene06 switch on the next frame.
				destroySecondKonsortiumWave.state = Objective.ObjectiveState._SUCCESS;
				curStep = 0;
			}
			
			// Second wave passed. Kick scripts, spawn outlaw mothership
			if ( destroySecondKonsortiumWave != null && destroySecondKonsortiumWave.state == Objective.ObjectiveState._SUCCESS ) {
				// Scene06 spawns the outlaws in step 3, or in the -1 case, so outlawBase exists
				// before steps 4 to 6 read it.
				switch ( curStep ) {
				// cutscene is cancelled - skip to flagship move ai script
				case -1:
					// The skip path also spawns the outlaws and sets the generator status,
					// matching what the skipped steps do.
					curStep = 7;
					flagship.setMessage ( "", 0 );
					// Spawn Outlaws
					spawnOutlaws ();
					// Both this path and step 1 set generator status 0 on DestroyerRight, so it
					// ends in the same state either way.
					DestroyerRight.generator.status = 0;
					break;
				case 0:
				// Cut-scene
				// take camera control and init camera position and timer
				globals.cutScene.start ( false, false, true );
				playerShip.Throttle = 0.0f;
				playerShip.CurVel = 0.0f;				
				setCameraPosition ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 600, 250, 950 ) ) );
				setCameraTarget ( DestroyerRight.Position + new Vector3 ( 0, -100, 0 ) );
				timer = 2000;
				curStep++;
				break;
				case 1:
				moveCamera ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 600, 250, 950 ) ), 5, 10 );
				moveCameraTarget ( DestroyerRight.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {
					DestroyerRight.setMessage ( "mission11_scene06_step01", 4000 );
					// Sets a new 12000 ms timer, and step 2 fades out when it expires.
					DestroyerRight.generator.status = 0;
					timer = 12000;
					curStep++;
				}									
				break;
				case 2:
				moveCamera ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 600, 250, 950 ) ), 5, 10 );
				moveCameraTarget ( DestroyerRight.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {
					globals.cutScene.FadeOut ();
					curStep++;					
				}				
				break;
				case 3:
				moveCamera ( DestroyerRight.getDisplacedPosition ( new Vector3 ( 600, 250, 950 ) ), 5, 10 );
				moveCameraTarget ( DestroyerRight.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( !globals.cutScene.isFadingOut ) {
					// Spawn Outlaws
					spawnOutlaws ();
					
					// The camera is placed relative to the newly spawned outlawBase, which only
					// exists once spawnOutlaws has returned.
					setCameraPosition ( outlawBase.getDisplacedPosition ( new Vector3 ( -600, 300, -1950 ) ) );
					setCameraTarget ( outlawBase.Position + new Vector3 ( 0, -100, 0 ) );
					outlawBase.setMessage ( "mission11_scene06_step02", 6000 );					
					curStep++;
				}
				break;
				case 4:
				moveCameraTarget ( outlawBase.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( outlawBase.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene06_step03", 6000 );					
					curStep++;
				}
				break;
				case 5:
				moveCameraTarget ( outlawBase.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					globals.cutScene.FadeOut ();
					curStep++;
				}				
				break;
				case 6:
				moveCameraTarget ( outlawBase.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( !globals.cutScene.isFadingOut ) {					
					curStep++;
				}
				break;
				// Cut-scene end. Restore player cam control
				case 7:
				globals.cutScene.stop ();
				
				// Kick blockade
				destroySecondKonsortiumWave.state = Objective.ObjectiveState._CLOSED;
				
				// Coutdown end, curStep is increased to ensure only one loop pass
				curStep++;								
				
				// The escort attacks the left flanker with both weapon types.
				foreach ( SpaceShip ship in outlawEscort )
					ship.aiBehaviour.setDestroyTarget ( flankingDestroyerLeft, WeaponTypes.Both );
					
				// Start destroy battle again
				destroyThirdKonsortiumWave = new Objective_Destroy ( Functions.getString( "mission11_objective4" ), true, konsoritiumFirstWave );
				// This objective is created only after spawnOutlaws has run (step 3 or the -1
				// path), so the outlawBase distance check that follows, which is guarded only by
				// this field being non-null, always finds outlawBase set.
				objectives.Add ( destroyThirdKonsortiumWave );
				destroyThirdKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;

				break;
				}
			}
			
			// Outlaws ai script (blockade old defense fleet and not outlawbase itself)
			if ( destroyThirdKonsortiumWave != null && Vector3.Distance ( outlawBase.Position, flankingDestroyerLeft.Position ) < 2500 )
				outlawBase.aiBehaviour.setWait ();
				

			// Final waypoint reached
			if ( destroyThirdKonsortiumWave != null && destroyThirdKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED && Vector3.Distance ( flagship.Position, map.GetMarkerByID ( "FlagshipWP4" ).mTranslation ) < 2000 ) {
				// Battle fleets crushed mission succesfully ends
				destroyThirdKonsortiumWave.state = Objective.ObjectiveState._SUCCESS;
				// Coming within 2000 units of FlagshipWP4 marks the third stage _SUCCESS and
				// starts the final scene.
				curStep = 0;
				// The first explosion on the flagship comes 2000 ms after arrival.
				explosionTimer = 2000;
			}
				
			// Final story cut-scene
			if ( destroyThirdKonsortiumWave != null && destroyThirdKonsortiumWave.state == Objective.ObjectiveState._SUCCESS ) {
				// Flagship explodes
				if ( explosionTimer > 0 )
					explosionTimer -= globals.gameTime.ElapsedGameTime.TotalMilliseconds;
				
				// Counts elapsed game time down; each time it reaches 0 an explosion is spawned at
				// the position of a flagship weapon slot picked at random.
				if ( explosionTimer <= 0 ) {
					// The index comes from rand.Next(weapons.Count - 1).
					ParticleEffects.CreateExplosion ( flagship.getDisplacedPosition ( flagship.weapons [ globals.rand.Next ( flagship.weapons.Count - 1 ) ].position ), 10, Vector3.Zero, true, true );
					// Re-armed to 500 plus rand.Next(1500) ms, so explosions keep going while this
					// stage stays _SUCCESS.
					explosionTimer = globals.rand.Next ( 1500 ) + 500;
				}
														
				// Final scene: the -1 path jumps to step 4, which still fades out and removes the
				// other ships.
				switch ( curStep ) {
				// cutscene is cancelled - skip to flagship move ai script
				case -1:
					curStep = 4;
					flagship.setMessage ( "", 0 );					
					break;
				case 0:
				// Cut-scene
				// take camera control and init camera position and timer
				globals.cutScene.start ( false, false, true );
				playerShip.Throttle = 0.0f;
				playerShip.CurVel = 0.0f;
				setCameraPosition ( map.GetMarkerByID ( "CS4_CamPos" ).mTranslation );
				setCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ) );
				timer = 2000;
				curStep++;
				break;
				case 1:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( timer <= 0 ) {
					flagship.setMessage ( "mission11_scene05_step01", 7000 );
					curStep++;
				}									
				break;
				case 2:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					// Setting engine status to 0 and adding a BigBang object tied to the flagship
					// happen together, before the next message.
					flagship.engine.status = 0.0f;					
					globals.objects.InsertObject ( new BigBang ( flagship ) );
					flagship.setMessage ( "mission11_scene05_step02", 6000 );
					curStep++;
				}				
				break;
				case 3:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
					flagship.setMessage ( "mission11_scene05_step03", 6000 );
					curStep++;					
				}				
				break;
				case 4:
				moveCameraTarget ( flagship.Position + new Vector3 ( 0, -100, 0 ), 5, 10 );
				if ( flagship.RemainingMessageTime <= 0 ) {
				
				// This fade-out takes a duration of 8000 and a text key, and step 5 then waits on
				// cutScene.suspendTime.
				globals.cutScene.FadeOut ( 8000, "mission11_scene06_step04" );
				
				// Kick all ships except flagship and player ship
					foreach ( SpaceShip ship in globals.objects.Spaceships ) {
						// Removes every living ship except the flagship and the player ship; the
						// comparison uses Equals on each ship.
						if ( ship.isAlive && !ship.Equals ( flagship ) && !ship.Equals ( playerShip ) ) {
							ship.remove ();
						}
					}					
					// Step 5 waits until cutScene.suspendTime reaches 0 before ending the mission.
					curStep++;
				}
				break;
				case 5:
				// Dangerous: A cut-scene without fade in would end mission unexpectedly
				if ( globals.cutScene.suspendTime <= 0 ) {
					// Cut-scene end. Restore player cam control			
					globals.cutScene.stop ();
					// Calls the override below, which also grants the award, then shows the
					// credits screen.
					setMissionSuccess ();
					MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Credits);
					curStep++;
				}
				break;
				case 6:
				// Step 6 closes the final objective once, and curStep 7 then matches no case.
				destroyThirdKonsortiumWave.state = Objective.ObjectiveState._CLOSED;
				curStep++;
				break;
				}
			}
			
			// You Failed
			if ( !flagship.isAlive ) {
				// Checked last on every frame, so a flagship loss fails the mission at any stage,
				// including during cut-scenes.
				setMissionFailure ( Functions.getString( "mission11_failtext01" ) );
			}
		} 
		
		/// <summary>
		/// Toggle active rendering of all blockade ships
		/// </summary>
		/// <param name = "pIsActive">true = active rendering and logic; false = no rendering, now logic
		/// </param>
		private void setBlockadeActivity ( bool pIsActive )
		{
			// Sets isActive on both flankers and on every ship in the blockade battleship,
			// destroyer, defense and attacking-destroyer lists to the same value.
			flankingDestroyerLeft.isActive = pIsActive;
			flankingDestroyerRight.isActive = pIsActive;
			
			foreach ( SpaceShip ship in BlockadeBattleships )
				ship.isActive = pIsActive;
				
			foreach ( SpaceShip ship in BlockadeDestroyers )
				ship.isActive = pIsActive;
				
			foreach ( SpaceShip ship in BlockadeDefense )
				ship.isActive = pIsActive;
				
			foreach ( SpaceShip ship in attackingDestroyers )
				ship.isActive = pIsActive;
		}
		
		/// <summary>
		/// Spawns the outlaw base directly from the factory with the map entry's position and
		/// rotation, then spawns its escort through spawnShips.
		/// </summary>
		private void spawnOutlaws ()
		{
			// Last argument 1 matches the player's side, as for the flagship and its support.
			outlawBase = globals.shipFactory.CreateSpaceship ( ShipType.Outlaw_BigTransporter, map.GetShipByID ( "OutlawBase" ).mTranslation, 1 );
			outlawBase.rotation = map.GetShipByID ( "OutlawBase" ).mRotation;
			outlawBase.engine.RotationSpeed = 0.1f;
			outlawBase.pilotName = Functions.getString( "mission11_outlawbase" );
			outlawBase.aiBehaviour.aiSkill = 1.0f;
			outlawBase.hullArmor = 200000;
			outlawBase.systems [ 0 ].mountSystem ( new ShieldGenerator ( outlawBase, 1 ) );			
			outlawBase.aiBehaviour.setMoveToTarget ( map.GetMarkerByID ( "OutlawWP1" ).mTranslation );
			// MaxVel 6.0 is three times the 2.0 given to the flagship and destroyers.
			outlawBase.engine.MaxVel = 6.0f;
			outlawBase.prepareShip ();
			
			// Spawn fork
			outlawEscort = spawnShips ( map.GetShipsByID ( "OutlawEscort" ), 1 );
						
			foreach ( SpaceShip ship in outlawEscort ) {
				ship.aiBehaviour.aiSkill = 1.0f;
				for ( int i = 0; i < ship.weapons.Count; i++ )
					ship.mountWeapon ( i, getRandomWeapon ( ship.weapons [ i ], 1.0f ) );							
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1.0f ) );
				// Escorts head 500000 units along their local Z until the scene06 end gives them
				// an attack order.
				ship.aiBehaviour.setMoveToTarget ( ship.getDisplacedPosition ( new Vector3 ( 0, 0, -500000 ) ) );
				ship.prepareShip ();	
			}						
		}
		
		/// <summary>
		/// Creates a new list on each call and adds two allied bombers that attack
		/// attackingDestroyers[0] with secondary weapons.
		/// </summary>
		private void spawnMilitaryBombers ()
		{
			militaryBombers = new List<SpaceShip> ();
			// Spawn 2 military bombers as flagship escort
			for ( int i = 0; i <= 1; i++ ) {
				// i = 0 gives an offset of (1000, 0, -1000) and i = 1 gives (-1000, 0, -1000), one
				// bomber on each side of the flagship.
				SpaceShip bomber = globals.shipFactory.CreateSpaceship ( ShipType.MilitaryBomber, flagship.getDisplacedPosition ( new Vector3 ( 1000 - 2000 * i, 0, -1000 ) ), 1 );				
				bomber.aiBehaviour.aiSkill = 1.0f;
				// Doubles the hull armor that the factory gave the bomber.
				bomber.hullArmor *= 2;
				bomber.aiBehaviour.setDestroyTarget ( attackingDestroyers [ 0 ], WeaponTypes.Secondary );
				bomber.mountWeapon ( 0, new TorpedoLauncher ( bomber.weapons [ 0 ], 3, 3.0f ) );
				for ( int y = 1; y < bomber.weapons.Count; y++ )
					bomber.mountWeapon ( y, getRandomWeapon ( bomber.weapons [ y ], 1.0f ) );					
				bomber.systems [ 0 ].mountSystem ( new ShieldGenerator ( bomber, 1.0f ) );			
				bomber.prepareShip ();
				// Set after prepareShip; 5000 torpedoes is the same amount the Konsortium bombers
				// get.
				bomber.torpedos = 5000;
				militaryBombers.Add ( bomber );
			}
		}
		
		/// <summary>
		/// Spawns the bomber wave from the map with a torpedo launcher in slot 0 and weaker random
		/// weapons in the other slots, all aimed at the flagship.
		/// </summary>
		private void spawnKonsortiumBombers ()
		{
			// Konsortium bomberwave
			konsoritiumBomberWave = spawnShips ( map.GetShipsByID ( "KonsortiumBomber" ), 0 );
						
			foreach ( SpaceShip ship in konsoritiumBomberWave ) {
				ship.aiBehaviour.aiSkill = 0.5f;
				// Secondary weapons are used so that the torpedo launcher in slot 0 does the
				// attacking.
				ship.aiBehaviour.setDestroyTarget ( flagship, WeaponTypes.Secondary );
				ship.mountWeapon ( 0, new TorpedoLauncher ( ship.weapons [ 0 ], 3, 3.0f ) );
				for ( int i = 1; i < ship.weapons.Count; i++ )
					ship.mountWeapon ( i, getRandomWeapon ( ship.weapons [ i ], 0.075f ) );							
				ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 0.5f ) );
				ship.prepareShip ();	
				// Set after prepareShip, as in spawnMilitaryBombers.
				ship.torpedos = 5000;	
			}
		}
		
		/// <summary>
		/// Replaces each dead support ship in place with a new one of the same type, 800 units
		/// behind the flagship, then gives every entry a target, whether new or not.
		/// </summary>
		private void refillFlagShipSupport ( bool allBombersDead )
		{
			// Index i is also used on konsoritiumFirstWave, which relies on that list having at
			// least as many entries as flagShipSupport.
			for ( int i = 0; i < flagShipSupport.Count; i++ ) {					
				if ( !flagShipSupport [ i ].isAlive ) {
					// The replacement takes its type from the dead entry and is spawned with last
					// argument 1, like the original support.
					SpaceShip ship = globals.shipFactory.CreateSpaceship ( flagShipSupport [ i ].shipType, flagship.getDisplacedPosition ( new Vector3 ( 0, 0, -800 ) ), 1 );
					ship.rotation = flagship.rotation;
					ship.showTargetRect = true;
					for ( int z = 0; z < ship.weapons.Count; z++ )
						ship.mountWeapon ( z, getRandomWeapon ( ship.weapons [ z ], 1.0f ) );									
					ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 1.0f ) );
					ship.prepareShip ();
					flagShipSupport [ i ] = ship;
				} 
				// While bombers live, even-index escorts hunt the bomber wave and odd-index ones
				// hunt first-wave ship i; once allBombersDead is true, every escort hunts
				// first-wave ship i.
				if ( !allBombersDead ) {
					if ( i % 2 == 0 )
						flagShipSupport [ i ].aiBehaviour.setDestroyTarget ( konsoritiumBomberWave, WeaponTypes.Primary );
					else 
						flagShipSupport [ i ].aiBehaviour.setDestroyTarget ( konsoritiumFirstWave [ i ], WeaponTypes.Primary );
				} else 
					flagShipSupport [ i ].aiBehaviour.setDestroyTarget ( konsoritiumFirstWave [ i ], WeaponTypes.Primary );
			}
		}
		
		/// <summary>
		/// Replaces each dead first-wave ship with a new one of the same type, 10000 units from the
		/// player in a random direction on the XZ plane, then gives every entry a target.
		/// </summary>
		private void refillKonsortiumFirstWave ()
		{
			for ( int i = 0; i < konsoritiumFirstWave.Count; i++ ) {				
				if ( !konsoritiumFirstWave [ i ].isAlive ) {
					// A random whole number of degrees from rand.Next(0, 359) is converted to
					// radians.
					float angle = MathHelper.ToRadians ( globals.rand.Next ( 0, 359 ) );
					Vector3 direction = Vector3.Zero;
					// At 90 degrees, sin is 1 and cos is 0, so the offset is (-10000, 0, 0); at 0
					// degrees it is (0, 0, -10000).
					direction.X = -( float ) Math.Sin ( angle ) * 10000.0f;
					direction.Z = -( float ) Math.Cos ( angle ) * 10000.0f;
					// Spawned around the player's current position, so replacements arrive near
					// the fight rather than at the blockade.
					SpaceShip ship = globals.shipFactory.CreateSpaceship ( konsoritiumFirstWave [ i ].shipType, playerShip.Position + direction, 0 );
					ship.aiBehaviour.aiSkill = 0.5f;
					ship.showTargetRect = true;
					for ( int z = 0; z < ship.weapons.Count; z++ )
						ship.mountWeapon ( z, getRandomWeapon ( ship.weapons [ z ], 0.075f ) );									
					ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 0.5f ) );
					// Replacements get half the hull armor the factory gives, unlike the ships
					// from begin.
					ship.hullArmor /= 2f;
					ship.prepareShip ();
					konsoritiumFirstWave [ i ] = ship;
				}
				// Even indices attack the support ships and odd indices the player, the reverse of
				// the split used when the first cut-scene ends.
				if ( i % 2 == 0 )
					konsoritiumFirstWave [ i ].aiBehaviour.setDestroyTarget ( flagShipSupport, WeaponTypes.Primary );
				else 
					konsoritiumFirstWave [ i ].aiBehaviour.setDestroyTarget ( playerShip, WeaponTypes.Primary );
			}
		}
		
		/// <summary>
		/// Replaces dead bombers in place near a blockade battleship and returns true only when no
		/// entry was alive at the start of the call; one living bomber makes it return false.
		/// </summary>
		private bool refillKonsortiumBomberWave ( bool allBombersDead )
		{
			for ( int i = 0; i < konsoritiumBomberWave.Count; i++ ) {				
				if ( !konsoritiumBomberWave [ i ].isAlive ) {
					// The battleship index comes from rand.Next(1), and the bomber appears 1000
					// units along that ship's negative local Z.
					SpaceShip ship = globals.shipFactory.CreateSpaceship ( konsoritiumBomberWave [ i ].shipType, BlockadeBattleships [ globals.rand.Next ( 1 ) ].getDisplacedPosition ( new Vector3 ( 0, 0, -1000 ) ), 0 );
					ship.aiBehaviour.aiSkill = 0.5f;
					ship.mountWeapon ( 0, new TorpedoLauncher ( ship.weapons [ 0 ], 3, 3.0f ) );
					for ( int z = 1; z < ship.weapons.Count; z++ )
						ship.mountWeapon ( z, getRandomWeapon ( ship.weapons [ z ], 0.075f ) );									
					ship.systems [ 0 ].mountSystem ( new ShieldGenerator ( ship, 0.5f ) );
					ship.prepareShip ();
					ship.torpedos = 5000;
					konsoritiumBomberWave [ i ] = ship;
				} else 
					allBombersDead = false;
				// Reapplied every frame to every entry, so a replaced bomber also goes straight
				// for the flagship.
				konsoritiumBomberWave [ i ].aiBehaviour.setDestroyTarget ( flagship, WeaponTypes.Secondary );
			}
			// Returns the input value unchanged when the list is empty.
			return allBombersDead;
		}
		
		/// <summary>
		/// Runs on the bomber objective's Success event; setting curStep to 0 starts scene03 on the
		/// next update.
		/// </summary>
		public void OnBombersDestroyed ( object sender, EventArgs args )
		{
			destroyBombers.state = Objective.ObjectiveState._SUCCESS;
			curStep = 0;
		}
		
		/// <summary>
		/// Runs on the destroyer objective's Success event and starts scene04 the same way.
		/// </summary>
		public void OnDestroyerDestroyed ( object sender, EventArgs args )
		{
			destroyDestroyer.state = Objective.ObjectiveState._SUCCESS;
			curStep = 0;
		}
		
		/// <summary>
		/// Runs the base success handling first, then grants the award.
		/// </summary>
		public override void setMissionSuccess () {
			base.setMissionSuccess ();
			
			// Award "All missions completed"
			globals.award_manager.AchieveAward ( "allmissionscompleted" );
		}		
	}
}
