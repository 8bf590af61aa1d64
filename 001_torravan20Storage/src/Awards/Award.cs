using System;

namespace torravan.Awards
{
    /// <summary>
    /// One award a player can achieve once
    /// </summary>
    public class Award
    {
        /// <summary>
        /// bit_index is stored as given; nothing here checks it against the indices of other
        /// awards.
        /// </summary>
        public Award(string id, int bit_index)
        {
            ID = id;
            BitIndex = bit_index;
        }

        public string ID { get; private set; }
        /// <summary>
        /// Fixed position of this award in the bit field of all awards
        /// </summary>
        public int BitIndex { get; private set; }
        /// <summary>
        /// AwardManager sets this when the award is achieved; setting it directly raises no
        /// OnAwardAchieved event.
        /// </summary>
        public bool IsAchieved { get; set; }
        /// <summary>
        /// False until the player has seen the award since achieving it
        /// </summary>
        public bool WasNoticed { get; set; }
    }
}
