/*
 * Runs the PC title and main menu over an animated space backdrop. The constructor and loadData
 * build the credits list, the six menu buttons, the exit-dialog buttons and a planet with one
 * moon. Each frame, Update moves the scene and the camera and steps whichever sub-view is active,
 * UpdateInput routes input by ScreenState, and Draw renders the scene, the letterbox overlay and
 * that state's UI. Startup moves from WaitForMasterPlayer through profile creation or async
 * profile loading to Menu, and the menu then opens the sub-views or leaves for other game states.
 * Show and Hide push and pop a presence mode and so must come in pairs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    /// <summary>
    /// Screen object reached through globals.game.mainScreen_PC by the static helpers below, so
    /// that other screens can return to a chosen state.
    /// </summary>
    public class MainScreen_PC : GameScreen
    {
        //LOGIC SETTING ATTRIBUTES
        int my_selected_option;
        /// <summary>
        /// Read access to the menu index used by the draw and update code; the Menu branch of
        /// UpdateInput and activateButtons work on my_selected_option directly.
        /// </summary>
        int selectedOption
        {
            get { return my_selected_option; }
            set
            {
            }
        }
        /// <summary>
        /// Where the Buy state sends the player; Update acts on this value in the first frame it
        /// sees the Buy state.
        /// </summary>
        public enum BuyScreenState
        {
            inGame,
            inSkirmish,
            inExit,
        }
        /// <summary>
        /// Defaults to inExit, so entering Buy without calling showBuyScreen ends the game.
        /// </summary>
        public BuyScreenState my_buyScreenState = BuyScreenState.inExit;
        NewProfileView my_newprofile_view;
        OptionsView my_options_view;
        //LOGIC SETTING ATTRIBUTES

        //INGAME ATTRIBUTES
        List<PlanetData> planets = new List<PlanetData>();
        Nebular nebular;
        int timer = 0;
        /// <summary>
        /// Camera distance from the main planet used by setupCamera.
        /// </summary>
        float distance = 100000;
        int curStringAlpha = 255;
        /// <summary>
        /// Milliseconds left in the white fade-in; Update counts it down to 0 and Draw derives the
        /// overlay alpha from it.
        /// </summary>
        int curFadeInTime = 500;
        /// <summary>
        /// Direction of the blinking prompt's alpha: -1 fades out, 1 fades in.
        /// </summary>
        int fadingDir = -1;
        int menuFadeOutTime = 20000;
        List<SpaceShip> ships = new List<SpaceShip>(); //for the main menu
        float[] spawntimer = new float[4];
        Random rand = new Random();
        /// <summary>
        /// Overwritten with 170 degrees by each setupCamera call.
        /// </summary>
        float angle = MathHelper.ToRadians(190);
        bool isExiting = false;
        Button btnExitYes;
        Button btnExitNo;
        //INGAME ATTRIBUTES

        //MAIN SCREEN ATTRIBUTES
        float elapsedRotation; //as this is an animated screen

        //MAIN SCREEN ATTRIBUTES
        Button main_new_game;
        Button main_skirmish;
        Button main_archievements;
        Button main_options;
        Button main_credits;
        Button main_exit;

        //NEW ATTRIBUTES
        public MainScreenState my_screen_state = MainScreenState.WaitForMasterPlayer;
        /// <summary>
        /// States of the main screen; UpdateInput and Draw each switch on these, and any state
        /// without a case there gets no input handling or UI drawing.
        /// </summary>
        public enum MainScreenState
        {
            WaitForMasterPlayer,
            WaitForPlayerProfileLoaded,
            Menu,
            Options,
            Help,
            Awards,
            Buy,
            Credits,
            NewProfile
        }

        /// <summary>
        /// Setting Menu also clamps the selection: an index outside 0..5, such as 8, becomes 0, so
        /// a highlight is always possible after entering the menu.
        /// </summary>
        public MainScreenState ScreenState
        {
            get
            {
                return my_screen_state;
            }

            set
            {
                my_screen_state = value;

                if (my_screen_state == MainScreenState.Menu)
                {
                    if (my_selected_option < 0 || my_selected_option > 5)
                    {
                        my_selected_option = 0;
                    }
                }
            }
        }

        AwardOverviewView my_award_overview_view;
        CreditsView my_credits_view;

        /// <summary>
        /// Switches the game to this screen first and then sets the sub-state on the shared
        /// instance, so the state applies to the screen that is now active.
        /// </summary>
        public static void ShowMainScreenInState(MainScreenState state)
        {
            globals.game.ChangeGameState(GameStates._MainScreen_PC);
            globals.game.mainScreen_PC.ScreenState = state;
        }

        /// <summary>
        /// Ends the running scenario before entering Buy; on the next Update the Buy branch routes
        /// on pState.
        /// </summary>
        public static void showBuyScreen(BuyScreenState pState)
        {
            globals.scenario.end();
            globals.game.mainScreen_PC.my_buyScreenState = pState;
            ShowMainScreenInState(MainScreenState.Buy);
        }

        /// <summary>
        /// Presence shown while this screen is up, pushed in Show and popped in Hide.
        /// </summary>
        private PresenceModeManager.PresenceMode my_presence_mode =
            new PresenceModeManager.PresenceMode() { mode = Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.ViewingTitleScreen, value = 0 };
        public MainScreen_PC()
            : base()
        {
            loadData();
            my_award_overview_view = new AwardOverviewView();


            // The second argument maps a group name from the credits file to its display heading
            // through the string table, for example group "x" to key "creditsgroup_x".
            my_credits_view = new CreditsView(
                new CreditsView.CreditsViewSkin()
                {
                    HeadlineFont = globals.Titillium22,
                    TextFont = globals.Titillium36_hud
                },
                (string group_name) =>
                {
                    return Functions.getString("creditsgroup_" + group_name);
                }
            );


            //credits
            {
                CreditsView.Credits new_credits = new CreditsView.Credits();

                // Reads credits.txt from the Content folder under the title location.
                string credits_txt_path = System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, "Content", "credits.txt");
                // Credit lines that come before any '+' header go into the group with this empty
                // name.
                string credits_group_name = "";
                string credits_line;
                System.IO.StreamReader credit_filestream = new System.IO.StreamReader(credits_txt_path);

                while ((credits_line = credit_filestream.ReadLine()) != null)
                {
                    // Empty lines and lines that start with '#' are skipped as comments.
                    if (credits_line.Length > 0 && credits_line[0] != '#')
                    {
                        // A '+' line opens a new group whose name is the rest of the line, e.g.
                        // "+abc" makes later lines belong to "abc".
                        if (credits_line[0] == '+')
                        {
                            credits_group_name = credits_line.Substring(1);
                        }
                        else
                        {
                            // Every other line must hold at least one '#': "A#B" adds a credit
                            // with fields "A" and "B" to the current group; any text after a
                            // second '#' is ignored.
                            string[] split = credits_line.Split(new char[] { '#' });
                            new_credits.AddCredit(credits_group_name, split[0], split[1]);
                        }
                    }
                }
                credit_filestream.Close();


                my_credits_view.ShowCredits = new_credits;
            }


            my_newprofile_view = new NewProfileView();
            my_options_view = new OptionsView();

            float scaleX = globals.resX / 1024; // 1024 x 768 is initial resolution


            // Layout is sized from a 400 x 70 button at resizeFactor 1, and scales with it.
            int btnWidth = (int)((float)400 * globals.resizeFactor);
            // Left edge of every menu button; it sits half a button width to the right of the
            // screen centre.
            int left_1 = ((int)globals.resX / 2) + btnWidth / 2;

            int optionHeight = (int)((float)70 * globals.resizeFactor);

            // Block height for six buttons plus 42 units of spacing; the 7-pixel gaps between
            // buttons use 35 of it (70*6 + 5*7 = 455 of 462 at factor 1).
            int size_height = optionHeight * 6 + (int)((float)42 * globals.resizeFactor);

            // Centres the block vertically: at resY 768 and factor 1, top = 384 - 231 = 153, so
            // the buttons start at 153, 230, 307, 384, 461 and 538.
            int top = (int)((float)globals.resY * 0.5f - (float)size_height * 0.5f);

            main_new_game = new Button(new Rectangle(left_1, top, btnWidth, optionHeight), Functions.getString("main_new_game"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            main_skirmish = new Button(new Rectangle(left_1, top + (optionHeight + 7), btnWidth, optionHeight), Functions.getString("main_skirmish"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            main_archievements = new Button(new Rectangle(left_1, top + (optionHeight + 7) * 2, btnWidth, optionHeight), Functions.getString("main_archievements"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            main_options = new Button(new Rectangle(left_1, top + (optionHeight + 7) * 3, btnWidth, optionHeight), Functions.getString("main_options"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            main_credits = new Button(new Rectangle(left_1, top + (optionHeight + 7) * 4, btnWidth, optionHeight), Functions.getString("main_credits"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            // The sixth button uses the "main_back_arcade" text but its click handler exits the
            // game.
            main_exit = new Button(new Rectangle(left_1, top + (optionHeight + 7) * 5, btnWidth, optionHeight), Functions.getString("main_back_arcade"), globals.textures["MainMenu_Selection"],
            globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);

            main_new_game.myFont = main_skirmish.myFont = main_archievements.myFont = main_options.myFont = main_credits.myFont = main_exit.myFont = globals.Titillium31_hud;

            // Mouse clicks and the keyboard/gamepad confirm in UpdateInput both end in these
            // handlers, since the confirm path calls OnClick on the selected button.
            main_new_game.Click += new Button.ButtonClickedListener(ClickNewGame);
            main_skirmish.Click += new Button.ButtonClickedListener(ClickSkirmish);
            main_archievements.Click += new Button.ButtonClickedListener(ClickAchievements);
            main_options.Click += new Button.ButtonClickedListener(ClickOptions);
            main_credits.Click += new Button.ButtonClickedListener(ClickCredits);
            main_exit.Click += new Button.ButtonClickedListener(ClickExit);
        }

        public void ClickExit(object sender, EventArgs Args)
        {
            globals.game.Exit();
        }
        public void ClickCredits(object sender, EventArgs Args)
        {
            ScreenState = MainScreenState.Credits;
            my_credits_view.OnShow();
        }

        public void ClickOptions(object sender, EventArgs Args)
        {
            ScreenState = MainScreenState.Options;
            selectedOption = 0;
            // Switches to the Options state and calls OnShow on the award overview view.
            my_award_overview_view.OnShow();
        }

        public void ClickUnlockGame(object sender, EventArgs Args)
        {
            // The marketplace opens only in trial mode; otherwise the click does nothing.
            if (Guide.IsTrialMode)
            {
                Functions.ShowMarketplace();
            }
        }

        public void ClickAchievements(object sender, EventArgs Args)
        {
            ScreenState = MainScreenState.Awards;
            selectedOption = 0;
            my_award_overview_view.OnShow();
        }

        public void ClickSkirmish(object sender, EventArgs Args)
        {
            // Loads the skirmish scenario with an empty list, loads it, and only then enters the
            // shipyard screen.
            globals.game.loadScenario("Skirmish", new List<string>());
            globals.scenario.load();
            globals.game.ChangeGameState(GameStates._SkirmishShipYardScreen);
        }

        /// <summary>
        /// Players who have not yet seen the intro are sent straight into the intro mission;
        /// everyone else gets the mission selection screen.
        /// </summary>
        public void ClickNewGame(object sender, EventArgs Args)
        {
            // if this is a new profile, we want to start with the intro first.
            if (!globals.players[0].hasSeenIntro)
            {
                globals.game.loadScenario("Mission00", new List<string>());
                globals.scenario.load();
                globals.game.ChangeGameState(GameStates._BattleScreen);
            }
            else
            {
                // show mission screen
                globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
            }
        }


        void DrawAwardsState()
        {
            my_award_overview_view.Draw(globals.ForegroundBatch);
        }

        void DrawCreditsState()
        {
            my_credits_view.Draw(globals.ForegroundBatch);
        }


        /// <summary>
        /// Clears every highlight and then highlights the button at my_selected_option; an index
        /// outside 0..5 leaves none highlighted.
        /// </summary>
        private void activateButtons()
        {
            main_new_game.isSelected = false;
            main_skirmish.isSelected = false;
            main_archievements.isSelected = false;
            main_options.isSelected = false;
            main_credits.isSelected = false;
            main_exit.isSelected = false;

            switch (my_selected_option)
            {

                case 0:
                    main_new_game.isSelected = true;
                    break;
                case 1:
                    main_skirmish.isSelected = true;
                    break;
                case 2:
                    main_archievements.isSelected = true;
                    break;
                case 3:
                    main_options.isSelected = true;
                    break;
                case 4:
                    main_credits.isSelected = true;
                    break;
                case 5:
                    main_exit.isSelected = true;
                    break;
            }
        }


        /// <summary>
        /// Always returns 0; its work is routing this frame's input to the current state's handler.
        /// </summary>
        public override int UpdateInput()
        {
            int result = 0;

            // The exit-dialog buttons get input in every state, before the state switch.
            btnExitYes.UpdateInput();
            btnExitNo.UpdateInput();

            switch (ScreenState)
            {
                case MainScreenState.WaitForMasterPlayer:
                    {
                        // Any mouse button, any keyboard key or the gamepad Start button counts as
                        // pressing a key to continue.
                        if (globals.curMouseState.LeftButton == ButtonState.Pressed ||
                            globals.curMouseState.MiddleButton == ButtonState.Pressed ||
                            globals.curMouseState.RightButton == ButtonState.Pressed ||
                            Keyboard.GetState().GetPressedKeys().Length > 0 ||
                            globals.curGamePadState.Buttons.Start == ButtonState.Pressed)
                        {
                            // With no profile the player must create one first; otherwise the
                            // profile loads asynchronously and the screen waits for it.
                            if (globals.actProfile == "NoProfile")
                            {
                                ScreenState = MainScreenState.NewProfile;
                            }
                            else
                            {
                                globals.players[0].BeginAsyncLoadData(
                                    (torravan.Storage.StorageManager.LoadFailedReason fail_reason) =>
                                    {

                                    }
                                );

                                ScreenState = MainScreenState.WaitForPlayerProfileLoaded;
                            }
                        }
                    }
                    break;
                case MainScreenState.WaitForPlayerProfileLoaded:
                    {
                        // Polled every frame until the asynchronous load reports completion, then
                        // the menu opens with the current selection highlighted.
                        if (globals.players[0].LoadRequestCompleted)
                        {
                            ScreenState = MainScreenState.Menu;
                            activateButtons();
                        }
                    }
                    break;
                case MainScreenState.Options:
                    my_options_view.UpdateInput();
                    break;
                case MainScreenState.Credits:
                    my_credits_view.UpdateInput();
                    break;
                case MainScreenState.Awards:
                    my_award_overview_view.UpdateInput();
                    break;
                case MainScreenState.Menu:
                    {
                        // Buttons process mouse input before the keyboard and gamepad navigation
                        // below.
                        main_new_game.UpdateInput();
                        main_skirmish.UpdateInput();
                        main_archievements.UpdateInput();
                        main_options.UpdateInput();
                        main_credits.UpdateInput();
                        main_exit.UpdateInput();

                        if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuUp) ||
                            globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickUp) ||
                            globals.input_mediator.WasButtonPressed(Buttons.DPadUp))
                        {
                            // Moving up from index 0 wraps to 5, the last button.
                            my_selected_option--;
                            if (my_selected_option < 0) { my_selected_option = 5; }
                        }

                        if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuDown) ||
                            globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickDown) ||
                            globals.input_mediator.WasButtonPressed(Buttons.DPadDown))
                        {
                            // Moving down from index 5 wraps to 0; if up and down are both pressed
                            // in one frame, the two changes cancel out.
                            my_selected_option++;
                            if (my_selected_option > 5) { my_selected_option = 0; }
                        }


                        // Highlights are refreshed only on a navigation press, so mouse hover set
                        // by the buttons is not overwritten on other frames.
                        if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuDown) ||
                            globals.input_mediator.WasKeyPressed(globals.myMap.MenuUp) ||
                            globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickDown) ||
                            globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickUp) ||
                            globals.input_mediator.WasButtonPressed(Buttons.DPadDown) ||
                            globals.input_mediator.WasButtonPressed(Buttons.DPadUp))
                        {
                            activateButtons();
                        }



                        if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuOK) ||
                            globals.input_mediator.WasButtonPressed(Buttons.A) ||
                            globals.input_mediator.WasButtonPressed(Buttons.Start))
                        {

                            // Confirm fires the selected button's click event, which runs the same
                            // handler as a mouse click.
                            switch (my_selected_option)
                            {
                                case 0:
                                    main_new_game.OnClick();
                                    break;
                                case 1:
                                    main_skirmish.OnClick();
                                    break;
                                case 2:
                                    main_archievements.OnClick();
                                    break;
                                case 3:
                                    main_options.OnClick();
                                    break;
                                case 4:
                                    main_credits.OnClick();
                                    break;
                                case 5:
                                    main_exit.OnClick();
                                    break;
                            }
                        }
                    }
                    break;
                case MainScreenState.NewProfile:
                    {
                        my_newprofile_view.UpdateInput();
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Draws back to front: sky, planets with rings, nebula, ships, particles and bloom, then
        /// the 2D overlay, the state UI, the fade-in and the mouse cursor last so that it is on
        /// top.
        /// </summary>
        public override void Draw()
        {
            globals.ForegroundBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            globals.ForegroundBatch.Draw(globals.textures["Sky_Bg"], new Rectangle(globals.TitleSafe.Left, globals.TitleSafe.Top, globals.TitleSafe.Right, globals.TitleSafe.Bottom), new Color((byte)(255), (byte)(255), (byte)(255), (byte)255));
            globals.ForegroundBatch.End();

            foreach (PlanetData p in planets)
            {
                p.planet.draw();
                p.planet.drawRings();
            }

            nebular.draw();

            for (int i = 0; i < ships.Count; i++)
            {
                ships[i].draw();
            }

            globals.game.drawParticleSystems();

            globals.ForegroundBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            globals.ForegroundBatch.End();

            if (globals.bloom != null)
            {
                globals.bloom.Draw(globals.gameTime);
            }

            globals.ForegroundBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The Buy state skips the letterbox and title overlay.
            if (ScreenState != MainScreenState.Buy)
            {
                // Black bars each cover one fifth of the screen height, at the top and bottom: at
                // resY 768 each bar is 153 pixels high and the bottom one starts at 615.
                globals.ForegroundBatch.Draw(globals.textures["PureBlack"], new Rectangle(0, 0, globals.resX, globals.resY / 5), new Color((byte)255, (byte)255, (byte)255, (byte)255));
                globals.ForegroundBatch.Draw(globals.textures["PureBlack"], new Rectangle(0, globals.resY - globals.resY / 5, globals.resX, globals.resY / 5), new Color((byte)255, (byte)255, (byte)255, (byte)255));

                // Centres the scaled title horizontally and places it 30 scaled units above the
                // title-safe top.
                Vector2 Title_position = new Vector2(0 + (float)globals.resX * 0.5f - (float)globals.textures["Title"].Width * globals.resizeFactor * 0.5f, globals.TitleSafe.Top - 30.0f * globals.resizeFactor);
                globals.ForegroundBatch.Draw(globals.textures["Title"], Title_position, null, new Color((byte)(225), (byte)(225), (byte)(225), (byte)255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);

                //top
                globals.ForegroundBatch.Draw(globals.textures["Horizontal_Bar"], new Rectangle(0, globals.resY / 5 - globals.textures["Horizontal_Bar"].Height / 2, globals.resX, (int)Math.Round((double)(globals.textures["Horizontal_Bar"].Height * globals.resizeFactor))), new Color((byte)(255), (byte)(255), (byte)(255), (byte)(255)));

                //bottom
                globals.ForegroundBatch.Draw(globals.textures["Horizontal_Bar"], new Rectangle(0, globals.resY - globals.resY / 5 - globals.textures["Horizontal_Bar"].Height / 2, globals.resX, (int)Math.Round((double)(globals.textures["Horizontal_Bar"].Height * globals.resizeFactor))), null, new Color((byte)(255), (byte)(255), (byte)(255), (byte)(255)), 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);

            }

            if (globals.isTrial)
            {
                globals.ForegroundBatch.DrawString(globals.Titillium22, "Trial version", new Vector2(globals.TitleSafe.Left - 10, globals.TitleSafe.Bottom - 10), Color.White);
            }

            switch (ScreenState)
            {
                case MainScreenState.WaitForMasterPlayer:
                    DrawWaitForMasterPlayerState();
                    break;
                case MainScreenState.WaitForPlayerProfileLoaded:
                    globals.ForegroundBatch.DrawString(globals.Titillium22, "Loading profile...", new Vector2(100, 100), Color.White);
                    break;
                case MainScreenState.Menu:
                    DrawMenuState();

                    break;
                case MainScreenState.Options:
                    DrawOptionsState();
                    break;
                case MainScreenState.Awards:
                    DrawAwardsState();
                    break;
                case MainScreenState.Credits:
                    DrawCreditsState();
                    break;
                case MainScreenState.NewProfile:
                    DrawNewProfileState();

                    break;
            }

            // Fade-in alpha falls linearly from 255 to 0 over 500 ms: with 250 ms left, 255 * 0.5
            // = 127.5 rounds to 128.
            if (curFadeInTime > 0)
            {
                globals.ForegroundBatch.Draw(globals.textures["PureWhite"], new Rectangle(0, 0, globals.resX, globals.resY), new Color((byte)(255), (byte)(255), (byte)(255), (byte)Math.Round((float)(255f) * (curFadeInTime / 500f))));
            }

            globals.mouseCursor.Draw();
            globals.ForegroundBatch.End();
        }

        void DrawOptionsState()
        {
            my_options_view.Draw(globals.ForegroundBatch);
        }

        void DrawNewProfileState()
        {
            my_newprofile_view.Draw(globals.ForegroundBatch);
        }

        /// <summary>
        /// Draws the six menu buttons in order; highlight and hover states are already set by
        /// activateButtons and the buttons' own updates.
        /// </summary>
        void DrawMenuState()
        {
            Color New = new Color(((selectedOption == 3) ? Color.Gold : Color.Silver), (byte)255);
            if (globals.award_manager.AnyAwardUnnoticed)
            {
                // When an award has not been noticed, the colour pulses toward red: cos(t)^20 is
                // near 1 only briefly around every multiple of pi in t, which gives short flashes
                // about every 1.57 seconds.
                float t = (float)globals.gameTime.TotalGameTime.TotalSeconds * 2f;
                float col = (float)Math.Pow(Math.Cos(t), 20);

                New = Color.Lerp(New, Color.Red, col);
            }

            main_new_game.Draw();
            main_skirmish.Draw();
            main_archievements.Draw();
            main_options.Draw();
            main_credits.Draw();
            main_exit.Draw();
        }

        /// <summary>
        /// Advances every animated part each frame: buttons, orbits, camera, nebula, sky box and
        /// fade timer, then the active sub-view or the Buy routing.
        /// </summary>
        public override void Update()
        {
            main_new_game.Update();
            main_skirmish.Update();
            main_archievements.Update();
            main_options.Update();
            main_credits.Update();
            main_exit.Update();

            globals.curMusic.SetVariable("Mood", (float)0);

            globals.lensFlare.LightDirection = globals.camera.position;

            // At 60 frames per second, dt of about 0.0167 s adds ToRadians(3.33), roughly 0.058,
            // per frame.
            elapsedRotation += (MathHelper.ToRadians(200 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds));
            // The camera is placed again every frame because it follows planets[0], which Update
            // positions below.
            setupCamera();
            foreach (PlanetData p in planets)
            {
                p.planet.UpdateObject(globals.gameTime);

                // Moons orbit their parent planet in the XZ plane: position = parent + (d*sin(a),
                // h, d*cos(a)) with a = angle + elapsedRotation * rotationSpeed in degrees, read
                // through planets[p.parent].
                if (p.planet.type == PLANETS.Mars_Deimos)
                {
                    p.planet.Position = planets[p.parent].planet.Position + new Vector3((float)((double)p.distance * Math.Sin((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))),
                                                                                        0,
                                                                                        (float)((double)p.distance * Math.Cos((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))));
                }
                else if (p.planet.type == PLANETS.Mars_Phobos)
                {
                    // Same orbit as above, but lifted 22000 units on the Y axis.
                    p.planet.Position = planets[p.parent].planet.Position + new Vector3((float)((double)p.distance * Math.Sin((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))),
                                                                                        22000,
                                                                                        (float)((double)p.distance * Math.Cos((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))));
                }
                else if (p.planet.type == PLANETS.Earth_Moon)
                {
                    p.planet.Position = planets[p.parent].planet.Position + new Vector3((float)((double)p.distance * Math.Sin((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))),
                                                                                        0,
                                                                                        (float)((double)p.distance * Math.Cos((double)MathHelper.ToRadians(p.angle + elapsedRotation * p.rotationSpeed))));
                }
                else
                {
                    // Planets with no orbit case sit at a fixed point on a circle of radius
                    // distance around the origin, at their own angle.
                    p.planet.Position = new Vector3((float)((double)p.distance * Math.Sin((double)MathHelper.ToRadians(p.angle))),
                                                    0,
                                                    (float)((double)p.distance * Math.Cos((double)MathHelper.ToRadians(p.angle))));
                }

            }
            nebular.UpdateObject(globals.gameTime);

            if (!isExiting && timer > 0)
            {
                timer -= globals.gameTime.ElapsedGameTime.Milliseconds;
            }

            globals.skyBox.isEnabled = true;
            globals.skyBox.UpdateObject(globals.gameTime);

            // Elapsed milliseconds are subtracted each frame and the result is clamped at 0, so
            // the fade finishes once and then stays off.
            curFadeInTime -= globals.gameTime.ElapsedGameTime.Milliseconds;

            if (curFadeInTime <= 0)
            {
                curFadeInTime = 0;
            }
            if (selectedOption == 8)
            {
                btnExitYes.isSelected = true;
            }
            else
            {
                btnExitYes.isSelected = false;
            }

            if (selectedOption == 9)
            {
                btnExitNo.isSelected = true;
            }
            else
            {
                btnExitNo.isSelected = false;
            }

            // Buy is a pass-through state: it routes on my_buyScreenState in the first Update that
            // sees it, so no buy UI is drawn for it.
            if (ScreenState == MainScreenState.Buy)
            {
                switch (my_buyScreenState)
                {
                    case BuyScreenState.inSkirmish:
                        ShowMainScreenInState(MainScreenState.Menu);
                        break;
                    case BuyScreenState.inGame:
                        globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
                        break;
                    case BuyScreenState.inExit:
                        globals.game.Exit();
                        break;
                }
            }
            else if (ScreenState == MainScreenState.Awards)
            {
                my_award_overview_view.Update((float)globals.gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (ScreenState == MainScreenState.Credits)
            {
                my_credits_view.Update((float)globals.gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (ScreenState == MainScreenState.NewProfile)
            {
                my_newprofile_view.Update((float)globals.gameTime.ElapsedGameTime.TotalSeconds);
            }
            else
                if (ScreenState == MainScreenState.Options)
                {
                    my_options_view.Update((float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                }
        }

        /// <summary>
        /// Builds the scene: the base data, a random choice of planet and moon, the exit-dialog
        /// buttons and the nebula.
        /// </summary>
        public override void loadData()
        {
            base.loadData();

            // adding planetdata - sun
            if (globals.rand.Next(100) >= 50)
            {
                // The primary is added first so that index 0 is the planet that setupCamera and
                // the moon orbit code read.
                planets.Add(new PlanetData(PLANETS.Mars, 70f, 545000f, -1, 0.7378f, 0));
                planets.Add(new PlanetData(PLANETS.Mars_Deimos, 220f, 100000f, 0, 3.1038f, 0.1f));
                planets[0].planet.curRotation = MathHelper.ToRadians(-20);
                planets[1].planet.Spin = new Vector3(0, MathHelper.ToRadians(-0.35f), 0); // moon of mars
            }
            else
            {
                planets.Add(new PlanetData(PLANETS.Earth, 70f, 545000f, -1, 0.7378f, 0));
                planets.Add(new PlanetData(PLANETS.Earth_Moon, 260f, 200000f, 0, 0.12f, 0.1f));
                planets[0].planet.curRotation = MathHelper.ToRadians(-120); // earth
                planets[1].planet.Spin = new Vector3(0, MathHelper.ToRadians(0), 0); // EARTH MOON
            }
            // Applies a slow spin to the primary in both branches.
            planets[0].planet.Spin = new Vector3(0, MathHelper.ToRadians(-0.05f), 0);

            //quit dialog buttons
            btnExitYes = new Button(new Rectangle((int)Math.Round(globals.resX * 0.5f - 150f), (int)Math.Round(globals.resY * 0.5f - 40f), (int)Math.Round(100d), (int)Math.Round(50d)), "Yes", globals.textures["Btn_Silver"], globals.textures["Btn_Silver_Selected"], globals.textures["Btn_Silver_Pressed"], SpriteEffects.None, 0);
            btnExitNo = new Button(new Rectangle((int)Math.Round(globals.resX * 0.5f + 50f), (int)Math.Round(globals.resY * 0.5f - 40f), (int)Math.Round(100d), (int)Math.Round(50d)), "No", globals.textures["Btn_Silver"], globals.textures["Btn_Silver_Selected"], globals.textures["Btn_Silver_Pressed"], SpriteEffects.None, 0);

            nebular = new Nebular("Nebular1", new Vector3(0, 0, 0), Vector3.Zero, 10, false, 6000, "Smoke_Blue", 1000);
            // Stores the current mouse state so that input comparisons start from the real state
            // and not a stale one.
            globals.oldMouseState = Mouse.GetState();
        }

        /// <summary>
        /// Fixes the camera at 170 degrees around planets[0] and aims it at a point offset from it;
        /// with distance 100000 the offset is about (17365, 20000, -98481) and the target is the
        /// planet + (-60000, 10000, 0).
        /// </summary>
        public void setupCamera()
        {
            globals.camera.switchCamera(CameraType.TrackTargetFromFixedLocation);
            angle = MathHelper.ToRadians(170);
            Vector3 temp = new Vector3((float)((double)distance * Math.Sin((double)angle)), 20000, (float)((double)distance * Math.Cos((double)angle)));

            globals.camera.position = planets[0].planet.Position + temp;
            globals.camera.cameraTarget = planets[0].planet.Position + new Vector3(-60000, 10000, 0);

            // Forward is computed from position and target, and velocity is zeroed so the camera
            // does not drift between frames.
            globals.camera.Forward = Vector3.Normalize(globals.camera.cameraTarget - globals.camera.position);
            globals.camera.Velocity = Vector3.Zero;
        }

        /// <summary>
        /// Creates player 0 when none exists, because input, presence and profile code here all
        /// index players[0].
        /// </summary>
        public override void Show(GameStates pGameState)
        {
            if (globals.players.Count == 0)
            {
                globals.players.Add(new Player(globals.actProfile, null));
            }

            setupCamera();
            globals.cutScene.state = CutScene.CutSceneState.stopped;
            // Pushes the title-screen presence; Hide pops it, so each Show needs a matching Hide.
            globals.players[0].PresenceManager.PushPresenceMode(ref my_presence_mode);
        }

        /// <summary>
        /// Clears the menu ships, turns bloom back on for the next screen and pops the presence
        /// mode pushed in Show.
        /// </summary>
        public override void Hide()
        {
            ships.Clear();

            if (globals.bloom != null)
            {
                globals.bloom.Enabled = true;
                globals.bloom.Visible = true;
            }

            globals.players[0].PresenceManager.PopPresenceMode();
        }

        void DrawPlayerProfileContentOnScreen()
        {
            globals.ForegroundBatch.DrawString(globals.Titillium22, "Locale: " + System.Globalization.CultureInfo.CurrentCulture.Name, new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Bottom - 400), Color.White);
            globals.ForegroundBatch.DrawString(globals.Titillium22, "Enemies destroyed: " + globals.players[0].my_player_data.total_destroyed_enemies, new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Bottom - 100), Color.White);
            globals.ForegroundBatch.DrawString(globals.Titillium22, "Projectiles fired: " + globals.players[0].my_player_data.total_projectiles_fired, new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Bottom - 120), Color.White);
            globals.ForegroundBatch.DrawString(globals.Titillium22, "Projectiles hit  : " + globals.players[0].my_player_data.total_projectiles_hit, new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Bottom - 140), Color.White);

            for (int j = 0; j < globals.players[0].my_player_data.my_recent_skirmish_data.Count; j++)
            {
                Player.PlayerData.SkirmishData sd = globals.players[0].my_player_data.my_recent_skirmish_data[j];

                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    "Skirmish: " +
                    "D=" + TimeSpan.FromMilliseconds(sd.duration_in_milliseconds) +
                    " W=" + sd.final_wave +
                    " SCORE=" + sd.final_score + " " + sd.highest_multiplicator + "x " + sd.game_begin.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    " => " + sd.game_end.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Bottom - 160 - j * 20), Color.White);
            }
        }

        /// <summary>
        /// Blinks the prompt by moving its alpha 2 steps per draw between 0 and 255, reversing at
        /// each end, so a full fade in or out takes about 128 frames.
        /// </summary>
        void DrawWaitForMasterPlayerState()
        {
            if (fadingDir == -1) { curStringAlpha -= 2; } else { curStringAlpha += 2; }
            if (curStringAlpha <= 0)
            {
                curStringAlpha = 0;
                fadingDir = 1;
            }
            if (curStringAlpha >= 255)
            {
                curStringAlpha = 255;
                fadingDir = -1;
            }

            // Centres the prompt horizontally and places it so that its bottom edge sits just
            // above the top of the bottom bar, where the horizontal bar texture begins.
            globals.ForegroundBatch.DrawString(globals.Titillium40,
                                               Functions.getString("main_anyKey"),
                                               new Vector2((globals.resX / 2) - ((globals.Titillium40.MeasureString(Functions.getString("main_anyKey")).X) / 2), globals.resY - (int)(globals.resY / 5) - globals.textures["Horizontal_Bar"].Height / 2 - (globals.Titillium40.MeasureString(Functions.getString("main_anyKey")).Y * globals.resizeFactor)),
                                               new Color((byte)(255), (byte)(255), (byte)(255), (byte)(curStringAlpha)), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
        }
    }
}
