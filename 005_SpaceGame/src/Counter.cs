using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// The mission counter in the top left of the HUD (score, time or distance left):
    /// preText, the shown number and postText. The shown number (countedValue) runs
    /// towards value at countSpeed; with measurePerformance GameLocic sets it to the
    /// average of the recent values itself.
    /// </summary>
    public class Counter : DrawableGameComponent
    {
        public float value;
        public float countedValue;
        public float countSpeed = 10;
        public SpriteFont font;
        public Vector2 position;
        public string preText = "";
        public string postText = "";
        public bool isActive;
        public bool isVisible;
        public bool measurePerformance;

        /// <summary>
        /// One sample per Update call. The oldest is overwritten in a ring.
        /// </summary>
        private float[] my_recent_values = new float[60];
        private int my_recent_index;

        public Counter(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }

        public void Reset()
        {
            countedValue = 0;
            // Only clears the samples. value and the ring position stay as they were.
            Array.Clear(my_recent_values, 0, my_recent_values.Length);
        }

        public float getAverage()
        {
            float sum = 0;
            foreach (float v in my_recent_values)
            {
                sum += v;
            }
            // Divides by all 60 slots, so right after Reset the cleared zeros pull the average
            // down. Example: 30 updates of 10 give 5.
            return sum / my_recent_values.Length;
        }

        public override void Update(GameTime gameTime)
        {
            my_recent_values[my_recent_index] = value;
            my_recent_index = (my_recent_index + 1) % my_recent_values.Length;

            // Covers the fraction countSpeed * seconds of the remaining distance each frame.
            float step = MathHelper.Clamp(countSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds, 0, 1);
            // Example: countSpeed 10 at 1/60 s gives step ≈ 0.17. The clamp to 1 keeps a long
            // frame from overshooting value.
            countedValue += (value - countedValue) * step;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!isActive || !isVisible || font == null)
                return;

            globals.ForegroundBatch.Begin();
            globals.ForegroundBatch.DrawString(font, preText + (int)Math.Round(countedValue) + postText, position,
                Color.White, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);
            globals.ForegroundBatch.End();
        }
    }
}
