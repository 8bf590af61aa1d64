/*
 * Missile storage equipment holding size * 20 missiles, e.g. 60 for size 3; its update is empty
 * and skips the base update.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class MissileBay : ShipSystem
    {
        public int capacity;

        public MissileBay(SpaceShip pOwner, int pSize)
        {
            Name = Functions.getString("system_ammo");
            icon = globals.textures["Icon_MissileBay"];
            Owner = pOwner;
            size = pSize;
            description = Functions.getString("system_ammo_desc");
            price = 2000;
            capacity = size * 20;
        }

        protected override void update(GameTime gameTime)
        {
        }
    }
}
