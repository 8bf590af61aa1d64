/*
 * Passive energy store that adds size * 100 to the owner's capacitor total through
 * AdditionalCapacitorSize, e.g. 300 for size 3.
 */
namespace SpaceGame
{
    public class Capacitor : ShipSystem
    {
        float capacity;

        public Capacitor(SpaceShip pOwner, int pSize)
        {
            Name = "Haupt-Energiespeicher";
            description = "Energiespeicher lagern die überschüssige Generatorleistung, um sie bei Bedarf wieder freizugeben.";
            Owner = pOwner;
            size = pSize;

            capacity = size * 100;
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
