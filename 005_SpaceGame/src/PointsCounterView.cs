/*
 * Shows a PointsCounter's value beside its icon. Update moves the displayed number toward the
 * counter by a share of the remaining gap each frame, and Draw places the text just right of the
 * scaled icon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Shows a PointsCounter behind its icon; the shown number counts up (or down) to the counter's value.
    /// </summary>
    internal class PointsCounterView : BasicTextView
    {
        private PointsCounter my_counter;
        private Texture2D my_icon;
        private long my_shown_value;

        public PointsCounterView(PointsCounter counter, Vector2 position, SpriteFont use_font, float scale, Texture2D icon)
            : base(position, use_font, scale)
        {
            my_counter = counter;
            my_icon = icon;
            // Starting at the counter's value means a new view shows the current total instead of
            // counting up from zero.
            my_shown_value = counter.Value;
            SetString("{0}", my_shown_value);
        }

        public override void Update(float delta_time)
        {
            long difference = my_counter.Value - my_shown_value;
            if (difference == 0)
                return;
            // The step covers delta_time*5 of the gap, at least 1 so the shown value always
            // arrives. For a gap of 100 at 0.016 s the step is 8, and frames of 0.2 s or longer
            // close the whole gap at once.
            long step = Math.Max(1, (long)(Math.Abs(difference) * Math.Min(1f, delta_time * 5f)));
            my_shown_value += Math.Sign(difference) * Math.Min(step, Math.Abs(difference));
            SetString("{0}", my_shown_value);
        }

        public override void Draw(SpriteBatch into)
        {
            into.Draw(my_icon, Position, null, Color.White, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
            into.DrawString(Font, Text, Position + new Vector2(my_icon.Width * Scale, 0), Color.White, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }
    }
}
