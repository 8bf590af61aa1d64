/*
 * Runs a scripted mission in which the player escorts a guide to two slow, heavily armored
 * transporters, helps defend them against three Konsortium waves, and then escapes. load builds
 * the player's ship, the guide and both transporters. update is then called repeatedly and drives
 * a chain of stages. Each stage is guarded by the state of one objective and stepped by the shared
 * curStep counter: numbered cutscene steps lead to a closing step that spawns the next enemy
 * group, gives AI orders and registers the next objective. Success callbacks set the objective to
 * _SUCCESS and reset curStep to 0, which starts the next stage, and each closing step marks its
 * own objective _CLOSED so that block is not entered again. The mission fails if a transporter
 * dies before the escape objective exists, or if the guide dies at any time.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace SpaceGame.Scenarios {

	/// <summary>
	/// Uses the curStep, timer, map, objectives, cutscene and camera helpers inherited from Mission
	/// to script the stages.
	/// </summary>
	class Mission07: Mission {

		// - objectives

		private Objective_GoTo gotoDefensePosition;
		/// <summary>
		/// Each Objective_Destroy is built from the list of enemy ships it tracks. These fields
		/// stay null until their stage opens, and update checks null versus non-null and the
		/// objective state to decide which stage is running.
		/// </summary>
		private Objective_Destroy destroyFirstKonsortiumWave;
		private Objective_Destroy destroySecondKonsortiumWave;
		private Objective_Destroy destroyThirdKonsortiumWave;
		/// <summary>
		/// Stays null until the last stage opens; while it is null, losing either transporter fails
		/// the mission.
		/// </summary>
		private Objective_GoTo gotoEscapePoint;



		// - enemy spaceships

		// konsortium
		private SpaceShip konsortiumDestroyer;
		/// <summary>
		/// The battle ships are spawned with showTargetRect off. The first three arrive with the
		/// third wave; the fourth is spawned only for the cutscene that follows it.
		/// </summary>
		private SpaceShip konsortiumBattleShip1, konsortiumBattleShip2, konsortiumBattleShip3, konsortiumBattleShip4;

		// first wave
		private List<SpaceShip> konsortiumFirstWave;
		
		// second wave
		private List<SpaceShip> konsortiumSecondWave;

		// third wave
		private List<SpaceShip> konsortiumThirdWave;
		/// <summary>
		/// The third destroy objective is built from this bomber list, not from
		/// konsortiumThirdWave, and dead bombers are replaced in their own slots.
		/// </summary>
		private List<SpaceShip> konsortiumThirdWaveBomber;



		// - player spaceships

		// outlaws
		private SpaceShip outlawGuide;
		/// <summary>
		/// Filled by spawnOutlawDefense when the intro ends. The guide is then appended, so loops
		/// over this list also reach the guide as its last entry.
		/// </summary>
		private List<SpaceShip> outlawsDefense;
		/// <summary>
		/// The two transporters whose survival decides failure until the escape objective exists.
		/// </summary>
		private SpaceShip outlawBase1, outlawBase2;


		// - lists

		private List<SpaceShip> combinedDefense;



		// - misc

		private SpaceShip playerShip;

		/// <summary>
		/// Makes the retreat radio call play only once after it is reset in load.
		/// </summary>
		private bool radio_escape_played;



		/// <summary>
		/// Passes mission number 7 to the base and places the map icon scaled by
		/// globals.resizeFactor; with a factor of 1.5 the icon sits at (900, 600).
		/// </summary>
		public Mission07(): base(7) {
			// description
			this.description = Functions.getString("mission07_briefing");

			// position in map
			this.mapPosition = new Vector2((int)Math.Round(600.0f * globals.resizeFactor), (int)Math.Round(400.0f * globals.resizeFactor));

			// mapfile
			this.mapFile = "Content\\Maps\\mission07";
		}



		// - load

		public override void load() {
			// load env
			base.load();

			// prepare variables
			// ships
			this.konsortiumDestroyer = null;
			// Ship and list references left over from an earlier run are cleared before new ships
			// are spawned below.
			this.konsortiumBattleShip1 = null;
			this.konsortiumBattleShip2 = null;
			this.konsortiumBattleShip3 = null;
			this.konsortiumFirstWave = null;
			this.konsortiumSecondWave = null;
			this.konsortiumThirdWave = null;
			this.konsortiumThirdWaveBomber = null;
			this.outlawGuide = null;
			this.outlawsDefense = null;
			this.outlawBase1 = null;
			this.outlawBase2 = null;

			// lists
			this.combinedDefense = null;

			// - misc
			this.radio_escape_played = false;

			// prepare player ship
			this.playerShip = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, map.GetMarkerByID("SpawnPoint").mTranslation, 1);
			// The player ship is created at the SpawnPoint marker with the same side value 1 that
			// outlaw ships get (Konsortium ships get 2). It is handed to assignShip, and then its
			// five weapon slots and six system slots are filled.
			assignShip(this.playerShip);
			this.playerShip.mountWeapon(0, new Laser(this.playerShip.weapons[0], 2, 1.0f));
			this.playerShip.mountWeapon(1, new Laser(this.playerShip.weapons[1], 2, 1.0f));
			this.playerShip.mountWeapon(2, new PlasmaGun(this.playerShip.weapons[2], 2, 1.0f, new AP()));
			this.playerShip.mountWeapon(3, new MissileLauncher(this.playerShip.weapons[3], 2, 1.0f));
			this.playerShip.mountWeapon(4, new FastGun(this.playerShip.weapons[4], 2, 1.0f, new AP()));
			this.playerShip.systems[0].mountSystem(new Afterburner(this.playerShip));
			this.playerShip.systems[1].mountSystem(new SupportGenerator(this.playerShip, 1));
			this.playerShip.systems[2].mountSystem(new ShieldGenerator(this.playerShip, 1.0f));
			this.playerShip.systems[3].mountSystem(new ShieldGenerator(this.playerShip, 1.0f));
			this.playerShip.systems[4].mountSystem(new ArmorPlates(this.playerShip, 1.0f));
			this.playerShip.systems[5].mountSystem(new MissileBay(this.playerShip, 1));
			// prepareShip runs after all mounts, as it does for the other ships here. The player
			// ship must exist before spawnBase below, which copies its engine MaxVel to the guide.
			this.playerShip.prepareShip();
			// add ship to players player yard
			globals.players[0].availableSpaceShips.Add(ShipType.ConsortiumInterceptor);

			// spawn Outlaw base
			this.spawnBase();




			// size
			this.levelSize = 50000.0f;
			// Builds the collision grid for the 50000-unit level size set just above.
			globals.collisionManager.CreateGrid(this.levelSize);

			// - hud
			globals.counter.isActive = false;
			// The score counter is configured but left inactive for this mission.
			globals.counter.countSpeed = 10;
			globals.counter.preText = "Score: ";
			globals.counter.font = globals.Titillium36;
		}



		// - begin

		public override void begin() {
			// Takes the ship the player currently flies from globals.players[0], so camera work,
			// messages and enemy targeting refer to that ship.
			this.playerShip = globals.players[0].ship;
			base.begin();
		}



		// - update

		public override void update() {
			//update when not finished
			if (this.destroyFirstKonsortiumWave == null) {

				// - intro
				switch (this.curStep) {
					// A curStep of -1 is handled as a skip. It fades out, jumps to step 8 (which
					// waits for the fade and stops the cutscene), and clears both pending
					// messages.
					case -1:
						// skip switch
						globals.cutScene.FadeOut();
						this.curStep = 8;
						this.outlawGuide.setMessage("", 0.0f);
						this.outlawBase2.setMessage("", 0.0f);
						break;

					// Starts the intro cutscene and puts the player at offset (-100, 0, 100) from
					// the guide. Both fly toward the OutlawsBase marker, the player toward the
					// same offset from it, so they arrive side by side.
					case 0:
						// prepare states
						globals.cutScene.start(false, false, true);
						
						// prepare ships
						this.outlawGuide.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, new Vector3(0, MathHelper.ToRadians(0.0f), 0));
						this.playerShip.setPosition(this.outlawGuide.getDisplacedPosition(new Vector3(-100, 0, 100)), new Vector3(0, MathHelper.ToRadians(0.0f), 0));
						this.playerShip.aiBehaviour.setMoveToTarget(map.GetMarkerByID("OutlawsBase").mTranslation + new Vector3(-100, 0, 100));
						this.outlawGuide.aiBehaviour.setMoveToTarget(map.GetMarkerByID("OutlawsBase").mTranslation);
					
						// prepare camera
						this.setCameraPosition(this.outlawGuide.getDisplacedPosition(new Vector3(150, 100, -250)));
						this.setCameraTarget(this.outlawGuide.Position);

						// prepare counter
						this.timer = 2000;

						// next step
						this.curStep++;
						break;
					// Follows the guide with the camera until timer, set to 2000 in step 0,
					// reaches zero or below; then the guide's first line starts.
					case 1:
						// update camera
						this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
						this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(150, 100, -250)), 10.0f, 10.0f);

						// next step on delay
						if (this.timer <= 0) {
							this.outlawGuide.setMessage("mission07_scene01_step01", 4000.0f);
							this.curStep++;
						}
						break;
					// Message steps advance only when the speaking ship's RemainingMessageTime is
					// zero or below, so each line finishes before the next begins.
					case 2:
						// update camera
						this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
						this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(150, 100, -250)), 10.0f, 10.0f);

						// next
						if (this.outlawGuide.RemainingMessageTime <= 0) {
							this.outlawGuide.setMessage("mission07_scene01_step02", 4000.0f);
							this.curStep++;
						}
						break;
					// While the guide speaks, the camera rises toward a height of 1000 above it
					// and the field of view narrows toward 5. On advance, the FOV is set back to
					// 45 and the view cuts to the first transporter.
					case 3:
						// update camera
						this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
						this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(150, 1000, -250)), 0.1f, 10.0f);
						this.moveCameraFOV(5.0f, 0.1f);

						// next
						if (this.outlawGuide.RemainingMessageTime <= 0) {
							// update camera
							this.setCameraFOV(45.0f);
							this.setCameraPosition(this.outlawBase1.getDisplacedPosition(new Vector3(400, 300, -950)));
							this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));

							// next
							this.outlawBase1.setMessage("mission07_scene01_step03", 5000.0f);
							this.curStep++;
						}
						break;
					// The camera is hard-set on every update here rather than moved, holding a
					// fixed view of the transporter while it speaks.
					case 4:
						// update camera
						this.setCameraPosition(this.outlawBase1.getDisplacedPosition(new Vector3(400, 300, -950)));
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene01_step04", 6000.0f);
							this.curStep++;
						}
						break;
					// Steps 5 and 6 drift the camera toward offset (800, 200, 950) of the
					// transporter, on the side opposite the earlier (400, 300, -950) view.
					case 5:
						// update camera
						this.moveCamera(this.outlawBase1.getDisplacedPosition(new Vector3(800, 200, 950)), 0.1f, 10.0f);
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene01_step05", 6000.0f);
							this.curStep++;
						}
						break;
					case 6:
						// update camera
						this.moveCamera(this.outlawBase1.getDisplacedPosition(new Vector3(800, 200, 950)), 0.1f, 10.0f);
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							// update camera
							this.setCameraPosition(this.outlawGuide.getDisplacedPosition(new Vector3(150, 150, 350)));
							this.setCameraTarget(this.outlawGuide.Position);

							// next
							this.outlawGuide.setMessage("mission07_scene01_step06", 6000.0f);
							this.curStep++;
						}
						break;
					// When the guide's last line ends the cutscene fades out; step 8 waits until
					// isFadingOut is false before stopping it, so the fade is never cut short.
					case 7:
						// update camera
						this.moveCameraTarget(this.outlawGuide.Position, 6.0f, 50.0f);
						this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(150, 150, 350)), 6.0f, 50.0f);

						// next
						if (this.outlawGuide.RemainingMessageTime <= 0) {
							globals.cutScene.FadeOut();
							this.curStep++;
						}
						break;
					case 8:
						// wait for the fade out is completed
						if (!globals.cutScene.isFadingOut) {
							globals.cutScene.stop();
							this.curStep++;
						}
						break;


					// Sets up the first fight. Guide and player are moved to the OutlawsBase
					// marker and keep their rotation. The player's scripted AI behaviour is
					// replaced with a fresh one and throttle is set to full. The defenders are
					// then spawned.
					case 9:
						// after cut scene is stopped

						// prepare states
						globals.cutScene.stop();

						// prepare ships
						this.outlawGuide.setPosition(map.GetMarkerByID("OutlawsBase").mTranslation, this.outlawGuide.rotation);
						this.playerShip.setPosition(map.GetMarkerByID("OutlawsBase").mTranslation + new Vector3(-100, 0, 100), this.playerShip.rotation);
						this.playerShip.aiBehaviour = new AIBehaviour(this.playerShip, 0);
						this.playerShip.Throttle = 1.0f;

						// spawn ships
						this.spawnOutlawDefense();

						// create a combination of all defense ships
						this.outlawsDefense.Add(this.outlawGuide);

						// create defense list
						this.combinedDefense = new List<SpaceShip>(this.outlawsDefense);
						// combinedDefense copies outlawsDefense (guide included) and adds both
						// transporters and the player ship. It must be built before
						// spawnKonsortiumFirstWave, because those ships take this list as their
						// target.
						this.combinedDefense.Add(this.outlawBase1);
						this.combinedDefense.Add(this.outlawBase2);
						this.combinedDefense.Add(globals.players[0].ship);

						// next
						this.spawnKonsortiumFirstWave();

						// create objective
						// order outlaws to destroy konsortium ships
						foreach (SpaceShip sh in this.outlawsDefense) {
							sh.aiBehaviour.setDestroyTarget(this.konsortiumFirstWave, WeaponTypes.Primary);
						}
						this.outlawGuide.aiBehaviour.setDestroyTarget(this.konsortiumFirstWave, WeaponTypes.Primary);

						// create objective
						this.destroyFirstKonsortiumWave = new Objective_Destroy(Functions.getString("mission07_objective1"), true, this.konsortiumFirstWave);
						// OnFirstKonsortiumWaveDestroyed sets this objective to _SUCCESS and
						// curStep to 0, which hands control to the next block.
						this.destroyFirstKonsortiumWave.Success += new Objective.ObjectiveSuccessListener(this.OnFirstKonsortiumWaveDestroyed);
						this.objectives.Add(this.destroyFirstKonsortiumWave);
						this.destroyFirstKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;

						// next
						this.curStep++;
						// From now on the intro block is not entered because
						// destroyFirstKonsortiumWave is non-null. The curStep value left behind
						// does nothing until a success callback resets it.
						break;
				}
			}
			
			// kill konsortium first wave
			if (this.destroyFirstKonsortiumWave != null && this.destroyFirstKonsortiumWave.state == Objective.ObjectiveState._SUCCESS) {
				// Entered while the first objective is _SUCCESS; its closing step sets it to
				// _CLOSED, which ends this block.
				switch (this.curStep) {
					// A skip jumps straight to the closing step 5 and clears the messages of the
					// ships that speak in this scene.
					case -1:
						// skip switch
						this.curStep = 5;
						this.outlawBase1.setMessage("", 0.0f);
						this.playerShip.setMessage("", 0.0f);
						break;

					// Stops the player for the cutscene by zeroing both throttle and current
					// velocity.
					case 0:
						// prepare states
						globals.cutScene.start(false, false, true);

						// prepare ships
						this.playerShip.Throttle = 0.0f;
						this.playerShip.CurVel = 0.0f;

						// prepare camera
						this.setCameraPosition(this.outlawBase1.getDisplacedPosition(new Vector3(400, 300, -950)));
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));

						// prepare counter
						this.timer = 2000;

						// next step
						this.curStep++;
						break;
					// Waits for timer with an early break out of the case instead of wrapping the
					// advance in an if; the effect is the same wait until timer reaches zero.
					case 1:
						// update counter
						if (this.timer > 0) {
							// stop switch
							break;
						}
						
						// next step
						this.outlawBase1.setMessage("mission07_scene02_step01", 5000.0f);
						this.curStep++;
						break;
					// From this step the camera drifts toward offset (800, 200, 950) of the
					// transporter while it speaks.
					case 2:
						// update camera
						this.moveCamera(this.outlawBase1.getDisplacedPosition(new Vector3(800, 200, 950)), 0.1f, 10.0f);

						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene02_step02", 5000.0f);
							this.curStep++;
						}
						break;
					case 3:
						// update camera
						this.moveCamera(this.outlawBase1.getDisplacedPosition(new Vector3(800, 200, 950)), 0.1f, 10.0f);

						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							// prepare camera
							this.setCameraPosition(this.playerShip.getDisplacedPosition(new Vector3(100, 100, -150)));
							this.setCameraTarget(this.playerShip.Position);

							// next step
							this.playerShip.setMessage("mission07_scene02_step03", 4000.0f);
							this.curStep++;
						}
						break;
					// The camera follows the player toward offset (-100, 100, -150), which is the
					// X-mirror of the (100, 100, -150) position set when this step began.
					case 4:
						// update camera
						this.moveCameraTarget(this.playerShip.Position, 6.0f, 50.0f);
						this.moveCamera(this.playerShip.getDisplacedPosition(new Vector3(-100, 100, -150)), 0.1f, 50.0f);

						// next step
						if (this.playerShip.RemainingMessageTime <= 0) {
							this.curStep++;
						}
						break;


					// Closing step. The destroyer is spawned with 100000 hull armor, max velocity
					// 2 and a hidden target rect, all set before prepareShip, and is sent to
					// StopPoint1.
					case 5:
						// after cut scene is stopped

						// prepare states
						globals.cutScene.stop();
						this.destroyFirstKonsortiumWave.state = Objective.ObjectiveState._CLOSED;

						// spawn destroyer
						this.konsortiumDestroyer = this.spawnShip(map.GetShipByID("KonsortiumDestroyer"), 2);
						this.konsortiumDestroyer.hullArmor = 100000;
						this.konsortiumDestroyer.engine.MaxVel = 2.0f;
						this.konsortiumDestroyer.showTargetRect = false;
						this.konsortiumDestroyer.prepareShip();
						this.konsortiumDestroyer.aiBehaviour.setMoveToTarget(map.GetMarkerByID("StopPoint1").mTranslation);

						// spawn konsortium second wave
						this.spawnKonsortiumScoundWave();

						// create objective
						// order outlaws to destroy konsortium ships
						foreach (SpaceShip sh in this.outlawsDefense) {
							// The defenders, guide included, are retargeted from the first wave to
							// the second wave.
							sh.aiBehaviour.setDestroyTarget(this.konsortiumSecondWave, WeaponTypes.Primary);
						}
						this.outlawGuide.aiBehaviour.setDestroyTarget(this.konsortiumSecondWave, WeaponTypes.Primary);

						// create objective
						this.destroySecondKonsortiumWave = new Objective_Destroy(Functions.getString("mission07_objective2"), true, this.konsortiumSecondWave);
						// OnSecondKonsortiumWaveDestroyed sets this objective to _SUCCESS and
						// resets curStep to 0 for the next block.
						this.destroySecondKonsortiumWave.Success += new Objective.ObjectiveSuccessListener(this.OnSecondKonsortiumWaveDestroyed);
						this.objectives.Add(this.destroySecondKonsortiumWave);
						this.destroySecondKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;
						
						// next
						this.curStep++;
						// curStep now holds a value that only matters after the next callback sets
						// it back to 0; without that reset the next cutscene would start partway
						// through.
						break;
				}
			}

			// kill konsortium second wave
			if (this.destroySecondKonsortiumWave != null && this.destroySecondKonsortiumWave.state == Objective.ObjectiveState._SUCCESS) {
				// After step 0 this cutscene does not move the camera; the view stays on the
				// transporter while its two lines play.
				switch (this.curStep) {
					case -1:
						// skip switch
						this.curStep = 4;
						this.outlawBase1.setMessage("", 0.0f);
						break;

					case 0:
						// prepare states
						globals.cutScene.start(false, false, true);
						
						// prepare ships
						this.playerShip.Throttle = 0.0f;
						this.playerShip.CurVel = 0.0f;

						// prepare camera
						this.setCameraPosition(this.outlawBase1.getDisplacedPosition(new Vector3(400, 300, -950)));
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));
						
						// prepare counter
						this.timer = 2000;

						// next step
						this.curStep++;
						break;
					case 1:
						// update counter
						if (this.timer > 0) {
							// stop switch
							break;
						}
						
						// next step
						this.outlawBase1.setMessage("mission07_scene03_step01", 6000.0f);
						this.curStep++;
						break;
					case 2:
						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene03_step02", 5000.0f);
							this.curStep++;
						}
						break;

					case 3:
						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.curStep++;
						}
						break;

					// Closing step. Each outlawsDefense entry, guide included as the last one, is
					// sent to the marker "DefensePosition" plus its index; with four entries this
					// looks up DefensePosition0 to DefensePosition3.
					case 4:
						// after cut scene is stopped

						// prepare states
						globals.cutScene.stop();
						this.destroySecondKonsortiumWave.state = Objective.ObjectiveState._CLOSED;

						// order outlaws to go to defense position
						for (int i = 0; i < this.outlawsDefense.Count; i++) {
							this.outlawsDefense[i].aiBehaviour.setMoveToTarget(map.GetMarkerByID("DefensePosition" + i.ToString()).mTranslation);
						}

						// prepare new objective: go to defense position
						this.gotoDefensePosition = new Objective_GoTo(Functions.getString("mission07_objective3"), true, map.GetMarkerByID("DefensePositionPlayer").mTranslation, 600.0f, true);
						// The go-to objective targets the DefensePositionPlayer marker.
						// OnDefensePositionReached sets it to _SUCCESS and resets curStep.
						this.gotoDefensePosition.Success += new Objective.ObjectiveSuccessListener(this.OnDefensePositionReached);
						this.objectives.Add(this.gotoDefensePosition);
						this.gotoDefensePosition.state = Objective.ObjectiveState._UNRESOLVED;

						// next
						this.curStep++;
						break;
				}
			}

			// reach defense position
			if (this.gotoDefensePosition != null && this.gotoDefensePosition.state == Objective.ObjectiveState._SUCCESS) {
				// Defense briefing: the transporter speaks three lines, then the guide speaks
				// while the camera target swings to it and the FOV moves toward 15.
				switch (this.curStep) {
					case -1:
						// skip switch
						this.curStep = 6;
						this.outlawBase1.setMessage("", 0.0f);
						break;

					case 0:
						// prepare states
						globals.cutScene.start(false, false, true);
						
						// prepare ships
						this.playerShip.Throttle = 0.0f;
						this.playerShip.CurVel = 0.0f;

						// prepare camera
						this.setCameraPosition(this.outlawBase1.getDisplacedPosition(new Vector3(400, 300, -950)));
						this.setCameraTarget(this.outlawBase1.Position + new Vector3(0.0f, -100.0f, 0.0f));
						
						// prepare counter
						this.timer = 2000;

						// next step
						this.curStep++;
						break;
					case 1:
						// update counter
						if (this.timer > 0) {
							// stop switch
							break;
						}
						
						// next step
						this.outlawBase1.setMessage("mission07_scene03_step03", 6000.0f);
						this.curStep++;
						break;
					case 2:
						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene03_step04", 5000.0f);
							this.curStep++;
						}
						break;
					case 3:
						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene03_step05", 5000.0f);
							this.curStep++;
						}
						break;
					case 4:
						// next step
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawGuide.setMessage("mission07_scene03_step06", 5000.0f);
							this.curStep++;
						}
						break;
					case 5:
						// update camera
						this.moveCameraTarget(this.outlawGuide.Position, 1.0f, 10.0f);
						this.moveCameraFOV(15.0f, 1.0f);

						// next
						if (this.outlawGuide.RemainingMessageTime <= 0) {
							this.curStep++;
						}
						break;


					// Closing step. The third wave and its battle ships are spawned, and both
					// transporters are sent toward their escape points.
					case 6:
						// after cut scene is stopped

						// prepare states
						globals.cutScene.stop();
						this.gotoDefensePosition.state = Objective.ObjectiveState._CLOSED;

						// spawn konsortium third wave
						this.spawnKonsortiumThirdWave();

						// create objective
						// order outlaws to destroy konsortium ships
						foreach (SpaceShip sh in this.outlawsDefense) {
							// The loop also gives the guide the bomber list, but the guide's order
							// right after it overrides this, so only the guide goes after the
							// attackers.
							sh.aiBehaviour.setDestroyTarget(this.konsortiumThirdWaveBomber, WeaponTypes.Primary);
						}
						this.outlawGuide.aiBehaviour.setDestroyTarget(this.konsortiumThirdWave, WeaponTypes.Primary);

						// order bases to go to their escape points
						this.outlawBase1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapePoint1").mTranslation);
						this.outlawBase2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapePoint2").mTranslation);

						// create objective
						this.destroyThirdKonsortiumWave = new Objective_Destroy(Functions.getString("mission07_objective4"), true, this.konsortiumThirdWaveBomber);
						// This objective tracks the bomber list, but update also marks it _SUCCESS
						// directly once both transporters reach their escape points.
						this.destroyThirdKonsortiumWave.Success += new Objective.ObjectiveSuccessListener(this.OnThirdKonsortiumWaveDestroyed);
						this.objectives.Add(this.destroyThirdKonsortiumWave);
						this.destroyThirdKonsortiumWave.state = Objective.ObjectiveState._UNRESOLVED;

						// next
						this.curStep++;
						break;
				}
			}

			// kill konsortium third wave
			if (this.destroyThirdKonsortiumWave != null && this.destroyThirdKonsortiumWave.state == Objective.ObjectiveState._UNRESOLVED) {
				// add new attackers
				for (int i = 0; i < this.konsortiumThirdWave.Count; i++) {
					// While the third objective is _UNRESOLVED, each dead attacker is replaced in
					// its slot on every update, so the wave never shrinks. The stage ends instead
					// when both transporters are within 400 units of EscapePoint1 and
					// EscapePoint2, which sets _SUCCESS and resets curStep to 0.
					if (!this.konsortiumThirdWave[i].isAlive) {
						this.addNewKonsortiumThirdWave(i);
					}
				}

				// add new bomber
				for (int i = 0; i < this.konsortiumThirdWaveBomber.Count; i++) {
					// Dead bombers are refilled the same way, so the bomber list keeps its full
					// count while the transporters travel.
					if (!this.konsortiumThirdWaveBomber[i].isAlive) {
						this.addNewKonsortiumThirdWaveBomber(i);
					}
				}

				// check for success
				if (Vector3.Distance(this.outlawBase1.Position, map.GetMarkerByID("EscapePoint1").mTranslation) < 400.0f && Vector3.Distance(this.outlawBase2.Position, map.GetMarkerByID("EscapePoint2").mTranslation) < 400.0f) {
					// objective is succeed
					this.destroyThirdKonsortiumWave.state = Objective.ObjectiveState._SUCCESS;

					// reactivate objective seach
					this.curStep = 0;
				}
			}

			// after kill konsortium third wave
			if (this.destroyThirdKonsortiumWave != null && this.destroyThirdKonsortiumWave.state == Objective.ObjectiveState._SUCCESS) {
				// Cutscene after the escape. The fourth battle ship is spawned in step 0 before
				// the camera is aimed at it, because the camera calls read its position.
				switch (this.curStep) {
					case -1:
						// skip switch
						this.curStep = 5;
						this.outlawBase1.setMessage("", 0.0f);
						break;

					case 0:
						// prepare states
						globals.cutScene.start(false, false, true);

						// spawn ships
						this.spawnKonsortiumBattleShip4();

						// prepare ships
						this.playerShip.Throttle = 0.0f;
						this.playerShip.CurVel = 0.0f;

						// prepare camera
						this.setCameraPosition(this.konsortiumBattleShip4.getDisplacedPosition(new Vector3(400, 300, 950)));
						this.setCameraTarget(this.konsortiumBattleShip4.Position + new Vector3(0.0f, -100.0f, 0.0f));
						
						// prepare counter
						this.timer = 2000;

						// next step
						this.curStep++;
						break;
					case 1:
						// update camera
						this.moveCamera(this.konsortiumBattleShip4.getDisplacedPosition(new Vector3(400, 300, 950)), 10.0f, 10.0f);
						// The camera keeps a fixed offset of (400, 300, 950) from the battle ship.
						// Once the transporter starts speaking, the camera target shifts from the
						// battle ship to the transporter.
						this.moveCameraTarget(this.konsortiumBattleShip4.Position + new Vector3(0.0f, -100.0f, 0.0f), 10.0f, 10.0f);

						// next step on delay
						if (this.timer <= 0) {
							this.outlawBase1.setMessage("mission07_scene04_step01", 4000.0f);
							this.curStep++;
						}
						break;
					case 2:
						// update camera
						this.moveCamera(this.konsortiumBattleShip4.getDisplacedPosition(new Vector3(400, 300, 950)), 10.0f, 10.0f);
						this.moveCameraTarget(this.outlawBase1.Position, 0.1f, 10.0f);

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene04_step02", 4000.0f);
							this.curStep++;
						}
						break;
					case 3:
						// update camera
						this.moveCamera(this.konsortiumBattleShip4.getDisplacedPosition(new Vector3(400, 300, 950)), 10.0f, 10.0f);
						this.moveCameraTarget(this.outlawBase1.Position, 0.1f, 10.0f);

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {
							this.outlawBase1.setMessage("mission07_scene04_step03", 4000.0f);
							this.curStep++;
						}
						break;
					case 4:
						// update camera
						this.moveCamera(this.konsortiumBattleShip4.getDisplacedPosition(new Vector3(400, 300, 950)), 10.0f, 10.0f);
						this.moveCameraTarget(this.outlawBase1.Position, 0.1f, 10.0f);

						// next
						if (this.outlawBase1.RemainingMessageTime <= 0) {							
							this.curStep++;
						}
						break;


					// Closing step. It opens the final go-to objective at EscapePoint_Player and
					// sends the guide to a point offset by (150, 0, -100) from that marker.
					case 5:
						// after cut scene is stopped

						// prepare states
						globals.cutScene.stop();
						this.destroyThirdKonsortiumWave.state = Objective.ObjectiveState._CLOSED;

						// create objective: go to escape point
						this.gotoEscapePoint = new Objective_GoTo(Functions.getString("mission07_objective5"), true, map.GetMarkerByID("EscapePoint_Player").mTranslation, 200.0f, true);
						this.gotoEscapePoint.Success += new Objective.ObjectiveSuccessListener(this.OnEscapePointReached);
						this.objectives.Add(this.gotoEscapePoint);
						this.gotoEscapePoint.state = Objective.ObjectiveState._UNRESOLVED;
						this.outlawGuide.aiBehaviour.setMoveToTarget(map.GetMarkerByID("EscapePoint_Player").mTranslation + new Vector3(150, 0, -100));

						// next
						this.curStep++;
						break;
				}
			}

			// player is on the way
			if (this.gotoEscapePoint != null &&  this.gotoEscapePoint.state == Objective.ObjectiveState._UNRESOLVED && globals.cutScene.state == CutScene.CutSceneState.none && !this.radio_escape_played) {
				// Plays the retreat radio call once the escape objective is open and no cutscene
				// runs; radio_escape_played blocks repeats on later updates.
				outlawBase1.playRadioMessage("story_retreat", true);
				this.radio_escape_played = true;
			}
			
			// reach escape point
			if (this.gotoEscapePoint != null && this.gotoEscapePoint.state == Objective.ObjectiveState._SUCCESS) {
				// only while the player is still alive
				if (this.playerShip.isAlive) {
					// After the escape point is reached, the player's ship is made invincible, and
					// the outro steps run only while playerShip is alive.
					globals.players[0].ship.isInvincible = true;

					switch (this.curStep) {
						case -1:
							// skip switch
							this.curStep = 4;
							this.outlawBase1.setMessage("", 0.0f);
							break;

						// Outro. Guide and player are moved back to SpawnPoint, the player at
						// offset (-100, 0, 100) from the guide with the guide's rotation. Both are
						// ordered toward an offset of (0, 0, -100000) from their own position.
						case 0:
							// prepare states
							globals.cutScene.start(false, false, true);

							// prepare ships
							this.outlawGuide.setPosition(map.GetMarkerByID("SpawnPoint").mTranslation, this.outlawGuide.rotation);
							this.playerShip.setPosition(this.outlawGuide.getDisplacedPosition(new Vector3(-100, 0, 100)), this.outlawGuide.rotation);
							this.playerShip.aiBehaviour.setMoveToTarget(this.playerShip.getDisplacedPosition(new Vector3(0, 0, -100000)));
							this.outlawGuide.aiBehaviour.setMoveToTarget( this.outlawGuide.getDisplacedPosition(new Vector3(0, 0, -100000)));
					
							// prepare camera
							this.setCameraPosition(this.outlawGuide.getDisplacedPosition(new Vector3(-150, 100, 250)));
							this.setCameraTarget(this.outlawGuide.Position);

							// prepare counter
							this.timer = 2000;

							// next step
							this.curStep++;
							break;
						case 1:
							// update camera
							this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
							this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(-150, 100, 250)), 10.0f, 10.0f);

							// next step on delay
							if (this.timer <= 0) {
								this.outlawGuide.setMessage("mission07_scene05_step01", 4000.0f);
								this.curStep++;
							}
							break;
						case 2:
							// update camera
							this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
							this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(-150, 100, 250)), 10.0f, 10.0f);

							// next
							if (this.outlawGuide.RemainingMessageTime <= 0) {
								this.outlawGuide.setMessage("mission07_scene05_step02", 4000.0f);
								this.curStep++;
							}
							break;
						case 3:
							// update camera
							this.moveCameraTarget(this.outlawGuide.Position, 10.0f, 10.0f);
							this.moveCamera(this.outlawGuide.getDisplacedPosition(new Vector3(-150, 100, 250)), 10.0f, 10.0f);

							// next
							if (this.outlawGuide.RemainingMessageTime <= 0) {
								// next step
								this.curStep++;
							}
							break;


						// Setting _CLOSED here, together with the cutscene state returning to
						// none, is what the success check below waits for, so the outro finishes
						// before success.
						case 4:
							// after cut scene is stopped

							// prepare states
							globals.cutScene.stop();
							this.gotoEscapePoint.state = Objective.ObjectiveState._CLOSED;

							// next
							this.curStep++;
							break;
					}
				}
			}

			// cutscene done -> success
			if (this.gotoEscapePoint != null && this.gotoEscapePoint.state == Objective.ObjectiveState._CLOSED && globals.cutScene.state == CutScene.CutSceneState.none) {
				this.setMissionSuccess();
			}

			// check if mission failed (e.g. an outlaw ship destroyed)
			if (this.gotoEscapePoint == null) {
				// Transporter loss counts only while gotoEscapePoint is null, meaning before the
				// escape stage opens.
				if (!this.outlawBase1.isAlive || !this.outlawBase2.isAlive) {
					this.setMissionFailure(Functions.getString("mission07_failtext01"));
				}
			}

			// guide destroyed
			if (!this.outlawGuide.isAlive) {
				// The guide must survive through every stage, including the outro.
				this.setMissionFailure(Functions.getString("mission07_failtext02"));
			}

			// update env
			base.update();
		}



		// - spawn

		private void spawnKonsortiumBattleShip4() {
			// Spawned with the Konsortium side value 2 and sent to StopPoint5. It gets a 5.0
			// shield generator in system slot 0 and a hidden target rect before prepareShip.
			this.konsortiumBattleShip4 = this.spawnShip(map.GetShipByID("KonsortiumBattleShip4"), 2);
			this.konsortiumBattleShip4.aiBehaviour.setMoveToTarget(map.GetMarkerByID("StopPoint5").mTranslation);
			this.konsortiumBattleShip4.systems[0].mountSystem(new ShieldGenerator(this.konsortiumBattleShip4, 5.0f));
			this.konsortiumBattleShip4.showTargetRect = false;
			this.konsortiumBattleShip4.prepareShip();
		}

		private void addNewKonsortiumThirdWaveBomber(int i) {
			// Places the ship on a ring of radius 10000 around the player's current position. A
			// random whole degree from 0 to 358 (Next excludes its upper bound) is turned into
			// radians, then X = -sin and Z = -cos of it, times 10000. For 90 degrees this gives X
			// = -10000 and Z about 0, at the player's height.
			float degree_angle = (float)MathHelper.ToRadians(globals.rand.Next(0, 359));
			Vector3 randomPosition = Vector3.Zero;
			randomPosition.X = -(float)Math.Sin(degree_angle) * 10000;
			randomPosition.Z = -(float)Math.Cos(degree_angle) * 10000;

			SpaceShip sp = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumBomber, globals.players[0].ship.Position + randomPosition, 2);
			sp.aiBehaviour.aiSkill = 0.8f;
			// Replacement bombers attack only outlawBase1, using secondary weapons.
			sp.aiBehaviour.setDestroyTarget(this.outlawBase1, WeaponTypes.Secondary);
			for (int j = 0; j < sp.weapons.Count; j++) {
				sp.mountWeapon(j, this.getRandomWeapon(sp.weapons[j], 1.0f));
			}
			sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
			// Every slot first receives a random weapon, then slot 0 is overwritten with a guided
			// missile launcher; missiles_guided is set after prepareShip.
			sp.mountWeapon(0, new MissileLauncherGuided(sp.weapons[0], 3, 3.0f));
			sp.prepareShip();
			sp.missiles_guided = 5000;

			// Writes into the existing slot, so the list keeps its length and index i keeps its
			// role while update loops over it.
			this.konsortiumThirdWaveBomber[i] = sp;
		}

		/// <summary>
		/// Uses the same ring placement as the bomber replacement. Even indices target
		/// outlawsDefense and odd indices target the player ship, matching
		/// spawnKonsortiumThirdWave, so slot 0 hunts defenders and slot 1 hunts the player.
		/// </summary>
		private void addNewKonsortiumThirdWave(int i) {
			float degree_angle = (float)MathHelper.ToRadians(globals.rand.Next(0, 359));
			Vector3 randomPosition = Vector3.Zero;
			randomPosition.X = -(float)Math.Sin(degree_angle) * 10000;
			randomPosition.Z = -(float)Math.Cos(degree_angle) * 10000;
			SpaceShip sp = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumInterceptor, globals.players[0].ship.Position + randomPosition, 2);
			sp.aiBehaviour.aiSkill = 0.8f;
			if (i % 2 == 0) {
				sp.aiBehaviour.setDestroyTarget(this.outlawsDefense, WeaponTypes.Primary);
			} else {
				sp.aiBehaviour.setDestroyTarget(this.playerShip, WeaponTypes.Primary);
			}
			for (int j = 0; j < sp.weapons.Count; j++) {
				sp.mountWeapon(j, getRandomWeapon(sp.weapons[j], 1.0f));
			}
			sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
			sp.prepareShip();

			// Replaces slot i in place while update iterates the list by index; the count does not
			// change.
			this.konsortiumThirdWave[i] = sp;
		}
		
		/// <summary>
		/// Spawns three battle ships, each with a 5.0 shield generator and a move order to its own
		/// StopPoint, then the attackers and bombers from their map groups.
		/// </summary>
		private void spawnKonsortiumThirdWave() {
			// - spawn battle ships
			this.konsortiumBattleShip1 = this.spawnShip(map.GetShipByID("KonsortiumBattleShip1"), 2);
			this.konsortiumBattleShip1.aiBehaviour.setMoveToTarget(map.GetMarkerByID("StopPoint2").mTranslation);
			this.konsortiumBattleShip1.systems[0].mountSystem(new ShieldGenerator(this.konsortiumBattleShip1, 5.0f));
			this.konsortiumBattleShip1.showTargetRect = false;
			this.konsortiumBattleShip1.prepareShip();
			
			this.konsortiumBattleShip2 = this.spawnShip(map.GetShipByID("KonsortiumBattleShip2"), 2);
			this.konsortiumBattleShip2.aiBehaviour.setMoveToTarget(map.GetMarkerByID("StopPoint3").mTranslation);
			this.konsortiumBattleShip2.systems[0].mountSystem(new ShieldGenerator(this.konsortiumBattleShip2, 5.0f));
			this.konsortiumBattleShip2.showTargetRect = false;
			this.konsortiumBattleShip2.prepareShip();
			
			this.konsortiumBattleShip3 = this.spawnShip(map.GetShipByID("KonsortiumBattleShip3"), 2);
			this.konsortiumBattleShip3.aiBehaviour.setMoveToTarget(map.GetMarkerByID("StopPoint4").mTranslation);
			this.konsortiumBattleShip3.systems[0].mountSystem(new ShieldGenerator(this.konsortiumBattleShip3, 5.0f));
			this.konsortiumBattleShip3.showTargetRect = false;
			this.konsortiumBattleShip3.prepareShip();

			// - spawn attackers
			this.konsortiumThirdWave = this.spawnShips(map.GetShipsByID("KonsortiumThirdWave"), 2);
			for (int i = 0; i < this.konsortiumThirdWave.Count; i++) {
				this.konsortiumThirdWave[i].aiBehaviour.aiSkill = 0.8f;
				// Even indices attack the defenders and odd indices attack the player ship; with
				// five attackers, indices 0, 2 and 4 go after the defenders and 1 and 3 after the
				// player.
				if (i % 2 == 0) {
					this.konsortiumThirdWave[i].aiBehaviour.setDestroyTarget(this.outlawsDefense, WeaponTypes.Primary);
				} else {
					this.konsortiumThirdWave[i].aiBehaviour.setDestroyTarget(this.playerShip, WeaponTypes.Primary);
				}
				for (int j = 0; j < this.konsortiumThirdWave[i].weapons.Count; j++) {
					this.konsortiumThirdWave[i].mountWeapon(j, this.getRandomWeapon(this.konsortiumThirdWave[i].weapons[j], 1.0f));
				}
				this.konsortiumThirdWave[i].systems[0].mountSystem(new ShieldGenerator(this.konsortiumThirdWave[i], 1.0f));
				this.konsortiumThirdWave[i].prepareShip();
			}

			// - spawn bomber
			this.konsortiumThirdWaveBomber = this.spawnShips(map.GetShipsByID("KonsortiumThirdWaveBomber"), 2);
			foreach (SpaceShip sp in this.konsortiumThirdWaveBomber) {
				sp.aiBehaviour.aiSkill = 0.8f;
				sp.aiBehaviour.setDestroyTarget(this.outlawBase1, WeaponTypes.Secondary);
				for (int j = 0; j < sp.weapons.Count; j++) {
					sp.mountWeapon(j, this.getRandomWeapon(sp.weapons[j], 1.0f));
				}
				sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
				// As in the replacement bombers, slot 0's random weapon is replaced by a guided
				// missile launcher before prepareShip.
				sp.mountWeapon(0, new MissileLauncherGuided(sp.weapons[0], 3, 3.0f));
				sp.prepareShip();
				sp.missiles_guided = 5000;
			}
		}

		/// <summary>
		/// Second-wave ships target combinedDefense, so the transporters and the player are targets
		/// as well as the defenders; that list is built in the intro's last step.
		/// </summary>
		private void spawnKonsortiumScoundWave() {
			this.konsortiumSecondWave = this.spawnShips(map.GetShipsByID("KonsortiumSecondWave"), 2);
			foreach (SpaceShip sp in this.konsortiumSecondWave) {
				sp.aiBehaviour.aiSkill = 0.8f;
				sp.aiBehaviour.setDestroyTarget(this.combinedDefense, WeaponTypes.Primary);
				for (int j = 0; j < sp.weapons.Count; j++) {
					sp.mountWeapon(j, getRandomWeapon(sp.weapons[j], 1.0f));
				}
				sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
				sp.prepareShip();
			}
		}

		/// <summary>
		/// Set up like the second wave, and called only after combinedDefense exists, since each
		/// ship takes that list as its target.
		/// </summary>
		private void spawnKonsortiumFirstWave() {
			this.konsortiumFirstWave = this.spawnShips(map.GetShipsByID("KonsortiumFirstWave"), 2);
			foreach (SpaceShip sp in this.konsortiumFirstWave) {
				sp.aiBehaviour.aiSkill = 0.8f;
				sp.aiBehaviour.setDestroyTarget(this.combinedDefense, WeaponTypes.Primary);
				for (int j = 0; j < sp.weapons.Count; j++) {
					sp.mountWeapon(j, getRandomWeapon(sp.weapons[j], 1.0f));
				}
				sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
				sp.prepareShip();
			}
		}

		/// <summary>
		/// Defenders are spawned with the outlaw side value 1 and skill 0.9, and are told to wait.
		/// They get random weapons, a 1.0 shield, and hull armor raised to nine times its spawned
		/// value before prepareShip.
		/// </summary>
		private void spawnOutlawDefense() {
			this.outlawsDefense = this.spawnShips(map.GetShipsByID("OutlawsDefense"), 1);
			foreach (SpaceShip sp in this.outlawsDefense) {
				sp.aiBehaviour.aiSkill = 0.9f;
				sp.aiBehaviour.setWait();
				for (int i = 0; i < sp.weapons.Count; i++) {
					sp.mountWeapon(i, this.getRandomWeapon(sp.weapons[i], 0.1f));
				}
				sp.systems[0].mountSystem(new ShieldGenerator(sp, 1.0f));
				sp.hullArmor *= 9.0f;
				sp.prepareShip();
			}
		}

		/// <summary>
		/// Runs at load time. The guide copies the player ship's engine MaxVel, so both share the
		/// same top speed value, and it is marked with a LimeGreen target arrow.
		/// </summary>
		private void spawnBase() {
			this.outlawGuide = this.spawnShip(map.GetShipByID("OutlawGuide"), 1);
			this.outlawGuide.aiBehaviour.aiSkill = 0.8f;
			for (int j = 0; j < this.outlawGuide.weapons.Count; j++) {
				this.outlawGuide.mountWeapon(j, this.getRandomWeapon(this.outlawGuide.weapons[j], 0.25f));
			}
			this.outlawGuide.systems[0].mountSystem(new ShieldGenerator(this.outlawGuide, 1.0f));
			this.outlawGuide.pilotName = "Foxx";
			this.outlawGuide.hullArmor = 3000.0f;
			this.outlawGuide.engine.MaxVel = this.playerShip.engine.MaxVel;
			this.outlawGuide.setTargetArrow(true, Microsoft.Xna.Framework.Color.LimeGreen, true);
			this.outlawGuide.prepareShip();

			// The transporters are made with the ship factory directly at the position of their
			// BaseShip map entries rather than through spawnShip. Each gets 150000 hull armor,
			// rotation speed 0.1 and max velocity 2, and is told to wait after prepareShip.
			this.outlawBase1 = globals.shipFactory.CreateSpaceship(ShipType.Outlaw_BigTransporter, map.GetShipByID("BaseShip1").mTranslation, 1);
			this.outlawBase1.pilotName = Functions.getString("mission07_base_name");
			this.outlawBase1.systems[0].mountSystem(new ShieldGenerator(this.outlawBase1, 1.0f));
			this.outlawBase1.hullArmor = 150000.0f;
			this.outlawBase1.engine.RotationSpeed = 0.1f;
			this.outlawBase1.engine.MaxVel = 2.0f;
			this.outlawBase1.prepareShip();
			this.outlawBase1.aiBehaviour.setWait();

			this.outlawBase2 = globals.shipFactory.CreateSpaceship(ShipType.Outlaw_BigTransporter, map.GetShipByID("BaseShip2").mTranslation, 1);
			this.outlawBase2.pilotName = Functions.getString("mission07_base_name");
			this.outlawBase2.systems[0].mountSystem(new ShieldGenerator(this.outlawBase2, 1.0f));
			this.outlawBase2.hullArmor = 150000.0f;
			this.outlawBase2.engine.RotationSpeed = 0.1f;
			this.outlawBase2.engine.MaxVel = 2.0f;
			this.outlawBase2.prepareShip();
			this.outlawBase2.aiBehaviour.setWait();
		}
		


		// - objectives

		public void OnDefensePositionReached(Object sender, EventArgs args) {
			// objective completed
			this.gotoDefensePosition.state = Objective.ObjectiveState._SUCCESS;
			
			// start new cutscene
			this.curStep = 0;
		}

		/// <summary>
		/// Success handlers set their objective to _SUCCESS and reset curStep to 0, so the matching
		/// block in update starts its cutscene at step 0 on the next update.
		/// </summary>
		public void OnFirstKonsortiumWaveDestroyed(Object sender, EventArgs args) {
			// objective completed
			this.destroyFirstKonsortiumWave.state = Objective.ObjectiveState._SUCCESS;

			// start new cutscene
			this.curStep = 0;
		}

		public void OnSecondKonsortiumWaveDestroyed(Object sender, EventArgs args) {
			// objective completed
			this.destroySecondKonsortiumWave.state = Objective.ObjectiveState._SUCCESS;

			// start new cutscene
			this.curStep = 0;
		}

		public void OnThirdKonsortiumWaveDestroyed(Object sender, EventArgs args) {
		}

		/// <summary>
		/// Reaching the escape point starts the outro cutscene in the same way.
		/// </summary>
		public void OnEscapePointReached(Object sender, EventArgs args) {
			this.gotoEscapePoint.state = Objective.ObjectiveState._SUCCESS;

			// start new cutscene
			this.curStep = 0;
		}
	}
}
