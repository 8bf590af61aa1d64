/*
 * Collects a short line of typed text from the keyboard and draws it in a box under a label.
 * Update compares the previous and current keyboard states kept in globals. Each key that goes
 * from down to up is turned into a character by AddKeyToText and appended to the result, which
 * GetText reads and SetText replaces. The state field starts at _Running, and the _OkPressed and
 * _CancelPressed constants name two more values for it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
	public class InputDialog
	{
		public const int _Running = -1;
		public const int _OkPressed = 1;
		public const int _CancelPressed = 2;
        Rectangle position;
        string text;
        string result;

       /// <summary>
       /// The keys that Update polls, in priority order: when several are released in the same
       /// frame, only the first one in this array is handled. Keys that have no case in
       /// AddKeyToText, such as Decimal, add nothing.
       /// </summary>
       Keys[] keysToCheck = new Keys[] {Keys.A, Keys.B, Keys.C, Keys.D,
                                        Keys.E, Keys.F, Keys.G, Keys.H,
                                        Keys.I, Keys.J, Keys.K, Keys.L,
					                    Keys.M, Keys.N, Keys.O, Keys.P,
										Keys.Q, Keys.R, Keys.S, Keys.T,
					                    Keys.U, Keys.V, Keys.W, Keys.X,
										Keys.Y, Keys.Z, Keys.Back, Keys.Space,
                                        Keys.D0, Keys.D1, Keys.D2, Keys.D3,
					                    Keys.D4, Keys.D5, Keys.D6, Keys.D7,
										Keys.D8, Keys.D9, Keys.Subtract, Keys.Add,
						                 Keys.Decimal, Keys.Divide, Keys.OemComma,
						                 Keys.OemSemicolon, Keys.OemQuestion};
        
        public int state = _Running;

        /// <summary>
        /// pPosition places the input box and the label above it; pText is the label, and the typed
        /// text starts empty.
        /// </summary>
        public InputDialog(Rectangle pPosition, string pText)
		{
            position = pPosition;
            text = pText;
            result = "";
        }

        /// <summary>
        /// Turns one released key into a character and appends it, or removes the last character
        /// for Back. Input is capped at 20 characters, but Back still works at the cap; a longer
        /// text set through SetText can only be shortened with Back.
        /// </summary>
        private void AddKeyToText(Keys key)
        {
            string toAdd = "";
            if (result.Length >= 20 && key != Keys.Back) { return; }
            switch (key)
            {
                case Keys.A:
                    toAdd = toAdd + "a";
                    break;
                case Keys.B:
                    toAdd = toAdd + "b";
                    break;
                case Keys.C:
                    toAdd = toAdd + "c";
                    break;
                case Keys.D:
                    toAdd = toAdd + "d";
                    break;
                case Keys.E:
                    toAdd = toAdd + "e";
                    break;
                case Keys.F:
                    toAdd = toAdd + "f";
                    break;
                case Keys.G:
                    toAdd = toAdd + "g";
                    break;
                case Keys.H:
                    toAdd = toAdd + "h";
                    break;
                case Keys.I:
                    toAdd = toAdd + "i";
                    break;
                case Keys.J:
                    toAdd = toAdd + "j";
                    break;
                case Keys.K:
                    toAdd = toAdd + "k";
                    break;
                case Keys.L:
                    toAdd = toAdd + "l";
                    break;
                case Keys.M:
                    toAdd = toAdd + "m";
                    break;
                case Keys.N:
                    toAdd = toAdd + "n";
                    break;
                case Keys.O:
                    toAdd = toAdd + "o";
                    break;
                case Keys.P:
                    toAdd = toAdd + "p";
                    break;
                case Keys.Q:
                    toAdd = toAdd + "q";
                    break;
                case Keys.R:
                    toAdd = toAdd + "r";
                    break;
                case Keys.S:
                    toAdd = toAdd + "s";
                    break;
                case Keys.T:
                    toAdd = toAdd + "t";
                    break;
                case Keys.U:
                    toAdd = toAdd + "u";
                    break;
                case Keys.V:
                    toAdd = toAdd + "v";
                    break;
                case Keys.W:
                    toAdd = toAdd + "w";
                    break;
                case Keys.X:
                    toAdd = toAdd + "x";
                    break;
                case Keys.Y:
                    toAdd = toAdd + "y";
                    break;
                case Keys.Z:
                    toAdd = toAdd + "z";
                    break;
                case Keys.D0:
                    toAdd = toAdd + "0";
                    break;
                case Keys.D1:
                    toAdd = toAdd + "1";
                    break;
                case Keys.D2:
                    toAdd = toAdd + "2";
                    break;
                case Keys.D3:
                    toAdd = toAdd + "3";
                    break;
                case Keys.D4:
                    toAdd = toAdd + "4";
                    break;
                case Keys.D5:
                    toAdd = toAdd + "5";
                    break;
                case Keys.D6:
                    toAdd = toAdd + "6";
                    break;
                case Keys.D7:
                    toAdd = toAdd + "7";
                    break;
                case Keys.D8:
                    toAdd = toAdd + "8";
                    break;
                case Keys.D9:
                    toAdd = toAdd + "9";
                    break;
                case Keys.Space:
                    toAdd = toAdd + " ";
                    break;
                // Back edits the text in place and returns early, so the shift handling below is
                // skipped.
                case Keys.Back:
                    if (result.Length > 0)
                    {
                        result = result.Remove(result.Length - 1);
                    }
                    return;
                case Keys.OemComma:
                    toAdd = toAdd + ",";
                    break;
                case Keys.OemQuestion:
                    toAdd = toAdd + "?";
                    break;
                case Keys.OemSemicolon:
                    toAdd = toAdd + "'";
                    break;
                case Keys.Divide:
                    toAdd = toAdd + "/";
                    break;
                case Keys.Add:
                    toAdd = toAdd + "+";
                    break;
                case Keys.Subtract:
                    toAdd = toAdd + "-";
                    break;
                default:
                    toAdd = toAdd + "";
                    break;
            }

            // Shift is read from the current keyboard state, so it must still be held when the key
            // is released. ToUpper changes only letters; digits and symbols stay as they are.
            if (globals.curKeyState.IsKeyDown(Keys.LeftShift) || globals.curKeyState.IsKeyDown(Keys.RightShift))
            {
                toAdd = toAdd.ToUpper();
            }

            result = result + toAdd;
        }

        /// <summary>
        /// True only in the frame in which a key is released, so holding a key adds one character
        /// and does not repeat.
        /// </summary>
        private bool CheckKey(Keys theKey)
        {
            return globals.oldKeyState.IsKeyDown(theKey) &&
                globals.curKeyState.IsKeyUp(theKey);
        }

        public string GetText()
        {
            return result;
        }

        /// <summary>
        /// There is no length check here; the 20-character cap applies only to typing.
        /// </summary>
        public void SetText(string newtext)
        {
            result = newtext;
        }

        /// <summary>
        /// The update routine of this screen
        /// </summary>
        public void Update()
        {
            // Returns after the first released key, so each call adds or removes at most one
            // character.
            foreach (Keys key in keysToCheck)
            {
                if (CheckKey(key))
                {
                    AddKeyToText(key);
                    return;
                }
            }
        }

        public void UpdateInput()
        {
        }

        /// <summary>
        /// The draw routine of this screen
        /// </summary>
        public void Draw()
        {
            // The box is inset 20 from each side of position and is 28 high; the typed text starts
            // 10 further in, and the label sits 30 above the box.
            globals.ForegroundBatch.Draw(globals.textures["MainMenu_Selection"],
            new Rectangle(position.Left + 20, position.Top, position.Right - position.Left - 40, 28),
            null, new Color((byte)255, (byte)255, (byte)255, (byte)255), 0, Vector2.Zero, SpriteEffects.None, 0);
            if (!result.Equals(""))
                globals.ForegroundBatch.DrawString(globals.Titillium22, result, new Vector2(position.Left + 20 + 10, position.Top),
                    new Color((byte)255, (byte)255, (byte)255, (byte)255), 0, Vector2.Zero, 1, SpriteEffects.None, .5f);
            if (!text.Equals(""))
                globals.ForegroundBatch.DrawString(globals.Titillium22, text, new Vector2(position.Left + 20, position.Top - 30),
                    new Color((byte)255, (byte)255, (byte)255, (byte)255), 0, Vector2.Zero, 1, SpriteEffects.None, .5f);
        }
    }
}
