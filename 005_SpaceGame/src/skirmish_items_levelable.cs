/*
 * Three levelable ship systems (armor, support generator and shield generator) derive their stats
 * from their level with fixed formulas. Each prices the next level in experience on an exponential
 * curve and reports current values and next-level gains through FillColumnInformation. TryLevelUp
 * asks the experience store to spend the cost of level GetCurrentLevel() + 1. Only when that
 * succeeds does it raise the level and recompute stats; armor and shield then call the owner's
 * Prepare method so the ship takes up the new values.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    class LevelableArmor : ArmorPlates, LevelableItem
    {
        private int my_level;
        public int Level
        {
            get
            {
                return my_level;
            }
            set
            {
                // Unlike the two generators, setting Level here leaves strenght at its old value
                // until the next level-up.
                my_level = value;
            }
        }

        public LevelableArmor(SpaceShip pOwner)
            : base(pOwner, 1.0f)
        {
            // my_level is still 0 here, so strength starts at 150.
            strenght = StrengthOfLevel(my_level);
        }

        public LevelableArmor(SpaceShip pOwner, int level)
            : base(pOwner, 1.0f)
        {
            my_level = level;
            strenght = StrengthOfLevel(my_level);
        }


        #region LevelableArmor Members

        public int GetXPNeededForLevel(int level)
        {
            // Example: level 1 costs floor(e^0.4 × 150) = 223, and level 2 costs floor(e^0.8 ×
            // 150) = 333.
            return (int) Math.Floor((float)Math.Exp(level * 0.4) * 150.0f);
        }

        public int GetCurrentLevel()
        {
            return my_level;
        }

        public string GetName()
        {
            return globals.strings["skirmish_shipsystems_armor"];
        }

        public bool TryLevelUp(ExperienceStore xp_store)
        {
            // Costs the next level's price; if spending fails, level and strength stay unchanged.
            if (xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel() + 1)))
            {
                my_level++;
                // Recomputed before PrepareArmor so the ship reads the new strength.
                strenght = StrengthOfLevel(my_level);
                (this.Owner as SpaceShip).PrepareArmor();
                return true;
            }
            return false;
        }

        public Texture2D Icon {
            get { return globals.textures["Skirmish_Icon_Armor"]; }
        }

        public Texture2D IconSquare
        {
            get { return globals.textures["Icon_Armor"]; }
        }

        #endregion


        #region Level-dependent properties.


        private int StrengthOfLevel (int level)
        {
            // Linear: level 0 gives 150, level 1 gives 300, +150 per level.
            return (level + 1) * 150;
        }
        #endregion



        public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
        {
            // Writes one row, so each array needs at least one slot. c2 holds the current value
            // and c3 the gain from one more level, here always 150.
            row_count = 1;
            c1[0] = globals.strings["skirmish_shipsystems_armor_strength"];
            c2[0] = strenght;
            c3[0] = StrengthOfLevel(my_level + 1) - strenght;

        }
    }

    class LevelableSupportGenerator : SupportGenerator, LevelableItem
    {
        private int my_level;
        public int Level
        {
            get
            {
                return my_level;
            }
            set
            {
                my_level = value;
                // Keeps power and capacity in step with any level assigned from outside.
                CalculateStatsByLevel();
            }
        }

        public LevelableSupportGenerator(SpaceShip pOwner)
            : base(pOwner, 1)
        {
            // Level 0 gives capacity 100 and power 50.
            CalculateStatsByLevel();
        }

        #region Level-dependent properties.


        private float PowerOfLevel (int level)
        {
            // Example level 2: capacity 3 × 100 + 4 × 5 = 320, power 320 / 2.4 ≈ 133.3.
            return CapacityOfLevel(level) / (2 + level * 0.2f);
        }
        private float CapacityOfLevel(int level)
        {
            return (level + 1) * 100 + level * level * 5;
        }


        private void CalculateStatsByLevel()
        {
            power = PowerOfLevel(my_level);
            capacity = CapacityOfLevel(my_level);
        }


        #endregion


        #region LevelableSupportGenerator Members

        public int GetXPNeededForLevel(int level)
        {
            // Example: level 1 costs floor(e^0.3 × 50) = 67.
            return (int) Math.Floor(Math.Exp(level * 0.3) * 50);
        }

        #endregion

        #region LevelableItem Members

        public int GetCurrentLevel()
        {
            return my_level;
        }

        public string GetName()
        {
            return globals.strings["skirmish_shipsystems_energy"];
        }

        public bool TryLevelUp(ExperienceStore xp_store)
        {
            if (xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel() + 1)))
            {
                my_level++;
                CalculateStatsByLevel();
                return true;
            }
            return false;
        }

        public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
        {
            // Writes two rows (reload and capacity), so each array needs at least two slots; c3 is
            // the next level's value minus the current one.
            row_count = 2;
            c1[0] = globals.strings["skirmish_shipsystems_energy_reload"];
            c2[0] = power;
            c3[0] = PowerOfLevel(my_level + 1) - power;
            c1[1] = globals.strings["skirmish_shipsystems_energy_capacity"];
            c2[1] = capacity;
            c3[1] = CapacityOfLevel(my_level + 1) - capacity;
        }

        public Texture2D Icon
        {
            get { return globals.textures["Skirmish_Icon_Energy"]; }
        }

        public Texture2D IconSquare
        {
            get { return globals.textures["Icon_SupportGenerator"]; }
        }

        #endregion

    }

    class LevelableShieldGenerator : ShieldGenerator, LevelableItem
    {
        private int my_level;
        public int Level
        {
            get
            {
                return my_level;
            }
            set
            {
                my_level = value;
                CalculateStatsByLevel();
            }
        }

        public LevelableShieldGenerator(SpaceShip pOwner)
            : base(pOwner, 1.0f)
        {
            CalculateStatsByLevel();
        }

        public LevelableShieldGenerator(SpaceShip pOwner, int Level)
            : base(pOwner, 1.0f)
        {
            my_level = Level;
            CalculateStatsByLevel();
        }

        #region Level-dependent properties.


        private float PowerOfLevel(int level)
        {
            // Level 0 gives capacity 200 and power 40; level 1 gives capacity 410 and power 410 /
            // 5.5 ≈ 74.5.
            return  CapacityOfLevel(level) / (5 + 0.5f * level);
        }
        private float CapacityOfLevel(int level)
        {
            return (level + 1) * 200 + level * level * 10;
        }
        private float EnergyConsumption(float power)
        {
            // Energy consumption equals shield power one to one.
            return power;
        }
        private float EnergyConsumptionOfLevel(int level)
        {
            return EnergyConsumption(PowerOfLevel(level));
        }

        private void CalculateStatsByLevel ()
        {
            power = PowerOfLevel(my_level);
            capacity = CapacityOfLevel(my_level);
            energyConsumption = EnergyConsumption(power);
        }


        #endregion

        #region LevelableShieldGenerator Members

        public int GetXPNeededForLevel(int level)
        {
            // Steeper than the other curves: level 1 costs floor(e^0.5 × 50) = 82, and level 2
            // costs 135.
            return (int) Math.Floor(Math.Exp(level * 0.5) * 50);
        }

        #endregion




        #region LevelableItem Members

        public int GetCurrentLevel()
        {
            return my_level;
        }

        public string GetName()
        {
            return globals.strings["skirmish_shipsystems_shield"];
        }

        public bool TryLevelUp(ExperienceStore xp_store)
        {
            if (xp_store.TrySpendExperiencePoints(GetXPNeededForLevel(GetCurrentLevel() + 1)))
            {
                my_level++;
                // Recomputed before PrepareShield so the ship reads the new power and capacity.
                CalculateStatsByLevel();
                (this.Owner as SpaceShip).PrepareShield();
                return true;
            }
            return false;
        }

        public Texture2D Icon
        {
            get { return globals.textures["Skirmish_Icon_Shield"]; }
        }

        public Texture2D IconSquare
        {
            get { return globals.textures["Icon_ShieldGenerator"]; }
        }

        public void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3)
        {
            // Writes three rows, so each array needs at least three slots.
            row_count = 3;
            c1[0] = globals.strings["skirmish_shipsystems_shield_reload"];
            c2[0] = power;
            c3[0] = PowerOfLevel(my_level + 1) - power;
            c1[1] = globals.strings["skirmish_shipsystems_shield_capacity"];
            c2[1] = capacity;
            c3[1] = CapacityOfLevel(my_level + 1) - capacity;
            c1[2] = globals.strings["skirmish_shipsystems_shield_energy"];
            // Consumption is shown negated as a drain, and its next-level change is negated too,
            // so a rise in use shows as a negative gain.
            c2[2] = -this.energyConsumption;
            c3[2] = -(EnergyConsumptionOfLevel(my_level + 1) - this.energyConsumption);
        }

        #endregion
    }
}
