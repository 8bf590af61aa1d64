/*
 * Scrolls one line of text horizontally through a fixed-width window, ticker-style. Update moves
 * an offset at ScrollSpeed pixels per second, and Draw places the text at the top-left minus that
 * offset, clipped by a scissor rectangle so only the window is visible. The offset starts at minus
 * the width, so the text first enters from the right edge, and wraps back there once the whole
 * string has passed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;


namespace SpaceGame
{
    class TextScroller
    {
        // our text to draw
        private string my_text = "";

        public string Text
        {
          get { return my_text; }
          // Remeasures the text for clipping and wrapping, and restarts at offset 0, so new text
          // begins at the left edge instead of entering from the right.
          set { my_text = value; my_position = 0; my_text_measure = my_font.MeasureString(my_text); }
        }

        // the scroller's width we draw in
        private int my_width = 100;

        private SpriteFont my_font;

        /// <summary>
        /// Shared rasterizer state that turns on scissor clipping for the scroller's own batch.
        /// </summary>
        private static readonly RasterizerState scissor_test = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };

        // the (top,left) position of our scroller
        private Vector2 my_top_left_point = Vector2.Zero;

        public Vector2 Position
        {
            get { return my_top_left_point; }
            set { my_top_left_point = value; }
        }

        private Color my_text_color = Color.White;

        public Color TextColor
        {
            get {  return my_text_color; }
            set {  my_text_color = value; }
        }

        // scrolling speed in pixels per second
        private float my_speed = 150f;

        public float ScrollSpeed
        {
            get { return my_speed; }
            // Negative speeds are clamped to 0, so the text never scrolls backwards.
            set { my_speed = Math.Max(0f,value); }
        }

        // our offset into the text
        private float my_position;
        // cached text measure
        private Vector2 my_text_measure = Vector2.Zero;

        public TextScroller(SpriteFont font, string text, int scroller_width)
        {
            my_font = font;
            my_text = text;
            my_text_measure = my_font.MeasureString(my_text);
            my_width = scroller_width;
            my_position = -my_width;
        }

        protected float StringMeasureWidth
        {
            get { return my_text_measure.X; }
        }

        protected float StringMeasureHeight
        {
            get { return my_text_measure.Y; }
        }

        public void Update(float delta_time)
        {
            my_position += (delta_time*my_speed);
               
            // With width 200 and text 500 pixels wide, the offset runs from -200 to 500; at 150
            // pixels per second one pass takes about 4.7 seconds.
            if(my_position > StringMeasureWidth)
                my_position = -my_width;
        }

        /// <summary>
        /// Requires the caller's batch to be already begun; it is ended here and reopened with a
        /// plain Begin afterwards, so the caller continues with default batch settings.
        /// </summary>
        public void Draw(SpriteBatch into, GraphicsDevice device)
        {
            into.End();

            // Clip box is the scroller width by the text's measured height at the top-left point.
            device.ScissorRectangle = new Rectangle((int)(my_top_left_point.X), (int)(my_top_left_point.Y), my_width, (int)StringMeasureHeight);

            into.Begin(SpriteSortMode.Deferred, null, null, null, scissor_test);
            into.DrawString(my_font, my_text, new Vector2(-my_position, 0f) + my_top_left_point, my_text_color);
            into.End();

            into.Begin();
         }
        
    }
}
