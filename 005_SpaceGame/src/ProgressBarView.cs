/*
 * Draws a progress bar from a white texture: a faint full-size background rectangle and a stronger
 * filled rectangle sized to the displayed progress. Progresion sets the target value. Update moves
 * the displayed value toward that target by at most 0.3 per second of delta_time, then rebuilds
 * the fill rectangle. Draw only uses what the last Update computed, so the fill appears only after
 * Update has run. Horizontal bars fill from the left and vertical bars fill from the bottom.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
   class ProgressBarView
   {
      Texture2D my_white_texture;

      /// <summary>
      /// Stays empty until the first Update, so before then only the background shows.
      /// </summary>
      Rectangle my_draw_rect = Rectangle.Empty;
      Rectangle my_positioning_rect;

      float my_progression = 0.0f;
      /// <summary>
      /// Lags behind my_progression to animate the fill.
      /// </summary>
      float my_displayed_progression = 0.0f;

      Color my_draw_color = Color.White;
      Color my_bg_color;
      Color my_fg_color;

      public enum Align { Horizontal, Vertical }
      Align my_alignment = Align.Horizontal;

      public Align Alignment
      {
         get { return my_alignment; }
         set { my_alignment = value; }
      }

      /// <summary>
      /// Progresion value, between 0.0f and 1.0f (0% to 100%)
      /// </summary>
      public float Progresion
      {
         get { return my_progression; }
         set { my_progression = value; }
      }

      /// <summary>
      /// Which color shall we draw with this bar.
      /// </summary>
      public Color DrawColor
      {
         get { return my_draw_color; }
         set
         {
            my_draw_color = value;

            // The background uses a quarter of the colour's alpha and the foreground uses half, so
            // an alpha of 255 gives 0.25 and 0.5.
            my_bg_color = new Color(my_draw_color, ((my_draw_color.A / 255.0f) * 0.25f));
            my_fg_color = new Color(my_draw_color, ((my_draw_color.A / 255.0f) * 0.50f));
         }
      }

      /// <summary>
      /// Setup new progress bar.
      /// </summary>
      /// <param name="pure_white">A pure white texture used to create a progress bar.</param>
      /// <param name="positioning_rectangle">Bounding rectangle used for this progress bar.</param>
      /// <param name="draw_color">Color used to draw this bar.</param>
      public ProgressBarView(Texture2D pure_white, Rectangle positioning_rectangle, Color draw_color)
      {
         my_white_texture = pure_white;
         my_positioning_rect = positioning_rectangle;

         // Assigning through the property also sets the derived background and foreground colours.
         DrawColor = draw_color;
      }

      public void Update(float delta_time)
      {
         float direction = my_progression - my_displayed_progression;
         float direction_sign = Math.Sign(direction);
         // Takes the absolute gap, while the sign gives the direction of movement.
         direction = direction_sign < 0 ? -direction : direction;

         // The step is capped at the remaining gap so it never overshoots. At 0.1 s the step is
         // 0.03.
         float change = MathHelper.Clamp(delta_time * 0.3f, 0.0f, direction);
         my_displayed_progression += change * direction_sign;

         if (my_alignment == Align.Horizontal)
         {
            my_draw_rect = new Rectangle(my_positioning_rect.Left, my_positioning_rect.Top,
               (int)(my_positioning_rect.Width * my_displayed_progression), my_positioning_rect.Height);
         }
         else
         {
            // The fill is anchored at the bottom, so the top moves down by the unfilled fraction.
            // With a height of 100 and progress of 0.25, the top is Top+75 and the height is 25.
            my_draw_rect = new Rectangle(my_positioning_rect.Left,
               (int)(my_positioning_rect.Top + my_positioning_rect.Height * (1.0f - my_displayed_progression)), 
               my_positioning_rect.Width,
               (int)(my_positioning_rect.Height * my_displayed_progression));

         }
      }

      public void Draw(SpriteBatch into)
      {
         into.Draw(my_white_texture, my_positioning_rect, my_bg_color);
         into.Draw(my_white_texture, my_draw_rect, my_fg_color);
      }
   }
}
