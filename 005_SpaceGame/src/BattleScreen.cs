/*
 * Runs one battle as a game screen. Show starts the scenario and pushes a presence mode, and Hide
 * hides the counter, pauses the alarm cue, pops that mode and ends the scenario. Each frame,
 * Update advances the world while the game is unpaused and the mission is running, Draw renders
 * the scene, HUD, pause menu and subtitles, and UpdateInput turns mouse, gamepad and keyboard
 * state into ship commands and menu choices. The three share the flags isPaused, showHelp and
 * showConclusion and data in globals: Update builds the player's aiming ray, Draw picks the aimed
 * ship from it, and UpdateInput locks that ship as the target. Once the mission ends by death,
 * failure or surrender, Draw shows the conclusion and sets isPaused, and a confirm press in
 * UpdateInput resets the battle and switches screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JobProfiler;
using Microsoft.Xna.Framework.GamerServices;
using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    /// <summary>
    /// Singular class which represents "state" the game is in
    /// </summary>
    public class BattleScreen : GameScreen
    {
        //variables
		[DebugMenuItemBoolean("Game.Hide Messages", DefaultBooleanNames.YesNo)]
		public static bool HideMessages = false;
        /// <summary>
        /// Chooses which gamepad layout UpdateInput applies: 0, 2 and 3 each have their own branch,
        /// and any other value falls through to the final branch, which with the debug menu's Max
        /// of 3 means 1. The default of 2 selects the shoulder-throttle branch.
        /// </summary>
        [DebugMenuItemInteger("Controls.Control_Sheme", Max = 3)]
        public static int controlSheme = 2;
        [DebugMenuItemBoolean("Rendering.Bloom", DefaultBooleanNames.EnabledDisabled)]
        public static bool DrawBloomPost = true;
        /// <summary>
        /// When false, Draw returns at its first line, so neither the scene, the HUD nor the
        /// subtitles are rendered, while Update and UpdateInput keep running.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.Drawings", DefaultBooleanNames.EnabledDisabled)]
        public static bool DrawWhatsoever = true;
        [DebugMenuItemBoolean("Rendering.GUI.Radar", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawRadar = true;
        [DebugMenuItemBoolean("Rendering.GUI.Player State", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawPlayerState = true;
        [DebugMenuItemBoolean("Rendering.GUI.Enemy Tracker", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawEnemyTrackers = true;
        [DebugMenuItemBoolean("Rendering.GUI.Objective Window", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawObjectiveWindow = true;
        [DebugMenuItemBoolean("Rendering.GUI.Message Window", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawMessageWindow = true;
        /// <summary>
        /// When false, Draw skips the aiming-ray search, so aimedShip stays null every frame and
        /// any target-select press sets the player's current target to null.
        /// </summary>
        [DebugMenuItemBoolean("Game.Aiming Ray Eval.", DefaultBooleanNames.EnabledDisabled)]
		public static bool EvaluatePlayerAimingRay = true;
        [DebugMenuItemBoolean("Rendering.GUI.HUD", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawHUD = true;
        /// <summary>
        /// Adds a yellow fired/hit/accuracy readout at the top-left corner, and only while the HUD
        /// batch is drawn outside the conclusion screen.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.GUI.Projectile Statistics", DefaultBooleanNames.VisibleInvisible)]
        public static bool ShowProjectileStatistics = false;

        /// <summary>
        /// Both windows are created once in the constructor from the title-safe area, updated in
        /// Update only while the battle runs, and drawn only in the live HUD state.
        /// </summary>
        ObjectiveWindow objectiveWindow;
        WeaponWindow weaponWindow;
        public MessageWindow messageWindow; 
        ShipState playerState;
        TargetTracker enemyTracker;
        /// <summary>
        /// Opacity of the red full-screen alarm overlay, kept between 0 and 55 out of 255;
        /// alarmFadingDir is +1 or -1 and flips at either bound, so the value bounces one step per
        /// Update call and a full up-and-down cycle takes 110 calls.
        /// </summary>
        float alarmAlpha;
        int alarmFadingDir;
        /// <summary>
        /// Alarm cue fetched in loadData. Leaving the alarm state pauses it rather than stopping
        /// it, so a later critical frame can Resume it.
        /// </summary>
        Cue alert;
        /// <summary>
        /// True while the help popup replaces the pause buttons; the help key keeps isPaused equal
        /// to it, and Back or the pause toggle clear it.
        /// </summary>
        bool showHelp;
        /// <summary>
        /// Set by drawMissionConclusion and cleared only by resetGame; while true, Draw does not
        /// show the pause overlay.
        /// </summary>
        bool showConclusion;
        Crosshair crosshair;
        /// <summary>
        /// Set true on every Update call; gates the per-frame input and HUD update work in Update
        /// and UpdateInput.
        /// </summary>
        bool isInteractive;
        /// <summary>
        /// Blocks the gameplay branch of Update and switches UpdateInput to menu handling. It is
        /// set by the pause toggle, the help key and the conclusion screen, and cleared by the menu
        /// choices, Back and the button handlers.
        /// </summary>
        private bool isPaused;
		List<GameObject> checkBuffer; // for collision detection
        /// <summary>
        /// Highlighted pause entry, 1 for Resume and 2 for Surrender; the up/down handling wraps
        /// within this range.
        /// </summary>
        int selectedOption;
		/// <summary>
		/// Becomes true once per battle, the first frame after the mission ends on which A is up;
		/// until then end-screen confirm presses are ignored, so an A still held from gameplay
		/// cannot skip the conclusion.
		/// </summary>
		bool missionEndEntryFlag;

        Button pause_resume;
        Button pause_surrender;

        /// <summary>
        /// Pushed in Show and popped in Hide, so the two calls must stay paired for each showing of
        /// the screen.
        /// </summary>
        PresenceModeManager.PresenceMode my_presence_mode;
        /// <summary>
        /// Its matrix is replaced with view times projection at the start of each Draw, before any
        /// intersection test uses it.
        /// </summary>
        BoundingFrustum viewFrustum;

        /// <summary>
        /// Check whether the battle screen is paused or not
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return isPaused;
            }
        }

        // CTOR //
        public BattleScreen()
        {
            // Starting downward means the first critical frame drives alarmAlpha from 0 to -1,
            // which clamps it to 0 and turns the fade upward.
            this.alarmFadingDir = -1;

            crosshair = new Crosshair();

            // Presence value reported while this screen is active: mode PausedInCampaign with
            // value 0.
            PresenceModeManager.PresenceMode m;
            m = new PresenceModeManager.PresenceMode();
            m.mode = GamerPresenceMode.PausedInCampaign;
            m.value = 0;
            my_presence_mode = m;

            viewFrustum = new BoundingFrustum(Matrix.Identity);

            // Must run before any use of alert, because Hide and Update call members on the cue
            // without a null check.
            loadData();

            // Each new BattleScreen replaces the shared globals.radar that Draw later renders.
            globals.radar = new Radar(4000f);
            // Anchored at the title-safe top-left corner and scaled by resizeFactor; at a factor
            // of 1 it is 250 by 300 pixels.
            this.objectiveWindow = new ObjectiveWindow(new Rectangle(globals.TitleSafe.Left, globals.TitleSafe.Top, (int)Math.Round(250 * globals.resizeFactor), (int)Math.Round(300 * globals.resizeFactor)));
            this.objectiveWindow.Texture = globals.textures["BlueBackground"];

            // Starts 10% of TitleSafe.Right to the right of the safe left edge and is 80% of
            // TitleSafe.Right wide. For example, with Left 64 and Right 1216 it starts at x 185.6,
            // is 972.8 wide and, at factor 1, 90 tall.
            this.messageWindow = new MessageWindow(new Vector2(globals.TitleSafe.Left + globals.TitleSafe.Right * 0.1f, globals.TitleSafe.Top + 30), new Vector2(globals.TitleSafe.Right * 0.8f, 90 * globals.resizeFactor));
            this.messageWindow.Texture = globals.textures["BlueBackground"];

            // Starts without a target; each running Update hands it the player's current target,
            // which may be null.
            enemyTracker = new TargetTracker(null);

            // Both buttons share one width, the scaled width of the main_unlock_full_game text
            // plus 150, and are centred by subtracting half of it from the screen middle. Resume
            // sits 250 and Surrender 315 scaled units below the safe top, each 55 tall. Example:
            // text 300 wide at factor 1 gives a width of 450 and, on a 1280 screen, a left edge of
            // 640 - 225 = 415.
            pause_resume = new Button(new Rectangle((int)Math.Round((double)(globals.resX * 0.5f - (int)Math.Round((double)((globals.Titillium36_hud.MeasureString(Functions.getString("main_unlock_full_game")).X + 150.0f) * globals.resizeFactor / 2.0f)))), globals.TitleSafe.Top + (int)Math.Round((double)(250 * globals.resizeFactor)), (int)Math.Round((double)((globals.Titillium36_hud.MeasureString(Functions.getString("main_unlock_full_game")).X + 150.0f) * globals.resizeFactor)), (int)Math.Round((double)(55 * globals.resizeFactor))), Functions.getString("pause_resume"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);
            pause_surrender = new Button(new Rectangle((int)Math.Round((double)(globals.resX * 0.5f - (int)Math.Round((double)((globals.Titillium36_hud.MeasureString(Functions.getString("main_unlock_full_game")).X + 150.0f) * globals.resizeFactor / 2.0f)))), globals.TitleSafe.Top + (int)Math.Round((double)(315 * globals.resizeFactor)), (int)Math.Round((double)((globals.Titillium36_hud.MeasureString(Functions.getString("main_unlock_full_game")).X + 150.0f) * globals.resizeFactor)), (int)Math.Round((double)(55 * globals.resizeFactor))), Functions.getString("pause_surrender"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);

            // The width above is measured with Titillium36_hud, while the labels draw with
            // Titillium31_hud.
            pause_resume.myFont = pause_surrender.myFont = globals.Titillium31_hud;

            // These handlers serve clicks; keyboard and gamepad confirmation goes through
            // selectedOption in UpdateInput and reaches the same outcomes.
            pause_resume.Click += new Button.ButtonClickedListener(this.ClickResume);
            pause_surrender.Click += new Button.ButtonClickedListener(this.ClickSurrender);
        }

        // FUNCTIONS //
        /// <summary>
        /// Resumes the game from the pause menu.
        /// </summary>
        public void ClickResume(Object sender, EventArgs Args)
        {
            // Records Resume as the chosen entry and highlights it, matching what the keyboard
            // path shows, then unpauses so the next Update runs the gameplay branch again.
            selectedOption = 1;
            if (selectedOption == 1)
            {
                pause_resume.isSelected = true;
                pause_surrender.isSelected = false;
            }
            else
            {
                pause_resume.isSelected = false;
                pause_surrender.isSelected = true;
            }

            this.isPaused = false;
        }

        /// <summary>
        /// Surrendering from the pause menu means the game will be aborted and the mission failed.
        /// </summary>
        public void ClickSurrender(Object sender, EventArgs Args)
        {
            // Highlights Surrender, unpauses and fails the mission with an empty text; zeroing
            // missionEndingDelay lets Draw show the conclusion on the next frame instead of after
            // a countdown.
            selectedOption = 2;
            if (selectedOption == 1)
            {
                this.pause_resume.isSelected = true;
                this.pause_surrender.isSelected = false;
            }
            else
            {
                this.pause_resume.isSelected = false;
                this.pause_surrender.isSelected = true;
            }

            this.isPaused = false;
            globals.scenario.setMissionFailure("");
            globals.scenario.missionEndingDelay = 0f;
        }

        public override void Show(GameStates pGameState)
        {
            // Paired with timeStopped, which Draw refreshes every frame while the live HUD is up,
            // so the two bracket the played time.
            globals.scenario.timeStarted = globals.gameTime.TotalGameTime;
            globals.counter.isVisible = true;

            // A fresh ShipState per showing, so the player-state display starts new each battle.
            playerState = new ShipState();

            // Opening makes Update count curTransitionTime up from zero.
            state = States.Opening; // start at Opening state
            curTransitionTime = 0; // set transition time to beginning

            isPaused = false;
            // Centring the cursor gives the mouse steering in UpdateInput, which reads the offset
            // from screen centre, a zero turn on the first frame.
            Mouse.SetPosition((int)Math.Round(globals.resX * 0.5f), (int)Math.Round(globals.resY * 0.5f));

            globals.camera.switchCamera(CameraType.RotatingThirdPerson);

            globals.curMusic.SetVariable("Mood", 2.0f);

            // Re-arms the end-screen guard so this battle's conclusion again waits for A to be
            // released.
            missionEndEntryFlag = false;

            // The scenario begins before the forced full collection, so that collection runs
            // before the first battle frame rather than during play.
            globals.scenario.begin();
            GC.Collect();

            // mode for presence reporting
            globals.players[0].PresenceManager.PushPresenceMode(ref my_presence_mode);
        }

        public override void Hide()
        {
            globals.counter.isVisible = false;
            // Paused, not stopped, the same as in Update and UpdateInput.
            if (alert.IsPlaying)
            {
                alert.Pause();
            }

            // using presence reporting
            globals.players[0].PresenceManager.PopPresenceMode();

            // The scenario is ended only when one is set; resetGame applies the same check.
            if (globals.scenario != null)
            {
                globals.scenario.end();
            }
        }

        public override void loadData()
        {
            // Looks up the cue named Alert from the audio manager and keeps it for the lifetime of
            // the screen.
            alert = globals.audioManager.GetCue("Alert");
        }

        public void resetGame()
        {
            // Re-enables game-object updates, which gate the control mapping in UpdateInput, and
            // clears the pause and conclusion flags; it runs just before the end screen switches
            // to another game state.
            GameLocic.IsGameObjectUpdateEnabled = true;
            showConclusion = false;
            isPaused = false;

            if (globals.scenario != null)
            {
                globals.scenario.end();
            }
        }

        /// <summary>
        /// Per call: audio listener and lens flare follow the camera, timers tick down, any screen
        /// transition advances, then the gameplay branch runs only when not paused and the mission
        /// is running; otherwise the alarm cue is paused.
        /// </summary>
        public override void Update()
        {
			// Binding audio listener to our camera
			globals.audioManager.Listener.Position = globals.camera.position;

            // set light source accordingly
            globals.lensFlare.LightDirection = -globals.lightDirection * 10000;

            // Counts down in milliseconds and stops at the first non-positive value, so it can end
            // slightly below zero: 10 remaining with a 16 ms frame leaves -6.
            if (globals.remainingRadioCooldown > 0) globals.remainingRadioCooldown -= globals.gameTime.ElapsedGameTime.Milliseconds;

            // Counts curTransitionTime up in milliseconds to maxTransitionTime and clamps any
            // overshoot to the maximum.
            if (state == States.Opening)
            {
                // Do transition
                if (curTransitionTime < maxTransitionTime)
                {
                    curTransitionTime += globals.gameTime.ElapsedGameTime.Milliseconds;

                    if (curTransitionTime > maxTransitionTime)
                    {
                        curTransitionTime = maxTransitionTime;
                    }
                }
            }


            // Counts down in milliseconds; on the frame it reaches zero or below, it clamps to
            // zero and switches to the in-game menu screen.
            if (state == States.Closing)
            {
                // Do transition
                if (curTransitionTime > 0)
                {
                    curTransitionTime -= globals.gameTime.ElapsedGameTime.Milliseconds;

                    if (curTransitionTime <= 0)
                    {
                        curTransitionTime = 0;
                        globals.game.ChangeGameState(GameStates._inGameMenuScreen);
                    }
                }
            }
            var time = globals.gameTime.ElapsedGameTime;
            // Seconds as a float, the unit radialBlur.Update takes, unlike the millisecond
            // counters above.
            float elapsedTime = (float)(time.TotalSeconds);

            crosshair.Update();

            curTransitionTime = 1;
            isInteractive = true;

            globals.radialBlur.Update(elapsedTime);

            // Ticks in milliseconds whether or not the game is paused and may go below zero; Draw
            // shows the conclusion only once it is at or below zero.
            if (globals.scenario.missionEndingDelay > 0f)
            {
                globals.scenario.missionEndingDelay -= globals.gameTime.ElapsedGameTime.Milliseconds;
            }

            // Pause, a mission end or the conclusion screen (which sets isPaused) freeze the
            // scenario, windows, tracker, cut scene and sky box here.
            if (!isPaused && globals.missionState == MissionState.running)
            {

                //update objects
                globals.scenario.update();

                //get Input
                if (isInteractive)
                {
                    //Calculate things from character data
                    if (globals.players[0].ship.isAlive)
                    {
                        //calculate aimingRay
                        globals.players[0].aimingRay = new Ray(globals.players[0].ship.Position, Functions.getDirectionVector(globals.players[0].ship.rotation.Y));

                        // Shield warnings use a ratio of total shield to four times MaxValue, with
                        // hysteresis: the flag sets at 0.1 or below and clears only at 0.25 or
                        // above. With MaxValue 100, a total of 40 gives 0.1 and plays shield_down
                        // once, and the flag then stays set until the total climbs back to 100.
                        if (globals.players[0].ship.shieldDown == false && ((globals.players[0].ship.curShield.GetTotal() / (globals.players[0].ship.curShield.MaxValue * 4)) <= 0.1f))
                        {
                            globals.players[0].ship.shieldDown = true;
                            globals.players[0].ship.playRadioMessage("shield_down", true);
                        }
                        else if (globals.players[0].ship.curShield.GetTotal() / (globals.players[0].ship.curShield.MaxValue * 4) >= 0.25f) globals.players[0].ship.shieldDown = false;

                        // Armour uses one threshold of 0.25 for both setting and clearing, and the
                        // armorCritical flag makes armor_low play only on the frame the ratio
                        // first drops below it.
                        if ((globals.players[0].ship.curArmor.GetTotal() / (globals.players[0].ship.curArmor.MaxValue * 4) < 0.25f) && (globals.players[0].ship.armorCritical == false))
                        {
                            globals.players[0].ship.armorCritical = true;
                            globals.players[0].ship.playRadioMessage("armor_low", true);
                        }
                        else if (globals.players[0].ship.curArmor.GetTotal() / (globals.players[0].ship.curArmor.MaxValue * 4) >= 0.25f) globals.players[0].ship.armorCritical = false;
                    }
                    #region alarms
                    // Unlike the warnings above, this alarm check is not guarded by isAlive. Below
                    // a tenth of full armour the overlay pulses and the alert sound plays.
                    if (globals.players[0].ship.curArmor.GetTotal() / (globals.players[0].ship.curArmor.MaxValue * 4) < 0.1f)  //If Armor damaged over
                    {
                        if (alarmFadingDir == -1)
                        {
                            this.alarmAlpha -= 1;
                        }
                        else
                        {
                            this.alarmAlpha += 1;
                        }

                        if (this.alarmAlpha <= 0)
                        {
                            this.alarmAlpha = 0;
                            this.alarmFadingDir = 1;
                        }

                        if (this.alarmAlpha >= 55)
                        {
                            this.alarmAlpha = 55;
                            this.alarmFadingDir = -1;
                        }

                        // A paused cue resumes where it stopped; otherwise the cue is started only
                        // if it is not already playing, so it is not restarted every frame.
                        if (this.alert.IsPaused)
                        {
                            this.alert.Resume();
                        }
                        else
                        {
                            if (this.alert.IsPlaying == false) this.alert.Play();
                        }
                    }
                    else
                    {
                        // Outside the critical range the sound pauses and the overlay vanishes at
                        // once, without fading out.
                        if (this.alert.IsPlaying) this.alert.Pause();
                        this.alarmAlpha = 0;
                    }
                    #endregion
                    globals.stardust.UpdateObject(globals.gameTime);
                    this.objectiveWindow.update();
                    this.messageWindow.update();

                    // The tracker is told every frame, so a cleared target empties it as well; it
                    // updates only while it holds a target.
                    if (globals.players[0].ship.curTarget != null) enemyTracker.newTarget(globals.players[0].ship.curTarget);
                    else enemyTracker.newTarget(null);

                    if (enemyTracker.target != null) enemyTracker.Update();
                }

                //update the ingame cut scene
                globals.cutScene.update(globals.gameTime);
                // During a cut scene the camera target is left to the cut scene; otherwise it
                // follows the player's ship.
                if (globals.cutScene.state == CutScene.CutSceneState.none)
                {
                    globals.camera.cameraTarget = globals.players[0].ship.Position;
                }

                //Skybox follows camera
                globals.skyBox.UpdateObject(globals.gameTime);
            }
            else if (this.alert.IsPlaying) this.alert.Pause();

        }

        /// <summary>
        /// Graphic outputs are done here
        /// </summary>
        public override void Draw()
        {
            // Draw order matters: world objects, aiming-ray search, stardust, particles and radial
            // blur first, then bloom, then the HUD batch and finally subtitles in a separate
            // batch.
            if (!DrawWhatsoever) return;

            // Updated here so the frustum tests in the aiming loop below use this frame's camera.
            viewFrustum.Matrix = globals.view * globals.proj;

            //for collision-course-feedback
            globals.players[0].isOnCollisionCourse = false;

            // Every profiler Enter is matched by an Exit with the same name around the measured
            // call.
            JobProfiler.Profiler.RecordEventEnter("DrawAsteroids");
            AsteroidsDrawer.Draw();
            JobProfiler.Profiler.RecordEventExit("DrawAsteroids");


            JobProfiler.Profiler.RecordEventEnter("DrawObjects");
            globals.objects.Draw();
            JobProfiler.Profiler.RecordEventExit("DrawObjects");

            globals.lensFlare.Draw(globals.gameTime);

            #region playerTargeting
            // Reset each frame, so aimedShip only holds a ship found by this frame's search.
            globals.players[0].aimedShip = null;

            JobProfiler.Profiler.RecordEventEnter("EvaluateAimingRay");
            // Keeps the ship nearest the player's ship among those whose viewRange is inside the
            // frustum, within 20000 of the camera, not the player's own, marked showTargetRect and
            // hit by the aiming ray. With candidates at 900 and 400 from the player, the 400 one
            // wins regardless of list order.
            if (EvaluatePlayerAimingRay)
                for (int i = 0; i < globals.objects.Spaceships.Count; i++)
                {
                    SpaceShip ship = globals.objects.Spaceships[i];
                    if (viewFrustum.Intersects(ship.viewRange) && Vector3.Distance(ship.Position, globals.camera.position) < 20000f)
                        if (ship != null && ship != globals.players[0].ship && ship.showTargetRect)
                        {
                            if (globals.players[0].aimingRay.Intersects(ship.viewRange) != null)
                                if (globals.players[0].aimedShip == null || Vector3.Distance(globals.players[0].aimedShip.Position, globals.players[0].ship.Position) > Vector3.Distance(ship.Position, globals.players[0].ship.Position))
                                {
                                    globals.players[0].aimedShip = ship;
                                }
                        }
                }
            JobProfiler.Profiler.RecordEventExit("EvaluateAimingRay");
            #endregion

            JobProfiler.Profiler.RecordEventEnter("DrawStardust");
            globals.stardust.draw();
            JobProfiler.Profiler.RecordEventExit("DrawStardust");

            JobProfiler.Profiler.RecordEventEnter("DrawParticles");
            globals.game.drawParticleSystems();
            JobProfiler.Profiler.RecordEventExit("DrawParticles");

            JobProfiler.Profiler.RecordEventEnter("RadialBlur");
            globals.radialBlur.draw();
            JobProfiler.Profiler.RecordEventExit("RadialBlur");

            #region Draw Bloom Post-Processing
            // Runs after the 3D scene and before the HUD batch, so the HUD sprites are drawn after
            // the post-process pass.
            if (globals.bloom != null && DrawBloomPost)
            {
                globals.bloom.Draw(globals.gameTime);
            }
            #endregion


            if (DrawHUD)
            {
                // Immediate mode with NonPremultiplied blending takes straight alpha, so colours
                // such as the overlay's alpha of 196 are used as given.
                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // The conclusion replaces the whole HUD once the ending delay has run out and
                // either the mission is no longer running or the player's ship is dead.
                if (globals.scenario.missionEndingDelay <= 0.0f && (globals.missionState != MissionState.running || !globals.players[0].ship.isAlive)) drawMissionConclusion();
                else
                {

                    // Skips the overlay draw when alarmAlpha is zero.
                    if (this.alarmAlpha > float.Epsilon)
                    {
                        globals.ForegroundBatch.Draw(globals.textures["Dot_Red"], new Rectangle(0, 0, globals.resX, globals.resY), new Color(255, 255, 255, (int)this.alarmAlpha));
                    }

                    // A running cut scene takes over the HUD; the crosshair, radar and windows
                    // appear only while the mission runs and the ship is both alive and active.
                    if (globals.cutScene.state != CutScene.CutSceneState.none)
                    {
                        globals.cutScene.draw();
                    }
                    else if (globals.missionState == MissionState.running && globals.players[0].ship.isAlive && globals.players[0].ship.isActive)
                    {
                        if (globals.cutScene.state == CutScene.CutSceneState.none) crosshair.Draw();
                        if (DrawRadar) globals.radar.Draw();
                        if (DrawPlayerState) playerState.Draw();
                        if (DrawEnemyTrackers && enemyTracker.target != null)
                            enemyTracker.Draw(enemyTracker.target.curMarkerColor);

                        if (DrawObjectiveWindow) this.objectiveWindow.Draw();
                        if (DrawMessageWindow) this.messageWindow.Draw();

                        // Refreshed every live-HUD frame, so once the mission ends it holds the
                        // time of the last such frame.
                        globals.scenario.timeStopped = globals.gameTime.TotalGameTime;
                    }

                    //Draw Rectangles around visible Objects (Enemies and POIs)
                    if (DrawEnemyTrackers)
                        for (int objectCounter = globals.objects.AliveObjectCount, i = 0; i < objectCounter; i++)
                        {
                            // Walks indices 0 up to AliveObjectCount, which is read once before
                            // the loop. Target rectangles are hidden during cut scenes, but ship
                            // arrows and messages are drawn either way.
                            GameObject myBuffer = globals.objects[i];
                            if (myBuffer.showTargetRect && globals.cutScene.state == CutScene.CutSceneState.none)
                                myBuffer.drawTargetRect();
                            if (myBuffer is SpaceShip)
                            {
                                (myBuffer as SpaceShip).drawTargetArrow();
                                (myBuffer as SpaceShip).drawMessage();
                            }
                        }

                    // Scenario-specific HUD is drawn only outside cut scenes.
                    if (globals.cutScene.state == CutScene.CutSceneState.none)
                    {
                        JobProfiler.Profiler.RecordEventEnter("DrawSpecialHUD");
                        globals.scenario.DrawSpecialHUD();
                        JobProfiler.Profiler.RecordEventExit("DrawSpecialHUD");
                    }

                    #region PAUSE MENU
                    // The pause overlay is hidden once the conclusion is showing, even though
                    // drawMissionConclusion also sets isPaused.
                    if (isPaused && !showConclusion)
                    {
                        // Black at alpha 196 of 255 darkens the scene to about a quarter of its
                        // brightness behind the menu.
                        globals.ForegroundBatch.Draw(globals.textures["PureBlack"], new Rectangle(0, 0, globals.resX, globals.resY), new Color(255, 255, 255, 196));

                        if (showHelp)
                        {
                            // The popup is drawn at 1.2 times resizeFactor and centred by
                            // subtracting half its scaled width; its top is a fifth of the screen
                            // height minus 40 scaled units. Languages other than German get the
                            // English image.
                            if (globals.language == Languages.German)
                                globals.ForegroundBatch.Draw(globals.textures["HelpPopupXBox_German"], new Vector2((float)globals.resX * 0.5f - (float)globals.textures["HelpPopupXBox_German"].Width * globals.resizeFactor * 1.2f * 0.5f, globals.resY / 5 - (int)Math.Round(40 * globals.resizeFactor)), null, new Color(255, 255, 255, 255), 0.0f, Vector2.Zero, globals.resizeFactor * 1.2f, SpriteEffects.None, 0.0f);
                            else // English if language not defined
                                globals.ForegroundBatch.Draw(globals.textures["HelpPopupXBox_English"], new Vector2((float)globals.resX * 0.5f - (float)globals.textures["HelpPopupXBox_English"].Width * globals.resizeFactor * 1.2f * 0.5f, globals.resY / 5 - (int)Math.Round(40 * globals.resizeFactor)), null, new Color(255, 255, 255, 255), 0.0f, Vector2.Zero, globals.resizeFactor * 1.2f, SpriteEffects.None, 0.0f);

                            // Back
                            Point B = new Point((int)Math.Round((double)((double)globals.resX * 0.5f + (double)((float)globals.textures["HelpPopupXBox_German"].Width * globals.resizeFactor * 1.2f) * 0.5 - (globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30.0f + globals.textures["Button_A"].Width + 15) * globals.resizeFactor)), globals.resY / 5 + (int)Math.Round((double)((float)globals.textures["HelpPopupXBox_German"].Height * globals.resizeFactor * 1.2f - 30f * globals.resizeFactor)));
                            // The Back hint's icon and label are placed from the German popup's
                            // width and height, near the popup's right and bottom edges.
                            globals.ForegroundBatch.Draw(globals.textures["Button_B"], new Rectangle(B.X, B.Y, (int)Math.Round(globals.textures["Button_B"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Button_B"].Height * globals.resizeFactor)), null, new Color(255, 255, 255, 255), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
                            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("common_back"), new Vector2((float)globals.resX * 0.5f + (float)globals.textures["HelpPopupXBox_German"].Width * globals.resizeFactor * 1.2f * 0.5f - (int)Math.Round((double)((globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30.0f) * globals.resizeFactor)), B.Y + 10 * globals.resizeFactor), new Color(192, 192, 192, 255), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                        }
                        else
                        {
                            // Title backdrop and the pause_menu text, centred with the unscaled
                            // text width, above the two buttons.
                            globals.ForegroundBatch.Draw(globals.textures["MainMenu_Backdrop"], new Rectangle((int)Math.Round(globals.resX * 0.5f - 340 * globals.resizeFactor), globals.TitleSafe.Top + (int)Math.Round(175 * globals.resizeFactor), (int)Math.Round(340 * globals.resizeFactor), (int)Math.Round(70 * globals.resizeFactor)), null, new Color(255, 255, 255, 255), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
                            globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("pause_menu"), new Vector2((float)globals.resX * 0.5f - globals.GothamNights.MeasureString(Functions.getString("pause_menu")).X / 2.0f, globals.TitleSafe.Top + 140f * globals.resizeFactor), new Color(Color.White, 255), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                            // The mouse cursor is drawn only with the pause buttons, not during
                            // play or in the help popup.
                            pause_resume.Draw();
                            pause_surrender.Draw();

                            globals.mouseCursor.Draw();
                        }

                    }

                    #endregion

                    if (ShowProjectileStatistics)
                    {
                        // Guarded by the fired count so the accuracy division never divides by
                        // zero; 30 hits from 40 shots show Acc=0.75.
                        if (globals.players[0].StatisticsForCurrentMission.projectiles_fired > 0)
                        {
                            float acc = (float)globals.players[0].StatisticsForCurrentMission.projectiles_hit / (float)globals.players[0].StatisticsForCurrentMission.projectiles_fired;
                            globals.ForegroundBatch.DrawString(globals.Titillium22, String.Format("Fired {0}\nHit {1}\nAcc={2}", globals.players[0].StatisticsForCurrentMission.projectiles_fired, globals.players[0].StatisticsForCurrentMission.projectiles_hit, acc), Vector2.Zero, Color.Yellow);
                        }
                    }
                }

                JobProfiler.Profiler.RecordEventEnter("EmitFGBatch");
                // Ends the HUD batch begun above; the subtitle block below begins its own.
                globals.ForegroundBatch.End();
                JobProfiler.Profiler.RecordEventExit("EmitFGBatch");
            }

            #region Draw Subtitles
            // Subtitles draw whether or not DrawHUD is set, only while a non-empty subtitle has
            // time left and HideMessages is off.
            if (!HideMessages && globals.scenario.curSubtitle != "" && globals.scenario.remainingSubtitleTime > 0f)
            {
                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                List<string> lines = globals.scenario.CurrentFormattedSubtitle;
                for (int i = 0; i < lines.Count; ++i)
                {
                    globals.ForegroundBatch.DrawString(globals.Titillium31_hud, lines[i], new Vector2(globals.resX * 0.5f - globals.Titillium31_hud.MeasureString(lines[i]).X * 0.5f * globals.resizeFactor, globals.TitleSafe.Bottom - (int)Math.Round((37 + 34 * lines.Count - 34 * i) * globals.resizeFactor)), Color.Silver, 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);
                }
                globals.ForegroundBatch.End();
            }
            #endregion
        }

        /// <summary>
        /// Called by Draw on every conclusion frame. isPaused halts the gameplay branch of Update
        /// and sends UpdateInput down its paused path, and showConclusion keeps the pause overlay
        /// hidden.
        /// </summary>
        public void drawMissionConclusion()
        {
            showConclusion = true;
            isPaused = true;

            globals.scenario.DrawConclusionScreen();
        }

        /// <summary>
        /// Per call: pause buttons get input, then, while alive and running, either ship controls
        /// (unpaused, no cut scene), pause and menu keys, or cut-scene skipping; finally the
        /// end-screen exit is checked. It returns 0 in every case.
        /// </summary>
        public override int UpdateInput()
        {
            // Decays by one frame's milliseconds and floors at zero; the turn keys below add twice
            // the frame time, so a held key climbs by one frame time per call.
            keyPressedTime -= globals.gameTime.ElapsedGameTime.Milliseconds;
            if (keyPressedTime < 0) keyPressedTime = 0;

            // Only while paused are the two buttons given input, the same condition under which
            // Draw shows them unless help or the conclusion is up.
            if (isPaused)
            {
                pause_resume.UpdateInput();
                pause_surrender.UpdateInput();
            }
            #region Interactive Update
            if (isInteractive && globals.players[0].ship.isAlive && globals.missionState == MissionState.running)
            {

                if (!isPaused && globals.cutScene.state == CutScene.CutSceneState.none)
                {
                    // Mouse steering maps the cursor's x to -1..1 around screen centre and turns
                    // by 0.8 times that, negated. On a 1280-wide screen, x = 960 gives (960 - 640)
                    // / 640 = 0.5 and rotate(-0.4).
                    if (globals.useMouse)
                    {
                        // Use mouse control
                        float mouseX = globals.curMouseState.X;
                        mouseX = MathHelper.Clamp(mouseX, 0, globals.resX);

                        mouseX -= (globals.resX * 0.5f);
                        mouseX /= (globals.resX * 0.5f);

                        globals.players[0].ship.rotate(-(mouseX * 0.8f));
                        // The wheel delta is divided by 10 in integer arithmetic before the float
                        // divide by 100, so one 120-unit notch forward gives -12, then -0.12, and
                        // raises Throttle by 0.12; deltas under 10 change nothing.
                        globals.players[0].ship.Throttle -= (oldWheelState - globals.curMouseState.ScrollWheelValue) / 10 / 100f;
                        oldWheelState = globals.curMouseState.ScrollWheelValue;

                        // These fire flags are overwritten by the gamepad branch below; the
                        // keyboard section then sets them true again on a mouse press, so the
                        // mouse still fires.
                        globals.players[0].ship.PrimaryFire = globals.curMouseState.LeftButton == ButtonState.Pressed;
                        globals.players[0].ship.SecondaryFire = globals.curMouseState.RightButton == ButtonState.Pressed;
                    }

                    // The whole control mapping is skipped while game-object updates are disabled;
                    // resetGame enables them again.
                    if (GameLocic.IsGameObjectUpdateEnabled)
                    {
                        #region Default Behaviour of Controls

                        // Both halves feed the stick magnitude through the same curve and apply
                        // the sign afterwards, so left and right respond alike and the curve is
                        // only evaluated from 0 to 1; a stick at rest still calls rotate with the
                        // curve's value at 0.
                        if (globals.curGamePadState.ThumbSticks.Left.X > 0)
                        {
                            globals.players[0].ship.rotate(-the_input_translation_curve.Evaluate(globals.curGamePadState.ThumbSticks.Left.X));
                            // With a pad connected, the cursor is recentred every frame, so mouse
                            // steering reads a zero offset and does not fight the stick.
                            if (globals.curGamePadState.IsConnected)
                                Mouse.SetPosition(globals.resX / 2, globals.resY / 2);
                        }
                        else
                        {
                            globals.players[0].ship.rotate(the_input_translation_curve.Evaluate(-globals.curGamePadState.ThumbSticks.Left.X));
                            if (globals.curGamePadState.IsConnected)
                                Mouse.SetPosition(globals.resX / 2, globals.resY / 2);
                        }

                        if (controlSheme == 0) //newXBox
                        {
                            // This branch only sets IsDeAccelerating and IsAccelerating to true;
                            // nothing here sets them back to false.
                            if (globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                                globals.players[0].ship.IsDeAccelerating = true;

                            if (globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                                globals.players[0].ship.IsAccelerating = true;

                            if (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickLeft))
                                globals.players[0].ship.strafe(-1);

                            if (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickRight))
                                globals.players[0].ship.strafe(1);

                            #region Activate Afterburner
                            // Afterburner lookup tries Afterburner, then SkirmishAfterburner.
                            // Holding the button keeps it active, and deactivate runs once, on the
                            // frame the button is released; a ship with neither system ignores the
                            // button.
                            if (globals.curGamePadState.IsButtonDown(Buttons.A))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).isActive = true;
                            }
                            else if (globals.oldGamePadState.IsButtonDown(Buttons.A) && globals.curGamePadState.IsButtonUp(Buttons.A))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).deactivate();
                            }
                            #endregion

                            globals.players[0].ship.PrimaryFire = globals.curGamePadState.IsButtonDown(Buttons.RightTrigger);
                            globals.players[0].ship.SecondaryFire = globals.curGamePadState.IsButtonDown(Buttons.LeftTrigger);

                            // Target lock fires on release and copies whatever Draw last aimed at,
                            // so releasing with nothing aimed clears the target.
                            if (globals.oldGamePadState.IsButtonDown(Buttons.X) && globals.curGamePadState.IsButtonUp(Buttons.X))
                            {
                                globals.players[0].ship.curTarget = globals.players[0].aimedShip;
                            }

                            if (globals.oldGamePadState.IsButtonDown(Buttons.B) && globals.curGamePadState.IsButtonUp(Buttons.B))
                            {
                                globals.players[0].ship.switchSecondary();
                            }


                        }
                        else if (controlSheme == 2) //Aviator
                        {
                            // Each shoulder changes Throttle by 0.02 per call while held, so the
                            // rate depends on how often UpdateInput runs.
                            float ch = 0.02f;
                            if (globals.curGamePadState.IsButtonDown(Buttons.RightShoulder))
                                globals.players[0].ship.Throttle += ch;

                            if (globals.curGamePadState.IsButtonDown(Buttons.LeftShoulder))
                                globals.players[0].ship.Throttle -= ch;

                            if (globals.curGamePadState.IsButtonDown(Buttons.LeftTrigger))
                                globals.players[0].ship.strafe(-1);

                            if (globals.curGamePadState.IsButtonDown(Buttons.RightTrigger))
                                globals.players[0].ship.strafe(1);

                            #region Activate Afterburner
                            if (globals.curGamePadState.IsButtonDown(Buttons.X))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).isActive = true;
                            }
                            else if (globals.curGamePadState.IsButtonUp(Buttons.X))
                            {
                                // Unlike the other layouts, deactivation here is level-based:
                                // whenever X is up and the afterburner is active it is
                                // deactivated, not just on the release frame.
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null && ((Afterburner)buffer).isActive)
                                    ((Afterburner)buffer).deactivate();
                            }
                            #endregion

                            globals.players[0].ship.PrimaryFire = globals.curGamePadState.IsButtonDown(Buttons.A);
                            globals.players[0].ship.SecondaryFire = globals.curGamePadState.IsButtonDown(Buttons.B);

                            if (globals.oldGamePadState.IsButtonDown(Buttons.Y) && globals.curGamePadState.IsButtonUp(Buttons.Y))
                            {
                                globals.players[0].ship.curTarget = globals.players[0].aimedShip;
                            }

                            // A fresh push of the right stick in any of its four directions
                            // switches the secondary weapon, once per push.
                            if ((globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickLeft) && globals.oldGamePadState.IsButtonUp(Buttons.RightThumbstickLeft) ||
                                (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickRight) && globals.oldGamePadState.IsButtonUp(Buttons.RightThumbstickRight)) ||
                                (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickUp) && globals.oldGamePadState.IsButtonUp(Buttons.RightThumbstickUp)) ||
                                (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickDown) && globals.oldGamePadState.IsButtonUp(Buttons.RightThumbstickDown))))
                            {
                                globals.players[0].ship.switchSecondary();
                            }



                        }
                        else if (controlSheme == 3) //newPS3
                        {
                            float ch = 0.02f;

                            // Throttle steps by 0.02 only when the left stick is pushed past 0.8
                            // either way, leaving a wide dead zone in the middle.
                            if (globals.curGamePadState.ThumbSticks.Left.Y < -0.8f)
                                globals.players[0].ship.Throttle -= ch;

                            if (globals.curGamePadState.ThumbSticks.Left.Y > 0.8f)
                                globals.players[0].ship.Throttle += ch;

                            // Strafe takes the analog right-stick x directly, from -1 to 1,
                            // instead of the fixed -1 or 1 the other layouts pass.
                            globals.players[0].ship.strafe(globals.curGamePadState.ThumbSticks.Right.X);

                            #region Activate Afterburner
                            if (globals.curGamePadState.IsButtonDown(Buttons.LeftShoulder))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).isActive = true;
                            }
                            else if (globals.oldGamePadState.IsButtonDown(Buttons.LeftShoulder) && globals.curGamePadState.IsButtonUp(Buttons.LeftShoulder))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).deactivate();
                            }
                            #endregion

                            globals.players[0].ship.PrimaryFire = globals.curGamePadState.IsButtonDown(Buttons.RightTrigger);
                            globals.players[0].ship.SecondaryFire = globals.curGamePadState.IsButtonDown(Buttons.LeftTrigger);

                            if (globals.oldGamePadState.IsButtonDown(Buttons.A) && globals.curGamePadState.IsButtonUp(Buttons.A))
                            {
                                globals.players[0].ship.curTarget = globals.players[0].aimedShip;
                            }

                            if (globals.oldGamePadState.IsButtonDown(Buttons.RightShoulder) && globals.curGamePadState.IsButtonUp(Buttons.RightShoulder))
                            {
                                globals.players[0].ship.switchSecondary();
                            }
                        }
                        else //either Xbox or PS3
                        {
                            // Throttle snaps to 0 or 1 from the left trigger; Math.Round rounds
                            // half to even, so 0.5 gives 0, while 0.7 gives 1.
                            globals.players[0].ship.Throttle = (int)Math.Round(globals.curGamePadState.Triggers.Left);

                            if (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickLeft))
                                globals.players[0].ship.strafe(-1);

                            if (globals.curGamePadState.IsButtonDown(Buttons.RightThumbstickRight))
                                globals.players[0].ship.strafe(1);

                            #region Activate Afterburner
                            if (globals.curGamePadState.IsButtonDown(Buttons.A))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).isActive = true;
                            }
                            else if (globals.oldGamePadState.IsButtonDown(Buttons.A) && globals.curGamePadState.IsButtonUp(Buttons.A))
                            {
                                ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                                if (buffer == null)
                                    buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                                if (buffer != null)
                                    ((Afterburner)buffer).deactivate();
                            }
                            #endregion

                            globals.players[0].ship.PrimaryFire = globals.curGamePadState.IsButtonDown(Buttons.RightTrigger);
                            // In this layout the secondary fires on the right shoulder rather than
                            // the left trigger.
                            globals.players[0].ship.SecondaryFire = globals.curGamePadState.IsButtonDown(Buttons.RightShoulder);

                            if (globals.oldGamePadState.IsButtonDown(Buttons.X) && globals.curGamePadState.IsButtonUp(Buttons.X))
                            {
                                globals.players[0].ship.curTarget = globals.players[0].aimedShip;
                            }

                            if (globals.oldGamePadState.IsButtonDown(Buttons.B) && globals.curGamePadState.IsButtonUp(Buttons.B))
                            {
                                globals.players[0].ship.switchSecondary();
                            }
                        }

                        #region Keyboard Controls
                        // Turning ramps while the key is held: the first pressed frame resets the
                        // ramp to 0, later frames add two frame times after the one-frame decay,
                        // capped at 500, so the turn grows to 500 * 0.002 = 1. At 16 ms frames
                        // that cap is reached after about 31 frames. Left and Right share one ramp
                        // value.
                        if (globals.curKeyState.IsKeyDown(globals.myMap.Left))
                        {
                            if (globals.oldKeyState.IsKeyDown(globals.myMap.Left) || globals.oldGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft))
                                this.keyPressedTime += globals.gameTime.ElapsedGameTime.Milliseconds * 2;
                            else
                                this.keyPressedTime = 0;

                            if (this.keyPressedTime > 500) this.keyPressedTime = 500;
                            globals.players[0].ship.rotate((float)this.keyPressedTime * 0.002f);
                            Mouse.SetPosition(globals.resX / 2, globals.resY / 2);
                        }

                        // Mirrors the Left handling with the opposite rotation sign and also
                        // recentres the cursor.
                        if (globals.curKeyState.IsKeyDown(globals.myMap.Right))
                        {
                            if (globals.oldKeyState.IsKeyDown(globals.myMap.Right) || globals.oldGamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                                this.keyPressedTime += globals.gameTime.ElapsedGameTime.Milliseconds * 2;
                            else
                                this.keyPressedTime = 0;

                            if (this.keyPressedTime > 500) this.keyPressedTime = 500;
                            globals.players[0].ship.rotate(-(float)this.keyPressedTime * 0.002f);
                            Mouse.SetPosition(globals.resX / 2, globals.resY / 2);
                        }

                        // Keyboard controls run after the gamepad layout, whatever controlSheme
                        // is, and can only add to it.
                        if (globals.curKeyState.IsKeyDown(globals.myMap.DecreaseSpeed))
                            globals.players[0].ship.IsDeAccelerating = true;

                        if (globals.curKeyState.IsKeyDown(globals.myMap.IncreaseSpeed))
                            globals.players[0].ship.IsAccelerating = true;

                        if (globals.curKeyState.IsKeyDown(globals.myMap.StrafeLeft))
                            globals.players[0].ship.strafe(-1);

                        if (globals.curKeyState.IsKeyDown(globals.myMap.StrafeRight))
                            globals.players[0].ship.strafe(1);

                        #region Activate Afterburner
                        // The same afterburner lookup, held to activate and deactivated once on
                        // the key's release.
                        if (globals.curKeyState.IsKeyDown(globals.myMap.Afterburner))
                        {
                            ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                            if (buffer == null)
                                buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                            if (buffer != null)
                                ((Afterburner)buffer).isActive = true;
                        }
                        else if (globals.oldKeyState.IsKeyDown(globals.myMap.Afterburner) && globals.curKeyState.IsKeyUp(globals.myMap.Afterburner))
                        {
                            ShipSystem buffer = globals.players[0].ship.searchSystem("Afterburner");

                            if (buffer == null)
                                buffer = globals.players[0].ship.searchSystem("SkirmishAfterburner");


                            if (buffer != null)
                                ((Afterburner)buffer).deactivate();
                        }
                        #endregion

                        // Only sets the flags true, so a gamepad or mouse press applied above is
                        // kept.
                        if (globals.curKeyState.IsKeyDown(globals.myMap.PrimWeapon) || globals.curMouseState.LeftButton == ButtonState.Pressed)
                            globals.players[0].ship.PrimaryFire = true;
                        if (globals.curKeyState.IsKeyDown(globals.myMap.SecondaryWeapon) || globals.curMouseState.RightButton == ButtonState.Pressed)
                            globals.players[0].ship.SecondaryFire = true;

                        // Locks on release of the key, copying Draw's current aimedShip, which may
                        // be null.
                        if (globals.oldKeyState.IsKeyDown(globals.myMap.SelectTarget) && globals.curKeyState.IsKeyUp(globals.myMap.SelectTarget))
                        {
                            globals.players[0].ship.curTarget = globals.players[0].aimedShip;
                        }

                        if (globals.oldKeyState.IsKeyDown(globals.myMap.switchSecondary) && globals.curKeyState.IsKeyUp(globals.myMap.switchSecondary))
                        {
                            globals.players[0].ship.switchSecondary();
                        }
                        #endregion
                        #endregion
                    }
                }

                // Pause, help, menu and debug keys are handled only outside cut scenes; during
                // one, Cancel or Start skips it instead.
                if (globals.cutScene.state == CutScene.CutSceneState.none)
                {
                    // pause button toggles pause
                    if (globals.oldKeyState.IsKeyUp(globals.myMap.Cancel) && globals.curKeyState.IsKeyDown(globals.myMap.Cancel) ||
                        globals.oldGamePadState.IsButtonUp(Buttons.Start) && globals.curGamePadState.IsButtonDown(Buttons.Start))
                    {
                        // Toggles on the press edge of Cancel or Start. Unpausing zeroes viewTimer
                        // for a current message of type 1 and also closes any open help.
                        if (isPaused)
                        {
                            if (messageWindow.curMessage != null && messageWindow.curMessage.type == 1) messageWindow.viewTimer = 0f;
                            isPaused = false;
                            globals.audioManager.PlayMenuAcceptCue();

                            if (showHelp) showHelp = false;
                        }
                        else
                        {
                            // Pausing selects Resume and clears both highlights; the menu block
                            // later in this call then highlights Resume.
                            isPaused = true;
                            selectedOption = 1;

                            pause_resume.isSelected = pause_surrender.isSelected = false;
                        }
                    }

                    // click "Back"
                    if (isPaused && (globals.oldGamePadState.IsButtonUp(Buttons.B) && globals.curGamePadState.IsButtonDown(Buttons.B)))
                    {
                        // B closes the help popup first if open, and otherwise leaves the pause
                        // menu.
                        if (showHelp) showHelp = false;
                        else isPaused = false;

                        globals.audioManager.PlayMenuAcceptCue();
                    }

                    if (isPaused)
                    {
                        if (!showHelp)
                        {
                            #region Menu Controls

                            // Down moves to the next entry and wraps 2 back to 1; Up below wraps 1
                            // to 2, each with a click sound.
                            if ((globals.oldKeyState.IsKeyUp(globals.myMap.Down) && globals.curKeyState.IsKeyDown(globals.myMap.Down)) ||
                                ((globals.oldGamePadState.IsButtonUp(Buttons.DPadDown) && globals.curGamePadState.IsButtonDown(Buttons.DPadDown)) ||
                                    (globals.oldGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))))
                            {
                                this.selectedOption++;
                                if (this.selectedOption > 2) this.selectedOption = 1;
                                globals.audioManager.PlayMenuClickCue();
                            }
                            if ((globals.oldKeyState.IsKeyUp(globals.myMap.Up) && globals.curKeyState.IsKeyDown(globals.myMap.Up)) ||
                                ((globals.oldGamePadState.IsButtonUp(Buttons.DPadUp) && globals.curGamePadState.IsButtonDown(Buttons.DPadUp)) ||
                                globals.oldGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)))
                            {
                                this.selectedOption--;
                                if (this.selectedOption < 1) this.selectedOption = 2;
                                globals.audioManager.PlayMenuClickCue();
                            }

                            // Keeps the highlights in step with selectedOption on every paused
                            // call without help, whether the change came from keys or the button
                            // handlers.
                            if (selectedOption == 1)
                            {
                                pause_resume.isSelected = true;
                                pause_surrender.isSelected = false;
                            }
                            else
                            {
                                pause_resume.isSelected = false;
                                pause_surrender.isSelected = true;
                            }

                            // Confirm takes the keyboard OK key or the A press edge. Resume
                            // unpauses; Surrender does the same as ClickSurrender, failing the
                            // mission with zero delay so the conclusion shows at once.
                            if (globals.input_mediator.WasKeyPressed(globals.myMap.OK) ||
                            ((globals.oldGamePadState.IsButtonUp(Buttons.A) && (globals.curGamePadState.IsButtonDown(Buttons.A)))))
                            {
                                switch (this.selectedOption)
                                {
                                    case 1:
                                        this.isPaused = false;
                                        break;
                                    case 2:
                                        this.isPaused = false;
                                        globals.scenario.setMissionFailure("");
                                        globals.scenario.missionEndingDelay = 0f;
                                        break;
                                    case 3: break;
                                    case 4: break;
                                }
                                globals.audioManager.PlayMenuAcceptCue();
                            }

                            #endregion
                        }
                    }

                    // Toggles on release of the Help key. The final state comes from the second
                    // block: opening help always pauses, and closing help always unpauses, even if
                    // the game was paused before.
                    if ((globals.oldKeyState.IsKeyDown(globals.myMap.Help) && globals.curKeyState.IsKeyUp(globals.myMap.Help)))
                    {
                        if (isPaused && !showHelp)
                            isPaused = false;
                        else
                            isPaused = true;

                        if (showHelp)
                        {
                            showHelp = false;
                            isPaused = false;
                        }
                        else
                        {
                            showHelp = true;
                            isPaused = true;
                        }
                    }

                    // In debug mode, releasing Delete removes the ship currently aimed at, if any.
                    if (globals.debugMode && (globals.oldKeyState.IsKeyDown(Keys.Delete) && globals.curKeyState.IsKeyUp(Keys.Delete)))
                    {
                        if(globals.players[0].aimedShip != null)
                            globals.players[0].aimedShip.remove();
                    }

                }
                else
                {
                    // Skips on release of Cancel or Start, only while the cut scene is playing and
                    // not fading; it sets the scenario's curStep to -1 and stops any current
                    // speech immediately.
                    if (globals.oldKeyState.IsKeyDown(globals.myMap.Cancel) && globals.curKeyState.IsKeyUp(globals.myMap.Cancel) || globals.oldGamePadState.IsButtonDown(Buttons.Start) && globals.curGamePadState.IsButtonUp(Buttons.Start))
                    {
                        if (!globals.cutScene.isFadingOut && !globals.cutScene.isFadingIn && globals.cutScene.state == CutScene.CutSceneState.playing)
                        {
                            globals.scenario.curStep = -1;
                            if (globals.curSpeech != null)
                            {
                                globals.curSpeech.Stop(AudioStopOptions.Immediate);
                            }
                            globals.audioManager.PlayMenuAcceptCue();
                        }
                    }
                }
            }
            #endregion END OF Interactive Update

            // Runs outside the interactive block, so the end-screen exit is checked every call
            // once the player is dead or the mission is no longer running.
            if (!globals.players[0].ship.isAlive || globals.missionState != MissionState.running)
            {//player died
                if (!missionEndEntryFlag)
                {
                    // Waits for A to be up, since it may still be held from gameplay, then clears
                    // both gamepad states so the held press is not seen as a new one.
                    if (globals.curGamePadState.IsButtonUp(Buttons.A))//The A button can be held down after the mission end
                    {
                        missionEndEntryFlag = true;
                        globals.oldGamePadState = new GamePadState();
                        globals.curGamePadState = new GamePadState();
                        globals.audioManager.PlayMenuAcceptCue();
                    }

                }
                if (missionEndEntryFlag)
                {
                    // A fresh Cancel key or A press leaves the end screen: the alarm cue is
                    // paused, keyboard states are cleared so the same press does not reach the
                    // next screen, and the battle is reset.
                    if (globals.input_mediator.WasKeyPressed(globals.myMap.Cancel) || globals.input_mediator.WasButtonPressed(Buttons.A))
                    {
                        if (this.alert.IsPlaying)
                        {
                            this.alert.Pause();
                        }

                        globals.curKeyState = new KeyboardState();
                        globals.oldKeyState = new KeyboardState();
                        // Campaign scenarios return to mission selection; any other scenario
                        // returns to the PC main screen.
                        if (globals.scenario.isCampaignScenario)
                        {
                            this.resetGame();
                            globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
                        }
                        else
                        {
                            this.resetGame();
                            globals.game.ChangeGameState(GameStates._MainScreen_PC);
                        }
                        globals.audioManager.PlayMenuAcceptCue();
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// keyPressedTime holds the turn-key ramp in milliseconds, from 0 to 500; oldWheelState is
        /// the previous scroll value that the mouse throttle compares against.
        /// </summary>
        int keyPressedTime, oldWheelState;
        float old_xPos, oldTime;

        /// <summary>
        /// Builds a four-key curve from (0, 0) to (1, 1) with the given tangents, which UpdateInput
        /// uses to map stick magnitude to turn amount; callers pass only values from 0 to 1 and
        /// apply the sign themselves.
        /// </summary>
        private static Curve GenerateInputTranslationCurve()
        {
            Curve ret = new Curve();
            ret.Keys.Add(new CurveKey(0f, 0f, 0f, 0f));
            ret.Keys.Add(new CurveKey(0.3586478f, 0.22844404f, 0.42165843f, 0.49048033f));
            ret.Keys.Add(new CurveKey(0.7758331f, 0.91213876f, 0.50187993f, 0.26967606f));
            ret.Keys.Add(new CurveKey(1f, 1f, 0f, 0f));

            return ret;
        }
        /// <summary>
        /// Built once when the class is first initialised and shared by all instances.
        /// </summary>
        static Curve the_input_translation_curve = GenerateInputTranslationCurve();
    }
}
