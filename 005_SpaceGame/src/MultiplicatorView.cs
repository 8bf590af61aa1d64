/*
 * Draws the score multiplier as text such as "3x" and plays a zoom-and-pulse flash when the factor
 * changes. The view subscribes to the Multiplicator's FactorChanged event, which resets
 * my_flash_time and rebuilds the text. Update lets that time decay, and Draw turns it into scale,
 * origin and position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    internal class MultiplicatorView : BasicTextView
    {
        private Multiplicator my_multiplicator;
        private float my_flash_time = 0.0f;
        private int my_old_factor = 1;

        protected void OnMultiplicatorChanged(Multiplicator m)
        {
            // The step from 1x to 2x starts at 0.8, which Draw already treats as full zoom, so the
            // text jumps straight in; other changes start at 1.0 and grow in.
            if (m.Factor == 2 && my_old_factor == 1)
            {
                my_flash_time = 0.8f;
            }
            else
            {
                my_flash_time = 1.0f;
            }
            my_old_factor = m.Factor;
            UpdateString();
        }

        protected void UpdateString()
        {
            SetString("{0}x", my_multiplicator.Factor);
        }

        public MultiplicatorView(Multiplicator mp, Vector2 position, SpriteFont use_font)
            : base(position, use_font, 1.0f)
        {
            if (mp == null) throw new ArgumentNullException("Multiplicator mp");
            my_multiplicator = mp;
            my_multiplicator.FactorChanged += this.OnMultiplicatorChanged;
            my_old_factor = my_multiplicator.Factor;
            UpdateString();
        }
        #region Drawing
        public override void Update(float delta_time)
        {
            // Decays at half the rate of delta_time, so a flash starting at 1.0 lasts for a
            // delta_time total of 2.0.
            my_flash_time -= delta_time * 0.5f;
            if (my_flash_time < 0.0f) my_flash_time = 0.0f;
        }
        public override void Draw(SpriteBatch into)
        {
            if (my_multiplicator.Factor == 1 && my_flash_time < 0.1f)
                return;
            float scale = 0.6f;
            // Ramp of the flash time t: t=1.0 gives 0, anything from 0.9 down to 0.1 gives 1, and
            // below 0.1 it is 10t, so 0.05 gives 0.5.
            float zoom_diff = MathHelper.Min(1.0f, 5 - Math.Abs(5 - 10 * my_flash_time));
            Vector2 origin = Vector2.Zero;
            if (my_flash_time > 0.0f)
            {
                // With zoom z, the scale pulses between 0.6+z and 0.6+2z. The origin moves toward
                // the text centre, so the text grows about its middle.
                scale += zoom_diff + ((float)Math.Sin(30 * my_flash_time) * 0.5f + 0.5f) * (zoom_diff);
                origin = Vector2.Lerp(Vector2.Zero, this.StringHalfMeasure, zoom_diff);
            }
            // At full zoom the text sits at half the screen width and a third of the way down.
            Vector2 stUse = Vector2.Lerp(Position, new Vector2(globals.resX / 2f, globals.resY / 3f), zoom_diff);

            into.DrawString(Font, Text, (stUse + new Vector2(0, -24 * scale)), Color.White, 0, origin, scale, SpriteEffects.None, 0);
        }
        #endregion

    }
}
