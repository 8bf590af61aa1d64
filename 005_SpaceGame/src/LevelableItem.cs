using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// A weapon or ship system the player levels up in a skirmish by spending experience points.
    /// </summary>
    public interface LevelableItem
    {
        int Level { get; set; }
        int GetXPNeededForLevel(int level);
        int GetCurrentLevel();
        string GetName();
        bool TryLevelUp(ExperienceStore xp_store);
        Texture2D Icon { get; }
        Texture2D IconSquare { get; }
        /// <summary>
        /// The arrays and row_count are passed by ref, so an implementation may replace them.
        /// </summary>
        void FillColumnInformation(ref int row_count, ref string[] c1, ref float[] c2, ref float[] c3);
    }
}
