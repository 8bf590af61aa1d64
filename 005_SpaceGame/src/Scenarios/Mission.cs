/*
 * Builds numbered missions on top of Scenario. The mission index set in the protected constructor
 * drives the localized title key, the player's presence entry, the completion award key and the
 * tracker data. begin and end push and pop that presence entry on player 0's PresenceManager, so
 * the two calls must pair up to keep the stack balanced. On success, player progress and awards
 * are recorded before the base class handling runs. DrawConclusionScreen renders the results panel
 * on every call, but plays the result cue and sends tracking data only on its first call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame.Scenarios
{
    /// <summary>
    /// Subclasses supply the mission index; the constructor is protected, so Mission is only built
    /// through them.
    /// </summary>
    class Mission : Scenario
    {
        protected Mission(int mission_index)
        {
            my_mission_index = mission_index;
            // MissionState._Mission is cast to GamerPresenceMode, and the mission index is carried
            // as the accompanying value.
            my_presence_mode = new PresenceModeManager.PresenceMode() { mode = (GamerPresenceMode)PresenceModeManager.MissionState._Mission, value = mission_index };
            // The index is formatted with two digits, so mission 3 looks up "mission03_name" in
            // globals.strings.
            title = globals.strings[string.Format("mission{0:00}_name", my_mission_index)];
        }

        public override void setMissionSuccess()
        {
            // Achieve!
            globals.players[0].SetMissionFinished(my_mission_index);
            // The award key uses the same two-digit index, e.g. "mission07completion" for index 7.
            globals.award_manager.AchieveAward(string.Format("mission{0:00}completion", my_mission_index));
            // The guard skips the accuracy check, and its division, when no projectile was fired.
            if ( globals.players[ 0 ].StatisticsForCurrentMission.projectiles_fired > 0 )
            {
                float accuracy = ( float )globals.players[ 0 ].StatisticsForCurrentMission.projectiles_hit / ( float )globals.players[ 0 ].StatisticsForCurrentMission.projectiles_fired;
                // Accuracy is hits over shots as a fraction: 4 hits from 50 shots gives 0.08,
                // which is below 0.1, so the under-10-percent award is granted.
                if ( accuracy < 0.1f )
                {
                    globals.award_manager.AchieveAward( "missionprecisionunder10pct" );
                }

            }
            // Base success handling runs only after the awards are recorded.
            base.setMissionSuccess();
        }


        /// <summary>
        /// Index used in every string key built here and sent to the tracker.
        /// </summary>
        private int my_mission_index;

        /// <summary>
        /// Passed by ref to PushPresenceMode in begin.
        /// </summary>
        PresenceModeManager.PresenceMode my_presence_mode;

        public override void begin()
        {
            // Pushed before base.begin, and popped in end before base.end, so the two mirror each
            // other.
            globals.players[ 0 ].PresenceManager.PushPresenceMode( ref my_presence_mode );
            base.begin();
        }

        public override void end()
        {
            globals.players[ 0 ].PresenceManager.PopPresenceMode();
            base.end();
        }

        /// <summary>
        /// The mission has been completed, draw stats and such.
        /// </summary>
        public override void DrawConclusionScreen()
        {
            // conclusionSoundPlayed makes the cue and the tracking call happen once rather than on
            // every draw; it is set true at the end of this block.
            if (!conclusionSoundPlayed)
            {
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                if (globals.missionState != globals.MissionState._Success)
                {
                    // Cue names end in the numeric language value, so each language has its own
                    // cue.
                    globals.audioManager.PlayCue("mission_failed_" + (int)globals.language);
                    // ConclusionID is 0 for any state other than success, and 1 for success.
                    parameter["ConclusionID"] = 0;
                }
                else
                {
                    globals.audioManager.PlayCue("mission_successful_" + (int)globals.language);
                    parameter["ConclusionID"] = 1;
                }
                parameter["levelid"] = my_mission_index;
                // Time played is sent in whole minutes. TimeSpan.Hours and Minutes are components,
                // so 1 h 25 min 40 s gives 60 + 25 = 85, with seconds dropped and any whole days
                // ignored.
                int timeplayed_hours = globals.scenario.timePlayed.Hours;
                int timeplayed_minutes = globals.scenario.timePlayed.Minutes;
                timeplayed_minutes += timeplayed_hours * 60;
                parameter["timeplayed"] = timeplayed_minutes;
                parameter["kills"] = globals.players[0].StatisticsForCurrentMission.destroyed_enemies;
                parameter["projectilesfired"] = globals.players[0].StatisticsForCurrentMission.projectiles_fired;

                // Event 12 and these parameter names are passed to the tracker as they stand.
                globals.game.myTracker.track(12,parameter);
                conclusionSoundPlayed = true;
            }

            // The panel is 1000 × 600 units scaled by resizeFactor and centered on screen. At
            // resizeFactor 1 on a 1280 × 720 screen it spans x 140–1140 and y 60–660.
            Rectangle destRectangle = new Rectangle(
                                    (int)Math.Round(globals.resX * 0.5f - 500 * globals.resizeFactor),
                                    (int)Math.Round(globals.resY * 0.5f - 300 * globals.resizeFactor),
                                    (int)Math.Round(1000 * globals.resizeFactor),
                                    (int)Math.Round(600 * globals.resizeFactor));

            globals.ForegroundBatch.Draw(globals.textures["Box1_H"],
                                            destRectangle,
                                            null,
                                            new Color(255, 255, 255, 255),
                                            0,
                                            Vector2.Zero,
                                            SpriteEffects.None,
                                            0);

            // Each component is padded to two digits, so 1 h 5 min 9 s reads "01:05:09".
            string hours = globals.scenario.timePlayed.Hours.ToString();
            string minutes = globals.scenario.timePlayed.Minutes.ToString();
            string seconds = globals.scenario.timePlayed.Seconds.ToString();

            if (hours.Length < 2) hours = "0" + hours;
            if (minutes.Length < 2) minutes = "0" + minutes;
            if (seconds.Length < 2) seconds = "0" + seconds;


            // Rows sit 50, 110, 170 and 240 scaled units below the panel top. Labels are placed 50
            // units and values 500 units from its left edge.
            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_timeplayed") + ":",
                                                new Vector2(destRectangle.Left + 50 * globals.resizeFactor, destRectangle.Top + 50 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
                                                0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, hours + ":" + minutes + ":" + seconds,
                                                new Vector2(destRectangle.Left + 500 * globals.resizeFactor, destRectangle.Top + 50 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_destroyed_enemys") + ":",
                                                new Vector2(destRectangle.Left + 50 * globals.resizeFactor, destRectangle.Top + 110 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, globals.players[0].StatisticsForCurrentMission.destroyed_enemies.ToString(),
                                                new Vector2(destRectangle.Left + 500 * globals.resizeFactor, destRectangle.Top + 110 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_accuracy") + ":",
                                                new Vector2(destRectangle.Left + 50 * globals.resizeFactor, destRectangle.Top + 170 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);
            // Accuracy is shown as a rounded percentage, e.g. 7 hits from 9 shots gives 77.8 and
            // displays "78 %". With no shots fired, a localized message replaces it and the
            // division is skipped.
            globals.ForegroundBatch.DrawString(globals.Titillium40, 
                                                globals.players[0].StatisticsForCurrentMission.projectiles_fired > 0 ?
                                                    Math.Round((float)globals.players[0].StatisticsForCurrentMission.projectiles_hit /
                                                     (float)globals.players[0].StatisticsForCurrentMission.projectiles_fired * 100).ToString() + " %" :
                                                    Functions.getString("hud_no_shots_fired"),
                                                new Vector2(destRectangle.Left + 500 * globals.resizeFactor, destRectangle.Top + 170 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, Functions.getString("hud_score") + ":",
                                                new Vector2(destRectangle.Left + 50 * globals.resizeFactor, destRectangle.Top + 240 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);
            globals.ForegroundBatch.DrawString(globals.Titillium40, globals.scenario.score.ToString(),
                                                new Vector2(destRectangle.Left + 500 * globals.resizeFactor, destRectangle.Top + 240 * globals.resizeFactor),
                                                Color.White,
                                                0,
                                                Vector2.Zero,
                                                globals.resizeFactor,
                                                SpriteEffects.None,
            0.5f);
            
            // Green headline for success, red for every other state.
            Color msgcolor = globals.missionState == globals.MissionState._Success ? Color.LimeGreen : Color.Red;
            string msg = globals.missionState == globals.MissionState._Success ? Functions.getString("hud_mission_successful") : Functions.getString("hud_mission_failed");
            // The headline is drawn at 1.25 × resizeFactor, so its measured width is scaled the
            // same way before being halved to center it on screen. It sits 164 scaled units above
            // the panel.
            globals.ForegroundBatch.DrawString(globals.GothamNights, msg,
                    new Vector2(globals.resX * 0.5f - globals.GothamNights.MeasureString( msg ).X * globals.resizeFactor * 1.25f * 0.5f,
                                destRectangle.Top - 164 * globals.resizeFactor), 
                    msgcolor, 0, Vector2.Zero, globals.resizeFactor * 1.25f, SpriteEffects.None, 0.5f);

            if (globals.missionState != globals.MissionState._Success)
            {
                // On failure the game-over reason is wrapped to 900 scaled units. Each line is
                // placed 45 units below the previous one, starting 330 units into the panel.
                List<string> temp = Functions.formatString(globals.Titillium40, globals.scenario.gameOverReason,
                (int)Math.Round(900 * globals.resizeFactor));
                for (int m = 0; m < temp.Count; m++)
                {
                    globals.ForegroundBatch.DrawString(globals.Titillium40, temp[m],
                        new Vector2(destRectangle.Left + 50 * globals.resizeFactor,
                            destRectangle.Top + (m * 45 + 330) * globals.resizeFactor), Color.Silver, 0, Vector2.Zero,
                        globals.resizeFactor, SpriteEffects.None, 0.5f);
                }
            }
            // The escape-key hint sits 20 pixels right of and below the panel's bottom-left
            // corner; this offset is not scaled.
            Vector2 headerpos = new Vector2(destRectangle.Left + 20, destRectangle.Bottom + 20);

            float header_scale = 0.65f;
            // The key icon is drawn at a fixed scale of 0.65, independent of resizeFactor.
            globals.ForegroundBatch.Draw(
                            globals.textures["key_esc"],
                            headerpos,
                            null,
                            Color.White,
                            0,
                            Vector2.Zero,
                            header_scale,
                            SpriteEffects.None,
                            0);
            // back to campagne
            if (globals.scenario.isCampaignScenario)
            {
                // The text is placed right of the icon and vertically centered on its scaled
                // height by subtracting half the font's line spacing. Campaign scenarios show
                // hud_back_selection, and all others show hud_back_main.
                globals.ForegroundBatch.DrawString(globals.Titillium36_hud,
                                    Functions.getString("hud_back_selection"),
                                    new Vector2(headerpos.X + globals.textures["key_esc"].Width + 1,
                                                headerpos.Y + globals.textures["key_esc"].Height * 0.5f * header_scale - globals.Titillium36_hud.LineSpacing * 0.5f),
                                    Color.White,
                                    0,
                                    Vector2.Zero,
                                    globals.resizeFactor,
                                    SpriteEffects.None,
                                    0.5f);

            }
            else
            {
                globals.ForegroundBatch.DrawString(globals.Titillium36_hud,
                                Functions.getString("hud_back_main"),
                                new Vector2(headerpos.X + globals.textures["key_esc"].Width + 1,
                                            headerpos.Y + globals.textures["key_esc"].Height * 0.5f * header_scale - globals.Titillium36_hud.LineSpacing * 0.5f),
                                Color.White,
                                0,
                                Vector2.Zero,
                                globals.resizeFactor,
                                SpriteEffects.None,
                                0.5f);
            }
        }
    }
}
