/*
 * Runs an endless wave-survival mode. load sets up the ship choices, a backdrop and the XP reward
 * table. begin equips the player and builds the asteroid field, the multiplier and the HUD. update
 * then drives a three-state loop of waiting, fighting a wave and fighting a boss, all against a
 * stage timer. Waves come from a fixed table; enemies beyond a wave's active cap are queued and
 * released one per kill, and every kill pays score scaled by the multiplier plus experience.
 * Experience is spent in a radial menu on the nested levelable laser, gatling and plasma weapons,
 * whose stats follow from their level alone, and bosses drop weapon pickups that a second radial
 * menu installs into a chosen mount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TexturesetHelper;
using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    /// <summary>
    /// Scenario for the skirmish mode. curStep, timer, remainingSubtitleTime, score, addObject and
    /// the camera and subtitle helpers used below are not declared in this class and are reached
    /// through the Scenario base.
    /// </summary>
    class Skirmish : Scenario
    {
        /// <summary>
        /// The round loop. WaitWave counts wave_countdown down, FightWave lasts until only the
        /// player's ship is left and nothing is queued, and FightBoss lasts until the boss or
        /// capital ship is gone as well. Every assignment goes through ChangeState, which restarts
        /// the countdown whenever WaitWave is entered.
        /// </summary>
        enum SkirmishState
        {
            FightWave,
            WaitWave,
            FightBoss,
        };

        /// <summary>
        /// Created lazily in ShowInfoScreen and then reused, so each info screen gets the same
        /// callback instance instead of a new method-group delegate.
        /// </summary>
        private Action<InfoScreen.Choice> my_info_screen_action;

        /// <summary>
        /// Cleared for the rest of the run once the player picks Dismiss on any info screen; after
        /// that ShowInfoScreen returns at once for every entry.
        /// </summary>
        private bool my_show_any_info_screen = true;
        /// <summary>
        /// One tutorial popup. precondition is polled every frame until it returns true, and shown
        /// then keeps it from appearing again.
        /// </summary>
        private class ConditionalInfoScreen
        {
            public string title;
            public string text;
            public Func<bool> precondition;
            public bool shown;
        };

        /// <summary>
        /// Filled by InitInfoScreens and scanned in insertion order by CheckForInfoScreens.
        /// </summary>
        private List<ConditionalInfoScreen> my_info_screens = new List<ConditionalInfoScreen>();

        private PointsCounterView my_points_counter_view;
        private PointsCounterView my_experience_counter_view;

        private WaveProgressionView my_wave_progression_view;

        private MultiplicatorView my_multiplicator_view;
        
        private ActionTextDisplay my_action_text_display;

        /// <summary>
        /// Taken at the end of begin and written as game_begin into the run summary in end.
        /// </summary>
        private DateTime my_begin_time;

        /// <summary>
        /// Scratch offset from the player's ship, shared by createEnemy, SpawnBoss and the
        /// RandomizeLevel debug branch; each caller rebuilds it from displacementAngle before use.
        /// </summary>
        private Vector3 displacement = new Vector3(0f, 0f, 0f);
        float displacementAngle = 0f;
        /// <summary>
        /// Set by SpawnBoss to a random value in [20, 30) seconds.
        /// </summary>
        float my_time_till_boss_teleport;

        private ulong my_total_xp_collected = 0;
        private ExperienceStore my_experience_store = new ExperienceStore();
        private Multiplicator my_multiplicator;
        private PointsCounter my_points_counter = new PointsCounter();
        private PointsCounter my_experience_counter = new PointsCounter();

        private List<SpaceShip> enemys = new List<SpaceShip>(100);

        private ExperienceRadialMenu my_experience_menu;
        private PickupPlacementRadialMenu my_pickup_placement_menu;
        private Menu.RadialMenuSkin my_radial_menu_skin;

        /// <summary>
        /// SkirmishLevel.PlacePlanet picks one entry uniformly at random whenever the level is
        /// randomized.
        /// </summary>
        private static PLANETS[] procedural_planets_available = new PLANETS[]
        {
            PLANETS.Saturn,
            PLANETS.Earth,
            PLANETS.Jupiter,
            PLANETS.Mars,
            PLANETS.Venus,
        };

        /// <summary>
        /// Counts down while game objects update; the run fails when it reaches zero in FightWave
        /// or FightBoss. SpawnNextWave and SpawnBoss reset it.
        /// </summary>
        private TimeSpan my_stage_timeout = new TimeSpan(0L);

        /// <summary>
        /// Holds the three bindings set up in the constructor; update polls it only while no
        /// cutscene is running.
        /// </summary>
        private KeyCheckers my_special_controls = new KeyCheckers();

        /// <summary>
        /// Cached in the constructor and handed to every install item that ShowPickupMenu builds,
        /// so a chosen mount comes back to OnPickupInserted.
        /// </summary>
        private Action<SkirmishPickup, int> my_pickup_inserted_delegate;

        /// <summary>
        /// Debug one-shot: update drops a random powerup within 500 units of the player on X and Z,
        /// then clears the flag.
        /// </summary>
        [DebugMenuItemBoolean("Game.Skirmish.Spawn Powerup", DefaultBooleanNames.YesNo)]
        public static bool SpawnOnePowerup = false;

        

        /// <summary>
        /// Read only when a SkirmishLevel is constructed, so a change applies to the next begin and
        /// not to a running level.
        /// </summary>
        [DebugMenuItemInteger("Game.Skirmish Asteroids", Max = 10000, Min = 5, Step = 25)]
        public static int GenAsteroidsCount = 500;
        /// <summary>
        /// When set, SpawnWave spawns 25 times each wave count and begin arms the player with
        /// level-10 lasers and level-100 shield and support systems.
        /// </summary>
        [DebugMenuItemBoolean("Game.Skirmish Stresstest", FalseValue = "Normal", TrueValue = "Stress")]
        public static bool StressTest = false;
        /// <summary>
        /// Debug one-shot: update rebuilds the level around the player's current position once,
        /// then clears the flag.
        /// </summary>
        [DebugMenuItemBoolean("Game.Skirmish.Randomize Level", DefaultBooleanNames.YesNo)]
        public static bool RandomizeLevel = false;

        /// <summary>
        /// Debug bridge to the running scenario's wave. It reads -1 when the current scenario is
        /// not a Skirmish. Writing it goes through cur_wave, so a changed value also puts the round
        /// back into WaitWave with a full countdown.
        /// </summary>
        [DebugMenuItemInteger("Game.Skirmish Wave", Max = 100, Min = 0, Step = 1)]
        public static int NextWave
        {
            get
            {
                if (globals.scenario != null && globals.scenario is Skirmish)
                {
                    return (globals.scenario as Skirmish).cur_wave;
                }
                return -1;
            }
            set
            {
                if (globals.scenario != null && globals.scenario is Skirmish)
                {
                    (globals.scenario as Skirmish).cur_wave = value;
                }
            }
        }
        /// <summary>
        /// Debug one-shot: update adds 1,000,000 XP to the store once, then clears the flag.
        /// </summary>
        [DebugMenuItemBoolean("Game.Skirmish.Give XP", DefaultBooleanNames.YesNo)]
        public static bool GiveSomeXP = false;

        /// <summary>
        /// Only Dismiss has an effect here, and it turns off every later info screen; any other
        /// choice just closes the current popup.
        /// </summary>
        private void InfoScreenResponse(InfoScreen.Choice c)
        {
            if (c == InfoScreen.Choice.Dismiss)
            {
                my_show_any_info_screen = false;
            }
        }

        /// <summary>
        /// Marks the entry shown only when it was really displayed. While info screens are switched
        /// off, an entry stays unshown, and its precondition keeps being polled each frame.
        /// </summary>
        private void ShowInfoScreen(ConditionalInfoScreen cis)
        {
            if (!my_show_any_info_screen)
            {
                return;
            }
            if (my_info_screen_action == null)
            {
                my_info_screen_action = InfoScreenResponse;
            }
            globals.info_screen.ShowAcceptDismiss(cis.title, cis.text, globals.strings["infoscreen.dismiss"], my_info_screen_action);
            cis.shown = true;
        }

        private void AddInfoScreen(string title, string text, Func<bool> precondition)
        {
            ConditionalInfoScreen cis = new ConditionalInfoScreen()
            {
                title = title,
                text = text,
                precondition = precondition,
                shown = false
            };
            my_info_screens.Add(cis);
        }

        /// <summary>
        /// Polled once per update. Every unshown entry whose precondition holds in that frame is
        /// shown, so two conditions that become true together both reach the info screen in one
        /// frame.
        /// </summary>
        private void CheckForInfoScreens()
        {
            for (int i = 0; i < my_info_screens.Count; i++)
            {
                if (!my_info_screens[i].shown && my_info_screens[i].precondition())
                {
                    ShowInfoScreen(my_info_screens[i]);
                }
            }
        }

        /// <summary>
        /// The welcome entry's precondition is always true, so it fires on the first update. The
        /// others wait for the first XP, for a fully open skill or pickup menu, and for wave 1's
        /// boss fight or the wait that follows it.
        /// </summary>
        private void InitInfoScreens()
        {
            AddInfoScreen(globals.strings["skirmish_info_screen_welcome"], Functions.stringFormation(globals.strings["skirmish_info_screen_welcome_txt"]), () =>
            {
                return true;
            });
            AddInfoScreen(globals.strings["skirmish_info_screen_got_xp"], Functions.stringFormation(globals.strings["skirmish_info_screen_got_xp_txt"]), () =>
            {
                return my_experience_store.ExperiencePoints > 0;
            });
            AddInfoScreen(globals.strings["skirmish_info_screen_skill_menu"], Functions.stringFormation(globals.strings["skirmish_info_screen_skill_menu_txt"]), () =>
            {
                return my_experience_menu.IsCompletelyVisible;
            });
            AddInfoScreen(globals.strings["skirmish_info_screen_bosses"], Functions.stringFormation(globals.strings["skirmish_info_screen_bosses_txt"]), () =>
            {
                return my_state == SkirmishState.FightBoss && cur_wave == 1;
            });
            AddInfoScreen(globals.strings["skirmish_info_screen_pickups"], Functions.stringFormation(globals.strings["skirmish_info_screen_pickups_txt"]), () =>
            {
                return my_state == SkirmishState.WaitWave && cur_wave == 1;
            });
            AddInfoScreen(globals.strings["skirmish_info_screen_pickup_placement"], Functions.stringFormation(globals.strings["skirmish_info_screen_pickup_placement_txt"]), () =>
            {
                return my_pickup_placement_menu.IsCompletelyVisible;
            });
        }

        /// <summary>
        /// Builds the HUD views from fixed screen fractions. Wave progress and XP sit at 15% of the
        /// width, score and multiplier at 70%, and each is lifted 1.5 or 2 font line spacings above
        /// the title-safe bottom. It must run after my_multiplicator is created, because
        /// MultiplicatorView keeps the instance it is given.
        /// </summary>
        private void InitializeHUD()
        {
            my_action_text_display = new ActionTextDisplay(globals.Titillium36_hud);
            my_wave_progression_view = new WaveProgressionView(new Rectangle(
                (int)((float)globals.resX * 0.15f), 
                (int)((float)globals.TitleSafe.Bottom - ((float)globals.GothamNights.LineSpacing * 2f)),
                200,
                40), 
                globals.GothamNights,
                globals.textures["PureWhite"],
                globals.textures["Skirmish_Wave"]);
            // Placed to the right of the score icon by adding the Skirmish_Score texture width to
            // the score view's X position.
            my_multiplicator_view = new MultiplicatorView(my_multiplicator, new Vector2(
                (float)globals.resX * 0.7f + globals.textures["Skirmish_Score"].Width,
                (float)globals.TitleSafe.Bottom - ((float)globals.GothamNights.LineSpacing * 2f)),
                globals.GothamNights);
            my_points_counter_view = new PointsCounterView(
                my_points_counter, 
                new Vector2((float)globals.resX * 0.7f, (float)globals.TitleSafe.Bottom - ((float)globals.GothamNights.LineSpacing*1.5f)), 
                globals.GothamNights,
                0.8f,
                globals.textures["Skirmish_Score"]);
            my_experience_counter_view = new PointsCounterView(
                my_experience_counter,
                new Vector2((float)globals.resX * 0.15f, (float)globals.TitleSafe.Bottom - ((float)globals.GothamNights.LineSpacing*1.5f)),
                globals.GothamNights,
                0.8f,
                globals.textures["Skirmish_XP"]);
        }

        /// <summary>
        /// Called once per frame from update outside cutscenes. It copies the XP store into the XP
        /// counter, derives wave progress and then advances all four views.
        /// </summary>
        private void UpdateHUD(float delta_time)
        {
            my_multiplicator.Update(delta_time);

            my_experience_counter.Value = my_experience_store.ExperiencePoints;

            // Queued enemies plus live ships, minus one for the player's ship, which stays in the
            // Spaceships list.
            int enemies_remaining = my_next_enemies.Count + globals.objects.Spaceships.Count - 1;
            float prog = 0f;
            if (my_state == SkirmishState.FightWave)
            {
                // Fraction still alive. For example, 4 of wave 1's 8 drones left gives 0.5, so the
                // bar shows 0.5. Outside FightWave, prog stays 0 and the bar reads full.
                prog = (float)enemies_remaining / cur_wave_enemys_count;
            }
            else if (my_state == SkirmishState.FightBoss)
            {
                prog = 0f;
            }
            my_wave_progression_view.Progress = 1f - prog;
            my_wave_progression_view.Wave = my_cur_wave;

            my_multiplicator_view.Update(delta_time);
            my_points_counter_view.Update(delta_time);
            my_experience_counter_view.Update(delta_time);
            my_wave_progression_view.Update(delta_time);
        }

        /// <summary>
        /// Draws the score, XP, multiplier and wave views and the stage timer only while neither
        /// radial menu is visible. The menus, the base HUD and then the mouse cursor are drawn
        /// after them, so the cursor ends up on top.
        /// </summary>
        public override void DrawSpecialHUD()
        {
            if (!my_experience_menu.IsVisible && !my_pickup_placement_menu.IsVisible)
            {
                my_multiplicator_view.Draw(globals.ForegroundBatch);
                my_points_counter_view.Draw(globals.ForegroundBatch);
                my_experience_counter_view.Draw(globals.ForegroundBatch);
                my_wave_progression_view.Draw(globals.ForegroundBatch);
                if (my_state == SkirmishState.FightBoss || my_state == SkirmishState.FightWave)
                {
                    SpriteFont sf = globals.Titillium22;

                    // Two-digit minutes and seconds taken from the TimeSpan components; for
                    // example, 116 seconds prints as 01:56.
                    string timeout_str = string.Format("{0:00}:{1:00}", my_stage_timeout.Minutes, my_stage_timeout.Seconds);
                    Vector2 bounds = sf.MeasureString(timeout_str);
                    Vector2 position_point = new Vector2(
                        (float)((int)((float)(globals.resX) * 0.15f)),
                        (float)((int)((float)(globals.TitleSafe.Bottom) - ((float)globals.GothamNights.LineSpacing * 2f))));
                    Color c = my_wave_progression_view.DrawColor;
                    float scale = 1f;
                    // Below 20 seconds, sin(t*10) mapped to [0, 1] pulses the colour toward red
                    // and the scale from 1 to 1.5, about once every 0.63 seconds.
                    if (my_stage_timeout.TotalSeconds < 20)
                    {
                        float lerp_val = ((float)Math.Sin(globals.gameTime.TotalGameTime.TotalSeconds * 10) * 0.5f) + 0.5f;
                        c = Color.Lerp(c, Color.Red, lerp_val);
                        scale = MathHelper.Lerp(1f, 1.5f, lerp_val);
                    }
                    // The origin (0, bounds.Y) anchors the text at its bottom-left corner on
                    // position_point, so the pulsing scale makes it grow upward and rightward from
                    // the same spot.
                    globals.ForegroundBatch.DrawString(
                        globals.Titillium22, 
                        timeout_str,
                        position_point,
                        c,
                        0f, new Vector2(0, bounds.Y), scale, 
                        SpriteEffects.None, 0f);
                }
            }
            my_experience_menu.Draw(globals.ForegroundBatch);
            my_pickup_placement_menu.Draw(globals.ForegroundBatch);
            base.DrawSpecialHUD();

            // Mauszeiger zeichnen, wenn das Radialmenue offen ist
            if (my_experience_menu.IsVisible || my_pickup_placement_menu.IsVisible)
            {
                globals.mouseCursor.Draw();
            }
        }

        /// <summary>
        /// Bound to right stick, F8 and Space. Ignored without a living player ship or while the
        /// pickup menu is open; otherwise it toggles the experience menu.
        /// </summary>
        protected void ShowRadialMenu()
        {
            if (globals.players[0].ship == null)
            {
                return;
            }
            if (!globals.players[0].ship.isAlive)
            {
                return;
            }
            if (my_pickup_placement_menu.IsVisible)
            {
                return;
            }
            if (my_experience_menu.IsVisible)
            {
                my_experience_menu.Hide();
            }
            else
            {
                // Rebuilt before every opening so the items match the weapons and systems mounted
                // at that moment, including pickups installed since the last time.
                RecreateExperienceMenu();
                my_experience_menu.Show(globals.playerIndex);
            }

        }

        /// <summary>
        /// Gives the weapon its target mount before mountWeapon puts it in that slot. It then
        /// closes the placement menu, checks the single-weapon-type awards and plays the accept
        /// sound.
        /// </summary>
        protected void InstallPickup(SkirmishPickup inserted_pickup, int into_mount)
        {
            Weapon weapon = inserted_pickup.Item;
            SpaceShip ship = globals.players[0].ship;
            weapon.mount = ship.weapons[into_mount];
            ship.mountWeapon(into_mount, weapon);
            my_pickup_placement_menu.Hide();
            CheckForWeaponAwards();
            globals.audioManager.PlayMenuAcceptCue();
        }

        /// <summary>
        /// Grants an award when every weapon mount holds the same levelable type. An empty mount or
        /// a mount with no weapon returns early, so a partly armed ship never qualifies.
        /// </summary>
        protected void CheckForWeaponAwards()
        {
            SpaceShip ship = globals.players[0].ship;
            int count = ship.weapons.Count;
            int laser = 0;
            int gatling = 0;
            int plasma = 0;
            for (int i = 0; i < count; i++)
            {
                if (ship.weapons[i] == null || ship.weapons[i].weapon == null)
                {
                    return;
                }
                if (ship.weapons[i].weapon is LevelableGatlinggun)
                {
                    gatling++;
                }
                else if (ship.weapons[i].weapon is LevelableLaser)
                {
                    laser++;
                }
                else if (ship.weapons[i].weapon is LevelablePlasmaGun)
                {
                    plasma++;
                }
            }
            // Checked in gatling, laser, plasma order; at most one of these awards is granted per
            // call.
            if (gatling == count)
            {
                globals.award_manager.AchieveAward("skirmishonlygatling");
            }
            else if (laser == count)
            {
                globals.award_manager.AchieveAward("skirmishonlylaser");
            }
            else if (plasma == count)
            {
                globals.award_manager.AchieveAward("skirmishonlyplasma");
            }
        }

        /// <summary>
        /// Asks for confirmation before replacing a mount that holds a real weapon. An empty mount,
        /// or one holding noWeapon, is filled at once. The install happens only when Accept is
        /// chosen.
        /// </summary>
        protected void OnPickupInserted(SkirmishPickup inserted_pickup, int into_mount)
        {
            if (globals.players[0].ship.weapons[into_mount] != null &&
                globals.players[0].ship.weapons[into_mount].weapon != null &&
                !(globals.players[0].ship.weapons[into_mount].weapon is noWeapon))
            {
                globals.info_screen.ShowAcceptCancel(
                    Functions.getString("skirmish_confirmation"),
                    Functions.getString("skirmish_replace_weapon_question"),
                    (c) =>
                    {
                        if (c == InfoScreen.Choice.Accept)
                        {
                            InstallPickup(inserted_pickup, into_mount);
                        }
                    });
            }
            else
            {
                InstallPickup(inserted_pickup, into_mount);
            }
        }

        /// <summary>
        /// Refills the placement menu with one install item per weapon mount of the player's ship,
        /// each bound to the pickup and its mount index, then opens it for the active player.
        /// </summary>
        public void ShowPickupMenu(SkirmishPickup pu)
        {
            my_pickup_placement_menu.Clear();
            my_pickup_placement_menu.Pickup = pu;
            for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
            {
                RadialMenuItemAutoSelectableInstallPickup item = new RadialMenuItemAutoSelectableInstallPickup(
                    my_radial_menu_skin,
                    globals.players[0].ship,
                    i,
                    pu,
                    my_pickup_inserted_delegate);
                my_pickup_placement_menu.AddItem(item);
            }
            my_pickup_placement_menu.Show(globals.playerIndex);
        }

        /// <summary>
        /// Laser whose strength, fire rate and range are fixed functions of my_level. The same
        /// formulas drive its level-up cost, its damage per second and the next-level preview in
        /// the skill menu.
        /// </summary>
        public class LevelableLaser : Laser, LevelableItem
        {
            private int my_level = 0;
            public LevelableLaser(WeaponMount pParent)
                : base(pParent, 2, 1f)
            {
                CalculateStatsByLevel();
            }
            public LevelableLaser(WeaponMount pParent, int level)
                : base(pParent, 2, 1f)
            {
                Level = level;
                CalculateStatsByLevel();
            }

            /// <summary>
            /// Evaluates any level without changing this weapon: damage from that level's strength
            /// times that level's fire rate.
            /// </summary>
            public float GetDamagePerSecond(int level)
            {
                return (this.DamageOfLevel(level) * this.FireRateOfLevel(level));
            }

            public override float GetDamagePerSecond()
            {
                return GetDamagePerSecond(this.Level);
            }

            /// <summary>
            /// Level 0 gives 2 + 2 * 2.7 = 7.4, and each level adds 2.7, so level 1 is 10.1.
            /// </summary>
            private float StrengthOfLevel(int level)
            {
                return 2f + (float)((level+2) * 2.7f);
            }
            private float FireRateOfLevel(int level)
            {
                // Level 0 fires 10 per second, and each level adds 0.175, so level 4 is 10.7.
                return 10.0f + ((float)level * 0.175f);
            }
            private float RangeOfLevel(int level)
            {
                // Each level adds 0.4 * 500 = 200 range on top of 14000; level 3 reaches 14600.
                return (level * 0.400f * 500.0f) + 14000.0f;
            }
            private float EnergyConsumptionOfLevel(int level)
            {
                return this.EnergyConsumption(
                    RangeOfLevel(level), 
                    StrengthOfLevel(level), 
                    FireRateOfLevel(level));
            }
            private float DamageOfLevel(int level)
            {
                return this.Damage(
                    StrengthOfLevel(level));
            }
            /// <summary>
            /// Writes the three level-driven base fields and then calls reconfig last, so it sees
            /// all three new values. Both constructors and the Level setter go through here.
            /// </summary>
            protected void CalculateStatsByLevel()
            {
                this.strenght = StrengthOfLevel(my_level);
                this.fireRate = FireRateOfLevel(my_level);
                this.range = RangeOfLevel(my_level);
                this.reconfig();
            }

            public override Color ProjectileColor
            {
                get { return Color.White; }
            }

            /// <summary>
            /// Cost of reaching the given level, floor(25 * e^(0.3 * level)). Level 1 costs 33,
            /// level 2 costs 45, level 5 costs 112 and level 10 costs 502. The same curve is used
            /// by all three weapon classes.
            /// </summary>
            public int GetXPNeededForLevel(int level)
            {
                return (int)Math.Floor(Math.Exp(level * (0.3)) * 25);
            }

            public int GetCurrentLevel()
            {
                return my_level;
            }


            public string GetName()
            {
                return globals.strings["skirmish_weapons_laser"];
            }

            /// <summary>
            /// Asks the store to spend the cost of the next level. Only when the store reports
            /// success does the level go up and the stats get recalculated; on failure the weapon
            /// is unchanged.
            /// </summary>
            public bool TryLevelUp(Velronor.Skirmish.ExperienceStore xp_store)
            {
                if (xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel() + 1)))
                {
                    my_level++;
                    CalculateStatsByLevel();
                    return true;
                }
                return false;
            }


            /// <summary>
            /// Setting a level recalculates stats at once, which is how createEnemy, SpawnBoss,
            /// SpawnRandomPowerup and the stress test put weapons at an arbitrary level.
            /// </summary>
            public int Level
            {
                get
                {
                    return my_level;
                }
                set
                {
                    my_level = value;
                    CalculateStatsByLevel();
                }
            }
            
            public Texture2D Icon
            {
                get { return globals.textures["Skirmish_Icon_Laser"]; }
            }

            public Texture2D IconSquare
            {
                get { return globals.textures["Icon_Laser"]; }
            }

            /// <summary>
            /// Fills four rows of label, current value and gain at the next level: projectiles,
            /// range, energy per second and damage. The caller's arrays need at least four slots.
            /// </summary>
            public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
            {
                row_count = 4;
                c1[0] = globals.strings["skirmish_weapons_projectiles"];
                c2[0] = this.fireRate;
                c3[0] = FireRateOfLevel(my_level + 1) - this.fireRate;
                c1[1] = globals.strings["skirmish_weapons_range"];
                c2[1] = this.range;
                c3[1] = RangeOfLevel(my_level + 1) - this.range;
                c1[2] = globals.strings["skirmish_weapons_energy_second"];
                // Energy per shot times shots per second gives the drain per second, stored
                // negated so it reads as a cost. The next-level delta is negated the same way.
                c2[2] = -(this.energyConsumption * this.fireRate);
                c3[2] = -((EnergyConsumptionOfLevel(my_level + 1) * FireRateOfLevel(my_level + 1)) - (this.energyConsumption * this.fireRate));
                c1[3] = globals.strings["skirmish_weapons_damage"];
                c2[3] = this.damage;
                c3[3] = DamageOfLevel(my_level + 1) - this.damage;
            }
        };
        
        /// <summary>
        /// Gatling variant with the laser's level structure but its own curves; it also uses the
        /// level-to-XP cost curve shared with the other two weapons.
        /// </summary>
        public class LevelableGatlinggun : FastGun, LevelableItem
        {
            private int my_level = 0;
            public LevelableGatlinggun(WeaponMount pParent)
                : base(pParent, 2, 1f, new AP())
            {
                CalculateStatsByLevel();
            }
            public LevelableGatlinggun(WeaponMount pParent, int level)
                : base(pParent, 2, 1f, new AP())
            {
                Level = level;
                CalculateStatsByLevel();
            }

            private float StrengthOfLevel(int level)
            {
                // Level 0 gives 0.25 + 1 * 1.5 = 1.75 and each level adds 1.5, so level 2 is 4.75.
                return 0.25f + (float)((level+1) * 1.5f);
            }
            private float FireRateOfLevel(int level)
            {
                // Starts at 18 shots per second, the highest of the three weapons, and gains 0.25
                // per level.
                return 18.0f + ((float)level * 0.25f);
            }
            private float RangeOfLevel(int level)
            {
                // Shortest base range of the three weapons, 12000, with the same 200 gained per
                // level.
                return (level * 0.400f * 500.0f) + 12000.0f;
            }

            public float GetDamagePerSecond(int level)
            {
                return (this.DamageOfLevel(level) * this.FireRateOfLevel(level));
            }
            public override float GetDamagePerSecond()
            {
                return GetDamagePerSecond(this.Level);
            }

            private float EnergyConsumptionOfLevel(int level)
            {
                return this.EnergyConsumption(
                    RangeOfLevel(level),
                    StrengthOfLevel(level),
                    FireRateOfLevel(level));
            }
            private float DamageOfLevel(int level)
            {
                return this.Damage(
                    StrengthOfLevel(level));
            }
            protected void CalculateStatsByLevel()
            {
                this.strenght = StrengthOfLevel(my_level);
                this.fireRate = FireRateOfLevel(my_level);
                this.range = RangeOfLevel(my_level);
                this.reconfig();
            }

            public int GetXPNeededForLevel(int level)
            {
                return (int)Math.Floor(Math.Exp(level * (0.3)) * 25);
            }

            public int GetCurrentLevel()
            {
                return my_level;
            }


            public string GetName()
            {
                return globals.strings["skirmish_weapons_gatling"];
            }

            public bool TryLevelUp(Velronor.Skirmish.ExperienceStore xp_store)
            {
                if(xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel()+1)))
                {
                    my_level++;
                    CalculateStatsByLevel();
                    return true;
                }
                return false;
            }


            public int Level
            {
                get
                {
                    return my_level;
                }
                set
                {
                    my_level = value;
                    CalculateStatsByLevel();
                }
            }

            public Texture2D Icon
            {
                get { return globals.textures["Skirmish_Icon_Gatling"]; }
            }

            public Texture2D IconSquare
            {
                get { return globals.textures["Icon_FastGun"]; }
            }

            /// <summary>
            /// Same four rows as the laser's: the current value, then the gain that TryLevelUp
            /// would bring.
            /// </summary>
            public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
            {
                row_count = 4;
                c1[0] = globals.strings["skirmish_weapons_projectiles"];
                c2[0] = this.fireRate;
                c3[0] = FireRateOfLevel(my_level + 1) - this.fireRate;
                c1[1] = globals.strings["skirmish_weapons_range"];
                c2[1] = this.range;
                c3[1] = RangeOfLevel(my_level + 1) - this.range;
                c1[2] = globals.strings["skirmish_weapons_energy_second"];
                c2[2] = -(this.energyConsumption * this.fireRate);
                c3[2] = -((EnergyConsumptionOfLevel(my_level + 1) * FireRateOfLevel(my_level + 1)) - (this.energyConsumption * this.fireRate));
                c1[3] = globals.strings["skirmish_weapons_damage"];
                c2[3] = this.damage;
                c3[3] = DamageOfLevel(my_level + 1) - this.damage;
            }
        };
        
        /// <summary>
        /// Plasma variant: fewest shots per second but the highest strength and range, on the same
        /// XP cost curve.
        /// </summary>
        public class LevelablePlasmaGun : PlasmaGun, LevelableItem
        {
            private int my_level = 0;
            public LevelablePlasmaGun(WeaponMount pParent)
                : base(pParent, 2, 1f, new AP())
            {
                CalculateStatsByLevel();
            }
            public LevelablePlasmaGun(WeaponMount pParent, int level)
                : base(pParent, 2, 1f, new AP())
            {
                Level = level;
                CalculateStatsByLevel();
            }

            protected void CalculateStatsByLevel()
            {
                this.strenght = StrengthOfLevel(my_level);
                this.fireRate = FireRateOfLevel(my_level);
                this.range = RangeOfLevel(my_level);
                this.reconfig();
            }

            private float StrengthOfLevel(int level)
            {
                // Level 0 gives 7 + 4 * 3.2 = 19.8 and each level adds 3.2, so level 1 is 23.0.
                return 7.0f + (float)((level+4) * 3.2f);
            }
            private float FireRateOfLevel(int level)
            {
                // Starts at 6 shots per second and gains 0.25 per level.
                return 6.0f + ((float)level * 0.25f);
            }
            private float RangeOfLevel(int level)
            {
                // Longest base range, 16000, with the same 200 gained per level.
                return (level * 0.400f * 500.0f) + 16000.0f;
            }

            public float GetDamagePerSecond(int level)
            {
                return (this.DamageOfLevel(level) * this.FireRateOfLevel(level));
            }
            public override float GetDamagePerSecond()
            {
                return GetDamagePerSecond(this.Level);
            }

            private float EnergyConsumptionOfLevel(int level)
            {
                return this.EnergyConsumption(
                    RangeOfLevel(level),
                    StrengthOfLevel(level),
                    FireRateOfLevel(level));
            }
            private float DamageOfLevel(int level)
            {
                return this.Damage(
                    StrengthOfLevel(level));
            }
            public int GetXPNeededForLevel(int level)
            {
                return (int)Math.Floor(Math.Exp(level * (0.3)) * 25);
            }

            public int GetCurrentLevel()
            {
                return my_level;
            }

            public string GetName()
            {
                return globals.strings["skirmish_weapons_plasma"];
            }

            public bool TryLevelUp(Velronor.Skirmish.ExperienceStore xp_store)
            {
                if (xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel() + 1)))
                {
                    my_level++;
                    CalculateStatsByLevel();
                    return true;
                }
                return false;
            }


            public int Level
            {
                get
                {
                    return my_level;
                }
                set
                {
                    my_level = value;
                    CalculateStatsByLevel();
                }
            }

            public Texture2D Icon
            {
                get { return globals.textures["Skirmish_Icon_Plasma"]; }
            }

            public Texture2D IconSquare
            {
                get { return globals.textures["Icon_PlasmaGun"]; }
            }

            public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
            {
                row_count = 4;
                c1[0] = globals.strings["skirmish_weapons_projectiles"];
                c2[0] = this.fireRate;
                c3[0] = FireRateOfLevel(my_level + 1) - this.fireRate;
                c1[1] = globals.strings["skirmish_weapons_range"];
                c2[1] = this.range;
                c3[1] = RangeOfLevel(my_level + 1) - this.range;
                c1[2] = globals.strings["skirmish_weapons_energy_second"];
                c2[2] = -(this.energyConsumption * this.fireRate);
                c3[2] = -((EnergyConsumptionOfLevel(my_level + 1) * FireRateOfLevel(my_level + 1)) - (this.energyConsumption * this.fireRate));
                c1[3] = globals.strings["skirmish_weapons_damage"];
                c2[3] = this.damage;
                c3[3] = DamageOfLevel(my_level + 1) - this.damage;
            }
        };

        /// <summary>
        /// Hooked to the XP store's OnXPSpent in begin; the spend reason is shown as floating
        /// action text, and the amount is not used.
        /// </summary>
        protected void OnExperiencePointsSpent(int amount, string reason)
        {
            my_action_text_display.DisplayActionString(reason);
        }

 
        /// <summary>
        /// Sets scenario metadata, caches the event delegates, binds the radial-menu keys and
        /// creates both radial menus with one shared skin. HUD views are built later, in begin.
        /// </summary>
        public Skirmish(List<string> pParameters)
        {
            title = "Gefecht";
            description = "Ein schnelles Gefecht für Zwischendurch";
            isCampaignScenario = false;
            // Each delegate is stored once so the same instance is attached to every enemy's
            // OnExploding event.
            my_enemy_exploded_delegate = this.OnEnemyExploded;
            my_boss_exploded_delegate = this.OnBossExploded;
            my_pickup_inserted_delegate = this.OnPickupInserted;
            // Right stick, F8 and Space all call ShowRadialMenu. NoRepeat keeps a held key from
            // toggling the menu open and shut every frame.
            my_special_controls.AddKeyChecker(new KeyChecker(
                globals.playerIndex,
                null,
                new GamePadButtons(Buttons.RightStick),
                null,
                ShowRadialMenu,
                KeyChecker.RepeatMode.NoRepeat));
            my_special_controls.AddKeyChecker(new KeyChecker(
                globals.playerIndex,
                Keys.F8,
                null,
                null,
                ShowRadialMenu,
                KeyChecker.RepeatMode.NoRepeat));
            my_special_controls.AddKeyChecker(new KeyChecker(
                globals.playerIndex,
                Keys.Space,
                null,
                null,
                ShowRadialMenu,
                KeyChecker.RepeatMode.NoRepeat));

            // A single skin serves both radial menus, so they look the same.
            Menu.RadialMenuSkinDescription desc = new Menu.RadialMenuSkinDescription();
            my_radial_menu_skin = new Menu.RadialMenuSkin(desc, globals.content);
            my_experience_menu = new ExperienceRadialMenu(globals.graphics.GraphicsDevice, my_radial_menu_skin);
            my_pickup_placement_menu = new PickupPlacementRadialMenu(globals.graphics.GraphicsDevice, my_radial_menu_skin);

            conclusionSoundPlayed = false;

        }

        bool my_is_cutscene = false;

        /// <summary>
        /// Resets the scenario and prepares its data before play begins. The player ship is cleared
        /// and a list of selectable ship types is added, and the round starts in WaitWave at wave
        /// 0. It also places the nebula, turns off the generic counter and fills the per-type XP
        /// table.
        /// </summary>
        public override void load()
        {
            reset();
            next_wave_text = Functions.getString("skirmish_next_wave_text");
            wave_text = Functions.getString("skirmish_wave_text");
            boss_text = Functions.getString("skirmish_boss_info_text");
            // The ship is cleared here; begin reads globals.players[0].ship throughout, so a ship
            // must be assigned between load and begin.
            globals.players[0].ship = null;
            my_is_cutscene = false;

            my_cur_wave = 0;
            ChangeState(SkirmishState.WaitWave);

            globals.players[0].availableSpaceShips.AddRange(new ShipType[] {
                ShipType.MilitaryScout,
                ShipType.MilitaryInterceptor,
                ShipType.MilitaryBomber,
                ShipType.OutlawScout,
                ShipType.OutlawInterceptor,
                ShipType.OutlawBomber,
                ShipType.ConsortiumScout,
                ShipType.ConsortiumInterceptor,
                ShipType.ConsortiumBomber
            });

            addObject(new Nebular("Nebular3",
                new Vector3(40000.0f, -50.0f, -76350.0f),
                new Vector3(0.0f, 0.0f, 0.0f), 20,
                true, 6000, "Smoke_Blue", 1000.0f));

            globals.counter.isActive = false;

            levelOrigin = new Vector3(0f, 0f, 0f);
            levelSize = 40000;

            // Base XP per kill for each ship type. OnEnemyExploded looks the type up with the
            // indexer, which throws KeyNotFoundException for a type missing from this table.
            // Boss-type ships use OnBossExploded and are never looked up here.
            my_xp_reward_per_enemy_dictionary = new Dictionary<ShipType, int>();
            my_xp_reward_per_enemy_dictionary[ShipType.Drone] = 7;
            my_xp_reward_per_enemy_dictionary[ShipType.ConsortiumScout] = 15;
            my_xp_reward_per_enemy_dictionary[ShipType.MilitaryScout] = 15;
            my_xp_reward_per_enemy_dictionary[ShipType.OutlawScout] = 15;
            my_xp_reward_per_enemy_dictionary[ShipType.ConsortiumInterceptor] = 25;
            my_xp_reward_per_enemy_dictionary[ShipType.MilitaryInterceptor] = 25;
            my_xp_reward_per_enemy_dictionary[ShipType.OutlawInterceptor] = 25;
            my_xp_reward_per_enemy_dictionary[ShipType.ConsortiumBomber] = 35;
            my_xp_reward_per_enemy_dictionary[ShipType.MilitaryBomber] = 35;
            my_xp_reward_per_enemy_dictionary[ShipType.OutlawBomber] = 35;
            my_xp_reward_per_enemy_dictionary[ShipType.SkirmishConsortiumDestroyer] = 100;
            my_xp_reward_per_enemy_dictionary[ShipType.SkirmishMilitaryDestroyer] = 100;
            my_xp_reward_per_enemy_dictionary[ShipType.SkirmishMilitaryBattleship] = 200;
            my_xp_reward_per_enemy_dictionary[ShipType.SkirmishConsortiumBattleship] = 200;
        }

        /// <summary>
        /// Owns the planet and the pooled asteroids. Asteroids are inserted once and only moved on
        /// later randomizations, while the planet is replaced each time.
        /// </summary>
        class SkirmishLevel
        {
            private Planet my_planet;
            private List<Asteroid> my_asteroids = new List<Asteroid>();
            public SkirmishLevel()
            {
                Initialize();
            }

            /// <summary>
            /// Moves every pooled asteroid to a fresh spot around the player's ship and puts a new
            /// planet there. The player's ship must exist when this runs.
            /// </summary>
            public void Randomize()
            {
                PrepareNewLevel();
                Vector3 origin = (globals.players[0].ship.Position);
                // The pool is copied and then cleared, so CanPlaceAsteroid only checks against
                // asteroids already placed in this pass and not against stale positions.
                List<Asteroid> asteroids_to_reuse = new List<Asteroid>(my_asteroids);
                my_asteroids.Clear();
                for (int i = 0; i < asteroids_to_reuse.Count; i++)
                {
                    RandomizeAsteroid(asteroids_to_reuse[i], origin);
                    my_asteroids.Add(asteroids_to_reuse[i]);
                }
                PlacePlanet(origin);
            }

            /// <summary>
            /// Rejects a spot when any placed asteroid is closer than both radii plus a 100-unit
            /// gap. Squared lengths are compared to avoid a square root; radii 300 and 200, for
            /// example, need 600, or 360000 squared.
            /// </summary>
            private bool CanPlaceAsteroid(Asteroid a, Vector3 desired_position)
            {
                for (int i = 0; i < my_asteroids.Count; i++)
                {
                    Asteroid other = my_asteroids[i];
                    float length = (other.Position - desired_position).LengthSquared();
                    float needed_length = a.BS_Radius + other.BS_Radius + 100f;
                    needed_length *= needed_length;
                    if (length < needed_length)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Randomizes rotation, spin, scale and position. Debris models use a narrower vertical
            /// band and a maximum extra scale of 2 instead of 5.
            /// </summary>
            private void RandomizeAsteroid(Asteroid a, Vector3 origin)
            {
                Vector3 min_offset = new Vector3(0, -1200, 0);
                Vector3 max_offset = new Vector3(40000, 4000, 40000);
                float max_scale = 5f;
                if (a.my_model_name.Contains("debris"))
                {
                    min_offset.Y = -2000;
                    max_offset.Y = 1000;
                    max_scale = 2f;
                }
                Vector3 rot = new Vector3((float)globals.rand.NextDouble() * 2.0f * (float)Math.PI, (float)globals.rand.NextDouble() * 2.0f * (float)Math.PI, (float)globals.rand.NextDouble() * 2.0f * (float)Math.PI);
                // Each spin component lies in [-0.005, 0.005).
                Vector3 spin = new Vector3((float)(globals.rand.NextDouble() - 0.5f) * 0.01f, (float)(globals.rand.NextDouble() - 0.5f) * 0.01f, (float)(globals.rand.NextDouble() - 0.5f) * 0.01f);
                float xz = (float)globals.rand.NextDouble();
                // Scale lies in [1, 1 + max_scale), so asteroids get [1, 6) and debris [1, 3); the
                // same value is reused as the rotation speed.
                float rand_scale = (float)(globals.rand.NextDouble() * max_scale + 1.0);

                a.rotation = rot;
                a.Scale = new Vector3(rand_scale);
                a.RotationSpeed = rand_scale;
                a.spin = spin;

                Vector3 randomized_position = Vector3.Zero;

                // Up to 50 tries for a free spot. If every try collides, the last candidate is
                // used anyway, so an asteroid may overlap another.
                for (int i = 0; i < 50; i++)
                {
                    Vector3 random_offset = new Vector3(
                        (float)globals.rand.NextDouble() * max_offset.X,
                        (float)globals.rand.NextDouble() * max_offset.Y,
                        (float)globals.rand.NextDouble() * max_offset.Z);
                    // Centred on origin plus min_offset. X and Z fall in origin ± 20000, Y in
                    // [-3200, 800) for asteroids, and for debris Y lies in [-2500, -1500) relative
                    // to origin.
                    randomized_position = (origin + random_offset) - (max_offset * 0.5f) + min_offset;
                    if (CanPlaceAsteroid(a, randomized_position))
                    {
                        break;
                    }
                }
                
                a.Position = randomized_position;
                a.UpdateCollisionImportance();
            }

            /// <summary>
            /// Inserts a new planet of a random type far from the player and keeps a reference so
            /// the next PrepareNewLevel can schedule it for deletion.
            /// </summary>
            private void PlacePlanet(Vector3 origin)
            {
                Vector3 min_offset = new Vector3(0, -40000, 0);
                Vector3 max_offset = new Vector3(120000, 5000, 120000);
                Vector3 random_offset = new Vector3(
                    (float)globals.rand.NextDouble() * max_offset.X,
                    (float)globals.rand.NextDouble() * max_offset.Y,
                    (float)globals.rand.NextDouble() * max_offset.Z);
                // X and Z fall in origin ± 60000, and Y in [-42500, -37500) relative to origin,
                // well below the play plane.
                Vector3 randomized_position = (origin + random_offset) - (max_offset * 0.5f) + min_offset;
                my_planet = globals.objects.InsertObject(
                    new Planet(
                        "",
                        procedural_planets_available[globals.rand.Next(procedural_planets_available.Length)],
                        randomized_position,
                        new Vector3(0, 0, 0),
                        new Vector3(0.45f, 0.45f, 0.45f),
                        new Vector3(0, MathHelper.ToRadians(0), 0),
                        new Vector3(0.0003f, 0, 0)))
                        as Planet;
            }

            /// <summary>
            /// Inserts a starting planet and GenAsteroidsCount asteroids at the origin with zero
            /// rotation and spin, then calls Randomize to spread them out. The first planet is thus
            /// scheduled for deletion straight away and replaced.
            /// </summary>
            private void Initialize()
            {
                string[] asteroid_prefixes = new string[] { "Big_Yellow", "Middle_Yellow", "Mini_Yellow", "Small_Yellow" };
                int[] maxes = new int[] { 5, 6, 3, 3 };
                string format = "Asteroid_{0}_{1}";
                
                my_planet = globals.objects.InsertObject(
                    new Planet(
                        "Mars",
                        PLANETS.Saturn,
                        new Vector3(10000.0f, -20000.0f, -10000.0f),
                        new Vector3(0.0f, 0.0f, 0.0f),
                        new Vector3(0.45f, 0.45f, 0.45f),
                        new Vector3(0.0f, MathHelper.ToRadians(0), 0.0f),
                        new Vector3(0.0003f, 0.0f, 0.0f))
                         ) as Planet;

                for (int i = 0; i < GenAsteroidsCount; i++)
                {
                    int cur_asteroid_type = globals.rand.Next(asteroid_prefixes.Length);
                    int cur_asteroid_num = globals.rand.Next(maxes[cur_asteroid_type]) + 1;
                    string name = String.Format(format, asteroid_prefixes[cur_asteroid_type], cur_asteroid_num);
                    string asteroid_model;

                    // Next(100) returns 0 to 99, so only values 91 to 99 pick debris, about 9% of
                    // the time; debris1 and debris2 are equally likely.
                    if (globals.rand.Next(100) > 90)
                    {
                        asteroid_model = "debris" + (globals.rand.Next(2) + 1);
                    }
                    else
                    {
                        asteroid_model = "Asteroid_Small_Yellow" + "_" + (globals.rand.Next(2) + 1);
                    }

                    my_asteroids.Add(globals.objects.InsertObject(new Asteroid(
                         asteroid_model,
                         Vector3.Zero,
                         Vector3.Zero,
                         Vector3.Zero,
                         0f,
                         0f)) as Asteroid);
                }

                Randomize();
            }
            /// <summary>
            /// Only the planet is removed; asteroids are kept and repositioned by Randomize.
            /// </summary>
            private void PrepareNewLevel()
            {
                if (my_planet != null)
                {
                    globals.objects.ScheduleObjectForDeletion(my_planet);
                }
            }

        };
        /// <summary>
        /// Created in begin; GenerateLevel and the RandomizeLevel debug branch reuse it.
        /// </summary>
        SkirmishLevel my_level;

        /// <summary>
        /// types and count are parallel arrays: count[i] ships of types[i]. activeEnemies caps how
        /// many spawn directly before the rest are queued.
        /// </summary>
        struct Wave
        {
            public ShipType[] types;
            public int[] count;
            public int activeEnemies;
        };

        SkirmishState my_state = SkirmishState.FightWave;

        /// <summary>
        /// Twenty-one waves. Entries 4, 9, 14 and 19 contain a Skirmish destroyer or battleship,
        /// which after SpawnNextWave's increment are waves 5, 10, 15 and 20. Past the end,
        /// SpawnNextWave repeats the last entry while the wave number keeps rising.
        /// </summary>
        Wave[] waves = new Wave[] {
                new Skirmish.Wave() {
                    types = new ShipType[] {ShipType.Drone},
                    count = new int[] {8},
                    activeEnemies = 4
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {ShipType.Drone},
                    count = new int[] {30},
                    activeEnemies = 15
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        
                        ShipType.Drone,
                        ShipType.MilitaryScout,

                        ShipType.Drone,
                        ShipType.ConsortiumScout,

                        ShipType.Drone,
                        ShipType.OutlawScout},
                    count = new int[] {
                        8, 4,
                        8, 4,
                        8, 4},
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        
                        ShipType.Drone,
                        ShipType.MilitaryScout,

                        ShipType.Drone,
                        ShipType.ConsortiumScout,

                        ShipType.Drone,
                        ShipType.OutlawScout},
                    count = new int[] {
                        10, 8,
                        10, 8,
                        10, 8},
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.SkirmishMilitaryDestroyer,
                        ShipType.Drone,
                        ShipType.MilitaryScout,
                        ShipType.ConsortiumScout,
                        ShipType.OutlawScout
                    },
                    count = new int[] {
                        1,
                        30,
                        15,
                        15,
                        15
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.Drone,
                        ShipType.MilitaryScout,
                        ShipType.ConsortiumInterceptor,
                        
                        ShipType.Drone,
                        ShipType.ConsortiumScout,
                        ShipType.MilitaryInterceptor,

                        ShipType.Drone,
                        ShipType.OutlawScout,
                        ShipType.OutlawInterceptor        
                    },
                    count = new int[] {
                        10, 15, 1,
                        10, 15, 1,
                        10, 15, 1
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.MilitaryScout,
                        ShipType.ConsortiumInterceptor,
                        
                        ShipType.ConsortiumScout,
                        ShipType.MilitaryInterceptor,

                        ShipType.OutlawScout,
                        ShipType.OutlawInterceptor         
                    },
                    count = new int[] {
                        21, 2,
                        21, 8,
                        21, 2
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.MilitaryScout,
                        ShipType.ConsortiumInterceptor,
                        
                        ShipType.ConsortiumScout,
                        ShipType.MilitaryInterceptor,

                        ShipType.OutlawScout,
                        ShipType.OutlawInterceptor         
                    },
                    count = new int[] {
                        20, 4,
                        20, 4,
                        20, 4
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.MilitaryScout,
                        ShipType.ConsortiumInterceptor,
                        
                        ShipType.ConsortiumScout,
                        ShipType.MilitaryInterceptor,

                        ShipType.OutlawScout,
                        ShipType.OutlawInterceptor         
                    },
                    count = new int[] {
                        19, 5,
                        19, 5,
                        19, 5
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.SkirmishMilitaryBattleship,
                        ShipType.MilitaryScout, 
                        ShipType.MilitaryInterceptor,
                    },
                    count = new int[] {
                        1,
                        33, 
                        30,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 5
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 6
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 7
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.SkirmishMilitaryDestroyer,
                        ShipType.Drone, 
                        ShipType.MilitaryScout
                    },
                    count = new int[] {
                        1,
                        40, 
                        66        
                    },
                    activeEnemies = 15
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.SkirmishMilitaryBattleship,
                        ShipType.MilitaryScout, 
                        ShipType.MilitaryInterceptor,
                    },
                    count = new int[] {
                        1,
                        33, 
                        30,
                    },
                    activeEnemies = 8
                },
                new Skirmish.Wave() {
                    types = new ShipType[] {
                        ShipType.ConsortiumBomber, 
                        ShipType.MilitaryBomber, 
                        ShipType.OutlawBomber, 
                    },
                    count = new int[] {
                        12, 12, 12,
                    },
                    activeEnemies = 8
                },
                
            };

        /// <summary>
        /// Number of waves spawned so far. SpawnWave reads it before SpawnNextWave increments it,
        /// so it is also the table index for the next wave.
        /// </summary>
        int my_cur_wave = 0;
        /// <summary>
        /// Sum of the current wave's counts, not multiplied by the stress-test factor; it drives
        /// both the progress bar and the stage timeout.
        /// </summary>
        int cur_wave_enemys_count = 0;
        /// <summary>
        /// Seconds left in WaitWave. A negative value means the next wave spawns on the first frame
        /// that the only-player-left check passes.
        /// </summary>
        float wave_countdown = -1;
        float time_between_waves = 10;

        /// <summary>
        /// Setting a different value switches to WaitWave with a fresh countdown, while setting the
        /// same value does nothing. SpawnNextWave increments the backing field directly and skips
        /// this reset.
        /// </summary>
        int cur_wave 
        {
            get
            { 
                return my_cur_wave; 
            }
            set
            {
                if (my_cur_wave != value)
                {
                    my_cur_wave = value;
                    ChangeState(SkirmishState.WaitWave);
                }
            }
        }

        /// <summary>
        /// Entering WaitWave restarts the 10-second countdown; the other states only change
        /// my_state.
        /// </summary>
        private void ChangeState(SkirmishState new_state)
        {
            my_state = new_state;
            if (new_state == SkirmishState.WaitWave)
            {
                wave_countdown = time_between_waves;
            }
        }

        string next_wave_text;
        string wave_text;
        string boss_text;

        Dictionary<ShipType, int> my_xp_reward_per_enemy_dictionary;
        List<ShipType> my_next_enemies = new List<ShipType>();
        Action<SpaceShip> my_enemy_exploded_delegate;
        Action<SpaceShip> my_boss_exploded_delegate;
        
        public virtual void GenerateLevel()
        {
            my_level.Randomize();
        }

        /// <summary>
        /// Spawns each count once, or 25 times each count when StressTest is on.
        /// </summary>
        private void SpawnWave(ref Wave w)
        {
            SpawnWave(ref w, StressTest ? 25 : 1);
        }

        private void SpawnWave(ref Wave w, int multiplier)
        {
            cur_wave_enemys_count = 0;
            for (int i = 0; i < w.types.Length; i++)
            {
                // Adds the unmultiplied count, so under StressTest the progress and timeout stay
                // based on the table values.
                cur_wave_enemys_count += w.count[i];
                for (int j = 0; j < w.count[i] * multiplier; j++)
                {
                    // The live ship count is read again for every ship. Once it exceeds
                    // activeEnemies, the remaining types are queued for startNewEnemy instead of
                    // being created now.
                    if (w.activeEnemies < globals.objects.Spaceships.Count)
                    {
                        my_next_enemies.Add(w.types[i]);
                    }
                    else
                    {
                        createEnemy(j, w.types[i], cur_wave);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the new total against the thresholds before adding it. Only the highest award
        /// crossed is requested, so a single call granting points from 900,000 to 5,500,000 asks
        /// for the 5-million award alone.
        /// </summary>
        private void RewardPoints(int amount)
        {
            long temp = my_points_counter.Value;
            if (temp + amount > 10000000)
            {
                globals.award_manager.AchieveAward("skirmish10mpoints");
            }
            else if (temp + amount > 5000000)
            {
                globals.award_manager.AchieveAward("skirmish5mpoints");
            }
            else if (temp + amount > 1000000)
            {
                globals.award_manager.AchieveAward("skirmish1mpoints");
            }
            my_points_counter.Value += amount;
        }

        /// <summary>
        /// Builds one hostile ship near the player, equips it for the given wave and hooks its
        /// explosion event. Capital ship types spawn closer, get extra shields and stronger
        /// weapons, and start the boss cutscene.
        /// </summary>
        private void createEnemy(int l, ShipType type, int wave)
        {
            this.displacementAngle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
            displacement = new Vector3(0f, 0f, 0f);
            // The caller's value for l is replaced by a random 0 to 359, which adds 1 to 360 units
            // to the base distance below.
            l = globals.rand.Next(0, 360);            

            // calculate displacement:
            if (type == ShipType.SkirmishConsortiumBattleship ||
                type == ShipType.SkirmishConsortiumDestroyer ||
                type == ShipType.SkirmishMilitaryBattleship ||
                type == ShipType.SkirmishMilitaryDestroyer)
            {
                // Capital ships appear 1201 to 1560 units away in a random direction on the X-Z
                // plane; for example, l = 99 gives 1300.
                displacement.X = -(float)Math.Sin(displacementAngle) * (1200 + (l + 1));
                displacement.Z = -(float)Math.Cos(displacementAngle) * (1200 + (l + 1));
                // Restarting curStep at 0 with my_is_cutscene set makes update play the camera
                // sequence for this ship.
                this.curStep = 0;
                my_is_cutscene = true;
            }
            else
            {
                // Regular enemies appear 3501 to 3860 units away.
                displacement.X = -(float)Math.Sin(displacementAngle) * (3500 + (l + 1));
                displacement.Z = -(float)Math.Cos(displacementAngle) * (3500 + (l + 1));
            }
                        
            SpaceShip enemy = globals.shipFactory.CreateSpaceship(type, globals.players[0].ship.Position + displacement, (int)Characterizations.Friendlyness.Unfriendly);
            enemy.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Both);

            // Each slot index is mounted only when the ship has enough system slots. Armor goes in
            // slot 0 at level wave/2, so wave 4 gives level 2.
            if (enemy.systems.Count > 0)
            {
                enemy.systems[0].mountSystem(new LevelableArmor(enemy, wave / 2));
            }

            if (enemy.systems.Count > 2 && wave > 3)
            {
                enemy.systems[1].mountSystem(new LevelableShieldGenerator(enemy, wave / 8));
            }

            // The support generator mounted into slot 1 gets level floor(4.5 * wave); wave 3 gives
            // 13.
            if (enemy.systems.Count > 1)
            {
                LevelableSupportGenerator gen = new LevelableSupportGenerator(enemy);
                gen.Level = (int)Math.Floor((float)wave * 4.5f);
                enemy.systems[1].mountSystem(gen);
            }

            if (enemy.systems.Count > 3)
            {
                enemy.systems[2].mountSystem(new Afterburner(enemy));
            }

            if (type == ShipType.SkirmishConsortiumBattleship ||
                type == ShipType.SkirmishConsortiumDestroyer ||
                type == ShipType.SkirmishMilitaryBattleship ||
                type == ShipType.SkirmishMilitaryDestroyer)
            {
                // Capital ships fill every slot from index 3 upward with a shield at level wave/2.
                for (int i = 3; i < enemy.systems.Count; i++)
                {
                    enemy.systems[i].mountSystem(new LevelableShieldGenerator(enemy, wave / 2));
                }
            }

            // Arms at most wave+1 mounts, so wave 0 enemies get a single weapon.
            for(int i = 0; i < enemy.weapons.Count && i < wave + 1; i++)
            {
                // Next's upper bound is exclusive. A regular enemy at wave 4 gets level 2 or 3, a
                // capital ship at wave 4 gets 4 to 15, and at wave 0 both give 0.
                int diff = globals.rand.Next(wave / 2, wave);
                if (type == ShipType.SkirmishConsortiumBattleship ||
                    type == ShipType.SkirmishConsortiumDestroyer ||
                    type == ShipType.SkirmishMilitaryBattleship ||
                    type == ShipType.SkirmishMilitaryDestroyer)
                {
                    diff = globals.rand.Next(wave, wave * 4);
                }
                Weapon new_weapon;
                double prob = globals.rand.NextDouble();
                // Laser, gatling and plasma each have about a one-in-three chance.
                if (prob > 0.66)
                {
                    new_weapon = new LevelableLaser(enemy.weapons[i] , diff);
                }
                else if (prob > 0.33)
                {
                    new_weapon = new LevelableGatlinggun(enemy.weapons[i], diff);
                }
                else
                {
                    new_weapon = new LevelablePlasmaGun(enemy.weapons[i], diff);
                }
                enemy.mountWeapon(i, new_weapon);
            }

            // Capital ships pay out through the boss handler, so they give boss points, drop a
            // pickup and do not trigger startNewEnemy.
            if (type == ShipType.SkirmishConsortiumBattleship ||
                type == ShipType.SkirmishConsortiumDestroyer ||
                type == ShipType.SkirmishMilitaryBattleship ||
                type == ShipType.SkirmishMilitaryDestroyer)
            {
                enemy.OnExploding += my_boss_exploded_delegate;
            }
            else
            {
                enemy.OnExploding += my_enemy_exploded_delegate;
            }
            enemy.prepareShip();
        }

        /// <summary>
        /// Pays score and XP for a regular kill, bumps the multiplier and spawns one queued enemy
        /// so the wave stays at its active cap.
        /// </summary>
        protected void OnEnemyExploded(SpaceShip enemy)
        {
            // Score is 250 * (wave + 1) * multiplier factor; wave 3 at factor 2 gives 2000.
            RewardPoints(250 * (cur_wave + 1) * my_multiplicator.Factor);
            // Base XP from the table times (wave + 1) times 1.5; a drone at wave 3 gives 7 * 4 *
            // 1.5 = 42.
            int earned_xp = (int)((my_xp_reward_per_enemy_dictionary[enemy.shipType]) * ((float)(cur_wave + 1)) * 1.5f);
            my_experience_store.RewardExperiencePoints(earned_xp);
            my_action_text_display.DisplayActionString("+" + earned_xp + " XP");
            my_multiplicator.IncreaseCounter();
            startNewEnemy();
            globals.players[0].OnSkirmishEnemyDestroyed();
        }

        /// <summary>
        /// Releases the oldest queued type, if any.
        /// </summary>
        private void startNewEnemy()
        {
            if (my_next_enemies.Count > 0)
            {
                // cur_wave was already incremented after the first batch spawned, so cur_wave - 1
                // gives queued ships the same wave level as that first batch.
                createEnemy(my_next_enemies.Count, my_next_enemies[0], cur_wave - 1);
                my_next_enemies.RemoveAt(0);
            }
        }

        /// <summary>
        /// Pays for a boss or capital ship kill. It drops a weapon pickup where the ship died, adds
        /// ten to the multiplier counter and grants the boss awards.
        /// </summary>
        protected void OnBossExploded(SpaceShip boss)
        {
            RewardPoints(10000 * (cur_wave + 1) * my_multiplicator.Factor);
            Vector3 pos = boss.Position;
            SpawnRandomPowerup(ref pos);
            // Waves 5, 10, 15 and 20 are the ones whose table entry holds a capital ship, so this
            // branch rewards destroying one of those.
            switch (cur_wave)
            {
                case 5:
                case 10:
                case 15:
                case 20:
                    {
                        globals.award_manager.AchieveAward("skirmishfirstbossdestroyerbeaten");
                    }
                    break;
            }

            // Fixed 150 XP base times (wave + 1) times 1.5; wave 3 gives 900.
            int earned_xp = (int)((150) * ((float)(cur_wave + 1)) * 1.5f);
            my_experience_store.RewardExperiencePoints(earned_xp);
            my_action_text_display.DisplayActionString("+" + earned_xp + " XP");
            my_multiplicator.IncreaseCounter(10);
            globals.award_manager.AchieveAward("skirmishfirstbossbeaten");
            globals.players[0].OnSkirmishEnemyDestroyed();
        }

        /// <summary>
        /// Creates a levelable weapon pickup at pos projected onto Y = 0. Its level is random but
        /// at least one above the player's weakest levelable weapon, so a pickup can always be an
        /// upgrade over some mount.
        /// </summary>
        private void SpawnRandomPowerup(ref Vector3 pos)
        {
            double d = globals.rand.NextDouble();
            // Random level in [wave, 2 * (wave + 1)); wave 3 gives 3 to 7.
            int diff = globals.rand.Next(cur_wave, (cur_wave + 1) * 2);
            SpaceShip player_ship = globals.players[0].ship;
            int cur_worst_weapon = int.MaxValue;
            for (int i = 0; i < player_ship.weapons.Count; i++)
            {
                if (player_ship.weapons[i].weapon != null)
                {
                    Weapon w = player_ship.weapons[i].weapon;
                    if (w is LevelableItem)
                    {
                        cur_worst_weapon = Math.Min(cur_worst_weapon, (w as LevelableItem).Level);
                    }
                }
            }
            // Next(1, 2) can only return 1. For example, with a weakest weapon at level 6 and a
            // rolled 4, the pickup is level 7.
            diff = Math.Max(diff, cur_worst_weapon + globals.rand.Next(1, 2));
            Weapon new_item = null;
            // After wave 6 the odds are plasma 50%, laser 30% and gatling 20%; waves 4 to 6 give
            // laser 70% and gatling 30%; earlier waves give only gatlings.
            if (cur_wave > 6)
            {
                if (d > 0.5)
                {
                    new_item = new LevelablePlasmaGun(null, diff);
                }
                else if (d > 0.2)
                {
                    new_item = new LevelableLaser(null, diff);
                }
                else
                {
                    new_item = new LevelableGatlinggun(null, diff);
                }
            }
            else if (cur_wave > 3)
            {
                if (d > 0.3)
                {
                    new_item = new LevelableLaser(null, diff);
                }
                else
                {
                    new_item = new LevelableGatlinggun(null, diff);
                }
            }
            else
            {
                new_item = new LevelableGatlinggun(null, diff);
            }
            // The pickup gets the player's ship and this scenario; handling the pickup later leads
            // to ShowPickupMenu.
            globals.objects.InsertObject(new SkirmishPickup(new Vector3(pos.X, 0, pos.Z), globals.players[0].ship, new_item, this));
        }

        /// <summary>
        /// Spawns the table entry for the current index, or the last entry once the table is used
        /// up. It then advances the wave number, grants milestone awards and ship unlocks, and sets
        /// the stage timeout.
        /// </summary>
        protected void SpawnNextWave()
        {
            if (my_cur_wave < waves.Length)
            {
                SpawnWave(ref waves[my_cur_wave]);
            }
            else
            {
                SpawnWave(ref waves[waves.Length - 1]);
            }

            my_cur_wave++;
            // Checked after the increment, so these fire when waves 5, 10 and 20 start.
            if (my_cur_wave == 5)
            {
                globals.award_manager.AchieveAward("skirmishlevel5");
                globals.players[0].UnlockSkirmishShips(1);
            }
            else if (my_cur_wave == 10)
            {
                globals.award_manager.AchieveAward("skirmishlevel10");
                globals.players[0].UnlockSkirmishShips(2);
            }
            else if (my_cur_wave == 20)
            {
                globals.award_manager.AchieveAward("skirmishlevel20");
            }
            // Seconds = (6 + wave) * enemies + 60. The first wave gives 7 * 8 + 60 = 116, and the
            // third gives 9 * 36 + 60 = 384.
            my_stage_timeout = TimeSpan.FromSeconds((6 + my_cur_wave) * cur_wave_enemys_count + 60);
        }

        /// <summary>
        /// Builds the boss 5000 units from the player in a random X-Z direction. It arms a random
        /// subset of its mounts with levelable weapons scaled by the wave, fits systems in slots 0
        /// to 3 and sets a two-plus-wave-minute timeout. The boss needs at least four system slots.
        /// </summary>
        protected void SpawnBoss()
        {
            this.displacementAngle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
            displacement = new Vector3(0f, 0f, 0f);
            displacement.X = -(float)Math.Sin(displacementAngle) * (5000);
            displacement.Z = -(float)Math.Cos(displacementAngle) * (5000);

            SpaceShip enemy = globals.shipFactory.CreateSpaceship(ShipType.ConsortiumBoss, displacement + globals.players[0].ship.Position, (int)Characterizations.Friendlyness.Unfriendly);
            // The mount indices are shuffled by random swaps so that the mounts armed below are
            // picked at random.
            int[] random_sorted_indices = new int[enemy.weapons.Count];
            for (int i = 0; i < random_sorted_indices.Length; i++)
            {
                random_sorted_indices[i] = i;
            }
            for (int i = 0; i < random_sorted_indices.Length; i++)
            {
                int other_index = globals.rand.Next(0, random_sorted_indices.Length);
                int temp = random_sorted_indices[i];
                random_sorted_indices[i] = random_sorted_indices[other_index];
                random_sorted_indices[other_index] = temp;
            }
            // Arms up to wave+1 shuffled mounts.
            for (int i = 0; i < enemy.weapons.Count && i < cur_wave + 1; i++)
            {
                int insert_index = random_sorted_indices[i];
                // Until wave 5 only main-weapon mounts are armed. The level is max(0, (wave -
                // index) * 4), so at wave 3 index 0 gets 12, index 2 gets 4, and index 3 or higher
                // gets 0.
                if(enemy.weapons[insert_index].type == MountType.MainWeapon || cur_wave > 4)
                {
                    Weapon new_weapon = null;
                    double prob = globals.rand.NextDouble();
                    if (prob > 0.66)
                    {
                        new_weapon = new LevelableLaser(enemy.weapons[insert_index]);
                    }
                    else if (prob > 0.33)
                    {
                        new_weapon = new LevelableGatlinggun(enemy.weapons[insert_index]);
                    }
                    else
                    {
                        new_weapon = new LevelablePlasmaGun(enemy.weapons[insert_index]);
                    }
                    (new_weapon as LevelableItem).Level = (int)Math.Floor(Math.Max(0, (cur_wave - insert_index) * 4.0f));
                    enemy.mountWeapon(insert_index, new_weapon);
                }
            }

            // The shield comes from wave 3 on at level (int)(wave / 1.5), which is 2 at wave 3.
            if (cur_wave > 2)
            {
                enemy.systems[0].mountSystem(new LevelableShieldGenerator(enemy, (int)(cur_wave / 1.5f)));
            }

            LevelableSupportGenerator gen = new LevelableSupportGenerator(enemy);
            gen.Level = (int)Math.Floor((float)cur_wave * 4.5f);
            enemy.systems[1].mountSystem(gen);

            // Armor comes from wave 2 on at level wave * 3.
            if (cur_wave > 1)
            {
                enemy.systems[2].mountSystem(new LevelableArmor(enemy, cur_wave * 3));
            }

            enemy.systems[3].mountSystem(new Afterburner(enemy));
            enemy.aiBehaviour.setDestroyTarget(globals.players[0].ship, WeaponTypes.Both);
            enemy.aiBehaviour.isBoss = true;
            enemy.aiBehaviour.aiSkill = 1f;
            enemy.OnExploding += my_boss_exploded_delegate;
            // Random delay in [20, 30) seconds.
            my_time_till_boss_teleport = 20.0f + (float)globals.rand.NextDouble() * 10.0f;
            enemy.prepareShip();

            // my_cur_wave has already been incremented for the wave just cleared, so after wave 3
            // the boss gets 5 minutes.
            my_stage_timeout = TimeSpan.FromMinutes(2 + my_cur_wave);
        }

        /// <summary>
        /// Steps of the camera sequence stored in the inherited curStep. PREPARE arms a short
        /// timer, START opens the cutscene when it expires, MOVE_TO_BOSS flies the camera in,
        /// SHOW_TEXT holds until the subtitle ends, and END waits for the fade-out.
        /// </summary>
        enum BossCutescene
        {
            BC_PREPARE,
            BC_START,
            BC_MOVE_TO_BOSS,
            BC_SHOW_TEXT,
            BC_END
        }

        /// <summary>
        /// Starts a run on the player's chosen ship. It resets wave, score and state, fits the four
        /// systems and the starting weapon, builds the level around the ship, and creates the
        /// multiplier before the HUD that shows it.
        /// </summary>
        public override void begin()
        {
            base.begin();
            my_cur_wave = 0;
            wave_countdown = -1;
            my_points_counter.Value = 0;
            // Starts in WaitWave with a fresh 10-second countdown; wave 1 spawns when it runs out.
            ChangeState(SkirmishState.WaitWave);
            // Logic dependant on World Space
            {
                // Turns the ship 140 degrees about Y relative to its spawn orientation.
                globals.players[0].ship.rotation.Y += MathHelper.ToRadians(-140.0f);
            }

            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);
            globals.counter.preText = "Score: ";

            // Assumes at least four system slots: shield, support generator, afterburner and armor
            // in slots 0 to 3. StressTest and the skill menu rely on this layout.
            globals.players[0].ship.systems[0].mountSystem(new LevelableShieldGenerator(globals.players[0].ship, 0));
            globals.players[0].ship.systems[1].mountSystem(new LevelableSupportGenerator(globals.players[0].ship));
            globals.players[0].ship.systems[2].mountSystem(new SkirmishAfterburner(globals.players[0].ship));
            globals.players[0].ship.systems[3].mountSystem(new LevelableArmor(globals.players[0].ship));


            // The stress branch raises the shield and support levels by casting slots 0 and 1,
            // which only works because of the mounts just above.
            if (StressTest)
            {
                for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
                {
                    LevelableLaser laser = new LevelableLaser(globals.players[0].ship.weapons[i]);
                    laser.Level = 10;
                    globals.players[0].ship.mountWeapon(i,laser);
                }
                (globals.players[0].ship.systems[1].system as LevelableSupportGenerator).Level = 100;
                (globals.players[0].ship.systems[0].system as LevelableShieldGenerator).Level = 100;
            }
            else
            {
                double d = globals.rand.NextDouble();
                // Only mount 0 gets a weapon; other mounts stay as the ship provides them until
                // pickups fill them.
                globals.players[0].ship.mountWeapon(0, new LevelableGatlinggun(globals.players[0].ship.weapons[0]));
            }
            // Called after every mount change so the ship takes its new weapons and systems into
            // account.
            globals.players[0].ship.prepareShip();

            my_experience_store.OnXPSpent += OnExperiencePointsSpent;
            my_total_xp_collected = 0;

            // Constructing the level inserts and randomizes the asteroids and planet, and
            // GenerateLevel randomizes them once more around the player's position.
            my_level = new SkirmishLevel();
            GenerateLevel();
            RecreateExperienceMenu();
            InitInfoScreens();
            // The handler is taken off the old multiplier before it is replaced, so a repeated
            // begin does not leave it attached to a discarded instance.
            if (my_multiplicator != null)
            {
                my_multiplicator.FactorChanged -= OnMultiplicatorFactorChanged;
            }
            // The HUD built just below reads this instance, so it has to exist first.
            my_multiplicator = new Multiplicator(5.0f, new int[] { 5, 15, 30, 45, 60, 75, 90 });
            my_multiplicator.FactorChanged += OnMultiplicatorFactorChanged;
            my_begin_time = DateTime.Now;
            InitializeHUD();
            globals.award_manager.AchieveAward("skirmishplayed");
        }

        /// <summary>
        /// Grants an award when the multiplier factor reaches exactly 3, 5 or 8.
        /// </summary>
        void OnMultiplicatorFactorChanged(Multiplicator mx)
        {
            if (mx.Factor == 3)
            {
                globals.award_manager.AchieveAward("skirmish3xmultiplicator");
            }
            else if (mx.Factor == 5)
            {
                globals.award_manager.AchieveAward("skirmish5xmultiplicator");
            }
            else if (mx.Factor == 8)
            {
                globals.award_manager.AchieveAward("skirmish8xmultiplicator");
            }
        }

        /// <summary>
        /// Rebuilds the skill menu from the ship's current mounts. Every weapon mount gets a green
        /// item, wrapping null when its weapon cannot level. A system gets a yellow item only when
        /// it is present and levelable.
        /// </summary>
        private void RecreateExperienceMenu()
        {
            my_experience_menu.Clear();
            my_experience_menu.XPStore = my_experience_store;
            for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
            {
                WeaponMount cur_weapon = globals.players[0].ship.weapons[i];
                Menu.RadialMenuItemText item;
                if (cur_weapon.weapon is LevelableItem)
                {
                    item = new RadialMenuItemAutoSelectableWrapLevelableItem(
                        my_radial_menu_skin, 
                        cur_weapon.weapon as LevelableItem,
                        cur_weapon,
                        my_experience_store);
                }
                else
                {
                    item = new RadialMenuItemAutoSelectableWrapLevelableItem(
                        my_radial_menu_skin,
                        null,
                        cur_weapon,
                        my_experience_store);
                }
                item.BackgroundColor = Color.Green;
                my_experience_menu.AddItem(item);
            }
            for (int i = 0; i < globals.players[0].ship.systems.Count; i++)
            {
                SystemMount cur_system_wrapper = globals.players[0].ship.systems[i];
                ShipSystem cur_system = cur_system_wrapper.system;
                Menu.RadialMenuItemText item = null;
                if (cur_system != null)
                {
                    if (cur_system is LevelableItem)
                    {
                        item = new RadialMenuItemAutoSelectableWrapLevelableItem(
                            my_radial_menu_skin,
                            cur_system as LevelableItem,
                            null,
                            my_experience_store);
                        item.BackgroundColor = Color.Yellow;
                        my_experience_menu.AddItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame driver. It applies the debug one-shots, updates the menus and controls, and
        /// shows due info screens. While game objects update, it runs the timer, the wave state
        /// machine, the cutscene and the HUD. Finally it sets the pause flag from menu visibility
        /// and calls the base update.
        /// </summary>
        public override void update()
        {
            globals.counter.value = globals.scenario.score;
            // The level is rebuilt around the player's ship; the displacement computed here is not
            // used by GenerateLevel.
            if (RandomizeLevel)
            {
                displacementAngle = (float)MathHelper.ToRadians((float)globals.rand.Next(0, 359));
                displacement = new Vector3(0f, 0f, 0f);
                displacement.X = -(float)Math.Sin(displacementAngle) * (5000);
                displacement.Z = -(float)Math.Cos(displacementAngle) * (5000);
                RandomizeLevel = false;
                GenerateLevel();
            }
            if (GiveSomeXP)
            {
                my_experience_store.RewardExperiencePoints(1000000);
                GiveSomeXP = false;
            }
            if(SpawnOnePowerup)
            {
                Vector3 inserted_powerup_pos = globals.players[0].ship.Position +
                    new Vector3(
                        (float)globals.rand.NextDouble() * 1000 - 500,
                        0,
                        (float)globals.rand.NextDouble() * 1000 - 500);
                SpawnRandomPowerup(ref inserted_powerup_pos);
                SpawnOnePowerup = false;
            }

            my_action_text_display.Update(globals.gameTime);
            my_experience_menu.Update(globals.gameTime);
            my_pickup_placement_menu.Update(globals.gameTime);
            // Menu keys are ignored during cutscenes, so the skill menu cannot pause the game
            // mid-sequence.
            if (!my_is_cutscene)
            {
                my_special_controls.Update((float)(globals.gameTime.ElapsedGameTime.TotalSeconds));
            }
            CheckForInfoScreens();

            float elapsed_game_time_seconds = (float)(globals.gameTime.ElapsedGameTime.TotalSeconds);
            if (GameLocic.IsGameObjectUpdateEnabled)
            {
                // Keeps counting during cutscenes, while the failure check below runs only after
                // the cutscene ends.
                my_stage_timeout -= TimeSpan.FromSeconds(elapsed_game_time_seconds);

                // The state machine advances only when the player's ship is the single ship left
                // and nothing is queued; the WaitWave countdown also runs only in that situation.
                if (globals.objects.Spaceships.Count == 1 && globals.objects.Spaceships[0].IsPlayer == true && my_next_enemies.Count == 0)
                {
                    switch (my_state)
                    {
                        case SkirmishState.FightWave:
                            // Capital-ship waves 5, 10, 15 and 20 spawn no extra boss. FightBoss
                            // then finds only the player left on the next frame and moves straight
                            // to WaitWave.
                            if (cur_wave != 5 && cur_wave != 10 && cur_wave != 15 && cur_wave != 20)
                            {
                                SpawnBoss();
                                this.my_is_cutscene = true;
                                this.curStep = 0;
                            }
                            ChangeState(SkirmishState.FightBoss);
                            break;
                        case SkirmishState.FightBoss:
                            ChangeState(SkirmishState.WaitWave);
                            break;
                        case SkirmishState.WaitWave:
                            // Counts down by frame time and spawns on the first frame the value is
                            // below zero; for example, 10 seconds at 60 frames per second take
                            // about 601 frames.
                            if (wave_countdown < 0)
                            {
                                SpawnNextWave();
                                ChangeState(SkirmishState.FightWave);
                            }
                            else
                            {
                                wave_countdown -= (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                            }
                            break;
                    }
                }

                // While the cutscene runs, the timeout check and UpdateHUD are skipped.
                if (my_is_cutscene)
                {
                    switch (this.curStep)
                    {
                        // A step of -1 jumps to the end step, clears any remaining subtitle time
                        // and starts the fade-out.
                        case -1:
                            this.curStep = (int)BossCutescene.BC_END;
                            this.remainingSubtitleTime = 0.0f;
                            globals.cutScene.FadeOut();
                            break;
                        case (int)BossCutescene.BC_PREPARE:
                            this.timer = 100;
                            this.curStep++;
                            break;
                        case (int)BossCutescene.BC_START:
                            if (this.timer <= 0)
                            {
                                globals.cutScene.start(true, false, true);
                                this.timer = 3000;
                                this.curStep++;
                            }
                            break;
                        case (int)BossCutescene.BC_MOVE_TO_BOSS:
                            if (this.timer <= 0)
                            {
                                setSubTitle("skirmish_boss_text", 5000.0f);
                                this.curStep++;
                            }
                            // The camera follows the ship at index 1 of the Spaceships list, next
                            // to the player's ship at index 0, aiming just beside it and sitting
                            // behind and above it.
                            moveCameraTarget(globals.objects.Spaceships[1].getDisplacedPosition(new Vector3(-50.0f, 0.0f, 0.0f)), 4.0f, 10.0f);
                            moveCamera(globals.objects.Spaceships[1].getDisplacedPosition(new Vector3(200.0f, 100.0f, 300.0f)), 0.5f, 10.0f);
                            break;
                        case (int)BossCutescene.BC_SHOW_TEXT:
                            if (this.remainingSubtitleTime <= 0.0f)
                            {
                                globals.cutScene.FadeOut();
                                this.curStep++;
                            }
                            moveCameraTarget(globals.objects.Spaceships[1].getDisplacedPosition(new Vector3(-50.0f, 0.0f, 0.0f)), 4.0f, 10.0f);
                            moveCamera(globals.objects.Spaceships[1].getDisplacedPosition(new Vector3(200.0f, 100.0f, 300.0f)), 0.5f, 10.0f);
                            break;
                        case (int)BossCutescene.BC_END:
                            if (!globals.cutScene.isFadingOut)
                            {
                                globals.cutScene.stop();
                                my_is_cutscene = false;
                            }
                            break;
                    }
                }
                else
                {
                    // A run out timer fails the mission only while fighting; the WaitWave pause is
                    // never timed out.
                    if (my_stage_timeout <= TimeSpan.Zero)
                    {
                        switch (my_state)
                        {
                            case SkirmishState.FightBoss:
                            case SkirmishState.FightWave:
                                setMissionFailure(Functions.getString("skirmish_failed_timeout"));
                                break;
                        }
                    }

                    UpdateHUD(elapsed_game_time_seconds);
                }
            }

            // Set after this frame's work, so opening a radial menu freezes game objects, the
            // stage timer and the wave logic from the next frame on.
            GameLocic.IsGameObjectUpdateEnabled = !(my_experience_menu.IsVisible || my_pickup_placement_menu.IsVisible);
            base.update();
        }

        /// <summary>
        /// Reports whether any levelable weapon or system could reach its next level with the XP
        /// now stored; a dead ship always reports false.
        /// </summary>
        private bool CanSomethingBeLeveledUp()
        {
            if (!globals.players[0].ship.isAlive)
            {
                return false;
            }
            for (int i = 0; i < globals.players[0].ship.weapons.Count; i++)
            {
                WeaponMount cur_weapon = globals.players[0].ship.weapons[i];
                if (cur_weapon != null && cur_weapon.weapon != null && cur_weapon.weapon is LevelableItem)
                {
                    LevelableItem item = cur_weapon.weapon as LevelableItem;
                    if (item.GetXPNeededForLevel(item.Level + 1) <= my_experience_store.ExperiencePoints)
                    {
                        return true;
                    }
                }
            }
            for (int i = 0; i < globals.players[0].ship.systems.Count; i++)
            {
                SystemMount cur_system_wrapper = globals.players[0].ship.systems[i];
                if (cur_system_wrapper.system != null && cur_system_wrapper.system is LevelableItem)
                {
                    LevelableItem item = cur_system_wrapper.system as LevelableItem;
                    if (item.GetXPNeededForLevel(item.Level + 1) <= my_experience_store.ExperiencePoints)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Re-enables game-object updates in case a radial menu was open at exit. It then appends a
        /// summary of the run to the player's recent skirmish data before ending the base scenario.
        /// </summary>
        public override void end()
        {
            GameLocic.IsGameObjectUpdateEnabled = true;
            // my_multiplicator is only created in begin, so a scenario that never began records no
            // summary.
            if (this.my_multiplicator != null)
            {
                Player.PlayerData pd = globals.players[0].my_player_data;
                Player.PlayerData.SkirmishData sdata = new Player.PlayerData.SkirmishData();
                sdata.destroyed_enemies = globals.players[0].StatisticsForCurrentMission.destroyed_enemies;
                sdata.duration_in_milliseconds = globals.scenario.timePlayed.TotalMilliseconds;
                sdata.game_begin = this.my_begin_time;
                sdata.game_end = DateTime.Now;
                sdata.final_score = my_points_counter.Value;
                sdata.final_wave = this.my_cur_wave;
                sdata.highest_multiplicator = this.my_multiplicator.HighestFactor;
                pd.my_recent_skirmish_data.Add(sdata);
            }
            base.end();
        }


        /// <summary>
        /// Despite the name, this flag only makes the analytics event in DrawConclusionScreen fire
        /// once per run; the constructor clears it.
        /// </summary>
        bool conclusionSoundPlayed;

        public override void DrawConclusionScreen()
        {
            // Sends time played, kills, wave, XP and score once, on the first frame the conclusion
            // screen is drawn.
            if (!conclusionSoundPlayed)
            {
                Dictionary<string, Object> useranalyseMap = new Dictionary<string, Object>();
                int hours = globals.scenario.timePlayed.Hours;
                int minutes = globals.scenario.timePlayed.Minutes;
                // Whole minutes of play, with seconds dropped; 1 hour 25 minutes gives 85.
                minutes = minutes + (hours * 60);
                useranalyseMap["timeplayed"] = minutes;
                useranalyseMap["kills"] = globals.players[0].StatisticsForCurrentMission.destroyed_enemies;
                useranalyseMap["wave"] = this.cur_wave;
                useranalyseMap["xp"] = my_experience_counter.Value;
                useranalyseMap["score"] = score;

                globals.game.myTracker.track(13, useranalyseMap);
                conclusionSoundPlayed = true;
            }

            Rectangle screen;

            // A 1000 by 600 box scaled by resizeFactor and centred on the screen; the text rows
            // below sit at offsets inside it.
            screen = new Rectangle((int)Math.Round(globals.resX * 0.5f - 500f * globals.resizeFactor), (int)Math.Round(globals.resY * 0.5f - 300f * globals.resizeFactor), (int)Math.Round(1000f * globals.resizeFactor), (int)Math.Round(600f * globals.resizeFactor));
            globals.ForegroundBatch.Draw(globals.textures["Box1_H"], screen, null, new Color(255, 255, 255, 255), 0f, Vector2.Zero, SpriteEffects.None, 0f);

            string hours_string = globals.scenario.timePlayed.Hours.ToString();
            string minutes_string = globals.scenario.timePlayed.Minutes.ToString();
            string seconds_string = globals.scenario.timePlayed.Seconds.ToString();

            // Pads single digits with a zero so the time reads as hh:mm:ss.
            if (hours_string.Length < 2)
            {
                hours_string = "0" + hours_string;
            }
            if (minutes_string.Length < 2)
            {
                minutes_string = "0" + minutes_string;
            }
            if (seconds_string.Length < 2)
            {
                seconds_string = "0" + seconds_string;
            }

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_timeplayed") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 50f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, hours_string + ":" + minutes_string + ":" + seconds_string, new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 50f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_destroyed_enemys") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 110f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, globals.players[0].StatisticsForCurrentMission.destroyed_enemies.ToString(), new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 110f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_accuracy") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 170f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            // Accuracy is hits over shots fired, as a rounded percentage; with no shots fired it
            // shows a text instead of dividing by zero.
            globals.ForegroundBatch.DrawString(globals.Titillium40, (globals.players[0].StatisticsForCurrentMission.projectiles_fired > 0) ? (Math.Round(((float)globals.players[0].StatisticsForCurrentMission.projectiles_hit / (float)globals.players[0].StatisticsForCurrentMission.projectiles_fired * 100f)).ToString() + " %") : Functions.getString("hud_no_shots_fired"), new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 170f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_score") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 230f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, my_points_counter.Value.ToString(), new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 230f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("skirmish_total_xp_gathered") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 290f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);                        
            globals.ForegroundBatch.DrawString(globals.Titillium40, my_experience_store.TotalGatheredExperiencePoints.ToString(), new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 290f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("skirmish_highest_multiplicator") + ":", new Vector2(screen.Left + 50f * globals.resizeFactor, screen.Top + 350f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, my_multiplicator.HighestFactor.ToString(), new Vector2(screen.Left + 500f * globals.resizeFactor, screen.Top + 350f * globals.resizeFactor), Color.White, 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);

            Color heading_color = Color.Blue;
            string heading_text = Functions.getString("hud_skirmish_over");
            // Centred by subtracting half the text width at the same 1.25 * resizeFactor scale it
            // is drawn with.
            globals.ForegroundBatch.DrawString(globals.GothamNights, heading_text, new Vector2(globals.resX * 0.5f - globals.GothamNights.MeasureString(heading_text).X * globals.resizeFactor * 1.25f * 0.5f, screen.Top - 164f * globals.resizeFactor), heading_color, 0f, Vector2.Zero, globals.resizeFactor * 1.25f, SpriteEffects.None, 0.5f);
            
            Vector2 coords = new Vector2(screen.Left + 20, screen.Bottom + 20);
            float scale = 0.65f;
            globals.ForegroundBatch.Draw(globals.textures["key_esc"], coords, null,
                Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            // The hint next to the Esc icon names the destination the scenario returns to, the
            // selection screen for campaign scenarios or the main menu otherwise.
            if (globals.scenario.isCampaignScenario)
            {
                globals.ForegroundBatch.DrawString(globals.Titillium36_hud, Functions.getString("hud_back_selection"),
                    new Vector2(coords.X + (globals.textures["key_esc"].Width + 1),
                        coords.Y + ((globals.textures["key_esc"].Height * 0.5f * scale) -
                            (globals.Titillium36_hud.LineSpacing * 0.5f))), Color.White, 0f,
                    Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            }
            else
            {
                globals.ForegroundBatch.DrawString(globals.Titillium36_hud, Functions.getString("hud_back_main"),
                    new Vector2(coords.X + (globals.textures["key_esc"].Width + 1),
                        coords.Y + ((globals.textures["key_esc"].Height * 0.5f * scale) -
                            (globals.Titillium36_hud.LineSpacing * 0.5f))), Color.White, 0f,
                    Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
            }
        }
    }
}
