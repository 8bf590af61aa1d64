/*
 * Gives the owning ship a speed and acceleration boost while the system is switched on, paying for
 * it with stored energy each frame. A cooldown blocks boosting until stored energy reaches a third
 * of the capacitor size again. Each update clears the boost flag and the player's radial blur,
 * then takes one case: decay speed when off, boost when allowed, end cooldown, or shut off on low
 * energy. Engine reads IsAfterburnerActive to pick its exhaust particles.
 */
using System;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public class Afterburner : ShipSystem
    {
        /// <summary>
        /// Baselines read from the owner at construction; the boost doubles originalMaxVel and
        /// deactivate restores originalAccel.
        /// </summary>
        public float originalMaxVel;
        public float originalAccel;
        bool isCoolDown;

        bool isAfterburnerActive = false;
        public bool IsAfterburnerActive { get { return isAfterburnerActive; } }

        public Afterburner(SpaceShip pOwner)
        {
            Name = Functions.getString("system_afterburner");
            description = Functions.getString("system_afterburner_desc");
            icon = globals.textures["Icon_Afterburner"];
            this.isActive = false;
            Owner = pOwner;
            originalMaxVel = Owner.MaxVel;
            originalAccel = Owner.Acceleration;

            // Starting in cooldown means the first boost waits for stored energy of
            // combinedCapacitorSize / 3, e.g. 100 with a 300 capacitor.
            isCoolDown = true;
            isAfterburnerActive = false;
        }   

        protected override void update(GameTime gameTime)
        {
            bool isPlayerShip = Owner.Equals(globals.players[0].ship);
            if (isPlayerShip)
            {
                globals.radialBlur.isEnabled = false;
            }
                        
            isAfterburnerActive = false;

            if (!isActive)
            {
                // When switched off, speed falls by 0.01% per update (a boosted 200 becomes
                // 199.98) and snaps to the baseline once it is no longer above it.
                if (((SpaceShip)Owner).MaxVel > originalMaxVel)
                    ((SpaceShip)Owner).MaxVel *= 0.9999f;
                else
                    ((SpaceShip)Owner).MaxVel = originalMaxVel;
            }
            else if (isActive && ((SpaceShip)Owner).my_stored_energy_amount >= 0.5f && !isCoolDown)
            {
                // A failed drain starts the cooldown instead of boosting; the cost is
                // getEnergyConsumption() per second scaled by frame time.
                if (((SpaceShip)Owner).TryDrainEnergy(getEnergyConsumption() * (float)gameTime.ElapsedGameTime.TotalSeconds))
                {
                    ((SpaceShip)Owner).MaxVel = originalMaxVel * 2;
                    ((SpaceShip)Owner).Acceleration = 1.15f;
                    ((SpaceShip)Owner).IsAccelerating = true;
                    isAfterburnerActive = true;

                    if (isPlayerShip)
                    {
                        globals.camera.setShake(100, 0.8f);
                        globals.radialBlur.isEnabled = true;
                    }
                }
                else
                {
                    isCoolDown = true;
                }
            }
            else if (isCoolDown && ((SpaceShip)Owner).my_stored_energy_amount >= ((SpaceShip)Owner).combinedCapacitorSize / 3)
            {
                isCoolDown = false;
            }
            else if (((SpaceShip)Owner).my_stored_energy_amount < 0.5f)
                deactivate();

            base.update(globals.gameTime);
        }

        protected virtual float getEnergyConsumption()
        {
            // Per-second cost, e.g. capacitor 700 and generator 140 give 700/7 + 140 = 240.
            return ((SpaceShip)Owner).combinedCapacitorSize / 7f + ((SpaceShip)Owner).combinedGeneratorPower;
        }

        public void deactivate()
        {
            // Cooldown starts only if energy is under a third of capacity; speed is not reset here
            // but decays in update.
            if (((SpaceShip)Owner).my_stored_energy_amount < ((SpaceShip)Owner).combinedCapacitorSize / 3)
            {
                isCoolDown = true;
            }
            isActive = false;
            ((SpaceShip)Owner).Acceleration = originalAccel;
        }
    }
}
