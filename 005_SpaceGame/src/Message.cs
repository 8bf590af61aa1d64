/*
 * Text message tagged with a kind, where type holds one of the _Radio (0) or _System (1)
 * constants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class Message
    {
        public string message;
        public int type;
        
        public Message(int pType, string pMessage)
        {
            type = pType;
            message = pMessage;
        }

        public const int _Radio = 0;
        public const int _System = 1;
    }
}
