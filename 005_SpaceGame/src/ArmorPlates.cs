/*
 * Passive armour equipment whose strength grows with its size; its update does nothing and does
 * not call the base update.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class ArmorPlates : ShipSystem
    {
        public float strenght;

        public ArmorPlates(SpaceShip pOwner, float pSize)
        {
            Name = Functions.getString("system_armor");
            icon = globals.textures["Icon_Armor"];
            Owner = pOwner;
            size = (int)pSize;
            description = Functions.getString("system_armor_desc");
            price = 3000;
            
            // Strength uses the unrounded size, e.g. 2.5 gives 750, while size itself is truncated
            // to 2.
            strenght = pSize * 300;
        }

        protected override void update(GameTime gameTime)
        {
        }
    }
}
