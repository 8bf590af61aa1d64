/*
 * Draws a ship HUD from a target SpaceShip, which defaults to player 0's ship and can be replaced
 * through Target. Draw lists the remaining unguided missiles, guided missiles and torpedoes. Each
 * row appears only while its count is positive and is dimmed unless it is the selected missile
 * type. A private routine draws armor and shield per direction as segmented bars radiating from a
 * fixed center, and writes total percentages at that center. All positions derive from the
 * title-safe area and are scaled by globals.resizeFactor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Displays the state of a ship, e.g. armor, shields etc.
    /// </summary>
    public class ShipState
    {
        private SpaceShip target;
        /// <summary>
        /// Scratch position reused for each element drawn in Draw.
        /// </summary>
        private Vector2 pos;
        /// <summary>
        /// Computed once when the object is created: 250 scaled units plus half the scaled radar
        /// width left of the title-safe right edge, and 90 scaled units below its top. Later
        /// changes to resolution or TitleSafe do not move it.
        /// </summary>
        private Vector2 center = new Vector2(globals.TitleSafe.Right - globals.textures["Radar"].Width * globals.resizeFactor * 0.5f - 250 * globals.resizeFactor,
                                             globals.TitleSafe.Top + 90 * globals.resizeFactor);



        public SpaceShip Target
        {
            get { return target; }
            set { target = value; }
        }

        #region constructor
        /// <summary>
        /// Creates a new ShipState object.
        /// </summary>
        public ShipState()
        {
            // Reads player 0's ship at construction; a later replacement of that ship is not
            // picked up unless Target is set.
            target = globals.players[0].ship;



        }
        #endregion

        #region public methods

        /// <summary>
        /// Draws the shipstate-HUD.
        /// </summary>
        public void Draw()
        {
            // With no target, nothing is drawn.
            if (target == null)
                return;

            // The selected missile type is drawn at alpha 255 and the others at alpha 64.
            if (target.missiles_unguided > 0)
            {
                // Counts sit at right − 470 and icons at right − 420 (scaled). Count rows step
                // down by 35 units: 185, 220 and 255.
                pos = new Vector2(globals.TitleSafe.Right - 470 * globals.resizeFactor, globals.TitleSafe.Top + 185 * globals.resizeFactor);
                globals.ForegroundBatch.DrawString(globals.Titillium40,
                                 target.missiles_unguided.ToString(),
                                 pos,
                                 new Color(255, 255, 255, (target.curMissileType == MissileTypes.unguided) ? 255 : 64 ),
                                 0,
                                 Vector2.Zero,
                                 globals.resizeFactor,
                                 SpriteEffects.None,
                                 0);

                pos = new Vector2(globals.TitleSafe.Right - 420 * globals.resizeFactor, globals.TitleSafe.Top + ( 185 + 10 ) * globals.resizeFactor);
                globals.ForegroundBatch.Draw(globals.textures["Hud_Missile_Unguided"],
                                     pos,
                                     null,
                                     new Color(255, 255, 255, (target.curMissileType == MissileTypes.unguided) ? 255 : 64 ),
                                     0,
                                     Vector2.Zero,
                                     globals.resizeFactor,
                                     SpriteEffects.None,
                                     0);
            }
            if (target.missiles_guided > 0)
            {
                pos = new Vector2(globals.TitleSafe.Right - 470 * globals.resizeFactor, globals.TitleSafe.Top + (185 + 35 ) * globals.resizeFactor);
                globals.ForegroundBatch.DrawString(globals.Titillium40,
                                 target.missiles_guided.ToString(),
                                 pos,
                                 new Color(255, 255, 255, (target.curMissileType == MissileTypes.guided) ? 255 : 64 ),
                                 0,
                                 Vector2.Zero,
                                 globals.resizeFactor,
                                 SpriteEffects.None,
                                 0);

                // Icon rows stack by texture height instead of fixed steps. The unguided icon sits
                // 10 units below the 185 baseline, and the guided icon starts 10 units below the
                // unguided icon's bottom. These slots stay fixed even when an earlier row is
                // hidden.
                pos = new Vector2(globals.TitleSafe.Right - 420  * globals.resizeFactor, globals.TitleSafe.Top + (185 + (10 + globals.textures["Hud_Missile_Unguided"].Height) + 10)  * globals.resizeFactor);
                globals.ForegroundBatch.Draw(globals.textures["Hud_Missile_Guided"],
                                     pos,
                                     null,
                                     new Color(255, 255, 255, (target.curMissileType == MissileTypes.guided) ? 255 : 64),
                                     0,
                                     Vector2.Zero,
                                     globals.resizeFactor,
                                     SpriteEffects.None,
                                     0);
            }
            if (target.torpedos > 0)
            {
                pos = new Vector2(globals.TitleSafe.Right - 470  * globals.resizeFactor, globals.TitleSafe.Top +  (185 + 35 + 35) * globals.resizeFactor);
                globals.ForegroundBatch.DrawString(globals.Titillium40,
                                 target.torpedos.ToString(),
                                 pos,
                                  new Color(255, 255, 255, (target.curMissileType == MissileTypes.torpedo) ? 255 : 64),
                                 0,
                                 Vector2.Zero,
                                 globals.resizeFactor,
                                 SpriteEffects.None,
                                 0);


                // The torpedo icon continues the stack below both missile icon slots.
                pos = new Vector2(globals.TitleSafe.Right - 420 * globals.resizeFactor, globals.TitleSafe.Top + (185 + (10 + globals.textures["Hud_Missile_Unguided"].Height) + (10 + globals.textures["Hud_Missile_Guided"].Height) + 10) * globals.resizeFactor);
                globals.ForegroundBatch.Draw(globals.textures["Hud_Torpedo"],
                                     pos,
                                     null,
                                     new Color(255, 255, 255, (target.curMissileType == MissileTypes.torpedo) ? 255 : 64),
                                     0,
                                     Vector2.Zero,
                                     globals.resizeFactor,
                                     SpriteEffects.None,
                                     0);
            }
        }

        /// <summary>
        /// Draws one segment of a directional bar: an opaque background with the fill texture over
        /// it. The fill is faded by how much of this segment's share the fraction covers.
        /// </summary>
        private void DrawAwayFromCircleMidPoint( Texture2D tex, Texture2D tex_bg, float alpha_factor, float startoffset, int index, int count, int dir)
        {
            // Each of count segments owns a 1/count slice of alpha_factor; the slice start is
            // subtracted and the remainder stretched back to 0–1. With count 3 and alpha_factor
            // 0.5, index 0 gives 1.5, clamped to 1. Index 1 gives (0.5 − 0.333) × 3 = 0.5, and
            // index 2 goes negative, giving 0.
            float index_alpha_fac = 1.0f / count;
            alpha_factor -= index * index_alpha_fac;
            if ( alpha_factor < 0.0f )
            {
                alpha_factor = 0.0f;
            }
            else
            {
                alpha_factor *= 1.0f / index_alpha_fac;
                if ( alpha_factor > 1.0f )
                {
                    alpha_factor = 1.0f;
                }
            }
            Vector2 pos = center;
            float rot = 0.0f;
            // Each higher index sits 4 more scaled units from center. hoffs shifts the strip by
            // half its height so it straddles the axis.
            float offs = ( startoffset + index * 4 ) * globals.resizeFactor;
            float hoffs = tex.Height * 0.5f * globals.resizeFactor;
            SpriteEffects effect = SpriteEffects.None;

            switch( dir )
            {
                // forward 
                case 2:
                    pos.X -= offs;
                    pos.Y -= hoffs ;
                    break;
                // backward
                case 3:
                    // Subtracting the texture width makes the mirrored strip end offs units right
                    // of center, matching case 2, where it starts offs units left of center.
                    pos.X += offs - tex.Width * globals.resizeFactor;
                    pos.Y -= hoffs;
                    effect = SpriteEffects.FlipHorizontally;
                    break;
                // right
                case 0:
                    pos.X += hoffs;
                    pos.Y -= offs ;
                    rot = MathHelper.ToRadians(90) ;
                    break;
                // left
                case 1:
                    pos.X -= hoffs;
                    pos.Y += offs ;
                    rot = MathHelper.ToRadians(-90) ;
                    break;


            }

            // Only the fill fades; the background is always drawn fully opaque.
            Color col = new Color( 255, 255, 255, alpha_factor );
            Color col_bg = new Color( 255, 255, 255, 255 );

            globals.ForegroundBatch.Draw(tex_bg,
                                pos,
                                new Rectangle(0,0,tex_bg.Width,tex_bg.Height),
                                col_bg,
                                rot,
                                Vector2.Zero,
                                globals.resizeFactor,
                                effect,
                                0);
            
            globals.ForegroundBatch.Draw(tex,
                                pos,
                                new Rectangle(0,0,tex.Width,tex.Height),
                                col,
                                rot,
                                Vector2.Zero,
                                globals.resizeFactor,
                                effect,
                                0);
        }

        /// <summary>
        /// Armor bars use 3 segments per direction, starting 60 units out. Shield bars use 5
        /// segments starting at 60 + 3 × 4 + 8 = 80, beyond the outermost armor segment.
        /// </summary>
        private void DrawArmorAndShieldStatus( )
        {
            int alpha_frac = 3;
            float draw_offset = 60.0f;

            for( int dir = 0; dir < 4; dir++ )
            {
                // Per-direction fraction of the maximum. For example, 30 of 120 gives 0.25, which
                // draws segment 0 at alpha 0.75 and leaves the other two empty.
                float shield_amount = target.curArmor.GetValue( dir ) / target.curArmor.MaxValue;
                string tex_alert = "Armor_Low";
                string tex_bg = "Armor_Low_BG";
                for( int i = 0; i < alpha_frac; i++ )
                {
                    DrawAwayFromCircleMidPoint(
                        globals.textures[tex_alert],
                        globals.textures[tex_bg],
                        shield_amount,
                        draw_offset,
                        i, alpha_frac, dir );
                }
            }

            int shield_sectors = 5;
            float newdraw_offset = draw_offset + alpha_frac * 4 + 8;
            for( int dir = 0; dir < 4; dir++ )
            {
                float shield_amount = target.curShield.GetValue(dir) / target.curShield.MaxValue;
                for( int i = 0; i < shield_sectors; i++ )
                {

                    DrawAwayFromCircleMidPoint(
                        globals.textures["Shield_Low"],
                        globals.textures["Shield_Low_BG"],
                        shield_amount,
                        newdraw_offset,
                        i, shield_sectors, dir );
                }
            }


            // write shield amount

            string shield_string = (target.curShield.MaxValue > 0.0f ? (target.curShield.GetTotal() / (target.curShield.MaxValue * 4.0f) ) * 100.0f : 0 ).ToString( "000" ) + "%";
            // Both percentages divide the four-side total by four times MaxValue: shield sides
            // summing to 300 with MaxValue 100 give 75, written "075%". The shield value falls
            // back to 0 when MaxValue is not positive. The shield text sits just above center and
            // the armor text just below it.
            Vector2 textsize = globals.Titillium22.MeasureString( shield_string );
            globals.ForegroundBatch.DrawString(globals.Titillium22, shield_string,
                               new Vector2(center.X - textsize.X / 2, center.Y - textsize.Y),
                               Color.LightBlue);

            string armor_string = ( target.curArmor.GetTotal() / (target.curArmor.MaxValue * 4.0f) * 100.0f ).ToString( "000" ) + "%";
            textsize = globals.Titillium22.MeasureString( armor_string );
            globals.ForegroundBatch.DrawString(globals.Titillium22, armor_string,
                                new Vector2(center.X - textsize.X / 2, center.Y),
                                Color.Gold);

        }

        #endregion

    }
}
