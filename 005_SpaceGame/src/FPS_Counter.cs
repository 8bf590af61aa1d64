/*
 * Counts how many times Draw runs per second and shows that rate, the active 3D audio cue count
 * and the managed heap size in kilobytes near the top right of the title-safe area. Counting
 * happens in Draw, so the figure tracks rendered frames rather than updates.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class FPS_Counter : DrawableGameComponent
    {
        float elapsed;
        float frameRate;
        float frames;

        string fps_format_string = "{0:0.00} FPS\n{1:0.00} MB\n{2:000} 3D Cues\n{3:000} Asteroids";
        /// <summary>
        /// Cleared and refilled each frame instead of building a new string.
        /// </summary>
        StringBuilder my_str_builder = new StringBuilder(100);

        public FPS_Counter(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            elapsed = 0;
            frameRate = 0;
            frames = 0;
        }

        protected override void LoadContent()
        {
        }

        protected override void UnloadContent()
        {
            globals.content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Subtracting 1 rather than zeroing carries any excess time into the next one-second
            // window.
            if (elapsed > 1)
            {
                elapsed -= 1;
                // The displayed rate is the count from the previous completed second.
                frameRate = frames;
                frames = 0;
            }
            else
            {
                ++frames;
            }

            // Initialize text
            my_str_builder.Length = 0;
            my_str_builder.Append("FPS: ");
            my_str_builder.AppendNumber((int)frameRate);
            my_str_builder.Append("\nAudio Cues: ");
            my_str_builder.AppendNumber(AudioManager.Active3DCues);
            my_str_builder.Append("\nGC Heap: ");
            // Passing false reads the heap size without forcing a collection.
            my_str_builder.AppendNumber((int)(GC.GetTotalMemory(false) / 1024));
            my_str_builder.Append("kb");

            // Print text
            globals.ForegroundBatch.Begin();
            // Offsetting by the width of a fixed sample line keeps the left edge still as the
            // digits change.
            globals.ForegroundBatch.DrawString(
                globals.Titillium34, my_str_builder,
                new Vector2(
                    globals.TitleSafe.Right - globals.Titillium34.MeasureString("FPS: 0000000").X,
                    globals.TitleSafe.Top),
                Color.White);
            globals.ForegroundBatch.End();
        }
    }
}
