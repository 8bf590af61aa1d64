/*
 * Registers the game's one-time awards with an AwardManager from a table of "index:name" strings.
 * RegisterAwards splits each entry at the colon and passes the name and the parsed number to
 * RegisterAward. Other code uses these names as keys when it calls AchieveAward.
 */
using System;

using torravan.Awards;

namespace SpaceGame
{
    public static class OneTimeAwards
    {
        public static void RegisterAwards(AwardManager into_manager)
        {
            foreach (string awardname in AwardNamesWithBitIndices)
            {
                string[] parts = awardname.Split(new char[] { ':' });
                // An entry without a colon throws IndexOutOfRangeException, and a non-numeric
                // prefix throws FormatException, so every entry must keep the "number:name" form.
                into_manager.RegisterAward(parts[1], Int32.Parse(parts[0]));
            }            
        }
        /// <summary>
        /// The numbers run from 0 to 36 in list order, one for each award.
        /// </summary>
        public static string[] AwardNamesWithBitIndices= 
        {"0:mission01completion",
        "1:mission02completion",
        "2:mission03completion",
        "3:mission04completion",
        "4:mission05completion",
        "5:mission06completion",
        "6:mission07completion",
        "7:mission08completion",
        "8:mission09completion",
        "9:mission10completion",
        "10:mission11completion",
        "11:allmissionscompleted",
        "12:skirmishonlygatling",
        "13:skirmishonlylaser",
        "14:skirmishonlyplasma",
        "15:mission0195precision",
        "16:missionprecisionunder10pct",
        "17:skirmishplayed",
        "18:skirmishfirstimprovement",
        "19:skirmishfirstbossbeaten",
        "20:skirmishfirstbossdestroyerbeaten",
        "21:skirmish100beaten",
        "22:skirmish1000beaten",
        "23:skirmish10000beaten",
        "24:skirmish3xmultiplicator",
        "25:skirmish5xmultiplicator",
        "26:skirmish8xmultiplicator",
        "27:mission01fastrace",
        "28:skirmish1mpoints",
        "29:skirmish5mpoints",
        "30:skirmish10mpoints",
        "31:skirmishlevel5",
        "32:skirmishlevel10",
        "33:skirmishlevel20",
        "34:1mhits",
        "35:10mhits",
        "36:100mhits"};
    }
}
