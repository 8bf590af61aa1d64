/*
 * Adds an experience-spending screen to the radial menu, with a side pane that shows the stats of
 * the levelable item behind the last selected menu entry. Each Update first lets the base menu
 * work out the selection, then rebuilds three parallel column buffers of text from that item.
 * DrawInfoContent, called from the base pane's AfterDraw, reads those buffers back to draw the
 * item's icon, name, level, stat rows and a final row comparing the XP needed with the XP
 * available. The buffers and my_rows_active are the state shared between the two steps, so drawing
 * shows whatever the latest Update loaded.
 */
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    class ExperienceRadialMenu : RadialMenuWithInfoPane
    {
        /// <summary>
        /// The InfoText setter also pushes the text into the pane's scrolling ticker, so the hint
        /// starts scrolling from construction on.
        /// </summary>
        public ExperienceRadialMenu(GraphicsDevice device, RadialMenuSkin skin) : base(device, skin)
        {
            InfoText = globals.strings["skirmish_exp_info_text"];
            Title = globals.strings["skirmish_exp_titel"];
        }

        protected override string AcceptText
        {
            get { return globals.strings["skirmish_exp_improve"]; }
        }

        /// <summary>
        /// Must be assigned before Update runs while a populated levelable item is the last active
        /// one, because LoadInfoRows reads ExperiencePoints without a null check; drawing alone
        /// treats a null store as not affordable.
        /// </summary>
        public ExperienceStore XPStore
        {
            get { return my_xp_store; }
            set { my_xp_store = value; } 
        }

        /// <summary>
        /// Rebuilds the column buffers for one menu item. Items that are not levelable wrappers, or
        /// that wrap no item, leave my_rows_active at 0, and DrawInfoContent then draws no rows.
        /// </summary>
        private void LoadInfoRows(RadialMenuItem item)
        {
            my_rows_active = 0;

            if (item is RadialMenuItemAutoSelectableWrapLevelableItem)
            {
                LevelableItem levelable_item = (item as RadialMenuItemAutoSelectableWrapLevelableItem).Item;
                
                if (levelable_item != null)
                {
                    float[] first_values = new float[6];
                    float[] second_values = new float[6];

                    // The item reports its row count, fills the label column directly, and fills
                    // two float arrays that become the value and change columns below.
                    levelable_item.FillColumnInformation(ref my_rows_active, ref my_first_column_buffer, ref first_values, ref second_values);

                    for (int i = 0; i < my_rows_active; ++i)
                    {
                        my_second_column_buffer[i] = first_values[i].ToString("0.00");
                        // Positive changes get an explicit plus sign: 1.5 becomes "+1.50" and 0
                        // becomes "0.00", while the plain format still keeps the minus sign on a
                        // negative value.
                        my_third_column_buffer[i] = second_values[i].ToString(second_values[i] > 0.0f ? "+0.00" : "0.00");
                    }

                    // Pads with blank rows up to index 5, so the XP row always lands in the same
                    // sixth slot however few stat rows the item reported.
                    while (my_rows_active < 5)
                    {
                        my_first_column_buffer[my_rows_active] = "";
                        my_second_column_buffer[my_rows_active] = "";
                        my_third_column_buffer[my_rows_active] = "";
                        ++my_rows_active;
                    }

                    // The XP row shows "needed / available" in the third column. For example, a
                    // next level costing 200 with 150 in the store shows "200 / 150".
                    my_first_column_buffer[my_rows_active] = globals.strings["skirmish_xp"];
                    float xp_needed = levelable_item.GetXPNeededForLevel(levelable_item.Level + 1);
                    float experience_points = XPStore.ExperiencePoints;
                    {
                        my_second_column_buffer[my_rows_active] = "";
                        my_third_column_buffer[my_rows_active] = xp_needed + " / " + experience_points;
                    }
                    ++my_rows_active;                    
                }
            }
        }

        /// <summary>
        /// base.Update runs first so LastActiveItem already reflects this frame's pointer before
        /// the rows are rebuilt from it.
        /// </summary>
        public override void Update(GameTime time)
        {
            base.Update(time);
            LoadInfoRows(LastActiveItem);
        }

        /// <summary>
        /// Also runs when the menu is hidden with a null new item, so hiding also restarts the pane
        /// wiggle and plays the click. The base call records the new item as LastActiveItem.
        /// </summary>
        protected override void OnActiveItemChanged(RadialMenuItem old_item, RadialMenuItem new_item)
        {
            Wiggle();
            base.OnActiveItemChanged(old_item, new_item);

            globals.audioManager.PlayMenuClickCue();
        }

        protected override void DrawInfoContent(SpriteBatch into, float transition, Vector2 box_size, Vector2 box_center)
        {
            base.DrawInfoContent(into, transition, box_size, box_center);

            Vector2 box_position = box_center;

            // Each colour fades from transparent white toward its full colour as transition goes
            // from 0 to 1, so the pane fades in and out with the menu.
            Microsoft.Xna.Framework.Color text_color = Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), Microsoft.Xna.Framework.Color.White, transition);
            Microsoft.Xna.Framework.Color text_default_color = Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), Microsoft.Xna.Framework.Color.Gray, transition);
            Microsoft.Xna.Framework.Color buffed_color = Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), Microsoft.Xna.Framework.Color.Orange, transition);
            Microsoft.Xna.Framework.Color buying_color = Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), Microsoft.Xna.Framework.Color.GreenYellow, transition);
            Microsoft.Xna.Framework.Color not_buying_color = Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), Microsoft.Xna.Framework.Color.Red, transition);


            if (LastActiveItem != null)
            {
                RadialMenuItemAutoSelectableWrapLevelableItem item_cast = LastActiveItem as RadialMenuItemAutoSelectableWrapLevelableItem;
                Texture2D extra_icon = item_cast != null ? item_cast.ItemIconSquare : null;

                if (extra_icon != null)
                    into.Draw(extra_icon, box_position + box_size * IconPosition, null, text_color, 0.0f, Vector2.Zero, 0.6f, SpriteEffects.None, 1.0f);

                // A wrapper whose slot holds no item shows a centred notice. Half the measured
                // string size is subtracted so the text's centre, not its top-left corner, sits on
                // SlotEmptyPosition.
                if (item_cast != null && item_cast.Item == null)
                {
                    string no_item_equipped = globals.strings["skirmish_exp_not_populated"];

                    Vector2 center_offset = Skin.BigFont.MeasureString(no_item_equipped) * 0.5f;
                    into.DrawString(Skin.BigFont, no_item_equipped, box_position + box_size * (SlotEmptyPosition) - center_offset, text_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);                    
                }
                else if (item_cast != null)
                {
                    into.DrawString(Skin.BigFont, item_cast.Item.GetName(), box_position + box_size * (SlotNamePosition), text_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                }
                
                if (item_cast != null && item_cast.Item != null)
                {                    
                    
                    // The stored level is shown plus one, so a stored level 0 reads as "1". A
                    // turret label is appended when the wrapper has a tower icon.
                    into.DrawString(Skin.Font, globals.strings["skirmish_exp_level"] + " " + (item_cast.Item.Level + 1) + (item_cast.HasTowerIcon ? " " + globals.strings["skirmish_exp_turret"] : ""), box_position + box_size * SlotLevelPosition, text_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                    // The next level is affordable when its cost does not exceed the stored
                    // points: a cost of 200 with 200 points counts as buying, while 201 does not.
                    // A missing store always counts as not buying.
                    bool is_buying = my_xp_store != null && !(item_cast.Item.GetXPNeededForLevel(item_cast.Item.Level + 1) > my_xp_store.ExperiencePoints);

                    for (int i = 0; i < my_rows_active; ++i)
                    {
                        Vector2 pos = InfoTextFirstPosition + InfoTextIncrease * i;
                        into.DrawString(Skin.Font, my_first_column_buffer[i], box_position + box_size * pos, buffed_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                        Vector2 right_align_first = box_position + box_size * (InfoTextColumn2FirstPosition + InfoTextIncrease * i);
                        Vector2 right_align_second = box_position + box_size * (InfoTextColumn3FirstPosition + InfoTextIncrease * i);

                        // Multiplying by (1, 0) keeps only the text width, so subtracting it
                        // right-aligns the value on the column's x position without moving it
                        // vertically.
                        Vector2 offset = Skin.Font.MeasureString(my_second_column_buffer[i]) * new Vector2(1.0f, 0.0f);
                        into.DrawString(Skin.Font, my_second_column_buffer[i], right_align_first - offset, text_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                        Color to_use;
                        
                        // Only the last row, the XP row, switches between green-yellow and red
                        // depending on affordability. Every stat row above it uses the orange
                        // buffed colour.
                        if (i < my_rows_active - 1)
                            to_use = buffed_color;
                        else
                            to_use = is_buying ? (buying_color) : (not_buying_color);

                        offset = Skin.Font.MeasureString(my_third_column_buffer[i]) * new Vector2(1.0f, 0.0f);
                        into.DrawString(Skin.Font, my_third_column_buffer[i], right_align_second - offset, to_use, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                    }

                    // One divider sits just above the first row and one just above the last row,
                    // setting the XP row apart. Both are offset by InfoTextIncrease steps exactly
                    // as the rows are.
                    Vector2 position = InfoTextDividerFirstPosition + InfoTextIncrease * 0;
                    into.Draw(Skin.InfoDivider, box_position + box_size * position, null, text_color, 0.0f, new Vector2(Skin.InfoDivider.Width * 0.5f, Skin.InfoDivider.Height * 0.5f), 1.25f, SpriteEffects.None, 1.0f);

                    Vector2 position2 = InfoTextDividerFirstPosition + InfoTextIncrease * (my_rows_active - 1);
                    into.Draw(Skin.InfoDivider, box_position + box_size * position2, null, text_color, 0.0f, new Vector2(Skin.InfoDivider.Width * 0.5f, Skin.InfoDivider.Height * 0.5f), 1.25f, SpriteEffects.None, 1.0f);

                }
            }
        }

        /// <summary>
        /// Each layout position is a fraction of the pane minus (0.5, 0.5), which gives an offset
        /// from the pane centre that gets scaled by box_size. For example, (0.05, 0.05) becomes
        /// (-0.45, -0.45), which is near the top-left corner.
        /// </summary>
        static Vector2 IconPosition = new Vector2(0.05f, 0.05f) - new Vector2(0.5f, 0.5f);

        static Vector2 SlotNamePosition = new Vector2(0.3f, 0.135f) - new Vector2(0.5f, 0.5f);
        static Vector2 SlotLevelPosition = new Vector2(0.3f, 0.1f) - new Vector2(0.5f, 0.5f);
        static Vector2 SlotXPCostRightPosition = new Vector2(0.95f, 0.175f) - new Vector2(0.5f, 0.5f);

        static Vector2 InfoTextDividerFirstPosition = new Vector2(0.5f, 0.285f) - new Vector2(0.5f, 0.5f);
        static Vector2 InfoTextFirstPosition = new Vector2(0.05f, 0.300f) - new Vector2(0.5f, 0.5f);
        static Vector2 InfoTextColumn2FirstPosition = new Vector2(0.65f, 0.300f) - new Vector2(0.5f, 0.5f);
        static Vector2 InfoTextColumn3FirstPosition = new Vector2(0.95f, 0.300f) - new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Each row sits one tenth of the pane height below the previous one, so six rows starting
        /// at 0.30 end at 0.80.
        /// </summary>
        static Vector2 InfoTextIncrease = new Vector2(0.0f, 0.1f);

        static Vector2 AvailableXPPosition = new Vector2(0.05f, 0.800f) - new Vector2(0.5f, 0.5f);

        static Vector2 SlotEmptyPosition = new Vector2(0.5f, 0.5f) - new Vector2(0.5f, 0.5f);

        int my_rows_active = 0;
        ExperienceStore my_xp_store;

        /// <summary>
        /// The six slots hold up to five stat rows plus the XP row. The three arrays are indexed in
        /// step, one entry per row.
        /// </summary>
        string[] my_first_column_buffer = new string[6];
        string[] my_second_column_buffer = new string[6];
        string[] my_third_column_buffer = new string[6];
    }
}
