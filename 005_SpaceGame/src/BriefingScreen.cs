/*
 * Shows the mission briefing between mission selection and the ship yard: the chosen scenario's
 * description drawn over a full-screen star map, with Back and Next buttons. The constructor
 * builds both buttons once and wires their click handlers, `UpdateInput` forwards input to them,
 * and a click plays the accept cue and asks the game to switch state. `Show` and `Update` only
 * move the inherited `state` from Init to Active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class BriefingScreen : GameScreen
    {
        Button btnNextScreen, btnPreviousScreen;

        /// <summary>
        /// Builds both buttons once, so their text and positions come from the resolution and
        /// language in effect when the screen is created.
        /// </summary>
        public BriefingScreen()
        {
            // Panel `k` is 600 scaled pixels wide, right-aligned in the 4:3 title-safe area,
            // leaving 70 scaled pixels at the bottom for the buttons. At resizeFactor 1 with that
            // area at Right 1000, Top 50, Height 600, `k` is (400, 50, 600, 530).
            Rectangle k = new Rectangle(globals.TitleSafe4_3.Right - (int)Math.Round(600 * globals.resizeFactor),
            globals.TitleSafe4_3.Top,
            (int)Math.Round(600 * globals.resizeFactor),
            globals.TitleSafe4_3.Height - (int)Math.Round(70 * globals.resizeFactor));

            Point p = new Point((int)Math.Round(globals.TitleSafe.Right - 100 - (globals.Titillium40.MeasureString(Functions.getString("common_back")).X + 30 + globals.textures["MainMenu_Selection"].Width + 30) * globals.resizeFactor),
            globals.TitleSafe.Bottom - (int)Math.Round((globals.textures["MainMenu_Selection"].Height + 40) * globals.resizeFactor));

            // The 145x40 buttons sit 5 pixels below `k` and are not scaled. In the example above,
            // Back is at (401, 585) and Next at (853, 585), flush with the panel's right edge.
            btnPreviousScreen = new Button(new Rectangle(k.X + 1, k.Y + k.Height + 5, 145, 40),
                Functions.getString("common_back"),
                globals.textures["MainMenu_Selection"],
                globals.textures["MainMenu_Selection2"],
                null,
                SpriteEffects.None, 0);
            btnPreviousScreen.Click += new Button.ButtonClickedListener(OnPreviousScreenClicked);

            btnNextScreen = new Button(new Rectangle(k.X+k.Width-147, k.Y+k.Height+5, 145, 40),
                Functions.getString("common_next"), globals.textures["MainMenu_Selection"],
                globals.textures["MainMenu_Selection2"],
                null,
                SpriteEffects.None, 0);
            btnNextScreen.Click += new Button.ButtonClickedListener(OnNextScreenClicked);
            // Next starts highlighted, so the forward choice is the default.
            btnNextScreen.isSelected = true;
        }

        public override void Show(GameStates pGameState)
        {
            state = Status.Init;
            
            loadData();
        }

        public override void Hide()
        {
            state = Status.Uninit;
        }

        public override void loadData()
        {

        }

        public override void Update()
        {
            state = Status.Active;

        }

        public override void Draw()
        {
            globals.skyBox.draw();
            // Star map, description, buttons and cursor share one batch, drawn in call order, so
            // the cursor ends up on top.
            globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            globals.ForegroundBatch.Draw(globals.textures["StarMap"], new Rectangle(0, 0, globals.resX, globals.resY), Color.White);
            globals.ForegroundBatch.DrawString(globals.Titillium22, globals.scenario.description, new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top), Color.White);
            btnNextScreen.Draw();
            btnPreviousScreen.Draw();
            globals.mouseCursor.Draw();
            globals.ForegroundBatch.End();

            // Bloom runs after `End`, so it applies to the finished frame. It is skipped when no
            // bloom component exists.
            if (globals.bloom != null)
            {
                globals.bloom.Draw(globals.gameTime);
            }
        }

        public override int UpdateInput()
        {
            btnNextScreen.UpdateInput();
            btnPreviousScreen.UpdateInput();
            // Always returns 0, whatever the buttons did.
            return 0;
        }

        void OnNextScreenClicked(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            globals.game.ChangeGameState(GameStates._ShipYardScreen);
        }

        void OnPreviousScreenClicked(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
        }
    }
}
