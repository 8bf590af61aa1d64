/*
 * Shows the current skirmish wave as an icon, its number and a thin progress bar along the bottom
 * of the rectangle, all drawn in one shared tint. The owner sets Wave and Progress, then calls
 * Update each frame before Draw. A change of wave number after the first one sets the flash to 1,
 * which tints everything gold and fades back to white as Update takes off half of each delta_time,
 * so it ends after a total delta_time of 2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// The skirmish wave: its icon and number, and a bar of how much of the wave is beaten.
    /// A new wave number flashes.
    /// </summary>
    internal class WaveProgressionView
    {
        private Rectangle my_rectangle;
        private SpriteFont my_font;
        private Texture2D my_icon;
        private ProgressBarView my_bar;
        /// <summary>
        /// -1 means no wave has been set yet, so the first Wave value does not start a flash.
        /// </summary>
        private int my_wave = -1;
        private float my_flash_time = 0f;

        public WaveProgressionView(Rectangle rectangle, SpriteFont use_font, Texture2D pure_white, Texture2D wave_icon)
        {
            my_rectangle = rectangle;
            my_font = use_font;
            my_icon = wave_icon;
            // The bar spans the full width and the bottom 6 pixels: for a rectangle with top 10
            // and height 40 it covers y 44 to 50.
            my_bar = new ProgressBarView(pure_white, new Rectangle(rectangle.Left, rectangle.Bottom - 6, rectangle.Width, 6), Color.White);
        }

        /// <summary>
        /// Part of the wave beaten, 0 to 1.
        /// </summary>
        public float Progress
        {
            // Out-of-range values are pinned: 1.3 fills the bar, -0.2 empties it.
            set { my_bar.Progresion = MathHelper.Clamp(value, 0f, 1f); }
        }

        public int Wave
        {
            set
            {
                if (value != my_wave && my_wave != -1)
                    my_flash_time = 1f;
                my_wave = value;
            }
        }

        public Color DrawColor
        {
            // A flash time of 1 gives pure gold, 0.5 halfway between white and gold, and 0 plain
            // white.
            get { return Color.Lerp(Color.White, Color.Gold, my_flash_time); }
        }

        public void Update(float delta_time)
        {
            my_flash_time = Math.Max(0f, my_flash_time - delta_time * 0.5f);
            // The bar takes the same tint, so it flashes together with the icon and the number.
            my_bar.DrawColor = DrawColor;
            my_bar.Update(delta_time);
        }

        public void Draw(SpriteBatch into)
        {
            // The icon is only shrunk, never enlarged, to fit the height less 8 pixels: a 64-pixel
            // icon in a 40-high rectangle gets scale 32/64 = 0.5.
            float scale = Math.Min(1f, (my_rectangle.Height - 8f) / my_icon.Height);
            into.Draw(my_icon, new Vector2(my_rectangle.Left, my_rectangle.Top), null, DrawColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            // The number starts 8 pixels right of the scaled icon and is drawn at 0.8 of the
            // font's size.
            into.DrawString(my_font, my_wave.ToString(), new Vector2(my_rectangle.Left + my_icon.Width * scale + 8f, my_rectangle.Top), DrawColor, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
            my_bar.Draw(into);
        }
    }
}
