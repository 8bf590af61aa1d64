/*
 * Runs the pre-mission loadout screen, where each of up to eight mounts on the first player's ship
 * gets a weapon or a system. Show resets the screen to the weapon group and places the camera.
 * Update eases the camera toward one pose per group and counts down the arrow-flash timers. Draw
 * renders the 3D scene, then the slot row and the panel for the selected mount, while UpdateInput
 * and the button handlers move the selection and mount the chosen item at once. Any change of
 * mount or group rebuilds the candidate list, which depends on the selected mission and is
 * re-matched to the mount's current item, before selectedItem is stepped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    /// <summary>
    /// Works as one GameScreen: it sets the inherited state and targetScreen to start transitions,
    /// resets curTransitionTime, and fades its sprites with the inherited alpha.
    /// </summary>
    public class TraderScreen : GameScreen
    {
        /// <summary>
        /// Panel for the selected item's name, its wrapped description and, for weapons, its star
        /// ratings. Show builds it with the same left edge and width as the constructor's info box,
        /// but it ends 320 scaled pixels above the safe area's bottom instead of 70.
        /// </summary>
        Rectangle posDesc = Rectangle.Empty; //Description

        /// <summary>
        /// Screen rectangles of the eight slots, filled in Show. Both groups and the mouse hit
        /// tests use the same rectangles, so a mount index is also a slot index.
        /// </summary>
        Rectangle[] mountPos = new Rectangle[8];
        Rectangle[] innerMountPos = new Rectangle[8];
        /// <summary>
        /// Index into availableWeapons or availableSystems, whichever list the current group uses.
        /// Each list builder points it at the entry whose name matches the mount's current item,
        /// and stepping it wraps at both ends.
        /// </summary>
        int selectedItem;
        /// <summary>
        /// Index of the selected mount in the ship's weapons or systems list. A group switch resets
        /// it to 0 when it lies past the end of the new group's list.
        /// </summary>
        int selectedMount;
        /// <summary>
        /// 0 while choosing weapons and 1 while choosing systems; Draw, UpdateInput and every
        /// handler branch on it.
        /// </summary>
        int selectedGroup;
        /// <summary>
        /// Count of the list that createWeaponList or createSystemList built last.
        /// </summary>
        int equipmentListSize;

        /// <summary>
        /// Large side arrow buttons, laid out again each time Show runs.
        /// </summary>
        Button prevScreen;
        Button nextScreen;
        /// <summary>
        /// Seconds left to show the up or down arrow over the selected slot. UpdateInput sets them
        /// to 0.1 on a step and Update counts them down to 0.
        /// </summary>
        float selectionUp_Cooldown;
        float selectionDown_Cooldown;

        /// <summary>
        /// The back and next buttons sit under the info box. The two arrow buttons at the bottom
        /// left step through the mounts of whichever group is active.
        /// </summary>
        Button btnNextScreen;
        Button btnBackScreen;
        Button btnNextWeapon;
        Button btnPrevWeapon;

        /// <summary>
        /// Left-button state from the previous UpdateInput call, used so a click acts only when the
        /// button goes from pressed to released. It is seeded from the mouse state when the screen
        /// is constructed.
        /// </summary>
        ButtonState oldMouseLeft = globals.curMouseState.LeftButton;

        /// <summary>
        /// Candidate items for the selected mount, rebuilt with new instances on every mount or
        /// group change. Stepping selectedItem mounts the entry at that index straight away.
        /// </summary>
        List<Weapon> availableWeapons = new List<Weapon>();
        List<ShipSystem> availableSystems = new List<ShipSystem>();

        Rectangle[] equipmentButtons = new Rectangle[10];

        /// <summary>
        /// Builds the four buttons that don't depend on Show and wires each Click to its handler.
        /// Their positions use TitleSafe4_3 and resizeFactor as they stand at construction time.
        /// </summary>
        public TraderScreen()
        {
            // Right-aligned box 600 scaled pixels wide, from the safe area's top to 70 scaled
            // pixels above its bottom; only the buttons below it use it.
            Rectangle infoBoxPos= new Rectangle
                (
                    globals.TitleSafe4_3.Right - (int)Math.Round(600f * globals.resizeFactor),
                    globals.TitleSafe4_3.Top,
                    (int)Math.Round(600f * globals.resizeFactor),
                    globals.TitleSafe4_3.Height - (int)Math.Round(70f * globals.resizeFactor)
                );

            // The 145 by 40 size is multiplied by 1, so resizeFactor doesn't scale it. The button
            // starts 1 px inside the box's left edge and 5 px below the box.
            btnBackScreen = new Button(new Rectangle(infoBoxPos.X + 1, infoBoxPos.Y + infoBoxPos.Height + 5, (int)Math.Round(145f * 1f), (int)Math.Round(40f * 1f)),
                Functions.getString("common_back"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);
            btnBackScreen.Click += new Button.ButtonClickedListener(ClickPrevScreen);

            // 147 is the 145 px button width plus 2, so the next button's right edge sits 2 px
            // inside the box's right edge.
            btnNextScreen = new Button(new Rectangle(infoBoxPos.X + infoBoxPos.Width - 147, infoBoxPos.Y + infoBoxPos.Height + 5, (int)Math.Round(145f * 1f), (int)Math.Round(40f * 1f)),
                Functions.getString("common_next"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0.0f);
            btnNextScreen.Click += new Button.ButtonClickedListener(ClickNextScreen);


            // The Y offset is scaled by resizeFactor but the size is not, so only at resizeFactor
            // 1 does the arrow's bottom meet the safe area's bottom exactly.
            btnPrevWeapon = new Button(new Rectangle(
                    globals.TitleSafe4_3.Left,
                    globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Left_w"].Height * globals.resizeFactor),
                    (int)Math.Round(globals.textures["Arrow_Left_w"].Width * 1f),
                    (int)Math.Round(globals.textures["Arrow_Left_w"].Height * 1f)),
                    "", globals.textures["Arrow_Left_w"], globals.textures["Arrow_Left_c"], null, SpriteEffects.None, 0.0f);
            btnPrevWeapon.Click += new Button.ButtonClickedListener(ClickPrevWeapon);

            // Placed one unscaled texture width plus 1 px to the right of the left arrow, so the
            // two arrows sit side by side.
            btnNextWeapon = new Button(new Rectangle(
                    globals.TitleSafe4_3.Left + globals.textures["Arrow_Right_w"].Width + 1,
                    globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Right_w"].Height * globals.resizeFactor),
                    (int)Math.Round(globals.textures["Arrow_Right_w"].Width * 1f),
                    (int)Math.Round(globals.textures["Arrow_Right_w"].Height * 1f)),
                    "", globals.textures["Arrow_Right_w"], globals.textures["Arrow_Right_c"], null, SpriteEffects.None, 0.0f);
            btnNextWeapon.Click += new Button.ButtonClickedListener(ClickNextWeapon);
        }

        /// <summary>
        /// Moves to the previous mount of the active group, wrapping from the first mount to the
        /// last; with four weapon mounts, mount 0 goes to 3. Nothing is mounted here; the selection
        /// only moves.
        /// </summary>
        public void ClickPrevWeapon(object sender, EventArgs args)
        {
            if (selectedGroup == 0)
            {
                if (selectedMount > 0)
                    selectedMount--;
                else
                    selectedMount = globals.players[0].ship.weapons.Count - 1;

                // The rebuild creates candidates for the new mount and points selectedItem at the
                // weapon it already holds, so a later up or down step starts from there.
                createWeaponList(globals.players[0].ship.weapons[selectedMount]);
            }
            else
            {
                if (selectedMount > 0)
                    selectedMount--;
                else
                    selectedMount = globals.players[0].ship.systems.Count - 1;

                createSystemList(globals.players[0].ship.systems[selectedMount]);
            }
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Mirror of ClickPrevWeapon that moves forward and wraps from the last mount to 0; with
        /// four mounts, mount 3 goes to 0.
        /// </summary>
        public void ClickNextWeapon(object sender, EventArgs args)
        {
            if (selectedGroup == 0)
            {
                if (selectedMount < globals.players[0].ship.weapons.Count - 1)
                    selectedMount++;
                else
                    selectedMount = 0;

                createWeaponList(globals.players[0].ship.weapons[selectedMount]);
            }
            else
            {
                if (selectedMount < globals.players[0].ship.systems.Count - 1)
                    selectedMount++;
                else
                    selectedMount = 0;

                createSystemList(globals.players[0].ship.systems[selectedMount]);
            }
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Back action. From the system group it returns to the weapon group; from the weapon group
        /// it starts the transition out to the ship yard. Escape or pad B in UpdateInput runs the
        /// same logic.
        /// </summary>
        public void ClickPrevScreen(object sender, EventArgs args)
        {
            if (selectedGroup == 1)
            {
                selectedGroup = 0;

                // The ship can have fewer weapon mounts than system mounts, so an index that was
                // valid for systems may lie past the end of weapons. With 6 systems and 4 weapons,
                // mount 5 resets to 0.
                if (selectedMount >= globals.players[0].ship.weapons.Count)
                    selectedMount = 0;
                // Rebuilding for weapons makes selectedItem index availableWeapons again instead
                // of keeping a stale system index.
                createWeaponList(globals.players[0].ship.weapons[selectedMount]);
            }
            else
            {
                // TRANSITOUT together with targetScreen starts the fade out; Update also reads
                // targetScreen while hiding to choose the camera.
                state = (int)GameScreen.State.TRANSITOUT;
                targetScreen = GameStates._ShipYardScreen;
            }
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Forward action. From weapons it moves to systems, and from systems it starts the
        /// transition into the battle screen. Enter or pad A in UpdateInput does the same.
        /// </summary>
        public void ClickNextScreen(object sender, EventArgs args)
        {
            if (selectedGroup == 0)
            {

                // DrawWeaponMount sets the highlight every frame, but it stops running once the
                // system group is shown. Clearing the highlight here keeps the last selected
                // weapon from glowing on.
                for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
                {
                    if (globals.players[0].ship.weapons[i].weapon != null)
                        globals.players[0].ship.weapons[i].weapon.curHighlightPower = 0.0f;
                }

                selectedGroup = 1;
                if (selectedMount >= globals.players[0].ship.systems.Count)
                    selectedMount = 0;

                // The rebuild makes selectedItem point into availableSystems at the mount's
                // current system.
                createSystemList(globals.players[0].ship.systems[selectedMount]);

            }
            else
            {
                state = (int)GameScreen.State.TRANSITOUT;
                targetScreen = GameStates._BattleScreen;
            }
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Resets the screen each time it appears. It starts the fade-in, lays out the panel and
        /// slot row for the current resolution, places the camera near the ship and selects the
        /// first weapon mount.
        /// </summary>
        public override void Show(GameStates pGameState)
        {
            loadData();

            // A zero vector in the scenario means no override, so the global light keeps its
            // previous direction.
            if (globals.scenario.lightDirection != Vector3.Zero)
                globals.lightDirection = globals.scenario.lightDirection;
            globals.curMusic.SetVariable("Mood", 0f);
            // Restarting the transition clock at 0 makes every Show fade in from the beginning.
            state = (int)GameScreen.State.TRANSITIN;
            curTransitionTime = 0.0f;

            posDesc = new Rectangle(
                globals.TitleSafe4_3.Right - (int)Math.Round(600f * globals.resizeFactor),
                globals.TitleSafe4_3.Top,
                (int)Math.Round(600f * globals.resizeFactor),
                globals.TitleSafe4_3.Height - (int)Math.Round(320f * globals.resizeFactor)
                );

            // Gap between slot left edges: one slot width plus an even share of the spare width
            // over seven gaps, less 1.5 scaled pixels. With safe width 1200, slot width 120 and
            // resizeFactor 1, (1200 - 960) / 7 = 34.29 and the offset is 152.79, so slot 7 starts
            // at 1069.5 and ends 10.5 px short of the right edge.
            float buttonOffset = globals.textures["EquipmentSlot_BG"].Width * globals.resizeFactor + (globals.TitleSafe4_3.Width - (globals.textures["EquipmentSlot_BG"].Width * globals.resizeFactor) * 8f) / 7f - 1.5f * globals.resizeFactor;


            for (int i = 0; i < 8; i++)
            {
                // Slot bottoms sit (Button_A height + 20) scaled pixels above the safe area's
                // bottom, with every slot on the same row.
                mountPos[i] = new Rectangle((int)Math.Round((double)globals.TitleSafe4_3.Left + (double)buttonOffset * i),
                    globals.TitleSafe4_3.Bottom - (int)Math.Round((globals.textures["Button_A"].Height + 20 + globals.textures["EquipmentSlot_BG"].Height) * globals.resizeFactor),
                    (int)Math.Round(globals.textures["EquipmentSlot_BG"].Width * globals.resizeFactor),
                    (int)Math.Round(globals.textures["EquipmentSlot_BG"].Height * globals.resizeFactor));
            }

            // Y subtracts half the unscaled texture height from mid-screen while width and height
            // are scaled, so the button is exactly centred only at resizeFactor 1.
            prevScreen = new Button(new Rectangle(
                    globals.TitleSafe.Left,
                    globals.resY / 2 - globals.textures["BigArrowButton_Silver"].Height / 2,
                    (int)Math.Round(globals.textures["BigArrowButton_Silver"].Width * globals.resizeFactor),
                    (int)Math.Round(globals.textures["BigArrowButton_Silver"].Height * globals.resizeFactor)), "",
                    globals.textures["BigArrowButton_Silver"],
                    globals.textures["BigArrowButton_Silver_Selected"],
                    globals.textures["BigArrowButton_Silver_Pressed"],
                    SpriteEffects.None, 0.0f);
            // Right-aligned counterpart of prevScreen, flipped horizontally to point the other
            // way.
            nextScreen = new Button(new Rectangle(
                    globals.TitleSafe.Right - (int)Math.Round(globals.textures["BigArrowButton_Silver"].Width * globals.resizeFactor),
                    globals.resY / 2 - globals.textures["BigArrowButton_Silver"].Height / 2,
                    (int)Math.Round(globals.textures["BigArrowButton_Silver"].Width * globals.resizeFactor),
                    (int)Math.Round(globals.textures["BigArrowButton_Silver"].Height * globals.resizeFactor)), "",
                    globals.textures["BigArrowButton_Silver"], globals.textures["BigArrowButton_Silver_Selected"], globals.textures["BigArrowButton_Silver_Pressed"], SpriteEffects.FlipHorizontally, 0.0f);
            #region moving the camera


            // This is the same pose Update eases toward in the weapon group. Setting it directly
            // means the screen opens without a camera sweep.
            globals.camera.position = globals.players[0].ship.Position + new Vector3(10, 40, -110);
            globals.camera.cameraTarget = globals.players[0].ship.Position + new Vector3(-30, -20, 0);
            // Update switches this to RotatingThirdPerson once the screen is hiding on its way to
            // battle.
            globals.camera.switchCamera(CameraType.TrackTargetFromFixedLocation);
            #endregion

            // The screen always reopens on weapon mount 0. selectedItem is reset after the list
            // rebuild, so it ends at 0 rather than at the index matched to the mounted weapon.
            selectedGroup = 0;
            selectedMount = 0;
            createWeaponList(globals.players[0].ship.weapons[selectedMount]);
            selectedItem = 0;
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Does nothing here; Show calls it before any layout.
        /// </summary>
        public override void loadData()
        {
        }

        /// <summary>
        /// Per-frame logic. It keeps the lens flare's light relative to the ship, drives the
        /// camera, updates mounted weapons and the skybox, and counts down the arrow timers before
        /// the base update runs.
        /// </summary>
        public override void Update()
        {
            if (state == _Hidden)
            {
                base.Update();
                return;
            }
            // The light point is offset from the ship rather than fixed, so it keeps the same
            // bearing from the ship as the ship moves.
            globals.lensFlare.LightDirection = globals.players[0].ship.Position + new Vector3(1000000, 150000, -100000);
            // While fading out toward the battle screen, the camera switches to the rotating
            // third-person view aimed at the ship and is updated on every frame of the fade.
            if (state == _isHiding && targetScreen == GameStates._BattleScreen)
            {
                globals.camera.switchCamera(CameraType.RotatingThirdPerson);
                globals.camera.cameraTarget = globals.players[0].ship.Position;
                globals.camera.update();
            }
            else
            {
                if (selectedGroup == 0)
                {
                    // SmoothStep eases by a fraction of the remaining distance each frame. At 60
                    // fps the amount is 6 × 0.0167 = 0.1, which SmoothStep's cubic turns into
                    // 0.028, so the camera closes about 2.8% of the gap per frame.
                    globals.camera.position = Vector3.SmoothStep(globals.camera.position, globals.players[0].ship.Position + new Vector3(10, 40, -110), 6 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                    globals.camera.cameraTarget = Vector3.SmoothStep(globals.camera.cameraTarget, globals.players[0].ship.Position + new Vector3(-30, -20, 0), 6 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                }
                else
                {
                    // System group pose, eased the same way, so switching groups glides the camera
                    // between the two views.
                    globals.camera.position = Vector3.SmoothStep(globals.camera.position, globals.players[0].ship.Position + new Vector3(130, 80, -40), 6 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                    globals.camera.cameraTarget = Vector3.SmoothStep(globals.camera.cameraTarget, globals.players[0].ship.Position + new Vector3(0, -20, -40), 6 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                }
            }

            // Only mounts that hold a weapon are updated; empty mounts are skipped.
            foreach (WeaponMount wm in globals.players[0].ship.weapons)
            {
                if (wm.weapon != null)
                    wm.update(globals.gameTime);
            }
            globals.skyBox.UpdateObject(globals.gameTime);


            // Both timers stop at 0, so Draw's > 0 test ends each arrow overlay about 0.1 s after
            // a step.
            selectionUp_Cooldown -= (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
            if (selectionUp_Cooldown < 0)
                selectionUp_Cooldown = 0;
            selectionDown_Cooldown -= (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
            if (selectionDown_Cooldown < 0)
                selectionDown_Cooldown = 0;

            base.Update();
        }

        /// <summary>
        /// Draws slot pID for the weapon group and, when it is the selected mount, fills the
        /// description panel; slots past the ship's weapon count are drawn locked. Each call first
        /// clears the weapon's highlight and only the selected mount gets 0.4 back, so only the
        /// selected weapon stays lit from frame to frame.
        /// </summary>
        public void DrawWeaponMount(int pID)
        {
            if (globals.players[0].ship.weapons.Count > pID)
            {
                if (globals.players[0].ship.weapons[pID].weapon!=null)
                    globals.players[0].ship.weapons[pID].weapon.curHighlightPower = 0.0f;
                // Equal min and max angles mean the mount can't swivel, shown with the
                // fixed-weapon frame; any angle range shows the turret frame.
                if (globals.players[0].ship.weapons[pID].maxAngle == globals.players[0].ship.weapons[pID].minAngle)
                    globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Weapon"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                else
                    globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Turret"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);

                if (selectedMount == pID)
                {
                    globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Selected"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                    // Weapons other than _None and _MissileLauncher are shown by highlighting
                    // their model. For those two types, a marker is drawn at the mount's projected
                    // screen position instead.
                    if (globals.players[0].ship.weapons[pID].weapon.type != Weapon._None && globals.players[0].ship.weapons[pID].weapon.type != Weapon._MissileLauncher)
                    {
                        globals.players[0].ship.weapons[pID].weapon.curHighlightPower = 0.4f;
                    }
                    else
                    {

                        // Projects the position returned by getDisplacedPosition through the
                        // current view and projection with an identity world matrix, giving screen
                        // X and Y; the marker is centred on that point.
                        Vector3 project = globals.graphics.GraphicsDevice.Viewport.Project(globals.players[0].ship.getDisplacedPosition(globals.players[0].ship.weapons[pID].position), globals.proj, globals.view, Matrix.Identity);
                        globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_PosMarker"], new Rectangle((int)Math.Round((double)project.X - globals.textures["EquipmentSlot_PosMarker"].Width * globals.resizeFactor * 0.5f),
                            (int)Math.Round((double)project.Y - globals.textures["EquipmentSlot_PosMarker"].Height * globals.resizeFactor * 0.5f),
                            (int)Math.Round((double)globals.textures["EquipmentSlot_PosMarker"].Width * globals.resizeFactor),
                            (int)Math.Round((double)globals.textures["EquipmentSlot_PosMarker"].Height * globals.resizeFactor)),
                            null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                    }
                    globals.ForegroundBatch.DrawString(globals.Titillium40, globals.players[0].ship.weapons[pID].weapon.name,
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + 13), new Color(Color.Gold, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                    // The name goes at Top + 13 and the description wraps at 540 scaled pixels.
                    // Description lines start at Top + 53 and are 25 px apart unscaled, so the
                    // third line lands at Top + 103.
                    List<string> strings = Functions.formatString(globals.Titillium34, globals.players[0].ship.weapons[pID].weapon.description, (int)Math.Round(540f * globals.resizeFactor));
                    for (int i = 0; i < strings.Count; i++)
                    {
                        globals.ForegroundBatch.DrawString(globals.Titillium34, strings[i],
                            new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + 53 + i * 25), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    }

                    // The heading sits at scaled offset 275 and the labels at 325, 380, 435 and
                    // 490. Each bar sits 10 scaled pixels higher, at 315, 370, 425 and 480.
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("weapon_stats"),
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + (int)Math.Round(275f * globals.resizeFactor)), new Color(Color.Gold, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("weapon_velocity"),
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + (int)Math.Round(325f * globals.resizeFactor)), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    //Velocity
                    globals.ForegroundBatch.Draw(globals.textures["Icon_Star_Disabled"], new Rectangle(posDesc.Left + (int)Math.Round(300 * globals.resizeFactor),
                        posDesc.Top + (int)Math.Round(315f * globals.resizeFactor), (int)Math.Round(globals.textures["Icon_Star"].Width * globals.resizeFactor),
                        (int)Math.Round(globals.textures["Icon_Star"].Height * globals.resizeFactor)), new Color(Color.White, alpha));
                    // ProgressBar draws over the dimmed Icon_Star_Disabled strip at the same spot,
                    // using the unscaled Icon_Star size, the constant 5f and the weapon's star
                    // value.
                    ProgressBar.Draw(posDesc.Left + (int)Math.Round(300f * globals.resizeFactor), posDesc.Top + (int)Math.Round(315f * globals.resizeFactor), globals.textures["Icon_Star"].Width,
                        globals.textures["Icon_Star"].Height, 5f, globals.players[0].ship.weapons[pID].weapon.StarsVelocity, alpha);

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("weapon_rate_of_fire"),
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + (int)Math.Round(380f * globals.resizeFactor)), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    //fireRate
                    globals.ForegroundBatch.Draw(globals.textures["Icon_Star_Disabled"], new Rectangle(posDesc.Left + (int)Math.Round(300 * globals.resizeFactor),
                        posDesc.Top + (int)Math.Round(370f * globals.resizeFactor), (int)Math.Round(globals.textures["Icon_Star"].Width * globals.resizeFactor),
                        (int)Math.Round(globals.textures["Icon_Star"].Height * globals.resizeFactor)), new Color(Color.White, alpha));
                    ProgressBar.Draw(posDesc.Left + (int)Math.Round(300f * globals.resizeFactor), posDesc.Top + (int)Math.Round(370f * globals.resizeFactor), globals.textures["Icon_Star"].Width,
                        globals.textures["Icon_Star"].Height, 5f, globals.players[0].ship.weapons[pID].weapon.StarsFireRate, alpha);

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("weapon_damage"),
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + (int)Math.Round(435f * globals.resizeFactor)), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    //damage
                    globals.ForegroundBatch.Draw(globals.textures["Icon_Star_Disabled"], new Rectangle(posDesc.Left + (int)Math.Round(300 * globals.resizeFactor),
                        posDesc.Top + (int)Math.Round(425f * globals.resizeFactor), (int)Math.Round(globals.textures["Icon_Star"].Width * globals.resizeFactor),
                        (int)Math.Round(globals.textures["Icon_Star"].Height * globals.resizeFactor)), new Color(Color.White, alpha));
                    ProgressBar.Draw(posDesc.Left + (int)Math.Round(300f * globals.resizeFactor), posDesc.Top + (int)Math.Round(425f * globals.resizeFactor), globals.textures["Icon_Star"].Width,
                        globals.textures["Icon_Star"].Height, 5f, globals.players[0].ship.weapons[pID].weapon.StarsDamage, alpha);

                    globals.ForegroundBatch.DrawString(globals.Titillium34, Functions.getString("weapon_energy"),
                        new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + (int)Math.Round(490f * globals.resizeFactor)), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    //energyneed
                    globals.ForegroundBatch.Draw(globals.textures["Icon_Star_Disabled"], new Rectangle(posDesc.Left + (int)Math.Round(300 * globals.resizeFactor),
                        posDesc.Top + (int)Math.Round(480f * globals.resizeFactor), (int)Math.Round(globals.textures["Icon_Star"].Width * globals.resizeFactor),
                        (int)Math.Round(globals.textures["Icon_Star"].Height * globals.resizeFactor)), new Color(Color.White, alpha));
                    ProgressBar.Draw(posDesc.Left + (int)Math.Round(300f * globals.resizeFactor), posDesc.Top + (int)Math.Round(480f * globals.resizeFactor), globals.textures["Icon_Star"].Width,
                        globals.textures["Icon_Star"].Height, 5f, globals.players[0].ship.weapons[pID].weapon.StarsEnergy, alpha);
                }

                // The icon is centred in the slot at 0.65 scale in plain white, so alpha doesn't
                // fade it.
                if (globals.players[0].ship.weapons[pID].weapon.icon != null)
                    globals.ForegroundBatch.Draw(globals.players[0].ship.weapons[pID].weapon.icon, new Vector2(mountPos[pID].Center.X, mountPos[pID].Center.Y),
                        null, Color.White, 0f, new Vector2(globals.players[0].ship.weapons[pID].weapon.icon.Width * 0.5f, globals.players[0].ship.weapons[pID].weapon.icon.Height * 0.5f), 0.65f, SpriteEffects.None, 0f);
            }
            else
            {
                // Mounts the ship lacks show a locked frame; the row always shows all eight slots.
                globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Locked"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
            }
        }


        /// <summary>
        /// System counterpart of DrawWeaponMount, without the highlight, marker or stats. It draws
        /// the slot frame, then for the selected mount the selection frame, name and wrapped
        /// description, and then the icon at 0.6 scale; slots past the ship's system count show
        /// locked.
        /// </summary>
        public void DrawSystemMount(int pID)
        {
            if (globals.players[0].ship.systems.Count > pID)
            {
                globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_System"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);

                if (selectedMount == pID)
                {
                    globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Selected"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                    globals.ForegroundBatch.DrawString(globals.Titillium40, globals.players[0].ship.systems[pID].system.Name, new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + 13), new Color(Color.Gold, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

                    List<string> strings = Functions.formatString(globals.Titillium34, globals.players[0].ship.systems[pID].system.description, (int)Math.Round(540f * globals.resizeFactor));
                    for (int i = 0; i < strings.Count; i++)
                    {
                        globals.ForegroundBatch.DrawString(globals.Titillium34, strings[i], new Vector2((float)posDesc.Left + (int)Math.Round(30f * globals.resizeFactor), (float)posDesc.Top + 53 + i * 25), new Color(Color.Silver, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                    }
                }
                if (globals.players[0].ship.systems[pID].system.icon != null)
                    globals.ForegroundBatch.Draw(globals.players[0].ship.systems[pID].system.icon, new Vector2(mountPos[pID].Center.X, mountPos[pID].Center.Y), null, Color.White, 0f, new Vector2(globals.players[0].ship.systems[pID].system.icon.Width * 0.5f, globals.players[0].ship.systems[pID].system.icon.Height * 0.5f), 0.6f, SpriteEffects.None, 0f);
            }
            else
            {
                globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_Locked"], mountPos[pID], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
            }

        }

        /// <summary>
        /// Draws the 3D scene first: skybox, lens flare, asteroids, objects, the player ship, and
        /// then bloom when present. The 2D overlay follows in one immediate-mode sprite batch.
        /// </summary>
        public override void Draw()
        {
            if (state == _Hidden) return;
            globals.skyBox.draw();
            globals.lensFlare.Draw(globals.gameTime);
            AsteroidsDrawer.Draw();
            globals.objects.Draw();
            globals.players[0].ship.draw();

            if (globals.bloom != null)
                globals.bloom.Draw(globals.gameTime);

            // Immediate mode draws each sprite in call order, so later calls such as the mouse
            // cursor land on top. NonPremultiplied blending lets the alpha in each colour fade the
            // sprites.
            globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            btnNextScreen.Draw();
            btnBackScreen.Draw();
            btnNextWeapon.Draw();
            btnPrevWeapon.Draw();

            if (selectedGroup == 0)
                globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("weapon_selection"), new Vector2((float)globals.TitleSafe4_3.Left, (float)globals.TitleSafe4_3.Top - 24f * globals.resizeFactor), new Color(Color.White, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            else
                globals.ForegroundBatch.DrawString(globals.GothamNights, Functions.getString("system_selection"), new Vector2((float)globals.TitleSafe4_3.Left, (float)globals.TitleSafe4_3.Top - 24f * globals.resizeFactor), new Color(Color.White, alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            // The hint text sits right of the two arrow buttons, two unscaled arrow widths plus 15
            // px from the left edge.
            if (selectedGroup == 0)
                globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("weapon_switch"), new Vector2((float)globals.TitleSafe4_3.Left + globals.textures["Arrow_Left_w"].Width * 2 + 15, (float)globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Left_w"].Height * globals.resizeFactor)), new Color(192, 192, 192, (int)alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            else if (selectedGroup == 1)
                globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("system_switch"), new Vector2((float)globals.TitleSafe4_3.Left + globals.textures["Arrow_Left_w"].Width * 2 + 15, (float)globals.TitleSafe4_3.Bottom - (int)Math.Round(globals.textures["Arrow_Left_w"].Height * globals.resizeFactor)), new Color(192, 192, 192, (int)alpha), 0.0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);


            globals.ForegroundBatch.Draw(globals.textures["Box1"], posDesc, null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
            // Every one of the eight slots draws its background first; the group's draw method
            // then adds a frame, icon and selection, or the locked frame.
            for (int i = 0; i < 8; i++)
            {

                globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_BG"], mountPos[i], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                if (selectedGroup == 0)
                    DrawWeaponMount(i);
                else
                    DrawSystemMount(i);
                // The up or down arrow shows over the selected slot while its timer is positive,
                // which is about 0.1 s after a step.
                if (selectedMount == i)
                {
                    if (selectionUp_Cooldown > 0)
                        globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_ArrowUp"], mountPos[i], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                    if (selectionDown_Cooldown > 0)
                        globals.ForegroundBatch.Draw(globals.textures["EquipmentSlot_ArrowDown"], mountPos[i], null, new Color(255, 255, 255, (int)alpha), 0f, Vector2.Zero, SpriteEffects.None, 0);
                }
            }

            // The next button's caption depends on the group and is set every frame, so it follows
            // group switches without other code.
            if (selectedGroup == 0)
                btnNextScreen.SetText(Functions.getString("system_next"));
            else
                btnNextScreen.SetText(Functions.getString("system_start_mission"));

            globals.mouseCursor.Draw();
            globals.ForegroundBatch.End();
        }

        /// <summary>
        /// Reads mouse, keyboard and gamepad only while the state is RUNNING, so no input acts
        /// during fades. Every step of selectedItem mounts the new item at once, with no separate
        /// confirm. The method always returns -1.
        /// </summary>
        public override int UpdateInput()
        {
            if (state == (int)State.RUNNING)
            {

                btnNextScreen.UpdateInput();
                btnBackScreen.UpdateInput();

                btnNextWeapon.UpdateInput();
                btnPrevWeapon.UpdateInput();

                // Acts on release: the button is released now and was pressed on the previous
                // call.
                if (globals.curMouseState.LeftButton == ButtonState.Released && oldMouseLeft == ButtonState.Pressed)
                {
                    Vector2 cPos = new Vector2(globals.curMouseState.X, globals.curMouseState.Y);
                    // Only mounts the ship has are hit-tested, matching the locked slots that Draw
                    // shows.
                    if (selectedGroup == 0)
                        for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
                        {
                            // The upper band runs from the slot top to 182 scaled pixels above its
                            // bottom, and a hit there steps to the next candidate. The lower band,
                            // from 182 scaled pixels below the top to the bottom, steps back. For
                            // a slot exactly 364 scaled pixels tall the bands meet at its middle,
                            // and all bounds are strict, so a click on an edge misses.
                            if (mountPos[i].X < cPos.X && mountPos[i].X + mountPos[i].Width > cPos.X && mountPos[i].Y < cPos.Y && mountPos[i].Y + mountPos[i].Height - 182f * globals.resizeFactor > cPos.Y)
                            {
                                selectedMount = i;
                                // Rebuilding first puts selectedItem on this mount's current
                                // weapon, so the step is relative to it. With noWeapon, FastGun
                                // and Laser listed and FastGun mounted (index 1), a click mounts
                                // Laser (2); with Laser mounted, it wraps to noWeapon (0).
                                createWeaponList(globals.players[0].ship.weapons[selectedMount]);
                                if (selectedItem < availableWeapons.Count - 1)
                                    selectedItem++;
                                else
                                    selectedItem = 0;

                                globals.players[0].ship.weapons[selectedMount].mountWeapon(availableWeapons[selectedItem]);
                            }
                            if (mountPos[i].X < cPos.X && mountPos[i].X + mountPos[i].Width > cPos.X && mountPos[i].Y + 182f * globals.resizeFactor < cPos.Y && mountPos[i].Y + mountPos[i].Height > cPos.Y)
                            {
                                selectedMount = i;
                                createWeaponList(globals.players[0].ship.weapons[selectedMount]);
                                // Stepping back wraps from 0 to the last entry; in a three-entry
                                // list, noWeapon goes to Laser.
                                if (selectedItem > 0)
                                    selectedItem--;
                                else
                                    selectedItem = availableWeapons.Count - 1;

                                globals.players[0].ship.weapons[selectedMount].mountWeapon(availableWeapons[selectedItem]);
                            }
                        }
                    else
                        for (int i = 0; i < globals.players[0].ship.systems.Count; i++)
                        {
                            if (mountPos[i].X < cPos.X && mountPos[i].X + mountPos[i].Width > cPos.X && mountPos[i].Y < cPos.Y && mountPos[i].Y + mountPos[i].Height - 182f * globals.resizeFactor > cPos.Y)
                            {
                                selectedMount = i;
                                createSystemList(globals.players[0].ship.systems[selectedMount]);
                                if (selectedItem < availableSystems.Count - 1)
                                    selectedItem++;
                                else
                                    selectedItem = 0;

                                globals.players[0].ship.systems[selectedMount].mountSystem(availableSystems[selectedItem]);
                            }
                            if (mountPos[i].X < cPos.X && mountPos[i].X + mountPos[i].Width > cPos.X && mountPos[i].Y + 182f * globals.resizeFactor < cPos.Y && mountPos[i].Y + mountPos[i].Height > cPos.Y)
                            {
                                selectedMount = i;
                                createSystemList(globals.players[0].ship.systems[selectedMount]);
                                if (selectedItem > 0)
                                    selectedItem--;
                                else
                                    selectedItem = availableSystems.Count - 1;

                                globals.players[0].ship.systems[selectedMount].mountSystem(availableSystems[selectedItem]);
                            }
                        }

                    // The click cue plays on every release, whether or not a slot was hit.
                    globals.audioManager.PlayMenuClickCue();
                }
                // Stored after all checks, so the next call compares against this frame.
                oldMouseLeft = globals.curMouseState.LeftButton;
                // Down is a key-press edge, the left stick's Y crossing from above -0.8 to below
                // it, or a d-pad press edge. This check and the next three form one else-if chain,
                // so at most one direction acts per call, in the order down, up, left, right.
                if (globals.oldKeyState.IsKeyUp(Keys.Down) && globals.curKeyState.IsKeyDown(Keys.Down) || (globals.oldGamePadState.ThumbSticks.Left.Y>-0.8f && globals.curGamePadState.ThumbSticks.Left.Y<-0.8f) || globals.oldGamePadState.IsButtonUp(Buttons.DPadDown) && globals.curGamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (selectedGroup == 0)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                        else
                            selectedItem = availableWeapons.Count - 1;

                        globals.players[0].ship.weapons[selectedMount].mountWeapon(availableWeapons[selectedItem]);
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                        else
                            selectedItem = availableSystems.Count - 1;

                        globals.players[0].ship.systems[selectedMount].mountSystem(availableSystems[selectedItem]);
                        globals.audioManager.PlayMenuClickCue();
                    }
                    // Starts the down-arrow overlay for 0.1 s.
                    selectionDown_Cooldown = .1f;
                    // Copying the current pad state into the old one marks this pad input as used.
                    // Any other pad edge in the same call, such as A or B below, then no longer
                    // registers.
                    globals.oldGamePadState = globals.curGamePadState;
                }
                else if (globals.oldKeyState.IsKeyUp(Keys.Up) && globals.curKeyState.IsKeyDown(Keys.Up) || (globals.oldGamePadState.ThumbSticks.Left.Y<0.8f && globals.curGamePadState.ThumbSticks.Left.Y>0.8f) || globals.oldGamePadState.IsButtonUp(Buttons.DPadUp) && globals.curGamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    // Up steps forward through the list and wraps from the last entry to 0,
                    // mirroring down.
                    if (selectedGroup == 0)
                    {
                        if (selectedItem < availableWeapons.Count - 1)
                            selectedItem++;
                        else
                            selectedItem = 0;

                        globals.players[0].ship.weapons[selectedMount].mountWeapon(availableWeapons[selectedItem]);
                        globals.audioManager.PlayMenuClickCue();
                    }
                    else
                    {
                        if (selectedItem < availableSystems.Count - 1)
                            selectedItem++;
                        else
                            selectedItem = 0;

                        globals.players[0].ship.systems[selectedMount].mountSystem(availableSystems[selectedItem]);
                        globals.audioManager.PlayMenuClickCue();
                    }
                    selectionUp_Cooldown = .1f;
                    globals.oldGamePadState = globals.curGamePadState;
                }
                else if (globals.oldKeyState.IsKeyUp(Keys.Left) && globals.curKeyState.IsKeyDown(Keys.Left) || (globals.oldGamePadState.ThumbSticks.Left.X>-0.8f && globals.curGamePadState.ThumbSticks.Left.X<-0.8f) || globals.oldGamePadState.IsButtonUp(Buttons.DPadLeft) && globals.curGamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    // Left and right change the mount, not the item. They wrap through the group's
                    // mounts like ClickPrevWeapon and ClickNextWeapon and rebuild the list, but
                    // mount nothing.
                    if (selectedGroup == 0)
                    {
                        if (selectedMount > 0)
                            selectedMount--;
                        else
                            selectedMount = globals.players[0].ship.weapons.Count - 1;

                        createWeaponList(globals.players[0].ship.weapons[selectedMount]);
                    }
                    else
                    {
                        if (selectedMount > 0)
                            selectedMount--;
                        else
                            selectedMount = globals.players[0].ship.systems.Count - 1;

                        createSystemList(globals.players[0].ship.systems[selectedMount]);
                    }
                    globals.audioManager.PlayMenuClickCue();
                    globals.oldGamePadState = globals.curGamePadState;
                }
                else if (globals.oldKeyState.IsKeyUp(Keys.Right) && globals.curKeyState.IsKeyDown(Keys.Right) || (globals.oldGamePadState.ThumbSticks.Left.X<0.8f && globals.curGamePadState.ThumbSticks.Left.X>0.8f) || globals.oldGamePadState.IsButtonUp(Buttons.DPadRight) && globals.curGamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (selectedGroup == 0)
                    {
                        if (selectedMount < globals.players[0].ship.weapons.Count - 1)
                            selectedMount++;
                        else
                            selectedMount = 0;

                        createWeaponList(globals.players[0].ship.weapons[selectedMount]);
                    }
                    else
                    {
                        if (selectedMount < globals.players[0].ship.systems.Count - 1)
                            selectedMount++;
                        else
                            selectedMount = 0;

                        createSystemList(globals.players[0].ship.systems[selectedMount]);
                    }
                    globals.audioManager.PlayMenuClickCue();
                    globals.oldGamePadState = globals.curGamePadState;
                }

                // Same as ClickNextScreen: weapons go to systems, or systems go on to the battle
                // screen.
                if (globals.oldKeyState.IsKeyUp(Keys.Enter) && globals.curKeyState.IsKeyDown(Keys.Enter) || globals.oldGamePadState.IsButtonUp(Buttons.A) && globals.curGamePadState.IsButtonDown(Buttons.A))
                {
                    if (selectedGroup == 0)
                    {

                        for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
                        {
                            if (globals.players[0].ship.weapons[i].weapon != null)
                                globals.players[0].ship.weapons[i].weapon.curHighlightPower = 0.0f;
                        }

                        selectedGroup = 1;
                        if (selectedMount >= globals.players[0].ship.systems.Count)
                            selectedMount = 0;

                        createSystemList(globals.players[0].ship.systems[selectedMount]);

                    }
                    else
                    {
                        state = (int)GameScreen.State.TRANSITOUT;
                        targetScreen = GameStates._BattleScreen;
                    }
                    globals.audioManager.PlayMenuAcceptCue();
                }

                // Same as ClickPrevScreen: systems go back to weapons, or weapons go back to the
                // ship yard.
                if (globals.oldKeyState.IsKeyUp(Keys.Escape) && globals.curKeyState.IsKeyDown(Keys.Escape) || globals.oldGamePadState.IsButtonUp(Buttons.B) && globals.curGamePadState.IsButtonDown(Buttons.B))
                {
                    if (selectedGroup == 1)
                    {
                        selectedGroup = 0;

                        if (selectedMount >= globals.players[0].ship.weapons.Count)
                            selectedMount = 0;
                        createWeaponList(globals.players[0].ship.weapons[selectedMount]);
                    }
                    else
                    {
                        state = (int)GameScreen.State.TRANSITOUT;
                        targetScreen = GameStates._ShipYardScreen;
                    }
                    globals.audioManager.PlayMenuAcceptCue();
                }

            }
            return -1;
        }

        /// <summary>
        /// Rebuilds availableWeapons for pMount with new instances. noWeapon and FastGun are always
        /// present, and more types are added as selectedMission reaches the thresholds below;
        /// selectedItem is then set from the mount's current weapon name.
        /// </summary>
        private void createWeaponList(WeaponMount pMount)
        {
            availableWeapons.Clear();
            availableWeapons.Add(new noWeapon());
            availableWeapons.Add(new FastGun(pMount, 2, 1, new AP()));

            // The thresholds add up: selectedMission 6 gives five entries (noWeapon, FastGun,
            // Laser, PlasmaGun, MissileLauncher), and 11 or more gives all seven.
            if(globals.game.missionSelectionScreen.selectedMission>=3)
            availableWeapons.Add(new Laser(pMount, 3, 1.0f));
            if (globals.game.missionSelectionScreen.selectedMission >= 5)
                availableWeapons.Add(new PlasmaGun(pMount, 2, 1, new AP()));
            if(globals.game.missionSelectionScreen.selectedMission>=6)
            availableWeapons.Add(new MissileLauncher(pMount, 5, 1.0f));
            if(globals.game.missionSelectionScreen.selectedMission>=8)
            availableWeapons.Add(new MissileLauncherGuided(pMount, 1, 1.0f));
            if(globals.game.missionSelectionScreen.selectedMission>=11)
            availableWeapons.Add(new TorpedoLauncher(pMount, 1, 1.0f));

            equipmentListSize = availableWeapons.Count;

            // Matching is by name, so the mounted instance doesn't have to come from this list. If
            // several entries share a name the last one wins, and with no match selectedItem keeps
            // its previous value.
            foreach (Weapon w in availableWeapons)
            {
                if (w.name.Equals(pMount.weapon.name))
                    selectedItem = availableWeapons.IndexOf(w);
            }

        }

        /// <summary>
        /// Same pattern for systems: noSystem, SupportGenerator and Afterburner are always present.
        /// They are built for the player's ship, and pMount is used only for the name match.
        /// </summary>
        private void createSystemList(SystemMount pMount)
        {
            availableSystems.Clear();
            availableSystems.Add(new noSystem());
            availableSystems.Add(new SupportGenerator(globals.players[0].ship, 1));
            availableSystems.Add(new Afterburner(globals.players[0].ship));

            // selectedMission 4 gives five entries (noSystem, SupportGenerator, Afterburner,
            // ShieldGenerator, ArmorPlates); 7 or more adds MissileBay for six.
            if(globals.game.missionSelectionScreen.selectedMission>=2)
            availableSystems.Add(new ShieldGenerator(globals.players[0].ship, 1));
            if(globals.game.missionSelectionScreen.selectedMission>=4)
            availableSystems.Add(new ArmorPlates(globals.players[0].ship, 1));
            if(globals.game.missionSelectionScreen.selectedMission>=7)
            availableSystems.Add(new MissileBay(globals.players[0].ship, 1));

            equipmentListSize = availableSystems.Count;

            // As for weapons, the last name match sets selectedItem, and no match leaves it
            // unchanged.
            foreach (ShipSystem s in availableSystems)
            {
                if (s.Name.Equals(pMount.system.Name))
                    selectedItem = availableSystems.IndexOf(s);
            }

        }
    }
}
