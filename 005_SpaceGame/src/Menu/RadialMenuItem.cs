/*
 * Base entry of a radial menu. It draws the skin's background texture centred on a given point,
 * and the background grows and tints toward red as a smoothed hover value rises. The foreground
 * and input hooks are left empty for subclasses. IsHovered feeds the hover smoother, Update
 * advances it each frame, and the draw methods read its Time for the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Menu
{
   class RadialMenuItem
   {
      protected RadialMenuSkin my_skin;

      private bool my_is_hovered = false;
      private float my_hover_depth = 0.0f;

      /// <summary>
      /// Eases the hover state over time, and its Time value scales both the enlargement and the
      /// tint.
      /// </summary>
      private SmoothHover my_smooth_hover = new SmoothHover(10f);

      private Color my_background_color = Color.White;

      public RadialMenuItem(RadialMenuSkin skin)
      {
         my_skin = skin;
      }

      public virtual void DrawBackground(SpriteBatch into, Vector2 center_position, float angle, float transition)
      {
         Rectangle rect = new Rectangle((int)center_position.X, (int)center_position.Y, my_skin.ItemBackground.Width, my_skin.ItemBackground.Height);
         rect.Offset(-rect.Width / 2, -rect.Height / 2);
         // Inflate adds the amount on each side, so a HoverTime of 0.5 grows the rectangle by 10
         // px per side, 20 px wider and taller in all.
         rect.Inflate((int)(20.0f * HoverTime), (int)(20.0f * HoverTime));

         // Blends from the configured colour toward red in proportion to HoverTime.
         into.Draw(my_skin.ItemBackground, rect, Color.Lerp(my_background_color, Color.Red, HoverTime));
      }

      public virtual void DrawForeground(SpriteBatch into, Vector2 center_position, float angle, float transition)
      {

      }

      public virtual void Draw(SpriteBatch into, Vector2 center_position, float angle, float transition)
      {
         // The background is issued before the foreground.
         DrawBackground(into, center_position, angle, transition);
         DrawForeground(into, center_position, angle, transition);
      }

      public virtual void Update(GameTime gameTime)
      {
         // This has to run every frame, or the hover effect never moves.
         my_smooth_hover.Update(gameTime);
      }

      public virtual void HandleInput(PlayerIndex from_player)
      {

      }

      protected float HoverTime { get { return my_smooth_hover.Time; } }
      /// <summary>
      /// Setting this also forwards the value to the smoother, so the animation follows the hover
      /// state.
      /// </summary>
      public bool IsHovered { get { return my_is_hovered; } set { my_is_hovered = value; my_smooth_hover.Hover = value; } }
      public float HoverDepth { get { return my_hover_depth; } set { my_hover_depth = value; } }
      public Color BackgroundColor { get { return my_background_color; } set { my_background_color = value; } }
   }
}
