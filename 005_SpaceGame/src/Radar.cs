using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// The radar in the top right corner: the ships around the player within its range, seen from above
    /// with the player's heading pointing up. Friends are green, enemies red, the current target white.
    /// </summary>
    public class Radar
    {
        private float my_range;

        /// <param name="range">Distance in world units shown from the center to the radar's edge.</param>
        public Radar(float range)
        {
            my_range = range;
        }

        public void Draw()
        {
            SpaceShip player = globals.players[0].ship;
            Texture2D background = globals.textures["Radar"];
            Texture2D dot = globals.textures["PureWhite"];
            // This is the radius in screen pixels of the scaled background. Radar coordinates
            // within [-1,1] are multiplied by it.
            float radius = background.Width * globals.resizeFactor * 0.5f;
            // The radar is right-aligned in the title safe area, with its center half the scaled
            // size in from the top right corner.
            Vector2 center = new Vector2(globals.TitleSafe.Right - radius, globals.TitleSafe.Top + background.Height * globals.resizeFactor * 0.5f);

            globals.ForegroundBatch.Draw(background, center, null, Color.White, 0f, new Vector2(background.Width, background.Height) * 0.5f, globals.resizeFactor, SpriteEffects.None, 0f);
            // The background is drawn even when the player has no ship.
            if (player == null)
                return;

            // Rotating by minus the player's yaw puts the heading along a fixed axis, so the map
            // turns with the player.
            Matrix to_player = Matrix.CreateRotationY(-player.rotation.Y);
            foreach (SpaceShip ship in globals.objects.Spaceships)
            {
                if (!ship.isAlive || !ship.isActive)
                    continue;
                Vector3 offset = Vector3.Transform(ship.Position - player.Position, to_player);
                // Example: with range 1000, a ship 500 units ahead lands halfway to the edge.
                Vector2 on_radar = new Vector2(offset.X, offset.Z) / my_range;
                // Ships beyond range are skipped rather than clamped to the rim.
                if (on_radar.Length() > 1f)
                    continue;

                Color color = ship.faction == player.faction ? Color.LimeGreen : Color.Red;
                // White overrides the faction color for the player and its target.
                if (ship == player || ship == player.curTarget)
                    color = Color.White;
                int size = ship == player ? 5 : 3;
                Vector2 position = center + on_radar * radius;
                // Integer halving centers the dot: size 5 starts 2 pixels left and up.
                globals.ForegroundBatch.Draw(dot, new Rectangle((int)position.X - size / 2, (int)position.Y - size / 2, size, size), color);
            }
        }
    }
}
