/*
 * Activates a radial menu item by itself once it stays hovered with hover depth above 0.8 for
 * about two thirds of a second, since the timer grows 1.5 per second.
 */
namespace Menu {
    using Microsoft.Xna.Framework;

    internal class RadialMenuItemAutoSelectable : RadialMenuItemActivateable {
        public RadialMenuItemAutoSelectable(RadialMenuSkin skin, string text) : base(skin, text) { }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            if (IsHovered && HoverDepth > 0.8f) {
                var previous_select_time = my_select_time;
                my_select_time = MathHelper.Clamp((float)gameTime.ElapsedGameTime.TotalSeconds * 1.5f + my_select_time, 0f, 1f);
                // Fires only on the frame the clamped timer crosses 1, so a continued hover does
                // not activate again until the timer resets.
                if (previous_select_time < 1f && my_select_time >= 1f) {
                    OnActivated();
                }
            } else {
                my_select_time = 0;
            }
        }
    }
}
