/*
 * Wraps one weapon mount of the ship as a menu item labelled with its mount number counted from 1.
 * Drawing reads the mount's current weapon on every call, so the icon follows whatever is
 * installed there. Activation hands the pickup and the mount index to the callback given by the
 * menu.
 */
using System;
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// An item of the skirmish pickup menu: one weapon mount of the ship, shown with the item installed in it.
    /// Activating it installs the picked up weapon there.
    /// </summary>
    class RadialMenuItemAutoSelectableInstallPickup : RadialMenuItemAutoSelectable
    {
        private SpaceShip my_ship;
        private int my_mount_index;
        private SkirmishPickup my_pickup;
        private Action<SkirmishPickup, int> my_install;

        public RadialMenuItemAutoSelectableInstallPickup(RadialMenuSkin skin, SpaceShip ship, int mount_index, SkirmishPickup pickup, Action<SkirmishPickup, int> install)
            : base(skin, (mount_index + 1).ToString())
        {
            my_ship = ship;
            my_mount_index = mount_index;
            my_pickup = pickup;
            my_install = install;
        }

        public LevelableItem InstalledItem
        {
            // This is null when the mount's weapon is null or is not a LevelableItem, and
            // DrawForeground then falls back to the base item's label.
            get { return my_ship.weapons[my_mount_index].weapon as LevelableItem; }
        }

        public bool HasTowerIcon
        {
            get { return my_ship.weapons[my_mount_index].TurretModel != null; }
        }

        protected override void OnActivated()
        {
            // The callback does the installing; this item only passes on its pickup and its mount
            // index.
            my_install(my_pickup, my_mount_index);
        }

        public override void DrawForeground(SpriteBatch into, Vector2 center_position, float angle, float transition)
        {
            if (InstalledItem == null)
                base.DrawForeground(into, center_position, angle, transition);
            else
                RadialMenuItemAutoSelectableWrapLevelableItem.DrawItem(into, my_skin, InstalledItem.Icon, HasTowerIcon, false, center_position, transition);
        }
    }
}
