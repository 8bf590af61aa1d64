/*
 * Main power generator that reports size * 140 generator power and size * 20 capacitor size, e.g.
 * 420 and 60 for size 3.
 */
namespace SpaceGame
{
    public class Generator : ShipSystem
    {
        public float power;
        float capacity;

        public Generator(SpaceShip pOwner, int pSize)
        {
            Name = "Hauptgenerator";
            description = "This is the Primary Energy Generator of your Ship.";
            Owner = pOwner;
            size = pSize;

            power = size * 140;
            capacity = size * 20;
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
