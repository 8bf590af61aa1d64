/*
 * Holds the keyboard bindings for game and menu actions as public fields, each set to a default
 * from the XNA Keys enum. They are plain instance fields, so a caller can rebind an action on one
 * map without touching other instances.
 */
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public class ActionMap
    {
        /// <summary>
        /// Menu actions reuse the arrow, Escape and Enter keys, so one press can match both a game
        /// and a menu action.
        /// </summary>
        public Keys PrimWeapon = Keys.LeftControl,
                    SecondaryWeapon = Keys.LeftAlt,
                    switchSecondary = Keys.R,
                    Cancel = Keys.Escape,
                    OK = Keys.Enter,
                    Back = Keys.Back,
                    Help = Keys.F1,
                    Down = Keys.Down,
                    Up = Keys.Up,
                    Left = Keys.Left,
                    Right = Keys.Right,
                    Afterburner = Keys.E,
                    SelectTarget = Keys.Q,
                    StrafeRight = Keys.D,
                    StrafeLeft = Keys.A,
                    IncreaseSpeed = Keys.W,
                    DecreaseSpeed = Keys.S,
                    MenuDown = Keys.Down,
                    MenuUp = Keys.Up,
                    MenuLeft = Keys.Left,
                    MenuRight = Keys.Right,
                    MenuCancel = Keys.Escape,
                    MenuOK = Keys.Enter,
                    MenuSkip = Keys.Space;
    }
}
