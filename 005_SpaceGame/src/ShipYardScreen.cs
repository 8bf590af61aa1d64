using System;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    /// <summary>
    /// The ship yard of the campaign: the ship screen between the mission selection and the trader.
    /// </summary>
    public class ShipYardScreen : ShipScreen
    {
        /// <summary>
        /// Frames the player's ship after the base screen is shown, so players[0].ship must already
        /// be set when this runs.
        /// </summary>
        public override void Show(GameStates pGameState)
        {
            base.Show(pGameState);

            Vector3 ship_position = globals.players[0].ship.Position;
            globals.camera.position = ship_position + new Vector3(10, 40, -110);
            globals.camera.cameraTarget = ship_position + new Vector3(-30, -20, 0);
            // Position and target are set before the switch so the tracking camera starts from
            // these offsets.
            globals.camera.switchCamera(CameraType.TrackTargetFromFixedLocation);
        }

        public override void Update()
        {
            base.Update();

            // the ship screen hides itself when its ship is confirmed with the keyboard
            if (state == GameScreenState.Hiding && curTransitionTime <= 0)
                ClickNextScreen(this, EventArgs.Empty);
        }

        public override void ClickPrevScreen(object sender, EventArgs args)
        {
            base.ClickPrevScreen(sender, args);
            globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
        }

        public override void ClickNextScreen(object sender, EventArgs args)
        {
            base.ClickNextScreen(sender, args);
            globals.game.ChangeGameState(GameStates._TraderScreen);
        }
    }
}
