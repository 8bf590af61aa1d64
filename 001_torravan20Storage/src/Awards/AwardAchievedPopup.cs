/*
 * Shows the ids that an AwardManager announces as achieved, one at a time and in the order they
 * arrived, for four seconds each. Initialize subscribes to the event, Update moves ids from the
 * queue to the shown slot and runs its timer, and Draw turns that timer into fade and growth
 * values for the renderer. The renderer draws nothing until PopupRenderer is set, but ids are
 * still queued and shown invisibly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace torravan.Awards
{
    /// <summary>
    /// Draws the popup of one newly achieved award
    /// </summary>
    public interface AwardAchievedPopupRenderer
    {
        void LoadContent(ContentManager cm);
        /// <param name="alpha">0..1 fading in, 1 while shown, 1..0 fading out</param>
        /// <param name="scale">0..1 growing while fading in, then 1</param>
        /// <param name="absolute_time">seconds since the game started</param>
        void Draw(SpriteBatch into, float alpha, float scale, float absolute_time, ref Vector2 position, string which_award_id);
    }

    /// <summary>
    /// Shows each newly achieved award once, one after the other, through its renderer
    /// </summary>
    public class AwardAchievedPopup : DrawableGameComponent
    {
        const float the_fade_seconds = 0.5f;
        const float the_show_seconds = 4f;

        /// <summary>
        /// Filled by the AwardManager event handler and emptied by Update.
        /// </summary>
        Queue<string> my_pending_awards = new Queue<string>();
        string my_shown_award;
        /// <summary>
        /// Keeps growing even while nothing is shown, and is set back to 0 only when a new id is
        /// taken from the queue.
        /// </summary>
        float my_shown_seconds;
        float my_absolute_time;
        Vector2? my_custom_position;
        SpriteBatch my_sprite_batch;

        protected AwardAchievedPopup(Game g)
            : base(g)
        {
            // The highest draw order puts the popup after every other drawable component, so it
            // lies on top of them.
            DrawOrder = int.MaxValue;
        }

        public static AwardAchievedPopup Attach(Game g)
        {
            AwardAchievedPopup popup = new AwardAchievedPopup(g);
            g.Components.Add(popup);
            return popup;
        }

        public AwardAchievedPopupRenderer PopupRenderer { get; set; }

        /// <summary>
        /// Center of the popup; without it the popup is centered at the bottom of the title safe area
        /// </summary>
        public Vector2 CustomPosition
        {
            set { my_custom_position = value; }
        }

        public override void Initialize()
        {
            // Only the first AwardManager found is used. It must already be in Game.Components
            // when Initialize runs, and ids raised before that are not queued.
            foreach (IGameComponent gc in Game.Components)
            {
                if (gc is AwardManager)
                {
                    (gc as AwardManager).OnAwardAchieved += my_pending_awards.Enqueue;
                    break;
                }
            }
            base.Initialize();
        }

        protected override void LoadContent()
        {
            my_sprite_batch = new SpriteBatch(GraphicsDevice);
            // The renderer must be assigned before LoadContent runs, or its content is never
            // loaded.
            if (PopupRenderer != null)
                PopupRenderer.LoadContent(Game.Content);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            my_absolute_time += dt;
            my_shown_seconds += dt;
            // An id leaves after more than 4 seconds, and the next queued id takes its place in
            // the same frame, so the popups follow each other without a gap.
            if (my_shown_award != null && my_shown_seconds > the_show_seconds)
                my_shown_award = null;
            if (my_shown_award == null && my_pending_awards.Count > 0)
            {
                my_shown_award = my_pending_awards.Dequeue();
                my_shown_seconds = 0;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (my_shown_award != null && PopupRenderer != null)
            {
                // Fades over half a second at both ends. At 0.25 s: min(0.25, 3.75) / 0.5 = 0.5.
                // At 2 s: 2 / 0.5 = 4, clamped to 1. At 3.8 s: min(3.8, 0.2) / 0.5 = 0.4.
                float alpha = MathHelper.Clamp(Math.Min(my_shown_seconds, the_show_seconds - my_shown_seconds) / the_fade_seconds, 0f, 1f);
                // Grows from 0 at the start to full size at 0.5 s, then stays at 1.
                float scale = Math.Min(1f, my_shown_seconds / the_fade_seconds);
                Rectangle safe = GraphicsDevice.Viewport.TitleSafeArea;
                // Rebuilt every frame, so a change the renderer makes through ref lasts only for
                // that call. A custom position, once set, is used for every later popup.
                Vector2 position = my_custom_position ?? new Vector2(safe.Center.X, safe.Bottom - 100);
                my_sprite_batch.Begin();
                PopupRenderer.Draw(my_sprite_batch, alpha, scale, my_absolute_time, ref position, my_shown_award);
                my_sprite_batch.End();
            }
            base.Draw(gameTime);
        }
    }
}
