/*
 * Lays out and runs a ship configuration screen for the first player's ship. Show computes every
 * panel rectangle from the title-safe area and the resize factor. Update animates a show or hide
 * transition measured in milliseconds. Draw renders the panels, the system status bars, the weapon
 * list and an optional weapon popup, while UpdateInput moves a keyboard or gamepad focus through
 * groups, objects and options. That focus lives in selectedGroup, selectedObject and
 * selectedOption, bounded by maxObjects and maxOptions, and a popup opened by doClick takes over
 * the arrow keys until it is closed. Show must run before Draw and UpdateInput, because it fills
 * the layout rectangles and the maxObjects values those methods read; input is handled only once
 * the state is Shown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    /// <summary>
    /// Screen where you can configure your ship.
    /// </summary>
    public class ShipScreen : GameScreen
    {
        // General
        int[] maxPopupObjects = { 3, 2, 2 }; // popup with selected weapon + 1 (starting with 0)

        // Position
        Rectangle posFiregroups = Rectangle.Empty;
        /// <summary>
        /// Panel rectangles, all recomputed in Show; Draw grows each one through
        /// Functions.getAnimatedRectangle and, once Shown, fills it with a heading, a divider line
        /// and its contents.
        /// </summary>
        Rectangle posGeneralInfo = Rectangle.Empty;
        Rectangle posEmpty1 = Rectangle.Empty;
        Rectangle posEmpty2 = Rectangle.Empty;
        Rectangle posEmpty3 = Rectangle.Empty;
        Rectangle posTurrets = Rectangle.Empty;
        Rectangle posSystems = Rectangle.Empty;
        Rectangle posAmmoOverview = Rectangle.Empty;
        Rectangle posInfoBox = Rectangle.Empty;

        /// <summary>
        /// The three popup windows share one centred 400 by 200 rectangle, and only the one
        /// matching showPopup is drawn.
        /// </summary>
        Rectangle posLaserConfig = Rectangle.Empty;
        Rectangle posCannonConfig = Rectangle.Empty;
        Rectangle posMissileLauncherConfig = Rectangle.Empty;

        /// <summary>
        /// Slot grid for the firegroup panel: row i belongs to weapon i, and column 0 holds the
        /// config icon Draw paints for that weapon; columns 1 and 2 lie 300 and 430 scaled pixels
        /// from the panel's left edge.
        /// </summary>
        Rectangle[,] optionPosWeapons = new Rectangle[8, 3];
        /// <summary>
        /// One column of six turret slots, laid out in Show below the turret panel's heading.
        /// </summary>
        Rectangle[,] optionPosTurrets = new Rectangle[6, 1];
        
        // Variables
        int selectedGroup = 0;

        /// <summary>
        /// Index within the focused group; in group 1 it indexes the ship's weapon list directly.
        /// UpdateInput keeps it within 0..maxObjects[selectedGroup] by switching groups whenever Up
        /// or Down would leave that range.
        /// </summary>
        int selectedObject = 0;
        /// <summary>
        /// Column within the focused row, wrapped by Left and Right to
        /// 0..maxOptions[selectedGroup]. It starts at 3, the last option of group 0, and in group 1
        /// option 0 is the config icon that doClick turns into a popup.
        /// </summary>
        int selectedOption = 3;
        /// <summary>
        /// Highest valid object index per group, filled by Show. A negative entry marks a group
        /// with nothing to select, and the Up/Down loops in UpdateInput skip such a group.
        /// </summary>
        int[] maxObjects = new int[3]; // 0 = Suit; 1 = Weapons; 2 = Turrets

        /// <summary>
        /// Highest option index per group, so group 0 has four columns, group 1 three and group 2
        /// one.
        /// </summary>
        int[] maxOptions = new int[3] { 3, 2, 0 };

        /// <summary>
        /// Also picks the entry of maxPopupObjects that bounds selPopupObject.
        /// </summary>
        int showPopup = -1; // -1 = none; 0 = Laser; 1 = Cannon; 2 = Missile Launcher
        /// <summary>
        /// Focused row inside the popup: 0 is the close entry that Enter acts on, and 1 to 3 are
        /// range, damage and fire rate in the laser window.
        /// </summary>
        int selPopupObject = 0;

        String activated = ""; // nothing = nothing; group0 = weapons; turrets = turrets

        /// <summary>
        /// Gray level, 255 for the focused item and 191 for the rest, reused as the R, G and B of a
        /// tint on each draw.
        /// </summary>
        int selected = 0; // for color variation

        // Click methods
        Button btnNextScreen = null;
        /// <summary>
        /// Built in the constructor, then drawn in Draw and polled in UpdateInput every frame
        /// through their own methods.
        /// </summary>
        Button btnBackScreen = null;
        Button btnNextWeapon = null;
        Button btnPrevWeapon = null;

        /// <summary>
        /// Creates the four navigation buttons and wires their Click events. Panel layout is left
        /// to Show, so the buttons are placed from TitleSafe4_3 and fixed pixel sizes rather than
        /// from the panel fields.
        /// </summary>
        public ShipScreen()
        {
            // Create selectable options.
            loadData();

            // create click methods
            Rectangle posFiregroups = new Rectangle(globals.TitleSafe4_3.Right - (int)Math.Round(600 * globals.resizeFactor), globals.TitleSafe4_3.Top, (int)Math.Round(600 * globals.resizeFactor), globals.TitleSafe4_3.Height - (int)Math.Round(70 * globals.resizeFactor));
            Point posPerformance = new Point((int)Math.Round((globals.TitleSafe.Right - 100 - (globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30 + globals.textures["MainMenu_Selection"].Width + 30) * globals.resizeFactor)), globals.TitleSafe.Bottom - (int)Math.Round((globals.textures["MainMenu_Selection"].Height + 40) * globals.resizeFactor));
            // posFiregroups here is the local declared just above, not the field Show sets. Back
            // sits just under its bottom-left corner, 1 pixel in, and Next starts 147 pixels from
            // its right edge, so Next's 145-pixel width ends 2 pixels inside that edge.
            btnBackScreen = new Button(new Rectangle(posFiregroups.X + 1, posFiregroups.Y + posFiregroups.Height + 5, 145, 40), Functions.getString("common_back"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null);
            btnBackScreen.Click += new Button.ButtonClickedListener(ClickPrevScreen);
            btnNextScreen = new Button(new Rectangle(posFiregroups.X + posFiregroups.Width - 147, posFiregroups.Y + posFiregroups.Height + 5, 145, 40), Functions.getString("common_next"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null);
            btnNextScreen.Click += new Button.ButtonClickedListener(ClickNextScreen);
            // The previous-weapon arrow sits at the bottom-left of TitleSafe4_3. Its y uses the
            // scaled texture height, while its size uses the unscaled texture.
            btnPrevWeapon = new Button(new Rectangle(globals.TitleSafe4_3.Left, globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Left_w"].Height * globals.resizeFactor), (int)Math.Round(globals.textures["Arrow_Left_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Left_w"].Height * 1f)), "", globals.textures["Arrow_Left_w"], globals.textures["Arrow_Left_c"], null);
            btnPrevWeapon.Click += new Button.ButtonClickedListener(ClickPrevWeapon);
            // Placed one pixel to the right of the previous-weapon arrow, using the unscaled
            // texture width.
            btnNextWeapon = new Button(new Rectangle(globals.TitleSafe4_3.Left + globals.textures["Arrow_Right_w"].Width + 1, globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Right_w"].Height * globals.resizeFactor), (int)Math.Round(globals.textures["Arrow_Right_w"].Width * 1f), (int)Math.Round(globals.textures["Arrow_Right_w"].Height * 1f)), "", globals.textures["Arrow_Right_w"], globals.textures["Arrow_Right_c"], null);
            btnNextWeapon.Click += new Button.ButtonClickedListener(ClickNextWeapon);
        }

        /// <summary>
        /// Each of the four click handlers only plays the menu accept cue; Enter on the keyboard
        /// goes through doClick instead.
        /// </summary>
        public virtual void ClickPrevWeapon(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
        }

        public virtual void ClickNextWeapon(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
        }

        public virtual void ClickPrevScreen(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
        }

        public virtual void ClickNextScreen(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Restarts the show transition and puts focus back on group 0 with option 3. It also
        /// rebuilds every rectangle from the current title-safe area and resizeFactor, so a changed
        /// resolution takes effect the next time the screen is shown.
        /// </summary>
        public override void Show(GameStates pGameState)
        {
            // Resetting curTransitionTime to 0 restarts the grow animation even when the screen
            // was already on display.
            state = GameScreenState.Showing;
            curTransitionTime = 0;

            selectedGroup = 0;
            selectedObject = 0;
            selectedOption = 3;

            // Left column, top row; its scaled width of 500 is also the offset posGeneralInfo and
            // posEmpty3 start from.
            posSystems = new Rectangle(
                globals.TitleSafe.Left + 10,
                (int)Math.Round(globals.TitleSafe.Top + 60 * globals.resizeFactor),
                (int)Math.Round(500 * globals.resizeFactor),
                (int)Math.Round(350 * globals.resizeFactor));

            // Example: with TitleSafe.Left 0, Right 1920 and resizeFactor 1, posSystems spans x 10
            // to 510. This box then starts at 520 with width 1920 - 40 - 1000 = 880 and ends at
            // 1400, and posFiregroups runs from 1410 to 1910, giving three columns with 10-pixel
            // gaps.
            posGeneralInfo = new Rectangle(
                globals.TitleSafe.Left + 20 + (int)Math.Round(500 * globals.resizeFactor),
                (int)Math.Round(globals.TitleSafe.Top + 60 * globals.resizeFactor),
                globals.TitleSafe.Right - 40 - (int)Math.Round(1000 * globals.resizeFactor),
                (int)Math.Round(330 * globals.resizeFactor));

            // Anchored to posGeneralInfo.Right, so posGeneralInfo must be computed first.
            posFiregroups = new Rectangle(
                posGeneralInfo.Right + 10,
                (int)Math.Round(globals.TitleSafe.Top + 60 * globals.resizeFactor),
                (int)Math.Round(500 * globals.resizeFactor),
                (int)Math.Round(350 * globals.resizeFactor));

            // posTurrets and posAmmoOverview share a second row starting 400 scaled pixels below
            // the top, one in each outer column.
            posTurrets = new Rectangle(
                posGeneralInfo.Right + 20,
                globals.TitleSafe.Top + 20 + (int)Math.Round(400 * globals.resizeFactor),
                (int)Math.Round(480 * globals.resizeFactor),
                (int)Math.Round(230 * globals.resizeFactor));

            posAmmoOverview = new Rectangle(
                globals.TitleSafe.Left + 10,
                globals.TitleSafe.Top + 20 + (int)Math.Round(400 * globals.resizeFactor),
                (int)Math.Round(480 * globals.resizeFactor),
                (int)Math.Round(230 * globals.resizeFactor));

            // Width is TitleSafe.Right - 20 rather than an offset from Left, so with Left 0 the
            // box spans from 10 to Right - 10. Its top Top + 40 + 830s plus its height Bottom - 50
            // - 830s ends it at Top + Bottom - 10.
            posInfoBox = new Rectangle(
                globals.TitleSafe.Left + 10,
                globals.TitleSafe.Top + 40 + (int)Math.Round(830 * globals.resizeFactor),
                globals.TitleSafe.Right - 20,
                globals.TitleSafe.Bottom - 50 - (int)Math.Round(830 * globals.resizeFactor));

            // posEmpty1 and posEmpty2 mirror the right and left columns 630 scaled pixels down.
            // posEmpty3 fills the middle column slightly lower and shorter.
            posEmpty1 = new Rectangle(
                posGeneralInfo.Right + 10,
                globals.TitleSafe.Top + 30 + (int)Math.Round(630 * globals.resizeFactor),
                (int)Math.Round(500 * globals.resizeFactor),
                (int)Math.Round(200 * globals.resizeFactor));

            posEmpty2 = new Rectangle(
                globals.TitleSafe.Left + 10,
                globals.TitleSafe.Top + 30 + (int)Math.Round(630 * globals.resizeFactor),
                (int)Math.Round(500 * globals.resizeFactor),
                (int)Math.Round(200 * globals.resizeFactor));

            posEmpty3 = new Rectangle(
                globals.TitleSafe.Left + 20 + (int)Math.Round(500 * globals.resizeFactor),
                globals.TitleSafe.Top + 30 + (int)Math.Round(650 * globals.resizeFactor),
                globals.TitleSafe.Right - 40 - (int)Math.Round(1000 * globals.resizeFactor),
                (int)Math.Round(180 * globals.resizeFactor));

            // Centres a 400 by 200 window on the midpoint of (0,0)-(Right,Bottom). With Right 1920
            // and Bottom 1080, x = 960 - 200 = 760 and y = 540 - 100 = 440; these sizes are not
            // scaled by resizeFactor.
            posLaserConfig = new Rectangle(
                (int)Math.Round(globals.TitleSafe.Right * 0.5f - 400 * 0.5f),
                (int)Math.Round(globals.TitleSafe.Bottom * 0.5f) - 100,
                400,
                200);
            posCannonConfig = new Rectangle(
                (int)Math.Round(globals.TitleSafe.Right * 0.5f - 400 * 0.5f),
                (int)Math.Round(globals.TitleSafe.Bottom * 0.5f) - 100,
                400,
                200);
            posMissileLauncherConfig = new Rectangle(
                (int)Math.Round(globals.TitleSafe.Right * 0.5f - 400 * 0.5f),
                (int)Math.Round(globals.TitleSafe.Bottom * 0.5f) - 100,
                400,
                200);

            // make selectable areas for weapons
            for (int i = 0; i < optionPosWeapons.GetLength(0); i++)
            {
                // Row i sits 60 scaled pixels below the panel top plus i * 25 unscaled pixels, the
                // same y Draw uses for weapon name i, so the icon and the name line up. With
                // resizeFactor 1, row 2 is at Top + 110.
                optionPosWeapons[i, 0] = new Rectangle(posFiregroups.Left + (int)Math.Round(260 * globals.resizeFactor), posFiregroups.Top + (int)Math.Round(60 * globals.resizeFactor) + i * 25, (int)Math.Round(20 * globals.resizeFactor), (int)Math.Round(20 * globals.resizeFactor));
                // weapons
                for (int j = 0; j <= 1; j++)
                {
                    // j = 0 and 1 fill columns 1 and 2, 130 scaled pixels apart.
                    optionPosWeapons[i, j + 1] = new Rectangle(posFiregroups.Left + (int)Math.Round(300 * globals.resizeFactor) + j * (int)Math.Round(130 * globals.resizeFactor), posFiregroups.Top + (int)Math.Round(60 * globals.resizeFactor) + i * 25, (int)Math.Round(20 * globals.resizeFactor), (int)Math.Round(20 * globals.resizeFactor));
                }
            }

            // weapon turrets
            for (int i = 0; i < optionPosTurrets.GetLength(0); i++)
            {
                // Turret slots use the unscaled offsets 250 and 40 from the panel corner, with
                // 25-pixel rows.
                optionPosTurrets[i, 0] = new Rectangle(posTurrets.Left + 250, posTurrets.Top + 40 + i * 25, (int)Math.Round(20 * globals.resizeFactor), (int)Math.Round(20 * globals.resizeFactor));
            }

            // Only group 1 depends on data: with three weapons maxObjects[1] = 2, and with no
            // weapons it becomes -1, so Up/Down skip the weapon group. Groups 0 and 2 stay at 0
            // and always keep one selectable object, which lets the skip loops in UpdateInput end.
            maxObjects[0] = 0;
            maxObjects[1] = globals.players[0].ship.weapons.Count-1;
            maxObjects[2] = 0;
        }

        public override void Hide()
        {
            // Only the state changes; Update then counts curTransitionTime down from wherever it
            // currently is.
            state = GameScreenState.Hiding;
        }

        public override void loadData()
        {
        }

        /// <summary>
        /// Moves curTransitionTime toward maxTransitionTime while Showing, or toward 0 while
        /// Hiding, by this frame's elapsed milliseconds, clamped at each end.
        /// </summary>
        public override void Update()
        {
            if (state == GameScreenState.Showing)
            {
                if (curTransitionTime < maxTransitionTime)
                {
                    // ElapsedGameTime.Milliseconds is the millisecond component of the TimeSpan,
                    // so each frame adds 0 to 999.
                    curTransitionTime += globals.gameTime.ElapsedGameTime.Milliseconds;
                    if (curTransitionTime > maxTransitionTime) curTransitionTime = maxTransitionTime;
                }
            }
            else if (state == GameScreenState.Hiding)
            {
                if (curTransitionTime > 0)
                {
                    curTransitionTime -= globals.gameTime.ElapsedGameTime.Milliseconds;
                    if (curTransitionTime < 0) curTransitionTime = 0;
                }
            }
            // Runs after either branch, so a Showing screen becomes Shown on the frame its time
            // reaches the maximum. Once Hiding has pulled the time below the maximum, the state
            // stays Hiding.
            if (curTransitionTime >= maxTransitionTime)
            {
                state = GameScreenState.Shown;
            }
        }

        /// <summary>
        /// Draws the world layers first, then all interface elements in one immediate-mode sprite
        /// batch, so later calls appear on top of earlier ones. Panel text appears only once Shown,
        /// while the popup layer is drawn in every state.
        /// </summary>
        public override void Draw()
        {
            // These layers are drawn before ForegroundBatch.Begin, so the panels render over the
            // ship, the stardust and the bloom output.
            if (globals.players[0].ship.isAlive) globals.players[0].ship.draw();
            globals.stardust.draw();
            if (globals.bloom != null) globals.bloom.Draw(globals.gameTime);
            
            // With SpriteSortMode.Immediate the layerDepth arguments below reorder nothing, and
            // call order alone sets stacking. NonPremultiplied blends the alpha in each Color
            // straight, for example the 128 on the popup shade.
            globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            // navigation & buttons
            btnNextScreen.Draw();
            btnBackScreen.Draw();
            btnNextWeapon.Draw();
            btnPrevWeapon.Draw();

            // Each box is scaled by transition progress; the cast makes the division
            // floating-point. curTransitionTime 150 of a 300 maximum gives 0.5, and during Hiding
            // the fraction shrinks back toward 0.
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posEmpty1, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posEmpty2, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posEmpty3, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posGeneralInfo, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posSystems, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posTurrets, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posInfoBox, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posAmmoOverview, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], Functions.getAnimatedRectangle(posFiregroups, (float)curTransitionTime / maxTransitionTime), null, new Color(255, 255, 255, 255));

            // Text, bars and icons wait for Shown, so they never appear over a box that is still
            // animating.
            if (state == GameScreenState.Shown)
            {
                #region empty
                // A heading plus a 1-pixel divider placed at the heading's measured height, the
                // pattern each panel below repeats.
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_empty"),
                    new Vector2(posEmpty1.Left + 10, posEmpty1.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posEmpty1.Left + 10, posEmpty1.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_empty")).Y, posEmpty1.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));

                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_empty"),
                    new Vector2(posEmpty2.Left + 10, posEmpty2.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posEmpty2.Left + 10, posEmpty2.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_empty")).Y, posEmpty2.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));

                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_empty"),
                    new Vector2(posEmpty3.Left + 10, posEmpty3.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posEmpty3.Left + 10, posEmpty3.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_empty")).Y, posEmpty3.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));
                #endregion

                #region shipdata
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_shipdata"),
                    new Vector2(posGeneralInfo.Left + 10, posGeneralInfo.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posGeneralInfo.Left + 10, posGeneralInfo.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_shipdata")).Y, posGeneralInfo.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));
                #endregion

                #region systems
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_systems"),
                    new Vector2(posSystems.Left + 10, posSystems.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posSystems.Left + 10, posSystems.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_systems")).Y, posSystems.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));

                // Engine, generator and capacitor take rows 0 to 2, each row round(25 *
                // resizeFactor) pixels below the one before.
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    globals.players[0].ship.engine.Name,
                    new Vector2(posSystems.Left + 10, posSystems.Top + 40),
                    new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    globals.players[0].ship.generator.Name,
                    new Vector2(posSystems.Left + 10, posSystems.Top + 40 + (int)Math.Round(25 * globals.resizeFactor)),
                    new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    globals.players[0].ship.capacitor.Name,
                    new Vector2(posSystems.Left + 10, posSystems.Top + 40 + 2 * (int)Math.Round(25 * globals.resizeFactor)),
                    new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                
                // Status bars sit 300 scaled pixels to the right of the names, 150 by 20 unscaled,
                // one per row.
                ProgressBar.Draw(posSystems.Left + 10 + (int)Math.Round(300 * globals.resizeFactor), posSystems.Top + 40, 150, 20, 1f, globals.players[0].ship.engine.status, 0, new Color(127, 127, 127), true, alpha);
                ProgressBar.Draw(posSystems.Left + 10 + (int)Math.Round(300 * globals.resizeFactor), posSystems.Top + 40 + (int)Math.Round(25 * globals.resizeFactor), 150, 20, 1f, globals.players[0].ship.generator.status, 0, new Color(127, 127, 127), true, alpha);
                ProgressBar.Draw(posSystems.Left + 10 + (int)Math.Round(300 * globals.resizeFactor), posSystems.Top + 40 + 2 * (int)Math.Round(25 * globals.resizeFactor), 150, 20, 1f, globals.players[0].ship.capacitor.status, 0, new Color(127, 127, 127), true, alpha);

                // Extra systems continue from row 3, so systems[i] lands on row 3 + i. With
                // resizeFactor 1, systems[0] is at posSystems.Top + 40 + 75 = Top + 115.
                for (int i = 0; i < globals.players[0].ship.systems.Count; i++)
                {
                    globals.ForegroundBatch.DrawString(
                        globals.Titillium22,
                        globals.players[0].ship.systems[i].system.Name,
                        new Vector2(posSystems.Left + 10, posSystems.Top + 40 + (3 + i) * (int)Math.Round(25 * globals.resizeFactor)),
                        new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                    ProgressBar.Draw(posSystems.Left + 10 + (int)Math.Round(300 * globals.resizeFactor), posSystems.Top + 40 + (3 + i) * (int)Math.Round(25 * globals.resizeFactor), 150, 20, 1f, globals.players[0].ship.systems[i].system.status, 0, new Color(127, 127, 127), true, alpha);
                }
                #endregion

                #region information
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_info"),
                    new Vector2(posInfoBox.Left + 20, posInfoBox.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posInfoBox.Left + 10, posInfoBox.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_information")).Y, posInfoBox.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));
                // The info panel has content only while the weapon group is focused. The selected
                // weapon's description goes through Functions.formatString with a width of 150
                // scaled pixels, and each returned string gets its own 25-pixel row; other groups
                // yield an empty list and so no rows.
                List<String> entries;
                if (selectedGroup == 1) entries = Functions.formatString(globals.Titillium22, globals.players[0].ship.weapons[selectedObject].weapon.description, (int)Math.Round(150 * globals.resizeFactor));
                else entries = new List<String>();
                for (int i = 0; i < entries.Count; i++)
                {
                    globals.ForegroundBatch.DrawString(
                        globals.Titillium22,
                        entries[i],
                        new Vector2(posInfoBox.Left + 20, posInfoBox.Top + 40 + i * 25),
                        new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                }
                #endregion

                #region ammo
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_ammo"),
                    new Vector2(posAmmoOverview.Left + 10, posAmmoOverview.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posAmmoOverview.Left + 10, posAmmoOverview.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_ammo")).Y, posAmmoOverview.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));
                #endregion

                #region firegroups
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_firegroups"),
                    new Vector2(posFiregroups.Left + 10, posFiregroups.Top + 10),
                    Color.Gold,
                    0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                // Column headings sit at 250 and 380 scaled pixels, with a vertical divider at 365
                // running from 10 pixels below the panel top to 10 pixels above its bottom.
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_primary"),
                    new Vector2(posFiregroups.Left + (int)Math.Round(250 * globals.resizeFactor), posFiregroups.Top + 10),
                    new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22,
                    Functions.getString("shipconfig_secondary"),
                    new Vector2(posFiregroups.Left + (int)Math.Round(380 * globals.resizeFactor), posFiregroups.Top + 10),
                    new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posFiregroups.Left + 10, posFiregroups.Top + 10 + (int)globals.Titillium22.MeasureString(Functions.getString("shipconfig_firegroups")).Y, posFiregroups.Width - 20, 1),
                    null, new Color(255, 255, 255, 255));

                globals.ForegroundBatch.Draw(
                    globals.textures["Dot_LightGray"],
                    new Rectangle(posFiregroups.Left + (int)Math.Round(365 * globals.resizeFactor), posFiregroups.Top + 10, 1, posFiregroups.Height - 20),
                    null, new Color(255, 255, 255, 255));

                // The loop rewrites selected for each weapon. Row i's config icon is drawn at full
                // brightness 255 only when the weapon group, option 0 and object i are all
                // focused, and at 191 otherwise.
                selected = 0;
                for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
                {
                    if (selectedGroup == 1 && selectedOption == 0 && selectedObject == i) selected = 255;
                    else selected = 191;
                    globals.ForegroundBatch.Draw(
                        globals.textures["Config"],
                        optionPosWeapons[i, 0],
                        null, new Color(selected, selected, selected, 255));
                    // A name turns gold whenever its row is the focused object in the weapon
                    // group, whichever option is focused.
                    globals.ForegroundBatch.DrawString(
                        globals.Titillium22,
                        globals.players[0].ship.weapons[i].weapon.name,
                        new Vector2(posFiregroups.Left + 10, posFiregroups.Top + (int)Math.Round(60 * globals.resizeFactor) + i * 25),
                        (selectedGroup == 1 && selectedObject == i) ? Color.Gold : Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                }
                #endregion
            }

            #region popups
            // Drawn in every screen state and after all panels, so the popup sits above everything
            // else.
            if (showPopup > -1)
            {
                // The shade covers the area from the origin to TitleSafe.Right and Bottom at alpha
                // 128, about half opacity, dimming the panels behind the window.
                globals.ForegroundBatch.Draw(
                    globals.textures["PureBlack"],
                    new Rectangle(0, 0, globals.TitleSafe.Right, globals.TitleSafe.Bottom),
                    null, new Color(255, 255, 255, 128), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                // Cases 0, 1 and 2 follow the weapon type stored by doClick; only the laser window
                // gets labels and scales.
                switch (showPopup)
                {
                    case 0: // Laser
                        // draw laser cfg window
                        globals.ForegroundBatch.Draw(
                            globals.textures["Box1_H"],
                            posLaserConfig,
                            null, new Color(255, 255, 255));

                        // Labels turn gold when their row is the focused popup entry: range is
                        // entry 1, damage 2 and fire rate 3, matching the Left/Right handling in
                        // UpdateInput.
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_laserconfig"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 10),
                            new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_range"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 40),
                            (selPopupObject==1)?Color.Gold:Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_damage"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 70),
                            (selPopupObject == 2) ? Color.Gold : Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_firerate"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 100),
                            (selPopupObject == 3) ? Color.Gold : Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                        // The points and energy rows are plain text and cannot be focused.
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_pointsleft"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 140),
                            new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            Functions.getString("shipconfig_energyconsumption"),
                            new Vector2(posLaserConfig.Left + 10, posLaserConfig.Top + 170),
                            new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                        // Each scale shows its stat as stat * 20 source pixels of the Scale
                        // texture, drawn at resizeFactor scale. Range 5 gives a 100-pixel source
                        // strip, 50 screen pixels at resizeFactor 0.5, and the maximum of 10 gives
                        // 200.
                        if (selPopupObject == 1) selected = 255;
                        else selected = 191;
                        // Casting to Laser relies on this popup being opened only for weapons
                        // whose type is 0.
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 42),
                            new Rectangle(0, 0, (int)Math.Round(((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range * 20), globals.textures["Scale"].Height), new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);
                        // Scale_Bg is drawn after the strip, so in immediate mode it lies on top
                        // of it at the same position and tint.
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale_Bg"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 42),
                            null, new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);

                        if (selPopupObject == 2) selected = 255;
                        else selected = 191;
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 72),
                            new Rectangle(0, 0, (int)Math.Round(((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght * 20), globals.textures["Scale"].Height), new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale_Bg"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 72),
                            null, new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);

                        if (selPopupObject == 3) selected = 255;
                        else selected = 191;
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 102),
                            new Rectangle(0, 0, (int)Math.Round(((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate * 20), globals.textures["Scale"].Height), new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);
                        globals.ForegroundBatch.Draw(
                            globals.textures["Scale_Bg"],
                            new Vector2(posLaserConfig.Left + 150, posLaserConfig.Top + 102),
                            null, new Color(selected, selected, selected, 255), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);

                        // Shows the free points from getFreeLaserPoints next to a pool of size * 3
                        // points; a size 2 laser has a pool of 6.
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).getFreeLaserPoints() + " von " + (globals.players[0].ship.weapons[selectedObject].weapon.size*3),
                            new Vector2(posLaserConfig.Left + 250, posLaserConfig.Top + 140),
                            new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

                        // Energy is twice the sum of the three stats: range 3, damage 4 and fire
                        // rate 2 give (3 + 4 + 2) * 2 = 18.
                        globals.ForegroundBatch.DrawString(
                            globals.Titillium22,
                            "" + ((((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range + ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght + ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate) * 2),
                            new Vector2(posLaserConfig.Left + 250, posLaserConfig.Top + 170),
                            new Color(204, 204, 204), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                        break;
                    // The cannon and missile launcher windows draw only their box.
                    case 1: // Cannon
                        // draw cannon cfg window
                        globals.ForegroundBatch.Draw(
                            globals.textures["Box1_H"],
                            posCannonConfig,
                            null, new Color(255, 255, 255));
                        break;
                    case 2: // Missile Launcher
                        // draw missile launcher cfg window
                        globals.ForegroundBatch.Draw(
                            globals.textures["Box1_H"],
                            posMissileLauncherConfig,
                            null, new Color(255, 255, 255));
                        break;
                }
            }
            #endregion
            // Ends the single batch begun above; every interface draw in between goes through it.
            globals.ForegroundBatch.End();
        }

        /// <summary>
        /// Handles input only in the Shown state and returns the focused group whether or not
        /// anything was handled. Each key check is edge-triggered, comparing the previous and
        /// current keyboard or gamepad state, so holding a key acts once.
        /// </summary>
        public override int UpdateInput()
        {
            if (state == GameScreenState.Shown)
            {
                // The switch has only a default label, so every showPopup value takes this branch.
                // The if below separates normal navigation from popup handling.
                switch (showPopup)
                {
                    default: // navigation
                        // The buttons are polled even while a popup is open.
                        btnNextScreen.UpdateInput();
                        btnBackScreen.UpdateInput();
                        btnNextWeapon.UpdateInput();
                        btnPrevWeapon.UpdateInput();

                        #region navigation ingame
                        // Main navigation: Left/Right change the option, Up/Down change the object
                        // and group, Enter or gamepad A activates, and Escape or B returns to
                        // group 0.
                        if (showPopup == -1)
                        {
                            if (globals.oldKeyState.IsKeyUp(Keys.Left) && globals.curKeyState.IsKeyDown(Keys.Left))
                            {
                                selectedOption--;
                                // Wraps to the group's last option. In group 0, Left from 0 lands
                                // on 3; in group 2, whose maximum is 0, the option stays 0.
                                if (selectedOption < 0) selectedOption = maxOptions[selectedGroup];
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Right) && globals.curKeyState.IsKeyDown(Keys.Right)))
                            {
                                selectedOption++;
                                if (selectedOption > maxOptions[selectedGroup]) selectedOption = 0;
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Down) && globals.curKeyState.IsKeyDown(Keys.Down)))
                            {
                                // Example with three weapons (maxObjects[1] = 2): in group 1 at
                                // object 2, Down gives 3 > 2, so focus moves to group 2, object 0,
                                // option 0. Another Down gives 1 > 0, and focus wraps to group 0
                                // with option 3.
                                selectedObject++;
                                if (selectedObject > maxObjects[selectedGroup])
                                {
                                    // The loop advances the group at least once and keeps going
                                    // past groups whose maximum is negative. It ends because
                                    // groups 0 and 2 are never negative.
                                    do
                                    {
                                        selectedGroup++;
                                        if (selectedGroup > 2) selectedGroup = 0;
                                    }
                                    while (maxObjects[selectedGroup] < 0);
                                    selectedObject = 0;
                                    // Group 0 is entered on its last option 3, and the other
                                    // groups on option 0.
                                    if (selectedGroup == 0) selectedOption = 3;
                                    else selectedOption = 0;
                                }
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Up) && globals.curKeyState.IsKeyDown(Keys.Up)))
                            {
                                // Mirror of Down: leaving the top of a group moves to the previous
                                // group, wrapping 0 to 2, and lands on that group's last object.
                                // From group 0 object 0, Up goes to group 2 object 0, then to
                                // group 1 object maxObjects[1].
                                selectedObject--;
                                if (selectedObject < 0)
                                {
                                    do
                                    {
                                        selectedGroup--;
                                        if (selectedGroup < 0) selectedGroup = 2;
                                    }
                                    while (maxObjects[selectedGroup] < 0);
                                    selectedObject = maxObjects[selectedGroup];
                                    if (selectedGroup == 0) selectedOption = 3;
                                    else selectedOption = 0;
                                }
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Enter) && globals.curKeyState.IsKeyDown(Keys.Enter))
                                || (globals.oldGamePadState.IsButtonUp(Buttons.A) && globals.curGamePadState.IsButtonDown(Buttons.A)))
                            {
                                // doClick acts on the current focus and may start hiding the
                                // screen or open a popup for the selected weapon.
                                doClick();
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Escape) && globals.curKeyState.IsKeyDown(Keys.Escape))
                                || (globals.oldGamePadState.IsButtonUp(Buttons.B) && globals.curGamePadState.IsButtonDown(Buttons.B)))
                            {
                                // Only the group changes, so the value this method returns becomes
                                // 0 on this frame.
                                selectedGroup = 0;
                            }
                        }
                        #endregion
                        #region navigation popup
                        else
                        {
                            // Left/Right act only on stat rows, never on entry 0. While the popup
                            // is open, Up/Down move selPopupObject, so selectedObject still names
                            // the weapon the popup was opened for.
                            if ((globals.oldKeyState.IsKeyUp(Keys.Left) && globals.curKeyState.IsKeyDown(Keys.Left))
                                && selPopupObject > 0)
                            {
                                // The type switched on here is the same value doClick stored in
                                // showPopup; the cannon and missile launcher types have no
                                // adjustments.
                                switch (globals.players[0].ship.weapons[selectedObject].weapon.type)
                                {
                                    // laser
                                    case 0:
                                        // Decreases stop at 1, so each laser stat stays at least
                                        // 1. reconfig is called on the same laser after every
                                        // change and not when nothing changed.
                                        if (selPopupObject == 1 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range > 1)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range--;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        else if (selPopupObject == 2 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght > 1)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght--;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        else if (selPopupObject == 3 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate > 1)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate--;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        break;
                                    // cannon
                                    case 1:
                                        break;
                                    // missile launcher
                                    case 2:
                                        break;
                                }
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Right) && globals.curKeyState.IsKeyDown(Keys.Right))
                                && selPopupObject > 0)
                            {
                                switch (globals.players[0].ship.weapons[selectedObject].weapon.type)
                                {
                                    // laser
                                    case 0:
                                        // Increases need at least one free point and stop at 10.
                                        // Together with the lower bound, each stat stays in 1..10,
                                        // so the strip drawn in Draw never exceeds 200 source
                                        // pixels.
                                        if (selPopupObject == 1 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).getFreeLaserPoints() > 0
                                            && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range < 10)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).range++;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        else if (selPopupObject == 2 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).getFreeLaserPoints() > 0
                                            && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght < 10)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).strenght++;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        else if (selPopupObject == 3 && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).getFreeLaserPoints() > 0
                                            && ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate < 10)
                                        {
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).fireRate++;
                                            ((Laser)globals.players[0].ship.weapons[selectedObject].weapon).reconfig();
                                        }
                                        break;
                                    // cannon
                                    case 1:
                                        break;
                                    // missile launcher
                                    case 2:
                                        break;
                                }
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Down) && globals.curKeyState.IsKeyDown(Keys.Down)))
                            {
                                // Wraps within 0..maxPopupObjects[showPopup]. For the laser window
                                // that is 0..3, so Down on fire rate returns to the close entry 0.
                                selPopupObject++;
                                if (selPopupObject > maxPopupObjects[showPopup])
                                    selPopupObject = 0;
                            }
                            if ((globals.oldKeyState.IsKeyUp(Keys.Up) && globals.curKeyState.IsKeyDown(Keys.Up)))
                            {
                                selPopupObject--;
                                if (selPopupObject < 0)
                                    selPopupObject = maxPopupObjects[showPopup];
                            }
                            // Enter closes the popup only from entry 0; the gamepad A button is
                            // not checked here.
                            if ((globals.oldKeyState.IsKeyUp(Keys.Enter) && globals.curKeyState.IsKeyDown(Keys.Enter)) && selPopupObject == 0)
                            {
                                // close popup
                                showPopup = -1;
                            }
                            // Escape closes from any entry. selPopupObject keeps its value, so the
                            // popup reopens on the same entry.
                            if ((globals.oldKeyState.IsKeyUp(Keys.Escape) && globals.curKeyState.IsKeyDown(Keys.Escape)))
                            {
                                showPopup = -1;
                            }
                        }
                        #endregion
                        break;
                }
            }
            // The caller receives the focused group after this frame's input.
            return selectedGroup;
        }

        /// <summary>
        /// Performs the action for the current focus: group 0 starts the hide transition, group 1
        /// with option 0 opens the popup for the selected weapon's type, and other combinations do
        /// nothing.
        /// </summary>
        public void doClick()
        {
            switch (selectedGroup)
            {
                case 0: // suit
                    // Switching to Hiding makes Update run curTransitionTime back toward 0.
                    // UpdateInput also stops handling keys, because the state is no longer Shown.
                    state = GameScreenState.Hiding;
                    break;
                case 1: // weapons
                    if (selectedOption == 0) // special menu
                    {
                        // The weapon type doubles as the popup index, so type 0 opens the laser
                        // window. It also picks the entry of maxPopupObjects used in popup
                        // navigation.
                        showPopup = globals.players[0].ship.weapons[selectedObject].weapon.type;
                    }
                    break;
                case 2: // turrets
                    break;
            }
        }
    }
}
