// The skirmish files name this store both as Velronor.Skirmish.ExperienceStore and, from namespace SpaceGame, as ExperienceStore.
global using Velronor.Skirmish;
using System;

namespace Velronor.Skirmish
{
    /// <summary>
    /// The experience points the player earns in a skirmish and spends on levelling his weapons and systems.
    /// </summary>
    public class ExperienceStore
    {
        /// <summary>
        /// Called with the points spent and a text to show for them.
        /// </summary>
        public event Action<int, string> OnXPSpent;

        public int ExperiencePoints { get; private set; }
        public int TotalGatheredExperiencePoints { get; private set; }

        /// <summary>
        /// TotalGatheredExperiencePoints changes only here, so spending never lowers it.
        /// </summary>
        public void RewardExperiencePoints(int amount)
        {
            ExperiencePoints += amount;
            TotalGatheredExperiencePoints += amount;
        }

        /// <summary>
        /// Spending the whole balance is allowed. On refusal nothing changes and OnXPSpent is not
        /// raised. Spending 50 sends the text "-50 XP".
        /// </summary>
        public bool TrySpendExperiencePoints(int amount)
        {
            if (amount > ExperiencePoints)
            {
                return false;
            }
            ExperiencePoints -= amount;
            if (OnXPSpent != null)
            {
                OnXPSpent(amount, "-" + amount + " XP");
            }
            return true;
        }
    }
}
