/*
 * Holds a HUD string, formatted through SetString, together with its position, font and scale. It
 * draws the string in white with its top left at the position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// A HUD text at a position, drawn with its font and scale.
    /// </summary>
    internal class BasicTextView
    {
        private Vector2 my_position;
        private SpriteFont my_font;
        private float my_scale;
        private string my_text = "";
        private Vector2 my_string_half_measure = Vector2.Zero;

        public BasicTextView(Vector2 position, SpriteFont use_font, float scale)
        {
            my_position = position;
            my_font = use_font;
            my_scale = scale;
        }

        /// <summary>
        /// Measures the text whenever it changes, so the half size is ready without measuring again
        /// each frame. For example, text measuring 120 by 40 gives (60, 20). This is the unscaled
        /// size, and Draw here does not use it.
        /// </summary>
        protected void SetString(string format, params object[] args)
        {
            my_text = string.Format(format, args);
            my_string_half_measure = my_font.MeasureString(my_text) * 0.5f;
        }

        public Vector2 Position
        {
            get { return my_position; }
        }

        public SpriteFont Font
        {
            get { return my_font; }
        }

        public float Scale
        {
            get { return my_scale; }
        }

        public string Text
        {
            get { return my_text; }
        }

        public Vector2 StringHalfMeasure
        {
            get { return my_string_half_measure; }
        }

        /// <summary>
        /// Does nothing here. Overrides can change the view over time.
        /// </summary>
        public virtual void Update(float delta_time)
        {
        }

        public virtual void Draw(SpriteBatch into)
        {
            // Uses a zero origin, so the position is the top left corner of the text, and the
            // scale grows it towards the lower right.
            into.DrawString(my_font, my_text, my_position, Color.White, 0, Vector2.Zero, my_scale, SpriteEffects.None, 0);
        }
    }
}
