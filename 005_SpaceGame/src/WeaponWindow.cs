/*
 * Holds a weapon window's screen rectangle, an optional texture and a public list of game objects.
 * The constructor sets only the rectangle, so the texture stays null until it is assigned through
 * the Texture property.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace SpaceGame
{
    class WeaponWindow
    {
        Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }
        Rectangle position;
        public Rectangle Position
        {
            get { return position; }
            set { position = value; }
        }
        Color curColor = Color.White;
        /// <summary>
        /// The list is created with each instance, so callers can add targets right away without
        /// checking for null.
        /// </summary>
        public List<GameObject> targets = new List<GameObject>();
        public WeaponWindow(Rectangle pPosition)
        {
            this.Position = pPosition;
        }
        public void Draw()
        {

        }
        public void update()
        {


        }

    }
}
