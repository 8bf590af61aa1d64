/*
 * Base type for ship equipment: it holds shop and display data, an active flag and a status, and
 * has virtual hooks through which equipment adds to the owner's capacitor size and generator
 * power.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class ShipSystem : GameObject
    {
        /// <summary>
        /// Type value marking an empty slot, used by noSystem.
        /// </summary>
        public const int _None = -1;

        public string description;
        public int size;
        public int price;
        public int type;
        public Texture2D icon;

        public bool isActive = true;
        /// <summary>
        /// Engine scales flight values by status at construction and emits no trails when it is 0
        /// or below.
        /// </summary>
        public float status = 1;

        /// <summary>
        /// Defaults to zero; Capacitor, Generator and SupportGenerator override it.
        /// </summary>
        public virtual float AdditionalCapacitorSize
        {
            get
            {
                return 0;
            }
        }

        public virtual float AdditionalGeneratorPower
        {
            get
            {
                return 0;
            }
        }

        

        protected virtual void update(GameTime gameTime, List<GameObject> targets)
        {
            // The targets list and the gameTime argument are not used; the base update gets
            // globals.gameTime.
            base.update(globals.gameTime);
        }
    }

}
