/*
 * Queues short text messages and shows them one at a time, centred on screen, fading in and out
 * while growing in size. DisplayActionString only queues text. Update advances a shared 0..1 timer
 * and takes the next queued message once the current one has finished. Draw renders the current
 * message, reading its opacity and scale from two curves at that timer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class ActionTextDisplay
    {
        SpriteFont my_font;
        /// <summary>
        /// Progress of the current message; above 1.0 it is finished. Because it starts at 0, a
        /// message queued at startup waits about 0.8 s before it appears.
        /// </summary>
        float my_current_message_display_time = 0;
        string my_current_message;
        Vector2 my_current_message_half_measure;

        Queue<string> my_waiting_messages = new Queue<string>();

        Curve my_text_transparency_curve;
        Curve my_text_size_curve;

        public ActionTextDisplay(SpriteFont use_font)
        {
            my_font = use_font;

            // Opacity fades in over the first 0.15, holds at full until 0.7, then fades to 0 by
            // 1.0.
            my_text_transparency_curve = new Curve();
            my_text_transparency_curve.Keys.Add(new CurveKey(0.0f, 0.0f));
            my_text_transparency_curve.Keys.Add(new CurveKey(0.15f, 1.0f));
            my_text_transparency_curve.Keys.Add(new CurveKey(0.7f, 1.0f));
            my_text_transparency_curve.Keys.Add(new CurveKey(0.9f, 0.3f));
            my_text_transparency_curve.Keys.Add(new CurveKey(1.0f, 0.0f));
            my_text_transparency_curve.ComputeTangents(CurveTangent.Smooth);

            my_text_size_curve = new Curve();
            // Scale grows from 0 to 2 by 0.2, creeps to 3 by 0.6, then swells to 30, so the text
            // blows up as it fades.
            my_text_size_curve.Keys.Add(new CurveKey(0.0f, 0.0f));
            my_text_size_curve.Keys.Add(new CurveKey(0.2f, 2.0f));
            my_text_size_curve.Keys.Add(new CurveKey(0.4f, 2.5f));
            my_text_size_curve.Keys.Add(new CurveKey(0.6f, 3.0f));
            my_text_size_curve.Keys.Add(new CurveKey(0.9f, 10.0f));
            my_text_size_curve.Keys.Add(new CurveKey(1.0f, 30.0f));

            my_text_size_curve.ComputeTangents(CurveTangent.Smooth);
        }

        public void DisplayActionString(string text)
        {
            my_waiting_messages.Enqueue(text);
        }

        public void Update(GameTime gameTime)
        {
            // The 1.25 factor makes each message last 0.8 s (1.0 / 1.25). The timer keeps running
            // while idle, so a newly queued message starts on the next Update.
            my_current_message_display_time += (float)gameTime.ElapsedGameTime.TotalSeconds * 1.25f;
            if (my_current_message_display_time > 1.0f)
            {
                if (my_waiting_messages.Count > 0)   
                {
                    my_current_message = my_waiting_messages.Dequeue();
                    my_current_message_display_time = 0.0f;
                    // Half the text size becomes the draw origin, so the text stays centred on its
                    // position as it scales.
                    my_current_message_half_measure = my_font.MeasureString(my_current_message) * 0.5f;
                }
                else
                    my_current_message = null;

            }
        }

        public void Draw(SpriteBatch into)
        {
            if (my_current_message != null)
            {
                into.DrawString(my_font, my_current_message,
                    new Vector2(globals.resX * 0.5f, globals.TitleSafe.Top + globals.resY * 0.7f),
                        new Color(Color.White, my_text_transparency_curve.Evaluate(my_current_message_display_time)),
                        0.0f, my_current_message_half_measure, my_text_size_curve.Evaluate(my_current_message_display_time), SpriteEffects.None, 0.5f);
            }
        }
    }
}
