/*
 * Afterburner energy use is a fifth of the ship's combined capacitor size, plus half the support
 * generator level (0 if none), plus combined generator power.
 */
namespace SpaceGame
{
    class SkirmishAfterburner : Afterburner
    {

        public SkirmishAfterburner(SpaceShip pOwner): base(pOwner)
        {
        }

        protected override float getEnergyConsumption()
        {
            SpaceShip lChar = (SpaceShip)Owner;
            int lSupportGeneratorLevel = 0;
            ShipSystem lSupGen = lChar.GetSystem<LevelableSupportGenerator>();
            if (lSupGen != null)
                lSupportGeneratorLevel = (lSupGen as LevelableSupportGenerator).Level;
            // Example: capacitor 500, level 2, power 10 gives 100 + 1 + 10 = 111.
            return lChar.combinedCapacitorSize / 5.0f + (float)lSupportGeneratorLevel / 2.0f + lChar.combinedGeneratorPower;
        }

    

    }
}
