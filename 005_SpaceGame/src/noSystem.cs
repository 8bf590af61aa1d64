/*
 * Placeholder that fills an empty equipment slot, with a localised name, the empty-slot icon, no
 * price and type _None. Its update does nothing.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class noSystem : ShipSystem
    {
        public noSystem()
        {
            this.Name = Functions.getString("system_no_system");
            this.icon = globals.textures["EquipmentSlot_Empty"];
            this.description = "";
            this.price = 0;
            this.type = _None;
        }
        protected override void update(GameTime gameTime)
        {
        }
    }
}
