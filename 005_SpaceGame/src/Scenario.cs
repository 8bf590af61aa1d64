using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MapSerializing;
using MapSerializing.Data;

namespace SpaceGame {
    /// <summary>
    /// This class manages the creation and verification of in-game events.
    /// </summary>
    public class Scenario {
        /// <summary>
        /// Signature of the ObjectAdded event: the scenario as sender and the object that was
        /// added.
        /// </summary>
        public delegate void ObjectAddedHandler(object sender, GameObject added);

        /// <summary>
        /// This is the default reason, localized once when the scenario is created.
        /// setMissionFailure replaces it.
        /// </summary>
        public String gameOverReason = Functions.getString("hud_player_destroyed");

        public List<Objective> objectives = new List<Objective>();
        public List<Message> messages = new List<Message>();
        /// <summary>
        /// The player(s) sore.
        /// </summary>
        public int score = 0;

        public TimeSpan timeStarted;
        public TimeSpan timeStopped;
        public TimeSpan timePlayed;
        /// <summary>
        /// The position of the map in the carriers sheet of maps.
        /// </summary>
        public Vector2 mapPosition;
        /// <summary>
        /// The brief information on the current mission.
        /// </summary>
        public string title;
        /// <summary>
        /// The detailed information on the current mission.
        /// </summary>
        public string description;

        /// <summary>
        /// The position of the current level origin.
        /// </summary>
        public Vector3 levelOrigin;
        /// <summary>
        /// The maximum size of any level.
        /// </summary>
        public float levelSize;
        protected string mapFile;
        public MapCache map = null;
        /// <summary>
        /// Index of the scenario's current step. reset sets it back to 0.
        /// </summary>
        public int curStep = 0;

        /// <summary>
        /// Duration in milliseconds until step can be advanced.
        /// </summary>
        public int timer = 0;

        /// <summary>
        /// Set to 2000 when success or failure is first recorded. It is not decreased here.
        /// </summary>
        public float missionEndingDelay;

        /// <summary>
        /// The orientation of the sun
        /// </summary>
        public Vector3 lightDirection;

        /// <summary>
        /// Specifies how long a subtitle will remain on screen.
        /// </summary>
        public float remainingSubtitleTime = 0;
        public bool conclusionSoundPlayed = false;
        private ObjectAddedHandler ah;

        public bool ownShip = true;
        public bool isCampaignScenario = true;
        protected List<SpaceShip> staticShips = new List<SpaceShip>();

        private List<string> my_formatted_subtitle = new List<string>(25);
        public List<string> CurrentFormattedSubtitle {
            get { return my_formatted_subtitle; }
        }

        private string my_cur_subtitle = "";
        public string curSubtitle {
            get { return my_cur_subtitle; }
            // Setting the text re-wraps it to a width of 1320 scaled by resizeFactor, e.g. 880
            // pixels at 2/3.
            set {
                my_cur_subtitle = value;
                my_formatted_subtitle = Functions.formatString(
                    globals.Titillium31_hud,
                    globals.scenario.curSubtitle,
                    (int)Math.Round(1320 * globals.resizeFactor)
                );
            }
        }

        public Scenario() {
            this.timePlayed = new TimeSpan();
        }


        /// <summary>
        /// Displays scenario specific details on the hud.
        /// </summary>
        public virtual void DrawSpecialHUD() { }


        /// <summary>
        /// Draws the conclusion screen after mission failure or success.
        /// </summary>
        public virtual void DrawConclusionScreen() { }

        /// <summary>
        /// Shows a short carrier speech.
        /// </summary>
        /// <param name="pSubTitle">A placeholder for the carrier sentence.</param>
        /// <param name="pDuration">Duration the subtitle and speech shall play.</param>
        public void setSubTitle(string pSubTitle, float pDuration) {
            // The key serves as the localization key and, with the language number appended, as
            // the speech cue name. If there is no cue, only the subtitle shows.
            curSubtitle = Functions.getString(pSubTitle);
            // Duration is in milliseconds, since update subtracts elapsed milliseconds.
            remainingSubtitleTime = pDuration;
            globals.curSpeech = globals.audioManager.GetCue(pSubTitle + "_" + ((int)globals.language));
            if(globals.curSpeech != null)
                globals.curSpeech.Play();
        }

        /// <summary>
        /// This sets the mission currentState to failure and terminates the scenario. Draws the "Mission Failure" screen.
        /// </summary>
        public void setMissionFailure(string failReason) {
            // The counter stops even if the mission was already resolved.
            globals.counter.isActive = false;
            // Only the first outcome counts. A later failure cannot override a success, and a
            // second failure does not change the reason.
            if(globals.missionState == globals.MissionState._Unresolved) {
                globals.missionState = globals.MissionState._Failure;
                gameOverReason = failReason;

                missionEndingDelay = 2000;                
            }
        }

        /// <summary>
        /// This sets the mission currentState to success and terminates the scenario. Draws the "Mission Success" screen.
        /// </summary>
        public virtual void setMissionSuccess() {
            globals.counter.isActive = false;
            if(globals.missionState == globals.MissionState._Unresolved) {
                globals.missionState = globals.MissionState._Success;

                missionEndingDelay = 2000;
            }
        }

        /// <summary>
        /// Clears objects and goals so that the scenario will restart with its first level.
        /// </summary>
        public void reset() {
            // Set back to unresolved, so setMissionFailure and setMissionSuccess take effect for
            // the next run.
            globals.missionState = globals.MissionState._Unresolved;
            this.timePlayed = new TimeSpan();
            globals.temp_textures.Clear();
            globals.temp_models.Clear();
            this.messages.Clear();
            this.objectives.Clear();
            globals.objects.PurgeWorld();
            globals.counter.Reset();
            globals.counter.preText = "";
            globals.counter.postText = "";
            globals.counter.value = 0;
            // This goes through the setter, so the wrapped lines are emptied too.
            this.curSubtitle = "";
            this.remainingSubtitleTime = 0;
            this.conclusionSoundPlayed = false;
            this.staticShips.Clear();
            this.map = null;
            this.curStep = 0;

            // Works with no players, whereas begin and end index players[0] directly.
            if(globals.players.Count > 0)
                globals.players[0].reset();
        }

        /// <summary>
        /// Restarts the scenario and builds its level from the map named by mapFile: its light, asteroids, planets and nebulae.
        /// Markers and ships stay in the map for the scenario to use.
        /// </summary>
        public virtual void load() {
            // reset runs first, so loading clears the previous world, objectives and player state.
            reset();
            map = globals.content.Load<MapCache>(mapFile);
            // The light starts from a fixed direction, turned about Y by the map's LightAngle in
            // degrees.
            lightDirection = Vector3.Transform(Vector3.Normalize(-new Vector3(100, 20, 70)), Matrix.CreateRotationY(MathHelper.ToRadians(map.LightAngle)));
            foreach(var a in map.Asteroids)
                addObject(new Asteroid(a.modelName, a.mTranslation, a.mRotation, a.mSpin, a.mSpeed, a.mScale.X));
            foreach(var p in map.Planets)
                addObject(new Planet(p.objectID, (PLANETS)p.planetId, p.mTranslation, p.mRotation, p.mScale, p.mSpin, p.mCloudSpin));
            foreach(var n in map.Nebulars)
                addObject(new Nebular(n.objectID, n.mTranslation, n.mScale, n.mDensity, true, n.mParticleSize, n.mTextureName, n.mMinDistance));
        }

        /// <summary>
        /// Is supposed to be called every frame in a scenario specific manner.
        /// </summary>
        public virtual void update() {
            // Counts down in whole milliseconds and can end up to one frame below zero.
            if(timer > 0)
                timer -= globals.gameTime.ElapsedGameTime.Milliseconds;

            if(remainingSubtitleTime > 0)
                remainingSubtitleTime -= (float)globals.gameTime.ElapsedGameTime.Milliseconds;
            // While the speech cue still plays, the subtitle is held 100 ms longer each frame, so
            // the text does not vanish before the voice ends.
            if(globals.curSpeech != null && remainingSubtitleTime <= 0 && globals.curSpeech.IsPlaying)
                remainingSubtitleTime = 100;

            for(int i = 0; i < globals.scenario.objectives.Count; i++)
                globals.scenario.objectives[i].update();

            timePlayed += globals.gameTime.ElapsedGameTime;
        }

        /// <summary>
        /// Is supposed to be called from the constructor in the scenario directive.
        /// Starts the very first single mission the user selected or starts the next mission in a campaign.
        /// </summary>
        public virtual void begin() {
            // A zero lightDirection means none was set, so the global light stays as it was.
            if(this.lightDirection != Vector3.Zero)
                globals.lightDirection = globals.scenario.lightDirection;

            // Requires a player with a ship.
            globals.players[0].ship.prepareShip();

            timePlayed = new TimeSpan();
        }

        public virtual void resume() {
            globals.game.ChangeGameState(GameStates._BattleScreen);
        }

        /// <summary>
        /// Will save stats and highscores to disk. Moved to an asynchronous method.
        /// </summary>
        public virtual void end() {
            // Saving starts before reset clears the scenario and world.
            globals.players[0].AsyncSaveData();

            reset();
        }
        
        public void addObjective() {
        }

        /// <summary>
        /// This Method allows external information to be added the map/scenario.
        /// </summary>
        public GameObject addObject(GameObject pObject) {
            // Ships must come from the ship factory, e.g. through spawnShip; passing one here
            // throws.
            if(pObject is SpaceShip)
                throw new InvalidOperationException("The Spaceship Factory will add the spaceship object itself, you must not care about.");
            return globals.objects.InsertObject(pObject);
        }

        /// <summary>
        /// Display text and message animation for a new message or message in queve.
        /// </summary>
        public void outputMessage(bool hasVoice) {
        }

        /// <summary>
        /// Assigns the controlable ship of scenario to given pShip. This method is obsolete and exists for upward compatibility with external sceanrios. It will be removed by the 3rd alpha version.
        /// </summary>
        public void assignShip(SpaceShip pShip) {
            globals.players[0].ship = pShip;
            globals.players[0].ship.pilotName = globals.players[0].name;
        }

        public void setCameraPosition(Vector3 pPosition) {
            globals.camera.position = pPosition;
        }

        public void setCameraTarget(Vector3 pTarget) {
            globals.camera.cameraTarget = pTarget;
        }

        /// <summary>
        /// Moves the cameras position to the given pPosition.
        /// </summary>
        /// <param name="pPosition">The new position of the camera.</param>
        /// <param name="destinationRange">A specifies the minimum distance to destination position to stop the camera from interpolating. This prevents vectors from killing the thread while trying to normalize a null vector.</param>
        public bool moveCamera(Vector3 pPosition, float pSpeed, float destinationRange = 10f) {
            // Stops within destinationRange and returns true when arrived. Each frame moves pSpeed
            // times the seconds elapsed of the remaining distance, so motion slows near the end.
            // Example: speed 2 at 0.016 s covers 3.2% per frame; a factor above 1 overshoots.
            if(Vector3.Distance(globals.camera.position, pPosition) > destinationRange) {
                globals.camera.position = Vector3.Lerp(globals.camera.position, pPosition, pSpeed * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves the cameras target position to the given pPosition.
        /// </summary>
        /// <param name="pPosition">The new target position of the camera.</param>
        /// <param name="pSpeed">Speed of translating</param>
        /// <param name="destinationRange">A specifies the minimum distance to destination position to stop the camera from interpolating. This prevents vectors from killing the thread while trying to normalize a null vector.</param>
        public bool moveCameraTarget(Vector3 pPosition, float pSpeed, float destinationRange) {
            // Same scheme as moveCamera, for the look-at target.
            if(Vector3.Distance(globals.camera.cameraTarget, pPosition) > destinationRange) {
                globals.camera.cameraTarget = Vector3.Lerp(globals.camera.cameraTarget, pPosition, pSpeed * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                return false;
            }
            return true;
        }

        public bool moveCameraFOV(float pTarget, float pSpeed) {
            // The arrival tolerance is a fixed 1 FOV unit.
            if(Math.Abs(pTarget - globals.camera.FOV) > 1) {

                globals.camera.FOV = MathHelper.Lerp(globals.camera.FOV, pTarget, pSpeed * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the cameras FOV variable to the given pTarget.
        /// </summary>
        public void setCameraFOV(float pTarget) {
            globals.camera.FOV = pTarget;
        }

        public void moveObject(Vector3 pPosition) {

        }

        public void setObjectPosition(Vector3 pPosition) {
        
        }

        protected Weapon getRandomWeapon(WeaponMount mount, float multiplicator) {
            Weapon result;
            double value = globals.rand.NextDouble();
            // Roughly equal thirds: above 0.66 a laser, above 0.33 a plasma gun, otherwise a fast
            // gun.
            if(value > 0.66)
                result = new Laser(mount, 3, 1f);
            else if((value <= 0.66) && (value > 0.33))
                result = new PlasmaGun(mount, 3, 1f, new AP());
            else
                result = new FastGun(mount, 3, 1f, new AP());
            return result;
        }

        protected SpaceShip spawnShip(Ship ship, int group) {
            // modelName selects the type from SpaceShip.ShipTypes. All ships spawned in one call
            // share the group.
            return globals.shipFactory.CreateSpaceship(SpaceShip.ShipTypes[ship.modelName], ship.mTranslation, ship.mRotation, group);
        }

        protected List<SpaceShip> spawnShips(List<Ship> ships, int group) {
            List<SpaceShip> result = new List<SpaceShip>();
            foreach(var ship in ships)
                result.Add(spawnShip(ship, group));
            return result;
        }

        /// <summary>
        /// Explicit accessors over a private delegate. OnObjectAdded raises it with this scenario
        /// as sender.
        /// </summary>
        public event ObjectAddedHandler ObjectAdded {
            add { ah += value; }
            remove { ah -= value; }
        }
        private void OnObjectAdded(GameObject obj) {
            // The delegate is null while nobody has subscribed.
            if(this.ah != null)
                this.ah(this, obj);
        }
    }
}
