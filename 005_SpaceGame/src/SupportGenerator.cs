/*
 * Extra generator equipment that adds size * 140 generator power and ten times that as capacitor
 * size to the owner, e.g. 140 and 1400 for size 1. The fields are protected so subclasses can set
 * them.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class SupportGenerator : ShipSystem
    {
        protected float power;
        protected float capacity;

        public SupportGenerator(SpaceShip pOwner, int pSize)
        {
            Name = Functions.getString("system_generator");
            description = Functions.getString("system_generator_desc");
            icon = globals.textures["Icon_SupportGenerator"];
            Owner = pOwner;
            size = pSize;
            
            power = size * 140;
            capacity = power * 10;
        }

        public override float AdditionalGeneratorPower
        {
            get
            {
                return power;
            }
        }

        public override float AdditionalCapacitorSize
        {
            get
            {
                return capacity;
            }
        }

    }
}
