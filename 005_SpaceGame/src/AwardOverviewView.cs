/*
 * Shows the award list three entries at a time, with a paging slider, an overall progress line and
 * a back button. Setting CursorPosition re-sorts all awards (achieved first, then by localized
 * name), clamps the cursor and hands the visible slice to the three AwardBox instances.
 * UpdateInput turns pad, keyboard, wheel and slider clicks into cursor moves of three, or returns
 * to the main menu. Update advances the pulse and star animations, and Draw renders boxes, slider,
 * percentage and the trial banner. The award boxes must exist before CursorPosition is first set,
 * because its setter writes into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Scale9Grid;
using Microsoft.Xna.Framework.GamerServices;
using torravan.Awards;

namespace SpaceGame
{
    class AwardOverviewView
    {
        /// <summary>
        /// Nine-slice box texture shared by every AwardBox for both the icon frame and the text
        /// frame.
        /// </summary>
        ScaleGrid my_background_grid;

        SpriteFont my_font;
        SpriteFont my_big_font;

        Button back;

        /// <summary>
        /// Number of award boxes on screen and also the step size of one page move.
        /// </summary>
        const int the_simultaneous_awards_visible = 3;

        int my_cursor_position = 0;
        /// <summary>
        /// Index, in the sorted award list, of the award shown in the top box.
        /// </summary>
        protected int CursorPosition
        {
            get
            {
                return my_cursor_position;
            }
            set
            {
                my_cursor_position = value;
                // The list is rebuilt and sorted on every assignment, so newly achieved awards
                // move to the top the next time the page changes.
                List<Award> awardlist = new List<Award>(globals.award_manager.AwardList);
                awardlist.Sort(
                    delegate(Award a, Award b)
                    {
                        if (a.IsAchieved && !b.IsAchieved) { return -1; }
                        if (a.IsAchieved != b.IsAchieved) { return 1; }
                        return string.Compare(globals.strings["awardname_" + a.ID], globals.strings["awardname_" + b.ID]);
                    }
                );
                // Clamps to the last full page: with 10 awards the largest index is 7, so moving
                // down from 6 gives 9, which becomes 7. The upper clamp is applied before the
                // lower one, so with fewer than three awards the result is 0.
                if (my_cursor_position >= globals.award_manager.AwardList.Count - the_simultaneous_awards_visible)
                {
                    my_cursor_position = globals.award_manager.AwardList.Count - the_simultaneous_awards_visible;
                }
                if (my_cursor_position < 0)
                {
                    my_cursor_position = 0;
                }


                // Fills the boxes from the clamped start; box i shows sorted award i + cursor.
                for (int i = 0; i < my_award_boxes.Length; i++)
                {
                    my_award_boxes[i].Award = awardlist[i + my_cursor_position];
                }
            }
        }

        /// <summary>
        /// Returns true only if the clamped position actually changed. With 10 awards, moving up
        /// from 7 gives 4, then 1, then -2, which clamps to 0; the next call stays at 0 and returns
        /// false.
        /// </summary>
        public bool MoveCursorUp()
        {
            int oldpos = CursorPosition;
            CursorPosition -= the_simultaneous_awards_visible;
            return oldpos != CursorPosition;
        }
        /// <summary>
        /// Same as MoveCursorUp in the other direction; from the last page the clamp keeps the
        /// value, so it returns false and no click sound plays.
        /// </summary>
        public bool MoveCursorDown()
        {
            int oldpos = CursorPosition;
            CursorPosition += the_simultaneous_awards_visible;
            return oldpos != CursorPosition;
        }
        /// <summary>
        /// Resets to the first page and re-sorts, so each time the view opens it reflects the
        /// current achieved state.
        /// </summary>
        public void OnShow()
        {
            CursorPosition = 0;
        }

        /// <summary>
        /// Builds an AwardEncryption from the in-game report reason, the first player's gamertag
        /// and the award manager's achievement info, and returns its encoded text. Needs players[0]
        /// to exist and its Gamer to be a Gamer.
        /// </summary>
        public string AwardCode
        {
            get 
            { 
                AwardEncryption ae = new AwardEncryption((byte)AwardEncryption.ReportReason.InGame, ((Gamer)globals.players[0].Gamer).Gamertag, globals.award_manager.AchieveInfo);
                return ae.EncodedData;
            }
        }


        AwardBox[] my_award_boxes;

        /// <summary>
        /// Each of these four helpers treats the left thumbstick and the D-pad as the same
        /// direction.
        /// </summary>
        bool WasAnyUpButtonPressed()
        {
            return globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickUp) || globals.input_mediator.WasButtonPressed(Buttons.DPadUp);
        }
        bool WasAnyDownButtonPressed()
        {
            return globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickDown) || globals.input_mediator.WasButtonPressed(Buttons.DPadDown);
        }
        bool WasAnyLeftButtonPressed()
        {
            return globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickLeft) || globals.input_mediator.WasButtonPressed(Buttons.DPadLeft);
        }
        bool WasAnyRightButtonPressed()
        {
            return globals.input_mediator.WasButtonPressed(Buttons.LeftThumbstickRight) || globals.input_mediator.WasButtonPressed(Buttons.DPadRight);
        }
        /// <summary>
        /// Handles at most one action per call, because the branches form an else-if chain. Back or
        /// cancel wins first, then paging right or left, then wheel changes, and only when none of
        /// these apply is the left mouse button checked against the slider.
        /// </summary>
        public void UpdateInput()
        {
            // Runs first so a mouse click on the back button can raise ClickBack in the same
            // frame.
            back.UpdateInput();
            if (globals.input_mediator.WasButtonPressed(Buttons.B) || globals.input_mediator.WasKeyPressed(globals.myMap.MenuCancel))
            {
                MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
                globals.players[0].AsyncSaveData();
                globals.audioManager.PlayMenuAcceptCue();
            }
            else if (WasAnyRightButtonPressed() || globals.input_mediator.WasButtonPressed(Buttons.RightShoulder) || globals.input_mediator.WasKeyPressed(globals.myMap.MenuRight))
            {
                if (MoveCursorDown())
                {
                    globals.audioManager.PlayMenuClickCue();
                }
            }
            else if (WasAnyLeftButtonPressed() || globals.input_mediator.WasButtonPressed(Buttons.LeftShoulder) || globals.input_mediator.WasKeyPressed(globals.myMap.MenuLeft))
            {
                if (MoveCursorUp())
                {
                    globals.audioManager.PlayMenuClickCue();
                }
            }
            else if (curMouseWheel > globals.curMouseState.ScrollWheelValue)
            {
                curMouseWheel = globals.curMouseState.ScrollWheelValue;
                if (MoveCursorUp())
                {
                    globals.audioManager.PlayMenuClickCue();
                }

            }
            else if (curMouseWheel < globals.curMouseState.ScrollWheelValue)
            {
                curMouseWheel = globals.curMouseState.ScrollWheelValue;
                if (MoveCursorDown())
                {
                    globals.audioManager.PlayMenuClickCue();
                }
            }
            else
            {
                if (globals.curMouseState.LeftButton == ButtonState.Pressed)
                {
                    Vector2 ms = new Vector2(globals.curMouseState.X, globals.curMouseState.Y);
                    Texture2D texbar = globals.textures["AwardSliderBackground"];
                    Texture2D texind = globals.textures["AwardSliderIndicator"];
                    // Hit-tests the slider indicator at every start index it could show. Positions
                    // use integer i / 3, so indices 0 to 2 share one spot, 3 to 5 the next, each
                    // 54 px apart. Because the loop keeps going, the last matching index wins:
                    // clicking the second spot with enough awards selects 5.
                    for (int i = 0; i < globals.award_manager.AwardList.Count - the_simultaneous_awards_visible; ++i)
                    {
                        Vector2 pos = new Vector2(9, -7) + new Vector2((globals.resX - texbar.Width) * 0.5f, globals.resY * 0.77f) + new Vector2((i / 3) * 54 - 15, 0);
                        if (ms.Y > pos.Y && ms.Y < pos.Y + texind.Height && ms.X > pos.X && ms.X < pos.X + texind.Width)
                        {
                            my_cursor_position = i;
                            CursorPosition = i;

                            // mouseispressed keeps the click cue to once per press while the
                            // button is held and dragged over the slider.
                            if (!mouseispressed)
                            {
                                globals.audioManager.PlayMenuClickCue();
                            }
                            mouseispressed = true;
                        }
                    }
                }
                else if (globals.curMouseState.LeftButton == ButtonState.Released)
                {
                    mouseispressed = false;
                }
            }
        }

        /// <summary>
        /// Creates the three boxes before setting CursorPosition, because the setter assigns awards
        /// into my_award_boxes.
        /// </summary>
        public AwardOverviewView()
        {
            my_background_grid = new ScaleGrid(globals.content.Load<Texture2D>("content/textures/scaleable_box"));
            
            my_font = globals.Titillium22;
            my_big_font = globals.Titillium34;

            my_award_boxes = new AwardBox[the_simultaneous_awards_visible];
            // Boxes start at 30% of screen height and are spaced 110 px apart, leaving 10 px
            // between the 100 px frames. Their X is kept but not used for drawing, which centers
            // on resX instead.
            Vector2 positionstart = new Vector2(600-270, globals.resY * 0.3f);
            for (int i = 0; i < my_award_boxes.Length; i++)
            {
                my_award_boxes[i] = new AwardBox(my_background_grid, new Vector2(0, i * 110) + positionstart, my_font);
            }
            CursorPosition = 0;

            // The back button takes only its Y from this title-safe calculation; horizontally it
            // is a 200 px wide button centered on the screen.
            Point curpos = new Point(
                (int)System.Math.Round((globals.TitleSafe.Right - 100 - (globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30 + globals.textures["Button_A"].Width + 15) * globals.resizeFactor)),

                globals.TitleSafe.Bottom - (int)System.Math.Round((globals.textures["Button_A"].Height + 30) * globals.resizeFactor));
            back = new Button(new Rectangle((int)(globals.resX * 0.5f) - 100, curpos.Y, 200, 50), Functions.getString("common_back"), globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"]);
            back.myFont = globals.Titillium40;
            back.Click += new Button.ButtonClickedListener(ClickBack);

            // Starts from the current wheel value so scrolling done before the view was created
            // does not page it.
            curMouseWheel = globals.curMouseState.ScrollWheelValue;
        }
        /// <summary>
        /// Same effect as pressing B or cancel: returns to the main menu, starts an asynchronous
        /// save of the first player's data and plays the accept cue.
        /// </summary>
        public void ClickBack(object sender, EventArgs Args)
        {
            MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
            globals.players[0].AsyncSaveData();
            globals.audioManager.PlayMenuAcceptCue();
        }
        /// <summary>
        /// Orders achieved awards before unachieved ones, then by localized award name, the same
        /// ordering the CursorPosition setter applies.
        /// </summary>
        static Comparison<Award> az = (Award a, Award b)=>{
            if (a.IsAchieved && !b.IsAchieved) { return -1; }
            if (a.IsAchieved != b.IsAchieved) { return 1; }
            return string.Compare(globals.strings["awardname_" + a.ID], globals.strings["awardname_" + b.ID]);
        };
        public void Draw(SpriteBatch into)
        {
            for (int i = 0; i < my_award_boxes.Length; i++)
            {
                my_award_boxes[i].Draw(into);
            }

            Texture2D texbar = globals.textures["AwardSliderBackground"];
            Texture2D texind = globals.textures["AwardSliderIndicator"];
            int acount = globals.award_manager.AwardList.Count;
            // The indicator below is drawn using the integer step my_cursor_position / 3, so it
            // moves 54 px per page.
            float fac = (float)(my_cursor_position) / (float)(acount - the_simultaneous_awards_visible - 1);

            float from_y = globals.resY * 0.77f;

            into.Draw(texbar, new Vector2((globals.resX - texbar.Width) * 0.5f, from_y), Color.White);
            into.Draw(texind, new Vector2(9, -7) + new Vector2((globals.resX - texbar.Width) * 0.5f, from_y) + new Vector2((my_cursor_position / 3) * 54 - 15, 0), Color.White);


            const int desc_y = 50;
            const int line_y = 620 - desc_y;

            // Share of unlocked awards as a percentage: 4 of 16 gives 25. The format string
            // receives the percentage, the unlocked count and the total, in that order.
            float perc = (float)globals.award_manager.NumUnlockedAwards / (float)globals.award_manager.AwardCount * 100;
            string percstring = String.Format(globals.strings["award_progress"], perc, globals.award_manager.NumUnlockedAwards, globals.award_manager.AwardCount);

            // The half-size origin is truncated to whole pixels so the centered text lands on
            // integer positions.
            Vector2 percentage_size = my_big_font.MeasureString(percstring) * 0.5f;
            percentage_size.X = (int)percentage_size.X;
            percentage_size.Y = (int)percentage_size.Y;


            into.DrawString(my_big_font, percstring, new Vector2(globals.resX / 2, globals.resY * 0.22f), Color.White, 0, percentage_size, 1, SpriteEffects.None, 0);

            back.Draw();

            // The trial notice is drawn in red at screen center, rotated by -45 degrees. Its scale
            // is 1 + cos(my_time)^20, which stays near 1 most of the time and briefly reaches 2
            // when my_time is near 0 or pi, so it pulses twice per 2 pi cycle.
            if (globals.isTrial)
            {
                string trialstr = globals.strings["award_unlocked_when_full_game"];
                Vector2 size = my_font.MeasureString(trialstr) * 0.5f;
                size.X = (float)System.Math.Floor(size.X);
                size.Y = (float)System.Math.Floor(size.Y);
                into.DrawString(
                    my_font, 
                    trialstr,
                    new Vector2(globals.resX / 2, globals.resY * 0.5f), 
                    Color.Red, -45/180.0f * (float)Math.PI,
                    size, 1.0f + (float)System.Math.Pow(System.Math.Cos(my_time), 20), 
                    SpriteEffects.None, 0.0f
                );
            }
        }
        /// <summary>
        /// Right-aligns an icon and its label against the title-safe right edge, shifted left by
        /// right_offset and scaled by resizeFactor. The icon starts (text width + 30 + icon width +
        /// 15) scaled px from that edge. The text starts (text width + 30) scaled px from it, so
        /// there is a 15 px gap after the icon and a 30 px margin after the text.
        /// </summary>
        void DrawButton(Texture2D button_text, string desc, int right_offset)
        {
            Point curpos = new Point(
                (int)System.Math.Round((globals.TitleSafe.Right - right_offset - (globals.Titillium40.MeasureString(desc).X + 30 + globals.textures["Button_A"].Width + 15) * globals.resizeFactor)),

                globals.TitleSafe.Bottom - (int)System.Math.Round((button_text.Height + 30) * globals.resizeFactor));
            globals.ForegroundBatch.Draw(button_text,

                new Rectangle((int)curpos.X, (int)curpos.Y, (int)System.Math.Round(button_text.Width * globals.resizeFactor), (int)System.Math.Round(button_text.Height * globals.resizeFactor))
                , null, new Color((byte)255, (byte)255, (byte)255, (byte)255), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);

            globals.ForegroundBatch.DrawString(globals.Titillium40, desc,

                new Vector2(-right_offset + globals.TitleSafe.Right - (int)System.Math.Round((globals.Titillium40.MeasureString(desc).X + 30) * globals.resizeFactor), curpos.Y + 10 * globals.resizeFactor),

                new Color(192, 192, 192, 255), 
                0.0f, Vector2.Zero,
                globals.resizeFactor, SpriteEffects.None, 0.5f);
        }


        bool mouseispressed = false;
        float curMouseWheel = 0;

        float my_time = 0;
        public void Update(float delta_time)
        {
            // my_time is wrapped at 2 pi to keep the float small. Because cosine is periodic, the
            // trial pulse is unaffected.
            my_time += delta_time;
            if (my_time > (float)Math.PI * 2)
            {
                my_time -= (float)Math.PI * 2;
            }
            for (int i = 0; i < my_award_boxes.Length; i++)
            {
                my_award_boxes[i].Update(delta_time);
            }
        }



        /// <summary>
        /// One award row: a square frame holding the star and a wide frame holding the name and the
        /// wrapped description. It also holds the timers for the star's spin and its first-seen
        /// fade-in.
        /// </summary>
        class AwardBox
        {
            ScaleGrid my_background_grid;
            Vector2 my_position;
            SpriteFont my_font;
            Award my_award;
            LayoutedText my_award_desc;
            /// <summary>
            /// animation timer where 0..1 is one rotation
            /// </summary>
            float my_rotation_time = 0;

            /// <summary>
            /// 100% animation being when rotation and enlarging has stopped (has resulted in larger than default size)
            /// </summary>
            float my_animation = 0;
            /// <summary>
            /// Assigning an award looks up its localized name and description, fills in capped
            /// progress counts for the listed progress awards, and converts literal backslash-n
            /// sequences into line breaks. It also decides whether the star intro animation should
            /// play.
            /// </summary>
            public Award Award
            {
                get
                {
                    return my_award;
                }
                set
                {
                    my_award = value;

                    string my_award_id = my_award.ID;
                    my_award_name = globals.strings["awardname_" + my_award_id];

                    string desc = globals.strings["awarddesc_" + my_award_id];

                    // Progress is formatted only when a first player exists. Counts are capped at
                    // the award's limit: 250 skirmish kills show as 100 for skirmish100beaten, and
                    // mission progress is shown out of 11.
                    if (globals.players.Count > 0 && globals.players[0] != null)
                    {
                        if (my_award_id == "allmissionscompleted")
                        {
                            var count = System.Math.Min(11, globals.players[0].my_player_data.mission_progression);
                            desc = string.Format(desc, count, 11);
                        }
                        else if (my_award_id == "skirmish100beaten")
                        {
                            var count = System.Math.Min(100, globals.players[0].my_player_data.total_destroyed_enemies_in_skirmish);
                            desc = string.Format(desc, count);
                        }
                        else if (my_award_id == "skirmish1000beaten")
                        {
                            var count = System.Math.Min(1000, globals.players[0].my_player_data.total_destroyed_enemies_in_skirmish);
                            desc = string.Format(desc, count);
                        }
                        else if (my_award_id == "skirmish10000beaten")
                        {
                            var count = System.Math.Min(10000, globals.players[0].my_player_data.total_destroyed_enemies_in_skirmish);
                            desc = string.Format(desc, count);
                        }
                        else if (my_award_id == "1mhits")
                        {
                            var count = System.Math.Min(10000L, globals.players[0].my_player_data.total_projectiles_hit);
                            desc = string.Format(desc, count);
                        }
                        else if (my_award_id == "10mhits")
                        {
                            var count = System.Math.Min(100000L, globals.players[0].my_player_data.total_projectiles_hit);
                            desc = string.Format(desc, count);
                        }
                        else if (my_award_id == "100mhits")
                        {
                            var count = System.Math.Min(1000000L, globals.players[0].my_player_data.total_projectiles_hit);
                            desc = string.Format(desc, count);
                        }
                    }

                    desc = desc.Replace("\\n", "\n");
                    
                    my_award_desc.Text = desc;

                    // Only the first assignment of an unnoticed award restarts the intro. The
                    // award is then marked noticed, so later page changes show the star already
                    // settled.
                    if (!my_award.WasNoticed)
                    {
                        my_animation = 0;
                        my_award.WasNoticed = true;
                    }
                    else
                    {
                        my_animation = 1.0f;
                    }
                }
            }
            const int the_traumaticstritch = 310;
            public Vector2 Position
            {
                get
                {
                    return my_position;
                }
                set
                {
                    // Stores whole-pixel coordinates. The description area is placed 135 px right
                    // of the icon frame's left edge and 35 px below the top, sized 460 by 60, with
                    // its X derived from resX rather than from the position.
                    my_position = new Vector2((int)value.X, (int)value.Y);
                    my_award_desc.LayoutRectangle = new Rectangle((int)(globals.resX * 0.5f) - the_traumaticstritch + 135, (int)my_position.Y + 35, 460, 60);
                }
            }
            string my_award_name = "???";

            public AwardBox(ScaleGrid background_grid, Vector2 position, SpriteFont font)
            {
                my_background_grid = background_grid;
                my_font = font;
                
                // The description must exist before Position is assigned, because the Position
                // setter writes its LayoutRectangle.
                my_award_desc = new LayoutedText(my_font);
                my_award_desc.VerticalAlign = LayoutedText.TextAlignV.Top;
                my_award_desc.HorizontalAlign = LayoutedText.TextAlignH.Left;

                Position = position;
            }
            public void Draw(SpriteBatch into)
            {
                // Achieved awards get turquoise frames, others white.
                Color col = my_award.IsAchieved ? Color.Turquoise : Color.White;
                my_background_grid.Draw(into, new Rectangle((int)(globals.resX * 0.5f) - the_traumaticstritch, (int)my_position.Y, 100, 100), col);
                my_background_grid.Draw(into, new Rectangle((int)(globals.resX * 0.5f) - the_traumaticstritch + 120, (int)my_position.Y, 500, 100), col);

                into.DrawString(my_font, my_award_name, new Vector2((int)(globals.resX * 0.5f) - the_traumaticstritch, (int)my_position.Y) + new Vector2(135, 10), Color.Orange);
                my_award_desc.Draw(into);
                Texture2D star = globals.textures["AwardStar"];
                if (my_award.IsAchieved)
                {
                    // At my_animation 0 the star is drawn ten times its size and fully
                    // transparent. At 1 it is normal size and opaque, so it shrinks into place
                    // while fading in, rotating about its center.
                    float scale_add = (1 - my_animation) * 9 + 1;
                    Color star_color = new Color(Color.White, my_animation);
                    into.Draw(star, new Vector2((int)(globals.resX * 0.5f) - the_traumaticstritch + 50, (int)my_position.Y + 50), null, star_color, my_rotation_time * (float)Math.PI * 2, new Vector2(star.Width * 0.5f, star.Height * 0.5f), scale_add, SpriteEffects.None, 0);
                }
            }

            public void Update(float delta_time)
            {
                // Rotation runs at 0.3 turns per second, about 3.3 s per turn, wrapping past 1 and
                // never stopping. The intro runs at 2 per second, reaching 1 after half a second
                // and then holding there.
                my_rotation_time += delta_time * .3f;
                my_animation += delta_time * 2;
                if (my_animation > 1)
                {
                    my_animation = 1;
                }
                if (my_rotation_time > 1)
                {
                    my_rotation_time -= 1;
                }
            }
        }
    }
}
