/*
 * A radial menu with an info pane. For the highlighted menu item, the pane compares the item
 * installed in that slot with the item carried by Pickup: icon, name, one-based level, turret tag
 * and, for weapons, damage per second. All text comes from the globals.strings table, including
 * the title, the info text and the accept and cancel labels. Changing the highlighted item wiggles
 * the menu and plays a click. Hiding the menu removes the pickup, so Pickup must be assigned
 * before the menu is drawn or hidden.
 */
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LevelEditor;

namespace SpaceGame
{
    // the info pane for picking up (possibly level up) a weapon or turret
    class PickupPlacementRadialMenu : RadialMenuWithInfoPane
    {
        /// <summary>
        /// DrawInfoContent reads this pickup's Item and Hide calls its remove, so both rely on it
        /// being set.
        /// </summary>
        private SkirmishPickup my_pickup;
        public SkirmishPickup Pickup
        {
            get { return my_pickup; }
            set { my_pickup = value; }
        }

        /// <summary>
        /// Title and info text are copied from globals.strings once here, so later changes to the
        /// table don't reach an existing menu.
        /// </summary>
        public PickupPlacementRadialMenu(GraphicsDevice device, RadialMenuSkin skin)
            : base(device, skin)
        {
            this.InfoText = globals.strings["skirmish_pickup_info_text"];
            this.Title = globals.strings["skirmish_pickup_titel"];;
        }

        /// <summary>
        /// The wiggle and the click run before the base handler, on every change of active item.
        /// </summary>
        protected override void OnActiveItemChanged(RadialMenuItem old_item, RadialMenuItem new_item)
        {
            this.Wiggle();
            globals.audioManager.PlayMenuClickCue();

            base.OnActiveItemChanged(old_item, new_item);
        }

        protected override void AfterDraw(SpriteBatch into, float transition)
        {
            base.AfterDraw(into, transition);
        }

        protected override void DrawInfoContent(SpriteBatch into, float transition, Vector2 box_size, Vector2 box_center)
        {
            // The base pane is drawn first, and this text is drawn over it.
            base.DrawInfoContent(into, transition, box_size, box_center);

            var origin = box_center;
            // Each colour fades from transparent white to its target as transition goes from 0 to
            // 1, reaching half-way at 0.5. The drawing below uses color throughout.
            var color = Color.Lerp(new Color(Color.White, 0f), Color.White, transition);
            var name_color = Color.Lerp(new Color(Color.White, 0f), Color.Gray, transition);
            var level_color = Color.Lerp(new Color(Color.White, 0f), Color.GreenYellow, transition);
            var info_color = Color.Lerp(new Color(Color.White, 0f), Color.Crimson, transition);


            // With no highlighted item, only the base pane is shown.
            if (this.LastActiveItem != null)
            {
                // Both as-casts give null for items of another type. The installed half checks for
                // null before drawing its details, and the new half checks new_item.
                var install_item = this.LastActiveItem as RadialMenuItemAutoSelectableInstallPickup;
                var new_item = this.Pickup.Item as LevelableItem;

                // draw info text about the item to leave (a sort of header)
                into.DrawString(this.Skin.BigFont, globals.strings["skirmish_pickup_exiting_weapon"],
                    origin + (box_size * PickupPlacementRadialMenu.TitlePosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                
                // The upper half describes the item already installed in the highlighted slot.
                if (install_item != null && install_item.InstalledItem != null)
                {
                    // draw item to leave icon
                    var icon = install_item.InstalledItem.Icon;
                    into.Draw(icon, origin + (box_size * PickupPlacementRadialMenu.IconPosition), null,
                        color, 0.0f, Vector2.Zero, 0.6f, SpriteEffects.None, 1.0f);

                    // draw item to leave name
                    into.DrawString(this.Skin.BigFont, install_item.InstalledItem.GetName(),
                        origin + (box_size * PickupPlacementRadialMenu.SlotNamePosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                    // draw item to leave info
                    into.DrawString(this.Skin.Font, 
                        globals.strings["skirmish_pickup_level"] + " " + (install_item.InstalledItem.Level + 1) + (install_item.HasTowerIcon ? " " +
                            globals.strings["skirmish_pickup_turret"] : ""),
                        origin + (box_size * PickupPlacementRadialMenu.SlotLevelPosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                    // Levels print one-based, so Level 0 shows as 1. The info line stays empty
                    // unless the item is a Weapon, whose damage per second prints with two
                    // decimals (12.5 as 12.50).
                    string info_text = "";
                    if (install_item.InstalledItem is Weapon)
                    {
                        info_text = globals.strings["skirmish_pickup_dps"] + " " + (install_item.InstalledItem as Weapon).GetDamagePerSecond().ToString("0.00");
                    }
                    into.DrawString(this.Skin.Font, info_text, origin + (box_size * PickupPlacementRadialMenu.SlotInfoPosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                }
                else
                {
                    // display data that there is nothing to exit
                    into.DrawString(this.Skin.BigFont, install_item.HasTowerIcon ? globals.strings["skirmish_pickup_no_turret"] :
                        globals.strings["skirmish_pickup_no_weapon"], origin + (box_size * PickupPlacementRadialMenu.SlotNamePosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                }
                

                // draw text about the new weapon
                into.DrawString(this.Skin.BigFont, globals.strings["skirmish_pickup_new_weapon"],
                    origin + (box_size * PickupPlacementRadialMenu.NewTitlePosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                // The lower half repeats the layout for the pickup's item. Its turret tag follows
                // the highlighted slot's HasTowerIcon, not the new item.
                if (new_item != null)
                {
                    // draw the new pickup item
                    into.Draw(new_item.Icon,
                        origin + (box_size * PickupPlacementRadialMenu.NewIconPosition), null,
                        color, 0.0f, Vector2.Zero, 0.6f, SpriteEffects.None, 1.0f);

                    // draw pickup name
                    into.DrawString(this.Skin.BigFont, new_item.GetName(),
                        origin + (box_size * PickupPlacementRadialMenu.NewSlotNamePosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                    // draw pickup data string
                    into.DrawString(this.Skin.Font, globals.strings["skirmish_pickup_level"] + " " + (new_item.Level + 1) + (install_item.HasTowerIcon ? " " +
                            globals.strings["skirmish_pickup_turret"] : ""),
                        origin + (box_size * PickupPlacementRadialMenu.NewSlotLevelPosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                    string info_text = "";
                    if (new_item is Weapon)
                    {
                        info_text = globals.strings["skirmish_pickup_dps"] + " " + (new_item as Weapon).GetDamagePerSecond().ToString("0.00");
                    }
                    into.DrawString(this.Skin.Font, info_text, origin + (box_size * PickupPlacementRadialMenu.NewSlotInfoPosition), color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                }
            }
        }
        /// <summary>
        /// The accept and cancel labels come from the string table.
        /// </summary>
        protected override string AcceptText
        {
            get
            {
                return globals.strings["skirmish_pickup_equip"];
            }
        }

        protected override string CancelText
        {
            get
            {
                return globals.strings["skirmish_pickup_dismiss"];
            }
        }

        /// <summary>
        /// Removes the pickup every time the menu is hidden, before the base class hides it.
        /// </summary>
        public override void Hide()
        {
            my_pickup.remove();
            base.Hide();
        }

        #region Info Text Positions
        /// <summary>
        /// Positions are fractions of the info box measured from its top-left, shifted by -0.5 so
        /// that scaling by box_size and adding box_center lands there. TitlePosition (-0.45,-0.45)
        /// in a 400x200 box centred at (500,300) gives (320,210).
        /// </summary>
        static Vector2 TitlePosition = new Vector2(0.05f, 0.05f) - new Vector2(0.5f, 0.5f);

        static Vector2 IconPosition = new Vector2(0.05f, 0.15f) - new Vector2(0.5f, 0.5f);
        static Vector2 SlotNamePosition = new Vector2(0.3f, 0.15f) - new Vector2(0.5f, 0.5f);
        static Vector2 SlotLevelPosition = new Vector2(0.3f, 0.15f + 0.125f) - new Vector2(0.5f, 0.5f);
        static Vector2 SlotInfoPosition = new Vector2(0.3f, 0.15f + 0.225f) - new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The new item's block mirrors the upper one 50% further down: title at 55%, icon row at
        /// 65%.
        /// </summary>
        static Vector2 NewTitlePosition = new Vector2(0.05f, 0.55f) - new Vector2(0.5f, 0.5f);

        static Vector2 NewIconPosition = new Vector2(0.05f, 0.65f) - new Vector2(0.5f, 0.5f);
        static Vector2 NewSlotNamePosition = new Vector2(0.3f, 0.65f) - new Vector2(0.5f, 0.5f);
        static Vector2 NewSlotLevelPosition = new Vector2(0.3f, 0.65f + 0.125f) - new Vector2(0.5f, 0.5f);
        static Vector2 NewSlotInfoPosition = new Vector2(0.3f, 0.65f + 0.225f) - new Vector2(0.5f, 0.5f);
        #endregion
    }
}
