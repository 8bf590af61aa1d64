/*
 * Runs the in-game options screen, which has three tabs tracked in selectedTab: general settings
 * (resolution, language, gamma and three volume sliders), keyboard bindings, and a gamepad help
 * image. Each frame the host calls Update, UpdateInput and Draw. UpdateInput sends mouse clicks
 * through the Button handlers and sends keyboard or D-pad presses through selectedOption, and both
 * paths write straight into shared globals. Clicking a binding button sets WaitForKey and
 * actButton; after that, input is limited to capturing one key or cancelling, and the bindings are
 * replaced by a prompt. Apply copies the chosen display mode into globals.resX and resY, reloads
 * the string table, writes the config file, sets globals.restartGame and asks the game to exit.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame
{
    /// <summary>
    /// Keeps no copies of most settings it edits: gamma, volumes, language and key bindings change
    /// in globals as the player adjusts them. Only the resolution choice is held back in iRes,
    /// resWidth and resHeight until Apply.
    /// </summary>
    class OptionsView
    {
        /// <summary>
        /// index of the row which is currently selected
        /// </summary>
        int selectedOption;
        /// <summary>
        /// Top-left of the label column, 32.5% across the screen. Its Y is the top of a 600-unit
        /// panel centred vertically; for example, resY 1080 with resizeFactor 1 gives 540 - 300 =
        /// 240.
        /// </summary>
        Vector2 posLeft;
        /// <summary>
        /// Value column for the binding buttons, the resolution and language buttons and the slider
        /// bars. It sits 57.5% across the screen with the same top as posLeft.
        /// </summary>
        Vector2 posRight;
        /// <summary>
        /// Back and Apply sit on the bottom row; Keyboard, GeneralOptions and Gamepad switch tabs;
        /// Resolution and Language are the clickable values on the general tab.
        /// </summary>
        private Button back, Apply, Keyboard, Gamepad, GeneralOptions, Resolution, Language;
        /// <summary>
        /// One button for each rebindable key on the keyboard tab, all wired to ClickWaitForKey,
        /// plus bCancel, which is updated and drawn only while waiting for a key.
        /// </summary>
        private Button bIncrease, bDecrease, bRotLeft, bRotRight, bStrafeRight, bStrafeLeft, bAfterburner, bNewTarget, bPrimary, bSecondary, bNextRocket, bCancel;
        /// <summary>
        /// True from a binding-button click until a key is captured or the capture is cancelled.
        /// While it is set, UpdateInput, Update and Draw skip the normal controls.
        /// </summary>
        private bool WaitForKey = false;
        /// <summary>
        /// The binding button whose click started the capture. UpdateInput compares it by reference
        /// against the eleven binding buttons to decide which globals.myMap entry to overwrite.
        /// </summary>
        private Button actButton;
        /// <summary>
        /// 0 is the general tab, 1 the keyboard bindings and 2 the gamepad help image; it decides
        /// which controls receive input and what drawOptionMenu draws.
        /// </summary>
        private int selectedTab = 0;

        /// <summary>
        /// Replaces the whole globals.strings table with the file for the given language. The file
        /// lies under Content/Strings in the title folder and is named after the enum value in
        /// lower case, so English reads english.txt.
        /// </summary>
        private void readStrings(Languages pLanguage)
        {
            // Cleared first, so no key from the previously loaded language survives the reload.
            globals.strings.Clear();
            string file = Path.Combine(StorageContainer.TitleLocation, "Content", "Strings", pLanguage.ToString().ToLower() + ".txt");

            string line;
            StreamReader sr = new StreamReader(file);
            // Read lines from the file until the end of 
            // the file is reached.
            while ((line = sr.ReadLine()) != null)
            {
                // Each line must contain '='. The text before the first '=' is the key and the
                // text up to any second '=' is the value, so a line "a=b=c" stores key "a" with
                // value "b".
                globals.strings.Add(line.Split('=')[0], line.Split('=')[1]);

            }

            sr.Close();
        }

        /// <summary>
        /// moves the cursor down (reaching the bottom option will bring it from the top)
        /// </summary>
        private bool MoveCursorDown()
        {
            // On the general tab the index climbs and wraps after 11: from 10 a press gives 11,
            // and from 11 the index is reset to -1 so the increment lands on 0.
            if (selectedTab == 0)
            {
                if (selectedOption > 10)
                    selectedOption = -1;
            }
            else if (selectedTab == 1)
            {
                // The keyboard tab uses only rows 6 and up, so any lower index is raised to 5 and
                // the increment yields 6, the Keyboard button.
                if (selectedOption < 6)
                    selectedOption = 5;
                // Past the end the index also restarts at 5, so 11 becomes 6 after the increment,
                // while a press at 10 still gives 11 first.
                if (selectedOption > 10)
                    selectedOption = 5;
            }
            else if (selectedTab == 2)
            {
                // The gamepad tab wraps the same way as the keyboard tab: indices below 6 go to 6,
                // and 11 goes back to 6.
                if (selectedOption < 6)
                    selectedOption = 5;
                if (selectedOption > 10)
                    selectedOption = 5;
            }
            // oldSel is taken after any wrap adjustment, so the result compares the adjusted index
            // with the incremented one. UpdateInput plays the click cue when it is true.
            int oldSel = selectedOption;
            selectedOption++;
            return (oldSel == selectedOption) ? false : true;
        }

        /// <summary>
        /// moves the cursor up (reaching the top option will bring it from the bottom)
        /// </summary>
        private bool MoveCursorUp()
        {
            // Going up on the general tab: from 0 a press gives -1, and from -1 the index is set
            // to 11 so the decrement lands on 10.
            if (selectedTab == 0)
            {
                if (selectedOption < 0)
                    selectedOption = 11;
            }
            else if (selectedTab == 1)
            {
                // On the keyboard tab any index below 6 jumps to 11 before the decrement, so a
                // press at 5 gives 10. A press at 6 gives 5, which matches none of the bottom
                // buttons.
                if (selectedOption < 6)
                    selectedOption = 11;
            }
            else if (selectedTab == 2)
            {
                // The gamepad tab follows the same upward rule as the keyboard tab.
                if (selectedOption < 6)
                    selectedOption = 11;
            }
            // As in MoveCursorDown, oldSel is captured after the wrap adjustment and before the
            // decrement.
            int oldSel = selectedOption;
            selectedOption--;
            return (oldSel == selectedOption) ? false : true;
        }

        // backing for ResolutionIndex
        protected int iRes = -1;

        // index of the currently selected display mode
        protected int ResolutionIndex
        {
            get
            {
                return iRes;
            }
            set
            {
                // Only the upper end is clamped; with 4 supported modes, setting 7 stores 3.
                iRes = Math.Min(globals.SupportedDisplayModes.Count - 1, value); // clamp value to existing displaymodes
                // resWidth and resHeight follow the chosen mode, so a later getResIndex call finds
                // this same mode again.
                resWidth = globals.SupportedDisplayModes[iRes].Width;
                resHeight = globals.SupportedDisplayModes[iRes].Height;
            }
        }

        private void getDiplaymodeList()
        {
        }

        /// <summary>
        /// Initialised from the graphics device's current display mode before the constructor body
        /// runs. That is what lets the constructor's getResIndex call start on the mode already in
        /// use.
        /// </summary>
        int resWidth = globals.graphics.GraphicsDevice.DisplayMode.Width, resHeight = globals.graphics.GraphicsDevice.DisplayMode.Height;
        /// <summary>
        /// Builds every button once, placing it from globals.resX, resY, resizeFactor and the
        /// title-safe area as they are at construction. It also attaches the click handlers that
        /// the buttons' UpdateInput calls lead to.
        /// </summary>
        public OptionsView()
        {
            posLeft = new Vector2(globals.resX * 0.325f, globals.resY * 0.5f - 600 * globals.resizeFactor * 0.5f);
            posRight = new Vector2(globals.resX * 0.575f, globals.resY * 0.5f - 600 * globals.resizeFactor * 0.5f);

            // Only the Y of this point is used below. It is the bottom of the title-safe area
            // minus the scaled height of the Button_A texture plus 30, which puts Back and Apply
            // on one row near the bottom edge.
            Point buttonPos = new Point((int)Math.Round(globals.TitleSafe.Right - 100 - (globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30 + globals.textures["Button_A"].Width + 15)* globals.resizeFactor), globals.TitleSafe.Bottom - (int)Math.Round((globals.textures["Button_A"].Height + 30)* globals.resizeFactor));
            // Back starts at the horizontal centre; Apply below starts 210 pixels to its left,
            // which is its 200 width plus a 10-pixel gap.
            back = new Button(new Rectangle((int)(globals.resX * 0.5f), buttonPos.Y, 200, 50), Functions.getString("common_back"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            back.myFont = globals.Titillium40;
            back.Click += new Button.ButtonClickedListener(ClickBack);

            Apply = new Button(new Rectangle((int)(globals.resX * 0.5f) - 210, buttonPos.Y, 200, 50), Functions.getString("options_apply"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            Apply.myFont = globals.Titillium40;
            Apply.Click += new Button.ButtonClickedListener(ClickApply);

            int centerX;
            centerX = (int)(globals.resX * 0.5f);

            // Top-left of an 800 by 600 panel scaled by resizeFactor and centred on screen;
            // 1920x1080 at factor 1 gives (560, 240). UpdateInput and drawOptionMenu recompute the
            // same point.
            Vector2 boxStart = new Vector2(globals.resX * 0.5f - 800 * globals.resizeFactor * 0.5f, globals.resY * 0.5f - 600 * globals.resizeFactor * 0.5f);

            int butWidth = 150;


            // The three tab buttons share one row 535 units below the panel top. Keyboard spans
            // centerX-257 to centerX-62, GeneralOptions spans centerX-58 to centerX+57 and Gamepad
            // spans centerX+61 to centerX+256, leaving 4-pixel gaps.
            Keyboard = new Button(new Rectangle(centerX - 257, (int)(boxStart.Y + 535 * globals.resizeFactor), 195, 35), Functions.getString("options_keyboard"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            Keyboard.Click += new Button.ButtonClickedListener(ClickKeyboard);

            Gamepad = new Button(new Rectangle(centerX + 61, (int)(boxStart.Y + 535 * globals.resizeFactor), 195, 35), Functions.getString("options_gamepad"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            Gamepad.Click += new Button.ButtonClickedListener(ClickGamepad);

            GeneralOptions = new Button(new Rectangle(centerX - 58, (int)(boxStart.Y + 535 * globals.resizeFactor), 115, 35), Functions.getString("options_general"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            GeneralOptions.Click += new Button.ButtonClickedListener(ClickGeneralOptions);

            // The fixed caption is replaced whenever the general tab is drawn, because
            // drawOptionMenu sets the text from the selected mode each time.
            Resolution = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 150 * globals.resizeFactor), butWidth, 24), "1024x768", globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            Resolution.myFont = globals.Titillium22;
            Resolution.Click += new Button.ButtonClickedListener(ClickResolution);
            // Starts the selection on the supported mode whose size equals the current display
            // mode, found through resWidth and resHeight.
            ResolutionIndex = getResIndex();

            // The caption is the enum name of globals.language; ClickLanguage and the left and
            // right keys refresh it with SetText.
            Language = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 200 * globals.resizeFactor), butWidth, 24), globals.language.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            Language.myFont = globals.Titillium22;
            Language.Click += new Button.ButtonClickedListener(ClickLanguage);

            // The binding buttons are stacked 40 units apart, from 88 to 488 below the panel top,
            // which is 8 units lower than their labels in drawOptionMenu (80 to 480). Each one
            // shows the name of the key currently mapped.
            bStrafeLeft = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 88 * globals.resizeFactor), butWidth, 24), globals.myMap.StrafeLeft.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bStrafeLeft.myFont = globals.Titillium22;
            // Every binding button shares this handler; actButton later tells them apart.
            bStrafeLeft.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bStrafeRight = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 128 * globals.resizeFactor), butWidth, 24), globals.myMap.StrafeRight.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bStrafeRight.myFont = globals.Titillium22;
            bStrafeRight.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bRotLeft = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 168 * globals.resizeFactor), butWidth, 24), globals.myMap.Left.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bRotLeft.myFont = globals.Titillium22;
            bRotLeft.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bRotRight = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 208 * globals.resizeFactor), butWidth, 24), globals.myMap.Right.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bRotRight.myFont = globals.Titillium22;
            bRotRight.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bIncrease = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 248 * globals.resizeFactor), butWidth, 24), globals.myMap.IncreaseSpeed.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bIncrease.myFont = globals.Titillium22;
            bIncrease.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bDecrease = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 288 * globals.resizeFactor), butWidth, 24), globals.myMap.DecreaseSpeed.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bDecrease.myFont = globals.Titillium22;
            bDecrease.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bAfterburner = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 328 * globals.resizeFactor), butWidth, 24), globals.myMap.Afterburner.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bAfterburner.myFont = globals.Titillium22;
            bAfterburner.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bPrimary = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 368 * globals.resizeFactor), butWidth, 24), globals.myMap.PrimWeapon.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bPrimary.myFont = globals.Titillium22;
            bPrimary.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bSecondary = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 408 * globals.resizeFactor), butWidth, 24), globals.myMap.SecondaryWeapon.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bSecondary.myFont = globals.Titillium22;
            bSecondary.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bNextRocket = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 448 * globals.resizeFactor), butWidth, 24), globals.myMap.switchSecondary.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bNextRocket.myFont = globals.Titillium22;
            bNextRocket.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            bNewTarget = new Button(new Rectangle((int)posRight.X, (int)(boxStart.Y + 488 * globals.resizeFactor), butWidth, 24), globals.myMap.SelectTarget.ToString(), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bNewTarget.myFont = globals.Titillium22;
            bNewTarget.Click += new Button.ButtonClickedListener(ClickWaitForKey);

            // A centred, 300-wide button shown in place of the bindings while a key capture is in
            // progress.
            bCancel = new Button(new Rectangle((int)(globals.resX * 0.5 - 150), (int)(boxStart.Y + 300 * globals.resizeFactor), 300, 35), Functions.getString("infoscreen.cancel"), globals.textures["MainMenu_Selection"],
                                                                                                    globals.textures["MainMenu_Selection2"]);
            bCancel.myFont = globals.Titillium34;
            bCancel.Click += new Button.ButtonClickedListener(ClickCancelWaitForKey);
        }

        /// <summary>
        /// Enters key-capture mode for the clicked binding. sender must be one of the binding
        /// buttons, because UpdateInput matches actButton against them to pick the entry to
        /// overwrite.
        /// </summary>
        public void ClickWaitForKey(object sender, EventArgs Args)
        {
            WaitForKey = true;
            actButton = (Button)sender;
            globals.audioManager.PlayMenuClickCue();
        }
        /// <summary>
        /// Leaves key-capture mode without changing any binding. UpdateInput also calls it with
        /// null arguments when the mapped Cancel key is down.
        /// </summary>
        public void ClickCancelWaitForKey(object sender, EventArgs Args)
        {
            WaitForKey = false;
            actButton = null;

            globals.audioManager.PlayMenuClickCue();
        }

        /// <summary>
        /// Switches to the general tab; selectedOption is kept as it was, so the highlighted row
        /// can carry over from another tab.
        /// </summary>
        public void ClickGeneralOptions(object sender, EventArgs Args)
        {
            selectedTab = 0;
            globals.audioManager.PlayMenuClickCue();
        }

        /// <summary>
        /// Toggles only between German and English; any other language value stays unchanged, but
        /// the caption is refreshed anyway. The string table is reloaded only later, by ClickApply
        /// through readStrings.
        /// </summary>
        public void ClickLanguage(object sender, EventArgs Args)
        {
            if (globals.language == Languages.German) globals.language = Languages.English;
            else if (globals.language == Languages.English) globals.language = Languages.German;
            Language.SetText(globals.language.ToString());
            globals.audioManager.PlayMenuClickCue();

        }

        /// <summary>
        /// Linear search for the first supported mode whose width and height both equal resWidth
        /// and resHeight. Modes of the same size are not told apart, so the earliest one wins, and
        /// -1 comes back when none matches.
        /// </summary>
        public int getResIndex()
        {
            for (int i = 0; i < globals.SupportedDisplayModes.Count(); i++)
            {
                DisplayMode czMode = globals.SupportedDisplayModes[i];
                if (czMode.Width == resWidth)
                {
                    if (globals.SupportedDisplayModes[i].Height == resHeight)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// With 3 modes the index steps 0, 1, 2, 0, and each step also updates resWidth and
        /// resHeight through the property setter.
        /// </summary>
        public void ClickResolution(object sender, EventArgs Args)
        {
            // switch to the next resolution in the list 
            if (ResolutionIndex+1 >= globals.SupportedDisplayModes.Count())
                ResolutionIndex = 0;
            else 
                ResolutionIndex++;
            globals.audioManager.PlayMenuAcceptCue();
        }


        /// <summary>
        /// Switches to the gamepad tab, which only draws a help image and has no tab-specific
        /// buttons in UpdateInput.
        /// </summary>
        public void ClickGamepad(object sender, EventArgs Args)
        {
            selectedTab = 2;
            globals.audioManager.PlayMenuClickCue();
        }

        /// <summary>
        /// Switches to the keyboard-binding tab, whose eleven binding buttons UpdateInput then
        /// polls.
        /// </summary>
        public void ClickKeyboard(object sender, EventArgs Args)
        {
            selectedTab = 1;
            globals.audioManager.PlayMenuClickCue();
        }
        /// <summary>
        /// Saves player data through players[0] first, then overwrites the config file with eleven
        /// lines: language, resX, resY, the fixed "1.33", six fixed boolean strings and the active
        /// profile name.
        /// </summary>
        private void SaveSettings()
        {
            globals.players[0].AsyncSaveData();

            // DoNotVerify returns the path even if the folder is absent, and StreamWriter does not
            // create directories, so the application folder must already exist.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.DoNotVerify) + "/Solar Struggle/" + "config" + ".ini";
            System.IO.StreamWriter fs = new System.IO.StreamWriter(path);
            // The lines carry no keys, so each value is identified only by its position in the
            // file.
            fs.WriteLine(globals.language);
            fs.WriteLine(globals.resX);
            fs.WriteLine(globals.resY);
            fs.WriteLine("1.33");
            fs.WriteLine("true");
            fs.WriteLine("True");
            fs.WriteLine("True");
            fs.WriteLine("True");
            fs.WriteLine("True");
            fs.WriteLine("True");
            fs.WriteLine(globals.actProfile);
            fs.Close();
        }

        /// <summary>
        /// Applies the staged resolution and language, saves them and ends the run. The resolution
        /// must be copied into globals first, because SaveSettings writes globals.resX and resY.
        /// </summary>
        public void ClickApply(object sender, EventArgs Args)
        {
            DisplayMode czMode = globals.SupportedDisplayModes[iRes];
            globals.resX = czMode.Width;
            globals.resY = globals.SupportedDisplayModes[iRes].Height;

            // Reloads the string table for the current language, which ClickLanguage or the arrow
            // keys may have changed since the screen opened.
            readStrings(globals.language);
            
            SaveSettings();
            globals.restartGame = true;
            // Exit is a request that returns to this method, so the accept cue below still runs.
            globals.game.Exit();
            
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Returns to the main menu without applying or saving; values already written to globals
        /// by the sliders, language toggle or bindings stay as edited.
        /// </summary>
        public void ClickBack(object sender, EventArgs Args)
        {
            MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Called each frame. It either captures one key for the binding in actButton or handles
        /// the normal screen, never both in the same frame.
        /// </summary>
        public void UpdateInput()
        {
            if (WaitForKey)
            {
                // bCancel gets input first, so a mouse click on it can end the capture through
                // ClickCancelWaitForKey.
                bCancel.UpdateInput();
                // The Cancel check comes before the capture, so the mapped Cancel key can never
                // itself be assigned to a binding.
                if (globals.curKeyState.IsKeyDown(globals.myMap.Cancel))
                {
                    ClickCancelWaitForKey(null, null);
                    return;
                }                
                // With no key down, capture simply continues next frame. When several keys are
                // down, only the first entry of GetPressedKeys is bound.
                if (globals.curKeyState.GetPressedKeys().Length > 0)
                {
                    // Matched by reference; each branch stores the key in globals.myMap and
                    // refreshes that button's caption. If actButton matches none of them, no
                    // binding changes but capture still ends below.
                    if (actButton == bDecrease)
                    {
                        globals.myMap.DecreaseSpeed = globals.curKeyState.GetPressedKeys()[0];
                        bDecrease.SetText(globals.myMap.DecreaseSpeed.ToString());
                    }
                    else if (actButton == bIncrease)
                    {
                        globals.myMap.IncreaseSpeed = globals.curKeyState.GetPressedKeys()[0];
                        bIncrease.SetText(globals.myMap.IncreaseSpeed.ToString());
                    }
                    else if (actButton == bRotLeft)
                    {
                        globals.myMap.Left = globals.curKeyState.GetPressedKeys()[0];
                        bRotLeft.SetText(globals.myMap.Left.ToString());
                    }
                    else if (actButton == bRotRight)
                    {
                        globals.myMap.Right = globals.curKeyState.GetPressedKeys()[0];
                        bRotRight.SetText(globals.myMap.Right.ToString());
                    }
                    else if (actButton == bStrafeLeft)
                    {
                        globals.myMap.StrafeLeft = globals.curKeyState.GetPressedKeys()[0];
                        bStrafeLeft.SetText(globals.myMap.StrafeLeft.ToString());
                    }
                    else if (actButton == bStrafeRight)
                    {
                        globals.myMap.StrafeRight = globals.curKeyState.GetPressedKeys()[0];
                        bStrafeRight.SetText(globals.myMap.StrafeRight.ToString());
                    }
                    else if (actButton == bAfterburner)
                    {
                        globals.myMap.Afterburner = globals.curKeyState.GetPressedKeys()[0];
                        bAfterburner.SetText(globals.myMap.Afterburner.ToString());
                    }
                    else if (actButton == bPrimary)
                    {
                        globals.myMap.PrimWeapon = globals.curKeyState.GetPressedKeys()[0];
                        bPrimary.SetText(globals.myMap.PrimWeapon.ToString());
                    }
                    else if (actButton == bSecondary)
                    {
                        globals.myMap.SecondaryWeapon = globals.curKeyState.GetPressedKeys()[0];
                        bSecondary.SetText(globals.myMap.SecondaryWeapon.ToString());
                    }
                    else if (actButton == bNewTarget)
                    {
                        globals.myMap.SelectTarget = globals.curKeyState.GetPressedKeys()[0];
                        bNewTarget.SetText(globals.myMap.SelectTarget.ToString());
                    }
                    else if (actButton == bNextRocket)
                    {
                        globals.myMap.switchSecondary = globals.curKeyState.GetPressedKeys()[0];
                        bNextRocket.SetText(globals.myMap.switchSecondary.ToString());
                    }
                    // Capture ends after one key. actButton keeps pointing at the last button and
                    // is cleared only by ClickCancelWaitForKey.
                    WaitForKey = false;
                    return;
                }
            }
            else
            {
                // These five buttons take input on every tab; tab-specific buttons follow, and the
                // gamepad tab has none.
                back.UpdateInput();
                Keyboard.UpdateInput();
                Gamepad.UpdateInput();
                GeneralOptions.UpdateInput();
                Apply.UpdateInput();
                if (selectedTab == 0)
                {
                    Language.UpdateInput();
                    Resolution.UpdateInput();
                }
                else if (selectedTab == 1)
                {
                    bStrafeLeft.UpdateInput();
                    bStrafeRight.UpdateInput();
                    bRotLeft.UpdateInput();
                    bRotRight.UpdateInput();
                    bIncrease.UpdateInput();
                    bDecrease.UpdateInput();
                    bAfterburner.UpdateInput();
                    bPrimary.UpdateInput();
                    bSecondary.UpdateInput();
                    bNextRocket.UpdateInput();
                    bNewTarget.UpdateInput();
                }


                // Recomputes the panel origin used in the constructor. barRect is the gamma bar,
                // sized from the Options_Bar_Border texture, and the three volume bars are the
                // same rectangle moved down by 50, 100 and 150 scaled units, matching the rows
                // drawOptionMenu draws.
                Vector2 boxStart = new Vector2(globals.resX * 0.5f - 800 * globals.resizeFactor * 0.5f, globals.resY * 0.5f - 600 * globals.resizeFactor * 0.5f);
                Rectangle barRect = new Rectangle((int)(posRight.X), (int)Math.Round(boxStart.Y + 300 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor));
                // While the left button is held inside the bar, the value becomes the cursor's
                // fraction of the bar width; a 300-wide bar pressed 75 pixels in gives 0.25. The
                // strict comparisons keep the result above 0 and below 1.
                if (globals.curMouseState.LeftButton == ButtonState.Pressed)
                    if ((globals.curMouseState.X > barRect.X) && (globals.curMouseState.X < barRect.X + barRect.Width) && (globals.curMouseState.Y > barRect.Y) && (globals.curMouseState.Y < barRect.Y + barRect.Height))
                    {
                        globals.gamma = (float)(globals.curMouseState.X - barRect.X) / (float)barRect.Width;
                    }
                // Music volume bar, 50 scaled units below the gamma bar.
                if (globals.curMouseState.LeftButton == ButtonState.Pressed)
                    if ((globals.curMouseState.X > barRect.X) && (globals.curMouseState.X < barRect.X + barRect.Width) && (globals.curMouseState.Y > barRect.Y + 50 * globals.resizeFactor) && (globals.curMouseState.Y < barRect.Y + 50 * globals.resizeFactor + barRect.Height))
                    {
                        globals.volume_Music = (float)(globals.curMouseState.X - barRect.X) / (float)barRect.Width;
                    }
                // Effects volume bar, 100 scaled units below the gamma bar.
                if (globals.curMouseState.LeftButton == ButtonState.Pressed)
                    if ((globals.curMouseState.X > barRect.X) && (globals.curMouseState.X < barRect.X + barRect.Width) && (globals.curMouseState.Y > barRect.Y + 100 * globals.resizeFactor) && (globals.curMouseState.Y < barRect.Y + 100 * globals.resizeFactor + barRect.Height))
                    {
                        globals.volume_FX = (float)(globals.curMouseState.X - barRect.X) / (float)barRect.Width;
                    }
                // Speech volume bar, 150 scaled units below the gamma bar.
                if (globals.curMouseState.LeftButton == ButtonState.Pressed)
                    if ((globals.curMouseState.X > barRect.X) && (globals.curMouseState.X < barRect.X + barRect.Width) && (globals.curMouseState.Y > barRect.Y + 150 * globals.resizeFactor) && (globals.curMouseState.Y < barRect.Y + 150 * globals.resizeFactor + barRect.Height))
                    {
                        globals.volume_Speech = (float)(globals.curMouseState.X - barRect.X) / (float)barRect.Width;
                    }

                // The cue plays only when the move reports a change, but the highlight on the
                // bottom buttons is refreshed either way.
                if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuDown) || globals.input_mediator.WasButtonPressed(Buttons.DPadDown))
                {
                    if (MoveCursorDown()) globals.audioManager.PlayMenuClickCue();
                    UpdateKeySelection();
                }
                if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuUp) || globals.input_mediator.WasButtonPressed(Buttons.DPadUp))
                {
                    if (MoveCursorUp()) globals.audioManager.PlayMenuClickCue();
                    UpdateKeySelection();
                }
                // Right and Left act only on general-tab rows. Row 0 (resolution) has no keyboard
                // adjustment, row 1 toggles the language as ClickLanguage does, and rows 2 to 5
                // step their value by 0.01.
                if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuRight) || globals.input_mediator.WasButtonPressed(Buttons.DPadRight))
                {
                    if (selectedOption == 0)
                    {
                    }
                    else if (selectedOption == 1)
                    {
                        if (globals.language == Languages.German) globals.language = Languages.English;
                        else if (globals.language == Languages.English) globals.language = Languages.German;
                        Language.SetText(globals.language.ToString());
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 2)
                    {
                        // The value can exceed 1 for a moment; drawOptionMenu clamps gamma and the
                        // volumes to 0..1 when it draws the general tab, so 1.0 + 0.01 becomes 1
                        // again.
                        globals.gamma+=0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 3)
                    {
                        globals.volume_Music+=0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 4)
                    {
                        globals.volume_FX += 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 5)
                    {
                        globals.volume_Speech += 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    
                }
                // Mirrors the Right handler with negative steps; values that drop below 0 are
                // clamped back to 0 by drawOptionMenu in the same way.
                if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuLeft) || globals.input_mediator.WasButtonPressed(Buttons.DPadLeft))
                {
                    if (selectedOption == 0)
                    {
                    }
                    else if (selectedOption == 1)
                    {
                        if (globals.language == Languages.German) globals.language = Languages.English;
                        else if (globals.language == Languages.English) globals.language = Languages.German;
                        Language.SetText(globals.language.ToString());
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 2)
                    {
                        globals.gamma -= 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 3)
                    {
                        globals.volume_Music -= 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 4)
                    {
                        globals.volume_FX -= 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else if (selectedOption == 5)
                    {
                        globals.volume_Speech -= 0.01f;
                        globals.audioManager.PlayMenuClickCue();
                    }

                }
                // Rows 6 to 10 map to Keyboard, GeneralOptions, Gamepad, Apply and back, and each
                // acts only if that button also reports isSelected. Otherwise the first of
                // Keyboard, Gamepad, Apply and back that reports isSelected is clicked;
                // GeneralOptions has no such fallback.
                if (globals.input_mediator.WasKeyPressed(globals.myMap.MenuOK) || globals.input_mediator.WasButtonPressed(Buttons.A))
                {
                    if (selectedOption == 6 && Keyboard.isSelected) ClickKeyboard(null, null);
                    else if (selectedOption == 7 && GeneralOptions.isSelected) ClickGeneralOptions(null, null);
                    else if (selectedOption == 8 && Gamepad.isSelected) ClickGamepad(null, null);
                    else if (selectedOption == 9 && Apply.isSelected) ClickApply(null, null);
                    else if (selectedOption == 10 && back.isSelected) ClickBack(null, null);
                    else if (Keyboard.isSelected) ClickKeyboard(null, null);
                    else if (Gamepad.isSelected) ClickGamepad(null, null);
                    else if (Apply.isSelected) ClickApply(null, null);
                    else if (back.isSelected) ClickBack(null, null);

                }
            }
        }

        /// <summary>
        /// Keeps the bottom buttons' highlight in step with selectedOption. Rows 6 to 10 each
        /// select one button, and every other index, including general-tab rows 0 to 5 and 11,
        /// deselects all five.
        /// </summary>
        private void UpdateKeySelection()
        {
            if (selectedOption == 6) Keyboard.Select();
            else Keyboard.Deselect();
            if (selectedOption == 7) GeneralOptions.Select();
            else GeneralOptions.Deselect();
            if (selectedOption == 8) Gamepad.Select();
            else Gamepad.Deselect();
            if (selectedOption == 9) Apply.Select();
            else Apply.Deselect();
            if (selectedOption == 10) back.Select();
            else back.Deselect();

        }

        /// <summary>
        /// Draws the current tab through drawOptionMenu, then the five bottom buttons. During a key
        /// capture the bottom buttons are skipped, so only the prompt and bCancel appear.
        /// </summary>
        public void Draw(SpriteBatch into)
        {
            drawOptionMenu();
            if (!WaitForKey)
            {
                Keyboard.Draw();
                Gamepad.Draw();
                Apply.Draw();
                back.Draw();
                GeneralOptions.Draw();
            }
        }

        /// <summary>
        /// Outside key capture every button is updated regardless of the active tab; during capture
        /// only bCancel is updated.
        /// </summary>
        public void Update(float delta_time)
        {
            if (!WaitForKey)
            {
                back.Update();
                Keyboard.Update();
                Gamepad.Update();
                Apply.Update();
                Language.Update();
                Resolution.Update();
                GeneralOptions.Update();
                bStrafeLeft.Update();
                bStrafeRight.Update();
                bRotLeft.Update();
                bRotRight.Update();
                bIncrease.Update();
                bDecrease.Update();
                bAfterburner.Update();
                bPrimary.Update();
                bSecondary.Update();
                bNextRocket.Update();
                bNewTarget.Update();
            }
            else
                bCancel.Update();

        }

        public void OnShow()
        {
        }

        /// <summary>
        /// Renders the panel for selectedTab with globals.ForegroundBatch, recomputing every
        /// position from globals.resX, resY and resizeFactor on each call.
        /// </summary>
        public void drawOptionMenu()
        {
            // Same panel origin as in the constructor and UpdateInput; all three must agree for
            // the mouse hit-tests on the bars to line up with what is drawn.
            Vector2 boxStart = new Vector2(globals.resX * 0.5f - 800 * globals.resizeFactor * 0.5f, globals.resY * 0.5f - 600 * globals.resizeFactor * 0.5f);

            // Backdrop width of 52.5% of the screen, centred; at resX 1920 it is 1008 pixels wide
            // with its left edge at 960 - 504 = 456.
            int textWidth = (int)(globals.resX * 0.525f);
            if (selectedTab == 0)
            {
                int boxX = (int)(globals.resX * 0.525f);


                globals.ForegroundBatch.Draw(globals.textures["Box1_H"], new Rectangle((int)(globals.resX * 0.5f - boxX / 2f), (int)Math.Round(boxStart.Y), boxX, (int)Math.Round(606 * globals.resizeFactor)), Color.White);

                globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("options_title"), new Vector2(posLeft.X, boxStart.Y - 15 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_playername"), new Vector2(posLeft.X, boxStart.Y + 100 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                globals.ForegroundBatch.DrawString(globals.Titillium34, globals.actProfile, new Vector2(posRight.X, boxStart.Y + 100 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                // The label of the row held by selectedOption is drawn in gold and the others in
                // white; rows 0 to 5 are resolution, language, gamma, music, effects and speech.
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_resolution"), new Vector2(posLeft.X, boxStart.Y + 150 * globals.resizeFactor), selectedOption == 0 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                // The Resolution caption is rebuilt from iRes every frame, so a 1280 by 720 mode
                // reads "1280x720".
                DisplayMode czMode = globals.SupportedDisplayModes[iRes];
                
                Resolution.SetText(czMode.Width + "x" + czMode.Height);
                Resolution.Draw();
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_language"), new Vector2(posLeft.X, boxStart.Y + 200 * globals.resizeFactor), selectedOption == 1 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                Language.Draw();
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_gamma"), new Vector2(posLeft.X, boxStart.Y + 300 * globals.resizeFactor), selectedOption == 2 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_music"), new Vector2(posLeft.X, boxStart.Y + 350 * globals.resizeFactor), selectedOption == 3 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_fx"), new Vector2(posLeft.X, boxStart.Y + 400 * globals.resizeFactor), selectedOption == 4 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_speech"), new Vector2(posLeft.X, boxStart.Y + 450 * globals.resizeFactor), selectedOption == 5 ? Color.Gold : Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);


                // Clamping happens only here, so values pushed out of range by the arrow keys are
                // corrected only when the general tab is drawn.
                if (globals.gamma > 1) globals.gamma = 1;
                if (globals.gamma < 0) globals.gamma = 0;
                if (globals.volume_FX > 1) globals.volume_FX = 1;
                if (globals.volume_FX < 0) globals.volume_FX = 0;
                if (globals.volume_Music > 1) globals.volume_Music = 1;
                if (globals.volume_Music < 0) globals.volume_Music = 0;
                if (globals.volume_Speech > 1) globals.volume_Speech = 1;
                if (globals.volume_Speech < 0) globals.volume_Speech = 0;

                // The selected row uses the Active textures. The fill width is the border texture
                // width times resizeFactor times the value, so 300 * 1 * 0.5 gives 150, and the
                // border is drawn at full width on top of it.
                if (selectedOption == 2)
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 300 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.gamma), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);                    
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 300 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                else
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 300 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.gamma), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 300 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                // Music bar at 350 scaled units below the panel top, drawn with the same
                // fill-and-border scheme.
                if (selectedOption == 3)
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 350 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_Music), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 350 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                else
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 350 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_Music), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 350 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                // Effects bar at 400 scaled units, drawn with the same scheme.
                if (selectedOption == 4)
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 400 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_FX), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 400 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                else
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 400 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_FX), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 400 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                // Speech bar at 450 scaled units, drawn with the same scheme.
                if (selectedOption == 5)
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 450 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_Speech), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border_Active"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 450 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }
                else
                {
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 450 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor * globals.volume_Speech), (int)Math.Round(globals.textures["Options_Bar"].Height * globals.resizeFactor)), Color.White);
                    globals.ForegroundBatch.Draw(globals.textures["Options_Bar_Border"], new Rectangle((int)Math.Round(posRight.X), (int)Math.Round(boxStart.Y + 450 * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["Options_Bar_Border"].Height * globals.resizeFactor)), Color.White);
                }

            }
            else if (selectedTab == 1)
            {

                // During key capture the keyboard tab shows only the prompt and the cancel button,
                // with no backdrop or bindings.
                if (!WaitForKey)
                {
                    // Draws the backdrop, the title and the label column; each group of labels is
                    // followed by the buttons that show its bound keys in the value column.
                    globals.ForegroundBatch.Draw(globals.textures["Box1_H"], new Rectangle((int)(globals.resX * 0.5f - textWidth / 2f), (int)Math.Round(boxStart.Y), textWidth, (int)Math.Round(606 * globals.resizeFactor)), Color.White);

                    globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("options_keyboard"), new Vector2((int)posLeft.X, boxStart.Y - 15 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_strafe_left"), new Vector2((int)posLeft.X, boxStart.Y + 80 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_strafe_right"), new Vector2((int)posLeft.X, boxStart.Y + 120 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    bStrafeLeft.Draw();
                    bStrafeRight.Draw();

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_rotate_left"), new Vector2((int)posLeft.X, boxStart.Y + 160 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_rotate_right"), new Vector2((int)posLeft.X, boxStart.Y + 200 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    bRotLeft.Draw();
                    bRotRight.Draw();

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_speed_increase"), new Vector2((int)posLeft.X, boxStart.Y + 240 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_speed_decrease"), new Vector2((int)posLeft.X, boxStart.Y + 280 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_afterburner"), new Vector2((int)posLeft.X, boxStart.Y + 320 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    bIncrease.Draw();
                    bDecrease.Draw();
                    bAfterburner.Draw();

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_primary"), new Vector2((int)posLeft.X, boxStart.Y + 360 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_secondary"), new Vector2((int)posLeft.X, boxStart.Y + 400 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_change_rockets"), new Vector2((int)posLeft.X, boxStart.Y + 440 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("options_change_target"), new Vector2((int)posLeft.X, boxStart.Y + 480 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    bPrimary.Draw();
                    bSecondary.Draw();
                    bNextRocket.Draw();
                    bNewTarget.Draw();
                }
                else
                {
                    // The prompt starts 35 scaled units right of the panel's left edge and 50
                    // scaled units above its top.
                    globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("options_waitforkey"), new Vector2(boxStart.X + 35 * globals.resizeFactor, boxStart.Y - 50 * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, .5f);
                    bCancel.Draw();
                }
            }
            else if (selectedTab == 2)
            {
                // The German image is used only for German; every other language gets the English
                // image.
                if (globals.language == Languages.German)
                {
                    globals.ForegroundBatch.Draw(globals.textures["HelpPopupXBox_German"], new Rectangle((int)(globals.resX * 0.5f - textWidth / 2f), (int)Math.Round(boxStart.Y), textWidth, (int)Math.Round(600 * globals.resizeFactor)), Color.White);
                }
                else
                {
                    globals.ForegroundBatch.Draw(globals.textures["HelpPopupXBox_English"], new Rectangle((int)(globals.resX * 0.5f - textWidth / 2f), (int)Math.Round(boxStart.Y), textWidth, (int)Math.Round(600 * globals.resizeFactor)), Color.White);
                }
            }
            
        }

    }
}
