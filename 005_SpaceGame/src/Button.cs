/*
 * Holds a button's rectangle, text and up to three textures, and follows the mouse through the
 * shared current and previous mouse states in globals. UpdateInput finds hover and press and
 * raises Click. Update times the pulse of a highlighted text, and Draw picks the texture and draws
 * it and the fitted text. All drawing goes through globals.ForegroundBatch, so it must already be
 * between Begin and End.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    /// <summary>
    /// A menu button with a text on a texture. The mouse clicks it by pressing and releasing the
    /// left button inside its rectangle; for keyboard and gamepad its screen selects it (isSelected)
    /// and calls OnClick.
    /// </summary>
    public class Button
    {
        public delegate void ButtonClickedListener(object sender, EventArgs args);
        public event ButtonClickedListener Click;

        /// <summary>
        /// A field initializer runs at construction, so the fonts in globals must be loaded before
        /// any button is made.
        /// </summary>
        public SpriteFont myFont = globals.Titillium22;
        public bool isSelected = false;

        Rectangle my_rectangle;
        string my_text;
        Texture2D my_texture, my_texture_selected, my_texture_pressed;
        SpriteEffects my_effects;
        float my_layer_depth;
        bool my_is_hovered = false;
        bool my_is_pressed = false;
        /// <summary>
        /// Seconds the button has been highlighted without a break. It drives the sine pulse in
        /// Draw.
        /// </summary>
        float my_pulse_time = 0f;

        public Button(Rectangle rectangle, string text, Texture2D texture, Texture2D texture_selected)
            : this(rectangle, text, texture, texture_selected, null)
        {
        }

        public Button(Rectangle rectangle, string text, Texture2D texture, Texture2D texture_selected, Texture2D texture_pressed)
            : this(rectangle, text, texture, texture_selected, texture_pressed, SpriteEffects.None, 0f)
        {
        }

        public Button(Rectangle rectangle, string text, Texture2D texture, Texture2D texture_selected, Texture2D texture_pressed, SpriteEffects effects, float layer_depth)
        {
            my_rectangle = rectangle;
            my_text = text;
            my_texture = texture;
            my_texture_selected = texture_selected;
            my_texture_pressed = texture_pressed;
            my_effects = effects;
            my_layer_depth = layer_depth;
        }

        public void SetText(string text)
        {
            my_text = text;
        }

        public void Select()
        {
            isSelected = true;
        }

        public void Deselect()
        {
            isSelected = false;
        }

        public void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Follows the mouse: a press that starts and ends inside the rectangle is a click.
        /// </summary>
        public void UpdateInput()
        {
            my_is_hovered = my_rectangle.Contains(globals.curMouseState.X, globals.curMouseState.Y);
            if (globals.curMouseState.LeftButton == ButtonState.Pressed)
            {
                // A press counts only on the frame the left button goes down. If the pointer is
                // outside then, holding the button and moving inside later does not arm the click.
                if (globals.oldMouseState.LeftButton == ButtonState.Released)
                    my_is_pressed = my_is_hovered;
            }
            else
            {
                // On release the pointer only has to be inside again. A press that leaves the
                // rectangle and comes back before release still clicks.
                bool clicked = my_is_pressed && my_is_hovered;
                // Cleared on every frame without a press, so the click is raised at most once for
                // each press.
                my_is_pressed = false;
                if (clicked)
                    OnClick();
            }
        }

        /// <summary>
        /// Animates the text of a highlighted button.
        /// </summary>
        public void Update()
        {
            if (isSelected || my_is_hovered)
                my_pulse_time += (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
            else
                my_pulse_time = 0f;
        }

        public void Draw()
        {
            bool highlighted = isSelected || my_is_hovered;
            Texture2D texture = my_texture;
            // The pressed texture wins only while the pointer is still inside. Dragging out falls
            // back to the selected or plain texture. A missing optional texture falls back to the
            // plain one.
            if (my_is_pressed && my_is_hovered && my_texture_pressed != null)
                texture = my_texture_pressed;
            else if (highlighted && my_texture_selected != null)
                texture = my_texture_selected;

            if (texture != null)
                globals.ForegroundBatch.Draw(texture, my_rectangle, null, Color.White, 0f, Vector2.Zero, my_effects, my_layer_depth);

            if (string.IsNullOrEmpty(my_text))
                return;
            Vector2 size = myFont.MeasureString(my_text);
            // Shrinks the text to fit the width minus a 10 pixel margin and the height, but never
            // grows it. For a 200 by 50 button and text measuring 300 by 40: min(190 / 300, 50 /
            // 40) = 0.633.
            float scale = Math.Min(1f, Math.Min((my_rectangle.Width - 10) / size.X, my_rectangle.Height / size.Y));
            if (highlighted)
                scale *= 1f + 0.03f * (float)Math.Sin(my_pulse_time * 6f);
            // The origin at half the text size puts the middle of the text on the center of the
            // rectangle, whatever the scale.
            globals.ForegroundBatch.DrawString(myFont, my_text, my_rectangle.Center.ToVector2(), highlighted ? Color.Gold : Color.Silver, 0f, size * 0.5f, scale, SpriteEffects.None, my_layer_depth);
        }
    }
}
