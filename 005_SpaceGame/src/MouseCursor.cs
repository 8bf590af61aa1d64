/*
 * Draws the "MousePointer" texture with its top-left corner at the current mouse position. Width
 * and height are scaled by globals.resizeFactor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class MouseCursor
    {
        Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }
        public float stepTime = 255;
        public float remainingTime = 255;
        public int curStep = 1;
        public int maxStep = 4;
        public bool getBrighter = true;

        public MouseCursor() { }

        public void startAnim() { }

        public void Draw() {
            // Each size is rounded to the nearest pixel, e.g. a 32-pixel texture at factor 1.5
            // becomes 48. The opaque white colour leaves the texture untinted.
            globals.ForegroundBatch.Draw(globals.textures["MousePointer"],
                   new Rectangle(
                       Mouse.GetState().X,
                       Mouse.GetState().Y,
                       (int)Math.Round(globals.textures["MousePointer"].Width * globals.resizeFactor),
                       (int)Math.Round(globals.textures["MousePointer"].Height * globals.resizeFactor)),
                   new Color(
                       (byte)255,
                       (byte)255,
                       (byte)255,
                       (byte)255));
        }

        public void update() {
        }
    }
}
