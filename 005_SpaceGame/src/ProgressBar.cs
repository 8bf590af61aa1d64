/*
 * Draws progress bars on globals.ForegroundBatch using the "Icon_Star" texture. A bar is either a
 * cropped strip of the icon or a coloured fill over a tinted background, with an optional
 * percentage label.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpaceGame
{
    class ProgressBar
    {
        public const int _None = 0;
        public const int _Simple = 1;
        public const int _Scale = 2;

        /// <summary>
        /// Shows pCurValue / pMaxValue rounded up to tenths by cropping the texture's width, with a
        /// fixed 44-pixel source height. For 33 of 100, ceil(3.3) = 4, so 40% of the width is
        /// drawn.
        /// </summary>
        public static void Draw(int pX, int pY, int pWidth, int pHeight, float pMaxValue, float pCurValue, byte pAlpha)
        {
            globals.ForegroundBatch.Draw(globals.textures["Icon_Star"], new Vector2(pX, pY), new Rectangle(0, 0, (int)Math.Round(globals.textures["Icon_Star"].Width * (Math.Ceiling((pCurValue / pMaxValue) * 10) * 0.10f)), 44), new Color(Color.White, pAlpha), 0f, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0f);
        }

        public static void Draw(int pX, int pY, int pWidth, int pHeight, float pMaxValue, float pCurValue, int pBorder, Color pBgColor, bool pShowValue, byte pAlpha)
        {
            // Draws the background at full scaled size in pBgColor. The fill drawn over it uses
            // pCurValue directly as a 0 to 1 fraction.
            globals.ForegroundBatch.Draw(globals.textures["Icon_Star"], new Rectangle(pX, pY, (int)Math.Round(pWidth * globals.resizeFactor), (int)Math.Round(pHeight * globals.resizeFactor)), new Color(pBgColor, pAlpha));


            // The fill colour runs from red through yellow to green: (255,127,0) at 0.25, yellow
            // at 0.5, (127,255,0) at 0.75 and green at 1. The byte casts truncate 127.5 to 127.
            if (pCurValue < 0.5f)
            {
                globals.ForegroundBatch.Draw(globals.textures["Icon_Star"], new Rectangle(pX,
                  pY,
                  (int)Math.Round((pWidth ) * pCurValue * globals.resizeFactor),
                  (int)Math.Round((pHeight) * globals.resizeFactor)),
                  new Color((byte)255, (byte)(255 * (pCurValue * 2)), (byte)0, pAlpha));
            }
            else
            {
                globals.ForegroundBatch.Draw(globals.textures["Icon_Star"], new Rectangle(pX,
                   pY,
                   (int)Math.Round((pWidth ) * pCurValue * globals.resizeFactor),
                   (int)Math.Round((pHeight) * globals.resizeFactor)),
                   new Color((byte)(255 - (255 * (pCurValue - 0.5f) * 2)), (byte)255, (byte)0, pAlpha));

            }

            if (pShowValue)
            {
                // The percentage is centred on the unscaled width and drawn in black at scale 1.
                globals.ForegroundBatch.DrawString(globals.Titillium22, Math.Round((pCurValue * 100)) + " %",
                    new Vector2(
                        pX + pWidth / 2 - globals.Titillium22.MeasureString(Math.Round((pCurValue * 100)) + " %").X / 2,
                        pY),
                    new Color(Color.Black, pAlpha), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
            }
        }
    }
}
