/*
 * Shows scenario messages one at a time in a translucent on-screen box. update takes the next
 * entry off the front of globals.scenario.messages whenever the display timer runs out, and keeps
 * the replaced message in oldMessage. Draw paints the box while either message is set, but draws
 * the text only for the current one. update must run each frame for the queue to advance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class MessageWindow
    {
        Texture2D texture;
        Vector2 size;
        Vector2 position;
        /// <summary>
        /// Milliseconds left before the next message is taken; it is reset to zero whenever it runs
        /// out.
        /// </summary>
        public float viewTimer;

        public Message curMessage;
        public Message oldMessage;

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        Color curColor = Color.White;


        public MessageWindow(Vector2 pPosition, Vector2 pSize)
        {
            Position = pPosition;
            Size = pSize;
        }

        public void Draw()
        {
            // Because oldMessage also counts, the box stays up for one more update after the last
            // message clears, until the next update sets oldMessage to null as well.
            if (oldMessage != null || curMessage != null)
            {
                globals.ForegroundBatch.Draw(
                                texture,
                                new Rectangle((int)Math.Round(Position.X), (int)Math.Round(Position.Y), (int)Math.Round(Size.X), (int)Math.Round(Size.Y)),
                                new Color(255,255,255,150));
            }

            if (curMessage != null)
            {   
                globals.ForegroundBatch.DrawString(
                    globals.Titillium22, 
                    curMessage.message, 
                    Vector2.Add(Position, new Vector2(10, 5)), 
                    curColor);
            }
        }

        public void update()
        {
            // Only messages of type 0 expire; any other type freezes the timer, so it stays shown
            // for as long as it is current.
            if (curMessage == null || curMessage.type == 0)
            {
                viewTimer -= globals.gameTime.ElapsedGameTime.Milliseconds;
            }

            if (viewTimer <= 0)
            {
                viewTimer = 0;
                if (globals.scenario.messages.Count > 0)
                {
                        oldMessage = curMessage;
                        curMessage = globals.scenario.messages[0];
                        globals.scenario.messages.RemoveAt(0);
                        // Each new message is shown for 8000 ms of game time.
                        viewTimer = 8000;
                }
                else
                {   
                    oldMessage = curMessage;
                    curMessage = null;
                }
            }
        }



    }
}
