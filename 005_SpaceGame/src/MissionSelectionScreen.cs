/*
 * Runs the mission picker: a 3D view of orbiting planets and moons in which the camera flies to
 * the body tied to the chosen mission, while a side panel shows that scenario's title and
 * description. Show builds the body list, picks the highest unlocked mission, loads its scenario
 * and places the camera; Update then moves the bodies and eases the camera toward the chosen one,
 * and Draw renders the scene followed by the 2D panel and buttons. Mouse buttons and keyboard or
 * gamepad input in UpdateInput follow the same steps: change selectedMission, clamp it to the
 * player's progress, load the matching scenario, then call setCamera to adjust zoom. The planets
 * list, selectedMission and cameraZoom are shared by all of these, so Show must fill planets
 * before any update or input indexes it, and Hide empties it again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class MissionSelectionScreen : GameScreen
    {
        #region variables

        #region buttons

        private Button btnNextScreen, btnBackScreen;
        private Button btnZoomIn, btnZoomOut;
        private Button btnNextMission, btnPrevMission;

        #endregion

        /// <summary>
        /// Used as the highest selectable mission index rather than a count: the next-mission
        /// handlers stop incrementing at 11, which is the last index of the 12-entry
        /// missionLocations.
        /// </summary>
        public const int missionCount = 11;

        private List<PlanetData> planets = new List<PlanetData>();

        /// <summary>
        /// Maps a mission index to an index in planets. For example, mission 0 maps to 2, the third
        /// body added in Show (Earth), and mission 1 maps to 16 (Saturn_Rhea). Every value must
        /// stay below the 18 bodies that Show adds.
        /// </summary>
        private int[] missionLocations = {2,16,1,4,12,1,7,8,4,11,17,2};

        /// <summary>
        /// Multiplies the camera's height and back offsets, so smaller values bring the camera
        /// closer. Zoom-out stops raising it at 1.0, and zoom-in stops lowering it at twice the
        /// selected body's scale.
        /// </summary>
        private float cameraZoom = 1.0f;

        /// <summary>
        /// Grows every frame and is added to each body's start angle, which is then converted from
        /// degrees, so it sets how far all orbits have advanced.
        /// </summary>
        private float elapsedRotation;

        private Rectangle posMissionList = Rectangle.Empty;
        /// <summary>
        /// Shifts both the camera and its target sideways by this amount times the body's scale.
        /// Show picks 90000 or 50000 depending on the aspect ratio.
        /// </summary>
        private float cameraTargetOffsetX = 50000f;

        private Vector3 lightDirection;
        
        /// <summary>
        /// Kept between 0 and missionCount and never above MissionProgression + 1, the first
        /// mission not yet completed.
        /// </summary>
        public int selectedMission;
        #endregion

        #region set-up

        public MissionSelectionScreen()
            :base()
        {
            // The mission panel is 600 scaled pixels wide and the safe area's height less 70
            // scaled pixels, anchored to the top-right of TitleSafe4_3. Show rebuilds the same
            // rectangle as posMissionList.
            Point tmpNavSize = new Point((int)Math.Round(600 * globals.resizeFactor), globals.TitleSafe4_3.Height - (int)Math.Round(70 * globals.resizeFactor));
            Rectangle tmpNavPos = new Rectangle(globals.TitleSafe4_3.Right - tmpNavSize.X, globals.TitleSafe4_3.Top, tmpNavSize.X, tmpNavSize.Y);

            // Back and Next are 145x40 and sit 5 px below the panel. Back is 1 px in from the
            // panel's left edge, and Next starts 147 px left of its right edge, which leaves a 2
            // px gap.
            btnBackScreen = new Button(new Rectangle(tmpNavPos.X + 1, tmpNavPos.Y + tmpNavPos.Height + 5, 145, 40), Functions.getString("common_back"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);
            btnBackScreen.Click += ClickPrevScreen;
            btnNextScreen = new Button(new Rectangle(tmpNavPos.X + tmpNavPos.Width - 147, tmpNavPos.Y + tmpNavPos.Height + 5, 145, 40), Functions.getString("common_next"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);
            btnNextScreen.Click += ClickNextScreen;

            // The previous-mission arrow sits in the bottom-left corner of the safe area, and the
            // next arrow sits one arrow width plus 1 px to its right. The vertical offset is
            // scaled by resizeFactor, but the button size uses the unscaled texture size.
            btnPrevMission = new Button(new Rectangle(globals.TitleSafe4_3.Left, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Left_w"].Height * globals.resizeFactor)), (int)Math.Round(globals.textures["Arrow_Left_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Left_w"].Height * 1f)), "", globals.textures["Arrow_Left_w"], globals.textures["Arrow_Left_c"], null, SpriteEffects.None, 0.0f);
            btnPrevMission.Click += ClickPrevMission;
            btnNextMission = new Button(new Rectangle(globals.TitleSafe4_3.Left + globals.textures["Arrow_Right_w"].Width + 1, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Right_w"].Height * globals.resizeFactor)), (int)Math.Round(globals.textures["Arrow_Right_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Right_w"].Height * 1f)), "", globals.textures["Arrow_Right_w"], globals.textures["Arrow_Right_c"], null, SpriteEffects.None, 0.0f);
            btnNextMission.Click += ClickNextMission;

            // The zoom arrows sit one row above the mission arrows, raised by the up-arrow and
            // right-arrow heights plus 10, all scaled.
            btnZoomIn = new Button(new Rectangle(globals.TitleSafe4_3.Left, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Up_w"].Height + globals.textures["Arrow_Right_w"].Height + 10) * globals.resizeFactor), (int)Math.Round(globals.textures["Arrow_Up_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Up_w"].Height * 1f)), "", globals.textures["Arrow_Up_w"], globals.textures["Arrow_Up_c"], null, SpriteEffects.None, 0.0f);
            btnZoomIn.Click += ClickZoomIn;
            btnZoomOut = new Button(new Rectangle(globals.TitleSafe4_3.Left + globals.textures["Arrow_Down_w"].Width + 1, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Down_w"].Height + globals.textures["Arrow_Right_w"].Height + 10) * globals.resizeFactor), (int)Math.Round(globals.textures["Arrow_Down_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Down_w"].Height * 1f)), "", globals.textures["Arrow_Down_w"], globals.textures["Arrow_Down_c"], null, SpriteEffects.None, 0.0f);
            btnZoomOut.Click += ClickZoomOut;
        }
        /// <summary>
        /// Zooms in by 0.1 while cameraZoom is above twice the selected body's scale. The test
        /// comes before the step, so the value can land up to 0.1 under the limit. For example,
        /// Earth's limit is 0.12756, so a zoom of 0.2 drops to 0.1. The accept cue plays even when
        /// nothing changes.
        /// </summary>
        public void ClickZoomIn(object sender, EventArgs args)
        {
            if (cameraZoom > planets[missionLocations[selectedMission]].scale * 2f)
            {
                cameraZoom -= 0.1f;
            }
            globals.audioManager.PlayMenuAcceptCue();
        }
        /// <summary>
        /// Zooms out by 0.1 while below 1.0. Since the test comes before the step, 0.95 becomes
        /// 1.05.
        /// </summary>
        public void ClickZoomOut(object sender, EventArgs args)
        {
            if (cameraZoom < 1.0f)
            {
                cameraZoom += 0.1f;
            }
            globals.audioManager.PlayMenuAcceptCue();
        }
		
		/// <summary>
		/// Steps to the previous mission, clamps it to unlocked progress, reloads that scenario and
		/// lets setCamera fix the zoom for the new body.
		/// </summary>
		public void ClickPrevMission(object sender, EventArgs args)
		{
            int pLastMission = selectedMission;
			if (selectedMission > 0)
			{
                selectedMission--;
                globals.audioManager.PlayMenuClickCue();
			}
            // With MissionProgression at 2, for example, the cap is 3.
            if (selectedMission > (globals.players[0].MissionProgression + 1))
            {
                selectedMission = (globals.players[0].MissionProgression + 1);
            }
            // The index is zero-padded to two digits, so mission 3 loads "Mission03". The scenario
            // reloads even when the index did not change.
            globals.game.loadScenario(string.Format("Mission{0:00}", selectedMission), new List<string>());
            // Receives the old index so that setCamera can tell whether the view was fully zoomed
            // in on the previous body.
            setCamera(pLastMission);
			globals.audioManager.PlayMenuAcceptCue();
		}

        /// <summary>
        /// With MissionProgression at 2 and mission 3 selected, the index goes to 4 and the click
        /// cue plays, then the clamp below sets it back to 3 and "Mission03" is reloaded.
        /// </summary>
        public void ClickNextMission(object sender, EventArgs args)
		{
            int pLastMission = selectedMission;
			if (selectedMission < missionCount)
			{
                selectedMission++;
                globals.audioManager.PlayMenuClickCue();
			}
			if (selectedMission > (globals.players[0].MissionProgression + 1))
			{
				selectedMission = (globals.players[0].MissionProgression + 1);
			}
            globals.game.loadScenario(string.Format("Mission{0:00}", selectedMission), new List<string>());
            setCamera(pLastMission);
			globals.audioManager.PlayMenuAcceptCue();
		}

        /// <summary>
        /// Leaves for the main screen. The loaded scenario is ended first because it will not be
        /// played.
        /// </summary>
        public void ClickPrevScreen(object sender, EventArgs args)
		{
			state = (int)States.TransitionOut;
            if (globals.scenario != null)
            {
                globals.scenario.end();
            }

			targetScreen = GameStates._MainScreen_PC;
			globals.audioManager.PlayMenuAcceptCue();
		}        

        /// <summary>
        /// Loads the scenario chosen by the last loadScenario call and leaves the screen. Mission 0
        /// goes straight to battle, while every other mission passes through the ship yard first.
        /// </summary>
        public void ClickNextScreen(object sender, EventArgs args)
        {
            globals.scenario.load();
            state = (int)States.TransitionOut;
            
            if (selectedMission == 0)
                targetScreen = GameStates._BattleScreen;
            else
                targetScreen = GameStates._ShipYardScreen;

            globals.audioManager.PlayMenuAcceptCue();
        }

        public override void Show(GameStates pGameState)
        {
            // loadData only forwards to the base class.
            loadData();
            globals.curMusic.SetVariable("Mood", 0);

			curTransitionTime = 0f;

			state = (int)States.TransitionIn;

            posMissionList = new Rectangle(globals.TitleSafe4_3.Right - (int)Math.Round(600 * globals.resizeFactor), globals.TitleSafe4_3.Top, (int)Math.Round(600 * globals.resizeFactor), globals.TitleSafe4_3.Height - (int)Math.Round(70 * globals.resizeFactor));

			// The order of these calls matters. Each moon's parent index is computed from
			// planets.Count at the moment of its Add, so Count - n points back to a body added
			// earlier. For example, Earth_Moon sees Count 3 and gets parent 2 (Earth), and
			// Mars_Phobos sees Count 6 and gets parent 6 - 2 = 4 (Mars). Inserting a body would
			// shift both these parents and the targets in missionLocations.
			planets.Add(new PlanetData(PLANETS.Mercury, 90, 15000, -1, 0.02439f, 1));
			planets.Add(new PlanetData(PLANETS.Venus, 180, 35000, -1, 0.06051f, 1));
			planets.Add(new PlanetData(PLANETS.Earth, 270, 45000, -1, 0.06378f, 1));
			planets.Add(new PlanetData(PLANETS.Earth_Moon, 0, 9000, planets.Count - 1, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Mars, 360, 55000, -1, 0.03397f, 1));
			planets.Add(new PlanetData(PLANETS.Mars_Deimos, 0, 6000, planets.Count - 1, 0.5f, 2));
			planets.Add(new PlanetData(PLANETS.Mars_Phobos, 135, 8000, planets.Count - 2, 0.25f, 2));
			planets.Add(new PlanetData(PLANETS.Jupiter, 45, 65000, -1, 0.12f, 1));
			planets.Add(new PlanetData(PLANETS.Jupiter_Callisto, 45, 10000, planets.Count - 1, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Jupiter_Europa, 135, 12000, planets.Count - 2, 0.01738f, 2));
            planets.Add(new PlanetData(PLANETS.Jupiter_Ganymede, 330, 14000, planets.Count - 3, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Jupiter_Io, 225, 16000, planets.Count - 4, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Saturn, 225, 75000, -1, 0.12f, 1));
			planets.Add(new PlanetData(PLANETS.Saturn_Hyperion, 45, 10000, planets.Count - 1, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Saturn_Mimas, 345, 12000, planets.Count - 2, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Saturn_Phoebe, 135, 14000, planets.Count - 3, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Saturn_Rhea, 190, 16000, planets.Count - 4, 0.01738f, 2));
			planets.Add(new PlanetData(PLANETS.Saturn_Tehys, 260, 20000, planets.Count - 5, 0.01738f, 2));


            // Holds the mission left selected on the previous visit, or 0 on the first one, so
            // that setCamera can compare zoom limits.
            int pLastMission = selectedMission;
            // Opens on the first unfinished mission, capped at the last entry of missionLocations.
            // For example, a progression of 20 still gives 11.
            selectedMission = Math.Min(globals.players[0].MissionProgression + 1, missionLocations.Length - 1);

            globals.game.loadScenario(string.Format("Mission{0:00}", selectedMission), new List<string>());
            setCamera(pLastMission);

            // A value above 1.34 means the screen is wider than 4:3 (about 1.333), which gets the
            // larger sideways offset.
            if (globals.aspectRatioRes > 1.34f)
                cameraTargetOffsetX = 90000f;
            else
                cameraTargetOffsetX = 50000f;

			// On entry the camera is placed directly rather than eased as in Update. Moons keep
			// more height when zoomed in. At cameraZoom 0.1, a moon's height factor is 0.1 * 0.8 +
			// 0.2 = 0.28, giving 21000, while a top-level body gets only 7500.
			if (planets[missionLocations[selectedMission]].parent != -1)
				globals.camera.position = planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 75000 * (cameraZoom * 0.8f + 0.2f), 150000 * cameraZoom);
			else
				globals.camera.position = planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 75000 * cameraZoom, 150000 * cameraZoom);
			globals.camera.cameraTarget = planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 0, 0);

            globals.camera.switchCamera(CameraType.TrackTargetFromFixedLocation);

            // Pushes the far plane out so bodies up to 75000 units from the origin, seen from
            // camera offsets of up to 150000, stay visible. Hide restores the default.
            globals.camera.FarPlane = 1000000;
        }

		public override void Hide()
		{
			// Emptying the list lets the next Show rebuild exactly 18 bodies. Without this, the
			// list would grow on each visit.
			planets.Clear();

			base.Hide();

            globals.camera.ResetFarPlane();
		}

        public override void loadData()
        {
            base.loadData();
        }

        #endregion

        #region loop

		/// <summary>
		/// Orbits and camera advance only while the screen has not ended, but base.Update runs in
		/// every state.
		/// </summary>
		public override void Update()
		{
            if (state != (int)States.Ended)
            {
				globals.skyBox.UpdateObject(globals.gameTime);

                globals.lensFlare.LightDirection = globals.camera.position;

				// The value is converted to radians here but used as degrees later, so the orbits
				// advance about 3.49 degrees per second. At 60 fps that is 200 * 0.0167 = 3.33
				// degrees, or 0.058 per frame.
				elapsedRotation += MathHelper.ToRadians(200f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);

				// Parents come before their moons in the list, so each moon reads its parent's
				// position already updated for this frame.
				foreach (PlanetData curPlanet in planets)
				{
					curPlanet.planet.UpdateObject(globals.gameTime);

					if (curPlanet.parent != -1)
					{
						// Moons circle their parent in the XZ plane, with their angle scaled by
						// rotationSpeed. The Show data gives every moon 2, which roughly doubles
						// the orbit rate.
						curPlanet.planet.Position = planets[curPlanet.parent].planet.Position + new Vector3(curPlanet.distance * (float)Math.Sin(MathHelper.ToRadians(curPlanet.angle + elapsedRotation * curPlanet.rotationSpeed)), 0, curPlanet.distance * (float)Math.Cos(MathHelper.ToRadians(curPlanet.angle + elapsedRotation * curPlanet.rotationSpeed)));
					}
					else
					{
						// Top-level bodies circle the origin at y = 0. For example, Mercury at
						// angle 90 with no rotation yet sits at (15000, 0, 0).
						curPlanet.planet.Position = new Vector3(curPlanet.distance * (float)Math.Sin(MathHelper.ToRadians(curPlanet.angle + elapsedRotation)), 0, curPlanet.distance * (float)Math.Cos(MathHelper.ToRadians(curPlanet.angle + elapsedRotation)));
					}
				}

				// SmoothStep clamps its amount to 0..1 and eases it cubically. At 60 fps, 6 *
				// 0.0167 = 0.1 becomes 0.028, so the camera covers about 2.8% of the remaining gap
				// each frame while following a moving body.
				if (planets[missionLocations[selectedMission]].parent != -1)
                    globals.camera.position = Vector3.SmoothStep(globals.camera.position, planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 75000 * (cameraZoom * 0.8f + 0.2f), 150000 * cameraZoom), 6f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
				else
                    globals.camera.position = Vector3.SmoothStep(globals.camera.position, planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 75000 * cameraZoom, 150000 * cameraZoom), 6f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
				// The target uses 8 times dt, which gives about 4.9% per frame at 60 fps, so the
				// view turns to the new body before the camera finishes travelling.
				globals.camera.cameraTarget = Vector3.SmoothStep(globals.camera.cameraTarget, planets[missionLocations[selectedMission]].planet.Position + new Vector3(cameraTargetOffsetX * planets[missionLocations[selectedMission]].scale, 0, 0), 8f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
            }
			
            base.Update();
		}

        public override void Draw()
        {
            if (state != (int)States.Ended)
            {
                globals.skyBox.draw();

                globals.lensFlare.Draw(globals.gameTime);

                foreach (PlanetData curPlanet in planets)
                {
					curPlanet.planet.draw();
                    curPlanet.planet.drawRings();
                }

				if (globals.bloom != null)
				{
					globals.bloom.Draw(globals.gameTime);
				}
				
                // Immediate mode draws sprites in call order, and the alpha comes from the base
                // screen's fade, so the whole overlay fades with transitions.
                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // The heading sits 24 scaled pixels above the safe area's top edge.
                globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("mission_selection"), new Vector2(globals.TitleSafe4_3.Left, globals.TitleSafe4_3.Top - (24 * globals.resizeFactor)), new Color(255, 255, 255, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                
                globals.ForegroundBatch.Draw(globals.textures["Box1_V"], posMissionList, null, new Color(255, 255, 255, (int)alpha), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
                
                // The panel text and every button are drawn only while a scenario is loaded.
                if (globals.scenario != null)
                {
                    globals.ForegroundBatch.DrawString(globals.Titillium40, globals.scenario.title, new Vector2(posMissionList.Left + (int)Math.Round(30 * globals.resizeFactor), posMissionList.Top + 13), new Color(255, 215, 2, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                    // The wrap width of 540 is the 600-wide panel less a 30 px margin on each
                    // side.
                    List<string> tmpFormattedList = Functions.formatString(globals.Titillium34, globals.scenario.description, (int)Math.Round(540 * globals.resizeFactor));

                    for (int i = 0; i < tmpFormattedList.Count; i++)
                    {
                        // Description lines start 40 px below the title line, at top + 13, and
                        // step down 25 px each. These offsets are not scaled.
                        globals.ForegroundBatch.DrawString(globals.Titillium34, tmpFormattedList[i], new Vector2(posMissionList.Left + (int)Math.Round(30 * globals.resizeFactor), posMissionList.Top + 53 + i * 25), new Color(192, 192, 192, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    }
                    globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("mission_switch"), new Vector2(globals.TitleSafe4_3.Left + globals.textures["Arrow_Left_w"].Width * 2 + 15, globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Left_w"].Height * globals.resizeFactor)), new Color(192, 192, 192, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    if (globals.aspectRatioRes > 1.34)
                        globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("mission_zoom"), new Vector2(globals.TitleSafe4_3.Left + globals.textures["Arrow_Up_w"].Width * 2 + 15, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Up_w"].Height * 2 + 5) * globals.resizeFactor)), new Color(192, 192, 192, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    else
                        globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("mission_zoom"), new Vector2(globals.TitleSafe4_3.Left + globals.textures["Arrow_Up_w"].Width * 2 + 15, globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Arrow_Up_w"].Height * 2 + 5) * globals.resizeFactor)), new Color(192, 192, 192, (int)alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                    // Next appears only when the player may play the selected mission.
                    if (globals.players[0].CanPlayMission(selectedMission))
                        btnNextScreen.Draw();
                    btnBackScreen.Draw();

                    btnZoomIn.Draw();
                    btnZoomOut.Draw();

                    btnNextMission.Draw();
                    btnPrevMission.Draw();
                }
                // The cursor is drawn last so it sits above every other sprite.
                globals.mouseCursor.Draw();
                globals.ForegroundBatch.End();
            }
        }

        /// <summary>
        /// Input is handled only in the Normal state, so nothing reacts during fades in or out. The
        /// method always returns 0.
        /// </summary>
        public override int UpdateInput()
        {
            if (state == (int)States.Normal)
            {
                // Each button's UpdateInput is what fires the Click handlers attached in the
                // constructor.
                btnNextScreen.UpdateInput();
                btnBackScreen.UpdateInput();

                btnZoomIn.UpdateInput();
                btnZoomOut.UpdateInput();

                btnNextMission.UpdateInput();
                btnPrevMission.UpdateInput();


				//-------------------------MICROSOFT XBOX INPUT-------------

				// 38 UP / 40 DOWN / 37 LEFT / 39 RIGHT/ 27 ESC
				if
				(
                    (globals.oldKeyState.IsKeyUp(Keys.Left) && globals.curKeyState.IsKeyDown(Keys.Left)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) && globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.DPadLeft) && globals.curGamePadState.IsButtonDown(Buttons.DPadLeft))
				)
				{
                    // Does the same as ClickPrevMission on a fresh key or pad press, but plays
                    // only the click cue.
                    int pLastMission = selectedMission;
					if (selectedMission > 0)
					{
						selectedMission--;
                        globals.audioManager.PlayMenuClickCue();
					}
					if (selectedMission > globals.players[0].MissionProgression + 1)
					{
						selectedMission = globals.players[0].MissionProgression + 1;
					}

                    globals.game.loadScenario(string.Format("Mission{0:00}", selectedMission), new List<string>());
                    setCamera(pLastMission);
				}

				if
				(
                    (globals.oldKeyState.IsKeyUp(Keys.Right) && globals.curKeyState.IsKeyDown(Keys.Right)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) && globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.DPadRight) && globals.curGamePadState.IsButtonDown(Buttons.DPadRight))
				)
				{
                    // Mirrors ClickNextMission, with the same cap at missionCount and the same
                    // progress clamp.
                    int pLastMission = selectedMission;
					if (selectedMission < missionCount)
					{
						selectedMission++;
                        globals.audioManager.PlayMenuClickCue();
					}
					if (selectedMission > globals.players[0].MissionProgression + 1)
					{
						selectedMission = (globals.players[0].MissionProgression + 1);
					}

                    globals.game.loadScenario(string.Format("Mission{0:00}", selectedMission), new List<string>());
                    setCamera(pLastMission);
				}

				// Zoom reacts to held keys rather than fresh presses and changes by 1.0 per
				// second. Since the test comes before the step, one frame can carry the value just
				// past 1.0.
				if (globals.curKeyState.IsKeyDown(Keys.Down) || globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || globals.curGamePadState.IsButtonDown(Buttons.DPadDown))
				{
                    if (cameraZoom < 1.0f)
                    cameraZoom += 1.0f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
				}

				if (globals.curKeyState.IsKeyDown(Keys.Up) || globals.curGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) || globals.curGamePadState.IsButtonDown(Buttons.DPadUp))
				{
                    // Zooming in stops at twice the selected body's scale, the same limit that
                    // setCamera enforces.
                    float pZoomLimit = 2f;
                    if (cameraZoom > planets[missionLocations[selectedMission]].scale * pZoomLimit)
                    cameraZoom -= 1.0f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
				}


				if
				(
                    (globals.oldKeyState.IsKeyUp(Keys.Enter) && globals.curKeyState.IsKeyDown(Keys.Enter)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.A) && globals.curGamePadState.IsButtonDown(Buttons.A))
				)
				{
					// Same effect as ClickNextScreen, except the accept cue is played here without
					// any CanPlayMission check.
					globals.scenario.load();
					state = (int)States.TransitionOut;
                    
					if (selectedMission == 0)
						targetScreen = GameStates._BattleScreen;
					else
						targetScreen = GameStates._ShipYardScreen;

					globals.audioManager.PlayMenuAcceptCue();
				}

				if
				(
                    (globals.oldKeyState.IsKeyUp(Keys.Escape) && globals.curKeyState.IsKeyDown(Keys.Escape)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.B) && globals.curGamePadState.IsButtonDown(Buttons.B)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.Start) && globals.curGamePadState.IsButtonDown(Buttons.Start)) ||
                    (globals.oldGamePadState.IsButtonUp(Buttons.Back) && globals.curGamePadState.IsButtonDown(Buttons.Back))
				)
				{
					// Same effect as ClickPrevScreen, triggered by any of four keys or buttons.
					globals.audioManager.PlayMenuAcceptCue();
					state = (int)States.TransitionOut;
                    if (globals.scenario != null)
                    {
                        globals.scenario.end();
                    }
					targetScreen = GameStates._MainScreen_PC;
				}
            }

            return 0;
        }

        /// <summary>
        /// Makes sure cameraZoom is never below the new body's limit (scale * 2). If the view was
        /// at or below the old body's limit, meaning fully zoomed in, it is moved to the new limit
        /// so it stays fully zoomed in. For example, going from mission 0 (Earth, limit 0.12756) at
        /// 0.12756 to mission 1 (Rhea, limit 0.03476) sets the zoom to 0.03476. A zoom of 0.13
        /// moving to Jupiter (limit 0.24) is raised to 0.24. Any other zoom is kept.
        /// </summary>
        public void setCamera(int pLastMission)
        {
            float pZoomLimit = 2f;
            if (cameraZoom < planets[missionLocations[selectedMission]].scale * pZoomLimit)
            {
                cameraZoom = planets[missionLocations[selectedMission]].scale * pZoomLimit;
            }
            else
            {
                if (cameraZoom <= planets[missionLocations[pLastMission]].scale * pZoomLimit)
                {
                    cameraZoom = planets[missionLocations[selectedMission]].scale * pZoomLimit;
                }
            }
        }
        #endregion
    }
}
