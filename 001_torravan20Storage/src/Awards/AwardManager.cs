using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace torravan.Awards
{
    /// <summary>
    /// Keeps the registered awards and which of them the player has achieved
    /// </summary>
    public class AwardManager : GameComponent
    {
        /// <summary>
        /// What is saved with the player for each achieved award
        /// </summary>
        public class AwardData
        {
            public string ID;
            public int BitIndex;
            public bool WasNoticed;
        }

        /// <summary>
        /// Both collections hold the same Award objects. The list keeps registration order and the
        /// dictionary finds an award by id.
        /// </summary>
        List<Award> my_awards = new List<Award>();
        Dictionary<string, Award> my_awards_by_id = new Dictionary<string, Award>();

        /// <summary>
        /// Raised with the award's id the first time an award is achieved
        /// </summary>
        public event Action<string> OnAwardAchieved;

        protected AwardManager(Game g)
            : base(g)
        {
        }

        public static AwardManager Attach(Game attach_to)
        {
            AwardManager manager = new AwardManager(attach_to);
            attach_to.Components.Add(manager);
            return manager;
        }

        public void RegisterAward(string id, int bit_index)
        {
            Award award = new Award(id, bit_index);
            // The dictionary is filled first, so a duplicate id throws before the list gets a
            // second entry.
            my_awards_by_id.Add(id, award);
            my_awards.Add(award);
        }

        public void AchieveAward(string id)
        {
            // An id that was never registered throws KeyNotFoundException.
            Award award = my_awards_by_id[id];
            // A second achievement is ignored, so the event fires only once per award until
            // ResetAwards.
            if (award.IsAchieved)
                return;
            award.IsAchieved = true;
            award.WasNoticed = false;
            if (OnAwardAchieved != null)
                OnAwardAchieved(id);
        }

        public void ResetAwards()
        {
            foreach (Award award in my_awards)
            {
                award.IsAchieved = false;
                award.WasNoticed = false;
            }
        }

        /// <summary>
        /// All registered awards in the order they were registered
        /// </summary>
        public List<Award> AwardList
        {
            // This is the live list. Awards added through it are not in my_awards_by_id.
            get { return my_awards; }
        }

        public int AwardCount
        {
            get { return my_awards.Count; }
        }

        public int NumUnlockedAwards
        {
            get { return my_awards.FindAll(a => a.IsAchieved).Count; }
        }

        public bool AnyAwardUnnoticed
        {
            get { return my_awards.Exists(a => a.IsAchieved && !a.WasNoticed); }
        }

        /// <summary>
        /// The achieved awards, as they are saved with the player; setting it replaces all achievements
        /// </summary>
        public List<AwardData> AchieveInfo
        {
            get
            {
                List<AwardData> info = new List<AwardData>();
                foreach (Award award in my_awards)
                {
                    if (award.IsAchieved)
                        info.Add(new AwardData() { ID = award.ID, BitIndex = award.BitIndex, WasNoticed = award.WasNoticed });
                }
                return info;
            }
            set
            {
                // Resetting first leaves the awards missing from value unachieved. Awards are
                // matched by ID only, so the saved BitIndex is not read, an unknown ID throws, and
                // no OnAwardAchieved event is raised.
                ResetAwards();
                foreach (AwardData data in value)
                {
                    Award award = my_awards_by_id[data.ID];
                    award.IsAchieved = true;
                    award.WasNoticed = data.WasNoticed;
                }
            }
        }
    }
}
