/*
 * Tracks a combo-style score multiplier: every counter increase selects a factor from ascending
 * thresholds and restarts a countdown, while Update runs the countdown down and, when it expires,
 * drops the factor by one step. The private UpdateMultiplicator is the single place where the
 * factor is derived, the timer is refilled and FactorChanged is raised. HighestFactor keeps the
 * peak factor reached since construction.
 */
using System;
using System.Linq;

namespace SpaceGame
{
    public class Multiplicator
    {
        public int Factor
        {
            get { return my_current_multiplicator; }
        }
        public int HighestFactor
        {
            get { return my_highest_multiplicator; }
        }
        public int Counter
        {
            get { return my_counter; }
        }
        public float TimeToReset
        {
            get { return my_time_to_reset; }
        }
        public float ResetCooldownTime
        {
            get { return my_reset_cooldown; }
        }
        public float NormalizedTimeToReset
        {
            // Equals 1 right after any counter change or expiry and falls toward 0 as Update
            // consumes the cooldown.
            get { return TimeToReset / ResetCooldownTime; }
        }

        /// <summary>
        /// Raised only when the derived factor actually differs from the previous one, not on every
        /// counter change.
        /// </summary>
        public event Action<Multiplicator> FactorChanged;

        private int my_counter;
        private int my_current_multiplicator = 1;
        private int my_highest_multiplicator = 1;
        /// <summary>
        /// Counter thresholds: the factor is one plus the number of leading thresholds that the
        /// counter has reached.
        /// </summary>
        private int[] my_multiplicator_levels;
        private float my_reset_cooldown = 5f;
        private float my_time_to_reset = 5f; 
        
        
        public Multiplicator(float cooldown, params int[] multiplicator_levels)
        {
            my_multiplicator_levels = multiplicator_levels;
            my_reset_cooldown = cooldown;
            my_time_to_reset = cooldown;
        }
        public void Update(float delta_time)
        {
            my_time_to_reset -= delta_time;

            if (my_time_to_reset <= 0f)
            {
                // Steps down one factor by setting the counter to the threshold of the factor
                // below; with levels {5,10,20} and factor 3 the counter becomes levels[0] = 5,
                // giving factor 2, while factor 2 or lower resets the counter to 0, giving factor
                // 1.
                my_counter = my_current_multiplicator <= 2 ? 0 : my_multiplicator_levels[my_current_multiplicator - 3];

                UpdateMultiplicator();
            }
        }

        public void IncreaseCounter()
        {
            my_counter++;

            UpdateMultiplicator();
        }


        public void IncreaseCounter(int amount)
        {
            my_counter += amount;

            UpdateMultiplicator();
        }

        private void UpdateMultiplicator()
        {
            // Refilling here means each increase, and each expiry, restarts the full cooldown.
            my_time_to_reset = my_reset_cooldown;
            int index;
            // With levels {5,10,20}: counter 7 stops at index 1 (factor 2), counter 25 runs past
            // the end to index 3 (factor 4).
            for (index = 0; index < my_multiplicator_levels.Length; index++)
            {
                if (my_multiplicator_levels[index] > my_counter)
                    break;
            }

            if (my_current_multiplicator != (index+1))
            {
                my_current_multiplicator = index+1;
                my_highest_multiplicator = Math.Max(my_highest_multiplicator, my_current_multiplicator);
                if (FactorChanged != null)
                    FactorChanged(this);
            }
        }

    }
}
