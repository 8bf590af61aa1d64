/*
 * Draws a pulsing loading or saving label at the bottom-right of the title-safe area while the
 * StorageManager found in the game's components reports work in progress. Update fades a
 * visibility level in or out and picks the text, and Draw turns that level into alpha and scale.
 * The StorageManager must already be in Game.Components when this component initializes, because
 * Update uses it directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace torravan.Storage
{
    /// <summary>
    /// This component toggles on when saving or loading is happening
    /// </summary>
    public class StorageVisualization : DrawableGameComponent
    {
        /// <summary>
        /// Asset name given to Content.Load in LoadContent, so FontName must be set before content
        /// loads.
        /// </summary>
        string my_font_name = "Font";
        bool my_show = false;
        /// <summary>
        /// Fade level clamped to 0..1; Draw skips everything at 0.
        /// </summary>
        float my_visibility = 0f;
        /// <summary>
        /// Sine in -1..1 with a 0.5 s period, because the angle advances 4π radians per second.
        /// </summary>
        float my_sine_wave = 0;
        SpriteFont my_font;
        StorageManager my_sm;

        protected StorageVisualization(Game g)
            : base(g)
        {
        }
        string my_display_string = "";

        /// <summary>
        /// Half the measured text size, used as the draw origin so that scaling shrinks the label
        /// about its centre.
        /// </summary>
        Vector2 my_display_string_half_measure = Vector2.Zero;
        string my_loading_string = "Loading...";
        string my_saving_string = "Saving...";


        SpriteBatch my_sprite_batch;



        /// <summary>
        /// The constructor is protected, so this creates the component and registers it with the
        /// game.
        /// </summary>
        public static StorageVisualization Attach(Game g)
        {
            StorageVisualization sv = new StorageVisualization(g);
            g.Components.Add(sv);
            return sv;
        }

        public string FontName
        {
            set
            {
                my_font_name = value;
            }
        }

        string DisplayString
        {
            set
            {
                my_display_string = value;
                // Before the font loads, the measure is not updated. Update reassigns the text
                // every busy frame, so it is measured once the font exists.
                if (my_font != null)
                {
                    my_display_string_half_measure = my_font.MeasureString(my_display_string) * 0.5f;
                }
            }
        }


        /// <summary>
        /// If loading fails, my_font stays null, and Draw then shows nothing.
        /// </summary>
        protected override void LoadContent()
        {
            try
            {
                my_sprite_batch = new SpriteBatch(GraphicsDevice);
                my_font = Game.Content.Load<SpriteFont>(my_font_name);
            }
            catch (Exception ie)
            {
            }
            base.LoadContent();
        }

        public override void Initialize()
        {
            // Keeps the first StorageManager component found.
            foreach (GameComponent gc in Game.Components)
            {
                if (gc is StorageManager)
                {
                    my_sm = gc as StorageManager;
                    break;
                }
            }
            base.Initialize();
        }

        public override void Draw(GameTime gameTime)
        {
            if (my_font != null && my_visibility > 0)
            {
                //Draw text in Right Bottom TITLE SAFE AREA Color White Opacity my_visibility 90%..100%
                Vector2 display_string_offset = new Vector2(
                    this.Game.GraphicsDevice.DisplayMode.TitleSafeArea.Right,
                    this.Game.GraphicsDevice.DisplayMode.TitleSafeArea.Bottom);
                my_sprite_batch.Begin();
                Color display_string_color = Color.White;
                float font_scale = 1f;
                // At full visibility alpha pulses between 0.8 × 255 = 204 at sine -1 and 255 at
                // sine 1; while fading, alpha follows the fade level.
                if (my_visibility >= 1f)
                {
                    display_string_color.A = (byte)((0.9f + my_sine_wave * 0.1f) * 255);
                }
                else
                {
                    display_string_color.A = (byte)(my_visibility * 255);
                }

                // For example, visibility 0.5 with sine -1 gives 0.5 + 0.8 - 0.5 = 0.8. At full
                // visibility the sum is 1.8 + sine, so the scale stays clamped at 1 unless the
                // sine drops below -0.8.
                font_scale = MathHelper.Clamp(my_visibility + 0.8f + (my_sine_wave * my_visibility), 0.0f, 1f);


                // Moving left by the full text width and up by one line, then adding the half
                // measure because the origin is the text centre, ends the text at the safe area's
                // right edge one line above its bottom.
                my_sprite_batch.DrawString(my_font, my_display_string,
                    display_string_offset + new Vector2(-my_display_string_half_measure.X * 2f, -my_font.LineSpacing) + my_display_string_half_measure,
                    display_string_color, 0,
                    my_display_string_half_measure, font_scale,
                    SpriteEffects.None, 0);
                my_sprite_batch.End();
            }
            base.Draw(gameTime);
        }
        public string LoadingString
        {
            get
            {
                return my_loading_string;
            }
            set
            {
                my_loading_string = value;
            }
        }
        public string SavingString
        {
            get
            {
                return my_saving_string;
            }
            set
            {
                my_saving_string = value;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The fade rate is 2.5 per second, so a full fade in or out takes 0.4 s.
            my_show = my_sm.IsSaving || my_sm.IsLoading;
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (my_show)
            {
                my_visibility += dt * 2.5f;
            }
            else
            {
                my_visibility -= dt * 2.5f;
            }
            my_visibility = MathHelper.Clamp(my_visibility, 0f, 1f);
            my_sine_wave = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * Math.PI * 4f);
            // Loading wins when both are busy. The text is left unchanged when idle, so the last
            // label stays visible during the fade-out.
            if (my_sm.IsLoading || my_sm.IsSaving)
            {
                if (my_sm.IsLoading)
                {
                    DisplayString = my_loading_string;
                }
                else if (my_sm.IsSaving)
                {
                    DisplayString = my_saving_string;
                }
            }
            base.Update(gameTime);
        }
    }
}
