using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// An item of the skirmish experience menu: a weapon mount (mount given) or a system of the player's ship
    /// with the levelable item in it (or none). Activating it spends experience points on the item's next level.
    /// </summary>
    class RadialMenuItemAutoSelectableWrapLevelableItem : RadialMenuItemAutoSelectable
    {
        private LevelableItem my_item;
        private WeaponMount my_mount;
        private ExperienceStore my_xp_store;

        public RadialMenuItemAutoSelectableWrapLevelableItem(RadialMenuSkin skin, LevelableItem item, WeaponMount mount, ExperienceStore xp_store)
            : base(skin, item != null ? item.GetName() : "-")
        {
            my_item = item;
            my_mount = mount;
            my_xp_store = xp_store;
        }

        public LevelableItem Item
        {
            get { return my_item; }
        }

        public Texture2D ItemIconSquare
        {
            get { return my_item != null ? my_item.IconSquare : null; }
        }

        public bool HasTowerIcon
        {
            // System items have no mount, so they never show the turret mark.
            get { return my_mount != null && my_mount.TurretModel != null; }
        }

        protected override void OnActivated()
        {
            // Accept plays only when the level-up succeeded. An empty slot or a failed level-up
            // plays deny.
            if (my_item != null && my_item.TryLevelUp(my_xp_store))
                globals.audioManager.PlayMenuAcceptCue();
            else
                globals.audioManager.PlayMenuDenyCue();
        }

        public override void DrawForeground(SpriteBatch into, Vector2 center_position, float angle, float transition)
        {
            if (my_item == null)
            {
                base.DrawForeground(into, center_position, angle, transition);
                return;
            }
            // Greyed out when the next level costs more than the stored points. Exactly enough
            // points leaves it enabled.
            DrawItem(into, my_skin, my_item.Icon, HasTowerIcon, my_item.GetXPNeededForLevel(my_item.Level + 1) > my_xp_store.ExperiencePoints, center_position, transition);
        }

        /// <summary>
        /// Draws an item's icon on a menu item, the turret mark for turrets, and greyed out when disabled.
        /// </summary>
        internal static void DrawItem(SpriteBatch into, RadialMenuSkin skin, Texture2D icon, bool tower, bool disabled, Vector2 center, float transition)
        {
            // The transition alpha fades all three sprites together.
            Color color = new Color(Color.White, transition);
            // Icons wider than 70% of the item background are shrunk, never enlarged. Example:
            // background 100 and icon 140 give scale 0.5.
            float scale = System.Math.Min(1f, skin.ItemBackground.Width * 0.7f / icon.Width);
            into.Draw(icon, center, null, color, 0f, new Vector2(icon.Width, icon.Height) * 0.5f, scale, SpriteEffects.None, 0.5f);
            if (tower)
                into.Draw(skin.TowerIcon, center + new Vector2(skin.ItemBackground.Width, skin.ItemBackground.Height) * 0.25f, null, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
            if (disabled)
                into.Draw(skin.DeactivationSprite, center, null, color, 0f, new Vector2(skin.DeactivationSprite.Width, skin.DeactivationSprite.Height) * 0.5f, 1f, SpriteEffects.None, 0.5f);
        }
    }
}
