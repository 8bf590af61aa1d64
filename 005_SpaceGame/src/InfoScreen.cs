/*
 * Shows a modal box with a headline, wrapped body text and up to three key hints, and fades it in
 * and out. A Show call stores the texts, callback and display mode and starts fading in. Update
 * must run every frame: it moves the fade, and once the box is fully shown it reads input and
 * passes the chosen Choice to OnResult. OnResult calls the callback once, clears it and starts
 * fading out. Draw renders whenever the fade is above zero. The constructor works out the box and
 * text layout once, from the screen resolution and the background texture size.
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
using Microsoft.Xna.Framework.Media;

using KeyNotFoundException = System.Collections.Generic.KeyNotFoundException;

namespace SpaceGame {
    public class InfoScreen {
        /// <summary>
        /// _ACCEPT and BtnOk are aliases with the same value as Accept.
        /// </summary>
        public enum Choice { Accept, Cancel, Dismiss, _ACCEPT = Accept, BtnOk = Accept, }

        /// <summary>
        /// The mode decides both which key hints Draw shows and which inputs Update accepts.
        /// </summary>
        private enum DisplayMode { Accept, AcceptCancel, AcceptDismiss, AcceptCancelDismiss }

        private enum TransitionDirection { In, Out }

        /// <summary>
        /// False while fading out, even though Draw keeps rendering until the fade time reaches 0.
        /// </summary>
        public bool Visible {
            get { return my_transition_time != 0 && my_transition != TransitionDirection.Out; }
        }

        private TransitionDirection Transition {
            get { return my_transition; }
            // Setting the direction also resets the fade: In starts at 0 and Out at 1, so a box
            // that is only half shown jumps to full before fading out.
            set {
                my_transition = value;
                my_transition_time = my_transition == TransitionDirection.In ? 0.0f : 1.0f;
            }
        }

        private Texture2D my_background;
        private Texture2D my_button_A, my_button_B, my_button_X, my_plain_black;

        private SpriteFont my_headline_font, my_text_font;

        private InfoScreen.DisplayMode my_display_mode;

        private string my_headline = "";
        /// <summary>
        /// The lookups stop at the first missing key, so that text and any text after it stay
        /// "???".
        /// </summary>
        private string my_dismiss_all_text = "???", my_accept_text = "???", my_cancel_text = "???";
        private Action<Choice> my_result_action;

        private Rectangle my_destination_rectangle, my_text_layout_rectangle;
        private Vector2 my_headline_position;

        private LayoutedText my_layouted_text;

        private float my_time;
        private Color my_transition_transparency = new Color(Color.White, 0f);
        private TransitionDirection my_transition = TransitionDirection.Out;
        private float my_transition_time;
        /// <summary>
        /// Reset at the start of each Draw and moved on by every DrawButton, so the hints line up
        /// from left to right.
        /// </summary>
        private int my_button_draw_offset;

        public InfoScreen(ContentManager mgr) {
            string prefix = "Content/Textures/";
            my_background = mgr.Load<Texture2D>(prefix + "Box1_H");
            my_button_A = mgr.Load<Texture2D>(prefix + "controllerBtnA");
            my_button_B = mgr.Load<Texture2D>(prefix + "controllerBtnB");
            my_button_X = mgr.Load<Texture2D>(prefix + "controllerBtnX");

            my_plain_black = mgr.Load<Texture2D>(prefix + "pureblack");
            my_text_font = globals.Titillium22;
            my_headline_font = globals.Titillium36_hud;
            // Centres the background, e.g. resX 1280 and a width of 800 put its left edge at 240.
            my_destination_rectangle = new Rectangle(
                (int)(globals.resX * 0.5f - my_background.Width * 0.5f),
                (int)(globals.resY * 0.5f - my_background.Height * 0.5f), my_background.Width, my_background.Height);

            my_text_layout_rectangle = my_destination_rectangle;
            // Insets 20 px on each side and 20 plus half a headline line top and bottom, then
            // moves down a full line. With LineSpacing 40 the text area runs from Top+80 to the
            // box's Bottom.
            my_text_layout_rectangle.Inflate(-20, -(20 + my_headline_font.LineSpacing / 2));
            my_text_layout_rectangle.Offset(0, my_headline_font.LineSpacing);

            my_layouted_text = new LayoutedText(my_text_font);
            my_layouted_text.LayoutRectangle = my_text_layout_rectangle;
            try {
                my_accept_text = globals.strings["infoscreen.accept"];
                my_cancel_text = globals.strings["infoscreen.cancel"];
                my_dismiss_all_text = globals.strings["infoscreen.dismiss"];
            } catch(KeyNotFoundException) { }
            my_headline_position = new Vector2(my_destination_rectangle.Left + 20,
                my_destination_rectangle.Top + 20);
        }

        public void ShowAccept(string headline, string text, Action<Choice> callback) {
            my_headline = headline;
            my_layouted_text.Text = text;
            my_result_action = callback;
            my_display_mode = DisplayMode.Accept;
            Transition = TransitionDirection.In;
        }

        /// <summary>
        /// The dismiss text set here stays in place for later Show calls.
        /// </summary>
        public void ShowAcceptDismiss(string headline, string text, string dismiss_all_text,
            Action<Choice> callback) {
            my_headline = headline;
            my_dismiss_all_text = dismiss_all_text;
            my_layouted_text.Text = text;
            my_result_action = callback;
            my_display_mode = DisplayMode.AcceptDismiss;
            Transition = TransitionDirection.In;
        }

        public void ShowAcceptCancel(string headline, string text, Action<Choice> callback) {
            my_headline = headline;
            my_layouted_text.Text = text;
            my_result_action = callback;
            my_display_mode = DisplayMode.AcceptCancel;
            Transition = TransitionDirection.In;
        }

        /// <summary>
        /// Out is set after the callback runs, so a Show made from inside the callback has its
        /// callback cleared and fades straight out.
        /// </summary>
        private void OnResult(Choice c) {
            if(my_result_action != null) { my_result_action(c); }
            my_result_action = null;
            Transition = TransitionDirection.Out;
            globals.audioManager.PlayMenuAcceptCue();
        }

        public void Hide() {
            Transition = TransitionDirection.Out;
            // Zeroing the time after setting Out hides the box at once, with no fade.
            my_transition_time = 0.0f;
        }

        public void Update(float delta_time) {
            // Input is read only once fully shown. Because && binds tighter than ||, each test
            // means a gamepad press this frame (pressed now, released before) or the mapped key
            // held down.
            if(Visible && my_transition_time >= 1.0f) {
                if(globals.curGamePadState.Buttons.A == ButtonState.Pressed &&
                  globals.oldGamePadState.Buttons.A == ButtonState.Released || globals.curKeyState.IsKeyDown(globals.myMap.MenuOK)) {
                    OnResult(Choice.Accept);
                }
                bool has_dismiss = my_display_mode == DisplayMode.AcceptDismiss || my_display_mode == DisplayMode.AcceptCancelDismiss;
                bool has_cancel = my_display_mode == DisplayMode.AcceptCancel ||  my_display_mode == DisplayMode.AcceptCancelDismiss;
                if(has_dismiss && (globals.curGamePadState.Buttons.X == ButtonState.Pressed && 
                  globals.oldGamePadState.Buttons.X == ButtonState.Released || globals.curKeyState.IsKeyDown(globals.myMap.MenuSkip))) {
                    OnResult(Choice.Dismiss);
                }
                if(has_cancel && (globals.curGamePadState.Buttons.B == ButtonState.Pressed && 
                  globals.oldGamePadState.Buttons.B == ButtonState.Released || globals.curKeyState.IsKeyDown(globals.myMap.MenuCancel))) {
                    OnResult(Choice.Cancel);
                }
            }

            if(my_transition == TransitionDirection.In) {
                // At 5 units per second a full fade in or out takes 0.2 s.
                my_transition_time = Math.Min(1.0f, my_transition_time + delta_time * 5.0f);
            } else {
                my_transition_time = Math.Max(0.0f, my_transition_time - delta_time * 5.0f);
            }
            my_transition_transparency = new Color(Color.White, my_transition_time);
            my_time += delta_time;
        }

        private void DrawButton(SpriteBatch into, Texture2D button_tex, string text) {
            Vector2 v = my_text_font.MeasureString(text);
            float pix_size = Math.Min(button_tex.Width, button_tex.Height);
            // Scales the smaller side of the texture to 40 px, pulsing ±12.5% with a sine of 3 ×
            // time; an 80 px texture gives scale 0.5 ± 0.0625.
            float scale = 1.0f / pix_size * 40.0f * ((float)Math.Sin(my_time * 3.0f) * 0.125f + 1.0f);
            pix_size *= scale;
            Vector2 position = new Vector2(my_destination_rectangle.Left + my_button_draw_offset + 25.0f,
                my_destination_rectangle.Bottom + 10 + 20.0f);
            // The space-key image is wider, so it moves its origin and text and advances by its
            // own width plus the text width.
            if(globals.textures["key_space"] == button_tex) {
                into.Draw(button_tex, position, null, my_transition_transparency, 0.0f, new Vector2(button_tex.Width / 2.0f - 50.0f, button_tex.Height / 2.0f), scale, SpriteEffects.None, 0.0f);
                into.DrawString(my_text_font, text, new Vector2(my_destination_rectangle.Left + my_button_draw_offset + 2 * button_tex.Width / 3 + 50, my_destination_rectangle.Bottom + 10 + (20.0f - v.Y / 2)), my_transition_transparency);
                my_button_draw_offset += button_tex.Width + (int)v.X;
            } else {
                into.Draw(button_tex, position, null, my_transition_transparency, 0.0f, new Vector2(button_tex.Width / 2.0f, button_tex.Height / 2.0f), scale, SpriteEffects.None, 0.0f);
                into.DrawString(my_text_font, text, new Vector2(my_destination_rectangle.Left + my_button_draw_offset + 55, my_destination_rectangle.Bottom + 10 + (20.0f - v.Y / 2)), my_transition_transparency);
                // Other keys advance 85 px plus the text width.
                my_button_draw_offset += 60 + (int)v.X + 25;
            }
        }

        public void Draw(SpriteBatch into) {
            if(my_transition_time > 0) {
                // Darkens the whole screen up to 80% as the box fades in.
                into.Draw(my_plain_black, new Rectangle(0, 0, globals.resX, globals.resY), new Color(Color.White, 0.8f * my_transition_time));
                // The box shrinks from 1.125 to 1.0 over the fade.
                float scale = 1.0f + (1.0f - my_transition_time) * 0.125f;
                into.Draw(my_background, new Vector2(globals.resX / 2.0f, globals.resY / 2.0f), null, my_transition_transparency, 0.0f, new Vector2(my_background.Width / 2.0f, my_background.Height / 2.0f), scale, SpriteEffects.None, 0.0f);
                into.DrawString(my_headline_font, my_headline, my_headline_position, my_transition_transparency);
                my_layouted_text.Draw(into);
                bool has_dismiss = my_display_mode == InfoScreen.DisplayMode.AcceptDismiss || my_display_mode == InfoScreen.DisplayMode.AcceptCancelDismiss;
                bool has_cancel = my_display_mode == DisplayMode.AcceptCancel ||  my_display_mode == DisplayMode.AcceptCancelDismiss;
                my_button_draw_offset = 0;
                // Accept is always drawn first, then cancel, then dismiss if the mode has them.
                DrawButton(into, globals.textures["key_return"], my_accept_text);
                if(has_cancel) {
                    DrawButton(into, globals.textures["key_esc"], my_cancel_text);
                }
                if(has_dismiss) {
                    DrawButton(into, globals.textures["key_space"], my_dismiss_all_text);
                }
            }
        }
    }
}
