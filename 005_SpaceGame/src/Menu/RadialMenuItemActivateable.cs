namespace Menu {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SpaceGame;

    /// <summary>
    /// A radial menu item that the player activates while it is the active item: with the gamepad's A,
    /// the menu OK key or a left click. my_select_time (0..1) is the activation progress it shows.
    /// </summary>
    internal class RadialMenuItemActivateable : RadialMenuItemText {
        /// <summary>
        /// Activation progress from 0 to 1. It is also the alpha factor and the scale of the
        /// activation sprite. Nothing in this class lowers it again.
        /// </summary>
        protected float my_select_time = 0f;

        public RadialMenuItemActivateable(RadialMenuSkin skin, string text) : base(skin, text) { }

        /// <summary>
        /// What the item does when activated.
        /// </summary>
        protected virtual void OnActivated() { }

        /// <summary>
        /// Gamepad A and the mouse count only on the press edge (released last frame, pressed now),
        /// so holding does not fire again. The gamepad is read for from_player only, while the
        /// mouse is shared by all players.
        /// </summary>
        public override void HandleInput(PlayerIndex from_player) {
            base.HandleInput(from_player);

            int p = (int)from_player;
            if ((globals.oldGamePadStates[p].Buttons.A == ButtonState.Released && globals.currentGamePadStates[p].Buttons.A == ButtonState.Pressed) ||
                globals.input_mediator.WasKeyPressed(globals.myMap.MenuOK) ||
                (globals.oldMouseState.LeftButton == ButtonState.Released && globals.curMouseState.LeftButton == ButtonState.Pressed)) {
                // Set before OnActivated so that overrides already see full progress.
                my_select_time = 1f;
                OnActivated();
            }
        }

        public override void DrawBackground(SpriteBatch into, Vector2 center_position, float angle, float transition) {
            base.DrawBackground(into, center_position, angle, transition);

            if (my_select_time > 0f) {
                Texture2D sprite = my_skin.ActivationSprite;
                into.Draw(sprite, center_position, null, new Color(Color.White, my_select_time * transition), 0f,
                    new Vector2(sprite.Width, sprite.Height) * 0.5f, my_select_time, SpriteEffects.None, 0.5f);
            }
        }
    }
}
