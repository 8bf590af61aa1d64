using System;
using System.Collections.Generic;

namespace SpaceGame
{
    /// <summary>
    /// The ship yard before a skirmish: the player picks one of the skirmish's ships with the arrows,
    /// among those unlocked (scouts first, interceptors from the first unlock level, bombers from the second),
    /// then starts the battle with it; back leaves the skirmish for the main menu.
    /// </summary>
    public class SkirmishShipYardScreen : ShipYardScreen
    {
        private int my_ship_index = 0;

        public override void Show(GameStates pGameState)
        {
            // Reopening the screen rebuilds the ship at the last chosen index, so the selection
            // survives leaving and coming back.
            ChooseShip(my_ship_index);
        }

        public override void ClickPrevWeapon(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            ChooseShip(my_ship_index - 1);
        }

        public override void ClickNextWeapon(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            ChooseShip(my_ship_index + 1);
        }

        public override void ClickPrevScreen(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            // The scenario is ended before returning to the menu, so backing out drops the
            // skirmish.
            globals.scenario.end();
            MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
        }

        public override void ClickNextScreen(object sender, EventArgs args)
        {
            globals.audioManager.PlayMenuAcceptCue();
            globals.game.ChangeGameState(GameStates._BattleScreen);
        }

        /// <summary>
        /// Replaces the player's ship by the unlocked ship at index (wrapping around).
        /// </summary>
        private void ChooseShip(int index)
        {
            Player player = globals.players[0];
            List<ShipType> ships = new List<ShipType>();
            for (int i = 0; i < player.availableSpaceShips.Count; i++)
            {
                // Ships are taken in groups of three by position: unlock level 0 keeps indices 0,
                // 3, 6 and so on, level 1 adds 1, 4, 7, and level 2 or higher keeps all.
                if (i % 3 <= player.my_player_data.skirmish_ships_unlock_level)
                    ships.Add(player.availableSpaceShips[i]);
            }
            // The double modulo wraps both ways: with 4 ships, index -1 gives (-1 + 4) % 4 = 3 and
            // index 4 gives 0. An empty list throws DivideByZeroException.
            my_ship_index = (index % ships.Count + ships.Count) % ships.Count;

            // The previous ship is removed before the new one is assigned. A dead or missing ship
            // is left as it is.
            if (player.ship != null && player.ship.isAlive)
                player.ship.remove();
            globals.scenario.assignShip(globals.shipFactory.CreateSpaceship(ships[my_ship_index], globals.scenario.levelOrigin, 1));
            base.Show(GameStates._SkirmishShipYardScreen);
        }
    }
}
