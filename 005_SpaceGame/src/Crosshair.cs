/*
 * Draws the player's HUD around the screen centre. A speed bar sits left of centre and an energy
 * bar right of it; each is cropped from the top by its empty fraction. Hull and shield sector
 * gauges sit 97 scaled pixels to either side, and a collision warning appears below the centre.
 * Update, called separately, feeds hull and shield fractions into the sector drawers and advances
 * them by elapsed seconds. All values are read from globals.players[0] on each call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolarStruggle;

namespace SpaceGame
{
    class Crosshair
    {
        /// <summary>
        /// Only X and Y are used, holding half the resolution truncated to whole pixels.
        /// </summary>
        private Vector3 screenCoord;

        private SectorDrawer my_hull_sectors;
        private SectorDrawer my_shield_sectors;
        private SectorDrawer my_energy_sectors;
        private SectorDrawer my_throttle_sectors;

        public Crosshair()
        {
            // Every sector drawer shares the same two textures; only the bool flag and the colour
            // differ.
            Texture2D tex_red = globals.textures["Ship_Status_Critical_Flash"];

            my_hull_sectors = new SectorDrawer(globals.textures["Ship_Status_Sectors"], tex_red, false, Color.Yellow);
            my_shield_sectors = new SectorDrawer(globals.textures["Ship_Status_Sectors"], tex_red, true, Color.Turquoise);
            my_throttle_sectors = new SectorDrawer(globals.textures["Ship_Status_Sectors"], tex_red, false, Color.LawnGreen);
            my_energy_sectors = new SectorDrawer(globals.textures["Ship_Status_Sectors"], tex_red, true, Color.Orange);
        }

        public void Draw()
        {
            // The cast truncates, e.g. resX 1365 gives 682.
            screenCoord.X = (int)(globals.resX * 0.5f);
            screenCoord.Y = (int)(globals.resY * 0.5f);

            SpaceShip myShip = globals.players[0].ship;
            SpaceShip myAimedShip = globals.players[0].aimedShip;

            // Speed indicator
            Rectangle source;
            // The border's right edge sits 40 scaled pixels left of centre, and the border is
            // centred vertically.
            Vector2 screenPosRectSpeed = new Vector2(screenCoord.X - (globals.textures["CurSpeedBorder"].Width + 40) * globals.resizeFactor, screenCoord.Y - globals.textures["CurSpeedBorder"].Height * .5f * globals.resizeFactor);
            globals.ForegroundBatch.Draw(globals.textures["CurSpeedBorder"], screenPosRectSpeed,
                        null, new Color((byte)255, (byte)255, (byte)255, (byte)255), 0f, Vector2.Zero, globals.resizeFactor,
                        SpriteEffects.None, 0f);
            // The fill is shifted down by its empty fraction. Example: texture height 200 with
            // CurVel 30 of MaxVel 120 gives an empty fraction of 0.75, so the fill is drawn 150 ×
            // resizeFactor lower. The clamp keeps reverse or excess speed inside 0..1.
            screenPosRectSpeed = new Vector2(screenPosRectSpeed.X, screenCoord.Y - globals.textures["CurSpeed"].Height * .5f * globals.resizeFactor + (int)Math.Round(globals.textures["CurSpeed"].Height * globals.resizeFactor * MathHelper.Clamp(1.0f - (globals.players[0].ship.CurVel / globals.players[0].ship.MaxVel), 0, 1)));
            // The source rectangle drops the empty top rows in unscaled texture pixels, e.g. it
            // starts at row 150 with height 50, so the visible part lines up with the shifted
            // position.
            source = new Rectangle(0, (int)Math.Round((globals.textures["CurSpeed"].Height * MathHelper.Clamp(1.0f - (globals.players[0].ship.CurVel / globals.players[0].ship.MaxVel), 0, 1))), globals.textures["CurSpeed"].Width, globals.textures["CurSpeed"].Height - (int)Math.Round((globals.textures["CurSpeed"].Height * MathHelper.Clamp(1.0f - (globals.players[0].ship.CurVel / globals.players[0].ship.MaxVel), 0, 1))));
            globals.ForegroundBatch.Draw(globals.textures["CurSpeed"], screenPosRectSpeed, source,
                new Color((byte)255, (byte)255, (byte)255, (byte)255), 0f, Vector2.Zero, globals.resizeFactor,
                SpriteEffects.None, 0f);

            // Energy indicator
            Vector2 screenPosRectEnergy = new Vector2(screenCoord.X + 40 * globals.resizeFactor, screenCoord.Y - globals.textures["CurEnergy_Border"].Height * .5f * globals.resizeFactor);
            // The energy border's left edge sits 40 scaled pixels right of centre, mirroring the
            // speed border.
            globals.ForegroundBatch.Draw(globals.textures["CurEnergy_Border"], screenPosRectEnergy,
                        null, new Color((byte)255, (byte)255, (byte)255, (byte)255), 0f, Vector2.Zero, globals.resizeFactor,
                        SpriteEffects.None, 0f);
            // Same cropping as the speed bar but with no clamp. It relies on stored energy staying
            // between 0 and a nonzero combinedCapacitorSize.
            screenPosRectEnergy = new Vector2(screenPosRectEnergy.X, screenCoord.Y - globals.textures["CurEnergy"].Height * .5f * globals.resizeFactor + (int)Math.Round(globals.textures["CurEnergy"].Height * globals.resizeFactor * (1.0f - (globals.players[0].ship.my_stored_energy_amount / globals.players[0].ship.combinedCapacitorSize))));
            source = new Rectangle(0, (int)Math.Round((globals.textures["CurEnergy"].Height * (1.0f - (globals.players[0].ship.my_stored_energy_amount / globals.players[0].ship.combinedCapacitorSize)))), globals.textures["CurEnergy"].Width, globals.textures["CurEnergy"].Height - (int)Math.Round((globals.textures["CurEnergy"].Height * (1.0f - (globals.players[0].ship.my_stored_energy_amount / globals.players[0].ship.combinedCapacitorSize)))));
            globals.ForegroundBatch.Draw(globals.textures["CurEnergy"], screenPosRectEnergy, source,
                new Color((byte)255, (byte)255, (byte)255, (byte)255), 0f, Vector2.Zero, globals.resizeFactor,
                SpriteEffects.None, 0f);

            // Hull sits left of centre and shield right of it, each 97 pixels scaled by
            // resizeFactor.
            my_hull_sectors.Draw(new Vector2((globals.resX * 0.5f) - (97.0f * globals.resizeFactor), globals.resY * 0.5f), globals.ForegroundBatch);
            my_shield_sectors.Draw(new Vector2((globals.resX * 0.5f) + (97.0f * globals.resizeFactor), globals.resY * 0.5f), globals.ForegroundBatch);

            if (globals.players[0].isOnCollisionCourse)
            {
                // The warning is centred horizontally, with its top edge 37.5 pixels below screen
                // centre, unscaled.
                globals.ForegroundBatch.Draw(globals.textures["CollisionWarner"], new Rectangle((int)Math.Round(screenCoord.X - globals.textures["CollisionWarner"].Width / 2), (int)Math.Round((globals.resY * 0.5f) + 37.5f), globals.textures["CollisionWarner"].Width, globals.textures["CollisionWarner"].Height), Color.White);
            }
        }

        /// <summary>
        /// Updates the values of the crosshair with effects.
        /// </summary>
        public void Update()
        {
            SpaceShip ship = globals.players[0].ship;
            float dt = (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
            // Armor fraction times 0.25, e.g. 600 of 800 gives 0.1875.
            my_hull_sectors.Value = ship.curArmor.GetTotal() / ship.curArmor.MaxValue * 0.25f;
            my_hull_sectors.Update(dt);

            // A ship with no shield capacity gets no flashing, and its value is forced to 0 so the
            // division by MaxValue never happens.
            my_shield_sectors.FlashEnabled = ship.curShield.MaxValue > 0.0f;
            my_shield_sectors.Value = ship.curShield.MaxValue <= 0.0f ? 0 : ship.curShield.GetTotal() / ship.curShield.MaxValue * 0.25f;
            my_shield_sectors.Update(dt);
        }
    }
}
