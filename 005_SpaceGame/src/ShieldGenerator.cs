/*
 * Shield equipment that moves ship energy into the current shield each update. Capacity is size *
 * 200 and power is a tenth of that. The per-second energy consumption equals power, e.g. 400
 * capacity and 40 per second for size 2.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class ShieldGenerator : ShipSystem
    {
        public float power;
        public float capacity;
        public float energyConsumption;

        public ShieldGenerator(SpaceShip pOwner, float pSize)
        {
            Name = Functions.getString("system_shield");
            icon = globals.textures["Icon_ShieldGenerator"];
            Owner = pOwner;
            size = (int)pSize;
            description = Functions.getString("system_shield_desc");
            price = 8000;

            capacity = pSize * 200;
            power = capacity / 10;

            energyConsumption = power;
        }

        protected override void update(GameTime gameTime)
        {
            SpaceShip owner = Owner as SpaceShip;

            // drainEnergy returns what it actually took, which may be less than the request, and
            // only that is offered to the shield.
            float actual_energy_drained = owner.drainEnergy(energyConsumption * (float)gameTime.ElapsedGameTime.TotalSeconds);

            float actual_energy_added = owner.curShield.DistributeEnergy(actual_energy_drained);
            // Whatever DistributeEnergy returns is handed back to the ship's store.
            owner.RestoreEnergy(actual_energy_added);
        }
    }
}
