using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace torravan.Storage
{
    /// <summary>
    /// Tells which keys and buttons of the master player went down since the last frame
    /// </summary>
    public class InputMediator : GameComponent
    {
        KeyboardState my_keys;
        KeyboardState my_old_keys;
        GamePadState my_pad;
        GamePadState my_old_pad;
        bool my_skip_next_frame;
        bool my_is_skipping_frame;

        protected InputMediator(Game g)
            : base(g)
        {
            MasterPlayer = PlayerIndex.One;
        }

        public static InputMediator Attach(Game attach_to)
        {
            InputMediator mediator = new InputMediator(attach_to);
            attach_to.Components.Add(mediator);
            return mediator;
        }

        /// <summary>
        /// The player whose game pad is read
        /// </summary>
        public PlayerIndex MasterPlayer { get; set; }

        public override void Update(GameTime gameTime)
        {
            // Only MasterPlayer's game pad is read, while the keyboard is read as a whole.
            Update(Keyboard.GetState(), GamePad.GetState(MasterPlayer));
            base.Update(gameTime);
        }

        /// <summary>
        /// Starts a new frame with these states
        /// </summary>
        public void Update(KeyboardState keys, GamePadState pad)
        {
            // The previous states become the old ones, so a press counts in exactly one frame.
            my_old_keys = my_keys;
            my_old_pad = my_pad;
            my_keys = keys;
            my_pad = pad;
            // A skip asked for during the last frame applies to the frame starting here and is
            // then cleared, so it blocks exactly one frame.
            my_is_skipping_frame = my_skip_next_frame;
            my_skip_next_frame = false;
        }

        /// <summary>
        /// Nothing counts as pressed in the next frame
        /// </summary>
        public void SkipNextFrame()
        {
            my_skip_next_frame = true;
        }

        /// <summary>
        /// Forgets what went down in this frame: keys held now only count when pressed again
        /// </summary>
        public void ResetStates()
        {
            // With old equal to current, keys held now read as not newly pressed until they are
            // released and pressed again.
            my_old_keys = my_keys;
            my_old_pad = my_pad;
        }

        public bool WasKeyPressed(Keys key)
        {
            return !my_is_skipping_frame && my_keys.IsKeyDown(key) && my_old_keys.IsKeyUp(key);
        }

        public bool WasButtonPressed(Buttons button)
        {
            return !my_is_skipping_frame && my_pad.IsButtonDown(button) && my_old_pad.IsButtonUp(button);
        }
    }
}
