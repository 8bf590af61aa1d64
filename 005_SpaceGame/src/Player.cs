/*
 * Holds one local player's profile and per-mission state: the controlled ship, the signed-in gamer
 * and its presence manager, lifetime counters and settings in a serializable PlayerData, and the
 * current mission's MissionStatistics. Gameplay code reports shots, hits and kills through the
 * On... methods, which update both records and grant awards at fixed totals. The profile is stored
 * as XML through globals.storage_manager under the player's name plus ".profile". On load, the
 * stored settings, award state and key bindings are pushed into globals; on save, they are
 * gathered back from globals first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Velronor.GUI.DebugMenu;

using torravan.Storage;
using torravan.Awards;
using System.Xml;
using System.Xml.Serialization;

namespace SpaceGame
{
    public class Player
    {
        #region Fields
        public string name;
                        
        /// <summary>
        /// Backing field for ship; set it through the property so the ship's back-reference stays
        /// in step.
        /// </summary>
        SpaceShip my_ship;

        public Texture2D picture;
        private SignedInGamer my_gamer;
        private PresenceModeManager my_presence_manager;		

        public Ray aimingRay;
        public SpaceShip aimedShip;
        public bool isOnCollisionCourse;
        public Cue projectileSound;
        #endregion

        #region Methods

        public SpaceShip ship
        {
            get { return my_ship; }
            // Clears the old ship's player link before linking the new one, so a ship that is
            // swapped out no longer points back at this player.
            set { 
                if (my_ship != null)
                {
                    my_ship.player = null;
                }
                my_ship = value;
                if (my_ship != null)
                {
                    my_ship.player = this;
                }
            }
        }

        public bool hasSeenIntro
        {
            get { return my_player_data.hasSeenIntro; }
            set { my_player_data.hasSeenIntro = value;}
        }

        public SignedInGamer Gamer
        {
            get { return my_gamer; }
            // Setting the gamer also builds a new presence manager, so the manager always matches
            // the gamer it was created for.
            protected set
            {
                my_gamer = value;
                my_presence_manager = new PresenceModeManager(my_gamer);
            }
        }

        public PresenceModeManager PresenceManager
        {
            get { return my_presence_manager; }
        }

        [DebugMenuItemBoolean("Game.All Missions unlocked", DefaultBooleanNames.YesNo)]
        public static bool AllMissionsAvailable
        {
            // Acts on the first player only; a progression of 100 or more counts as all missions
            // unlocked.
            get { return globals.players[0].MissionProgression >= 100; }
            set {
                // Turning the option off sets progression to 0 rather than restoring an earlier
                // value.
                if (value)
                {
                    globals.players[0].my_player_data.mission_progression = 100;
                }
                else
                {
                    globals.players[0].my_player_data.mission_progression = 0;
                }
            }
        }

       public  int MissionProgression
        {
            get { return my_player_data.mission_progression; }
        }

        /// <summary>
        /// Call this when a player has finished a mission so next time that one can be played too
        /// </summary>
       public void SetMissionFinished(int mission_index)
        {
            /* Backup, because the all mission cheat will circumvent this process */
            my_player_data.mission_progression = Math.Max(mission_index, my_player_data.mission_progression);
            // Saves at once, so the new progression is stored without waiting for another save.
            AsyncSaveData();
        }
       /// <summary>
       /// With progression 3, any index up to 4 is playable: the finished missions plus the next
       /// one.
       /// </summary>
       public bool CanPlayMission(int mission_index)
        {
            /* Actually can be played if it has already been finished */
            return mission_index <= my_player_data.mission_progression + 1;
        }

        public MissionStatistics StatisticsForCurrentMission
        {
            get { return my_mission_statistics; }
        }

        public void OnProjectileFired()
        {
            // Counts both in the current mission's statistics and in the lifetime totals; only the
            // lifetime totals are part of the saved profile.
            my_mission_statistics.projectiles_fired++;
            my_player_data.total_projectiles_fired++;
        }

        public void OnProjectileHit()
        {
            my_mission_statistics.projectiles_hit++;
            my_player_data.total_projectiles_hit++;
            // The equality checks grant each award once, on the hit that brings the lifetime total
            // to exactly 10000, 100000 or 1000000.
            if (my_player_data.total_projectiles_hit == 10000)
                globals.award_manager.AchieveAward("1mhits");
            else if (my_player_data.total_projectiles_hit == 100000)
                globals.award_manager.AchieveAward("10mhits");
            else if (my_player_data.total_projectiles_hit == 1000000)
                globals.award_manager.AchieveAward("100mhits");
        }

        /// <summary>
        /// Everything that is persisted lives here, and LoadPlayerData replaces the whole object.
        /// </summary>
        public PlayerData my_player_data = new PlayerData();

        #region Mission statistics and achievments
        /// <summary>
        /// Per-mission counters; reset swaps in a fresh object.
        /// </summary>
        MissionStatistics my_mission_statistics = new MissionStatistics();
        #endregion

        public List<ShipType> availableSpaceShips = new List<ShipType>();
        #endregion

        public Player(string pName,SignedInGamer gamer)
        {
            // Goes through the property so a presence manager is created for this gamer.
            Gamer = gamer;
            name = pName;
            availableSpaceShips.Clear();
            ship = null;
            XmlSerializer deserializer = new XmlSerializer(typeof(PlayerData));
        }

        /// <summary>
        /// Clears per-mission state between missions while keeping the lifetime data in
        /// my_player_data.
        /// </summary>
        public void reset()
        {
            availableSpaceShips.Clear();
            aimedShip = null;

            my_mission_statistics = new MissionStatistics();
        }


        #region Achievements

        #endregion

        public void LoadPlayerData(MemoryStream from_data)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(PlayerData));
            XmlReaderSettings reader_settings = new XmlReaderSettings();
            // Documents that contain a DTD are rejected, and no external resources are resolved
            // while reading.
            reader_settings.DtdProcessing = DtdProcessing.Prohibit;
            reader_settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(from_data, reader_settings))
            {
                // Replaces the whole profile object. Fields missing from the XML keep the defaults
                // from PlayerData's initializers, which for key bindings are the current
                // globals.myMap values.
                my_player_data = (PlayerData)deserializer.Deserialize(reader);
            }
            name = my_player_data.name;
            // From here the loaded values are pushed into globals, the reverse of what
            // SavePlayerData gathers.
            globals.award_manager.AchieveInfo = my_player_data.my_award_achievements;
            globals.gamma = my_player_data.gamma;
            globals.volume_Music = my_player_data.volume_music;
            globals.volume_FX = my_player_data.volume_sfx;
            globals.volume_Speech = my_player_data.volume_speech;
            globals.myMap.PrimWeapon = my_player_data.PrimWeapon;
            globals.myMap.SecondaryWeapon = my_player_data.SecondaryWeapon;
            globals.myMap.switchSecondary = my_player_data.switchSecondary;
            globals.myMap.Help = my_player_data.Help;
            globals.myMap.Left = my_player_data.Left;
            globals.myMap.Right = my_player_data.Right;
            globals.myMap.Afterburner = my_player_data.Afterburner;
            globals.myMap.SelectTarget = my_player_data.SelectTarget;
            globals.myMap.StrafeRight = my_player_data.StrafeRight;
            globals.myMap.StrafeLeft = my_player_data.StrafeLeft;
            globals.myMap.IncreaseSpeed = my_player_data.IncreaseSpeed;
            globals.myMap.DecreaseSpeed = my_player_data.DecreaseSpeed;
        }

        public void SavePlayerData(MemoryStream into)
        {
            // Works on a memberwise copy so the live profile is not changed. The copy is shallow,
            // so lists such as my_recent_skirmish_data are shared with the live object.
            PlayerData my_player_data = this.my_player_data.Clone() as PlayerData;
            my_player_data.name = name;
            my_player_data.gamma = globals.gamma;
            my_player_data.volume_music = globals.volume_Music;
            my_player_data.volume_sfx = globals.volume_FX;
            my_player_data.volume_speech = globals.volume_Speech;
            my_player_data.my_award_achievements = globals.award_manager.AchieveInfo;
            my_player_data.PrimWeapon = globals.myMap.PrimWeapon;
            my_player_data.SecondaryWeapon = globals.myMap.SecondaryWeapon;
            my_player_data.switchSecondary = globals.myMap.switchSecondary;
            my_player_data.Help = globals.myMap.Help;
            my_player_data.Left = globals.myMap.Left;
            my_player_data.Right = globals.myMap.Right;
            my_player_data.Afterburner = globals.myMap.Afterburner;
            my_player_data.SelectTarget = globals.myMap.SelectTarget;
            my_player_data.StrafeRight = globals.myMap.StrafeRight;
            my_player_data.StrafeLeft = globals.myMap.StrafeLeft;
            my_player_data.IncreaseSpeed = globals.myMap.IncreaseSpeed;
            my_player_data.DecreaseSpeed = globals.myMap.DecreaseSpeed;
            XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
            serializer.Serialize(into, my_player_data);            
        }

        public void AsyncSaveData()
        {
            // Serializes into a new in-memory buffer and hands it to the storage manager; the
            // completion callback ignores success or failure.
            MemoryStream buffer = new MemoryStream();
            this.SavePlayerData(buffer);
            globals.storage_manager.AsyncSaveRequest(buffer, name + ".profile", null, 
                delegate(bool ok, object a_s) { /* ignore result */ });
        }

        bool my_load_request_completed;
        public bool LoadRequestCompleted { get { return my_load_request_completed; } }

        public void BeginAsyncLoadData(Action<StorageManager.LoadFailedReason> finish_call)
        {            
            // Must match the name AsyncSaveData writes under, so name has to be set before
            // loading.
            string filename = name + ".profile";
            my_load_request_completed = false;
            globals.storage_manager.AsyncLoadRequest(filename, null, 
                delegate(MemoryStream data, StorageManager.LoadFailedReason fail_reason, object s) 
            {
                    // If reading or applying the data throws, the exception is dropped and
                    // completion is still reported below.
                    try
                    {
                        if (data != null)
                            this.LoadPlayerData(data);
                    }
                    catch (Exception ex)
                    {
                    }
                    // Set before the callback runs, so finish_call and anyone polling
                    // LoadRequestCompleted see the load as done; a null stream with a fail reason
                    // also counts as completed.
                    my_load_request_completed = true;
                finish_call(fail_reason);
            });
        }
        #region Skirmish specialities

        internal void OnEnemyDestroyed()
        {
            my_mission_statistics.destroyed_enemies++;
            my_player_data.total_destroyed_enemies++;
        }

        internal void OnSkirmishEnemyDestroyed()
        {
            // Compares the count plus one before incrementing, so each award is granted on exactly
            // the 100th, 1000th or 10000th skirmish kill.
            if (my_player_data.total_destroyed_enemies_in_skirmish+1 == 100) globals.award_manager.AchieveAward("skirmish100beaten");
            else if (my_player_data.total_destroyed_enemies_in_skirmish + 1 == 1000) globals.award_manager.AchieveAward("skirmish1000beaten");
            else if (my_player_data.total_destroyed_enemies_in_skirmish + 1 == 10000) globals.award_manager.AchieveAward("skirmish10000beaten");

            my_player_data.total_destroyed_enemies_in_skirmish++;
        }

        internal void UnlockSkirmishShips(int new_ship_unlock_level)
        {
            // Only raises the level; a lower or equal value changes nothing and triggers no save.
            if (my_player_data.skirmish_ships_unlock_level < new_ship_unlock_level)
            {
                my_player_data.skirmish_ships_unlock_level = new_ship_unlock_level;
                this.AsyncSaveData();
            }
        }

        #endregion

        #region Player Data Structures
        /// <summary>
        /// Written and read with XmlSerializer, so only public fields are stored. A renamed field
        /// falls back to its default when reading a profile written under the old name.
        /// </summary>
        [Serializable]
        public class PlayerData : ICloneable
        {
            #region Mission Progression
            public int mission_progression = 0;
            #endregion

            public List<SkirmishData> my_recent_skirmish_data = new List<SkirmishData>();
            public List<torravan.Awards.AwardManager.AwardData> my_award_achievements = new List<AwardManager.AwardData>();
            public float gamma = 1.0f;

            /** Skirmish-Specific **/
            public int skirmish_ships_unlock_level = 0;

            public string name = "";
            public ShipType shipType = ShipType.SmallTransporter;
            public float volume_music = 0.8f;
            public float volume_sfx = 0.7f;
            public float volume_speech = 1.0f;
            /// <summary>
            /// Key defaults are read from globals.myMap each time a PlayerData is constructed,
            /// including during deserialization and when a Player is created, so globals.myMap must
            /// already exist by then.
            /// </summary>
            public Keys PrimWeapon = globals.myMap.PrimWeapon;
            public Keys SecondaryWeapon = globals.myMap.SecondaryWeapon;
            public Keys switchSecondary = globals.myMap.switchSecondary;
            public Keys Help = globals.myMap.Help;
            public Keys Left = globals.myMap.Left;
            public Keys Right = globals.myMap.Right;
            public Keys Afterburner = globals.myMap.Afterburner;
            public Keys SelectTarget = globals.myMap.SelectTarget;
            public Keys StrafeRight = globals.myMap.StrafeRight;
            public Keys StrafeLeft = globals.myMap.StrafeLeft;
            public Keys IncreaseSpeed = globals.myMap.IncreaseSpeed;
            public Keys DecreaseSpeed = globals.myMap.DecreaseSpeed;
            public long total_projectiles_fired;
            public long total_projectiles_hit;
            public int total_destroyed_enemies;
            public int total_destroyed_enemies_in_skirmish = 0;
            public bool hasSeenIntro = false;

            /// <summary>
            /// Record of one skirmish game, kept in my_recent_skirmish_data.
            /// </summary>
            public class SkirmishData
            {
                public DateTime game_begin = new DateTime();
                public DateTime game_end = new DateTime();
                public double duration_in_milliseconds;
                public long final_score;
                public int final_wave;
                public int destroyed_enemies;
                public int highest_multiplicator = 1;
            }

            public object Clone()
            {
                // Shallow copy: value fields are copied, while lists and their objects are shared.
                return this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Counters for the mission in progress; they are not part of PlayerData, so they are not
        /// saved with the profile.
        /// </summary>
        public class MissionStatistics
        {
            public int destroyed_enemies;
            public int projectiles_fired;
            public int projectiles_hit;
            public int mission_duration_in_milliseconds;
            public int score;

            public MissionStatistics()
            {
            }
        }
        #endregion


    }
}
