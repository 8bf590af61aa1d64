/*
 * Radial menu entry that adds a text label, drawn in white and centred on the item's position over
 * the inherited background.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Menu
{
   class RadialMenuItemText : RadialMenuItem
   {
      private string my_text;

      public virtual string Text { get { return my_text; } set { my_text = value; } }

      public RadialMenuItemText(RadialMenuSkin skin, string text)
         : base(skin)
      {
         my_text = text;
      }

      public override void DrawForeground(SpriteBatch into, Vector2 center_position, float angle, float transition)
      {
         // Half the measured size is used as the origin, so a 100x20 string gets origin (50,10)
         // and is centred.
         Vector2 string_offset = my_skin.Font.MeasureString(Text) * 0.5f;
         into.DrawString(my_skin.Font, Text, center_position, Color.White,
            0.0f, string_offset, 1.0f, SpriteEffects.None, 0.500f);
      }
   }
}
