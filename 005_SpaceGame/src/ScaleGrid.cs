/*
 * Draws a texture region as a nine-slice box that can cover a rectangle of any size without
 * stretching its corners. The constructor cuts the source region once into a 3x3 grid of equal
 * cells. Draw then places the four corner cells at native size in the corners of the target area
 * and stretches the four edge cells along one axis between them. It stretches the center cell to
 * fill the rest.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Scale9Grid
{
    class ScaleGrid
    {
        private Texture2D my_texture = null;
        /// <summary>
        /// Holds the nine source cells in row-major order, 0 to 2 on the top row and 6 to 8 on the
        /// bottom, set once by the constructor.
        /// </summary>
        private Rectangle[] my_edge_rects = null;
        private Vector2[] my_offsets = null;

        public ScaleGrid(Texture2D base_texture, Rectangle source_rect)
        {
            //SOURCE TEXTURE MAP
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 0 | rect 1 |  rect 2   | 
            //  |        |        |           | 
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 3 | rect 4 |  rect 5   | 
            //  |        |        |           | 
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 6 | rect 7 |  rect 8   | 
            //  |        |        |           | 
            //  -------------------------------

            my_texture = base_texture;

            //create source rects
            my_edge_rects = new Rectangle[9];
            int source_w = source_rect.Width;
            int source_h = source_rect.Height;

            // Integer division drops remainders. A 100x62 source gives 33x20 cells, so the last
            // pixel column and the last two pixel rows are never drawn.
            int third_w = source_w / 3;
            int third_h = source_h / 3;

            Rectangle outter = new Rectangle(source_rect.X, source_rect.Y, third_w, third_h);
            for (int i = 0; i < 9; i++)
            {
                // Rectangle is a struct, so each element gets its own copy. The Offset calls below
                // then move array elements in place without affecting the others.
                my_edge_rects[i] = outter;
            }

            //offset to make 3x3 grid;
            my_edge_rects[0].Offset(0, 0);
            my_edge_rects[1].Offset(third_w, 0);
            my_edge_rects[2].Offset(2 * third_w, 0);

            my_edge_rects[3].Offset(0, third_h);
            my_edge_rects[4].Offset(third_w, third_h);
            my_edge_rects[5].Offset(2 * third_w, third_h);

            my_edge_rects[6].Offset(0, 2 * third_h);
            my_edge_rects[7].Offset(third_w, 2 * third_h);
            my_edge_rects[8].Offset(2 * third_w, 2 * third_h);
        }

        /// <summary>
        /// Uses the whole texture as the source region.
        /// </summary>
        public ScaleGrid(Texture2D base_texture)
            : this(base_texture, new Rectangle(0, 0, base_texture.Width, base_texture.Height))
        { }

        public void Draw(SpriteBatch into, Rectangle cover_area, Color tint_color)
        {
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 0 | rect 1 |  rect 2   | 
            //  |        |        |           | 
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 3 | rect 4 |  rect 5   | 
            //  |        |        |           | 
            //  -------------------------------
            //  |        |        |           | 
            //  | rect 6 | rect 7 |  rect 8   | 
            //  |        |        |           | 
            //  -------------------------------

            //draw four corners
            into.Draw(my_texture, new Vector2(cover_area.X, cover_area.Y), my_edge_rects[0], tint_color);
            // The right and bottom corners are placed by subtracting the cell size from the far
            // edge of cover_area, so the corners line up with the area's corners.
            into.Draw(my_texture, new Vector2(cover_area.X + cover_area.Width - my_edge_rects[2].Width, cover_area.Y), my_edge_rects[2], tint_color);
            into.Draw(my_texture, new Vector2(cover_area.X, cover_area.Y + cover_area.Height - my_edge_rects[6].Height), my_edge_rects[6], tint_color);
            into.Draw(my_texture, new Vector2(cover_area.X + cover_area.Width - my_edge_rects[8].Width, cover_area.Y + cover_area.Height - my_edge_rects[8].Height), my_edge_rects[8], tint_color);

            //draw edges
            into.Draw(my_texture, new Rectangle(cover_area.X + my_edge_rects[0].Width, cover_area.Y, cover_area.Width - my_edge_rects[0].Width - my_edge_rects[2].Width, my_edge_rects[1].Height), my_edge_rects[1], tint_color);
            // Each edge spans the gap between its two corners. For cover_area (10,10,200,100) with
            // 33x20 cells, the top edge starts at x 43 with width 134 and height 20, and this
            // bottom edge sits at y 90.
            into.Draw(my_texture, new Rectangle(cover_area.X + my_edge_rects[6].Width, cover_area.Y + cover_area.Height - my_edge_rects[7].Height, cover_area.Width - my_edge_rects[6].Width - my_edge_rects[8].Width, my_edge_rects[7].Height), my_edge_rects[7], tint_color);

            // The side edges keep the cell width and stretch vertically over the height left after
            // the top and bottom corners. That height reaches zero when cover_area is exactly two
            // cells tall.
            into.Draw(my_texture, new Rectangle(cover_area.X, cover_area.Y + my_edge_rects[0].Height, my_edge_rects[3].Width, cover_area.Height - my_edge_rects[0].Height - my_edge_rects[6].Height), my_edge_rects[3], tint_color);
            into.Draw(my_texture, new Rectangle(cover_area.X + cover_area.Width - my_edge_rects[5].Width, cover_area.Y + my_edge_rects[2].Height, my_edge_rects[5].Width, cover_area.Height - my_edge_rects[2].Height - my_edge_rects[8].Height), my_edge_rects[5], tint_color);

            //fill in center
            into.Draw(my_texture, new Rectangle(cover_area.X + my_edge_rects[0].Width, cover_area.Y + my_edge_rects[0].Height, cover_area.Width - my_edge_rects[0].Width - my_edge_rects[2].Width, cover_area.Height - my_edge_rects[0].Height - my_edge_rects[6].Height), my_edge_rects[4], tint_color);

        }
        /// <summary>
        /// Draws untinted, since a white tint leaves the texture colors unchanged.
        /// </summary>
        public void Draw(SpriteBatch into, Rectangle cover_area)
        {
            Draw(into, cover_area, Color.White);
        }

    }
}
