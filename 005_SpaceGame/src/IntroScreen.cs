/*
 * Plays the startup sequence: a brief blank pause, the logo fading in, holding and fading out,
 * then a white flash before the switch to the main screen. Update walks introState through the
 * runningTime durations and sets alpha for the current stage, and Draw picks what to show from the
 * same stage. UpdateInput lets confirm or cancel input jump straight to the white flash. Loading
 * also checks every localized string against each font.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace SpaceGame
{
   public class IntroScreen : GameScreen
   {
      /// <summary>
      /// Hides the inherited alpha; this screen's Update never calls base.Update, so the base
      /// transition logic does not drive it.
      /// </summary>
      byte alpha = 0;
      /// <summary>
      /// Milliseconds per stage, indexed by introState: stages 0–2 are blank pauses, 3 fades the
      /// logo in, 4 holds it, 5 fades it out and 6 fades in the white screen.
      /// </summary>
      float[] runningTime = new float[] { 10f, 30f, 10f, 1000f, 3000f, 1000f, 250f };
      /// <summary>
      /// Starts at the logo stage until Show resets it to 0.
      /// </summary>
      int introState = 3;
      float elapsedTime = 0;
      Texture2D logo_quaterex;
      Texture2D presents;

      public IntroScreen()
      {
         loadData();
      }

      public override void loadData()
      {
         logo_quaterex = globals.content.Load<Texture2D>("Content\\Textures\\Logo_QuateRex");
         presents = globals.content.Load<Texture2D>("Content\\Textures\\presents");

         CheckTextForFontCompatibility();
      }

      /// <summary>
      /// Measures every entry of globals.strings with each listed font. MeasureString throws when a
      /// string holds a character the font cannot draw, and each failing font/string pair adds one
      /// line to the report written to trace output.
      /// </summary>
      void CheckTextForFontCompatibility()
      {
         SpriteFont[] fonts = 
            {
               globals.Titillium22,
               globals.Titillium31_hud,
               globals.Titillium34,
               globals.Titillium36,
               globals.Titillium36_hud,
               globals.Titillium40,
               globals.GothamNights,
            };

         string errors = "";
         foreach (KeyValuePair<string, string> kvp in globals.strings)
            foreach (SpriteFont font in fonts)
            {
               try
               {
                  font.MeasureString(kvp.Value);
               }
               catch (Exception e)
               {
                  errors += "Font " + font + " string " + kvp.Value + ": " + e.Message + "\n";
               }
            }

         System.Diagnostics.Trace.Write(errors);
      }

      public override void Update()
      {
         elapsedTime += globals.gameTime.ElapsedGameTime.Milliseconds;

         // On a stage change the timer restarts at 0 instead of carrying the overshoot into the
         // next stage.
         if (elapsedTime >= runningTime[introState])
         {
            introState++;
            elapsedTime = 0;
         }

         if (introState >= 7)
         {
            globals.game.ChangeGameState(GameStates._MainScreen_PC);
         }

         switch (introState)
         {
            // Example: 500 ms into the 1000 ms fade-in, alpha is round(127.5) = 128.
            case 3: alpha = (byte)Math.Round(255 * (elapsedTime / runningTime[introState])); break;
            case 4: alpha = 255; break;
            case 5: alpha = (byte)Math.Round(255 - 255 * (elapsedTime / runningTime[introState])); break;
            case 6: alpha = (byte)Math.Round(255 * (elapsedTime / runningTime[introState])); break;
            case 7: alpha = 255; break;
            case 8: alpha = (byte)Math.Round(255 * (elapsedTime / runningTime[introState])); break;
            case 9: alpha = 255; break;
            case 10: alpha = (byte)Math.Round(255 - 255 * (elapsedTime / runningTime[introState])); break;
            case 11: alpha = (byte)Math.Round(255 * (elapsedTime / runningTime[introState])); break;
         }
      }

      public override void Show(GameStates pGameState)
      {
         introState = 0;
         elapsedTime = 0;
      }
      public override void Hide()
      {
         logo_quaterex = null;
         presents = null;
      }

      public override void Draw()
      {
         globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
         Vector2 pos;

         switch (introState)
         {
            case 3:
               // Centres the scaled logo horizontally with its top at 30% of the screen height;
               // with resX 1280, a 400-pixel-wide logo and resizeFactor 1, x is 640 - 200 = 440.
               pos = new Vector2((int)Math.Round(globals.resX * 0.5f) - logo_quaterex.Width * globals.resizeFactor * 0.5f, (float)Math.Round(globals.resY * 0.3f));
               globals.ForegroundBatch.Draw(logo_quaterex, pos , null, new Color((byte)255, (byte)255, (byte)255, alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);
               break;

            case 4:
               pos = new Vector2((int)Math.Round(globals.resX * 0.5f) - logo_quaterex.Width * globals.resizeFactor * 0.5f, (float)Math.Round(globals.resY * 0.3f));
               globals.ForegroundBatch.Draw(logo_quaterex, pos, null, new Color((byte)255, (byte)255, (byte)255, alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);
               break;

            case 5:
               pos = new Vector2((int)Math.Round(globals.resX * 0.5f) - logo_quaterex.Width * globals.resizeFactor * 0.5f, (float)Math.Round(globals.resY * 0.3f));
               globals.ForegroundBatch.Draw(logo_quaterex, pos, null, new Color((byte)255, (byte)255, (byte)255, alpha), 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0);
               break;

            case 6:
               // Stretches the white texture over the whole screen using the fading alpha.
               globals.ForegroundBatch.Draw(globals.textures["PureWhite"], new Rectangle(0, 0, globals.resX, globals.resY), new Color((byte)255, (byte)255, (byte)255, alpha));
               break;
         }

         globals.ForegroundBatch.End();
      }

      public override int UpdateInput()
      {
         // Polls all four gamepads directly, in addition to the shared input states checked below.
         for (int i = 0; i < 4; i++)
         {
            GamePadState gamepadState = GamePad.GetState((PlayerIndex)i);
            if (gamepadState.IsButtonDown(Buttons.Start) || gamepadState.IsButtonDown(Buttons.A))
            {
               endIntro();
            }
         }

         // Mouse, Escape, Enter and Space count on release (down last frame, up now), while Start
         // or A on the shared pad state count while held.
         if ((((globals.curMouseState.LeftButton == ButtonState.Released) && (globals.oldMouseState.LeftButton == ButtonState.Pressed)) ||
           (globals.oldKeyState.IsKeyDown(Keys.Escape) && globals.curKeyState.IsKeyUp(Keys.Escape)) ||
           (globals.oldKeyState.IsKeyDown(Keys.Enter) && globals.curKeyState.IsKeyUp(Keys.Enter))) ||
         (globals.oldKeyState.IsKeyDown(Keys.Space) && globals.curKeyState.IsKeyUp(Keys.Space)) ||
         (globals.curGamePadState.IsButtonDown(Buttons.Start) || globals.curGamePadState.IsButtonDown(Buttons.A)))
         {
            endIntro();
         }

         return (0);
      }

      void endIntro()
      {
         // Replaces the shared previous and current input states with empty ones, so the press
         // that ended the intro is not seen again as a down-then-up edge.
         globals.oldKeyState = new KeyboardState();
         globals.curKeyState = new KeyboardState();
         globals.oldGamePadState = new GamePadState();
         globals.curGamePadState = new GamePadState();

         // Restarts the timer only when jumping ahead, so a button held during the white fade does
         // not keep restarting it.
         if (introState < 6) elapsedTime = 0;
         introState = 6;
      }
   }
}
