/*
 * Shows a centred name-entry dialog with a Create button and, when the button is clicked with a
 * non-empty name, makes that name the active profile. Creation builds the first player for
 * PlayerIndex.One, resets awards, makes PlayerIndex.One the master input, returns the main screen
 * to its menu, reselects storage, starts an asynchronous save and rewrites the per-user
 * config.ini. The owner drives it through UpdateInput, Update and Draw each frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace SpaceGame
{
    class NewProfileView
    {
        public class NewProfileViewSkin
        {
            public SpriteFont HeadlineFont;
            public SpriteFont TextFont;
        }

        private Button btnCreate;
        private InputDialog myDialog;
        
        /// <summary>
        /// Click handler for btnCreate; the accept sound plays even when the name is empty and
        /// nothing else happens.
        /// </summary>
        public void CreateAProfile(object sender, EventArgs Args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            // Rejects both an empty and a null name, so a blank dialog leaves every global
            // unchanged.
            if(myDialog.GetText() != "" && myDialog.GetText() != null)
            {
                globals.actProfile = myDialog.GetText();
                SignedInGamer CurrentGamer = Gamer.SignedInGamers[PlayerIndex.One];
                globals.players[0] = new Player(globals.actProfile, CurrentGamer);
                globals.award_manager.ResetAwards();
                globals.input_mediator.MasterPlayer = PlayerIndex.One;
                globals.playerIndex = PlayerIndex.One;

                // Resolves the per-user application data folder without checking that it exists;
                // DoNotVerify only skips that check.
                string profile_path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify) + "/Solar Struggle/config.ini";
                MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
                globals.storage_manager.ReselectStorageDevice(false, globals.playerIndex);
                // Storage is reselected before the save so the new player's data is written
                // through the freshly chosen device.
                globals.players[0].AsyncSaveData();

                // The StreamWriter replaces any existing config.ini; the line order is language,
                // horizontal and vertical resolution, six fixed values, then the profile name.
                StreamWriter sw = new StreamWriter(profile_path);
                sw.WriteLine(globals.language);
                sw.WriteLine(globals.resX);
                sw.WriteLine(globals.resY);
                sw.WriteLine("1.33");
                sw.WriteLine("False");
                sw.WriteLine("True");
                sw.WriteLine("True");
                sw.WriteLine("True");
                sw.WriteLine("True");
                sw.WriteLine("True");
                sw.WriteLine(globals.actProfile);
                sw.Close();
                    
            }
        }
        public NewProfileView()
        {
            // Centres a 280x10 dialog on screen; at 1280x720 its top-left is (500, 355).
            myDialog = new InputDialog(new Rectangle((globals.resX - 280) / 2, (globals.resY - 10) / 2, 280, 10), Functions.getString("newprofile"));
            // The button sits 55 pixels below the vertically centred point, so it appears under
            // the dialog.
            btnCreate = new Button(new Rectangle((globals.resX - 100) / 2, (globals.resY - 35) / 2 + 55, 100, 35), "Create",
                                           globals.textures["MainMenu_Selection"], globals.textures["MainMenu_Selection2"], null, SpriteEffects.None, 0);
            btnCreate.Click += new Button.ButtonClickedListener(CreateAProfile);
        }

        public void UpdateInput()
        {
            myDialog.UpdateInput();
            btnCreate.UpdateInput();
        }

        public void Draw(SpriteBatch into)
        {
            // The backdrop is drawn on globals.ForegroundBatch, not on the batch passed in.
            globals.ForegroundBatch.Draw(globals.textures["MainMenu_Backdrop"], new Rectangle((globals.resX - 300) / 2, (globals.resY - 150) / 2, 330, 200), null, new Color(255, 255, 255, 255), 0, Vector2.Zero, SpriteEffects.None, 0);
            myDialog.Draw();
            btnCreate.Draw();
        }

        public void Update(float delta_time)
        {
            // Dialog and button get their per-frame update; delta_time is not used.
            myDialog.Update();
            btnCreate.Update();
        }
    }
}
