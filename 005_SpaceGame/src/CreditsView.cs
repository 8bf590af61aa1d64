/*
 * Plays a credits roll that shows one group of names at a time, fading each group in and out, and
 * lets the player skip ahead or return to the main menu. The nested Credits, CreditsGroup and
 * Credit classes hold the data, which the caller assigns through ShowCredits before calling
 * OnShow. OnShow starts at the first group. Update counts the group's display time down and moves
 * to the next group, wrapping to the first after the last, while Draw derives the fade from the
 * same countdown. UpdateInput and the back button's Click handler both lead back to the menu.
 */
using System;
using System.Collections.Generic;
using MapSerializing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class CreditsView
    {
        /// <summary>
        /// Fonts for the group headline and the list of names; both must be set before the
        /// constructor runs, since it builds the text layouts from them.
        /// </summary>
        public class CreditsViewSkin
        {
            public SpriteFont HeadlineFont;
            public SpriteFont TextFont;
        }

        CreditsView.Credits my_credits;
        CreditsView.CreditsViewSkin my_skin;
        Button back;
        Func<String, String> my_translator_function;

        /// <summary>
        /// Index of the group on screen; OnShow sets it to -1 so that the first BeginShowNextGroup
        /// lands on index 0.
        /// </summary>
        int my_currently_shown_group = 0;
        /// <summary>
        /// Remaining display time of the current group, in the unit of Update's delta_time; it
        /// drives both the switch to the next group and the fade.
        /// </summary>
        float my_group_countdown = 0;
        /// <summary>
        /// Full display time the countdown started from, kept so that elapsed time can be derived
        /// as original minus remaining.
        /// </summary>
        float my_original_group_countdown;
        LayoutedText my_headline_text;
        LayoutedText my_credits_text;

        public CreditsView(CreditsViewSkin skin, Func<String, String> group_name_translator)
        {
            my_skin = skin;
            my_translator_function = group_name_translator;
            my_credits_text = new LayoutedText(my_skin.TextFont);
            my_headline_text = new LayoutedText(my_skin.HeadlineFont);
            // The names fill the whole screen area and are centered both ways; the headline
            // rectangle set below is replaced in BeginShowNextGroup once the bounds of the names
            // are known.
            my_credits_text.LayoutRectangle = new Rectangle(0, 0, globals.resX, globals.resY);
            my_credits_text.HorizontalAlign = LayoutedText.TextAlignH.Center;
            my_credits_text.VerticalAlign = LayoutedText.TextAlignV.Middle;
            my_headline_text.LayoutRectangle = new Rectangle(0, 150, globals.resX, 200);
            my_headline_text.HorizontalAlign = LayoutedText.TextAlignH.Center;
            my_headline_text.VerticalAlign = LayoutedText.TextAlignV.Top;


            // Only the Y of this point is used below: it lifts the button above the title-safe
            // bottom edge by the Button_A texture height plus 30, scaled by resizeFactor.
            Point saveBackPosition = new Point((int)Math.Round(((globals.TitleSafe.Right - 100) - ((globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30 +
                          globals.textures["Button_A"].Width + 15)) * globals.resizeFactor)),
                            globals.TitleSafe.Bottom - (int)Math.Round(((globals.textures["Button_A"].Height + 30)*globals.resizeFactor)));

            // The back button is 200 by 50 and centered horizontally.
            back = new Button(new Rectangle((int)(0.5 * globals.resX) - 100, saveBackPosition.Y, 200, 50), Functions.getString("common_back"),
                globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            back.myFont = globals.Titillium40;

            back.Click += ClickBack;
        }

        /// <summary>
        /// Called when the back button is cicked.
        /// </summary>
        public void ClickBack(object sender, EventArgs Args)
        {
            MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
            globals.audioManager.PlayMenuAcceptCue();
        }


        /// <summary>
        /// Called every frame to handle user input.
        /// </summary>
        public void UpdateInput()
        {
            back.UpdateInput();

            // Cancel leaves the same way the back button does; the return keeps a confirm input in
            // the same frame from also skipping.
            if (globals.input_mediator.WasButtonPressed(Buttons.B) || globals.input_mediator.WasKeyPressed(globals.myMap.MenuCancel))
            {
                MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
                globals.audioManager.PlayMenuAcceptCue();
                return;
            }
            // The mouse test counts only a fresh click: pressed now but released in the previous
            // frame.
            if (globals.input_mediator.WasButtonPressed(Buttons.A) || globals.input_mediator.WasKeyPressed(globals.myMap.MenuOK) ||
                                          globals.curMouseState.LeftButton == ButtonState.Pressed && globals.oldMouseState.LeftButton == ButtonState.Released)
            {
                SkipCurrentCredits();
            }
        }

		/// <summary>
		/// Precondition: ShowCredits must hold at least one group, because BeginShowNextGroup takes
		/// the index modulo GroupCount.
		/// </summary>
		public void OnShow()
		{
            my_currently_shown_group = -1;
            BeginShowNextGroup();
		}

        public Credits ShowCredits
        {
            get
            {
                return my_credits;
            }
            set
            {
                my_credits = value;
            }
        }

        /// <summary>
        /// Advances to the next group, wrapping around, and sets its text and timing. Display time
        /// is 0.25 per name plus 3, so a group of 8 names stays 8 × 0.25 + 3 = 5 units, and an
        /// empty group stays 3 with no names.
        /// </summary>
        void BeginShowNextGroup()
        {
            my_currently_shown_group = (my_currently_shown_group + 1) % my_credits.GroupCount;
            my_original_group_countdown = my_group_countdown = my_credits[my_currently_shown_group].IndividualCredits.Count * 0.25f + 3.0f;
            string text = "";
            bool has_text_already = false;

            // Sorting a copy keeps the group's own list in insertion order; names are ordered by
            // PostName with string.Compare.
            List<Credit> sortedIndividuals = new List<Credit>(my_credits[my_currently_shown_group].IndividualCredits);

            sortedIndividuals.Sort(delegate(Credit left, Credit right) {
                return string.Compare(left.PostName, right.PostName);
            });

            foreach(Credit credit in sortedIndividuals)
            {
                text += (has_text_already ? "\n" : "") + credit.PreName + " " + credit.PostName;
                has_text_already = true;
            }
            my_credits_text.Text = text;
            my_headline_text.Text = my_translator_function(my_credits[my_currently_shown_group].GroupName);

            // Reading ActualTextBounds lays out the names first; the headline is then placed one
            // headline line spacing above the top of the names and spans the full width.
            Rectangle h_rect = my_credits_text.ActualTextBounds;
            h_rect.Offset(0, -my_skin.HeadlineFont.LineSpacing);
            h_rect.X = 0;
            h_rect.Width = globals.resX;
            h_rect.Height = 100;
            my_headline_text.LayoutRectangle = h_rect;
        }

        /// <summary>
        /// Cuts the current group short by jumping to its fade-out. While the group is still fading
        /// in, the countdown is set to the elapsed time so the fade-out starts at the current
        /// opacity: with 5 in total and 4.8 left, 0.2 has passed, the countdown becomes 0.2 and
        /// opacity stays 0.4. Nothing changes once 0.5 or less remains.
        /// </summary>
        public void SkipCurrentCredits()
        {
            if (my_group_countdown > 0.5f)
            {
                float time_since_begin = my_original_group_countdown - my_group_countdown;
                if (time_since_begin < 0.5f)
                    my_group_countdown = time_since_begin;
                else
                    my_group_countdown = 0.5f;
            }
        }

        public void Draw(SpriteBatch into)
        {
            if(my_currently_shown_group < my_credits.GroupCount)
            {
                Color c = Color.White;
                float opacity = 0;
                // Fades in over the first 0.5 and out over the last 0.5; a countdown of 0.25, for
                // example, gives opacity 0.5 and alpha 127.
                if (my_group_countdown < 0.5f)
                    opacity = my_group_countdown / 0.5f;
                else if (my_original_group_countdown - my_group_countdown < 0.5f)
                    opacity = (my_original_group_countdown - my_group_countdown) / 0.5f;
                else
                    opacity = 1;
                c.A = (byte)(255 * opacity);

                my_headline_text.Draw(into, c);
                my_credits_text.Draw(into, c);
            }

            back.Draw();
        }

        public void Update(float delta_time)
        {
            back.Update();

            // Once the countdown drops below zero the next group starts, so a skip ends the group
            // within 0.5.
            my_group_countdown -= delta_time;
            if(my_group_countdown < 0)
            {
                BeginShowNextGroup();
            }

        }

        [Serializable]
        public class Credit
        {
            string my_prename = "";
            string my_postname ="";

            public Credit(String pre_name, String post_name)
            {
                my_prename = pre_name;
                my_postname = post_name;
            }

            public string PreName { get { return my_prename; } }
            public string PostName { get { return my_postname; } }
        }

        [Serializable]
        public class CreditsGroup
        {
            private String my_group_name = "";
            /// <summary>
            /// IndividualCredits hands out this live list, so changes made through it affect the
            /// group directly.
            /// </summary>
            private List<Credit> my_credits = new List<Credit>();

            public CreditsGroup(String group_name)
            {
                my_group_name = group_name;
            }

            public String GroupName { get { return my_group_name; } }
            public List<Credit> IndividualCredits { get { return my_credits; } }

            public void AddCredit(String prename, String postname)
            {
                my_credits.Add(new Credit(prename, postname));
            }

        }

        [Serializable]
        public class Credits
        {
            List<CreditsGroup> my_credit_groups = new List<CreditsGroup>();

            public int GroupCount { get { return my_credit_groups.Count; } }

            public CreditsGroup this[int index]
            {
                get
                {
                    return my_credit_groups[index];
                }
            }

            /// <summary>
            /// Looks up groups by exact name with a linear search. An unknown name appends a new
            /// group, so groups keep the order in which they were first named, and a repeated name
            /// adds to the existing group.
            /// </summary>
            private CreditsGroup FindOrCreateGroup(String group)
            {
                CreditsGroup existing = null;
                foreach(CreditsGroup candidate in my_credit_groups)
                {
                    if(candidate.GroupName == group)
                    {
                        existing = candidate;
                        break;
                    }
                }
                if (existing == null)
                {
                    existing = new CreditsGroup(group);
                    my_credit_groups.Add(existing);
                }
                return existing;
            }

            /// <summary>
            /// Registering a group ahead of its credits fixes its place in the display order; a
            /// group that never gets credits still shows for 3 with only its headline.
            /// </summary>
            public void AddGroup(String group)
            {
                FindOrCreateGroup(group);
            }

            public void AddCredit(String group, String prename, String postname)
            {
                FindOrCreateGroup(group).AddCredit(prename, postname);
            }
        }
    }
}
