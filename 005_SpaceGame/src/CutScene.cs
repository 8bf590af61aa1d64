using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// The in-game cut scene of a scenario: while it runs black bars frame the screen and the battle screen
    /// hides the HUD and ignores the player's controls. The screen can fade to black (optionally holding a
    /// text there for a while) and back.
    /// </summary>
    public class CutScene
    {
        public enum CutSceneState
        {
            none,       // no cut scene, the player plays
            starting,   // bars are sliding in
            playing,
            stopped,    // just stopped, bars are sliding out
        }

        /// <summary>
        /// A full fade takes 1 s and a full bar slide 0.75 s. Both are in seconds, unlike
        /// suspendTime.
        /// </summary>
        private const float FadeSeconds = 1.0f;
        private const float BarSeconds = 0.75f;

        public CutSceneState state = CutSceneState.none;
        /// <summary>Ships keep still while set.</summary>
        public bool freeze = false;
        public bool allowDamage = true;
        public bool showBars = true;
        public bool isFadingOut = false;
        public bool isFadingIn = false;
        /// <summary>Milliseconds the screen stays black after a fade out.</summary>
        public float suspendTime = 0f;

        private float my_black = 0f;
        private float my_bars = 0f;
        private string my_text = null;

        /// <summary>
        /// With fade_in the screen starts fully black and clears from the next update on. Without
        /// it the black level is left untouched.
        /// </summary>
        public void start(bool freeze_ships, bool allow_damage, bool fade_in)
        {
            state = CutSceneState.starting;
            freeze = freeze_ships;
            allowDamage = allow_damage;
            showBars = true;
            if (fade_in)
            {
                my_black = 1f;
                suspendTime = 0f;
                isFadingOut = false;
            }
        }

        /// <summary>
        /// The bars slide out first. state turns to none only once the bars are gone and the screen
        /// is no longer black.
        /// </summary>
        public void stop()
        {
            state = CutSceneState.stopped;
            freeze = false;
            allowDamage = true;
        }

        public void FadeOut()
        {
            FadeOut(0f, null);
        }

        /// <param name="suspend_time">Milliseconds to stay black before fading back in.</param>
        /// <param name="text">Key of the string shown while black.</param>
        public void FadeOut(float suspend_time, string text)
        {
            // Cancels a running fade-in and continues from the current black level.
            isFadingOut = true;
            isFadingIn = false;
            suspendTime = suspend_time;
            my_text = text;
        }

        public void update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Priority is: fade out, then hold black for suspendTime, then fade in. The last
            // branch also runs when idle and keeps my_black at 0.
            if (isFadingOut)
            {
                my_black = Math.Min(1f, my_black + seconds / FadeSeconds);
                isFadingOut = my_black < 1f;
            }
            else if (suspendTime > 0f)
            {
                // Milliseconds. Example: 2000 at about 16 ms per frame holds black for about 125
                // frames.
                suspendTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            else
            {
                my_black = Math.Max(0f, my_black - seconds / FadeSeconds);
                isFadingIn = my_black > 0f;
                // The text is dropped only once the screen is fully clear, so it never shows on a
                // later fade.
                if (!isFadingIn)
                    my_text = null;
            }

            bool running = state == CutSceneState.starting || state == CutSceneState.playing;
            // Bars move out while stopped as well as in while running. A full slide takes 0.75 s
            // either way.
            my_bars = MathHelper.Clamp(my_bars + (running ? seconds : -seconds) / BarSeconds, 0f, 1f);
            if (state == CutSceneState.starting && my_bars >= 1f)
                state = CutSceneState.playing;
            else if (state == CutSceneState.stopped && my_bars <= 0f && my_black <= 0f)
                state = CutSceneState.none;
        }

        public void draw()
        {
            Texture2D black = globals.textures["PureBlack"];
            if (showBars)
            {
                // Each bar covers up to 12 % of the screen height.
                int height = (int)(globals.resY * 0.12f * my_bars);
                globals.ForegroundBatch.Draw(black, new Rectangle(0, 0, globals.resX, height), Color.White);
                globals.ForegroundBatch.Draw(black, new Rectangle(0, globals.resY - height, globals.resX, height), Color.White);
            }
            if (my_black > 0f)
                globals.ForegroundBatch.Draw(black, new Rectangle(0, 0, globals.resX, globals.resY), new Color(Color.White, my_black));
            // Text shows only while the screen is fully black.
            if (my_text != null && my_black >= 1f)
            {
                string text = Functions.getString(my_text);
                Vector2 size = globals.Titillium36_hud.MeasureString(text);
                globals.ForegroundBatch.DrawString(globals.Titillium36_hud, text, new Vector2(globals.resX, globals.resY) * 0.5f, Color.White, 0f, size * 0.5f, globals.resizeFactor, SpriteEffects.None, 0f);
            }
        }
    }
}
